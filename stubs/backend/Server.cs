// Stand-in for the game's servers (backend and notices) and the pay station's token API: an HTTP server on a
// free 127.0.0.1 port, started at the first request, its first state read from seed.json beside this file.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using MadUtil;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Backend
{
    public static class Server
    {
        private const int ivSize = 32;
        private static HttpListener listener;
        private static string root;
        private static JObject state;

        // Every address goes here: the scheme and host become the loopback address, the path and query stay.
        public static string Address(string url)
        {
            lock (typeof(Server))
                if (listener == null) Start();
            return root + new Uri(url).PathAndQuery.TrimStart('/');
        }

        private static void Start()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            root = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener = new HttpListener();
            listener.Prefixes.Add(root);
            listener.Start();
            if (state == null) Reset();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        // The first state, from the seed; $USER is this machine's user name, as the sign-in stand-in uses it.
        public static void Reset()
        {
            string seed = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "stubs", "backend", "seed.json"));
            lock (typeof(Server)) state = JObject.Parse(seed.Replace("$USER", GooglePlayGames.PlayGamesSocial.UserName));
        }

        private static void Serve()
        {
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                string reply;
                lock (typeof(Server)) reply = Reply(context.Request.HttpMethod, context.Request.Url.AbsolutePath, body);
                context.Response.StatusCode = reply == null ? 404 : 200;
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(reply ?? "");
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private static string Reply(string method, string path, string body)
        {
            if (method == "GET") return state["notice"].ToString(Formatting.None);
            if (path.EndsWith("/token")) return new JObject { ["token"] = Guid.NewGuid().ToString("N") }.ToString(Formatting.None);
            // The body goes as written: name=value pairs, not URL-decoded.
            var form = body.Split('&').Select(p => p.Split('=', 2)).ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : "");
            string json = MadCrypt.AESDecrypt256(form["data"], addon_ralvaren.ralvarenKey, ivSize);
            JObject answer = json == null ? null : Answer(form["function"], JObject.Parse(json));
            return answer == null ? null : MadCrypt.AESEncrypt256(answer.ToString(Formatting.None), addon_ralvaren.ralvarenKey, ivSize);
        }

        private static JObject Answer(string function, JObject req)
        {
            string userId = (string)req["userId"];
            switch (function)
            {
                case "userDataBackup":
                    state["backups"][(string)req["uid"]] = req["data"];
                    return new JObject { ["success"] = true };
                case "userDataRestore":
                    JToken kept = state["backups"][(string)req["uid"]];
                    return kept == null ? new JObject { ["success"] = false } : new JObject { ["success"] = true, ["detail"] = kept };
                case "confirmCoupon":
                    JToken coupon = state["coupons"][(string)req["coupon"]];
                    if (coupon == null) return new JObject { ["success"] = false, ["detail"] = 1 };
                    JArray used = (JArray)coupon["used"];
                    if (used.Any(u => (string)u == userId)) return new JObject { ["success"] = false, ["detail"] = 2 };
                    used.Add(userId);
                    return new JObject { ["success"] = true, ["item"] = coupon["item"] };
                case "getMailList":
                    return new JObject { ["result"] = state["mail"][userId ?? ""] ?? new JArray() };
                case "confirmMail":
                    string[] ids = req["mailId"].Select(i => (string)i).ToArray();
                    foreach (JArray box in ((JObject)state["mail"]).Properties().Select(p => p.Value).OfType<JArray>())
                        foreach (JToken mail in box.Where(m => ids.Contains((string)m["mailId"])).ToList()) mail.Remove();
                    return new JObject { ["success"] = true };
                case "getBannedUser":
                    bool banned = state["banned"].Any(b => (string)b == userId);
                    return new JObject { ["success"] = true, ["info"] = banned ? 0 : 1 };
                case "getXsollaPayLoad":
                    string payload = Guid.NewGuid().ToString("N");
                    state["payloads"][payload] = new JObject { ["userId"] = userId };
                    return new JObject { ["success"] = true, ["developerPayLoad"] = payload };
                case "requestXsollaItem":
                    JToken asked = state["payloads"][(string)req["developerPayLoad"] ?? ""];
                    if (asked == null) return new JObject { ["success"] = false, ["info"] = 1 };
                    if (asked["paymentData"] == null) return new JObject { ["success"] = false, ["info"] = 2 };
                    asked.Parent.Remove();
                    return new JObject { ["success"] = true, ["paymentData"] = asked["paymentData"] };
            }
            return null;
        }

        // For a test's own call only: the newest payload of this user is paid with sku, as an item or a currency.
        public static void MarkPaid(string userId, string sku, bool asCurrency)
        {
            lock (typeof(Server))
            {
                JToken asked = ((JObject)state["payloads"]).Properties().Last(p => (string)p.Value["userId"] == userId).Value;
                asked["paymentData"] = asCurrency
                    ? new JObject { ["virtual_currency"] = new JObject { ["name"] = sku, ["sku"] = sku, ["quantity"] = 1 } }
                    : new JObject { ["virtual_items"] = new JObject { ["items"] = new JArray(new JObject { ["sku"] = sku, ["amount"] = 1 }) } };
            }
        }
    }
}
