// Stand-in for the XSplit media COM library (VHMediaCOMLib), with only the ping tester the services
// plug-ins use. It "pings" an address by timing TCP connects to its host and port (1935 when the
// address names none, as for rtmp), every interval milliseconds until stopped or count pings
// (0: no limit); a connect that does not finish within a second counts as a timeout.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Sockets;
using System.Threading;

namespace VHMediaCOMLib
{
    public class XSplitPingTester
    {
        private const int TimeoutMilliseconds = 1000;
        private readonly Dictionary<string, Pings> _tests = new Dictionary<string, Pings>();

        private class Pings
        {
            public volatile bool Stopped;
            public uint Interval, Success, Fail, Timeout;
            public readonly List<float> Times = new List<float>();
        }

        public void Start(string id, string address, uint interval, uint count)
        {
            var uri = new Uri(address);
            var port = uri.IsDefaultPort || uri.Port < 0 ? 1935 : uri.Port;
            var pings = new Pings { Interval = interval };
            lock (_tests)
                _tests[id] = pings;
            new Thread(() =>
            {
                for (uint n = 0; !pings.Stopped && (count == 0 || n < count); n++)
                {
                    Ping(pings, uri.Host, port);
                    Thread.Sleep((int)interval);
                }
            }) { IsBackground = true }.Start();
        }

        private static void Ping(Pings pings, string host, int port)
        {
            var watch = Stopwatch.StartNew();
            using (var client = new TcpClient())
            {
                try
                {
                    var done = client.ConnectAsync(host, port).Wait(TimeoutMilliseconds);
                    lock (pings)
                    {
                        if (!done)
                            pings.Timeout++;
                        else
                        {
                            pings.Success++;
                            pings.Times.Add((float)watch.Elapsed.TotalMilliseconds);
                        }
                    }
                }
                catch (Exception)
                {
                    lock (pings)
                        pings.Fail++;
                }
            }
        }

        /// <summary>Average and jitter (mean distance from the average) are over the answered pings;
        /// with none answered the average is float.MaxValue, so such an address sorts last.</summary>
        public void GetStats(string id, out uint count, out uint success, out uint fail, out uint timeout, out uint interval,
            out uint timeMax, out uint timeMin, out float average, out float jitter)
        {
            Pings pings;
            lock (_tests)
                pings = _tests[id];
            lock (pings)
            {
                success = pings.Success;
                fail = pings.Fail;
                timeout = pings.Timeout;
                count = success + fail + timeout;
                interval = pings.Interval;
                var times = pings.Times;
                timeMax = times.Count == 0 ? 0 : (uint)Math.Ceiling(times.Max());
                timeMin = times.Count == 0 ? 0 : (uint)times.Min();
                var mean = times.Count == 0 ? float.MaxValue : times.Average();
                average = mean;
                jitter = times.Count == 0 ? 0 : times.Average(t => Math.Abs(t - mean));
            }
        }

        public void Stop(string id)
        {
            lock (_tests)
            {
                Pings pings;
                if (_tests.TryGetValue(id, out pings))
                    pings.Stopped = true;
                _tests.Remove(id);
            }
        }
    }
}

namespace VHMediaCOMLib
{
    /// <summary>Unlocks the media library for a licensee.</summary>
    public interface IVHFilterUnlock
    {
        void special_unlock(string name, string key);
    }

    /// <summary>
    ///     The stand-in has no locked features: it keeps the licensee name and key it was given and
    ///     grants nothing.
    /// </summary>
    public class VHCOMMediaLibUnlock : IVHFilterUnlock
    {
        public string Name { get; private set; }

        public string Key { get; private set; }

        public void special_unlock(string name, string key)
        {
            Name = name;
            Key = key;
        }
    }

    /// <summary>A frame of a game's picture, as the game source hands it over.</summary>
    public interface IXSplitGameSourceWebOverlayFrame
    {
        void GetSize(out uint width, out uint height);

        ulong GetTimestamp();

        System.IntPtr GetData();
    }

    /// <summary>Receives the frames of a game source channel.</summary>
    public interface IXSplitGameSourceWebOverlayCustom
    {
        void OnFrame(IXSplitGameSourceWebOverlayFrame frame);
    }
}
