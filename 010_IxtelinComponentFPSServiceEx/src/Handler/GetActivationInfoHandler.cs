/*
 * Fetches activation information from the service and always returns it with a success flag,
 * whatever it contains.
 */
using Ixtelin.Component.FPSServiceEx.Handler;
using Ixtelin.Component.FPSServiceEx.Models;
using System;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using Ixtelin.Evnelia.Model;
using Ixtelin.Evnelia.Model.FPS;
using Ixtelin.Component.FPSServiceEx.Native;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    class GetActivationInfoHandler : BaseHandler
    {
        public override string Command { get { return "GetActivationInfo"; } }
        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            var result = await FPSService.Instance.GetActivationInfo();
            return new HandleResult(true, result);
        }
    }
}
