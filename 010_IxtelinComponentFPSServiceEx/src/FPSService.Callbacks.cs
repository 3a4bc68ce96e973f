/*
 * Handles runtime events and holds helper routines for the FPS service: audio and video device
 * changes, native FPS callbacks, pro-activation changes, and streaming or recording events from
 * the game caster, plus MEF setup and helpers that apply webcam, chroma key, hotkey and watermark
 * settings. A native callback is marshalled into AppletPipeData and routed to the first
 * MEF-exported IHandler whose Command matches. Its result is sent back either to the console
 * viewer process or in-game. Streaming events update status events, the shared recordingStopwatch
 * and streamingStopwatch fields, device LEDs and the info-tip overlay. Because DEBUG is defined
 * here, the Debug.WriteLine and Debug.Assert calls in this file are compiled in whatever the build
 * configuration.
 */
#define DEBUG

using System;
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Ixtelin.Component.FPSServiceEx.Handler;
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Component.FPSServiceEx.Models.InGame;
using Ixtelin.Component.FPSServiceEx.Models.Native;
using Ixtelin.Component.FPSServiceEx.Native;
using Ixtelin.Component.FPSServiceEx.StreamingWrappers;
using Ixtelin.Evnelia.Model;
using Ixtelin.Evnelia.Model.FPS;
using Bitmap = System.Drawing.Bitmap;
using Color = System.Drawing.Color;
using DrawingFont = System.Drawing.Font;
using DrawingFontFamily = System.Drawing.FontFamily;
using DrawingRectangle = System.Drawing.Rectangle;

namespace Ixtelin.Component.FPSServiceEx
{
    public partial class FPSService : IFPSService
    {
        #region Event Callback

        /// <summary>
        /// Runs as async void, so its exceptions are not observed by the event source. The
        /// isSettingDefaultSpeakerChanged flag makes any notification that arrives while the
        /// speaker is being re-read and re-applied return at once, instead of starting a second
        /// overlapping pass.
        /// </summary>
        private async void _systemManager_DefaultSpeakerDeviceChanged(object sender, EventArgs e)
        {
            System.Diagnostics.Debug.WriteLine("DefaultSpeakerDeviceChanged");

            if (isSettingDefaultSpeakerChanged) return;
            isSettingDefaultSpeakerChanged = true;
            await GetSpeakerAsync();
            await SetDefaultSpeaker();
            isSettingDefaultSpeakerChanged = false;
            // The flag is cleared before listeners are notified, so a device change raised from a
            // listener is handled again rather than dropped.
            await RaiseDeviceChanged();
        }

        /// <summary>
        /// Only DeviceEvent.DeviceChanged starts the refresh; every other DeviceEvent value is
        /// ignored.
        /// </summary>
        private void _systemManager_DeviceEventChanged(object sender, DeviceEvent e)
        {
            if (e == DeviceEvent.DeviceChanged)
            {
                DoDeviceChanged();
            }
        }

