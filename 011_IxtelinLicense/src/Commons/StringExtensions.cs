/*
 * Lenient string conversions to an XML root, an enum, an int and a DateTime that return a fallback
 * instead of throwing; the local-time conversion is built on the DateTime parse.
 */
using System;
using System.Xml.Linq;

namespace Ixtelin.License.Commons
{
    internal static class StringExtensions
    {
        public static XElement ToXml(this string s)
        {
            try
            {
                // Any parse failure, including null input, is swallowed here and reported as a
                // null root.
                var doc = XDocument.Parse(s);
                return doc.Root;
            }
            catch
            {
            }

            return null;
        }

        public static T ToEnum<T>(this string s, T defaultValue) where T : struct
        {
            if (string.IsNullOrEmpty(s))
            {
                return defaultValue;
            }

            T value;
            // Enum.TryParse also accepts numeric text, so "5" yields the value 5 even if no member
            // has that value.
            if (Enum.TryParse(s, out value))
            {
                return value;
            }

            return defaultValue;
        }

        public static int ToInt(this string s, int defaultValue = 0)
        {
            if (string.IsNullOrEmpty(s))
            {
                return defaultValue;
            }

            int outVal;
            if (int.TryParse(s, out outVal))
            {
                return outVal;
            }

            return defaultValue;
        }

        public static DateTime ToDateTime(this string s, DateTime? defaultValue = null)
        {
            var outVal = defaultValue != null ? defaultValue.Value : DateTime.MinValue;
            if (string.IsNullOrEmpty(s))
            {
                return outVal;
            }

            DateTime resultDt;
            // Date text is tried first, and only text that DateTime.TryParse rejects falls through
            // to Unix seconds: "86400" would become 1970-01-02 00:00 with unspecified kind.
            // Seconds beyond DateTime's range make AddSeconds throw.
            if (DateTime.TryParse(s, out resultDt))
            {
                return resultDt;
            }

            long time;
            if (long.TryParse(s, out time))
            {
                var startTime = new DateTime(1970, 1, 1, 0, 0, 0);
                return startTime.AddSeconds(time);
            }

            return outVal;
        }

        public static DateTime ToLocalTime(this string s, DateTime? defaultValue = null)
        {
            var origTime = s.ToDateTime(DateTime.MinValue);
            // MinValue doubles as the failure marker, so text that really parses to MinValue also
            // returns the default; ToLocalTime treats an unspecified-kind result as UTC.
            if (origTime == DateTime.MinValue)
            {
                return defaultValue == null ? DateTime.MinValue : defaultValue.Value;
            }

            var localTime = origTime.ToLocalTime();
            return localTime;
        }
    }
}
