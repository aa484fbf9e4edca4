// Stand-in for websocket-sharp (WebSocketSharp.WebSocket), the websocket client of MultiService, MultiGuildService,
// MultiRentalService, InfoWSService and HeartBeat, written from those callers over .NET's
// System.Net.WebSockets.ClientWebSocket. (The NuGet port WebSocketSharp-netstandard 1.0.1 builds, but its
// ConnectAsync, SendAsync and CloseAsync throw PlatformNotSupportedException on .NET 10: they use delegate
// BeginInvoke.) Members as the callers use them: new WebSocket(url), Url, ReadyState, the events OnOpen, OnClose,
// OnError and OnMessage, Connect/ConnectAsync, Send/SendAsync(bytes, completed), Close/CloseAsync.
// Events are raised on the stand-in's own threads (a receive loop, the thread pool), as the library does; the
// game's handlers marshal to the main thread themselves. Messages sent with SendAsync go out in call order.
// The address is passed through the engine stand-in's UnityEngine.WebHostMap (GAME_HOST_MAP), which points the
// game's placeholder host names at the local server stand-in; any other host than loopback is refused. Url stays
// the address the game gave. A failed connect raises OnError, then OnClose, and leaves ReadyState Closed. An
// exception thrown by an event handler is reported through OnError and does not end the connection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using NetWebSocketState = System.Net.WebSockets.WebSocketState;

namespace WebSocketSharp
{
    public class WebSocket
    {
        private static readonly TimeSpan ConnectTimeout = TimeSpan.FromSeconds(10);
        private static readonly TimeSpan CloseTimeout = TimeSpan.FromSeconds(5);

        private readonly object gate = new object();
        private readonly Queue<KeyValuePair<byte[], Action<bool>>> sendQueue = new Queue<KeyValuePair<byte[], Action<bool>>>();
        private readonly SemaphoreSlim sendLock = new SemaphoreSlim(1, 1);
        private ClientWebSocket socket;
        private CancellationTokenSource receiveCancel;
        private bool sending;
        private bool closeRaised;
        private WebSocketState readyState = WebSocketState.Connecting;

