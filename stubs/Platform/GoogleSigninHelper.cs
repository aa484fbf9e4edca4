// Stand-in for the device's Google sign-in (the game's native GoogleSigninHelper, used for backup/restore): a plain
// stand-in that answers signed in with a local account. The answer goes by UnitySendMessage to the object passed in:
// LoginGooglePlusSuccess({"token":..,"email":..}) or LoginGooglePlusFailed(reason).
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoogleSigninHelper
{
    private static GoogleSigninHelper _instance;

    public static GoogleSigninHelper Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GoogleSigninHelper();
            }
            return _instance;
        }
        set { _instance = value; }
    }

    /// <summary>The device's local account.</summary>
    public string Email = "player@localhost";

    public bool IsSignedIn { get; private set; }

    /// <summary>The id token of the current sign-in (a new one each sign-in).</summary>
    public string Token { get; private set; }

    public void OnSignIn(GameObject callbackObject)
    {
        if (callbackObject == null)
        {
            return;
        }
        if (!AndroidInterface.Instance.IsExistAccount() || string.IsNullOrEmpty(Email))
        {
            IsSignedIn = false;
            callbackObject.SendMessage("LoginGooglePlusFailed", "no account", SendMessageOptions.DontRequireReceiver);
            return;
        }
        IsSignedIn = true;
        // The token names the account it was issued for (as an id token does), so a server can tell whose it is.
        Token = "local:" + Email + ":" + Guid.NewGuid().ToString("N");
        string json = MiniJSON.Json.Serialize(new Dictionary<string, object> { { "token", Token }, { "email", Email } });
        callbackObject.SendMessage("LoginGooglePlusSuccess", json, SendMessageOptions.DontRequireReceiver);
    }

    public void OnSignOut()
    {
        IsSignedIn = false;
        Token = null;
    }
}
