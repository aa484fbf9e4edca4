// Stand-in for the Firebase Unity SDK (Firebase.Messaging.MessageReceivedEventArgs), a platform push service: a
// plain stand-in; its caller (SceneManager.OnMessageReceived) reads nothing from it.
using System;

namespace Firebase.Messaging
{
    public sealed class MessageReceivedEventArgs : EventArgs
    {
    }
}
