/*
 * Hands the raw JSON string unchanged to the config manager as the custom setting, on a
 * thread-pool task. The answer is always null.
 */
using Ixtelin.Component.FPSServiceEx.Models;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    /// <summary>自定义设置</summary>
    [Export(typeof(IHandler))]
    class SetCustomSettingHandler : BaseHandler
    {
        public override string Command
        {
            get { return "SetCustomSetting"; }
        }

        protected override Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            return Task.Run(()=>
            {
                HandleResult result = null;
                // The string is not parsed or checked here, so whatever SetCustomSetting does with
                // empty or invalid input applies.
                FPSConfigManager.SetCustomSetting(json);
                return result;
            });
        }
    }
}
