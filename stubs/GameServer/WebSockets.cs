// Stand-in of the game's server: its websocket endpoints, plumbing only for now. The client connects to
// ws_*_url + "/connect?token={token}&user_name={nick}" (SettingHelper.WEB_SOCKET_PARAM): /ws/protobuf (co-op, PvP,
// arena), /ws/protobuf/rental (rental), /ws/guild (guild chat and the guild API tunnel), and the InfoWS path
// /noti5/ws?tok={token}. A connection is accepted (HttpListener AcceptWebSocketAsync), tied to the user of its token,
// and each binary or text message is handed to the handler set for its path with OnMessage; with no handler the
// message is only logged; OnOpen/OnClose handlers run when a connection on their path opens and when it has closed.
// Send/Broadcast write back. The message protocols (protobuf) are left to later jobs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
    public sealed class WsConnection
    {
        private readonly SemaphoreSlim _send = new SemaphoreSlim(1, 1);

        public string Id { get; } = Guid.NewGuid().ToString("N");
        public string Path { get; internal set; }
        public string Token { get; internal set; }
        public string UserName { get; internal set; }
        public User User { get; internal set; }
        public WebSocket Socket { get; internal set; }
        public bool IsOpen { get { return Socket != null && Socket.State == WebSocketState.Open; } }
        /// <summary>Free for a handler to keep per-connection data (room, guild...).</summary>
        public Dictionary<string, object> Items { get; } = new Dictionary<string, object>();

        public async Task Send(byte[] data, bool binary = true)
        {
            await _send.WaitAsync().ConfigureAwait(false);
            try
            {
                if (IsOpen)
                    await Socket.SendAsync(new ArraySegment<byte>(data), binary ? WebSocketMessageType.Binary : WebSocketMessageType.Text, true, CancellationToken.None).ConfigureAwait(false);
            }
            finally
            {
                _send.Release();
            }
        }
    }

    public delegate Task WsMessageHandler(WsConnection connection, byte[] data, bool binary);

    public sealed class WebSockets
    {
        /// <summary>The websocket paths the client opens.</summary>
        public static readonly string[] KnownPaths = { "/ws/protobuf/connect", "/ws/protobuf/rental/connect", "/ws/guild/connect", "/noti5/ws" };

        private readonly Server _server;
        private readonly Dictionary<string, WsMessageHandler> _handlers = new Dictionary<string, WsMessageHandler>(StringComparer.Ordinal);
        private readonly Dictionary<string, Action<WsConnection>> _onOpen = new Dictionary<string, Action<WsConnection>>(StringComparer.Ordinal);
        private readonly Dictionary<string, Func<WsConnection, Task>> _onClose = new Dictionary<string, Func<WsConnection, Task>>(StringComparer.Ordinal);
        private readonly List<WsConnection> _connections = new List<WsConnection>();

        internal WebSockets(Server server)
        {
            _server = server;
        }

        /// <summary>Sets the handler of the messages that arrive on a path (e.g. "/ws/guild/connect").</summary>
        public void OnMessage(string path, WsMessageHandler handler)
        {
            _handlers[path] = handler;
        }

        public void OnOpen(string path, Action<WsConnection> handler)
        {
            _onOpen[path] = handler;
        }

        /// <summary>Sets what runs when a connection on a path has closed (it is no longer in Connections).</summary>
        public void OnClose(string path, Func<WsConnection, Task> handler)
        {
            _onClose[path] = handler;
        }

        public List<WsConnection> Connections
        {
            get { lock (_connections) return _connections.ToList(); }
        }

        public async Task Broadcast(string path, byte[] data, bool binary = true)
        {
            foreach (WsConnection c in Connections.Where(c => c.Path == path))
                await c.Send(data, binary).ConfigureAwait(false);
        }

        internal async Task Accept(HttpListenerContext ctx, string path)
        {
            bool known = KnownPaths.Contains(path) || _handlers.ContainsKey(path);
            if (!known)
            {
                lock (_server.UnknownPaths) _server.UnknownPaths.Add("WS " + path);
                _server.Log("UNKNOWN WEBSOCKET PATH " + path);
                ctx.Response.StatusCode = 404;
                ctx.Response.Close();
                return;
            }
            HttpListenerWebSocketContext wsc;
            try
            {
                wsc = await ctx.AcceptWebSocketAsync(null).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _server.Log("websocket accept failed on " + path + ": " + e.Message);
                ctx.Response.StatusCode = 500;
                ctx.Response.Close();
                return;
            }
            WsConnection c = new WsConnection
            {
                Path = path,
                Token = ctx.Request.QueryString["token"] ?? ctx.Request.QueryString["tok"],
                UserName = ctx.Request.QueryString["user_name"],
                Socket = wsc.WebSocket
            };
            c.User = _server.State.FindUserByToken(c.Token);
            lock (_connections) _connections.Add(c);
            _server.Log("websocket open " + path + " user " + (c.User != null ? c.User.UserId : "(unknown token)"));
            Action<WsConnection> open;
            if (_onOpen.TryGetValue(path, out open)) open(c);
            try
            {
                await ReceiveLoop(c).ConfigureAwait(false);
            }
            finally
            {
                lock (_connections) _connections.Remove(c);
                _server.Log("websocket closed " + path);
                c.Socket.Dispose();
                Func<WsConnection, Task> close;
                if (_onClose.TryGetValue(path, out close))
                {
                    try
                    {
                        await close(c).ConfigureAwait(false);
                    }
                    catch (Exception e)
                    {
                        _server.Log("websocket close handler of " + path + " failed: " + e.Message);
                    }
                }
            }
        }

        private async Task ReceiveLoop(WsConnection c)
        {
            byte[] buffer = new byte[64 * 1024];
            List<byte> message = new List<byte>();
            while (c.Socket.State == WebSocketState.Open)
            {
                WebSocketReceiveResult r;
                try
                {
                    r = await c.Socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).ConfigureAwait(false);
                }
                catch (Exception)
                {
                    break;
                }
                if (r.MessageType == WebSocketMessageType.Close)
                {
                    try
                    {
                        await c.Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None).ConfigureAwait(false);
                    }
                    catch (Exception)
                    {
                    }
                    break;
                }
                for (int i = 0; i < r.Count; i++) message.Add(buffer[i]);
                if (!r.EndOfMessage) continue;
                byte[] data = message.ToArray();
                message.Clear();
                WsMessageHandler h;
                if (_handlers.TryGetValue(c.Path, out h))
                {
                    try
                    {
                        await h(c, data, r.MessageType == WebSocketMessageType.Binary).ConfigureAwait(false);
                    }
                    catch (Exception e)
                    {
                        _server.Log("websocket handler of " + c.Path + " failed: " + e.Message);
                    }
                }
                else
                {
                    _server.Log("websocket " + c.Path + ": " + data.Length + " bytes, no handler yet");
                }
            }
        }

        internal void CloseAll()
        {
            foreach (WsConnection c in Connections)
            {
                try
                {
                    c.Socket.Abort();
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
