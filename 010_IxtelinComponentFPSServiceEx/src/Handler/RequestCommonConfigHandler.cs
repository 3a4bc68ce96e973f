/*
 * Handles RequestCommonConfig by having FPSConfigManager send the common-config-changed
 * notification, then reports success with no data.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;

using Ixtelin.Component.FPSServiceEx.Models;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    class RequestCommonConfigHandler : BaseHandler
    {
        public override string Command
        {
            get { return "RequestCommonConfig"; }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            await FPSConfigManager.SendCommonConfigChanged();
            // Success is reported whenever the send completes without throwing.
            return new HandleResult(true, null);
        }
    }
}
