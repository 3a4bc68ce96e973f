// Stand-in for the premium-feature control server: POST /channel with the form client_id and
// mac_address answers the pub/sub channel credentials for that client ID (one channel per client ID,
// so all of its machines meet there; a fresh auth key per machine). No bearer token gives 401, no
// client_id 400.
using System;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public class ControlServer : LocalHttpServer
    {
        public ControlServer(string prefix) : base(prefix)
        {
        }

        public static void Main(string[] args)
        {
            Serve(new ControlServer(args.Length > 0 ? args[0] : "http://localhost:8090/"), "control server stand-in");
        }

        protected override string Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var form = ParseForm(new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd());
            if (request.HttpMethod != "POST" || request.Url.AbsolutePath.TrimEnd('/') != "/channel")
                context.Response.StatusCode = 404;
            else if ((request.Headers["Authorization"] ?? "").Replace("Bearer", "").Trim().Length == 0)
                context.Response.StatusCode = 401;
            else if (string.IsNullOrEmpty(form["client_id"]))
                context.Response.StatusCode = 400;
            else
                return new JObject
                {
                    ["channel"] = "pro-" + form["client_id"],
                    ["auth_key"] = Guid.NewGuid().ToString("N"),
                    ["publish_key"] = "pub-local",
                    ["subscribe_key"] = "sub-local",
                    ["pubsub_provider"] = "pubnub",
                }.ToString();
            return "";
        }
    }
}
