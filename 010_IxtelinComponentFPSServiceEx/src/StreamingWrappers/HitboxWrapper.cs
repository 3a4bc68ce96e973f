using System;
using System.ComponentModel.Composition;
using System.Configuration;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Component.FPSServiceEx.Models.Account.Hitbox;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ixtelin.Component.FPSServiceEx.StreamingWrappers
{
    /// <summary>
    ///     Hitbox through its web API: a login and password give a token, the token gives the user
    ///     and the user's stream key, which the custom RTMP path streams to. The API is Hitbox's
    ///     unless the host's settings name HitboxApiURL (and HitboxRtmpURL for the ingest).
    /// </summary>
    [Export(typeof(IStreamingWrapper))]
    class HitboxWrapper : CustomRTMPWrapper, IStreamingWrapper
    {
        private static readonly string ApiUrl = ConfigurationManager.AppSettings["HitboxApiURL"] ?? "https://api.hitbox.tv";
        private static readonly string RtmpUrl = ConfigurationManager.AppSettings["HitboxRtmpURL"] ?? "rtmp://live.hitbox.tv/push";

        public new Evnelia.Model.FPS.StreamingPlatform Platform { get { return Evnelia.Model.FPS.StreamingPlatform.Hitbox; } }

        /// <summary>The user's token for a login and password; null when refused.</summary>
        public async Task<NetworkResult<string>> GetToken(HitboxLoginParameter parameter)
        {
            var answer = await CallAsync(HttpMethod.Post, "/auth/token", new StringContent(JsonConvert.SerializeObject(parameter), Encoding.UTF8, "application/json"));
            return new NetworkResult<string>((string)answer.Result?["authToken"], answer.IsNetworkErr);
        }

        /// <summary>The in-game login: the user name and password give the token, which is the code.</summary>
        public new async Task<NetworkResult<Tuple<string, bool>>> GetAuthCodeAsync(StreamingLoginParameter parameter)
        {
            var token = await GetToken(new HitboxLoginParameter { login = parameter?.UserName, pass = parameter?.Password });
            return new NetworkResult<Tuple<string, bool>>(Tuple.Create(token.Result, true), token.IsNetworkErr);
        }

        public new Task<NetworkResult<object>> GetAccountInfoAsync(object token)
        {
            return Task.FromResult(new NetworkResult<object>(string.IsNullOrEmpty(token as string) ? null : token));
        }

        /// <summary>Takes the token, finds its user and stream key, and answers the user name.</summary>
        public new async Task<NetworkResult<string>> SetAccountInfoAsync(object info)
        {
            var token = info as string;
            if (token == null)
                return new NetworkResult<string>(null);
            var user = await CallAsync(HttpMethod.Get, "/userfromtoken/" + Uri.EscapeDataString(token));
            var name = (string)user.Result?["user_name"];
            if (name == null)
                return new NetworkResult<string>(null, user.IsNetworkErr);
            var key = await CallAsync(HttpMethod.Get, "/mediakey/" + Uri.EscapeDataString(name) + "?authToken=" + Uri.EscapeDataString(token));
            var streamKey = (string)key.Result?["streamKey"];
            if (streamKey == null)
                return new NetworkResult<string>(null, key.IsNetworkErr);
            await base.SetAccountInfoAsync(new CustomRTMPParameter { RtmpURL = RtmpUrl, StreamKey = name + "?key=" + streamKey, ShareURL = "http://www.hitbox.tv/" + name });
            return new NetworkResult<string>(name);
        }

        private static Task<NetworkResult<JObject>> CallAsync(HttpMethod method, string path, HttpContent content = null)
        {
            return JsonApi.CallAsync("Hitbox", method, ApiUrl + path, null, content);
        }
    }
}
