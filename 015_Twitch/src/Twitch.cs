/*
 * Exposes Twitch REST calls and chat startup as static entry points. Each one reads string inputs
 * from one private-storage object and writes outputs into another. The HTTP methods share one
 * path: they copy named parameters inside a try, reject empty required ones with S_INVALIDARG, and
 * send a request with a Client-ID header and, where needed, an OAuth Authorization header. They
 * then store the raw headers, body and status name, and parse the JSON body into flat keys. List
 * results use keys with a 1-based index suffix plus a count key. GetBestIngest adds live ping
 * measurement and ranking, and InitChat creates and starts a TwitchChat for the caller.
 */
using ChatSharp;
using ChatSharp.Events;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Globalization;
using XSplitServicesFrameworkLib;
using VHMediaCOMLib;

namespace Twitch
{
    /// <summary>
    /// Holds no instance state. The only shared values are the two base URLs, read once from
    /// application settings, so the methods can be called independently and in any order.
    /// </summary>
    public static class Twitch
    {
        /// <summary>
        /// Base URL for the REST calls other than GetOAuthUri. The TwitchApiURL app setting
        /// overrides the default; a missing setting yields null from AppSettings, which selects the
        /// fallback.
        /// </summary>
        private static readonly string ApiUrl = System.Configuration.ConfigurationManager.AppSettings["TwitchApiURL"] ?? "https://api.twitch.tv/kraken";
        /// <summary>
        /// Base host used only by GetRoomMemberships. It is set by the TwitchChatDepotURL setting
        /// and uses the same null fallback.
        /// </summary>
        private static readonly string ChatDepotUrl = System.Configuration.ConfigurationManager.AppSettings["TwitchChatDepotURL"] ?? "https://chatdepot.twitch.tv";

        /// <summary>
        /// Working record for GetBestIngest. It holds the ingest fields copied from the JSON plus
        /// the ping statistics gathered for that ingest, so entries can be reordered by latency
        /// without losing their data.
        /// </summary>
        private class IngestWithPings
        {
            /// <summary>
            /// Mean ping copied from XSplitPingTester.GetStats. The ranking in GetBestIngest sorts
            /// ascending on this value alone.
            /// </summary>
            public float average;
            /// <summary>
            /// Jitter and the sample count are copied to the results but take no part in the
            /// ordering.
            /// </summary>
            public float jitter;
            public uint count;

            public string id;
            public string name;
            public string url_template;
            /// <summary>
            /// The url_template with the {stream_key} placeholder removed. This is the address
            /// handed to the ping tester.
            /// </summary>
            public string url;
            /// <summary>
            /// Holds the ingest's JSON "default" field as text; the underscore keeps the name clear
            /// of the C# keyword.
            /// </summary>
            public string _default;
            public string availability;
        }

        /// <summary>
        /// Builds the authorization-code sign-in URL and stores it under "uri", with no network
        /// call. client_id and redirect_uri are required, and scope falls back to a fixed list.
        /// </summary>
        public static HRESULT GetOAuthUri(IXSplitServicesPrivateStorage pParams, IXSplitServicesPrivateStorage pResults)
        {
            string nullString = string.Empty;
            string clientId = nullString;
            string scope = nullString;
            string redirectUri = nullString;

            // The reads run in order inside one try. If a lookup throws, every later variable
            // keeps its empty value, so a throw on "client_id" also leaves redirect_uri empty and
            // the method returns S_INVALIDARG.
            try
            {
                clientId = pParams["client_id"];
                redirectUri = pParams["redirect_uri"];
                scope = pParams["scope"];
            }
            catch
            {
                //params are passed as is, no need to handle exception
            }

            if (clientId == string.Empty || redirectUri == string.Empty)
            {
                return GenericErrors.S_INVALIDARG;
            }

            // Scopes are joined with '+', the form-encoded space. A caller-supplied scope is
            // inserted without escaping, so it has to use the same form.
            if (scope == string.Empty)
            {
                scope = "user_read+channel_read+channel_editor+channel_commercial+channel_subscriptions+chat_login";
            }

            // Request OAuth token
            pResults["uri"] = 
                "https://api.twitch.tv/kraken/oauth2/authorize?client_id=" + clientId +
                "&redirect_uri=" + redirectUri +
                "&scope=" + scope + "&response_type=code";

            // The URL uses a fixed api.twitch.tv host rather than ApiUrl, so the TwitchApiURL
            // setting does not affect it. client_id and redirect_uri are inserted as given, so any
            // escaping the redirect URI needs has to be done by the caller.
            return GenericErrors.S_OK;
        }

