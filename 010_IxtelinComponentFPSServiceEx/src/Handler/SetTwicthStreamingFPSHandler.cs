/*
 * Marked Obsolete but still exported, it parses an integer payload and passes it as the streaming
 * frame rate to SetStreamingFPSAsync.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Ixtelin.Component.FPSServiceEx.Models;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Obsolete]
    [Export(typeof(IHandler))]
    internal class SetTwicthStreamingFPSHandler : BaseHandler
    {
        public override string Command
        {
            get
            {
                return "SetTwicthStreamingFPS";
            }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            int fps;
            bool isInt = int.TryParse(json, out fps);
            // For example, "30" is applied as 30 and returns success, while "30fps" or an empty
            // payload fails the parse and returns a failed result.
            if (!isInt) return new HandleResult(false, null);
            await FPSService.Instance.SetStreamingFPSAsync(fps, true, true);
            return new HandleResult(true, null);
        }
    }
}
