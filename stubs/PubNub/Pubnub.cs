// Stand-in for the PubNub client library (PubNubMessaging.Core), with only the members this product
// calls. Messages go through one file per channel in the temp folder, so every client on this
// machine that has subscribed to a channel (same subscribe key) receives what any client publishes
// there afterwards, in the same process or another one. A message arrives as the JSON array
// [message, timetoken, channel].
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PubNubMessaging.Core
{
    public class PubnubClientError
    {
        public PubnubClientError(string message, string channel)
        {
            Message = message;
            Channel = channel;
        }

        public string Message { get; private set; }

        public string Channel { get; private set; }

        public override string ToString()
        {
            return string.Format("{0} (channel {1})", Message, Channel);
        }
    }

    public class Pubnub
    {
        private const int PollMilliseconds = 100;
        private readonly string _publishKey;
        private readonly string _subscribeKey;
        private readonly Dictionary<string, Timer> _subscriptions = new Dictionary<string, Timer>();

        public Pubnub(string publishKey, string subscribeKey)
        {
            _publishKey = publishKey;
            _subscribeKey = subscribeKey;
        }

        public string AuthenticationKey { get; set; }

        public void Subscribe<T>(string channel, Action<T> userCallback, Action<T> connectCallback, Action<PubnubClientError> errorCallback)
        {
            lock (_subscriptions)
            {
                if (_subscriptions.ContainsKey(channel))
                    return;
                var path = ChannelFile(channel);
                var position = new FileInfo(path).Length;
                var timer = new Timer(_ =>
                {
                    if (!Monitor.TryEnter(path))
                        return;
                    try
                    {
                        position = Deliver(path, position, channel, userCallback);
                    }
                    catch (Exception ex)
                    {
                        errorCallback(new PubnubClientError(ex.Message, channel));
                    }
                    finally
                    {
                        Monitor.Exit(path);
                    }
                }, null, PollMilliseconds, PollMilliseconds);
                _subscriptions.Add(channel, timer);
            }
            connectCallback(Reply<T>(1, "Connected", channel));
        }

        public void Unsubscribe<T>(string channel, Action<T> userCallback, Action<T> connectCallback, Action<T> disconnectCallback, Action<PubnubClientError> errorCallback)
        {
            Timer timer;
            lock (_subscriptions)
            {
                if (!_subscriptions.TryGetValue(channel, out timer))
                    return;
                _subscriptions.Remove(channel);
            }
            timer.Dispose();
            disconnectCallback(Reply<T>(0, "Unsubscribed from " + channel, channel));
        }

        public bool Publish<T>(string channel, object message, Action<T> userCallback, Action<PubnubClientError> errorCallback)
        {
            if (string.IsNullOrEmpty(_publishKey))
                return false;
            var timetoken = DateTime.UtcNow.Ticks.ToString();
            try
            {
                var line = Encoding.UTF8.GetBytes(new JArray(JToken.FromObject(message), timetoken).ToString(Formatting.None) + "\n");
                using (var file = new FileStream(ChannelFile(channel), FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                {
                    file.Write(line, 0, line.Length);
                }
            }
            catch (Exception ex)
            {
                errorCallback(new PubnubClientError(ex.Message, channel));
                return true;
            }
            userCallback(Reply<T>(1, "Sent", timetoken));
            return true;
        }

        private string ChannelFile(string channel)
        {
            var folder = Path.Combine(Path.GetTempPath(), "pubnub-stand-in", Uri.EscapeDataString(_subscribeKey ?? ""));
            Directory.CreateDirectory(folder);
            var path = string.Intern(Path.Combine(folder, Uri.EscapeDataString(channel) + ".log"));
            File.AppendAllText(path, "");
            return path;
        }

        private static long Deliver<T>(string path, long position, string channel, Action<T> userCallback)
        {
            string text;
            using (var file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                file.Position = position;
                text = new StreamReader(file, Encoding.UTF8).ReadToEnd();
            }
            var end = text.LastIndexOf('\n') + 1;
            foreach (var line in text.Substring(0, end).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var published = JArray.Parse(line);
                published.Add(channel);
                userCallback((T)(object)published.ToString(Formatting.None));
            }
            return position + Encoding.UTF8.GetByteCount(text.Substring(0, end));
        }

        private static T Reply<T>(int code, string text, string detail)
        {
            return (T)(object)new JArray(code, text, detail).ToString(Formatting.None);
        }
    }
}
