/*
 * Parses an integer payload and passes it as the webcam transparency to
 * SetWebcamTransparencyAsync.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Ixtelin.Component.FPSServiceEx.Models;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    internal class SetWebcamTransparencyHandler : BaseHandler
    {
        public override string Command
        {
            get
            {
                return "SetWebcamTransparency";
            }
        }
        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            int transparency;
            bool isInt = int.TryParse(json, out transparency);
            // Non-integer text returns a failed result; any parsed value, for example "80" as 80,
            // is forwarded unchanged and reported as success once the call completes.
            if (!isInt) return new HandleResult(false, null);
            await FPSService.Instance.SetWebcamTransparencyAsync(transparency, true, true);
            return new HandleResult(true, null);
        }
    }
}
