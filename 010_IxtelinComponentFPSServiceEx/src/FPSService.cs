/*
 * Keeps one process-wide service that connects the native game-capture wrapper, the game-caster
 * singleton and host services for logging, activation, media sharing and usage statistics.
 * InitInterface must supply those host services before InitModule loads the configuration,
 * attaches activation and share-progress handlers, enables the game cast as configured and gives
 * the native layer the process capturer path. Streaming and recording status changes pass through
 * the Raise methods, which update device LEDs, record statistics and fire the public events.
 * SetFPSMonitorGames turns a game list into null-separated path filters for the native process
 * monitor and returns a lowercase path-to-game map. CleanupAsync disables the game cast, detaches
 * handlers, cleans up configuration and the caster, and ends the native hook last.
 */
namespace Ixtelin.Component.FPSServiceEx {
    using Ixtelin.Component.FPSServiceEx.Handler;
    using Ixtelin.Component.FPSServiceEx.Models;
    using Ixtelin.Component.FPSServiceEx.Models.Account;
    using Ixtelin.Component.FPSServiceEx.Models.ConsoleViewer;
    using Ixtelin.Component.FPSServiceEx.Models.InGame;
    using Ixtelin.Component.FPSServiceEx.Native;
    using Ixtelin.Component.FPSServiceEx.StreamingWrappers;
    using Ixtelin.Evnelia.Model;
    using IxtelinCortex.GoogleAnalytics;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.ComponentModel.Composition.Hosting;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization.Json;
    using System.Text;
    using System.Threading.Tasks;
    using System.Xml.Serialization;    

    public partial class FPSService : IFPSService {

        /// <summary>
        /// Lazily creates the instance with double-checked locking: the outer null test skips the
        /// lock once the instance exists, and the inner test stops a thread that was waiting on the
        /// lock from building a second instance.
        /// </summary>
        public static FPSService Instance {
            get {
                if (instance == null) {
                    lock (locker) {
                        if (instance == null) {
                            instance = new FPSService();
                        }
                    }
                }
                return FPSService.instance;
            }
        }


        /// <summary>
        /// 对应FPS菜单命令更新状态的时候有用：
        /// 1. FPSStart.
        /// 2. FPSEnd.
        /// </summary>
        FPSManagerWrapper.PFPSCallback call;

        CompositionContainer container = null;
        IEnumerable<IHandler> handlers = null;
        IEnumerable<IStreamingWrapper> streamingWrappers = null;

        /// <summary>
        /// These host services stay null until InitInterface stores them; InitModule and the
        /// statistics calls below use them, so InitInterface has to run first.
        /// </summary>
        IGamecastMedias _gamecastMedias = null;
        IActivationInfoService _activationInfoService = null;
        Ixtelin.Evnelia.Model.BigData.Interfaces.IGameCasterDetectModule _gameCasterDetectModule = null;
        Ixtelin.Evnelia.Model.ISystemManager _systemManager = null;

        AggregateCatalog catalog = null;


        /// <summary>
        /// Loaded from SpecialGameProcesses.xml on the first SetFPSMonitorGames call; its null
        /// state also guards the power-mode subscription, so that handler is attached only once.
        /// </summary>
        Ixtelin.Evnelia.Model.Core.SpecialGameProcesses SpecialGameProcesses;


        /// <summary>
        /// 获取在游戏中显示的比特率等数据.
        /// </summary>
        public Ixtelin.Component.FPSServiceEx.Models.InGame.GameTitleInfo LastGameTitleInfo { get; set; }

        /// <summary>
        /// IsStreaming and IsRecording read live state from the game-caster singleton, not the
        /// lastStreamingStatus or lastRecordingStatus fields kept here.
        /// </summary>
        public bool IsStreaming {
            get {
                return XSplitGameCasterEx.Instance.IsStreaming;
            }
        }

        public bool IsRecording {
            get {
                return XSplitGameCasterEx.Instance.IsRecording;
            }
        }
        public StreamingAccount CurrentStreamingAccount { get; private set; }

        public bool IsUsePro { get; private set; }

        public bool IsIngameUsePro { get; set; }

        public Ixtelin.Evnelia.Model.FPS.Microphone DefaultMicrophone { get; set; }

        public Ixtelin.Evnelia.Model.FPS.Speaker DefaultSpeaker { get; set; }


        public Webcam DefaultWebcam { get; set; }

        const string cacheMicrophoneListID = "cacheMicrophoneList";

        const string cacheSpeakerListID = "cacheSpeakerList";

        const string cacheWebcamListID = "cacheWebcamList";

        private Ixtelin.Evnelia.Model.ICortexLogger _logger;

        #region private 全局变量 相关

        bool lastGameActivateState = false;
        /// <summary>
        /// Compared with the caster's console viewer pid to decide whether LEDs show per-status
        /// colours and whether a video device name is reported to statistics.
        /// </summary>
        int lastGamePid = 0;

