/*
 * Sends diagnostic text either to the Unity console or to append-only files under the persistent
 * data folder. Entry points format a message and pass it to one of the alog writers, except Error,
 * which shows it through Run.ShowMsgError. The Conditional attributes make the compiler drop calls
 * unless the named symbol is defined where the call is written, so defining LOGGER here affects
 * only calls made from inside this file. A shared lock object makes the sync and download writers
 * take turns, and a key-to-time map lets SyncDebug time spans between paired calls.
 */
#define LOGGER

using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;

public static class Logger
{
    static object _locker = new object ();
    static string persistentPath = null;

    private static readonly string LOG_FILE_NAME = "log_file";
    private static readonly string LOG_SYNC_FILE_NAME = "log_download_result";
    private static readonly string LOG_DOWNLOAD_FILE_NAME = "log_download";
    public static string DocumentPath
    {
        get 
		{
            // Resolved on first use and cached; an empty cached value is fetched again.
            if (string.IsNullOrEmpty (persistentPath))
            {
                persistentPath = PathHelper.PersistentDataPath;
            }

            return persistentPath;
        }
	}

	/// <summary>
	/// NoInlining keeps this method in its own stack frame, so frame 0 is WhoAmI, frame 1 its
	/// caller and frame 2 the caller's caller. If A calls B and B calls WhoAmI, the result is A's
	/// declaring type name, a dash, then A.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static string WhoAmI() {
		var stackTrace = new System.Diagnostics.StackTrace();
		var stackFrame = stackTrace.GetFrame(2);
		return string.Format("{0} - {1}", stackFrame.GetMethod().DeclaringType.Name, stackFrame.GetMethod().Name);
    }

    [System.Diagnostics.Conditional("LOGGER")]
    public static void LogMe (string ext = "")
    {
        // A null or empty argument logs nothing.
        if (!string.IsNullOrEmpty (ext)) {
            alog (ext);
        }
    }
    
    [System.Diagnostics.Conditional("LOGGER")]
    public static void LogFormat (UnityEngine.Object obj, string format, params object[] args)
    {
        Log (string.Format(format, args), obj);
    }

    [System.Diagnostics.Conditional("LOGGER")]
    public static void Log(string msg,UnityEngine.Object obj)
    {
         alog(msg, obj);
    }
    
    [System.Diagnostics.Conditional("LOGGER")]
    public static void LogWarningFormat (UnityEngine.Object obj, string format, params object[] args)
    {
        LogUnity (true, string.Format (format, args), obj);
    }

    [System.Diagnostics.Conditional("LOGGER")]
    public static void LogErrorFormat (UnityEngine.Object obj, string format, params object[] args)
    {
        LogUnity (false, string.Format (format, args), obj);
    }

    [System.Diagnostics.Conditional("LOGGER_BATTLE")]
    public static void Battle (string format, params object[] args)
    {
    }

    [System.Diagnostics.Conditional("LOGGER_BATTLE")]
    public static void Battle (UnityEngine.Object obj, string format, params object[] args)
    {
    }

    [System.Diagnostics.Conditional("LOGGER_AI")]
    public static void LogAi (string format, params object[] args)
    {
        alog (format);
    }

    public static void Error (UnityEngine.Object obj, string format, params object[] args)
    {
        Run.ShowMsgError("Error", string.Format(format, args));
    }

    [System.Diagnostics.Conditional("LOGGER_BATTLE")]
    public static void Battle (UnityEngine.Object obj, string red, string greenFormat, params object[] args)
    {
        // The inner format fills greenFormat with args first, and the timestamp prefix comes
        // after, giving "[time] red --- filled text".
        string msg = String.Format("{0} --- {1}", red, String.Format(greenFormat, args));
        msg = string.Format("[{0}] " + msg, DateTime.Now.ToString());
        alog (msg, obj);
    }

    [System.Diagnostics.Conditional("LOGGER")]
    public static void Log (object log, string tag1 = "", string tag2 = "")
    {
        string msg = BuildLog(log, tag1, tag2);
        alog(msg);
    }

    [System.Diagnostics.Conditional("LOGGER")]
	public static void LogAPI(string url, Dictionary<string, string> headers, string body)
    {
        var sb = new StringBuilder();
        // Each header becomes "Key: Value " with a trailing space, so two headers give "A: 1 B: 2
        // "; a null headers dictionary throws here.
        foreach(var pair in headers)
        {
            sb.Append(pair.Key);
            sb.Append(": ");

            sb.Append(pair.Value);
            sb.Append(" ");
        }

        string headerStr = sb.ToString();
        string msg = string.Format("URL: <color=green>{0}</color> Header: <color=grey>{1}</color> Body: <color=teal>{2}</color>", url, headerStr, body);
        alog(msg);
    }

    [System.Diagnostics.Conditional("LOGGER")]
	public static void LogAPIError(string url, string error)
    {
        string msg = string.Format("URL: <color=green>{0}</color> Error: <color=teal>{1}</color>", url, error);
        alog(msg);
    }

	[System.Diagnostics.Conditional("LOGGER")]
	public static void LogAPIRespone(string url, string response)
	{
		string msg = string.Format("URL: <color=green>{0}</color> Response: <color=teal>{1}</color>", url, response);
		alog(msg);
	}


	[System.Diagnostics.Conditional("LOGGER_FILE")]
	public static void LogFile (object log, string tag1 = "", string tag2 = "")
	{
		string msg = BuildLog (log, tag1, tag2);
		alogfile (msg);
	}

	[System.Diagnostics.Conditional("LOGGER_SYNC_FILE")]
	public static void LogSyncFile (object log, string tag1 = "", string tag2 = "")
	{
		string msg = BuildLog (log, tag1, tag2);
		alogsync (msg);
	}

	[System.Diagnostics.Conditional("LOGGER_DOWNLOAD_FILE")]
	public static void LogDownloadFile(string log, bool newFile = false)
	{
		// Deleting first means the appended text starts a new file instead of extending the
		// previous log.
		if (newFile) {
			string path = Path.Combine(DocumentPath, LOG_DOWNLOAD_FILE_NAME);
			if (File.Exists(path))
			{
				File.Delete(path);
			}
		}

		alogDownload(log + "\n");
    }

    static string BuildLog(object log, string tag1, string tag2)
    {
        string msg = log.ToString();
    	string tag1Text = string.Empty;
        string tag2Text = string.Empty;
        if (!string.IsNullOrEmpty (tag1)) {
            tag1Text = string.Format("[#{0}] ", tag1);
        }

        if (!string.IsNullOrEmpty(tag2)) {
            tag2Text = string.Format("[#{0}] ", tag2);
        }
            
        // The output is "[local time] [#tag1] [#tag2] message" plus a newline, and each tag part
        // appears only when its tag is non-empty; log is dereferenced above, so a null log throws.
        msg = string.Format ("[{0}] {1}{2}{3}\n" , DateTime.Now.ToString(), tag1Text,tag2Text,log);

        return msg;
    }

    static string BuildGUILog(string key, object log, string tag1, string tag2)
    {
        DateTime startTime;
        string startStr = string.Empty;
        
        // Calls pair up by key. The first records the start time and yields "ST" with the clock
        // time and milliseconds. The second yields "FN" with the elapsed milliseconds padded to
        // five digits and removes the key, so a third call starts a new span. Example: calls 250
        // ms apart give "FN load - 00250".
        if (dictTime.TryGetValue(key, out startTime))
        {
            startStr = string.Format("FN {0} - {1}", key, (DateTime.Now - startTime).TotalMilliseconds.ToString("00000"));
            dictTime.Remove (key);
        } 
        else {
            DateTime time = DateTime.Now;
            dictTime.Add(key, time);
            startStr = string.Format ("ST {0}.{1}", time.ToLongTimeString (), time.Millisecond.ToString ("000"));;
        }

        string msg = log != null ? log.ToString() : string.Empty;
        string tag1Text = string.Empty;
        string tag2Text = string.Empty;
        if (!string.IsNullOrEmpty (tag1)) {
            tag1Text = string.Format("[#{0}] ", tag1);
        }

        if (!string.IsNullOrEmpty(tag2)) {
            tag2Text = string.Format("[#{0}] ", tag2);
        }

        // The key is written again after the message, so it appears both in the ST/FN part and at
        // the end; a null log prints as nothing.
        msg = string.Format ("[{0}] {1}{2}{3}{4}\n" , startStr, tag1Text, tag2Text, log, key);

        return msg;
    }


    private static void LogUnity(bool isWarning, string log, UnityEngine.Object obj = null)
    {
    }

    public static void SyncDebug(string key, object log = null, string tag1 = "", string tag2 = ""){
        string msg = BuildGUILog(key, log, tag1, tag2);
        // This calls the LOGGER-conditional Log from inside this file, where LOGGER is defined, so
        // the call is kept.
        Log (msg);
    }

    static void alog(string log, UnityEngine.Object obj = null) {
        if (string.IsNullOrEmpty(log)) {
            Debug.Log("Log is empty!");
            return;
        }
        // UnityEngine.Object converts to false when null or destroyed, so a destroyed context
        // object falls back to the plain overload.
        if (obj) {
            UnityEngine.Debug.Log (log, obj);
        } else {
            UnityEngine.Debug.Log (log);
        }
    }

    static void alogfile(string log) {
        string path = System.IO.Path.Combine(DocumentPath, LOG_FILE_NAME);
        File.AppendAllText(path, log);
    }

    static void alogsync(string log) {
        // The shared lock makes threads append to the sync file one at a time.
        lock (_locker) {
            string path = System.IO.Path.Combine(DocumentPath, LOG_SYNC_FILE_NAME);
            File.AppendAllText(path, log);
        }
    }

    static void alogDownload(string log)
    {
        lock (_locker)
        {
            string path = System.IO.Path.Combine(DocumentPath, LOG_DOWNLOAD_FILE_NAME);
            File.AppendAllText(path, log);
        }
    }
    

    /// <summary>
    /// Start times of open SyncDebug spans, keyed by the caller's key; an entry is removed only
    /// when the matching second call arrives.
    /// </summary>
    static Dictionary<string, DateTime> dictTime = new Dictionary<string, DateTime> ();

}
