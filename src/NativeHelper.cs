/*
 * Static facade that forwards app queries and device actions to the shared AndroidInterface
 * instance, so callers do not use the platform bridge directly. Most methods pass their arguments
 * straight through and return the bridge's result, while a few return fixed values without calling
 * it. The app version and user agent are fetched once and kept in static fields for later calls.
 * Callback-based calls such as RSADecrypt and PlayYoutubeVideo take the names of a target object
 * and its methods instead of returning a value.
 */
using System.Security.Cryptography;

public class NativeHelper
{
	private static string userAgent;
	private static string bundleVersion;
	private static string bundleIdentifier;
	/// <summary>
	/// Overwritten on each GetBuildVersion call and never read back as a cache.
	/// </summary>
	private static string buildVersion;

	public static string GetAppVersion () {
		// A null or empty cache triggers a bridge call, so an empty reply is not kept and the
		// bridge is asked again on the next call.
		if (string.IsNullOrEmpty(bundleVersion)) {
			bundleVersion = AndroidInterface.Instance.GetAppVersion();
		}
		return bundleVersion;
	}

	public static string GetBuildVersion () {
        // Unlike the cached getters, this queries the bridge on every call; for example, version
        // 1.2 with version code 34 yields 1.2.34.
        buildVersion = AndroidInterface.Instance.GetAppVersion() + "." + AndroidInterface.Instance.GetVersionCode();
		return buildVersion;
	}

    public static string GetUserAgent() {
        // Same caching rule as GetAppVersion: only a non-empty user agent is kept.
        if (string.IsNullOrEmpty(userAgent)) {
            userAgent = AndroidInterface.Instance.GetUserAgent();
        }
        return userAgent;
    }

    public static void SetSheduleLocalNotification(string message, string action, long seconds)
    {
    }

    public static void CancelAllLocalNotifications()
    {
        AndroidInterface.Instance.CancelAllLocalPush();
    }

    public static int CanOpenUrl (string url) {
        return 0;
    }

    public static void CopyText(string text)
    {
        AndroidInterface.Instance.CopyToClipboard(text);
    }

    public static string GetTextInClipboard()
    {
        return string.Empty;
    }

    public static bool Is64bit()
    {
        return true;
    }

    public static void OpenLocationServiceSetting()
    {
        AndroidInterface.Instance.GoToGPSSetting();
        Logger.Log("Open Setting");
    }

    public static void PlayYoutubeVideo(string gameObject, string finishCallback, string videoId, bool isHd = true)
    {
        AndroidInterface.Instance.PlayVideoYoutube(gameObject, finishCallback, videoId);
    }

    public static void RSADecrypt(string enctyptedText, string objCallback, string callbackSuccess,
        string callbackFailed)
    {
        AndroidInterface.Instance.DecryptSessionKey(enctyptedText, objCallback, callbackSuccess,
            callbackFailed);
    }

    public static string GetSqlCipherKey()
    {
        return AndroidInterface.Instance.GetSqlCipherKey();
    }

    public static void TurnOnAutoLockDevice()
    {
        AndroidInterface.Instance.TurnOnAutoLockScreen();
    }

    public static void TurnOffAutoLockDevice()
    {
        AndroidInterface.Instance.TurnOffAutoLockScreen();
    }

    public static string FilterEmoji(string text)
    {
        return AndroidInterface.Instance.FilterEmoji(text);
    }

    public static int GetFreeDiskSpace()
    {
        return AndroidInterface.Instance.GetDirectorySize(PathHelper.PersistentDataPath);
    }

    public static void MakeCrashApp()
    {
        Logger.Log("Android make crash");
        AndroidInterface.Instance.makeCrash("Crash app - detect root");
    }

    public static void CloseNativeWebview()
    {
        AndroidInterface.Instance.CloseDialogWebview();
    }

    public static int ReportMemory()
    {
        return AndroidInterface.Instance.GetUsedMemorySizeInMB();
    }

    public static void ResetData()
    {
        AndroidInterface.Instance.ResetApp();
    }

    public static bool isDeviceRootOrJailbreak() {
        return AndroidInterface.Instance.IsExistRF();
    }
}
