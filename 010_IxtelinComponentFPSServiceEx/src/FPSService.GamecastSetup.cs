/*
 * Turns game capture on and off and pushes the current settings into the XSplitGameCasterEx
 * singleton: watermark, BRB image, microphone and speaker, and encoder choice.
 * DoEnableGamecastAsync is the central path, and SafetyEnableGamecastAsync runs it while holding
 * gameCasterSemaphoreSlim. Enabling creates the cache manager, logging and MEF, hooks the caster's
 * events, and starts or re-enables the native hook. It then loads devices and encoders and waits
 * about 20 seconds for rigInitialized, which StartIGL sets. Disabling tears these down. Encoder
 * names are matched against the cached list in internal form, with "_64" or "_mem" suffixes, and
 * stripped back to public form for the UI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Reflection;
using System.ComponentModel.Composition;
using System.Diagnostics;
using Ixtelin.Evnelia.Model;
using Ixtelin.Component.FPSServiceEx.Native;
using Timer = System.Timers.Timer;
using System.Windows;
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Component.FPSServiceEx.Models.InGame;
using Ixtelin.Evnelia.Model.FPS;
using System.Threading;

namespace Ixtelin.Component.FPSServiceEx
{
    public partial class FPSService : Ixtelin.Evnelia.Model.IFPSService
    {
        /// <summary>
        /// Pro activation always clears the watermark. For other users, the default watermark is
        /// applied when automatic settings are on, the resolution is 1080p or higher, or FPS is 60.
        /// It is cleared only when the setting is manual, below 1080p and not 60 FPS. Example:
        /// manual 720p at 30 FPS clears it, while manual 720p at 60 FPS applies it.
        /// </summary>
        private async Task ApplyStreamingWatermarkAsync()
        {
            var activationInfo = await GetActivationInfo();
            var config = FPSConfigManager.AllConfig.CommonConfig;
            var streamingConfig = FPSConfigManager.AllConfig.StreamingConfig;
            if (activationInfo.IsPro)
            {
                await ClearXsplitWaterMarkAsync();
            }
            else if (!(!streamingConfig.UseAutomaticSetting && streamingConfig.VideoResolution < Resolution.Res1080p) || streamingConfig.FPS == 60)
            {
                await XSplitGameCasterEx.Instance.SetWatermarkAsync(FPSConfigManager.DefaultWatermarkPath);
            }
            else
            {
                await ClearXsplitWaterMarkAsync();
            }
        }
        /// <summary>
        /// Passes null as the watermark path; the Pro branch and the low-resolution branch of
        /// ApplyStreamingWatermarkAsync both use this.
        /// </summary>
        private async Task ClearXsplitWaterMarkAsync()
        {
            await XSplitGameCasterEx.Instance.SetWatermarkAsync(null);
        }
        public async Task ApplyBRBAsync(bool? isShow = null)
        {
            var activationInfo = await GetActivationInfo();
            var config = FPSConfigManager.AllConfig.CommonConfig;
            if (!isShow.HasValue) isShow = config.IsShowBRB;
            if (isShow.Value || @global.IsBRBMode)
            {
                if (activationInfo.IsPro)
                {
                    await XSplitGameCasterEx.Instance.SetBRBAsync(config.BRBImagePath);
                }
                else
                {
                    await XSplitGameCasterEx.Instance.SetBRBAsync(FPSConfigManager.DefaultBRBPath);
                }
            }
            else
            {
                await XSplitGameCasterEx.Instance.SetBRBAsync(null);
            }

        }
        /// <summary>
        /// Microphone and speaker are each handled only when one is selected in config. The device
        /// is set first, then its status is recomputed from the cached lists, so the enable flags
        /// are decided against fresh status.
        /// </summary>
        private async Task ApplyMicrophoneSpeakerAsync()
        {
            var commonConfig = FPSConfigManager.AllConfig.CommonConfig;

            if (commonConfig.SelectedMicrophone != null)
            {
                await XSplitGameCasterEx.Instance.SetMicrophoneAsync(commonConfig.SelectedMicrophone);
                // CheckMicrophoneStatus also notifies the in-game side as a side effect, so the
                // overlay is updated even when nothing else changes.
                var tempMicrophoneStatus = await CheckMicrophoneStatus();
                if (tempMicrophoneStatus == Models.InOutputDeviceStatus.NotPresent)
                {
                    await XSplitGameCasterEx.Instance.SetMicrophoneEnableAsync(false);
                }
                else if (commonConfig.RecordMic)
                {
                    await XSplitGameCasterEx.Instance.SetMicrophoneVolumeAsync(commonConfig.MicVolume);
                    // Push-to-talk starts with the mic disabled. The other branch only runs when
                    // RecordMic is true, so passing RecordMic there always enables it.
                    if (commonConfig.IsPressToTalk)
                    {
                        await XSplitGameCasterEx.Instance.SetMicrophoneEnableAsync(false);
                    }
                    else
                    {
                        await XSplitGameCasterEx.Instance.SetMicrophoneEnableAsync(commonConfig.RecordMic);
                    }
                }
                else
                {
                    await XSplitGameCasterEx.Instance.SetMicrophoneEnableAsync(false);
                }
            }
            if (commonConfig.SelectedSpeaker != null)
            {
                await XSplitGameCasterEx.Instance.SetSpeakerAsync(commonConfig.SelectedSpeaker);
                // Same pattern as the microphone: a NotPresent speaker turns off system audio
                // recording instead of just disabling the speaker.
                var tempSpeakerStatus = await CheckSpeakerStatus();
                if (tempSpeakerStatus == Models.InOutputDeviceStatus.NotPresent)
                {
                    await SetRecordingSystemAudioAsync(false, true, true);
                }
                else if (commonConfig.RecordAudio)
                {
                    await XSplitGameCasterEx.Instance.SetSpeakerVolumeAsync(commonConfig.SpeakerVolume);
                    await XSplitGameCasterEx.Instance.SetSpeakerEnableAsync(commonConfig.RecordAudio);
                }
                else
                {
                    await XSplitGameCasterEx.Instance.SetSpeakerEnableAsync(false);
                }
            }
        }

        /// <summary>
        /// Reads the cached microphone list, so cacheManager must exist; DoEnableGamecastAsync
        /// creates it when enabling. A null list or a list with exactly one entry counts as
        /// NotPresent. Otherwise RecordMic chooses Disable or Active. The status is stored on
        /// MicStatus, sent in-game as "ResponseMicStatus", then returned.
        /// </summary>
        private async Task<Models.InOutputDeviceStatus> CheckMicrophoneStatus()
        {
            var cacheMicrophoneList = await cacheManager.GetCacheDataAsync<List<Ixtelin.Evnelia.Model.FPS.Microphone>>(cacheMicrophoneListID);
            if (cacheMicrophoneList == null || cacheMicrophoneList.Count == 1)
                XSplitGameCasterEx.Instance.MicStatus.DeviceStatus = Models.InOutputDeviceStatus.NotPresent;
            else if (!FPSConfigManager.AllConfig.CommonConfig.RecordMic)
                XSplitGameCasterEx.Instance.MicStatus.DeviceStatus = Models.InOutputDeviceStatus.Disable;
            else
                XSplitGameCasterEx.Instance.MicStatus.DeviceStatus = Models.InOutputDeviceStatus.Active;
            await FPSManagerWrapper.NotifyInGameAsync("ResponseMicStatus", XSplitGameCasterEx.Instance.MicStatus);
            return XSplitGameCasterEx.Instance.MicStatus.DeviceStatus;
        }
        /// <summary>
        /// Mirrors CheckMicrophoneStatus for the speaker list, using RecordAudio and the
        /// "ResponseSystemAudio" message.
        /// </summary>
        private async Task<Models.InOutputDeviceStatus> CheckSpeakerStatus()
        {
            var cacheSpeakerList = await cacheManager.GetCacheDataAsync<List<Ixtelin.Evnelia.Model.FPS.Speaker>>(cacheSpeakerListID);
            if (cacheSpeakerList == null || cacheSpeakerList.Count == 1)
                XSplitGameCasterEx.Instance.SpeakerStatus.DeviceStatus = Models.InOutputDeviceStatus.NotPresent;
            else if (!FPSConfigManager.AllConfig.CommonConfig.RecordAudio)
                XSplitGameCasterEx.Instance.SpeakerStatus.DeviceStatus = Models.InOutputDeviceStatus.Disable;
            else
                XSplitGameCasterEx.Instance.SpeakerStatus.DeviceStatus = Models.InOutputDeviceStatus.Active;
            await FPSManagerWrapper.NotifyInGameAsync("ResponseSystemAudio", XSplitGameCasterEx.Instance.SpeakerStatus);
            return XSplitGameCasterEx.Instance.SpeakerStatus.DeviceStatus;
        }

        /// <summary>
        /// Sends the entry assembly's directory, with a trailing backslash, to the in-game side,
        /// then sets rigInitialized. The wait loop in DoEnableGamecastAsync polls that flag.
        /// </summary>
        private async Task StartIGL()
        {
            Assembly assembly = Assembly.GetEntryAssembly();
            string path = Path.GetDirectoryName(assembly.Location) + "\\";
            await FPSManagerWrapper.NotifyInGameAsync("StartIGLRecording", path);
            rigInitialized = true;
        }

        /// <summary>
        /// Clearing rigInitialized makes the next enable wait for StartIGL again.
        /// </summary>
        private async Task StopIGL()
        {
            await FPSManagerWrapper.NotifyInGameAsync("StopIGLRecording", null);
            rigInitialized = false;
        }

        /// <summary>
        /// Runs only when the cached encoder list is non-empty and either the recording or the
        /// streaming encoder is missing from it. Both are compared in internal form. Each missing
        /// one is replaced with GetDefaultEncoder's pick, converted back to the public name the
        /// config stores.
        /// </summary>
        private void SetDefaultEncoder()
        {
            string currentSelectedRecordingEncoder = EncoderNameToInternal(FPSConfigManager.AllConfig.CaptureConfig.VideoCaptureConfig.EncoderName);
            string currentSelectedStreamingEncoder = EncoderNameToInternal(FPSConfigManager.AllConfig.StreamingConfig.EncoderName);

            if (cacheEncoderList != null && cacheEncoderList.Count > 0 && (!cacheEncoderList.Contains(currentSelectedRecordingEncoder) || !cacheEncoderList.Contains(currentSelectedStreamingEncoder)))
            {

                if (!cacheEncoderList.Contains(currentSelectedRecordingEncoder))
                {
                    var newEncoder = GetDefaultEncoder();
                    newEncoder = EncoderNameToPublic(newEncoder);//convert to UI's encoder
                    FPSConfigManager.SetRecordingEncoder(newEncoder, true, true);
                }
                if (!cacheEncoderList.Contains(currentSelectedStreamingEncoder))
                {
                    var newEncoder = GetDefaultEncoder();
                    newEncoder = EncoderNameToPublic(newEncoder);//convert to UI's encoder
                    FPSConfigManager.SetStreamingEncoder(newEncoder, true, true);
                }
            }
        }
        /// <summary>
        /// Maps a public encoder name to the entry in the cached list. An empty or null list
        /// returns the name unchanged. A "_64" variant is preferred first. Then, unless the
        /// original name starts with "nvenc", a "_mem" variant built from the original name wins.
        /// Example: "x264" with both "x264_64" and "x264_mem" cached yields "x264_mem", while
        /// "nvenc_h264" with "nvenc_h264_64" stays "nvenc_h264_64".
        /// </summary>
        string EncoderNameToInternal(string name)
        {
            if (cacheEncoderList == null || cacheEncoderList.Count == 0)
            {
                return name;
            }
            else
            {
                string x64Key = $"{name}_64";
                string memKey = $"{name}_mem";

                if (cacheEncoderList.Contains(x64Key)) name = x64Key;
                if (name != null && !name.StartsWith("nvenc"))
                {
                    if (cacheEncoderList.Contains(memKey)) name = memKey;
                }
                return name;
            }
        }
        /// <summary>
        /// Removes every "_64" and "_mem" substring, so "x264_64" and "x264_mem" both become
        /// "x264".
        /// </summary>
        string EncoderNameToPublic(string name)
        {
            return name.Replace("_64", "").Replace("_mem", "");
        }
        /// <summary>
        /// Distinct collapses variants that map to the same public name, keeping first-seen order.
        /// </summary>
        List<string> EncoderListToPublic(List<string> sourceList)
        {
            return sourceList.Select(m => EncoderNameToPublic(m)).Distinct().ToList();
        }
        /// <summary>
        /// Returns null when there is no cached list. Pro prefers the first entry starting with
        /// "x264", and other users the first starting with "openh264", both in list order. Failing
        /// that, Pro takes the alphabetically first entry, and others the alphabetically first one
        /// not starting with "x264". That can still be null.
        /// </summary>
        private string GetDefaultEncoder()
        {
            string defaultEncoder = null;
            var activationData = _activationInfoService.GetActivationInfo();
            if (cacheEncoderList == null) return null;
            if (activationData.IsPro)
                defaultEncoder = cacheEncoderList.FirstOrDefault(m => m.StartsWith("x264"));
            else
                defaultEncoder = cacheEncoderList.FirstOrDefault(m => m.StartsWith("openh264"));

            if (defaultEncoder == null)
            {
                if (activationData.IsPro)
                    defaultEncoder = cacheEncoderList.OrderBy(m => m).FirstOrDefault();
                else
                    defaultEncoder = cacheEncoderList.OrderBy(m => m).FirstOrDefault(m => !m.StartsWith("x264"));
            }
            return defaultEncoder;
        }

        /// <summary>
        /// Safety the enable gamecast.
        /// </summary>
        /// <param name="isEnable">if set to <c>true</c> [is enable].</param>
        /// <returns></returns>
        async Task<bool> SafetyEnableGamecastAsync(bool isEnable)
        {
            // Returns true only if DoEnableGamecastAsync finishes without throwing. Exceptions are
            // written to Debug and swallowed, so callers see only false. The semaphore is held for
            // the whole call, so an enable and a disable cannot interleave their steps.
            bool result = false;
            try
            {
                await gameCasterSemaphoreSlim.WaitAsync();
                await DoEnableGamecastAsync(isEnable);
                result = true;
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"{nameof(SafetyEnableGamecastAsync)}:{isEnable} ,ex:{ex}");
            }
            finally
            {
                gameCasterSemaphoreSlim.Release();
            }
            return result;
        }
        /// <summary>
        /// Do the enable gamecast.
        /// </summary>
        /// <param name="isEnable">if set to <c>true</c> [is enable].</param>
        /// <returns></returns>
        async Task DoEnableGamecastAsync(bool isEnable)
        {
            // isGamecastRunning is updated only at the end, so a repeated request is a no-op. If a
            // step throws midway, the old state remains and the next call runs the whole sequence
            // again.
            Debug.WriteLine($"{nameof(EnableGamecastAsync)}0 {isEnable}");
            //if Same State Quit
            if (isGamecastRunning == isEnable) return;

            // Keeping the delegate in the call field holds a reference to it while it is
            // registered; disabling passes null instead.
            call = new FPSManagerWrapper.PFPSCallback(FPSCallback);
            var result = FPSManagerWrapper.SetFPSCallbackFuncEx(isEnable ? call : null);
            SetEnableHotkey(isEnable);
            if (isEnable)
            {
                // A fresh cache manager is created on every enable and disposed on disable. The
                // device and encoder loads below depend on it.
                cacheManager = new CacheDataManager();
                InitializeDebugLog("DebugConsole", ".log", 10, "FPSLog\\DebugConsole\\");
                await InitializeMEF();
                // Removing before adding keeps exactly one subscription across repeated enables.
                XSplitGameCasterEx.Instance.RecordingStart -= Instance_RecordStarted;
                XSplitGameCasterEx.Instance.RecordingStart += Instance_RecordStarted;
                await XSplitGameCasterEx.Instance.InitializeAsync();
                XSplitGameCasterEx.Instance.StreamEvent -= Instance_StreamEvent;
                XSplitGameCasterEx.Instance.StreamEvent += Instance_StreamEvent;
                // The hook is started only on the first enable. Later enables just re-enable the
                // game caster, matching the disable branch, which only calls
                // EnableGameCasterAsync(false).
                if (isFirstStart)
                {
                    var startHookAsync = await FPSManagerWrapper.StartHookAsync(true, true);
                    Debug.WriteLine("startHookAsync Enable Gamecaster：" + startHookAsync);
                    isFirstStart = false;
                }
                else
                {
                    await FPSManagerWrapper.EnableGameCasterAsync(true);
                    Debug.WriteLine("startHookAsync Enable Gamecaster：" + "EnableGameCasterAsync");
                }

                // Task.Run keeps the synchronous profile call off the calling thread.
                var setNvidiaResult = await Task.Run(() => FPSManagerWrapper.SetNVIDIAProfileEx("IxtelinCortex Profile", "IxtelinCortex.exe"));
                Debug.WriteLine(nameof(setNvidiaResult) + ":" + setNvidiaResult);
                ApplyAllHotkey(FPSConfigManager.AllConfig.ShortcutKeyConfig);
                // Order matters: device lists are cached first, defaults are chosen next, and
                // ApplyMicrophoneSpeakerAsync then reads those caches through the status checks.
                await GetMicrophoneAsync();
                await GetSpeakerAsync();
                await SetDefaultDevice();
                await ApplyMicrophoneSpeakerAsync();
                await GetEncoderListAsync();
                // Polls every 100 ms and breaks once the counter exceeds 20000, after 201 delays,
                // about 20.1 s. A timeout is only logged, and setup continues either way.
                var totalDelayMilliseconds = 0;
                while (rigInitialized == false)
                {
                    if (totalDelayMilliseconds > 20000)
                    {
                        break;
                    }
                    Debug.WriteLine("rigInitialized==false" + DateTime.Now);
                    totalDelayMilliseconds += 100;
                    await Task.Delay(100);
                }
                // The two device handlers are added here after the wait; the disable branch
                // removes the same two.
                InitializeEvent(_systemManager);
                if (rigInitialized == true)
                {
                    var log = "rigInitialized==true" + DateTime.Now;
                    System.Diagnostics.Debug.WriteLine(log);
                }
                else
                {
                    var log = "rigInitialized timeOut" + DateTime.Now;
                    System.Diagnostics.Debug.WriteLine(log);
                }
                //add webcam  device LED 
                simbaControl.SetAllDeviceLEDStatus(LED_STATUS.STATUS_ON_GREEN);
            }
            else
            {
                // The cache is disposed first. Active streaming or recording is stopped before the
                // caster cleanup and before StopIGL resets rigInitialized.
                await cacheManager.DisposeAsync();
                await FPSManagerWrapper.EnableGameCasterAsync(false);
                Debug.WriteLine("startHookAsync Disable Gamecaster：" + "EnableGameCasterAsync");
                debugLogger?.Dispose();
                if (IsStreaming)
                    await XSplitGameCasterEx.Instance.StopStreamingAsync(false);
                if (IsRecording)
                    await XSplitGameCasterEx.Instance.StopRecordingAsync(false);
                await CloseConsoleViewerAsync(true);
                IsOpeningConsoleWindow = false;
                DisposeMEF();
                XSplitGameCasterEx.Instance.RecordingStart -= Instance_RecordStarted;
                await XSplitGameCasterEx.Instance.Cleanup();
                await StopIGL();
                if (windowMessageHelper != null)
                {
                    windowMessageHelper.Cleanup();
                    windowMessageHelper = null;
                }
                _systemManager.DeviceEventChanged -= _systemManager_DeviceEventChanged;
                _systemManager.DefaultSpeakerDeviceChanged -= _systemManager_DefaultSpeakerDeviceChanged;
            }
            isGamecastRunning = isEnable;
            Debug.WriteLine($"{nameof(EnableGamecastAsync)}1 {isEnable}");
        }

        /// <summary>
        /// A null manager is ignored; handlers are added without removing first.
        /// </summary>
        public void InitializeEvent(ISystemManager systemManager)
        {
            if (systemManager != null)
            {
                systemManager.DeviceEventChanged += _systemManager_DeviceEventChanged;
                systemManager.DefaultSpeakerDeviceChanged += _systemManager_DefaultSpeakerDeviceChanged;
            }
        }
        /// <summary>
        /// Works on the _systemManager field rather than a parameter, unlike InitializeEvent.
        /// </summary>
        public void CleanEvent()
        {
            if (_systemManager != null)
            {
                _systemManager.DeviceEventChanged -= _systemManager_DeviceEventChanged;
                _systemManager.DefaultSpeakerDeviceChanged -= _systemManager_DefaultSpeakerDeviceChanged;
            }
        }
        /// <summary>
        /// The Logger is created once and reused. After each successful InitializeLog, the previous
        /// trace listener is removed, closed and disposed, then a new one forwarding to
        /// DebugWriteLine is added, so Debug output reaches the log through a single listener.
        /// Returns the logger on success, or null on failure or exception.
        /// </summary>
        public Logger InitializeDebugLog(string logName, string extension = ".log", int fileCount = 10, string dir = "FPSLog\\DebugConsole\\")
        {
            try
            {
                if (debugLogger == null)
                    debugLogger = new Logger();

                var result = debugLogger.InitializeLog(logName, extension, fileCount, dir);
                if (result == true)
                {
                    if (System.Diagnostics.Debug.Listeners.Contains(lastDelegateTraceListener))
                        System.Diagnostics.Debug.Listeners.Remove(lastDelegateTraceListener);
                    if (lastDelegateTraceListener != null)
                    {
                        lastDelegateTraceListener.Close();
                        lastDelegateTraceListener.Dispose();
                        lastDelegateTraceListener = null;
                    }
                    lastDelegateTraceListener = new DelegateTraceListener(DebugWriteLine);
                    System.Diagnostics.Debug.Listeners.Add(lastDelegateTraceListener);
                    return debugLogger;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(string.Format("{0} Ex:{1}", nameof(InitializeDebugLog), ex));
            }
            return null;
        }


        /// <summary>
        /// Does nothing when gamecast is disabled in config. Otherwise it sets the microphone,
        /// speaker and webcams in order and sends the webcam result to the config manager.
        /// Exceptions are logged through PrintLog and not rethrown, so enabling continues to
        /// ApplyMicrophoneSpeakerAsync.
        /// </summary>
        async Task SetDefaultDevice()
        {
            try
            {
                if (FPSConfigManager.AllConfig.CommonConfig.IsEnableGamecast == false) { return; }
                #region Microphone & Speaker
                await SetDefaultMicrophone();
                await SetDefaultSpeaker();
                #endregion Microphone & Speaker
                #region webcams
                var webcams = await SetDefaultWebcams();
                await FPSConfigManager.SendWebcamConfigAsync(webcams);
                #endregion webcams
            }
            catch (Exception ex)
            {
                PrintLog("SetDefaultDevice Error:" + ex);
            }
        }
    }
}
