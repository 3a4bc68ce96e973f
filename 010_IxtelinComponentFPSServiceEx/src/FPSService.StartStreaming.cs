/*
 * Starts a stream for the given game and reports the outcome as a StartStreamingResult.
 * StartStreamingAsync checks its preconditions in a fixed order: game info, no stream or recording
 * already running, encoder availability, the save drive and the selected account. It returns at
 * the first one that fails. It then pushes capture settings to the XSplitGameCasterEx singleton,
 * sends the account info to the platform wrapper and reports the game name to the server. The
 * wrapper then starts the stream, and afterwards the method updates the Pro flag, the share link
 * and the saved config.
 */
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Component.FPSServiceEx.Models.Account;
using Ixtelin.Component.FPSServiceEx.Models.InGame;
using Ixtelin.Component.FPSServiceEx.StreamingWrappers;
using Ixtelin.Evnelia.Model;
using Ixtelin.Evnelia.Model.FPS;
using IxtelinCortex.GoogleAnalytics;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace Ixtelin.Component.FPSServiceEx
{
    public partial class FPSService : IFPSService
    {
        public async Task<StartStreamingResult> StartStreamingAsync(XsplitGame xsplitGame, object parameter)
        {
            if (LastGameTitleInfo == null)
            {
                Debug.WriteLine("StartStreamingAsync Failed.GameInfo Null");
                return StartStreamingResult.Failed;
            }
            if (IsStreaming || IsRecording)
            {
                return StartStreamingResult.IsRunning;
            }

            StreamingConfig config = FPSConfigManager.AllConfig.StreamingConfig;
            // An encoder name that maps to no internal name falls back to the default encoder.
            string encoder = EncoderNameToInternal(config.EncoderName) ?? GetDefaultEncoder();
            // An empty or unloaded encoder cache always fails. A configured encoder missing from
            // the cache only fails when automatic setting is off.
            if (cacheEncoderList == null || cacheEncoderList.Count == 0
                || (!config.UseAutomaticSetting && !cacheEncoderList.Contains(encoder)))
            {
                return StartStreamingResult.EncoderNotFound;
            }

            bool driveExists = DriveExist(FPSConfigManager.AllConfig.CaptureConfig.SaveDirectory);
            if (!driveExists)
            {
                NotifyInGameError(ErrorMessageType.DriveNotExist);
                return StartStreamingResult.Failed;
            }

            StreamingAccount account = FPSConfigManager.GetSelectedStreamingAccount();
            if (account == null || account.Info == null)
            {
                return StartStreamingResult.AccountNotReady;
            }

            CurrentStreamingAccount = account;
            await SetStreamingCopyToLocalAsync(config.SaveCopyToLocal, true, true);
            await SetStreamingTimeoutAsync(config.TimeoutMilliSeconds, true, true);
            // When IsDelay is false, a delay of 0 is sent instead of the configured value.
            await SetStreamingDelayAsync(config.IsDelay ? config.Delay : 0, true, true);
            await ApplyStreamingWatermarkAsync();
            await ApplyBRBAsync(null);
            await ApplyMicrophoneSpeakerAsync();

            List<string> encoderList = await GetEncoderListAsync();
            // Software encoders are found by name prefix. Without one, manual settings are applied
            // even when UseAutomaticSetting is true.
            bool hasSoftwareEncoder = encoderList.FirstOrDefault(m => m.StartsWith("x264") || m.StartsWith("openh264")) != null;
            if (config.UseAutomaticSetting & hasSoftwareEncoder)
            {
                await XSplitGameCasterEx.Instance.SetStreamingAutoModeAsync();
            }
            else
            {
                await XSplitGameCasterEx.Instance.SetStreamingResolutionAsync(config.VideoResolution);
                if (CurrentStreamingAccount.Platform == StreamingPlatform.Facebook)
                {
                    // Facebook accounts are held at 30 FPS whatever config.FPS says.
                    await XSplitGameCasterEx.Instance.SetStreamingFPS(30);
                }
                else
                {
                    await XSplitGameCasterEx.Instance.SetStreamingFPS(config.FPS);
                }
                await XSplitGameCasterEx.Instance.SetStreamingQualityAsync(config.StreamingQuality);
                await XSplitGameCasterEx.Instance.SetStreamingEncoder(encoder);
            }

            IStreamingWrapper wrapper = GetSelectedAccountStreamingWrapper();
            if (wrapper == null)
            {
                return StartStreamingResult.Failed;
            }

            NetworkResult<string> accountResult = await wrapper.SetAccountInfoAsync(account.Info);
            // A null result without a network error does not stop the start.
            if (accountResult.Result == null && accountResult.IsNetworkErr)
            {
                return StartStreamingResult.Failed;
            }

            if (LastGameTitleInfo.SourceGameName == null)
            {
                // The window name is only used when no source game name was set earlier.
                LastGameTitleInfo.SourceGameName = xsplitGame.wndname;
            }
            string platformName = account.Platform.ToString();
            // The returned task is not awaited, so tracking does not delay the start.
            CortexGAHitsTracker.Instance.SendStreamStartHitAsync(platformName, xsplitGame.wndname);
            await UpdateCurrentGameNameToServer(LastGameTitleInfo, false);

            StartStreamingResult result = await wrapper.StartStreamingAsync(xsplitGame, parameter);
            // Failed and AccountNotReady are only logged. The method goes on and still returns
            // that result.
            if (result == StartStreamingResult.Failed || result == StartStreamingResult.AccountNotReady)
            {
                Debug.WriteLine("StartStreaming Failed:" + result);
            }

            // Pro is used in every case except one: manual settings with FPS other than 60, a
            // resolution value below 5 and the watermark not shown, and only when the encoder name
            // is not x264. Example: manual, 30 FPS, resolution 3, no watermark, NVENC gives no
            // Pro; the same settings with x264 give Pro.
            if (!(!config.UseAutomaticSetting && config.FPS != 60 && (int)config.VideoResolution < 5
                  && !FPSConfigManager.AllConfig.CommonConfig.IsShowWatermark)
                || encoder.ToLower().Contains("x264"))
            {
                IsUsePro = true;
                _activationInfoService.OcuppyProFuncion();
            }

            // These steps run even when the wrapper reported a failure.
            lastRecordingStreamingGame = xsplitGame;
            account.ShareLink = wrapper.ShareLink;
            FPSConfigManager.RaiseInGameSaveConfig();
            return result;
        }
    }
}
