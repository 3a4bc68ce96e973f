/*
 * Reads JSON tokens as numbers or booleans, whether they arrive as native values or as strings.
 * Null tokens, empty strings and other token types give 0 or false. A non-empty string that does
 * not parse throws from the Parse call.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace Ixtelin.VR.Commons
{
	public static class JTokenExtensions
	{
		/// <summary>
		/// The en-US culture fixes '.' as the decimal separator, whatever the machine's culture is.
		/// </summary>
		static CultureInfo CultureUS = new CultureInfo("en-us");
		static readonly Regex SizeRegex = new Regex(@"^(?<num>\d+\s*(\.\s*\d+)?)\s*(?<unit>[a-z,A-Z]*)");

		public static int ToInt(this JToken t)
		{
			if (t == null)
				return 0;

			if ((JTokenType.Integer == t.Type) || (JTokenType.Float == t.Type))
				return (int)t;

			if (JTokenType.String == t.Type)
			{
				var s = (string)t;
				if (string.IsNullOrEmpty(s))
					return 0;

				// int.Parse uses integer number styles here, so a string like "1.5" throws instead
				// of truncating.
				return int.Parse(s, CultureUS);
			}

			return 0;
		}

		public static long ToLong(this JToken t)
		{
			if (t == null)
				return 0;

			if ((JTokenType.Integer == t.Type) || (JTokenType.Float == t.Type))
				return (long)t;

			if (JTokenType.String == t.Type)
			{
				var s = (string)t;
				if (string.IsNullOrEmpty(s))
					return 0;

				return long.Parse(s, CultureUS);
			}

			return 0;
		}

		/// <summary>
		/// Reads sizes such as "1.5 MB" with 1024-based units: 1.5 * 1024 * 1024 = 1572864. A "-"
		/// string means no size and gives 0.
		/// </summary>
		public static long ToByteSize(this JToken t)
		{
			if (t == null)
				return 0;

			if ((JTokenType.Integer == t.Type) || (JTokenType.Float == t.Type))
				return (long)t;

			if (JTokenType.String == t.Type)
			{
				var s = ((string)t).Trim();
				if (string.IsNullOrEmpty(s))
					return 0;

				if ("-" == s)
					return 0;

				var m = SizeRegex.Match(s);
				var numGroup = m.Groups["num"];
				var unitGroup = m.Groups["unit"];

				if ((!m.Success) || (!numGroup.Success))
					throw new FormatException(string.Format("Size format error: {0}", s));
				
				var num = double.Parse(numGroup.Value, CultureUS);
				// The unit group can match an empty string, so a bare "2048" reaches the default
				// case below and is returned as bytes.
				if (!unitGroup.Success)
					return (long)num;
				
				switch (unitGroup.Value.ToLowerInvariant())
				{
					case "b":
					case "bytes":
						// Casting to long truncates the fraction, so "0.5 kb" gives 512 and "1.9
						// b" gives 1.
						return (long)num;
					case "k":
					case "kb":
						return (long)(num * 1024);
					case "m":
					case "mb":
						return (long)(num * 1024 * 1024);
					case "g":
					case "gb":
						return (long)(num * 1024 * 1024 * 1024);
					case "t":
					case "tb":
						return (long)(num * 1024 * 1024 * 1024 * 1024);
					// An unrecognised unit is treated as plain bytes.
					default:
						return (long)num;
				}
			}

			return 0;
		}

		public static double ToDouble(this JToken t)
		{
			if (t == null)
				return 0;
			
			if ((JTokenType.Integer == t.Type) || (JTokenType.Float == t.Type))
				return (double)t;
			
			if (JTokenType.String == t.Type)
			{
				var s = (string)t;
				if (string.IsNullOrEmpty(s))
					return 0;
				
				return double.Parse(s, CultureUS);
			}
			
			return 0;
		}
		
		public static bool ToBool(this JToken t)
		{
			if (t == null)
				return false;

			if (JTokenType.Boolean == t.Type)
				return (bool)t;

			if (JTokenType.String == t.Type)
			{
				var s = (string)t;
				if (string.IsNullOrEmpty(s))
					return false;

				// bool.Parse accepts only "true" or "false", ignoring case and surrounding
				// whitespace; "1" or "yes" throws.
				return bool.Parse(s);
			}

			return false;
		}
	}
}
