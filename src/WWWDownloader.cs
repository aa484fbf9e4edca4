/*
 * Downloads one resource URL with WWW and reports success or failure through settable callbacks.
 * The URL is resolved through SettingHelper.DownloadResourceServer, and the bytes are written to
 * PersistentPath/filename on a thread-pool thread. Download and DownloadWithoutWait both run
 * WaitForDone, which polls each frame against AppData.GameSetting.APITimeout and disposes the WWW
 * one frame after its callback. DownloadWithoutWait also returns that WWW to its caller.
 * PersistentPath and the callbacks must be set before a download starts, because the target path
 * is computed when it begins. The ww field holds the latest request so that OnDestroy can dispose
 * it.
 */
#define LOGGER
using System.Collections;
using System.IO;
using UnityEngine;

public class WWWDownloader : MonoBehaviour
{
    /// <summary>
    /// Holds only the most recent request; each Download or DownloadWithoutWait call overwrites it.
    /// </summary>
    public WWW ww;
    public System.Action<string, WWW> onDownloadComplete { get; set; }

    public System.Action<string, byte[]> onDownloadCompleteWithData { get; set; }

    public System.Action<string, Error, string> onDownloadError { get; set; }

    /// <summary>
    /// Directory that is joined with the filename through Path.Combine when a download starts.
    /// </summary>
    public string PersistentPath;
    public WWW DownloadWithoutWait (string resourceId, string resourceUrl, string filename)
    {
        Debug.LogError (string.Format ("Download resource {0}!, download for AssetDependency {1}", resourceId, resourceUrl));

        string url = SettingHelper.DownloadResourceServer (resourceUrl);

        ww = new WWW (url);

        // The WWW is returned at once, but WaitForDone disposes it one frame after completion or
        // timeout, so a caller must read its results before then.
        StartCoroutine (WaitForWriteFile (ww, resourceId, url, filename));
        return ww;
    }

    private IEnumerator WaitForWriteFile (WWW ww, string resourceId, string url, string filename)
    {
        if (ww != null) {
            string path = System.IO.Path.Combine (PersistentPath, filename);
            yield return StartCoroutine (WaitForDone (ww, () => {
                if (string.IsNullOrEmpty (ww.error)) {

                    var bytes = ww.bytes;
                    OnComplete (resourceId, ww);

                    // Writing goes to the thread pool so the main thread is not blocked; WriteFile
                    // expects an object array of bytes, id and path in exactly that order.
                    System.Threading.ThreadPool.QueueUserWorkItem (WriteFile, new object[]{ bytes, resourceId, path });
                } else {
                    Logger.Log (string.Format ("Download file failed:{0} with error:{1}", ww.url, ww.error));
                    OnError (resourceId, Error.CONNECTION, ww.error);
                }
            }, (err, errMsg) => {
                OnError (resourceId, err, errMsg);
            }));
        } else {
            OnError (resourceId, Error.UNKNOWN_EXCEPTION, "Unknow resource");
        }
    }

    public void Download (string resourceId, string url, string filename)
    {
        StartCoroutine (DownloadFile (resourceId, url, filename));
    }

    private IEnumerator DownloadFile (string resourceId, string resourceUrl, string filename)
    {
        Debug.LogError (string.Format ("Download resource {0} {1}!", resourceId, resourceUrl));
        string path = System.IO.Path.Combine (PersistentPath, filename);
        string url = SettingHelper.DownloadResourceServer (resourceUrl);

        ww = new WWW (url);

        yield return StartCoroutine (WaitForDone (ww, () => {
            if (string.IsNullOrEmpty (ww.error)) {

                var bytes = ww.bytes;

                OnComplete (resourceId, ww);

                System.Threading.ThreadPool.QueueUserWorkItem (WriteFile, new object[]{ bytes, resourceId, path });
            } else {
                Logger.Log (string.Format ("Download file failed:{0} with error:{1}", ww.url, ww.error));
                OnError (resourceId, Error.CONNECTION, ww.error);
            }
        }, (err, errMsg) => {
            OnError (resourceId, err, errMsg);
            if (ww != null && ww.isDone) {
                ww.Dispose ();
                ww = null;
            }
        }));
    }

    void OnDestroy ()
    {
        if (ww != null) {
            ww.Dispose ();
            ww = null;
        }
    }

    IEnumerator WaitForDone (WWW www, System.Action completedCallback, System.Action<Error, string> errorCallback)
    {
        // The timeout is measured in Time.time seconds from the coroutine's first run. For
        // example, with an APITimeout of 30 and the request still running at 31 seconds,
        // errorCallback fires once with TIME_OUT, and completedCallback is skipped.
        var time = Time.time;
        bool isError = false;
        while (!www.isDone && !isError) {
            if (Time.time - time > AppData.GameSetting.APITimeout ()) {
                Logger.Log ("WWWDownloader Time out exception");
                errorCallback (Error.TIME_OUT, "Time out exception");
                isError = true;
            }
            yield return null;
        }
        if (!isError) {
            completedCallback ();
        }

        // Disposal waits one frame after the callback, so completion handlers can still read the
        // WWW during the frame they run in.
        yield return null;

        if (www != null) {
            www.Dispose ();
        }
    }

    /// <summary>
    /// Runs on a thread-pool thread, so onDownloadCompleteWithData is invoked off Unity's main
    /// thread. An existing file at the path is left untouched, and exceptions from the write are
    /// swallowed, so a failed save goes unreported.
    /// </summary>
    void WriteFile (object o)
    {
        var data = o as object[];
        var bytes = data [0] as byte[];
        var itemId = data [1] as string;
        var path = data [2] as string;
        if (onDownloadCompleteWithData != null)
            onDownloadCompleteWithData (itemId, bytes);
        try {
            if (!File.Exists (path)) {
                File.WriteAllBytes (path, bytes);
                bytes = null;
            }
        } catch (System.Exception) {
            return;
        }
        bytes = null;
    }



    public void OnComplete (string item, WWW ww)
    {
        if (onDownloadComplete != null) {
            onDownloadComplete (item, ww);
        }
    }

    public void OnError (string item, Error e, string errorStr)
    {
        if (onDownloadError != null) {
            onDownloadError (item, e, errorStr);
        }
    }

    /// <summary>
    /// GameObject.Destroy must run on the main thread, so it is passed through
    /// ThreadUtil.ForceRunMainThread; Unity's null check skips a component that is already
    /// destroyed.
    /// </summary>
    public void DestroySelf ()
    {
        var thisObj = this;

        ThreadUtil.ForceRunMainThread (() => {
            if (thisObj != null)
                GameObject.Destroy (thisObj.gameObject);
        });
    }

}
