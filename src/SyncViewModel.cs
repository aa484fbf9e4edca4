/*
 * Runs the startup sync screen: it checks device memory, disk space and game settings, then either
 * runs the full sync for players who have finished the tutorial or the short sync for players who
 * have not, and finally moves to the tutorial or the my-page scene. Awake starts two coroutines,
 * UpdatePercent and SyncData, that share the progress state (_mypercent, _begin, _end,
 * _isSyncResourceFile); sync steps set a progress range through SetPercent, and download callbacks
 * feed UpdatePercent(long, long). Each network step waits in a loop until a success or error
 * callback clears a wait flag, and failed steps usually show an error dialog and then retry. Local
 * data fixes run once each, guarded by preference flags, and the tip overlays are shown and hidden
 * through the IsShowTip properties.
 */
using System;
using System.IO;
using System.IO.Compression;
using AppData;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Battle;
using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// View model for the sync scene. Most of its work runs in coroutines started from Awake, so each
/// step runs across frames and many steps wait for dialog or network callbacks before going on.
/// </summary>
[BasicView]
public class SyncViewModel : ModuleContext
{
    /// <summary>
    /// Assigned in Awake before anything else runs. The static download callbacks
    /// (OnUpdateFetchResource, SyncResourceData) reach the live screen's progress range through it.
    /// </summary>
    public static SyncViewModel Instance;

    /// <summary>
    /// Shown together with UILoading only after the register dialog opened by ChangeNickname is
    /// closed.
    /// </summary>
    public GameObject Loading;
    private const string MEMORY_CHECK = "MEMORY_CHECK";
    private const string DOWNLOAD_RESOURCE_KEY = "DOWNLOAD_RESOURCE_KEY";

    public static readonly int RESET_TIME = 9;

    /// <summary>
    /// Shared progress value from 0 to 1. SetPercent, the UpdatePercent loop and download progress
    /// all write it, and each frame the loop copies it into Percent. Because it is static, Awake
    /// resets it to 0 at the start of each sync.
    /// </summary>
    public static float _mypercent = 0;
    private float _percent;
    /// <summary>
    /// Current progress range. UpdatePercent(long, long) maps download counts into this range, and
    /// the virtual creep in the UpdatePercent loop never moves past _end.
    /// </summary>
    private float _begin = 0;
    private float _end = 1;
    private string _status = GameDefine.SYNC_TITLE;
    private string _detailStatus = GameDefine.SYNC_DETAIL;
    private string _errorStatus = string.Empty;

    /// <summary>
    /// Set to true once SyncResourceData starts real downloads. This stops the virtual progress
    /// creep, so from then on only real download counts move the bar.
    /// </summary>
    private static bool _isSyncResourceFile = false;

    /// <summary>
    /// Cleared while the critical disk-space dialog is open so the bar does not creep during the
    /// wait. It is set again once the space check passes.
    /// </summary>
    private bool isUpdatePercent = true;

    /// <summary>
    /// Holds _mypercent as it was at the end of the previous frame. The creep in UpdatePercent only
    /// applies when _mypercent has not changed since then, so an explicit progress change pauses
    /// the creep for one frame.
    /// </summary>
    private float increaseVirtual;

    /// <summary>
    /// Static, so the low-memory warning appears at most once per app run, even when the sync scene
    /// is loaded again.
    /// </summary>
    public static bool didCheckMemorySize = false;
    /// For update user data 
    public static bool updateUserData = false;


    /// <summary>
    /// Set only by MarkSyncDone, and only when the after-tutorial tips were showing. InitSync
    /// resets it to false.
    /// </summary>
    public bool IsSyncDone
    {
        get;
        set;
    }

    /// <summary>
    /// Only reset to false in InitSync here. Nothing in this class sets it to true.
    /// </summary>
    public bool IsFullReward
    {
        get;
        set;
    }

    public GameObject tipsIntroThisGame;
    /// <summary>
    /// Created lazily from a Resources prefab the first time after-tutorial tips are turned on,
    /// then reused. ChangeNickname checks whether it is active before it clears the tip cache.
    /// </summary>
    private GameObject TipAfterTutorial;
    private bool _isShowTipMypage = false;
    /// <summary>
    /// Setting this to true shows the download-page tips if the tips service has any. If there are
    /// none, it instead creates the before-tutorial tip prefab, filled from the built-in tip
    /// strings, and leaves the backing field unchanged.
    /// </summary>
    public bool IsShowTipMypage
    {
        get
        {
            return _isShowTipMypage;
        }
        set
        {
            if (value)
            {
                // The second argument to GetListTip is true here, while the after-tutorial lookups
                // pass false.
                List<AppData.MasterTip> _tip = SF.Get<TipsService>().GetListTip(TipTypeEnum.DOWNLOAD_PAGE, true);
                if (_tip != null && _tip.Count > 0)
                {
                    this._isShowTipMypage = value;
                    NotifyProperty("IsShowTipMypage", value);
                }
                else
                {
                    // Fallback used when the server has no download-page tips. Each built-in
                    // string is deserialized into a MasterTip, and the list goes to the prefab's
                    // ImproveTipBattleViewModel. The same block also runs in Awake for players
                    // still in the tutorial.
                    GameObject temp = Instantiate(Resources.Load("Prefabs/TipBeforeTutorial", typeof(GameObject))) as GameObject;
                    temp.transform.SetParent(this.gameObject.transform, false);
                    List<AppData.MasterTip> tips = new List<AppData.MasterTip>();
                    foreach (string stip in TutorialDefine.TipsBeforeTutorialData)
                    {
                        AppData.MasterTip tip = new AppData.MasterTip();
                        tip.Deserialize(stip);
                        tips.Add(tip);
                    }
                    temp.SetActive(true);
                    improveTipBattleViewModel = temp.GetComponent<ImproveTipBattleViewModel>();
                    improveTipBattleViewModel.Init(tips, false);
                }
            }
            else
            {
                NotifyProperty("IsShowTipMypage", value);
            }
        }
    }

    private bool _isShowTipAfterTutorial = false;
    /// <summary>
    /// Any assignment is ignored until the tutorial is finished. When it is set to true, the tip
    /// prefab is created once, activated, and filled with the image tips, or with the text tips if
    /// there are no image tips. Assigning false only updates the field and raises the notification.
    /// </summary>
    public bool IsShowTipAfterTutorial
    {
        get
        {
            return _isShowTipAfterTutorial;
        }
        set
        {
            if (!TutorialManager.IsFinishTutorial)
            {
                return;
            }
            this._isShowTipAfterTutorial = value;

            // The prefab is created only once per screen. Later true assignments reuse it and
            // refill its tips.
            if (this.TipAfterTutorial == null && this._isShowTipAfterTutorial)
            {
                this.TipAfterTutorial = Instantiate(Resources.Load("Prefabs/TipAfterTutorial", typeof(GameObject))) as GameObject;
                this.TipAfterTutorial.transform.SetParent(this.gameObject.transform, false);
            }

            if (this.TipAfterTutorial != null && this._isShowTipAfterTutorial)
            {
                this.TipAfterTutorial.gameObject.SetActive(this._isShowTipAfterTutorial);
                List<MasterTip> _tip = new List<MasterTip>();
                _tip = SF.Get<TipsService>().GetListTip(TipTypeEnum.AFTER_TUTORIAL_IMAGE, false);

                // A null result or an empty list counts as "no image tips" and triggers the lookup
                // for the text tip type.
                if (_tip == null || _tip.Count == 0)
                {
                    _tip = SF.Get<TipsService>().GetListTip(TipTypeEnum.AFTER_TUTORIAL, false);
                }
                // Only a null list skips Init. An empty list from the fallback is still passed to
                // the tip view.
                if (_tip != null)
                {
                    improveTipBattleViewModel = TipAfterTutorial.GetComponent<ImproveTipBattleViewModel>();
                    improveTipBattleViewModel.Init(_tip, true);
                }
            }

            NotifyProperty("IsShowTipAfterTutorial", value);
        }
    }

    [Show]
    private bool _isShowNextButton = false;
    /// <summary>
    /// The equality guard means bindings are notified only on a real change.
    /// </summary>
    public bool IsShowNextButton
    {
        get
        {
            return _isShowNextButton;
        }
        set
        {
            if (_isShowNextButton == value)
            {
                return;
            }
            _isShowNextButton = value;
            NotifyProperty("IsShowNextButton", value);
        }
    }


    [Show]
    public float Percent
    {
        get
        {
            return _percent;
        }
        set
        {
            if (_percent == value)
            {
                return;
            }
            _percent = value;

            float percent = 0;
            percent = _percent * 100;
            // The text is shown as a percentage with one decimal place, for example 0.347 becomes
            // "34.7".
            GetPercent = string.Format("{0:0.0}", percent);
            NotifyProperty("Percent", value);
        }
    }

    private string _getPercent;
    /// <summary>
    /// Always notifies, even when the text is unchanged. Only the Percent setter writes it here.
    /// </summary>
    public string GetPercent
    {
        get
        {
            return _getPercent;
        }
        set
        {
            _getPercent = value;
            NotifyProperty("GetPercent", _getPercent);
        }
    }

    /// <summary>
    /// Status, DetailStatus and ErrorStatus share one pattern: an unchanged value is ignored, and
    /// any other value is stored and pushed to bindings under the property name.
    /// </summary>
    public string Status
    {
        get
        {
            return this._status;
        }
        set
        {
            if (this._status == value)
            {
                return;
            }
            this._status = value;
            this.NotifyProperty("Status", value);
        }
    }

    public string DetailStatus
    {
        get
        {
            return this._detailStatus;
        }
        set
        {
            if (this._detailStatus == value)
            {
                return;
            }
            this._detailStatus = value;
            this.NotifyProperty("DetailStatus", value);
        }
    }

    public string ErrorStatus
    {
        get
        {
            return this._errorStatus;
        }
        set
        {
            if (this._errorStatus == value)
            {
                return;
            }
            this._errorStatus = value;
            this.NotifyProperty("ErrorStatus", value);
        }
    }

    private const string PREFERENCES_FORCE_CHECK_FREE_SPACE = "USER_PFCFS";
    /// <summary>
    /// Stored in PlayerPrefs as 1 or 0, so it survives restarts. While it is true, the disk-space
    /// checks use the first-install thresholds even for existing users. OnCompletedDownloadResource
    /// clears it.
    /// </summary>
    public static bool IsForceCheckFreeSpace
    {
        get
        {
            return PlayerPrefs.GetInt(PREFERENCES_FORCE_CHECK_FREE_SPACE, 0) == 1;
        }
        set
        {
            int val = value ? 1 : 0;
            PlayerPrefs.SetInt(PREFERENCES_FORCE_CHECK_FREE_SPACE, val);
        }
    }

    public LoopScrollViewTip loopScrollViewTip;

    /// <summary>
    /// The tip view in use: the before-tutorial prefab, the after-tutorial prefab, or the fallback.
    /// MoveTutorial and MoveMypage wait for its ClearCacheTipBattle before they leave the scene.
    /// </summary>
    ImproveTipBattleViewModel improveTipBattleViewModel;

    /// <summary>
    /// Setup order matters. Instance must exist before the sync coroutines can reach the static
    /// callbacks, and the progress reset to 0 followed by SetPercent(0.05, 0.1) gives a fresh
    /// starting range on every load.
    /// </summary>
    protected override void Awake()
    {
        Instance = this;
        base.Awake();
        InitSync();
        StartSync();

        // _mypercent is static, so without this reset a second visit would start from the previous
        // run's 100 percent.
        _percent = _mypercent = 0;
        SetPercent(0.05f, 0.1f);

        // Players still in the tutorial see the built-in tips at once. Finished players get their
        // tips later from ViewTip.
        if (!TutorialManager.IsFinishTutorial)
        {
            GameObject temp = Instantiate(Resources.Load("Prefabs/TipBeforeTutorial", typeof(GameObject))) as GameObject;
            temp.transform.SetParent(this.gameObject.transform, false);
            List<AppData.MasterTip> tips = new List<AppData.MasterTip>();
            foreach (string stip in TutorialDefine.TipsBeforeTutorialData)
            {
                AppData.MasterTip tip = new AppData.MasterTip();
                tip.Deserialize(stip);
                tips.Add(tip);
            }
            temp.SetActive(true);
            improveTipBattleViewModel = temp.GetComponent<ImproveTipBattleViewModel>();
            improveTipBattleViewModel.Init(tips, false);
        }
    }

    public ClearCacheTip clearCacheTip;

    #region SYNC DATA

    /// <summary>
    /// Static helper that initializes storage and forces a full metadata table. Nothing in this
    /// class calls it.
    /// </summary>
    public static void InitDB()
    {
        StorageManager.Init();
        MetaTableService.ForceFullTable();
    }

    /// <summary>
    /// Puts the per-run flags and the title text back to their starting values. Awake calls it
    /// before StartSync.
    /// </summary>
    public void InitSync()
    {
        IsSyncDone = false;
        IsFullReward = false;
        Status = GameDefine.SYNC_TITLE;
    }

    /// <summary>
    /// Clears the scene manager's maintenance and dialog-skip state left from an earlier run, then
    /// starts the progress loop and the main sync. Both keep running as coroutines on this object.
    /// </summary>
    public void StartSync()
    {
        SceneManager.Instance.MaintenanceNeedShow = null;
        SceneManager.Instance.SkipShowSystemDialog = false;
        _isSyncResourceFile = false;
        StartCoroutine(UpdatePercent());
        StartCoroutine(SyncData());
    }

