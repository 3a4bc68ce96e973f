using System;
using System.Net;

namespace Ixtelin.VR.Commons
{
	public class StatusException : Exception
	{
		public HttpStatusCode StatusCode { get; set; }

		public string Description { get; set; }

		public override string Message
		{
			get { return string.Format("Http status error, status code: {0}, description: {1}", (int)StatusCode, Description); }
		}
	}
}
