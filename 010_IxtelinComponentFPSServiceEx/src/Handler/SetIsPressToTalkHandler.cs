/*
 * Parses a boolean payload and passes it to SetIsPressToTalkAsync.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Ixtelin.Component.FPSServiceEx.Models;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    internal class SetIsPressToTalkHandler : BaseHandler
    {
        public override string Command
        {
            get
            {
                return "SetIsPressToTalk";
            }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            // bool.TryParse accepts "true" or "False" in any case, with surrounding whitespace,
            // but rejects "1"; a failed parse and a completed call both return null.
            if (!bool.TryParse(json, out bool isPressToTalk)) return null;
            await FPSService.Instance.SetIsPressToTalkAsync(isPressToTalk, true, true);
            return null;
        }
    }
}
