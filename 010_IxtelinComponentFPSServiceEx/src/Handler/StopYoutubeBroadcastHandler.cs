/*
 * Handles StopYoutubeBroadcast on a pool thread. It looks up the YouTube streaming wrapper and,
 * when that wrapper is a YoutubeWrapper, calls StopBroadcast.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Ixtelin.Component.FPSServiceEx.Models;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    class StopYoutubeBroadcastHandler : BaseHandler
    {
        public override string Command
        {
            get { return "StopYoutubeBroadcast"; }
        }

        protected override Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            return Task.Run(() =>
            {
                HandleResult result = null;
                var wrapper = FPSService.Instance.GetStreamingWrapper(Evnelia.Model.FPS.StreamingPlatform.Youtube);
                // The as-cast gives null both for a missing wrapper and for one of another type,
                // so either case ends without stopping anything.
                var youtubeWrapper = wrapper as Component.FPSServiceEx.StreamingWrappers.YoutubeWrapper;
                if (youtubeWrapper == null)
                    return result;

                youtubeWrapper.StopBroadcast();
                // Null is returned on every path, so callers get no confirmation that the
                // broadcast stopped.
                return result;
            });
        }
    }
}
