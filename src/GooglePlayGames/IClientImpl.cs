/*
 * Declares internal hooks that create a platform configuration and a token client, plus a
 * progress-report callback and the token client contract.
 */
using System;

namespace GooglePlayGames
{
    internal interface IClientImpl
    {
        GooglePlayGames.Native.PInvoke.PlatformConfiguration CreatePlatformConfiguration();
        TokenClient CreateTokenClient(bool reset);
    }

    internal delegate void ReportProgress(string id, double progress, Action<bool> callback);

    internal interface TokenClient
    {
        string GetEmail();
        string GetAccessToken();
        /// <summary>
        /// Unlike the email and access-token getters, this call returns the ID token through a
        /// callback.
        /// </summary>
        void GetIdToken(string serverClientId, Action<string> idTokenCallback);
        void SetRationale(string rationale);
    }
}
