/*
 * Completes a streaming-platform login. The payload supplies the platform and login details,
 * FPSService turns them into an auth code, the platform wrapper turns that code into account info,
 * and FPSConfigManager records the account. Each failed step ends with a false result carrying the
 * platform. This handler overrides ExecuteAsync itself, while the other handlers here override
 * DoExecuteAsync.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Component.FPSServiceEx.Models.Account;
using Ixtelin.Component.FPSServiceEx.Models.InGame;
using Ixtelin.Evnelia.Model.FPS;
using System.Windows;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    class StreamingLoginWindowUrlChangedHandler : BaseHandler
    {
        public override string Command
        {
            get { return "StreamingLoginWindowUrlChanged"; }
        }

        public override async Task<HandleResult> ExecuteAsync(int pid, string json)
        {
            #region get login url
            var urlObj = JsonHelper.JsonDeserialize<StreamingPlatformLoginUrl>(json);
            if (urlObj == null)
                return new HandleResult(false, null);
            
            var parameter = new StreamingLoginParameter();
            // For Lcs only the Url field is carried, and it is stored as Key; every other platform
            // copies the URL, title, user name, password, RTMP URL and stream key.
            if (urlObj.StreamingPlatform == StreamingPlatform.Lcs)
            {
                parameter.Key = urlObj.Url;
            }
            else
            {
                parameter.Url = urlObj.Url;
                parameter.Title = urlObj.Title;
                parameter.UserName = urlObj.UserName;
                parameter.Password = urlObj.Password;
                parameter.RtmpURL = urlObj.RtmpURL;
                parameter.StreamKey = urlObj.StreamKey;
            }

            bool isComplete = false;
            string code = null;
            var authResult = await FPSService.Instance.GetAuthCodeAsync(urlObj.StreamingPlatform, parameter);
            if (authResult != null)
            {
                isComplete = authResult.IsComplete;
                code = authResult.Code;
            }

            // The in-game side is notified only once the auth flow reports completion; the flag is
            // true only when a non-empty code was produced.
            if (isComplete)
            {
                await Native.FPSManagerWrapper.NotifyInGameAsync("AuthCodeGenerated", !string.IsNullOrEmpty(code));
            }

            // A null authResult also ends here, because code then stays null.
            if (string.IsNullOrEmpty(code))
                return new HandleResult(false, urlObj.StreamingPlatform);

            var wrapper = FPSService.Instance.GetStreamingWrapper(urlObj.StreamingPlatform);
            var accountInfo = await wrapper.GetAccountInfoAsync(code);
            if (accountInfo.Result == null)
                return new HandleResult(false, urlObj.StreamingPlatform);

            // CanStreaming is asked only after the account info has been applied to the wrapper.
            var channelName = await wrapper.SetAccountInfoAsync(accountInfo.Result);
            bool canStreaming = wrapper.CanStreaming();
            if (!canStreaming)
                return new HandleResult(false, urlObj.StreamingPlatform);
            #endregion
            // The account is saved only after every check above has passed; the false and true
            // flags are passed on as given.
            FPSConfigManager.ModifyStreamingAccount(channelName.Result, urlObj.StreamingPlatform, accountInfo.Result, false, true);

            // authResult cannot be null at this point, because a null one leaves code empty and
            // returns earlier; the check only guards the dereference.
            if (authResult != null)
                FPSConfigManager.AllConfig.StreamingConfig.FirstTimeStream = authResult.IsFirst;

            // The whole StreamingConfig, with the updated FirstTimeStream, is returned as the
            // payload.
            return new HandleResult(true, FPSConfigManager.AllConfig.StreamingConfig);
        }
    }
}