        /// <summary>
        /// Its window name is what CaptureImageAsync reports to statistics, whichever game was
        /// passed in.
        /// </summary>
        XsplitGame lastGame = null;
        XsplitGame lastRecordingStreamingGame = null;
        bool? isGamecastRunning = null;
        bool isEnableHotkey = false;
        bool isNotifiedFrameDropped;
        bool rigInitialized;
        IntPtr? cortexHwnd;
        WindowMessageHelper windowMessageHelper;
        const string gameCasterViewerExe = "GamecasterViewer";
        Logger debugLogger;

        private System.Diagnostics.Stopwatch streamingStopwatch = null;
        private System.Diagnostics.Stopwatch recordingStopwatch = null;



        #endregion

        #region Event

        public event EventHandler<string> GameChanged;

        /// <summary>
        /// Copying the delegate to a local before the null test means a handler removed between the
        /// test and the call cannot cause a null invocation.
        /// </summary>
        void RaiseGameChanged(string gameName) {
            EventHandler<string> handle = GameChanged;
            if (handle != null) handle(this, gameName);
        }


        public event EventHandler<Ixtelin.Evnelia.Model.FPS.StreamingStatus> StreamingStatusChanged;

        /// <summary>
        /// Works in this order: log, notify subscribers, set LEDs, then record statistics only when
        /// the status differs from the last one. Passing writerBigData as false still updates
        /// lastStreamingStatus, so that transition is never recorded later either.
        /// </summary>
        void RaiseStreamingStatusChanged(Ixtelin.Evnelia.Model.FPS.StreamingStatus status, bool writerBigData = true) {
            PrintLog(string.Format("[FPSService] RaiseStreamingStatusChanged, status:{0}, writerBigData:{1}", status, writerBigData));
            EventHandler<Ixtelin.Evnelia.Model.FPS.StreamingStatus> handle = StreamingStatusChanged;
            if (handle != null) {
                Debug.WriteLine(string.Format("RaiseStreamingStatusChanged {0}", status));
                handle(this, status);
            }

            #region Write BigData
            // The video device name is reported only when the last game is the console viewer
            // process; for other games it stays null.
            string videoDeviceName = null;
            // For the console viewer the LEDs follow the status; for any other game every device
            // LED is set to solid green, whatever the status.
            if (lastGamePid == XSplitGameCasterEx.Instance.ConsoleViewPid) {
                videoDeviceName = lastVideoCardDevice;
                UpdateStreamSimbaLED(status);
            } else {
                simbaControl.SetAllDeviceLEDStatus(LED_STATUS.STATUS_ON_GREEN);
            }

            // Change detection: receiving Started twice in a row records only one start. The
            // status is stored before the statistics call, so a failed or skipped call is not
            // retried.
            if (lastStreamingStatus != status) {
                lastStreamingStatus = status;
                if (writerBigData) {
                    // For statistics, every status other than Started is treated as a stop.
                    if (status == Ixtelin.Evnelia.Model.FPS.StreamingStatus.Started) {
                        // With no selected streaming account no start is recorded, although
                        // lastStreamingStatus already holds Started.
                        var account = FPSConfigManager.GetSelectedStreamingAccount();
                        if (account != null) {
                            try {
                                // The webcam flag becomes true only when a webcam is selected, its
                                // key is not "none" in any letter case, and its value's lowercased
                                // text contains the checked substring.
                                bool isUseStargazer = false;
                                var currentWebcam = FPSConfigManager.AllConfig.WebcamConfig.SelectedWebcam;
                                if (currentWebcam != null) {
                                    if (!string.Equals(currentWebcam.Key, "none", StringComparison.InvariantCultureIgnoreCase)) {
                                        if (currentWebcam.Value != null && currentWebcam.Value.ToString().ToLower().Contains("stargazer")) {
                                            isUseStargazer = true;
                                        }
                                    }
                                }
                                // The game name is null until title information has been stored in
                                // LastGameTitleInfo.
                                _gameCasterDetectModule.StartStreaming(LastGameTitleInfo == null ? null : LastGameTitleInfo.GameName, account.Platform, videoDeviceName, isUseStargazer);
                            } catch (Exception ex) {
                                // Failures are logged and not rethrown, because subscribers have
                                // already been notified and the status is already stored.
                                PrintLog(string.Format("Record bigdata StartStreaming failed.\r\n{0}", ex));
                            }
                        }
                    } else {
                        try {
                            _gameCasterDetectModule.StopStreaming(LastGameTitleInfo == null ? null : LastGameTitleInfo.GameName);
                        } catch (Exception ex) {

                            PrintLog(string.Format("Record bigdata StopStreaming failed.\r\n{0}", ex));
                        }
                    }
                }
            }
            #endregion
        }


