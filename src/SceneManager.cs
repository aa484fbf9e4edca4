using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BriteLix;
using System;
using System.Linq;
using Battle;
using MiniJSON;
using System.ComponentModel;
using FacebookMessage;
using GarveTec;

using UnityEngine.UI;
using System.Text.RegularExpressions;
using Firebase.Messaging;

public class SceneManager : Singleton<SceneManager> {
    // context name cache
    private Dictionary<ContextEnum, string> _dictCacheContextEnumToName = new Dictionary<ContextEnum, string>();
    private Dictionary<string, ContextEnum> _dictCacheContextNameToEnum = new Dictionary<string, ContextEnum>();

    private Dictionary<ContextEnum, CommonModuleContext> _dictCommonModules = new Dictionary<ContextEnum, CommonModuleContext>();

    // Cache Containter
    private Dictionary<ContextEnum, GameObject> _dictCacheScene = new Dictionary<ContextEnum, GameObject>();
    public static readonly float LINK_SCENE_TIMEOUT = 2.0f;

    private bool _isInStateTransition = false;

    public SceneContextChange OnSceneContextChange;
    public DialogContextChange OnDialogContextChange;
    public CustomEvent OnCustomEvent;

    private List<GameObject> _removeCacheScene = new List<GameObject>();

    public DialogContext _dialogHandle = null;
    public List<DialogQueueItem> _diaglogs = new List<DialogQueueItem>();

    private List<SceneState> _saveStates = new List<SceneState>();

    public Action<ContextEnum, object[]> OnSwitchStateAction = null;
    public object[] argsForSwitchState = null;

    public ContextEnum PushSceneContext = ContextEnum.NONE;
    public string PushParams;
    public static string sendPushToServer = null;

    private string _loadSceneName = string.Empty;
    private ContextEnum _loadSceneContext = ContextEnum.NONE;
    private object[] _realSceneParams = null;
    private string _loadedLevelName = RealSceneDefine.START_GAME;
    private bool _needSysnByTimeChanged = false;
    private long _timeChangeDelta = 0;

    public bool _isShowingDialogMaintenance = false;

    public enum SceneInternalEnum
    {
        NONE,
        BACK_SCENE,
        WITHOUT_HISTORY
    };
    private long _pauseTime = 0;
    private string _previousScreenName = null;
    private DateTime? _pauseDate = null;
    public bool isBattleBack = false;

    public ContextEnum sceneBeforeBattleContextEnum = ContextEnum.NONE;
    public bool isShowDefeatBossDialog = false;
    private bool _isInSwitchProcess = false;
    public bool IsInSwitchSceneProcess = false;
    private long _serverMasterVersion = 0;
    private ContextEnum _nextState;
    private float timeScale = 1f;

    public List<Image> featureAtlasRemove = new List<Image>();
    public List<Image> battleAtlasRemove = new List<Image>();
    public List<ContextEnum> MaintenancePages = new List<ContextEnum>();
    public List<ContextEnum> IgnoreHideAllDialog = new List<ContextEnum> {
        ContextEnum.DIALOG_SYSTEM_MESSAGE,
        ContextEnum.DIALOG_MULTI_WARNING,
        ContextEnum.DIALOG_BATTLE_MESSAGE,
        ContextEnum.DIALOG_BATTERY_ALERT
    };

    public static List<ContextEnum> ContextNotSaves = new List<ContextEnum> { ContextEnum.SCENE_REBIRTH_RESULT, ContextEnum.SCENE_GACHA_FRIEND_ANIMATION, ContextEnum.SCENE_GACHA_RESULT_ANIMATION_NEW, ContextEnum.SCENE_GACHA_RARE_MONSTER_ANIMATION, ContextEnum.SCENE_CHANGE_NICK_NAME, ContextEnum.SCENE_GACHA_RARE, ContextEnum.SCENE_GACHA_RARE_10BATCH, ContextEnum.SCENE_GACHA_FRIEND, ContextEnum.SCENE_ANIMATION, ContextEnum.SCENE_ANIMATION_EVOLUTION, ContextEnum.SCENE_ANIMATION_FUSION, ContextEnum.SCENE_ANIMATION_GACHA, ContextEnum.SCENE_ANIMATION_NEW_MONSTER, ContextEnum.SCENE_ANIMATION_REBIRTH, ContextEnum.SCENE_ANIMATION_STRENGTHEN, ContextEnum.SCENE_MONSTER_ITEM_SELECT_MONSTER, ContextEnum.SCENE_COLLECTION_SCREEN_DETAIL, ContextEnum.SCENE_ANIMATION_RENTAL, ContextEnum.SCENE_GUILD_SCORE_BATTLE_RESULT
            , ContextEnum.SCENE_ANIMATION_AWAKE
        };

        void Awake () {
        MainThread = System.Threading.Thread.CurrentThread.ManagedThreadId;

		IsInSwitchSceneProcess = false;

            // Handle exception
            HandleException();

            Input.multiTouchEnabled = false;

            // Init data
            StartCoroutine(GetCacheSceneName());

            // Set context enum
            if (CurrentState == null) {
                SwitchState(ContextEnum.SCENE_MYPAGE);
            }
            if (SettingHelper.IsFirstTime()) {
                SettingHelper.PassFirstTime();
            }

            mainThreshold = CalculationThreshold();
        }

    void Start() {
        RunUtil.RunAfter(this, 1f, () => {
            PowerManager.Instance.Setup();
        });
    }

    public static int MainThread {
        get;
        private set;
    }

    public bool IsInStateTransition {
        get {
            return _isInStateTransition;
        }
        set {
            _isInStateTransition = value;
        }
    }

    public bool IsInSwitchProcess {
        get {
            return _isInSwitchProcess;
        }
        set {
            _isInSwitchProcess = value;
        }
    }

    public string MaintenancePageMessage { get; set; }
    public bool NeedSysnByTimeChanged {
        get {
            return _needSysnByTimeChanged;
        }
    }

    public void OnApplicationPause(bool b)
    {
        Logger.Log ("OnApplicationPause " + b);
        if (b) {
            _pauseTime = TimeHelper.CurrentTimeStamp();
			if(!RealSceneDefine.MY_PAGE.Equals(LoadedLevelName())){
				Logger.Log ("OnApplicationPause return");
				return;
			}
            
            string userCode = SF.Get<UserAccountService>().GetUserCode();
            LocalPushHelper.CancelAllPush();
            if (string.IsNullOrEmpty(userCode)) {
                return;
            }

            _pauseDate = TimeHelper.GetJPToday();
            if (Application.loadedLevelName.Equals(RealSceneDefine.MY_PAGE))
            {
                var userOption = SF.Get<UserOptionService>().GetUserOption();
                bool isAlertEvent = userOption.IsAlertEvent;

                if (userOption.IsAlertFullStamina)
                {
                    long time = new UpdateStaminaBL().TimeToPushFullStamina();
                    if (time > 0)
                    {
                        LocalPushHelper.CreateLocalpush(GameDefine.PUSH_MESSAGE_FULL_STAMINA, time, GameDefine.PUSH_MESSAGE_FULL_STAMINA_ID);
                    }
                }

                int idPush = GameDefine.PUSH_MESSAGE_EVENT_INIT_ID;
                AreaService serviceArea = SF.Get<AreaService>();
                var listPushEvent = serviceArea.GetListPushEvent();
                List<AppData.UserArea> lstPushEventArea = listPushEvent.Keys.ToList();
                List<long> lstPushEventAreaValue = listPushEvent.Values.ToList();

                for (int i = 0; i < lstPushEventArea.Count; i++) {
                    AppData.UserArea userArea = lstPushEventArea[i];
                    if (userArea.IsLocalPush) {
                        LocalPushHelper.CreateLocalpush(userArea.AreaName + GameDefine.PUSH_MESSAGE_BOOK_EVENT, lstPushEventAreaValue[i], idPush);
                        idPush++;
                    }
                }

                Logger.Log("isAlertEvent " + isAlertEvent);
                if (isAlertEvent)
                {
                    var listGuerilla = serviceArea.GetListPushGuerilla().Values.ToList();
                    var listGuerillaMas = serviceArea.GetListPushGuerilla().Keys.ToList();
                    Logger.Log("isAlertEvent c " + listGuerillaMas.Count);
                    for (int j = 0; j < listGuerillaMas.Count; j++)
                    {
                        AppData.MasterGuerrillaQuest masGuerilla = listGuerillaMas[j];
                        long timeGuerilla = listGuerilla[j];
                        if (masGuerilla.MasterArea != null)
                        {
                            string nameArea = masGuerilla.MasterArea.Title;
                            LocalPushHelper.CreateLocalpush(nameArea + GameDefine.PUSH_MESSAGE_START_GUERILA_EVENT, timeGuerilla, idPush);
                            idPush++;
                        }
                    }
                }

                if (userOption.IsAlertArenaStart) {
                    long timeArenaStart = -1;
                    var listTime = new List<long>();
                    var arenaService = SF.Get<ArenaService>();

                    var currentSeason = arenaService.GetCurrentSeason();
                    if (currentSeason != null)
                    {
                        listTime.AddRange(SF.Get<ArenaService>().GetListPushArena(currentSeason.Id));
                    }

                    var currentTime = TimeHelper.CurrentTimeStamp();
                    var nextSeason = CRUDFactory.GetCRUDByModel<AppData.MasterArenaSeason>().GetListAll().Where(s => s.StartDate > currentTime).OrderBy(s => s.StartDate).FirstOrDefault();
                    Logger.Log("arena nextSeason null: " + (nextSeason == null));
                    if (nextSeason != null)
                    {
                        listTime.AddRange(SF.Get<ArenaService>().GetListPushArena(nextSeason.Id));
                    }

                    foreach (var timeTemp in listTime)
                    {
                        Logger.Log("arena time: " + timeTemp);
                        var timeDuration = (timeTemp - TimeHelper.CurrentTimeStamp()) / 1000;
                        if (timeDuration > 0)
                        {
                            LocalPushHelper.CreateLocalpush(GameDefine.PUSH_MESSAGE_ARENA_START, timeDuration, idPush);
                            idPush++;
                        }
                    }
                }

                int countPushId = idPush - GameDefine.PUSH_MESSAGE_EVENT_INIT_ID;
                PlayerPrefs.SetInt(GameDefine.PUSH_MESSAGE_EVENT_COUNT, countPushId);

    			var timeComebackStamp = (TimeHelper.BeginDayTimeStamp() + 8 * TimeHelper.MILISECOND_IN_HOUR + AppData.GameSetting.numberDaysNotLoginToBecomeComebackUser ()* TimeHelper.MILISECOND_IN_DAY);
    			var timeComeback = ((timeComebackStamp - TimeHelper.CurrentTimeStamp()) / 1000);
    			LocalPushHelper.CreateLocalpush (AppData.GameSetting.Text_local_push_comeback_user (), timeComeback, GameDefine.PUSH_MESSAGE_COMEBACK_ID);
        		Debug.Log("sss "+ timeComeback);


            }
        }
		else {
            TimeHelper.UpdateAyncNtpTime();
            LocalPushHelper.CancelAllPush();

#if NON_IAE || NON_IAN 
#else
            SecurityVerifyService.VerifyDatabase();
#endif
            if (CheckMinimizeTimemout()){
                _pauseDate = null;
                SwitchRealScene(RealSceneDefine.RESET_GAME, ContextEnum.NONE);
            }
        }
	}
	private bool CheckMinimizeTimemout(){
		long timestamp = TimeHelper.CurrentTimeStamp ();
		long timePass = (timestamp - _pauseTime) / TimeHelper.MILISECOND_IN_MINUTE;
		Logger.Log ("CheckMinimizeTimemout " + AppData.GameSetting.GameTimeout() + ": " + timestamp + " - " + _pauseTime + " = " + timePass);
		if (AppData.GameSetting.GameTimeout() > 0 && timePass > AppData.GameSetting.GameTimeout ()) {
			return true;
		}
		return false;

	}
    private void HandleException() {
        Application.logMessageReceived += this.ShowException;
    }

    private void ShowException(string condition, string stackTrace, LogType type)
    {
		if (type == LogType.Exception)
		{
            try {
                #if NON_IAN
                #else
                string log = string.Format("{0}: {1}\n{2}", type, condition, stackTrace);
                GoogleAnalyticHelper.getInstance().LogExceptionMainThread(log);
                #endif
            }catch (Exception e) {
                Logger.Log(e.Message);
            }
		}
    }

    private IEnumerator PreLoad () {
        yield return null;
        TextureManager.Instance.LoadBackgroundImage(ContextBackgroundType.IMG_HOME, null, true);
        yield return new WaitForSeconds(0.5f);
        TextureManager.Instance.LoadBackgroundImage(ContextBackgroundType.IMG_GACHA, null, true);
    }

    private IEnumerator GetCacheSceneName () {
        foreach (ContextEnum item in Enum.GetValues(typeof(ContextEnum))) {
            _dictCacheContextEnumToName.Add(item, GetPrefabNameNoCache(item));
            _dictCacheContextNameToEnum.Add(GetPrefabNameNoCache(item), item);
        }
        yield return null;
    }

    public static SceneManager Instance {
        get { return (SceneManager)mInstance; }
        set { mInstance = value; }
    }

	public void SwitchRealScene(string sceneName, ContextEnum contextEnum = ContextEnum.NONE, params object[] args){
		if (m_isLoadRealScene) {
			return;
		}
        if (AppData.GameSetting.DeltaTimeLimit() > 0 && _timeChangeDelta > (AppData.GameSetting.DeltaTimeLimit() * TimeHelper.MILISECOND_IN_MINUTE)) {
            return;
        }
        if (_isShowingDialogMaintenance) {
            return;
        }
        NativeHelper.CloseNativeWebview();
		IsInSwitchSceneProcess = true;
		Logger.Log("SwitchRealScene " + sceneName);

        if (Application.loadedLevelName.Equals(RealSceneDefine.MY_PAGE,StringComparison.OrdinalIgnoreCase)) {
			Loom.Current.StopAllCoroutines();
		}
		_diaglogs.Clear ();
		if (RealSceneDefine.START_GAME.Equals (Application.loadedLevelName) || RealSceneDefine.RESET_GAME.Equals (sceneName)) {
			LoadScene (sceneName);
		}else{
			_loadSceneName = sceneName;
			_realSceneParams = args;
			_loadSceneContext = contextEnum;
			LoadScene(RealSceneDefine.LOADING);
		}
	}

    public void InitRealScene() {
        if (PushSceneContext != ContextEnum.NONE && Application.loadedLevelName.Equals(RealSceneDefine.MY_PAGE)) {
            SwitchState(PushSceneContext, PushParams);
            PushSceneContext = ContextEnum.NONE;
        }else if (_loadSceneContext != ContextEnum.NONE) {
            SwitchState(_loadSceneContext, _realSceneParams);
        } else {
            var realScene = FindObjectOfType<BaseRealScene>();
            if (realScene != null) {
                realScene.PassParams(_realSceneParams);
            }
        }
        _loadSceneContext = ContextEnum.NONE;
        _realSceneParams = null;
    }

    public void LoadNewScene() {
		if (m_isLoadRealScene) {
			return;
		}
        _dictCacheScene.Clear();
        _dictCommonModules.Clear();
        _saveStates.Clear ();
        CurrentState = null;
        LoadScene (_loadSceneName);
    }

    private void LoadScene(string sceneName) {
        if (_loadSceneContext == ContextEnum.NONE) {
            _loadSceneContext = ContextEnum.SCENE_MYPAGE;
        }
        UILoading.Hide();
        StartCoroutine(LoadSceneCoroutine(sceneName));
    }

    private bool m_isLoadRealScene = false;
    private IEnumerator LoadSceneCoroutine(string sceneName) {
        m_isLoadRealScene = true;
        yield return null;
		if (string.IsNullOrEmpty (sceneName)) {
			yield return Application.LoadLevelAsync(RealSceneDefine.TITLE);
		} else {
			yield return Application.LoadLevelAsync(sceneName);
		}

        RootSceneContext rootContext = FindObjectOfType<RootSceneContext>();

        m_isLoadRealScene = false;
    }

    public void SwitchStateWithContextName(ContextEnum context, params object[] args) {
        if (context != ContextEnum.NONE) {
            SwitchState(context, args);
        }
    }

