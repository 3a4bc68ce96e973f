/*
 * Builds exceptions for failed HTTP responses and for JSON that cannot be parsed.
 */
using System;
using System.Net;
using Newtonsoft.Json.Linq;

namespace Ixtelin.VR.Commons
{
	public static class ExceptionFactory
	{
		/// <summary>
		/// Uses the description field when content parses as a JSON object; a parsed object without
		/// that field leaves Description null. Unparsable content becomes the description verbatim.
		/// </summary>
		public static StatusException CreateHttpStatusError(HttpStatusCode statusCode, string content)
		{
			// parse json data
			var sex = new StatusException();
			sex.StatusCode = statusCode;
			
			try
			{
				dynamic jobj = JObject.Parse(content);
				sex.Description = jobj.description;
			}
			catch
			{
				sex.Description = content;
			}
			
			return sex;
		}
		
		public static FormatException CreateJsonFormatError(Exception innerEx, string content)
		{
			return new FormatException(string.Format("Json data format invalid, content: {0}", content), innerEx);
		}
	}
}
