using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using Stubs;
using XSplitServicesFrameworkLib;
using Xunit;

namespace Tests
{
    // App.config points the plug-ins at the stand-ins on ports 18091 (Twitch) and 18092 (Azubu).
    public class XSplitTests
    {
        const string Client = TwitchServer.ClientId, Secret = TwitchServer.ClientSecret;

        static XSplitServicesStorage Call(string method, params string[] parameters)
        {
            var pParams = new XSplitServicesStorage();
            for (var i = 0; i + 1 < parameters.Length; i += 2)
                pParams[parameters[i]] = parameters[i + 1];
            var pResults = new XSplitServicesStorage();
            IXSplitServicesPrivateInstance service = method == "GetStreamInfo" ? (IXSplitServicesPrivateInstance)new Azubu.XSplitService() : new Twitch.XSplitService();
            service.CallServiceMethod(method == "GetStreamInfo" ? "Azubu" : "Twitch", method, pParams, pResults, 0);
            return pResults;
        }

        static string Token()
        {
            return Call("GetOAuthInfo2", "client_id", Client, "client_secret", Secret, "username", "streamer", "password", "secret")["access_token"];
        }

        [Fact]
        public void OAuth_GivesTheUriAndTokensForCodeOrPassword()
        {
            using (new TwitchServer(18091))
            {
                Assert.Contains("client_id=app-client&redirect_uri=http://x/done", Call("GetOAuthUri", "client_id", Client, "redirect_uri", "http://x/done")["uri"]);
                Assert.NotEqual("", Call("GetOAuthInfo", "client_id", Client, "client_secret", Secret, "code", "auth-code-1001", "redirect_uri", "http://x")["access_token"]);
                Assert.NotEqual("", Token());
                Assert.NotEqual("", Call("GetOAuthInfo2", "client_id", Client, "client_secret", Secret, "username", "fan2", "password", "fan2 & pass+1%")["access_token"]);
                var refused = Assert.Throws<TargetInvocationException>(() =>
                    Call("GetOAuthInfo2", "client_id", Client, "client_secret", Secret, "username", "streamer", "password", "wrong"));
                Assert.IsType<System.Net.WebException>(refused.InnerException);
            }
        }

        [Fact]
        public void Ingests_AreListedAndTheReachableOneRanksFirst()
        {
            using (new TwitchServer(18091))
            {
                var list = Call("GetIngestList", "client_id", Client);
                Assert.Equal("2", list["result_count"]);
                Assert.Equal("rtmp://localhost:18091/app/{stream_key}", list["url_template1"]);
                var best = Call("GetBestIngest", "client_id", Client, "count", "2", "duration", "1000");
                Assert.Equal("2", best["result_count"]);
                Assert.Equal("Local", best["name1"]);
                Assert.True(float.Parse(best["average_ping1"]) < float.Parse(best["average_ping2"]));
            }
        }

        [Fact]
        public void Channel_UpdatesReadsViewersAndRunsCommercials()
        {
            using (new TwitchServer(18091))
            {
                var token = Token();
                Call("UpdateChannel", "client_id", Client, "access_token", token, "channel_name", "streamer", "status", "Raid night");
                var channel = Call("GetChannel", "client_id", Client, "access_token", token);
                Assert.Equal("Raid night", channel["status"]);
                Assert.Equal("Dota 2", channel["game"]);
                Call("UpdateChannel", "client_id", Client, "access_token", token, "channel_name", "streamer", "game", "Tom & Jerry +100%");
                Assert.Equal("Tom & Jerry +100%", Call("GetChannel", "client_id", Client, "access_token", token)["game"]);
                Assert.Equal("live_1001_d4c3b2a1", channel["stream_key"]);
                Assert.Equal("42", Call("GetViewerCount", "client_id", Client, "channel_name", "streamer")["viewers"]);
                Assert.Equal("NoContent", Call("StartCommercial", "client_id", Client, "access_token", token, "channel_name", "streamer")["responseCode"]);
                Assert.Throws<TargetInvocationException>(() =>
                    Call("StartCommercial", "client_id", Client, "access_token", token, "channel_name", "streamer", "length", "45"));
            }
        }

