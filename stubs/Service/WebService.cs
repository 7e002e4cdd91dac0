// Stands in for the organisation's JSON web service (DB_MELBETOR_Json.svc), which can't be reached
// here. It answers POSTs of a JSON body at <prefix><method> with a compact JSON reply. Countries,
// topics and flash news come from data.json; users, messages, subscriptions and PINs are made by
// the calls and kept in memory. A PIN is "mailed" by writing the mail to the writer it is given.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MELBETOR.Service
{
    public class WebService : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly string path;
        readonly TextWriter mail;
        readonly JArray countries, topics, news;
        readonly List<JObject> users = new List<JObject>();
        readonly List<JObject> messages = new List<JObject>();
        readonly Dictionary<string, HashSet<string>> subscriptions = new Dictionary<string, HashSet<string>>();
        readonly Dictionary<string, string> pins = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        int lastUserId;

        public WebService(string prefix, TextWriter mail)
        {
            listener.Prefixes.Add(prefix);
            path = new Uri(prefix).AbsolutePath;
            this.mail = mail;
            using (var reader = new StreamReader(typeof(WebService).Assembly.GetManifestResourceStream("data.json")))
            {
                var data = JObject.Parse(reader.ReadToEnd());
                countries = (JArray)data["countries"];
                topics = (JArray)data["topics"];
                news = (JArray)data["news"];
            }
        }

        public void Start()
        {
            listener.Start();
            Task.Run(Serve);
        }

        public void Dispose() => listener.Close();

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                using (var response = context.Response)
                {
                    string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    string method = context.Request.Url.AbsolutePath.Substring(path.Length);
                    string reply;
                    lock (users) reply = Answer(method, body.Trim().Length > 0 ? JObject.Parse(body) : new JObject());
                    if (reply == null) response.StatusCode = 404;
                    else
                    {
                        var bytes = Encoding.UTF8.GetBytes(reply);
                        response.ContentType = "application/json; charset=utf-8";
                        response.OutputStream.Write(bytes, 0, bytes.Length);
                    }
                }
            }
        }

        static string Text(JObject body, string name) => (string)body[name] ?? "";
        static string Json(object value) => JsonConvert.SerializeObject(value, Formatting.None);
        static string Result(string result) => Json(new { RESULT1 = result });
        static string ResultList(string result) => Json(new[] { new { RESULT1 = result } });
        static string ListOr(IEnumerable<JToken> items, string idName) => items.Any() ? Json(items) : Json(new[] { new JObject { [idName] = "-1" } });

        JObject UserByEmail(string email) => users.Find(u => string.Equals((string)u["EMAIL"], email, StringComparison.OrdinalIgnoreCase));
        JObject UserById(string id) => users.Find(u => (string)u["ID"] == id);

        /// <summary>The reply to one call, or null for a method the service doesn't have.</summary>
        string Answer(string method, JObject body)
        {
            string first = Text(body, "RESULT1"), second = Text(body, "RESULT2");
            JObject user;
            switch (method)
            {
                case "country":
                    return ListOr(countries, "ID");
                case "reg/add":
                    if (Text(body, "EMAIL") == "" || Text(body, "PASSWORD") == "") return Result("-1");
                    if (UserByEmail(Text(body, "EMAIL")) != null) return Result("-2");
                    user = (JObject)body.DeepClone();
                    user["ID"] = (++lastUserId).ToString();
                    users.Add(user);
                    return Result((string)user["ID"]);
                case "reg/upd":
                    user = UserById(Text(body, "ID"));
                    if (user == null) return Result("-1");
                    foreach (var name in new[] { "NAME", "COUNTRY_ID", "DEVICE_ID" }) user[name] = body[name];
                    return Result((string)user["ID"]);
                case "reg/login":
                    user = UserByEmail(first);
                    if (user == null || (string)user["PASSWORD"] != second) return Json(new[] { new { ID = "-1" } });
                    var found = (JObject)user.DeepClone();
                    found.Remove("PASSWORD");
                    return Json(new[] { found });
                case "reg/chngpwd":
                    user = UserByEmail(first);
                    if (user == null) return ResultList("-1");
                    user["PASSWORD"] = second;
                    return ResultList("0");
                case "reg/del":
                    user = UserById(first);
                    if (user == null) return Result("0");
                    users.Remove(user);
                    subscriptions.Remove(first);
                    return Result(first);
                case "reg/fgtpwd":
                    user = UserByEmail(first);
                    if (user == null) return ResultList("-1");
                    string pin = RandomNumberGenerator.GetInt32(100000, 1000000).ToString();
                    pins[first] = pin;
                    mail.WriteLine("To: " + first + "\nSubject: MELBETOR password PIN\n\nYour PIN: " + pin + "\n");
                    return ResultList("0");
                case "reg/verify":
                    return ResultList(pins.TryGetValue(first, out var mailed) && mailed == second ? "OK" : "NO");
                case "contacts":
                    if (Text(body, "NAME") == "" || Text(body, "EMAIL") == "") return Result("-1");
                    messages.Add(body);
                    return Result(messages.Count.ToString());
                case "news":
                    subscriptions.TryGetValue(first, out var topicIds);
                    return ListOr(topics.Select(t => new JObject((JObject)t) { ["IS_SUBSCRIBED"] = topicIds != null && topicIds.Contains((string)t["ID"]) ? "Y" : "N" }), "ID");
                case "news/subs_unsubs":
                    if (UserById(first) == null) return ResultList("-1");
                    subscriptions[first] = new HashSet<string>(second.Split(',', StringSplitOptions.RemoveEmptyEntries));
                    return ResultList("0");
                case "news/getflashnews":
                    int.TryParse(first, out int count);
                    return ListOr(news.OrderByDescending(n => (string)n["DATE"], StringComparer.Ordinal).Take(count), "CONTENT_ID");
                default:
                    return null;
            }
        }
    }
}
