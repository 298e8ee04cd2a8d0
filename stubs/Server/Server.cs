// Stands in for the game's server: a small HTTP server on 127.0.0.1 that answers the addresses RestApi
// builds, from the JSON files in ServerData/ (copied from data/) and a little state per session token, kept in a
// state file when one is given.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        private static readonly byte[] BlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=");
        private static readonly byte[] BlankWav = Convert.FromBase64String("UklGRiQAAABXQVZFZm10IBAAAAABAAEAQB8AAIA+AAACABAAZGF0YQAAAAA=");

        private readonly string dataFolder;
        private readonly string stateFile;
        private string savedState;
        private readonly List<Route> routes = new List<Route>();
        private HttpListener listener;

        public int Port { get; private set; }

        private string BaseUrl { get { return "http://127.0.0.1:" + Port + "/"; } }

        /// <summary>Port 0 picks a free port on Start. The state is loaded from stateFile, if it exists, and written
        /// back to it after each call that changes it.</summary>
        public Server(int port = 0, string stateFile = null)
        {
            Port = port;
            dataFolder = Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location), "ServerData");
            this.stateFile = stateFile;
            if (stateFile != null && File.Exists(stateFile))
            {
                savedState = File.ReadAllText(stateFile);
                state = JsonConvert.DeserializeObject<State>(savedState);
            }
            LoadData();
            AddAccountRoutes();
            AddChapterRoutes();
            AddRewardRoutes();
            AddShopRoutes();
            AddContentRoutes();
        }

        public void Start()
        {
            if (Port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            listener = new HttpListener();
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            Task.Run(() => Loop(listener));
        }

        public void Stop()
        {
            if (listener != null) listener.Close();
            listener = null;
        }

        private async Task Loop(HttpListener l)
        {
            while (l.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await l.GetContextAsync(); }
                catch (Exception) { return; }
                try { Answer(ctx); }
                catch (Exception e) { Console.WriteLine("[server] " + e); }
            }
        }

        private JObject Load(string name)
        {
            return JObject.Parse(File.ReadAllText(Path.Combine(dataFolder, name)));
        }

        // ---------- requests ----------

        private class Call
        {
            public string[] Args;
            public NameValueCollection Query;
            public string Text;
            public JObject Body;
            public User User;

            public string Str(string key)
            {
                return Body == null ? null : (string)Body[key];
            }
        }

        private class Route
        {
            public string Method;
            public Regex Pattern;
            public bool Auth;
            public Func<Call, JToken> Handler;
        }

        private class Fail : Exception
        {
            public Fail(string message) : base(message) { }
        }

        /// <summary>method null = any method; auth = the call needs a valid session token.</summary>
        private void On(string method, string pattern, bool auth, Func<Call, JToken> handler)
        {
            routes.Add(new Route { Method = method, Pattern = new Regex("^" + pattern + "$"), Auth = auth, Handler = handler });
        }

        private void Answer(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath.Trim('/');
            byte[] bytes;
            string type = "application/json";
            int status = 200;
            if (path.StartsWith("files/"))
            {
                string ext = Path.GetExtension(path).ToLowerInvariant();
                bytes = ext == ".png" ? BlankPng : ext == ".wav" ? BlankWav : null;
                type = ext == ".png" ? "image/png" : "audio/wav";
            }
            else if (path.StartsWith("localization/"))
            {
                string file = Path.Combine(dataFolder, "localization", Path.GetFileName(path) + ".json");
                if (!File.Exists(file))
                    file = Path.Combine(dataFolder, "localization", (string)config.SelectToken("game.ux.languages.default") + ".json");
                bytes = Encoding.UTF8.GetBytes(JObject.Parse(File.ReadAllText(file)).ToString(Formatting.None));
            }
            else
            {
                JObject reply;
                try { reply = Dispatch(ctx.Request, path); }
                catch (Exception e)
                {
                    Console.WriteLine("[server] " + e);
                    reply = null;
                    status = 500;
                }
                Save();
                bytes = reply == null ? null : Encoding.UTF8.GetBytes(reply.ToString(Formatting.None).Replace("\"~/", "\"" + BaseUrl));
            }
            if (bytes == null)
            {
                if (status == 200) status = 404;
                bytes = new byte[0];
            }
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = type;
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        private void Save()
        {
            if (stateFile == null) return;
            string json = JsonConvert.SerializeObject(state, Formatting.Indented);
            if (json == savedState) return;
            File.WriteAllText(stateFile, json);
            savedState = json;
        }

        private JObject Dispatch(HttpListenerRequest req, string path)
        {
            foreach (Route route in routes)
            {
                Match m = route.Pattern.Match(path);
                if (!m.Success || (route.Method != null && route.Method != req.HttpMethod)) continue;

                var call = new Call { Query = req.QueryString, Args = new string[m.Groups.Count - 1] };
                for (int i = 1; i < m.Groups.Count; i++) call.Args[i - 1] = m.Groups[i].Value;
                using (var reader = new StreamReader(req.InputStream, Encoding.UTF8)) call.Text = reader.ReadToEnd();
                if (call.Text.TrimStart().StartsWith("{")) call.Body = JObject.Parse(call.Text);
                string auth = req.Headers["Authorization"] ?? req.Headers["token"];
                call.User = FindUser(auth == null ? null : auth.Replace("Bearer ", "").Trim());
                if (route.Auth && call.User == null)
                    return Envelope("error", "Your session has expired, please sign in again.", true, null, null);
                if (call.User != null) Refill(call.User);
                try
                {
                    JToken payload = route.Handler(call);
                    return Envelope("success", null, false, call.User, payload);
                }
                catch (Fail f)
                {
                    return Envelope("error", f.Message, false, call.User, null);
                }
            }
            return null;
        }

        private JObject Envelope(string status, string error, bool logout, User user, JToken payload)
        {
            return new JObject
            {
                ["status"] = status,
                ["errors"] = error == null ? new JArray() : new JArray(error),
                ["failback"] = new JObject { ["logout"] = logout, ["message"] = error ?? "" },
                ["session"] = user == null ? null : Session(user),
                ["payload"] = payload == null ? null : payload.DeepClone()
            };
        }

        private static int Int(JToken token)
        {
            return token == null || token.Type == JTokenType.Null ? 0 : (int)token;
        }

        private static int Seconds(DateTime until)
        {
            return Math.Max(0, (int)Math.Ceiling((until - DateTime.UtcNow).TotalSeconds));
        }
    }
}
