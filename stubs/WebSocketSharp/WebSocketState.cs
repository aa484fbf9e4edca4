// Stand-in for websocket-sharp (WebSocketSharp.WebSocketState): the connection states of the WebSocket stand-in.
// src reads Open and Connecting; Closing and Closed are the states the stand-in itself moves through.
namespace WebSocketSharp
{
    public enum WebSocketState : ushort
    {
        Connecting = 0,
        Open = 1,
        Closing = 2,
        Closed = 3,
    }
}
