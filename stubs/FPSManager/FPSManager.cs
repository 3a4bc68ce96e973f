// Stand-in for the in-game overlay's native library (FPSManager), which hooks games and draws the
// overlay: a renderer, not rebuilt here. It records what it is told (hook state, hotkeys, path
// filters, the notifications sent into the game) and calls the registered callback as the overlay
// does: after a hook has started or the game caster is switched on, the overlay reports
// "RIGInitlized"; Deliver sends any command the overlay would send, as an AppletPipeData in native memory.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace FPSManagerNative
{
    /// <summary>The callback the overlay calls: event type, game pid, AppletPipeData pointer and size.</summary>
    public delegate void FPSCallback(int type, int pid, IntPtr parameter, int parameterSize);

    /// <summary>What the overlay passes with an event: the command name and its JSON.</summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct AppletPipeData
    {
        [MarshalAs(UnmanagedType.LPWStr)] public string type;
        [MarshalAs(UnmanagedType.LPWStr)] public string setting;
    }

    public static class FPSManager
    {
        public const int FPS_TO_CORTEX = 0, JS_TO_CORTEX = 1, PID_AND_PATH = 2;

        private static FPSCallback _callback;

        public static bool Hooked { get; private set; }

        public static bool GameCasterEnabled { get; private set; }

        public static bool ProcessMonitorEnabled { get; private set; }

        /// <summary>Hotkey name → "key,ctrl,alt,shift".</summary>
        public static readonly Dictionary<string, string> Hotkeys = new Dictionary<string, string>();

        /// <summary>Paths and games the monitor was given, by kind.</summary>
        public static readonly Dictionary<string, string> Paths = new Dictionary<string, string>();

        /// <summary>Each notification sent into the game: type and JSON.</summary>
        public static readonly List<KeyValuePair<string, string>> Notifications = new List<KeyValuePair<string, string>>();

        public static event Action<string, string> Notified;

        public static int SetFPSCallbackFunc(FPSCallback callback)
        {
            _callback = callback;
            return 0;
        }

        public static bool StartHook(bool enableGameCaster, bool enableOverlay)
        {
            Hooked = true;
            GameCasterEnabled = enableGameCaster;
            ReportInitialized();
            return true;
        }

        public static bool EndHook()
        {
            var wasHooked = Hooked;
            Hooked = GameCasterEnabled = false;
            return wasHooked;
        }

        public static bool EnableGameCaster(bool enable)
        {
            GameCasterEnabled = enable;
            if (enable)
                ReportInitialized();
            return true;
        }

        private static void ReportInitialized()
        {
            Task.Delay(100).ContinueWith(t => Deliver(JS_TO_CORTEX, 0, "RIGInitlized", ""));
        }

        public static int SetHotkey(string name, uint key, int ctrl, int alt, int shift)
        {
            lock (Hotkeys)
                Hotkeys[name] = string.Join(",", key, ctrl, alt, shift);
            return 0;
        }

        public static int SetPath(string kind, string value)
        {
            lock (Paths)
                Paths[kind] = value;
            return 0;
        }

        public static int SetProcessMonitorEnable(int enable)
        {
            ProcessMonitorEnabled = enable != 0;
            return 0;
        }

        public static int NotifyInGame(string type, string json)
        {
            lock (Notifications)
                Notifications.Add(new KeyValuePair<string, string>(type, json));
            Notified?.Invoke(type, json);
            return 0;
        }

        /// <summary>Sends an event as the overlay does; false when no callback is registered.</summary>
        public static bool Deliver(int eventType, int pid, string type, string setting)
        {
            var callback = _callback;
            if (callback == null)
                return false;
            var data = new AppletPipeData { type = type, setting = setting };
            var size = Marshal.SizeOf(typeof(AppletPipeData));
            var pointer = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(data, pointer, false);
                callback(eventType, pid, pointer, size);
                Marshal.DestroyStructure(pointer, typeof(AppletPipeData));
            }
            finally
            {
                Marshal.FreeHGlobal(pointer);
            }
            return true;
        }
    }
}