        public event EventHandler<Ixtelin.Evnelia.Model.FPS.RecordingStatus> RecordingStatusChanged;
        /// <summary>
        /// Stores the status first and notifies subscribers last, after statistics, which is the
        /// reverse of the streaming counterpart. It has no change detection, so every call writes
        /// statistics.
        /// </summary>
        void RaiseRecordingStatusChanged(Ixtelin.Evnelia.Model.FPS.RecordingStatus status) {
            lastRecordingStatus = status;
            string videoDeviceName = null;
            if (lastGamePid == XSplitGameCasterEx.Instance.ConsoleViewPid) {
                videoDeviceName = lastVideoCardDevice;
                // Only the console viewer gets an LED update here; unlike streaming, other games
                // get no green fallback.
                UpdateRecordSimbaLED(status);
            }
            #region Write BigData

            try {

                // Only Started and Stop are recorded; other statuses write nothing. Exceptions are
                // swallowed so the event below still fires.
                if (status == Ixtelin.Evnelia.Model.FPS.RecordingStatus.Started) _gameCasterDetectModule.StartRecording(LastGameTitleInfo == null ? null : LastGameTitleInfo.GameName, videoDeviceName);
                else if (status == Ixtelin.Evnelia.Model.FPS.RecordingStatus.Stop) _gameCasterDetectModule.StopRecording(LastGameTitleInfo == null ? null : LastGameTitleInfo.GameName);
            } catch { }

            #endregion

            EventHandler<Ixtelin.Evnelia.Model.FPS.RecordingStatus> handle = RecordingStatusChanged;
            if (handle != null) handle(this, status);
        }

        DateTime lastGetStreamingStatisticsTime;
        /// <summary>
        /// Starts at the enum's zero value, so a first status equal to that value counts as
        /// unchanged and records no statistics.
        /// </summary>
        Ixtelin.Evnelia.Model.FPS.StreamingStatus lastStreamingStatus;
        Ixtelin.Evnelia.Model.FPS.RecordingStatus lastRecordingStatus;

        public event EventHandler DeviceChanged;
        /// <summary>
        /// Time of the most recent RaiseDeviceChanged call; the debounce loop measures the quiet
        /// period from it.
        /// </summary>
        DateTime lastDeviceChangedTime;

        bool isSettingDefaultSpeakerChanged;
        bool isWebcamOpened;
        bool IsOpeningConsoleWindow;

        /// <summary>
        /// Debounces bursts of device notifications: each call refreshes the timestamp, and only
        /// the first call waits until two seconds pass with no newer call, then fires the event
        /// once. Example: calls at 0 s and 1.5 s; the first call checks at 1, 2 and 3 s (elapsed 1,
        /// 0.5 and 1.5) and fires at about 4 s (elapsed 2.5), while the second call returns false
        /// at once.
        /// </summary>
        async Task<bool> RaiseDeviceChanged() {
            lastDeviceChangedTime = DateTime.Now;
            // The timestamp is refreshed before this test, so calls that arrive while a wait is
            // running extend the wait and then return false.
            if (isStartingRaiseDeviceChanged) return false;
            isStartingRaiseDeviceChanged = true;
            TimeSpan temp = DateTime.Now - lastDeviceChangedTime;
            // Polls once a second, so the event fires between two and three seconds after the last
            // call.
            while (temp < TimeSpan.FromSeconds(2.0)) {
                await Task.Delay(1000);
                temp = DateTime.Now - lastDeviceChangedTime;
            }
            EventHandler handle = DeviceChanged;
            if (handle != null) handle(this, new EventArgs());
            isStartingRaiseDeviceChanged = false;
            return true;
        }

        #endregion

        #region Global

        private Ixtelin.Component.FPSServiceEx.Models.InGame.GameCasterGlobalObject global = new Ixtelin.Component.FPSServiceEx.Models.InGame.GameCasterGlobalObject();

        #endregion

        #region Cache

        /// <summary>
        /// Cache all encoder.
        /// </summary>
        List<string> cacheEncoderList = null;

        #endregion

        /// <summary>
        /// Characters that are invalid in file names; RemoveInvalidChars replaces each of them with
        /// a space.
        /// </summary>
        char[] invalidChars = Path.GetInvalidFileNameChars();

        LogHelper logHelper = null;

        /// <summary>
        /// Both semaphores are created with an initial and maximum count of 1, so each allows one
        /// holder at a time and can be awaited.
        /// </summary>
        System.Threading.SemaphoreSlim gameCasterSemaphoreSlim = null;

        System.Threading.SemaphoreSlim deleteStreamAccountSemaphoreSlim = null;

        bool isFirstStart = true;

        internal string XConfiguration = "<configuration ><service name=\"twitch\" dll=\"\" clsid=\"{6EE7F001-C7D7-4FA3-B721-C6F696AA0621}\" /><service name=\"azubu\" dll=\"\" clsid=\"{6EE7F001-C7D7-4FA3-B721-C6F696AA0622}\" /><service name=\"youtube\" dll=\"\" clsid=\"{968F9A84-709F-438B-957B-15125B71ED2B}\" /><service name=\"hitbox\" dll=\"\" clsid=\"{5ECD8DD8-1DE0-4C25-8F8D-E4D6BE549993}\" /></configuration>";

        bool isStartingRaiseDeviceChanged = false;

        /// <summary>
        /// Set on suspend to remember whether a console viewer device was configured, and read on
        /// resume to decide whether to reopen the viewer.
        /// </summary>
        bool isOpenConsoleViewer = false;

