/*
 * Handles ShareLoginWindowUrlChanged. The payload becomes a SharePlatformLoginUrl,
 * FPSService.SetSharePlatformTokenAsync consumes it, and that call's outcome is returned as data.
 */
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Component.FPSServiceEx.Models.InGame;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    class ShareLoginWindowUrlChangedHandler : BaseHandler
    {
        public override string Command
        {
            get { return "ShareLoginWindowUrlChanged"; }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            var shareToken = JsonHelper.JsonDeserialize<SharePlatformLoginUrl>(json);
            // If deserialization yields null, the handler returns null rather than a false
            // HandleResult.
            if (shareToken == null)
                return null;

            var isOk = await FPSService.Instance.SetSharePlatformTokenAsync(shareToken);
            // The success flag is always true; the outcome of setting the token travels in the
            // payload instead.
            return new HandleResult(true, isOk);
        }
    }
}