    public void SwitchState(ContextEnum contextEnum, params object[] args) {
		if (m_isLoadRealScene) {
			return;
		}
        if (IsInSwitchProcess) {
            Debug.LogError("In Switch Process");
            return;
        }
        if (contextEnum == ContextEnum.NONE) {
            Logger.Log("Context is NONE!");
            return;
        }
        if (OnSwitchStateAction != null) {
            Logger.Log("In switch state action");
            OnSwitchStateAction(contextEnum, argsForSwitchState);
            return;
        }
        if (contextEnum == ContextEnum.SCENE_BATTLE) {
            SkipShowSystemDialog = true;
            sceneBeforeBattleContextEnum = GetLastContextEnum();
        } else {
            sceneBeforeBattleContextEnum = ContextEnum.NONE;
        }
        _sceneRefInRuntime.Clear();
        DoSwitchState (contextEnum, args);
    }

    public void SwitchStateCallBack(params object[] args)
    {
        argsForSwitchState = args;
    }

    public void ClearSwitchStateCallback()
    {
        argsForSwitchState = null;
    }

    public void ForSwitchState(ContextEnum contextEnum, params object[] args) {
        StartCoroutine(DelaySwitchState(contextEnum, args));
    }

    private IEnumerator DelaySwitchState(ContextEnum contextEnum, params object[] args) {
        while (CurrentState.Context.Status == BaseContext.ContextStatus.HIDE_TRANSITION ||
            CurrentState.Context.Status == BaseContext.ContextStatus.SHOW_TRANSITION) {
            yield return null;
        }
        SwitchState(contextEnum, args);
    }

    private void DoSwitchState (ContextEnum contextEnum, object[] args) {
        try {
            // turn on/off music for gacha
            CheckOffGachaBGMusic(contextEnum);
            // turn on/off camera for background
            if (contextEnum == ContextEnum.SCENE_ANIMATION_GACHA) {
                OnTurnCameraBackground(true);
            }
            CheckShowTipBattle(contextEnum, args);
            CheckTurnOffCameraBg(contextEnum);
            NextState = contextEnum;
            if (CurrentState != null && CurrentState.ContextEnum == contextEnum) {
                Logger.Log("Current State");
                return;
            }
            if (_isInStateTransition) {
                Logger.Log("In transition");
                return;
            }
            if (RealSceneDefine.MY_PAGE.Equals(LoadedLevelName()) && HeaderViewModel != null && HeaderViewModel.gameObject != null) {
                HeaderViewModel.BlockScreen = true;
            }
            _isInStateTransition = true;

            StartCoroutine(InternalSwitchState(contextEnum, false, args));
        } catch (UnityException e) {
            throw e;
        }
        try {
            // send analytic log GA
            string currentScreenName = contextEnum.ToString();
            if (!RealSceneDefine.MY_PAGE.Equals(LoadedLevelName())) {
                currentScreenName = LoadedLevelName().ToUpper();
            }

            if (GoogleAnalyticHelper.getInstance() != null) {
                ThreadUtil.ForceRunMainThread(()=>{
                    GoogleAnalyticHelper.getInstance().LogScreen(currentScreenName);
                });
            }
            LANBETOLog.LogScreen(currentScreenName, _previousScreenName);
            _previousScreenName = currentScreenName;
        } catch (Exception e) {
            Logger.Log(e.Message);
        }
    }

    public ContextEnum GetLastContextEnum() {
        if (_saveStates.Count > 0) {
            return _saveStates[_saveStates.Count - 1].ContextEnum;
        }
        return ContextEnum.NONE;
    }

    private void DoSwitchStateWithConnect (ContextEnum contextEnum, object[] args) {
        NextState = contextEnum;
        if (CurrentState != null && CurrentState.ContextEnum == contextEnum) {
            Logger.Log("Current State");
            return;
        }
        if (_isInStateTransition) {
            Logger.Log("In transition");
            return;
        }
        if (RealSceneDefine.MY_PAGE.Equals (LoadedLevelName ()) && HeaderViewModel != null && HeaderViewModel.gameObject != null) {
            HeaderViewModel.BlockScreen = true;
        }
        _isInStateTransition = true;
        StartCoroutine(InternalSwitchStateWithConnect(contextEnum, false, args));
    }

    private List<ContextEnum> _sceneRefInRuntime = new List<ContextEnum>();

    public void SwitchStateWithRef(ContextEnum contextEnum, params object[] args) {
		if (m_isLoadRealScene) {
			return;
		}
        _sceneRefInRuntime.Add(CurrentState.ContextEnum);
        DoSwitchState(contextEnum, args);
    }

    public void SwitchBackState(params object[] args) {
		if (m_isLoadRealScene) {
			return;
		}
        SceneState state = GetLastState();
        System.Array.Resize(ref args, args.Length + 1);
        args[args.Length - 1] = SceneInternalEnum.BACK_SCENE;

        if (state == null || (CurrentState.ContextEnum == state.ContextEnum)) {
            SwitchState(ContextEnum.SCENE_MYPAGE);
        } else {
            DoSwitchState (state.ContextEnum, args);
        }
    }

    public void SwitchStateWithoutHistory(ContextEnum contextEnum, params object[] args) {
		if (m_isLoadRealScene) {
			return;
		}
        System.Array.Resize(ref args, args.Length + 1);
        args[args.Length - 1] = SceneInternalEnum.WITHOUT_HISTORY;
        DoSwitchState (contextEnum, args);
    }

    public void SwitchStateWithConnect(ContextEnum contextEnum, params object[] args) {
		if (m_isLoadRealScene) {
			return;
		}
        _sceneRefInRuntime.Add(CurrentState.ContextEnum);
        DoSwitchStateWithConnect(contextEnum, args);
    }

    public void TransitionCompleted() {
        _isInStateTransition = false;
        if (_isDelayCameraOff) {
            _isDelayCameraOff = false;
            OnTurnCameraBackground(false);
        }
    }

    private IEnumerator InternalSwitchState(ContextEnum contextEnum, bool loadOnly, params object[] args) {
        if (string.Compare(GameDefine.SCENE_MY_PAGE, Application.loadedLevelName, StringComparison.OrdinalIgnoreCase) == 0) {
            _diaglogs.Clear();
            HideDialog();

            SceneInternalEnum paramInternal = SceneInternalEnum.NONE;
            string sceneLocalState = string.Empty;
            if (contextEnum == ContextEnum.SCENE_BATTLE) {
                yield return new WaitForSeconds(GameDefine.TRANSITION_TIME);
            }

			yield return StartCoroutine(SyncRental());
			if (UserDataSyncService.IsInSynchronousProcess)
			{
				yield break;
			}

            if (!UserDataSyncService.IsAcceptContinue()) {
                var waitForSyncData = true;
                Action onSyncCompleted = () =>
                {
                    HideLoading();
                    waitForSyncData = false;
                };
                Action<int, Action> onSyncError = (int error, Action callback) =>
                {
                    HideLoading();
                    Instance.ShowApiError(error, (object[] prms) => {
                        callback();
                        ShowLoading();
                    });
                };
                ShowLoading();
                StartCoroutine(UserDataSyncService.InvokeIfNeededSynchronous(onSyncCompleted, onSyncError));
                while (waitForSyncData)
                {
                    yield return null;
                }
            }

            if (!loadOnly && CurrentState != null && CurrentState.Context != null) {
                SceneContext oldContext = CurrentState.Context.GetComponent<SceneContext>();
                sceneLocalState = oldContext.LocalState;
                oldContext.Hide();
                HideDialog();

                while (oldContext != null && oldContext.Status != BaseContext.ContextStatus.HIDE) {
                    yield return null;
                }

                if (oldContext != null && !oldContext.IsCache) {
                    if (_dictCacheScene.ContainsKey(oldContext.CurrentContextEnum)) {
                        _dictCacheScene.Remove(oldContext.CurrentContextEnum);
                    }

                    oldContext.DestroyScene();
                }
            }
            
            SceneState stateNew = null;
            GameObject objNew;
            if (!GetCache(contextEnum, out objNew)) {
                ResourceRequest request = Resources.LoadAsync(GetPrefabScenePath(contextEnum));
                yield return request;
                GameObject prefab = request.asset as GameObject;
                yield return null;
                if (prefab != null) {
                    // Add canvasgroup
                    CanvasGroup cvrgroup = prefab.GetComponent<CanvasGroup>();
                    if (cvrgroup == null) {
                        cvrgroup = prefab.AddComponent<CanvasGroup>();
                    }
                    cvrgroup.alpha = 0;

                    if (prefab != null) {
                        prefab.transform.localScale = RootContext.transform.localScale;
                        objNew = Instantiate(prefab) as GameObject;
                        objNew.GetComponent<BaseContext>().SetParentAndReset(RootContext);
                        objNew.transform.localPosition = new Vector3(BaseContext.MOVE_DISTANCE,
                            objNew.transform.localPosition.y, objNew.transform.localPosition.z);

                    }
                } else {
                    Logger.Log(string.Format("Prefab: [{0} not found!]", GetPrefabScenePath(contextEnum)));
                }
            }
            objNew.SetActiveIfNot(true);

            if (args != null && args.Length > 0) {
                var objInternal = args[args.Length - 1];
                if (objInternal is SceneInternalEnum) {
                    paramInternal = (SceneInternalEnum)objInternal;
                    Array.Resize(ref args, args.Length - 1);
                }
            }

            if (objNew != null) {
                objNew.SetActive(true);
                SceneContext scene = objNew.GetComponent<SceneContext>();
                HideModules(scene.HideModules());

                if (loadOnly) {
                    scene.PassParams(args);
                    HideDialog();
                    ShowModules(scene.HideModules());
                    scene.Show();
                } else {
                    stateNew = new SceneState(scene, contextEnum, objNew.transform.position);
                    if (stateNew != null) {
#if VERBOSE
                        Debug.Log ("Ref in runtime " + _sceneRefInRuntime.Count);
#endif
                        string newStateLocalState = SaveNewState(stateNew, paramInternal, sceneLocalState);

                        if (scene.IsClearOldContext) {
                            ClearCache();
                        }
						objNew.SetActive(true);
						if(scene.Status != BaseContext.ContextStatus.ZOOM_IN){
							RectTransform rect = scene.GetComponent<RectTransform>();
							rect.localPosition = Vector3.zero;
						}
                        scene.LocalState = newStateLocalState;
                        if (paramInternal != SceneInternalEnum.BACK_SCENE || (paramInternal == SceneInternalEnum.BACK_SCENE && args != null && args.Length > 0)) {

                            scene.PassParams(args);
                        }
                        HideDialog();
                        ShowModules(scene.HideModules());
                        scene.Show();
#if VERBOSE
                    Debug.Log ("Ref in runtime after switch" + _sceneRefInRuntime.Count);
#endif
                    } else {
                        Logger.Log("New State Error");
                    }
                }
            } else {
                Logger.Log(string.Format("SceneContext [{0}] not found", contextEnum));
            }
        } else {
            _isInStateTransition = false;
        }
    }

	private IEnumerator SyncRental()
	{
		if(RentalDataServer.isRentalTransaction)
		{
            ShowLoading();
			Logger.Log("RentalDataServer Start");

			yield return StartCoroutine(RentalDataServer.Sync(()=>{
				Logger.Log("RentalDataServer Done");
                HideLoading();
                RentalDataServer.retry = false;
			},(resume, error)=>{
                HideLoading();
                ShowApiError((int)error, (prms) =>
                {
                    resume();
                    ShowLoading();
                });
			}));
			Logger.Log("RentalDataServer End");
		}
	}

    private IEnumerator InternalSwitchStateWithConnect(ContextEnum contextEnum, bool loadOnly, params object[] args) {
        if (string.Compare(GameDefine.SCENE_MY_PAGE, Application.loadedLevelName, StringComparison.OrdinalIgnoreCase) != 0) {
            _isInStateTransition = false;
            yield break;
        }

        SceneInternalEnum paramInternal = SceneInternalEnum.NONE;
        string sceneLocalState = string.Empty;

        yield return StartCoroutine(SyncRental());
        if (UserDataSyncService.IsInSynchronousProcess) {
            yield break;
        }

        if (!UserDataSyncService.IsAcceptContinue()) {
            var waitForSyncData = true;
            Action onSyncCompleted = () => {
                HideLoading();
                waitForSyncData = false;
            };
            Action<int, Action> onSyncError = (int errorCode, Action callback) => {
                HideLoading();
                Instance.ShowApiError(errorCode, (object[] prms) => {
                    callback();
                    ShowLoading();
                });
            };
            ShowLoading();
            StartCoroutine(UserDataSyncService.InvokeIfNeededSynchronous(onSyncCompleted, onSyncError));
            while (waitForSyncData) {
                yield return null;
            }
        }

        // Zoom out of the old scene
        if (!loadOnly && CurrentState != null && CurrentState.Context != null) {
            SceneContext previousContext = CurrentState.Context.GetComponent<SceneContext>();
            sceneLocalState = previousContext.LocalState;
            previousContext.ZoomIn();

            while (previousContext != null && previousContext.Status != BaseContext.ContextStatus.HIDE) {
                yield return null;
            }

            if (previousContext != null && !previousContext.IsCache) {
                _dictCacheScene.Remove(previousContext.CurrentContextEnum);
                previousContext.DestroyScene();
            }
        }
        MyPageRealScene.ActiveScreenClicker(true);

        GameObject sceneObject;
        if (!GetCache(contextEnum, out sceneObject)) {
            ResourceRequest request = Resources.LoadAsync(GetPrefabScenePath(contextEnum));
            yield return request;
            GameObject prefab = request.asset as GameObject;
            yield return null;
            if (prefab != null) {
                CanvasGroup canvasGroup = prefab.GetComponent<CanvasGroup>();
                if (canvasGroup == null) {
                    canvasGroup = prefab.AddComponent<CanvasGroup>();
                }
                canvasGroup.alpha = 0;

                prefab.transform.localScale = RootContext.transform.localScale;
                sceneObject = Instantiate(prefab) as GameObject;
                sceneObject.GetComponent<BaseContext>().SetParentAndReset(RootContext);
                Vector3 position = sceneObject.transform.localPosition;
                sceneObject.transform.localPosition = new Vector3(BaseContext.MOVE_DISTANCE, position.y, position.z);
            } else {
                Logger.Log(string.Format("Prefab: [{0} not found!]", GetPrefabScenePath(contextEnum)));
            }
        }
        sceneObject.SetActiveIfNot(true);

        if (args != null && args.Length > 0 && args[args.Length - 1] is SceneInternalEnum) {
            paramInternal = (SceneInternalEnum)args[args.Length - 1];
            Array.Resize(ref args, args.Length - 1);
        }

        if (sceneObject == null) {
            Logger.Log(string.Format("SceneContext [{0}] not found", contextEnum));
            yield break;
        }

        sceneObject.SetActive(true);
        SceneContext newScene = sceneObject.GetComponent<SceneContext>();
        HideModules(newScene.HideModules());

        if (loadOnly) {
            newScene.PassParams(args);
            ShowModules(newScene.HideModules());
            newScene.Show();
            yield break;
        }

        SceneState newState = new SceneState(newScene, contextEnum, sceneObject.transform.position);
        string newLocalState = SaveNewState(newState, paramInternal, sceneLocalState);
        if (newScene.IsClearOldContext) {
            ClearCache();
        }
        newScene.gameObject.SetActive(true);
        newScene.GetComponent<RectTransform>().localPosition = Vector3.zero;
        newScene.LocalState = newLocalState;
        if (paramInternal != SceneInternalEnum.BACK_SCENE || (args != null && args.Length > 0)) {
            newScene.PassParams(args);
        }
        ShowModules(newScene.HideModules());
        newScene.Show();
    }

    public string GetPrefabScenePath(ContextEnum contextEnum) {
        return string.Format(GameDefine.PREFAB_PATH, GetPrefabName(contextEnum));
    }

    public string GetPrefabDialogPath(ContextEnum contextEnum) {
        return string.Format(GameDefine.DIALOG_PATH, GetPrefabName(contextEnum));
    }
    public SceneState GetLastState() {
        if (_saveStates.Count > 0) {
            return _saveStates[_saveStates.Count - 1];
        }
        return null;
    }

    public ContextEnum NextState {
        get { return _nextState; }
        set { _nextState = value; }
    }

    public void ClearHistory () {
        _saveStates.Clear();
    }

    public void RemoveContextFromHistory(ContextEnum contextEnum) {
        int i = 0;
        while (_saveStates.Count > 0 && i < _saveStates.Count) {
            SceneState state = _saveStates[i];
            if (state.ContextEnum == contextEnum) {
                _saveStates.Remove(state);
            } else {
                i++;
            }
        }
    }

    public void ClearHistoryToState (ContextEnum contextEnum) {
        SceneState state = _saveStates.Where(o => o.ContextEnum == contextEnum).LastOrDefault();
        if (state != null) {
            SceneState last = GetLastState();
            while (last != null) {
                if (last.ContextEnum != contextEnum) {
                    _saveStates.RemoveAt(_saveStates.Count - 1);
                    last = GetLastState();
                } else {
                    _saveStates.RemoveAt(_saveStates.Count - 1);
                    break;
                }
            }
        }
    }