        /// <summary>
        /// Exchanges an authorization code for a token by POSTing a form to ApiUrl/oauth2/token. It
        /// keeps the raw response in pResults and the token under "access_token". All four inputs
        /// are required.
        /// </summary>
        public static HRESULT GetOAuthInfo(IXSplitServicesPrivateStorage pParams, IXSplitServicesPrivateStorage pResults)
        {
            string nullString = string.Empty;
            string clientId = nullString;
            string clientSecret = nullString;
            string redirectUri = nullString;
            string code = nullString;

            try
            {
                code = pParams["code"];
                clientId = pParams["client_id"];
                clientSecret = pParams["client_secret"];
                redirectUri = pParams["redirect_uri"];
            }
            catch
            {
                //params are passed as is, no need to handle exception
            }

            // Any one of the four being empty, including one left empty because an earlier lookup
            // threw, rejects the call before any request is made.
            if (clientId == string.Empty || clientSecret == string.Empty ||
                code == string.Empty || redirectUri == string.Empty)
            {
                return GenericErrors.S_INVALIDARG;
            }

            // Request OAuth token
            string result = "client_id=" + clientId +
                "&client_secret=" + clientSecret + 
                "&redirect_uri=" + redirectUri +
                "&code=" + code + "&grant_type=authorization_code";

            // The body has the form
            // client_id=...&client_secret=...&redirect_uri=...&code=...&grant_type=authorization_code,
            // with the values concatenated unescaped. ContentLength is set from the UTF-8 byte
            // count rather than the string length, so non-ASCII input still matches the bytes
            // written.
            byte[] resultData = Encoding.UTF8.GetBytes(result);

            WebRequest request = WebRequest.Create(ApiUrl + "/oauth2/token");
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.ContentLength = resultData.Length;

            // The Accept header selects the v3 JSON format. It is set only when the created
            // request is an HttpWebRequest, which is the type an http or https URL produces.
            if (request is HttpWebRequest)
                (request as HttpWebRequest).Accept = "application/vnd.twitchtv.v3+json";

            // The client id is sent both in the form body and in this header.
            request.Headers.Add("Client-ID: " + clientId);

            // The body is fully written and its stream closed before GetResponse is called,
            // matching the declared ContentLength.
            using (Stream stream = request.GetRequestStream())
                stream.Write(resultData, 0, resultData.Length);

            // GetResponse throws a WebException for error status codes and network failures. The
            // call sits outside any try, so such failures reach the caller as exceptions rather
            // than S_FALSE.
            WebResponse response = request.GetResponse();

            pResults["responseHeader"] = response.Headers.ToString();
            using (StreamReader oStreamReader = new StreamReader(response.GetResponseStream()))
                pResults["responseContent"] = oStreamReader.ReadToEnd();
            // Stores the HttpStatusCode enum name, such as "OK", not the numeric code.
            pResults["responseCode"] = (response as HttpWebResponse).StatusCode.ToString();

            JToken parsed;

            // S_FALSE here means the HTTP call completed but the body was not JSON or had no
            // access_token. A missing key gives null and ToString then throws. The raw content
            // stays in pResults for inspection.
            try 
            {
                parsed = JToken.Parse(pResults["responseContent"]);

                pResults["access_token"] = parsed["access_token"].ToString();
            }
            catch (Exception e)
            {
                return GenericErrors.S_FALSE;
            }

            return GenericErrors.S_OK;
        }

        /// <summary>
        /// Same token request as GetOAuthInfo but with the password grant: username and password
        /// replace code and redirect_uri. The scope default here lacks channel_subscriptions.
        /// </summary>
        public static HRESULT GetOAuthInfo2(IXSplitServicesPrivateStorage pParams, IXSplitServicesPrivateStorage pResults)
        {
            string nullString = string.Empty;
            string clientId = nullString;
            string clientSecret = nullString;
            string username = nullString;
            string password = nullString;
            string scope = nullString;

            try
            {
                clientId = pParams["client_id"];
                clientSecret = pParams["client_secret"];
                username = pParams["username"];
                password = pParams["password"];
                scope = pParams["scope"];
            }
            catch
            {
                //params are passed as is, no need to handle exception
            }

            // client_id, client_secret, username and password are required; only scope may be
            // empty.
            if (clientId == string.Empty || clientSecret == string.Empty ||
                username == string.Empty || password == string.Empty)
            {
                return GenericErrors.S_INVALIDARG;
            }

            if (scope == string.Empty)
            {
                scope = "user_read+channel_read+channel_editor+channel_commercial+chat_login";
            }

            // Request OAuth token
            string result = "client_id=" + clientId +
                "&client_secret=" + clientSecret + 
                "&username=" + Uri.EscapeDataString(username) +
                "&password=" + Uri.EscapeDataString(password) + 
                "&scope=" + scope + "&grant_type=password";

            // Only username and password are percent-escaped, since they are arbitrary user text.
            // The client credentials and scope go in verbatim, so scope keeps its '+' separators.
            byte[] resultData = Encoding.UTF8.GetBytes(result);

            WebRequest request = WebRequest.Create(ApiUrl + "/oauth2/token");
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.ContentLength = resultData.Length;

            if (request is HttpWebRequest)
                (request as HttpWebRequest).Accept = "application/vnd.twitchtv.v3+json";

            request.Headers.Add("Client-ID: " + clientId);

            using (Stream stream = request.GetRequestStream())
                stream.Write(resultData, 0, resultData.Length);

            // Network and HTTP error statuses propagate as exceptions here too; only a bad or
            // tokenless body becomes S_FALSE.
            WebResponse response = request.GetResponse();

            pResults["responseHeader"] = response.Headers.ToString();
            using (StreamReader oStreamReader = new StreamReader(response.GetResponseStream()))
                pResults["responseContent"] = oStreamReader.ReadToEnd();
            pResults["responseCode"] = (response as HttpWebResponse).StatusCode.ToString();

            JToken parsed;

            try 
            {
                parsed = JToken.Parse(pResults["responseContent"]);

                pResults["access_token"] = parsed["access_token"].ToString();
            }
            catch (Exception e)
            {
                return GenericErrors.S_FALSE;
            }

            return GenericErrors.S_OK;
        }

