/*
 * Holds a license code with its expiry and registration times, as the license client reads them
 * from the service's XML reply.
 */
using System;

namespace Ixtelin.License
{
	public class License
	{
		private string _code;
		private DateTime _expireTime;
		private DateTime _registerTime;

		public string Code
		{
			get
			{
				return _code;
			}
			set
			{
				_code = value;
			}
		}

		public DateTime ExpireTime
		{
			get
			{
				return _expireTime;
			}
			set
			{
				_expireTime = value;
			}
		}

		public DateTime RegisterTime
		{
			get
			{
				return _registerTime;
			}
			set
			{
				_registerTime = value;
			}
		}

		/// <summary>
		/// Starts with an empty code rather than null, and with DateTime.MinValue for both times.
		/// </summary>
		public License()
		{
			_code = string.Empty;
			_expireTime = DateTime.MinValue;
			_registerTime = DateTime.MinValue;
		}
	}
}
