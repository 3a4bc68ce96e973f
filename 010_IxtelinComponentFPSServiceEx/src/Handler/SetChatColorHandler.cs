/*
 * Deserializes a ChatColor payload and applies its name color and then its text color through
 * FPSService, in that order.
 */
using Ixtelin.Component.FPSServiceEx.Models;
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    internal class SetChatColorHandler : BaseHandler
    {
        public override string Command
        {
            get
            {
                return "SetChatColor";
            }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            ChatColor param = JsonHelper.JsonDeserialize<ChatColor>(json);
            // A payload that deserializes to null gives a failed result; once both colors are
            // applied, the method returns null rather than a result object.
            if (param == null) return new HandleResult(false, null);
            await FPSService.Instance.SetChatNameColorAsync(param.NameColor, true, true);
            await FPSService.Instance.SetChatTextColorAsync(param.TextColor, true, true);
            return null;
        }
    }
}