        /// <summary>
        /// Fetches ApiUrl/ingests with only the Client-ID header. Each ingest is flattened into
        /// keys suffixed with its 1-based position, so the second ingest's name is "name2", and
        /// "result_count" is added at the end.
        /// </summary>
        public static HRESULT GetIngestList(IXSplitServicesPrivateStorage pParams, IXSplitServicesPrivateStorage pResults)
        {
            string nullString = string.Empty;
            string clientId = nullString;

            try
            {
                clientId = pParams["client_id"];
            }
            catch
            {
                //params are passed as is, no need to handle exception
            }

            // client_id is the only input and is required.
            if (clientId == string.Empty)
            {
                return GenericErrors.S_INVALIDARG;
            }

            WebRequest request = WebRequest.Create(ApiUrl + "/ingests");
            request.Method = "GET";
            request.ContentType = "application/x-www-form-urlencoded";

            if (request is HttpWebRequest)
                (request as HttpWebRequest).Accept = "application/vnd.twitchtv.v3+json";

            request.Headers.Add("Client-ID: " + clientId);

            WebResponse response = request.GetResponse();
                
            pResults["responseHeader"] = response.Headers.ToString();
            using (StreamReader oStreamReader = new StreamReader(response.GetResponseStream()))
                pResults["responseContent"] = oStreamReader.ReadToEnd();
            pResults["responseCode"] = (response as HttpWebResponse).StatusCode.ToString();

            // The counter serves both as the 1-based key suffix and as the final result_count.
            int ingestsCount = 0;

            // A missing field on any ingest makes ToString throw on null, and the method returns
            // S_FALSE. Keys already written for earlier ingests remain, but result_count is not
            // written, so callers should check the return value before reading them.
            try 
            {
                var parsed = JToken.Parse(pResults["responseContent"]);

                var ingests = parsed["ingests"].ToArray(); 

                for (int i = 0; i < ingests.Length; i++)
                {
                    ingestsCount++;

                    pResults["_id" + ingestsCount] = ingests[i]["_id"].ToString();
                    pResults["name" + ingestsCount] = ingests[i]["name"].ToString();
                    pResults["url_template" + ingestsCount] = ingests[i]["url_template"].ToString();
                    pResults["default" + ingestsCount] = ingests[i]["default"].ToString();
                    pResults["availability" + ingestsCount] = ingests[i]["availability"].ToString();
                }

                pResults["result_count"] = ingestsCount.ToString();  
            }
            catch (Exception e)
            {               
                return GenericErrors.S_FALSE;
            }            

            return GenericErrors.S_OK;
        }

        /// <summary>
        /// Reads the authenticated user's own channel from ApiUrl/channel. Both client_id and
        /// access_token are required, and the token is sent in the "Authorization: OAuth" header.
        /// </summary>
        public static HRESULT GetChannel(IXSplitServicesPrivateStorage pParams, IXSplitServicesPrivateStorage pResults)
        {
            string nullString = string.Empty;
            string accessToken = nullString;
            string clientId = nullString;

            try
            {
                accessToken = pParams["access_token"];
                clientId = pParams["client_id"];
            }
            catch
            {
                //params are passed as is, no need to handle exception
            }

            if (clientId == string.Empty || accessToken == string.Empty)
            {
                return GenericErrors.S_INVALIDARG;
            }

            WebRequest request = WebRequest.Create(ApiUrl + "/channel");
            request.Method = "GET";
            request.ContentType = "application/x-www-form-urlencoded";

            if (request is HttpWebRequest)
            {
                (request as HttpWebRequest).Accept = "application/vnd.twitchtv.v3+json";
            }

            request.Headers.Add("Client-ID: " + clientId);
            request.Headers.Add("Authorization: OAuth " + accessToken);

            WebResponse response = request.GetResponse();
                
            pResults["responseHeader"] = response.Headers.ToString();
            using (StreamReader oStreamReader = new StreamReader(response.GetResponseStream()))
                pResults["responseContent"] = oStreamReader.ReadToEnd();
            pResults["responseCode"] = (response as HttpWebResponse).StatusCode.ToString();

            // Seven fields are copied as text. JSON null values become empty strings through
            // JValue.ToString, but an absent key throws and yields S_FALSE, with any fields
            // already copied left in pResults.
            try 
            {
                JToken parsed = JToken.Parse(pResults["responseContent"]);

                pResults["game"] = parsed["game"].ToString();
                pResults["name"] = parsed["name"].ToString();
                pResults["status"] = parsed["status"].ToString();
                pResults["delay"] = parsed["delay"].ToString();
                pResults["stream_key"] = parsed["stream_key"].ToString();
                pResults["logo"] = parsed["logo"].ToString();
                pResults["url"] = parsed["url"].ToString();
            }
            catch (Exception e)
            {               
                return GenericErrors.S_FALSE;
            }

            return GenericErrors.S_OK;
        }

        /// <summary>
        /// Looks up a channel's live stream at ApiUrl/streams/{channel_name} and returns its viewer
        /// count as text under "viewers". The channel name is inserted into the path unescaped.
        /// </summary>
        public static HRESULT GetViewerCount(IXSplitServicesPrivateStorage pParams, IXSplitServicesPrivateStorage pResults)
        {
            string nullString = string.Empty;
            string clientId = nullString;
            string channelName = nullString;

            try
            {
                clientId = pParams["client_id"];
                channelName = pParams["channel_name"];
            }
            catch
            {
                //params are passed as is, no need to handle exception
            }

            if (clientId == string.Empty
                || channelName == string.Empty)
            {
                return GenericErrors.S_INVALIDARG;
            }

            WebRequest request = WebRequest.Create(ApiUrl + "/streams/" + channelName);
            request.Method = "GET";
            request.ContentType = "application/x-www-form-urlencoded";

            if (request is HttpWebRequest)
                (request as HttpWebRequest).Accept = "application/vnd.twitchtv.v3+json";

            request.Headers.Add("Client-ID: " + clientId);

            WebResponse response = request.GetResponse();

            pResults["responseHeader"] = response.Headers.ToString();
            using (StreamReader oStreamReader = new StreamReader(response.GetResponseStream()))
                pResults["responseContent"] = oStreamReader.ReadToEnd();
            pResults["responseCode"] = (response as HttpWebResponse).StatusCode.ToString();

            // When the body's "stream" is JSON null, indexing that null value throws, so the
            // method returns S_FALSE while responseContent still holds the reply.
            try 
            {
                JToken parsed = JToken.Parse(pResults["responseContent"])["stream"];

                pResults["viewers"] = parsed["viewers"].ToString();
            }
            catch (Exception e)
            {               
                return GenericErrors.S_FALSE;
            }

            return GenericErrors.S_OK;
        }

