// Stand-in for websocket-sharp (WebSocketSharp.ErrorEventArgs): passed to OnError; src reads Message.
using System;

namespace WebSocketSharp
{
    public class ErrorEventArgs : EventArgs
    {
        internal ErrorEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }
}
