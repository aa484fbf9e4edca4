// Stand-in for the device's remote push service (the game's native ServerPushHelper): a plain stand-in. Registering
// gives a local device token at once (by UnitySendMessage to the token method); the token and whether the game sent
// it to its server are kept in the device's preferences. No push ever arrives unless a test calls Deliver (or Open, a tapped push).
// GAME_OPENED_PUSH=<push data JSON> (environment, for a host run): the game was opened from that push; its data goes to
// the game once, when the game registers for pushes (as the device hands over the push it was started from).
// An opened push's data {"action_link", "extra_param", "notification_id"}: its notification id goes to the game's
// SendPushTypeToServer before the data goes to DidReceiveRemotePush.
using System;
using System.Collections.Generic;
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
        string opened = Environment.GetEnvironmentVariable("GAME_OPENED_PUSH");
        if (!_openedPushSent && !string.IsNullOrEmpty(opened))
        {
            _openedPushSent = true;
            Open(opened);
        }
    }

    private static bool _openedPushSent;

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

    /// <summary>The player taps a push in the device's notification list (tests): its notification id goes to the
    /// registered object's SendPushTypeToServer and its data ({"action_link", "extra_param"}) to DidReceiveRemotePush,
    /// as the native plug-in sends a tapped push.</summary>
    public static bool Open(string pushData)
    {
        Dictionary<string, object> data = MiniJSON.Json.Deserialize(pushData) as Dictionary<string, object>;
        object id;
        if (data != null && data.TryGetValue("notification_id", out id) && id != null)
        {
            NativeMessage.Send(_objectName, "SendPushTypeToServer", id.ToString());
        }
        return NativeMessage.Send(_objectName, "DidReceiveRemotePush", pushData);
    }
}