        /// <summary>
        /// Changes a channel's status, game and delay with a form-encoded PUT to
        /// ApiUrl/channels/{channel_name}. The three identity inputs are required, and each of the
        /// three update fields is optional.
        /// </summary>
        public static HRESULT UpdateChannel(IXSplitServicesPrivateStorage pParams, IXSplitServicesPrivateStorage pResults)
        {
            string nullString = string.Empty;
            string accessToken = nullString;
            string clientId = nullString;
            string channelName = nullString;

            try
            {
                accessToken = pParams["access_token"];
                clientId = pParams["client_id"];
                channelName = pParams["channel_name"];
            }
            catch
            {
                //params are passed as is, no need to handle exception
            }

            if (clientId == string.Empty || accessToken == string.Empty ||
                channelName == string.Empty)
            {
                return GenericErrors.S_INVALIDARG;
            }

            // TryGetProperty is used for the optional fields, unlike the indexer reads above, so a
            // missing one does not disturb the others.
            string status = pParams.TryGetProperty("status");
            string game = pParams.TryGetProperty("game");
            string delay = pParams.TryGetProperty("delay");

            //no need to reject empty parameters here, we simply collect those that were passed

            string postData = "";
            // Each present field is escaped and appended, with '&' only between fields. For
            // example, status "Live now" and game "Chess" give
            // channel[status]=Live%20now&channel[game]=Chess. If none are given, the body is empty
            // and ContentLength is 0.
            if (!string.IsNullOrEmpty(status))
            {
                postData += "channel[status]=" + Uri.EscapeDataString(status);
            }

            if (!string.IsNullOrEmpty(game))
            {
                if (postData != string.Empty)
                    postData += "&";

                postData += "channel[game]=" + Uri.EscapeDataString(game);
            }

            if (!string.IsNullOrEmpty(delay))
            {
                if (postData != string.Empty)
                    postData += "&";

                postData += "channel[delay]=" + Uri.EscapeDataString(delay);
            }

            byte[] resultData = Encoding.UTF8.GetBytes(postData);

            // The request is sent even when the body is empty.
            WebRequest request = WebRequest.Create(ApiUrl + "/channels/" + channelName);
            request.Method = "PUT";
            request.ContentType = "application/x-www-form-urlencoded";
            request.ContentLength = resultData.Length;

            if (request is HttpWebRequest)
                (request as HttpWebRequest).Accept = "application/vnd.twitchtv.v3+json";

            request.Headers.Add("Client-ID: " + clientId);
            request.Headers.Add("Authorization: OAuth " + accessToken);

            using (Stream stream = request.GetRequestStream())
                stream.Write(resultData, 0, resultData.Length);

            WebResponse response = request.GetResponse();

            pResults["responseHeader"] = response.Headers.ToString();
            using (StreamReader oStreamReader = new StreamReader(response.GetResponseStream()))
                pResults["responseContent"] = oStreamReader.ReadToEnd();
            pResults["responseCode"] = (response as HttpWebResponse).StatusCode.ToString();

            JToken parsed;

            // Success depends only on the body parsing as a JSON object. Reading "name" from an
            // object returns null when the key is absent rather than throwing, so only a
            // non-object or non-JSON body leads to S_FALSE.
            try 
            {
                parsed = JToken.Parse(pResults["responseContent"]);

                var unused = parsed["name"];
            }
            catch (Exception e)
            {
                return GenericErrors.S_FALSE;
            }

            return GenericErrors.S_OK;
        }

        /// <summary>
        /// Requests a commercial break by POSTing the form "length=N" to
        /// ApiUrl/channels/{channel_name}/commercial. Success is judged from the status code, not
        /// from the body.
        /// </summary>
        public static HRESULT StartCommercial(IXSplitServicesPrivateStorage pParams, IXSplitServicesPrivateStorage pResults)
        {
            string nullString = string.Empty;
            string accessToken = nullString;
            string clientId = nullString;
            string channelName = nullString;
            string length = nullString;

            try
            {
                accessToken = pParams["access_token"];
                clientId = pParams["client_id"];
                channelName = pParams["channel_name"];
                // The ?? turns a null lookup into empty, so a missing length falls through to the
                // default below. Because length is read last, a throw on an earlier read also
                // leaves it empty.
                length = pParams["length"] ?? nullString;
            }
            catch
            {
                //params are passed as is, no need to handle exception
            }

            if (clientId == string.Empty || accessToken == string.Empty ||
                channelName == string.Empty)
            {
                return GenericErrors.S_INVALIDARG;
            }

            // For example, with no length given the body becomes length=30. A given value is sent
            // unescaped.
            if (length == string.Empty)
            {
                length = "30"; //we default to a 30-second commercial
            }

            string postData = "length=" + length;
            byte[] resultData = Encoding.UTF8.GetBytes(postData);

            WebRequest request = WebRequest.Create(ApiUrl + "/channels/" + channelName + "/commercial");
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.ContentLength = resultData.Length;

            if (request is HttpWebRequest)
                (request as HttpWebRequest).Accept = "application/vnd.twitchtv.v3+json";

            request.Headers.Add("Client-ID: " + clientId);
            request.Headers.Add("Authorization: OAuth " + accessToken);

            using (Stream stream = request.GetRequestStream())
                stream.Write(resultData, 0, resultData.Length);

            WebResponse response = request.GetResponse();

            pResults["responseHeader"] = response.Headers.ToString();
            using (StreamReader oStreamReader = new StreamReader(response.GetResponseStream()))
                pResults["responseContent"] = oStreamReader.ReadToEnd();
            pResults["responseCode"] = (response as HttpWebResponse).StatusCode.ToString();

            // Only 204 NoContent counts as success, and any other 2xx code such as 200 OK returns
            // S_FALSE. Non-2xx codes never reach this test, because GetResponse throws for them.
            if (pResults["responseCode"] == HttpStatusCode.NoContent.ToString())
                return GenericErrors.S_OK;
            else
                return GenericErrors.S_FALSE;
        }

