/*
 * Handles SetStreamingDelay by parsing the payload as a plain integer and passing it to
 * FPSService.SetStreamingDelayAsync.
 */
using Ixtelin.Component.FPSServiceEx.Models;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    class SetStreamingDelayHandler : BaseHandler
    {
        public override string Command
        {
            get { return "SetStreamingDelay"; }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            int delay;
            // int.TryParse wants bare digits such as "30"; a JSON object, empty text or a number
            // outside the Int32 range fails and returns false without calling the service.
            bool isInt = int.TryParse(json, out delay);
            if (!isInt)
                return new HandleResult(false, null);
            
            await FPSService.Instance.SetStreamingDelayAsync(delay, true, true);
            return new HandleResult(true, null);
        }
    }
}
