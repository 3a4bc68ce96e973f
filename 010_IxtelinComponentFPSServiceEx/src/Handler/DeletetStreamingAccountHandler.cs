/*
 * Deletes the current streaming account and reports success once the call completes.
 */
using Ixtelin.Component.FPSServiceEx.Handler;
using Ixtelin.Component.FPSServiceEx.Models;
using System;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using Ixtelin.Evnelia.Model.FPS;
using Ixtelin.Component.FPSServiceEx.Native;
using Ixtelin.Component.FPSServiceEx.Models.InGame;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    class DeletetStreamingAccountHandler : BaseHandler
    {
        public override string Command { get { return "DeletetStreamingAccount"; } }
        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            await FPSService.Instance.DeleteCurrentStreamingAccountAsync();
            // Success is unconditional. An exception from the delete propagates out through
            // ExecuteAsync, which still clears IsBusy.
            return new HandleResult(true, null);
        }
    }
}