    public string SaveNewState(SceneState state, SceneInternalEnum paramInternal, string oldLocalState) {
        // Save old state
        if (CurrentState != null) {
            CurrentState.LocalState = oldLocalState;
        }

        // Save new state
        if (state != null) {
            SceneState lastState = GetLastState();
            if (paramInternal == SceneInternalEnum.BACK_SCENE || paramInternal == SceneInternalEnum.WITHOUT_HISTORY) {
                CurrentState = state;

                string localState = string.Empty;
                if (lastState != null) {
                    _saveStates.Remove(lastState);
                    localState = lastState.LocalState;
                }
                return localState;
            } else {
                // Fix back scene if back enough 2 step
                if (lastState != null && lastState.ContextEnum == state.ContextEnum && _saveStates.Count >= 2) {
                    SceneState scenePresent = _saveStates[_saveStates.Count - 2];
                    if (scenePresent.ContextEnum == CurrentState.ContextEnum) {
                        CurrentState = state;
                        _saveStates.Remove(lastState);
                        return lastState.LocalState;
                    }
                }

                // Set max step
                if (_saveStates.Count >= GameDefine.MAX_HISTORY_STEP) {
                    _saveStates.RemoveAt(0);
                }
                // Destroy element before call back
                if (CurrentState != null && !ContextNotSaves.Contains(CurrentState.ContextEnum)) {
                    SceneState lastOccurOldState = _saveStates.Where(o => o.ContextEnum == CurrentState.ContextEnum).LastOrDefault();
                    if (lastOccurOldState != null) {
                        while (_saveStates.Count > 0) {
                            if (lastOccurOldState.Equals(_saveStates[0])) {
                                _saveStates.RemoveAt(0);
                                break;
                            } else {
                                _saveStates.RemoveAt(0);
                            }
                        }
                    }
                    if (CurrentState.Context.IsAddHistory) {
                        _saveStates.Add(CurrentState);
                    }
                }
                CurrentState = state;
            }
        }
        return string.Empty;
    }

    public void ReceiveMemoryWarning(string message) {
    }

	public int _gameSettingVersion = 0;

	public void JVL(string message) {
		Logger.Log ("JVL (string message)");
		HasDeviceTimeChanged (message);
	}

	public void HasDeviceTimeChanged(string message) {
		Logger.Log ("HasDeviceTimeChanged");
        TimeHelper.Status = TimeStatus.None;
        TimeHelper.UpdateAyncNtpTime(done=>{
            StartCoroutine(GetServerTime(true));
        });
    }

	private bool _isShowChangeDeviceDialog = false;
    private bool _isMaintentScene = false;

    // Server push section
    public void ReceiveRemotePushDeviceToken(string devicetoken) {
        ServerPushHelper.SavePushToken(devicetoken);
        StartCoroutine(SendPushDeviceToken(devicetoken));

    }
    public IEnumerator SendPushDeviceToken(string devicetoken) {
        int retryCount = 0;
        bool waite = true;
        bool didSend = false;
        do {
            waite = true;
            retryCount++;
            Logger.Log("SendPushDeviceToken: " + retryCount);
            APIAddToken api = new APIAddToken();
            api.Body = ParameterHelper.AddTokenParams(devicetoken);
            api.OnComplete = delegate(bool data) {
                Logger.Log("APIAddToken OK " + data);
                didSend = data;
                if (didSend) {
                    ServerPushHelper.SetDidSendToken(true);
                }
                waite = false;
            };
            api.OnErrorGUI = delegate(APIBase<bool> apiRef, string s) {
				waite = false;
                Logger.Log("APIAddToken NOK: " + s);
			};
            api.Request();
            while (waite) {
                yield return null;
            }
            if (retryCount < 3 && (!didSend)) {
                yield return new WaitForSeconds(2f);
            } else {
                break;
            }
        } while (retryCount < 3);

    }

    public List<string> listServerPushMessage = new List<string>();

    public void ReceiveServerPushFromNative(string pushMessage) {
        Logger.Log ("message push: " + pushMessage);
        if (listServerPushMessage.Count == 0) {
            Instance.ShowDialogPushWithoutHandle(ContextEnum.DIALOG_PUSH_LOCAL_NOTI, null, pushMessage);
        }
        listServerPushMessage.Add(pushMessage);
    }

    public void FinalShowServerPushNotiDialog() {
        if (listServerPushMessage.Count > 0) {
            listServerPushMessage.RemoveAt(0);
        }
        if (listServerPushMessage.Count > 0) {
            Instance.ShowDialogPushWithoutHandle(ContextEnum.DIALOG_PUSH_LOCAL_NOTI, null, listServerPushMessage[0]);
        }
    }

    public void DidReceiveRemotePush(string data) {
        Logger.Log ("DidReceiveRemotePush -> " + data);
        var jsonData = Json.Deserialize (data) as Dictionary<string, object>;
        string actionLink = jsonData ["action_link"] as string;
        PushParams = jsonData ["extra_param"] as string;

        OpenScene actionLinkEnum = (OpenScene)System.Enum.Parse (typeof(OpenScene), actionLink);
        switch (actionLinkEnum) {
        case OpenScene.GACHA:
            PushSceneContext = ContextEnum.SCENE_GACHA;
            break;
        case OpenScene.NEWS:
            PushSceneContext = ContextEnum.SCENE_NEWS;
            break;
        }
        Logger.Log ("Push data: " + actionLink + " -> " + PushParams);

        if (Application.loadedLevelName.Equals (RealSceneDefine.MY_PAGE) && PushSceneContext != ContextEnum.NONE) {
            Logger.Log ("DidReceiveRemotePush - switch scene");
            SwitchState (PushSceneContext, PushParams);
        }
    }

    public void DidReceiveLocalPush(string data) {
        Logger.Log ("DidReceiveRemotePush -> " + data);
    }

    public void SendPushTypeToServer(string notificationId) {
        if (notificationId != null) {
            sendPushToServer = notificationId;
        }
    }

    public void DidScanQRCodeOuput(string qrcodeVal) {
        MultiManager._Instance.ReceiveQRCallback(qrcodeVal);
    }

    public void DidReceiveCampaignCode(string urlCampaign) {
        if (urlCampaign == null) {
            return;
        }
        // check serialCodeInfo
        SerialCodeService.SerialCodeResultInfo serialCodeResultInfo = new SerialCodeService.SerialCodeResultInfo(urlCampaign);

        if (Application.loadedLevelName != RealSceneDefine.MY_PAGE) {
            cachedSerialCodeResultInfo = serialCodeResultInfo;
            return;
        }

        this.SerialCodeResult(serialCodeResultInfo);
    }



    public void DidReceiveOpenScene(string param)
    {
        Logger.Log ("DidReceiveOpenScene: " + param);
        var parts = param.Split('&');
        var sceneName = param;
        if (parts.Any()) {
            sceneName = parts [0];
        }
        HeaderViewModel.OnHandleLink (sceneName);       
    }

    private string sceneNameOpenSceneFromSchema;
    private string paramOpenSceneFromSchema;
    public void OpenSceneFromSchema(string schema) {
        String schemaPrefix = "monsterdrive://";
        if (!string.IsNullOrEmpty(schema) && schema.ToLower().StartsWith(schemaPrefix)) {
            if (CurrentState != null && CurrentState.ContextEnum == ContextEnum.SCENE_BATTLE) {
                return;
            }
            // Parse schema link to scene param and param
            if (schema.Contains("&")) {
                string[] pairs = Regex.Split(schema, "&");
                foreach (string pair in pairs)
                {
                    if (pair.Contains("scenename="))
                    {
                        string[] keyValue = Regex.Split(pair, "=");
                        if (keyValue.Length > 0)
                        {
                            sceneNameOpenSceneFromSchema = keyValue[1];
                        }
                    } else if (pair.StartsWith("param=")) {
                        string[] keyValue = Regex.Split(pair, "=");
                        if (keyValue.Length > 0) {
                            paramOpenSceneFromSchema = keyValue[1];
                        }
                    }
                }
            }
            // example: monsterdrive:///scenename=SCENE_GACHA
            else if (schema.Contains("scenename=")) {
                string[] keyValue = Regex.Split(schema, "=");
                if (keyValue.Length > 0) {
                    sceneNameOpenSceneFromSchema = keyValue[1];
                }
            }

			// handle schema with param like openNews etc
			if (Application.loadedLevelName.Equals(RealSceneDefine.MY_PAGE)) {
                BannerController.OnHandleOpenScene(sceneNameOpenSceneFromSchema, paramOpenSceneFromSchema);
				sceneNameOpenSceneFromSchema = null;
				paramOpenSceneFromSchema = null;
			}
		}
	}

    public bool canSwitchSceneFromSchema() {
        if (!string.IsNullOrEmpty(sceneNameOpenSceneFromSchema))
        {
            if (!string.IsNullOrEmpty(paramOpenSceneFromSchema))
            {
                SwitchRealScene(RealSceneDefine.MY_PAGE, ContextEnum.SCENE_MYPAGE, "openAppFromBrowser", sceneNameOpenSceneFromSchema, paramOpenSceneFromSchema);
                paramOpenSceneFromSchema = null;
            }
            else
            {
                SwitchRealScene(RealSceneDefine.MY_PAGE, ContextEnum.SCENE_MYPAGE, "openAppFromBrowser", sceneNameOpenSceneFromSchema);
            }
            sceneNameOpenSceneFromSchema = null;
            return true;
        }
        return false;
    }

    private void SerialCodeResult(SerialCodeService.SerialCodeResultInfo serialCodeInfo) {
        if (serialCodeInfo.TypeSerial == CodeType.serialcode.ToString()) {
            switch (serialCodeInfo.ErrorCode) {
                case 200:
                    ShowMessageDialog(GameDefine.TITLE_COMPLETE_INPUT_CODE_CAMPAING, GameDefine.CONTENT_COMPLETE_INPUT_CODE_CAMPAING);
                    break;
                case 3003:
                    ShowMessageDialog(GameDefine.TITLE_USED_CODE_CAMPAING, string.Empty);
                    break;
                case 3005:
                    ShowMessageDialog(GameDefine.TITLE_USED_CODE_CAMPAING, string.Empty);
                    break;
                default:
                    ShowMessageDialog(GameDefine.TITLE_NOT_AVAILABLE_INPUT_CODE_CAMPAING, GameDefine.CONTENT_NOT_AVAILABLE_INPUT_CODE_CAMPAING);
                    break;
            }
        }

        if (serialCodeInfo.TypeSerial == CodeType.invitation.ToString()) {
            switch (serialCodeInfo.ErrorCode) {
                case 200:
                    ShowMessageDialog(GameDefine.OK_CODE, string.Empty);
                    break;
                case 6004:
                    ShowMessageDialog(GameDefine.DEVICE_ALREADY_RECEIVE_GIFT_CODE, string.Empty);
                    break;
                default:
                    ShowMessageDialog(GameDefine.FRIEND_USER_INVALID_CODE, string.Empty);
                    break;
            }
        }
    }

    private SerialCodeService.SerialCodeResultInfo cachedSerialCodeResultInfo = null;

    public void CheckCacheSerialCodeResultInfo() {
        if (cachedSerialCodeResultInfo != null) {
            this.SerialCodeResult(cachedSerialCodeResultInfo);
            cachedSerialCodeResultInfo = null;
        }
    }

    public void DidReceiveInviteJoinRoom(string urlInvite)
    {
        MultiManager._Instance.ReceiveQRCallback(urlInvite);
    }

    public void OnWebviewLoadFinished(string param) {
    }

    public IEnumerator GetServerTime(bool checkNewDay = false) {
        Logger.Log("Delta time " + AppData.GameSetting.DeltaTimeLimit());
        yield return null;
        if (!Application.isPlaying) {
            yield break;
        }
        while (AppData.GameSetting.DeltaTimeLimit() < 0 || string.IsNullOrEmpty(HeaderHelper.SessionId)) {
            TimeHelper.Status = TimeStatus.CheckDone;
            yield break;
        }
#if MODE_STUB
        while (!AppData.GameSetting.IsModeAPI()) {
            TimeHelper.Status = TimeStatus.CheckDone;
            yield break;
        }
#endif
        while (RealSceneDefine.RESET_GAME.Equals(Application.loadedLevelName)){
            Logger.Log("In ResetScene : wait");
            yield return null;
        }
        bool wait = true;
        do {
            APIGetServerTime apiGetTime = new APIGetServerTime();
            apiGetTime.OnComplete = delegate (string data) {
                Dictionary<string, object> dict = Json.Deserialize(data) as Dictionary<string, object>;
                Dictionary<string, object> bodyResult = JsonParser.GetDict(dict, "body");
                long time = JsonParser.GetLong(bodyResult, "time");

                Action checkTime =  () => {
                    _timeChangeDelta = System.Math.Abs(time - TimeHelper.CurrentTimeStamp());

                    if (_timeChangeDelta  > AppData.GameSetting.DeltaTimeLimit () * TimeHelper.MILISECOND_IN_MINUTE) {
                        TimeHelper.Status = TimeStatus.None;
                    } else {
                        Instance.HideDialog(ContextEnum.DIALOG_CHEAT_TIME);
                        TimeHelper.Status = TimeStatus.CheckDone;
                        TimeScale(true);
                        wait = false;
                    }
                };
                if (TimeHelper.Status != TimeStatus.NtpDone && TimeHelper.Status != TimeStatus.CheckDone) {
                    TimeHelper.UpdateAyncNtpTime(done => {
                        checkTime();
                    });
                } else {
                    checkTime();
                }
            };
            apiGetTime.OnErrorGUI = delegate (APIBase<string> apiRef, string s) {
                Logger.Log("Server's time Error: " + s);
                TimeHelper.Status = TimeStatus.None;
                wait = false;
            };
            apiGetTime.Request();
            while (wait && TimeHelper.Status != TimeStatus.CheckDone) {
                yield return null;
            }
            if (TimeHelper.Status != TimeStatus.CheckDone) {
                bool waitClose = true;
                Instance.ShowApiError(apiGetTime.StatusCode, delegate (object[] args) {
                    waitClose = false;
                });
                while (waitClose) {
                    yield return null;
                }
                yield return StartCoroutine(TimeHelper.UpdateNtpTime());
            }
        } while (TimeHelper.Status != TimeStatus.CheckDone);

        DateTime currentDate = TimeHelper.GetJPToday();
        if (checkNewDay) {
            if (_pauseDate != null && currentDate > (DateTime)_pauseDate && !CheckMinimizeTimemout()) {

                MypageViewModel.OnCheckShowNews ();
                _needSysnByTimeChanged = true;
                if (CanSwitchSysnScene ()) {
                    ShowDialogTimeChanged();
                }
            }
        }
    }

    public void TimeScale(bool run = true, float _timeScale = -1) {
        if (_timeScale > 0) {
            timeScale = _timeScale;
        }
        Time.timeScale = run ? timeScale : 0;
    }

    public void ForceDestroySceneContext(ContextEnum context) {
        GameObject objForForceDestroy;
        if (_dictCacheScene.ContainsKey(context) && _dictCacheScene[context] != null) {
            objForForceDestroy = _dictCacheScene[context];
            _dictCacheScene.Remove(context);
        } else {
            objForForceDestroy = CurrentState.Context.gameObject;
        }
        if (null != objForForceDestroy) {
            if (CurrentState.ContextEnum == context) {
                SceneContext sceneContext = CurrentState.Context.GetComponent<SceneContext>();
                if (sceneContext != null) {
                    sceneContext.ForceDestroyScene();
                }
            }
            DestroyImmediate(objForForceDestroy);
            Resources.UnloadUnusedAssets();
            SoundManager._Instance.UnMute();
        }
    }

    public void ClearGacha()
    {
        var listCacheScenceKey = _dictCacheScene.Keys.ToList();
        foreach (ContextEnum key in listCacheScenceKey)
        {
            if (_dictCacheScene[key] == null)
            {
                _dictCacheScene.Remove(key);
                continue;
            }
            {
                if (key != ContextEnum.SCENE_ANIMATION_GACHA &&
                key.ToString().ToLower().IndexOf(GameDefine.SCENE_CONTEXT_PREFIX) == 0 ||
                key.ToString().ToLower().IndexOf(GameDefine.DIALOG_CONTEXT_PREFIX) == 0)
                {
                    if (!_sceneRefInRuntime.Contains(key))
                    {
                        if (key == ContextEnum.SCENE_GACHA)
                        {
                            GameObject obj = _dictCacheScene[key];
                            LoadImageBG img = obj.GetComponentInChildren<LoadImageBG>();
                            if (img != null)
                            {
                                img.DestroyCache();
                            }
                            DestroyImmediate(obj);
                            obj = null;
                            Resources.UnloadUnusedAssets();
                        }
                    }
                }
            }
        }
    }

