/*
 * Bridges a Twitch IRC chat connection, made through a ChatSharp IrcClient, to an XSplit chat
 * callback. The constructor works out the server address, port and default channel, builds the
 * client, and wires client events to Callback calls that carry an event name, data, nick and
 * channel or target. Start then connects, either once to a given address or by cycling through
 * built-in hosts and ports, while SendCommEvent turns named commands back into IRC traffic.
 * Callback must be set before Start, because Start and the handlers call it directly. The
 * Connecting flag is shared by Start's retry loop and the "quit" command.
 */
using ChatSharp;
using ChatSharp.Events;
using System;
using XSplitServicesFrameworkLib;

namespace Twitch
{
    public class TwitchChat : IXSplitServicesQuery
    {
        /// <summary>
        /// The client's ServerAddress holds "host:port", and Start rewrites it while cycling
        /// through hosts.
        /// </summary>
        private IrcClient client;

        /// <summary>
        /// Connecting keeps Start's loop running. SingleAddress and GroupChat are set only by the
        /// constructor and choose Start's branch. When both are false, Start uses the default host
        /// list.
        /// </summary>
        private bool Connecting;
        private bool SingleAddress;
        private bool GroupChat;

        public IXSplitServicesChatCallback Callback { get; set; }

        public string DefaultChannel { get; set; }

        public TwitchChat(string username, string password, string channel, string address, string port)
        {
            // An empty address selects "irc.twitch.tv" and host cycling. The literal "groupchat"
            // stays as the host text until Start replaces it with a group host. Any other value is
            // used as given and tried once.
            if (address == String.Empty)
            {
                address = "irc.twitch.tv";
            }
            else if (address.Equals("groupchat"))
            {
                GroupChat = true;
            }
            else
            {
                SingleAddress = true;
            }

            if (port == String.Empty)
            {
                port = "6667";
            }

            // Start reads the port back by splitting this string on ':'. For example, an empty
            // address and an empty port give "irc.twitch.tv:6667".
            client = new IrcClient(address + ":" + port, new IrcUser(username, username, password), false);

            // The channel falls back to the username and always gets a '#' prefix, so "bob"
            // becomes "#bob".
            if (channel == String.Empty)
            {
                channel = username;
            }

            if (!channel.StartsWith("#"))
            {
                channel = "#" + channel;
            }

            DefaultChannel = channel;

            // After the connection completes, the handler reports the current address and joins
            // DefaultChannel, unless it has since been set to an empty string.
            client.ConnectionComplete += (s, e) =>
            {
                Callback.OnConnEvent("connect", "connected", client.ServerAddress);

                if (DefaultChannel != String.Empty)
                {
                    client.Channels.Join(DefaultChannel);
                }
            };

            client.NetworkError += (s, e) =>
            {
                Callback.OnConnEvent("socket", "error: " + e.SocketError, client.ServerAddress);
            };

            client.RawMessageReceived += (s, e) =>
            {
                Callback.OnRawCommEvent(e.Message);
            };

            client.UserListPart += (s, e) =>
            {
                // "names" forwards a raw user-list chunk with an empty nick.
                Callback.OnCommEvent("names", e.RawList, "", e.Channel.Name);
            };

            client.UserJoinedChannel += (s, e) =>
            {
                Callback.OnCommEvent("join", "", e.User.Nick, e.Channel.Name);
            };

            client.UserPartedChannel += (s, e) =>
            {
                Callback.OnCommEvent("part", "", e.User.Nick, e.Channel.Name);
            };

            client.UserQuit += (s, e) =>
            {
                Callback.OnCommEvent("quit", "", e.User.Nick, e.Channel.Name);
            };

            client.UserKicked += (s, e) =>
            {
                Callback.OnCommEvent("kick", e.Reason, e.Kicked.Nick, e.Channel.Name);
            };

            client.ModeChanged += (s, e) =>
            {
                Callback.OnCommEvent("mode", e.Change, e.User.Nick, e.Target);
            };

            client.ChannelMessageReceived += (s, e) =>
            {
                Callback.OnCommEvent("message", e.PrivateMessage.Message, e.PrivateMessage.User.Nick, e.PrivateMessage.Source);
            };

            client.UserMessageReceived += (s, e) => 
            {
                // Only messages from nick "jtv" that contain "SPECIALUSER" are forwarded.
                // Splitting on double quotes puts the first quoted text at index 1, sent as the
                // nick, and the text after it at index 2, sent as the data. For example, a "b" c
                // gives nick "b" and data " c".
                if(e.PrivateMessage.User.Nick == "jtv" && e.PrivateMessage.Message.Contains("SPECIALUSER"))
                {
                    var _msg = e.PrivateMessage.Message;
                    var split = _msg.Split('"');

                    Callback.OnCommEvent("specialuser", split[2], split[1], e.PrivateMessage.Source);
                }

            };
        }

