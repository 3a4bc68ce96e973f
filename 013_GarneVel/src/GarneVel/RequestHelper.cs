/*
 * Builds the create-stream request and parses its reply without a JSON library. The request is a
 * POST to "{serverUri}/streaming". Its body is a form-encoded list of the stream fields, with
 * protocol fixed to rtsp and type to live. The token goes in a bearer header. The reply is read
 * back by splitting a flat object on commas and colons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Http;
using System.Net.Http.Headers;

namespace GarneVel
{
    public class RequestHelper
    {
        string _serverUri;
        string _uuId;

        string _clientId;


        public RequestHelper(string serverUri, string clientId)
        { 
            _serverUri = serverUri;
            _clientId = clientId;
        }


        public HttpRequestMessage GetCreateStreamRequest(string title, string tag, string description, string token)
        { 
            string url = string.Format("{0}/{1}",_serverUri,"streaming");

            var request =  new HttpRequestMessage(HttpMethod.Post,url);

            Dictionary<string, string> paramers = new Dictionary<string, string>();
            paramers.Add("streaming_title", title);
            paramers.Add("client_id",_clientId);
            paramers.Add("tag", tag);
            paramers.Add("streaming_description",description);
            paramers.Add("streaming_protocol", "rtsp");
            paramers.Add("streaming_type","live");
           


            // Each value is percent-escaped and a null value becomes empty, so a space or
            // ampersand in a title cannot split the form fields.
            string parameters = CreateContentParam(paramers);

            var content = new StringContent( parameters, Encoding.UTF8);
            content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
            // The token is percent-escaped before it is placed in the header.
            request.Headers.Add("Authorization", "Bearer " + Uri.EscapeDataString(token));
          
            request.Content = content;
            return request;
                
        }


        /// <summary>
        /// Reads a flat object by position. The outer two characters are dropped, pairs are split
        /// on commas, and each pair is split on its colon. Quotes are then replaced with spaces and
        /// trimmed. For example, {"port":"1935","auth":"x"} gives port = 1935 and auth = x. A pair
        /// whose value holds a colon or comma does not survive the split, and on a duplicate key
        /// the first value is kept.
        /// </summary>
        public Dictionary<string, string> GetResultInfo(string content)
        { 
            content = content.Trim();

            content = content.Remove(0, 1);

            content = content.Remove(content.Length - 1, 1);

            string[] results = content.Split(',');

            Dictionary<string, string> paramers = new Dictionary<string, string>();

            foreach (string res in results) { 
            
            
                if(!string.IsNullOrEmpty(res))
                { 
                    string[] field = res.Split(':');
                    if (field.Length == 2)
                    {

                        string key = field[0].Replace('"', ' ').Trim();
                        string value = field[1].Replace('"', ' ').Trim();
                        if (!paramers.Keys.Contains(key))
                        { 
                            paramers.Add(key,value);
                        }
                    }
                
                }
            }
            return paramers;
        }

        string CreateContentParam(Dictionary<string, string> parameters)
        {
            StringBuilder builder = new StringBuilder();

            foreach (KeyValuePair<string, string> item in parameters)
            {
              
                builder.Append(item.Key);
                builder.Append("=");
                builder.Append(Uri.EscapeDataString(item.Value ?? string.Empty));
                builder.Append("&");
            }
            // Drops the trailing ampersand. The only caller passes six entries, and an empty
            // dictionary would make this index negative.
            builder = builder.Remove(builder.Length - 1, 1);
            return builder.ToString();
        }

        string CreateBodyParam(Dictionary<string, string> parameters)
        {
            StringBuilder builder = new StringBuilder();
            foreach (KeyValuePair<string, string> item in parameters)
            {
                builder.Append(item.Key);
                builder.Append(":");
                builder.Append(item.Value);
                builder.Append(",");
            }

            return builder.ToString();
        }

    }



    


}