        /// <summary>
        /// Pages through a channel's followers at ApiUrl/channels/{channel_name}/follows, sending
        /// only the Client-ID header. Each follower is flattened into "follows-..." keys with a
        /// 1-based suffix. The paging links, the total and a comma-joined name list under
        /// "followers" are also stored.
        /// </summary>
        public static HRESULT GetFollowers(IXSplitServicesPrivateStorage pParams, IXSplitServicesPrivateStorage pResults)
        {
            string nullString = string.Empty;
            string clientId = nullString;
            string channelName = nullString;
            string limit = nullString;
            string offset = nullString;
            string direction = nullString;
            string random = nullString;

            try
            {
                clientId = pParams["client_id"];
                channelName = pParams["channel_name"];
                limit = pParams["limit"];
                offset = pParams["offset"];
                direction = pParams["direction"];
                random = pParams["random"];
            }
            catch
            {
                //params are passed as is, no need to handle exception
            }

            if (clientId == string.Empty || channelName == string.Empty)
            {
                return GenericErrors.S_INVALIDARG;
            }

            // Paging defaults are limit 25, offset 0 and direction asc. The values go into the
            // query string unescaped.
            if (limit == string.Empty)
            {
                limit = "25";
            }

            if (offset == string.Empty)
            {
                offset = "0";
            }

            if (direction == string.Empty)
            {
                direction = "asc";
            }

            // random is appended only when it is given. For example, channel "foo" with the
            // defaults gives /channels/foo/follows?direction=asc&limit=25&offset=0.
            WebRequest request = WebRequest.Create(ApiUrl + "/channels/" + channelName + "/follows?direction=" + direction +
                                                   "&limit=" + limit + "&offset=" + offset + (random == string.Empty ? "" : "&random=" + random));
            request.Method = "GET";
            request.ContentType = "application/x-www-form-urlencoded";

            if (request is HttpWebRequest)
                (request as HttpWebRequest).Accept = "application/vnd.twitchtv.v3+json";

            request.Headers.Add("Client-ID: " + clientId);

            WebResponse response = request.GetResponse();
                
            pResults["responseHeader"] = response.Headers.ToString();
            using (StreamReader oStreamReader = new StreamReader(response.GetResponseStream()))
                pResults["responseContent"] = oStreamReader.ReadToEnd();
            pResults["responseCode"] = (response as HttpWebResponse).StatusCode.ToString();

            // _total and both _links entries have to be present. A missing key gives null,
            // ToString throws, and the method returns S_FALSE with only the earlier keys set.
            try 
            {
                var parsed = JToken.Parse(pResults["responseContent"]);        

                pResults["_total"] = parsed["_total"].ToString();
                pResults["_links_next"] = parsed["_links"]["next"].ToString();
                pResults["_links_self"] = parsed["_links"]["self"].ToString();

                var follows = parsed["follows"].ToArray();

                // follows_count is the number of entries in this response, which can differ from
                // _total.
                pResults["follows_count"] = follows.Length.ToString();
                string followersList = "";
                for (int i = 0; i < follows.Length; i++)
                {
                    pResults["follows-created_at" + (i + 1).ToString()] = follows[i]["created_at"].ToString();
                    pResults["follows-_links-self" + (i + 1).ToString()] = follows[i]["_links"]["self"].ToString();
                    pResults["follows-user-_links-self" + (i + 1).ToString()] = follows[i]["user"]["_links"]["self"].ToString();
                    pResults["follows-user-logo" + (i + 1).ToString()] = follows[i]["user"]["logo"].ToString();
                    pResults["follows-user-display_name" + (i + 1).ToString()] = follows[i]["user"]["display_name"].ToString();
                    pResults["follows-user-created_at" + (i + 1).ToString()] = follows[i]["user"]["created_at"].ToString();
                    pResults["follows-user-updated_at" + (i + 1).ToString()] = follows[i]["user"]["updated_at"].ToString();
                    pResults["follows-user-_id" + (i + 1).ToString()] = follows[i]["user"]["_id"].ToString();
                    pResults["follows-user-name" + (i + 1).ToString()] = follows[i]["user"]["name"].ToString();

                    // The comma goes after every name except the last, so followers a, b and c
                    // yield "a,b,c" and an empty page yields an empty string.
                    followersList += follows[i]["user"]["name"].ToString();
                    if (i < follows.Length - 1)
                        followersList += ",";
                }

                pResults["followers"] = followersList;
            }
            catch (Exception e)
            {               
                return GenericErrors.S_FALSE;
            }

            return GenericErrors.S_OK;
        }

