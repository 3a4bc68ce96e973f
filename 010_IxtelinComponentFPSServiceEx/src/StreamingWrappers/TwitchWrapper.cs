/*
 * Connects a Twitch account to the Gamecaster streaming pipeline. The login flow produces a URL
 * whose code value is exchanged through the XSplit services bridge for an OAuth token, and
 * SetAccountInfoAsync stores that token and looks up the channel name. The cached _info and
 * cacheChannel are shared state: starting a broadcast, updating the title, chat and CanStreaming
 * all depend on them, and Deauthorize clears both. Starting a broadcast writes the service name,
 * credentials, token and timeout into Gamecaster properties, calls StartStreaming, then pushes the
 * current game title to the channel.
 */
using System;
using System.Linq;
using System.Text;
using Ixtelin.Evnelia.Model.FPS;
using System.Net.Http;
using System.Net;
using Newtonsoft.Json;
using System.Diagnostics;
using XSplitServicesFrameworkLib;
using System.Web.Script.Serialization;
using System.Web;
using System.Net.Sockets;
using Ixtelin.Component.FPSServiceEx.Models.Account;
using Ixtelin.Component.FPSServiceEx.Models;
using System.Windows;
using System.ComponentModel.Composition;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Ixtelin.Component.FPSServiceEx.Models.InGame;
using System.Linq.Expressions;

namespace Ixtelin.Component.FPSServiceEx.StreamingWrappers
{
    /// <summary>
    /// Exported under IStreamingWrapper so MEF can supply it wherever that interface is imported.
    /// </summary>
    [Export(typeof(IStreamingWrapper))]
    class TwitchWrapper : IStreamingWrapper
    {
        /// <summary>
        /// Account settings last accepted by SetAccountInfoAsync; null before that and after
        /// Deauthorize. Every network call first checks its Token.
        /// </summary>
        TwitchInfo _info = null;
        /// <summary>
        /// Service key passed to the services bridge queries and written into the Gamecaster
        /// service-name property.
        /// </summary>
        string serviceName = "twitch";
        /// <summary>
        /// Public channel address, set only after SetAccountInfoAsync has resolved a channel.
        /// </summary>
        public string ShareLink
        {
            get;
            private set;
        }
        /// <summary>
        /// Last title passed to SetTitleAsync, stored even when the channel update is skipped.
        /// </summary>
        public GameTitleInfo Title
        {
            get;
            private set;
        }
        public StreamingPlatform Platform
        {
            get { return StreamingPlatform.Twitch; }
        }

        /// <summary>
        /// Seconds recorded by SetDelay; StartStreamingAsync passes the current value back through
        /// SetDelay.
        /// </summary>
        public int Delay
        {
            get;
            private set;
        }
        /// <summary>
        /// Channel resolved from the token. CanStreaming reports whether it is set, and
        /// SetTitleAsync and InitChatAsync fetch it when it is null.
        /// </summary>
        private StreamingChannel cacheChannel;
        /// <summary>
        /// The one chat connection, created by InitChatAsync with the current _info and stopped by
        /// CloseChatAsync or Deauthorize.
        /// </summary>
        private TwitchChatHelper chatHelper = null;
        /// <summary>
        /// Client credentials sent with the OAuth exchanges and written into Gamecaster properties
        /// for broadcasting.
        /// </summary>
        private const string twitchClientId = "YOUR_TWITCH_CLIENT_ID";
        private const string twitchSecret = "YOUR_TWITCH_CLIENT_SECRET";
        /// <summary>
        /// Redirect target for the login page; GetAuthCode checks a URL's host against it to tell
        /// that the login has finished.
        /// </summary>
        private const string twitchRedirect = "http://www.vendor.example/";