    public void ClearAniGacha()
    {
        var listCacheScenceKey = _dictCacheScene.Keys.ToList();
        foreach (ContextEnum key in listCacheScenceKey)
        {
            if (_dictCacheScene[key] == null)
            {
                _dictCacheScene.Remove(key);
                continue;
            }
            if (key != CurrentState.ContextEnum)
            {
                if (key.ToString().ToLower().IndexOf(GameDefine.SCENE_CONTEXT_PREFIX) == 0 ||
                key.ToString().ToLower().IndexOf(GameDefine.DIALOG_CONTEXT_PREFIX) == 0)
                {
                    if (!_sceneRefInRuntime.Contains(key))
                    {
                        if (key == ContextEnum.SCENE_ANIMATION_GACHA)
                        {
                            GameObject obj = _dictCacheScene[key];
                            DestroyImmediate(obj);
                            obj = null;
                            _dictCacheScene.Remove(key);
                            Resources.UnloadUnusedAssets();
                        }
                    }
                }
            }
        }
    }

    public void ClearNormalGacha()
    {
        var listCacheScenceKey = _dictCacheScene.Keys.ToList();
        foreach (ContextEnum key in listCacheScenceKey)
        {
            if (_dictCacheScene[key] == null)
            {
                _dictCacheScene.Remove(key);
                continue;
            }
            if (key != CurrentState.ContextEnum)
            {
                if (key.ToString().ToLower().IndexOf(GameDefine.SCENE_CONTEXT_PREFIX) == 0 ||
                key.ToString().ToLower().IndexOf(GameDefine.DIALOG_CONTEXT_PREFIX) == 0)
                {
                    if (!_sceneRefInRuntime.Contains(key))
                    {
                        if (key == ContextEnum.SCENE_ANIMATION_GACHA || key == ContextEnum.SCENE_ANIMATION_NEW_MONSTER)
                        {
                            GameObject obj = _dictCacheScene[key];
                            DestroyImmediate(obj);
                            obj = null;
                            _dictCacheScene.Remove(key);
                            Resources.UnloadUnusedAssets();
                        }
                    }
                }
            }
        }
    }

    public void SaveResourceUI()
    {
    }

    public void ClearResourceBattle()
    {
    }

    public void ClearCacheByContextEnum(ContextEnum key) {
        if (_dictCacheScene[key] == null) {
            _dictCacheScene.Remove(key);
            return;
        }
        if (key != CurrentState.ContextEnum) {
            if (key.ToString().ToLower().IndexOf(GameDefine.SCENE_CONTEXT_PREFIX) == 0 ||
                key.ToString().ToLower().IndexOf(GameDefine.DIALOG_CONTEXT_PREFIX) == 0) {
                if (!_sceneRefInRuntime.Contains(key)) {
                    GameObject obj = _dictCacheScene[key];
                    if (key == ContextEnum.SCENE_MYPAGE) {
                        MypageViewModel mypage = obj.GetComponent<MypageViewModel>();
                        if (mypage != null) {
                            if (mypage.UiTeamView != null) {
                                GameObject objTeam = mypage.UiTeamView.gameObject;
                                DestroyImmediate(objTeam);
                                objTeam = null;
                            }
                        }
                    }

                    if (key == ContextEnum.SCENE_GACHA) {
                        LoadImageBG img = obj.GetComponentInChildren<LoadImageBG>();
                        if (img != null) {
                            img.DestroyCache();
                        }
                    }

                    DestroyImmediate(obj);
                    _dictCacheScene.Remove(key);
                    obj = null;
                    if (CurrentState.ContextEnum == key) {
                        CurrentState = null;
                    }
                }
            }
        }
    }

    public void ClearCache(Action callBack = null) {
        ListDialogWithoutHandle.Clear();
        if (MyPageRealScene != null) {
            MyPageRealScene.FlyController.HideChatLog(true, true);
        }
        _dialogHandle = null;
        _saveStates.Clear();

        var listCacheScenceKey = _dictCacheScene.Keys.ToList();
        foreach (ContextEnum key in listCacheScenceKey) {
            if (_dictCacheScene[key] == null) {
                _dictCacheScene.Remove(key);
                continue;
            }
            if (key == CurrentState.ContextEnum) {
                continue;
            }
            string keyName = key.ToString().ToLower();
            bool isContext = keyName.IndexOf(GameDefine.SCENE_CONTEXT_PREFIX) == 0 ||
                keyName.IndexOf(GameDefine.DIALOG_CONTEXT_PREFIX) == 0;
            if (!isContext || _sceneRefInRuntime.Contains(key)) {
                continue;
            }

            GameObject cached = _dictCacheScene[key];
            if (key == ContextEnum.SCENE_MYPAGE) {
                MypageViewModel mypage = cached.GetComponent<MypageViewModel>();
                if (mypage != null && mypage.UiTeamView != null) {
                    DestroyImmediate(mypage.UiTeamView.gameObject);
                }
            }
            if (key == ContextEnum.SCENE_GACHA) {
                LoadImageBG img = cached.GetComponentInChildren<LoadImageBG>();
                if (img != null) {
                    img.DestroyCache();
                }
            }
            DestroyImmediate(cached);
            _dictCacheScene.Remove(key);
            if (CurrentState.ContextEnum == key) {
                CurrentState = null;
            }
        }

        Caching.ClearCache();
        ForceDialogLayer = GameDefine.LAYER_FORCE_DIALOG_DEFAULT;
        TextureManager.Instance.DestroyCache();
        StreamingTextureManager.Instance.DestroyCache();
        AssetBundleManager.Instance.ClearImmediateCache();
        AssetBundleManager.Instance.ClearMaterial();
        CharacterImageManager.Instance.ClearCache();
        DependenciesV3.Instance.DestroyAsset(callBack);
        Resources.UnloadUnusedAssets();
        GC.Collect();
        if (MyPageRealScene != null) {
            MyPageRealScene.FlyController.LoadSpriteTemplateNotify();
        }
    }

    public void ClearImmediateCache() {
        var listCacheScenceKey = _dictCacheScene.Keys.ToList();
        foreach (ContextEnum key in listCacheScenceKey) {
            if (_dictCacheScene[key] == null) {
                _dictCacheScene.Remove(key);
                continue;
            }
            if (key == CurrentState.ContextEnum) {
                continue;
            }
            string keyName = key.ToString().ToLower();
            bool isContext = keyName.IndexOf(GameDefine.SCENE_CONTEXT_PREFIX) == 0 ||
                keyName.IndexOf(GameDefine.DIALOG_CONTEXT_PREFIX) == 0;
            if (isContext && !_sceneRefInRuntime.Contains(key)) {
                GameUtil.DestroyObj(_dictCacheScene[key], false);
                _dictCacheScene.Remove(key);
                if (CurrentState.ContextEnum == key) {
                    CurrentState = null;
                }
            }
        }
        TextureManager.Instance.DestroyCache();
        StreamingTextureManager.Instance.DestroyCache();
        AssetBundleManager.Instance.ClearImmediateCache();
        CharacterImageManager.Instance.ClearCache();
        Resources.UnloadUnusedAssets();
        GC.Collect();
    }

    public void ClearCommonModule() {
        if (HeaderViewModel != null) {
            GameUtil.DestroyObj(HeaderViewModel.gameObject, false);
            HeaderViewModel = null;
            if (!_dictCacheScene.ContainsKey(ContextEnum.MODULE_HEADER)) {
                _dictCommonModules.Remove(ContextEnum.MODULE_HEADER);
            }
        }
        if (MainMenuViewModel != null) {
            GameUtil.DestroyObj(MainMenuViewModel.gameObject, false);
            MainMenuViewModel = null;
            if (!_dictCacheScene.ContainsKey(ContextEnum.MODULE_FOOTER)) {
                _dictCommonModules.Remove(ContextEnum.MODULE_FOOTER);
            }
        }
        if (LoadingViewModel != null) {
            GameUtil.DestroyObj(LoadingViewModel.gameObject, false);
            LoadingViewModel = null;
        }
        if (TopHeaderController != null) {
            GameUtil.DestroyObj(TopHeaderController.gameObject, false);
            TopHeaderController = null;
        }
    }

    public void ForceClearMonster() {
        foreach (Texture2D texture in Resources.FindObjectsOfTypeAll<Texture2D>()) {
            if (texture.name.StartsWith("MP-") || texture.name.StartsWith("DRA-")) {
                Resources.UnloadAsset(texture);
            }
        }
    }

    private bool _skipShowSystemDialog = true;
    public bool SkipShowSystemDialog {
        get {
            return _skipShowSystemDialog;
        }
        set {
            Logger.Log("Set SkipShowSystemDialog=" + value);
            _skipShowSystemDialog = value;
            if (!_skipShowSystemDialog) {
                CheckShowSystemDialog();
            }
        }
    }

    public long ServerLastMasterVersion {
        get;
        private set;
    }

	public long ServerMasterVersion {
		get {
			return _serverMasterVersion;
		}
		set {
			if (_serverMasterVersion != value) {
				_serverMasterVersion = value;
                Logger.Log("Is show new " + AppData.GameSetting.ShowNewsAfterForceUpdate);
                ThreadUtil.ForceRunMainThread(() => {
                    if (CanSwitchSysnScene() && IsNewMasterDataVersion()) {
                        ShowDialogUpdateMasterVersion();
                    }
                });
			}
		}
	}

    public float timeShowTip = 0;

	public int GameSettingVersion {
		get {
			return _gameSettingVersion;
		}
		set {
			if (_gameSettingVersion != value) {
				_gameSettingVersion = value;
                ThreadUtil.ForceRunMainThread(() => {
                    if (CanSwitchSysnScene())
                    {
                        if (IsNewGameSettingVersion())
                        {
                            ShowDialogUpdateMasterVersion();
                        }
                    }
                });
			}
		}
	}
	public bool IsNewGameSettingVersion() {
		return _gameSettingVersion > AppData.GameSetting.GameSettingVersion();
	}
	public bool IsNewMasterDataVersion() {
        long localMaster = StorageManager.GetMasterVersion();
        return _serverMasterVersion > localMaster;
	}
	public void ShowDialogUpdateMasterVersion(bool isPrioriry = false) {
        Logger.Log(System.Environment.StackTrace);
        Logger.Log("Show force update data skipvalue = " + _skipShowSystemDialog);
        if (MultiManager._Instance.CurRoomMsg != null)
        {
            MultiManager._Instance.QuitRoom();
            MultiManager._Instance.Disconnect();
        }
        if (Instance.CurrentState.ContextEnum == ContextEnum.SCENE_ARENA_AUTO_JOIN)
        {
            var scene = Instance.CurrentState.Context as SceneArenaAutojoin;
            if (scene != null)
            {
                scene.StopSearch();
            }
        }
		if (!isPrioriry) {
			ShowForceMessageDialog (GameDefine.UPDATE_MASTER_DATA_TITLE,
				GameDefine.UPDATE_MASTER_DATA_MESSAGE,
				delegate(object[] ps) {
                    CommonLogicManager.Instance.isShowNewsDialog = AppData.GameSetting.ShowNewsAfterForceUpdate;
                    SwitchSysnScene();
			});
		} else {
			var customDialogCallback = new BaseContext.Callback (delegate(object[] ps) {
                CommonLogicManager.Instance.isShowNewsDialog = AppData.GameSetting.ShowNewsAfterForceUpdate;
				SwitchSysnScene ();
			});
			ShowPriorityCustomDialog (ContextEnum.DIALOG_MESSAGE, null
				, GameDefine.UPDATE_MASTER_DATA_TITLE, GameDefine.UPDATE_MASTER_DATA_MESSAGE, customDialogCallback);
		}
	}

	public bool IsShowChangeDeviceDialog {
		get {
			return _isShowChangeDeviceDialog;
		}
		set {
			Logger.Log("Set IsShowChangeDeviceDialog " + value);
			_isShowChangeDeviceDialog = value;
		}
	}

	public void DeviceChanged (bool deleteData = true) {
		Logger.Log ("DeviceChanged " + _isShowChangeDeviceDialog);
		UIIndicator.Hide();
		HideLoading ();
		LocalPushHelper.CancelAllPush();
		if (!IsShowChangeDeviceDialog) {
			ThreadUtil.ForceRunMainThread (()=>{
				IsShowChangeDeviceDialog = true;
				Logger.Log ("Show Change Device Dialog");
				Instance.ShowSystemMessageDialog (string.Empty, GameDefine.DEVICE_CHANGED, delegate(object[] args) {
					HideDialog(ContextEnum.DIALOG_SYSTEM_MESSAGE, true);
					HideAllDialog();
					this.ShowLoading();
					Run.After(0.25f, () => {
						if (deleteData) {
							StorageManager.ResetChangeDevice();
							Battle.BattleService.RemoveResume();
							TutorialService.DeleteBattleState();
						}
						if (MultiManager._Instance.CurRoomMsg != null)
						{
							MultiManager._Instance.QuitRoom();
							MultiManager._Instance.Disconnect();
						}
						HeaderHelper.Reset();
						Application.LoadLevel(RealSceneDefine.START_GAME);
						Logger.Log ("_isShowChangeDeviceDialog = false;");
						IsShowChangeDeviceDialog = false;
					});
				});
			});
		}
	}

    public bool HandleErrorCode(int statusCode, Dictionary<string, object> response, string content = null) {
        bool result = true;
        switch (statusCode) {
            // DEVICE CHANGED
            case 409:
                DeviceChanged();
                break;

        // MAINTENANCE
        case 503:
                MaintenanceData maintenanceData = new MaintenanceData();
                if (response == null)
                {
                    response = Json.Deserialize(content) as Dictionary<string, object>;
                }
                maintenanceData.ParseObject(response);
                bool isShowDialogMaintenance = ShowMaintenanceDialog(maintenanceData);
                if (!isShowDialogMaintenance || (!Application.loadedLevelName.Equals(RealSceneDefine.MY_PAGE) && !Application.loadedLevelName.Equals(RealSceneDefine.SYNC))) {
                    result = false;
                }
                break;

        // UPDATE APP
        case 426:
                AppData.NewVersionInfo newAppVersion = new AppData.NewVersionInfo();
                if (response == null)
                {
                    response = Json.Deserialize(content) as Dictionary<string, object>;
                }
                newAppVersion.ParseObject(response);
                result = ShowForceUpdateApp(newAppVersion);
                break;

            case 423:
                if (!_skipShowSystemDialog)
                {
                    ShowBanAccount(content);
                }
                break;

        // OTHER
        default:
                result = false;
                break;
        }
        return result;
    }

    public bool HandleResponse(Dictionary<string, object> bodyResult, string api_id = null) {
        if (bodyResult != null) {
            if (api_id != null) {
                string id = JsonParser.GetString(bodyResult, "api_id", string.Empty);
                if (api_id != id) {
                    return false;
                }
            }
            long master_version = JsonParser.GetLong(bodyResult, "force_update_version", -1);
            if (master_version != -1) {
                AppData.GameSetting.ShowNewsAfterForceUpdate = JsonParser.GetBool(bodyResult, "show_new_after_force_update");

                ServerMasterVersion = master_version;
                ServerLastMasterVersion = JsonParser.GetLong(bodyResult, "last_master_version", -1);
            }
            int gameSetting = JsonParser.GetInt(bodyResult, "game_setting_version", -1);
            if (gameSetting != -1)
            {
                GameSettingVersion = gameSetting;
            }
            MaintenancePages.Clear();
            var list = JsonParser.GetListEnum<MaintenanContextEnum>(bodyResult, "maintenance_scenes");
            if (list != null && list.Count > 0)
            {
                foreach (var maintenaceContext in list)
                {
                    List<ContextEnum> maintainlist = MaintenanceData.MaintenanMap[maintenaceContext];
                    MaintenancePages.AddRange(maintainlist);
                }
                MaintenancePageMessage = JsonParser.GetString(bodyResult, "maintenance_scene_message");
            }
            return true;
        }
        return false;
    }

    public bool IsUnHandleError(int statusCode, Dictionary<string, object> dict, BaseContext.Callback callBack = null) {
        string serverMsg = JsonParser.GetString(dict, "server_msg");
        string redirectScreen = JsonParser.GetString(dict, "redirect_screen");
        string redirectParam = JsonParser.GetString(dict, "redirect_param");

        if (statusCode == 8002) {
            UnHandleErrorResponse(statusCode, serverMsg, redirectScreen, redirectParam);
            return true;
        } else if (statusCode == 8001 && !string.IsNullOrEmpty(serverMsg)) {
            if (!string.IsNullOrEmpty(redirectScreen)) {
                UnHandleErrorResponse(statusCode, serverMsg, redirectScreen, redirectParam);
                return true;
            }

            ShowMessageDialog(string.Empty, serverMsg, callBack);
            return true;
        }
        return false;
    }

