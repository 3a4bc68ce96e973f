/*
 * Handles the recording and streaming side of FPSService. Most setters push a value to the
 * XSplitGameCasterEx capture engine and store it through FPSConfigManager, whose two flags decide
 * whether JS and Cortex are told about the change. Microphone and speaker lists are read from
 * cacheManager with a two-second time span and fetched from the engine on a miss.
 * StartRecordingAsync checks the game, any active session, the encoder and the target drive, then
 * applies overlays, audio and encoder settings before it starts the engine. The stop methods send
 * analytics hits and release the pro-function claim, and deleteStreamAccountSemaphoreSlim makes
 * account deletion and account reads wait for each other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using Ixtelin.Component.FPSServiceEx.StreamingWrappers;
using Ixtelin.Evnelia.Model.FPS;
using Ixtelin.Evnelia.Model;
using Ixtelin.Evnelia.Model.System;


using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Component.FPSServiceEx.Models.InGame;
using Ixtelin.Component.FPSServiceEx.Native;
using System.IO;
using Ixtelin.Component.FPSServiceEx.Models.Account;
using Newtonsoft.Json;
using IxtelinCortex.GoogleAnalytics;
using System.Threading.Tasks;
using System.Security;

using Ixtelin.Component.FPSServiceEx.Windows;

using Ixtelin.WPF.Library.MVVM.Threading;


namespace Ixtelin.Component.FPSServiceEx
{
    public partial class FPSService : IFPSService
    {
        #region Record
        /// <summary>
        /// Turns microphone capture on or off. The engine is set first, then the config, and then
        /// the default microphone is reapplied. When capture is being enabled and updatePressConfig
        /// is true, push-to-talk is set to !isCapture, which is false. The method ends by
        /// re-running CheckMicrophoneStatus.
        /// </summary>
        public async Task SetRecordingMicSoundAsync(bool isCapture, bool notifyJs = true, bool notifyCortex = true, bool updatePressConfig = true)
        {
            Microphone selectedMic = FPSConfigManager.AllConfig.CommonConfig.SelectedMicrophone;

            var cacheMicrophoneList = await cacheManager.GetCacheDataAsync<List<Microphone>>(cacheMicrophoneListID);
            // A missing cached list or one with exactly one entry forces capture off, even when
            // the caller asked for true. For example, a cached list of count 1 turns true into
            // false. An empty, non-null list does not match this test.
            if (cacheMicrophoneList == null || cacheMicrophoneList.Count == 1)
                isCapture = false;

            await XSplitGameCasterEx.Instance.SetMicrophoneEnableAsync(isCapture);
            FPSConfigManager.SetRecordingMicSoundAsync(isCapture, notifyJs, notifyCortex);
            await SetDefaultMicrophone();
            if (updatePressConfig && isCapture)
                await FPSConfigManager.SetIsPressToTalkAsync(!isCapture);

            await CheckMicrophoneStatus();


        }
        #endregion

        /// <summary>
        /// A cached list counts as a hit only when it is non-null and non-empty. An empty cached
        /// list falls through to a fresh engine query.
        /// </summary>
        public async Task<List<Speaker>> GetSpeakerAsync()
        {
            var tempList = await cacheManager.GetCacheDataAsync<List<Speaker>>(cacheSpeakerListID, TimeSpan.FromSeconds(2));
            if (tempList != null && tempList.Count > 0)
                return tempList;

            // The engine result is cached even when it is empty. Because of the check above, the
            // next call will query the engine again.
            tempList =  await XSplitGameCasterEx.Instance.GetSpeakerListAsync();
            await cacheManager.SetCacheDataAsync(tempList, cacheSpeakerListID);
            return tempList;
        }

       
       

        /// <summary>
        /// Uses the same cache-then-engine pattern as GetSpeakerAsync. The cacheMicrophoneListID
        /// entry filled here is the one SetRecordingMicSoundAsync reads to decide whether capture
        /// is allowed.
        /// </summary>
        public async Task<List<Microphone>> GetMicrophoneAsync()
        {
            var tempList = await cacheManager.GetCacheDataAsync<List<Microphone>>(cacheMicrophoneListID, TimeSpan.FromSeconds(2));
            if (tempList != null && tempList.Count > 0)
                return tempList;

            tempList = await XSplitGameCasterEx.Instance.GetMicrophoneListAsync();
            await cacheManager.SetCacheDataAsync(tempList, cacheMicrophoneListID);
            return tempList;
        }

        /// <summary>
        /// Both Get calls run first so the device caches are filled before the status checks. Any
        /// device reported as NotPresent has its capture switched off, and JS and Cortex are
        /// notified.
        /// </summary>
        internal async Task RequestMicrophoneSpeakerStatus()
        {
            await this.GetMicrophoneAsync();
            await this.GetSpeakerAsync();

            InOutputDeviceStatus tempMicrophoneStatus = await CheckMicrophoneStatus();
            if (tempMicrophoneStatus == InOutputDeviceStatus.NotPresent)
            {
                // Because isCapture is false here, the push-to-talk update inside
                // SetRecordingMicSoundAsync is skipped even though updatePressConfig is true.
                await this.SetRecordingMicSoundAsync(false, true, true, true);
            }

            InOutputDeviceStatus tempSpeakerStatus = await CheckSpeakerStatus();
            if (tempSpeakerStatus == InOutputDeviceStatus.NotPresent)
            {
                await this.SetRecordingSystemAudioAsync(false, true, true);
            }
        }

        public void InitGameCatcher()
        {
            // Sends the IGL_InitGameCatcher event to the in-game layer through FPSManagerWrapper.
            var instance = FPSManagerWrapper.NotifyInGameAsync("IGL_InitGameCatcher");
        }

        public async void ShowHideBRB(int pid, bool isShow)
        {
            // The global BRB flag is recorded before the engine shows or hides the overlay.
            global.IsBRBMode = isShow;
            await XSplitGameCasterEx.Instance.ShowHideBRB(isShow);
        }

        /// <summary>
        /// Returns null when no streaming account is selected, or when no wrapper is registered for
        /// that account's platform.
        /// </summary>
        public IStreamingWrapper GetSelectedAccountStreamingWrapper()
        {
            var streamingAccount = FPSConfigManager.GetSelectedStreamingAccount();
            if (streamingAccount == null)
                return null;
            var streamingWrapper = GetStreamingWrapper(streamingAccount.Platform);

            return streamingWrapper;
        }

        public IStreamingWrapper GetStreamingWrapper(StreamingPlatform platform)
        {

            // Returns the first registered wrapper whose Platform matches, or null if there is
            // none.
            return streamingWrappers.FirstOrDefault(m => m.Platform == platform);
        }

        #region Implement Public Method

        /// <summary>
        /// These plain setters only update FPSConfigManager. Unlike the resolution, quality and FPS
        /// setters, they do not push the value to the engine right away.
        /// </summary>
        public void SetCaptureOnlyGame(bool isOnlyGame, bool notifyJs = true, bool notifyCortex = true)
        {
            FPSConfigManager.SetCaptureOnlyGame(isOnlyGame, notifyJs, notifyCortex);
        }

        public void SetAllowGameSwitching(bool isAllow, bool notifyJs = true, bool notifyCortex = true)
        {
            FPSConfigManager.SetAllowGameSwitching(isAllow, notifyJs, notifyCortex);
        }


        /// <summary>
        /// Runs synchronously and passes false for both notify flags, so the watermark position is
        /// stored without notifying JS or Cortex.
        /// </summary>
        internal void SetWatermarkPositionAsync(WatermarkPosition info)
        {
            FPSConfigManager.SetWatermarkPosition(info, false, false);
        }

        public void SetScreenshotMode(ScreenshotMode mode, bool notifyJs = true, bool notifyCortex = true)
        {
            FPSConfigManager.SetScreenshotMode(mode, notifyJs, notifyCortex);
        }

        public void SetScreenshotDirectory(string value, bool notifyJs = true, bool notifyCortex = true)
        {
            FPSConfigManager.SetScreenShotSaveDirectory(value, notifyJs, notifyCortex);
        }



        public void SetScreenshotImageType(ImageType value, bool notifyJs = true, bool notifyCortex = true)
        {
            FPSConfigManager.SetScreenShotImageType(value, notifyJs, notifyCortex);
        }

        public async Task SetRecordingEncoderAsync(string name, bool notifyJs = true, bool notifyCortex = true)
        {
            var activaltionInfo = await GetActivationInfo();
            // The x264 encoder needs pro activation. For example, "x264" on a non-pro install is
            // stored as "openh264", and both notifications are forced on even if the caller passed
            // false. The match is exact and case-sensitive.
            if(name == "x264" && !activaltionInfo.IsPro)
            {
                name = "openh264";
                notifyJs = true;
                notifyCortex = true;

            }

            FPSConfigManager.SetRecordingEncoder(name, notifyJs, notifyCortex);
        }

       

        public void SetSaveDirectory(string savePath, bool notifyJs = true, bool notifyCortex = true)
        {
            FPSConfigManager.SetSaveDirectory(savePath, notifyJs, notifyCortex);
        }

        public async Task SetRecordingResolutionAsync(Resolution resolution, bool notifyJs = true, bool notifyCortex = true)
        {
            // The engine is updated before the config. If the engine call throws, the stored
            // config stays unchanged. The quality and FPS setters below keep the same order.
            await XSplitGameCasterEx.Instance.SetRecordingResolutionAsync(resolution);
            await FPSConfigManager.SetRecordingResolutionAsync(resolution, notifyJs, notifyCortex);
        }

        public async Task SetRecordingQualityAsync(Quality quality, bool notifyJs = true, bool notifyCortex = true)
        {
            await XSplitGameCasterEx.Instance.SetRecordingQualityAsync(quality);
            await FPSConfigManager.SetRecordingQualityAsync(quality, notifyJs, notifyCortex);
        }

        public async Task SetRecordingFPSAsync(int fps, bool notifyJs = true, bool notifyCortex = true)
        {
            await XSplitGameCasterEx.Instance.SetRecordingFPSAsync(fps);
            await FPSConfigManager.SetRecordingFPSAsync(fps, notifyJs, notifyCortex);
        }

        public async Task<StartRecordingResult> StartRecordingAsync(XsplitGame xsplitGame)
        {
            if (xsplitGame == null)
            {
                Debug.WriteLine("StartRecordingAsync Failed. xsplitGame Null");

                return StartRecordingResult.Failed;
            }

            // Recording is refused while any session is running, so recording and streaming never
            // run together through this method.
            if (IsStreaming || IsRecording)
                return StartRecordingResult.Opearting;

            var config = FPSConfigManager.AllConfig.CaptureConfig.VideoCaptureConfig;
            // Converts the configured encoder name to its internal form, falling back to the
            // default encoder when there is no mapping.
            string internalEncoderName = EncoderNameToInternal(config.EncoderName);
            if (internalEncoderName == null)
                internalEncoderName = GetDefaultEncoder();

            // Fails when no encoder list is cached. In manual mode the chosen encoder must also
            // appear in that list, while automatic mode only needs the list to be non-empty.
            if (cacheEncoderList == null || cacheEncoderList.Count <= 0 || (!config.UseAutomaticSetting && !cacheEncoderList.Contains(internalEncoderName)))
                return StartRecordingResult.EncoderNotSupported;

            // Checks that the root drive of the configured save directory is currently present. If
            // it is not, an error event is sent to the in-game layer.
            bool isDriverExist = DriveExist(FPSConfigManager.AllConfig.CaptureConfig.SaveDirectory);
            if (!isDriverExist)
            {
                NotifyInGameError(ErrorMessageType.DriveNotExist);
                return StartRecordingResult.Failed;
            }
            // The watermark, BRB overlay and microphone/speaker state are applied before the
            // engine settings and the start, so they are in place when capture begins.
            await ApplyRecordingWatermarkAsync();
            await this.ApplyBRBAsync();
            await ApplyMicrophoneSpeakerAsync();

           

            // Automatic mode lets the engine choose its settings. Manual mode pushes FPS, quality,
            // resolution and encoder from the stored config.
            if (config.UseAutomaticSetting)
            {
                await XSplitGameCasterEx.Instance.SetRecordingAutoModeAsync();
            }
            else
            {
                await XSplitGameCasterEx.Instance.SetRecordingFPSAsync(config.FPS);
                await XSplitGameCasterEx.Instance.SetRecordingQualityAsync(config.Quality);
                await XSplitGameCasterEx.Instance.SetRecordingResolutionAsync(config.VideoResolution);
                await XSplitGameCasterEx.Instance.SetRecordingEncoder(internalEncoderName);
               
            }
            // The cached encoder list is sent to the engine in both modes.
            await XSplitGameCasterEx.Instance.SetRecordingAutomodeConfig(cacheEncoderList);
            CortexGAHitsTracker.Instance.SendRecordStartHitAsync(xsplitGame.wndname);

            var result = await XSplitGameCasterEx.Instance.StartRecordingAsync(xsplitGame, config.VideoSaveDirectory);

            // A pro-function claim is taken when the watermark is shown or the encoder name
            // contains "x264" (case-insensitive). This runs whatever the engine returned from the
            // start.
            if(FPSConfigManager.AllConfig.CommonConfig.IsShowWatermark || internalEncoderName.ToLower().Contains("x264"))
            {
                IsUsePro = true;
                _activationInfoService.OcuppyProFuncion();
            }
            // Records the game being captured and raises the in-game config save before the
            // engine's result is mapped to Success or Failed.
            lastRecordingStreamingGame = xsplitGame;

            FPSConfigManager.RaiseInGameSaveConfig();

            return result ? StartRecordingResult.Success : StartRecordingResult.Failed;
        }

        private async Task NotifyInGameError(ErrorMessageType errorMessageType)
        {

            await FPSManagerWrapper.NotifyInGameAsync("ErrorMessageEvent", errorMessageType);
        }

        /// <summary>
        /// Compares the path root against every drive name, ignoring case. For example, "D:\Videos"
        /// has root "D:\", which matches a drive named "d:\". A null path gives a null root, which
        /// matches nothing, so the method returns false.
        /// </summary>
        private bool DriveExist(string path)
        {
            DriveInfo[] allDrives = DriveInfo.GetDrives();
            string driveName = Path.GetPathRoot(path);
            if (allDrives == null)
                return false;
            var drive = allDrives.FirstOrDefault(m => string.Equals(m.Name, driveName, StringComparison.OrdinalIgnoreCase));

            return drive != null;
        }

        public void SetRecordingAutomaticSetting(bool useAutomatic, bool notifyJs = true, bool notifyCortex = true)
        {
            FPSConfigManager.SetRecordingAutomaticSetting(useAutomatic, notifyJs, notifyCortex);

        }

        public TimeSpan GetRecordingTime()
        {
            // Returns a zero TimeSpan until a stopwatch exists; otherwise returns its elapsed
            // time. GetStreamingTime follows the same rule.
            if (recordingStopwatch == null)
                return new TimeSpan();

            return recordingStopwatch.Elapsed;
        }

        public TimeSpan GetStreamingTime()
        {
            if (streamingStopwatch == null)
                return new TimeSpan();

            return streamingStopwatch.Elapsed;
        }

        public async Task SetStreamingEncoderAsync(string name, bool notifyJs = true, bool notifyCortex = true)
        {
            var activaltionInfo = await GetActivationInfo();
            // Applies the same pro rule as SetRecordingEncoderAsync. A non-pro "x264" is replaced
            // by "openh264", and notifications are forced on.
            if(name == "x264" && !activaltionInfo.IsPro)
            {
                name = "openh264";
                notifyJs = true;
                notifyCortex = true;

            }
            FPSConfigManager.SetStreamingEncoder(name, notifyJs, notifyCortex);
          
        }

        public async Task SetStreamingCopyToLocalAsync(bool result, bool notifyJs = true, bool notifyCortex = true)
        {
            await XSplitGameCasterEx.Instance.SetStreamingCopyToLocalAsync(result);
            FPSConfigManager.SetStreamingCopyToLocal(result, notifyJs, notifyCortex);
        }

        public async Task SetStreamingTimeoutAsync(int timeoutMilliSeconds, bool notifyJs = true, bool notifyCortex = true)
        {
            // The timeout is applied only to the Twitch wrapper before it is saved in the config.
            var wrapper = GetStreamingWrapper(StreamingPlatform.Twitch) as TwitchWrapper;
            await wrapper.SetStreamingTimeoutAsync(timeoutMilliSeconds);
            await FPSConfigManager.SetStreamingTimeoutAsync(timeoutMilliSeconds, notifyJs, notifyCortex);
        }

        public async Task SetStreamingDelayAsync(int delay, bool notifyJs = true, bool notifyCortex = true)
        {

            // The delay is stored in seconds but sent to the engine in milliseconds. For example,
            // 5 becomes 5000.
            await FPSConfigManager.SetStreamingDealyAsync(delay, notifyJs, notifyCortex);
            await XSplitGameCasterEx.Instance.SetStreamingDelayAsync(delay * 1000);
        }

        public async Task SetStreamingIsDelay(bool isDelay, bool notifyJs = true, bool notifyCortex = true)
        {
            // Only the config is changed here; the engine is not called.
            await FPSConfigManager.SetStreamingIsDelayAsync(isDelay, notifyJs, notifyCortex);
        }

        public async Task SetStreamingResolutionAsync(Resolution resolution, bool notifyJs = true, bool notifyCortex = true)
        {
            await XSplitGameCasterEx.Instance.SetStreamingResolutionAsync(resolution);
            await FPSConfigManager.SetStreamingResolutionAsync(resolution, notifyJs, notifyCortex);
        }



        public async Task SetStreamingFPSAsync(int fps, bool notifyJs = true, bool notifyCortex = true)
        {
            await XSplitGameCasterEx.Instance.SetStreamingFPS(fps);
            await FPSConfigManager.SetStreamingFPS(fps, notifyJs, notifyCortex);
        }


        /// <summary>
        /// Delete Current StreamingAccount and Deauthorize steaming
        /// </summary>
        public async Task DeleteCurrentStreamingAccountAsync()
        {
            try
            {
                // Shares this semaphore with GetSelectedStreamingAccount, so reads of the selected
                // account wait while a deletion is in progress. The steps are: deauthorize the
                // platform wrapper, remove the account with notifications, then stop any stream on
                // the engine. The early returns still release the semaphore through finally, and
                // exceptions are logged and swallowed.
                await deleteStreamAccountSemaphoreSlim.WaitAsync();


                StreamingAccount selectedAccount = FPSConfigManager.GetSelectedStreamingAccount();
                if (selectedAccount == null)
                    return;

                var wrapper = GetSelectedAccountStreamingWrapper();
                if (wrapper == null)
                    return;

                wrapper.Deauthorize();

                FPSConfigManager.DeleteCurrentStreamingAccount(true, true);
                System.Diagnostics.Debug.WriteLine("DeleteCurrentStreamingAccount");

                var result = await XSplitGameCasterEx.Instance.StopStreamingAsync(false);

                return;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"DeleteCurrentStreamingAccountAsync EX:{ex}");
                return;
            }
            finally
            {
                deleteStreamAccountSemaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Get Selected StreamingAccount
        /// </summary>
        public async Task<StreamingAccount> GetSelectedStreamingAccount()
        {
            try
            {
                // Waits on the same semaphore as DeleteCurrentStreamingAccountAsync. It returns
                // null when there is no selection or when an exception occurs.
                await deleteStreamAccountSemaphoreSlim.WaitAsync();
                return FPSConfigManager.GetSelectedStreamingAccount();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"GetSelectedStreamingAccount EX:{ex}");
                return null;
            }
            finally
            {
                deleteStreamAccountSemaphoreSlim.Release();
            }
        }

        public async Task<bool> LoginStreamingPlatformAsync(StreamingPlatform streamingPlatform)
        {
            bool? result = null;
            object code = null;

            // The browser login dialog runs modally on the UI dispatcher, owned by the main
            // window. Invoke blocks until the dialog closes, and the dialog result and returned
            // code are captured for use below.
            DispatcherHelper.UIDispatcher.Invoke(() =>
             {
                 BrowserWindow browserWindow = new BrowserWindow(streamingPlatform);
                 browserWindow.Owner = System.Windows.Application.Current.MainWindow;
                 result = browserWindow.ShowDialog();
                 code = browserWindow.Result;
             });


            // Login fails unless the dialog closed with true and produced a code.
            if (!(result.HasValue && result.Value) || code == null)
                return false;


            // The wrapper exchanges the code for account info and stores it, which returns the
            // channel name. The account is saved to the config only if the wrapper then reports
            // that it can stream.
            var wrapper = GetStreamingWrapper(streamingPlatform);
            var accountInfo = await wrapper.GetAccountInfoAsync(code);
            if (accountInfo.Result == null)
                return false;
            var channelName = await wrapper.SetAccountInfoAsync(accountInfo.Result);

            bool canStreaming = wrapper.CanStreaming();
            if (!canStreaming)
                return false;

            FPSConfigManager.ModifyStreamingAccount(channelName.Result, streamingPlatform, accountInfo.Result, true);

            return true;
        }

        public async Task<bool> StopStreamingAsync()
        {
            string gameName = null;
            if (LastGameTitleInfo != null)
                gameName = LastGameTitleInfo.GameName;

            // Analytics use the streaming time and platform read before stopping. The platform is
            // null when no account is selected.
            var time = this.GetStreamingTime();
            var selectedAccount = await GetSelectedStreamingAccount();
            string platform = selectedAccount == null ? null : selectedAccount.Platform.ToString();
            CortexGAHitsTracker.Instance.SendStreamEndHitAsync(platform, gameName, (long)time.TotalSeconds);

            bool result = false;
            // With a current account, stopping goes through that platform's wrapper. If no wrapper
            // matches, the result stays false and the engine is not called. Without a current
            // account, the engine is stopped directly.
            if (CurrentStreamingAccount != null)
            {
                var streamingWrapper = streamingWrappers.FirstOrDefault(m => m.Platform == CurrentStreamingAccount.Platform);

                if (streamingWrapper != null)
                {
                    result = await streamingWrapper.StopStreamingAsync();
                }
            }
            else
            {
                result = await XSplitGameCasterEx.Instance.StopStreamingAsync(false);
            }

            // The current account and the pro claim are cleared after every stop attempt, whatever
            // the result.
            CurrentStreamingAccount = null;

            

             _activationInfoService.ReleaseProFunction();
            IsUsePro = false;



            return result;
        }

        public async Task StopRecordingAsync()
        {
            string gameName = null;
            if (LastGameTitleInfo != null)
                gameName = LastGameTitleInfo.GameName;

            // The recording-end hit is sent with the elapsed time, and the pro claim is released
            // before the engine stops. Nothing reports whether the stop succeeded.
            var time = this.GetRecordingTime();
            CortexGAHitsTracker.Instance.SendRecordEndHitAsync(gameName, (long)time.TotalSeconds);

            _activationInfoService.ReleaseProFunction();
            IsUsePro = false;

            await XSplitGameCasterEx.Instance.StopRecordingAsync(false);
        }

        #endregion
    }
}
