// Example: runs each job of the VR store client against the server given as the argument
// (the stand-in stubs/VRServer on this machine) and prints what came back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixtelin.VR;
using Ixtelin.VR.Commons;

namespace VRExample
{
    static class Program
    {
        static void Main(string[] args)
        {
            using (var client = new VRClient(args.Length > 0 ? args[0] : "http://localhost:8088", "v1", "42", "player@example.com", "example-token"))
            {
                Run(client).Wait();
            }
        }

        static async Task Run(VRClient client)
        {
            await client.InitializeAsync();
            Console.WriteLine("server time: " + VRClient.GetServerTime());
            foreach (var region in await client.GetRegionsAsync())
                Console.WriteLine($"region {region.Name}: {region.Status}, {string.Join(" ", region.SupportedCountries)}");
            foreach (var rate in await client.GetExchangeRatesAsync())
                Console.WriteLine($"1 {rate.Currency} = " + string.Join(", ", rate.Exchanges.Select(e => $"{e.Rate} {e.Currency}")));

            var page = await client.GetProductsAsync(0, 10, "space", ProductGroups.All, new[] { ProductCategories.All },
                new Dictionary<int, IEnumerable<int>> { { 1, new[] { 1 } } }, ProductOrders.AToZ, new[] { ProductPlatforms.Windows }, new[] { ProductGenres.All });
            Console.WriteLine($"products for 'space' on a Vive: {page.Total}: " + string.Join(", ", page.Products.Select(p => p.Name)));
            var product = await client.GetProductAsync(1);
            Console.WriteLine($"product 1: {product.Name}, {product.Size} bytes, {product.Sale.Price} {product.Sale.Currency}, {string.Join("/", product.Genres)}");
            Console.WriteLine("suggestions for 'mu': " + string.Join(", ", await client.GetProductSpellingSuggestionAsync(5, "mu")));
            await client.DownloadProductAsync(1);
            Console.WriteLine("download of product 1 counted");

            await client.PostReviewAsync(1, "Great fun in the asteroids.", 4.5);
            var reviews = await client.GetReviewsAsync(0, 10, 1);
            foreach (var review in reviews.Reviews)
                Console.WriteLine($"review {review.ID} by {review.User.NickName}: \"{review.Content}\" ({review.RatingScore})");
            var own = await client.GetUserReviewAsync(1);
            await client.ApproveReviewAsync(own.ID, ApprovalStatuses.Approval);
            await client.ReportReviewAsync(own.ID, ReportStatuses.Reported);
            await client.PostCommentAsync(own.ID, "Agreed.");
            own = await client.GetUserReviewAsync(1);
            Console.WriteLine($"own review: {own.ApprovalsCount} approval(s), my vote {own.Approval}, {own.Report}, {own.CommentsCount} comment(s)");
            foreach (var comment in (await client.GetCommentsAsync(0, 10, own.ID)).Comments)
                Console.WriteLine($"comment by {comment.User.NickName}: {comment.Content}");
            Console.WriteLine($"product 1 rating now: {(await client.GetProductAsync(1)).Rating.Score}");

            Console.WriteLine("device types: " + string.Join(", ", (await client.GetDeviceTypesAsync()).DeviceTypes.Select(t => $"{t.ID} {t.Name}")));
            Console.WriteLine("headsets: " + string.Join(", ", (await client.GetDevicesAsync(new[] { 1 }, 0, 10, "")).Devices.Select(d => d.Name)));
            Console.WriteLine("device suggestions for 'vi': " + string.Join(", ", await client.GetDeviceSpellingSuggestionAsync(null, 5, "vi")));
            await client.PostUserDeviceAsync(1);
            await client.PostUserDeviceAsync(2);
            await client.DeleteUserDeviceAsync(1);
            Console.WriteLine("my devices: " + string.Join(", ", (await client.GetUserDevicesAsync(0, 10, "")).Devices.Select(d => d.Name)));

            await client.PostDeviceFeedbackAsync("Pimax", "https://example.com/pimax", "Please add it");
            await client.PostProductFeedbackAsync("Beat Box", "https://example.com/beatbox", "Would like this");
            Console.WriteLine("feedback sent");
            try
            {
                await client.GetProductAsync(99);
            }
            catch (StatusException e)
            {
                Console.WriteLine("product 99: " + e.Message);
            }
        }
    }
}