        /// <summary>
        /// Private so that callers reach the service only through Instance.
        /// </summary>
        private FPSService() {
            gameCasterSemaphoreSlim = new System.Threading.SemaphoreSlim(1, 1);
            deleteStreamAccountSemaphoreSlim = new System.Threading.SemaphoreSlim(1, 1);
        }

        string lastVideoCardDevice = null;

        /// <summary>
        /// LED controller driven by the streaming and recording status methods.
        /// </summary>
        CSimbaDeviceControl simbaControl = new CSimbaDeviceControl();

        DelegateTraceListener lastDelegateTraceListener = null;

        CacheDataManager cacheManager = new CacheDataManager();

        /// <summary>
        /// Init interface.
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="gamecastMedias"></param>
        /// <param name="activationInfoService"></param>
        /// <param name="gameCasterDetectModule"></param>
        /// <param name="systemManager"></param>
        public void InitInterface(Ixtelin.Evnelia.Model.ICortexLogger logger, Ixtelin.Evnelia.Model.IGamecastMedias gamecastMedias, Ixtelin.Evnelia.Model.IActivationInfoService activationInfoService, Ixtelin.Evnelia.Model.BigData.Interfaces.IGameCasterDetectModule gameCasterDetectModule, Ixtelin.Evnelia.Model.ISystemManager systemManager) {
            // Only stores the references; InitModule must come later because it subscribes to the
            // activation and media services without creating them.
            this._logger = logger;
            this._activationInfoService = activationInfoService;
            this._gamecastMedias = gamecastMedias;
            this._gameCasterDetectModule = gameCasterDetectModule;
            this._systemManager = systemManager;
        }
        /// <summary>
        /// Runs the synchronous lookup on the thread pool; the result is null when no activation
        /// service was supplied.
        /// </summary>
        internal Task<ActivationData> GetActivationInfo() {
            return Task.Run(() => {
                return GetActivationInfoSync();
            });
        }
        internal ActivationData GetActivationInfoSync() {
            if (_activationInfoService == null) return null;
            var result = _activationInfoService.GetActivationInfo();
            return result;
        }

        /// <summary>
        /// FPS模块初始化.
        /// </summary>
        /// <param name="userConfig"></param>
        public async Task InitModule(string userConfig) {
            // The configuration is loaded first because the remaining steps read
            // FPSConfigManager.AllConfig.
            await FPSConfigManager.InitializeConfigAsync(userConfig);

            // Detaching before attaching keeps a repeated InitModule call from registering the
            // handlers twice; removing a handler that was never attached does nothing.
            if (_activationInfoService != null) {
                _activationInfoService.OnProStatusChanged -= _activationInfoService_OnProStatusChanged;
                _activationInfoService.OnProFunctionOcuppy -= _activationInfoService_OnProFunctionOcuppy;
            }
            _activationInfoService.OnProStatusChanged += _activationInfoService_OnProStatusChanged;
            _activationInfoService.OnProFunctionOcuppy += _activationInfoService_OnProFunctionOcuppy;

            #region Share Progress

            // These handlers forward share upload progress to the in-game overlay.
            _gamecastMedias.OnShareProcessChaged += _gamecastMedias_OnShareProcessChaged;
            _gamecastMedias.OnShareProcessComplete += _gamecastMedias_OnShareProcessComplete;
            #endregion

            // If enabling fails, false is written back to the configuration so the stored setting
            // matches the real state.
            bool isOk = await EnableGamecastAsync(FPSConfigManager.AllConfig.CommonConfig.IsEnableGamecast, false);
            if (!isOk) {
                FPSConfigManager.AllConfig.CommonConfig.IsEnableGamecast = false;
            }


            // BaseDirectory normally ends with a directory separator, so the file name is appended
            // directly.
            string processCaptureExePath = string.Format("{0}ProcessCapturer.exe", AppDomain.CurrentDomain.BaseDirectory);
            FPSManagerWrapper.SetProcessMonitorCapturePathEx(processCaptureExePath);

        }
        public async Task CleanupAsync() {
            Debug.WriteLine("CleanupAsync");
            // The game cast is disabled first, while the handlers and the configuration it may use
            // still exist.
            await SafetyEnableGamecastAsync(false);
            if (_gamecastMedias != null) {
                _gamecastMedias.OnShareProcessChaged -= _gamecastMedias_OnShareProcessChaged;
                _gamecastMedias.OnShareProcessComplete -= _gamecastMedias_OnShareProcessComplete;
            }
            CleanEvent();
            FPSConfigManager.Cleanup();
            await XSplitGameCasterEx.Instance.Cleanup();
            #region Clean hook.

            try {
                // The native hook is ended last; a failure here is only logged, so cleanup still
                // completes.
                var endResult = await FPSManagerWrapper.EndHookAsync();
                Debug.WriteLine("EndHookResult:" + (endResult));
            } catch (Exception ex) {
                PrintLog("EndHookResult Ex:" + ex);
            }

            #endregion
        }
        /// <summary>
        /// Replaces every invalid file-name character with a space, then trims both ends. Example:
        /// "Game:Name?" becomes "Game Name " and then "Game Name". Null or empty input returns
        /// null, and a name made only of invalid characters returns an empty string.
        /// </summary>
        internal string RemoveInvalidChars(string gameName) {
            if (string.IsNullOrEmpty(gameName)) return null;
            if (invalidChars != null) {
                foreach (char invalidChar in invalidChars) gameName = gameName.Replace(invalidChar, ' ');
            }
            gameName = gameName.TrimEnd().TrimStart();
            return gameName;
        }