        /// <summary>
        /// Copies the dynamic fields into a TwitchInfo and returns the channel name, or null with a
        /// network-error flag when no channel could be found.
        /// </summary>
        public async Task<NetworkResult<string>> SetAccountInfoAsync(dynamic info)
        {
            try
            {
                var tempInfo = new TwitchInfo()
                {
                    Bitrate = info.Bitrate,
                    ServerId = info.ServerId,
                    ServerName = info.ServerName,
                    ServerUrl = info.ServerUrl,
                    Token = info.Token,
                };
                // Same settings with a cached channel: the cached name is returned with no network
                // call.
                if (_info != null && _info.Equals(tempInfo) && cacheChannel != null)
                {
                    return new NetworkResult<string>(cacheChannel.Name);
                }
                _info = tempInfo;
                // GetChannelAsync reads _info, so the assignment above must come first. If the
                // lookup fails, the new token stays stored anyway.
                var channel = await GetChannelAsync();
                // The network-error flag is passed on so callers can tell a dropped connection
                // from other failures; the previous account's channel is dropped.
                if (channel.Result == null)
                {
                    cacheChannel = null;
                    return new NetworkResult<string>(null, channel.IsNetworkErr);
                }
                cacheChannel = channel.Result;
                ShareLink = String.Format("http://www.twitch.tv/{0}", cacheChannel.Name);
                return new NetworkResult<string>(channel.Result.Name);
            }
            catch (Exception ex)
            {
                FPSService.Instance.PrintLog("Twitch SetAccountInfo ex:" + ex);
                // Only network errors are flagged; any other exception falls through to the
                // default empty result.
                if (ex.IsNetWorkError())
                    return new NetworkResult<string>(null, true);
            }
            return new NetworkResult<string>();
        }

        /// <summary>
        /// Exchanges the authorization code from GetAuthCode for an OAuth token through the
        /// services bridge. The returned TwitchInfo carries only the token, and its server and
        /// bitrate fields keep their defaults.
        /// </summary>
        public Task<NetworkResult<object>> GetAccountInfoAsync(object parameter)
        {
            return Task.Run(() =>
            {
                if (parameter == null)
                {
                    return new NetworkResult<object>();
                }
                try
                {
                    string code = parameter.ToString();
                    XSplitServicesQuery query = new XSplitServicesQuery();
                    query["client_id"] = twitchClientId;
                    query["client_secret"] = twitchSecret;
                    query["redirect_uri"] = twitchRedirect;
                    query["code"] = code;
                    // QuerySync blocks, which is why the whole body runs inside Task.Run.
                    var rt = query.QuerySync("twitch", "GetOAuthInfo");
                    string responseContent = rt["responseContent"]; string json = rt["json"];
                    string oauthToken = rt["access_token"];
                    object info = new TwitchInfo()
                    {
                        Token = oauthToken,
                    };
                    return new NetworkResult<object>(info);
                }
                catch (Exception ex)
                {
                    FPSService.Instance.PrintLog("Twitch GetAccountInfo Ex:" + ex);
                    if (ex.IsNetWorkError())
                        return new NetworkResult<object>(null, true);
                }
                return new NetworkResult<object>();
            });
        }

        public async Task<StartStreamingResult> StartStreamingAsync(XsplitGame handle, object parameter = null)
        {
            try
            {
                // Missing account info and a missing channel return different results, so the
                // caller can tell which step is incomplete.
                if (_info == null)
                    return StartStreamingResult.NormalError;
                if (cacheChannel == null)
                    return StartStreamingResult.GetChannelError;
                await SetStreamingToken(_info?.Token);
                await SetDelay(this.Delay);
                // 2000 * 30 is 60000 ms, the same value SetStreamingTimeoutAsync would raise
                // anything lower to.
                await SetStreamingTimeoutAsync(2000 * 30);
                var videoConfig = FPSConfigManager.AllConfig.CaptureConfig.VideoCaptureConfig;
                bool startOk = await XSplitGameCasterEx.Instance.StartStreaming(handle, videoConfig.VideoSaveDirectory);
                if (startOk)
                {
                    // After a successful start, the last known game title is pushed to the
                    // channel. That call is not awaited, so its outcome does not change the Ok
                    // result.
                    var currentGameInfo = FPSService.Instance.LastGameTitleInfo;
                    SetTitleAsync(currentGameInfo);
                    return StartStreamingResult.Ok;
                }
                else
                    return StartStreamingResult.NormalError;
            }
            catch (Exception ex)
            {
                FPSService.Instance.PrintLog("Twitch StartStreamingAsync Ex:" + ex);
                return StartStreamingResult.NormalError;
            }
        }

        /// <summary>
        /// Writes the four Gamecaster properties that select this service and its credentials;
        /// Deauthorize blanks the same four keys.
        /// </summary>
        internal async Task SetStreamingToken(string authToken)
        {
            await XSplitGameCasterEx.Instance.SetGamecasterProperty("streaming\\service-name", serviceName);
            await XSplitGameCasterEx.Instance.SetGamecasterProperty("streaming\\twitch\\client-id", twitchClientId);
            await XSplitGameCasterEx.Instance.SetGamecasterProperty("streaming\\twitch\\client-secret", twitchSecret);
            await XSplitGameCasterEx.Instance.SetGamecasterProperty("streaming\\twitch\\oauth-token", authToken);

        }

