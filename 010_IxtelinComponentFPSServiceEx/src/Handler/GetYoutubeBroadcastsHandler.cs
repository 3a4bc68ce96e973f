/*
 * Fetches up to ten YouTube broadcasts for the selected streaming account. The account info is
 * first pushed into the YouTube wrapper. Streaming and live-streaming capability are then checked
 * before any broadcasts are requested. Each failure returns an unsuccessful result, and two of
 * them carry a payload: "NetworkError" or a link string.
 */
using System;
using System.Collections.Generic;
using Ixtelin.Component.FPSServiceEx.StreamingWrappers;
using Ixtelin.Component.FPSServiceEx.Models;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Ixtelin.Component.FPSServiceEx.Models.Account;
using Ixtelin.Evnelia.Model.FPS;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    class GetYoutubeBroadcastsHandler : BaseHandler
    {
        public override string Command
        {
            get
            {
                return "GetYoutubeBroadcasts";
            }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            var account = FPSConfigManager.GetSelectedStreamingAccount();
            // With no selected account there is nothing to query, so the handler fails without a
            // payload.
            if (account == null) return new HandleResult(false, null);
            var youtubeWrapper = FPSService.Instance.GetStreamingWrapper(StreamingPlatform.Youtube) as YoutubeWrapper;
            NetworkResult<string> netResult = await youtubeWrapper.SetAccountInfoAsync(account.Info);
            // "NetworkError" is reported only when the result is null and the wrapper flags a
            // network error. Other outcomes go on to the capability checks.
            if (netResult.Result == null && netResult.IsNetworkErr)
            {
                return new HandleResult(false, "NetworkError");
            }

            var isStreamingSupported = youtubeWrapper.CanStreaming();
            if (!isStreamingSupported)
            {
                return new HandleResult(false, null);
            }

            List<YoutubeBroadcastEvent> broadcasts = null;
            try
            {
                var isStreamingSupport = youtubeWrapper.CanStreaming();
                if (!isStreamingSupport)
                {
                    return new HandleResult(false, null);
                }
                bool isLiveStreamingEnabled = youtubeWrapper.CanDoLiveStream();
                if (!isLiveStreamingEnabled)
                {
                    // When live streaming is not enabled, the failure payload is a link string
                    // rather than null.
                    return new HandleResult(false, "https://www.youtube.com/my_live_events");
                }
                broadcasts = await youtubeWrapper.GetAllBroadcastsAsync();
                // The first ten broadcasts are kept in the order the wrapper returns them. A null
                // list is passed through as a successful null payload.
                if (broadcasts != null)
                    broadcasts = broadcasts.Take(10).ToList();
            }
            catch (Exception)
            {
                // Any exception from the capability checks or the fetch becomes a plain failure
                // without a payload.
                return new HandleResult(false, null);
            }
            return new HandleResult(true, broadcasts);
        }
    }
}
