/*
 * Parses a boolean payload and passes it to SetIsShowFPSAsync, answering with a success or failure
 * result.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Ixtelin.Component.FPSServiceEx.Models;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    internal class SetIsShowFPSHandler : BaseHandler
    {
        public override string Command
        {
            get
            {
                return "SetIsShowFPS";
            }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            bool isShow = false;
            bool isBool = bool.TryParse(json, out isShow);
            // For example, "TRUE" parses to true and is applied, while "yes" or an empty payload
            // fails the parse and returns a failed result without calling the service.
            if (!isBool) return new HandleResult(false, null);
            await FPSService.Instance.SetIsShowFPSAsync(isShow, true, true);
            return new HandleResult(true, null);
        }
    }
}
