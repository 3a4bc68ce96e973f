/*
 * Holds the serial number and product code that GetLicenseAsync sends; both start empty, and an
 * empty value is left out of the request.
 */
namespace Ixtelin.License
{
	public class DeviceIdentity
	{
		private string _serialNumber;
		private string _productCode;

		public string SerialNumber
		{
			get
			{
				return _serialNumber;
			}
			set
			{
				_serialNumber = value;
			}
		}

		public string ProductCode
		{
			get
			{
				return _productCode;
			}
			set
			{
				_productCode = value;
			}
		}

		public DeviceIdentity()
		{
			_serialNumber = string.Empty;
			_productCode = string.Empty;
		}
	}
}
