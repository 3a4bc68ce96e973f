/*
 * Deserializes a Webcam payload and passes it to SetWebcamAsync, answering with a success or
 * failure result.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Ixtelin.Component.FPSServiceEx.Models;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    internal class SetWebcamHandler : BaseHandler
    {
        public override string Command
        {
            get
            {
                return "SetWebcam";
            }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            Webcam webcam = JsonHelper.JsonDeserialize<Webcam>(json);
            // A payload that deserializes to null gives a failed result and makes no service call.
            if (webcam == null) return new HandleResult(false, null);
            await FPSService.Instance.SetWebcamAsync(webcam, true, true);
            return new HandleResult(true, null);
        }
    }
}
