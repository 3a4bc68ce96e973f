using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using FPSManagerNative;

namespace Ixtelin.Component.FPSServiceEx.Native
{
    public enum eFPSEvent
    {
        FPS_TO_CORTEX = FPSManager.FPS_TO_CORTEX,
        JS_TO_CORTEX = FPSManager.JS_TO_CORTEX,
        PID_AND_PATH = FPSManager.PID_AND_PATH,
    }

    /// <summary>What the overlay passes with an event: the command name and its JSON.</summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct AppletPipeData
    {
        [MarshalAs(UnmanagedType.LPWStr)] public string type;
        [MarshalAs(UnmanagedType.LPWStr)] public string setting;
    }

    /// <summary>
    ///     The component's door to the in-game overlay's native library: hooks, hotkeys, the
    ///     process monitor's filters, and notifications into the game as JSON.
    /// </summary>
    public static class FPSManagerWrapper
    {
        public delegate void PFPSCallback(eFPSEvent type, int pid, IntPtr parameter, int parameterSize);

        private static FPSCallback _native;

        public static int SetFPSCallbackFuncEx(PFPSCallback callback)
        {
            _native = callback == null ? null : new FPSCallback((type, pid, parameter, size) => callback((eFPSEvent)type, pid, parameter, size));
            return FPSManager.SetFPSCallbackFunc(_native);
        }

        public static Task<bool> StartHookAsync(bool enableGameCaster, bool enableOverlay) => Task.Run(() => FPSManager.StartHook(enableGameCaster, enableOverlay));

        public static Task<bool> EndHookAsync() => Task.Run(() => FPSManager.EndHook());

        public static Task<bool> EnableGameCasterAsync(bool enable) => Task.Run(() => FPSManager.EnableGameCaster(enable));

        public static int SetNVIDIAProfileEx(string profileName, string exeName) => FPSManager.SetPath("NVIDIAProfile", profileName + ";" + exeName);

        public static int GotoDesktopEx() => FPSManager.NotifyInGame("GotoDesktop", null);

        /// <summary>Sends a notification into the game: its type and the data as JSON.</summary>
        public static Task NotifyInGameAsync(string type, object data = null) => Task.Run(() => FPSManager.NotifyInGame(type, data == null ? null : JsonHelper.JsonSerialize(data)));

        public static int SetProcessMonitorCapturePathEx(string path) => FPSManager.SetPath("ProcessMonitorCapture", path);

        public static int SetProcessMonitorEnableEx(int enable) => FPSManager.SetProcessMonitorEnable(enable);

        public static int AddGameNameEx(string gameName, string workDir) => FPSManager.SetPath("Game:" + gameName, workDir);

        public static int SetPathFilterEx(string paths, uint size) => FPSManager.SetPath("PathFilter", paths);

        public static int SetFullPathFilterEx(string paths, uint size) => FPSManager.SetPath("FullPathFilter", paths);

        public static int SetClickableOverlayHotkeyEx(uint key, int ctrl, int alt, int shift) => FPSManager.SetHotkey("ClickableOverlay", key, ctrl, alt, shift);

        public static int SetScreenshotHotkeyEx(uint key, int ctrl, int alt, int shift) => FPSManager.SetHotkey("Screenshot", key, ctrl, alt, shift);

        public static int SetRecordingHotkeyEx(uint key, int ctrl, int alt, int shift) => FPSManager.SetHotkey("Recording", key, ctrl, alt, shift);

        public static int SetStreamingHotkeyEx(uint key, int ctrl, int alt, int shift) => FPSManager.SetHotkey("Streaming", key, ctrl, alt, shift);

        public static int SetMuteMicHotkeyEx(uint key, int ctrl, int alt, int shift) => FPSManager.SetHotkey("MuteMic", key, ctrl, alt, shift);

        public static int SetMuteSystemAudioHotkeyEx(uint key, int ctrl, int alt, int shift) => FPSManager.SetHotkey("MuteSystemAudio", key, ctrl, alt, shift);

        public static int SetPushToTalkHotkeyEx(uint key, int ctrl, int alt, int shift) => FPSManager.SetHotkey("PushToTalk", key, ctrl, alt, shift);

        public static int SetShowHideAnnotationHotkeyEx(uint key, int ctrl, int alt, int shift) => FPSManager.SetHotkey("ShowHideAnnotation", key, ctrl, alt, shift);

        public static int SetShowHideFpsHotkeyEx(uint key, int ctrl, int alt, int shift) => FPSManager.SetHotkey("ShowHideFps", key, ctrl, alt, shift);

        public static int SetShowHideOverlayHotkeyEx(uint key, int ctrl, int alt, int shift) => FPSManager.SetHotkey("ShowHideOverlay", key, ctrl, alt, shift);

        public static int SetShowHideTwitchChatHotkeyEx(uint key, int ctrl, int alt, int shift) => FPSManager.SetHotkey("ShowHideTwitchChat", key, ctrl, alt, shift);

        public static int SetShowHideTwitchCommercialHotkeyEx(uint key, int ctrl, int alt, int shift) => FPSManager.SetHotkey("ShowHideTwitchCommercial", key, ctrl, alt, shift);

        public static int SetShowHideWebcamHotkeyEx(uint key, int ctrl, int alt, int shift) => FPSManager.SetHotkey("ShowHideWebcam", key, ctrl, alt, shift);

        public static int SetShowHideBRBHotkeyEx(uint key, int ctrl, int alt, int shift) => FPSManager.SetHotkey("ShowHideBRB", key, ctrl, alt, shift);
    }
}
