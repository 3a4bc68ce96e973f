/*
 * Sends hits to the collect endpoint and reports each outcome as a SendingHitResult rather than
 * returning the response body. SendHit and SendMultiHits branch on SendMethod to per-hit or
 * batched helpers. These pass a payload string, either one PlainData or lines joined by
 * ProduceMultiHitsData, to a core method that builds a short-lived HttpClient with a five-second
 * timeout. Each instance holds its own endpoint, default headers and error policy. Headers passed
 * to a call replace HttpHeaders for that call, and ThrowExceptionWhenError decides between
 * rethrowing and returning a failed result.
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
    public class HitsTracker
    {
        /// <summary>
        /// By default, errors are reported through the result. The collect URL comes from the
        /// GACollectURL app setting when that key exists, otherwise from the built-in address, and
        /// is read once per instance.
        /// </summary>
        public HitsTracker()
        {
            ThrowExceptionWhenError = false;

            RequestUrl = System.Configuration.ConfigurationManager.AppSettings["GACollectURL"] ?? "https://www.google-analytics.com/collect";
        }

        /// <summary>
        /// Any SendMethod value other than Post goes to the GET helper.
        /// </summary>
        public async Task<SendingHitResult> SendHit(SendMethod method, PayloadDataBase payloadData,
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
        public async Task<SendingHitResult> SendMultiHits(SendMethod method, IEnumerable<PayloadDataBase> payloadDataList,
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

        #region Private Methods

        private async Task<SendingHitResult> SendHitViaPost(PayloadDataBase payloadData,
                                                            IEnumerable<KeyValuePair<string, string>> httpHeaders = null)
        {
            return await SendHitsViaPostCore(payloadData.PlainData, httpHeaders);
        }

        private async Task<SendingHitResult> SendMultiHitsViaPost(IEnumerable<PayloadDataBase> payloadDataList,
                                                                  IEnumerable<KeyValuePair<string, string>> httpHeaders = null)
        {
            var payloadData = ProduceMultiHitsData(payloadDataList);
            return await SendHitsViaPostCore(payloadData, httpHeaders);
        }

        /// <summary>
        /// Everything from client creation to the status check sits inside the try. A timeout, a
        /// connection failure or a non-2xx status (HttpRequestException from
        /// EnsureSuccessStatusCode) therefore all land in the catch. The response body is never
        /// read, so success means only that the status code was in the 2xx range.
        /// </summary>
        private async Task<SendingHitResult> SendHitsViaPostCore(string payloadData,
                                                                  IEnumerable<KeyValuePair<string, string>> httpHeaders = null)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    // Requests slower than five seconds are cancelled and surface as
                    // TaskCanceledException.
                    client.Timeout = TimeSpan.FromSeconds(5);

                    // Per-call headers take precedence and are not merged with HttpHeaders.
                    // Passing an empty non-null list therefore sends no extra headers, even when
                    // HttpHeaders is set.
                    if (httpHeaders != null)
                    {
                        client.SetHttpHeaders(httpHeaders);
                    }
                    else
                    {
                        client.SetHttpHeaders(HttpHeaders);
                    }

                    var request = new HttpRequestMessage(HttpMethod.Post, RequestUrl);
                    request.Content = new StringContent(payloadData);
                    var response = await client.SendAsync(request);
                    response.EnsureSuccessStatusCode();
                    // The result carries the exact payload text that was sent, with no exception.
                    return new SendingHitResult(true, payloadData, null);
                }
            }
            catch (Exception exc)
            {
                // A bare throw rethrows the original exception with its stack trace intact;
                // otherwise the failure and the payload are returned with Success false.
                if (ThrowExceptionWhenError)
                {
                    throw;
                }
                else
                {
                    return new SendingHitResult(false, payloadData, exc);
                }
            }
        }

        private async Task<SendingHitResult> SendHitViaGet(PayloadDataBase payloadData,
                                                           IEnumerable<KeyValuePair<string, string>> httpHeaders = null)
        {
            return await SendHitsViaGetCore(payloadData.PlainData, httpHeaders);
        }

        private async Task<SendingHitResult> SendMultiHitsViaGet(IEnumerable<PayloadDataBase> payloadDataList,
                                                                 IEnumerable<KeyValuePair<string, string>> httpHeaders = null)
        {
            var payloadData = ProduceMultiHitsData(payloadDataList);
            return await SendHitsViaPostCore(payloadData, httpHeaders);
        }

        /// <summary>
        /// Error handling matches the POST core. Because the URI is built inside the try, a payload
        /// that forms an invalid URI also becomes a failed result, or is rethrown.
        /// </summary>
        private async Task<SendingHitResult> SendHitsViaGetCore(string payloadData,
                                                                 IEnumerable<KeyValuePair<string, string>> httpHeaders = null)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    client.Timeout = TimeSpan.FromSeconds(5);

                    if (httpHeaders != null)
                    {
                        client.SetHttpHeaders(httpHeaders);
                    }
                    else
                    {
                        client.SetHttpHeaders(HttpHeaders);
                    }

                    // For example, the default RequestUrl with payload v=1&t=pageview gives
                    // .../collect?v=1&t=pageview.
                    var requestFullUri = new Uri(string.Format("{0}?{1}", RequestUrl, payloadData));
                    var request = new HttpRequestMessage(HttpMethod.Get, requestFullUri);
                    var response = await client.SendAsync(request);
                    response.EnsureSuccessStatusCode();
                    return new SendingHitResult(true, payloadData, null);
                }
            }
            catch (Exception exc)
            {
                if (ThrowExceptionWhenError)
                {
                    throw;
                }
                else
                {
                    return new SendingHitResult(false, payloadData, exc);
                }
            }
        }

        /// <summary>
        /// Appends each hit's PlainData followed by Environment.NewLine, leaving a trailing line
        /// break; an empty sequence gives an empty string.
        /// </summary>
        private string ProduceMultiHitsData(IEnumerable<PayloadDataBase> payloadData)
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
        /// Default headers, used whenever a send call passes null for httpHeaders; a null value
        /// here means no extra headers.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> HttpHeaders { get; set; }

        public string RequestUrl { get; private set; }

        /// <summary>
        /// When true, send failures propagate to the caller instead of becoming a result with
        /// Success false.
        /// </summary>
        public bool ThrowExceptionWhenError { get; set; }

        #endregion
    }
}