        [Fact]
        public void FollowersAndSubscribers_ArePagedAndOwnerOnly()
        {
            using (new TwitchServer(18091))
            {
                var page = Call("GetFollowers", "client_id", Client, "channel_name", "streamer", "limit", "1", "offset", "1");
                Assert.Equal("2", page["_total"]);
                Assert.Equal("fan2", page["followers"]);
                Assert.EndsWith("offset=2", page["_links_next"]);
                Assert.Equal("fan2,fan1", Call("GetFollowers", "client_id", Client, "channel_name", "streamer", "direction", "desc")["followers"]);
                Assert.Equal("fan2", Call("GetSubscribers", "client_id", Client, "access_token", Token(), "channel_name", "streamer")["subscribers"]);
                var fanToken = Call("GetOAuthInfo2", "client_id", Client, "client_secret", Secret, "username", "fan1", "password", "fan1pass")["access_token"];
                Assert.Throws<TargetInvocationException>(() => Call("GetSubscribers", "client_id", Client, "access_token", fanToken, "channel_name", "streamer"));
            }
        }

        [Fact]
        public void RoomMemberships_ListTheUsersRooms()
        {
            using (new TwitchServer(18091))
            {
                var rooms = Call("GetRoomMemberships", "access_token", Token());
                Assert.Equal("1", rooms["result_count"]);
                Assert.Equal("#streamer", rooms["room-irc_channe1"]);
                Assert.Equal("True", rooms["is_owner1"]);
            }
        }

        [Fact]
        public void Azubu_GivesTheStreamOfAKeyAndTheErrorOfAnUnknownOne()
        {
            using (new AzubuServer("http://localhost:18092/"))
            {
                Assert.Equal("raid_night", Call("GetStreamInfo", "key", "key-1001")["stream_name"]);
                var unknown = Call("GetStreamInfo", "key", "key-9");
                Assert.Equal("NotFound", unknown["responseCode"]);
                Assert.Equal("", unknown["stream_name"]);
            }
        }

        [Fact]
        public void MissingParameters_AreRefusedBeforeAnyRequest()
        {
            var results = new XSplitServicesStorage();
            Assert.Equal(GenericErrors.S_INVALIDARG, Twitch.Twitch.GetChannel(new XSplitServicesStorage { ["client_id"] = Client }, results));
            Assert.Equal(HRESULT._E_INVALIDARG, Azubu.Azubu.GetStreamInfo(new XSplitServicesStorage(), results));
            Assert.Empty(results.Values);
        }

        class Listener : IXSplitServicesChatCallback
        {
            public readonly ManualResetEvent Joined = new ManualResetEvent(false), Received = new ManualResetEvent(false);
            public string Message;

            public void OnCommEvent(string Event, string Data, string Sender, string Target)
            {
                if (Event == "join")
                    Joined.Set();
                if (Event == "message")
                {
                    Message = Sender + " in " + Target + ": " + Data;
                    Received.Set();
                }
            }

            public void OnConnEvent(string Event, string Code, string Description)
            {
            }

            public void OnRawCommEvent(string Data)
            {
            }
        }

        static IXSplitServicesQuery Chat(string user, Listener listener)
        {
            var pParams = new XSplitServicesStorage { ["username"] = user, ["password"] = "pass", ["channel"] = "streamer", ["address"] = "localhost", ["port"] = "16667" };
            pParams.Interface["callback"] = listener;
            var pResults = new XSplitServicesStorage();
            Assert.Equal(GenericErrors.S_OK, Twitch.Twitch.InitChat(pParams, pResults));
            Assert.True(listener.Joined.WaitOne(5000));
            return (IXSplitServicesQuery)pResults.Interface["chat"];
        }

        [Fact]
        public void Chat_RelaysAMessageToTheChannel()
        {
            using (new IrcServer(16667))
            {
                var viewer = new Listener();
                var viewerChat = Chat("fan1", viewer);
                var streamerChat = Chat("streamer", new Listener());
                streamerChat.SendCommEvent("message", "hello chat", "");
                Assert.True(viewer.Received.WaitOne(5000));
                Assert.Equal("streamer in #streamer: hello chat", viewer.Message);
                streamerChat.SendCommEvent("quit", "", "");
                viewerChat.SendCommEvent("quit", "", "");
            }
        }
    }
}
