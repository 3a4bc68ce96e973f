/*
 * Fetches channel credentials from the control server. GetChannel sends a form-encoded POST with
 * the client ID and MAC address to "/channel" under the server URL, authenticated with a bearer
 * token, and turns the JSON reply into a ChannelInfo. Init must set a non-empty URL and token
 * first, or CreateRequest throws.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using RestrictionsChannel.Commons;

namespace RestrictionsChannel.RemoteControls
{
    public class RemoteController : IRemoteController
    {
        private string _serverUrl;
        private string _token;

        public async Task<ChannelInfo> GetChannel(string clientID, string macAddress)
        {
            using (var client = new HttpClient())
            {
                var parameters = new Dictionary<string, object>() {
					{"client_id", clientID},
					{"mac_address", macAddress},
				};

                using (var request = CreateRequest(HttpMethod.Post, "/channel"))
                {
                    request.Content = CreatePostBody(parameters);

                    using (var response = await client.SendAsync(request))
                    {
                        // Any non-success status throws HttpRequestException before the body is
                        // read.
                        response.EnsureSuccessStatusCode();

                        var content = await response.Content.ReadAsStringAsync();

                        try
                        {
                            // A body that fails to parse becomes a FormatException carrying the
                            // raw response text.
                            return await Task.Run(() => ChannelInfo.FromJson(JObject.Parse(content)));
                        }
                        catch (Exception ex)
                        {
                            throw ExceptionFactory.CreateJsonFormatError(ex, content);
                        }
                    }
                }
            }
        }

        public void Init(string serverUrl, string token)
        {
            _serverUrl = serverUrl;
            _token = token;
        }

        private HttpContent CreatePostBody(Dictionary<string, object> parameters)
        {
            var sb = new StringBuilder();

            foreach (var pair in parameters)
            {
                sb.Append(string.Format("&{0}={1}", pair.Key, Uri.EscapeDataString(Convert.ToString(pair.Value))));
            }

            // Removes the '&' written before the first pair, so client_id=a and mac_address=b
            // become client_id=a&mac_address=b.
            sb.Remove(0, 1);

            return new StringContent(sb.ToString(), Encoding.UTF8, "application/x-www-form-urlencoded");
        }

        private HttpRequestMessage CreateRequest(HttpMethod method, string pathFormat, params object[] parameters)
        {
            if (string.IsNullOrEmpty(_serverUrl))
            {
                throw new InvalidOperationException("ServerUrl is empty.");
            }

            if (string.IsNullOrEmpty(_token))
            {
                throw new InvalidOperationException("Token is empty.");
            }

            // The path is a format string filled from parameters; "/channel" has no placeholders
            // and passes through unchanged.
            var path = string.Format(pathFormat, parameters);
            var url = UrlHelper.Combine(_serverUrl, path);

            return new HttpRequestMessage(method, url) {
				Headers = {
					{"Authorization", string.Format("Bearer {0}", _token)}
				},
			};
        }
    }
}
