/*
 * Fetches the resource catalogue from the server in segments and then downloads the listed
 * resource files. FetchMetaResource posts the stored segment key, decrypts the reply and hands it
 * to ParseResourceData. ParseResourceData parses on a thread-pool thread, stores each entry as a
 * MasterResource and advances the stored segment until the server reports end of data.
 * FetchResource runs _fetchResource, which drives one shared ResourceDownloader with a per-frame
 * scheduler, per-item retries that switch to the backup server, and an error GUI whose resume
 * action retries the failed items. Static fields carry the callbacks, busy flags and wait flag
 * between these coroutines and the worker threads.
 */
#define LOGGER
using MiniJSON;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AppData;
using System;
using System.IO;
using CodeStage.AntiCheat.ObscuredTypes;

public class ResourceService
{
    /// <summary>
    /// Values are compared by order: FetchResource raises the stored step to at least
    /// TUTORIAL_STEP_3, and _fetchResource offers scene retries only for steps below NORMAL.
    /// </summary>
    public enum DownloadStepType
    {
        NONE = 0  // Default value when download resource.
        , TUTORIAL_STEP_1 =1
        , TUTORIAL_STEP_2 =2
        , TUTORIAL_STEP_3 = 3
        , MISSION1TO5 = 4
        , NORMAL = 5
    }

    private const string KEY_REMOVE_UNUSE_RESOURCE = "RemoveUnuseResource_";

    public const string DOWNLOAD_STEP = "DOWNLOAD_STEP";

    /// <summary>
    /// Set by _ParseResourceData when a segment throws; FetchMetaResource reads and clears it.
    /// </summary>
    public static bool error = false;

    static Coroutine _currentDownload = null;
    /// <summary>
    /// The one downloader used by _fetchResource; a new fetch destroys the previous object and
    /// waits until Unity reports it as null.
    /// </summary>
    static ResourceDownloader downloader = null;
    /// <summary>
    /// Concurrent download cap used on every scene except MY_PAGE.
    /// </summary>
    const int MAX_DOWNLOAD_THREAD = 31;
    /// <summary>
    /// Per item, errors 1 and 2 retry the primary server, error 3 retries the backup server, and
    /// error 4 gives up and shows the error GUI.
    /// </summary>
    const int MAX_RETRY = 4;
    const int MAX_RETRY_SWITCH_DOMAIN = 2;
    static Action _onComplete = null;
    static Action<Action, Error, string> _onErrorGUI = null;
    static Action<int, int> _onUpdate = null;
    /// <summary>
    /// Polled by ParseResourceData and FetchResourceWithoutWaite, which share this one static flag.
    /// </summary>
    public static bool wait = false;
    static bool _isFetchingResource = false;

