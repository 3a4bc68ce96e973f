/*
 * Parses a boolean payload and passes it to SetStreamingCopyToLocalAsync.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Ixtelin.Component.FPSServiceEx.Models;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    internal class SetStreamingCopyToLocalHandler : BaseHandler
    {
        public override string Command
        {
            get
            {
                return "SetStreamingCopyToLocal";
            }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            bool result;
            bool isOk = bool.TryParse(json, out result);
            // Non-boolean text returns a failed result before the service is called; a parsed
            // value, true or false, is applied and reported as success once the awaited call
            // completes.
            if (!isOk) return new HandleResult(false, null);

            await FPSService.Instance.SetStreamingCopyToLocalAsync(result, true, true);
            return new HandleResult(true, null);
        }
    }
}
