/*
 * Notifies the FPS service that RIG has initialized. Neither argument is read, and the result is
 * always null.
 */
using Ixtelin.Component.FPSServiceEx.Models;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    class RIGInitlizedHandler : BaseHandler
    {
        public override string Command
        {
            get
            {
                return "RIGInitlized";
            }
        }

        protected override Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            // The notification runs on a thread-pool task, so the caller gets a task back instead
            // of blocking on the service call.
            return Task.Run(() =>
            {
                HandleResult result = null;
                FPSService.Instance.RIGInitialized();
                return result;
            });
        }
    }
}
