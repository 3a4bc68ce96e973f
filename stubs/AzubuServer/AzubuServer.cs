// Stand-in for the Azubu web API: GET /stream/broadcaster-key/<key> answers the stream of the
// broadcaster holding that key from the data below, and 404 with an error for an unknown key.
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public class AzubuServer : LocalHttpServer
    {
        private readonly JArray _broadcasters = JArray.Parse(@"[
  {key:'key-1001',stream_url:'rtmp://localhost/live',stream_name:'raid_night',user_name:'streamer',channel_name:'streamer'},
  {key:'key-1002',stream_url:'rtmp://localhost/live',stream_name:'speedruns',user_name:'runner',channel_name:'runner_tv'}]");

        public AzubuServer(string prefix) : base(prefix)
        {
        }

        public static void Main(string[] args)
        {
            Serve(new AzubuServer(args.Length > 0 ? args[0] : "http://localhost:8092/"), "Azubu web API stand-in");
        }

        protected override string Answer(HttpListenerContext context)
        {
            const string route = "/stream/broadcaster-key/";
            var path = context.Request.Url.AbsolutePath;
            var key = path.StartsWith(route) ? path.Substring(route.Length) : null;
            var found = _broadcasters.FirstOrDefault(b => (string)b["key"] == key);
            if (found == null)
            {
                context.Response.StatusCode = 404;
                return new JObject { ["error"] = "no broadcaster with key " + key }.ToString();
            }
            var data = (JObject)found.DeepClone();
            data.Remove("key");
            return new JObject { ["data"] = data }.ToString();
        }
    }
}
