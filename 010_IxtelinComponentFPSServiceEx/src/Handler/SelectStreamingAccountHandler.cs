/*
 * Handles SelectStreamingAccount. The payload is deserialized into a StreamingAccount, its Name
 * and Platform go to FPSConfigManager.SetStreamingAccount, and success is reported with no data.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Component.FPSServiceEx.Models.Account;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    public class SelectStreamingAccountHandler : BaseHandler
    {
        public override string Command
        {
            get { return "SelectStreamingAccount"; }
        }
        protected override Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            return Task.Run(() =>
            {
                var map = JsonHelper.JsonDeserialize<StreamingAccount>(json);
                // Only Name and Platform are used from the payload; the two true flags are passed
                // on unchanged and nothing is read back from the call.
                FPSConfigManager.SetStreamingAccount(map.Name, map.Platform, true, true);
                
                return new HandleResult(true, null);
            });
        }
    }
}