    /// <summary>
    /// Fetchs the meta resource.
    /// </summary>
    /// <returns>The meta resource.</returns>
    /// <param name="onComplete">On complete.</param>
    /// <param name="onError">On error.</param>
    /// <param name="onUpdate">On update.</param>
    public static IEnumerator FetchMetaResource(Action onComplete, Action<Action, Error, string> onErrorGUI, Action<long, long> onUpdate)
    {
        // The HTTPRequest host survives scene loads and is released by DestroyWhenDone once the
        // last segment is in.
        GameObject go = new GameObject();
        GameObject.DontDestroyOnLoad(go);
        go.name = "ResourceAPIObject";

        HTTPRequest com = go.AddComponent<HTTPRequest>();

        long segment = StorageManager.GetResourceVersion();

        bool retry = true;
        bool guiError = false;

        int count = 0;
        // Prepare callback
        System.Action resume = () => { guiError = false; count = 0; };

        int fetchNo = 1;
        string contentToParse = null;

        System.Action<Error, string> errorCallback = delegate(Error errorAPI, string errorString)
        {
            Logger.Log(string.Format("ResourceService.FetchMetaResource Error in calling api reason {0}, {1}", errorAPI, errorString), string.Empty, string.Empty);

            // If HandleErrorCode reports that it handled the code, the loop pauses on guiError and
            // onErrorGUI is not called; other errors are retried silently until the 20th, which
            // opens the error GUI.
            if(SceneManager.Instance.HandleErrorCode((int)errorAPI, null, errorString))
            {
                guiError = true;
            }
            else
            {
                count++;
                // count is reset only by resume, not by a successful call, so the 20 failures need
                // not be consecutive.
                if(count >= 20)
                {
                    guiError = true;
                    onErrorGUI.Invoke(resume, errorAPI, errorString);
                }
            }
        };

        System.Action<string> successCallback = delegate(string content)
        {
            // Only this callback sets contentToParse, and the segment handler clears it after a
            // segment parses.
            contentToParse = SecurityService.DecryptStringFromBase64(content);
            Logger.Log("Decrypt API: " + contentToParse);
        };
        
        while (retry)
        {
            string url = SettingHelper.FetchResourceDataApi();
            // The key is reread from storage on every pass because _ParseResourceData stores
            // next_segment there; the local segment updated in the callback is not what gets sent.
            segment = StorageManager.GetResourceVersion();

            // Doubled braces are format escapes; a stored version of 42 gives {"segment_key":42}
            // before encryption.
            string body = string.Format("{{\"segment_key\":{0}}}", segment);
            body = SecurityService.EncryptStringToBase64(body);

            yield return com.StartCoroutine(com.WWWPOST(url, body, HeaderHelper.AfterLogin(), successCallback, errorCallback));

            // While an error GUI is open, no new request or parse starts.
            while(guiError)
            {
                yield return null;
            }
            
            
            if(!string.IsNullOrEmpty(contentToParse))
            {
                // The done callback runs on the main thread before wait is cleared, so retry and
                // contentToParse are updated before this yield returns; end of data calls
                // onComplete once and ends the loop.
                yield return com.StartCoroutine(ParseResourceData(contentToParse, fetchNo, onUpdate, delegate(long nextSegment, bool isEndOfData, int totalFetchTime) {
                    if(isEndOfData)
                    {
                        retry = false;
                        onComplete();
                    }
                    fetchNo++;
                    segment = nextSegment;
                    contentToParse = null;
                }));
                // A segment that failed to parse shows the error GUI; resume fetches it again.
                if(error)
                {
                    error = false;
                    guiError = true;
                    onErrorGUI.Invoke(resume, Error.INVALID_DATA, string.Empty);
                }
            }
        }
        
        com.DestroyWhenDone();
    }

