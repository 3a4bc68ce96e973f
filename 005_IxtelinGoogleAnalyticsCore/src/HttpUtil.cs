/*
 * Copies caller-supplied header pairs onto an HttpClient's default request headers; a null or
 * empty sequence changes nothing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Ixtelin.GoogleAnalytics.Core
{
    public static class HttpUtil
    {
        public static void SetHttpHeaders(this HttpClient httpClient,
                                          IEnumerable<KeyValuePair<string, string>> httpHeaders)
        {
            if (httpHeaders == null ||
                httpHeaders.ToArray().Length == 0)
            {
                return;
            }

            foreach (var header in httpHeaders)
            {
                // Adds the header without format checks. The returned bool is ignored, so a header
                // the collection rejects is skipped silently.
                httpClient.DefaultRequestHeaders.TryAddWithoutValidation(header.Key, header.Value);
            }
        }
    }
}
