/*
 * Passes the JSON string to the FPS service as the FPS colour, with two true flags, on a
 * thread-pool task. The result is always null.
 */
using Ixtelin.Component.FPSServiceEx.Models;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    class SetFPSColorHandler : BaseHandler
    {
        public override string Command
        {
            get { return "SetFPSColor"; }
        }

        protected override Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            return Task.Run(()=>
            {
                HandleResult result = null;
                // Null or empty input returns early, so the service is never called with it.
                if (string.IsNullOrEmpty(json)) return result;
                FPSService.Instance.SetFPSColor(json, true, true);
                return result;
            });
        }
    }
}
