/*
 * Turns game-caster callbacks into .NET events for hotkeys, overlay calls, overlay events,
 * bandwidth usage and stream events. Each callback copies its event to a local and raises it only
 * if someone subscribed. The overlay-call callback is the only one that returns a value: handlers
 * write a reply into the args, and that reply is copied back to the out parameter. Stream events
 * also get a typed EventType that is parsed from the raw event name.
 */
using System;
using XSplitGameCasterLib;

namespace Ixtelin.Component.FPSServiceEx.Models.Native
{
    class XSplitGameCasterCallbackObj : IXSplitGameCasterCB
    {
        public event EventHandler<uint> HotKeyCustom;
        public event EventHandler<OverlayCallCustomEventArgs> OverlayCallCustom;
        public event EventHandler<OverlayEventArgs> OverlayEvent;
        public event EventHandler<string> StreamBandwidthUsage;
        public event EventHandler<StreamEventArgs> StreamEvent;

        public void OnHotKeyCustom(uint HotKey)
        {
            var handler = HotKeyCustom;
            if (handler != null)
                handler(this, HotKey);
        }

        /// <summary>
        /// ret is assigned on every path. It stays null when no handler is attached or no handler
        /// sets Ret. With several handlers, each can overwrite Ret, so the last one to set it wins.
        /// </summary>
        public void OnOverlayCallCustom(string name, string value, out string ret)
        {
            ret = null;
            var handler = OverlayCallCustom;
            if (handler != null)
            {
                var args = new OverlayCallCustomEventArgs(name, value, ret);
                handler(this, args);
                ret = args.Ret;
            }
        }

        public void OnOverlayEvent(string _event, string code, string desc)
        {
            var handler = OverlayEvent;
            if (handler != null)
                handler(this, new OverlayEventArgs(_event, code, desc));
        }

        public void OnStreamBandwidthUsage(string usage)
        {
            var handler = StreamBandwidthUsage;
            if (handler != null)
                handler(this, usage);
        }

        public void OnStreamEvent(string _event, string code, string desc)
        {
            // Every stream event is written to debug output with the local time before any handler
            // runs.
            System.Diagnostics.Debug.WriteLine(string.Format("event: OnStreamEvent {0} {1} {2} {3}", _event, code, desc, DateTime.Now));

            var handler = StreamEvent;
            if (handler != null)
                handler(this, new StreamEventArgs(_event, code, desc));
        }
    }

    class OverlayCallCustomEventArgs : EventArgs
    {
        public OverlayCallCustomEventArgs(string name, string value, string ret)
        {
            Name = name;
            Value = value;
            Ret = ret;
        }


        public string Name { get; private set; }

        public string Value { get; private set; }

        /// <summary>
        /// Only Ret has a public setter, because handlers fill it in as the reply.
        /// </summary>
        public string Ret { get; set; }

    }

    public class OverlayEventArgs : EventArgs
    {
        public OverlayEventArgs(string _event, string code, string desc)
        {
            Event = _event;
            Code = code;
            Desc = desc;
        }

        /// <summary>
        /// The setters are protected so that StreamEventArgs can rewrite Event after the base
        /// constructor runs.
        /// </summary>
        public string Event { get; protected set; }
        public string Code { get; protected set; }
        public string Desc { get; protected set; }
    }

    public class StreamEventArgs : OverlayEventArgs
    {
        /// <summary>
        /// The value argument is stored as Code. Enum.TryParse matches exact member names, so a
        /// name such as diskwritefailure_rec maps directly, and a numeric string also parses. Names
        /// with a prefix fall through to the switch.
        /// </summary>
        public StreamEventArgs(string _event, string value, string desc) : base(_event, value, desc)
        {
            Models.InGame.StreamingEventType type;

            if (Enum.TryParse<Models.InGame.StreamingEventType>(_event, out type))
                EventType = type;
            else
            {
                // The socket write exception and the init exception both map to init_exception.
                // For the two disk-write failures, Event is also rewritten:
                // rtmp:diskwritefailure:rec becomes diskwritefailure_rec, matching a directly
                // parsed name. The connection event keeps its raw Event text.
                switch (_event)
                {
                    case "rtmp:socket write exception:strm:0":
                    case "rtmp:init exception:strm:0":
                        EventType = Models.InGame.StreamingEventType.init_exception;
                        break;
                    case "rtmp:connection:strm:0":
                        EventType = Models.InGame.StreamingEventType.rtmp_connection_strm;
                        break;
                    case "rtmp:diskwritefailure:rec":
                        EventType = Models.InGame.StreamingEventType.diskwritefailure_rec;
                        Event = "diskwritefailure_rec";
                        break;
                    case "rtmp:diskwritefailure:strm":
                        EventType = Models.InGame.StreamingEventType.diskwritefailure_strm;
                        Event = "diskwritefailure_strm";
                        break;
                    default:
                        break;
                }

            }

        }

        /// <summary>
        /// EventType stays null when the name neither parses nor matches a case in the switch.
        /// </summary>
        public Models.InGame.StreamingEventType? EventType { get; set; }
    }
}
