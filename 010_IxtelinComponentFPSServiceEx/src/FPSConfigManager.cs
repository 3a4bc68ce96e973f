/*
 * Holds the whole application configuration in one static AllConfig object and routes changes to
 * it through small setter methods. Each setter compares the new value with the stored one, writes
 * it, and calls the Notify method for the affected section. Within the Notify methods, the
 * notifyCortex flag raises the matching static C# event, and the notifyJs flag pushes the section
 * to the in-game side through FPSManagerWrapper.NotifyInGameAsync. Most paths also raise
 * InGameSaveConfig with the entire configuration serialized to JSON. InitializeConfigAsync must
 * run first: it loads or defaults AllConfig, fills in missing sections, reconciles hotkeys that
 * are stored twice, and then applies activation-dependent settings through CheckVIP; Cleanup swaps
 * in a default configuration and marks the state so the next initialization starts fresh.
 */
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Component.FPSServiceEx.Models.ConsoleViewer;
using Ixtelin.Component.FPSServiceEx.Models.InGame;
using Ixtelin.Component.FPSServiceEx.Native;
using Ixtelin.Evnelia.Model.FPS;
using Ixtelin.Evnelia.Model.System;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Ixtelin.Component.FPSServiceEx
{
    /// <summary>
    /// Every member is static, so all callers share one configuration. Setters that wrap their body
    /// in Task.Run modify it and raise its events on thread-pool threads, while the plain void
    /// setters do so on the caller's thread.
    /// </summary>
    public class FPSConfigManager
    {
        /// <summary>
        /// Null until InitializeConfigAsync or Cleanup assigns it, and every setter dereferences it
        /// and its sections directly, so none may be called before initialization. After
        /// InitializeConfigAsync, each top-level section it checks is non-null.
        /// </summary>
        public static AllConfig AllConfig { get; private set; }
        #region Events

        /// <summary>
        /// Raised only from the Raise helpers near the end of the class, with a null sender and the
        /// live section object from AllConfig as the payload. The Notify methods fire them only
        /// when their notifyCortex argument is true.
        /// </summary>
        public static event EventHandler<ScreenshotConfig> ScreenshotConfigChanged;
        public static event EventHandler<VideoCaptureConfig> VideoCaptureConfigChanged;
        public static event EventHandler<CaptureConfig> CaptureConfigChanged;
        public static event EventHandler<StreamingConfig> StreamingConfigChanged;
        public static event EventHandler<WebcamConfig> WebcamConfigChanged;
        public static event EventHandler<ShortcutKeyConfig> ShortcutKeyConfigChanged;
        public static event EventHandler<CommonConfig> CommonConfigChanged;
        public static event EventHandler<FPSConfig> FPSConfigChanged;
        /// <summary>
        /// Unlike the section events, this one carries the whole configuration serialized to JSON
        /// by GetAllConfig, and it is raised even when both notify flags are false. Streaming and
        /// FPS notifications can suppress it by passing save as false, and
        /// NotifyShortcutKeyConfigChanged never raises it, so a hotkey setter raises it only when
        /// it also calls another Notify method that does.
        /// </summary>
        public static event EventHandler<string> InGameSaveConfig;
        #endregion
        #region Internal callbacks
        /// <summary>
        /// Writes CustomSetting without calling any Notify method, so no event fires and no save
        /// event follows; the new value reaches others only through a later serialization of
        /// AllConfig.
        /// </summary>
        internal static void SetCustomSetting(string customSetting)
        {
            if (AllConfig.CommonConfig.CustomSetting == customSetting)
                return;
            AllConfig.CommonConfig.CustomSetting = customSetting;
        }
        /// <summary>
        /// Pattern shared by every Task.Run setter: the comparison, write and notification all run
        /// on a thread-pool thread, and the returned task completes after them. A value equal by ==
        /// to the stored one skips both the write and the notification.
        /// </summary>
        internal static Task SetSpeakerAsync(Speaker speaker, bool notifyJs = true, bool notifyCortex = true)
        {
            return Task.Run(() =>
            {
                if (AllConfig.CommonConfig.SelectedSpeaker == speaker)
                    return;
                AllConfig.CommonConfig.SelectedSpeaker = speaker;
                // NotifyCommonConfigChanged runs inside the same pool task, so event handlers and
                // the save event have run before the returned task completes.
                NotifyCommonConfigChanged(notifyJs, notifyCortex);
            });
        }
        internal static Task SetMicrophoneAsync(Microphone microphone, bool notifyJs = true, bool notifyCortex = true)
        {
            return Task.Run(() =>
            {
                if (AllConfig.CommonConfig.SelectedMicrophone == microphone)
                    return;
                AllConfig.CommonConfig.SelectedMicrophone = microphone;
                NotifyCommonConfigChanged(notifyJs, notifyCortex);
            });
        }
        internal static Task SetIsEnableGamecastAsync(bool isEnable, bool notifyJs = true, bool notifyCortex = true)
        {
            return Task.Run(() =>
            {
                if (AllConfig.CommonConfig.IsEnableGamecast == isEnable)
                    return;
                AllConfig.CommonConfig.IsEnableGamecast = isEnable;
                NotifyCommonConfigChanged(notifyJs, notifyCortex);
            });
        }

        /// <summary>
        /// Synchronous counterpart of the Task.Run setters: the check, write and notification all
        /// finish on the caller's thread before it returns.
        /// </summary>
        internal static void SetIsShowOverlay(bool isShow, bool notifyJs = true, bool notifyCortex = true)
        {
            if (AllConfig.CommonConfig.IsShowOverlay == isShow)
                return;
            AllConfig.CommonConfig.IsShowOverlay = isShow;
            NotifyCommonConfigChanged(notifyJs, notifyCortex);
        }

        /// <summary>
        /// Writes the path with no equality check, so every call notifies. Whatever notifyJs is,
        /// the full CommonConfig broadcast to the in-game side is suppressed. Instead,
        /// SendConfigChanged sends a ConfigChanged message naming WaterMarkImagePath as the changed
        /// property, with the whole CommonConfig attached. The event still follows notifyCortex,
        /// and InGameSaveConfig is still raised.
        /// </summary>
        internal static Task SetWatermarkAsync(string waterMarkImagePath, bool notifyJs, bool notifyCortex)
        {
            return Task.Run(() =>
            {
                AllConfig.CommonConfig.WaterMarkImagePath = waterMarkImagePath;
                NotifyCommonConfigChanged(false, notifyCortex);
                string changedProperty = "WaterMarkImagePath";
                string configName = "CommonConfig";
                SendConfigChanged(changedProperty, configName, AllConfig.CommonConfig);
            });
        }

        /// <summary>
        /// The activation lookup is awaited before anything changes. For a Pro activation, the
        /// requested value is stored in IsShowBRBPro before the equality check, so it is recorded
        /// even when IsShowBRB already matches; CheckVIP later restores IsShowBRB from that field
        /// for Pro users. Without Pro, IsShowBRBPro is left untouched, so forcing the overlay on
        /// for a non-Pro activation does not overwrite the stored Pro preference.
        /// </summary>
        internal static async Task SetIsShowBRBAsync(bool isShowBRB, bool notifyJs, bool notifyCortex)
        {
            var info = await FPSService.Instance.GetActivationInfo();
            if (info.IsPro)
                AllConfig.CommonConfig.IsShowBRBPro = isShowBRB;
            if (AllConfig.CommonConfig.IsShowBRB == isShowBRB)
                return;
            AllConfig.CommonConfig.IsShowBRB = isShowBRB;
            NotifyCommonConfigChanged(notifyJs, notifyCortex);
        }
        /// <summary>
        /// Language changes go through the common section, so with notifyJs true the in-game side
        /// receives the whole CommonConfig, not only the language.
        /// </summary>
        internal static Task SetLanguageTypeAsync(LanguageType type, bool notifyJs, bool notifyCortex)
        {
            return Task.Run(() =>
            {
                if (AllConfig.CommonConfig.LanguageType == type)
                    return;
                AllConfig.CommonConfig.LanguageType = type;
                NotifyCommonConfigChanged(notifyJs, notifyCortex);
            });
        }
        internal static Task SetIsShowWatermarkAsync(bool isShow, bool notifyJs, bool notifyCortex)
        {
            return Task.Run(() =>
            {
                if (AllConfig.CommonConfig.IsShowWatermark == isShow)
                    return;
                AllConfig.CommonConfig.IsShowWatermark = isShow;
                NotifyCommonConfigChanged(notifyJs, notifyCortex);
            });
        }
        internal static Task SetBRBAsync(string imagePath, bool notifyJs, bool notifyCortex)
        {
            return Task.Run(() =>
            {
                if (AllConfig.CommonConfig.BRBImagePath == imagePath)
                    return;
                AllConfig.CommonConfig.BRBImagePath = imagePath;
                NotifyCommonConfigChanged(notifyJs, notifyCortex);
            });
        }
        internal static Task SetMicrophoneVolumeAsync(int volume, bool notifyJs, bool notifyCortex)
        {
            return Task.Run(() =>
            {
                if (AllConfig.CommonConfig.MicVolume == volume)
                    return;
                AllConfig.CommonConfig.MicVolume = volume;
                NotifyCommonConfigChanged(notifyJs, notifyCortex);
            });
        }
        internal static Task SetSpeakerVolumeAsync(int volume, bool notifyJs, bool notifyCortex)
        {
            return Task.Run(() =>
            {
                if (AllConfig.CommonConfig.SpeakerVolume == volume)
                    return;
                AllConfig.CommonConfig.SpeakerVolume = volume;
                NotifyCommonConfigChanged(notifyJs, notifyCortex);
            });
        }
        /// <summary>
        /// Synchronous setter for OnlyCaptureGame, which CreateDefaultConfig starts as true.
        /// </summary>
        internal static void SetCaptureOnlyGame(bool recordOnlyGame, bool notifyJs = true, bool notifyCortex = true)
        {
            if (AllConfig.CommonConfig.OnlyCaptureGame == recordOnlyGame)
                return;
            AllConfig.CommonConfig.OnlyCaptureGame = recordOnlyGame;
            NotifyCommonConfigChanged(notifyJs, notifyCortex);
        }
        internal static void SetAllowGameSwitching(bool isAllow, bool notifyJs, bool notifyCortex)
        {
            if (AllConfig.CommonConfig.AllowGameSwitching == isAllow)
                return;
            AllConfig.CommonConfig.AllowGameSwitching = isAllow;
            NotifyCommonConfigChanged(notifyJs, notifyCortex);
        }
        internal static void SetCaptureCortex(bool isCapture, bool notifyJs, bool notifyCortex)
        {
            if (AllConfig.CommonConfig.CaptureCortexInGame == isCapture)
                return;
            AllConfig.CommonConfig.CaptureCortexInGame = isCapture;
            NotifyCommonConfigChanged(notifyJs, notifyCortex);

        }
        internal static void SetCaptureComms(bool isCapture, bool notifyJs, bool notifyCortex)
        {
            if (AllConfig.CommonConfig.CaptureCommsInGame == isCapture)
                return;
            AllConfig.CommonConfig.CaptureCommsInGame = isCapture;
            NotifyCommonConfigChanged(notifyJs, notifyCortex);
        }
        internal static void SetWatermarkPosition(WatermarkPosition info, bool notifyJs, bool notifyCortex)
        {
            if (AllConfig.CommonConfig.WatermarkPosition == info)
                return;
            AllConfig.CommonConfig.WatermarkPosition = info;
            NotifyCommonConfigChanged(notifyJs, notifyCortex);
        }
        /// <summary>
        /// No equality check: every call notifies and raises InGameSaveConfig, even when
        /// RecordAudio already holds this value.
        /// </summary>
        internal static void SetRecordingSystemAudio(bool recordAudio, bool notifyJs = true, bool notifyCortex = true)
        {
            AllConfig.CommonConfig.RecordAudio = recordAudio;
            NotifyCommonConfigChanged(notifyJs, notifyCortex);
        }
        /// <summary>
        /// Same behaviour as SetRecordingSystemAudio, for RecordMic: no equality check, and the
        /// whole method runs on the caller's thread.
        /// </summary>
        internal static void SetRecordingMicSoundAsync(bool isCapture, bool notifyJs = true, bool notifyCortex = true)
        {
            AllConfig.CommonConfig.RecordMic = isCapture;
            NotifyCommonConfigChanged(notifyJs, notifyCortex);
        }
        /// <summary>
        /// Changes only the screenshot folder. A later SetSaveDirectory with a different root
        /// overwrites it with that root plus "Screenshots".
        /// </summary>
        internal static void SetScreenShotSaveDirectory(string value, bool notifyJs = true, bool notifyCortex = true)
        {
            if (AllConfig.CaptureConfig.ScreenshotConfig.SaveDirectory == value)
                return;
            AllConfig.CaptureConfig.ScreenshotConfig.SaveDirectory = value;
            NotifyScreenshotConfigChanged(notifyJs, notifyCortex);
        }

        internal static void SetScreenShotImageType(ImageType value, bool notifyJs = true, bool notifyCortex = true)
        {
            if (AllConfig.CaptureConfig.ScreenshotConfig.ImageType == value)
                return;
            AllConfig.CaptureConfig.ScreenshotConfig.ImageType = value;
            NotifyScreenshotConfigChanged(notifyJs, notifyCortex);
        }
        /// <summary>
        /// Keeps the two copies of the screenshot hotkey, in ShortcutKeyConfig and in
        /// ScreenshotConfig, identical. It returns early only when both already equal key;
        /// otherwise it sets both, so a mismatch between the copies is repaired even if one of them
        /// already matched. Both sections are then notified, and only the screenshot path raises
        /// InGameSaveConfig.
        /// </summary>
        internal static void SetScreenshotHotkey(string key, bool notifyJs = true, bool notifyCortex = true)
        {
            if (AllConfig.ShortcutKeyConfig.ScreenshotHotkey == key && AllConfig.CaptureConfig.ScreenshotConfig.Hotkey == key)
                return;
            AllConfig.ShortcutKeyConfig.ScreenshotHotkey = AllConfig.CaptureConfig.ScreenshotConfig.Hotkey = key;
            NotifyScreenshotConfigChanged(notifyJs, notifyCortex);
            NotifyShortcutKeyConfigChanged(notifyJs, notifyCortex);
        }
        /// <summary>
        /// ScreenshotMode starts as FullScreen in CreateDefaultConfig.
        /// </summary>
        internal static void SetScreenshotMode(ScreenshotMode mode, bool notifyJs = true, bool notifyCortex = true)
        {
            if (AllConfig.CaptureConfig.ScreenshotConfig.Mode == mode)
                return;
            AllConfig.CaptureConfig.ScreenshotConfig.Mode = mode;
            NotifyScreenshotConfigChanged(notifyJs, notifyCortex);
        }
        /// <summary>
        /// Moves the capture root and rebuilds both subfolders from it with Path.Combine. For
        /// example, "D:\Caps" gives "D:\Caps\Screenshots" and "D:\Caps\Videos", the same layout
        /// CreateDefaultConfig uses. A screenshot or video folder set separately earlier is
        /// replaced. Both Notify calls run, so with notifyCortex true CaptureConfigChanged is
        /// raised twice, and InGameSaveConfig is raised twice in every case.
        /// </summary>
        internal static void SetSaveDirectory(string savePath, bool notifyJs = true, bool notifyCortex = true)
        {
            if (AllConfig.CaptureConfig.SaveDirectory == savePath)
                return;
            AllConfig.CaptureConfig.SaveDirectory = savePath;
            AllConfig.CaptureConfig.ScreenshotConfig.SaveDirectory = Path.Combine(savePath, "Screenshots");
            AllConfig.CaptureConfig.VideoCaptureConfig.VideoSaveDirectory = Path.Combine(savePath, "Videos");
            NotifyVideoCaptureConfigChanged(notifyJs, notifyCortex);
            NotifyScreenshotConfigChanged(notifyJs, notifyCortex);
        }
        /// <summary>
        /// Same two-copy rule as SetScreenshotHotkey, for ShortcutKeyConfig.VideoCaptureHotKey and
        /// VideoCaptureConfig.Hotkey; the video notification raises InGameSaveConfig.
        /// </summary>
        internal static void SetVideoCaptureHotKey(string key, bool notifyJs = true, bool notifyCortex = true)
        {
            if (AllConfig.ShortcutKeyConfig.VideoCaptureHotKey == key && AllConfig.CaptureConfig.VideoCaptureConfig.Hotkey == key)
                return;
            AllConfig.ShortcutKeyConfig.VideoCaptureHotKey = AllConfig.CaptureConfig.VideoCaptureConfig.Hotkey = key;
            NotifyVideoCaptureConfigChanged(notifyJs, notifyCortex);
            NotifyShortcutKeyConfigChanged(notifyJs, notifyCortex);

        }
        /// <summary>
        /// Same Pro bookkeeping as SetIsShowBRBAsync, kept in EncoderNamePro. Because the method is
        /// async void, callers cannot await it. It may return before GetActivationInfo completes,
        /// in which case the encoder write and the notification happen after the call has returned.
        /// </summary>
        internal static async void SetRecordingEncoder(string name, bool notifyJs = true, bool notifyCortex = true)
        {
            var info = await FPSService.Instance.GetActivationInfo();
            if (info.IsPro)
                AllConfig.CaptureConfig.VideoCaptureConfig.EncoderNamePro = name;
            if (AllConfig.CaptureConfig.VideoCaptureConfig.EncoderName == name)
                return;
            AllConfig.CaptureConfig.VideoCaptureConfig.EncoderName = name;
            NotifyVideoCaptureConfigChanged(notifyJs, notifyCortex);
        }
        internal static Task SetRecordingResolutionAsync(Resolution resolution, bool notifyJs = true, bool notifyCortex = true)
        {
            return Task.Run(() =>
            {
                if (AllConfig.CaptureConfig.VideoCaptureConfig.VideoResolution == resolution)
                    return;
                AllConfig.CaptureConfig.VideoCaptureConfig.VideoResolution = resolution;
                NotifyVideoCaptureConfigChanged(notifyJs, notifyCortex);
            });
        }
        internal static Task SetRecordingQualityAsync(Quality quality, bool notifyJs = true, bool notifyCortex = true)
        {
            return Task.Run(() =>
            {
                if (AllConfig.CaptureConfig.VideoCaptureConfig.Quality == quality)
                    return;
                AllConfig.CaptureConfig.VideoCaptureConfig.Quality = quality;
                NotifyVideoCaptureConfigChanged(notifyJs, notifyCortex);
            });
        }
        internal static Task SetRecordingFPSAsync(int fps, bool notifyJs = true, bool notifyCortex = true)
        {
            return Task.Run(() =>
            {
                if (AllConfig.CaptureConfig.VideoCaptureConfig.FPS == fps)
                    return;
                AllConfig.CaptureConfig.VideoCaptureConfig.FPS = fps;
                NotifyVideoCaptureConfigChanged(notifyJs, notifyCortex);
            });
        }
        /// <summary>
        /// UseAutomaticSetting starts as true for both recording and streaming in
        /// CreateDefaultConfig.
        /// </summary>
        internal static void SetRecordingAutomaticSetting(bool useAutomatic, bool notifyJs, bool notifyCortex)
        {
            if (AllConfig.CaptureConfig.VideoCaptureConfig.UseAutomaticSetting == useAutomatic)
                return;
            AllConfig.CaptureConfig.VideoCaptureConfig.UseAutomaticSetting = useAutomatic;
            NotifyVideoCaptureConfigChanged(notifyJs, notifyCortex);
        }
        /// <summary>
        /// Hotkey setters that touch only ShortcutKeyConfig notify through
        /// NotifyShortcutKeyConfigChanged alone, which never raises InGameSaveConfig. Hotkey values
        /// are compared as plain strings.
        /// </summary>
        internal static void SetClickableOverlayHotkey(string keyString, bool notifyJs = true, bool notifyCortex = true)
        {
            if (AllConfig.ShortcutKeyConfig.ClickableOverlayHotkey == keyString)
                return;
            AllConfig.ShortcutKeyConfig.ClickableOverlayHotkey = keyString;
            NotifyShortcutKeyConfigChanged(notifyJs, notifyCortex);
        }

        internal static void SetMuteMicHotkey(string keyString, bool notifyJs = true, bool notifyCortex = true)
        {
            if (AllConfig.ShortcutKeyConfig.MuteMicHotkey == keyString)
                return;
            AllConfig.ShortcutKeyConfig.MuteMicHotkey = keyString;
            NotifyShortcutKeyConfigChanged(notifyJs, notifyCortex);
        }
        internal static void SetMuteSystemAudioHotkey(string keyString, bool notifyJs = true, bool notifyCortex = true)
        {
            if (AllConfig.ShortcutKeyConfig.MuteSystemAudioHotkey == keyString)
                return;
            AllConfig.ShortcutKeyConfig.MuteSystemAudioHotkey = keyString;
            NotifyShortcutKeyConfigChanged(notifyJs, notifyCortex);
        }
        internal static void SetPushToTalkHotkey(string keyString, bool notifyJs = true, bool notifyCortex = true)
        {
            if (AllConfig.ShortcutKeyConfig.PushToTalkHotkey == keyString)
                return;
            AllConfig.ShortcutKeyConfig.PushToTalkHotkey = keyString;
            NotifyShortcutKeyConfigChanged(notifyJs, notifyCortex);
        }
        internal static void SetShowHideAnnotationHotkey(string keyString, bool notifyJs = true, bool notifyCortex = true)
        {
            if (AllConfig.ShortcutKeyConfig.ShowHideAnnotationHotkey == keyString)
                return;
            AllConfig.ShortcutKeyConfig.ShowHideAnnotationHotkey = keyString;
            NotifyShortcutKeyConfigChanged(notifyJs, notifyCortex);
        }
        /// <summary>
        /// The FPS hotkey lives both in FPSConfig and in ShortcutKeyConfig and is written to both.
        /// The FPS notification passes save as false, so no InGameSaveConfig follows, as with the
        /// single-copy hotkeys.
        /// </summary>
        internal static void SetShowHideFpsHotkey(string keyString, bool notifyJs = true, bool notifyCortex = true)
        {
            if (AllConfig.FPSConfig.Hotkey == keyString && AllConfig.ShortcutKeyConfig.ShowHideFpsHotkey == keyString)
                return;
            AllConfig.FPSConfig.Hotkey = AllConfig.ShortcutKeyConfig.ShowHideFpsHotkey = keyString;
            NotifyFPSConfigChanged(notifyJs, notifyCortex, false);
            NotifyShortcutKeyConfigChanged(notifyJs, notifyCortex);
        }
        internal static void SetShowHideOverlayHotkey(string keyString, bool notifyJs = true, bool notifyCortex = true)
        {
            if (AllConfig.ShortcutKeyConfig.ShowHideOverlayHotkey == keyString)
                return;
            AllConfig.ShortcutKeyConfig.ShowHideOverlayHotkey = keyString;
            NotifyShortcutKeyConfigChanged(notifyJs, notifyCortex);
        }
        internal static void SetShowHideTwitchChatHotkey(string keyString, bool notifyJs = true, bool notifyCortex = true)
        {
            if (AllConfig.ShortcutKeyConfig.ShowHideTwitchChatHotkey == keyString)
                return;
            AllConfig.ShortcutKeyConfig.ShowHideTwitchChatHotkey = keyString;
            NotifyShortcutKeyConfigChanged(notifyJs, notifyCortex);
        }
        internal static void SetShowHideTwitchCommercialHotkey(string keyString, bool notifyJs = true, bool notifyCortex = true)
        {
            if (AllConfig.ShortcutKeyConfig.ShowHideTwitchCommercialHotkey == keyString)
                return;
            AllConfig.ShortcutKeyConfig.ShowHideTwitchCommercialHotkey = keyString;
            NotifyShortcutKeyConfigChanged(notifyJs, notifyCortex);
        }

        /// <summary>
        /// Unlike the other single-copy hotkeys, this one also calls NotifyCaptureConfigChanged.
        /// That call resends the video and screenshot configs when notifyJs is true and does raise
        /// InGameSaveConfig.
        /// </summary>
        internal static void SetShowHideBRBHotkeyEx(string keyString, bool notifyJs, bool notifyCortex)
        {
            if (AllConfig.ShortcutKeyConfig.ShowHideBRBHotkey == keyString)
                return;
            AllConfig.ShortcutKeyConfig.ShowHideBRBHotkey = keyString;
            NotifyCaptureConfigChanged(notifyJs, notifyCortex);
            NotifyShortcutKeyConfigChanged(notifyJs, notifyCortex);
        }
        /// <summary>
        /// The early return compares only the ShortcutKeyConfig copy, but both that copy and
        /// WebcamConfig.Hotkey receive the new value; only the shortcut section is notified.
        /// </summary>
        internal static void SetShowHideWebcamHotkey(string keyString, bool notifyJs = true, bool notifyCortex = true)
        {
            if (AllConfig.ShortcutKeyConfig.ShowHideWebcamHotkey == keyString)
                return;
            AllConfig.WebcamConfig.Hotkey = AllConfig.ShortcutKeyConfig.ShowHideWebcamHotkey = keyString;
            NotifyShortcutKeyConfigChanged(notifyJs, notifyCortex);
        }
        /// <summary>
        /// Writes the stream hotkey into both StreamingConfig and ShortcutKeyConfig. The streaming
        /// notification passes save as false, so no save event follows.
        /// </summary>
        internal static void SetStartStopStreamHotkey(string keyString, bool notifyJs = true, bool notifyCortex = true)
        {
            if (AllConfig.ShortcutKeyConfig.StartStopStreamHotkey == keyString)
                return;
            AllConfig.StreamingConfig.Hotkey = AllConfig.ShortcutKeyConfig.StartStopStreamHotkey = keyString;
            NotifyStreamingConfigChanged(notifyJs, notifyCortex, false);
            NotifyShortcutKeyConfigChanged(notifyJs, notifyCortex);
        }
        /// <summary>
        /// Writes the same ShowHideTwitchCommercialHotkey property as
        /// SetShowHideTwitchCommercialHotkey. It differs only by also notifying the streaming
        /// section, again with save set to false.
        /// </summary>
        internal static void SetShowHideCommercialHotkey(string keyString, bool notifyJs = true, bool notifyCortex = true)
        {
            if (AllConfig.ShortcutKeyConfig.ShowHideTwitchCommercialHotkey == keyString)
                return;
            AllConfig.ShortcutKeyConfig.ShowHideTwitchCommercialHotkey = keyString;
            NotifyStreamingConfigChanged(notifyJs, notifyCortex, false);
            NotifyShortcutKeyConfigChanged(notifyJs, notifyCortex);
        }
        /// <summary>
        /// Leaves exactly one account selected. All accounts are deselected first; then the account
        /// matching both name and platform gets the new info and is selected, or, when none
        /// matches, a new selected account with these values is appended. For example, with A
        /// selected and B not, a call with B's name and platform ends with B selected and holding
        /// info, while a call with an unknown name ends with a third, selected account.
        /// </summary>
        internal static void ModifyStreamingAccount(string name, StreamingPlatform platform, object info, bool notifyJs = true, bool notifyCortex = true)
        {
            AllConfig.StreamingConfig.Accounts.ForEach(m => m.IsSelected = false);
            var target = AllConfig.StreamingConfig.Accounts.FirstOrDefault(m => m.Name == name && m.Platform == platform);
            if (target != null)
            {
                target.Info = info;
                target.IsSelected = true;
            }
            else
            {
                AllConfig.StreamingConfig.Accounts.ForEach(m => m.IsSelected = false);
                AllConfig.StreamingConfig.Accounts.Add(new Models.Account.StreamingAccount() { IsSelected = true, Name = name, Platform = platform, Info = info });
            }
            NotifyStreamingConfigChanged(notifyJs, notifyCortex);
        }
        internal static Task SetStreamingTimeoutAsync(int timeout, bool notifyJs = true, bool notifyCortex = true)
        {
            return Task.Run(() =>
            {
                if (AllConfig.StreamingConfig.TimeoutMilliSeconds == timeout)
                    return;
                AllConfig.StreamingConfig.TimeoutMilliSeconds = timeout;
                NotifyStreamingConfigChanged(notifyJs, notifyCortex);
            });
        }
        /// <summary>
        /// Unlike most setters, notifyJs defaults to false here, so callers that omit it only raise
        /// the event and the save.
        /// </summary>
        internal static Task SetStreamingDealyAsync(int delay, bool notifyJs = false, bool notifyCortex = true)
        {
            return Task.Run(() =>
            {
                if (AllConfig.StreamingConfig.Delay == delay)
                    return;
                AllConfig.StreamingConfig.Delay = delay;
                NotifyStreamingConfigChanged(notifyJs, notifyCortex);
            });
        }
        internal static Task SetStreamingIsDelayAsync(bool isDelay, bool notifyJs, bool notifyCortex)
        {
            return Task.Run(() =>
            {
                if (AllConfig.StreamingConfig.IsDelay == isDelay)
                    return;
                AllConfig.StreamingConfig.IsDelay = isDelay;
                NotifyStreamingConfigChanged(notifyJs, notifyCortex);
            });
        }
        /// <summary>
        /// Selects an existing account only. An empty name, or no account with that name and
        /// platform, leaves the current selection as it was and sends nothing. When a match exists,
        /// every account is deselected before the match is marked, so exactly one stays selected.
        /// </summary>
        internal static void SetStreamingAccount(string name, StreamingPlatform platform, bool notifyJs = true, bool notifyCortex = true)
        {
            if (string.IsNullOrEmpty(name))
                return;
            var target = AllConfig.StreamingConfig.Accounts.FirstOrDefault(m => m.Name == name && m.Platform == platform);
            if (target == null)
                return;
            AllConfig.StreamingConfig.Accounts.ForEach(m => m.IsSelected = false);
            target.IsSelected = true;
            NotifyStreamingConfigChanged(notifyJs, notifyCortex);

        }
        internal static void SetStreamingCopyToLocal(bool copy, bool notifyJs = true, bool notifyCortex = true)
        {
            if (AllConfig.StreamingConfig.SaveCopyToLocal == copy)
                return;
            AllConfig.StreamingConfig.SaveCopyToLocal = copy;
            NotifyStreamingConfigChanged(notifyJs, notifyCortex);
        }
        /// <summary>
        /// Same Pro bookkeeping and async void timing as SetRecordingEncoder, applied to the
        /// streaming encoder and EncoderNamePro.
        /// </summary>
        internal static async void SetStreamingEncoder(string name, bool notifyJs = true, bool notifyCortex = true)
        {
            var info = await FPSService.Instance.GetActivationInfo();
            if (info.IsPro)
                AllConfig.StreamingConfig.EncoderNamePro = name;
            if (AllConfig.StreamingConfig.EncoderName == name)
                return;
            AllConfig.StreamingConfig.EncoderName = name;
            NotifyStreamingConfigChanged(notifyJs, notifyCortex);
        }
        internal static Task SetStreamingResolutionAsync(Resolution resolution, bool notifyJs = true, bool notifyCortex = true)
        {
            return Task.Run(() =>
            {
                if (AllConfig.StreamingConfig.VideoResolution == resolution)
                    return;
                AllConfig.StreamingConfig.VideoResolution = resolution;
                NotifyStreamingConfigChanged(notifyJs, notifyCortex);
            });
        }
        internal static Task SetStreamingFPS(int fps, bool notifyJs = true, bool notifyCortex = true)
        {
            return Task.Run(() =>
            {
                if (AllConfig.StreamingConfig.FPS == fps)
                    return;
                AllConfig.StreamingConfig.FPS = fps;
                NotifyStreamingConfigChanged(notifyJs, notifyCortex);
            });
        }
        internal static Task SetStreamingQualityAsync(Quality quality, bool notifyJs = true, bool notifyCortex = true)
        {
            return Task.Run(() =>
            {
                if (AllConfig.StreamingConfig.StreamingQuality == quality)
                    return;
                AllConfig.StreamingConfig.StreamingQuality = quality;
                NotifyStreamingConfigChanged(notifyJs, notifyCortex);
            });
        }
        /// <summary>
        /// Removes the first selected account and moves the selection to whichever account is now
        /// first. For example, [A, B*, C] becomes [A*, C], and deleting the only account leaves an
        /// empty list with nothing selected. When no account is selected, nothing changes and no
        /// notification is sent.
        /// </summary>
        internal static void DeleteCurrentStreamingAccount(bool notifyJs = true, bool notifyCortex = true)
        {
            if (AllConfig.StreamingConfig.Accounts == null || AllConfig.StreamingConfig.Accounts.Count == 0)
                return;
            var target = AllConfig.StreamingConfig.Accounts.FirstOrDefault(m => m.IsSelected);
            if (target != null)
            {
                AllConfig.StreamingConfig.Accounts.Remove(target);
                AllConfig.StreamingConfig.Accounts.ForEach(m => m.IsSelected = false);
                if (AllConfig.StreamingConfig.Accounts.Count > 0)
                    AllConfig.StreamingConfig.Accounts[0].IsSelected = true;
                NotifyStreamingConfigChanged(notifyJs, notifyCortex);
            }
        }
        /// <summary>
        /// Applies only to a selected Twitch account; with no selection, or with another platform,
        /// the call does nothing. A missing Info is first replaced with a new TwitchInfo so the
        /// server fields can be read and compared. The notification is skipped when both name and
        /// url already match.
        /// </summary>
        internal static void SetStreamingServer(string name, string url, bool notifyJs = true, bool notifyCortex = true)
        {
            var account = GetSelectedStreamingAccount();
            if (account==null||account.Platform != StreamingPlatform.Twitch)
                return;
            if (account.Info == null)
                account.Info = new TwitchInfo();
            string prevName = account.Info.ServerName;
            string prevUrl = account.Info.ServerUrl;
            if (prevName == name && prevUrl == url)
                return;
            account.Info.ServerName = name;
            account.Info.ServerUrl = url;
            NotifyStreamingConfigChanged(notifyJs, notifyCortex);

        }

        internal static Task SetIsPressToTalkAsync(bool isPressToTalk, bool notifyJs = true, bool notifyCortex = true)
        {
            return Task.Run(() =>
            {
                if (AllConfig.CommonConfig.IsPressToTalk == isPressToTalk)
                    return;
                AllConfig.CommonConfig.IsPressToTalk = isPressToTalk;
                NotifyCommonConfigChanged(notifyJs, notifyCortex);
            });
        }
        /// <summary>
        /// Chat colours are compared and stored as strings, in the same form as the defaults
        /// "#00FF00" and "#FFFFFF" from CreateDefaultConfig.
        /// </summary>
        internal static Task SetChatNameColorAsync(string nameColor, bool notifyJs, bool notifyCortex)
        {
            return Task.Run(() =>
            {
                if (AllConfig.StreamingConfig.ChatColor.NameColor == nameColor)
                    return;
                AllConfig.StreamingConfig.ChatColor.NameColor = nameColor;
                NotifyStreamingConfigChanged(notifyJs, notifyCortex);
            });
        }

        internal static Task SetChatTextColorAsync(string textColor, bool notifyJs, bool notifyCortex)
        {
            return Task.Run(() =>
            {
                if (AllConfig.StreamingConfig.ChatColor.TextColor == textColor)
                    return;
                AllConfig.StreamingConfig.ChatColor.TextColor = textColor;
                NotifyStreamingConfigChanged(notifyJs, notifyCortex);
            });
        }

        internal static void SetStreamingAutomaticSetting(bool useAutomatic, bool notifyJs, bool notifyCortex)
        {
            if (AllConfig.StreamingConfig.UseAutomaticSetting == useAutomatic)
                return;
            AllConfig.StreamingConfig.UseAutomaticSetting = useAutomatic;
            NotifyStreamingConfigChanged(notifyJs, notifyCortex);
        }
        /// <summary>
        /// Transparency starts at 255 in CreateDefaultConfig.
        /// </summary>
        internal static Task SetWebcamTransparencyAsync(int transparency, bool notifyJs = true, bool notifyCortex = true)
        {
            return Task.Run(() =>
            {
                if (AllConfig.WebcamConfig.Transparency == transparency)
                    return;
                AllConfig.WebcamConfig.Transparency = transparency;
                NotifyWebcamConfigChanged(notifyJs, notifyCortex);
            });
        }
        /// <summary>
        /// The selected device is compared with the == defined for Webcam; the device list itself
        /// is changed only through SendWebcamConfigAsync.
        /// </summary>
        internal static Task SetWebcamAsync(Webcam webcam, bool notifyJs = true, bool notifyCortex = true)
        {
            return Task.Run(() =>
            {
                if (AllConfig.WebcamConfig.SelectedWebcam == webcam)
                    return;
                AllConfig.WebcamConfig.SelectedWebcam = webcam;
                NotifyWebcamConfigChanged(notifyJs, notifyCortex);
            });
        }
        /// <summary>
        /// Same Pro bookkeeping as SetIsShowBRBAsync, kept in IsChromakeyEnablePro, which CheckVIP
        /// reads to restore chroma key for Pro activations.
        /// </summary>
        internal static async Task SetWebcamChromakeyEnableAsync(bool enable, bool notifyJs = true, bool notifyCortex = true)
        {
            var info = await FPSService.Instance.GetActivationInfo();
            if (info.IsPro)
                AllConfig.WebcamConfig.IsChromakeyEnablePro = enable;
            if (AllConfig.WebcamConfig.IsChromakeyEnable == enable)
                return;
            AllConfig.WebcamConfig.IsChromakeyEnable = enable;
            NotifyWebcamConfigChanged(notifyJs, notifyCortex);
        }
        internal static Task SetWebcamRealsenseEnableAsync(bool enable, bool notifyJs = true, bool notifyCortex = true)
        {
            return Task.Run(() =>
            {
                if (AllConfig.WebcamConfig.IsRealsenseEnable == enable)
                    return;
                AllConfig.WebcamConfig.IsRealsenseEnable = enable;
                NotifyWebcamConfigChanged(notifyJs, notifyCortex);
            });
        }

        internal static Task SetWebcamChromaThresholdAsync(int chromaThreshold, bool notifyJs = true, bool notifyCortex = true)
        {
            return Task.Run(() =>
            {
                if (AllConfig.WebcamConfig.ChromaThreshold == chromaThreshold)
                    return;
                AllConfig.WebcamConfig.ChromaThreshold = chromaThreshold;
                NotifyWebcamConfigChanged(notifyJs, notifyCortex);
            });
        }

        internal static Task SetWebcamChromakeyPrimaryColorAsync(PrimaryColor color, bool notifyJs, bool notifyCortex)
        {
            return Task.Run(() =>
            {
                if (AllConfig.WebcamConfig.ChromakeyPrimaryColor == color)
                    return;
                AllConfig.WebcamConfig.ChromakeyPrimaryColor = color;
                NotifyWebcamConfigChanged(notifyJs, notifyCortex);
            });
        }

        internal static void SetWebcamEnable(bool isEnable, bool notifyJs, bool notifyCortex)
        {
            if (AllConfig.WebcamConfig.IsEnable == isEnable)
                return;
            AllConfig.WebcamConfig.IsEnable = isEnable;
            NotifyWebcamConfigChanged(notifyJs, notifyCortex);
        }

        internal static Task SetIsShowFPSAsync(bool isShow, bool notifyJs, bool notifyCortex)
        {
            return Task.Run(() =>
            {
                if (AllConfig.FPSConfig.IsShowFPS == isShow)
                    return;
                AllConfig.FPSConfig.IsShowFPS = isShow;
                NotifyFPSConfigChanged(notifyJs, notifyCortex);
            });
        }

        /// <summary>
        /// Colour and position of the FPS display are stored as strings and compared by string
        /// equality.
        /// </summary>
        internal static void SetFPSColor(string color, bool notifyJs, bool notifyCortex)
        {
            if (AllConfig.FPSConfig.Color == color)
                return;
            AllConfig.FPSConfig.Color = color;
            NotifyFPSConfigChanged(notifyJs, notifyCortex);
        }

        internal static void SetFPSPosition(string position, bool notifyJs, bool notifyCortex)
        {
            if (AllConfig.FPSConfig.Position == position)
                return;
            AllConfig.FPSConfig.Position = position;
            NotifyFPSConfigChanged(notifyJs, notifyCortex);
        }

        /// <summary>
        /// Changes ConsoleViewerConfig but notifies through the webcam path. WebcamConfigChanged
        /// and the in-game webcam message therefore carry WebcamConfig, not the changed section.
        /// The new value reaches subscribers through the whole-configuration JSON sent with
        /// InGameSaveConfig.
        /// </summary>
        internal static void KeepAspectRatio(bool isEnable, bool notifyJs, bool notifyCortex)
        {
            if (AllConfig.ConsoleViewerConfig.KeepAspectRatio == isEnable)
                return;
            AllConfig.ConsoleViewerConfig.KeepAspectRatio = isEnable;
            NotifyWebcamConfigChanged(notifyJs, notifyCortex);
        }

        /// <summary>
        /// Same notification path as KeepAspectRatio, for SendAudioToStreamOnly.
        /// </summary>
        internal static void SendAudioToStreamOnly(bool isEnable, bool notifyJs, bool notifyCortex)
        {
            if (AllConfig.ConsoleViewerConfig.SendAudioToStreamOnly == isEnable)
                return;
            AllConfig.ConsoleViewerConfig.SendAudioToStreamOnly = isEnable;
            NotifyWebcamConfigChanged(notifyJs, notifyCortex);
        }
        #endregion

        #region Config Changed
        /// <summary>
        /// The Notify methods share three rules. notifyCortex raises the section's C# events;
        /// notifyJs starts a send to the in-game side without awaiting the returned task; and,
        /// where a save event is raised, it comes last. Screenshot changes also raise
        /// CaptureConfigChanged, because ScreenshotConfig is held inside CaptureConfig.
        /// </summary>
        internal static void NotifyScreenshotConfigChanged(bool notifyJs, bool notifyCortex)
        {
            if (notifyCortex)
            {
                RaiseScreenshotConfigChanged();

                RaiseCaptureConfigChanged();
            }
            if (notifyJs)
            {
                SendScreenshotConfigAsync();
            }

            RaiseInGameSaveConfig();
        }
        internal static void NotifyVideoCaptureConfigChanged(bool notifyJs, bool notifyCortex)
        {
            if (notifyCortex)
            {
                RaiseVideoCaptureConfigChanged();
                RaiseCaptureConfigChanged();
            }
            if (notifyJs)
                SendVideoCaptureConfigAsync();
            RaiseInGameSaveConfig();
        }
        /// <summary>
        /// Sends the video and screenshot sub-configs as two separate messages rather than the
        /// whole CaptureConfig.
        /// </summary>
        private static void NotifyCaptureConfigChanged(bool notifyJs, bool notifyCortex)
        {
            if (notifyCortex)
            {
                RaiseCaptureConfigChanged();
            }
            if (notifyJs)
            {
                SendVideoCaptureConfigAsync();
                SendScreenshotConfigAsync();
            }
            RaiseInGameSaveConfig();
        }
        /// <summary>
        /// The save parameter lets hotkey setters update streaming state without raising
        /// InGameSaveConfig; it defaults to true.
        /// </summary>
        private static void NotifyStreamingConfigChanged(bool notifyJs, bool notifyCortex, bool save = true)
        {
            if (notifyCortex)
                RaiseStreamingConfigChanged();
            if (notifyJs)
                SendStreamingConfigAsync();
            if (save)
                RaiseInGameSaveConfig();
        }
        /// <summary>
        /// Raises no save event, unlike the other Notify methods.
        /// </summary>
        internal static void NotifyShortcutKeyConfigChanged(bool notifyJs, bool notifyCortex)
        {
            if (notifyCortex)
                RaiseShortcutKeyConfigChanged();
            if (notifyJs)
                SendShortcutKeyConfigAsync();
        }
        private static void NotifyWebcamConfigChanged(bool notifyJs, bool notifyCortex)
        {
            if (notifyCortex)
                RaiseWebcamConfigChanged();
            if (notifyJs)
                SendWebcamConfigAsync();
            RaiseInGameSaveConfig();
        }
        /// <summary>
        /// The save parameter serves the same purpose as in NotifyStreamingConfigChanged;
        /// SetShowHideFpsHotkey is the caller that passes false.
        /// </summary>
        private static void NotifyFPSConfigChanged(bool notifyJs, bool notifyCortex, bool save = true)
        {
            if (notifyCortex)
                RaiseFPSConfigChanged();
            if (notifyJs)
                SendFPSConfigAsync();
            if (save)
                RaiseInGameSaveConfig();

        }

        /// <summary>
        /// Used by every CommonConfig setter except SetCustomSetting.
        /// </summary>
        private static void NotifyCommonConfigChanged(bool notifyJs, bool notifyCortex)
        {
            if (notifyCortex)
                RaiseCommonConfigChanged();
            if (notifyJs)
                SendCommonConfigChanged();
            RaiseInGameSaveConfig();
        }
        #endregion


        #region Send To JS
        /// <summary>
        /// Each Send method passes a message name and the current section object to
        /// FPSManagerWrapper.NotifyInGameAsync and returns its task; each section has its own
        /// message name.
        /// </summary>
        internal static Task SendCaptureConfigAsync()
        {
            return FPSManagerWrapper.NotifyInGameAsync("ResponseCaptureConfig", AllConfig.CaptureConfig);
        }
        internal static Task SendStreamingConfigAsync()
        {
            var config = AllConfig.StreamingConfig;
            return FPSManagerWrapper.NotifyInGameAsync("ResponseStreamConfig", config);
        }
        internal static Task SendScreenshotConfigAsync()
        {
            return FPSManagerWrapper.NotifyInGameAsync("ResponseScreenshotConfig", AllConfig.CaptureConfig.ScreenshotConfig);
        }
        /// <summary>
        /// A non-null list replaces the stored Webcams before sending, so a caller can refresh the
        /// device list and push it in one call; calling with no argument resends the stored list.
        /// </summary>
        internal static Task SendWebcamConfigAsync(List<Webcam> webcams = null)
        {
            if (webcams != null)
                AllConfig.WebcamConfig.Webcams = webcams;
            var config = AllConfig.WebcamConfig;
            return FPSManagerWrapper.NotifyInGameAsync("ResponseWebcamConfig", config);
        }
        internal static Task SendShortcutKeyConfigAsync() => FPSManagerWrapper.NotifyInGameAsync("ResponseShortcutKeyConfig", AllConfig.ShortcutKeyConfig);
        internal static Task SendVideoCaptureConfigAsync() => FPSManagerWrapper.NotifyInGameAsync("ResponseVideoCaptureConfig", AllConfig.CaptureConfig.VideoCaptureConfig);
        internal static Task SendCommonConfigChanged() => FPSManagerWrapper.NotifyInGameAsync("ResponseCommonConfig", AllConfig.CommonConfig);
        /// <summary>
        /// Wraps a single-property change in a ConfigChanged envelope that names the property and
        /// its section and carries the section object as Config; SetWatermarkAsync is the caller in
        /// this class.
        /// </summary>
        internal static Task SendConfigChanged(string propertyName, string configName, object config)
        {
            return FPSManagerWrapper.NotifyInGameAsync("ConfigChanged", new ConfigChanged<object>()
            {
                ChangedProperty = propertyName,
                ConfigName = configName,
                Config = config
            });
        }
        internal static Task SendFPSConfigAsync() => FPSManagerWrapper.NotifyInGameAsync("ResponseFPSConfig", AllConfig.FPSConfig);
        #endregion

        #region private fields
        /// <summary>
        /// Computed once in the static constructor from the entry executable's folder.
        /// InitializeConfigAsync falls back to these paths when the stored image paths are empty or
        /// point to files that do not exist.
        /// </summary>
        public static readonly string DefaultBRBPath;
        public static readonly string DefaultWatermarkPath;
        /// <summary>
        /// Set by Cleanup and cleared by InitializeConfigAsync. While it is set, the next
        /// initialization replaces AllConfig with fresh defaults unless its JSON deserializes
        /// successfully.
        /// </summary>
        static bool isDisposed = false;
        #endregion
        #region Init
        /// <summary>
        /// Builds both default image paths by appending a fixed relative path to the entry
        /// assembly's directory. For an executable in C:\App, the BRB image is
        /// C:\App\Skins\Icons\GameCast\DefaultBRB.png.
        /// </summary>
        static FPSConfigManager()
        {
            var assembly = Assembly.GetEntryAssembly();
            var dir = Path.GetDirectoryName(assembly.Location);
            DefaultBRBPath = dir + @"\Skins\Icons\GameCast\DefaultBRB.png";
            DefaultWatermarkPath = dir + @"\Skins\Icons\GameCast\DefaultWatermark.png";
        }
        /// <summary>
        /// Brings feature settings in line with the current activation. Without Pro, chroma key is
        /// turned off, the BRB overlay is forced on, the watermark is hidden, and an "x264" encoder
        /// name is replaced with "openh264" for both streaming and recording. SetIsShowBRBAsync and
        /// the encoder setters write their Pro fields only for Pro activations, so those stored
        /// preferences survive. With Pro, each Pro field is seeded from the live value if it is
        /// unset, and the live value is then restored from it when the two differ.
        /// InitializeConfigAsync does not wait for any of this.
        /// </summary>
        internal static async void CheckVIP()
        {
            var info = await FPSService.Instance.GetActivationInfo();
            if (!info.IsPro)
            {
                if (AllConfig.WebcamConfig.IsChromakeyEnable)
                    await FPSService.Instance.SetWebcamChromakeyEnableAsync(false);
                if (!AllConfig.CommonConfig.IsShowBRB)
                    await FPSConfigManager.SetIsShowBRBAsync(true, true, true);
                // Called without a prior check; the setter's own equality test makes it notify
                // only when IsShowWatermark was true.
                await SetIsShowWatermarkAsync(false, true, true);

                // The encoder setters are async void and are not awaited here, so these swaps may
                // complete after CheckVIP has moved on.
                if (AllConfig.StreamingConfig.EncoderName == "x264")
                    SetStreamingEncoder("openh264");
                if (AllConfig.CaptureConfig.VideoCaptureConfig.EncoderName == "x264")
                    SetRecordingEncoder("openh264");
            }
            else
            {
                var webConfig = AllConfig.WebcamConfig;
                // A null IsChromakeyEnablePro means no Pro preference has been recorded yet.
                // Seeding it from the live value makes the comparison below find no difference on
                // that first run.
                if (!webConfig.IsChromakeyEnablePro.HasValue)
                    webConfig.IsChromakeyEnablePro = webConfig.IsChromakeyEnable;
                if (webConfig.IsChromakeyEnable != webConfig.IsChromakeyEnablePro)
                    await FPSService.Instance.SetWebcamChromakeyEnableAsync(webConfig.IsChromakeyEnablePro.Value);
                var commonConfig = AllConfig.CommonConfig;
                // Same seeding rule for the BRB preference. CreateDefaultConfig starts
                // IsShowBRBPro equal to IsShowBRB, so a default configuration triggers no change
                // here.
                if (!commonConfig.IsShowBRBPro.HasValue)
                    commonConfig.IsShowBRBPro = commonConfig.IsShowBRB;
                if (commonConfig.IsShowBRB != commonConfig.IsShowBRBPro)
                    await FPSConfigManager.SetIsShowBRBAsync(commonConfig.IsShowBRBPro.Value, true, true);
                var streamConfig = AllConfig.StreamingConfig;
                // An empty EncoderNamePro is handled the same way as a null Pro flag.
                // CreateDefaultConfig does not assign it, so a default configuration is seeded
                // here from EncoderName.
                if (string.IsNullOrEmpty(streamConfig.EncoderNamePro))
                    streamConfig.EncoderNamePro = streamConfig.EncoderName;
                if (streamConfig.EncoderName != streamConfig.EncoderNamePro)
                    SetStreamingEncoder(streamConfig.EncoderNamePro);
                var recordCofig = AllConfig.CaptureConfig.VideoCaptureConfig;
                if (string.IsNullOrEmpty(recordCofig.EncoderNamePro))
                    recordCofig.EncoderNamePro = recordCofig.EncoderName;
                if (recordCofig.EncoderName != recordCofig.EncoderNamePro)
                    SetRecordingEncoder(recordCofig.EncoderNamePro);
            }
        }
        /// <summary>
        /// Deserialization errors are logged and swallowed, so a bad string falls through either to
        /// the previous configuration or to the defaults. The steps run in this order: load from
        /// JSON when given; fall back to defaults when nothing is loaded or Cleanup ran; fill in
        /// each missing section; patch image paths and the save directory; reconcile the duplicated
        /// hotkeys; then call CheckVIP. A null or empty json leaves an existing AllConfig in place.
        /// </summary>
        public static Task InitializeConfigAsync(string json)
        {
            return Task.Run(() =>
            {
                try
                {
                    if (!string.IsNullOrEmpty(json))
                    {
                        // The deserialized object replaces AllConfig as a whole, so any section
                        // the JSON omits is null until the fill-in steps below.
                        AllConfig = JsonHelper.JsonDeserialize<AllConfig>(json);
                        isDisposed = false;
                    }
                }
                catch (Exception ex)
                {
                    // Only the message is logged; AllConfig keeps whatever it held before this
                    // call.
                    FPSService.Instance.PrintLog("InitializeAllConfig Error" + ex.Message);
                }
                // isDisposed still being true here means nothing was loaded in this call after
                // Cleanup, so Cleanup's defaults are rebuilt. A null AllConfig means nothing was
                // ever loaded.
                if (AllConfig == null|| isDisposed)
                    AllConfig = CreateDefaultConfig();
                isDisposed = false;
                // Missing sections are filled in. Only CaptureConfig and ShortcutKeyConfig receive
                // the populated defaults; the others use their parameterless constructors and so
                // do not get the values set in CreateDefaultConfig.
                if (AllConfig.StreamingConfig == null)
                    AllConfig.StreamingConfig = new StreamingConfig();
                if (AllConfig.WebcamConfig == null)
                    AllConfig.WebcamConfig = new WebcamConfig();
                if (AllConfig.CaptureConfig == null)
                    AllConfig.CaptureConfig = CreateDefaultConfig().CaptureConfig;
                if (AllConfig.ShortcutKeyConfig == null)
                    AllConfig.ShortcutKeyConfig = CreateDefaultHotkeyConfig();
                if (AllConfig.CommonConfig == null)
                    AllConfig.CommonConfig = new CommonConfig();
                if (AllConfig.FPSConfig == null)
                    AllConfig.FPSConfig = new FPSConfig();
                if (AllConfig.StreamingTitles == null)
                    AllConfig.StreamingTitles = new Dictionary<string, string>();
                if (AllConfig.StreamingGames == null)
                    AllConfig.StreamingGames = new Dictionary<string, string>();
                if (AllConfig.ConsoleViewerConfig == null)
                    AllConfig.ConsoleViewerConfig = new ConsoleViewerConfig();
                // Empty image paths get the bundled defaults first. The File.Exists checks below
                // also replace paths whose files are absent; File.Exists returns false for an
                // invalid path rather than throwing.
                if (string.IsNullOrEmpty(AllConfig.CommonConfig.BRBImagePath))
                    AllConfig.CommonConfig.BRBImagePath = DefaultBRBPath;
                if (string.IsNullOrEmpty(AllConfig.CommonConfig.WaterMarkImagePath))
                    AllConfig.CommonConfig.WaterMarkImagePath = DefaultWatermarkPath;
                // An empty save root falls back to the same subfolder of the user's Personal
                // folder that CreateDefaultConfig uses.
                if (string.IsNullOrEmpty(AllConfig.CaptureConfig.SaveDirectory))
                    AllConfig.CaptureConfig.SaveDirectory = $@"{Environment.GetFolderPath(Environment.SpecialFolder.Personal)}\Ixtelin";
                // Reconciles hotkeys stored in two places: the feature section's copy wins when it
                // is non-null, otherwise the ShortcutKeyConfig copy is used, and the result is
                // written to both. For example, a null ScreenshotConfig.Hotkey with
                // ShortcutKeyConfig.ScreenshotHotkey set to K leaves both at K. The webcam line
                // writes only WebcamConfig.Hotkey and leaves ShowHideWebcamHotkey unchanged.
                AllConfig.CaptureConfig.ScreenshotConfig.Hotkey = AllConfig.ShortcutKeyConfig.ScreenshotHotkey = AllConfig.CaptureConfig.ScreenshotConfig.Hotkey ?? AllConfig.ShortcutKeyConfig.ScreenshotHotkey;
                AllConfig.WebcamConfig.Hotkey = AllConfig.WebcamConfig.Hotkey ?? AllConfig.ShortcutKeyConfig.ShowHideWebcamHotkey;
                AllConfig.StreamingConfig.Hotkey = AllConfig.ShortcutKeyConfig.StartStopStreamHotkey = AllConfig.StreamingConfig.Hotkey ?? AllConfig.ShortcutKeyConfig.StartStopStreamHotkey;
                AllConfig.FPSConfig.Hotkey = AllConfig.ShortcutKeyConfig.ShowHideFpsHotkey = AllConfig.FPSConfig.Hotkey ?? AllConfig.ShortcutKeyConfig.ShowHideFpsHotkey;

                if (!File.Exists(AllConfig.CommonConfig.WaterMarkImagePath))
                    AllConfig.CommonConfig.WaterMarkImagePath = DefaultWatermarkPath;
                if (!File.Exists(AllConfig.CommonConfig.BRBImagePath))
                    AllConfig.CommonConfig.BRBImagePath = DefaultBRBPath;
                // A missing watermark position becomes a rectangle with all four coordinates at
                // zero.
                var pos = AllConfig.CommonConfig.WatermarkPosition;
                if (pos == null)
                    AllConfig.CommonConfig.WatermarkPosition = new WatermarkPosition() { StartX = 0, StartY = 0, EndX = 0, EndY = 0 };
                // Runs last because it reads and adjusts the now-complete configuration; it is not
                // awaited, so the returned task can finish before its changes do.
                CheckVIP();

            });

        }

        /// <summary>
        /// Serialization is skipped when nobody subscribes, so a setter call then costs no JSON
        /// work. The sender is null, matching the section events.
        /// </summary>
        internal static void RaiseInGameSaveConfig()
        {
            if (InGameSaveConfig!=null)
            {
                var config = GetAllConfig();
                InGameSaveConfig.Invoke(null, config);
            }
        }
        /// <summary>
        /// Returns a new object on each call, so configurations built from it never share an
        /// instance. Hotkeys are kept as strings of four comma-separated numbers and compared by
        /// string equality in the setters.
        /// </summary>
        internal static ShortcutKeyConfig CreateDefaultHotkeyConfig()
        {
            return new ShortcutKeyConfig()
            {
                ClickableOverlayHotkey = "9,1,0,0",
                MuteMicHotkey = "0,0,0,0",
                MuteSystemAudioHotkey = "0,0,0,0",
                PushToTalkHotkey = "0,0,0,0",
                ScreenshotHotkey = "67,1,0,1",
                ShowHideAnnotationHotkey = "0,0,0,0",
                ShowHideBRBHotkey = "0,0,0,0",
                ShowHideFpsHotkey = "70,1,0,1",
                ShowHideOverlayHotkey = "192,1,0,0",
                ShowHideTwitchChatHotkey = "0,0,0,0",
                ShowHideTwitchCommercialHotkey = "0,0,0,0",
                ShowHideWebcamHotkey = "0,0,0,0",
                StartStopStreamHotkey = "83,1,0,1",
                VideoCaptureHotKey = "86,1,0,1"
            };
        }
        /// <summary>
        /// Builds a full configuration from scratch, used by InitializeConfigAsync for a missing or
        /// discarded config and for a missing CaptureConfig, and by Cleanup. IsShowBRBPro and
        /// IsChromakeyEnablePro start equal to IsShowBRB and IsChromakeyEnable, so CheckVIP finds
        /// nothing to restore for them on a first Pro run.
        /// </summary>
        private static AllConfig CreateDefaultConfig()
        {
            var config = new AllConfig();
            // The Screenshots and Videos subfolders follow the same layout SetSaveDirectory
            // rebuilds with Path.Combine.
            var currentDirPath = $@"{Environment.GetFolderPath(Environment.SpecialFolder.Personal)}\Ixtelin";
            config.CaptureConfig = new CaptureConfig()
            {
                SaveDirectory = currentDirPath,
                ScreenshotConfig = new ScreenshotConfig()
                {
                    EnableScreenshot = true,
                    ImageType = ImageType.PNG,
                    Mode = ScreenshotMode.FullScreen,
                    SaveDirectory = $@"{currentDirPath}\Screenshots"
                },
                VideoCaptureConfig = new VideoCaptureConfig()
                {
                    VideoSaveDirectory = $@"{currentDirPath}\Videos",
                    FPS = 30,

                    VideoResolution = Resolution.Res1080p,
                    UseAutomaticSetting = true

                }
            };
            config.ShortcutKeyConfig = CreateDefaultHotkeyConfig();
            config.StreamingConfig = new StreamingConfig()
            {
                SaveCopyToLocal = true,
                FPS = 30,
                ChatColor = new ChatColor() { NameColor = "#00FF00", TextColor = "#FFFFFF" },
                Accounts = new List<Models.Account.StreamingAccount>(),
                VideoResolution = Resolution.Res720p,
                StreamingQuality = Quality.Low,
                UseAutomaticSetting = true

            };
            config.WebcamConfig = new WebcamConfig()
            {
                Webcams = new List<Webcam>(),
                Transparency = 255,
                IsChromakeyEnablePro = false,
                IsChromakeyEnable = false,
                IsEnable = false,
                ChromakeyPrimaryColor = PrimaryColor.Green
            };
            config.CommonConfig = new CommonConfig()
            {
                RecordAudio = true,
                RecordMic = false,
                BRBImagePath = DefaultBRBPath,
                WaterMarkImagePath = DefaultWatermarkPath,
                IsEnableGamecast = true,
                IsShowBRB = true,
                IsShowBRBPro = true,
                IsShowWatermark = false,
                IsShowOverlay = true,
                MicVolume = 100,
                SpeakerVolume = 100,
                AllowGameSwitching = false,
                OnlyCaptureGame = true
            };
            config.FPSConfig = new FPSConfig()
            {
                IsShowFPS = true
            };
            config.ConsoleViewerConfig = new ConsoleViewerConfig()
            {
                SendAudioToStreamOnly = false,
                KeepAspectRatio = true
            };
            return config;
        }
        #endregion
        #region Private methods
        /// <summary>
        /// Each Raise helper uses ?.Invoke, so it does nothing when there are no subscribers. The
        /// payload is read from AllConfig at raise time, after the setter has already written the
        /// new value.
        /// </summary>
        internal static void RaiseScreenshotConfigChanged() => ScreenshotConfigChanged?.Invoke(null, AllConfig.CaptureConfig.ScreenshotConfig);
        static void RaiseVideoCaptureConfigChanged() => VideoCaptureConfigChanged?.Invoke(null, AllConfig.CaptureConfig.VideoCaptureConfig);
        static void RaiseCaptureConfigChanged() => CaptureConfigChanged?.Invoke(null, AllConfig.CaptureConfig);
        static void RaiseStreamingConfigChanged() => StreamingConfigChanged?.Invoke(null, AllConfig.StreamingConfig);
        static void RaiseWebcamConfigChanged() => WebcamConfigChanged?.Invoke(null, AllConfig.WebcamConfig);
        static void RaiseFPSConfigChanged() => FPSConfigChanged?.Invoke(null, AllConfig.FPSConfig);
        static void RaiseShortcutKeyConfigChanged() => ShortcutKeyConfigChanged?.Invoke(null, AllConfig.ShortcutKeyConfig);
        static void RaiseCommonConfigChanged() => CommonConfigChanged?.Invoke(null, AllConfig.CommonConfig);

        #endregion
        #region Util
        /// <summary>
        /// Returns the first account marked selected, or null when the list is null or nothing is
        /// selected; SetStreamingServer relies on that null to do nothing.
        /// </summary>
        internal static Models.Account.StreamingAccount GetSelectedStreamingAccount()
        {
            if (AllConfig.StreamingConfig.Accounts == null)
                return null;
            return AllConfig.StreamingConfig.Accounts.FirstOrDefault(m => m.IsSelected);
        }
        /// <summary>
        /// Produces the string passed with InGameSaveConfig. Being public, it lets outside callers
        /// take the same whole-configuration snapshot.
        /// </summary>
        public static string GetAllConfig()
        {
            return JsonHelper.JsonSerialize(AllConfig);
        }
        #endregion
        #region Interface
        /// <summary>
        /// Replaces the configuration with defaults rather than null, so setters called afterwards
        /// still find every section. isDisposed then makes the next InitializeConfigAsync rebuild
        /// defaults unless it loads JSON successfully.
        /// </summary>
        internal static void Cleanup()
        {
            isDisposed = true;
            AllConfig = CreateDefaultConfig();
        }

        #endregion
    }
}
