/*
 * Downloads one resource file per call into persistentPath and reports the result through three
 * delegate properties. Download picks the primary or backup URL and starts the WWW coroutine
 * DownloadFile. DownloadFile checks the optional checksum and hands the bytes to _WriteFile on a
 * thread-pool thread. _WriteFile passes the bytes to onDownloadCompleteWithData and writes the
 * file unless it already exists. Callback then queues OnComplete or OnError back through
 * Loom.QueueOnMainThread, so the delegates and persistentPath must be set before Download is
 * called.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Net;
using System.Threading;
using System;

public class ResourceDownloader : MonoBehaviour
{
    /// <summary>
    /// Directory that Download combines with each filename to build the target path.
    /// </summary>
    public string persistentPath;

    public System.Action<string> onDownloadComplete
    {
        set;
        get;
    }

    /// <summary>
    /// Invoked from _WriteFile on the thread-pool thread before the file is written, so its
    /// handlers run off the Unity main thread.
    /// </summary>
    public System.Action<string, byte[]> onDownloadCompleteWithData
    {
        set;
        get;
    }

    public System.Action<string, Error, string> onDownloadError
    {
        set;
        get;
    }

    /// <summary>
    /// backUpServer selects SettingHelper's backup URL builder; the services in this document pass
    /// true only from their retry handlers.
    /// </summary>
    public void Download(string resourceId, string resourceUrl, string filename, string checksum, bool backUpServer=false)
    {
        string path = Path.Combine(this.persistentPath, filename);
        string url;

        if (backUpServer) {
            url = SettingHelper.DownloadResourceBackupServer(resourceUrl);
        } else {
            url = SettingHelper.DownloadResourceServer(resourceUrl);
        }

        // With the checksum setting off, checksum becomes null, and the IsNullOrEmpty test in
        // DownloadFile then skips verification.
        if (!AppData.GameSetting.EnableChecksumFile())
        {
            checksum = null;
        }

        StartCoroutine(DownloadFile(resourceId, url, path, checksum));
    }

    public void DownloadCallbackSuccess(string result)
    {
        Loom.QueueOnMainThread(()=>{OnComplete(result);});
    }

    public void DownloadCallbackFailed(string result)
    {
        // Failures from this entry point carry Error.None and a null message, unlike the coroutine
        // paths.
        Loom.QueueOnMainThread(()=>{OnError(result, Error.None, null);});
    }

    private IEnumerator DownloadFileWebClient(string resourceId, string url, string path, string checksum)
    {
        WebClient downloader = new WebClient();

        //register the event and create a flag to check completion of download
        bool isInProcess = true;
        // Seconds waited, summed from Time.deltaTime each frame; for example, with an APITimeout
        // of 10 at 60 fps the timeout fires after about 600 frames.
        float timeCounter = 0;

        // All reporting inside the WebClient event is queued through Loom, and only the
        // isInProcess flag is set directly.
        downloader.DownloadDataCompleted += delegate (object sender, DownloadDataCompletedEventArgs e) 
        {
            Loom.QueueOnMainThread(()=>{
                if (e.Error != null)
                {
                    Logger.Log(e.Error.Message, string.Empty, string.Empty);
                    this.OnError(resourceId, Error.CONNECTION, e.Error.ToString());
                }
                else
                {
                    byte[] data = e.Result;
                    
                    if(!string.IsNullOrEmpty(checksum) && checksum != StorageManager.Checksum(data))
                    {
                        this.OnError(resourceId, Error.INVALID_DATA, "Checksume false");

                        Debug.LogError("Checksume false: " + resourceId + ", " + url);

                        return;
                    }

                    ThreadPool.QueueUserWorkItem(new WaitCallback(_WriteFile), new object[]{ data, resourceId, path, this});
                }
            });

            isInProcess = false;
        };

        downloader.DownloadDataAsync(new Uri(url));

        while (isInProcess)
        {
            timeCounter += Time.deltaTime;
            // On timeout a CONNECTION error is reported and the loop ends by clearing isInProcess.
            if (timeCounter > AppData.GameSetting.APITimeout())
            {
                this.OnError(resourceId, Error.CONNECTION, "Timeout");
                isInProcess = false;
            }
            yield return null;
        }
    }

    private IEnumerator DownloadFile(string resourceId, string url, string path, string checksum)
    {
        yield return null;

        WWW ww = new WWW(url);

        // Yielding the WWW object suspends the coroutine until the request finishes or fails.
        yield return ww;

        if(string.IsNullOrEmpty(ww.error))
        {
            byte[] data = ww.bytes;

            // A null or empty checksum means no verification; otherwise the hash from
            // StorageManager.Checksum must match exactly, or the item is reported as INVALID_DATA
            // and nothing is written.
            if(!string.IsNullOrEmpty(checksum) && checksum != StorageManager.Checksum(data))
            {
                this.OnError(resourceId, Error.INVALID_DATA, ww.error);

                Debug.LogError("Checksume false: " + resourceId + ", " + url);

                yield break;
            }

            // The argument array order (data, id, path, component) must match the index-based
            // unpacking in _WriteFile.
            ThreadPool.QueueUserWorkItem(new WaitCallback(_WriteFile), new object[]{ data, resourceId, path, this});
        }
        else
        {
            Logger.Log(string.Format("Download file failed:{0} with error:{1}", ww.url, ww.error), string.Empty, string.Empty);
            Logger.Log("callbackerror", string.Empty, string.Empty);
            this.OnError(resourceId, Error.CONNECTION, ww.error);
        }
    }

    // Run in sub thread pool. Since Unity API is not thread safe, avoid asking any Unity API.
    private void _WriteFile(object o)
    {
        bool isSuccess = false;
        object[] args = o as object[];
        byte[] bytes = args[0] as byte[];
        string itemId = args[1] as string;
        string path = args[2] as string;
        ResourceDownloader comp = args[3] as ResourceDownloader;

        if(onDownloadCompleteWithData != null)
            this.onDownloadCompleteWithData(itemId, bytes);
        string strError = string.Empty;
        try
        {
            // An existing file counts as success and is not overwritten, even if its contents
            // differ from the downloaded bytes.
            if (File.Exists(path))
            {
                isSuccess = true;
            }
            else
            {
                File.WriteAllBytes(path, bytes);
                bytes = null;
                isSuccess = true;
            }
            this.Callback(isSuccess, comp, itemId, strError);
        }
        catch (Exception exception)
        {
            isSuccess = false;
            strError = exception.Message;
            // The component is passed here too, since Callback calls comp.OnError when r is
            // false.
            this.Callback(isSuccess, comp, itemId, strError);
        }
        bytes = null;
    }

    /// <summary>
    /// Marshals the write result back to the main thread: true calls comp.OnComplete, and false
    /// calls comp.OnError with INVALID_DATA, the same code a checksum mismatch uses.
    /// </summary>
    private void Callback(bool r, ResourceDownloader comp, string itemId, string errorStr)
    {
        Loom.QueueOnMainThread(()=>{
            if(r) {
                comp.OnComplete(itemId);
            } else {
                comp.OnError(itemId, Error.INVALID_DATA, errorStr);
            }
        });
    }

    /// <summary>
    /// With no listener assigned the result is dropped; OnError behaves the same way.
    /// </summary>
    public void OnComplete(string item)
    {
        if(this.onDownloadComplete != null)
            this.onDownloadComplete(item);
    }

    public void OnError(string item, Error e, string errorStr)
    {
        if(this.onDownloadError != null)
            this.onDownloadError(item, e, errorStr);
    }

    public void DestroySelf()
    {
        Loom.QueueOnMainThread(()=>{
            // this != null uses Unity's overloaded comparison, so a component that is already
            // destroyed is skipped.
            if(this != null && this.gameObject != null)
            {
                Destroy(this.gameObject);
            }
        });
    }
}
