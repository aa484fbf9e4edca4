/*
 * Downloads a single MasterResource and hands its bytes to the caller, retrying on its own counter
 * and sharing one error GUI across concurrent requests. FetchResource queues FetchResourceInternal
 * on the main thread. That coroutine builds a dedicated ResourceDownloader, wires its callbacks
 * and starts the first attempt. The static _guiError, isFetchingResource and _retry fields are
 * shared by every request.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AppData;
using System;

public class ResourceStreamingService
{
    /// <summary>
    /// Set while any request's error GUI is open; other requests that give up wait in
    /// ShowErrorWhenFree until it clears.
    /// </summary>
    static bool _guiError = false;
    static bool isFetchingResource = false;

    public static void FetchResource(MasterResource dlResource, Action<byte[]> onCompleteWithData, Action<Action, Error, string> onErrorGUI, Action<string> onComplete = null)
    {
        Loom.QueueOnMainThread(()=>{
            Loom.Current.StartCoroutine(FetchResourceInternal(dlResource, onCompleteWithData, onErrorGUI, onComplete));
        });
    }

    private static IEnumerator FetchResourceInternal(MasterResource dlResource, Action<byte[]> onCompleteWithData, Action<Action, Error, string> onErrorGUI, Action<string> onComplete = null)
    {
        isFetchingResource = true;

        Logger.Log(string.Format("Download ResourceId: [{0}]", dlResource.Id), string.Empty, string.Empty);

        int countRetry = 0;
        List<string> errorList = new List<string>();

        GameObject obj = new GameObject();
        GameObject.DontDestroyOnLoad(obj);
        obj.name = "APIDownloadResourceFile" + StorageHelper.GenerateUniqueId();
        ResourceDownloader downloader = obj.AddComponent<ResourceDownloader>();

        // Each entry in errorList stands for one failure of this same resource, so resume restarts
        // its download once per entry with the counter back at 0.
        Action resume = () =>
        {
            List<string> tmpErrorList = new List<string>(errorList);
            errorList.Clear();
            foreach(var itemId in tmpErrorList)
            {
                countRetry = 0;
                isFetchingResource = true;
                Logger.Log("resume:" + itemId);
                downloader.Download(dlResource.Id, dlResource.ResourceUrl, dlResource.FileName, dlResource.Checksum);
            }
            _guiError = false;
        };

        Action<string, Error, string> onDownloadError = delegate (string itemId, Error err, string errorStr)
        {
            Debug.LogError($"Download error - Id: {itemId} - Error: {err.ToString()} - Error Info: {errorStr}");

            // With the counter starting at 0, failures at counts 0, 1 and 2 retry the primary
            // server, count 3 retries the backup, and the failure at count 4 gives up, which makes
            // five attempts in all.
            if (countRetry >= 4)
            {
                errorList.Add(itemId);
                if (onErrorGUI != null)
                {
                    // Only one error GUI is shown at a time; a later failure is deferred through
                    // ShowErrorWhenFree.
                    if(!_guiError)
                    {
                        _guiError = true;

                        onErrorGUI(resume, err, errorStr);
                    }
                    else
                    {
                        Loom.QueueOnMainThread(()=>{
                            Loom.Current.StartCoroutine(ShowErrorWhenFree(resume, onErrorGUI, err, errorStr));
                        });
                    }
                }
                isFetchingResource = false;
            }
            else if (countRetry > 2)
            {
                countRetry++;
                downloader.Download(dlResource.Id, dlResource.ResourceUrl, dlResource.FileName, dlResource.Checksum, true);
            }
            else
            {
                countRetry++;
                downloader.Download(dlResource.Id, dlResource.ResourceUrl, dlResource.FileName, dlResource.Checksum);
            }
        };

        // Runs from ResourceDownloader._WriteFile on a thread-pool thread before the file is
        // written, so onCompleteWithData receives the bytes off the main thread; DestroySelf
        // defers destruction to the main thread.
        Action<string, byte[]> onDownloadCompleteWithData = delegate (string itemId, byte[] data)
        {
            Logger.Log("Download done:" + itemId);
            isFetchingResource = false;
            _retry = false;

            if (onCompleteWithData != null)
            {
                onCompleteWithData(data);
                downloader.DestroySelf();
            }
        };

        downloader.onDownloadCompleteWithData = onDownloadCompleteWithData;

        // Called on the main thread after the write, and it also asks the downloader to destroy
        // itself.
        downloader.onDownloadComplete = delegate (string str)
        {
            if (onComplete != null)
                onComplete(str);
            downloader.DestroySelf();
        };

        downloader.onDownloadError = onDownloadError;
        downloader.persistentPath = PathHelper.FilePath;

        yield return null;

        downloader.Download(dlResource.Id, dlResource.ResourceUrl, dlResource.FileName, dlResource.Checksum);

        // While _retry is set, a new attempt starts on any frame with no error GUI open and no
        // fetch in progress.
        while (_retry && downloader != null)
        {
            while(_guiError)
            {
                yield return null;
            }
            if(!isFetchingResource)
            {
                downloader.Download(dlResource.Id, dlResource.ResourceUrl, dlResource.FileName, dlResource.Checksum);
            }
            yield return null;
        }
    }
    private static bool _retry = false;

    /// <summary>
    /// Waits until the current GUI closes, then claims _guiError and shows this request's error.
    /// </summary>
    private static IEnumerator ShowErrorWhenFree(Action resume, Action<Action, Error, string> onErrorGUI, Error err, string errorStr)
    {
        while (_guiError)
        {
            yield return null;
        }
        _guiError = true;
        onErrorGUI(resume, err, errorStr);
    }
}