        /// <summary>
        /// Same paging and flattening as GetFollowers, but for
        /// ApiUrl/channels/{channel_name}/subscriptions. It also needs access_token in an OAuth
        /// header, has no random option, and adds each subscription's own _id.
        /// </summary>
        public static HRESULT GetSubscribers(IXSplitServicesPrivateStorage pParams, IXSplitServicesPrivateStorage pResults)
        {
            string nullString = string.Empty;
            string accessToken = nullString;
            string clientId = nullString;
            string channelName = nullString;
            string limit = nullString;
            string offset = nullString;
            string direction = nullString;


            try
            {
                accessToken = pParams["access_token"];
                clientId = pParams["client_id"];
                channelName = pParams["channel_name"];
                limit = pParams["limit"];
                offset = pParams["offset"];
                direction = pParams["direction"];
            }
            catch
            {
                //params are passed as is, no need to handle exception
            }

            if (clientId == string.Empty || channelName == string.Empty || accessToken == string.Empty)
            {
                return GenericErrors.S_INVALIDARG;
            }

            // The defaults match GetFollowers, so an empty call asks for the first 25
            // subscriptions in ascending order.
            if (limit == string.Empty)
            {
                limit = "25";
            }

            if (offset == string.Empty)
            {
                offset = "0";
            }

            if (direction == string.Empty)
            {
                direction = "asc";
            }

            WebRequest request = WebRequest.Create(ApiUrl + "/channels/" + channelName + "/subscriptions?direction=" + direction +
                                                   "&limit=" + limit + "&offset=" + offset);
            request.Method = "GET";
            request.ContentType = "application/x-www-form-urlencoded";

            if (request is HttpWebRequest)
                (request as HttpWebRequest).Accept = "application/vnd.twitchtv.v3+json";

            request.Headers.Add("Client-ID: " + clientId);
            request.Headers.Add("Authorization: OAuth " + accessToken);

            WebResponse response = request.GetResponse();
                
            pResults["responseHeader"] = response.Headers.ToString();
            using (StreamReader oStreamReader = new StreamReader(response.GetResponseStream()))
                pResults["responseContent"] = oStreamReader.ReadToEnd();
            pResults["responseCode"] = (response as HttpWebResponse).StatusCode.ToString();

            try 
            {
                var parsed = JToken.Parse(pResults["responseContent"]);        

                pResults["_total"] = parsed["_total"].ToString();
                pResults["_links_next"] = parsed["_links"]["next"].ToString();
                pResults["_links_self"] = parsed["_links"]["self"].ToString();

                // subscriptions_count and the comma-joined "subscribers" list follow the same
                // rules as the follower fields, including S_FALSE when any listed field is
                // missing.
                var subscriptions = parsed["subscriptions"].ToArray();

                pResults["subscriptions_count"] = subscriptions.Length.ToString();
                string subscribersList = "";
                for (int i = 0; i < subscriptions.Length; i++)
                {
                    pResults["subscriptions-_id" + (i + 1).ToString()] = subscriptions[i]["_id"].ToString();
                    pResults["subscriptions-created_at" + (i + 1).ToString()] = subscriptions[i]["created_at"].ToString();
                    pResults["subscriptions-_links-self" + (i + 1).ToString()] = subscriptions[i]["_links"]["self"].ToString();
                    pResults["subscriptions-user-_links-self" + (i + 1).ToString()] = subscriptions[i]["user"]["_links"]["self"].ToString();
                    pResults["subscriptions-user-logo" + (i + 1).ToString()] = subscriptions[i]["user"]["logo"].ToString();
                    pResults["subscriptions-user-display_name" + (i + 1).ToString()] = subscriptions[i]["user"]["display_name"].ToString();
                    pResults["subscriptions-user-created_at" + (i + 1).ToString()] = subscriptions[i]["user"]["created_at"].ToString();
                    pResults["subscriptions-user-updated_at" + (i + 1).ToString()] = subscriptions[i]["user"]["updated_at"].ToString();
                    pResults["subscriptions-user-_id" + (i + 1).ToString()] = subscriptions[i]["user"]["_id"].ToString();
                    pResults["subscriptions-user-name" + (i + 1).ToString()] = subscriptions[i]["user"]["name"].ToString();

                    subscribersList += subscriptions[i]["user"]["name"].ToString();
                    if (i < subscriptions.Length - 1)
                        subscribersList += ",";
                }

                pResults["subscribers"] = subscribersList;
            }
            catch (Exception e)
            {               
                return GenericErrors.S_FALSE;
            }

            return GenericErrors.S_OK;
        }