        public WebSocket(string url)
        {
            if (url == null)
            {
                throw new ArgumentNullException("url");
            }
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != "ws" && uri.Scheme != "wss"))
            {
                throw new ArgumentException("Not a websocket URL: " + url, "url");
            }
            Url = uri;
        }

        public event EventHandler OnOpen;

        public event EventHandler<CloseEventArgs> OnClose;

        public event EventHandler<ErrorEventArgs> OnError;

        public event EventHandler<MessageEventArgs> OnMessage;

        public Uri Url { get; private set; }

        public WebSocketState ReadyState
        {
            get
            {
                lock (gate)
                {
                    return readyState;
                }
            }
        }

        /// <summary>Connects and returns when the connection is open or has failed.</summary>
        public void Connect()
        {
            ClientWebSocket client;
            lock (gate)
            {
                if (readyState == WebSocketState.Open || socket != null)
                {
                    return;
                }
                client = new ClientWebSocket();
                socket = client;
                readyState = WebSocketState.Connecting;
                closeRaised = false;
            }
            try
            {
                string target = UnityEngine.WebHostMap.Map(Url.AbsoluteUri);
                if (!UnityEngine.WebHostMap.Allowed(target))
                {
                    throw new InvalidOperationException("Only loopback addresses are reached from here: " + target);
                }
                using (CancellationTokenSource timeout = new CancellationTokenSource(ConnectTimeout))
                {
                    client.ConnectAsync(new Uri(target), timeout.Token).GetAwaiter().GetResult();
                }
            }
            catch (Exception ex)
            {
                lock (gate)
                {
                    socket = null;
                }
                client.Dispose();
                Fail("An error has occurred during the connection: " + ex.Message);
                return;
            }
            CancellationTokenSource cancel = new CancellationTokenSource();
            lock (gate)
            {
                readyState = WebSocketState.Open;
                receiveCancel = cancel;
            }
            Raise(OnOpen, EventArgs.Empty);
            Task.Run(() => ReceiveLoop(client, cancel.Token));
        }

        /// <summary>Connects on a worker thread; OnOpen or OnError/OnClose tell the result.</summary>
        public void ConnectAsync()
        {
            Task.Run(new Action(Connect));
        }

        /// <summary>Sends one binary message and returns when it is sent.</summary>
        public void Send(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            SendNow(data);
        }

        /// <summary>Queues one binary message; completed (may be null) gets true once it is sent, false if it failed.</summary>
        public void SendAsync(byte[] data, Action<bool> completed)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            lock (gate)
            {
                sendQueue.Enqueue(new KeyValuePair<byte[], Action<bool>>(data, completed));
                if (sending)
                {
                    return;
                }
                sending = true;
            }
            Task.Run(new Action(DrainSendQueue));
        }

        /// <summary>Closes the connection and returns when the close handshake is over.</summary>
        public void Close()
        {
            ClientWebSocket client;
            lock (gate)
            {
                client = socket;
                if (client == null || readyState == WebSocketState.Closing || readyState == WebSocketState.Closed)
                {
                    return;
                }
                readyState = WebSocketState.Closing;
            }
            try
            {
                using (CancellationTokenSource timeout = new CancellationTokenSource(CloseTimeout))
                {
                    client.CloseAsync(WebSocketCloseStatus.NormalClosure, string.Empty, timeout.Token).GetAwaiter().GetResult();
                }
            }
            catch (Exception)
            {
                client.Abort();
            }
            Closed(client);
        }

        /// <summary>Closes the connection on a worker thread.</summary>
        public void CloseAsync()
        {
            Task.Run(new Action(Close));
        }

        private bool SendNow(byte[] data)
        {
            ClientWebSocket client;
            lock (gate)
            {
                client = readyState == WebSocketState.Open ? socket : null;
            }
            if (client == null)
            {
                RaiseError("The current state of the connection is not Open.");
                return false;
            }
            sendLock.Wait();
            try
            {
                client.SendAsync(new ArraySegment<byte>(data), WebSocketMessageType.Binary, true, CancellationToken.None).GetAwaiter().GetResult();
                return true;
            }
            catch (Exception ex)
            {
                RaiseError("An error has occurred during a send: " + ex.Message);
                return false;
            }
            finally
            {
                sendLock.Release();
            }
        }

        private void DrainSendQueue()
        {
            while (true)
            {
                KeyValuePair<byte[], Action<bool>> item;
                lock (gate)
                {
                    if (sendQueue.Count == 0)
                    {
                        sending = false;
                        return;
                    }
                    item = sendQueue.Dequeue();
                }
                bool ok = SendNow(item.Key);
                if (item.Value != null)
                {
                    try
                    {
                        item.Value(ok);
                    }
                    catch (Exception ex)
                    {
                        RaiseError("An exception has occurred in the send callback: " + ex.Message);
                    }
                }
            }
        }

        private async Task ReceiveLoop(ClientWebSocket client, CancellationToken cancel)
        {
            byte[] buffer = new byte[16 * 1024];
            MemoryStream message = new MemoryStream();
            try
            {
                while (client.State == NetWebSocketState.Open)
                {
                    WebSocketReceiveResult result = await client.ReceiveAsync(new ArraySegment<byte>(buffer), cancel).ConfigureAwait(false);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        lock (gate)
                        {
                            if (readyState == WebSocketState.Open)
                            {
                                readyState = WebSocketState.Closing;
                            }
                        }
                        try
                        {
                            if (client.State == NetWebSocketState.CloseReceived)
                            {
                                await client.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None).ConfigureAwait(false);
                            }
                        }
                        catch (Exception)
                        {
                        }
                        break;
                    }
                    message.Write(buffer, 0, result.Count);
                    if (!result.EndOfMessage)
                    {
                        continue;
                    }
                    byte[] data = message.ToArray();
                    message.SetLength(0);
                    Raise(OnMessage, new MessageEventArgs(result.MessageType == WebSocketMessageType.Binary, data));
                }
            }
            catch (Exception ex)
            {
                bool expected;
                lock (gate)
                {
                    expected = socket != client || readyState != WebSocketState.Open;
                }
                if (!expected && !cancel.IsCancellationRequested)
                {
                    RaiseError("An error has occurred while receiving: " + ex.Message);
                }
            }
            Closed(client);
        }

        private void Fail(string message)
        {
            lock (gate)
            {
                readyState = WebSocketState.Closed;
            }
            RaiseError(message);
            RaiseCloseOnce();
        }

        // Ends the connection of this client (the one that Close or its receive loop was working with); a later
        // connection of the same object is left alone.
        private void Closed(ClientWebSocket client)
        {
            CancellationTokenSource cancel;
            lock (gate)
            {
                if (socket != client)
                {
                    return;
                }
                readyState = WebSocketState.Closed;
                socket = null;
                cancel = receiveCancel;
                receiveCancel = null;
            }
            if (cancel != null)
            {
                cancel.Cancel();
            }
            client.Dispose();
            RaiseCloseOnce();
        }

        private void RaiseCloseOnce()
        {
            lock (gate)
            {
                if (closeRaised)
                {
                    return;
                }
                closeRaised = true;
            }
            Raise(OnClose, new CloseEventArgs());
        }

        private void RaiseError(string message)
        {
            Raise(OnError, new ErrorEventArgs(message));
        }

        // A handler that throws is reported through OnError (an OnError handler that throws is ignored), so the
        // connection and its receive loop go on.
        private void Raise(EventHandler handler, EventArgs args)
        {
            if (handler == null)
            {
                return;
            }
            try
            {
                handler(this, args);
            }
            catch (Exception ex)
            {
                RaiseError("An exception has occurred in an event handler: " + ex.Message);
            }
        }

        private void Raise<T>(EventHandler<T> handler, T args) where T : EventArgs
        {
            if (handler == null)
            {
                return;
            }
            try
            {
                handler(this, args);
            }
            catch (Exception ex)
            {
                if (!(args is ErrorEventArgs))
                {
                    RaiseError("An exception has occurred in an event handler: " + ex.Message);
                }
            }
        }
    }
}
