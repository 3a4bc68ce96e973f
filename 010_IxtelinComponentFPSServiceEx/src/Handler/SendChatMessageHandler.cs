/*
 * Handles SendChatMessage by sending the raw payload string as a chat message through the wrapper
 * of the currently selected streaming account.
 */
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Component.FPSServiceEx.StreamingWrappers;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    class SendChatMessageHandler : BaseHandler
    {
        public override string Command
        {
            get { return "SendChatMessage"; }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            var wrapper = FPSService.Instance.GetSelectedAccountStreamingWrapper();

            // When no wrapper is found for a selected account, nothing is sent and a false result
            // is returned.
            if (wrapper == null)
                return new HandleResult(false, null);

            var result = await wrapper.SendChatMessageAsync(json);
            // The wrapper's boolean outcome becomes the success flag; no data is returned.
            return new HandleResult(result, null);
        }
    }
}
