/*
 * Handles SetStreamingIsDelay by parsing the payload as a boolean and passing it to
 * FPSService.SetStreamingIsDelay.
 */
using Ixtelin.Component.FPSServiceEx.Models;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    class SetStreamingIsDelayHandler : BaseHandler
    {
        public override string Command
        {
            get { return "SetStreamingIsDelay"; }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            bool isDelay;
            // bool.TryParse accepts "true" or "false" in any letter case, with surrounding
            // whitespace allowed; anything else, such as "1", returns false without calling the
            // service.
            bool isBool = bool.TryParse(json, out isDelay);
            if (!isBool)
                return new HandleResult(false, null);

            await FPSService.Instance.SetStreamingIsDelay(isDelay, true, true);

            return new HandleResult(true, null);
        }
    }
}