    private void ResetSwitchState() {
        if (IsInSwitchProcess) {
            IsInSwitchProcess = false;
        }
        if (OnSwitchStateAction != null) {
            OnSwitchStateAction = null;
        }
        if (IsInStateTransition) {
            IsInStateTransition = false;
        }
    }

    public void UnHandleErrorResponse(int statusCode, string serverMsg, string redirectScreen, string redirectParam) {
        if (IsAPIErrorStatus(statusCode)) {
            if (statusCode == 8001) {
                if (!string.IsNullOrEmpty(serverMsg)) {
                    Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_MESSAGE, null, string.Empty, serverMsg, new BaseContext.Callback((object[] args) => {
                        if (!string.IsNullOrEmpty(redirectScreen)) {
                            if (RealSceneDefine.RESET_GAME.Equals(redirectScreen, StringComparison.OrdinalIgnoreCase) ||
                                RealSceneDefine.START_GAME.Equals(redirectScreen, StringComparison.OrdinalIgnoreCase)) {
                                ResetSwitchState();
                                Instance.SwitchRealScene(RealSceneDefine.RESET_GAME, ContextEnum.NONE, redirectParam);
                            } else if (RealSceneDefine.SYNC.Equals(redirectScreen, StringComparison.OrdinalIgnoreCase)) {
                                ResetSwitchState();
                                Instance.SwitchRealScene(RealSceneDefine.SYNC, ContextEnum.NONE, redirectParam);
                            } else if (RealSceneDefine.MY_PAGE.Equals(Instance.LoadedLevelName(), StringComparison.OrdinalIgnoreCase)) {
                                ContextEnum redirectContext = redirectScreen.ParseEnum<ContextEnum>();
                                if (redirectContext != ContextEnum.NONE &&
                                    Application.loadedLevelName.Equals(RealSceneDefine.MY_PAGE) &&
                                    CurrentState != null && CurrentState.ContextEnum != ContextEnum.SCENE_BATTLE) {
                                    if (IsInSwitchProcess) {
                                        IsInSwitchProcess = false;
                                    }
                                    if (!string.IsNullOrEmpty(redirectParam)) {
                                        Instance.SwitchState(redirectContext, redirectParam);
                                    } else
                                        Instance.SwitchState(redirectContext);
                                }
                            }
                        }
                    }));
                }
            } else if (statusCode == 8002) {
                ResetSwitchState();
                Application.LoadLevel(RealSceneDefine.RESET_GAME);
            }
        }
    }

    bool IsAPIErrorStatus(int statusCheck) {
        if (statusCheck > 0 && statusCheck / 100 != 2) {
            return true;
        }
        return false;
    }

    void onOkMaintenance(params object[] args) {
        HideDialog(ContextEnum.DIALOG_SYSTEM_CUSTOM_WEBVIEW, true);
        if (Application.loadedLevelName.Equals(RealSceneDefine.MY_PAGE) || Application.loadedLevelName.Equals(RealSceneDefine.SYNC) ) {
            HeaderHelper.Reset();
            OnSwitchStateAction = null;
            Instance.SwitchRealScene(RealSceneDefine.START_GAME, ContextEnum.NONE);
        } else {
            TitleContentHandle title = FindObjectOfType<TitleContentHandle>();

            if (title != null) {
                title.RestoreBG();
            }
        }
    }

    public MaintenanceData MaintenanceNeedShow { get; set; }
    public bool ShowMaintenanceDialog(MaintenanceData data) {
        if (data != null && !_isShowingDialogMaintenance) {
            if (CanShowMaintenance()) {
                ThreadUtil.ForceRunMainThread(()=>{
                    _isShowingDialogMaintenance = true;
                    MaintenanceNeedShow = null;
                    this.HideLoading();
                    UIIndicator.Hide();
                    ShowDialogWithoutHandle(ContextEnum.DIALOG_SYSTEM_CUSTOM_WEBVIEW, 
                        DialogContext.CreateCallBacks(
                            new BaseContext.Callback((object[] ar) => {
                                _isShowingDialogMaintenance = false;
                                onOkMaintenance(ar);
                            })), 
                        data.Url, data.Title);
                });            
                return true;
            } else {
                MaintenanceNeedShow = data;
            }
        }
        return false;
    }

    private bool CanShowMaintenance() {
        bool result = !TutorialService.IsTutorial();
        if (result && CurrentState != null && SceneContext.SkipSystemDialogContext.Contains(CurrentState.ContextEnum)) {
            result = false;
        }
        return result && !_skipShowSystemDialog;
    }

    public bool CheckMaintenScene(ContextEnum contextEnum, bool backMypage = true, Action callback = null)
    {
        if (MaintenancePages.Contains(contextEnum))
        {
            ContextEnum backScene = ContextEnum.NONE;
            if (backMypage) {
                backScene = ContextEnum.SCENE_MYPAGE;
                if (contextEnum == ContextEnum.SCENE_ARENA_RANKING) {
                    backScene = ContextEnum.SCENE_GACHI_MODE;
                }
            }
            ShowMaintenFeature(backScene, callback);
            return true;
        }
        return false;
    }

    public void ShowMaintenFeature(ContextEnum backScene, Action callback)
    {
        bool needSwitchScene = !(backScene == ContextEnum.NONE);
        if (needSwitchScene && MultiManager._Instance.CurRoomMsg != null)
        {
            MultiManager._Instance.QuitRoom();
            MultiManager._Instance.Disconnect();
        }
        _isMaintentScene = true;
        ShowForceMessageDialog(string.Empty, MaintenancePageMessage, delegate (object[] ps)
        {
            if (needSwitchScene && Application.loadedLevelName.Equals(RealSceneDefine.MY_PAGE))
            {
                if (needSwitchScene)
                {
                    SwitchState(backScene);
                }
                for (int i = 0; i < MainMenuViewModel.FooterButtons.Length; i++)
                {
                    if (i != 0)
                    {
                        MainMenuViewModel.FooterButtons[i].FaceOutOverlay();
                        MainMenuViewModel.FooterButtons[i].isPlay = true;
                    }
                }
            }
            if (callback != null)
            {
                callback();
            }
            _isMaintentScene = false;
        });
    }

    private bool CanShowForceUpdateApp() {
        bool result = !TutorialService.IsTutorial();
        if (result && CurrentState != null && SceneContext.SkipSystemDialogContext.Contains(CurrentState.ContextEnum)) {
            result = false;
        }
        return result && !_skipShowSystemDialog;
    }

    public bool ShowForceUpdateApp(AppData.NewVersionInfo newVersionInfo) {
        if (CanShowForceUpdateApp()) {
            ThreadUtil.ForceRunMainThread(()=>{
                this.HideLoading();
                if (MultiManager._Instance.CurRoomMsg != null)
                {
                    MultiManager._Instance.QuitRoom();
                    MultiManager._Instance.Disconnect();
                }
                Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_UPDATE_APP, DialogContext.CreateCallBacks(new BaseContext.Callback((object[] ps) => {
                    Application.OpenURL(newVersionInfo.Url);
                }), new BaseContext.Callback((object[] particleSystem) => {
                    Application.OpenURL(newVersionInfo.DetailUrl);
                })), newVersionInfo.Title, newVersionInfo.Message, newVersionInfo.DetailButton);
                _skipShowSystemDialog = true;
                NewVersion = null;
            });
            return true;
        } else {
            NewVersion = newVersionInfo;
            return false;
        }
    }

    public AppData.NewVersionInfo NewVersion { get; set; }

    public void ShowBanAccount(string message)
    {
        ThreadUtil.ForceRunMainThread(() => {
            HideLoading();
            if (MultiManager._Instance.CurRoomMsg != null)
            {
                MultiManager._Instance.QuitRoom();
                MultiManager._Instance.Disconnect();
            }
            Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_CUSTOM_MESSAGE, DialogContext.CreateCallBacks(new BaseContext.Callback((object[] ps) => {
            })), string.Empty, message);
            _skipShowSystemDialog = true;
        });
    }

    public void NotifySceneContextChange(ContextEnum sceneContext, BaseContext.ContextStatus contextStatus) {
        if (OnSceneContextChange != null && contextStatus == BaseContext.ContextStatus.SHOW) {
            OnSceneContextChange(sceneContext, contextStatus);
        }
    }

    public void NotifyDialogContextChange(ContextEnum sceneContext, BaseContext.ContextStatus contextStatus) {
        if (OnDialogContextChange != null) {
            OnDialogContextChange(sceneContext, contextStatus);
        }
    }

    public void NotifyCustomEvent(CustomEventType customEventType) {
        if (OnCustomEvent != null) {
            OnCustomEvent(customEventType);
        }
    }

    public void ShowDialogTimeChanged() {
		_needSysnByTimeChanged = false;
		if (MultiManager._Instance.CurRoomMsg != null)
		{
			MultiManager._Instance.QuitRoom();
			MultiManager._Instance.Disconnect();
		}
        ShowForceMessageDialog(GameDefine.TIME_CHANGED_TITLE, GameDefine.TIME_CHANGED_MESSAGE, delegate (object[] ps) {
            if (MultiManager._Instance.CurRoomMsg != null)
            {
                MultiManager._Instance.ResetAllCallback();
            }
            MultiManager._Instance.Connect(true);
            SwitchSysnScene();
        });
    }

	public void ShowApiError (int errorCode, BaseContext.Callback callback = null){
        Logger.Log("ShowApiError");
		ShowMessageDialog (string.Empty, GameDefine.SYNC_ERROR, callback);
	}

	public void ShowApiError(int errorCode, BaseContext.Callback callback, bool showErrorCode, string apiName, string error = null) {
		if(!showErrorCode){
			ShowApiError(errorCode, callback);
			return;
		}

		string content = String.Format(GameDefine.API_ERROR_MESSAGE, errorCode);
		
		var item = new DialogQueueItem(ContextEnum.DIALOG_API_ERROR, DialogContext.CreateCallBacks(
			new BaseContext.Callback((object[] args) => {
			StartCoroutine(SendLogApiError (apiName, errorCode, error));
			callback(new object[0]);
		})), string.Empty, content);

        AddDialogToQueue(item);
	}
	
	private IEnumerator SendLogApiError(string api, int errorCode, string error){

        string sceneName = LoadedLevelName();
        if (CurrentState != null) {
            sceneName = sceneName + "-" + CurrentState.ContextEnum.ToString();
        }
        APILogApiError logApi = new APILogApiError(api, errorCode, sceneName, error);
		
		bool wait = true;
		bool done = false;
		logApi.OnComplete = (result)=>{
			done = true;
			wait = false;
		};
		logApi.OnErrorGUI = (_logApi, s)=>{
			done = _logApi.StatusCode != (int)Error.CONNECTION;
			wait = false;
		};
		logApi.Request();
		
		while(wait){
			yield return null;
		}

		if(done){

			ShowCustomDialog(ContextEnum.DIALOG_TOAST,DialogContext.CreateCallBacks(new BaseContext.Callback[]{}),GameDefine.API_ERROR_DID_SEND, 2);
		}
	}

	public string LoadedLevelName() {
		return _loadedLevelName;
	}

	public void SetLoadedLevelName(string loadedLevelName) {
		_loadedLevelName = loadedLevelName;
	}

    public void CheckShowSystemDialog() {
		if (MaintenanceNeedShow != null && CanShowMaintenance ()) {
			ShowMaintenanceDialog (MaintenanceNeedShow);
		}
		else if (NewVersion != null && NewVersion.IsForceUpdate && CanShowForceUpdateApp ()) {
			ShowForceUpdateApp (NewVersion);
		}
		else if(CanSwitchSysnScene()){
			bool isNeedUpdateData = IsNewMasterDataVersion();
			if (isNeedUpdateData || IsNewGameSettingVersion()) {
				ShowDialogUpdateMasterVersion ();
			}else if(_needSysnByTimeChanged){
				ShowDialogTimeChanged();
			}
		}
    }


    private MyPageRealScene _myPageRealScene;
    public MyPageRealScene MyPageRealScene {
        get {
            if (_myPageRealScene == null) {
                _myPageRealScene = FindObjectOfType<MyPageRealScene>();
            }
            return _myPageRealScene;
        }
		set {
			_myPageRealScene = value;
		}
    }
    private bool CanSwitchSysnScene () {
        bool result = !TutorialService.IsTutorial()
            && CurrentState != null
            && !SceneContext.SkipUpdateResourceContext.Contains(CurrentState.ContextEnum)
            && Application.loadedLevelName.Equals(RealSceneDefine.MY_PAGE);
        return result && !_skipShowSystemDialog && !_isMaintentScene;
    }

    public void SwitchSysnScene () {
        Logger.Log ("Switch to sysn scene");
        if (AssetBundleManager.Instance.tmpCache != null) {
			AssetBundleManager.Instance.tmpCache = null;
		}
		_needSysnByTimeChanged = false;
		OnSwitchStateAction = null;
        SwitchRealScene (RealSceneDefine.SYNC, ContextEnum.NONE);
    }

    private HeaderViewModel _headerViewModel;
    public HeaderViewModel HeaderViewModel {
        get {
            if (_headerViewModel == null) {
                if(CurrentState != null && CurrentState.ContextEnum == ContextEnum.SCENE_BATTLE) {
                    return null;
                }
                _headerViewModel = FindObjectOfType<HeaderViewModel>();
            }
            return _headerViewModel;
        }
        set {
            _headerViewModel = value;
        }
    }
    private TopHeaderController _topHeaderViewModel;
    public TopHeaderController TopHeaderController {
        get {
            if (_topHeaderViewModel == null)
            {
                if (CurrentState != null && CurrentState.ContextEnum == ContextEnum.SCENE_BATTLE)
                {
                    return null;
                }
                _topHeaderViewModel = FindObjectOfType<TopHeaderController>();
            }
            return _topHeaderViewModel;
        }
        set
        {
            _topHeaderViewModel = value;
        }
    }

    private LoadingViewModel _loadingViewModel;
    public LoadingViewModel LoadingViewModel {
        get {
            if (_loadingViewModel == null) {
                _loadingViewModel = FindObjectOfType<LoadingViewModel>();
            }
            return _loadingViewModel;
        }
        set {
            _loadingViewModel = value;
        }
    }

    private BackgroundHanle _backgroundHanler;
    public BackgroundHanle BackgroundHanler {
        get {
            if (_backgroundHanler == null) {
                _backgroundHanler = FindObjectOfType<BackgroundHanle>();
            }
            return _backgroundHanler;
        }
    }

    private MainMenuViewModel _mainMenuViewModel;
    public MainMenuViewModel MainMenuViewModel {
        get {
            if (_mainMenuViewModel == null) {
                _mainMenuViewModel = FindObjectOfType<MainMenuViewModel>();
            }
            return _mainMenuViewModel;
        }
        set {
            _mainMenuViewModel = value;
        }
    }
    private RectTransform _rootContext;
    public RectTransform RootContext {
        get {
            if (_rootContext == null) {
                GameObject sceneContextObj = GameObject.Find("SceneContext");
                if (sceneContextObj != null) {
                    _rootContext = sceneContextObj.GetComponent<RectTransform>();
                }
            }
            return _rootContext;
        }
    }

	public bool isLockScreenFade;
    private Image _screenFaderImg;
    public Image ScreenFaderImg {
        get {
            if (isLockScreenFade)
                return null;

            if (_screenFaderImg == null) {
                GameObject screenFaderObj = GameObject.Find("ScreenFader");
                if (screenFaderObj != null) {
                    _screenFaderImg = screenFaderObj.GetComponent<Image>();
                }
            }
            return _screenFaderImg;
        }
    }
    private CanvasScaler _canvasScaler;
    public CanvasScaler Scaler {
        get {
            if (_canvasScaler == null) {
                BaseRealScene realScene = FindObjectOfType<BaseRealScene>();
                if (realScene != null) {
                    _canvasScaler = realScene.Scaler;
                }
            }
            return _canvasScaler;
        }
    }

    private RectTransform _dialogTransform;
    public RectTransform DialogTransform {
        get {
            if (_dialogTransform == null) {
                _dialogTransform = GameObject.Find("ModuleDialog").GetComponent<RectTransform>();
            }
            return _dialogTransform;
        }
    }
    public SceneState CurrentState { get; private set; }

    #region Dialog

    public bool HasDialog {
        get {
            return _dialogHandle != null && _dialogHandle.Status == BaseContext.ContextStatus.SHOW;
        }
    }

    public int CurDialogWithOutHandle = 0;
    public void ShowMessageDialog(string title, string content = "", BaseContext.Callback callback = null, params object[] callbackParams) {
        DialogQueueItem item = new DialogQueueItem(ContextEnum.DIALOG_MESSAGE, null, title, content, callback, callbackParams);
        AddDialogToQueue(item);
    }
    public void ShowSystemMessageDialog(string title, string content, BaseContext.Callback callback = null, params object[] callbackParams) {
        ShowDialogWithoutHandle(ContextEnum.DIALOG_SYSTEM_MESSAGE, null, title, content, callback, callbackParams);
		ForceDialogLayer++;
    }
	public void ShowForceMessageDialog(string title, string content = "", BaseContext.Callback callback = null, params object[] callbackParams) {
		ShowDialogWithoutHandle(ContextEnum.DIALOG_MESSAGE, null, title, content, callback, callbackParams);
		ForceDialogLayer++;
	}
    public void ShowMultiWarningDialog(string title, string content, BaseContext.Callback callback = null, params object[] callbackParams)
    {
        ShowDialogWithoutHandle(ContextEnum.DIALOG_MULTI_WARNING, null, title, content, callback, callbackParams);
    }

    public void ShowMessageDialogException(string title, string content, BaseContext.Callback callback = null, params object[] callbackParams) {
        DialogQueueItem item = new DialogQueueItem(ContextEnum.DIALOG_MESSAGE_EXCEPTION, null, title, content, callback, callbackParams);
        AddDialogToQueue(item);
    }

    public void ShowMessageDialogBig(string title, string content, BaseContext.Callback callback = null, params object[] callbackParams) {
        DialogQueueItem item = new DialogQueueItem(ContextEnum.DIALOG_MESSAGE_BIG, null, title, content, callback, callbackParams);
        AddDialogToQueue(item);
}

    public void ShowMessageDialogNewType(string header, string title, string content, BaseContext.Callback callback = null, params object[] callbackParams) {
        DialogQueueItem item = new DialogQueueItem(ContextEnum.DIALOG_MESSAGE_NEW_TYPE, null, header, title, content, callback, callbackParams);
        AddDialogToQueue(item);
    }

    public void ShowCustomDialog(ContextEnum contextEnum, List<BaseContext.Callback> callbacks = null, params object[] args) {
        DialogQueueItem item = new DialogQueueItem(contextEnum, callbacks, args);
        AddDialogToQueue(item);
    }

    public void ShowPriorityCustomDialog(ContextEnum contextEnum, List<BaseContext.Callback> callbacks, params object[] args) {
        HideWebView();
        DialogQueueItem item = new DialogQueueItem(contextEnum, callbacks, args);
        AddDialogToQueue(item, true);
    }

    private void AddDialogToQueue(DialogQueueItem queueItem, bool isPriority = false) {

        if (!DialogContext.AllowDuplicateList.Contains(queueItem.ContextEnum)) {
            if (_dialogHandle != null && _dialogHandle.CurrentContextEnum == queueItem.ContextEnum && _dialogHandle.Status != BaseContext.ContextStatus.HIDE) {
                return;
            }

            foreach (DialogQueueItem item in _diaglogs) {
                if (item.ContextEnum == queueItem.ContextEnum) {
                    return;
                }
            }
        }

        if (_isShowingDialogMaintenance) {
            return;
        }

        if (!isPriority) {
            _diaglogs.Add(queueItem);
        } else {
            _diaglogs.Insert(0, queueItem);
        }

        ShowNextDialog();
    }

    public int ForceDialogLayer = GameDefine.LAYER_FORCE_DIALOG_DEFAULT;
    public List<DialogContext> ListDialogWithoutHandle = new List<DialogContext>();
    public void ShowDialogWithoutHandle(ContextEnum contextEnum, List<BaseContext.Callback> callbacks = null, params object[] args) {
        HideWebView();
        StartCoroutine(ShowDialogWithoutHandleInternal(contextEnum, callbacks, args));
    }

    private void HideWebView() {
        NativeHelper.CloseNativeWebview();
        HideDialog(ContextEnum.DIALOG_NEWS, false);
        HideDialog(ContextEnum.DIALOG_WEB_VIEW, false);
        HideDialog(ContextEnum.DIALOG_CUSTOM_WEBVIEW, false);
    }

    public void ShowDialogPushWithoutHandle(ContextEnum contextEnum, List<BaseContext.Callback> callbacks, params object[] args) {
        StartCoroutine(ShowDialogWithoutHandleInternal(contextEnum, callbacks, args));
    }
    private IEnumerator ShowDialogWithoutHandleInternal(ContextEnum contextEnum, List<BaseContext.Callback> customCallbacks, params object[] args) {
        bool cloneFlag = false;
        GameObject objNew = null;
        string prefabPath = GetPrefabDialogPath(contextEnum);

        ResourceRequest request = Resources.LoadAsync(prefabPath);
        yield return request;

        GameObject prefab = request.asset as GameObject;
        yield return null;
        if (prefab != null)
        {
            prefab.GetComponent<RectTransform>().localScale = RootContext.localScale;

            objNew = Instantiate(prefab) as GameObject;

            objNew.GetComponent<BaseContext>().SetParentAndReset(DialogTransform);
            DialogContext dialogContext = objNew.GetComponent<DialogContext>();
            if (dialogContext != null) {
                dialogContext.IsClone = true;
                dialogContext.IsForceDialog = true;
                dialogContext.CustomCallbacks = customCallbacks;
                dialogContext.PassParams(args);
                objNew.SetActive(true);
                dialogContext.gameObject.SetActive(true);
                dialogContext.Show();
                ListDialogWithoutHandle.Add(dialogContext);
            } else {
                GameUtil.DestroyObj(objNew, false);
            }
            CurDialogWithOutHandle++;
        }
    }

    public void ForceHideAllDialog() {
        HideAllDialog();
        foreach (DialogContext context in ListDialogWithoutHandle) {
            if(context != null) {
                context.ForceHide();
            }
        }
    }

    public void ShowConfirmDialog(string title, string content, BaseContext.Callback okCallback,
        BaseContext.Callback cancelCallback = null, object[] okCallbackParams = null, object[] cancelCallbackParams = null) {
        DialogQueueItem item = new DialogQueueItem(ContextEnum.DIALOG_CONFIRM, null, title, content,
            okCallback, cancelCallback, okCallbackParams, cancelCallbackParams);
        AddDialogToQueue(item);
    }

    public void ShowConfirmDialogWithTextNormal(string title, string content, BaseContext.Callback okCallback,
        BaseContext.Callback cancelCallback = null, object[] okCallbackParams = null, object[] cancelCallbackParams = null)
    {
        DialogQueueItem item = new DialogQueueItem(ContextEnum.DIALOG_CONFIRM_TEXT_NORMAL, null, title, content,
            okCallback, cancelCallback, okCallbackParams, cancelCallbackParams);
        AddDialogToQueue(item);
    }

    public void ShowConfirmDialog (ContextEnum contextEnum, SceneContext caller, BaseContext.Callback okCallback,
        BaseContext.Callback cancelCallback = null, object[] okCallbackParams = null, object[] cancelCallbackParams = null) {
        DialogQueueItem item = new DialogQueueItem(contextEnum, null, caller, 
            okCallback, cancelCallback, okCallbackParams, cancelCallbackParams);
        AddDialogToQueue(item);
    }
    private void ShowDialog (ContextEnum contextEnum, List<BaseContext.Callback> customCallbacks,  params object[] args) {
        StartCoroutine(ShowDialogCoroutine(contextEnum, customCallbacks, args));
    }

	
	public void ShowDialogAssetBundle(string assetBundleName,List<BaseContext.Callback> customCallbacks,  params object[] args) {
		StartCoroutine(ShowDialogAssetBundleCoroutine(assetBundleName,customCallbacks, args));
	}

	private IEnumerator ShowDialogAssetBundleCoroutine(string assetBundleName,List<BaseContext.Callback> customCallbacks, params object[] args) {
		// wait loading done
		yield return null;
		if (_dialogHandle != null && _dialogHandle.Status != BaseContext.ContextStatus.HIDE) {
			yield break;
		}
		
		GameObject objNew = null;
		
		AssetBundleManager.Instance.LoadPrefab (assetBundleName, (GameObject dialog) => {
			if(dialog == null){
				return;
			}
			
			objNew = Instantiate(dialog) as GameObject;
			objNew.GetComponent<BaseContext>().SetParentAndReset(DialogTransform);
			_dialogHandle = objNew.GetComponent<DialogContext>();
			if (null != _dialogHandle) {
				_dialogHandle.CustomCallbacks = customCallbacks;
				_dialogHandle.PassParams(args);
				if (_diaglogs.Count > 0) {
					_diaglogs.RemoveAt(0);
				}
				
				objNew.SetActive(true);
				_dialogHandle.gameObject.SetActive(true);
				GameUtil.FixMaterialShaderForTMPro(objNew);
				_dialogHandle.Show();
			}else{
				GameUtil.DestroyObj(objNew,false);
			}
		});


	}

    public void ShowConfirmNewDialog(string header, string title, string content, BaseContext.Callback okCallback,
        BaseContext.Callback cancelCallback = null, object[] okCallbackParams = null, object[] cancelCallbackParams = null) {
        DialogQueueItem item = new DialogQueueItem(ContextEnum.DIALOG_CONFIRM_NEW_TYPE, null, header, title, content,
            okCallback, cancelCallback, okCallbackParams, cancelCallbackParams);
        AddDialogToQueue(item);
    }

    private IEnumerator ShowDialogCoroutine(ContextEnum contextEnum, List<BaseContext.Callback> customCallbacks, params object[] args) {

		while(RealSceneDefine.LOADING.Equals(Application.loadedLevelName)){
			yield return null;
		}
		
		yield return null;
        if (contextEnum != ContextEnum.DIALOG_MESSAGE &&
            contextEnum != ContextEnum.DIALOG_SYSTEM_MESSAGE &&
            CurrentState != null && CurrentState.Context != null
            && CurrentState.ContextEnum != ContextEnum.SCENE_BATTLE) {
            while (CurrentState.Context.Status == BaseContext.ContextStatus.SHOW_TRANSITION) {
                yield return null;
            }
        }

        if (_dialogHandle != null && _dialogHandle.Status != BaseContext.ContextStatus.HIDE) {
            yield break;
        }
        GameObject objNew = null;
        if (!GetCache(contextEnum, out objNew)) {
            string prefabPath = GetPrefabDialogPath (contextEnum);
            
            ResourceRequest request = Resources.LoadAsync (prefabPath);
            yield return request;
            
            GameObject prefab = request.asset as GameObject;
            yield return null;
            objNew = Instantiate (prefab) as GameObject;
            
            objNew.GetComponent<BaseContext> ().SetParentAndReset (DialogTransform);
        }
        _dialogHandle = objNew.GetComponent<DialogContext>();
        if (null != _dialogHandle) {
            if (_dialogHandle.IsCache) {
                AddCache(contextEnum, objNew);
            }
            _dialogHandle.CustomCallbacks = customCallbacks;
            _dialogHandle.PassParams(args);
            if (_diaglogs.Count > 0) {
                _diaglogs.RemoveAt(0);
            }
            
            objNew.SetActive(true);
            _dialogHandle.gameObject.SetActive(true);
            _dialogHandle.Show();
        } else {
            Logger.Log("Init dialog error!");
            GameUtil.DestroyObj (objNew, false);
        }
    }

    public void HideDialog() {

        if (BaseRealScene.Instance != null && BaseRealScene.Instance.HideHorceDialog()) {
            return;
        }

        if (_dialogHandle != null && !IgnoreHideAllDialog.Contains(_dialogHandle.CurrentContextEnum) && _dialogHandle.Status == BaseContext.ContextStatus.SHOW) {
            _dialogHandle.ForceHide();
        }
    }

    public bool CheckShowingDialog (ContextEnum contextEnum) {
		if (_dialogHandle != null && _dialogHandle.CurrentContextEnum == contextEnum && _dialogHandle.Status != BaseContext.ContextStatus.HIDE) {
			return true;
		}

		foreach (DialogQueueItem item in _diaglogs) {
			if (item != null && item.ContextEnum == contextEnum) {
				return true;
			}
		}
		List<DialogContext> FourceDialog = BaseRealScene.Instance.GetCurrentForceDialogs();
		if(FourceDialog != null) {
			foreach (DialogContext context in FourceDialog) {
				if(context != null && context.CurrentContextEnum == contextEnum) {
					return true;
				}
			}
		}
		return false;
	}

    public void HideAllDialog() {
        for (int i = _diaglogs.Count - 1; i >= 0; i--) {
            if (!IgnoreHideAllDialog.Contains(_diaglogs[i].ContextEnum)) {
                _diaglogs.RemoveAt(i);
            }
        }
        HideDialog();
    }

    public void ShowNextDialog() {
        if (_dialogHandle != null && _dialogHandle.Status != BaseContext.ContextStatus.HIDE) {
            return;
        }
        if (_diaglogs.Count > 0) {
            DialogQueueItem item = _diaglogs[0];
            if (item != null && !item.IsProcess) {
                item.IsProcess = true;
                ShowDialog(item.ContextEnum, item.CustomCallbacks, item.Params);
            }
        }
    }

	public bool IsShowingContext(List<ContextEnum> lstContextEnum){
		if (_dialogHandle != null && lstContextEnum.Contains(_dialogHandle.CurrentContextEnum) && _dialogHandle.Status == BaseContext.ContextStatus.SHOW) {
			return true;
		}
		return false;
	}
	public void HideDialog(ContextEnum context, bool hideNextDialog = true){
		if (_dialogHandle != null && _dialogHandle.Status == BaseContext.ContextStatus.SHOW && _dialogHandle.CurrentContextEnum == context) {
			_dialogHandle.Hide();
		}else if(hideNextDialog){
			foreach (DialogQueueItem item in _diaglogs) {
				if (item.ContextEnum == context) {
                    _diaglogs.Remove(item);
					return;
				}
			}
            BaseRealScene.Instance.HideHorceDialog(context);
        }
	}
    #endregion


    #region Common Modules

    public void AddModule(ContextEnum contextEnum) {
        AddModule(contextEnum, Vector3.zero, RootContext.transform);
    }

    public void AddModule(ContextEnum contextEnum, Transform tfParent) {
        AddModule(contextEnum, Vector3.zero, tfParent);
    }

    public void AddModule(ContextEnum contextEnum, Vector3 position, Transform tfParent) {
        StartCoroutine(AddModuleCoroutine(contextEnum, position, tfParent));
    }

    private IEnumerator AddModuleCoroutine(ContextEnum contextEnum, Vector3 position, Transform tfParent) {
        GameObject objNew = null;
        if (!GetCache(contextEnum, out objNew)) {
            ResourceRequest request = Resources.LoadAsync(GetPrefabScenePath(contextEnum));
            yield return request;
            GameObject prefab = request.asset as GameObject;
            yield return null;
            objNew = Instantiate(prefab) as GameObject;
            objNew.transform.parent = tfParent;
            objNew.transform.localScale = Vector3.one;
            objNew.transform.localPosition = position;
        }
        yield return null;
    }

    public void HideModules(List<ContextEnum> modules) {
        if (HeaderViewModel != null && HeaderViewModel.gameObject.activeSelf) {
            if (modules.Contains(ContextEnum.MODULE_HEADER)) {
                HeaderViewModel.Hide();
            }
            else {
                HeaderViewModel.Show();
            }
        }

        if (MainMenuViewModel != null && MainMenuViewModel.gameObject.activeSelf) {
            if (modules.Contains(ContextEnum.MODULE_FOOTER)) {
                MainMenuViewModel.Hide();
            } else {
                MainMenuViewModel.Show();
            }
        }
    }

    public void ShowModules(List<ContextEnum> exceptModules) {
        foreach (KeyValuePair<ContextEnum, CommonModuleContext> item in _dictCommonModules) {
            if (!exceptModules.Contains(item.Key)) {
                item.Value.gameObject.SetActive(true);
                item.Value.Show();
            }
        }
    }

    public void RemoveModule(ContextEnum contextEnum) {
        if (contextEnum == ContextEnum.NONE) {
            return;
        }
        if (_dictCommonModules.ContainsKey(contextEnum)) {
            _dictCommonModules.Remove(contextEnum);
        }
    }

    #endregion

    #region Background
    public void ChangeBackground(ContextBackgroundType contextBackgroundType, Color color, Material mat) { 
        if (BackgroundHanler != null) {
            BackgroundHanler.ChangeBackground(contextBackgroundType, color, mat);
        }
    }
    #endregion

    #region Cache scene
    public void AddCache(ContextEnum contextEnum, GameObject obj) {
        if (contextEnum == ContextEnum.NONE) {
            return;
        }
        GameObject objTemp;
        if (_dictCacheScene.TryGetValue(contextEnum, out objTemp)) {
            if (null == objTemp) {
                _dictCacheScene.Remove(contextEnum);
            }
        }
        if (!_dictCacheScene.ContainsKey(contextEnum) && obj != null) {
            _dictCacheScene.Add(contextEnum, obj);
        }
    }

    public void AddCommonModuleCache(ContextEnum contextEnum, CommonModuleContext commonModuleContext) {
        if (contextEnum == ContextEnum.NONE) {
            return;
        }
        if (!_dictCacheScene.ContainsKey(contextEnum) && commonModuleContext != null) {
        }
    }
    #endregion

    #region Switch new context without history
    public void LinkScene(Dictionary < ContextEnum, object> linkScenes) {
        StartCoroutine(LinkSceneInternal(linkScenes));
    }

    private IEnumerator LinkSceneInternal(Dictionary<ContextEnum, object> linkScenes) {
        if (linkScenes != null) {
            foreach (KeyValuePair<ContextEnum, object> itemLink in linkScenes) {
                ContextEnum key = itemLink.Key;
                GameObject obj = null;
                if (_dictCacheScene.TryGetValue(itemLink.Key, out obj)) {
                    if (null != obj) {
                        SceneContext scene = obj.GetComponent<SceneContext>();
                        scene.PassLinkScene(key, itemLink.Value);
                        if (!_sceneRefInRuntime.Contains(key)) {
                            _sceneRefInRuntime.Add(key);
                        }
                        scene.Show();
                    }
                } else {
                    float deltaSum = 0f;
                    StartCoroutine(InternalSwitchState(key, true));
                    while (!_dictCacheScene.TryGetValue(key, out obj) && deltaSum < LINK_SCENE_TIMEOUT) {
                        yield return null;
                        deltaSum += Time.deltaTime;
                    }
                    if (null != obj) {
                        SceneContext scene = obj.GetComponent<SceneContext>();
                        scene.PassLinkScene(key, itemLink.Value);
                        if (!_sceneRefInRuntime.Contains(key)) {
                            _sceneRefInRuntime.Add(key);
                        }
                        scene.Show();
                    } else {
                        Logger.Log("LINK SCENE_TIME_OUT");
                    }
                }
            }
        }
    }

    public void UnLinkScene(Dictionary<ContextEnum, object> linkScenes) {
        StartCoroutine(UnLinkSceneInternal(linkScenes));
    }
    
    private IEnumerator UnLinkSceneInternal(Dictionary<ContextEnum, object> linkScenes) {
        if (linkScenes != null) {
            foreach (KeyValuePair<ContextEnum, object> itemLink in linkScenes) {
                ContextEnum key = itemLink.Key;
                GameObject obj = null;
                if (_dictCacheScene.TryGetValue(key, out obj) && null != obj) {
                    SceneContext scene = obj.GetComponent<SceneContext>();
                    scene.Hide();
                }
            }
        }
        yield return null;
    }
    #endregion

    #region Cache Name of context
    public string GetPrefabName(ContextEnum contextEnum) {
        string result = string.Empty;
        _dictCacheContextEnumToName.TryGetValue(contextEnum, out result);
        return result;
    }

    public ContextEnum GetPrefabEnum(string prefabName) {
        ContextEnum result;
        _dictCacheContextNameToEnum.TryGetValue(prefabName, out result);
        return result;
    }

    private string GetPrefabNameNoCache(ContextEnum value) {
        string output = string.Empty;
        DescriptionAttribute attr = value.GetType().GetField(value.ToString()).GetCustomAttributes(false).Where(a => a is DescriptionAttribute).FirstOrDefault() as DescriptionAttribute;
        return attr != null ? attr.Description : value.ToString();
    }
    #endregion

    #region Helper API for tutorial step
    public void HideScene(string sceneId) {
        foreach (KeyValuePair<ContextEnum, GameObject> item in _dictCacheScene) {
            SceneContext scene = item.Value.GetComponent<SceneContext>();
            if (scene != null && scene.IdentifyId == sceneId) {
                scene.Hide();
                break;
            }
        }
    }

    public void HideDialog(string dialogId) {
        if (_dialogHandle != null) {
            GameObject dialogParent = _dialogHandle.gameObject.GetParent("ModuleDialog");
            if (dialogParent != null) {
                DialogContext[] arrDialog = dialogParent.GetComponentsInChildren<DialogContext>();
                foreach (DialogContext item in arrDialog) {
                    if (item.IdentifyId == dialogId) {
                        item.Hide();
                        break;
                    }
                }
            }
        }
    }
    #endregion 
    #region Sub scene

    public bool GetCache(ContextEnum cacheKey, out GameObject obj) {
        obj = null;
        if (cacheKey == ContextEnum.NONE) {
            return false;
        }
        if (_dictCacheScene.TryGetValue(cacheKey, out obj)) {
            if (obj != null) {
                return true;
            }
            _dictCacheScene.Remove(cacheKey);
        }
        return false;
    }

    public GameObject GetCache(ContextEnum contextEnum) {
        if (_dictCacheScene.ContainsKey(contextEnum)) {
            return _dictCacheScene[contextEnum];
        }
        return null;
    }

    public SceneContext GetRef(ContextEnum contextEnum, SceneContext caller = null, RefContextPositon refContextPositon = RefContextPositon.FORWARD) {
        if (!_sceneRefInRuntime.Contains(contextEnum)) {
            _sceneRefInRuntime.Add(contextEnum);
        }
        GameObject obj = null;
        if (_dictCacheScene.TryGetValue(contextEnum, out obj)) {
            SceneContext scene = obj.GetComponent<SceneContext>();
            return scene;
        } else {
            GameObject prefab = Resources.Load (GetPrefabScenePath (contextEnum)) as GameObject;

            CanvasGroup cvrgroup = prefab.GetComponent<CanvasGroup> ();
            if (cvrgroup == null) {
                cvrgroup = prefab.AddComponent<CanvasGroup> ();
            }
            cvrgroup.alpha = 0;
            if (prefab != null) {
                prefab.transform.localScale = RootContext.transform.localScale;
                try {
                    prefab = Instantiate (prefab) as GameObject;
                } catch (Exception ex) {
                    NativeLogException("SceneContext_GetRef_" + contextEnum.ToString() + ex.ToString ());
                }
                prefab.GetComponent<BaseContext> ().SetParentAndReset (RootContext);
                prefab.GetComponent<RectTransform>().anchoredPosition = prefab.GetComponent<SceneContext>().HideAnchorPosition();
                if (!prefab.activeSelf) {
                    prefab.SetActive (true);
                }
            }

            SceneContext newScene = prefab.GetComponent<SceneContext> ();

            newScene.SetIndexToTop (caller, refContextPositon);
            return newScene;
        }
    }

	public SceneContext GetRefOfNull(ContextEnum contextEnum, SceneContext caller = null, RefContextPositon refContextPositon = RefContextPositon.FORWARD) {
		if (!_sceneRefInRuntime.Contains(contextEnum)) {
			_sceneRefInRuntime.Add(contextEnum);
		}
		GameObject obj = null;
		if (_dictCacheScene.TryGetValue(contextEnum, out obj)) {
			SceneContext scene = obj.GetComponent<SceneContext>();
			return scene;
		} else {
			return null;
		}
	}

    public void ClearCacheAfterBattle(Action callBack = null) {
        isBattleBack = true;
        ShowLoading();
        if (ScreenFaderImg != null) {
            ScreenFaderImg.color = new Color(0, 0, 0, 1);
            ScreenFaderImg.GetComponent<Canvas>().enabled = true;
        }

        GameController gameController = FindObjectOfType<GameController>();

        if (gameController != null) {
            gameController.HideHpControl();
            gameController.gameObject.SetActive(false);
            GameUtil.DestroyObj(gameController.gameObject, false);
        }

        foreach (GameObject item in _removeCacheScene) {
            GameUtil.DestroyObj(item, false);
        }
        _removeCacheScene.Clear();
        ClearResourceBattle();
        ClearCache(callBack);

        destroyBattleAtlas();
        ShareMeshClear.ClearShareMesh();
    }
    #endregion

    #region Loading

    public void ShowLoading(bool showBackGround = true, bool isBlackBG = true) {
		UILoading.Show (false);
        if (!showBackGround) {
            return;
        }
        if (MyPageRealScene != null) {
            if (!isBattleBack) {
                MyPageRealScene.EventControl.enabled = false;
            }
            if (LoadingViewModel == null) {
                MyPageRealScene.InitCommonModule();
            }
            MyPageRealScene.FlyController.FlyControl.StartFly(false);
            LoadingViewModel.ShowLoading();
            if (LoadingViewModel.BgImage != null) {
                Color color = LoadingViewModel.BgImage.color;
                if (isBlackBG)
                    color.a = 0.77f;
                else
                    color.a = 0.0f;
                LoadingViewModel.BgImage.color = color;
            }
        } else {
            TitleContentHandle title = FindObjectOfType<TitleContentHandle>();
            if (title != null) {
                title.ShowLoading();
            }
        }
    }

    public void HideLoading() {

        if (SceneGuildTopViewModel.isLoadTopGuild)
        {
            return;
        }

		UILoading.Hide ();
        if (MyPageRealScene != null) {
            if (!isBattleBack || (CurrentState != null && CurrentState.ContextEnum != ContextEnum.SCENE_BATTLE)) {
                MyPageRealScene.EventControl.enabled = true;
            }
            MyPageRealScene.FlyController.FlyControl.StartFly(true);

            if (LoadingViewModel == null)
            {
                return;
            }
                LoadingViewModel.HideLoading();
        } else {
            TitleContentHandle title = FindObjectOfType<TitleContentHandle>();
            if (title != null) {
                title.StopLoading();
            }
        }
    }
    public void BlockAllFooter(bool isBlock) {
        if (null != MainMenuViewModel) {
            foreach (FooterButton item in MainMenuViewModel.FooterButtons) {
                item.LockButton(isBlock);
            }
        }
    }

    public bool IsBlockAllFooter() {
        if (null != MainMenuViewModel) {
            foreach (FooterButton item in MainMenuViewModel.FooterButtons) {
                if (!item.LockBtn.activeInHierarchy) {
                    return false;
                }
            }
        }
        return true;
    }

    #endregion Loading

    #region Sound

    public void Mute () {
        SoundManager._Instance.FadeMute ();
    }

    public void UnMute () {
        SoundManager._Instance.FadeUnMute ();
    }

    #endregion

    #region Tip Battle
    public void CheckShowTipBattle (ContextEnum scene, params object[] args) {
        if (scene == ContextEnum.SCENE_BATTLE) {
            bool isFinishTutorial = true;
            {
                isFinishTutorial = TutorialManager.IsFinishTutorial;
            }
            // check params 
            if (args != null && args.Length > 0 && isFinishTutorial) {
                try {
                    switch ((BattleType)args[0]) {
                        case BattleType.CHECK_POINT:
                            ShowBattleTip(TipTypeEnum.SINGLE);
                            break;
                        case BattleType.SINGLE:
                            ShowBattleTip(TipTypeEnum.SINGLE);
                            break;
                        case BattleType.MULTI:
                            ShowBattleTip(TipTypeEnum.MULTI);
                            break;
                        case BattleType.MULTI_BOT:
                            ShowBattleTip(TipTypeEnum.MULTI);
                            break;
                        case BattleType.PVP:
                            bool isArenaBattle = false;
                            if (args.Length > 4) {
                                bool.TryParse(args[4].ToString(), out isArenaBattle);
                            }
                            ShowBattleTip(TipTypeEnum.PVP, isArenaBattle);
                            break;
                    }
                } catch (Exception ex) {
                    Logger.Log(ex.ToString ());
                }
            }

        }

    }

	private ImproveTipBattleViewModel tipBattle = null;
	public ImproveTipBattleViewModel TipBattle{
		get{
			return tipBattle;
		}
	}
	public void ShowBattleTip (TipTypeEnum type, bool isArenaBattle = false) {
        if (RealSceneDefine.MY_PAGE.Equals (LoadedLevelName ()) && MyPageRealScene != null) {
            NotifyCustomEvent(CustomEventType.HIDE_MAINTAINCE);
        }
        if (DeviceHelper.IsDeviceMemoryOK()) {
            if (ScreenFaderImg != null) {
                ImproveTipBattleViewModel[] listChecks = FindObjectsOfType<ImproveTipBattleViewModel>();
                Debug.LogWarning("ShowBattleTip LIST ARRAY = " + listChecks.Length);
                if (listChecks.Length > 0) {
                    return;
                }

                GameObject objModule = Instantiate(Resources.Load("Prefabs/ImproveTipBattle", typeof(GameObject))) as GameObject;

                timeShowTip = Time.time;
                if (objModule != null) {
                    objModule.transform.SetParent(ScreenFaderImg.transform, false);
                    objModule.transform.localPosition = new Vector3(0, 0, -100);

                    tipBattle = objModule.GetComponent<ImproveTipBattleViewModel>();
                    if (type == TipTypeEnum.PVP && isArenaBattle && tipBattle != null) {
                        var arenaCommonService = SF.Get<TrainingArenaService>();
                        var arenaService = SF.Get<ArenaService>();
                        var currentSeason = arenaService.GetCurrentUserSeason();
                        tipBattle.InitArenaTip(
                            ((arenaCommonService.CurrentStep == TrainingArenaTutorialStageEnum.COMPLETED)
                            && (currentSeason != null)
                            && !currentSeason.isOfflineSeason())
                            ?  arenaService.GetArenaBg() : ContextBackgroundType.IMG_ARENA);
                        if (arenaCommonService.CurrentStep == TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_B) {
                            GameObject objTips = Instantiate(Resources.Load("Prefabs/Tips", typeof(GameObject))) as GameObject;

                            if (objModule != null && objTips != null) {
                                objTips.transform.SetParent(objModule.transform, false);
                            }
                        }
                    } else {
                        AppData.MasterTip tip = SF.Get<TipsService>().GetTip(type);
                        if (tipBattle != null && tip != null) {
                            tipBattle.InitTipBattle(tip);
                        }
                    }
                }
            }
        } else {
            TextureTipManager.Instance.DestroyCache();
            Run.After(1, () => {
                this.SetFeatureAtlas();
                this.destroyFeatureAtlas();
            });
        }
    }

    public void HideBattleTip() {
        UILoading.Hide();
        ImproveTipBattleViewModel[] listChecks = FindObjectsOfType<ImproveTipBattleViewModel>();
        Debug.LogWarning("HideBattleTip LIST ARRAY = " + listChecks.Length);
        foreach (ImproveTipBattleViewModel item in listChecks) {
            if (item != null) {
                StartCoroutine(item.ClearCacheTipBattle());
            }
        }
    }
    #endregion

    #region Atlas

    public void setBattleAtlas() {
    }

    private void destroyBattleAtlas() {
    }

    public void SetFeatureAtlas() {
    }

    public void SetFeatureAtlas2()
    {
    }

    public void destroyFeatureAtlas() {
    }
    #endregion

    #region off background music

    public void CheckOffGachaBGMusic(ContextEnum context) {
        if (Instance._loadSceneName == RealSceneDefine.MY_PAGE || Instance._loadSceneName == RealSceneDefine.SYNC) {
            if (context == ContextEnum.SCENE_GACHA) {
                SoundManager._Instance.PlayBgmGacha();
            } else if (context == ContextEnum.SCENE_MYPAGE ||
                context == ContextEnum.SCENE_MONSTER_MENU || 
                context == ContextEnum.SCENE_SHOP ||
                context == ContextEnum.SCENE_FRIEND || 
                context == ContextEnum.SCENE_HOME_MENU ||
                context == ContextEnum.SCENE_STRENGTHEN_INFO ||
                context == ContextEnum.SCENE_MONSTER_ITEM_EXCHANGE ||
                context == ContextEnum.SCENE_SKILL_JEWEL_BOX_HOLDER) {
                    SoundManager._Instance.PlayBgmHome ();
            }
        }
    }

    #endregion off background music

    #region off camera on back ground
    // Flag for delay off camera
    private bool _isDelayCameraOff = false;
    private GameObject _cameraBackground = null;
    private void CheckTurnOffCameraBg(ContextEnum context) {
        _isDelayCameraOff = false;
        if (Instance._loadSceneName == RealSceneDefine.MY_PAGE) {
            switch (context) {
                // need delay off
                case ContextEnum.SCENE_GACHA:
                case ContextEnum.SCENE_ANIMATION_NEW_MONSTER:
                case ContextEnum.SCENE_ANIMATION_GACHA:
                _isDelayCameraOff = true;
                break;
                // on camera
                default:
                OnTurnCameraBackground(true);
                break;
            }
        }
    }

    public void OnTurnCameraBackground(bool isOn) {
        if (_cameraBackground == null) {
            try {
                _cameraBackground = GameUtil.FindChildName(_myPageRealScene.BgScene, "Camera");
            }
            catch (Exception) {
                return;
            }
        }
        if (_cameraBackground.activeSelf != isOn) {
            _cameraBackground.SetActive(isOn);
        }
    }    

    #endregion

    public void checkGameObject(string name) {
        if (GameObject.Find(name) == null) {
            Logger.Log("Game object : " + name + " not exist");
        } else {
            Logger.Log("Game object : " + name + " exist");
        }
    }

    #region native callback
    public void NativeLogException(string errorMessage) {
        #if NON_IAN
        #else
        GoogleAnalyticHelper.getInstance().LogExceptionMainThread("NativeLogException: " + errorMessage);
        #endif
    }

    private void LogGA(string json) {
        try {
            if (!string.IsNullOrEmpty(json)) {
                Logger.LogMe("Scene Manager on log GA: " + json);
                var dataDict = Json.Deserialize(json) as Dictionary<string, object>;

                var packageCode = JsonParser.GetString(dataDict, "pck");
                var price = JsonParser.GetString(dataDict, "pl");
                if (!string.IsNullOrEmpty(packageCode) && !string.IsNullOrEmpty(price)) {
                    var package = SF.Get<ShopService>().FindPackageByPackageCode(packageCode);
                    if (package != null)
                        GoogleAnalyticBuyDiamond.LogGoogleAnalytic(package, price, "Scene Manager");
                }
            }
        } catch (Exception ex) {
            Logger.Log(ex.ToString());
        }
    }