        public async Task<bool> StopStreamingAsync()
        {
            return await XSplitGameCasterEx.Instance.StopStreamingAsync();
        }

        /// <summary>
        /// Only records the value; nothing is sent to the service here.
        /// </summary>
        public Task<bool> SetDelay(int seconds)
        {
            return Task.Run(() =>
            {
                Delay = seconds;
                return true;
            });
        }

        /// <summary>
        /// Records the title and fetches the channel if needed. The update is skipped when there is
        /// no channel or no title, or when status and game both already match the cache.
        /// </summary>
        public async Task<NetworkResult<bool>> SetTitleAsync(GameTitleInfo title)
        {
            Title = title;
            if (cacheChannel == null)
            {
                var tempChannel = await GetChannelAsync();
                cacheChannel = tempChannel.Result;
            }
            // && binds tighter than ||, so the last test needs both fields to match. For example,
            // the same status with a new game still sends an update.
            if (cacheChannel == null || title == null || cacheChannel.Status == title.Status && cacheChannel.GameName == title.GameName)
                return new NetworkResult<bool>();
            // The cache changes before UpdateChannel runs and takes its old values back if the
            // update fails, so a repeat call with the same title is sent again.
            var oldStatus = cacheChannel.Status;
            var oldGameName = cacheChannel.GameName;
            cacheChannel.Status = Title.Status;
            cacheChannel.GameName = title.GameName;
            var temp = await UpdateChannel(cacheChannel);
            if (!temp.Result)
            {
                cacheChannel.Status = oldStatus;
                cacheChannel.GameName = oldGameName;
            }
            return temp;
        }
        /// <summary>
        /// Sends a PUT to the Kraken v3 channel endpoint with the OAuth token, and reports true
        /// only when the returned status equals the one sent.
        /// </summary>
        public async Task<NetworkResult<bool>> UpdateChannel(dynamic channel)
        {
            if (String.IsNullOrEmpty(_info.Token))
                return new NetworkResult<bool>();
            string responsStr = null;
            try
            {
                string url = "https://api.twitch.tv/kraken/channels/" + channel.Name;
                // GZip decompression is turned on so the response body is read as plain JSON text.
                HttpClient httpClient = new HttpClient(new HttpClientHandler()
                {
                    AutomaticDecompression = System.Net.DecompressionMethods.GZip,
                });
                httpClient.DefaultRequestHeaders.Add("Accept", "application/vnd.twitchtv.v3+json");
                httpClient.DefaultRequestHeaders.Add("Authorization", string.Format("OAuth {0}", _info?.Token));
                var json = Newtonsoft.Json.JsonConvert.SerializeObject(
                        new
                        {
                            channel = new
                            {
                                status = channel.Status,
                                dealy = channel.Dealy,
                                game = channel.GameName,
                            }
                        }
                    );
                var response = await httpClient.PutAsync(url, new StringContent(json, Encoding.UTF8, "application/json"));
                // Disposing the client here is fine, because PutAsync by default completes only
                // after the response content has been buffered.
                httpClient.Dispose();
                responsStr = await response.Content.ReadAsStringAsync();
                // A success status with an empty body falls through to the final false result.
                if (response.IsSuccessStatusCode)
                {
                    Debug.WriteLine("Update Twitch Channel Success:" + json);
                    if (!string.IsNullOrEmpty(responsStr))
                    {
                        var resultObj = Newtonsoft.Json.JsonConvert.DeserializeObject<dynamic>(responsStr);
                        var cb = resultObj != null;
                        bool isOk = cb && resultObj.status == channel.Status;
                        return new NetworkResult<bool>(isOk);
                    }
                }
                else
                    return new NetworkResult<bool>();
            }
            catch (Exception ex)
            {
                FPSService.Instance.PrintLog(String.Format("Update Twitch Channel Ex :{0} ------responStr:{1}", ex, responsStr));
                if (ex.IsNetWorkError())
                    return new NetworkResult<bool>(false,true);
            }
            return new NetworkResult<bool>(false);
        }

