/*
 * Accepts a bound value when its text, once surrounding whitespace is trimmed, is longer than five
 * characters. A null value throws in ToString, which is caught and reported as invalid.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using Ixtelin.Component.FPSServiceEx.Models;

namespace Ixtelin.Component.FPSServiceEx.Controls
{
    public class StreamKeyValidationRule : ValidationRule
    {
        public StreamKeyValidationRule() : base() { }
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            try
            {
                string StreamKey = value.ToString().Trim();
                // For example, "  abc12  " trims to five characters and fails, while "abc123"
                // passes.
                if (StreamKey.Length > 5)
                    return new ValidationResult(true, null);

                return new ValidationResult(false, null);
            }
            catch (Exception)
            {
                return new ValidationResult(false, null);
            }
        }
    }
}
