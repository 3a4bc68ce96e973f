using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Ixtelin.VR;
using Ixtelin.VR.Commons;
using Stubs;
using Xunit;

namespace Tests
{
    public class VRTests
    {
        const string Server = "http://localhost:18088";

        static VRClient Client(string user = "player@example.com") => new VRClient(Server, "v1", "42", user, "token");

        [Fact]
        public void Products_AreSearchedPagedAndRead()
        {
            using (new VRServer(Server + "/"))
            using (var client = Client())
            {
                client.InitializeAsync().Wait();
                var page = client.GetProductsAsync(1, 1, "space", ProductGroups.All, new[] { ProductCategories.All },
                    new Dictionary<int, IEnumerable<int>>(), ProductOrders.AToZ, new[] { ProductPlatforms.Windows }, new[] { ProductGenres.All }).Result;
                Assert.Equal(2, page.Total);
                Assert.Equal("Space Puzzle", page.Products.Single().Name);

                var product = client.GetProductAsync(1).Result;
                Assert.Equal(1610612736L, product.Size);
                Assert.Equal("Action/Simulation", string.Join("/", product.Genres));
                Assert.Equal(new[] { "Museum Walk" }, client.GetProductSpellingSuggestionAsync(5, "mu").Result);
            }
        }

        [Fact]
        public void PostedReviewAndComment_AreListed()
        {
            using (new VRServer(Server + "/"))
            using (var client = Client())
            {
                client.InitializeAsync().Wait();
                client.PostReviewAsync(2, "Calm.", 3).Wait();
                var review = client.GetReviewsAsync(0, 10, 2).Result.Reviews.Single();
                Assert.Equal("Calm.", review.Content);
                client.PostCommentAsync(review.ID, "Agreed.").Wait();
                Assert.Equal("Agreed.", client.GetCommentsAsync(0, 10, review.ID).Result.Comments.Single().Content);
                Assert.Equal(1, client.GetUserReviewAsync(2).Result.CommentsCount);
                // longer than one escaping piece, with an emoji across the pieces' border
                var longComment = new string('a', 32765) + "\U0001F600!";
                client.PostCommentAsync(review.ID, longComment).Wait();
                Assert.Contains(client.GetCommentsAsync(0, 10, review.ID).Result.Comments, c => c.Content == longComment);
                Assert.Equal(3, client.GetProductAsync(2).Result.Rating.Score);
            }
        }

        [Fact]
        public void UserDevices_AreAddedAndDeleted()
        {
            using (new VRServer(Server + "/"))
            using (var client = Client())
            {
                client.InitializeAsync().Wait();
                Assert.Equal(new[] { "Headset", "Controller" }, client.GetDeviceTypesAsync().Result.DeviceTypes.Select(t => t.Name));
                Assert.Equal(new[] { "Vive", "Rift" }, client.GetDevicesAsync(new[] { 1 }, 0, 10, "").Result.Devices.Select(d => d.Name));
                client.PostUserDeviceAsync(3).Wait();
                client.PostUserDeviceAsync(2).Wait();
                client.DeleteUserDeviceAsync(3).Wait();
                Assert.Equal(new[] { "Vive Controller" }, client.GetUserDevicesAsync(0, 10, "").Result.Devices.Select(d => d.Name));
            }
        }

        [Fact]
        public void Feedback_ReachesTheServer()
        {
            using (var server = new VRServer(Server + "/"))
            using (var client = Client())
            {
                client.InitializeAsync().Wait();
                client.PostDeviceFeedbackAsync("Pimax", "https://example.com/pimax", "Please add it").Wait();
                client.PostProductFeedbackAsync("Beat Box", "https://example.com/beatbox", "Would like this").Wait();
                Assert.Equal(new[] { "device_feedback Pimax", "product_feedback Beat Box" }, server.Feedback.Select(f => f["kind"] + " " + f["name"]));
            }
        }

        [Fact]
        public void ErrorReply_BecomesStatusException()
        {
            using (new VRServer(Server + "/"))
            using (var client = Client())
            {
                client.InitializeAsync().Wait();
                var e = Assert.IsType<StatusException>(Assert.Throws<AggregateException>(() => client.GetProductAsync(99).Wait()).InnerException);
                Assert.Equal(HttpStatusCode.NotFound, e.StatusCode);
                Assert.Equal("Product 99 not found", e.Description);
            }
        }

        [Fact]
        public void UnmappedEnum_Throws()
        {
            Assert.Throws<EnumMappingItemNotFoundException>(() => EnumMapping.EnumToString((ProductOrders)99));
        }
    }
}
