/*
 * Builds HTTP header dictionaries for three request phases: before the status check (no token or
 * session), before login (session only), and after login (token and session). Each dictionary is
 * built on first use and cached. Setting `Token` or `SessionId`, or calling `Reset`, discards the
 * caches so the next call rebuilds them with the new values. Content-Type is text/plain when
 * `SecurityService.IsCipher` is set, except in the pre-status set, which is always JSON. A cached
 * dictionary keeps the Content-Type chosen when it was built, even if `IsCipher` changes later.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HeaderHelper
{
    private const string CONTENT_TYPE_JSON = "application/json";
    private const string CONTENT_TYPE_TEXT_PLAIN = "text/plain";
    public static Boolean _isAlpha = false;
	private static string _token = string.Empty;
    private static string _sessionId = string.Empty;
    /// <summary>
    /// App version and user agent are read once, when the class is first initialized, and never
    /// refreshed.
    /// </summary>
    private static string _appVersion = NativeHelper.GetAppVersion();
    private static string _appId = "jp.valbero.monsterdrive.adr";
    private static string _userAgent = NativeHelper.GetUserAgent();
	public static string _deviceType = "ANDROID";

	public static string Token
    {
        get
        {
            return _token;
        }

        set
        {
            _token = value;
            // Dropping all three caches ensures no later request still carries the previous token.
            dictAfterLogin = null;
            dictNoneTokenSession = null;
            dict = null;
            Logger.Log("New token received");
        }
    }

    public static string SessionId
    {
        get
        {
            return _sessionId;
        }

        set
        {
            _sessionId = value;
            dictAfterLogin = null;
            dictNoneTokenSession = null;
            dict = null;
            Logger.Log("New sessionId received");
        }
    }

    public static Dictionary<string, string> dictNoneTokenSession = null;
    public static Dictionary<string, string> dict = null;
    public static Dictionary<string, string> dictAfterLogin = null;

    /// <summary>
    /// The session id is left untouched, so dictionaries rebuilt after `Reset` still send the old
    /// `x-session` value.
    /// </summary>
    public static void Reset()
    {
        _token = string.Empty;
        dict = null;
        dictAfterLogin = null;
        dictNoneTokenSession = null;
    }

    public static void OnUpdateToken(string token, bool isAlpha = false)
    {
        // Assigning through the property rather than the field makes sure the cached headers are
        // discarded.
        HeaderHelper.Token = token;
        _isAlpha = isAlpha;
    }

    public static Dictionary<string, string> BeforeCheckStatus()
    {
        // Callers receive the shared cached instance, so any change they make to it affects every
        // later request until the cache is cleared.
        if (dictNoneTokenSession == null)
        {
            dictNoneTokenSession = new Dictionary<string, string>();
            dictNoneTokenSession.Add("Content-Type", CONTENT_TYPE_JSON);
            dictNoneTokenSession.Add("x-appversion", _appVersion);
            dictNoneTokenSession.Add("x-appid", _appId);
            dictNoneTokenSession.Add("x-devicetype", _deviceType);
            dictNoneTokenSession.Add("User-Agent", _userAgent);
        }
        return dictNoneTokenSession;
    }

    public static Dictionary<string, string> BeforeLogin()
    {
        if (dict == null)
        {
            dict = new Dictionary<string, string>();
            if (SecurityService.IsCipher)
            {
                dict.Add("Content-Type", CONTENT_TYPE_TEXT_PLAIN);
            }
            else
            {
                dict.Add("Content-Type", CONTENT_TYPE_JSON);
            }
            dict.Add("x-appversion", _appVersion);
            dict.Add("x-appid", _appId);
            dict.Add("x-devicetype", _deviceType);
            // The session value is captured at build time; a later `SessionId` change takes effect
            // only through the cache reset in its setter.
            dict.Add("x-session", HeaderHelper.SessionId);
            dict.Add("User-Agent", _userAgent);
        }
        return dict;
    }

    public static Dictionary<string, string> AfterLogin()
    {
        if (dictAfterLogin == null)
        {
            dictAfterLogin = new Dictionary<string, string>();
            if (SecurityService.IsCipher)
            {
                dictAfterLogin.Add("Content-Type", CONTENT_TYPE_TEXT_PLAIN);
            }
            else
            {
                dictAfterLogin.Add("Content-Type", CONTENT_TYPE_JSON);
            }
            dictAfterLogin.Add("x-appversion", _appVersion);
            dictAfterLogin.Add("x-appid", _appId);
            dictAfterLogin.Add("x-devicetype", _deviceType);
            dictAfterLogin.Add("x-token", HeaderHelper.Token);
            dictAfterLogin.Add("x-session", HeaderHelper.SessionId);
            dictAfterLogin.Add("x-debug-encrypt", "true");
            dictAfterLogin.Add("User-Agent", _userAgent);
        }
        return dictAfterLogin;
    }

    public static string DeviceType()
    {
        return _deviceType;
    }
}
