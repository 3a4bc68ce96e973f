using System;
using System.Globalization;
using System.Windows.Controls;
using Ixtelin.Component.FPSServiceEx.Models;

namespace Ixtelin.Component.FPSServiceEx.Controls
{
    public class RtmpUrlValidationRule : ValidationRule
    {
        public RtmpUrlValidationRule() : base() { }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            try
            {
                string RtmpUrl = value.ToString();
                if (RtmpUrl.StartsWith("rtmp://"))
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
