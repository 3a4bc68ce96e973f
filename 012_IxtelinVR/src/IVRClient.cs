/*
 * Declares the asynchronous contract for a client that reads regions, exchange rates, products,
 * reviews, comments and devices, and posts reviews, comments, user devices and feedback. List
 * calls take an offset and a count to page through results, and several also take a key string.
 * The interface extends IDisposable, so a caller should dispose the client once its calls have
 * finished.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ixtelin.VR
{
    public interface IVRClient : IDisposable
    {
        Task<List<Region>> GetRegionsAsync();
        Task<List<ExchangeRate>> GetExchangeRatesAsync();
        /// <summary>
        /// The product query combines paging with one group, one order and several filter sets,
        /// whose enum types come from Enum.cs.
        /// </summary>
        Task<ProductsPage> GetProductsAsync(int offset, int count, string key, 
            ProductGroups group, IEnumerable<ProductCategories> categories, IDictionary<int, IEnumerable<int>> devices,
            ProductOrders order, IEnumerable<ProductPlatforms> platforms, IEnumerable<ProductGenres> genres);
        Task<Product> GetProductAsync(int id);
        Task<List<string>> GetProductSpellingSuggestionAsync(int count, string key);
        Task DownloadProductAsync(int id);
        Task<ReviewsPage> GetReviewsAsync(int offset, int count, int gameId);
        Task PostReviewAsync(int gameId, string content, double ratingScore);
        Task ReportReviewAsync(int reviewId, ReportStatuses flag);
        Task ApproveReviewAsync(int reviewId, ApprovalStatuses flag);
        Task<Review> GetUserReviewAsync(int gameId);
        Task<CommentsPage> GetCommentsAsync(int offset, int count, int reviewId);
        Task PostCommentAsync(int reviewId, string content);
        Task<DeviceTypesPage> GetDeviceTypesAsync();
        Task<DevicesPage> GetDevicesAsync(IEnumerable<int> deviceTypes, int offset, int count, string key);
        Task<List<string>> GetDeviceSpellingSuggestionAsync(IEnumerable<int> deviceTypes, int count, string key);
        Task<DevicesPage> GetUserDevicesAsync(int offset, int count, string key);
        Task PostUserDeviceAsync(int deviceId);
        Task DeleteUserDeviceAsync(int deviceId);
        Task PostDeviceFeedbackAsync(string name, string url, string comment);
        Task PostProductFeedbackAsync(string name, string url, string comment);
    }
}
