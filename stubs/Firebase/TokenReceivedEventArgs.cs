// Stand-in for the Firebase Unity SDK (Firebase.Messaging.TokenReceivedEventArgs), a platform push service: a plain
// stand-in holding the registration token given to FirebaseMessaging.RaiseTokenReceived.
using System;

namespace Firebase.Messaging
{
    public sealed class TokenReceivedEventArgs : EventArgs
    {
        public TokenReceivedEventArgs(string token)
        {
            Token = token;
        }

        public string Token { get; private set; }
    }
}
