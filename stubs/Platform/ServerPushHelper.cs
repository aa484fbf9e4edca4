// Stand-in for the device's remote push service (the game's native ServerPushHelper): a plain stand-in. Registering
// gives a local device token at once (by UnitySendMessage to the token method); the token and whether the game sent
// it to its server are kept in the device's preferences. No push ever arrives unless a test calls Deliver.
using System;
using UnityEngine;

public static class ServerPushHelper
{
    private const string PREF_TOKEN = "standin_push_token";
    private const string PREF_DID_SEND = "standin_push_token_sent";

    private static string _objectName;
    private static string _pushMethod;

    public static string SavedToken
    {
        get { return PlayerPrefs.GetString(PREF_TOKEN, string.Empty); }
    }

    public static bool DidSendToken
    {
        get { return PlayerPrefs.GetInt(PREF_DID_SEND, 0) == 1; }
    }

    public static void RegisterRemotePush(string gameObjectName, string tokenMethod, string pushMethod)
    {
        _objectName = gameObjectName;
        _pushMethod = pushMethod;
        string token = SavedToken;
        if (string.IsNullOrEmpty(token))
        {
            token = "local-push-" + Guid.NewGuid().ToString("N");
        }
        NativeMessage.Send(gameObjectName, tokenMethod, token);
    }

    public static void SavePushToken(string token)
    {
        if (token != SavedToken)
        {
            PlayerPrefs.SetInt(PREF_DID_SEND, 0);
        }
        PlayerPrefs.SetString(PREF_TOKEN, token ?? string.Empty);
        PlayerPrefs.Save();
    }

    public static void SetDidSendToken(bool didSend)
    {
        PlayerPrefs.SetInt(PREF_DID_SEND, didSend ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>A push message arrives (tests): sent to the push method given at registration.</summary>
    public static void Deliver(string pushMessage)
    {
        NativeMessage.Send(_objectName, _pushMethod, pushMessage);
    }
}
