// Stand-in for Twitch's sign-in, web API and chat servers and the leaderboard's GraphQL server, on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public sealed class Server
    {
        sealed class Peer
        {
            public StreamWriter writer;
            public string nick;
            public readonly HashSet<string> channels = new HashSet<string>();
            public void Send(string line) { lock (this) writer.WriteLine(line); }
        }

        static readonly JsonSerializerSettings Plain = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };
        readonly object sync = new object();
        readonly HttpListener http = new HttpListener();
        readonly TcpListener chat;
        readonly List<Peer> peers = new List<Peer>();
        readonly Dictionary<string, (string redirect, string scope)> codes = new Dictionary<string, (string, string)>();
        readonly Dictionary<string, bool> devices = new Dictionary<string, bool>();
        readonly Dictionary<string, string> userCodes = new Dictionary<string, string>();
        readonly HashSet<string> tokens = new HashSet<string>();
        readonly JArray entries = new JArray();
        readonly string user, secret, dataFile;

        public int HttpPort { get; }
        public int ChatPort { get; }
        public event Action<string> Said;

        Server(int httpPort, int chatPort, string user, string secret, string dataFile)
        {
            this.user = user;
            this.secret = secret;
            this.dataFile = dataFile;
            if (dataFile != null && File.Exists(dataFile)) entries = JsonConvert.DeserializeObject<JArray>(File.ReadAllText(dataFile), Plain);
            chat = new TcpListener(IPAddress.Loopback, chatPort);
            chat.Start();
            ChatPort = ((IPEndPoint)chat.LocalEndpoint).Port;
            if (httpPort == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                httpPort = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            HttpPort = httpPort;
            http.Prefixes.Add($"http://127.0.0.1:{httpPort}/");
            http.Start();
        }

        public static Server Start(int httpPort = 0, int chatPort = 0, string user = "streamer", string leaderboardSecret = null, string dataFile = null)
        {
            var server = new Server(httpPort, chatPort, user, leaderboardSecret, dataFile);
            Task.Run(server.AcceptHttp);
            Task.Run(server.AcceptChat);
            return server;
        }

        public void Stop()
        {
            http.Close();
            chat.Stop();
            lock (sync) foreach (var p in peers) p.writer.BaseStream.Close();
        }

        // Relays a viewer's chat message to every joined channel.
        public void Say(string viewer, string text)
        {
            viewer = viewer.ToLowerInvariant();
            lock (sync)
                foreach (var p in peers)
                    foreach (var channel in p.channels)
                        p.Send($":{viewer}!{viewer}@{viewer}.tmi.twitch.tv PRIVMSG #{channel} :{text}");
        }

        async Task AcceptChat()
        {
            while (true)
            {
                TcpClient client;
                try { client = await chat.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => ServeChat(client));
            }
        }

        void ServeChat(TcpClient client)
        {
            var stream = client.GetStream();
            var reader = new StreamReader(stream);
            var peer = new Peer { writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\r\n" } };
            string pass = null, line;
            try
            {
                while ((line = reader.ReadLine()) != null)
                {
                    var words = line.Split(' ', 2);
                    string arg = words.Length > 1 ? words[1] : "";
                    switch (words[0].ToUpperInvariant())
                    {
                        case "PASS": pass = arg; break;
                        case "NICK":
                            if (pass == null || !pass.StartsWith("oauth:") || pass.Length == 6)
                            {
                                peer.Send(":tmi.twitch.tv NOTICE * :Login authentication failed");
                                return;
                            }
                            peer.nick = arg.ToLowerInvariant();
                            peer.Send($":tmi.twitch.tv 001 {peer.nick} :Welcome, GLHF!");
                            lock (sync) peers.Add(peer);
                            break;
                        case "JOIN" when peer.nick != null:
                            foreach (var c in arg.Split(','))
                            {
                                var channel = c.Trim().TrimStart('#').ToLowerInvariant();
                                lock (sync) peer.channels.Add(channel);
                                peer.Send($":{peer.nick}!{peer.nick}@{peer.nick}.tmi.twitch.tv JOIN #{channel}");
                            }
                            break;
                        case "PRIVMSG" when peer.nick != null:
                            int colon = arg.IndexOf(" :", StringComparison.Ordinal);
                            var target = arg.Substring(0, colon).TrimStart('#');
                            var text = arg.Substring(colon + 2);
                            Said?.Invoke($"#{target} {peer.nick}: {text}");
                            lock (sync)
                                foreach (var p in peers.Where(p => p != peer && p.channels.Contains(target)))
                                    p.Send($":{peer.nick}!{peer.nick}@{peer.nick}.tmi.twitch.tv PRIVMSG #{target} :{text}");
                            break;
                        case "PING": peer.Send("PONG " + arg); break;
                        case "QUIT": return;
                    }
                }
            }
            catch (IOException) { }
            finally
            {
                lock (sync) peers.Remove(peer);
                client.Close();
            }
        }

        async Task AcceptHttp()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = await http.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => ServeHttp(context));
            }
        }

        void ServeHttp(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            string body = new StreamReader(request.InputStream).ReadToEnd();
            var query = HttpUtility.ParseQueryString(request.Url.Query);
            if (request.ContentType?.StartsWith("application/x-www-form-urlencoded") == true) query.Add(HttpUtility.ParseQueryString(body));
            int status;
            string answer, type = "application/json";
            try
            {
                lock (sync) (status, answer) = Route(request, query, body);
            }
            catch (Exception e)
            {
                (status, answer) = (400, Error(400, e.Message));
            }
            if (status == 302) response.RedirectLocation = answer;
            if (answer.StartsWith("<")) type = "text/html";
            var bytes = Encoding.UTF8.GetBytes(answer);
            response.StatusCode = status;
            response.ContentType = type;
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        (int, string) Route(HttpListenerRequest request, NameValueCollection p, string body)
        {
            switch (request.Url.AbsolutePath.TrimEnd('/'))
            {
                case "/oauth2/authorize":
                    var code = NewSecret(15);
                    codes[code] = (p["redirect_uri"], p["scope"]);
                    var sep = p["redirect_uri"].Contains('?') ? "&" : "?";
                    return (302, $"{p["redirect_uri"]}{sep}code={code}&scope={HttpUtility.UrlEncode(p["scope"])}&state={HttpUtility.UrlEncode(p["state"])}");
                case "/oauth2/token" when request.HttpMethod == "POST":
                    return Token(p);
                case "/oauth2/device" when request.HttpMethod == "POST":
                    var device = NewSecret(20);
                    var userCode = NewSecret(4).ToUpperInvariant();
                    devices[device] = false;
                    userCodes[userCode] = device;
                    return (200, new JObject
                    {
                        ["device_code"] = device, ["expires_in"] = 1800, ["interval"] = 5, ["user_code"] = userCode,
                        ["verification_uri"] = $"http://127.0.0.1:{HttpPort}/activate?device-code={userCode}",
                    }.ToString());
                case "/activate":
                    if (!userCodes.TryGetValue(p["device-code"] ?? "", out var deviceCode)) return (404, "<html><body>Unknown code</body></html>");
                    devices[deviceCode] = true;
                    return (200, "<html><body>Device authorized. You can close this window.</body></html>");
                case "/helix/users" when request.HttpMethod == "GET":
                    var bearer = request.Headers["Authorization"]?.Replace("Bearer ", "");
                    if (bearer == null || !tokens.Contains(bearer) || string.IsNullOrEmpty(request.Headers["Client-Id"]))
                        return (401, Error(401, "Invalid OAuth token"));
                    var login = user.ToLowerInvariant();
                    return (200, new JObject
                    {
                        ["data"] = new JArray(new JObject
                        {
                            ["id"] = "100000001", ["login"] = login, ["display_name"] = user, ["type"] = "", ["broadcaster_type"] = "",
                            ["description"] = "", ["created_at"] = "2020-01-01T00:00:00Z",
                        }),
                    }.ToString());
                case "/graphql" when request.HttpMethod == "POST":
                    if (secret != null && request.Headers["Authorization"] != "Bearer " + secret) return (401, Error(401, "Unauthorized"));
                    return (200, GraphQlAnswer(JsonConvert.DeserializeObject<JObject>(body, Plain)).ToString());
            }
            return (404, Error(404, "Not Found"));
        }

        (int, string) Token(NameValueCollection p)
        {
            string scope;
            switch (p["grant_type"])
            {
                case "authorization_code":
                    if (!codes.TryGetValue(p["code"] ?? "", out var issued) || issued.redirect != p["redirect_uri"] || string.IsNullOrEmpty(p["client_secret"]))
                        return (400, Error(400, "Invalid authorization code"));
                    codes.Remove(p["code"]);
                    scope = issued.scope;
                    break;
                case "urn:ietf:params:oauth:grant-type:device_code":
                    if (!devices.TryGetValue(p["device_code"] ?? "", out var authorized)) return (400, Error(400, "invalid device code"));
                    if (!authorized) return (400, Error(400, "authorization_pending"));
                    devices.Remove(p["device_code"]);
                    scope = p["scopes"];
                    break;
                default:
                    return (400, Error(400, "Invalid grant type"));
            }
            var token = NewSecret(15);
            tokens.Add(token);
            return (200, new JObject
            {
                ["access_token"] = token, ["expires_in"] = 14400, ["refresh_token"] = NewSecret(25),
                ["scope"] = new JArray((scope ?? "").Split(' ', '+').Where(s => s != "")), ["token_type"] = "bearer",
            }.ToString());
        }

        JObject GraphQlAnswer(JObject request)
        {
            var (field, alias, args, fields) = GraphQl.Parse((string)request["query"], request["variables"] as JObject);
            JToken result;
            switch (field.ToLowerInvariant())
            {
                case "insertbulk":
                    var datas = (JArray)args["datas"];
                    foreach (JObject data in datas)
                    {
                        var entry = (JObject)data.DeepClone();
                        entry["createdAt"] = DateTime.UtcNow.ToString("o");
                        entries.Add(entry);
                    }
                    if (dataFile != null) File.WriteAllText(dataFile, entries.ToString());
                    result = new JObject { ["count"] = datas.Count };
                    break;
                case "getmonthlydata":
                    var range = args.SelectToken("filter.range");
                    DateTime start = Date(range?["startMonth"]), end = Date(range?["endMonth"]);
                    int limit = (int?)args["limit"] ?? 0;
                    var rows = entries.Where(e => Date(e["createdAt"]) >= start && Date(e["createdAt"]) < end);
                    result = new JArray(limit > 0 ? rows.Take(limit) : rows);
                    break;
                default:
                    return new JObject { ["errors"] = new JArray(new JObject { ["message"] = $"Cannot query field \"{field}\" on the root type." }) };
            }
            return new JObject { ["data"] = new JObject { [alias ?? field] = Select(result, fields) } };
        }

        static JToken Select(JToken value, List<string> fields) =>
            fields.Count == 0 ? value
            : value is JArray list ? new JArray(list.Select(v => Select(v, fields)))
            : new JObject(fields.Select(f => new JProperty(f, value[f])));

        static DateTime Date(JToken value) => DateTime.Parse((string)value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);

        static string Error(int status, string message) => new JObject { ["status"] = status, ["message"] = message }.ToString();

        static string NewSecret(int bytes) => Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();
    }
}
