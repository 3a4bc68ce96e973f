/*
 * Parses an integer payload and passes it as the streaming timeout to SetStreamingTimeoutAsync.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Ixtelin.Component.FPSServiceEx.Models;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    internal class SetStreamingTimeoutHandler : BaseHandler
    {
        public override string Command
        {
            get
            {
                return "SetStreamingTimeout";
            }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            int timeout = 0;
            bool isInt = int.TryParse(json, out timeout);
            // Unparseable text returns null and skips the call; a parsed value such as "0" or "-5"
            // is forwarded unchanged, with false as the first flag.
            if (!isInt) return null;
            await FPSService.Instance.SetStreamingTimeoutAsync(timeout, false, true);
            return null;
        }
    }
}
