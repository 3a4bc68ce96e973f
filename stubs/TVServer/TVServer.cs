// Stand-in for the TV service API: POST /streaming creates a live stream from the posted form
// (streaming_title, client_id, tag, streaming_description, streaming_protocol, streaming_type) for the
// bearer token, keeps it, and answers its id, protocol, endpoint, port and stream key. No token gives
// 401; a stream without a title is answered with {"error": ...}.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public class TVServer : LocalHttpServer
    {
        public readonly List<NameValueCollection> Streams = new List<NameValueCollection>();

        public TVServer(string prefix) : base(prefix)
        {
        }

        public static void Main(string[] args)
        {
            Serve(new TVServer(args.Length > 0 ? args[0] : "http://localhost:8089/"), "TV service stand-in");
        }

        protected override string Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var token = (request.Headers["Authorization"] ?? "").Replace("Bearer", "").Trim();
            if (request.HttpMethod != "POST" || request.Url.AbsolutePath.TrimEnd('/') != "/streaming")
            {
                context.Response.StatusCode = 404;
                return "";
            }
            if (token.Length == 0)
            {
                context.Response.StatusCode = 401;
                return "";
            }
            var form = ParseForm(new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd());
            if (string.IsNullOrEmpty(form["streaming_title"]))
                return new JObject { ["error"] = "streaming_title is required" }.ToString();
            lock (Streams)
            {
                Streams.Add(form);
                context.Response.StatusCode = 201;
                return new JObject
                {
                    ["streaming_id"] = Streams.Count.ToString(),
                    ["protocl"] = form["streaming_protocol"],
                    ["endpoint"] = request.Url.Host,
                    ["port"] = form["streaming_protocol"] == "rtsp" ? "554" : "1935",
                    ["auth"] = Guid.NewGuid().ToString("N"),
                }.ToString();
            }
        }
    }
}
