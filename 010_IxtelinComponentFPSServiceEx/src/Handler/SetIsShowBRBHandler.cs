/*
 * Parses a boolean payload and passes it to SetIsShowBRBAsync; non-boolean text gives a failed
 * result, and otherwise success follows the awaited call.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Ixtelin.Component.FPSServiceEx.Models;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    internal class SetIsShowBRBHandler : BaseHandler
    {
        public override string Command
        {
            get
            {
                return "SetIsShowBRB";
            }
        }
        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            if (!bool.TryParse(json, out bool isShow)) return new HandleResult(false, null);
            // The first flag argument is false here, while most sibling handlers pass true.
            await FPSService.Instance.SetIsShowBRBAsync(isShow, false, true);
            return new HandleResult(true, null);
        }
    }
}
