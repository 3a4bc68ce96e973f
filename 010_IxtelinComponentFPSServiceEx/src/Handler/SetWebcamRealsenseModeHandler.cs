/*
 * Switches the webcam's RealSense mode from a "true" or "false" payload and echoes the flag back
 * on success.
 */
using Ixtelin.Component.FPSServiceEx.Handler;
using Ixtelin.Component.FPSServiceEx.Models;
using System.ComponentModel.Composition;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    class SetWebcamRealsenseModeHandler : BaseHandler
    {
        public override string Command { get { return "SetWebcamRealsenseMode"; } }
        protected override async System.Threading.Tasks.Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            bool isEnable;
            bool isBool = bool.TryParse(json, out isEnable);
            // Bad text gives a failed result, not the null that EnableHotkeyHandler returns.
            if (!isBool) return new HandleResult(false, null);
            await FPSService.Instance.SetWebcamRealsenseMode(isEnable, true, true);
            // The flag that was applied is returned as the payload.
            return new HandleResult(true, isEnable);
        }
    }
}
