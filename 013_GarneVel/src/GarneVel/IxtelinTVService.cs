/*
 * Creates a stream over HTTP. The helper builds a form-encoded POST carrying the bearer token, one
 * shared HttpClient sends it, and the helper's flat parser turns the reply into key/value pairs.
 * The reply goes into a DataResult whose status starts as the HTTP status. That status is
 * overridden when the body reports an error or is empty.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace GarneVel
{
    public class IxtelinTVService :ITVService
    {
        string token;
        string clientId;
        string serviceUri;
      



        RequestHelper _helper;
        HttpClient _client;



        /// <summary>
        /// The service URI and client id go to the helper, while the token is kept here and passed
        /// to it on each call.
        /// </summary>
        public IxtelinTVService(string token,string serviceUri,string clientId)
        { 
            this.token = token;
            this.clientId = clientId;
            this.serviceUri = serviceUri;
            _helper = new RequestHelper(serviceUri, clientId);
            _client = new HttpClient();
        }

        public async Task<DataResult<StreamInfo>> CreateStream(string title, string tag, string description)
        {
            var request = _helper.GetCreateStreamRequest(title, tag, description, token);

            var response = await _client.SendAsync(request);

            DataResult<StreamInfo> state = new DataResult<StreamInfo>();

            state.Result = response.StatusCode;

            // Only 200 and 201 bodies are parsed. Any other status leaves Data null and puts the
            // status name, for example "Unauthorized", in StatusMsg.
            if (response.StatusCode == System.Net.HttpStatusCode.OK || response.StatusCode == System.Net.HttpStatusCode.Created)
            { 

                string content = await response.Content.ReadAsStringAsync();

                if(!string.IsNullOrEmpty(content))
                { 
                   Dictionary<string, string> results = _helper.GetResultInfo(content);
                    if (results.Count > 0)
                    {
                        // An "error" key is checked before a stream id. It turns the result into
                        // Forbidden even though the HTTP call succeeded.
                        if (results.ContainsKey("error"))
                        {
                            state.StatusMsg = results["error"];
                            state.Result = System.Net.HttpStatusCode.Forbidden;

                        }
                        else if (results.ContainsKey("streaming_id"))
                        {
                            // Once streaming_id is present, the other four keys must be present
                            // too, or the indexer throws KeyNotFoundException.
                            StreamInfo info = new StreamInfo();
                            info.auth = results["auth"];
                            info.endpoint = results["endpoint"];
                            info.port = results["port"];
                            info.protocl = results["protocl"];
                            info.streaming_id = results["streaming_id"];
                            state.Data = info;
                        }
                    }
                
                }
                else
                { 
                    state.StatusMsg = "message is empty";
                    state.Result = System.Net.HttpStatusCode.NotFound;
                }
            
            
            }
            else
                state.StatusMsg =  response.StatusCode.ToString();
           
            return state;
        }
    }
}
