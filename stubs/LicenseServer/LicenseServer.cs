// Stand-in for the outside licence servers: the licence service (XML requests under /<version>/license/...
// and /<version>/licensemachine/...) and the app store (JSON requests under /api/v1/...).
// It refuses every request, in the form each client reads a refusal; it never grants a licence.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace Stubs
{
    public class LicenseServer : LocalHttpServer
    {
        public LicenseServer(string prefix) : base(prefix)
        {
        }

        public static void Main(string[] args)
        {
            Serve(new LicenseServer(args.Length > 0 ? args[0] : "http://localhost:8086/"), "Licence stand-in, refusing every request,");
        }

        protected override string Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            Console.WriteLine(request.HttpMethod + " " + request.Url.AbsolutePath);
            if (request.Url.AbsolutePath.StartsWith("/api/"))
            {
                // app store: an error object with a "no access" code
                context.Response.StatusCode = 403;
                return "{\"error\":{\"code\":\"2001\",\"message\":\"Refused by the licence stand-in\"}}";
            }
            return LicenseServiceAnswer(request.Url.AbsolutePath, body).ToString();
        }

        private static XElement LicenseServiceAnswer(string path, string body)
        {
            var timestamp = new XElement("Timestamp", (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds);
            XElement request = null;
            try
            {
                request = XDocument.Parse(body).Root;
            }
            catch (Exception)
            {
            }
            if (request == null || request.Element("User") == null || request.Element("AppList") == null)
            {
                return new XElement("COP", new XElement("RequestStatus", timestamp, new XElement("Errno", -1),
                    new XElement("Message", "Bad request"), new XElement("ErrorList", new XElement("Error", new XElement("ErrorCode", 400)))));
            }

            // the free trial question is refused by answering that this machine has had it (-17); every other call is refused (-7)
            var resultCode = path.EndsWith("/licensemachine/get") ? -17 : -7;
            return new XElement("COP",
                new XElement("RequestStatus", timestamp, new XElement("Errno", 0), new XElement("Message", "OK")),
                new XElement("AppList", new XElement("App", new XElement("ResultCode", resultCode), new XElement("ResultMsg", "Refused by the licence stand-in"))));
        }
    }
}
