// Stand-in for websocket-sharp (WebSocketSharp.CloseEventArgs): passed to OnClose when the connection ends;
// src's OnClose handlers read nothing from it.
using System;

namespace WebSocketSharp
{
    public class CloseEventArgs : EventArgs
    {
        internal CloseEventArgs()
        {
        }
    }
}
