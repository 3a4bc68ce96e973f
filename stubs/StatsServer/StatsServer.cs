// Stand-in for the outside install-stats server and the Google Analytics collect endpoints:
// records every stats request and hit it receives, and checks hits sent to /debug/collect
// for the Measurement Protocol's required parameters.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace Stubs
{
    public class StatsServer : LocalHttpServer
    {
        // "stats <path?query> auth=<Authorization>" and "hit <payload>", in the order received
        public List<string> Received { get; } = new List<string>();

        public StatsServer(string prefix) : base(prefix)
        {
        }

        public static void Main(string[] args)
        {
            Serve(new StatsServer(args.Length > 0 ? args[0] : "http://localhost:8085/"), "Stats and GA stand-in (GET /received lists what came in)");
        }

        protected override string Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath.TrimEnd('/');
            string answer = "ok";
            var status = 200;
            lock (Received)
            {
                if (path.EndsWith("/received"))
                {
                    answer = string.Join("\n", Received);
                }
                else if (path.EndsWith("/installstat"))
                {
                    Record("stats " + request.Url.PathAndQuery + " auth=" + request.Headers["Authorization"]);
                }
                else if (path.EndsWith("/collect"))
                {
                    var hits = request.HttpMethod == "POST"
                        ? new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                        : new[] { request.Url.Query.TrimStart('?') };
                    if (path.EndsWith("/debug/collect"))
                    {
                        answer = "{\"hitParsingResult\":[" + string.Join(",", hits.Select(Validate)) + "]}";
                    }
                    else
                    {
                        foreach (var hit in hits)
                            Record("hit " + hit);
                    }
                }
                else
                {
                    status = 404;
                    answer = "not found";
                }
            }

            context.Response.StatusCode = status;
            return answer;
        }

        private void Record(string line)
        {
            Received.Add(line);
            Console.WriteLine(line);
        }

        private static readonly Dictionary<string, string[]> RequiredByHitType = new Dictionary<string, string[]>
        {
            { "event", new[] { "ec", "ea" } },
            { "transaction", new[] { "ti" } },
            { "item", new[] { "ti", "in" } },
            { "social", new[] { "sn", "sa", "st" } },
            { "timing", new[] { "utc", "utv", "utt" } },
        };

        private static string Validate(string hit)
        {
            // System.Web's HttpUtility is not used: under Mono it swaps in the web configuration, hiding the program's appSettings
            var values = hit.Split('&').Select(pair => pair.Split(new[] { '=' }, 2))
                .GroupBy(pair => Uri.UnescapeDataString(pair[0]))
                .ToDictionary(group => group.Key, group => group.First().Length > 1 ? Uri.UnescapeDataString(group.First()[1].Replace('+', ' ')) : "");
            Func<string, bool> isMissing = key => !values.ContainsKey(key) || values[key] == "";
            var missing = new[] { "v", "tid", "t" }.Where(isMissing).ToList();
            if (isMissing("cid") && isMissing("uid"))
                missing.Add("cid");
            string[] forType;
            if (values.ContainsKey("t") && RequiredByHitType.TryGetValue(values["t"], out forType))
                missing.AddRange(forType.Where(isMissing));

            var messages = missing.Select(key => "{\"messageType\":\"ERROR\",\"description\":\"A value is required for parameter '" + key + "'.\",\"parameter\":\"" + key + "\"}");
            return "{\"valid\":" + (missing.Count == 0 ? "true" : "false") + ",\"hit\":\"" + hit.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\",\"parserMessage\":[" + string.Join(",", messages) + "]}";
        }
    }
}