#endregion

    public bool CheckNetworkOk () {
        bool isNetWorkReachability = !(Application.internetReachability == NetworkReachability.NotReachable);

		if (!isNetWorkReachability) {
			Instance.ShowApiError ((int)Error.CONNECTION, null);
            return false;
        }
        return true;
	}

    public void ForceHideStuckDialog() {
        if (_dialogTransform != null) {
            DialogTimeScaleContext[] dialogs = _dialogTransform.GetComponentsInChildren<DialogTimeScaleContext>();
            if (dialogs != null) {
                for (int i = 0; i < dialogs.Count(); i++) {
                    if (dialogs[i].Status == BaseContext.ContextStatus.HIDE_TRANSITION) {
                        dialogs[i].ForceHideDialog();
                    }
                }
            }
        }
    }

    public void BuyDiamondGetPendingResult(string receipt) {
        Logger.Log("Did buy " + receipt);
        var shopService = SF.Get<ShopService>();
        shopService.SaveDiamondReceiptObj(receipt);
    }

    private bool _waiteGetPendingPurchase = true;
    public void BuyDiamondGetPendingFinish(string message) {
        Logger.Log("BuyDiamondGetPendingFinish " + message);
        if (message != IAPBinding.IAPSuccess) {
            GoogleAnalyticHelper.Instance.LogExceptionMainThread("IAP Get Pending Purchase Error: " + message);
        }
        _waiteGetPendingPurchase = false;
    }

    public IEnumerator GetPendingPurchase()
    {
        _waiteGetPendingPurchase = true;
        var result = IAPBinding.GetAllPendingListPurchases(gameObject.name, "BuyDiamondGetPendingResult", "BuyDiamondGetPendingFinish");
        if (result)
        {
            float start = Time.time;
            do
            {
                Logger.Log("_waiteGetPendingPurchase");
                yield return null;
                if (Time.time - start > IAP_ANDROID_TIMEOUT)
                {
                    Logger.Log("IAP Get Pending timeout");
                    GoogleAnalyticHelper.Instance.LogExceptionMainThread("IAP Get Pending Purchase timeout");
                    break;
                }
            } while (_waiteGetPendingPurchase);
        }
        else
        {
            Logger.Log("GetPendingPurchase Error");
        }
    }

    #region IAP
    private string _consumeResult = null;
    private const float IAP_ANDROID_TIMEOUT = 20f;
    #endregion

    #region function called from native
    public void ConsumeFinish(string message) {
        Logger.Log("IAP ConsumeFinish " + message);
        _consumeResult = message;
    }

    public IEnumerator ConsumePurchase(AppData.UserDiamondReceipt userDiamondReceipt, Action<bool, string> completed)
    {
        yield return null;
        if (userDiamondReceipt == null)
        {
            completed(false, "null");
            yield break;
        }
        string idOfPurchase = userDiamondReceipt.IdOfPurchase;
        _consumeResult = null;
        var result = IAPBinding.ConsumePurchase(idOfPurchase, userDiamondReceipt.OriginalJson, userDiamondReceipt.Receipt, gameObject.name, "ConsumeFinish");
        if (!result)
        {
            Logger.Log("IAP Consume fail because not setup done");
            completed(false, IAPBinding.IAPErrorNotSupport);
            yield break;
        }

        string startWith = idOfPurchase + "_";
        float time = Time.time;
        do
        {
            yield return null;
            if (_consumeResult != null && _consumeResult.StartsWith(startWith))
            {
                Logger.Log("IAP Consume done");
                break;
            }
        } while (Time.time - time < IAP_ANDROID_TIMEOUT);
        if (_consumeResult != null && _consumeResult.StartsWith(startWith))
        {
            Logger.Log("IAP Consumed message " + _consumeResult);
            var array = _consumeResult.Split('_');
            var message = array[1];
            _consumeResult = null;
            if (message == IAPBinding.IAPSuccess || message == IAPBinding.IAPErrorConsumeNotFound)
            {
                completed(true, message);
            } else
            {
                GoogleAnalyticHelper.Instance.LogExceptionMainThread("IAP Consume " + userDiamondReceipt.IdOfPurchase + " Error " + message);
                completed(false, message);
            }
        } else
        {
            GoogleAnalyticHelper.Instance.LogExceptionMainThread("IAP Consume " + userDiamondReceipt.IdOfPurchase + "  Timeout " + (_consumeResult ?? string.Empty));
            completed(false, IAPBinding.IAPErrorConsumeTimeout);
        }
    }

    private bool _waiteSetupIAP = true;
    public void FinishSetupIAp(string message) {
        Logger.Log("IAP FinishSetupIAp " + message);
        if (message != IAPBinding.IAPSuccess) {
            GoogleAnalyticHelper.Instance.LogExceptionMainThread("IAP Setup Error: " + message);
        }
        _waiteSetupIAP = false;
    }

    public IEnumerator SetupIAPAndroid() {
        _waiteSetupIAP = true;
        IAPBinding.SetupInappBilling(gameObject.name, "FinishSetupIAp");
        float time = Time.time;
        do
        {
            Logger.Log("_waiteSetupIAP");
            yield return null;
            if (Time.time - time > IAP_ANDROID_TIMEOUT)
            {
                Logger.Log("IAP Setup timeout");
                GoogleAnalyticHelper.Instance.LogExceptionMainThread("IAP Setup Timeout");
                break;
            }
        } while (_waiteSetupIAP);
    }
    #endregion

    public void ClearCacheSkeletonGacha () {
        TextureGachaManager.Instance.DestroyCache ();
    }

    public void InitGacha () {
        SceneGachaViewModel scene = (SceneGachaViewModel)GetRef(ContextEnum.SCENE_GACHA);
        if (scene != null) {
            scene.Init ();

        }
    }

    #region Login

    private bool waite;
    private bool inCheckingStatus;
    private bool didFinish = true;

    public IEnumerator CheckStatus(Action<string, string> success) {
        if (inCheckingStatus) {
            while (inCheckingStatus) {
                yield return null;
            }
            success(HeaderHelper.SessionId, SecurityService.KEY);
            yield break;
        }
        inCheckingStatus = true;
		waite = true;
        didFinish = false;
        SecurityService.IsCipher = false;
        SecurityService.KEY = null;
        HeaderHelper.SessionId = null;
		string sectionId = null;
		string sectionKey = null;
        int countError = 0;
		do {
			waite = true;
			APICheckStatus api = new APICheckStatus ();
            int statusCode = (int)Error.CONNECTION;
            var url = api.GetUrl();
            api.OnComplete = delegate(Dictionary<string, object> data) {
                statusCode = api.StatusCode;
				sectionId = JsonParser.GetString(data, "id");
				sectionKey = JsonParser.GetString(data, "ssk");
                if (!string.IsNullOrEmpty(sectionId) && !string.IsNullOrEmpty(sectionKey)) {
                    Logger.Log("sessionId and sectionKey received");
                    NativeHelper.RSADecrypt(sectionKey, gameObject.name, "OnGetKeySuccess", "OnGetKeyFailed");
                } else {
                    didFinish = false;
                    waite = false;
                }
            };
            api.OnErrorGUI = delegate(APIBase<Dictionary<string, object>> apiRef, string s) {
                statusCode = api.StatusCode;
                if (apiRef.StatusCode == GameDefine.SYSTEM_MAINTENANCE_STATUS_CODE)
                {
                    didFinish = true;
                    waite = false;
                    return;
                }
                else
                {
                    if (apiRef.StatusCode != (int)Error.CONNECTION)
                    {
                        countError++;
                    }
                    didFinish = false;
					waite = false;
                }
            };
			api.Request ();
			while (waite) {
				yield return null;
			}
			if (!didFinish) {
                bool continueRetry = false;
                bool showSendLog = countError >= 3;
                Instance.HideLoading();
                Instance.ShowApiError(statusCode, (object[] args) => {
                    if (showSendLog) {
                        countError = 0;
                        sectionId = null;
                        didFinish = true;
                    }
                    continueRetry = true;
                }, showSendLog, url);
                while (!continueRetry) {
                    yield return null;
                }
			}
			if (didFinish) {
				Instance.HideLoading();
			} else {
				Instance.ShowLoading (false);
			}
		} while (!didFinish);
        if (SecurityService.IsCipher && !string.IsNullOrEmpty(SecurityService.KEY)) {
            TimeHelper.UpdateAyncNtpTime();
            HeaderHelper.SessionId = sectionId;
            success(sectionId, sectionKey);
        } else {
            success(null, null);
        }
        inCheckingStatus = false;
	}

	public void OnGetKeySuccess(string key) {
		Logger.Log("Get key success");
        if (key != null && key != string.Empty) {
            SecurityService.KEY = key;
            SecurityService.IsCipher = true;
            didFinish = true;
            waite = false;
        } else {
            OnGetKeyFailed(string.Empty);
        }
	}

    public void UpdateMediaSource() {
        Logger.Log("UpdateMediaSource");
        var userInfoService = SF.Get<UserInfoService>(); 
        if (userInfoService == null) {
            return;
        }
        var userInfo = userInfoService.FindOne();
        if (userInfo != null && string.IsNullOrEmpty(userInfo.MediaSource)) {
            string mediaSource = AppsFlyerTracking.MediaSource();
            Logger.Log("AppsFlyerTracking UpdateMediaSource mediasource: " + mediaSource);
            if (!string.IsNullOrEmpty(mediaSource)) {
                userInfo.MediaSource = mediaSource;
                var campaign = AppsFlyerTracking.Campaign();
                Logger.Log("AppsFlyerTracking UpdateMediaSource campaign: " + campaign);
                if (campaign != null) {
                    userInfo.Campaign = campaign;
                }
                SF.Get<UserInfoService>().UpdateUserInfo(userInfo);

                #if NON_IAN
                #else
                ThreadUtil.ForceRunMainThread(() => {
                    GoogleAnalyticHelper.getInstance().AddCustomDimension (GADefine.CustomDimemsions.APPSFLYER_MEDIA_SOURCE, mediaSource);
                    GoogleAnalyticHelper.getInstance().AddCustomDimension (GADefine.CustomDimemsions.APPSFLYER_CAMPAIGN, campaign);
                });
                #endif
            }
        }
    }

    public void OnGetKeyFailed(string param) {
        SecurityService.IsCipher = false;
        didFinish = false;
        waite = false;
    }
    #endregion

    #region Input - multi touch
    public int _mainThreshold = 25;
    public int mainThreshold {
        get {
            if (_mainThreshold != UnityEngine.EventSystems.EventSystem.current.pixelDragThreshold) {
                _mainThreshold = CalculationThreshold();
            }
            return _mainThreshold;
        }
        set {
            _mainThreshold = value;
        }
    }
    public int CalculationThreshold() {
        int value = 20;
        if (UnityEngine.EventSystems.EventSystem.current != null) {
            value = (int)(GameDefine.DRAG_THRESHOLD_CM * Screen.dpi / 2.54f);
            if (value <= 0) {
                value = 25;
            }

            UnityEngine.EventSystems.EventSystem.current.pixelDragThreshold = value;
        }
        return value;
    }
    #endregion

    #region inherit
    public void ShowWebViewLoadError() {
        UIIndicator.Hide();
        UILoading.Hide();
        ShowForceMessageDialog(string.Empty, GameDefine.SYNC_ERROR);
    }
    #endregion

    public List<ContextEnum> animationScenes = new List<ContextEnum> {
        ContextEnum.SCENE_ANIMATION_GACHA,
        ContextEnum.SCENE_ANIMATION_EVOLUTION,
        ContextEnum.SCENE_ANIMATION_FUSION,
		ContextEnum.SCENE_ANIMATION_NEW_MONSTER,
        ContextEnum.SCENE_ANIMATION_REBIRTH,
        ContextEnum.SCENE_ANIMATION_STRENGTHEN,
        ContextEnum.SCENE_GACHA_RESULT,
        ContextEnum.SCENE_ANIMATION_AWAKE
    };

    public void OnWebViewClick(string link) {
		Logger.Log("OnWebViewClick " + link);
		CountUserClickAction countUserClickAction = new CountUserClickAction(CountUserClickAction.ClickTargetTypeEnum.WEBVIEW, link);
		countUserClickAction.Write();
		LANBETOLogBuilder builder = new LANBETOLogBuilder();
		builder.SetName("COUNT_USER_CLICK")
			.Append("click_target_type", countUserClickAction.ClickTargetType)
			.Append("target_value", countUserClickAction.TargetValue)
			.Append("raw_value", countUserClickAction.RawValue);
		LANBETOLog.LogEvent(builder);
    }

    public void JSD(string data) {
        Logger.Log("JSD: " + data);
        if (string.IsNullOrEmpty(data)) {
            AndroidInterface.Instance.SetAJC(string.Empty);
        }
        string result = SecurityService.DecryptStringFromBase64(data);
        if (result == null) {
            AndroidInterface.Instance.SetAJC(string.Empty);
        } else {
            AndroidInterface.Instance.SetAJC(result);
        }
    }

    public void JSE(string data)
    {
        Logger.Log("JSE: " + data);
        if (string.IsNullOrEmpty(data))
        {
            AndroidInterface.Instance.SetAJC(string.Empty);
        }
        string result = SecurityService.EncryptStringToBase64(data);
        if (result == null)
        {
            AndroidInterface.Instance.SetAJC(string.Empty);
        }
        else
        {
            AndroidInterface.Instance.SetAJC(result);
        }
    }

    #region EventHandler
    public bool IsSceneAnimation(ContextEnum context) {
        foreach (var ani in animationScenes) {
            if (ani == context)
                return true;
        }
        return false;
    }

    #endregion

    #region Firebase

    public void InitializeFirebase()
    {
        Firebase.Messaging.FirebaseMessaging.TokenRegistrationOnInitEnabled = false;
        FirebaseMessaging.MessageReceived += OnMessageReceived;
        FirebaseMessaging.TokenReceived += OnTokenReceived;

        Debug.LogWarning("Firebase Messaging Initialized");

        // This will display the prompt to request permission to receive
        // notifications if the prompt has not already been displayed before.
        Firebase.Messaging.FirebaseMessaging.RequestPermissionAsync().ContinueWith(
          task => {
              Debug.LogWarning("FIREBASE RequestPermissionAsync DONE ");
          }
        );
    }

    // Handle messages while the app is running.
    public virtual void OnMessageReceived(object sender, MessageReceivedEventArgs e)
    {
        Debug.LogWarning("FIREBASE Received  a new message: ");
    }

    public virtual void OnTokenReceived(object sender, Firebase.Messaging.TokenReceivedEventArgs token)
    {
        Debug.LogWarning(string.Format("FIREBASE Received Registration Token token = " + token.Token));
        this.ReceiveRemotePushDeviceToken(token.Token);
    }

    #endregion
}
