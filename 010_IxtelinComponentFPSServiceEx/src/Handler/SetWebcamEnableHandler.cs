/*
 * Handles SetWebcamEnable by parsing the payload as a boolean, passing it to
 * FPSService.SetWebcamEnable, and returning a null result.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Ixtelin.Component.FPSServiceEx.Models;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    class SetWebcamEnableHandler : BaseHandler
    {
        public override string Command
        {
            get { return "SetWebcamEnable"; }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            HandleResult result = null;
            bool isEnable;
            bool isBool = bool.TryParse(json, out isEnable);
            // If parsing fails, TryParse leaves isEnable false, so a payload that is not a boolean
            // is passed on as false.
            await FPSService.Instance.SetWebcamEnable(isEnable, true, true);

            return result;
        }
    }
}
