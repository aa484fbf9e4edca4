/*
 * Fetches master resources as WWW objects. A resource is loaded from local storage when PathHelper
 * reports a local copy; otherwise it is downloaded through a WWWDownloader hosted on a new
 * DontDestroyOnLoad GameObject. FetchResource polls a local load against LocalFileTimeout, or
 * hands a missing resource to WWWFetchResource on Loom.Current. WWWFetchResource retries failed
 * downloads; after repeated failures it parks a retry and gives onErrorGUI a resume action that
 * replays every parked retry. The static flags and the errorList and retryActions collections are
 * shared by all fetches, so concurrent failing downloads raise one error dialog. wwwCount, raised
 * in WaitForReady and lowered in RemoveCompletedWWW, delays later loads by a few frames.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WWWService
{
    /// <summary>
    /// Gates the polling loop at the end of WWWFetchResource, which keeps reissuing downloads only
    /// while this is true.
    /// </summary>
    private static bool _retry = false;
    /// <summary>
    /// True while an error dialog is open; later failures are parked without calling onErrorGUI
    /// again until resume clears it.
    /// </summary>
    private static bool _guiError = false;

    private static bool isFetchingResource = false;
    private static int wwwCount = 0;
    /// <summary>
    /// Number of frames WaitForReady holds back each request that arrives while another is counted
    /// as in flight.
    /// </summary>
    public const int WAIT_MAX_FRAME = 5;

    public static WWW FetchResourceWithoutWait (AppData.MasterResource dlResource)
    {
        if (PathHelper.MasterResourceExists (dlResource)) {
            var resourcePath = PathHelper.GetResourcePath (dlResource);
            resourcePath = PathHelper.WWWPath (resourcePath);

            return new WWW (resourcePath);
        } else {
            return FetchResourceWithoutWaitInternal (dlResource);
        }
    }
    public static WWW FetchResourceWithoutWaitWithCache (AppData.MasterResource dlResource)
    {
        if (PathHelper.MasterResourceExists (dlResource)) {
            var resourcePath = PathHelper.GetResourcePath (dlResource);
            resourcePath = PathHelper.WWWPath (resourcePath);

            // Version is the cache version, so a resource whose Version changes is downloaded
            // again instead of being served from Unity's cache.
            return WWW.LoadFromCacheOrDownload (resourcePath, dlResource.Version);
        } else {
            return FetchResourceWithoutWaitInternal (dlResource);
        }
    }

    static GameObject objectA = null;

    private static WWW FetchResourceWithoutWaitInternal (AppData.MasterResource dlResource)
    {
        isFetchingResource = true;
        objectA = new GameObject ();
        GameObject.DontDestroyOnLoad (objectA);
        objectA.name = "APIWWWDownload" + StorageHelper.GenerateUniqueId ();
        var downloader = objectA.AddComponent<WWWDownloader> ();
        downloader.onDownloadComplete = null;
        downloader.onDownloadError = null;
        downloader.PersistentPath = PathHelper.FilePath;
        return downloader.DownloadWithoutWait (dlResource.Id, dlResource.ResourceUrl, dlResource.FileName);
    }

    static GameObject objectB = null;

    public static void DownloadResourceWithoutWait (AppData.MasterResource dlResource, System.Action<string, WWW> onComplete)
    {
        isFetchingResource = true;
        objectB = new GameObject ();
        GameObject.DontDestroyOnLoad (objectB);
        objectB.name = "APIWWWDownload" + StorageHelper.GenerateUniqueId ();
        var downloader = objectB.AddComponent<WWWDownloader> ();
        downloader.onDownloadComplete = onComplete;
        downloader.onDownloadError = null;
        downloader.PersistentPath = PathHelper.FilePath;
        downloader.DownloadWithoutWait (dlResource.Id, dlResource.ResourceUrl, dlResource.FileName);
    }

    public static IEnumerator FetchResource (AppData.MasterResource dlResource, System.Action<string, WWW> onComplete, System.Action<System.Action, Error, string> onErrorGUI)
    {
        // A null resource is reported as INVALID_DATA with a null resume action, so the error GUI
        // gets nothing to retry.
        if (dlResource == null) {
            onErrorGUI (null, Error.INVALID_DATA, "Resource is null");
            yield break;
        }
        if (PathHelper.MasterResourceExists (dlResource)) {
            var resourcePath = PathHelper.GetResourcePath (dlResource);
            resourcePath = PathHelper.WWWPath (resourcePath);

            var www = new WWW (resourcePath);

            var time = Time.time;

            while (!www.isDone) {
                // A local load that is still not done after LocalFileTimeout seconds ends the
                // coroutine with TIME_OUT, and onComplete is never called.
                if (Time.time - time > AppData.GameSetting.LocalFileTimeout ()) {
                    Debug.LogError ("WWWService.FetchResource Time out exception " + dlResource.Id);
                    onErrorGUI (null, Error.TIME_OUT, "Time out exception");
                    yield break;
                }
                yield return null;
            }
            if (string.IsNullOrEmpty (www.error)) {
                onComplete (dlResource.Id, www);
            } else {
                if (onErrorGUI != null) {

                    Logger.Log ("WWWService.FetchResource Unknown exception", dlResource.Id);
                    onErrorGUI (null, Error.UNKNOWN_EXCEPTION, "Unknown exception");
                }
            }
            www = null;

        } else {
            Debug.LogError ("Miss " + dlResource.Id + " - name: " + dlResource.FileName);

            // The download runs on Loom.Current rather than on the caller's host, so this
            // coroutine ends here while onComplete fires later from WWWFetchResource.
            Loom.Current.StartCoroutine (WWWFetchResource (dlResource, onComplete, onErrorGUI));
        }
    }


    static List<string> errorList = new List<string> ();
    static Dictionary<string, System.Action> retryActions = new Dictionary<string, System.Action> ();
    public static IEnumerator FetchLocalResource (string fileName, System.Action<string, WWW> onComplete, System.Action<System.Action, Error, string> onErrorGUI, bool isAssetBundle = true)
    {
        // isAssetBundle chooses between the local asset bundle folder and the plain resource
        // folder for the same file name.
        var path = isAssetBundle ? PathHelper.GetLocalAssetBundlePath (fileName) : PathHelper.GetLocalResourcePath (fileName);

        var resourcePath = PathHelper.WWWPath (path);



        var www = new WWW (resourcePath);
        var time =Time.time;

        while (!www.isDone) {
            if (Time.time - time > AppData.GameSetting.LocalFileTimeout ()) {
                Logger.Log ("WWWService.FetchLocalResource Time out exception", fileName);

                Run.ShowMsgError ("FetchLocalResource Time out exception", resourcePath);
                onErrorGUI (null, Error.TIME_OUT, "Time out exception");
                yield break;
            }
            yield return null;
        }
        if (string.IsNullOrEmpty (www.error)) {
            onComplete (fileName, www);
        } else {
            if (onErrorGUI != null) {

                Logger.Log ("WWWService.FetchLocalResource Unknown exception", fileName);
                Run.ShowMsgError ("FetchLocalResource Unknown exception", resourcePath);
                onErrorGUI (null, Error.UNKNOWN_EXCEPTION, "Unknown exception");
            }
        }
        www = null;

    }


    static GameObject objectC = null;
    static IEnumerator WWWFetchResource (AppData.MasterResource dlResource, System.Action<string, WWW> onComplete, System.Action<System.Action, Error, string> onErrorGUI)
    {

        Logger.SyncDebug ("Miss Resource: [{0}] [{1}]", dlResource.Id, dlResource.FileName);

        isFetchingResource = true;
        int countRetry = 0;


        // The shared error list is cleared at the start of every missing-resource fetch, so resume
        // replays only the failures recorded after the latest call.
        errorList.Clear ();
       objectC= new GameObject ();
        GameObject.DontDestroyOnLoad (objectC);

        objectC.name = "APIWWWDownload" + StorageHelper.GenerateUniqueId ();
        var downloader = objectC.AddComponent<WWWDownloader> ();

        // Resetting countRetry gives a resumed download the full set of attempts again before it
        // is parked.
        System.Action retry = () => {
            countRetry = 0;
            isFetchingResource = true;
            Logger.Log ("resume:" + dlResource.Id);
            downloader.Download (dlResource.Id, dlResource.ResourceUrl, dlResource.FileName);
        };
        System.Action resume = () => {
            // Works from a snapshot of the list and clears the shared list before replaying; each
            // replayed item is removed from retryActions so it runs once.
            var halferrorList = new List<string> (errorList);
            errorList.Clear ();
            halferrorList.ForEach (item => {
                System.Action retryItem;
                if (retryActions.TryGetValue (item, out retryItem)) {
                    retryActions.Remove (item);
                    retryItem ();
                }
            });
            // Cleared after the replay so the next failure can raise the error dialog again.
            _guiError = false;
        };

        System.Action<string, Error, string> onDownloadError = (itemId, err, errorStr) => {

            Logger.Log (string.Format ("Download error - Id: {0} - Error: {1} - Error Info: {2}", itemId, err.ToString (), errorStr));

            // The first download plus two retries: countRetry goes 0 to 1 to 2 on successive
            // failures, and the third failure, seen with countRetry at 2, parks the item.
            if (countRetry >= 2) {
                errorList.Add (itemId);
                // The indexer overwrites an existing entry for the same id instead of throwing as
                // Add would.
                retryActions[itemId] = retry;
                // Only the first parked failure while no dialog is open calls onErrorGUI; the rest
                // wait to be replayed by the resume action passed here.
                if (onErrorGUI != null && !_guiError) {
                    _guiError = true;
                    onErrorGUI (resume, err, errorStr);
                    Run.ShowMsgError ("Download error - Id: " + itemId, dlResource.ResourceUrl);
                }
                isFetchingResource = false;

            } else {
                countRetry++;
                downloader.Download (dlResource.Id, dlResource.ResourceUrl, dlResource.FileName);
            }
        };

        System.Action<string, WWW> onDownloadComplete = (itemId, ww) => {

            Logger.Log ("Download done:" + itemId);
            isFetchingResource = false;
            _retry = false;
            if (onComplete != null) {
                onComplete (itemId, ww);
                // The downloader object is destroyed only when an onComplete handler exists.
                if (downloader != null) {
                    downloader.DestroySelf ();
                }
            }
            
        };

        downloader.onDownloadComplete = onDownloadComplete;
        downloader.onDownloadError = onDownloadError;
        downloader.PersistentPath = PathHelper.FilePath;

        yield return null;

        downloader.Download (dlResource.Id, dlResource.ResourceUrl, dlResource.FileName);

        // While _retry is true, the loop waits out any open error dialog and reissues the download
        // whenever no fetch is in progress.
        while (_retry && downloader != null) {

            while (_guiError) {
                yield return null;
            }
            if (!isFetchingResource) {
                downloader.Download (dlResource.Id, dlResource.ResourceUrl, dlResource.FileName);
            }
            yield return null;
        }
	
    }

    public static IEnumerator WaitForReady (WWW resourceRequest)
    {
        // Throttling applies only when asynchronous loading is enabled. For example, with wwwCount
        // at 0 the call returns at once and the count becomes 1; the next call, with the count at
        // 1, waits WAIT_MAX_FRAME frames and raises the count to 2.
        if (AppData.GameSetting.AsyncLoadResource ()) {
            if (wwwCount == 0) {
                wwwCount++;
            } else {
                var waitFrame = WAIT_MAX_FRAME;
                wwwCount++;
                while (waitFrame > 0) {
                    yield return null;
                    waitFrame--;
                }
            }
        }
    }

    public static void RemoveCompletedWWW (WWW resourceRequest)
    {
        // The counter never drops below zero, even if more WWWs are released than were counted.
        if (wwwCount > 0)
            wwwCount--;
        resourceRequest.Dispose ();
        resourceRequest = null;
    }
}
