// Stand-in for websocket-sharp (WebSocketSharp.MessageEventArgs): one received message, as src's OnMessage
// handlers read it: IsBinary, RawData (the bytes) and Data (the bytes as UTF-8 text).
using System;
using System.Text;

namespace WebSocketSharp
{
    public class MessageEventArgs : EventArgs
    {
        private string data;

        internal MessageEventArgs(bool isBinary, byte[] rawData)
        {
            IsBinary = isBinary;
            RawData = rawData;
        }

        public bool IsBinary { get; private set; }

        public byte[] RawData { get; private set; }

        public string Data
        {
            get
            {
                if (data == null)
                {
                    data = Encoding.UTF8.GetString(RawData);
                }
                return data;
            }
        }
    }
}
