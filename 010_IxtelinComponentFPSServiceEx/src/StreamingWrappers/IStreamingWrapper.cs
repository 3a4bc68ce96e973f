using System;
using System.Threading.Tasks;
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Component.FPSServiceEx.Models.InGame;
using Ixtelin.Evnelia.Model.FPS;

namespace Ixtelin.Component.FPSServiceEx.StreamingWrappers
{
    /// <summary>A streaming platform: its account, login, channel title, broadcast and chat.</summary>
    public interface IStreamingWrapper
    {
        StreamingPlatform Platform { get; }

        string ShareLink { get; }

        bool CanStreaming();

        string GetLoginUrl();

        Task<NetworkResult<Tuple<string, bool>>> GetAuthCodeAsync(StreamingLoginParameter parameter);

        Task<NetworkResult<object>> GetAccountInfoAsync(object parameter);

        Task<NetworkResult<string>> SetAccountInfoAsync(object info);

        Task<NetworkResult<bool>> SetTitleAsync(GameTitleInfo info);

        Task<StartStreamingResult> StartStreamingAsync(XsplitGame xsplitGame, object customParameter = null);

        Task<bool> StopStreamingAsync();

        Task<bool> InitChatAsync();

        Task CloseChatAsync();

        Task<bool> SendChatMessageAsync(string message);

        void Deauthorize();
    }
}
