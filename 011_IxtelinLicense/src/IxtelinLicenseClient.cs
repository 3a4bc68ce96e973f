/*
 * Talks to a remote license service over HTTP. Each public method builds a small parameter
 * dictionary. CreateRequest wraps that dictionary with the stored credentials into an XML body and
 * POSTs it to ServerUrl/APIVersion/path. The ResultCode in the XML reply decides between returning
 * a value and throwing an IxtelinLicenseRequestException that carries the code and message. One
 * HttpClient, created in the constructor, is shared by all calls. UserUUID, UserToken, AppID and
 * ServiceCode must be set before the first call or request building throws
 * InvalidOperationException, while ServerUrl and APIVersion start with defaults.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Ixtelin.Emily.Common;
using Ixtelin.License.Commons;

namespace Ixtelin.License
{
	public class IxtelinLicenseClient : IIxtelinLicenseClient
	{
		/// <summary>
		/// Created once per client instance and reused by every request method.
		/// </summary>
		private HttpClient _client;

		/// <summary>
		/// Base of every request URL; CreateRequest throws if it is set to null or empty.
		/// </summary>
		private string _serverUrl = "https://ec.license-service.example";

		private string _apiVersion = "1";

		/// <summary>
		/// Sent in every request body as the User ID element; CreateParameters throws if it is null
		/// or empty, as it does for the token, app ID and service code.
		/// </summary>
		private string _userUUID;

		private string _userToken;

		private string _serviceCode;

		private string _appID;

		public string UserUUID
		{
			get
			{
				return _userUUID;
			}
			set
			{
				_userUUID = value;
			}
		}

		public string UserToken
		{
			get
			{
				return _userToken;
			}
			set
			{
				_userToken = value;
			}
		}

		public string ServerUrl
		{
			get
			{
				return _serverUrl;
			}
			set
			{
				_serverUrl = value;
			}
		}

		public string APIVersion
		{
			get
			{
				return _apiVersion;
			}
			set
			{
				_apiVersion = value;
			}
		}

		public string ServiceCode
		{
			get
			{
				return _serviceCode;
			}
			set
			{
				_serviceCode = value;
			}
		}

		public string AppID
		{
			get
			{
				return _appID;
			}
			set
			{
				_appID = value;
			}
		}

		public IxtelinLicenseClient()
		{
			_client = new HttpClient();
		}

		/// <summary>
		/// Sends the license code to license/put. Result codes 0 and 1 both return the LicenseCode,
		/// LicenseExpire and RegisterTime elements of the reply as a License, and any other code is
		/// thrown.
		/// </summary>
		public async Task<IxtelinLicenseResult<Ixtelin.License.License>> RegisterAsync(string licenseCode)
		{
			Dictionary<string, object> values = new Dictionary<string, object>
			{
				{
					"LicenseCode",
					licenseCode
				}
			};
			HttpRequestMessage request = CreateRequest("license/put", values);
			// Created before sending and handed to ExtractAsync; its Time becomes the result's
			// Time, and it is thrown as is when the code is not accepted.
			IxtelinLicenseRequestException exception = new IxtelinLicenseRequestException();
			XElement content = await (await _client.SendAsync(request)).ExtractAsync(exception);
			// Element returns null for a missing child, so a reply without ResultCode or ResultMsg
			// fails here with NullReferenceException instead of the request exception.
			exception.ResultCode = content.Element("ResultCode").Value.ToInt();
			exception.ResultMessage = content.Element("ResultMsg").Value;
			switch (exception.ResultCode)
			{
			default:
				throw exception;
			case 0:
			case 1:
				return new IxtelinLicenseResult<Ixtelin.License.License>
				{
					Time = exception.Time,
					Data = new Ixtelin.License.License
					{
						Code = content.Element("LicenseCode").Value,
						ExpireTime = content.Element("LicenseExpire").Value.ToDateTime(),
						RegisterTime = content.Element("RegisterTime").Value.ToDateTime()
					}
				};
			}
		}

		/// <summary>
		/// Looks up the license bound to this machine's fingerprint and always sends HistoryCode 0;
		/// result codes 0 and 11 return the license.
		/// </summary>
		public async Task<IxtelinLicenseResult<Ixtelin.License.License>> GetCurrentLicenseAsync(MachineID machineID)
		{
			Dictionary<string, object> values = new Dictionary<string, object>
			{
				{
					"DeviceFingerprint",
					machineID.ToDeviceFingerprintBase64()
				},
				{
					"HistoryCode",
					0
				}
			};
			HttpRequestMessage request = CreateRequest("license/get", values);
			IxtelinLicenseRequestException exception = new IxtelinLicenseRequestException();
			XElement content = await (await _client.SendAsync(request)).ExtractAsync(exception);
			exception.ResultCode = content.Element("ResultCode").Value.ToInt();
			exception.ResultMessage = content.Element("ResultMsg").Value;
			switch (exception.ResultCode)
			{
			default:
				throw exception;
			case 0:
			case 11:
				return new IxtelinLicenseResult<Ixtelin.License.License>
				{
					Time = exception.Time,
					Data = new Ixtelin.License.License
					{
						Code = content.Element("LicenseCode").Value,
						ExpireTime = content.Element("LicenseExpire").Value.ToDateTime(),
						RegisterTime = content.Element("RegisterTime").Value.ToDateTime()
					}
				};
			// These listed codes throw exactly as the default branch does.
			case -7:
			case -6:
			case -5:
			case -4:
			case -3:
			case -2:
			case -1:
			case 1:
			case 2:
			case 3:
			case 4:
			case 5:
				throw exception;
			}
		}

		/// <summary>
		/// Queries license/post by serial number and product code, adding each only when non-empty,
		/// so with both empty the App element carries just AppID. Only result code 4 returns a
		/// license; every other code, including 0, is thrown.
		/// </summary>
		public async Task<IxtelinLicenseResult<Ixtelin.License.License>> GetLicenseAsync(DeviceIdentity deviceID)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			if (!string.IsNullOrEmpty(deviceID.SerialNumber))
			{
				dictionary.Add("SerialNumber", deviceID.SerialNumber);
			}
			if (!string.IsNullOrEmpty(deviceID.ProductCode))
			{
				dictionary.Add("ProdCode", deviceID.ProductCode);
			}
			Dictionary<string, object> values = dictionary;
			HttpRequestMessage request = CreateRequest("license/post", values);
			IxtelinLicenseRequestException exception = new IxtelinLicenseRequestException();
			XElement content = await (await _client.SendAsync(request)).ExtractAsync(exception);
			exception.ResultCode = content.Element("ResultCode").Value.ToInt();
			exception.ResultMessage = content.Element("ResultMsg").Value;
			return exception.ResultCode switch
			{
				4 => new IxtelinLicenseResult<Ixtelin.License.License>
				{
					Time = exception.Time,
					Data = new Ixtelin.License.License
					{
						Code = content.Element("LicenseCode").Value,
						ExpireTime = content.Element("LicenseExpire").Value.ToDateTime(),
						RegisterTime = content.Element("RegisterTime").Value.ToDateTime()
					}
				}, 
				_ => throw exception, 
			};
		}

		/// <summary>
		/// Asks licensemachine/get about the fingerprint: result code -17 gives true, code 10 gives
		/// false, and any other code throws instead of answering.
		/// </summary>
		public async Task<bool> IsRegisteredFreeTrialAsync(MachineID machineID)
		{
			string deviceFingerprint = machineID.ToDeviceFingerprintBase64();
			Dictionary<string, object> values = new Dictionary<string, object> { 
			{
				"DeviceFingerprint",
				deviceFingerprint
			} };
			HttpRequestMessage request = CreateRequest("licensemachine/get", values);
			IxtelinLicenseRequestException exception = new IxtelinLicenseRequestException();
			XElement content = await (await _client.SendAsync(request)).ExtractAsync(exception);
			exception.ResultCode = content.Element("ResultCode").Value.ToInt();
			exception.ResultMessage = content.Element("ResultMsg").Value;
			switch (exception.ResultCode)
			{
			default:
				throw exception;
			case -17:
				return true;
			case 10:
				return false;
			}
		}

		/// <summary>
		/// Registers a free trial for the fingerprint at licensemachine/post; only result code 7
		/// returns the new license.
		/// </summary>
		public async Task<IxtelinLicenseResult<Ixtelin.License.License>> RegisterFreeTrialAsync(MachineID machineID)
		{
			string deviceFingerprint = machineID.ToDeviceFingerprintBase64();
			Dictionary<string, object> values = new Dictionary<string, object> { 
			{
				"DeviceFingerprint",
				deviceFingerprint
			} };
			HttpRequestMessage request = CreateRequest("licensemachine/post", values);
			IxtelinLicenseRequestException exception = new IxtelinLicenseRequestException();
			XElement content = await (await _client.SendAsync(request)).ExtractAsync(exception);
			exception.ResultCode = content.Element("ResultCode").Value.ToInt();
			exception.ResultMessage = content.Element("ResultMsg").Value;
			switch (exception.ResultCode)
			{
			default:
				throw exception;
			case 7:
				return new IxtelinLicenseResult<Ixtelin.License.License>
				{
					Time = exception.Time,
					Data = new Ixtelin.License.License
					{
						Code = content.Element("LicenseCode").Value,
						ExpireTime = content.Element("LicenseExpire").Value.ToDateTime(),
						RegisterTime = content.Element("RegisterTime").Value.ToDateTime()
					}
				};
			}
		}

		/// <summary>
		/// Checks the URL parts, then builds a POST request. For example, server S, version 1 and
		/// path license/get give S/1/license/get. Credential checks run inside CreateParameters, so
		/// a missing token also surfaces from this call.
		/// </summary>
		private HttpRequestMessage CreateRequest(string path, Dictionary<string, object> parameters)
		{
			if (string.IsNullOrEmpty(_serverUrl))
			{
				throw new System.InvalidOperationException("_serverUrl url can not be null or empty");
			}
			if (string.IsNullOrEmpty(_apiVersion))
			{
				throw new System.InvalidOperationException("_apiVersion url can not be null or empty");
			}
			if (string.IsNullOrEmpty(path))
			{
				throw new System.ArgumentNullException("urlFuncPart");
			}
			string url = $"{_serverUrl}/{_apiVersion}/{path}";
			HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url);
			// The body is the XML built by CreateParameters, encoded as UTF-8, and its content
			// type is replaced with application/xml.
			StringContent content = new StringContent(CreateParameters(parameters).ToString(), Encoding.UTF8);
			content.Headers.ContentType = new MediaTypeHeaderValue("application/xml");
			request.Content = content;
			return request;
		}

		/// <summary>
		/// Verifies the four credentials, then wraps the parameters in a COP root holding User (ID
		/// and Token), AppList containing an App element with the parameters plus AppID, and
		/// ServiceCode.
		/// </summary>
		private XElement CreateParameters(Dictionary<string, object> parameters)
		{
			if (string.IsNullOrEmpty(_userUUID))
			{
				throw new System.InvalidOperationException("_userUUID can not be null or empty");
			}
			if (string.IsNullOrEmpty(_userToken))
			{
				throw new System.InvalidOperationException("_userToken can not be null or empty");
			}
			if (string.IsNullOrEmpty(_appID))
			{
				throw new System.InvalidOperationException("_appID can not be null or empty");
			}
			if (string.IsNullOrEmpty(_serviceCode))
			{
				throw new System.InvalidOperationException("_serviceCode can not be null or empty");
			}
			// Add changes the caller's dictionary and throws ArgumentException if it already holds
			// an AppID key, so each dictionary can pass through here only once.
			parameters.Add("AppID", _appID);
			XElement content = CreateParametersRecursively("App", parameters);
			XElement xElement = new XElement("COP", new XElement("User", new XElement("ID", _userUUID), new XElement("Token", _userToken)), new XElement("AppList", content), new XElement("ServiceCode", _serviceCode));
			return xElement;
		}

		/// <summary>
		/// Turns a dictionary into an element with the given name. Nested Dictionary&lt;string,
		/// object&gt; values become child elements built the same way, and any other value becomes
		/// a leaf whose text XElement derives from the value. Keys must be valid XML names, or
		/// XElement throws.
		/// </summary>
		private XElement CreateParametersRecursively(XName name, Dictionary<string, object> values)
		{
			XElement xElement = new XElement(name);
			foreach (KeyValuePair<string, object> value in values)
			{
				if (value.Value is Dictionary<string, object> values2)
				{
					xElement.Add(CreateParametersRecursively(value.Key, values2));
				}
				else
				{
					xElement.Add(new XElement(value.Key, value.Value));
				}
			}
			return xElement;
		}
	}
}
