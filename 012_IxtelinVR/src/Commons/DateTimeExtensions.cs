/*
 * Formats a DateTime as ISO-style text; no zone conversion happens.
 */
using System;

namespace Ixtelin.VR.Commons
{
	public static class DateTimeExtensions
	{
		public static string ToUTCString(this DateTime time)
		{
			return time.ToString("yyyy-MM-ddTHH:mm:ss");
		}
	}
}
