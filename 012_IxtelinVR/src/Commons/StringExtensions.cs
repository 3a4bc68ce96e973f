using System;
using System.Linq;
using System.Text;

namespace Ixtelin.VR.Commons
{
    /// <summary>
    /// Helper methods that operate on the <see cref="string"/> type.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Convert a string to a DateTime.
        /// </summary>
        /// <param name="s">The string to be converted.</param>
        /// <param name="defaultValue">If the string could not be converted this value will be returned.</param>
        /// <returns>Returns the converted DateTime instance or the value in the second parameter if something went wrong.</returns>
        public static DateTime ToDateTime(this string s, DateTime? defaultValue = null)
        {
            var temp = defaultValue.HasValue ? defaultValue.Value : DateTime.MinValue;

            if (string.IsNullOrEmpty(s))
            {
                return temp;
            }

            DateTime result;
            if (DateTime.TryParse(s, out result))
            {
                return result;
            }

            return temp;
        }

        /// <summary>
        /// Converts a string to a DateTime in the local timezone.
        /// </summary>
        /// <param name="s">The string to be converted.</param>
        /// <param name="defaultValue">If the string could not be converted this value will be returned.</param>
        /// <returns>Returns the converted DateTime instance or the value in the second parameter if something went wrong.</returns>
        public static DateTime ToLocalTime(this string s, DateTime? defaultValue = null)
        {
            var temp = defaultValue.HasValue ? defaultValue.Value : DateTime.MinValue;
            var minDateTime = DateTime.MinValue;
            var dateTime = s.ToDateTime(minDateTime);
            return dateTime == minDateTime ? temp : dateTime.ToLocalTime();
        }

        /// <summary>
        /// Length-safe version of <see cref="Uri.EscapeDataString"/>. Escapes the
        /// specified string.
        /// </summary>
        /// <param name="this">The string to be escaped.</param>
        /// <returns>The specified escaped string.</returns>
        public static string UrlEncode(this string @this)
        {
            if (@this == null)
                throw new ArgumentNullException("input");

            if (@this.Length <= 32766)
                return Uri.EscapeDataString(@this);

            var sb = new StringBuilder(@this.Length * 2);

            var index = 0;
            while (index < @this.Length)
            {
                var length = Math.Min(@this.Length - index, 32766);
                if (index + length < @this.Length && char.IsHighSurrogate(@this[index + length - 1]))
                    length--;
                var subString = @this.Substring(index, length);

                sb.Append(Uri.EscapeDataString(subString));
                index += subString.Length;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Tests if the specified value can be converted to the specified
        /// <see cref="Enum"/> type.
        /// </summary>
        /// <typeparam name="T">The target <see cref="Enum"/> type to test against.</typeparam>
        /// <param name="s">A string representation of an integral value or an <see cref="Enum"/> member name.</param>
        /// <returns>true if value can successfully be converted; otherwise, false.</returns>
        public static bool CanToEnum<T>(this string s)
        {
            return EnumMapping.CanStringToEnum<T>(s);
        }

        /// <summary>
        /// Converts the specified value to the specified <see cref="Enum"/> type. If the
        /// specified value cannot successfully be converted then the given default value is returned.
        /// </summary>
        /// <typeparam name="T">The target <see cref="Enum"/> type to test against.</typeparam>
        /// <param name="s">A string representation of an integral value or an <see cref="Enum"/> member name.</param>
        /// <param name="defaultValue">The default value to return if the conversion fails.</param>
        /// <returns>If value can successfully be converted, then returns the converted value;
        /// otherwise, the default value.</returns>
        public static T ToEnum<T>(this string s, T defaultValue)
        {
            return EnumMapping.StringToEnum<T>(s, defaultValue);
        }
    }
}
