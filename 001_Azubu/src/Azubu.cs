/*
 * Fetches stream details for a broadcaster key by HTTP GET, stores the response headers, body and
 * status code in the results, then copies fields from the JSON "data" object. Returns
 * invalid-argument without a key, and false when there is no response or parsing fails.
 */
using System;
using System.Net;
using System.IO;
using Newtonsoft.Json.Linq;

namespace Azubu {
	public class Azubu {
		/// <summary>
		/// A configured app setting overrides the built-in default.
		/// </summary>
		public static readonly string BASEURL = System.Configuration.ConfigurationManager.AppSettings["AzubuBaseURL"] ?? @"http://web-api.azubu.tv/stream/broadcaster-key/";

		public static HRESULT GetStreamInfo(XSplitServicesFrameworkLib.IXSplitServicesPrivateStorage pParams, XSplitServicesFrameworkLib.IXSplitServicesPrivateStorage pResults) {
			string sKey = null;
			HRESULT res = HRESULT._OK;

			try {
				// A failed lookup is swallowed, leaving the key null for the invalid-argument
				// check.
				sKey = pParams["key"];
			} catch (Exception) { }

			if (string.IsNullOrEmpty(sKey)) {
				return HRESULT._E_INVALIDARG;
			}

			// The key is appended without a separator, so the base URL needs its trailing slash.
			var url = string.Format("{0}{1}", BASEURL, sKey);
			var requestAPI = System.Net.WebRequest.Create(url);
			requestAPI.Method = "GET";

			WebResponse response = null;
			try {
				response = requestAPI.GetResponse();
			} catch (WebException e) {
				// Error statuses still record body and code, but response stays null, so the
				// result is false.
				if (e.Response != null) {
					pResults["responseHeader"] = e.Response.Headers.ToString();
					using (var sr = new StreamReader(e.Response.GetResponseStream())) {
						pResults["responseContent"] = sr.ReadToEnd();
					}
					pResults["responseCode"] = (e.Response as HttpWebResponse).StatusCode.ToString();
				}
			}

			if (response != null) {
				pResults["responseHeader"] = response.Headers.ToString();
				using (var sr = new StreamReader(response.GetResponseStream())) {
					pResults["responseContent"] = sr.ReadToEnd();
				}
				pResults["responseCode"] = (response as HttpWebResponse).StatusCode.ToString();

				try {
					// A missing field or non-JSON body jumps to the catch, and fields already
					// written stay.
					JToken data = JToken.Parse(pResults["responseContent"])["data"];
					pResults["stream_url"] = data["stream_url"].ToString();
					pResults["stream_name"] = data["stream_name"].ToString();
					pResults["user_name"] = data["user_name"].ToString();
					pResults["channel_name"] = data["channel_name"].ToString();
				} catch (Exception) {
					res = HRESULT._FALSE;
				}
			} else {
				res = HRESULT._FALSE;
			}

			return res;
		}
	}
}
