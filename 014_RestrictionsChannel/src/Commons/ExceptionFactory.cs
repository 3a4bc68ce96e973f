/*
 * Builds a FormatException whose message includes the raw JSON text, keeping the parse error as
 * the inner exception.
 */
using System;

namespace RestrictionsChannel.Commons
{
	public static class ExceptionFactory
	{
		public static FormatException CreateJsonFormatError(Exception innerEx, string content)
		{
			return new FormatException(string.Format("Json data format invalid, content: {0}", content), innerEx);
		}
	}
}