        /// <summary>
        /// Ranks ingest servers by measured ping. It fetches the ingest list, starts one ping test
        /// per ingest, sleeps for the measuring window, then reads and stops each test while
        /// keeping the list sorted by average latency. The fastest entries are written in the
        /// GetIngestList key format, with average_ping, jitter and count added.
        /// </summary>
        public static HRESULT GetBestIngest(IXSplitServicesPrivateStorage pParams, IXSplitServicesPrivateStorage pResults)
        {
            string nullString = string.Empty;
            string clientId = nullString;

            try
            {
                clientId = pParams["client_id"];
            }
            catch
            {
                //params are passed as is, no need to handle exception
            }

            if (clientId == string.Empty)
            {
                return GenericErrors.S_INVALIDARG;
            }

            // Optional tuning inputs, each parsed later with the invariant culture. Text that is
            // missing or not an integer falls back to a default.
            string count = pParams.TryGetProperty("count");
            string duration = pParams.TryGetProperty("duration");
            string timeout = pParams.TryGetProperty("timeout");
            string interval = pParams.TryGetProperty("interval");

            WebRequest request = WebRequest.Create(ApiUrl + "/ingests");
            request.Method = "GET";
            request.ContentType = "application/x-www-form-urlencoded";

            if (request is HttpWebRequest)
                (request as HttpWebRequest).Accept = "application/vnd.twitchtv.v3+json";

            request.Headers.Add("Client-ID: " + clientId);

            WebResponse response = request.GetResponse();
                
            pResults["responseHeader"] = response.Headers.ToString();
            using (StreamReader oStreamReader = new StreamReader(response.GetResponseStream()))
                pResults["responseContent"] = oStreamReader.ReadToEnd();
            pResults["responseCode"] = (response as HttpWebResponse).StatusCode.ToString();

            int ingestsCount = 0;

            try 
            {
                var parsed = JToken.Parse(pResults["responseContent"]);

                var ingests = parsed["ingests"].ToArray(); 
                
                XSplitPingTester pingTester = new XSplitPingTester();
                List<IngestWithPings> pings = new List<IngestWithPings>();

                int intDuration = 0;
                int intInterval = 0;
                int intTimeout = 0;

                // The fallbacks are timeout 1000, duration 5000 and interval 0.
                if (!int.TryParse(timeout, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out intTimeout))
                    intTimeout = 1000;
                if (!int.TryParse(duration, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out intDuration))
                    intDuration = 5000;
                if (!int.TryParse(interval, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out intInterval))
                    intInterval = 0;

                // Timeout has a floor of 1000, so "500" becomes 1000.
                intTimeout = Math.Max(intTimeout, 1000);

                for (int i = 0; i < ingests.Length; i++)
                {
                    var ingestUrlTemplate = ingests[i]["url_template"].ToString();
                    var ingestId = ingests[i]["_id"].ToString();
                    var ingestName = ingests[i]["name"].ToString();
                    var ingestDefault = ingests[i]["default"].ToString();
                    var ingestAvailability = ingests[i]["availability"].ToString();

                    // For example, a template ending in /app/{stream_key} becomes the same URL
                    // ending in /app/. That string is used both as the ping target and as the
                    // stored url.
                    var ingestAddress = ingestUrlTemplate.Replace("{stream_key}", "");
                    
                    // All tests are started before the single sleep, so one window covers every
                    // ingest. The ingest _id names each test and links it to the later GetStats
                    // and Stop calls.
                    pingTester.Start(ingestId, ingestAddress, 350, 0);

                    pings.Add(new IngestWithPings
                     {
                        _default = ingestDefault, 
                        availability = ingestAvailability,
                        id = ingestId,
                        name = ingestName, 
                        url_template = ingestUrlTemplate,
                        url = ingestAddress
                     }
                    );
                } 

                // The window has a floor of 1000 ms, so duration "300" waits 1000 ms and a missing
                // duration waits 5000 ms. Thread.Sleep blocks the calling thread for that whole
                // time.
                intDuration = Math.Max(intDuration, 1000);
                System.Threading.Thread.Sleep(intDuration);

                for (int i = 0; i < pings.Count(); i ++)
                {
                    uint count2, pingSuccess, pingFail, pingTimeout, pingInterval,
                        pingTimeMax, pingTimeMin;

                    float pingAverage, pingJitter;
                    
                    pingTester.GetStats(pings[i].id, out count2, out pingSuccess, 
                                        out pingFail, out pingTimeout, out pingInterval,
                                        out pingTimeMax, out pingTimeMin, 
                                        out pingAverage, out pingJitter);

                    // Stats are read before Stop, and each test is stopped as soon as its numbers
                    // are copied into the record.
                    pingTester.Stop(pings[i].id);

                    pings[i].average = pingAverage;
                    pings[i].jitter = pingJitter;
                    pings[i].count = count2;

                    // This is an insertion sort done in the same pass. Entries 0..i-1 already hold
                    // stats in ascending order of average, so entry i moves back to sit just after
                    // the last entry whose average is not greater. Entries after i have no stats
                    // yet and are not compared.
                    if (i > 0)
                    {
                        // Trace with averages [10, 30] and a new 20 at i = 2: 20 < 30, so j
                        // becomes 2, and 20 >= 10 breaks the loop. j-- gives 1, and 20 is inserted
                        // at index 1. A new 5 finds no smaller entry, the loop ends with j = 3,
                        // j-- gives 2, and it goes to index 0.
                        int j = 1;
                        if (pings[i].average < pings[i - j].average)
                        {
                            j++;
                            for (; j <= i; j++)
                            {
                                if (pings[i].average >= pings[i - j].average)
                                    break;
                            }
                            j--;

                            // After RemoveAt and Insert, index i holds the entry that was at i-1,
                            // which already has stats, so the outer loop continues at i+1 without
                            // skipping or repeating an ingest. Equal averages are not moved, so
                            // ties keep their list order.
                            var ingestToMove = pings[i];
                            pings.RemoveAt(i);
                            pings.Insert(i - j, ingestToMove);
                        }
                    }
                }

                // count defaults to 1 and has a floor of 1. The output loop also stops at the
                // number of ingests, so count "10" with 4 ingests writes 4 entries and
                // result_count "4".
                int intCount; 
                if (!int.TryParse(count, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out intCount))
                    intCount = 1;

                intCount = Math.Max(intCount, 1);

                for (int i = 0; i < intCount && i < pings.Count(); i++)
                {
                    ingestsCount++;

                    pResults["_id" + ingestsCount] = pings[i].id;
                    pResults["name" + ingestsCount] = pings[i].name;
                  
                    pResults["url_template" + ingestsCount] = pings[i].url_template;
                    pResults["default" + ingestsCount] = pings[i]._default;
                    pResults["availability" + ingestsCount] = pings[i].availability;
                    // The float values use the current culture's ToString, unlike the
                    // invariant-culture parsing of the inputs.
                    pResults["average_ping" + ingestsCount] = pings[i].average.ToString();
                    pResults["jitter" + ingestsCount] = pings[i].jitter.ToString();
                    pResults["count" + ingestsCount] = pings[i].count.ToString();
                }

                pResults["result_count"] = (ingestsCount).ToString();  
            }
            catch (Exception e)
            {               
                return GenericErrors.S_FALSE;
            }            

            return GenericErrors.S_OK;
        }