        /// <summary>
        /// Runs the blocking GetChannel on the thread pool.
        /// </summary>
        private Task<NetworkResult<StreamingChannel>> GetChannelAsync()
        {
            return Task.Run(() =>
            {
                return GetChannel();
            });
        }
        /// <summary>
        /// Asks the services bridge for the token's channel and fills only Name. Status and
        /// GameName keep their defaults, so the first SetTitleAsync compares against unset values.
        /// </summary>
        private NetworkResult<StreamingChannel> GetChannel()
        {
            try
            {
                if (String.IsNullOrEmpty(_info?.Token))
                    return new NetworkResult<StreamingChannel>();
                StreamingChannel channel = new StreamingChannel();
                XSplitServicesQuery query = new XSplitServicesQuery();
                query["client_id"] = twitchClientId;
                query["access_token"] = _info?.Token;
                var rt = query.QuerySync(serviceName, "GetChannel");
                var json = rt["responseContent"];
                JavaScriptSerializer js = new JavaScriptSerializer();
                // DynamicJsonConverter lets the parsed object be read with member syntax such as
                // jsonObj.name.
                js.RegisterConverters(new[] { new DynamicJsonConverter() });
                dynamic jsonObj = js.Deserialize(json, typeof(object));
                channel.Name = jsonObj.name;
                return new NetworkResult<StreamingChannel>(channel);
            }
            catch (Exception ex) 
            {
                FPSService.Instance.PrintLog("GetChannel Ex:" + ex);
                if (ex.IsNetWorkError())
                    return new NetworkResult<StreamingChannel>(null,true);
            }
            return new NetworkResult<StreamingChannel>();
        }

        /// <summary>
        /// Inspects a URL the login page has navigated to. The bool is true once the redirect
        /// target has been reached, and the string holds the code when one was found.
        /// </summary>
        public Task<Tuple<string, bool>> GetAuthCode(object data)
        {
            return Task.Run(() =>
            {
                var parameter = data as StreamingLoginParameter;
                if (parameter == null)
                    return new Tuple<string, bool>(null, false);

                Uri url = new Uri(parameter.Url);
                // The code is taken only when the path and query begin with it, and the regex
                // needs a following '&'. For example, '/?code=abc&scope=x' yields ('abc', true).
                // Without an '&' there is no match, and the host check decides instead.
                if (url.PathAndQuery != null && url.PathAndQuery.StartsWith("/?code=") && url.PathAndQuery.Contains("code="))
                {
                    Regex reg = new Regex(@"code=([^&]*)&");
                    var ms = reg.Matches(url.PathAndQuery);
                    if (ms != null && ms.Count > 0)
                    {
                        var gs = ms[0].Groups;
                        if (gs != null && gs.Count > 1)
                        {
                            string code = gs[1].Value;
                            return new Tuple<string, bool>(code, true);
                        }
                    }
                }
                // A URL on the redirect host with no usable code gives (null, true); any other URL
                // gives (null, false).
                if (url.Host.Contains("www.vendor.example"))
                    return new Tuple<string, bool>(null, true);
                else
                    return new Tuple<string, bool>(null, false);
            });
        }
        /// <summary>
        /// Runs the same inspection as GetAuthCode but wraps the tuple in a NetworkResult; a null
        /// parameter gives (null, false).
        /// </summary>
        public Task<NetworkResult<Tuple<string, bool>>> GetAuthCodeAsync(StreamingLoginParameter parameter)
        {
            return Task.Run(() =>
            {
                if (parameter == null)
                    return new NetworkResult<Tuple<string, bool>>(new Tuple<string, bool>(null, false));

                Uri url = new Uri(parameter.Url);
                if (url.PathAndQuery != null && url.PathAndQuery.StartsWith("/?code=") && url.PathAndQuery.Contains("code="))
                {
                    Regex reg = new Regex(@"code=([^&]*)&");
                    var ms = reg.Matches(url.PathAndQuery);
                    if (ms != null && ms.Count > 0)
                    {
                        var gs = ms[0].Groups;
                        if (gs != null && gs.Count > 1)
                        {
                            string code = gs[1].Value;
                            return new NetworkResult<Tuple<string, bool>>(new Tuple<string, bool>(code, true));
                        }
                    }
                }
                if (url.Host.Contains("www.vendor.example"))
                    return new NetworkResult<Tuple<string, bool>>(new Tuple<string, bool>(null, true));
                else
                    return new NetworkResult<Tuple<string, bool>>(new Tuple<string, bool>(null, false));
            });
        }
        /// <summary>
        /// Asks the services bridge for the authorize page address built from the client id and
        /// redirect. The call blocks the caller's thread.
        /// </summary>
        public string GetLoginUrl()
        {
            XSplitServicesQuery query = new XSplitServicesQuery();
            query["client_id"] = TwitchWrapper.twitchClientId;
            query["redirect_uri"] = TwitchWrapper.twitchRedirect;
            var rt = query.QuerySync("twitch", "GetOAuthUri");
            return rt["uri"];
        }

