/*
 * Turns hotkeys on or off from a payload of "true" or "false".
 */
using Ixtelin.Component.FPSServiceEx.Handler;
using Ixtelin.Component.FPSServiceEx.Models;
using System.Threading.Tasks;
using System.ComponentModel.Composition;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    class EnableHotkeyHandler : BaseHandler
    {
        public override string Command { get { return "EnableHotkey"; } }
        protected override Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            return Task.Run(() =>
            {
                HandleResult result = null;
                bool isEnable;
                // bool.TryParse ignores case and surrounding white space. Any other text returns
                // null without changing the setting.
                var isBool = bool.TryParse(json, out isEnable);
                if (!isBool) return null;
                FPSService.Instance.SetEnableHotkey(isEnable);
                // Null is returned on success as well, so the caller cannot tell success from a
                // bad payload.
                return result;
            });
        }
    }
}
