/*
 * Reports an enum value or string that has no mapping. Message delegates to ToString, so both
 * fields appear in the text, and unset ones format as empty.
 */
using System;

namespace Ixtelin.VR.Commons
{
	public class EnumMappingItemNotFoundException : Exception
	{
		public object EnumValue { get; set; }

		public string EnumString { get; set; }

		public override string Message
		{
			get { return ToString(); }
		}

		public override string ToString()
		{
			return string.Format("Enum item mapping not found, enum value: {0}, enum string: {1}", EnumValue, EnumString);
		}
	}
}
