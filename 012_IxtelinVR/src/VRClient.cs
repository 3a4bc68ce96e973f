/*
 * Wraps a REST API in typed asynchronous calls. Each public method builds a parameter dictionary
 * and hands it to CreateRequest. It sends the signed request through the shared HttpClient,
 * rejects any status other than 200, and parses the JSON body into a list, a page or a single
 * item. CreateRequest signs the relative path plus the key-sorted parameters with one HMAC-SHA256
 * instance that every client shares. Server time is also static: once InitializeAsync stores a
 * server timestamp, requests from any instance carry an estimated "time" parameter and
 * GetServerTime stops throwing. Bad statuses and parse failures both surface as ExceptionFactory
 * exceptions that carry the raw response text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Ixtelin.VR.Commons;

namespace Ixtelin.VR {
    /// <summary>
    /// Holds the endpoint settings and credentials for one client. The signing key and the
    /// server-clock state live in static fields, so they are common to every instance in the
    /// process.
    /// </summary>
    public class VRClient : IVRClient, IDisposable {        
        /// <summary>
        /// A single HMAC object serves all requests of all instances. CreateRequest locks on it
        /// because a hash object keeps internal state while hashing and cannot be used by two
        /// threads at once.
        /// </summary>
        private static HMACSHA256 _hmacsha256;
        /// <summary>
        /// The Unix epoch in UTC, used to turn server timestamps counted in seconds into DateTime
        /// values.
        /// </summary>
        private static DateTime _utcTimeBase;
        /// <summary>
        /// Server timestamp in seconds, stored by the last successful InitializeServerTimeAsync.
        /// Zero means not initialized: GetServerTime then throws and CreateRequest leaves out the
        /// "time" parameter.
        /// </summary>
        private static long _serverTimestamp;
        /// <summary>
        /// Local clock reading taken right after _serverTimestamp was stored. The local time
        /// elapsed since this point is added to that timestamp to estimate the current server time.
        /// </summary>
        private static DateTime _relativeLocalTime;
        
        /// <summary>
        /// Used for every call and disposed by Dispose, including a client supplied through the
        /// second constructor.
        /// </summary>
        private HttpClient _httpClient;
        
        /// <summary>
        /// Joined with APIVersion and the endpoint path as "{server}/{version}/{path}", with only a
        /// single '/' inserted between the parts.
        /// </summary>
        private string _apiServer;
        public string APIServer {
            get { return _apiServer; }
            set { _apiServer = value; }
        }
        private string _apiVersion;
        public string APIVersion {
            get { return _apiVersion; }
            set { _apiVersion = value;}
        }
        /// <summary>
        /// UserID, Account and Token are sent unchanged as request headers of the same names. They
        /// are not part of the signed string.
        /// </summary>
        private string _userID;
        public string UserID {
            get { return _userID; }
            set { _userID = value; }
        }
        private string _account;
        public string Account {
            get { return _account; }
            set { _account = value; }
        }
        private string _token;
        public string Token {
            get { return _token; }
            set {_token = value;}
        }

        /// <summary>
        /// Runs once per process before first use. The key is fixed, so every instance signs with
        /// the same HMAC key.
        /// </summary>
        static VRClient() {
            _hmacsha256 = new HMACSHA256(Encoding.UTF8.GetBytes("<hmac-key>"));
            _utcTimeBase = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        }

        /// <summary>
        /// Builds its own HttpClient whose handler decompresses gzip and deflate responses before
        /// the content is read.
        /// </summary>
        public VRClient(string apiServer, string apiVersion, string userId, string account, string token) 
            : this(apiServer, apiVersion, userId, account, token, new HttpClient(new HttpClientHandler
                { AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate })) {
        }

        /// <summary>
        /// The supplied HttpClient is used as given and is disposed together with this client.
        /// </summary>
        public VRClient(string apiServer, string apiVersion, string userId, string account, string token, HttpClient httpClient) {
            _apiServer = apiServer;
            _apiVersion = apiVersion;
            _userID = userId;
            _account = account;
            _token = token;

            _httpClient = httpClient;
        }

        /// <summary>
        /// Estimates the current server time in local time. Example: if the stored timestamp
        /// corresponds to 12:00:00 local and 90 seconds of local time have passed since, the result
        /// is 12:01:30. Throws until InitializeAsync has succeeded on any instance.
        /// </summary>
        public static DateTime GetServerTime() {
            if (_serverTimestamp > 0) {
                return _utcTimeBase.AddSeconds(_serverTimestamp).ToLocalTime() + (DateTime.Now - _relativeLocalTime);
            } else {
                throw new Exception("Not initialized.");
            }
        }

        /// <summary>
        /// Must complete before GetServerTime works and before requests carry "time". Because the
        /// state is static, initializing one instance covers all of them.
        /// </summary>
        public async Task InitializeAsync() {
            await InitializeServerTimeAsync();
        }

        /// <summary>
        /// On the first call _serverTimestamp is still zero, so this request goes out signed
        /// without "time". Later calls sign with the previous estimate and then overwrite it.
        /// </summary>
        private async Task<DateTime> InitializeServerTimeAsync() {
            string content;
            var request = CreateRequest("server_time", HttpMethod.Get, null, null);
            var response = await _httpClient.SendAsync(request);
            content = await response.Content.ReadAsStringAsync();
            // The body is read before the status check so that the thrown error can include the
            // server's message. Any status other than 200, even another 2xx, throws.
            if (response.StatusCode != HttpStatusCode.OK) {
                throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, content);
            }

            long timestamp = 0;
            try {
                // Parsing runs on the thread pool. Any failure inside, such as a missing or
                // non-numeric server_timestamp, is rethrown by the catch as a JSON format error
                // holding the raw content.
                await Task.Run(() => {
                    dynamic json = JObject.Parse(content);
                    timestamp = ((JToken)json.server_timestamp).ToLong();
                });
            } catch (Exception ex) {
                throw ExceptionFactory.CreateJsonFormatError(ex, content);
            }

            // Both fields are set only after a successful parse, so a failed call leaves the
            // earlier state in place. A timestamp of zero or below still counts as uninitialized.
            _serverTimestamp = timestamp;
            _relativeLocalTime = DateTime.Now;
            
            // Converts the raw timestamp to local time, without the elapsed-time correction that
            // GetServerTime adds.
            return _utcTimeBase.AddSeconds(timestamp).ToLocalTime();
        }

        /// <summary>
        /// Returns regions in the order of the "regions" array. If that field is absent,
        /// enumeration fails inside the task and the failure is reported as a JSON format error.
        /// </summary>
        public async Task<List<Region>> GetRegionsAsync() {
            string content;
            var request = CreateRequest("regions", HttpMethod.Get, null, null);
            var response = await _httpClient.SendAsync(request);
            content = await response.Content.ReadAsStringAsync();
            if (response.StatusCode != HttpStatusCode.OK) {
                throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, content);
            }

            // Filled inside Task.Run. The task is awaited before the return, so the list is
            // complete when handed back.
            var regions = new List<Region>();
            try {
                await Task.Run(() => {
                    dynamic json = JObject.Parse(content);
                    foreach (var val in json.regions) {
                        var jRegion = (JObject)val;
                        regions.Add(Region.FromJson(jRegion));
                    } 
                });
            } catch (Exception ex) {
                throw ExceptionFactory.CreateJsonFormatError(ex, content);
            }
            return regions;
        }

        /// <summary>
        /// Follows the same pattern as GetRegionsAsync, passing each element of "exchange_rates" to
        /// ExchangeRate.FromJson as it stands.
        /// </summary>
        public async Task<List<ExchangeRate>> GetExchangeRatesAsync() {
            string content;
            var request = CreateRequest("exchange_rates", HttpMethod.Get, null, null);
            var response = await _httpClient.SendAsync(request);
            content = await response.Content.ReadAsStringAsync();
            if (response.StatusCode != HttpStatusCode.OK) {
                throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, content);
            }

            var exchangeRates = new List<ExchangeRate>();
            try {
                await Task.Run(() => {
                    dynamic json = JObject.Parse(content);

                    foreach (var item in json.exchange_rates) {
                        exchangeRates.Add(ExchangeRate.FromJson(item));
                    }
                });
            } catch (Exception ex) {
                throw ExceptionFactory.CreateJsonFormatError(ex, content);
            }

            return exchangeRates;
        }

        /// <summary>
        /// Sends paging, search text and filters as query parameters. Single enums go through
        /// EnumMapping.EnumToString and enum collections through EnumsToString.
        /// </summary>
        public async Task<ProductsPage> GetProductsAsync(
            int offset, int count, string key, ProductGroups group, IEnumerable<ProductCategories> categories,
            IDictionary<int, IEnumerable<int>> devices, ProductOrders order, IEnumerable<ProductPlatforms> platforms, IEnumerable<ProductGenres> genres) {
            string content;

            var reqParams = new Dictionary<string, object>();
            reqParams.Add("offset", offset);
            reqParams.Add("count", count);
            reqParams.Add("key", key);
            reqParams.Add("group", EnumMapping.EnumToString(group));
            reqParams.Add("categories", EnumMapping.EnumsToString(categories));
            // devices is enumerated directly, so it must not be null. Each entry becomes its own
            // parameter named after its key: {3: [7, 9]} yields devices_3=7,9, and a null list
            // yields devices_3 with an empty value.
            foreach (var pair in devices) {
                reqParams.Add(string.Format("devices_{0}", pair.Key), string.Join(",", pair.Value ?? new int[0]));
            }
            reqParams.Add("order", EnumMapping.EnumToString(order));
            reqParams.Add("platforms", EnumMapping.EnumsToString(platforms));
            reqParams.Add("genres", EnumMapping.EnumsToString(genres));
            
            // reqParams always holds at least the fixed entries, so CreateHttpParameters never
            // receives an empty collection here.
            var request = CreateRequest("products", HttpMethod.Get, reqParams, null);
            var response = await _httpClient.SendAsync(request);
            content = await response.Content.ReadAsStringAsync();
            if (response.StatusCode != HttpStatusCode.OK) {
                throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, content);
            }

            try {
                // The whole response object goes to ProductsPage.FromJson. A JSON syntax error and
                // a failure inside FromJson are both reported as JSON format errors.
                return await Task.Run(() => ProductsPage.FromJson(JObject.Parse(content)));
            } catch (Exception ex) {
                throw ExceptionFactory.CreateJsonFormatError(ex, content);
            }
        }

        /// <summary>
        /// The id is placed in the path, so it is also part of the signed string.
        /// </summary>
        public async Task<Product> GetProductAsync(int id) {
            string content;
            var request = CreateRequest(string.Format("products/{0}", id), HttpMethod.Get, null, null);
            var response = await _httpClient.SendAsync(request);
            content = await response.Content.ReadAsStringAsync();
            if (response.StatusCode != HttpStatusCode.OK) {
                throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, content);
            }

            try {
                return await Task.Run(() => Product.FromJson(JObject.Parse(content)));
            } catch (Exception ex) {
                throw ExceptionFactory.CreateJsonFormatError(ex, content);
            }
        }

        /// <summary>
        /// Returns the "tips" array through the ToList&lt;string&gt; call. Any failure in that
        /// step, including a missing field, is caught and reported as a JSON format error.
        /// </summary>
        public async Task<List<string>> GetProductSpellingSuggestionAsync(int count, string key) {
            string content;
            
            var reqParams = new Dictionary<string, object>();
            reqParams.Add("count", count);
            reqParams.Add("key", key);
            
            var request = CreateRequest("products/spelling_suggestion", HttpMethod.Get, reqParams, null);
            var response = await _httpClient.SendAsync(request);
            content = await response.Content.ReadAsStringAsync();
            if (response.StatusCode != HttpStatusCode.OK) {
                throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, content);
            }

            try {
                return await Task.Run(() => {
                    dynamic json = JObject.Parse(content);
                    return ((JArray)json.tips).ToList<string>();
                });
            } catch (Exception ex) {
                throw ExceptionFactory.CreateJsonFormatError(ex, content);
            }
        }

        /// <summary>
        /// Sends a fixed app name as a query parameter and only checks the status. The response
        /// body is read solely for the error message.
        /// </summary>
        public async Task DownloadProductAsync(int id) {
            var reqParams = new Dictionary<string, object>();
            reqParams.Add("app", "IxtelinCortex");

            var request = CreateRequest(string.Format("products/download/{0}", id), HttpMethod.Get, reqParams, null);
            var response = await _httpClient.SendAsync(request);
            string content = await response.Content.ReadAsStringAsync();
            if (response.StatusCode != HttpStatusCode.OK) {
                throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, content);
            }
        }

        /// <summary>
        /// Fetches reviews for one product, paged by offset and count.
        /// </summary>
        public async Task<ReviewsPage> GetReviewsAsync(int offset, int count, int productId) {
            string content;
            
            var reqParams = new Dictionary<string, object>();
            reqParams.Add("offset", offset);
            reqParams.Add("count", count);
            reqParams.Add("product_id", productId);
            
            var request = CreateRequest("reviews", HttpMethod.Get, reqParams, null);
            var response = await _httpClient.SendAsync(request);
            content = await response.Content.ReadAsStringAsync();
            if (response.StatusCode != HttpStatusCode.OK) {
                throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, content);
            }

            try {
                return await Task.Run(() => ReviewsPage.FromJson(JObject.Parse(content)));
            } catch (Exception ex) {
                throw ExceptionFactory.CreateJsonFormatError(ex, content);
            }
        }

        /// <summary>
        /// Sends its fields as a form-encoded body rather than a query string; they are still
        /// included in the signature. rating_score becomes text through double.ToString, which
        /// follows the current culture.
        /// </summary>
        public async Task PostReviewAsync(int productId, string content, double ratingScore) {
            var reqParams = new Dictionary<string, object>();
            reqParams.Add("product_id", productId);
            reqParams.Add("content", content);
            reqParams.Add("rating_score", ratingScore);

            var request = CreateRequest("reviews", HttpMethod.Post, null, reqParams);
            var response = await _httpClient.SendAsync(request);
            string responseContent = await response.Content.ReadAsStringAsync();
            if (response.StatusCode != HttpStatusCode.OK) {
                throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, responseContent);
            }
        }

        /// <summary>
        /// Issues a PUT with the mapped enum flag in the form body and the review id in the path.
        /// </summary>
        public async Task ReportReviewAsync(int reviewId, ReportStatuses flag) {
            var reqParams = new Dictionary<string, object>();
            reqParams.Add("flag", EnumMapping.EnumToString(flag));

            var request = CreateRequest(string.Format("reviews/reports/{0}", reviewId), HttpMethod.Put, null, reqParams);
            var response = await _httpClient.SendAsync(request);
            string responseContent = await response.Content.ReadAsStringAsync();
            if (response.StatusCode != HttpStatusCode.OK) {
                throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, responseContent);
            }
        }

        /// <summary>
        /// Works like ReportReviewAsync but targets the approvals path with an ApprovalStatuses
        /// flag.
        /// </summary>
        public async Task ApproveReviewAsync(int reviewId, ApprovalStatuses flag) {
            var reqParams = new Dictionary<string, object>();
            reqParams.Add("flag", EnumMapping.EnumToString(flag));

            var request = CreateRequest(string.Format("reviews/approvals/{0}", reviewId), HttpMethod.Put, null, reqParams);
            var response = await _httpClient.SendAsync(request);
            string responseContent = await response.Content.ReadAsStringAsync();
            if (response.StatusCode != HttpStatusCode.OK) {
                throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, responseContent);
            }
        }

        /// <summary>
        /// The path carries only the product id. Which user's review is returned depends on the
        /// credential headers.
        /// </summary>
        public async Task<Review> GetUserReviewAsync(int productId) {
            string content;
            var request = CreateRequest(string.Format("reviews/user_reviews/{0}", productId), HttpMethod.Get, null, null);
            var response = await _httpClient.SendAsync(request);
            content = await response.Content.ReadAsStringAsync();
            if (response.StatusCode != HttpStatusCode.OK) {
                throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, content);
            }

            try {
                return await Task.Run(() => Review.FromJson(JObject.Parse(content)));
            } catch (Exception ex) {
                throw ExceptionFactory.CreateJsonFormatError(ex, content);
            }
        }

        /// <summary>
        /// Fetches the comments of one review, paged by offset and count.
        /// </summary>
        public async Task<CommentsPage> GetCommentsAsync(int offset, int count, int reviewId) {
            string content;
            var reqParams = new Dictionary<string, object>();
            reqParams.Add("offset", offset);
            reqParams.Add("count", count);
            reqParams.Add("review_id", reviewId);

            var request = CreateRequest("comments", HttpMethod.Get, reqParams, null);
            var response = await _httpClient.SendAsync(request);
            content = await response.Content.ReadAsStringAsync();
            if (response.StatusCode != HttpStatusCode.OK) {
                throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, content);
            }

            try {
                return await Task.Run(() => CommentsPage.FromJson(JObject.Parse(content)));
            } catch (Exception ex) {
                throw ExceptionFactory.CreateJsonFormatError(ex, content);
            }
        }

        /// <summary>
        /// Both fields travel in the form body; a null content is sent as an empty value.
        /// </summary>
        public async Task PostCommentAsync(int reviewId, string content) {
            var reqParams = new Dictionary<string, object>();
            reqParams.Add("review_id", reviewId);
            reqParams.Add("content", content);

            var request = CreateRequest("comments", HttpMethod.Post, null, reqParams);
            var response = await _httpClient.SendAsync(request);
            string responseContent = await response.Content.ReadAsStringAsync();
            if (response.StatusCode != HttpStatusCode.OK) {
                throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, responseContent);
            }
        }

        /// <summary>
        /// Takes no parameters, so the signed string is the bare path, plus "time" once
        /// initialized.
        /// </summary>
        public async Task<DeviceTypesPage> GetDeviceTypesAsync() {
            string content;
            var request = CreateRequest("device_types", HttpMethod.Get, null, null);
            var response = await _httpClient.SendAsync(request);
            content = await response.Content.ReadAsStringAsync();
            if (response.StatusCode != HttpStatusCode.OK) {
                throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, content);
            }

            try {
                return await Task.Run(() => DeviceTypesPage.FromJson(JObject.Parse(content)));
            } catch (Exception ex) {
                throw ExceptionFactory.CreateJsonFormatError(ex, content);
            }
        }

        /// <summary>
        /// A null deviceTypes sends an empty device_types value instead of failing. Otherwise the
        /// ids are comma-joined, e.g. [2, 5] becomes "2,5".
        /// </summary>
        public async Task<DevicesPage> GetDevicesAsync(IEnumerable<int> deviceTypes, int offset, int count, string key) {
            string content;

            var reqParams = new Dictionary<string, object>();
            reqParams.Add("device_types", string.Join(",", deviceTypes ?? new int[0]));
            reqParams.Add("offset", offset);
            reqParams.Add("count", count);
            reqParams.Add("key", key);

            var request = CreateRequest("devices", HttpMethod.Get, reqParams, null);
            var response = await _httpClient.SendAsync(request);
            content = await response.Content.ReadAsStringAsync();
            if (response.StatusCode != HttpStatusCode.OK) {
                throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, content);
            }

            try {
                return await Task.Run(() => DevicesPage.FromJson(JObject.Parse(content)));
            } catch (Exception ex) {
                throw ExceptionFactory.CreateJsonFormatError(ex, content);
            }
        }

        /// <summary>
        /// Handles device_types as GetDevicesAsync does and reads the suggestions from "tips" like
        /// the product variant.
        /// </summary>
        public async Task<List<string>> GetDeviceSpellingSuggestionAsync(IEnumerable<int> deviceTypes, int count, string key) {
            string content;
            
            var reqParams = new Dictionary<string, object>();
            reqParams.Add("device_types", string.Join(",", deviceTypes ?? new int[0]));
            reqParams.Add("count", count);
            reqParams.Add("key", key);

            var request = CreateRequest("devices/spelling_suggestion", HttpMethod.Get, reqParams, null);
            var response = await _httpClient.SendAsync(request);
            content = await response.Content.ReadAsStringAsync();
            if (response.StatusCode != HttpStatusCode.OK) {
                throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, content);
            }

            try {
                return await Task.Run(() => {
                    dynamic json = JObject.Parse(content);
                    return ((JArray)json.tips).ToList<string>();
                });
            } catch (Exception ex) {
                throw ExceptionFactory.CreateJsonFormatError(ex, content);
            }
        }

        /// <summary>
        /// Returns the same page type as GetDevicesAsync, but takes no device type filter.
        /// </summary>
        public async Task<DevicesPage> GetUserDevicesAsync(int offset, int count, string key) {
            string content;
            var reqParams = new Dictionary<string, object>();
            reqParams.Add("offset", offset);
            reqParams.Add("count", count);
            reqParams.Add("key", key);
            
            var request = CreateRequest("user_devices", HttpMethod.Get, reqParams, null);
            var response = await _httpClient.SendAsync(request);
            content = await response.Content.ReadAsStringAsync();
            if (response.StatusCode != HttpStatusCode.OK) {
                throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, content);
            }

            try {
                return await Task.Run(() => DevicesPage.FromJson(JObject.Parse(content)));
            } catch (Exception ex) {
                throw ExceptionFactory.CreateJsonFormatError(ex, content);
            }
        }

        /// <summary>
        /// The device id goes in the form body, not the path.
        /// </summary>
        public async Task PostUserDeviceAsync(int deviceId) {
            var reqParams = new Dictionary<string, object>();
            reqParams.Add("device_id", deviceId);

            var request = CreateRequest("user_devices", HttpMethod.Post, null, reqParams);
            var response = await _httpClient.SendAsync(request);
            string responseContent = await response.Content.ReadAsStringAsync();
            if (response.StatusCode != HttpStatusCode.OK) {
                throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, responseContent);
            }
        }

        /// <summary>
        /// The id is in the path and there is no query or body, so only "time", when present,
        /// follows the path in the signed string.
        /// </summary>
        public async Task DeleteUserDeviceAsync(int deviceId) {
            var request = CreateRequest(string.Format("user_devices/{0}", deviceId), HttpMethod.Delete, null, null);
            var response = await _httpClient.SendAsync(request);
            string responseContent = await response.Content.ReadAsStringAsync();
            if (response.StatusCode != HttpStatusCode.OK) {
                throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, responseContent);
            }
        }

        /// <summary>
        /// All three free-text fields are posted as a form body. Null values are sent as empty
        /// strings by CreateHttpParameters.
        /// </summary>
        public async Task PostDeviceFeedbackAsync(string name, string url, string comment) {
            var reqParams = new Dictionary<string, object>();
            reqParams.Add("name", name);
            reqParams.Add("url", url);
            reqParams.Add("comment", comment);

            var request = CreateRequest("device_feedback", HttpMethod.Post, null, reqParams);
            var response = await _httpClient.SendAsync(request);
            string responseContent = await response.Content.ReadAsStringAsync();
            if (response.StatusCode != HttpStatusCode.OK) {
                throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, responseContent);
            }
        }

        /// <summary>
        /// Works like PostDeviceFeedbackAsync but posts to a different endpoint.
        /// </summary>
        public async Task PostProductFeedbackAsync(string name, string url, string comment) {
            var reqParams = new Dictionary<string, object>();
            reqParams.Add("name", name);
            reqParams.Add("url", url);
            reqParams.Add("comment", comment);

            var request = CreateRequest("product_feedback", HttpMethod.Post, null, reqParams);
            var response = await _httpClient.SendAsync(request);
            string responseContent = await response.Content.ReadAsStringAsync();
            if (response.StatusCode != HttpStatusCode.OK) {
                throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, responseContent);
            }
        }

        /// <summary>
        /// Disposes the HttpClient whatever its source. The static HMAC object is left alone, since
        /// other instances still sign with it.
        /// </summary>
        public void Dispose() {
            if (_httpClient != null) {
                _httpClient.Dispose();
            }
        }

        /// <summary>
        /// Builds the request: URL with encoded query, optional form body, credential headers and
        /// an Authorization digest over the path and all parameters. Either dictionary may be null.
        /// With both null and no stored timestamp, the signed string is just the path.
        /// </summary>
        private HttpRequestMessage CreateRequest(string path, HttpMethod method, Dictionary<string, object> urlParams, Dictionary<string, object> bodyParams) {
            var allParams = new List<KeyValuePair<string, object>>();
            if (_serverTimestamp > 0) {
                // Example: a stored timestamp of 1000 with 42.7 local seconds elapsed gives
                // time=1042, because the cast drops the fraction. Changes to the local clock shift
                // this estimate directly.
                var estimatedServerTimestamp = (long)(_serverTimestamp + (long)(DateTime.Now - _relativeLocalTime).TotalSeconds);
                allParams.Add(new KeyValuePair<string, object>("time", estimatedServerTimestamp));
            }

            var sb = new StringBuilder();
            sb.Append($"{_apiServer}/{_apiVersion}/{path}");
            if (urlParams != null) {
                sb.Append('?');
                sb.Append(CreateHttpParameters(urlParams, true));
                // Query pairs are also collected for signing. The "time" pair goes only into this
                // signed list, not into the URL or the body.
                foreach (var param in urlParams) {
                    allParams.Add(param);
                }
            }

            HttpContent body = null;
            if (bodyParams != null) {
                // Body values use the same helper and encoding as the query string and are sent as
                // UTF-8 application/x-www-form-urlencoded.
                body = new StringContent(CreateHttpParameters(bodyParams, true), Encoding.UTF8, "application/x-www-form-urlencoded");
                foreach (var param in bodyParams) {
                    allParams.Add(param);
                }
            }

            // Signing starts from the relative path, not the full URL, so the server address and
            // API version do not affect the digest.
            var sb2 = new StringBuilder(path);
            if (allParams.Count > 0) {
                // Sorting by key makes the digest independent of insertion order and of whether a
                // pair came from the query or the body; values are left unencoded. Example:
                // GetReviewsAsync(0, 10, 5) with time 1042 signs
                // "reviews?count=10&offset=0&product_id=5&time=1042".
                var orderedParams = allParams.OrderBy(p => p.Key);
                var hmacParams = CreateHttpParameters(orderedParams, false);
                sb2.Append('?');
                sb2.Append(hmacParams);
            }

            byte[] authorization;
            // The lock is required because the HMAC object is static and requests may be built on
            // several threads.
            lock (_hmacsha256) {
                authorization = _hmacsha256.ComputeHash(Encoding.UTF8.GetBytes(sb2.ToString()));
            }

            var sb3 = new StringBuilder();
            // Writes each byte as two lowercase hex digits, so the 32-byte SHA-256 result becomes
            // 64 characters.
            foreach (var b in authorization) {
                sb3.Append(b.ToString("x2"));
            }

            var request = new HttpRequestMessage(method, sb.ToString());
            request.Headers.Add("UserID", _userID);
            request.Headers.Add("Account", _account);
            request.Headers.Add("Token", _token);
            // The Authorization value is the bare hex digest, with no scheme word in front of it.
            request.Headers.Add("Authorization", sb3.ToString());
            request.Headers.Accept.ParseAdd("text/json, application/json");
            request.Headers.UserAgent.ParseAdd("IxtelinCortex");
            if (body != null) {
                request.Content = body;
            }
            return request;
        }

        /// <summary>
        /// Joins pairs as key=value separated by '&amp;'. Keys are never encoded, and values are
        /// encoded only when isEnableUrlEncode is true.
        /// </summary>
        private string CreateHttpParameters(IEnumerable<KeyValuePair<string, object>> parameters, bool isEnableUrlEncode) {
            var sb = new StringBuilder();
            foreach (var param in parameters) {
                sb.Append(param.Key);
                sb.Append('=');
                
                string value;
                if (param.Value != null) {
                    // Strings are used as they are. Other values are formatted by ToString, which
                    // follows the current culture for types such as double.
                    value = param.Value is string ? param.Value as string : param.Value.ToString();
                } else {
                    value = string.Empty;
                }

                if (isEnableUrlEncode) {
                    value = value.UrlEncode();             
                }

                sb.Append(value);
                sb.Append('&');
            }
            // Assumes at least one pair was appended. Every caller here passes only non-empty
            // collections, and the signing path calls this only when allParams.Count > 0.
            sb.Remove(sb.Length - 1, 1); // remove last '&'
            return sb.ToString();
        }
    }
}
