/*
 * Turns game switching on or off from a "true" or "false" string, passing two true flags to the
 * service. The reply is always null.
 */
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Component.FPSServiceEx.Models.InGame;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    class SetAllowGameSwitchingHandler : BaseHandler
    {
        public override string Command
        {
            get
            {
                return "SetAllowGameSwitching";
            }
        }

        /// <summary>
        /// This handler overrides ExecuteAsync itself, unlike the handlers here that override
        /// DoExecuteAsync.
        /// </summary>
        public override Task<HandleResult> ExecuteAsync(int pid, string json)
        {
            return Task.Run(()=>
            {
                HandleResult result = null;
                bool allow;
                bool isBool = bool.TryParse(json, out allow);
                // Text that is not a boolean returns before the service is called, so the setting
                // stays as it was.
                if (!isBool) return result;
                FPSService.Instance.SetAllowGameSwitching(allow, true, true);
                return result;
            });
        }
    }
}
