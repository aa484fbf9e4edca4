// Stand-in for the Firebase Unity SDK (Firebase.Messaging.FirebaseMessaging), a platform push service: a plain
// stand-in, written from its one caller (SceneManager.InitializeFirebase). It keeps what is set on it; nothing
// raises its events unless a test or the host calls RaiseTokenReceived / RaiseMessageReceived. The permission
// request finishes at once (there is no device prompt here).
using System;
using System.Threading.Tasks;

namespace Firebase.Messaging
{
    public static class FirebaseMessaging
    {
        /// <summary>Whether a token is fetched at start-up; kept only (no token service here).</summary>
        public static bool TokenRegistrationOnInitEnabled { get; set; }

        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;

        /// <summary>Completes at once: there is no notification permission prompt on this machine.</summary>
        public static Task RequestPermissionAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>For a test or the host: delivers a registration token to the TokenReceived handlers.</summary>
        public static void RaiseTokenReceived(string token)
        {
            EventHandler<TokenReceivedEventArgs> handler = TokenReceived;
            if (handler != null)
            {
                handler(null, new TokenReceivedEventArgs(token));
            }
        }

        /// <summary>For a test or the host: delivers a push message to the MessageReceived handlers.</summary>
        public static void RaiseMessageReceived()
        {
            EventHandler<MessageReceivedEventArgs> handler = MessageReceived;
            if (handler != null)
            {
                handler(null, new MessageReceivedEventArgs());
            }
        }
    }
}