        public async Task SetStreamingTimeoutAsync(int milliseconds)
        {
            // Sets a floor: 60000 or less becomes 60000. For example, 30000 is sent as 60000 and
            // 90000 is sent unchanged.
            if (milliseconds <= 60000)
                milliseconds = 60000;
            await XSplitGameCasterEx.Instance.SetGamecasterProperty("streaming\\service-timeout", milliseconds.ToString());
        }

        /// <summary>
        /// Looks up the channel name again rather than using the cache, then asks the bridge to
        /// start a commercial. Failures are only logged.
        /// </summary>
        internal void StartCommercial()
        {
            if (String.IsNullOrEmpty(_info?.Token))
                return;
            try
            {

                XSplitServicesQuery query = new XSplitServicesQuery();
                query["client_id"] = TwitchWrapper.twitchClientId;
                query["access_token"] = _info?.Token;
                var channel = GetChannel();
                if (channel.Result == null)
                    return;
                query["channel_name"] = channel.Result.Name;
                var rt = query.QuerySync("twitch", "StartCommercial");
                string json = rt["json"];
            }
            catch (Exception ex)
            {
                string errStr = String.Format("StartCommercial err:{0}", ex);
                Debug.WriteLine(errStr);
                FPSService.Instance.PrintLog(errStr);
            }
        }
        /// <summary>
        /// Blanks the Gamecaster service properties and closes chat, then clears the cached channel
        /// and info. After that, CanStreaming returns false and StartStreamingAsync returns
        /// NormalError.
        /// </summary>
        public async void Deauthorize()
        {
            try
            {
                await XSplitGameCasterEx.Instance.SetGamecasterProperty("streaming\\service-name", "");
                await XSplitGameCasterEx.Instance.SetGamecasterProperty("streaming\\twitch\\client-id", "");
                await XSplitGameCasterEx.Instance.SetGamecasterProperty("streaming\\twitch\\client-secret", "");
                await XSplitGameCasterEx.Instance.SetGamecasterProperty("streaming\\twitch\\oauth-token", "");
                await CloseChatAsync();
                cacheChannel = null;
                _info = null;
            }
            catch (Exception ex) 
            {
                FPSService.Instance.PrintLog("Twitch Deauthorize Ex:"+ex);
            }
        }

        public bool CanStreaming()
        {
            return (cacheChannel != null);
        }

        /// <summary>
        /// Reuses the helper while it is connected. Otherwise it stops any old helper and starts a
        /// new one with the current info on the cached channel's name.
        /// </summary>
        public async Task<bool> InitChatAsync()
        {
            if (cacheChannel == null)
            {
                var temp = await GetChannelAsync();
                cacheChannel = temp.Result;
            }
            if (cacheChannel == null)
                return false;
            if (chatHelper == null || !this.chatHelper.IsConnected)
            {
                if (chatHelper != null)
                    await chatHelper.Stop();
                chatHelper = new TwitchChatHelper(_info);
                return await chatHelper.Start(cacheChannel.Name);
            }
            else
                return true;
        }

        /// <summary>
        /// Stops the helper but leaves chatHelper set, so SendChatMessageAsync still calls it, and
        /// InitChatAsync replaces it once it reports disconnected.
        /// </summary>
        public async Task CloseChatAsync()
        {
            if (chatHelper != null)
            {
                await chatHelper.Stop();
            }
        }

        /// <summary>
        /// An explicit interface implementation, so it can be called only through
        /// IStreamingWrapper. Returns false until InitChatAsync has created a helper.
        /// </summary>
        async Task<bool> IStreamingWrapper.SendChatMessageAsync(string message)
        {
            if (chatHelper == null)
                return false;
            return await chatHelper.SendMessage(message);
        }
    }
}