        /// <summary>
        /// Checks the encoder cache, then the save drive, before capturing; xsplitGame must not be
        /// null because its window name is read for the analytics hit.
        /// </summary>
        public async Task<Ixtelin.Evnelia.Model.FPS.CaptureResult> CaptureImageAsync(string savePath, XsplitGame xsplitGame, Ixtelin.Evnelia.Model.System.ImageType imageType, Action call = null) {
            // A null or empty encoder cache returns EncoderError before any drive check or
            // capture.
            if (cacheEncoderList == null || cacheEncoderList.Count == 0) {
                Debug.WriteLine("CaptureImageAsync cacheEncoderList==null");
                return Ixtelin.Evnelia.Model.FPS.CaptureResult.EncoderError;
            }
            // If the drive of the configured save directory is missing, an in-game error is shown
            // and nothing is captured.
            bool isDriverExist = DriveExist(FPSConfigManager.AllConfig.CaptureConfig.SaveDirectory);
            if (!isDriverExist) {
                NotifyInGameError(ErrorMessageType.DriveNotExist);
                return Ixtelin.Evnelia.Model.FPS.CaptureResult.DriveNotExist;
            }
            // Send a hit to Google Analytics when a screenshot is taken.
            CortexGAHitsTracker.Instance.SendScreenshotTakenHitAsync(xsplitGame.wndname);
            // The capture result is returned even if the statistics call that follows throws,
            // since that exception is swallowed.
            var result = await XSplitGameCasterEx.Instance.CaptureImageAsync(savePath, xsplitGame, imageType, call);
            try {
                _gameCasterDetectModule.CaptureImage(lastGame == null ? null : lastGame.wndname);
            } catch { }
            return result;
        }


        /// <summary>
        /// Being async void, the caller cannot await this, and exceptions from StartIGL are not
        /// returned to the caller.
        /// </summary>
        internal async void RIGInitialized() {
            await StartIGL();
        }