        /// <summary>
        /// Listeners are always told first. The rest runs only when gamecast is enabled. Default
        /// devices are re-applied and microphone and speaker status is requested. Then, if the
        /// console viewer process is running (pid above 0) and a recording or stream is active, the
        /// method checks whether the configured capture device still exists. If it is gone, BRB is
        /// applied and shown when IsShowBRB is set. If it is back, BRB is hidden and the LEDs
        /// return to the last recorded state, with recording taking priority over streaming.
        /// </summary>
        private async void DoDeviceChanged()
        {
            Debug.WriteLine("DoDeviceChanged1");

            await RaiseDeviceChanged();

            // A null AllConfig or CommonConfig yields a null config, so the gamecast block is
            // skipped instead of throwing.
            var config = FPSConfigManager.AllConfig?.CommonConfig;
            if (config != null && config.IsEnableGamecast)
            {
                await SetDefaultDevice();
                await RequestMicrophoneSpeakerStatus();

                if (XSplitGameCasterEx.Instance.ConsoleViewPid > 0)
                {
                    if (IsRecording || IsStreaming)
                    {
                        var deviceName = FPSConfigManager.AllConfig.ConsoleViewerConfig.DeviceDescription;
                        var exist = await CheckWhetherVideoCardExisted(deviceName);
                        if (!exist)
                        {
                            await ApplyBRBAsync();
                            if (config.IsShowBRB)
                            {
                                await XSplitGameCasterEx.Instance.ShowHideBRB(true);
                            }
                        }
                        else
                        {
                            await XSplitGameCasterEx.Instance.ShowHideBRB(false);
                            if (IsRecording) UpdateRecordSimbaLED(lastRecordingStatus);
                            else if (IsStreaming) UpdateStreamSimbaLED(lastStreamingStatus);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns false when GetVideoCards gives null, when the lookup for an item whose Value
        /// equals deviceName yields null, or when anything throws (the exception is only logged).
        /// Otherwise it returns true. The comparison is an exact, case-sensitive string equality,
        /// so "Capture X" does not match "capture x".
        /// </summary>
        private async Task<bool> CheckWhetherVideoCardExisted(string deviceName)
        {
            try
            {
                var temp = await GetVideoCards();

                if (temp?.FirstOrDefault(m => m.Value == deviceName) == null)
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"CheckVideoCardConnected Ex:{ex}");
            }

            return false;
        }

        /// <summary>
        /// Waits 1000 ms after recording starts, then captures a frame next to the recording with
        /// the same base name. For example, D:\Videos\clip.mp4 gives D:\Videos\clip.png. The image
        /// type passed along comes from the screenshot config.
        /// </summary>
        private async void Instance_RecordStarted(object sender, string recordPath)
        {
            await Task.Delay(1000);
            var thumbnail = $"{Path.GetDirectoryName(recordPath)}\\{Path.GetFileNameWithoutExtension(recordPath)}.png";
            XSplitGameCasterEx.Instance.CaptureVideoImage(thumbnail, FPSConfigManager.AllConfig.CaptureConfig.ScreenshotConfig.ImageType);
        }

        /// <summary>
        /// Entry point invoked by native code. Every exception from resolving the call is caught
        /// here, asserted in debug and logged, so none escapes back into the native caller.
        /// </summary>
        private void FPSCallback(eFPSEvent type, int pid, IntPtr parameter, int parameterSize)
        {
            System.Diagnostics.Debug.WriteLine("FPSCallback|" + pid + "|" + type.ToString());
            try
            {
                ResolveCallBack(type, pid, parameter, parameterSize);
            }
            catch (Exception e)
            {
                Debug.Assert(false, e.Message);
                PrintLog("FPSCallback Exception" + e.Message);
            }
        }

        private void ResolveCallBack(eFPSEvent type, int pid, IntPtr parameter, int parameterSize)
        {

            // If PtrToStructure throws, the exception is swallowed and the freshly constructed
            // AppletPipeData is used instead, so its type and setting values are what reach
            // ResolveJsCall.
            AppletPipeData struData = new AppletPipeData();
            try
            {
                struData = (AppletPipeData)Marshal.PtrToStructure(parameter, typeof(AppletPipeData));
            }
            catch (Exception)
            {
            }


            // FPS_TO_CORTEX and JS_TO_CORTEX differ only in the handle type passed on.
            // PID_AND_PATH and any other event value do nothing.
            switch (type)
            {
                case eFPSEvent.FPS_TO_CORTEX:
                    {
                        ResolveJsCall(pid, struData.type, struData.setting, ResolveHandleType.FpsToCortex);
                        break;
                    }
                case eFPSEvent.JS_TO_CORTEX:
                    {
                        ResolveJsCall(pid, struData.type, struData.setting, ResolveHandleType.JsToCortex);
                        break;
                    }
                case eFPSEvent.PID_AND_PATH:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Runs as async void. Calls are dropped silently when handlers is not yet composed or no
        /// handler's Command equals type. exeResult starts as a non-null HandleResult(false), so if
        /// ExecuteAsync throws, a response still goes out with IsOk false and the exception
        /// message. If ExecuteAsync returns null, no response is sent and only a debug line is
        /// written.
        /// </summary>
        private async void ResolveJsCall(int pid, string type, string parameter, ResolveHandleType handleType)
        {
            System.Diagnostics.Debug.WriteLine($"ResolveJsCall：{type}---Parameter:{parameter}---PID:{pid}---Time:{DateTime.Now}");
            if (handlers == null) return;
            var targetHandler = handlers.FirstOrDefault(m => m.Command == type);
            if (targetHandler == null) return;

            HandleResult exeResult = new HandleResult(false);

            bool isOk = false;
            string exMessage = null;
            try
            {
                exeResult = await targetHandler.ExecuteAsync(pid, parameter);
                if (exeResult != null)
                {
                    isOk = exeResult.IsOk;
                }
            }
            catch (Exception ex)
            {
                isOk = false;
                exMessage = ex.Message;
                // Clears the handler's busy flag on failure, so a later call to the same command
                // is not blocked by a state the failed run could not reset.
                targetHandler.IsBusy = false;
                System.Diagnostics.Debug.WriteLine($"ResolveJsCall Ex：{type}---PID:{pid}---Parameter:{parameter}---Time:{DateTime.Now}---Ex:{ex}");
                PrintLog($"{targetHandler.Command} Execute Error :{ex.ToString()}");
            }

            if (exeResult != null)
            {
                // ConsoleViewerToCortex replies go by window message to the viewer executable, and
                // are skipped when windowMessageHelper is null. FpsToCortex and JsToCortex replies
                // go in-game. InputParameter echoes the request only when the handler reported
                // success.
                if (handleType == ResolveHandleType.ConsoleViewerToCortex)
                {
                    if (windowMessageHelper != null)
                    {
                       await windowMessageHelper.SendMessageByProcessAsync(gameCasterViewerExe, "ResponseApiResult",
                            new ApiResult<object>
                            {
                                InputParameter = exeResult.IsOk ? parameter : null,
                                IsOk = isOk,
                                ApiName = type,
                                ErrorMessage = exMessage,
                                Result = exeResult.Result
                            });
                    }
                }
                else
                {
                    await
                        FPSManagerWrapper.NotifyInGameAsync("ResponseApiResult",
                            new ApiResult<object>
                            {
                                InputParameter = exeResult.IsOk ? parameter : null,
                                IsOk = isOk,
                                ApiName = type,
                                ErrorMessage = exMessage,
                                Result = exeResult.Result
                            });
                }

                string tempResult = exeResult.Result == null ? "" : exeResult.Result.ToString();
                // The log helper is created lazily, on the first completed call, with the argument
                // 6. The formatted object info replaces the plain ToString text from the line
                // above.
                if (logHelper == null)
                    logHelper = new LogHelper(6);
                tempResult = logHelper.GetObjectInfo(exeResult.Result);
                System.Diagnostics.Debug.WriteLine($"ResolveJsCall End：{type}---PID:{pid}---Parameter:{parameter}---Time:{DateTime.Now}---IsOk:{isOk}---\r\nResult:{tempResult}");
            }
            else
            {
                System.Diagnostics.Debug.WriteLine($"ResolveJsCall End Return Null：{type}---PID:{pid}---Parameter:{parameter}---Time:{DateTime.Now}");
            }
        }

        private async void _activationInfoService_OnProFunctionOcuppy(object sender, EventArgs e)
        {
            // Forwards the notification in-game only when pro features are in use, either in-game
            // or elsewhere.
            if (!IsIngameUsePro && !IsUsePro) return;
            await FPSManagerWrapper.NotifyInGameAsync("ProFunctionOcuppy", null);
        }

        /// <summary>
        /// Re-checks VIP status before fetching activation info, so the info pushed reflects the
        /// change. It is sent shaped as a GetActivationInfo response, so in-game code can reuse its
        /// normal response path. If a capture is running, the watermark is cleared.
        /// </summary>
        private async void _activationInfoService_OnProStatusChanged(object sender, EventArgs e)
        {
            FPSConfigManager.CheckVIP();
            var result = await Instance.GetActivationInfo();
            await FPSManagerWrapper.NotifyInGameAsync("ResponseApiResult", new ApiResult<object>
            {
                IsOk = true,
                ApiName = "GetActivationInfo",
                Result = result
            });
            if (IsRecording || IsStreaming)
            {
               await ClearXsplitWaterMarkAsync();
            }
        }

        private async void Instance_StreamEvent(object sender, StreamEventArgs e)
        {
            if (e.EventType == null) return;

            // Snapshots both stopwatch fields once. Every case then works from a consistent pair
            // even though the rtmp case awaits and the fields are reassigned inside the switch.
            var tempRecordStopwatch = recordingStopwatch;
            var tempStreamStopwatch = streamingStopwatch;
                
                
            switch (e.EventType)
            {
                // Platforms other than YouTube are treated as started at publish time. YouTube, or
                // no current account, only reports the Published status.
                case StreamingEventType.strmpublished:
                    {
                        if (CurrentStreamingAccount != null && CurrentStreamingAccount.Platform != StreamingPlatform.YouTube)
                        {
                            RaiseStreamingStart();
                        }
                        else
                        {
                            RaiseStreamingStatusChanged(StreamingStatus.Published, true);
                        }
                      
                        break;
                    }
                // On a disk write failure, all LEDs flash red at a 0.5 s rate with the value
                // 10000. The stream LED state is then restored if streaming continues. The
                // recording is reported stopped only when a recording stopwatch existed, and that
                // stopwatch is then discarded.
                case StreamingEventType.diskwritefailure_rec:
                case StreamingEventType.diskwritefailure_strm:
                    {
                        simbaControl.SetAllDeviceLEDStatus(LED_STATUS.STATUS_FLASH_RED_05S, 10000);
                        if (IsStreaming)
                        {
                            UpdateStreamSimbaLED(lastStreamingStatus);
                        }

                        if (tempRecordStopwatch != null)
                        {
                            RaiseRecordingStatusChanged(RecordingStatus.Stop);
                            tempRecordStopwatch.Reset();
                            recordingStopwatch = null;
                        }
                        if (IsRecording) SetStreamAndRecordInfoTipStatus(false);
                        CheckShowIngame();
                        break;
                    }
                // Handles a combined stop. StreamingStatus.Stop is raised with true only when a
                // streaming stopwatch existed, and with false otherwise. The recording is stopped
                // the same way, and the info tip is always hidden.
                case StreamingEventType.recstrmstopped:
                    {
                        if (tempStreamStopwatch != null)
                        {
                            RaiseStreamingStatusChanged(StreamingStatus.Stop, true);
                            tempStreamStopwatch.Reset();
                            streamingStopwatch = null;
                            NotifyFrameDrop(false);

                            CheckShowIngame();
                        }
                        else
                            RaiseStreamingStatusChanged(StreamingStatus.Stop, false);


                        if (tempRecordStopwatch != null)
                        {
                            RaiseRecordingStatusChanged(RecordingStatus.Stop);
                            tempRecordStopwatch.Reset();
                            recordingStopwatch = null;
                        }
                        SetStreamAndRecordInfoTipStatus(false);
                        CheckShowIngame();
                        break;
                    }
                case StreamingEventType.strmstarted:
                    {
                        RaiseStreamingStatusChanged(StreamingStatus.Established, true);
                        break;
                    }
                case StreamingEventType.strmfailed:
                    {
                        SetStreamAndRecordInfoTipStatus(false);
                        RaiseStreamingStatusChanged(StreamingStatus.Stop, true);
                        break;
                    }
                // Stops the stream timer without resetting it. Starting is reported only while a
                // stream is active or starting. Otherwise the event is ignored and the method
                // returns before the info tip is touched.
                case StreamingEventType.strmstarting:
                case StreamingEventType.strmrestarting:
                case StreamingEventType.init_exception:
                    {
                        if (tempStreamStopwatch != null)
                             tempStreamStopwatch.Stop();

                        if (IsStreaming || XSplitGameCasterEx.Instance.IsStreamingStarting)
                            RaiseStreamingStatusChanged(StreamingStatus.Starting, true);
                        else
                        {
                            System.Diagnostics.Debug.WriteLine($"Ignore event:{e.Event}");
                            return;
                        }
                        SetStreamAndRecordInfoTipStatus(true);

                        break;
                    }
                // Start on an existing stopwatch resumes from its elapsed time rather than from
                // zero. A new one is created only when none exists.
                case StreamingEventType.recstarted:
                    {
                        RaiseRecordingStatusChanged(RecordingStatus.Started);
                        if (tempRecordStopwatch == null) tempRecordStopwatch = new Stopwatch();
                        tempRecordStopwatch.Start();
                        recordingStopwatch = tempRecordStopwatch;
                        SetStreamAndRecordInfoTipStatus(true);
                        break;
                    }
                case StreamingEventType.rtmp_connection_strm:
                    {
                        // Throttles statistics requests: it only proceeds while the last streaming
                        // status is Started and at least 10 seconds have passed since the last
                        // fetch.
                        if (lastStreamingStatus != StreamingStatus.Started ||  DateTime.Now - lastGetStreamingStatisticsTime < TimeSpan.FromSeconds(10)) return;
                        lastGetStreamingStatisticsTime = DateTime.Now;


                        var statistics = await XSplitGameCasterEx.Instance.GetStreamingStatistics();
                        if (statistics != null)
                        {
                            if (statistics.Frmdropped == 0)
                                NotifyFrameDrop(false);
                            else
                            {
                                // Drop ratio is dropped frames over coded frames, and 0.05 means
                                // 5%. For example, 30/500 = 0.06 raises the warning, while 20/500
                                // = 0.04 clears it. If no frames were coded but some were dropped,
                                // float division gives infinity, which also raises it.
                                var temp = statistics.Frmdropped / (float)statistics.Frmcoded;
                                if (temp >= 0.05)
                                    NotifyFrameDrop(true);
                                else
                                    NotifyFrameDrop(false);
                            }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Showing takes effect only when the game is not active and a stream or recording is
        /// running. A request to show while the game is active falls into the hide branch. Showing
        /// while idle does nothing. Nothing happens at all when _gamecastMedias is null.
        /// </summary>
        private void SetStreamAndRecordInfoTipStatus(bool isShow)
        {
            if (_gamecastMedias == null)
            {
                System.Diagnostics.Debug.WriteLine("SetStreamAndRecordInfoTipStatus Failed " + isShow.ToString());
                return;
            }

            System.Diagnostics.Debug.WriteLine("SetStreamAndRecordInfoTipStatus0 " + isShow.ToString());
            if (isShow && !lastGameActivateState)
            {
                if (IsStreaming || IsRecording)
                {
                    _gamecastMedias.SetStreamAndRecordInfoTipStatus(true);
                    System.Diagnostics.Debug.WriteLine("SetStreamAndRecordInfoTipStatus1 True");
                }
            }
            else
            {
                _gamecastMedias.SetStreamAndRecordInfoTipStatus(false);
                System.Diagnostics.Debug.WriteLine("SetStreamAndRecordInfoTipStatus1 False");
            }

        }

        /// <summary>
        /// Started gives breathing green and Stop gives solid green. Every other status, such as
        /// Starting, Established or Published, gives the rotation pattern.
        /// </summary>
        private void UpdateStreamSimbaLED(StreamingStatus status)
        {
            if(status== StreamingStatus.Started)
            {
                simbaControl.SetAllDeviceLEDStatus(LED_STATUS.STATUS_FLASH_BREETH_GREEN, 0);
            }
            else if (status == StreamingStatus.Stop)
            {
                simbaControl.SetAllDeviceLEDStatus(LED_STATUS.STATUS_ON_GREEN, 0);
            }
            else
            {
                simbaControl.SetAllDeviceLEDStatus(LED_STATUS.STATUS_FLASH_ROTATION, 0);
            }

        }
        /// <summary>
        /// Recording statuses other than Started and Stop leave the LEDs unchanged.
        /// </summary>
        private void UpdateRecordSimbaLED(RecordingStatus status)
        {
            if(status== RecordingStatus.Started)
            {
                simbaControl.SetAllDeviceLEDStatus(LED_STATUS.STATUS_FLASH_BREETH_RED, 0);
            }
            else if(status== RecordingStatus.Stop)
            {
                simbaControl.SetAllDeviceLEDStatus(LED_STATUS.STATUS_ON_GREEN, 0);
            }
        }


        private async void CheckShowIngame()
        {
            // When the game was last reported active but in-game display is off, the last
            // activation state is re-applied for the last game pid. The result is pushed as a
            // SetGameActivateState response.
            if (lastGameActivateState && !global.IsInGameEnable)
            {
                var result = await SetGameActivateState(true, lastGamePid);
                await FPSManagerWrapper.NotifyInGameAsync("ResponseApiResult", new ApiResult<object>
                {
                    ApiName = "SetGameActivateState",
                    IsOk = true,
                    Result = result
                });
            }
        }

        #endregion

        #region MEF

        /// <summary>
        /// Runs on the thread pool and must finish before any callback can find a handler. The
        /// container is added as an exported value so parts can import it. Only
        /// CompositionException is caught. On that failure, handlers and streamingWrappers keep
        /// their previous values.
        /// </summary>
        Task InitializeMEF()
        {
            return Task.Run(() =>
            {
                catalog = new AggregateCatalog();
                catalog.Catalogs.Add(new AssemblyCatalog(Assembly.GetExecutingAssembly()));
                container = new CompositionContainer(catalog);
                try
                {
                    var batch = new CompositionBatch();
                    batch.AddExportedValue(container);
                    container.Compose(batch);

                    handlers = container.GetExportedValues<IHandler>();
                    streamingWrappers = container.GetExportedValues<IStreamingWrapper>();
                }
                catch (CompositionException compositionException)
                {
                    Console.WriteLine(compositionException.ToString());
                    PrintLog("MEF Error");
                }
            });
        }

        void DisposeMEF()
        {
            // The container is disposed before the catalog it was built from. Both fields are
            // nulled, so a repeated call does nothing.
            if (container != null)
            {
                container.Dispose();
                container = null;
            }

            if (catalog != null)
            {
                catalog.Dispose();
                catalog = null;
            }
        }

        #endregion

        #region Util

        /// <summary>
        /// 解析快捷键
        /// </summary>
        private void AnalyzeShortcutKey(string key, out int vkey, out bool isCtrlPress, out bool isAltPress,out bool isShiftPress)
        {
            // Expects "vkey,ctrl,alt,shift". For example, "65,1,0,1" gives vkey 65, Ctrl on, Alt
            // off and Shift on. Empty input or a count other than four leaves all outputs at their
            // defaults. A non-numeric key leaves vkey 0 with all modifiers false. Only the exact
            // text "1" counts as pressed.
            vkey = 0;
            isCtrlPress = false;
            isAltPress = false;
            isShiftPress = false;

            if (string.IsNullOrEmpty(key)) return;

            var arr = key.Split(',');
            if (arr == null || arr.Length != 4) return;

            var isSuccess = int.TryParse(arr[0], out vkey);
            if (!isSuccess) return;

            isCtrlPress = arr[1] == "1";
            isAltPress = arr[2] == "1";
            isShiftPress = arr[3] == "1";
        }

        /// <summary>
        /// 应用Webcam
        /// </summary>
        async Task<bool> ApplyWebcamAsync()
        {
           // Returns true only when a real device key was applied. A null selection clears the
           // webcam and returns false. The key "none" is still passed to SetWebcamAsync, but it
           // also returns false.
           var selectedWebcam= FPSConfigManager.AllConfig.WebcamConfig.SelectedWebcam;
            if (selectedWebcam == null)
            {
                await XSplitGameCasterEx.Instance.SetWebcamAsync(null);
                return false;
            }

            string device = selectedWebcam.Key;

            await XSplitGameCasterEx.Instance.SetWebcamAsync(device);

            if (device == "none") return false;

            return true;
        }


        /// <summary>
        /// 应用Chroma
        /// </summary>
        async Task ApplyChromakeyAsync()
        {
            // RealSense mode takes priority when the selected webcam is RealSense and RealSense is
            // enabled, and chroma key is not touched in that case. Otherwise chroma key is
            // configured with color and threshold before it is enabled, or it is disabled.
            var webcamConfig = FPSConfigManager.AllConfig.WebcamConfig;

            bool isRealsense = false;

            if (FPSConfigManager.AllConfig.WebcamConfig.SelectedWebcam != null)
            {
                isRealsense = FPSConfigManager.AllConfig.WebcamConfig.SelectedWebcam.IsRealSense;
            }

            if (isRealsense && webcamConfig.IsRealsenseEnable)
            {
                await XSplitGameCasterEx.Instance.SetWebcamRealsensemodeAsync(true);
            }
            else if (webcamConfig.IsChromakeyEnable)
            {
                await XSplitGameCasterEx.Instance.SetWebcamChromakeyPrimaryColorAsync(webcamConfig.ChromakeyPrimaryColor);
                await XSplitGameCasterEx.Instance.SetWebcamChromaThresholdAsync(webcamConfig.ChromaThreshold);
                await XSplitGameCasterEx.Instance.SetWebcamChromakeyEnableAsync(true);
            }
            else
            {
                await XSplitGameCasterEx.Instance.SetWebcamChromakeyEnableAsync(false);
            }

        }

        /// <summary>
        /// The stored shortcut config is replaced with an empty one, and each hotkey is re-applied
        /// from the parameter, so passing the old stored instance still works. No notifications are
        /// sent. Save is true only for the last call (BRB), so the config is persisted once after
        /// all hotkeys are set.
        /// </summary>
        private void ApplyAllHotkey(ShortcutKeyConfig shortcutKeyConfig)
        {
            FPSConfigManager.AllConfig.ShortcutKeyConfig = new ShortcutKeyConfig();

            bool notifyJs = false, notifyCortex = false, save = false;
           
            SetHotkey(shortcutKeyConfig.ClickableOverlayHotkey, HotkeyType.ClickableOverlay, notifyJs, notifyCortex, save);
            SetHotkey(shortcutKeyConfig.MuteMicHotkey, HotkeyType.Mic, notifyJs, notifyCortex, save);
            SetHotkey(shortcutKeyConfig.PushToTalkHotkey, HotkeyType.PushToTalk, notifyJs, notifyCortex, save);
            SetHotkey(shortcutKeyConfig.MuteSystemAudioHotkey, HotkeyType.SystemAudio, notifyJs, notifyCortex, save);
            SetHotkey(shortcutKeyConfig.ScreenshotHotkey, HotkeyType.Screenshot, notifyJs, notifyCortex, save);
            SetHotkey(shortcutKeyConfig.ShowHideAnnotationHotkey, HotkeyType.Annotation, notifyJs, notifyCortex, save);
            SetHotkey(shortcutKeyConfig.ShowHideFpsHotkey, HotkeyType.FPS, notifyJs, notifyCortex, save);
            SetHotkey(shortcutKeyConfig.ShowHideOverlayHotkey, HotkeyType.Overlay, notifyJs, notifyCortex, save);
            SetHotkey(shortcutKeyConfig.ShowHideTwitchChatHotkey, HotkeyType.Chat, notifyJs, notifyCortex, save);
            SetHotkey(shortcutKeyConfig.ShowHideWebcamHotkey, HotkeyType.Webcam, notifyJs, notifyCortex, save);
            SetHotkey(shortcutKeyConfig.StartStopStreamHotkey, HotkeyType.Streaming, notifyJs, notifyCortex, save);
            SetHotkey(shortcutKeyConfig.VideoCaptureHotKey, HotkeyType.VideoCapture, notifyJs, notifyCortex, save);
            SetHotkey(shortcutKeyConfig.ShowHideTwitchCommercialHotkey, HotkeyType.Commercial, notifyJs, notifyCortex, save);
            SetHotkey(shortcutKeyConfig.ShowHideBRBHotkey, HotkeyType.BRB, notifyJs, notifyCortex, true);
        }

        async Task ApplyRecordingWatermarkAsync()
        {

            var activationInfo = await GetActivationInfo();

            var config = FPSConfigManager.AllConfig.CommonConfig;
            var recordingConfig = FPSConfigManager.AllConfig.CaptureConfig.VideoCaptureConfig;

            // Both branches clear the watermark, so the result does not depend on IsPro.
            if (activationInfo.IsPro)
            {
                await ClearXsplitWaterMarkAsync();
            }
            else
            {
                 await ClearXsplitWaterMarkAsync();

            }
        }

        #endregion
    }
}
