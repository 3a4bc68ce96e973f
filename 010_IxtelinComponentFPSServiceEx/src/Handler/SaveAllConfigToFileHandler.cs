/*
 * Handles SaveAllConfigToFile by calling FPSConfigManager.RaiseInGameSaveConfig on a pool thread,
 * then reports success with no data.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Ixtelin.Component.FPSServiceEx.Models;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    class SaveAllConfigToFileHandler : BaseHandler
    {
        public override string Command
        {
            get { return "SaveAllConfigToFile"; }
        }

        protected override Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            // Task.Run wraps the synchronous call so the method still returns a Task; success is
            // reported as soon as that call returns.
            return Task.Run(() =>
            {
                FPSConfigManager.RaiseInGameSaveConfig();
                return new HandleResult(true, null);
            });
        }
    }
}
