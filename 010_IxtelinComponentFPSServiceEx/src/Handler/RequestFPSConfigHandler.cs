/*
 * Handles RequestFPSConfig. FPSConfigManager first sends the FPS config, then the FPSConfig
 * section of AllConfig is returned as the result payload.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;

using Ixtelin.Component.FPSServiceEx.Models;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    class RequestFPSConfigHandler : BaseHandler
    {
        public override string Command
        {
            get { return "RequestFPSConfig"; }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            await FPSConfigManager.SendFPSConfigAsync();
            // This is read after the await, so it holds AllConfig's FPSConfig as it stands once
            // the send has finished.
            return new HandleResult(true, FPSConfigManager.AllConfig.FPSConfig);
        }
    }
}
