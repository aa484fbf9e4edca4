// Stand-in for the device (the game's Android native plug-in, AndroidInterface): a plain stand-in that answers from
// local state kept here (settable by the host or a test) and records what the game asks the device to do. Nothing
// is opened, tracked, crashed or reset for real. Answers that the device gives by UnitySendMessage go through
// GameObject.Find(name).SendMessage(method, arg) of the engine stand-in (NativeMessage).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class AndroidInterface
{
    private static AndroidInterface _instance;
    private static readonly object _lock = new object();

    public static AndroidInterface Instance
    {
        get
        {
            lock (_lock)
            {
                if (_instance == null)
                {
                    _instance = new AndroidInterface();
                }
                return _instance;
            }
        }
        set
        {
            lock (_lock)
            {
                _instance = value;
            }
        }
    }

    // ---- device state (settable) ----
    /// <summary>Android API level of the device.</summary>
    public int ApiLevel = 30;
    /// <summary>The installed app's version: the newest one this build's code names (VersionControl).</summary>
    public string AppVersion = "3.2.0";
    public int VersionCode = 1;
    public string UserAgent = "Mozilla/5.0 (Linux; Android 11; StandIn) AppleWebKit/537.36 (KHTML, like Gecko) Mobile";
    /// <summary>A Google account is registered on the device.</summary>
    public bool HasAccount = true;
    /// <summary>Root checks: a root file (RF), root tools (RT), running root commands (RC).</summary>
    public bool RootFileExists;
    public bool ContainsRootTools;
    public bool CanExecuteRootCommand;
    public int SoftKeyHeight;
    /// <summary>AppsFlyer attribution of this install.</summary>
    public string MediaSource = string.Empty;
    public string Campaign = string.Empty;
    /// <summary>Other apps installed on the device, by URL scheme (OpenApp opens the web address otherwise).</summary>
    public readonly HashSet<string> InstalledAppSchemes = new HashSet<string>();
    /// <summary>Location services of the device; GoToGPSSetting opens the setting screen, the user turns it on.</summary>
    public bool LocationEnabled = true;

    // ---- what the game asked (recorded) ----
    public string ServerUrl;
    public string ResourceUrl;
    public string Clipboard = string.Empty;
    public string LastAJC;
    public bool AutoLockScreen = true;
    public int GpsSettingOpened;
    public bool CrashRequested;
    public string CrashMessage;
    public bool ResetRequested;
    public int RateAppRequested;
    public bool NativeWebviewOpen;
    public string PlayingVideoId;
    private string _videoObject;
    private string _videoFinishMethod;
    public readonly List<string> OpenedUrls = new List<string>();
    /// <summary>AppsFlyer events as "name|value".</summary>
    public readonly List<string> TrackedEvents = new List<string>();
    public string AppsFlyerCustomerId;

    // ---- hosts and versions ----
    public void SetHostLink(string serverUrl, string resourceUrl)
    {
        ServerUrl = serverUrl;
        ResourceUrl = resourceUrl;
    }

    public int GetCurrentAPIVersion()
    {
        return ApiLevel;
    }

    public string GetAppVersion()
    {
        return AppVersion;
    }

    public int GetVersionCode()
    {
        return VersionCode;
    }

    public string GetUserAgent()
    {
        return UserAgent;
    }

    public int GetSoftKeyHeight()
    {
        return SoftKeyHeight;
    }

    public bool IsExistAccount()
    {
        return HasAccount;
    }

    // ---- integrity checks ----
    public bool IsExistRF()
    {
        return RootFileExists;
    }

    public bool IsContainRT()
    {
        return ContainsRootTools;
    }

    public bool CanExecRC()
    {
        return CanExecuteRootCommand;
    }

    /// <summary>MD5 (hex, lower case) of the installed package: here the program's entry assembly file.</summary>
    public string gMA()
    {
        string path = null;
        Assembly entry = Assembly.GetEntryAssembly();
        if (entry != null)
        {
            path = entry.Location;
        }
        byte[] data = !string.IsNullOrEmpty(path) && File.Exists(path) ? File.ReadAllBytes(path) : new byte[0];
        using (MD5 md5 = MD5.Create())
        {
            byte[] hash = md5.ComputeHash(data);
            StringBuilder sb = new StringBuilder(hash.Length * 2);
            foreach (byte b in hash)
            {
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }

    // ---- keys ----
    /// <summary>
    /// The device decrypts the session key ("ssk" of checkstatus) with its private key. This stand-in holds no key:
    /// the key comes as sent (the server stand-in sends it unwrapped) and is handed to callbackSuccess; an empty one
    /// goes to callbackFailed.
    /// </summary>
    public void DecryptSessionKey(string encryptedText, string objCallback, string callbackSuccess, string callbackFailed)
    {
        if (string.IsNullOrEmpty(encryptedText))
        {
            NativeMessage.Send(objCallback, callbackFailed, string.Empty);
            return;
        }
        NativeMessage.Send(objCallback, callbackSuccess, encryptedText);
    }

    /// <summary>A key made once for this install and kept by the device (a file in the data folder, as the device's key
    /// store outlives the game's preferences, which the game clears on a reset).</summary>
    public string GetSqlCipherKey()
    {
        string file = Path.Combine(Application.DataFolder, "device-sql-key.txt");
        if (File.Exists(file)) return File.ReadAllText(file).Trim();
        string key = Guid.NewGuid().ToString("N");
        File.WriteAllText(file, key);
        return key;
    }

    /// <summary>The result of a script the web page asked the game to run (JSD/JSE) goes back to the page.</summary>
    public void SetAJC(string result)
    {
        LastAJC = result;
    }

    // ---- device services ----
    public void CancelAllLocalPush()
    {
        LocalPushHelper.CancelAllPush();
    }

    public void CopyToClipboard(string text)
    {
        Clipboard = text ?? string.Empty;
    }

    /// <summary>Opens the location setting screen; the player turns location on there.</summary>
    public void GoToGPSSetting()
    {
        GpsSettingOpened++;
        LocationEnabled = true;
    }

    public void PlayVideoYoutube(string gameObject, string finishCallback, string videoId)
    {
        PlayingVideoId = videoId;
        _videoObject = gameObject;
        _videoFinishMethod = finishCallback;
    }

    /// <summary>The player closes the video: the finish callback given to PlayVideoYoutube is sent.</summary>
    public void FinishVideo()
    {
        if (PlayingVideoId == null)
        {
            return;
        }
        PlayingVideoId = null;
        NativeMessage.Send(_videoObject, _videoFinishMethod, null);
    }

    public void TurnOnAutoLockScreen()
    {
        AutoLockScreen = true;
    }

    public void TurnOffAutoLockScreen()
    {
        AutoLockScreen = false;
    }

    /// <summary>Removes emoji: characters outside the basic plane (surrogate pairs), pictographic symbols and
    /// variation selectors / joiners.</summary>
    public string FilterEmoji(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return text;
        }
        StringBuilder sb = new StringBuilder(text.Length);
        foreach (char c in text)
        {
            if (char.IsSurrogate(c))
            {
                continue;
            }
            if ((c >= '\u2600' && c <= '\u27BF') || (c >= '\uFE00' && c <= '\uFE0F') || c == '\u200D' || c == '\u20E3')
            {
                continue;
            }
            sb.Append(c);
        }
        return sb.ToString();
    }

    /// <summary>Free space, in MB, of the disk holding the given folder.</summary>
    public int GetDirectorySize(string path)
    {
        try
        {
            string full = Path.GetFullPath(string.IsNullOrEmpty(path) ? "." : path);
            DriveInfo drive = new DriveInfo(Path.GetPathRoot(full));
            long mb = drive.AvailableFreeSpace / (1024L * 1024L);
            return mb > int.MaxValue ? int.MaxValue : (int)mb;
        }
        catch (Exception)
        {
            return 0;
        }
    }

    public int GetUsedMemorySizeInMB()
    {
        using (System.Diagnostics.Process p = System.Diagnostics.Process.GetCurrentProcess())
        {
            return (int)(p.WorkingSet64 / (1024L * 1024L));
        }
    }

    /// <summary>The device would end the app; the stand-in records the request and logs it.</summary>
    public void makeCrash(string message)
    {
        CrashRequested = true;
        CrashMessage = message;
        Debug.LogError("[device] crash requested: " + message);
    }

    public void ResetApp()
    {
        ResetRequested = true;
    }

    public void CloseDialogWebview()
    {
        NativeWebviewOpen = false;
    }

    public void RateApp()
    {
        RateAppRequested++;
    }

    /// <summary>1 when an app with the scheme is installed and opened, else 0 and the web address is opened.</summary>
    public int OpenApp(string urlScheme, string webUrl)
    {
        if (!string.IsNullOrEmpty(urlScheme) && InstalledAppSchemes.Contains(urlScheme))
        {
            OpenedUrls.Add(urlScheme);
            return 1;
        }
        OpenedUrls.Add(webUrl);
        return 0;
    }

    public void openAppTwitter(string urlScheme, string webUrl)
    {
        OpenApp(urlScheme, webUrl);
    }

    // ---- AppsFlyer (recorded only) ----
    public void SetCustomerIdToAppsFlyer(string customerUserId)
    {
        AppsFlyerCustomerId = customerUserId;
    }

    public void TrackRegisEventToAppsFlyer(string uId)
    {
        TrackedEvents.Add("af_complete_registration|" + uId);
    }

    public void TrackFinishTutorialAppsFlyer(string userCode)
    {
        TrackedEvents.Add("af_tutorial_completion|" + userCode);
    }

    public void TrackEventToAppsFlyer(string eventName, string eventValues)
    {
        TrackedEvents.Add(eventName + "|" + eventValues);
    }

    public void TrackFinishMission13AppsFlyer(string userCode)
    {
        TrackedEvents.Add("finish_mission13|" + userCode);
    }

    public void TrackBuycoinAppsFlyer(string values)
    {
        TrackedEvents.Add("af_purchase|" + values);
    }

    public string GetMediaSourceAFL()
    {
        return MediaSource;
    }

    public string GetCampaignAFL()
    {
        return Campaign;
    }
}
