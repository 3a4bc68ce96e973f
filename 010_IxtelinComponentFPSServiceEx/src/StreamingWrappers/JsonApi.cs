using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Ixtelin.Component.FPSServiceEx.Models;
using Newtonsoft.Json.Linq;

namespace Ixtelin.Component.FPSServiceEx.StreamingWrappers
{
    /// <summary>
    ///     One call to a platform's JSON web API: the answer's object on success, null on an error
    ///     status, and null with the network-error flag when the platform could not be reached.
    /// </summary>
    static class JsonApi
    {
        public static async Task<NetworkResult<JObject>> CallAsync(string platform, HttpMethod method, string url, string bearerToken = null, HttpContent content = null)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    var request = new HttpRequestMessage(method, url) { Content = content };
                    if (bearerToken != null)
                        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", bearerToken);
                    var response = await client.SendAsync(request);
                    var body = await response.Content.ReadAsStringAsync();
                    return new NetworkResult<JObject>(response.IsSuccessStatusCode ? JObject.Parse(body) : null);
                }
            }
            catch (Exception ex)
            {
                FPSService.Instance.PrintLog(platform + " " + url + " Ex:" + ex.Message);
                return new NetworkResult<JObject>(null, ex.IsNetWorkError() || ex is HttpRequestException);
            }
        }
    }
}
