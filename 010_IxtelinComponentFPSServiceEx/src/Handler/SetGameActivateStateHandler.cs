/*
 * Reports to the FPS service whether the game with this pid is active, from a "true" or "false"
 * string.
 */
using Ixtelin.Component.FPSServiceEx.Models;
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    class SetGameActivateStateHandler : BaseHandler
    {
        public override string Command
        {
            get
            {
                return "SetGameActivateState";
            }
        }

        /// <summary>
        /// Overrides ExecuteAsync directly. Only an activation returns the service's result inside
        /// a success; a deactivation or non-boolean input returns null.
        /// </summary>
        public override async Task<HandleResult> ExecuteAsync(int pid, string json)
        {
            bool isActivate;
            bool isBool = bool.TryParse(json, out isActivate);
            if (!isBool) return null;
            var result = await FPSService.Instance.SetGameActivateState(isActivate, pid);
            if (isActivate) return new HandleResult(true, result);
            return null;
        }
    }
}
