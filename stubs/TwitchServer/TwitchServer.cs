// Stand-in for the Twitch web API (kraken v3 and the chat depot's room memberships), answering from
// the users, channels, follows and subscriptions held below. It issues OAuth tokens for the app's
// client id and secret (password grant: a user's password; authorization_code grant: a code it
// holds), and asks for the token on the owner-only routes. Its ingest list names one ingest on this
// server's own port and one on a closed port, so that a ping test ranks them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public class TwitchServer : LocalHttpServer
    {
        public const string ClientId = "app-client", ClientSecret = "app-secret";

        private readonly int _port;
        private readonly Dictionary<string, string> _passwords = new Dictionary<string, string> { { "streamer", "secret" }, { "fan1", "fan1pass" }, { "fan2", "fan2 & pass+1%" } };
        private readonly Dictionary<string, string> _codes = new Dictionary<string, string> { { "auth-code-1001", "streamer" } };
        private readonly Dictionary<string, string> _tokens = new Dictionary<string, string>();
        private readonly JArray _users = JArray.Parse(@"[
  {_id:1001,name:'streamer',display_name:'Streamer',logo:'http://localhost/logo/1001.png',created_at:'2014-01-02T10:00:00Z',updated_at:'2016-05-01T10:00:00Z'},
  {_id:1002,name:'fan1',display_name:'Fan One',logo:null,created_at:'2015-03-04T10:00:00Z',updated_at:'2016-02-01T10:00:00Z'},
  {_id:1003,name:'fan2',display_name:'Fan Two',logo:null,created_at:'2015-06-07T10:00:00Z',updated_at:'2016-03-01T10:00:00Z'}]");
        private readonly JObject _channels = JObject.Parse(@"{
  streamer:{name:'streamer',game:'Dota 2',status:'Ranked games',delay:0,stream_key:'live_1001_d4c3b2a1',logo:'http://localhost/logo/1001.png',url:'http://localhost/streamer',viewers:42,
    follows:[{name:'fan1',created_at:'2015-04-01T12:00:00Z'},{name:'fan2',created_at:'2015-07-01T12:00:00Z'}],
    subscriptions:[{_id:'sub-1',name:'fan2',created_at:'2016-01-01T12:00:00Z'}]}}");

        public TwitchServer(int port) : base("http://localhost:" + port + "/")
        {
            _port = port;
        }

        public static void Main(string[] args)
        {
            Serve(new TwitchServer(args.Length > 0 ? int.Parse(args[0]) : 8091), "Twitch web API stand-in");
        }

        protected override string Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath.TrimEnd('/').Split('/').Skip(1).ToArray();
            var query = request.QueryString;
            string body;
            using (var reader = new StreamReader(request.InputStream))
                body = reader.ReadToEnd();
            var auth = request.Headers["Authorization"];
            string user;
            _tokens.TryGetValue(auth != null && auth.StartsWith("OAuth ") ? auth.Substring(6) : query["oauth_token"] ?? "", out user);

            if (path.Length == 1 && path[0] == "room_memberships")
                return user == null ? Error(context, 401, "invalid oauth token") : RoomMemberships(user);
            if (path.Length < 2 || path[0] != "kraken")
                return Error(context, 404, "no route " + request.Url.AbsolutePath);
            if (request.Headers["Client-ID"] != ClientId)
                return Error(context, 400, "unknown client id");

            var channel = path.Length > 2 ? _channels[path[2]] as JObject : null;
            switch (path[1])
            {
                case "oauth2":
                    return Token(context, ParseForm(body));
                case "ingests":
                    return new JObject { ["ingests"] = new JArray(
                        Ingest(1, "Local", _port, true),
                        Ingest(2, "Closed port", 9, false)) }.ToString();
                case "channel":
                    if (user == null)
                        return Error(context, 401, "token required");
                    return Channel((JObject)_channels[user]).ToString();
                case "streams":
                    return new JObject { ["stream"] = channel == null ? null : new JObject { ["viewers"] = channel["viewers"] } }.ToString();
            }
            if (channel == null || path[1] != "channels")
                return Error(context, 404, "no route " + request.Url.AbsolutePath);
            var owner = user == (string)channel["name"];
            var action = path.Length > 3 ? path[3] : "";
            if (action == "follows")
                return Page(request, channel, "follows", f => new JObject { ["created_at"] = f["created_at"] });
            if (!owner)
                return Error(context, 401, "the channel owner's token is required");
            if (action == "subscriptions")
                return Page(request, channel, "subscriptions", s => new JObject { ["_id"] = s["_id"], ["created_at"] = s["created_at"] });
            if (action == "commercial")
            {
                int length;
                if (!int.TryParse(ParseForm(body)["length"], out length) || length < 30 || length > 180 || length % 30 != 0)
                    return Error(context, 422, "length must be 30, 60, 90, 120, 150 or 180");
                context.Response.StatusCode = 204;
                return "";
            }
            var form = ParseForm(body);
            foreach (var field in new[] { "status", "game", "delay" })
                if (form["channel[" + field + "]"] != null)
                    channel[field] = form["channel[" + field + "]"];
            return Channel(channel).ToString();
        }

        private string Token(HttpListenerContext context, System.Collections.Specialized.NameValueCollection form)
        {
            if (form["client_id"] != ClientId || form["client_secret"] != ClientSecret)
                return Error(context, 400, "invalid client");
            string user = null, password;
            if (form["grant_type"] == "password" && _passwords.TryGetValue(form["username"] ?? "", out password) && password == form["password"])
                user = form["username"];
            else if (form["grant_type"] == "authorization_code")
                _codes.TryGetValue(form["code"] ?? "", out user);
            if (user == null)
                return Error(context, 400, "invalid grant");
            var token = Guid.NewGuid().ToString("N");
            _tokens[token] = user;
            return new JObject { ["access_token"] = token, ["scope"] = new JArray((form["scope"] ?? "user_read").Split(' ', '+')) }.ToString();
        }

        private static JObject Channel(JObject channel)
        {
            var answer = (JObject)channel.DeepClone();
            foreach (var list in new[] { "viewers", "follows", "subscriptions" })
                answer.Remove(list);
            return answer;
        }

        private JObject Ingest(int id, string name, int port, bool isDefault)
        {
            return new JObject
            {
                ["_id"] = id, ["name"] = name, ["url_template"] = "rtmp://localhost:" + port + "/app/{stream_key}",
                ["default"] = isDefault, ["availability"] = 1.0
            };
        }

        private JObject User(string name)
        {
            var user = (JObject)_users.First(u => (string)u["name"] == name).DeepClone();
            user["_links"] = new JObject { ["self"] = "http://localhost:" + _port + "/kraken/users/" + name };
            return user;
        }

        private string Page(HttpListenerRequest request, JToken channel, string list, Func<JToken, JObject> item)
        {
            int limit, offset;
            if (!int.TryParse(request.QueryString["limit"], out limit))
                limit = 25;
            int.TryParse(request.QueryString["offset"], out offset);
            var all = channel[list].OrderBy(e => (string)e["created_at"]).ToList();
            if (request.QueryString["direction"] == "desc")
                all.Reverse();
            var self = "http://localhost:" + _port + request.Url.AbsolutePath + "?direction=" + (request.QueryString["direction"] ?? "asc") + "&limit=" + limit;
            var items = new JArray();
            foreach (var entry in all.Skip(offset).Take(limit))
            {
                var answer = item(entry);
                answer["_links"] = new JObject { ["self"] = self.Split('?')[0] + "/" + entry["name"] };
                answer["user"] = User((string)entry["name"]);
                items.Add(answer);
            }
            return new JObject
            {
                ["_total"] = all.Count, [list] = items,
                ["_links"] = new JObject { ["self"] = self + "&offset=" + offset, ["next"] = self + "&offset=" + (offset + limit) }
            }.ToString();
        }

        private string RoomMemberships(string user)
        {
            var memberships = new JArray();
            foreach (var channel in _channels.Properties().Select(p => p.Value))
            {
                var name = (string)channel["name"];
                if (name != user && channel["follows"].All(f => (string)f["name"] != user))
                    continue;
                memberships.Add(new JObject
                {
                    ["room"] = new JObject
                    {
                        ["irc_channel"] = "#" + name, ["owner_id"] = _users.First(u => (string)u["name"] == name)["_id"],
                        ["display_name"] = channel["name"], ["servers"] = new JArray("localhost:6667")
                    },
                    ["is_owner"] = name == user, ["is_mod"] = name == user, ["is_confirmed"] = true, ["is_banned"] = false,
                    ["created_at"] = "2015-01-01T00:00:00Z"
                });
            }
            return new JObject { ["memberships"] = memberships }.ToString();
        }

        private static string Error(HttpListenerContext context, int status, string message)
        {
            context.Response.StatusCode = status;
            return new JObject { ["error"] = message, ["status"] = status }.ToString();
        }
    }
}
