// Stand-in for the XSplit game caster COM library (XSplitGameCasterLib), the engine that captures,
// encodes, records and streams games: not rebuilt here. The game caster is a bag of named
// properties and objects, as the component uses it; setting streaming\enable or recording\enable
// reports the output's events to the registered callback, and the encoder list names the
// software encoders. The game source classes and the native hook switch record what they are told.
// There are no games or devices on this machine to capture.
using System;
using System.Collections.Generic;
using VHMediaCOMLib;

namespace XSplitGameCasterLib
{
    /// <summary>What the game caster calls back: hotkeys, overlay calls and events, bandwidth and stream events.</summary>
    public interface IXSplitGameCasterCB
    {
        void OnHotKeyCustom(uint HotKey);

        void OnOverlayCallCustom(string name, string value, out string ret);

        void OnOverlayEvent(string _event, string code, string desc);

        void OnStreamBandwidthUsage(string usage);

        void OnStreamEvent(string _event, string code, string desc);
    }

    /// <summary>The current camera frame.</summary>
    public interface IXSplitGameCasterCamera
    {
        void get_PictureSize(out int width, out int height);

        void get_PictureData(out int data, out int dataLength);
    }

    public class XSplitGameCaster
    {
        private readonly Dictionary<string, string> _properties = new Dictionary<string, string>();
        private readonly Dictionary<string, object> _objects = new Dictionary<string, object>();

        public XSplitGameCaster()
        {
            // this machine has no hardware encoder: only the software ones
            _properties["encoder-name-list-avail"] = "x264,openh264";
        }

        public bool Initialized { get; private set; }

        public string Configuration
        {
            get { lock (_properties) return string.Join(";", _properties); }
        }

        public void Init()
        {
            Initialized = true;
        }

        /// <summary>A property by its path ("streaming\enable"); one never set is empty.</summary>
        public string this[string name]
        {
            get { lock (_properties) return _properties.TryGetValue(name, out var value) ? value : ""; }
            set
            {
                string old;
                lock (_properties)
                {
                    old = this[name];
                    _properties[name] = value;
                }
                if (old != value && (name == @"streaming\enable" || name == @"recording\enable"))
                    ReportOutputChanged(name.StartsWith("streaming"), value == "1");
            }
        }

        /// <summary>
        /// Calls the registered callback, from a thread of its own, with the events of an output
        /// that starts or stops: a stream is started and published at once, a recording started;
        /// once neither runs, both are reported stopped.
        /// </summary>
        private void ReportOutputChanged(bool streaming, bool enabled)
        {
            var callback = get_Object("callback") as IXSplitGameCasterCB;
            if (callback == null)
                return;
            string[] events;
            if (enabled)
                events = streaming ? new[] { "strmstarting", "strmstarted", "strmconnected", "strmpublished" } : new[] { "recstarted" };
            else
                events = this[@"streaming\enable"] == "1" || this[@"recording\enable"] == "1" ? new string[0] : new[] { "recstrmstopped" };
            System.Threading.Tasks.Task.Run(() =>
            {
                foreach (var name in events)
                    callback.OnStreamEvent(name, name, "");
            });
        }

        public object get_Object(string name)
        {
            lock (_objects)
                return _objects.TryGetValue(name, out var value) ? value : null;
        }

        public void set_Object(string name, object value)
        {
            lock (_objects)
                _objects[name] = value;
        }
    }

    /// <summary>Lists the game sources of a process.</summary>
    public class XSplitGameSourceEnum
    {
        public string UniqueID { get; set; }

        public uint LastPid { get; private set; }

        public void EnumUpdate(uint pid)
        {
            LastPid = pid;
        }
    }

    /// <summary>Connects to a game's picture; with no game to hook here, no frame comes.</summary>
    public class XSplitGameSourceWebOverlay
    {
        public IXSplitGameSourceWebOverlayCustom Receiver { get; private set; }

        public void ChannelConnect(string name, uint pid, ulong handle, int mode, int width, int height, IXSplitGameSourceWebOverlayCustom receiver, string uniqueId)
        {
            Receiver = receiver;
        }
    }

    /// <summary>The 32-bit game source's native switch for the custom hook.</summary>
    public static class XSplitGameSource32Wrapper
    {
        public static bool CustomHookEnabled { get; private set; }

        public static void XSplitGameSource_EnableCustomHook(bool enable)
        {
            CustomHookEnabled = enable;
        }
    }
}
