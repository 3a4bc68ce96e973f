// Stand-in for a chat IRC server, for the Twitch chat: a small plain-text IRC server on TCP. It
// welcomes a client once it has sent NICK and USER (001), joins and parts channels telling their
// members (JOIN with the NAMES list 353/366, PART), relays PRIVMSG to a channel's other members or
// to a nick, answers PING, WHO (315) and QUIT, and 421 for any other command.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs
{
    public class IrcServer : IDisposable
    {
        private class Client
        {
            public string Nick, User;
            public StreamWriter Writer;
            public readonly List<string> Channels = new List<string>();

            public string Prefix
            {
                get { return Nick + "!" + User + "@localhost"; }
            }
        }

        private readonly TcpListener _listener;
        private readonly List<Client> _clients = new List<Client>();

        public IrcServer(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 6667;
            using (new IrcServer(port))
            {
                Console.WriteLine("IRC server stand-in on localhost:" + port + "; Ctrl+C stops it.");
                Thread.Sleep(Timeout.Infinite);
            }
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    var tcp = _listener.AcceptTcpClient();
                    new Thread(() => Serve(tcp)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
                // stopped
            }
        }

        private void Serve(TcpClient tcp)
        {
            var stream = tcp.GetStream();
            var client = new Client { Writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true } };
            lock (_clients)
                _clients.Add(client);
            try
            {
                var reader = new StreamReader(stream, Encoding.UTF8);
                string line;
                while ((line = reader.ReadLine()) != null && Handle(client, line))
                {
                }
            }
            catch (IOException)
            {
                // the client went away
            }
            lock (_clients)
                _clients.Remove(client);
            tcp.Close();
        }

        /// <summary>Handles one line; false once the client quits.</summary>
        private bool Handle(Client client, string line)
        {
            var trailingAt = line.IndexOf(" :", StringComparison.Ordinal);
            var words = (trailingAt < 0 ? line : line.Substring(0, trailingAt)).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            if (words.Count == 0)
                return true;
            if (trailingAt >= 0)
                words.Add(line.Substring(trailingAt + 2));
            var command = words[0].ToUpperInvariant();
            var target = words.ElementAtOrDefault(1) ?? "";
            lock (_clients)
            {
                switch (command)
                {
                    case "PASS":
                        break;
                    case "NICK":
                    case "USER":
                        var welcome = client.Nick == null || client.User == null;
                        if (command == "NICK")
                            client.Nick = target;
                        else
                            client.User = target;
                        if (welcome && client.Nick != null && client.User != null)
                            Send(client, "001 {0} :Welcome, {0}", client.Nick);
                        break;
                    case "PING":
                        Send(client, "PONG localhost :{0}", target);
                        break;
                    case "JOIN":
                        foreach (var channel in target.Split(',').Where(c => !client.Channels.Contains(c)))
                        {
                            client.Channels.Add(channel);
                            ToChannel(channel, null, ":{0} JOIN {1}", client.Prefix, channel);
                            Send(client, "353 {0} = {1} :{2}", client.Nick, channel, string.Join(" ", Members(channel, null).Select(c => c.Nick)));
                            Send(client, "366 {0} {1} :End of /NAMES list", client.Nick, channel);
                        }
                        break;
                    case "PART":
                        foreach (var channel in target.Split(',').Where(client.Channels.Contains))
                        {
                            ToChannel(channel, null, ":{0} PART {1}", client.Prefix, channel);
                            client.Channels.Remove(channel);
                        }
                        break;
                    case "PRIVMSG":
                        foreach (var to in target.Split(','))
                        {
                            var text = words.ElementAtOrDefault(2) ?? "";
                            if (to.StartsWith("#"))
                                ToChannel(to, client, ":{0} PRIVMSG {1} :{2}", client.Prefix, to, text);
                            else
                                foreach (var other in _clients.Where(c => c.Nick == to))
                                    other.Writer.WriteLine(":{0} PRIVMSG {1} :{2}", client.Prefix, to, text);
                        }
                        break;
                    case "WHO":
                        Send(client, "315 {0} {1} :End of /WHO list", client.Nick, target);
                        break;
                    case "QUIT":
                        foreach (var other in _clients.Where(c => c != client && c.Channels.Intersect(client.Channels).Any()))
                            other.Writer.WriteLine(":{0} QUIT :{1}", client.Prefix, words.ElementAtOrDefault(1) ?? "");
                        return false;
                    default:
                        Send(client, "421 {0} {1} :Unknown command", client.Nick ?? "*", command);
                        break;
                }
            }
            return true;
        }

        private IEnumerable<Client> Members(string channel, Client except)
        {
            return _clients.Where(c => c != except && c.Channels.Contains(channel)).ToList();
        }

        private void ToChannel(string channel, Client except, string format, params object[] values)
        {
            foreach (var member in Members(channel, except))
                member.Writer.WriteLine(format, values);
        }

        private static void Send(Client client, string format, params object[] values)
        {
            client.Writer.WriteLine(":localhost " + format, values);
        }

        public void Dispose()
        {
            _listener.Stop();
        }
    }
}
