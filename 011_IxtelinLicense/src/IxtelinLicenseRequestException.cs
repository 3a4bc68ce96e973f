/*
 * Carries the outcome of a license request: the HTTP status, an error number, message and code,
 * and the service's ResultCode and ResultMessage. All of these are settable, and Message is built
 * from them each time it is read.
 */
using System;
using System.Net;

namespace Ixtelin.License
{
	public class IxtelinLicenseRequestException : Exception
	{
		/// <summary>
		/// Defaults to OK, so an exception whose status was never set reports 200 in Message.
		/// </summary>
		private HttpStatusCode _httpStatusCode;
		private int _errorNumber;
		private string _errorMessage;
		private int _errorCode;
		private int _resultCode;
		private string _resultMessage;
		private DateTime _time;

		public HttpStatusCode HttpStatusCode
		{
			get
			{
				return _httpStatusCode;
			}
			set
			{
				_httpStatusCode = value;
			}
		}

		public int ErrorNumber
		{
			get
			{
				return _errorNumber;
			}
			set
			{
				_errorNumber = value;
			}
		}

		public string ErrorMessage
		{
			get
			{
				return _errorMessage;
			}
			set
			{
				_errorMessage = value;
			}
		}

		public int ErrorCode
		{
			get
			{
				return _errorCode;
			}
			set
			{
				_errorCode = value;
			}
		}

		public int ResultCode
		{
			get
			{
				return _resultCode;
			}
			set
			{
				_resultCode = value;
			}
		}

		public string ResultMessage
		{
			get
			{
				return _resultMessage;
			}
			set
			{
				_resultMessage = value;
			}
		}

		/// <summary>
		/// Computed on each read, so fields set after construction, such as the ResultCode the
		/// client assigns, appear here. The status is printed as its number, for example OK as 200.
		/// </summary>
		public override string Message
		{
			get
			{
				return $"HttpStatusCode: {(int)_httpStatusCode}, ErrorNumber: {_errorNumber}, ErrorMessage: {_errorMessage}, ErrorCode: {_errorCode}, ResultCode: {_resultCode}, ResultMessage: {_resultMessage}";
			}
		}

		public DateTime Time
		{
			get
			{
				return _time;
			}
			set
			{
				_time = value;
			}
		}

		public IxtelinLicenseRequestException()
		{
			_httpStatusCode = HttpStatusCode.OK;
			_errorNumber = 0;
			_errorMessage = string.Empty;
			_errorCode = 0;
			_resultCode = 0;
			_resultMessage = string.Empty;
			_time = DateTime.MinValue;
		}

		/// <summary>
		/// Puts the field summary first, followed by the standard exception text with its stack
		/// trace.
		/// </summary>
		public override string ToString()
		{
			return $"{Message}\r\n{base.ToString()}";
		}
	}
}
