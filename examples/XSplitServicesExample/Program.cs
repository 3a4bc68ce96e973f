// Example: does the XSplit host's part for the Twitch and Azubu services plug-ins. It fills a
// storage with each method's parameters, calls the method through the plug-in's XSplitService,
// and prints the results storage; then two chats (the streamer and a viewer) meet in the
// streamer's channel on the IRC stand-in and the viewer prints the streamer's message.
// App.config points the plug-ins at the web API stand-ins on this machine.
using System;
using System.Linq;
using System.Threading;
using XSplitServicesFrameworkLib;

namespace XSplitServicesExample
{
    static class Program
    {
        private const string ClientId = "app-client", ClientSecret = "app-secret";

        static XSplitServicesStorage Call(IXSplitServicesPrivateInstance service, string serviceName, string method, params string[] parameters)
        {
            var pParams = new XSplitServicesStorage();
            for (var i = 0; i + 1 < parameters.Length; i += 2)
                pParams[parameters[i]] = parameters[i + 1];
            var pResults = new XSplitServicesStorage();
            service.CallServiceMethod(serviceName, method, pParams, pResults, 0);
            Console.WriteLine(serviceName + "." + method + ":");
            foreach (var value in pResults.Values.Where(v => v.Key != "responseHeader" && v.Key != "responseContent"))
                Console.WriteLine("  " + value.Key + " = " + value.Value);
            return pResults;
        }

        class ChatPrinter : IXSplitServicesChatCallback
        {
            public readonly string Who;
            public readonly ManualResetEvent Joined = new ManualResetEvent(false), Received = new ManualResetEvent(false);

            public ChatPrinter(string who)
            {
                Who = who;
            }

            public void OnCommEvent(string Event, string Data, string Sender, string Target)
            {
                Console.WriteLine("  [" + Who + "] " + Event + " " + Data + " from " + Sender + " in " + Target);
                if (Event == "join" && Sender == Who)
                    Joined.Set();
                if (Event == "message")
                    Received.Set();
            }

            public void OnConnEvent(string Event, string Code, string Description)
            {
                Console.WriteLine("  [" + Who + "] " + Event + " " + Code + " " + Description);
            }

            public void OnRawCommEvent(string Data)
            {
            }
        }

        static IXSplitServicesQuery Chat(IXSplitServicesPrivateInstance twitch, ChatPrinter printer, string secretName, string secret, string ircPort)
        {
            var pParams = new XSplitServicesStorage();
            pParams["username"] = printer.Who;
            pParams[secretName] = secret;
            pParams["channel"] = "streamer";
            pParams["address"] = "localhost";
            pParams["port"] = ircPort;
            pParams.Interface["callback"] = printer;
            var pResults = new XSplitServicesStorage();
            twitch.CallServiceMethod("Twitch", "InitChat", pParams, pResults, 0);
            printer.Joined.WaitOne(5000);
            return (IXSplitServicesQuery)pResults.Interface["chat"];
        }

        static void Main(string[] args)
        {
            var ircPort = args.Length > 0 ? args[0] : "6667";
            var twitch = new Twitch.XSplitService();
            Call(twitch, "Twitch", "GetOAuthUri", "client_id", ClientId, "redirect_uri", "http://localhost/done");
            var token = Call(twitch, "Twitch", "GetOAuthInfo2", "client_id", ClientId, "client_secret", ClientSecret,
                "username", "streamer", "password", "secret")["access_token"];
            Call(twitch, "Twitch", "GetOAuthInfo", "client_id", ClientId, "client_secret", ClientSecret,
                "code", "auth-code-1001", "redirect_uri", "http://localhost/done");
            Call(twitch, "Twitch", "GetIngestList", "client_id", ClientId);
            Call(twitch, "Twitch", "GetBestIngest", "client_id", ClientId, "count", "2", "duration", "1000");
            Call(twitch, "Twitch", "UpdateChannel", "client_id", ClientId, "access_token", token, "channel_name", "streamer",
                "status", "Friday raid", "game", "World of Warcraft");
            Call(twitch, "Twitch", "GetChannel", "client_id", ClientId, "access_token", token);
            Call(twitch, "Twitch", "GetViewerCount", "client_id", ClientId, "channel_name", "streamer");
            Call(twitch, "Twitch", "StartCommercial", "client_id", ClientId, "access_token", token, "channel_name", "streamer", "length", "60");
            Call(twitch, "Twitch", "GetFollowers", "client_id", ClientId, "channel_name", "streamer", "direction", "desc");
            Call(twitch, "Twitch", "GetSubscribers", "client_id", ClientId, "access_token", token, "channel_name", "streamer");
            Call(twitch, "Twitch", "GetRoomMemberships", "access_token", token);
            Call(new Azubu.XSplitService(), "Azubu", "GetStreamInfo", "key", "key-1001");

            Console.WriteLine("Twitch.InitChat:");
            var viewer = new ChatPrinter("fan1");
            var viewerChat = Chat(twitch, viewer, "password", "fan1pass", ircPort);
            var streamerChat = Chat(twitch, new ChatPrinter("streamer"), "access_token", token, ircPort);
            streamerChat.SendCommEvent("message", "Hello chat, raid starts now", "");
            viewer.Received.WaitOne(5000);
            streamerChat.SendCommEvent("quit", "bye", "");
            viewerChat.SendCommEvent("quit", "bye", "");
        }
    }
}
