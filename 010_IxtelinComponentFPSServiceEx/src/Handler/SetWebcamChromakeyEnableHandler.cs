/*
 * Parses a boolean payload and passes it to SetWebcamChromakeyEnableAsync, overriding ExecuteAsync
 * directly rather than DoExecuteAsync.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Ixtelin.Component.FPSServiceEx.Models;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    internal class SetWebcamChromakeyEnableHandler : BaseHandler
    {
        public override string Command
        {
            get
            {
                return "SetWebcamChromakeyEnable";
            }
        }

        public override async Task<HandleResult> ExecuteAsync(int pid, string json)
        {
            // This stays null on every path, so a failed parse and a completed call return the
            // same null value.
            HandleResult result = null;
            bool enable;
            bool isOk = bool.TryParse(json, out enable);
            if (!isOk) return result;
            await FPSService.Instance.SetWebcamChromakeyEnableAsync(enable, true, true);
            return result;
        }
    }
}