        public void Start()
        {
            // An "init" event is reported with the address fixed by the constructor, before any
            // host cycling.
            Callback.OnConnEvent("connect", "init", client.ServerAddress);

            Connecting = true;

            string[] addressArray = { "irc.twitch.tv", "199.9.249.252", "199.9.249.253", "199.9.250.229", "199.9.250.239", "199.9.252.120", "199.9.252.28", "199.9.253.165" };
            string[] groupsArray = { "199.9.232.232", "199.9.248.248" };
            // The first port tried is the one from the constructor, for example "6667", followed
            // by "443" and "80".
            string[] portArray = { client.ServerAddress.Split(':')[1], "443", "80" };

            var i = 0;

            while (Connecting)
            {
                // In single-address mode Connecting is cleared on both success and exception, so
                // the while loop makes exactly one attempt.
                if (SingleAddress)
                {
                    try
                    {
                        client.ConnectAsync();
                        Connecting = false;
                    }
                    catch (Exception e)
                    {
                        Callback.OnConnEvent("connect", "error: " + e.Message, client.ServerAddress);
                        Connecting = false;
                    }
                }
                else
                {
                    // For host index i, each port is tried in order. The first ConnectAsync call
                    // that returns without throwing clears Connecting, which ends both this loop
                    // and the outer one. Each exception is reported with the address that was
                    // tried, and the next port follows.
                    for (var j = 0; j < portArray.Length && Connecting; j++)
                    {
                        try
                        {
                            if (GroupChat)
                            {
                                client.ServerAddress = String.Format("{0}:{1}", groupsArray[i % groupsArray.Length], portArray[j]);
                            }
                            else
                            {
                                client.ServerAddress = String.Format("{0}:{1}", addressArray[i % addressArray.Length], portArray[j]);
                            }

                            client.ConnectAsync();
                            Connecting = false;
                        }
                        catch (Exception e)
                        {
                            Callback.OnConnEvent("connect", "error: " + e.Message, client.ServerAddress);
                        }
                    }
                    // The loop stops once every host has been tried. The default list gives 8
                    // hosts × 3 ports, so up to 24 attempts, and group chat gives 2 × 3, so up to
                    // 6. The modulo keeps i within the array.
                    i++;
                    if (i >= (GroupChat ? groupsArray.Length : addressArray.Length))
                        Connecting = false;
                }
            }
        }

        public void SendCommEvent(string Event, string Data, string Target)
        {
            // An empty Target falls back to DefaultChannel, and a '#' is always prefixed, so every
            // command is aimed at a channel name.
            if (Target == String.Empty)
            {
                Target = DefaultChannel;
            }

            if (!Target.StartsWith("#"))
            {
                Target = "#" + Target;
            }
            
            // Event names not listed below are ignored without any callback.
            switch (Event)
            {
                case "message":
                    client.SendMessage(Data, new String[] { Target });
                    break;
                case "who":
                    client.SendRawMessage("WHO {0}", Target);
                    break;
                case "join":
                    client.JoinChannel(Target);
                    break;
                case "part":
                    client.PartChannel(Target);
                    break;
                // Timeout and ban are sent as chat commands in the target channel, with Data
                // placed after the command word.
                case "timeout":
                    client.SendRawMessage("PRIVMSG {0} :.timeout {1}", Target, Data);
                    break;
                case "ban":
                    client.SendRawMessage("PRIVMSG {0} :.ban {1}", Target, Data);
                    break;
                // Clearing Connecting first stops any further connection attempts from Start's
                // loop. QUIT is then sent with Data as its message.
                case "quit":
                    Connecting = false;
                    client.Quit(Data);
                    break;
            }
        }

        /// <summary>
        /// The line is passed to the client unchanged, with no channel defaulting or prefixing.
        /// </summary>
        public void SendRawCommEvent(string Data)
        {
            client.SendRawMessage(Data);
        }

        public void QueryAsync(string serviceName, string methodName, IXSplitServicesCallback pCB, string Cookie)
        {
            throw new NotImplementedException();
        }

        public XSplitServicesQuery QuerySync(string serviceName, string methodName)
        {
            throw new NotImplementedException();
        }

        public object get_Interface(string Name)
        {
            throw new NotImplementedException();
        }

        public string get_Property(string Name)
        {
            throw new NotImplementedException();
        }

        public int get_Property32(string Name)
        {
            throw new NotImplementedException();
        }

        public long get_Property64(string Name)
        {
            throw new NotImplementedException();
        }

        public uint get_PropertyU32(string Name)
        {
            throw new NotImplementedException();
        }

        public ulong get_PropertyU64(string Name)
        {
            throw new NotImplementedException();
        }

        public void set_Interface(string Name, object Value)
        {
            throw new NotImplementedException();
        }

        public void set_Property(string Name, string Value)
        {
            throw new NotImplementedException();
        }

        public void set_Property32(string Name, int pVal)
        {
            throw new NotImplementedException();
        }

        public void set_Property64(string Name, long pVal)
        {
            throw new NotImplementedException();
        }

        public void set_PropertyU32(string Name, uint pVal)
        {
            throw new NotImplementedException();
        }

        public void set_PropertyU64(string Name, ulong pVal)
        {
            throw new NotImplementedException();
        }
    }
}
