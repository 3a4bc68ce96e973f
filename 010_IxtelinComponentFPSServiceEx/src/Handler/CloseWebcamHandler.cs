/*
 * Closes the in-game webcam on a thread-pool task and always returns a null result, so the caller
 * gets no success flag.
 */
using Ixtelin.Component.FPSServiceEx.Handler;
using Ixtelin.Component.FPSServiceEx.Models;
using System.Threading.Tasks;
using System.ComponentModel.Composition;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    class CloseWebcamHandler : BaseHandler
    {
        public override string Command { get { return "CloseWebcam"; } }
        protected override Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            return Task.Run(() =>
            {
                FPSService.Instance.CloseWebcamInGame();
                HandleResult result = null;
                return result;
            });
        }
    }
}