    /// <summary>
    /// Convert JSON TO List<Resource>
    /// </summary>
    public static IEnumerator ParseResourceData(string json, int fetchNo, Action<long, long> onUpdateUI, Action<long, bool, int> onDone)
    {
        // Set before queuing so the poll below cannot pass before the worker starts; it is cleared
        // by the queued main-thread callback on success, or directly by the worker on failure.
        wait = true;

        ThreadPool.QueueUserWorkItem(_ParseResourceData, new object[]{ json, onDone, onUpdateUI, fetchNo});
        while(wait){
            yield return null;
        }
        yield return null;
    }
    private static void _ParseResourceData(object s)
    {
        object[] arr = s as object[];
        string json = arr[0].ToString();
        System.Action<long, bool, int> onDone = arr[1] as System.Action<long, bool, int>;
        System.Action<long, long> onUpdateUI = arr[2] as System.Action<long, long>;
        // Argument order must match the array built in ParseResourceData.
        int fetchNo = (int)arr[3];

        try
        {
            Dictionary<string, object> dict = Json.Deserialize(json) as Dictionary<string, object>;
            Dictionary<string, object> body = JsonParser.GetDict(dict, "body");
            List<object> listAction = JsonParser.GetListDict(body, "data");
            long dataTotal = JsonParser.GetLong(body, "data_total");
            long dataSize = JsonParser.GetLong(body, "data_size");
            long remainData = JsonParser.GetLong(body, "remain_data");
            bool endOfData = JsonParser.GetBool(body, "end_of_data");

            // Items already delivered by earlier segments. Example: data_total 1000, data_size 200
            // and remain_data 600 give 200, so this segment reports progress from 201 to 400.
            long itemCount = dataTotal - dataSize - remainData;

            // With the same numbers, 1000 / 200 gives 5 fetches; on the last segment the actual
            // fetch number replaces the estimate.
            int totalFetchTime = (int)Math.Ceiling((double)dataTotal / (double)dataSize);
            if(endOfData)
                totalFetchTime = fetchNo;

            StorageHelper.Begin(false);
            foreach (var obj in listAction)
            {
                Dictionary<string, object> data = (Dictionary<string, object>)obj;
                // This Add sits outside the per-item try, so an entry that already has
                // is_downloaded throws to the outer catch and fails the whole segment; other
                // per-item failures are only logged and skipped, without advancing itemCount.
                data.Add("is_downloaded", false);
                try
                {
                    ActionTypeEnum actionType = JsonParser.ParseEnumDefault<ActionTypeEnum>(JsonParser.GetString(data, "action_type"));
                    long id = JsonParser.GetLong(data, "id");

                    MasterDataService.ParseMasterModel<MasterResource>(id, actionType, data);

                    itemCount++;
                    // Runs on the worker thread, so onUpdateUI is invoked off the main thread.
                    _UpdateUI(itemCount, dataTotal, fetchNo, totalFetchTime, onUpdateUI);
                }
                catch (Exception ex)
                {
                    Logger.Log("Parse fail : " + data, ex.ToString());
                }
            }
            StorageHelper.Commit(false);

            long nextSegment = JsonParser.GetLong(body, "next_segment");
            Logger.Log(string.Format("next_segment: {0}", nextSegment), string.Empty, string.Empty);

            // Persisting next_segment is what makes FetchMetaResource request the following
            // segment on its next pass.
            StorageManager.SetResourceVersion(nextSegment);

            Loom.QueueOnMainThread(()=>{
                onDone(nextSegment, endOfData, totalFetchTime);
                wait = false;
            });
        }
        catch (Exception)
        {
            // A segment-level failure skips onDone, leaves the stored segment unchanged and flags
            // error for FetchMetaResource.
            error = true;
            wait = false;
        }
    }

    private static void _UpdateUI(long currentItem, long totalItem, int currentSegment, int totalSegment, Action<long, long> act)
    {
        act(currentItem, totalItem);
    }
    #region Fetch Resource

    /// <summary>
    /// Null arguments leave the earlier callback in place; only ClearFetchResourceCallback removes
    /// them.
    /// </summary>
    public static void SetFetchResourceCallback(Action onComplete, Action<Action, Error, string> onErrorGUI, Action<int, int> onUpdate)
    {
        Logger.Log("SetFetchResourceCallback");
        if(onComplete != null)
            _onComplete = onComplete;

        if(onErrorGUI != null)
            _onErrorGUI = onErrorGUI;

        if(onUpdate != null)
            _onUpdate = onUpdate;
    }

    public static void ClearFetchResourceCallback()
    {
        Logger.Log("ClearFetchResourceCallback");
        _onComplete = null;
        _onErrorGUI = null;
        _onUpdate = null;
    }

    public static void StopCurrentFetchResource()
    {
        // Stops only the coroutine from the latest FetchResource; downloads already handed to the
        // ResourceDownloader are not cancelled here.
        if(_currentDownload != null)
            Loom.Current.StopCoroutine(_currentDownload);
    }
    
    public static IEnumerator FetchResource(List<AppData.MasterResource> downloadList, DownloadStepType stepType, bool isAsync = false)
    {
        // An async fetch started from the SYNC scene marks a retry as pending in
        // GUIAsyncController.
        if (RealSceneDefine.SYNC.Equals(SceneManager.Instance.LoadedLevelName()) && isAsync)
        {
            GUIAsyncController.IsPendingRetryInSync = true;
        }
        // A list of more than 1000 entries moves the stored download step up to TUTORIAL_STEP_3
        // when it is lower; a higher step is kept.
        if (downloadList.Count > 1000)
        {
            DownloadStepType currentStep = SF.Get<UserPreferenceService>().DownloadStep;
            if (currentStep < DownloadStepType.TUTORIAL_STEP_3)
            {
                SF.Get<UserPreferenceService>().DownloadStep = DownloadStepType.TUTORIAL_STEP_3;
            }
        }
        yield return null;
        // Started on Loom.Current and stored so StopCurrentFetchResource can stop it; yielding the
        // handle waits for it to finish.
        _currentDownload = Loom.Current.StartCoroutine(_fetchResource(downloadList, stepType, isAsync));
        yield return _currentDownload;
    }

