using System.Configuration;
using System.Threading;
using System.Threading.Tasks;
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Component.FPSServiceEx.Models.Account;
using Ixtelin.Component.FPSServiceEx.Models.Native;
using XSplitServicesFrameworkLib;

namespace Ixtelin.Component.FPSServiceEx.StreamingWrappers
{
    /// <summary>
    ///     The Twitch chat of one channel, through the XSplit services' "twitch" InitChat: joins as
    ///     the channel's owner with the account's token and sends messages to the channel. The chat
    ///     server is Twitch's unless the host's settings name TwitchChatAddress and TwitchChatPort.
    /// </summary>
    class TwitchChatHelper
    {
        private readonly TwitchInfo _info;
        private readonly XSplitChatCallbackObj _callback = new XSplitChatCallbackObj();
        private IXSplitServicesQuery _chat;

        public TwitchChatHelper(TwitchInfo info)
        {
            _info = info;
            _callback.ConnEvent += (s, e) =>
            {
                if (e.Event == "connect" && e.Code == "connected")
                    IsConnected = true;
                else if (e.Event == "socket")
                    IsConnected = false;
            };
        }

        public bool IsConnected { get; private set; }

        public Task<bool> Start(string channelName)
        {
            return Task.Run(() =>
            {
                var joined = new ManualResetEventSlim();
                _callback.CommEvent += (s, e) =>
                {
                    if (e.Event == "join" && e.Sender == channelName)
                        joined.Set();
                };
                var query = new XSplitServicesQuery();
                query["username"] = channelName;
                query["access_token"] = _info.Token;
                query["channel"] = channelName;
                query["address"] = ConfigurationManager.AppSettings["TwitchChatAddress"] ?? "";
                query["port"] = ConfigurationManager.AppSettings["TwitchChatPort"] ?? "";
                query.Interface["callback"] = _callback;
                _chat = query.QuerySync("twitch", "InitChat").Interface["chat"] as IXSplitServicesQuery;
                return _chat != null && joined.Wait(10000);
            });
        }

        public Task<bool> SendMessage(string message)
        {
            return Task.Run(() =>
            {
                if (_chat == null || !IsConnected)
                    return false;
                _chat.SendCommEvent("message", message, "");
                return true;
            });
        }

        public Task Stop()
        {
            return Task.Run(() =>
            {
                if (_chat != null && IsConnected)
                    _chat.SendCommEvent("quit", "", "");
                IsConnected = false;
            });
        }
    }
}
