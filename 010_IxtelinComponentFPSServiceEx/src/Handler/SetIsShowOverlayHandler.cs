/*
 * Shows or hides the overlay from a "true" or "false" string through the FPS service, with two
 * true flags. The reply is always null.
 */
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Component.FPSServiceEx.Models.InGame;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    class SetIsShowOverlayHandler : BaseHandler
    {
        public override string Command
        {
            get
            {
                return "SetIsShowOverlay";
            }
        }

        /// <summary>
        /// Overrides ExecuteAsync directly and does its work on a thread-pool task.
        /// </summary>
        public override Task<HandleResult> ExecuteAsync(int pid, string json)
        {
            return Task.Run(() =>
            {
                HandleResult result = null;
                bool isShow;
                bool isBool = bool.TryParse(json, out isShow);
                // Text that is not a boolean returns before the service is called, so the overlay
                // state is left untouched.
                if (!isBool) return result;
                FPSService.Instance.SetIsShowOverlayAsync(isShow, true, true);
                return result;
            });
        }
    }
}
