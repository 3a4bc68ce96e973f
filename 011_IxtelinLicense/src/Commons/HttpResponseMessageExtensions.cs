/*
 * Turns an HTTP response with an XML body into the first App element under AppList, or throws the
 * exception the caller passes in. Before it throws, it fills that exception with the status code,
 * the RequestStatus timestamp, the errno and the message, and, when errno is negative, the first
 * Error's code if one is present. The caller's exception object is written to even when the call
 * succeeds.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;
using OpenSSL.Crypto;

namespace Ixtelin.License.Commons
{
    internal static class HttpResponseMessageExtensions
    {
        public static async Task<XElement> ExtractAsync(this HttpResponseMessage response, IxtelinLicenseRequestException ex)
        {
            var respondText = await response.Content.ReadAsStringAsync();
            ex.HttpStatusCode = response.StatusCode;

            XElement result = respondText.ToXml();
            if (result == null)
            {
                ex.ErrorMessage = string.Format("Unkown format data: {0}", respondText);
                throw ex;
            }

            var requestStatus = result.Element("RequestStatus");
            ex.Time = requestStatus.Element("Timestamp").Value.ToDateTime();
            // Errno text that is not a number, such as "abc", becomes 0 and takes the success
            // path; only values below zero throw.
            var errno = requestStatus.Element("Errno").Value.ToInt(0);
            ex.ErrorNumber = errno;
            ex.ErrorMessage = requestStatus.Element("Message").Value;

            if (errno < 0)
            {
                var errorList = requestStatus.Element("ErrorList");
                if (errorList != null)
                {
                    var error = errorList.Element("Error");
                    if (error != null)
                    {
                        ex.ErrorCode = error.Element("ErrorCode").Value.ToInt(0);
                    }
                }

                throw ex;
            }

            var appList = result.Element("AppList");
            var app = appList.Element("App");

            return app;
        }
    }
}
