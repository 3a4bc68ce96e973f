/*
 * Deserializes a HotkeyParameter payload and assigns its Key to its hotkey Type through
 * FPSService, reporting the service's success flag.
 */
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Component.FPSServiceEx.Models.InGame;
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    internal class SetHotkeyHandler : BaseHandler
    {
        public override string Command
        {
            get
            {
                return "SetHotkey";
            }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            HotkeyParameter param = JsonHelper.JsonDeserialize<HotkeyParameter>(json);
            // A payload that deserializes to null gives a failed result without calling the
            // service; otherwise the result mirrors the bool from SetHotkeyAsync.
            if (param == null) return new HandleResult(false, null);
            bool isOk = await FPSService.Instance.SetHotkeyAsync(param.Key, param.Type, true, true);
            return new HandleResult(isOk, null);
        }
    }
}
