/*
 * Shows or hides the watermark from a "true" or "false" string, awaiting the FPS service change
 * before replying with null.
 */
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Component.FPSServiceEx.Models.InGame;
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    class SetIsShowWatermarkHandler : BaseHandler
    {
        public override string Command
        {
            get
            {
                return "SetIsShowWatermark";
            }
        }

        /// <summary>
        /// Overrides ExecuteAsync directly instead of DoExecuteAsync.
        /// </summary>
        public override async Task<HandleResult> ExecuteAsync(int pid, string json)
        {
            HandleResult result = null;
            bool isShow;
            bool isBool = bool.TryParse(json, out isShow);
            // Non-boolean input returns null without touching the watermark setting.
            if (!isBool) return result;
            await FPSService.Instance.SetIsShowWatermarkAsync(isShow, true, true);
            return result;
        }
    }
}
