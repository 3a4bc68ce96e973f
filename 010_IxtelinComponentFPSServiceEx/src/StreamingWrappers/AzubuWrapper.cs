/*
 * Connects the Azubu platform to the game caster as an MEF-exported IStreamingWrapper.
 * SetAccountInfo or SetAccountInfoAsync stores the account in _info. StartStreamingAsync then
 * looks the stored key up again through an XSplit services query, writes the returned RTMP URL,
 * stream name and share link into the caster as a custom service, and starts streaming. A
 * successful lookup sets cacheChannel, which CanStreaming reports, and StopStreamingAsync clears
 * it. The title and chat members do nothing and report false.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Component.FPSServiceEx.Models.InGame;
using System.Diagnostics;
using System.Web.Script.Serialization;
using Ixtelin.Component.FPSServiceEx.Models.Account;
using Ixtelin.Evnelia.Model.FPS;
using System.Web;

namespace Ixtelin.Component.FPSServiceEx.StreamingWrappers
{
    [Export(typeof(IStreamingWrapper))]
    class AzubuWrapper : IStreamingWrapper
    {
        public string ShareLink { get; private set; }
        public string Title { get; private set; }

        public int Delay { get; private set; }

        /// <summary>
        /// Non-null only after a successful GetAccountInfoAsync lookup and until StopStreamingAsync
        /// runs.
        /// </summary>
        private StreamingChannel cacheChannel = null;

        /// <summary>
        /// Null until an account is set, and StartStreamingAsync reports AccountExpired while it
        /// stays null.
        /// </summary>
        private AzubuInfo _info;
        public StreamingPlatform Platform { get { return StreamingPlatform.Azubu; } }

        public Task<bool> SetTitle(GameTitleInfo title)
        {
            return Task.Run(() => { return false; });
        }

        public Task<NetworkResult<bool>> SetTitleAsync(GameTitleInfo info)
        {
            return Task.Run(() => { return new NetworkResult<bool>(false, false); });
        }

        public async Task<StartStreamingResult> StartStreamingAsync(XsplitGame handle, object customParameter = null)
        {
            if (_info == null) return StartStreamingResult.AccountExpired;

            var code = _info.Key;
            // Looks the key up again instead of using the RTMP fields stored in _info, so the
            // caster gets the values the service returns now.
            var azubuInfo = await GetAccountInfoAsync(code);
            // A null result maps to NetworkError only when the lookup flagged a network failure;
            // an empty key or an access-denied reply becomes AccountExpired.
            if (azubuInfo.Result == null)
            {
                if (azubuInfo.IsNetworkErr) return StartStreamingResult.NetworkError;
                return StartStreamingResult.AccountExpired;
            }
            // Must finish before StartStreaming so the caster already points at the custom target;
            // if any of the three fields came back empty, nothing is written and the caster keeps
            // its earlier settings.
            await SetStreamingInfo((AzubuInfo)azubuInfo.Result);
            // The share link is the site address with the channel name appended, matching the
            // sharelink property written in SetStreamingInfo.
            ShareLink = string.Format("http://www.azubu.tv/{0}", ((AzubuInfo)azubuInfo.Result).ChannelName);

            Models.VideoCaptureConfig videoConfig = FPSConfigManager.AllConfig.CaptureConfig.VideoCaptureConfig;
            bool startOk = await XSplitGameCasterEx.Instance.StartStreaming(handle, videoConfig.VideoSaveDirectory);
            if (startOk)
                return StartStreamingResult.Ok;
            else return StartStreamingResult.NetworkError;
        }

        public async Task<bool> StopStreamingAsync()
        {
            var result = await XSplitGameCasterEx.Instance.StopStreamingAsync();
            // Clearing the channel makes CanStreaming false until the next successful lookup.
            cacheChannel = null;
            return result;
        }

        public Task<NetworkResult<object>> GetAccountInfoAsync(object parameter)
        {
            return Task.Run(() =>
            {
                // Missing input is reported without the network flag, so callers treat it as a bad
                // account rather than a connection problem.
                if (parameter == null) return new NetworkResult<object>(null, false);

                try
                {
                    var code = parameter.ToString();

                    if (string.IsNullOrEmpty(code)) return new NetworkResult<object>(null, false);

                    var info = new AzubuInfo();

                    var serviceQuery = new XSplitServicesFrameworkLib.XSplitServicesQuery();
                    serviceQuery["key"] = code;
                    // The query is synchronous and runs inside Task.Run, so the caller's thread is
                    // not blocked.
                    var result = serviceQuery.QuerySync("azubu", "GetStreamInfo");
                    string responseContent = result.TryGetProperty("responseContent");
                    var streamUrl = result.TryGetProperty("stream_url");
                    var streamName = result.TryGetProperty("stream_name");
                    var channelName = result.TryGetProperty("channel_name");

                    info.Key = code;
                    info.RtmpUrl = streamUrl;
                    info.StreamName = streamName;
                    info.ChannelName = channelName;

                    // The reply counts as a failure only when all three fields are empty and it
                    // contains "access denied" in any letter case. Any other reply, even one with
                    // empty fields, is returned as a success.
                    if (string.IsNullOrEmpty(streamUrl) &&
                        string.IsNullOrEmpty(streamName) &&
                        string.IsNullOrEmpty(channelName) &&
                        responseContent != null && responseContent.ToLower().Contains("access denied"))
                        return new NetworkResult<object>(null, false);

                    // This side effect makes the wrapper streamable, so validating a key through
                    // GetAuthCodeAsync also enables CanStreaming.
                    cacheChannel = new StreamingChannel() { Name = channelName };

                    return new NetworkResult<object>(info, false);
                }
                catch (Exception exception)
                {
                    Debug.WriteLine("Azubu GetAccountInfo Ex:" + exception);

                    // Only exceptions that IsNetWorkError classifies as network errors set the
                    // network flag in the result.
                    if (exception.IsNetWorkError())
                        return new NetworkResult<object>(null, true);

                    return new NetworkResult<object>(null, false);
                }
            });
        }

        internal async Task SetStreamingInfo(AzubuInfo info)
        {
            if (info == null) return;

            if (!String.IsNullOrEmpty(info.RtmpUrl) && !String.IsNullOrEmpty(info.StreamName) && !String.IsNullOrEmpty(info.ChannelName))
            {
                // Selects the caster's custom service first, then fills in the stream name, RTMP
                // URL and share link for it.
                await XSplitGameCasterEx.Instance.SetGamecasterProperty(@"streaming\service-name", "custom");
                await XSplitGameCasterEx.Instance.SetGamecasterProperty(@"streaming\custom\streamname", info.StreamName);
                await XSplitGameCasterEx.Instance.SetGamecasterProperty(@"streaming\custom\rtmpurl", info.RtmpUrl);
                await XSplitGameCasterEx.Instance.SetGamecasterProperty(@"streaming\custom\sharelink", "http://www.azubu.tv/" + info.ChannelName);
            }
        }

        public async Task<NetworkResult<Tuple<string, bool>>> GetAuthCodeAsync(StreamingLoginParameter parameter)
        {
            if (parameter == null) return new NetworkResult<Tuple<string, bool>>(null, false);
            var result = await GetAccountInfoAsync(parameter.Key);
            var info = result.Result;
            if (info == null)
                return new NetworkResult<Tuple<string, bool>>(null, result.IsNetworkErr);
            return new NetworkResult<Tuple<string, bool>>(new Tuple<string, bool>(parameter.Key, true), false);
        }

        public string GetLoginUrl()
        {
            // Login is key-based, so there is no login URL.
            return null;
        }

        public bool CanStreaming()
        {
            return cacheChannel != null;
        }

        public Task<string> SetAccountInfo(object info)
        {
            return Task.Run(() =>
            {
                // Equals is resolved at run time against the argument's actual type. An unchanged
                // account keeps the existing _info and returns its channel name.
                if (_info != null && info != null &&
                    _info.Equals((dynamic)info)) return _info.ChannelName;

                // The fields are read dynamically, so any object exposing ChannelName, Key,
                // RtmpUrl and StreamName is accepted.
                _info = new AzubuInfo()
                {
                    ChannelName = ((dynamic)info).ChannelName,
                    Key = ((dynamic)info).Key,
                    RtmpUrl = ((dynamic)info).RtmpUrl,
                    StreamName = ((dynamic)info).StreamName
                };
                return _info.ChannelName;

            });
        }

        public Task<NetworkResult<string>> SetAccountInfoAsync(object info)
        {
            return Task.Run(() =>
            {
                // Unlike SetAccountInfo, an unchanged account here yields a null result instead of
                // the channel name.
                if (_info != null && info != null &&
                    _info.Equals((dynamic)info)) return new NetworkResult<string>(null, false);

                _info = new AzubuInfo()
                {
                    ChannelName = ((dynamic)info).ChannelName,
                    Key = ((dynamic)info).Key,
                    RtmpUrl = ((dynamic)info).RtmpUrl,
                    StreamName = ((dynamic)info).StreamName
                };
                return new NetworkResult<string>(_info.ChannelName, false);
            });
        }

        public Task<bool> InitChatAsync()
        {
            return Task.Run(() => { return false; });
        }

        public Task CloseChatAsync()
        {
            // The inner false is discarded, because the method returns a plain Task.
            return Task.Run(() => { return false; });
        }

        public Task<bool> SendChatMessageAsync(string msg)
        {
            return Task.Run(() => { return false; });
        }

        /// <summary>
        /// Leaves _info and cacheChannel as they are.
        /// </summary>
        public void Deauthorize()
        {
        }

    }
}