    public static bool DidRemoveResource()
    {
        // The flag key includes the app version, so the cleanup runs once per installed version.
        string key = KEY_REMOVE_UNUSE_RESOURCE + NativeHelper.GetAppVersion();
        return ObscuredPrefs.GetBool(key, false);
    }

    public static IEnumerator RemoveUnuseResource()
    {
        bool didDone = false;

        // The scan runs through ThreadUtil.Run, and either its success or its error callback ends
        // the wait below.
        ThreadUtil.Run(()=>{
            Dictionary<string, AppData.MasterResource> downloadedList = CRUDFactory.GetCRUDByModel<AppData.MasterResource>().GetAll();

            Dictionary<string, AppData.MasterResource> keepList = new Dictionary<string, MasterResource>();

            foreach (KeyValuePair<string, AppData.MasterResource> item in downloadedList)
            {
                // Keys are file names, so two records with the same FileName make Add throw and
                // route to the error callback before any file is deleted.
                keepList.Add(item.Value.FileName, item.Value);
            }

            string rootPath = PathHelper.FilePath;

            var dir = new DirectoryInfo(rootPath);

            var info = dir.GetFiles("*", SearchOption.TopDirectoryOnly);

            List<string> listFiles = new List<string>();

            for (int i = 0; i < info.Count(); i++)
            {
                listFiles.Add(info[i].Name);
            }

            for(int i=0; i<listFiles.Count(); i++)
            {
                string fileName = listFiles[i];

                // Only top-level files in PathHelper.FilePath whose name matches no stored
                // MasterResource are deleted; subfolders are not scanned.
                if(!keepList.ContainsKey(fileName))
                {
                    Logger.Log("Delete " + fileName);
                    File.Delete(Path.Combine(rootPath, fileName));
                }
            }
        }, ()=>{
            didDone = true;
        }, (error)=>{
            Debug.LogError("RemoveUnuseResource " + error);
            didDone = true;
        });

        while(!didDone)
            yield return null;

        // The flag is stored even when the worker reported an error.
        string key = KEY_REMOVE_UNUSE_RESOURCE + NativeHelper.GetAppVersion();
        ObscuredPrefs.SetBool(key, true);
    }

