using System;
using System.Threading;
using GarneVel;
using Newtonsoft.Json.Linq;
using RestrictionsChannel;
using RestrictionsChannel.Commons;
using RestrictionsChannel.RemoteControls;
using Stubs;
using Xunit;

namespace Tests
{
    public class ChannelTests
    {
        const string TVServerUrl = "http://localhost:18089";
        const string ControlServerUrl = "http://localhost:18090";

        [Fact]
        public void CreateStream_ReturnsTheCreatedStream()
        {
            using (var server = new TVServer(TVServerUrl + "/"))
            {
                var result = new IxtelinTVService("token", TVServerUrl, "client").CreateStream("Raid", "rpg", "Guild night").Result;
                Assert.Equal(System.Net.HttpStatusCode.Created, result.Result);
                Assert.Equal("1", result.Data.streaming_id);
                Assert.Equal("rtsp", result.Data.protocl);
                Assert.Equal("Raid", server.Streams[0]["streaming_title"]);
                new IxtelinTVService("token", TVServerUrl, "client").CreateStream("Rock & Roll", "rpg+mmo", "Guild night").Wait();
                Assert.Equal("Rock & Roll/rpg+mmo", server.Streams[1]["streaming_title"] + "/" + server.Streams[1]["tag"]);
            }
        }

        [Fact]
        public void CreateStream_ReportsServerErrors()
        {
            using (new TVServer(TVServerUrl + "/"))
            {
                var refused = new IxtelinTVService("", TVServerUrl, "client").CreateStream("Raid", "rpg", "").Result;
                Assert.Equal(System.Net.HttpStatusCode.Unauthorized, refused.Result);
                Assert.Equal("Unauthorized", refused.StatusMsg);
                var untitled = new IxtelinTVService("token", TVServerUrl, "client").CreateStream("", "rpg", "").Result;
                Assert.Equal(System.Net.HttpStatusCode.Forbidden, untitled.Result);
                Assert.Equal("streaming_title is required", untitled.StatusMsg);
                Assert.Null(untitled.Data);
            }
        }

        [Fact]
        public void UrlHelper_JoinsWithOneSlashAndRefusesEmptySegments()
        {
            Assert.Equal("http://host/api/channel", UrlHelper.Combine("http://host/", "/api", "channel"));
            Assert.Throws<InvalidOperationException>(() => UrlHelper.Combine("http://host", ""));
        }

        [Fact]
        public void MessageBroadcast_RoundTripsAndChecksItsType()
        {
            var json = new MessageBroadcast { MacAddress = "00-11" }.ToJson();
            Assert.Equal("cortex_broadcast", (string)json["msg_type"]);
            Assert.Equal("00-11", MessageBroadcast.FromJson(JObject.Parse(json.ToString())).MacAddress);
            Assert.Throws<Exception>(() => MessageBroadcast.FromJson(new JObject { ["msg_type"] = "other" }));
        }

        [Fact]
        public void RemoteController_WithoutInit_Throws()
        {
            var e = Assert.Throws<AggregateException>(() => new RemoteController().GetChannel("client", "00-11").Wait());
            Assert.IsType<InvalidOperationException>(e.InnerException);
        }

        [Fact]
        public void ProOccupied_FiresForAnotherAddressOnly()
        {
            using (new ControlServer(ControlServerUrl + "/"))
            {
                var client = Guid.NewGuid().ToString("N");
                int firstCount = 0, secondCount = 0;
                var occupied = new ManualResetEvent(false);
                var first = new ProMonitor();
                first.Init(ControlServerUrl, "u1", "token", client, "00-11");
                first.ProOccupiedEvent += (s, e) => { firstCount++; occupied.Set(); };
                var second = new ProMonitor();
                second.Init(ControlServerUrl, "u2", "token", client, "22-33");
                second.ProOccupiedEvent += (s, e) => secondCount++;

                first.UsePro().Wait();
                Thread.Sleep(500);
                Assert.Equal(0, firstCount);
                second.UsePro().Wait();
                Assert.True(occupied.WaitOne(5000));
                Thread.Sleep(500);
                Assert.Equal(1, firstCount);
                Assert.Equal(0, secondCount);
                first.UnusePro().Wait();
                second.UnusePro().Wait();
            }
        }
    }
}
