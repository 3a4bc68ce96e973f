/*
 * Pairs a payload of type T with a DateTime that the license client fills from the request
 * exception's Time.
 */
using System;

namespace Ixtelin.License
{
	public class IxtelinLicenseResult<T>
	{
		private T _data;
		private DateTime _time;

		public T Data
		{
			get
			{
				return _data;
			}
			set
			{
				_data = value;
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
	}
}
