/*
 * Handles RestoreHotkeyConfig by restoring hotkey settings through FPSService and returning
 * whatever that call produces as the payload, always marked successful.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Ixtelin.Component.FPSServiceEx.Models;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    class RestoreHotkeyConfigHandler : BaseHandler
    {
        public override string Command
        {
            get { return "RestoreHotkeyConfig"; }
        }
        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            // Both flags are passed as true; their effect is decided inside RestoreHotkeyConfig.
            var result = await FPSService.Instance.RestoreHotkeyConfig(true, true);
            return new HandleResult(true, result);
        }
    }
}