    private static IEnumerator _fetchResource(List<AppData.MasterResource> downloadList, DownloadStepType stepType, bool isAsync = false)
    {
        Dictionary<string, AppData.MasterResource> dict = new Dictionary<string, AppData.MasterResource>();

        // A second call made while a fetch runs waits until _isFetchingResource clears, then
        // returns without downloading its own list.
        if (_isFetchingResource)
        {
            while(_isFetchingResource)
            {
                yield return null;
            }

            yield break;
        }

        if(downloader != null)
        {
            // The previous downloader is destroyed through the main-thread queue; the loop below
            // relies on Unity's overloaded null check turning true once the object is gone.
            Loom.QueueOnMainThread(()=>{
                    GameObject.Destroy(downloader.gameObject);
                }
            );
        }

        while (downloader != null)
        {
            yield return null;
        }

        _isFetchingResource = true;
        bool retry = true;
        Dictionary<string, int> countRetry = new Dictionary<string, int>();
        bool guiError = false;
        int c = 0;

        int indexVerify = 0;

        // Null entries are removed from the caller's list in place, and the rest are indexed by
        // Id; a duplicate Id makes Add throw.
        while (indexVerify < downloadList.Count)
        {
            AppData.MasterResource masterResource = downloadList[indexVerify];

            if(masterResource != null)
            {
                dict.Add(masterResource.Id, masterResource);
                indexVerify++;
            }
            else
                downloadList.RemoveAt(indexVerify);
        }

        // Total used for progress and for the completion test; it counts non-null entries,
        // including files already on disk.
        int count = downloadList.Count;

        List<string> downloadingList = new List<string>();
        List<string> downloadedList = new List<string>();
        List<string> errorList = new List<string>();

        bool callErrorHandle = false;

        GameObject obj = new GameObject();
        GameObject.DontDestroyOnLoad(obj);
        obj.name = "APIDownloadResourceFile" + StorageHelper.GenerateUniqueId();
        downloader = obj.AddComponent<ResourceDownloader>();

        // Retries every item that gave up since the GUI was shown, with its counter reset to 0,
        // then unblocks the scheduler and allows the next error GUI.
        Action resume = () =>
        {
            List<string> tmpErrorList = new List<string>(errorList);
            errorList.Clear();
            foreach(var itemId in tmpErrorList)
            {
                countRetry[itemId] = 0;
                Logger.Log("resume:" + itemId);
                MasterResource tmpMaster = dict[itemId];
                downloader.Download(tmpMaster.Id, tmpMaster.ResourceUrl, tmpMaster.FileName, tmpMaster.Checksum);
            }
            guiError = false;
            callErrorHandle = false;
        };

        Action<string, Error, string> onDownloadError = delegate (string itemId, Error err, string errorStr)
        {
            if (countRetry.ContainsKey(itemId))
            {
                countRetry[itemId]++;
            }
            else
            {
                countRetry.Add(itemId, 1);
            }
            int tmpCountReTry = countRetry[itemId];
            // Only the first item to give up opens a GUI; later ones join errorList and are
            // retried by the same resume.
            if (tmpCountReTry >= MAX_RETRY)
            {
                errorList.Add(itemId);
                if (!callErrorHandle)
                {
                    guiError = true;
                    callErrorHandle = true;

                    // A GUI handler with a foreground fetch receives resume; otherwise, for steps
                    // before NORMAL in the SYNC or MY_PAGE scene, GUIAsyncController.WaitForRetry
                    // is started with it.
                    if(_onErrorGUI != null && !isAsync)
                        _onErrorGUI(resume, err, errorStr);
                    else if(stepType < DownloadStepType.NORMAL)
                    {
                        if(RealSceneDefine.SYNC.Equals(SceneManager.Instance.LoadedLevelName(), StringComparison.OrdinalIgnoreCase) ||
                           RealSceneDefine.MY_PAGE.Equals(SceneManager.Instance.LoadedLevelName(), StringComparison.OrdinalIgnoreCase))
                        {
                            Loom.Current.StartCoroutine(GUIAsyncController.WaitForRetry(resume, err, errorStr));
                        }
                    }
                    
                    _isFetchingResource = false;
                }
            }
            else if (tmpCountReTry > MAX_RETRY_SWITCH_DOMAIN)
            {
                Logger.Log("retry:" + itemId);

                MasterResource tmpMaster = dict[itemId];
                downloader.Download(tmpMaster.Id, tmpMaster.ResourceUrl, tmpMaster.FileName, tmpMaster.Checksum, true);
            }
            else
            {
                MasterResource tmpMaster = dict[itemId];
                downloader.Download(tmpMaster.Id, tmpMaster.ResourceUrl, tmpMaster.FileName, tmpMaster.Checksum);
            }
        };

        Action<string> onDownloadComplete = delegate (string itemId)
        {
            GUIAsyncController.IsRetry = false;
            // Leaving the in-flight list frees a slot for the scheduler on the next frame.
            downloadingList.Remove(itemId);
            downloadedList.Add(itemId);
            MasterResource item = dict[itemId];
            item.IsDownloaded = true;
            c++;
            if(_onUpdate != null)
                _onUpdate(c, count);

            _isFetchingResource = false;
        };

        downloader.onDownloadComplete = onDownloadComplete;
        downloader.onDownloadError = onDownloadError;
        downloader.persistentPath = PathHelper.FilePath;

        int maxThread = AppData.GameSetting.DownloadThread();
        bool isSyncScreen = false;
        while (retry)
        {
            while(guiError)
            {
                yield return null;
            }

            // MY_PAGE uses the configured thread count; every other scene uses MAX_DOWNLOAD_THREAD
            // and is treated as the sync screen.
            if (RealSceneDefine.MY_PAGE.Equals(Application.loadedLevelName))
            {
                maxThread = AppData.GameSetting.DownloadThread();
                isSyncScreen = false;
            }
            else
            {
                maxThread = MAX_DOWNLOAD_THREAD;
                isSyncScreen = true;
            }

            // Downloads start outside MY_PAGE, after the tutorial, or while the tutorial is not
            // pausing downloads.
            if (isSyncScreen || TutorialManager.IsFinishTutorial || !TutorialManager.Instance.PauseDownloadThread)
            {
                if (downloadList.Count > 0 && downloadingList.Count < maxThread)
                {
                    // At most one item is taken per frame, from the end of the list; an item whose
                    // file already exists is dropped without a download or a completion count.
                    MasterResource item = downloadList[downloadList.Count - 1];
                    if (!PathHelper.MasterResourceExists(item.Id))
                    {
                        downloadingList.Add(item.Id);
                        downloader.Download(item.Id, item.ResourceUrl, item.FileName, item.Checksum);
                    }
                    downloadList.Remove(item);
                }
            }

            // The second test covers runs where files already on disk keep downloadedList below
            // count.
            if (downloadedList.Count == count || (downloadList.Count == 0 && downloadingList.Count == 0))
            {
                GameObject.Destroy(obj);
                retry = false;
                _isFetchingResource = false;
                if (stepType != DownloadStepType.NONE)
                {
                    SF.Get<UserPreferenceService>().DownloadStep = stepType;
                }
                // One frame passes after the object is destroyed before _onComplete is called.
                yield return null;
                if (_onComplete != null)
                    _onComplete();
                else
                    Logger.Log("CALLBACK NULL");
            }
            yield return null;
        }
        yield return null;
    }