        /// <summary>
        /// 设置热符使能.
        /// </summary>
        /// <param name="isEnable"></param>
        internal void SetEnableHotkey(bool isEnable) {
            // The stored flag is what NotifyKeyPressed checks before forwarding key events.
            isEnableHotkey = isEnable;
            int code;
            bool ctrlKey, altKey, shiftKey;
            // Parses the configured clickable-overlay hotkey into a key code and modifier flags;
            // this runs even when the hotkey is being disabled.
            AnalyzeShortcutKey(FPSConfigManager.AllConfig.ShortcutKeyConfig.ClickableOverlayHotkey, out code, out ctrlKey, out altKey, out shiftKey);
            int controlModifier = ctrlKey ? 1 : 0;
            int altModifier = altKey ? 1 : 0;
            int shiftModifier = shiftKey ? 1 : 0;

            // The unchecked cast keeps the bits instead of throwing on negatives; for example -1
            // becomes 4294967295.
            UInt32 shortCode = unchecked((UInt32)code);
            if (isEnable) {
                FPSManagerWrapper.SetClickableOverlayHotkeyEx(shortCode, controlModifier, altModifier, shiftModifier);
            } else {
                // Passing zero for the key and every modifier clears the native hotkey.
                FPSManagerWrapper.SetClickableOverlayHotkeyEx(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// Notify Key pressed.
        /// </summary>
        /// <param name="shortcutKeyType"></param>
        /// <returns></returns>
        internal async Task NotifyKeyPressed(ShortcutKeyType shortcutKeyType) {
            // Key presses are forwarded to the overlay only while hotkeys are enabled; otherwise
            // they are only written to debug output.
            if (isEnableHotkey) {
                await FPSManagerWrapper.NotifyInGameAsync("KeyPressedEvent", shortcutKeyType);
            } else {
                Debug.WriteLine("NotifyKeyPressed Ingored:" + shortcutKeyType);
            }
        }

        /// <summary>
        /// Runs on the thread pool: stores the in-game flag, then claims the pro function when
        /// either the in-game flag or IsUsePro is true; when both are false it returns without
        /// claiming.
        /// </summary>
        internal Task InGameOcuppyProFuncion(bool userPro) {
            return Task.Run(() => {
                IsIngameUsePro = userPro;
                if (!IsIngameUsePro && !IsUsePro) return;
                _activationInfoService.OcuppyProFuncion();
            });
        }

        /// <summary>
        /// Returns null when no wrapper exists for the platform or the wrapper's result tuple is
        /// null; otherwise Item1 becomes Code, Item2 becomes IsComplete, and IsFirst comes from the
        /// media service's first-time-stream check.
        /// </summary>
        internal async Task<AuthCodeResult> GetAuthCodeAsync(Ixtelin.Evnelia.Model.FPS.StreamingPlatform platform, StreamingLoginParameter parameter) {
            IStreamingWrapper wrapper = Instance.GetStreamingWrapper(platform);
            if (wrapper == null) return null;
            var autoResult = await wrapper.GetAuthCodeAsync(parameter);
            if (autoResult.Result == null) return null;
            AuthCodeResult result = new AuthCodeResult() {
                Code = autoResult.Result.Item1,
                IsComplete = autoResult.Result.Item2
            };
            if (autoResult.Result != null) result.IsFirst = _gamecastMedias.GetIfFirstTimeStream();
            return result;
        }

        #region 关闭进程的监控

        /// <summary>
        /// FPS中进程监视器开关
        /// </summary>
        /// <param name="isEnable"></param>
        public void EnableProcessMonitor(bool isEnable) {
            // The native setter takes an integer flag: 1 enables the monitor and 0 disables it.
            int enableMonitor = isEnable ? 1 : 0;
            FPSManagerWrapper.SetProcessMonitorEnableEx(enableMonitor);
        }
        /// <summary>
        /// 设置游戏小助手的监控路径
        /// </summary>
        /// <param name="gameName"></param>
        /// <param name="gameWorkDir"></param>
        public void SetCurrentFPSMonitorGame(string gameName, string gameWorkDir) {
            // The log entry is written even when the work directory is empty; an empty directory
            // then returns before any native call.
            _logger.PrintLog(string.Format("Fps add game name：{0},game work directory: {1}", gameName, gameWorkDir), null, true);
            if (string.IsNullOrEmpty(gameWorkDir)) return;
            if (!string.IsNullOrEmpty(gameWorkDir)) {
                // The native side receives a directory with a trailing backslash; for example
                // "C:\Games\X" becomes "C:\Games\X\".
                if (gameWorkDir.Last() != '\\') gameWorkDir += "\\";
            }
            FPSManagerWrapper.AddGameNameEx(gameName, gameWorkDir);
        }

        /// <summary>
        /// Builds two native filters from the games: work-path entries for every game that has a
        /// monitor work path, and full-path entries for the launch exe, paths mapped from it, or
        /// the work path. Each entry is "category,path" followed by a null character. The returned
        /// map uses lowercased full paths as keys, pointing back to their game.
        /// </summary>
        public Dictionary<string, Ixtelin.Evnelia.Model.Core.Game> SetFPSMonitorGames(List<Ixtelin.Evnelia.Model.Core.Game> filterGames) {
            // The first call loads the special process rules; if the file cannot be read or parsed
            // it falls back to an empty rule set, so every exe is used as is.
            if (SpecialGameProcesses == null) {
                var fileName = string.Format("{0}\\SpecialGameProcesses.xml", _gamecastMedias.ConfigDirectory);
                try {
                    SpecialGameProcesses = Ixtelin.WPF.Library.Helper.XmlHelper.DeserializeFromFile<Ixtelin.Evnelia.Model.Core.SpecialGameProcesses>(fileName);
                } catch {
                    SpecialGameProcesses = new Ixtelin.Evnelia.Model.Core.SpecialGameProcesses();
                }
                Microsoft.Win32.SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
            }

            StringBuilder SetWorkPathSb = new StringBuilder();
            StringBuilder SetFullPathSb = new StringBuilder();

            Dictionary<string, Ixtelin.Evnelia.Model.Core.Game> dir = new Dictionary<string, Ixtelin.Evnelia.Model.Core.Game>();

            foreach (var n in filterGames) {
                // Games without a monitor work path add nothing to either filter or to the map.
                if (string.IsNullOrEmpty(n.MonitorWorkPath)) continue;
                // Example: category 3 with path "C:\G" adds "3,C:\G" followed by a null character.
                SetWorkPathSb.Append(((int)n.Category).ToString() + "," + n.MonitorWorkPath + "\0");
                if (!string.IsNullOrEmpty(n.LaunchExe)) {
                    var currentExe = n.LaunchExe;

                    Ixtelin.Evnelia.Model.Core.GameProcess gameProcess = null;
                    // The first rule with any ';'-separated name found, ignoring case, inside the
                    // launch exe path wins; for example a name list "abc;def" matches
                    // "C:\X\Def.exe".
                    foreach (Ixtelin.Evnelia.Model.Core.GameProcess item in SpecialGameProcesses) {
                        var names = item.Name.Split(';');
                        foreach (var name in names) {
                            if (currentExe.ToLower().Contains(name.ToLower())) {
                                gameProcess = item;
                                break;
                            }
                        }
                        if (gameProcess != null) break;
                    }
                    if (gameProcess != null) {
                        // An "add" rule splits MapPath on ';' and adds each part relative to the
                        // exe's folder.
                        if ("add" == gameProcess.Type) {//add
                            var ExeFolderPath = System.IO.Path.GetDirectoryName(currentExe);
                            var mapPaths = gameProcess.MapPath.Split(';');
                            foreach (var mapPath in mapPaths) {
                                var fullPath = System.IO.Path.Combine(ExeFolderPath, mapPath);
                                Debug.WriteLine(" Full Path: " + fullPath);
                                // A '*' in the path is a folder wildcard: the directory before the
                                // first '*' is listed, and each subfolder name replaces every '*'.
                                // Example: folder "D:\G" with MapPath "*\game.exe" and subfolder
                                // "v2" gives "D:\G\v2\game.exe"; if "D:\G\" does not exist,
                                // nothing is added.
                                if (fullPath.Contains("*")) {
                                    var topPathes = fullPath.Split('*');
                                    DirectoryInfo dic = new DirectoryInfo(topPathes[0]);
                                    if (dic.Exists) {
                                        foreach (var folder in dic.EnumerateDirectories()) {
                                            var replacedPath = fullPath.Replace("*", folder.Name);
                                            SetFullPathSb.Append(((int)n.Category).ToString() + "," + replacedPath + "\0");
                                            // Keys are lowercased, and a path already present
                                            // keeps its first game, although the filter string
                                            // still receives the duplicate entry.
                                            if (!dir.ContainsKey(replacedPath.ToLower())) dir.Add(replacedPath.ToLower(), n);
                                        }
                                    }
                                } else {
                                    SetFullPathSb.Append(((int)n.Category).ToString() + "," + fullPath + "\0");
                                    if (!dir.ContainsKey(fullPath.ToLower())) dir.Add(fullPath.ToLower(), n);
                                }
                            }
                        } else if ("replace" == gameProcess.Type) {//replace
                            //exe 所在的文件夹
                            var ExeFolderPath = System.IO.Path.GetDirectoryName(currentExe);
                            //要添加到fps的exe路径
                            var fullPath = System.IO.Path.Combine(ExeFolderPath, gameProcess.MapPath);
                            Debug.WriteLine(" Full Path: " + fullPath);
                            if (fullPath.Contains("*")) {
                                var topPathes = fullPath.Split('*');
                                DirectoryInfo dic = new DirectoryInfo(topPathes[0]);
                                if (dic.Exists) {
                                    foreach (var folder in dic.EnumerateDirectories()) {
                                        var replacedPath = fullPath.Replace("*", folder.Name);
                                        SetFullPathSb.Append(((int)n.Category).ToString() + "," + replacedPath + "\0");
                                        if (!dir.ContainsKey(replacedPath.ToLower())) dir.Add(replacedPath.ToLower(), n);
                                    }
                                }
                            } else {
                                SetFullPathSb.Append(((int)n.Category).ToString() + "," + fullPath + "\0");
                                if (!dir.ContainsKey(fullPath.ToLower())) dir.Add(fullPath.ToLower(), n);
                            }
                        } else if ("replaceEx" == gameProcess.Type) {
                            // A "replaceEx" rule bases the path on the first launcher helper entry
                            // ending in ".exe" in any letter case, falling back to the launch exe
                            // when there is none.
                            var realExePath = n.LauncherHelper.FirstOrDefault(p => !string.IsNullOrEmpty(p) && p.EndsWith(".exe", StringComparison.InvariantCultureIgnoreCase));
                            currentExe = string.IsNullOrEmpty(realExePath) ? currentExe : realExePath;
                            var ExeFolderPath = System.IO.Path.GetDirectoryName(currentExe);
                            var fullPath = System.IO.Path.Combine(ExeFolderPath, gameProcess.MapPath);
                            Debug.WriteLine(" Full Path: " + fullPath);
                            if (fullPath.Contains("*")) {
                                var topPathes = fullPath.Split('*');

                                DirectoryInfo dic = new DirectoryInfo(topPathes[0]);
                                if (dic.Exists) {
                                    foreach (var folder in dic.EnumerateDirectories()) {
                                        var replacedPath = fullPath.Replace("*", folder.Name);
                                        SetFullPathSb.Append(((int)n.Category).ToString() + "," + replacedPath + "\0");
                                        if (!dir.ContainsKey(replacedPath.ToLower())) dir.Add(replacedPath.ToLower(), n);
                                    }
                                }
                            } else {
                                SetFullPathSb.Append(((int)n.Category).ToString() + "," + fullPath + "\0");
                                if (!dir.ContainsKey(fullPath.ToLower())) dir.Add(fullPath.ToLower(), n);
                            }
                        } else {
                            // With an unknown rule type no full path is added for this exe, though
                            // its work path was already added.
                            _logger.PrintLog("Process monitor: unkonwn type", null, true);
                        }
                    } else {
                        // Without a matching rule, the launch exe path itself is the full-path
                        // entry.
                        SetFullPathSb.Append(((int)n.Category).ToString() + "," + currentExe + "\0");
                        if (!dir.ContainsKey(currentExe.ToLower())) dir.Add(currentExe.ToLower(), n);
                    }
                } else if (!string.IsNullOrEmpty(n.MonitorWorkPath)) {
                    // A game with a work path but no launch exe uses that work path as its
                    // full-path entry.
                    SetFullPathSb.Append(((int)n.Category).ToString() + "," + n.MonitorWorkPath + "\0");
                    if (!dir.ContainsKey(n.MonitorWorkPath.ToLower())) dir.Add(n.MonitorWorkPath.ToLower(), n);
                }
            }
            // An extra null character ends each list, so the lists finish with two nulls.
            SetWorkPathSb.Append("\0");
            SetFullPathSb.Append("\0");
            // Lengths are passed in bytes at two per UTF-16 character; for example "3,C:\G" plus
            // two nulls is 8 characters, which is 16 bytes.
            FPSManagerWrapper.SetPathFilterEx(SetWorkPathSb.ToString(), (uint)(SetWorkPathSb.Length * 2));
            FPSManagerWrapper.SetFullPathFilterEx(SetFullPathSb.ToString(), (uint)(SetFullPathSb.Length * 2));

            _logger.PrintLog("FPS: " + SetWorkPathSb.ToString(), null, true);
            _logger.PrintLog("Process monitor: " + SetFullPathSb.ToString(), null, true);

            return dir;
        }

        /// <summary>
        /// On suspend, if the game cast is enabled, it remembers whether a console viewer device is
        /// configured and disables the cast; on resume it re-enables the cast and reopens the
        /// viewer with the configured input when one was remembered.
        /// </summary>
        private async void SystemEvents_PowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e) {
            Debug.WriteLine("SystemEvents_PowerModeChanged mode:" + e.Mode);
            if (e.Mode == Microsoft.Win32.PowerModes.Suspend) {
                if (FPSConfigManager.AllConfig.CommonConfig.IsEnableGamecast) {
                    var config = FPSConfigManager.AllConfig.ConsoleViewerConfig;
                    // Only refreshed on suspend, so a resume without a preceding suspend uses the
                    // value from the last suspend.
                    isOpenConsoleViewer = !string.IsNullOrEmpty(config.Device);
                    await SafetyEnableGamecastAsync(false);
                }
            } else if (e.Mode == Microsoft.Win32.PowerModes.Resume) {
                if (FPSConfigManager.AllConfig.CommonConfig.IsEnableGamecast) {
                    await SafetyEnableGamecastAsync(true);
                    if (isOpenConsoleViewer) {
                        await OpenConsoleViewer(FPSConfigManager.AllConfig.ConsoleViewerConfig.Input);
                    }
                }
            }
        }

        #endregion

        #region Log

        /// <summary>
        /// Goes to the host logger with a prefix when one is set, and always to debug output.
        /// </summary>
        internal void PrintLog(string log) {
            if (_logger != null) _logger.PrintLog("FPSServiceGameCaster " + log, null, true);
            Debug.WriteLine(string.Format("FPSServiceGameCaster Print Log :[{0}]", log));
        }

        #endregion

        #region Debug

        /// <summary>
        /// Does nothing while debugLogger is null, and swallows logger exceptions so debug logging
        /// never disturbs the caller.
        /// </summary>
        internal void DebugWriteLine(string log) {
            try {
                if (debugLogger != null) debugLogger.Log(log);
            } catch (Exception) {
            }
        }

        #endregion

        /// <summary>
        /// Completion sends the same "ShareProcessChaged" message as progress, with IsCompleted
        /// true and the transferred byte count placed in ProgressTotalBytes; the notification task
        /// is not awaited.
        /// </summary>
        private void _gamecastMedias_OnShareProcessComplete(object sender, Ixtelin.Evnelia.Model.Community.ShareFileInfoBase e) {
            Debug.WriteLine(string.Format("ShareProcessComplete {0}_{1}_{2}", e.ProgressTotalBytes, e.TotalBytes, e.TransferredBytes));
            FPSManagerWrapper.NotifyInGameAsync("ShareProcessChaged", new Models.InGame.ShareProcessInfo() {
                ErrorMessage = e.ErrorMessage,
                FullPath = e.FullPath,
                IsCompleted = true,
                ProgressTotalBytes = e.TransferredBytes,
                TotalBytes = e.TotalBytes
            });
        }

        /// <summary>
        /// Progress updates send IsCompleted false and also carry the transferred byte count in
        /// ProgressTotalBytes; the notification task is not awaited.
        /// </summary>
        private void _gamecastMedias_OnShareProcessChaged(object sender, Ixtelin.Evnelia.Model.Community.ShareFileInfoBase e) {
            Debug.WriteLine(string.Format("ShareProcessChaged  {0}_{1}_{2}", e.ProgressTotalBytes, e.TotalBytes, e.TransferredBytes));
            FPSManagerWrapper.NotifyInGameAsync("ShareProcessChaged", new ShareProcessInfo() {
                ErrorMessage = e.ErrorMessage,
                FullPath = e.FullPath,
                IsCompleted = false,
                ProgressTotalBytes = e.TransferredBytes,
                TotalBytes = e.TotalBytes
            });
        }
    }
}
