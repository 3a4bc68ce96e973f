/*
 * Turns chat on or off for the selected streaming account, using a boolean text payload. On
 * enable, it needs a pro activation and a streaming wrapper: it pushes the account Info to the
 * wrapper, then starts chat and reports InitChatAsync's outcome. On disable, it closes chat when a
 * wrapper exists and reports success. A successful result carries the account name only for
 * Facebook or CustomRTMP accounts.
 */
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Component.FPSServiceEx.Models.Account;
using Ixtelin.Component.FPSServiceEx.StreamingWrappers;
using Ixtelin.Evnelia.Model;
using Ixtelin.Evnelia.Model.FPS;
using System;
using System.ComponentModel.Composition;
using System.Net.Http;
using System.Threading.Tasks;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    internal class SetChatAvailableHandler : BaseHandler
    {
        public override string Command
        {
            get
            {
                return "SetChatAvailable";
            }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            bool isAvailable;
            bool isBool = bool.TryParse(json, out isAvailable);
            if (!isBool) return new HandleResult(false, null);

            var streamingWrapper = FPSService.Instance.GetSelectedAccountStreamingWrapper();
            var streamingCommonAccount = FPSConfigManager.GetSelectedStreamingAccount();
            // The name is reported only for Facebook and CustomRTMP accounts; any other platform,
            // or no selected account, leaves it null.
            userName = streamingCommonAccount != null && (streamingCommonAccount.Platform == StreamingPlatform.Facebook || streamingCommonAccount.Platform == StreamingPlatform.CustomRTMP)
                ? streamingCommonAccount.Name : null;

            if (isAvailable)
            {
                var account = await FPSService.Instance.GetActivationInfo();
                if (account.IsPro && streamingWrapper != null)
                {
                    NetworkResult<string> rates = await streamingWrapper.SetAccountInfoAsync(streamingCommonAccount.Info);
                    // A null or empty Result from SetAccountInfoAsync counts as failure, and chat
                    // is not started.
                    if (string.IsNullOrEmpty(rates.Result))
                        return new HandleResult(false, null);
                    bool isOk = await streamingWrapper.InitChatAsync();
                    return new HandleResult(isOk, userName);
                }
            }
            else
            {
                if (streamingWrapper != null)
                    await streamingWrapper.CloseChatAsync();
                return new HandleResult(true, userName);
            }
            // Reached only when enabling on a non-pro account or when no wrapper is selected.
            return new HandleResult(false, null);

        }

        private string userName = null;

    }
}
