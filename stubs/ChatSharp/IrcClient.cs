// Stand-in for the ChatSharp IRC client library, with only the members the Twitch chat uses. It
// speaks IRC over TCP: registers with PASS, NICK and USER, answers PING, and raises an event for
// each line and for welcome (001), NAMES (353), JOIN, PART, QUIT, KICK, MODE and PRIVMSG.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using ChatSharp.Events;

namespace ChatSharp
{
    public class IrcUser
    {
        public IrcUser(string nick, string user, string password = null)
        {
            Nick = nick;
            User = user;
            Password = password;
        }

        public string Nick { get; private set; }

        public string User { get; private set; }

        public string Password { get; private set; }
    }

    public class IrcChannel
    {
        public IrcChannel(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class ChannelCollection
    {
        private readonly IrcClient _client;
        internal readonly List<string> Joined = new List<string>();

        internal ChannelCollection(IrcClient client)
        {
            _client = client;
        }

        public void Join(string name)
        {
            _client.JoinChannel(name);
        }
    }

    public class PrivateMessage
    {
        public IrcUser User { get; internal set; }

        public string Message { get; internal set; }

        /// <summary>The channel for a channel message, else the sender's nick.</summary>
        public string Source { get; internal set; }
    }

    public class IrcClient
    {
        private readonly IrcUser _user;
        private TcpClient _tcp;
        private StreamWriter _writer;
        private volatile bool _quit;

        public IrcClient(string serverAddress, IrcUser user, bool useSSL = false)
        {
            ServerAddress = serverAddress;
            _user = user;
            Channels = new ChannelCollection(this);
        }

        /// <summary>host:port</summary>
        public string ServerAddress { get; set; }

        public ChannelCollection Channels { get; private set; }

        public event EventHandler<EventArgs> ConnectionComplete;
        public event EventHandler<SocketErrorEventArgs> NetworkError;
        public event EventHandler<RawMessageEventArgs> RawMessageReceived;
        public event EventHandler<ChannelUserEventArgs> UserListPart;
        public event EventHandler<ChannelUserEventArgs> UserJoinedChannel;
        public event EventHandler<ChannelUserEventArgs> UserPartedChannel;
        public event EventHandler<ChannelUserEventArgs> UserQuit;
        public event EventHandler<KickEventArgs> UserKicked;
        public event EventHandler<ModeChangeEventArgs> ModeChanged;
        public event EventHandler<PrivateMessageEventArgs> ChannelMessageReceived;
        public event EventHandler<PrivateMessageEventArgs> UserMessageReceived;

        /// <summary>Connects in the background; a failure is raised as NetworkError.</summary>
        public void ConnectAsync()
        {
            var parts = ServerAddress.Split(':');
            _tcp = new TcpClient();
            _tcp.ConnectAsync(parts[0], int.Parse(parts[1])).ContinueWith(connect =>
            {
                try
                {
                    connect.Wait();
                    var stream = _tcp.GetStream();
                    _writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true };
                    if (!string.IsNullOrEmpty(_user.Password))
                        SendRawMessage("PASS {0}", _user.Password);
                    SendRawMessage("NICK {0}", _user.Nick);
                    SendRawMessage("USER {0} 0 * :{0}", _user.User);
                    var reader = new StreamReader(stream, Encoding.UTF8);
                    string line;
                    while ((line = reader.ReadLine()) != null)
                        Handle(line);
                }
                catch (Exception ex) when (!_quit)
                {
                    var socketError = (ex.GetBaseException() as SocketException)?.SocketErrorCode ?? SocketError.ConnectionReset;
                    NetworkError?.Invoke(this, new SocketErrorEventArgs { SocketError = socketError });
                }
            });
        }

        public void SendRawMessage(string message, params object[] format)
        {
            lock (this)
                _writer.WriteLine(format.Length == 0 ? message : string.Format(message, format));
        }

        public void SendMessage(string message, params string[] destinations)
        {
            SendRawMessage("PRIVMSG {0} :{1}", string.Join(",", destinations), message);
        }

        public void JoinChannel(string channel)
        {
            SendRawMessage("JOIN {0}", channel);
        }

        public void PartChannel(string channel)
        {
            SendRawMessage("PART {0}", channel);
        }

        public void Quit(string reason)
        {
            _quit = true;
            SendRawMessage("QUIT :{0}", reason ?? "");
            _tcp.Close();
        }

        private void Handle(string line)
        {
            RawMessageReceived?.Invoke(this, new RawMessageEventArgs { Message = line });
            var prefix = "";
            if (line.StartsWith(":"))
            {
                prefix = line.Substring(1, line.IndexOf(' ') - 1);
                line = line.Substring(line.IndexOf(' ') + 1);
            }
            var trailingAt = line.IndexOf(" :", StringComparison.Ordinal);
            var words = (trailingAt < 0 ? line : line.Substring(0, trailingAt)).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            if (trailingAt >= 0)
                words.Add(line.Substring(trailingAt + 2));
            var command = words[0].ToUpperInvariant();
            var args = words.Skip(1).ToArray();
            var from = new IrcUser(prefix.Split('!')[0], prefix.Contains('!') ? prefix.Split('!')[1].Split('@')[0] : "");
            switch (command)
            {
                case "PING":
                    SendRawMessage("PONG :{0}", args.FirstOrDefault());
                    break;
                case "001":
                    ConnectionComplete?.Invoke(this, EventArgs.Empty);
                    break;
                case "353":
                    UserListPart?.Invoke(this, new ChannelUserEventArgs { Channel = new IrcChannel(args[2]), RawList = args[3] });
                    break;
                case "JOIN":
                    if (from.Nick == _user.Nick)
                        Channels.Joined.Add(args[0]);
                    UserJoinedChannel?.Invoke(this, new ChannelUserEventArgs { Channel = new IrcChannel(args[0]), User = from });
                    break;
                case "PART":
                    if (from.Nick == _user.Nick)
                        Channels.Joined.Remove(args[0]);
                    UserPartedChannel?.Invoke(this, new ChannelUserEventArgs { Channel = new IrcChannel(args[0]), User = from });
                    break;
                case "QUIT":
                    foreach (var channel in Channels.Joined.ToList())
                        UserQuit?.Invoke(this, new ChannelUserEventArgs { Channel = new IrcChannel(channel), User = from });
                    break;
                case "KICK":
                    UserKicked?.Invoke(this, new KickEventArgs { Channel = new IrcChannel(args[0]), Kicked = new IrcUser(args[1], args[1]), Reason = args.ElementAtOrDefault(2) ?? "" });
                    break;
                case "MODE":
                    ModeChanged?.Invoke(this, new ModeChangeEventArgs { Target = args[0], Change = string.Join(" ", args.Skip(1)), User = from });
                    break;
                case "PRIVMSG":
                    var isChannel = args[0].StartsWith("#");
                    var message = new PrivateMessageEventArgs
                    {
                        PrivateMessage = new PrivateMessage { User = from, Message = args[1], Source = isChannel ? args[0] : from.Nick }
                    };
                    (isChannel ? ChannelMessageReceived : UserMessageReceived)?.Invoke(this, message);
                    break;
            }
        }
    }
}

namespace ChatSharp.Events
{
    public class SocketErrorEventArgs : EventArgs
    {
        public SocketError SocketError { get; internal set; }
    }

    public class RawMessageEventArgs : EventArgs
    {
        public string Message { get; internal set; }
    }

    public class ChannelUserEventArgs : EventArgs
    {
        public IrcChannel Channel { get; internal set; }

        public IrcUser User { get; internal set; }

        /// <summary>For a NAMES reply: the space-separated nicks.</summary>
        public string RawList { get; internal set; }
    }

    public class KickEventArgs : EventArgs
    {
        public IrcChannel Channel { get; internal set; }

        public IrcUser Kicked { get; internal set; }

        public string Reason { get; internal set; }
    }

    public class ModeChangeEventArgs : EventArgs
    {
        public string Target { get; internal set; }

        public string Change { get; internal set; }

        public IrcUser User { get; internal set; }
    }

    public class PrivateMessageEventArgs : EventArgs
    {
        public PrivateMessage PrivateMessage { get; internal set; }
    }
}
