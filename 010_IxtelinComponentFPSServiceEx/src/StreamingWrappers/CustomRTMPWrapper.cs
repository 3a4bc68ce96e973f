/*
 * Adapter for a user-supplied RTMP endpoint: the URL and stream key are held in memory and handed
 * to the XSplit game caster, with no online login. GetAuthCodeAsync stores the supplied URL and
 * key and returns a fresh GUID as a code. GetAccountInfoAsync later exchanges that code for the
 * stored details, while SetAccountInfoAsync sets them directly. StartStreamingAsync requires those
 * details, writes them as caster properties through SetStreamingInfo, and then starts the caster.
 * Chat and title operations do nothing and report false.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

using Ixtelin.Component.FPSServiceEx.Models;
using Newtonsoft.Json;

namespace Ixtelin.Component.FPSServiceEx.StreamingWrappers
{
    [Export(typeof(IStreamingWrapper))]
    class CustomRTMPWrapper : IStreamingWrapper
    {
        #region field

        /// <summary>
        /// Shared by the login, account and start paths; null until GetAuthCodeAsync or
        /// SetAccountInfoAsync stores details, and both CanStreaming and StartStreamingAsync test
        /// it.
        /// </summary>
        CustomRTMPParameter accountInfo = null;
        /// <summary>
        /// GUID string issued by the latest successful GetAuthCodeAsync; each such call replaces
        /// it, so only the newest code is accepted.
        /// </summary>
        private string lastCode;

        #endregion

        #region method

        #region IStreamingWrapper


        public virtual Evnelia.Model.FPS.StreamingPlatform Platform { get { return Evnelia.Model.FPS.StreamingPlatform.Custom; } }

        public string ShareLink { get; private set; }
        public Task CloseChatAsync()
        {
            return Task.Run(() =>
            {

            });
        }

        public void Deauthorize()
        {
            
        }

        public Task<object> GetAccountInfo(object parameter)
        {
            return Task.Run<object>(() =>
            {
                // Yields null when the parameter is not a CustomRTMPParameter.
                return parameter as CustomRTMPParameter;
            });
        }

        public Task<NetworkResult<object>> GetAccountInfoAsync(object parameter)
        {
            return Task.Run<NetworkResult<object>>(() =>
            {
                // A string is treated as a code from GetAuthCodeAsync and yields the stored
                // details only when it equals lastCode; any other string, and any type other than
                // CustomRTMPParameter, gives a result wrapping null.
                if (parameter is string)
                {
                    if (parameter != null && parameter.ToString() == this.lastCode)
                        return new NetworkResult<object>(this.accountInfo);
                }
                else if (parameter is CustomRTMPParameter)
                {
                    return new NetworkResult<object>(parameter);
                }

                return new NetworkResult<object>(null);
            });
        }

        public Task<Tuple<string, bool>> GetAuthCode(object parameter)
        {
            return Task.Run<Tuple<string, bool>>(() =>
            {
                return new Tuple<string, bool>(null, true);
            });
        }

        public Task<NetworkResult<Tuple<string, bool>>> GetAuthCodeAsync(StreamingLoginParameter parameter)
        {
            return Task.Run<NetworkResult<Tuple<string, bool>>>(() =>
            {
                // Missing input still returns the true flag, but with a null code, and earlier
                // stored details and code stay as they were.
                if (parameter == null || string.IsNullOrEmpty(parameter.RtmpURL) || string.IsNullOrEmpty(parameter.StreamKey))
                    return new NetworkResult<Tuple<string, bool>>(new Tuple<string, bool>(null, true));
                else { 
                    accountInfo = new CustomRTMPParameter();
                    accountInfo.RtmpURL = parameter.RtmpURL;
                    accountInfo.StreamKey = parameter.StreamKey;
                    // A new GUID on every call, so a second login makes the code from the first
                    // one stop matching in GetAccountInfoAsync.
                    lastCode = Guid.NewGuid().ToString();
                    return new NetworkResult<Tuple<string, bool>>(new Tuple<string, bool>(lastCode, true));                
                }
            });
        }

        public bool CanStreaming()
        {
            return accountInfo != null;
        }

        public String GetLoginUrl()
        {
            return null;
        }

        public Task<bool> InitChatAsync()
        {
            return Task.Run<bool>(() =>
            {
                return false;
            });
        }

        public Task<bool> SendChatMessageAsync(string msg)
        {
            return Task.Run<bool>(() =>
            {
                return false;
            });
        }

        public virtual async Task<NetworkResult<string>> SetAccountInfoAsync(object info)
        {
            return await Task.Run(() =>
            {
                // Null input returns the type's default value and leaves accountInfo untouched.
                if (info == null)
                    return default(NetworkResult<string>);
                else
                {
                    this.accountInfo = info as CustomRTMPParameter;
                    if (this.accountInfo == null)
                    {
                        // Any other object is read through dynamic, so it must expose RtmpURL,
                        // ShareURL and StreamKey at run time or the runtime binder throws.
                        this.accountInfo = new CustomRTMPParameter()
                        {
                            RtmpURL = ((dynamic)info).RtmpURL,
                            ShareURL = ((dynamic)info).ShareURL,
                            StreamKey = ((dynamic)info).StreamKey
                        };
                    }

                    // Platform label for the caller; DouyuWrapper rewrites this value.
                    return new NetworkResult<string>("Custom");
                }

            });
        }

        public Task<bool> SetTitle(Models.InGame.GameTitleInfo info)
        {
            return Task.Run<bool>(() =>
            {
                return false;
            });
        }

        public Task<NetworkResult<bool>> SetTitleAsync(Models.InGame.GameTitleInfo info)
        {
            return Task.Run<NetworkResult<bool>>(() =>
            {
                return new NetworkResult<bool>(false);
            });
        }

        public async Task<Evnelia.Model.FPS.StartStreamingResult> StartStreamingAsync(XsplitGame xsplitGame, object customParameter = null)
        {
            if (accountInfo == null)
                return Evnelia.Model.FPS.StartStreamingResult.SomeParamsAreWrong;

            // Runs before StartStreaming so the caster already holds the custom endpoint; it may
            // replace an empty ShareURL with a space, which ShareLink then carries.
            await this.SetStreamingInfo(accountInfo);
            ShareLink = accountInfo.ShareURL;

            var c = FPSConfigManager.AllConfig.CaptureConfig.VideoCaptureConfig;

            // The video save directory from the capture configuration is passed to the caster
            // along with the game.
            bool startOk = await XSplitGameCasterEx.Instance.StartStreaming(xsplitGame, c.VideoSaveDirectory);

            if (startOk)
                return Evnelia.Model.FPS.StartStreamingResult.Success;
            else
                return Evnelia.Model.FPS.StartStreamingResult.UnkownError;
        }

        internal async Task SetStreamingInfo(CustomRTMPParameter info)
        {
            if (info == null)
                return;

            // A single space lets an empty share link pass the check below; this edits the
            // caller's object, which is the stored accountInfo when reached from
            // StartStreamingAsync.
            if (string.IsNullOrEmpty(info.ShareURL))
                info.ShareURL = " ";

            // With an empty key or URL nothing is written, and the caster keeps whatever custom
            // settings it already had.
            if (!string.IsNullOrEmpty(info.StreamKey) && !string.IsNullOrEmpty(info.RtmpURL)  && !string.IsNullOrEmpty(info.ShareURL))
            {
                // Selects the caster's custom service before the custom stream name, URL and share
                // link are filled in.
                await XSplitGameCasterEx.Instance.SetGamecasterProperty(@"streaming\service-name", "custom");
                await XSplitGameCasterEx.Instance.SetGamecasterProperty(@"streaming\custom\streamname", info.StreamKey);
                await XSplitGameCasterEx.Instance.SetGamecasterProperty(@"streaming\custom\rtmpurl", info.RtmpURL);
                await XSplitGameCasterEx.Instance.SetGamecasterProperty(@"streaming\custom\sharelink", info.ShareURL);
            }
        }


        public async Task<bool> StopStreamingAsync()
        {
            return await XSplitGameCasterEx.Instance.StopStreamingAsync(false);
        }

        #endregion

        #endregion
    }

    /// <summary>
    /// Holds a category id and name pair.
    /// </summary>
    public class HitboxGame 
    {
        public string Category_id { get; set; }
        public string Category_name { get; set; }
    }
}
