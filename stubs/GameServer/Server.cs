// Stand-in of the game's server: an HTTP server on 127.0.0.1 (System.Net.HttpListener) that answers the API paths the
// client calls, with the envelope the client expects (Envelope.cs), encrypted as the client's SecurityService does
// (Security.cs), built from the request and a small in-memory state (State.cs, MasterStore.cs). Websocket paths are
// accepted through HttpListener's AcceptWebSocketAsync (WebSockets.cs). Not a rebuild of the real server.
//
// Use: var server = new Server(masterPath, stateFile); server.Start(); ... server.Url ... server.Stop();
// The client reaches it through GAME_HOST_MAP="*.game.example=127.0.0.1:<port>" (UnityEngine.WebHostMap) or
// server.HostMapSpec; after startup the client uses the server_url this server hands out (its own address).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
    /// <summary>What a path needs before its handler runs.</summary>
    public enum Access
    {
        /// <summary>Anyone (checkstatus, log/retry).</summary>
        Open,
        /// <summary>A session from checkstatus (x-session): startup, register, login.</summary>
        Session,
        /// <summary>A logged-in user (x-token).</summary>
        Token
    }

    public delegate ApiReply ApiHandler(ApiCall call);

    public sealed class Server : IDisposable
    {
        private sealed class Route
        {
            public ApiHandler Handler;
            public Access Access;
            public bool AlwaysEncrypt;
            public bool Mutates;
        }

        private readonly Dictionary<string, Route> _routes = new Dictionary<string, Route>(StringComparer.Ordinal);
        private HttpListener _listener;
        private Task _loop;
        private CancellationTokenSource _stop;
        private readonly object _saveLock = new object();

        public State State { get; private set; }
        public MasterStore Master { get; private set; }
        public WebSockets Sockets { get; private set; }

        /// <summary>The file the state is kept in (null: memory only).</summary>
        public string StateFile { get; private set; }
        public int Port { get; private set; }
        /// <summary>"http://127.0.0.1:PORT" (no trailing slash, as the client's URL templates expect).</summary>
        public string Url { get; private set; }
        /// <summary>The GAME_HOST_MAP value that points the client's placeholder hosts at this server.</summary>
        public string HostMapSpec
        {
            get { return "*.game.example=127.0.0.1:" + Port + ",game.example=127.0.0.1:" + Port + ",noti.example=127.0.0.1:" + Port; }
        }
        public bool IsRunning { get { return _listener != null && _listener.IsListening; } }

        /// <summary>Minutes the client's clock may differ from the server's (startup "delta_time_limit"; below 0 the
        /// client skips the time check).</summary>
        public long DeltaTimeLimitMinutes { get; set; } = 5;
        /// <summary>Further startup settings (GameSetting.ParseObject keys), merged over the ones built from the request.
        /// Default: no real-time room search and the guild API over HTTP, so My Page opens no socket by itself.</summary>
        public JsonObject StartupSettings { get; } = new JsonObject
        {
            ["search_room_real_time"] = false,
            ["is_api_guild_ws"] = false,
        };
        /// <summary>When set, checkstatus answers 503 (maintenance) with this message.</summary>
        public string Maintenance { get; set; }
        /// <summary>Users whose data is being restored: check_restore answers 600 for them.</summary>
        public HashSet<string> RestoringUsers { get; } = new HashSet<string>();

        /// <summary>Where log lines go (default: the console, prefixed "[GameServer]").</summary>
        public Action<string> Log { get; set; }
        /// <summary>Paths asked for that no handler answers ("METHOD /path"), in order.</summary>
        public List<string> UnknownPaths { get; } = new List<string>();
        /// <summary>Every call handled ("METHOD /path -> status"), in order.</summary>
        public List<string> CallLog { get; } = new List<string>();

        /// <param name="masterPath">The master SQL text asset (null: searched upward for src/Resources/Tutorial/adr/pro/master).</param>
        /// <param name="stateFile">A JSON file to keep users and their data in across runs (null: memory only).</param>
        public Server(string masterPath = null, string stateFile = null)
        {
            Log = line => Console.WriteLine("[GameServer] " + line);
            string path = masterPath ?? MasterStore.FindDefaultPath();
            Master = MasterStore.Load(path);
            State = new State();
            StateFile = stateFile;
            if (!string.IsNullOrEmpty(stateFile)) State.LoadFrom(stateFile);
            Sockets = new WebSockets(this);
            Account.Map(this);
            MasterData.Map(this);
            UserData.Map(this);
            ActionLog.Map(this);
            StartPath.Map(this);
            WordCheck.Map(this);
            Collection.Map(this);
            Codes.Map(this);
            Crm.Map(this);
            MyPage.Map(this);
            ServerTime.Map(this);
            Backup.Map(this);
            Shop.Map(this);
            Friends.Map(this);
            Rental.Map(this);
            RentalSocket.Map(this);
            Quest.Map(this);
            Arena.Map(this);
            ProtobufSocket.Map(this);
            Guild.Map(this);
        }

        /// <summary>Adds (or replaces) the handler of an API path such as "/api/user/login".</summary>
        public void Map(string path, ApiHandler handler, Access access, bool alwaysEncrypt = false, bool mutates = false)
        {
            _routes[Normalize(path)] = new Route { Handler = handler, Access = access, AlwaysEncrypt = alwaysEncrypt, Mutates = mutates };
        }

        /// <summary>The handler of an API path, or null (the guild socket's API tunnel runs it).</summary>
        public ApiHandler HandlerOf(string path)
        {
            Route r;
            return _routes.TryGetValue(Normalize(path), out r) ? r.Handler : null;
        }

        public bool Handles(string path)
        {
            return _routes.ContainsKey(Normalize(path));
        }

        public IEnumerable<string> Paths { get { return _routes.Keys; } }

        /// <summary>Starts listening on http://127.0.0.1:port/ (0: a free port is chosen). Returns the port.</summary>
        public int Start(int port = 0)
        {
            if (_listener != null) throw new InvalidOperationException("already started");
            for (int attempt = 0; ; attempt++)
            {
                int p = port > 0 ? port : FreePort();
                HttpListener l = new HttpListener();
                l.Prefixes.Add("http://127.0.0.1:" + p + "/");
                try
                {
                    l.Start();
                }
                catch (HttpListenerException)
                {
                    l.Close();
                    if (port > 0 || attempt >= 5) throw;
                    continue;
                }
                _listener = l;
                Port = p;
                break;
            }
            Url = "http://127.0.0.1:" + Port;
            _stop = new CancellationTokenSource();
            _loop = Task.Run(AcceptLoop);
            Log("listening on " + Url + " (master rows: " + Master.RowCount + " from " + (Master.SourcePath ?? "no file") +
                ", master version " + Master.Version + ")");
            if (Master.SourcePath == null) Log("no master file found: master data is empty");
            else if (!Master.HasFileVersion) Log("the master file has no DataVersion row '1000' > 0: the server serves its rows as master version " + Master.Version);
            return Port;
        }

        public void Stop()
        {
            HttpListener l = _listener;
            if (l == null) return;
            _listener = null;
            try { _stop.Cancel(); } catch (ObjectDisposedException) { }
            Sockets.CloseAll();
            try { l.Stop(); } catch (ObjectDisposedException) { }
            try { l.Close(); } catch (ObjectDisposedException) { }
            try { _loop.Wait(2000); } catch (AggregateException) { }
            SaveState();
            Log("stopped");
        }

        public void Dispose()
        {
            Stop();
        }

        private static int FreePort()
        {
            TcpListener t = new TcpListener(IPAddress.Loopback, 0);
            t.Start();
            int p = ((IPEndPoint)t.LocalEndpoint).Port;
            t.Stop();
            return p;
        }

        private async Task AcceptLoop()
        {
            HttpListener l = _listener;
            while (l != null && l.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = await l.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    break;
                }
                _ = Task.Run(() => Serve(ctx));
            }
        }

        private static string Normalize(string path)
        {
            if (string.IsNullOrEmpty(path)) return "/";
            while (path.Contains("//")) path = path.Replace("//", "/");
            if (path.Length > 1 && path.EndsWith("/", StringComparison.Ordinal)) path = path.TrimEnd('/');
            return path;
        }

        private async Task Serve(HttpListenerContext ctx)
        {
            string path = Normalize(ctx.Request.Url.AbsolutePath);
            try
            {
                if (ctx.Request.IsWebSocketRequest)
                {
                    await Sockets.Accept(ctx, path).ConfigureAwait(false);
                    return;
                }
                byte[] body;
                using (MemoryStream ms = new MemoryStream())
                {
                    await ctx.Request.InputStream.CopyToAsync(ms).ConfigureAwait(false);
                    body = ms.ToArray();
                }
                Handle(ctx, path, body);
            }
            catch (Exception e)
            {
                Log("error serving " + path + ": " + e);
                try
                {
                    ctx.Response.StatusCode = 500;
                    ctx.Response.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        private void Handle(HttpListenerContext ctx, string path, byte[] bodyBytes)
        {
            HttpListenerRequest req = ctx.Request;
            ApiCall call = new ApiCall
            {
                Method = req.HttpMethod,
                Path = path,
                Query = req.QueryString ?? new NameValueCollection(),
                Headers = req.Headers,
                RawBody = Encoding.UTF8.GetString(bodyBytes),
                State = State,
                Server = this,
                BaseUrl = "http://" + (string.IsNullOrEmpty(req.Headers["Host"]) ? "127.0.0.1:" + Port : req.Headers["Host"]),
                Json = new JsonObject()
            };
            call.Session = State.FindSession(req.Headers["x-session"]);
            call.User = State.FindUserByToken(req.Headers["x-token"]);

            Route route;
            _routes.TryGetValue(path, out route);

            ApiReply reply;
            string readError = ReadBody(call);
            if (route == null)
            {
                lock (UnknownPaths) UnknownPaths.Add(call.Method + " " + path);
                Log("UNKNOWN PATH " + call.Method + " " + path + (call.Json.Count > 0 ? " " + Shorten(call.Json.ToJsonString()) : ""));
                if (!path.StartsWith("/api/", StringComparison.Ordinal))
                {
                    WriteHttp(ctx, 404, "text/plain", Encoding.UTF8.GetBytes("not found: " + path));
                    Record(call, "HTTP 404");
                    return;
                }
                reply = Envelope.Error(Envelope.UNKNOWN_PATH, "The server stand-in does not answer " + path);
            }
            else if (readError != null)
            {
                Log("bad request " + path + ": " + readError);
                reply = Envelope.Error(Envelope.INVALID_DATA, readError);
            }
            else if (route.Access != Access.Open && call.Session == null && !(route.Access == Access.Token && call.User != null))
            {
                reply = Envelope.Error(Envelope.INVALID_DATA, "no session: call checkstatus first");
            }
            else if (route.Access == Access.Token && call.User == null)
            {
                reply = Envelope.Error(Envelope.TOKEN_EXPIRE, "unknown token: log in first");
            }
            else
            {
                lock (State.SyncRoot)
                {
                    try
                    {
                        reply = route.Handler(call) ?? Envelope.Error(Envelope.INVALID_DATA, "no answer");
                    }
                    catch (Exception e)
                    {
                        Log("handler of " + path + " failed: " + e);
                        reply = Envelope.Error(Envelope.INVALID_DATA, "server stand-in error: " + e.Message);
                    }
                }
                if (route.Mutates && !reply.IsError) SaveState();
            }

            string key = call.Session != null ? call.Session.Key : (call.User != null ? SessionKeyOf(call.User) : null);
            if (reply.RawBytes != null)
            {
                byte[] bytes = reply.RawBytes;
                if (reply.EncryptRaw)
                {
                    if (key == null)
                    {
                        WriteHttp(ctx, 403, "text/plain", Encoding.UTF8.GetBytes("no session key"));
                        Record(call, "HTTP 403");
                        return;
                    }
                    bytes = Security.EncryptBytes(bytes, key);
                }
                WriteHttp(ctx, reply.HttpStatus, reply.ContentType ?? "application/octet-stream", bytes);
                Record(call, "HTTP " + reply.HttpStatus + " " + bytes.Length + " bytes");
                return;
            }

            string text = reply.ToJson().ToJsonString();
            bool encrypt = (call.Encrypted || (route != null && route.AlwaysEncrypt)) && key != null;
            Log(call.Method + " " + path + " -> " + reply.Status + (encrypt ? " (encrypted) " : " ") + Shorten(text));
            if (encrypt) text = Security.EncryptStringToBase64(text, key);
            WriteHttp(ctx, 200, encrypt ? "text/plain" : "application/json; charset=utf-8", Encoding.UTF8.GetBytes(text));
            Record(call, reply.Status.ToString());
        }

        private string SessionKeyOf(User user)
        {
            Session s = State.FindSession(user.SessionId);
            return s == null ? null : s.Key;
        }

        /// <summary>Fills call.Json from the body: plain JSON, or Base64(AES) with the session key. Null when fine.</summary>
        private string ReadBody(ApiCall call)
        {
            string text = call.RawBody == null ? string.Empty : call.RawBody.Trim();
            if (text.Length == 0) return null;
            if (text.StartsWith("{", StringComparison.Ordinal))
            {
                JsonObject o = Envelope.ParseObject(text);
                if (o == null) return "the body is not a JSON object";
                call.Json = o;
                return null;
            }
            string contentType = call.Header("Content-Type") ?? string.Empty;
            if (contentType.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase) || contentType.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            string key = call.Session != null ? call.Session.Key : (call.User != null ? SessionKeyOf(call.User) : null);
            if (key == null) return "an encrypted body without a known session";
            string plain = Security.DecryptStringFromBase64(text, key);
            if (plain == null) return "the body does not decrypt with the session key";
            call.Encrypted = true;
            plain = plain.Trim();
            if (plain.Length == 0) return null;
            JsonObject j = Envelope.ParseObject(plain);
            if (j == null) return "the decrypted body is not a JSON object";
            call.Json = j;
            return null;
        }

        private void WriteHttp(HttpListenerContext ctx, int status, string contentType, byte[] bytes)
        {
            HttpListenerResponse resp = ctx.Response;
            resp.StatusCode = status;
            resp.ContentType = contentType;
            resp.ContentLength64 = bytes.Length;
            resp.OutputStream.Write(bytes, 0, bytes.Length);
            resp.OutputStream.Close();
            resp.Close();
        }

        private void Record(ApiCall call, string result)
        {
            lock (CallLog) CallLog.Add(call.Method + " " + call.Path + " -> " + result);
        }

        private static string Shorten(string s)
        {
            return s.Length > 400 ? s.Substring(0, 400) + "...(" + s.Length + " chars)" : s;
        }

        /// <summary>Writes the state file now (when one is set).</summary>
        public void SaveState()
        {
            if (string.IsNullOrEmpty(StateFile)) return;
            lock (_saveLock)
            {
                try
                {
                    State.SaveTo(StateFile);
                }
                catch (Exception e)
                {
                    Log("could not save the state to " + StateFile + ": " + e.Message);
                }
            }
        }
    }
}