        /// <summary>
        /// Creates a TwitchChat for the given user and channel, stores it in
        /// pResults.Interface["chat"], attaches the caller's callback from
        /// pParams.Interface["callback"], and starts it. username is required, together with either
        /// a password or an access_token.
        /// </summary>
        public static HRESULT InitChat(IXSplitServicesPrivateStorage pParams, IXSplitServicesPrivateStorage pResults)
        {
            string nullString = string.Empty;
            string username = nullString;
            string password = nullString;
            string accessToken = nullString;
            string channel = nullString;
            string address = nullString;
            string port = nullString;

            try
            {
                username = pParams["username"];
                password = pParams["password"];
                accessToken = pParams["access_token"];
                channel = pParams["channel"];
                address = pParams["address"];
                port = pParams["port"];
            }
            catch
            {
                //params are passed as is, no need to handle exception
            }

            if (username == string.Empty || (password == string.Empty && accessToken == string.Empty))
            {
                return GenericErrors.S_INVALIDARG;
            }

            try
            {
                // An access token takes precedence over a password and is passed in the password
                // position with an "oauth:" prefix. channel, address and port are passed through
                // even when empty.
                if (accessToken != string.Empty)
                    pResults.Interface["chat"] = new TwitchChat(username, "oauth:" + accessToken, channel, address, port);
                else
                    pResults.Interface["chat"] = new TwitchChat(username, password, channel, address, port);
            }
            catch(Exception e)
            {
                // Any constructor exception, not only an allocation failure, is reported as
                // E_OUTOFMEMORY.
                return GenericErrors.E_OUTOFMEMORY;
            }

            // The as casts yield null for an object of another type instead of throwing, so only a
            // failing Interface lookup returns S_INVALIDARG. In that case the chat object stays in
            // pResults but is never started. Start runs only after the callback has been assigned.
            try
            {
                (pResults.Interface["chat"] as TwitchChat).Callback = pParams.Interface["callback"] as IXSplitServicesChatCallback;
            }
            catch
            {
                return GenericErrors.S_INVALIDARG;
            }

            (pResults.Interface["chat"] as TwitchChat).Start();

            return GenericErrors.S_OK;
        }

        /// <summary>
        /// Lists the chat rooms that the token's user belongs to, from
        /// ChatDepotUrl/room_memberships. The token is percent-escaped into the query string, and
        /// unlike the REST methods no Client-ID or Accept header is sent.
        /// </summary>
        public static HRESULT GetRoomMemberships(IXSplitServicesPrivateStorage pParams, IXSplitServicesPrivateStorage pResults)
        {
            string nullString = string.Empty;
            string accessToken = nullString;

            try
            {
                accessToken = pParams["access_token"];
            }
            catch
            {
                //params are passed as is, no need to handle exception
            }

            if (accessToken == string.Empty)
            {
                return GenericErrors.S_INVALIDARG;
            }

            WebRequest request = WebRequest.Create(ChatDepotUrl + "/room_memberships?oauth_token=" + Uri.EscapeDataString(accessToken));
            request.Method = "GET";

            WebResponse response = request.GetResponse();
                
            pResults["responseHeader"] = response.Headers.ToString();
            using (StreamReader oStreamReader = new StreamReader(response.GetResponseStream()))
                pResults["responseContent"] = oStreamReader.ReadToEnd();
            pResults["responseCode"] = (response as HttpWebResponse).StatusCode.ToString();

            // roomsCount is the 1-based suffix for each room's keys and becomes the final
            // result_count.
            int roomsCount = 0;

            try 
            {
                var parsed = JToken.Parse(pResults["responseContent"]);

                var rooms = parsed["memberships"].ToArray(); 

                for (int i = 0; i < rooms.Length; i++)
                {
                    roomsCount++;

                    pResults["room-irc_channe" + roomsCount] = rooms[i]["room"]["irc_channel"].ToString();
                    pResults["room-owner_id" + roomsCount] = rooms[i]["room"]["owner_id"].ToString();
                    pResults["room-display_name" + roomsCount] = rooms[i]["room"]["display_name"].ToString();
                    // Servers get a two-part suffix: server position, then room position. The
                    // second server of the first room is "room-server_2_1", and
                    // "room-server_count1" holds how many servers that room has.
                    var servers = rooms[i]["room"]["servers"].ToArray();
                    pResults["room-server_count" + roomsCount] = servers.Length.ToString();
                    for (int j = 0; j < servers.Length; j++)
                        pResults["room-server_" + (j + 1).ToString() + "_" + roomsCount] = servers[j].ToString();

                    // The flags and created_at are copied as text, so a JSON true becomes "True"
                    // through JValue.ToString.
                    pResults["is_owner" + roomsCount] = rooms[i]["is_owner"].ToString();
                    pResults["is_mod" + roomsCount] = rooms[i]["is_mod"].ToString();
                    pResults["is_confirmed" + roomsCount] = rooms[i]["is_confirmed"].ToString();
                    pResults["is_banned" + roomsCount] = rooms[i]["is_banned"].ToString();
                    pResults["created_at" + roomsCount] = rooms[i]["created_at"].ToString();
                }

                // result_count is written only after every room has been processed. Any missing
                // field stops the loop and returns S_FALSE, leaving the earlier rooms' keys in
                // place.
                pResults["result_count"] = roomsCount.ToString();  
            }
            catch (Exception e)
            {               
                return GenericErrors.S_FALSE;
            }            

            return GenericErrors.S_OK;
        }
    }
}