    public static IEnumerator FetchResourceWithoutWaite(List<AppData.MasterResource> downloadList, Action onDone, Action onError)
    {
        yield return null;

        // Unlike _fetchResource, this downloader belongs to the call alone, does not survive scene
        // loads and handles one item at a time.
        GameObject obj = new GameObject();
        obj.name = "APIDownloadResourceFile" + StorageHelper.GenerateUniqueId();
        ResourceDownloader downloaderWithoutWaite = obj.AddComponent<ResourceDownloader>();

        downloaderWithoutWaite.persistentPath = PathHelper.FilePath;

        Dictionary<string, AppData.MasterResource> resourceNeedDownload = new Dictionary<string, MasterResource>();
        foreach(AppData.MasterResource item in downloadList)
        {
            if(item != null)
                resourceNeedDownload.Add(item.Id, item);
        }

        int errorCount = 0;

        Action<string> onDownloadComplete = delegate(string itemId)
        {
            // A success resets errorCount, so the loop ends early only after 4 failures in a row.
            errorCount = 0;
            resourceNeedDownload.Remove(itemId);
            wait = false;
        };

        Action<string, Error, string> onDownloadError = delegate(string itemId, Error err, string errorStr)
        {
            errorCount++;
            wait = false;
        };

        downloaderWithoutWaite.onDownloadComplete = onDownloadComplete;
        downloaderWithoutWaite.onDownloadError = onDownloadError;

        // A failed item stays in the dictionary and may be picked again; the loop ends when every
        // item is done or after 4 consecutive errors.
        while(resourceNeedDownload.Count > 0 && errorCount < 4)
        {
            AppData.MasterResource masterItem = resourceNeedDownload.First().Value;

            if(PathHelper.MasterResourceExists(masterItem.Id))
                resourceNeedDownload.Remove(masterItem.Id);
            else
            {
                yield return null;
                downloaderWithoutWaite.Download(masterItem.Id, masterItem.ResourceUrl, masterItem.FileName, masterItem.Checksum);
                wait = true;
                while(wait)
                    yield return null;
            }
        }
        GameObject.Destroy(obj);

        yield return null;

        // onError fires if any item remained after the loop.
        if(resourceNeedDownload.Count == 0)
            onDone();
        else
            onError();
    }
    #endregion
}
