/*
 * Boots the game on launch. Awake sets up logging and low render quality, halves the screen
 * resolution where the device allows it, initializes the data and helper singletons, then starts
 * the StartGame coroutine through CheckTutorial. Unity's Start coroutine runs alongside it,
 * showing the loading UI and setting up Google Play sign-in. StartGame waits for the data layer,
 * seeds master data on a first run, makes sure the default font is present and loaded, and then
 * goes through LoadSceneTitle and ShowLogo. SwitchTitle moves to the title scene once, whether
 * called by the timer or by a tap.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StartGameRealScene : BaseRealScene
{
    #region Public field
    public GameObject LogoGameObject;
    #endregion

    #region Private field
    private  bool _didSwitchTitle = false;
    #endregion

    #region Methods
    protected override void Awake()
    {
        ExceptionHitBuilder.SetUserId(string.Empty);
        GarveTec.LANBETOLog.Init("YOUR_LOG_PROJECT_ID", "YOUR_LOG_API_KEY", -1, -1);
        GarveTec.LANBETOLog.SetAlternateProjectId("YOUR_ALTERNATE_LOG_PROJECT_ID", "YOUR_ALTERNATE_LOG_API_KEY");

        Camera.main.renderingPath = RenderingPath.VertexLit;        
        QualitySettings.antiAliasing = 0;   
        QualitySettings.shadowCascades = 0;

        Screen.sleepTimeout = 0;
        Application.runInBackground = false;

        #region [Resolution]
        Screen.fullScreen = false;

        // The original size is captured only while originWidth is unset, so a later visit does not
        // halve an already halved resolution. From API 19 on, the soft-key height is subtracted
        // from the height.
        if (DeviceHelper.originWidth <= 0)
        {
            DeviceHelper.originWidth = Screen.width;

            if (AndroidInterface.Instance.GetCurrentAPIVersion() <= 18)
            {
                DeviceHelper.originHeight = Screen.height;
            }
            else
            {
                DeviceHelper.originHeight = Screen.height - AndroidInterface.Instance.GetSoftKeyHeight();
            }
        }

        // For example, 1440x2560 halves to 720x1280, which meets both minimums, so the resolution
        // is set. 1080x1920 halves to 540x960, which is too small, so the resolution is left as
        // is.
        int currentWidth  = DeviceHelper.originWidth / 2;
        int currentHeight = DeviceHelper.originHeight / 2;
        if (currentWidth >= 640 && currentHeight >= 1136)
        {
            Screen.SetResolution(currentWidth, currentHeight, false);
        }

        if (DeviceHelper.IsPowerSaving)
        {
            DeviceHelper.ChangePowerSaving(true);
        }
        #endregion

        SceneManager.Instance.IsInSwitchSceneProcess = false;
        VendorIdHelper.deviceUniqueIdentifier();
        DeviceHelper.IsDeviceMemoryOK();
        PathHelper.InitPath();
        SyncViewModel.InitDB();
        CRUDFactory.Init();
        Loom.Initialize();
        GoogleAnalyticHelper.getInstance();
        // Fix bug Dual core device
        if (!DeviceHelper.IsDeviceMemoryOK())
        {
            QualitySettings.SetQualityLevel(1);
        }
        TimeHelper.UpdateAyncNtpTime();
        SceneManager.Instance.Dummy();
        CommonLogicManager.Instance.Dummy();

        // The canvas scaler is fetched here because base.Awake is not called in this class.
        Scaler = GetComponent<UnityEngine.UI.CanvasScaler>();
        CheckTutorial();
        GarveTec.LANBETOLog.InitLogInstance();
    }

    private void CheckTutorial()
    {
        // The callback added here puts the registered user's info into the logger whenever the
        // logger invokes it. Unregistered or missing users add nothing.
        GarveTec.LANBETOLog.SetLogEventPreAction(delegate()
        {
            var userInfo = SF.Get<UserInfoService>().FindOne();
            if (userInfo != null && userInfo.IsRegistered)
            {
                Dictionary<string, object> userInfoDict = userInfo.ToDict();
                GarveTec.LANBETOLog.SetUserInfo(userInfoDict);
            }
        });
        bool isTakenTutorialGacha = SF.Get<UserPreferenceService>().GetBool("ACCEPTED_GACHA_TUTORIAL_RESULT");
        // A saved gacha-tutorial result counts as a finished tutorial, even if the tutorial flag
        // was never set.
        if (isTakenTutorialGacha && !TutorialManager.IsFinishTutorial)
        {
            TutorialManager.IsFinishTutorial = true;
        }

        StartCoroutine(StartGame());
    }

    private IEnumerator InitMasterData()
    {
        Logger.LogMe("SyncMasterData");
        
        // Master data is seeded only on a first run, meaning the INIT_MASTER flag is unset and the
        // tutorial is unfinished. Setting the flag afterwards stops it from running again.
        if (!SF.Get<UserPreferenceService>().GetBool("INIT_MASTER") && !TutorialManager.IsFinishTutorial)
        {
            Logger.LogMe("INIT_MASTER");
            yield return Loom.Current.StartCoroutine(MasterDataService.InitMasterForFirstTime((long downloadedSize, long totalSize) =>
            {
            }));
            Logger.LogMe("Wait for Init User Data");
            // The loop polls every frame until the preference service reports that its
            // initialization is done.
            while (!SF.Get<UserPreferenceService>().InitOK)
            {
                yield return null;
            }
            Logger.LogMe("Init User Data OK");
            SF.Get<UserPreferenceService>().SetBool("INIT_MASTER", true);
            SF.Get<UserPreferenceService>().SetBool(UserPreferenceType.ENABLE_CHECKSUM_FILE.ToString(), true);
        }
    }

    private IEnumerator Start()
    {

        yield return new WaitForEndOfFrame();

        UILoading.Show(true);
        if (AndroidInterface.Instance.IsExistAccount())
        {
            GooglePlayGamesManager.Instance.Init();
        }
        else
        {
            GooglePlayGamesManager.Instance.IsAlreadyLoginGoogle = false;
        }
        AndroidInterface.Instance.SetHostLink(SettingHelper.SERVER_URL, SettingHelper.S3_RESOUCE_URL);
    }


    private IEnumerator StartGame()
    {
        // CRUDFactory.Init runs in Awake, but this coroutine still polls every frame until the
        // factory reports that it is initialized.
        while (!CRUDFactory.HasInitialized)
        {
            yield return null;
        }
        yield return StartCoroutine(InitMasterData());

        yield return null;

        SceneManager.Instance.SetLoadedLevelName(UnityEngine.Application.loadedLevelName);
        var defaultFontId = SF.Get<MasterAppSettingService>().GetDefaultFont();
        if (!string.IsNullOrEmpty(defaultFontId))
        {
            // The font is downloaded only after the tutorial is finished and when its file is
            // missing. On a fetch error, the resume callback is passed to WaitForRetry, so the
            // download can be retried.
            if (TutorialManager.IsFinishTutorial
               && !PathHelper.MasterResourceExists(defaultFontId))
            {
                var resource = CRUDFactory.GetCRUDByModel<AppData.MasterResource>().FindById(defaultFontId);
                var resources = new List<AppData.MasterResource>();
                resources.Add(resource);
                System.Action<System.Action, Error, string> onErrorFetch = (resume, error, errorStr) =>
                {
                    Loom.Current.StartCoroutine(GUIAsyncController.WaitForRetry(resume, error, errorStr));
                };
                ResourceService.SetFetchResourceCallback(null, onErrorFetch, null);
                yield return ResourceService.FetchResource(resources, ResourceService.DownloadStepType.NONE);
            }
            //Load font
            if (PathHelper.MasterResourceExists(defaultFontId))
            {
                AssetBundleManager.Instance.LoadTextMeshProFont(defaultFontId, _font =>
                {
                    LoadSceneTitle();
                });
            }
            else
            {
                LoadSceneTitle();
            }
        }
        else
        {
            LoadSceneTitle();
        }
    }

    private void LoadSceneTitle()
    {
        try
        {
            // MinimumFreeDiskSpace is true when free space is too low. The dialog's callback runs
            // this check again, so the game stays here until enough space is free.
            if (MinimumFreeDiskSpace())
            {
                UILoading.Hide();
                SceneManager.Instance.ShowMessageDialog(GameDefine.FREE_SPACE_REQUIREMENT_ERROR_TITLE, GameDefine.FREE_SPACE_REQUIREMENT_ERROR_MESSAGE, 
                (arg) =>
                {
                    LoadSceneTitle();
                });
            }
            else if(!TutorialManager.IsFinishTutorial)
            {
                Logger.Log("Init tutorial data completed.");
                ShowLogo();
            }
            else
            {
                ShowLogo();
            }
        }
        catch(System.Exception ex)
        {
            string stackTrace = ex.ToString();
            GoogleAnalyticHelper.getInstance().LogExceptionMainThread("Exception MinimumFreeDiskSpace: " + stackTrace);
            ShowLogo();
        }
    }

    private void ShowLogo()
    {
        SceneManager.Instance.HideLoading();
        LogoGameObject.SetActive(true);
        // The title scene opens two seconds after the logo appears, unless OnTapNext gets there
        // first.
        Invoke("SwitchTitle", 2f);
    }

    private void SwitchTitle()
    {
        // The flag makes sure the title scene is requested only once, even when both the tap and
        // the timer fire.
        if (!_didSwitchTitle)
        {
            _didSwitchTitle = true;
            SceneManager.Instance.SwitchRealScene(RealSceneDefine.TITLE);
        }
    }

    private static bool MinimumFreeDiskSpace()
    {
        return NativeHelper.GetFreeDiskSpace() < GameDefine.DEFAULT_MINIMUM_FREE_SPACE_START_UP;
    }

    public void OnTapNext()
    {
        if (AniGameTitle.IsTermAccepted)
        {
            SwitchTitle();
        }
    }

    public override void PassParams(params object[] args)
    {
    }
    #endregion

 }
