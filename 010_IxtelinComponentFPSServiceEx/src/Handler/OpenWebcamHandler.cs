/*
 * Opens the in-game webcam through the FPS service. The pid and JSON are not read, and the result
 * is null.
 */
using Ixtelin.Component.FPSServiceEx.Models;
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    class OpenWebcamHandler : BaseHandler
    {
        public override string Command
        {
            get
            {
                return "OpenWebcam";
            }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            // Awaiting the call makes any exception from it surface in the returned task.
            await FPSService.Instance.OpenWebcamInGameAsync();
            return null;
        }
    }
}
