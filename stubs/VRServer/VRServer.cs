// Stand-in for the outside VR store API: serves the routes that Ixtelin.VR.VRClient calls (/<version>/<route>)
// from data it holds in memory, and keeps what is posted. A refused request gets a 4xx status and
// {"description": "..."}, the form the client's ExceptionFactory reads. The request signature is not checked.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public class VRServer : LocalHttpServer
    {
        private readonly JArray _products = JArray.Parse(@"[
  {id:1,name:'Space Drift',description:'Fly a ship through an asteroid field.',size:'1.5 GB',groups:['editor_picks','popular'],categories:['full_game'],
   genres:['action','simulation'],platforms:['windows'],package_format:'zip',devices:[1,3],downloads:40,
   sale:{price:9.99,original_price:14.99,currency:'USD',release_time:'2016-05-01T00:00:00',release_status:'released',is_show_price:true},
   videos:[{thumbnail:'drift.jpg',source:'drift.mp4'}],screenshots:[{thumbnail:'drift1_s.jpg',source:'drift1.jpg'}]},
  {id:2,name:'Museum Walk',description:'A quiet tour of a museum.',size:'300 MB',groups:['new_noteworthy'],categories:['experience'],
   genres:['exploration'],platforms:['windows','mac'],package_format:'custom_exe',devices:[1,2],downloads:12,
   sale:{price:0,original_price:0,currency:'USD',release_time:'2016-08-10T00:00:00',release_status:'released',is_show_price:false}},
  {id:3,name:'Space Puzzle',description:'Turn rooms until the doors line up.',size:'120 MB',groups:['upcoming'],categories:['pre_release','coming_soon'],
   genres:['puzzle'],platforms:['windows','linux'],package_format:'zip',devices:[2],downloads:3,
   sale:{price:4.99,original_price:4.99,currency:'USD',release_time:'2017-01-20T00:00:00',release_status:'pre_release',is_show_price:true}}]");
        private readonly JArray _regions = JArray.Parse("[{name:'Americas',status:'green',supported_countries:['US','CA','BR']},{name:'Europe',status:'maintenance',supported_countries:['DE','FR']}]");
        private readonly JArray _exchangeRates = JArray.Parse("[{currency:'USD',exchanges:[{currency:'EUR',rate:0.95},{currency:'TWD',rate:32.1}]}]");
        private readonly JArray _deviceTypes = JArray.Parse("[{id:1,name:'Headset'},{id:2,name:'Controller'}]");
        private readonly JArray _devices = JArray.Parse("[{id:1,name:'Vive',device_type:1},{id:2,name:'Vive Controller',device_type:2},{id:3,name:'Rift',device_type:1}]");
        private readonly List<JObject> _reviews = new List<JObject>(), _comments = new List<JObject>();
        private readonly Dictionary<string, List<int>> _userDevices = new Dictionary<string, List<int>>();
        public readonly List<JObject> Feedback = new List<JObject>();
        private int _nextId = 1;

        public VRServer(string prefix) : base(prefix)
        {
        }

        public static void Main(string[] args)
        {
            Serve(new VRServer(args.Length > 0 ? args[0] : "http://localhost:8088/"), "VR store stand-in");
        }

        private class Refusal : Exception
        {
            public readonly int Status;
            public Refusal(int status, string description) : base(description) { Status = status; }
        }

        protected override string Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var body = ParseForm(new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd());
            var route = string.Join("/", request.Url.AbsolutePath.Trim('/').Split('/').Skip(1));
            var user = request.Headers["Account"] ?? "";
            try
            {
                lock (this)
                {
                    return Route(request.HttpMethod + " " + route, request.QueryString, body, user).ToString();
                }
            }
            catch (Refusal refusal)
            {
                context.Response.StatusCode = refusal.Status;
                return new JObject { ["description"] = refusal.Message }.ToString();
            }
        }

        private JObject Route(string call, NameValueCollection query, NameValueCollection form, string user)
        {
            var id = call.Split('/').Last();
            switch (call)
            {
                case "GET server_time":
                    return new JObject { ["server_timestamp"] = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds };
                case "GET regions":
                    return new JObject { ["regions"] = _regions };
                case "GET exchange_rates":
                    return new JObject { ["exchange_rates"] = _exchangeRates };
                case "GET products":
                    return PageOf("products", FindProducts(query), query);
                case "GET products/spelling_suggestion":
                    return Suggestions(_products, query);
                case "GET reviews":
                    return PageOf("reviews", _reviews.Where(r => (int)r["product_id"] == Int(query["product_id"])).Select(r => ReviewJson(r, user)), query);
                case "POST reviews":
                    var product = Find(_products, Int(form["product_id"]), "Product");
                    if (_reviews.Any(r => r["product_id"] == product["id"] && (string)r["user"]["account"] == user))
                        throw new Refusal(409, "This user has reviewed the product already");
                    _reviews.Add(new JObject { ["id"] = _nextId++, ["product_id"] = product["id"], ["content"] = form["content"],
                        ["rating_score"] = double.Parse(form["rating_score"], System.Globalization.CultureInfo.InvariantCulture),
                        ["create_time"] = DateTime.UtcNow.ToString("s"), ["update_time"] = DateTime.UtcNow.ToString("s"), ["user"] = UserJson(user),
                        ["report"] = "unreported", ["votes"] = new JObject() });
                    return new JObject();
                case "GET comments":
                    return PageOf("comments", _comments.Where(c => (int)c["review_id"] == Int(query["review_id"])), query);
                case "POST comments":
                    var review = Find(_reviews, Int(form["review_id"]), "Review");
                    _comments.Add(new JObject { ["id"] = _nextId++, ["review_id"] = review["id"], ["content"] = form["content"],
                        ["create_time"] = DateTime.UtcNow.ToString("s"), ["user"] = UserJson(user) });
                    return new JObject();
                case "GET device_types":
                    return PageOf("device_types", _deviceTypes, new NameValueCollection());
                case "GET devices":
                    return PageOf("devices", FindDevices(query, _devices), query);
                case "GET devices/spelling_suggestion":
                    return Suggestions(FindDevices(query, _devices), query);
                case "GET user_devices":
                    return PageOf("devices", FindDevices(query, _devices.Where(d => UserDevices(user).Contains((int)d["id"]))), query);
                case "POST user_devices":
                    var device = Find(_devices, Int(form["device_id"]), "Device");
                    if (!UserDevices(user).Contains((int)device["id"]))
                        UserDevices(user).Add((int)device["id"]);
                    return new JObject();
                case "POST device_feedback":
                case "POST product_feedback":
                    if (string.IsNullOrEmpty(form["name"]))
                        throw new Refusal(400, "A name is needed");
                    Feedback.Add(new JObject { ["kind"] = call.Substring(5), ["name"] = form["name"], ["url"] = form["url"], ["comment"] = form["comment"], ["user"] = user });
                    return new JObject();
            }
            switch (call.Substring(0, call.Length - id.Length))
            {
                case "GET products/":
                    return (JObject)WithRating(Find(_products, Int(id), "Product"));
                case "GET products/download/":
                    var product = Find(_products, Int(id), "Product");
                    product["downloads"] = (int)product["downloads"] + 1;
                    return new JObject();
                case "PUT reviews/reports/":
                    Find(_reviews, Int(id), "Review")["report"] = form["flag"];
                    return new JObject();
                case "PUT reviews/approvals/":
                    Find(_reviews, Int(id), "Review")["votes"][user] = form["flag"];
                    return new JObject();
                case "GET reviews/user_reviews/":
                    var own = _reviews.FirstOrDefault(r => (int)r["product_id"] == Int(id) && (string)r["user"]["account"] == user);
                    if (own == null)
                        throw new Refusal(404, "This user has no review of the product");
                    return ReviewJson(own, user);
                case "DELETE user_devices/":
                    if (!UserDevices(user).Remove(Int(id)))
                        throw new Refusal(404, "Device not in the user's list");
                    return new JObject();
            }
            throw new Refusal(404, "Unknown route: " + call);
        }

        private IEnumerable<JToken> FindProducts(NameValueCollection query)
        {
            var found = _products.Where(p => Matches(p, query["key"])
                && Intersects(p["groups"], query["group"]) && Intersects(p["categories"], query["categories"])
                && Intersects(p["platforms"], query["platforms"]) && Intersects(p["genres"], query["genres"]));
            foreach (var devices in query.AllKeys.Where(k => k.StartsWith("devices_")))
                found = found.Where(p => Intersects(p["devices"], query[devices]));
            switch (query["order"])
            {
                case "a_z": return found.OrderBy(p => (string)p["name"]);
                case "release_date": return found.OrderByDescending(p => (string)p["sale"]["release_time"]);
                case "highest_rated": return found.OrderByDescending(p => Rating(p)["score"].Value<double>());
                default: return found.OrderByDescending(p => (int)p["downloads"]);
            }
        }

        private static IEnumerable<JToken> FindDevices(NameValueCollection query, IEnumerable<JToken> devices)
        {
            return devices.Where(d => Matches(d, query["key"]) && Intersects(new JArray(d["device_type"]), query["device_types"]));
        }

        private JObject PageOf(string name, IEnumerable<JToken> items, NameValueCollection query)
        {
            var all = items.Select(i => i["sale"] != null ? WithRating(i) : i).ToList();
            var offset = query["offset"] == null ? 0 : Int(query["offset"]);
            var count = query["count"] == null ? all.Count : Int(query["count"]);
            return new JObject { ["offset"] = offset, ["count"] = count, ["total"] = all.Count, [name] = new JArray(all.Skip(offset).Take(count)) };
        }

        private JObject Suggestions(IEnumerable<JToken> items, NameValueCollection query)
        {
            return new JObject { ["tips"] = new JArray(items.Where(i => Matches(i, query["key"])).Select(i => i["name"]).Take(Int(query["count"]))) };
        }

        private JToken WithRating(JToken product)
        {
            var copy = product.DeepClone();
            copy["rating"] = Rating(product);
            return copy;
        }

        private JObject Rating(JToken product)
        {
            var scores = _reviews.Where(r => r["product_id"].Equals(product["id"])).Select(r => (double)r["rating_score"]).ToList();
            return new JObject { ["score"] = scores.Count == 0 ? 0 : Math.Round(scores.Average(), 2), ["count"] = scores.Count };
        }

        private JObject ReviewJson(JObject review, string user)
        {
            var copy = (JObject)review.DeepClone();
            var votes = ((JObject)review["votes"]).Properties().Select(v => (string)v.Value).ToList();
            copy["comments_count"] = _comments.Count(c => c["review_id"].Equals(review["id"]));
            copy["approvals_count"] = votes.Count(v => v == "approval");
            copy["disapprovals_count"] = votes.Count(v => v == "disapproval");
            copy["approval"] = review["votes"][user] ?? "none";
            return copy;
        }

        private static JObject UserJson(string account)
        {
            return new JObject { ["account"] = account, ["nick_name"] = account.Split('@')[0], ["avatar"] = "" };
        }

        private List<int> UserDevices(string user)
        {
            if (!_userDevices.ContainsKey(user))
                _userDevices[user] = new List<int>();
            return _userDevices[user];
        }

        private static JToken Find(IEnumerable<JToken> items, int id, string what)
        {
            var item = items.FirstOrDefault(i => (int)i["id"] == id);
            if (item == null)
                throw new Refusal(404, what + " " + id + " not found");
            return item;
        }

        private static bool Matches(JToken item, string key)
        {
            return string.IsNullOrEmpty(key) || ((string)item["name"]).IndexOf(key, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        // An empty list, or one holding "all", lets everything through.
        private static bool Intersects(JToken values, string wanted)
        {
            var list = (wanted ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            return list.Length == 0 || list.Contains("all") || (values ?? new JArray()).Any(v => list.Contains((string)v));
        }

        private static int Int(string s)
        {
            int value;
            if (!int.TryParse(s, out value))
                throw new Refusal(400, "Not a number: " + s);
            return value;
        }
    }
}
