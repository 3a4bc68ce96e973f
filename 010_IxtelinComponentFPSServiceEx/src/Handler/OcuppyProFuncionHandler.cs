/*
 * Tells the in-game service to take or release the pro function, based on a "true" or "false"
 * string, and always returns null.
 */
using Ixtelin.Component.FPSServiceEx.Models;
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    class OcuppyProFuncionHandler : BaseHandler
    {
        public override string Command
        {
            get
            {
                return "OcuppyProFuncion";
            }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            bool usePro = false;
            // A failed parse leaves usePro false, so any text that is not a boolean is treated as
            // false.
            bool isBool = bool.TryParse(json, out usePro);
            await FPSService.Instance.InGameOcuppyProFuncion(usePro);
            return null;
        }
    }
}
