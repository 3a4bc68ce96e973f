/*
 * Sends hits to a debug collect endpoint and returns the raw response body, so callers can see how
 * the hits were judged. Both public entry points branch on SendMethod to a per-hit or batched
 * helper. Single hits send the payload's PlainData, and batches are joined one per line by
 * ProduceMultiHitsData. Each path ends in a core method that builds a fresh HttpClient, applies
 * the caller's headers, sends the request and reads the body. The endpoint is fixed once by the
 * static constructor and shared by every call. Nothing is caught here, so network failures and
 * non-success statuses reach the caller.
 */
using Ixtelin.GoogleAnalytics.Core.PayloadData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Ixtelin.GoogleAnalytics.Core
{
    public static class HitTrackingValidator
    {
        /// <summary>
        /// Runs once, before first use. The GADebugCollectURL app setting overrides the default,
        /// and a missing key returns null, which falls back to the built-in address. An empty
        /// setting value is not null, so it would be used as is.
        /// </summary>
        static HitTrackingValidator()
        {
            RequestUrl = System.Configuration.ConfigurationManager.AppSettings["GADebugCollectURL"] ?? "https://www.google-analytics.com/debug/collect";
        }

        #region Public Methods

        /// <summary>
        /// Any SendMethod value other than Post takes the GET path.
        /// </summary>
        public static async Task<string> SendHit(SendMethod method, PayloadDataBase payloadData,
                                                 IEnumerable<KeyValuePair<string, string>> httpHeaders = null)
        {
            if (method == SendMethod.Post)
            {
                return await SendHitViaPost(payloadData, httpHeaders);
            }
            else
            {
                return await SendHitViaGet(payloadData, httpHeaders);
            }
        }

        /// <summary>
        /// All hits go into one request; an empty list still sends one request with an empty
        /// payload.
        /// </summary>
        public static async Task<string> SendMultiHits(SendMethod method, IEnumerable<PayloadDataBase> payloadDataList,
                                                       IEnumerable<KeyValuePair<string, string>> httpHeaders = null)
        {
            if (method == SendMethod.Post)
            {
                return await SendMultiHitsViaPost(payloadDataList, httpHeaders);
            }
            else
            {
                return await SendMultiHitsViaGet(payloadDataList, httpHeaders);
            }
        }

        #endregion

        #region Private Methods

        private static async Task<string> SendHitViaPost(PayloadDataBase payloadData,
                                                          IEnumerable<KeyValuePair<string, string>> httpHeaders = null)
        {
            return await SendHitsViaPostCore(payloadData.PlainData, httpHeaders);
        }

        private static async Task<string> SendMultiHitsViaPost(IEnumerable<PayloadDataBase> payloadDataList,
                                                               IEnumerable<KeyValuePair<string, string>> httpHeaders = null)
        {
            var payloadData = ProduceMultiHitsData(payloadDataList);
            return await SendHitsViaPostCore(payloadData, httpHeaders);
        }

        /// <summary>
        /// Each call creates and disposes its own HttpClient, so headers set on its
        /// DefaultRequestHeaders apply to this request only. EnsureSuccessStatusCode throws
        /// HttpRequestException for a non-2xx status before the body is read.
        /// </summary>
        private static async Task<string> SendHitsViaPostCore(string payloadData,
                                                               IEnumerable<KeyValuePair<string, string>> httpHeaders = null)
        {
            using (var client = new HttpClient())
            {
                client.SetHttpHeaders(httpHeaders);

                var request = new HttpRequestMessage(HttpMethod.Post, RequestUrl);
                // StringContent without an encoding argument sends the payload as UTF-8
                // text/plain.
                request.Content = new StringContent(payloadData);
                var response = await client.SendAsync(request);
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStringAsync();
            }
        }

        private static async Task<string> SendHitViaGet(PayloadDataBase payloadData,
                                                         IEnumerable<KeyValuePair<string, string>> httpHeaders = null)
        {
            return await SendHitsViaGetCore(payloadData.PlainData, httpHeaders);
        }

        private static async Task<string> SendMultiHitsViaGet(IEnumerable<PayloadDataBase> payloadDataList,
                                                               IEnumerable<KeyValuePair<string, string>> httpHeaders = null)
        {
            var payloadData = ProduceMultiHitsData(payloadDataList);
            return await SendHitsViaPostCore(payloadData, httpHeaders);
        }

        private static async Task<string> SendHitsViaGetCore(string payloadData,
                                                              IEnumerable<KeyValuePair<string, string>> httpHeaders = null)
        {
            using (var client = new HttpClient())
            {
                client.SetHttpHeaders(httpHeaders);

                // The payload is used as the query string exactly as given: a payload v=1&t=event
                // gives RequestUrl?v=1&t=event. An empty payload leaves a trailing question mark.
                var requestFullUri = new Uri(string.Format("{0}?{1}", RequestUrl, payloadData));
                var request = new HttpRequestMessage(HttpMethod.Get, requestFullUri);
                var response = await client.SendAsync(request);
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStringAsync();
            }
        }

        /// <summary>
        /// Materializes the sequence and appends each hit's PlainData followed by
        /// Environment.NewLine. Two hits a and b therefore yield a, newline, b, newline, so the
        /// result keeps a trailing line break. An empty sequence gives an empty string.
        /// </summary>
        private static string ProduceMultiHitsData(IEnumerable<PayloadDataBase> payloadData)
        {
            var payloadDataBuilder = new StringBuilder();
            payloadData.ToList().ForEach(pd =>
            {
                payloadDataBuilder.AppendLine(pd.PlainData);
            });

            return payloadDataBuilder.ToString();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Assigned only in the static constructor; the private setter keeps callers from
        /// redirecting requests at runtime.
        /// </summary>
        public static string RequestUrl { get; private set; }

        #endregion
    }
}
