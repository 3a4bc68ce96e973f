using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Configuration;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using Ixtelin.Component.FPSServiceEx.Models;
using Newtonsoft.Json.Linq;

namespace Ixtelin.Component.FPSServiceEx.StreamingWrappers
{
    /// <summary>A YouTube live event: the broadcast the stream goes to.</summary>
    public class YoutubeBroadcastEvent
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string ScheduledStartTime { get; set; }

        public string Status { get; set; }

        public string StreamId { get; set; }
    }

    public class YoutubeInfo
    {
        public string Token { get; set; }

        public string ChannelId { get; set; }

        public string ChannelName { get; set; }
    }

    /// <summary>
    ///     YouTube through its data API (live broadcasts and streams): the login gives a code that is
    ///     exchanged for a token; a broadcast's bound stream gives the RTMP address and key, which
    ///     the custom RTMP path then streams to. The API and OAuth addresses are Google's unless the
    ///     host's settings name YouTubeApiURL and YouTubeOAuthURL.
    /// </summary>
    [Export(typeof(IStreamingWrapper))]
    class YoutubeWrapper : CustomRTMPWrapper, IStreamingWrapper
    {
        private const string clientId = "YOUR_YOUTUBE_CLIENT_ID";
        private const string clientSecret = "YOUR_YOUTUBE_CLIENT_SECRET";
        private const string redirect = "http://www.vendor.example/";
        private static readonly string ApiUrl = ConfigurationManager.AppSettings["YouTubeApiURL"] ?? "https://www.googleapis.com/youtube/v3";
        private static readonly string OAuthUrl = ConfigurationManager.AppSettings["YouTubeOAuthURL"] ?? "https://accounts.google.com/o/oauth2";

        private YoutubeInfo _info;
        private YoutubeBroadcastEvent _broadcast;

        public new Evnelia.Model.FPS.StreamingPlatform Platform { get { return Evnelia.Model.FPS.StreamingPlatform.YouTube; } }

        public new string ShareLink { get; private set; }

        public new string GetLoginUrl()
        {
            return OAuthUrl + "/auth?client_id=" + clientId + "&redirect_uri=" + HttpUtility.UrlEncode(redirect)
                + "&scope=" + HttpUtility.UrlEncode("https://www.googleapis.com/auth/youtube") + "&response_type=code";
        }

        /// <summary>The login is complete once the redirect is reached; its code is the result.</summary>
        public new Task<NetworkResult<Tuple<string, bool>>> GetAuthCodeAsync(StreamingLoginParameter parameter)
        {
            var url = parameter?.Url == null ? null : new Uri(parameter.Url);
            var done = url != null && url.GetLeftPart(UriPartial.Path).StartsWith(redirect);
            return Task.FromResult(new NetworkResult<Tuple<string, bool>>(Tuple.Create(done ? HttpUtility.UrlDecode(url.GetQueryString()["code"]) : null, done)));
        }

        public new async Task<NetworkResult<object>> GetAccountInfoAsync(object code)
        {
            var form = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "code", code?.ToString() }, { "client_id", clientId }, { "client_secret", clientSecret },
                { "redirect_uri", redirect }, { "grant_type", "authorization_code" }
            });
            var answer = await CallAsync(HttpMethod.Post, OAuthUrl + "/token", null, form);
            var token = (string)answer.Result?["access_token"];
            return new NetworkResult<object>(token == null ? null : new YoutubeInfo { Token = token }, answer.IsNetworkErr);
        }

        public new async Task<NetworkResult<string>> SetAccountInfoAsync(object info)
        {
            var token = info == null ? null : (string)((dynamic)info).Token;
            if (token == null)
                return new NetworkResult<string>(null);
            var answer = await CallAsync(HttpMethod.Get, "/channels?part=snippet&mine=true", token);
            var channel = answer.Result?["items"]?.FirstOrDefault();
            if (channel == null)
                return new NetworkResult<string>(null, answer.IsNetworkErr);
            _info = new YoutubeInfo { Token = token, ChannelId = (string)channel["id"], ChannelName = (string)channel["snippet"]["title"] };
            return new NetworkResult<string>(_info.ChannelName);
        }

        public new bool CanStreaming()
        {
            return _info != null;
        }

        /// <summary>Whether live streaming is enabled for the channel: its live streams can be listed.</summary>
        public bool CanDoLiveStream()
        {
            return CallAsync(HttpMethod.Get, "/liveStreams?part=id&mine=true", _info?.Token).Result.Result != null;
        }

        public async Task<List<YoutubeBroadcastEvent>> GetAllBroadcastsAsync()
        {
            var answer = await CallAsync(HttpMethod.Get, "/liveBroadcasts?part=snippet,status,contentDetails&mine=true", _info?.Token);
            return answer.Result?["items"]?.Select(item => new YoutubeBroadcastEvent
            {
                Id = (string)item["id"], Title = (string)item["snippet"]["title"], Description = (string)item["snippet"]["description"],
                ScheduledStartTime = (string)item["snippet"]["scheduledStartTime"], Status = (string)item["status"]["lifeCycleStatus"],
                StreamId = (string)item["contentDetails"]?["boundStreamId"]
            }).ToList();
        }

        /// <summary>Streams to the given broadcast (or the first one) through its bound stream's ingestion address.</summary>
        public new async Task<Evnelia.Model.FPS.StartStreamingResult> StartStreamingAsync(XsplitGame xsplitGame, object customParameter = null)
        {
            if (_info == null)
                return Evnelia.Model.FPS.StartStreamingResult.AccountNotReady;
            _broadcast = customParameter as YoutubeBroadcastEvent ?? (await GetAllBroadcastsAsync())?.FirstOrDefault();
            if (_broadcast?.StreamId == null)
                return Evnelia.Model.FPS.StartStreamingResult.SomeParamsAreWrong;
            var answer = await CallAsync(HttpMethod.Get, "/liveStreams?part=cdn&id=" + _broadcast.StreamId, _info.Token);
            var ingestion = answer.Result?["items"]?.FirstOrDefault()?["cdn"]?["ingestionInfo"];
            if (ingestion == null)
                return answer.IsNetworkErr ? Evnelia.Model.FPS.StartStreamingResult.NetworkError : Evnelia.Model.FPS.StartStreamingResult.GetChannelError;
            ShareLink = "https://www.youtube.com/watch?v=" + _broadcast.Id;
            await base.SetAccountInfoAsync(new CustomRTMPParameter
            {
                RtmpURL = (string)ingestion["ingestionAddress"], StreamKey = (string)ingestion["streamName"], ShareURL = ShareLink
            });
            return await base.StartStreamingAsync(xsplitGame, customParameter);
        }

        /// <summary>Ends the broadcast the stream went to.</summary>
        public void StopBroadcast()
        {
            if (_broadcast != null && _info != null)
                CallAsync(HttpMethod.Post, "/liveBroadcasts/transition?part=status&broadcastStatus=complete&id=" + _broadcast.Id, _info.Token).Wait();
        }

        public new void Deauthorize()
        {
            _info = null;
            _broadcast = null;
        }

        private static Task<NetworkResult<JObject>> CallAsync(HttpMethod method, string address, string token, HttpContent content = null)
        {
            return JsonApi.CallAsync("YouTube", method, address.StartsWith("/") ? ApiUrl + address : address, token, content);
        }
    }
}