    /// <summary>
    /// Does nothing when there is no new-version info. Otherwise it hides loading and blocks until
    /// the player picks either button. Only the confirm button opens the store URL, and both
    /// buttons let the flow go on.
    /// </summary>
    IEnumerator CheckNewVersion()
    {
        NewVersionInfo newVersion = AppData.GameSetting.NewVerion;

        if (newVersion != null)
        {
            bool waite = true;
            SceneManager.Instance.HideLoading();
            SceneManager.Instance.ShowConfirmDialog(newVersion.Title, newVersion.Message, (_params) =>
            {
                Application.OpenURL(newVersion.Url);
                waite = false;
            }, (_params) =>
            {
                waite = false;
            });
            while (waite)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Full sync for players who have finished the tutorial. Each step first sets a progress range,
    /// then yields until the step is done. The order matters: master data comes before server data,
    /// server data before the local fixes in LoginLogic, and those before the resource download and
    /// the scene change.
    /// </summary>
    IEnumerator SyncDataNormal()
    {
        MypageViewModel.isForceApp = false;

        yield return SceneManager.Instance.SetupIAPAndroid();

        DateTime start = System.DateTime.Now;
        Logger.Log("Start " + start);
        // The master DB version that was last stored by a successful DownloadMasterDataDB.
        int currentMasterDBVersion = ObscuredPrefs.GetInt("current_master_db_version");
        // The whole database is downloaded again when the server reports a newer DB version, or
        // when local master data is at version 1 or lower. For example, stored 12 and server 13
        // triggers a download, while 13 and 13 skips it unless the local master version is 1 or
        // lower.
        if (AppData.GameSetting.MasterDBVersion() > currentMasterDBVersion || StorageManager.GetMasterVersion() <= 1)
        {
            yield return StartCoroutine(DownloadMasterDataDB());
        }

        DateTime end = System.DateTime.Now;
        Logger.Log("End " + end);
        Logger.Log("Time Download master db " + (end - start).TotalSeconds + "s");
        Logger.SyncDebug("SyncMasterData");
        SetPercent(0.2f, 0.3f);
        // Recorded only so the error log below can show the version before and after the
        // incremental master sync.
        long oldMasterVersion = StorageManager.GetMasterVersion();
        yield return Loom.Current.StartCoroutine(SyncMasterData());

        yield return null;

        SF.Get<MasterAppSettingService>().Reset();

        long currentMasterVersion = StorageManager.GetMasterVersion();
        long serverMasterVersion = SceneManager.Instance.ServerMasterVersion;

        // If current version is lower than actial version
        if (serverMasterVersion > currentMasterVersion)
        {
            // Reached when the incremental sync finished but local master data is still behind the
            // server. The flow only logs this and goes on.
            string log = string.Format("SyncMasterData Error : {0} -> {1} < {2} - last_master_version {3}", oldMasterVersion, currentMasterVersion, serverMasterVersion, SceneManager.Instance.ServerLastMasterVersion);
            GoogleAnalyticHelper.Instance.LogExceptionMainThread(log);
        }

        // Runs only when another part of the app raised the flag. DownloadUserData itself does
        // nothing when a local user already exists.
        if (updateUserData)
        {
            yield return Loom.Current.StartCoroutine(DownloadUserData());
            updateUserData = false;

        }

        // The user id and VIP fields are sent to the analytics logger. The registration date is
        // sent only for registered users.
        UserInfo ui = SF.Get<UserInfoService>().FindOne();
        if (ui != null)
        {
            GarveTec.LANBETOLog.SetUserId(ui.Id);

            if (ui.IsRegistered)
            {
                GarveTec.LANBETOLog.SetUserInfo("register_date", ui.RegisterDate);
            }

            GarveTec.LANBETOLog.SetUserInfo("begin_vip_date", ui.FirstTimeBuyDiamond);
            GarveTec.LANBETOLog.SetUserInfo("is_vip", ui.IsVip);
        }

        SceneManager.Instance.UpdateMediaSource();

        Logger.SyncDebug("SyncMetaResourceData");
        SetPercent(0.3f, 0.35f);
        // After the meta resource sync, path caches and the service registry are reset so that
        // later lookups see the new metadata.
        yield return Loom.Current.StartCoroutine(SyncMetaResourceData());

        PathHelper.ClearCache();
        SF.Reset();
        SoundManager._Instance.ResetMasterSoundEnum();

        // Must run before LoginLogic, which overwrites LastPlayDate. This way CheckRestore still
        // sees the previous session's date.
        yield return CheckRestore();

        Logger.SyncDebug("SyncServerData");
        SetPercent(0.36f, 0.4f);
        yield return Loom.Current.StartCoroutine(SyncServerData());

        yield return SceneManager.Instance.GetPendingPurchase();

        SetPercent(0.41f, 0.48f);
        Logger.SyncDebug("UpdateUserInfoCommon");
        yield return StartCoroutine(UpdateUserInfoCommon());

        SetPercent(0.49f, 0.5f);
        Logger.SyncDebug("ResetStateInvalidNews");
        ResetStateInvalidNews();

        // From here on, lastPercent holds the previous range end, so each SetPercent starts where
        // the last step stopped. SetPercent itself never moves the bar backward.
        float lastPercent = 0.5f;
        SetPercent(lastPercent, 0.51f);
        lastPercent = 0.51f;

        CRMService cmrService = SF.Get<CRMService>();
        cmrService.TrackingAppTriggerEvent(false);
        SetPercent(lastPercent, 0.52f);
        lastPercent = 0.52f;
        yield return StartCoroutine(SyncPendingUserData());
        SetPercent(lastPercent, 0.53f);
        lastPercent = 0.53f;
        yield return StartCoroutine(BackupData());
        yield return null;

        SetPercent(lastPercent, 0.6f);
        lastPercent = 0.6f;

        Logger.SyncDebug("LoginLogic");
        // LoginLogic applies the one-time local migrations and daily refreshes before the resource
        // sync.
        yield return StartCoroutine(LoginLogic());
        ServerDataService.GarbageCollectionCommand();

        // Read before the resource sync, so unused resources are removed only when every resource
        // was already present at the start of this run.
        bool didDownloadAllResource = ResourceHelper.IsDownloadedAllResource();

        Logger.SyncDebug("SyncResourceData");
        SetPercent(lastPercent, 0.97f);
        lastPercent = 0.97f;
        // Waits for the full resource sync. During this step the virtual creep is off, and
        // progress follows real download counts up to 0.99.
        yield return StartCoroutine(SyncResourceData());

        AssetBundleManager.Instance.tmpCache = null;

        /// Load font
        string defaultFontId = SF.Get<MasterAppSettingService>().GetDefaultFont();
        // The flow waits until the default font has loaded. An empty font id skips the wait.
        if (!string.IsNullOrEmpty(defaultFontId))
        {
            bool waiteLoadFont = true;
            AssetBundleManager.Instance.LoadTextMeshProFont(defaultFontId, _font =>
            {
                waiteLoadFont = false;
            });
            while (waiteLoadFont)
            {
                yield return null;
            }
        }

        // Shown to users outside the version range that VersionControl checks, and only when
        // clearing old push missions reports that a popup is needed. The flow blocks until the
        // dialog is closed.
        if (!VersionControl.IsBetweenVersion(VersionControl.VERSION_1_3_5))
        {
            var isShowPopup = SF.Get<MissionService>().ClearPushMissionOldUser();
            if (isShowPopup)
            {
                bool waiteUserClick = true;
                SceneManager.Instance.ShowMessageDialogBig(GameDefine.REINSTALL_APP_TITLE, GameDefine.REINSTALL_APP_MESSAGE, s =>
                {
                    waiteUserClick = false;

                });
                while (waiteUserClick)
                {
                    yield return null;
                }
            }
        }

        // DidRemoveResource keeps the removal to a single run.
        if (didDownloadAllResource && !ResourceService.DidRemoveResource())
        {
            Logger.SyncDebug("Remove Unuse resource");
            SetPercent(lastPercent, 0.98f);
            yield return StartCoroutine(ResourceService.RemoveUnuseResource());
        }

        SetPercent(lastPercent, 0.99f);
        lastPercent = 0.99f;

        yield return null;

        CRUDFactory.OptimizeCache();
        // Waits for CRM events to sync. UpdateCRMEvent keeps retrying until it succeeds.
        yield return UpdateCRMEvent();

        // Must run before ChangeNickname, which hides all tips. MarkSyncDone only acts while the
        // after-tutorial tips are still visible.
        MarkSyncDone();

        SetPercent(lastPercent, 1);
        yield return null;

        Logger.SyncDebug("ChangeNickname");
        // After this comes the one-time download mark, push registration, the pending purchase
        // check and the guild request. The guild request is not awaited, and its callbacks may run
        // after the scene has changed.
        yield return StartCoroutine(ChangeNickname());

        MarkDownloadResource();

        Debug.LogWarning("RequestPushPermission");
        yield return StartCoroutine(RequestPushPermission());

        yield return CheckResumePendingPurchase();

        // 0.7.7ギルド対応
        CallGetMyGuild();

        Logger.SyncDebug("MoveToMypage");
        _mypercent = 1;
        // The bar is forced to full and held for a short real-time pause before the tips are
        // hidden.
        yield return new WaitForSeconds(0.4f);

        HideAll();
        // Started, not awaited, so SyncDataNormal returns here while the version dialog and scene
        // change go on.
        StartCoroutine(MoveToMypage());
    }

    #region v110
    /// <summary>
    /// Asks the server whether this account's data is being restored, and blocks until the server
    /// answers with success. The check is skipped when the optimize setting is positive and the
    /// player last played fewer than that many whole days ago.
    /// </summary>
    private IEnumerator CheckRestore()
    {
        if (GameSetting.OptimizeCheckRestore() > 0)
        {
            var user = SF.Get<UserInfoService>().FindOne();
            if (user != null)
            {
                // Integer division of milliseconds by the milliseconds in a day. For example, 2.9
                // days since LastPlayDate gives 2, so a setting of 3 skips the check.
                long diffDays = (TimeHelper.CurrentTimeStamp() - user.LastPlayDate) / TimeHelper.MILISECOND_IN_DAY;
                if (diffDays < GameSetting.OptimizeCheckRestore())
                {
                    yield break;
                }
            }
        }

        bool wait = true;
        bool done = false;
        Logger.Log("Check Restore");
        // Retries until OnComplete sets done. Each attempt makes a new request object and resets
        // wait.
        while (!done)
        {
            wait = true;
            string userCode = SF.Get<UserAccountService>().GetUserCode();
            APICheckRestore api = new APICheckRestore(userCode);
            // Defaults to the maintenance code, so an attempt that fails without a status goes to
            // the error-dialog branch.
            int errorCode = GameDefine.SYSTEM_MAINTENANCE_STATUS_CODE;
            api.OnComplete = (data) =>
            {
                done = true;
                wait = false;
            };

            api.Request();
            api.OnErrorGUI = (apiRequest, e) =>
            {
                errorCode = apiRequest.StatusCode;
                wait = false;
            };
            while (wait)
            {
                yield return null;
            }
            if (!done)
            {
                //If Connectig to server but Status Code of response is in restoring - 600
                //after 5s, retry sending Request
                if (errorCode == GameDefine.DATA_IS_RESTORING_STATUS_CODE)
                {
                    // The restoring status is retried without a dialog after 5 real-time seconds.
                    // Time.realtimeSinceStartup keeps counting when the time scale is 0.
                    float time = Time.realtimeSinceStartup;
                    while (Time.realtimeSinceStartup - time < 5)
                    {
                        yield return null;
                    }
                }
                else
                {
                    // Any other failure shows the maintenance error dialog and retries once the
                    // player closes it.
                    wait = true;

                    SceneManager.Instance.ShowApiError(GameDefine.SYSTEM_MAINTENANCE_STATUS_CODE, (prms) =>
                    {
                        wait = false;
                    });
                    while (wait)
                    {
                        yield return null;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Syncs all CRM events and retries until it succeeds, showing a dialog after each failure.
    /// When the optimize flag is on, the sync runs only if at least one master CRM event is in its
    /// time window. An empty event list means no sync.
    /// </summary>
    private IEnumerator UpdateCRMEvent()
    {
        bool shoulSyncCRM = true;
        if (AppData.GameSetting.IsOptimizeCheckCRM())
        {
            var crmEvents = CRUDFactory.GetCRUDByModel<AppData.MasterCRMEvent>().GetListAll();

            shoulSyncCRM = crmEvents.Any(e => e.IsTimeAvailable());
        }
        if (shoulSyncCRM)
        {
            bool wait = true;
            bool done = false;
            Logger.Log("Update CRM");
            while (!done)
            {
                wait = true;
                SF.Get<CRMService>().SyncAllCRMEvent(events =>
                {
                    done = true;
                    wait = false;
                },
                (errorCode, message) =>
                {
                    wait = false;
                }
                );
                while (wait)
                {
                    yield return null;
                }
                if (!done)
                {
                    wait = true;

                    SceneManager.Instance.ShowApiError(GameDefine.SYSTEM_MAINTENANCE_STATUS_CODE, (prms) =>
                    {
                        wait = false;
                    });
                    while (wait)
                    {
                        yield return null;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Verifies each unfinished stored purchase receipt, one after another. Finished receipts are
    /// skipped. When at least one verification succeeds, a single message dialog appears at the end
    /// and the flow waits for it to close.
    /// </summary>
    private IEnumerator CheckResumePendingPurchase()
    {
        // If someone pay but callback fail -> Normal Flow -> Check Pending Transaction -> Verify on bl_app -> noti with reward.
        bool showAddCoin = false;
        // If user skip at Purchase result popup (before pay success) ==> have no reward.
        // If al.ready receive reward complete -> do nothing.
        ShopService shopService = SF.Get<ShopService>();

        var userDiamondReceipts = shopService.GetAllUserDiamondReceipt();

        Logger.Log("CheckPedingTransactions " + userDiamondReceipts.Count);
        foreach (var userDiamondReceipt in userDiamondReceipts)
        {
            var receiptObj = userDiamondReceipt;

            Logger.Log("Check " + receiptObj.IdOfPurchase + " : " + receiptObj.Status);

            if (receiptObj.IsFinished())
            {
                continue;
            }


            // Awaited inside the loop, so receipts are verified one at a time in list order.
            yield return shopService.VerifyPurchase(userDiamondReceipt, (status) =>
            {
                Logger.Log("IAP Verify Done with status " + status);
                if (status == VerifyStatus.VerifyDone)
                {
                    showAddCoin = true;

                    AppData.MasterDiamondPackage package = shopService.FindById(receiptObj.DiamonPackageId);
                    // Pass bonus purchases also need CheckResumeBuyPass. The receipt is then
                    // marked completed and saved, so the next launch skips it.
                    if (package.DiamondPackageType == DiamondPackageTypeEnum.PASS_BONUS)
                    {
                        Logger.Log("Retry Buy Pass Bonus " + package.Id);
                        CommonLogicManager.Instance.CheckResumeBuyPass(package, userDiamondReceipt.IdOfPurchase, userDiamondReceipt.Receipt);
                        if (receiptObj != null)
                        {
                            receiptObj.Status = UserDiamondReceiptStatus.UserDiamondReceiptStatusCompleted;
                            SF.Get<ShopService>().UpdateReceipt(receiptObj);
                        }
                    }
                }
            });
        }

        if (showAddCoin)
        {
            bool wait = true;
            SceneManager.Instance.ShowMessageDialog(string.Empty, GameDefine.RETRY_VERIFY_DONE, args =>
            {
                wait = false;
            });

            while (wait)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Runs the startup backup when game settings enable it, and blocks until the backup service
    /// reports completion. Errors show a dialog, and the backup service continues through the
    /// resume callback it passes in.
    /// </summary>
    private IEnumerator BackupData()
    {
        if (GameSetting.IsBackupInStartGame())
        {
            var waitForBackup = true;
            // Consumed on the first loop pass, so the backup coroutine starts only once. Later
            // attempts come from the service calling resume.
            var retryBackup = true;
            Action<UserDataSyncService.BackupDataResult> onComplete = (result) =>
            {
                switch (result)
                {
                    case UserDataSyncService.BackupDataResult.BACKUP_ALREADY:
                        Logger.Log("Backup data already, skipped");
                        break;
                    case UserDataSyncService.BackupDataResult.BACKUP_SUCCESS:
                        Logger.Log("Backup data sucsess");
                        break;
                }
                waitForBackup = false;
            };
            // Maintenance errors do not count. On the third counted error the dialog offers to
            // send a log, and the count goes back to 0 when that dialog closes. For example,
            // errors 1 and 2 show a plain dialog, and error 3 shows the send-log option.
            var countError = 0;
            Action<int, Action> onError = (errorCode, resume) =>
            {
                if (errorCode != GameDefine.SYSTEM_MAINTENANCE_STATUS_CODE)
                {
                    countError++;
                }
                var showSendLog = countError >= 3;
                SceneManager.Instance.ShowApiError(errorCode, prms =>
                {
                    if (showSendLog)
                    {
                        countError = 0;
                    }
                    resume();
                }, showSendLog, SettingHelper.BackupDataApi());
            };
            while (waitForBackup)
            {
                yield return null;
                if (retryBackup)
                {
                    retryBackup = false;
                    StartCoroutine(UserDataSyncService.BackupData(onComplete, onError, false));
                }
            }
        }
    }

    /// <summary>
    /// Uploads pending local user data and waits until the sync service reports completion. Errors
    /// follow the same counting rule as BackupData, with the send-log option on every third counted
    /// error.
    /// </summary>
    private IEnumerator SyncPendingUserData()
    {
        var waitForSyncData = true;
        Action onSyncCompleted = () => { waitForSyncData = false; };
        var countError = 0;
        Action<int, Action> onSyncError = (int errorCode, Action callback) =>
        {
            if (errorCode != GameDefine.SYSTEM_MAINTENANCE_STATUS_CODE)
            {
                countError++;
            }
            var showSendLog = countError >= 3;
            SceneManager.Instance.ShowApiError(errorCode, prms =>
            {
                if (showSendLog)
                {
                    countError = 0;
                }
                callback();
            }, showSendLog, SettingHelper.UploadDataApi());
        };
        // The service decides whether an upload is needed. The flag is only cleared through
        // onSyncCompleted.
        StartCoroutine(UserDataSyncService.InvokeIfNeededSynchronous(onSyncCompleted, onSyncError));
        while (waitForSyncData)
        {
            yield return null;
        }
    }
    #endregion

    /// <summary>
    /// SYNC DATA FOR TUTORIAL
    /// </summary>
    private IEnumerator SyncDataTutorial()
    {
        // Short sync used while the tutorial is unfinished. It fetches user data only when there
        // is no local user, downloads the current tutorial resource batch, loads the default font,
        // and then starts MoveTutorial.
        Logger.LogMe("SyncMasterData");
        float userDataStepPercent = 0.6f;

        UserInfo ui = SF.Get<UserInfoService>().FindOne();
        // A fresh install has no user info. In that case progress runs from 0.2 to 0.6 while user
        // data downloads.
        if (ui == null)
        {
            Logger.LogMe("INIT_USER_DATA");
            SetPercent(0.2f, userDataStepPercent);
            yield return Loom.Current.StartCoroutine(DownloadUserData());
            updateUserData = false;
        }

        SceneManager.Instance.UpdateMediaSource();
        Logger.LogMe("SyncResourceData");

        ResourceService.DownloadStepType step = SF.Get<UserPreferenceService>().DownloadStep;
        // NONE means no tutorial batch has been downloaded yet. That first batch runs awaited, and
        // later batches can run in the background when download threads are set.
        bool isAsync = !(step == ResourceService.DownloadStepType.NONE);

        SetPercent(userDataStepPercent, 1);

        // autoResume is false, so download errors wait for the player to retry through
        // GUIAsyncController.
        yield return Loom.Current.StartCoroutine(SyncResourceData(isAsync, false));
        _mypercent = 1;
        yield return null;

        HideAll();
        Logger.SyncDebug("MoveToTutorial");
        AssetBundleManager.Instance.tmpCache = null;
        /// Load default font
        string defaultFontId = SF.Get<MasterAppSettingService>().GetDefaultFont();
        // With a font id, MoveTutorial starts from the font callback, so the scene changes only
        // after the font has loaded. Without one, it starts at once.
        if (!string.IsNullOrEmpty(defaultFontId))
        {
            AssetBundleManager.Instance.LoadTextMeshProFont(defaultFontId, _font =>
            {
                StartCoroutine(MoveTutorial());
            });
            yield return null;
        }
        else
        {
            StartCoroutine(MoveTutorial());
        }
    }

    /// <summary>
    /// Entry point started by StartSync. Memory, settings and disk space are checked first because
    /// the later steps depend on the game settings. The flow then waits for user preferences to
    /// initialize, fetches server time, and branches on whether the tutorial is finished.
    /// </summary>
    public IEnumerator SyncData()
    {
        // Awaited so the memory warning is closed before settings are fetched.
        yield return StartCoroutine(CheckDeviceMemory());

        yield return Loom.Current.StartCoroutine(GetGameSetting());

        yield return StartCoroutine(CheckAvailableDiskSpace());

        /// Load font
        string defaultFontId = SF.Get<MasterAppSettingService>().GetDefaultFont();
        // Tips use the default font. When that font's resource exists locally, ViewTip runs from
        // the load callback. If the font is missing or not configured, tips show at once with the
        // current font.
        if (!string.IsNullOrEmpty(defaultFontId))
        {
            if (PathHelper.MasterResourceExists(defaultFontId))
            {
                AssetBundleManager.Instance.LoadTextMeshProFont(defaultFontId, _font =>
                {
                    ViewTip();
                });
                yield return null;
            }
            else
            {
                ViewTip();
            }
        }
        else
        {
            ViewTip();
        }

        yield return null;

        AppsFlyerTracking.Campaign();
        AppsFlyerTracking.MediaSource();

        SetPercent(0.1f, 0.2f);
        // Polls every frame. The sync does not go on until user preferences report InitOK.
        while (!SF.Get<UserPreferenceService>().InitOK)
        {
            yield return null;
        }
        
        Logger.LogMe("Init User Data OK");
        UserDataSyncService.LogNumberOfSync();

        yield return StartCoroutine(SceneManager.Instance.GetServerTime(false));
        // Finished players take the full sync, and everyone else takes the tutorial sync. Both end
        // by starting a scene change.
        if (TutorialManager.IsFinishTutorial)
        {
            yield return StartCoroutine(SyncDataNormal());
        }
        else
        {
            yield return StartCoroutine(SyncDataTutorial());
        }
    }

    /// <summary>
    /// Sets a new progress range and moves progress to its start, but never backward. For example,
    /// with _mypercent at 0.55, SetPercent(0.53, 0.6) makes _begin and _mypercent 0.55 and leaves
    /// _end at 0.6.
    /// </summary>
    public void SetPercent(float percentStart, float percentEnd)
    {
        _begin = percentStart;
        _end = percentEnd;
        Percent = _mypercent = _begin = Mathf.Max(_begin, _mypercent);
    }

    /// <summary>
    /// Chooses which tip overlay to show for this launch. Exceptions are logged, so tip problems
    /// never stop the sync.
    /// </summary>
    private void ViewTip()
    {
        try
        {
            if (TutorialManager.IsFinishTutorial)
            {
                // Set by MarkDownloadResource after a finished player's first full sync. When it
                // is set, later launches show my-page tips instead of after-tutorial tips.
                bool isFortestFromStepInTutorial = SF.Get<UserPreferenceService>().GetBool(DOWNLOAD_RESOURCE_KEY, false);
                // After-tutorial tips appear only while the mini-game tutorial step is unfinished.
                // MarkSyncDone marks that step finished at the end of this same sync.
                if (!isFortestFromStepInTutorial && !TutorialService.IsFinishStep(TutorialFinishStep.MINI_GAME))
                {
                    IsShowTipAfterTutorial = true;
                    IsShowTipMypage = false;

                    if (TutorialManager.Instance != null)
                    {
                        TutorialManager.Instance.ActionLogPoint(TutorialAction.TutorialLogPoint.TUTORIAL_DOWNLOAD_CONTENT_2);
                    }
                }
                else
                {
                    IsShowTipAfterTutorial = false;
                    IsShowTipMypage = true;
                }
            }
            else
            {
                // Players in the tutorial already got the before-tutorial tips in Awake. Here only
                // the analytics point is logged.
                IsShowTipAfterTutorial = false;
                if (TutorialManager.Instance != null)
                {
                    TutorialManager.Instance.ActionLogPoint(TutorialAction.TutorialLogPoint.TUTORIAL_DOWNLOAD_CONTENT_1, false);
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Log(ex);
        }
    }

    /// <summary>
    /// Hides both tip overlays. Because IsShowTipAfterTutorial ignores assignments until the
    /// tutorial is finished, for tutorial players this only affects the my-page tips.
    /// </summary>
    private void HideAll()
    {
        IsShowTipAfterTutorial = false;
        IsShowTipMypage = false;
    }

    /// <summary>
    /// Runs every frame for the life of the screen and copies _mypercent into Percent. While no
    /// request has returned a status of 400 or more, no real file download is running, and the
    /// value is below both _end and 0.7, it adds a slow creep so the bar keeps moving.
    /// </summary>
    IEnumerator UpdatePercent()
    {
        while (true)
        {
            if (APIRequest.LastStatusCode < 400)
            {
                // The increaseVirtual check means the creep applies only when nothing else changed
                // _mypercent since the previous frame.
                if (!_isSyncResourceFile && _mypercent == increaseVirtual && _mypercent < _end && isUpdatePercent && _mypercent < 0.7f)
                {
                    // The range factor cancels, so the step is Time.deltaTime / 300. That is 1/300
                    // per second: at 60 frames per second about 0.0000556 per frame, so a 0.1
                    // range takes about 30 seconds.
                    _mypercent += ((_end - _begin) * Time.deltaTime) / ((_end - _begin) * 300);
                }
            }
            // Recorded after any creep, so the check on the next frame compares against this
            // frame's final value.
            increaseVirtual = _mypercent;
            Percent = _mypercent;
            yield return null;
        }
    }

    /// <summary>
    /// Warns once per app run when DeviceHelper reports too little memory, then waits for the
    /// player to close the dialog. The warning never blocks the sync beyond that.
    /// </summary>
    private IEnumerator CheckDeviceMemory()
    {
        if (!didCheckMemorySize)
        {
            if (!DeviceHelper.IsDeviceMemoryOK())
            {
                bool wait = true;

                SceneManager.Instance.ShowMessageDialog(GameDefine.SCENE_SYNC_MEMORY_DEVICE, GameDefine.SCENE_SYNC_MEMORY_DEVICE_MES, (PassParams) =>
                {
                    wait = false;

                });
                // Set before the wait, so the warning is not repeated even if this screen is
                // loaded again while the dialog is open.
                didCheckMemorySize = true;
                while (wait)
                {
                    yield return null;
                }
            }
        }
        yield return null;
    }

    /// <summary>
    /// Despite its name, it returns true when the low-space warning should appear. The check
    /// applies only with no local user, a user whose nickname is still the fixed literal that
    /// RegisterCoroutine sends, or the force flag.
    /// </summary>
    static bool HasAvailableDiskSpace()
    {
        try
        {
            if (SF.Get<UserInfoService>() != null)
            {
                UserInfo ui = SF.Get<UserInfoService>().FindOne();

                if (ui == null || ui.Nickname == "MonsterDrive" || IsForceCheckFreeSpace)
                {
                    Logger.Log("HasAvailableDiskSpace check first time " + NativeHelper.GetFreeDiskSpace() + " vs " + GameSetting.MinFreeSpaceRequirement());
                    // A threshold of 0 or less turns the warning off.
                    if (GameSetting.MinFreeSpaceRequirement() <= 0)
                    {
                        return false;
                    }
                    // For example, with a minimum of 500 and 300 free, this returns true and the
                    // warning dialog is shown.
                    return NativeHelper.GetFreeDiskSpace() < GameSetting.MinFreeSpaceRequirement();
                }
                return false;
            }
            return false;
        }
        catch (Exception e)
        {
            var message = e.ToString();
            GoogleAnalyticHelper.getInstance().LogExceptionMainThread("Exception HasAvailableDiskSpace: " + message);
            Logger.Log(message);
            // Any exception is reported and treated as "no problem", so a failing space query
            // never blocks startup.
            return false;
        }
    }

    /// <summary>
    /// Returns true when free space is below the blocking threshold. First-install style users, as
    /// defined in HasAvailableDiskSpace, are checked against CriticalFreeSpaceRequest, and all
    /// other users against MinFreeSpaceForUpdate. A threshold of 0 or less, a missing service, or
    /// an exception gives false.
    /// </summary>
    static bool HasCriticalFreeDiskSpace()
    {
        try
        {
            if (SF.Get<UserInfoService>() != null)
            {
                UserInfo ui = SF.Get<UserInfoService>().FindOne();

                if (ui == null || ui.Nickname == "MonsterDrive" || IsForceCheckFreeSpace)
                {
                    Logger.Log("HasCriticalFreeDiskSpace check first time " + NativeHelper.GetFreeDiskSpace() + " vs " + GameSetting.CriticalFreeSpaceRequest());
                    if (GameSetting.CriticalFreeSpaceRequest() <= 0)
                    {
                        return false;
                    }
                    return NativeHelper.GetFreeDiskSpace() < GameSetting.CriticalFreeSpaceRequest();
                }
                else
                {
                    // Existing users need less free space for updates. Their threshold comes from
                    // a separate setting.
                    Logger.Log("HasCriticalFreeDiskSpace check update resource");
                    if (GameSetting.MinFreeSpaceForUpdate() <= 0)
                    {
                        return false;
                    }
                    return NativeHelper.GetFreeDiskSpace() < GameSetting.MinFreeSpaceForUpdate();
                }
            }
            return false;
        }
        catch (Exception e)
        {
            var message = e.ToString();
            GoogleAnalyticHelper.getInstance().LogExceptionMainThread("Exception HasCriticalFreeDiskSpace: " + message);
            Logger.Log(message);
            return false;
        }
    }

    /// <summary>
    /// Blocks startup with a dialog, rechecking each time it is closed, until the critical space
    /// check passes. Then it shows the softer low-space warning once and waits for that dialog to
    /// close.
    /// </summary>
    IEnumerator CheckAvailableDiskSpace()
    {
        bool waitingCheckDiskSpace = false;
        var retryCheckDiskSpace = true;
        while (retryCheckDiskSpace)
        {
            // Runs again after every close, so the player can free space while the dialog is open.
            if (HasCriticalFreeDiskSpace())
            {
                waitingCheckDiskSpace = true;
                // Pauses the virtual progress creep while blocked. The else branch turns it back
                // on.
                isUpdatePercent = false;
                SceneManager.Instance.ShowMessageDialog(GameDefine.FREE_SPACE_REQUIREMENT_ERROR_TITLE, GameDefine.FREE_SPACE_REQUIREMENT_ERROR_MESSAGE,
                    (args) =>
                    {
                        waitingCheckDiskSpace = false;
                        retryCheckDiskSpace = true;
                    });
            }
            else
            {
                isUpdatePercent = true;
                waitingCheckDiskSpace = false;
                retryCheckDiskSpace = false;
            }
            while (waitingCheckDiskSpace)
            {
                yield return null;
            }
        }

        // This warning is shown at most once per call and only delays the flow until it is closed.
        bool waitingCheckWarningFreeSpace = false;
        if (HasAvailableDiskSpace())
        {
            waitingCheckWarningFreeSpace = true;
            SceneManager.Instance.ShowMessageDialog(GameDefine.FREE_SPACE_WARNING_ERROR_TITLE, GameDefine.FREE_SPACE_WARNING_ERROR_MESSAGE,
                   (args) =>
                   {
                       waitingCheckWarningFreeSpace = false;
                   });
        }
        while (waitingCheckWarningFreeSpace)
        {
            yield return null;
        }
        yield return null;
    }

    /// <summary>
    /// Fetches game settings and waits for them. Failures other than connection errors are counted,
    /// every third counted failure offers a send-log option, and the settings service continues
    /// through resume after each dialog.
    /// </summary>
    static IEnumerator GetGameSetting()
    {
        Action onComplete = () =>
        {

        };

        var countError = 0;
        // Connection errors still show the dialog but do not count toward the send-log threshold.
        Action<Action, Error, string> onError = (resume, error, errorStr) =>
        {
            if (error != Error.CONNECTION)
            {
                countError++;
            }
            bool showSendLog = countError >= 3;
            SceneManager.Instance.ShowApiError((int)error, args =>
            {
                if (showSendLog)
                {
                    countError = 0;
                }
                resume();
            }, showSendLog, SettingHelper.StartupApi());
        };

        yield return Loom.Current.StartCoroutine(GameSettingService.FetchDataFromServer(onComplete, onError));
    }

    /// <summary>
    /// Static helper that initializes the data cache and yields once. Nothing in this class calls
    /// it.
    /// </summary>
    public static IEnumerator LoadCache()
    {
        CRUDFactory.Init(true);

        yield return null;
    }

    /// <summary>
    /// Public static loop flags shared by every Login run. The callbacks clear them to end the wait
    /// or the retry loop.
    /// </summary>
    public static bool retryUserId = true;
    public static bool waitUserId = true;
    /// <summary>
    /// Logs in with the stored user code and retries until it succeeds or hits an error that ends
    /// the loop. It does nothing without a user code. complete is called only after a successful
    /// login.
    /// </summary>
    public static IEnumerator Login(System.Action complete = null)
    {
        string oldUserCode = SF.Get<UserAccountService>().GetUserCode();
        // A fresh install has no user code. The login loop is skipped, and complete is not called.
        if (!String.IsNullOrEmpty(oldUserCode))
        {
            ExceptionHitBuilder.SetUserId(oldUserCode);
            retryUserId = true;
            var countError = 0;
            while (retryUserId)
            {
                waitUserId = true;
                SceneManager.Instance.ShowLoading(false, true);
                string userId = SF.Get<UserAccountService>().GetUserCode();
                APILogin apiLogin = new APILogin();
                apiLogin.Body = ParameterHelper.LoginParams(userId);
                // On success, the token is stored for request headers, a login record is written,
                // the alpha flag is saved and NTP time is refreshed. complete is called only after
                // that.
                apiLogin.OnComplete = (data) =>
                {
                    var xUid = DidLoginWithResponse(data);

                    LoginAction loginAction = new LoginAction(xUid, userId);
                    loginAction.Write();
                    retryUserId = false;
                    waitUserId = false;

                    bool isUserAlpha = JsonParser.GetBool(data, "is_user_alpha");
                    SF.Get<UserAccountService>().SetIsUserAlpha(isUserAlpha);
                    TimeHelper.UpdateAyncNtpTime();

                    if (complete != null)
                    {
                        complete();
                    }
                };

                apiLogin.OnErrorGUI = (apiRequest, e) =>
                {
                    SceneManager.Instance.HideLoading();
                    // Maintenance ends the loop without calling complete.
                    if (apiRequest.StatusCode == GameDefine.SYSTEM_MAINTENANCE_STATUS_CODE)
                    {
                        retryUserId = false;
                        waitUserId = false;
                        return;
                    }
                    else if (apiRequest.StatusCode == 7002)
                    {
                        // For this status, the server's message is shown when present, otherwise
                        // the generic sync error. The loop ends after the dialog closes.
                        string str = GameDefine.SYNC_ERROR;
                        if (!string.IsNullOrEmpty(e))
                        {
                            str = e;
                        }
                        SceneManager.Instance.ShowMessageDialog(string.Empty, str, args =>
                        {
                            retryUserId = false;
                            waitUserId = false;
                        });
                    }
                    else if (apiRequest.StatusCode == 7001)
                    {
                        // This status calls MakeCrashApp and ends the loop.
                        NativeHelper.MakeCrashApp();
                        retryUserId = false;
                        waitUserId = false;
                    }
                    else
                    {
                        if (apiRequest.StatusCode != GameDefine.SYSTEM_MAINTENANCE_STATUS_CODE)
                        {
                            countError++;
                        }
                        // Other errors are retried. On the third counted error the dialog offers
                        // to send a log, and closing it ends the loop without calling complete.
                        var showSendLog = countError >= 3;
                        SceneManager.Instance.ShowApiError(apiRequest.StatusCode, args =>
                        {
                            if (showSendLog)
                            {
                                retryUserId = false;
                                countError = 0;
                            }
                            waitUserId = false;
                        }, showSendLog, SettingHelper.LoginApi());
                    }

                };
                apiLogin.Request();
                while (waitUserId)
                {
                    yield return null;
                }
            }
        }

        yield return null;
    }

    /// <summary>
    /// Reads the "token" field from the login response, sets it as the analytics user id override
    /// on the main thread, and pushes it into the request headers. Returns the token for the login
    /// record.
    /// </summary>
    public static string DidLoginWithResponse(Dictionary<string, object> data)
    {
        var xUid = JsonParser.GetString(data, "token");
        string userId = SF.Get<UserAccountService>().GetUserCode();
        ThreadUtil.ForceRunMainThread(() =>
        {
            GoogleAnalyticsV4.getInstance().SetUserIDOverride(userId);
        });

        HeaderHelper.OnUpdateToken(xUid);
        return xUid;
    }

    /// <summary>
    /// Downloads the full encrypted and compressed master database and loads it. It repeats until a
    /// download produces a positive master version, showing the maintenance error dialog after each
    /// failure.
    /// </summary>
    public static IEnumerator DownloadMasterDataDB()
    {
        bool wait = true;
        bool done = false;
        Logger.Log("Download Start");
        while (!done)
        {
            wait = true;
            APIDownloadMasterDB apiDownload = new APIDownloadMasterDB();
            apiDownload.OnComplete = (byte[] result) =>
            {
                Logger.Log("Download Done : " + (result != null ? result.Length : 0));
                if (result != null && result.Length > 0)
                {
                    // Decrypting, unzipping and loading run on a worker thread. done is set there
                    // only after QueryInitMaster returns, and the completion callback then clears
                    // wait.
                    ThreadUtil.Run(() =>
                    {
                        result = SecurityService.DecryptByte(result);
                        Logger.Log("Descypt Done");
                        using (GZipStream gzipStream = new GZipStream(new MemoryStream(result), CompressionMode.Decompress))
                        {
                            var streamReader = new System.IO.StreamReader(gzipStream);
                            Logger.Log("Unzip Done");
                            MasterDataService.QueryInitMaster(streamReader);
                            Logger.Log("QueryInitMaster Done");
                            done = true;
                        }
                    }, () =>
                    {
                        Logger.Log("Write file done");
                        wait = false;
                    },
                    (error) =>
                    {
                        // A failed decrypt, unzip or load leaves done false, so the outer loop
                        // shows the dialog and retries.
                        Logger.Log(error);
                        GoogleAnalyticHelper.Instance.LogExceptionMainThread("Down masterDB exception " + error);
                        wait = false;
                    });


                }
                else
                {
                    // A null or empty response counts as a failure.
                    wait = false;
                }
            };

            apiDownload.OnErrorGUI = (api, s) =>
            {
                Logger.Log("Download file error " + s);
                wait = false;
            };

            apiDownload.Request();
            while (wait)
            {
                yield return null;
            }


            if (done)
            {
                Logger.Log("Download Done ver : " + StorageManager.GetMasterVersion());
                // A load that finished but left the master version at 0 or lower is treated as
                // failed and retried.
                if (StorageManager.GetMasterVersion() > 0)
                {
                    // Storing the server DB version lets SyncDataNormal skip this download on
                    // later launches until the server version goes up.
                    ObscuredPrefs.SetInt("current_master_db_version", AppData.GameSetting.MasterDBVersion());
                    ObscuredPrefs.Save();
                }
                else
                {
                    done = false;
                }
            }

            if (!done)
            {
                wait = true;

                SceneManager.Instance.ShowApiError(GameDefine.SYSTEM_MAINTENANCE_STATUS_CODE, (prms) =>
                {
                    wait = false;
                });
                while (wait)
                {
                    yield return null;
                }
            }
        }
    }

    /// <summary>
    /// Get user data from server when no local user info exists
    /// </summary>
    public static IEnumerator DownloadUserData()
    {
        // Fetches user data from the server only when there is no local user. Errors show a dialog
        // and continue through the downloader's resume callback.
        UserInfoService userInfoService = SF.Get<UserInfoService>();
        UserInfo ui = userInfoService.FindOne();

        // If userInfo exists, no need to fetch user data from server.
        bool shouldSyncUserDataFromServer = ui == null;

        if (!shouldSyncUserDataFromServer)
        {
            yield break;
        }

        Action onComplete = () =>
        {

        };
        // Every error retries after the dialog. There is no counting or send-log option here.
        Action<Action, Error> onError = (resume, e) =>
        {
            SceneManager.Instance.ShowApiError((int)e, args =>
            {
                resume();
            });
        };

        yield return Loom.Current.StartCoroutine(UserDataDownloader.FetchData(onComplete, onError));
    }

    /// <summary>
    /// Incremental master data sync. The completion callback reports the resulting segment version
    /// to the analytics logger.
    /// </summary>
    public static IEnumerator SyncMasterData()
    {
        var countError = 0;
        Action<long> onComplete = (vs) =>
        {
            GarveTec.LANBETOLog.SetUserInfo("master_data_segment", vs);
        };
        // Only non-connection errors are counted. On the third one the counter resets and the
        // dialog carries a send-log option, the "sync_masterdata" tag and the server message.
        // Every other error shows a plain dialog.
        Action<Action, Error, string> onError = (resume, er, message) =>
        {
            if (er != Error.CONNECTION)
            {
                countError++;
            }
            if (er != Error.CONNECTION && countError >= 3)
            {
                countError = 0;
                SceneManager.Instance.ShowApiError((int)er, args =>
                {
                    resume();
                }, true, "sync_masterdata", message);
            }
            else
            {
                SceneManager.Instance.ShowApiError((int)er, args =>
                {
                    resume();
                });
            }
        };
        Action<long, long> onUpdate = (currentItem, totalItem) => { };

        // Current item 0 maps progress to _begin, so this call only clears the retry flag and
        // keeps the bar where it is.
        OnUpdateFetchResource(0, 2);
        MasterDataService.SetCallback(onComplete, onError, onUpdate);
        yield return Loom.Current.StartCoroutine(MasterDataService.FetchDataFromServer());

        Logger.SyncDebug("SyncMasterData FINISHED");
    }

    /// <summary>
    /// Fetches resource metadata and waits. Errors show a dialog and continue through resume, and
    /// progress updates are ignored.
    /// </summary>
    public static IEnumerator SyncMetaResourceData()
    {
        Action onComplete = () =>
        {
        };

        Action<Action, Error, string> onError = (resume, error, errorStr) =>
        {
            SceneManager.Instance.ShowApiError((int)error, args =>
            {
                resume();
            });
        };

        Action<long, long> onUpdate = (currentItem, totalItem) => { };

        yield return Loom.Current.StartCoroutine(ResourceService.FetchMetaResource(onComplete, onError, onUpdate));
    }

    /// <summary>
    /// Maps a download count into the current range and never moves the bar backward. For example,
    /// with range 0.6 to 0.99, 50 of 100 items gives 0.6 + 0.39 × 0.5 = 0.795.
    /// </summary>
    public void UpdatePercent(long currentItem, long totalItem)
    {
        float target = _begin + ((_end - _begin) * currentItem / totalItem);
        _mypercent = Mathf.Max(target, _mypercent);
    }

    /// <summary>
    /// Works out which resource batch to download, builds the list on a background thread, and
    /// starts the fetch. isAsync lets the fetch run in the background when download threads are
    /// set. autoResume retries errors on a timer instead of waiting for the player.
    /// </summary>
    public static IEnumerator SyncResourceData(bool isAsync = false, bool autoResume = false)
    {
        bool isTutorial = !TutorialManager.IsFinishTutorial;
        Logger.Log("SyncResourceData Tutorial", isTutorial.ToString());
        string persistentPath = PathHelper.FilePath;
        ResourceService.DownloadStepType currentStep = ResourceService.DownloadStepType.NORMAL;
        // Finished players default to the full list of every missing resource.
        if (isTutorial)
        {
            currentStep = SF.Get<UserPreferenceService>().DownloadStep;
            // During the tutorial with no download threads, earlier runs already took all three
            // tutorial batches at once, so nothing is left to do from step 3 on.
            if (currentStep >= ResourceService.DownloadStepType.TUTORIAL_STEP_3 && AppData.GameSetting.DownloadThread() == 0)
            {
                yield break;
            }
        }
        else
        {
            // Players whose current push mission is at or below the listed mission id get the
            // mission 1-5 plus tutorial batch instead of every missing resource, unless the full
            // download is forced.
            bool forceAll = isAsync || GameSetting.IsDownloadAll();
            if (!forceAll)
            {
                var missionListItem = SF.Get<MissionService>().CheckPushMission(SceneTypeEnum.MY_PAGE);
                if (missionListItem != null)
                {
                    int missionId = int.Parse(missionListItem.Id);
                    if (missionId <= int.Parse(GameDefine.MISSION_VER2_5))
                    {
                        currentStep = ResourceService.DownloadStepType.TUTORIAL_STEP_3;
                    }
                }
            }
        }

        List<MasterResource> dlList = null;
        Action<List<MasterResource>> resourceCallback = (lst) =>
        {
            if (lst != null)
            {
                dlList = lst;
            }
            else
            {
                dlList = new List<MasterResource>();
            }
        };
        // The list is built on a background thread and this coroutine polls for it.
        // GetMasterResourceByPreStep calls the callback in every case, including after an
        // exception, so the poll always ends.
        Loom.RunAsync(() =>
        {
            GetMasterResourceByPreStep(currentStep, persistentPath, resourceCallback);
        });

        while (dlList == null)
        {
            yield return null;
        }
        // Download errors either resume automatically after a delay of 10 or wait for the player
        // through GUIAsyncController.
        Action<Action, Error, string> onErrorFetch = (resume, error, errorStr) =>
        {
            if (autoResume)
            {
                RunUtil.RunAfter(Loom.Current, 10, resume);
            }
            else
            {
                Loom.Current.StartCoroutine(GUIAsyncController.WaitForRetry(resume, error, errorStr));
            }
        };
        ResourceService.SetFetchResourceCallback(OnCompletedDownloadResource, onErrorFetch, OnUpdateFetchResource);
        ResourceService.StopCurrentFetchResource();
        // From here on, the virtual creep stops and progress runs from its current value to 0.99
        // as real download counts arrive.
        _isSyncResourceFile = true;
        Instance.SetPercent(_mypercent, 0.99f);
        var nextStep = currentStep;
        // Moves to the next step in enum order. For example, NONE becomes TUTORIAL_STEP_1, which
        // matches the batch GetMasterResourceByPreStep just built for NONE. NORMAL stays NORMAL.
        if (nextStep != ResourceService.DownloadStepType.NORMAL)
        {
            nextStep += 1;
        }
        if (dlList.Count > 0)
        {
            yield return null;
            // A background fetch is not awaited, so the tutorial can start while later batches
            // download.
            if (isAsync && AppData.GameSetting.DownloadThread() > 0)
            {
                Loom.Current.StartCoroutine(ResourceService.FetchResource(dlList, nextStep, isAsync));
            }
            else
            {
                yield return Loom.Current.StartCoroutine(ResourceService.FetchResource(dlList, nextStep));
            }
        }
        else
        {
            // With nothing to download, the step is saved at once. During the tutorial, the
            // completion handler runs so the next batch can be chained.
            SF.Get<UserPreferenceService>().DownloadStep = nextStep;
            if (isTutorial)
            {
                OnCompletedDownloadResource();
            }
        }
    }

    /// <summary>
    /// Download progress callback. It clears the GUI retry flag and forwards the counts only while
    /// a sync screen exists.
    /// </summary>
    static void OnUpdateFetchResource(int currentItem, int totalItem)
    {
        GUIAsyncController.IsRetry = false;
        if (Instance != null)
        {
            Instance.UpdatePercent(currentItem, totalItem);
        }
    }

    /// <summary>
    /// Gets the master resource by pre step.
    /// </summary>
    /// <param name="preStep">Previous download step.</param>
    /// <param name="persistentPath">Persistent path.</param>
    /// <param name="callback">Receives the resources to download.</param>

    public static void GetMasterResourceByPreStep(ResourceService.DownloadStepType preStep, string persistentPath, Action<List<MasterResource>> callback)
    {
        // Returns, through the callback, the resources for the batch after preStep. Tutorial parts
        // 1, 2 and 3 follow NONE, STEP_1 and STEP_2. Mission 1-5 plus all tutorial parts follows
        // STEP_3. Every resource missing on disk is the list for anything later.
        List<AppData.MasterResource> dlList = new List<AppData.MasterResource>();
        try
        {
            // A player still in the tutorial whose step has reached step 3 or beyond gets the full
            // missing-resource list.
            if (!TutorialManager.IsFinishTutorial && preStep >= ResourceService.DownloadStepType.TUTORIAL_STEP_3)
            {
                preStep = ResourceService.DownloadStepType.NORMAL;
            }
            // With no download threads, all three tutorial parts are fetched as one batch instead
            // of step by step.
            if (AppData.GameSetting.DownloadThread() <= 0 && preStep < ResourceService.DownloadStepType.TUTORIAL_STEP_3)
            {
                List<string> tutorialResouceIds = new List<string>();
                tutorialResouceIds.AddRange(TutorialService.GetResourcePart1());
                tutorialResouceIds.AddRange(TutorialService.GetResourcePart2());
                tutorialResouceIds.AddRange(TutorialService.GetResourcePart3());
                dlList = GetListResourceFromIds(tutorialResouceIds);

            }
            else
            {
                // Each case uses ids listed by the tutorial or mission helpers.
                // GetListResourceFromIds drops ids that are unknown, already on disk, or
                // duplicated.
                switch (preStep)
                {
                    case ResourceService.DownloadStepType.NONE:
                        List<string> ids = TutorialService.GetResourcePart1();
                        preStep = ResourceService.DownloadStepType.TUTORIAL_STEP_1;

                        dlList = GetListResourceFromIds(ids);

                        break;
                    case ResourceService.DownloadStepType.TUTORIAL_STEP_1:
                        List<string> step2Ids = TutorialService.GetResourcePart2();
                        preStep = ResourceService.DownloadStepType.TUTORIAL_STEP_2;
                        dlList = GetListResourceFromIds(step2Ids);

                        break;
                    case ResourceService.DownloadStepType.TUTORIAL_STEP_2:
                        List<string> step3Ids = TutorialService.GetResourcePart3();
                        preStep = ResourceService.DownloadStepType.TUTORIAL_STEP_3;
                        dlList = GetListResourceFromIds(step3Ids);

                        break;
                    // The ids for missions 1 to 5 come first, then the three tutorial parts. Parts
                    // already on disk are filtered out.
                    case ResourceService.DownloadStepType.TUTORIAL_STEP_3:
                        ResourceMission1To5 resourcemisstion1To5 = new ResourceMission1To5();
                        List<string> ids_1to5 = resourcemisstion1To5.GetAllResource();
                        ids_1to5.AddRange(TutorialService.GetResourcePart1());
                        ids_1to5.AddRange(TutorialService.GetResourcePart2());
                        ids_1to5.AddRange(TutorialService.GetResourcePart3());
                        preStep = ResourceService.DownloadStepType.MISSION1TO5;

                        dlList = GetListResourceFromIds(ids_1to5);

                        break;
                    case ResourceService.DownloadStepType.MISSION1TO5:
                    case ResourceService.DownloadStepType.NORMAL:
                    // Compares every master resource against disk, so on a complete install this
                    // returns an empty list.
                    default:
                        preStep = ResourceService.DownloadStepType.NORMAL;
                        var resources = CRUDFactory.GetCRUDByModel<MasterResource>().GetListAll();
                        foreach(var resource in resources) 
                        {
                            if (!PathHelper.MasterResourceExists(resource))
                            {
                                dlList.Add(resource);
                            }
                        }
                        
                        break;
                }
            }
        }
        catch (Exception ex)
        {
            // Errors are reported with the step. During the tutorial, when the setting allows it,
            // the INIT_MASTER key is deleted. The list built so far, possibly empty, is still
            // returned.
            GoogleAnalyticHelper.Instance.LogExceptionMainThread("GetMasterResourceByPreStep Error: preStep: " + preStep.ToString() + ", " + ex.ToString());
            if (!TutorialManager.IsFinishTutorial && GameSetting.ReinitDbOnError())
            {
                SF.Get<UserPreferenceService>().DeleteKey("INIT_MASTER");
            }
        }
        if (dlList == null)
        {
            dlList = new List<MasterResource>();
        }
        // Always called exactly once with a non-null list. The polling loops depend on this.
        callback(dlList);
    }

    /// <summary>
    /// Called when on completed download resource.
    /// </summary>
    static void OnCompletedDownloadResource()
    {
        // Further background batches are chained only when download threads are set. The force
        // flag is cleared in every case, so the next launch uses the normal disk-space thresholds.
        if (AppData.GameSetting.DownloadThread() > 0)
        {
            Loom.Current.StartCoroutine(OnCompletedDownloadResourceCoroutine());
        }
        IsForceCheckFreeSpace = false;
    }

    /// <summary>
    /// During the tutorial, this fetches the next resource batch after the saved step in the
    /// background and registers OnCompletedDownloadResource again, so batches follow one another.
    /// After the tutorial, it removes the fetch callbacks.
    /// </summary>
    static IEnumerator OnCompletedDownloadResourceCoroutine()
    {
        GUIAsyncController.IsRetry = false;
        Logger.LogMe("DOWNLOAD RESOURCE CALLBACK");
        if (!TutorialManager.IsFinishTutorial)
        {
            string persistentPath = PathHelper.FilePath;
            // The saved step marks the last finished batch. The list built from it is the
            // following batch, and the step value increases to match before the fetch.
            ResourceService.DownloadStepType currentStep = SF.Get<UserPreferenceService>().DownloadStep;
            List<MasterResource> dlList = null;
            Action<List<MasterResource>> resourceCallback = lst =>
            {
                dlList = lst;
            };
            Loom.RunAsync(() =>
            {
                GetMasterResourceByPreStep(currentStep, persistentPath, resourceCallback);
            });

            while (dlList == null)
            {
                yield return null;
            }
            if (currentStep != ResourceService.DownloadStepType.NORMAL)
            {
                currentStep += 1;
            }
            // The error callback is null here, so background batches get no error handler from
            // this code.
            ResourceService.SetFetchResourceCallback(OnCompletedDownloadResource, null, OnUpdateFetchResource);
            if (dlList.Count > 0)
            {
                Loom.Current.StartCoroutine(ResourceService.FetchResource(dlList, currentStep, true));
            }
            else
            {
                // An empty batch skips ahead by running the chain again for the next step, unless
                // the step is already NORMAL.
                if (currentStep != ResourceService.DownloadStepType.NORMAL)
                {
                    Loom.Current.StartCoroutine(OnCompletedDownloadResourceCoroutine());
                }
                SF.Get<UserPreferenceService>().DownloadStep = currentStep;
            }
        }
        else
        {
            ResourceService.ClearFetchResourceCallback();
        }
    }
    /// <summary>
    /// Turns resource ids into the resources that still need downloading, keeping the order of the
    /// ids and then adding missing direct dependencies. Ids that are unknown, duplicated, or
    /// already on disk are dropped.
    /// </summary>
    public static List<MasterResource> GetListResourceFromIds(List<string> ids)
    {
        Dictionary<string, string> cache = new Dictionary<string, string>();
        List<MasterResource> lstDL = new List<MasterResource>();
        Dictionary<string, MasterResource> mResource = CRUDFactory.GetCRUDByModel<MasterResource>().GetAll();

        // First pass: each listed resource that is missing on disk is added once. The cache
        // dictionary tracks what has been added.
        for (int i = 0; i < ids.Count; i++)
        {
            string id = ids[i];
            if (mResource.ContainsKey(id) && !cache.ContainsKey(id))
            {
                MasterResource res = mResource[id];
                if (!PathHelper.MasterResourceExists(res))
                {
                    lstDL.Add(res);
                    cache.Add(res.Id, res.Id);
                }
            }
        }

        // Second pass: the dependencies of every known id are checked, even when the resource
        // itself is on disk. Only one level of dependencies is followed. For example, ids [A, B,
        // A] with A on disk, B missing and A depending on missing C give [B, C].
        for(int i = 0; i < ids.Count; i++)
        {
            string id = ids[i];
            if(mResource.ContainsKey(id))
            {
                MasterResource res = mResource[id];
                if (res.DependencyList != null && res.DependencyList.Count > 0)
                {
                    foreach (MasterResource.Dependency depd in res.DependencyList)
                    {
                        if (!cache.ContainsKey(depd.Id))
                        {
                            MasterResource depRes;
                            if (mResource.TryGetValue(depd.Id, out depRes))
                            {
                                if (!PathHelper.MasterResourceExists(depRes))
                                {
                                    lstDL.Add(depRes);
                                    cache.Add(depRes.Id, depRes.Id);
                                }
                            }
                        }
                    }
                }
            }
        }
        return lstDL;
    }

    /// <summary>
    /// Pulls server-side user data, then rental data, and waits for each. Errors show a dialog and
    /// continue through resume.
    /// </summary>
    public static IEnumerator SyncServerData()
    {
        Action onComplete = () =>
        {
        };
        Action<Action, Error> onError = (resume, er) =>
        {
            SceneManager.Instance.ShowApiError((int)er, args =>
            {
                resume();
            });
        };

        Action<long, long, int, int> onUpdate = (currentItem, totalItem, currentSegment, totalSegment) =>
        {
        };

        // Local lease and rental rows are deleted first, so after the sync only rows sent by the
        // server remain.
        SF.Get<UserLeaseService>().DeleteAllData();
        SF.Get<UserRentalService>().DeleteAllData();

        yield return Loom.Current.StartCoroutine(ServerDataService.Sync(onComplete, onError, onUpdate));

        yield return Loom.Current.StartCoroutine(RentalDataServer.Sync(onComplete, onError));
    }

    /// <summary>
    /// Local maintenance after login. Each step is separated by a yield to spread the work over
    /// frames. Several steps are one-time migrations guarded by preference flags, and the rest
    /// refresh daily or time-limited state. It ends by stamping LastPlayDate on the user.
    /// </summary>
    IEnumerator LoginLogic()
    {
        CRUD<UserInfo> userCrud = CRUDFactory.GetCRUDByModel<UserInfo>();
        #region RESET_MAX_LEVEL_USER

        // Runs first so the one-time experience reset is in place before the mission and
        // collection updates.
        ResetMaxLevelUser();

        #endregion
        yield return null;
        // The duplicate-stage cleanup runs only for user versions outside the range that
        // VersionControl checks, and DeleteInvalidStage then runs it only once.
        if (!VersionControl.IsBetweenVersion(VersionControl.VERSION_1_3_3))
        {
            yield return null;
            DeleteInvalidStage();
        }
        yield return null;
        ResyncTicketHistory();

        yield return null;
        SF.Get<AreaService>().UpdateUserArea(AreaTypeEnum.NONE);

        ///Update popup shop for user
        yield return null;
        SF.Get<PopupShopService>().UpdateUserPopup();
        yield return null;
        SF.Get<SpecialShopService>().UpdateUserSpecialShop();

        ///Delete ganhca not time available
        yield return null;
        SF.Get<GachaCampaignService>().UpdaterUserGachaCampaign();
        yield return null;
        SF.Get<GachaStepUpService>().UpdateUserGachaStepUp();

        yield return null;
        SF.Get<ArenaService>().CheckExpireClass();
        SF.Get<ArenaService>().CheckExpiredPointReward();
        SF.Get<ArenaService>().GetArenaAchievement();
        SF.Get<ArenaService>().ClearBoostItem();

        yield return null;
        SF.Get<HeroesChallengeService>().CheckExpiredScoreReward();

        yield return null;
        SF.Get<ItemExchangeService>().ClearWaiwaipoint();

        yield return null;
        SF.Get<LoginBonusService>().ServicesLoginNewDay();

        yield return null;
        SF.Get<MissionService>().UpdateUserMission(true);

        yield return null;
        SF.Get<ArenaOfflineService>().GetCurrentUserSeason();

        yield return null;
        ConvertOverLimitCount();

        /// Calculator and save overlimited Monster.
        /// Return Last remark to map Update 3.1.0 Monsterbox after read Master Monster
        yield return null;
        SaveOverLimitMonster();

        /// Update local user for Update 3.2.1
        yield return null;
        ImproveMonsterBox();

        yield return null;
        SF.Get<StampService>().AddDefaultStamp();

        yield return null;
        SF.Get<StampService>().CheckExpiredStamp();

        yield return null;
        SF.Get<CollectionRewardService>().UpdateCollectionLogin();
        yield return null;
        CheckFirstLogicNewVersion();

        yield return null;
        // When some resources are still missing, the venturer data request is retried until it
        // succeeds, with the maintenance error dialog after each failure.
        if (!ResourceHelper.IsDownloadedAllResource())
        {
            bool done = false;
            bool waite = true;
            do
            {
                waite = true;
                QuestService.GetVenturer(10, body =>
                {
                    SF.Get<StageService>().OnRequestGetVenturerComplete(body);
                    done = true;
                    waite = false;

                }, (errorCode, message) =>
                {
                    SceneManager.Instance.ShowApiError(GameDefine.SYSTEM_MAINTENANCE_STATUS_CODE, _params =>
                    {
                        waite = false;
                    });
                });
                while (waite)
                {
                    yield return null;
                }
            } while (!done);
        }

        yield return null;
        UserInfo userInfo = userCrud.FindOne();
        if (userInfo != null)
        {
            // CheckRestore on the next launch compares against this time to decide whether to skip
            // the restore check.
            userInfo.LastPlayDate = TimeHelper.CurrentTimeStamp();
            userCrud.Update(userInfo);
        }
        yield return null;
    }

    /// <summary>
    /// Syncs the friend list, then fetches common user info for those friends and the other ids
    /// that GetAllUserId returns. Both callbacks are empty, so errors are left to the services.
    /// </summary>
    IEnumerator UpdateUserInfoCommon()
    {
        Action onComplete = () => { };
        Action<Action, Error> onError = (res, er) => { };
        yield return StartCoroutine(SyncUserFriend.SyncFriend());

        var userFriendService = SF.Get<UserFriendService>();

        var userIds = SF.Get<UserInfoCommonService>().GetAllUserId(userFriendService.GetListFriendId());

        yield return StartCoroutine(UserInfoService.GetUserInfoCommon(onComplete, onError, userIds));
    }


    /// <summary>
    /// Starts the scene manager's status check and waits until it returns a session. Nothing in
    /// this class calls it.
    /// </summary>
    public static IEnumerator GetSession()
    {
        bool waitCheckStatus = true;
        Loom.Current.StartCoroutine(SceneManager.Instance.CheckStatus((sid, skey) =>
        {
            waitCheckStatus = false;
            Logger.Log("Did get in ");
        }));
        while (waitCheckStatus)
        {
            yield return null;
        }
    }

    #region V2.0.0

    /// <summary>
    /// Runs once per install. The flag is saved first, and the event quest help is marked for
    /// showing when the relevant mission is unlocked. Which mission is checked depends on whether
    /// push missions v2 apply.
    /// </summary>
    public void CheckFirstLogicNewVersion()
    {
        UserPreferenceService userPreservice = SF.Get<UserPreferenceService>();
        MissionService _missionService = SF.Get<MissionService>();
        if (!userPreservice.GetBool(GameDefine.IS_FIRST_LOGIN_VERSION_2_0_0))
        {
            userPreservice.SetBool(GameDefine.IS_FIRST_LOGIN_VERSION_2_0_0, true);
            if (VersionControl.IsApplyPushMissionV2)
            {
                if (_missionService.CheckUnlockState(GameDefine.MISSION_VER2_13))
                {
                    SF.Get<UserPreferenceService>().SetBool(GameDefine.HELP_EVENT_QUEST_FIRST_SHOW, true);
                }
            }
            else if (_missionService.CheckUnlockState(GameDefine.MISSION_4))
            {
                SF.Get<UserPreferenceService>().SetBool(GameDefine.HELP_EVENT_QUEST_FIRST_SHOW, true);
            }
        }
    }

    #endregion

    #region 2.1.0
    /// <summary>
    /// One-time migration inside a storage transaction. The flag and the change are committed
    /// together. A user at rank 300 has experience reset to 0.
    /// </summary>
    void ResetMaxLevelUser()
    {
        UserPreferenceService userPreservice = SF.Get<UserPreferenceService>();
        if (!userPreservice.CheckResetExp())
        {
            StorageHelper.Begin();
            userPreservice.SetResetExp();
            CRUD<UserInfo> userInfoCrud = CRUDFactory.GetCRUDByModel<UserInfo>();
            AppData.UserInfo userInfo = userInfoCrud.FindOne();
            if (userInfo != null && userInfo.Rank == 300)
            {
                userInfo.Exp = 0;
                userInfoCrud.Update(userInfo);
            }
            StorageHelper.Commit();
        }
    }
    #endregion

    /// <summary>
    /// One-time cleanup of UserStage rows. For each StageId, only the most recently completed row
    /// is kept, rewritten with Id equal to StageId.
    /// </summary>
    void DeleteInvalidStage()
    {
        UserPreferenceService userPreservice = SF.Get<UserPreferenceService>();
        if (!userPreservice.CheckDeletedInvalidStage())
        {
            var crud = CRUDFactory.GetCRUDByModel<AppData.UserStage>();
            var cruds = crud.GetListAll();
            // Each group holds every row for one stage.
            var stages = cruds.GroupBy(s => s.StageId);

            foreach (var stage in stages)
            {
                // Newest first by CompletedDate, so the first row is the one kept.
                var foundstages = stage.OrderByDescending(s => s.CompletedDate).ToList();

                var foundStage = foundstages.FirstOrDefault();
                if (foundStage == null)
                {
                    continue;
                }

                // A group that is already a single row with Id equal to StageId needs no change.
                if (foundStage.Id == foundStage.StageId && foundstages.Count <= 1)
                {
                    continue;
                }

                // For example, stage "s1" with rows x (completed at 5) and y (completed at 9):
                // both rows are deleted, and a copy of y with Id "s1" is written.
                var correctStage = foundStage.MemberClone() as AppData.UserStage;
                correctStage.Id = correctStage.StageId;

                crud.DeleteList(foundstages);
                crud.Update(correctStage);
            }

            userPreservice.SetDeletedInvalidStage();
        }
    }

    /// <summary>
    /// Reset default state news invalid have state is read. Fix bug cannot show news event New
    /// </summary>
    public void ResetStateInvalidNews()
    {
        UserPreferenceService userPrefService = new UserPreferenceService();
        // Starts from the saved last-read time and only raises it.
        long lastReadTime = SF.Get<UserPreferenceService>().GetLong(GameDefine.LAST_READ_NEWS_TIME);
        StorageHelper.Begin();

        // One-time conversion of per-news read flags into a single last-read time. Every per-news
        // key is deleted in the same transaction.
        if (!userPrefService.GetBool(GameDefine.IS_REMOVE_OLD_NEWS_PREFERENCE))
        {
            var allNews = SF.Get<NewsService>().GetAllNewsAvailable();
            var keys = userPrefService.GetAllKey();
            for (int i = 0; i < keys.Count; i++)
            {
                if (keys[i].Id != null && keys[i].Id.Contains(GameDefine.CHECK_READ_UNREAD_NEWS))
                {
                    // The news id is the part of the key after the prefix length. The key must
                    // begin with the prefix for this to give the id.
                    string id = keys[i].Id.Substring(GameDefine.CHECK_READ_UNREAD_NEWS.Length);
                    for (int j = 0; j < allNews.Count; j++)
                    {
                        if (allNews[j].Id == id)
                        {
                            // Only keys marked read that match a currently available news item
                            // raise the last-read time, to that item's start date.
                            if (bool.Parse(keys[i].Val))
                            {
                                lastReadTime = Math.Max(lastReadTime, allNews[j].StartDate);
                            }
                        }
                    }
                    userPrefService.DeleteKey(keys[i].Id);
                }
            }
            userPrefService.SetLong(GameDefine.LAST_READ_NEWS_TIME, lastReadTime);
            userPrefService.SetBool(GameDefine.IS_REMOVE_OLD_NEWS_PREFERENCE, true);
        }

        StorageHelper.Commit();
    }
    /// <summary>
    /// Convert overmaximum of the big number to small number
    /// </summary>
    public void ConvertOverLimitCount()
    {
        // Runs on every sync. Collections whose over-limit count is still 0 or less get one count
        // for each owned monster of that species with over-limit level 99 or more, and their
        // highest over-limit is set to the maximum constant. Collections that already had a count
        // are left alone.
        MonsterService monsterService = SF.Get<MonsterService>();

        // A species appears once for each qualifying monster, so duplicates here are what raise
        // the count above 1.
        List<string> idMonsters = monsterService.GetAllUserMonster().Where(c => c.OverLimitLevel >= 99 && c.MasterMonster != null).Select(s => s.MasterMonster.Id).ToList();

        UserMonsterCollectionService collectionService = SF.Get<UserMonsterCollectionService>();
        List<string> updated = new List<string>();
        StorageHelper.Begin();
        for (int i = 0; i < idMonsters.Count; i++)
        {
            UserMonsterCollection monsterCollection = collectionService.FindById(idMonsters[i]);
            if (monsterCollection != null)
            {
                // For example, three qualifying copies of one species whose collection starts at
                // 0: the first sets 1 and records the id, and the next two raise it to 2 and 3.
                if (monsterCollection.OverLimitMaxTimes <= 0)
                {
                    monsterCollection.OverLimitMaxTimes++;
                    if (monsterCollection.HighestOverLimit != GameDefine.MAX_OVER_LIMIT_COUCH)
                    {
                        monsterCollection.HighestOverLimit = GameDefine.MAX_OVER_LIMIT_COUCH;
                    }
                    updated.Add(monsterCollection.Id);
                    CRUDFactory.GetCRUDByModel<UserMonsterCollection>().Update(monsterCollection);
                }
                else if (updated.Contains(monsterCollection.Id))
                {
                    monsterCollection.OverLimitMaxTimes++;
                    CRUDFactory.GetCRUDByModel<UserMonsterCollection>().Update(monsterCollection);
                }
            }
        }
        StorageHelper.Commit();
    }

    /// <summary>
    /// One-time migration. Each collection's highest over-limit is raised to the best level among
    /// the owned monsters. Collections that already have an over-limit count are pinned to the
    /// maximum constant.
    /// </summary>
    private void SaveOverLimitMonster()
    {
        if (!SF.Get<UserPreferenceService>().GetBool(GameDefine.IS_FIRST_LOGIN_VERSION_2_2_4))
        {
            StorageHelper.Begin();
            var userMonsters = SF.Get<MonsterService>().GetAllUserMonster().Where(c => c.MasterMonster != null);
            var userCollections = SF.Get<UserMonsterCollectionService>().GetListUserCollection().Where(s => s.OverLimitMaxTimes > 0);
            List<string> awaited = new List<string>();
            foreach (var a in userMonsters)
            {
                UserMonsterCollection newCollection = SF.Get<UserMonsterCollectionService>().FindById(a.MonsterId);
                if (newCollection != null)
                {
                    //Safety to convert OverLimit Number
                    if (newCollection.OverLimitMaxTimes > 0 && newCollection.HighestOverLimit != GameDefine.MAX_OVER_LIMIT_COUCH)
                    {
                        // A collection with a count but without the maximum is set to the maximum.
                        newCollection.HighestOverLimit = GameDefine.MAX_OVER_LIMIT_COUCH;
                        CRUDFactory.GetCRUDByModel<UserMonsterCollection>().Update(newCollection);
                        if (!awaited.Contains(newCollection.Id))
                        {
                            awaited.Add(newCollection.Id);
                        }
                    }
                    else if (a.OverLimitLevel > newCollection.HighestOverLimit)
                    {
                        // Otherwise the highest value follows the owned monster's level when that
                        // level is greater.
                        newCollection.HighestOverLimit = (byte)a.OverLimitLevel;
                        CRUDFactory.GetCRUDByModel<UserMonsterCollection>().Update(newCollection);
                        if (!awaited.Contains(newCollection.Id))
                        {
                            awaited.Add(newCollection.Id);
                        }
                    }

                }
            }
            foreach (var appCollection in userCollections)
            {
                for (int i = 0; i < awaited.Count; i++)
                {
                    if (awaited[i].Equals(appCollection.Id))
                    {
                        break;
                    }
                }
                // userCollections is a deferred query and is evaluated here, after the first
                // loop's updates. Any collection with a count left below the maximum is set to it.
                if (appCollection.OverLimitMaxTimes > 0 && appCollection.HighestOverLimit != GameDefine.MAX_OVER_LIMIT_COUCH)
                {
                    appCollection.HighestOverLimit = GameDefine.MAX_OVER_LIMIT_COUCH;
                    CRUDFactory.GetCRUDByModel<UserMonsterCollection>().Update(appCollection);
                }

            }
            SF.Get<UserPreferenceService>().SetBool(GameDefine.IS_FIRST_LOGIN_VERSION_2_2_4, true); ;
            StorageHelper.Commit();
        }
    }
    /// <summary>
    /// Resync ticket current quantity remaining because get ticket have time expied but not update user.Change version from 1.3.0 to 1.3.3
    /// </summary>
    private void ResyncTicketHistory()
    {
        // One-time pass that writes back every ticket history row that has both a decrease and an
        // expiry date, inside one transaction with the flag.
        if (!SF.Get<UserPreferenceService>().GetBool(GameDefine.RESYNC_TICKET_HISTORY))
        {
            StorageHelper.Begin();

            var crud = CRUDFactory.GetCRUDByModel<UserTicketHistory>();
            List<UserTicketHistory> tickets = crud.GetListAll();
            for (int i = 0; i < tickets.Count; i++)
            {
                if (tickets[i].DecreaseQuantity > 0 && tickets[i].ExpireDate > 0)
                {
                    crud.Update(tickets[i]);
                }
            }
            SF.Get<UserPreferenceService>().SetBool(GameDefine.RESYNC_TICKET_HISTORY, true);

            StorageHelper.Commit();
        }
    }

    #region 0.7.7 Guild Origin

    /// <summary>
    /// Requests the player's guild. The failure handler calls this again, so the request repeats
    /// until it succeeds.
    /// </summary>
    void CallGetMyGuild()
    {
        SF.Get<GuildService>().GetMyGuildInfo(OnGetGuildSuccess, OnGetGuildFail);
    }

    /// <summary>
    /// Updates the guild and member caches, the multi-guild id and badges. For an inactive guild
    /// owned by this player, it either spends the creation gold or, if that was already done for
    /// this guild id, activates the guild.
    /// </summary>
    void OnGetGuildSuccess(UserGuild uGuild, UserGuildMember userMember)
    {
        GuildService guildService = SF.Get<GuildService>();
        UserPreferenceService userPreService = SF.Get<UserPreferenceService>();
        UserInfo uinfo = SF.Get<UserInfoService>().FindOne();


        guildService.UpdateGuildCache(uGuild);
        guildService.UpdateUserGuildMemberCache(userMember);

        MultiGuildService._Instance.updateNewGuildId(uGuild);

        guildService.CheckBadgeRequest();


        // uGuild may be null when the player has no guild. The caches above are updated with it
        // anyway.
        if (uGuild != null && !uGuild.IsActive && uinfo.Id == uGuild.MasterId)
        {
            // The saved id marks the guild whose creation gold was already spent. OnActiveSuccess
            // clears it after activation.
            bool isConsumed = userPreService.GetString(GameDefine.GUILD_ALREADY_CONSUME_GOLD_ID).Equals(uGuild.GuildId);
            if (!isConsumed)
            {
                guildService.ConsumeGoldCreateGuild(uGuild.GuildId);
            }
            else
            {
                // Activation errors are ignored. The next sync tries again, because the guild is
                // still inactive.
                SF.Get<GuildService>().ActiveMyGuild(uGuild.GuildId, OnActiveSuccess, (error, mess) =>
                {

                });
            }
        }

    }

    /// <summary>
    /// Clears the saved consumed-gold id and marks the local guild record active, so the next sync
    /// does not try to activate it again.
    /// </summary>
    void OnActiveSuccess()
    {
        GuildService guildService = SF.Get<GuildService>();
        SF.Get<UserPreferenceService>().SetString(GameDefine.GUILD_ALREADY_CONSUME_GOLD_ID, string.Empty);
        UserGuild udb = guildService.GetMyGuildInData();
        if (udb != null && !string.IsNullOrEmpty(udb.GuildId))
        {
            udb.IsActive = true;
            guildService.UpdateGuildCache(udb);
        }
    }

    /// <summary>
    /// A connection failure shows the maintenance dialog before retrying. Any other failure retries
    /// at once without a dialog.
    /// </summary>
    void OnGetGuildFail(int statusCode, string message)
    {
        if (statusCode == (int)Error.CONNECTION)
        {
            SceneManager.Instance.ShowApiError(GameDefine.SYSTEM_MAINTENANCE_STATUS_CODE, _params =>
            {
                CallGetMyGuild();
            });
        }
        else
        {
            CallGetMyGuild();
        }
    }
    #endregion

    /// Update default Monster box for v3.2.0
    private void ImproveMonsterBox()
    {
        // One-time monster box migration. On 3.2.0 or later, the box is raised to the master
        // default. On older versions, a fixed bonus is added. The result is synced through the
        // common logic channel.
        UserPreferenceService userPreFservice = SF.Get<UserPreferenceService>();
        if (!userPreFservice.GetBool(GameDefine.IMPROVE_DEFAULT_MONSTER_BOX_USER))
        {
            UserInfo userInfo = SF.Get<UserInfoService>().FindOne();
            if (userInfo != null)
            {
                // Here the flag is saved only when the master setting exists, so a missing setting
                // means the migration is tried again on the next sync.
                if (VersionControl.IsOverVersion320)
                {
                    MasterAppSetting masterSetting = CRUDFactory.GetCRUDByModel<MasterAppSetting>().FindOne();
                    if (masterSetting != null)
                    {
                        if (userInfo.MonterBox < masterSetting.DefaultMonsterBox)
                        {
                            userInfo.MonterBox = (int)masterSetting.DefaultMonsterBox;
                            SF.Get<UserInfoService>().UpdateUserInfo(userInfo);
                        }

                        userPreFservice.SetBool(GameDefine.IMPROVE_DEFAULT_MONSTER_BOX_USER, true);
                    }
                }
                else
                {
                    // On older versions, the bonus is added on top of the current size instead of
                    // being compared with a default.
                    userInfo.MonterBox += GameDefine.EXTEND_MONSTER_BOX_BONUS;
                    SF.Get<UserInfoService>().UpdateUserInfo(userInfo);
                    userPreFservice.SetBool(GameDefine.IMPROVE_DEFAULT_MONSTER_BOX_USER, true);
                }

                // Runs whenever a user exists and the flag was unset, in both branches.
                UserDataSyncService.SyncForLogic(DataLogicType.COMMON);
            }
        }
    }

    /// <summary>
    /// Registers a new account when there is no user code and registration has not been recorded.
    /// It retries like Login. For existing users below version 1.4.2, it instead sends their id and
    /// info to the analytics logger.
    /// </summary>
    public static IEnumerator RegisterCoroutine()
    {
        var userCode = SF.Get<UserAccountService>().GetUserCode();
        var ui = SF.Get<UserInfoService>().FindById(userCode);

        if (string.IsNullOrEmpty(userCode) && !AniGameTitle.IsRegisted)
        {
            var retry = true;
            var countError = 0;
            while (retry)
            {
                SceneManager.Instance.ShowLoading(false, true);
                TutorialManager.StartDownloadTutorialTime = TimeHelper.CurrentTimeStamp();
                bool wait = true;
                APIRegister apiRegister = new APIRegister();
                // The fixed nickname literal sent here is also what HasAvailableDiskSpace and
                // ChangeNickname compare against, so those checks treat such a user as not yet
                // named.
                apiRegister.Body = ParameterHelper.RegisterParams("MonsterDrive");
                apiRegister.OnComplete = (uId) =>
                {
                    GarveTec.LANBETOLog.SetUserId(uId);

                    GarveTec.LANBETOLog.SetUserInfo("begin_vip_date", 0);
                    GarveTec.LANBETOLog.SetUserInfo("is_vip", false);

                    GarveTec.LANBETOLog.SetUserInfo("register_date", TimeHelper.CurrentTimeStamp());

                    GarveTec.LANBETOLog.LogEvent(new GarveTec.LANBETOLogBuilder()
                    {
                        Name = "SIGN_UP"
                    });

                    SceneManager.Instance.IsShowChangeDeviceDialog = false;
                    RegisterAction registerAction = new RegisterAction("MonsterDrive", uId);
                    registerAction.Write();
                    SetUserIdBL setUserId = new SetUserIdBL(uId);
                    setUserId.Submit();

                    InvitaionFriendService.JustRegister = true;

                    // Storing the user code and the registered flag ends the else-branch check on
                    // later runs.
                    SF.Get<UserAccountService>().SetUserCode(uId);
                    AniGameTitle.IsRegisted = true;

                    AppsFlyerTracking.AppsFlyerSetCustomerUserId(uId);
                    AppsFlyerTracking.AppsFlyerTrackEvent("af_complete_registration", uId);
                    // Marks this new account with the BACKUP_DATA_110 preference flag at
                    // registration.
                    SF.Get<UserPreferenceService>().SetBool("BACKUP_DATA_110", true);
                    ThreadUtil.ForceRunMainThread(() =>
                    {
                        GoogleAnalyticsV4.getInstance().SetUserIDOverride(uId);
                    });
                    retry = false;
                    wait = false;
                };
                apiRegister.OnErrorGUI = (api, s) =>
                {
                    SceneManager.Instance.HideLoading();
                    // Error handling matches Login: maintenance stops quietly, one status shows
                    // the message and stops, another crashes the app, and other errors retry,
                    // stopping after the third counted one.
                    if (api.StatusCode == GameDefine.SYSTEM_MAINTENANCE_STATUS_CODE)
                    {
                        retry = false;
                        wait = false;
                        return;
                    }
                    else if (api.StatusCode == 7002)
                    {
                        string str = GameDefine.SYNC_ERROR;
                        if (!string.IsNullOrEmpty(s))
                        {
                            str = s;
                        }
                        SceneManager.Instance.ShowMessageDialog(string.Empty, str, args =>
                        {
                            retry = false;
                            wait = false;
                        });

                    }
                    else if (api.StatusCode == 7001)
                    {
                        NativeHelper.MakeCrashApp();
                        retry = false;
                        wait = false;

                    }
                    else
                    {

                        if (api.StatusCode != GameDefine.SYSTEM_MAINTENANCE_STATUS_CODE)
                        {
                            countError++;
                        }

                        var sendSupport = countError >= 3;
                        SceneManager.Instance.ShowApiError(api.StatusCode, args =>
                        {

                            if (sendSupport)
                            {
                                retry = false;
                                countError = 0;
                            }
                            wait = false;
                        }, sendSupport, SettingHelper.RegisterApi());
                    }

                };
                apiRegister.Request();
                while (wait)
                {
                    yield return null;
                }
            }

        }
        else if (VersionControl.VersionToInt(VersionControl.VERSION_1_4_2) > VersionControl.VersionToInt(VersionControl.UserVersion))
        {
            // Reached for existing users whose saved version is older than 1.4.2. The user id is
            // always set, and the registration and VIP fields only when the user record exists.
            GarveTec.LANBETOLog.SetUserId(userCode);

            if (ui != null)
            {
                GarveTec.LANBETOLog.SetUserInfo("register_date", ui.RegisterDate);
                GarveTec.LANBETOLog.SetUserInfo("begin_vip_date", ui.FirstTimeBuyDiamond);
                GarveTec.LANBETOLog.SetUserInfo("is_vip", ui.IsVip);
            }

        }

        yield return null;
    }

    /// <summary>
    /// Shows any new-version dialog and clears tip caches. Then it sends a tutorial player to my
    /// page if the battle step is done, to the intro if it is enabled, or to the battle context
    /// otherwise. For a finished player it does nothing.
    /// </summary>
    IEnumerator MoveTutorial()
    {
        yield return StartCoroutine(CheckNewVersion());

        // Tip image caches are cleared only when the clear-cache component is assigned, and the
        // tip battle cache is awaited before the scene changes.
        if (clearCacheTip != null)
        {
            clearCacheTip.ClearCacheImage();
            if (improveTipBattleViewModel != null)
            {
                yield return StartCoroutine(improveTipBattleViewModel.ClearCacheTipBattle());
            }
            yield return null;
        }
        HideAll();
        yield return null;

        if (!TutorialManager.IsFinishTutorial)
        {
            if (TutorialService.IsFinishStep(TutorialFinishStep.BATTLE))
            {
                Tutorial2.Instance.Active(TutoActiveContext.MY_PAGE);
                SceneManager.Instance.SwitchRealScene(RealSceneDefine.MY_PAGE, ContextEnum.SCENE_MYPAGE);
            }
            else if (GameSetting.IsShowIntroGame())
            {
                // Marks that retries are pending in sync before the intro starts.
                GUIAsyncController.IsPendingRetryInSync = true;
                tipsIntroThisGame.SetActive(true);
                tipsIntroThisGame.GetComponent<TipsIntroThisGameViewModel>().startIntro();
            }
            else
            {
                SceneManager.Instance.SwitchRealScene(RealSceneDefine.MY_PAGE, ContextEnum.SCENE_BATTLE);
            }

        }
    }

    /// <summary>
    /// Registers for remote push with the scene manager object's name and the names of its two
    /// receiver methods.
    /// </summary>
    IEnumerator RequestPushPermission()
    {
        ServerPushHelper.RegisterRemotePush(SceneManager.Instance.name, "ReceiveRemotePushDeviceToken", "ReceiveServerPushFromNative");
        yield return null;
    }

    /// <summary>
    /// Hides the after-tutorial tips. MarkSyncDone uses it to close them at the end of the sync.
    /// </summary>
    public void NextMove()
    {
        IsShowTipAfterTutorial = false;
    }

    /// <summary>
    /// Acts only while the after-tutorial tips are showing. It marks the sync done, hides the tips,
    /// and finishes the mini-game step, so ViewTip shows my-page tips on later launches.
    /// </summary>
    public void MarkSyncDone()
    {
        if (IsShowTipAfterTutorial)
        {
            IsSyncDone = true;
            NextMove();
            TutorialService.SetFinishStep(TutorialFinishStep.MINI_GAME);
        }
    }

    /// <summary>
    /// Runs the new-version dialog before the scene change, so the player sees it on the sync
    /// screen.
    /// </summary>
    IEnumerator MoveToMypage()
    {
        yield return StartCoroutine(CheckNewVersion());
        yield return StartCoroutine(MoveMypage());
    }

    /// <summary>
    /// Clears tip caches and hides tips. For finished players, it offers to resume a saved
    /// checkpoint battle, or goes to my page when there is none or the player declines.
    /// </summary>
    IEnumerator MoveMypage()
    {
        Logger.SyncDebug("Check clearCacheTip");
        if (clearCacheTip != null)
        {
            clearCacheTip.ClearCacheImage();
            if (improveTipBattleViewModel != null)
            {
                yield return StartCoroutine(improveTipBattleViewModel.ClearCacheTipBattle());
            }
            yield return null;
        }
        HideAll();
        yield return null;
        Logger.SyncDebug("Check IsFinishTutorial");
        if (TutorialManager.IsFinishTutorial)
        {
            // A saved checkpoint file means a battle was interrupted. Declining removes it so the
            // question does not come back.
            Battle.Battle _battleResume = Battle.BattleService.ImportBattle(Battle.BattleConstant.CHECK_POINT_FILE);
            if (_battleResume != null)
            {
                Logger.SyncDebug("Resume battle");
                ConfirmResume(() =>
                {
                    SceneManager.Instance.SwitchRealScene(RealSceneDefine.MY_PAGE, ContextEnum.SCENE_BATTLE, Battle.BattleType.CHECK_POINT, "Resume");
                }, () =>
                {
                    Battle.BattleService.RemoveResume();
                    ToMypage();
                });
            }
            else
            {
                ToMypage();
            }
        }
    }

    /// <summary>
    /// Goes to my page unless a scheme link already handles the scene change or a multiplayer start
    /// takes over. It then logs the time from the end of the tutorial to this point.
    /// </summary>
    void ToMypage()
    {
        if (SceneManager.Instance.canSwitchSceneFromSchema())
        {
            // Ignore switching scene
            return;
        }
        // When multiplayer start reports true, the scene is left to that flow.
        if (!MultiManager._Instance.CheckStart())
        {
            Logger.SyncDebug("Go To SCENE_MYPAGE");
            SceneManager.Instance.SwitchRealScene(RealSceneDefine.MY_PAGE, ContextEnum.SCENE_MYPAGE);
        }
        try
        {
            var currentTime = TimeHelper.CurrentTimeStamp();
            // The timing is logged only when an end-of-tutorial time was recorded and lies in the
            // past.
            if (TutorialManager.EndTutorialTime > 0 && TutorialManager.EndTutorialTime < currentTime)
            {
                var detalTime = currentTime - TutorialManager.EndTutorialTime;

                ThreadUtil.ForceRunMainThread(() =>
                {
                    GoogleAnalyticHelper.getInstance().LogTiming(GADefine.TimingCategory.TIME_TO_DOWNLOAD_RESOURCE,
                        detalTime, GADefine.Format.DEFAULT_STRING_VALUE, GADefine.Format.DEFAULT_STRING_VALUE);
                });
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
            throw e;
        }
    }

    /// <summary>
    /// Shows a confirm dialog with fixed text. The first button runs onYes and the second runs
    /// onNo.
    /// </summary>
    void ConfirmResume(Action onYes, Action onNo)
    {
        SceneManager.Instance.ShowConfirmDialog("バトル中のデータがあります。", "バトルの途中から再開しますか？",
                        (_params) =>
                        {
                            onYes();

                        }, (_params) =>
                        {
                            onNo();
                        });
    }


    /// <summary>
    /// After the tutorial, a player whose nickname is empty or still the registration literal must
    /// go through the register dialog. The flow waits until that dialog closes and shows the
    /// loading view.
    /// </summary>
    private IEnumerator ChangeNickname()
    {
        bool wait = true;
        string nickName = SF.Get<UserInfoService>().FindOne().Nickname;
        // Tutorial players are skipped even when their nickname matches, so the dialog appears on
        // their first full sync.
        if (string.IsNullOrEmpty(nickName) || nickName.Equals("MonsterDrive"))
        {
            if (TutorialManager.IsFinishTutorial)
            {
                HideAll();
                if (TipAfterTutorial != null)
                {
                    if (TipAfterTutorial.activeSelf)
                    {
                        yield return StartCoroutine(TipAfterTutorial.GetComponent<ImproveTipBattleViewModel>().ClearCacheTipBattle());
                    }
                }
                // The dialog callback shows the Loading object, when it is assigned, and then
                // releases the wait.
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_REGISTER, DialogContext.CreateCallBacks(args =>
                {
                    Logger.LogMe(string.Empty);
                    if (Loading != null)
                    {
                        Loading.SetActive(true);
                        UILoading.Show(true);
                    }
                    wait = false;
                }));
                while (wait)
                {
                    yield return null;
                }
            }
        }
        yield return null;
    }
    /// <summary>
    /// Saved once after a finished player's first full sync. ViewTip reads it to skip the
    /// after-tutorial tips on later launches.
    /// </summary>
    private void MarkDownloadResource()
    {
        if (TutorialManager.IsFinishTutorial)
        {
            bool isFortestFromStepInTutorial = SF.Get<UserPreferenceService>().GetBool(DOWNLOAD_RESOURCE_KEY);
            if (!isFortestFromStepInTutorial)
            {
                SF.Get<UserPreferenceService>().SetBool(DOWNLOAD_RESOURCE_KEY, true);
            }
        }
    }
    #endregion
}
