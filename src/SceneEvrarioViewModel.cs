/*
 * Drives the PvP mode screen, where the player picks a team by scrolling, sees its totals and then
 * creates, searches or auto-joins a room under either the arena or the evrario rule set. Scene
 * arguments set the rule and whether to open the rule picker, and reloadUiWithMode applies the
 * rule to the buttons, titles and layout and starts polling. Every 3 seconds Search asks
 * MultiManager for a matching room. Results set _preShowNotify, and Update copies that flag into
 * the badge while the screen is shown. BeforeShow connects to the server, and AfterHide stops the
 * badge and detaches the MultiManager callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using Gameprotobuf;
using PvPData;
using UnityEngine.Events;
using Foundation.Databinding.Model;

/// <summary>
/// ビューモデル保持クラス
/// </summary>
public class SceneEvrarioViewModel : SceneContext
{
    /// <summary>
    /// 画面遷移中かどうかのフラグ
    /// </summary>
    private bool isSwitchState;

    /// <summary>
    /// 自動スクロールコントロールスクリプト
    /// </summary>
    public LoopScrollViewEvrario scrControl;

    /// <summary>現在編集中のチームが変更されたかどうか</summary>
    private bool isChangeCurrentTeam;

    /// <summary>
    /// True selects the arena rule set; false selects the evrario rules. It drives which buttons and
    /// titles reloadUiWithMode shows.
    /// </summary>
    public bool isPvpArenaRule;

    //Whether to open to check rule or not
    public bool isShowChoseRule;

    /// <summary>背景</summary>
    public GameObject btnBg;

    /// <summary>自動参加ボタン</summary>
    public GameObject btnAutojoin;

    /// <summary>ルーム作成ボタン</summary>
    public GameObject btnCreate;

    /// <summary>ルーム探すボタン</summary>
    public GameObject btnSearch;

    /// <summary>対外戦 title</summary>
    public GameObject textTitleEvrario;

    /// <summary>Arena title</summary>
    public GameObject textTitleArena;

    /// <summary>Arena btn</summary>
    public GameObject btnChangeArena;

    /// <summary>EvraRio btn</summary>
    public GameObject btnChangeEvraRio;

    #region Models

    /// <summary>
    /// Bindings read this field, and Update overwrites it every frame from _preShowNotify while the
    /// scene is shown.
    /// </summary>
    [SerializeField] private bool _showBadgeNotifyRoom;
    /// <summary>
    /// Room status display mark
    /// </summary>
    public bool ShowBadgeNotifyRoom
    {
        get { return _showBadgeNotifyRoom; }
        set
        {
            _showBadgeNotifyRoom = value;
            NotifyProperty("ShowBadgeNotifyRoom", value);
        }
    }

    [SerializeField] private long _hp;

    /// <summary>
    /// HP
    /// </summary>
    public long HP
    {
        get { return _hp; }
        set
        {
            _hp = value;
            NotifyProperty("HP", value);
        }
    }

    [SerializeField] private long _atk;

    /// <summary>
    /// ATK
    /// </summary>
    public long ATK
    {
        get { return _atk; }
        set
        {
            _atk = value;
            NotifyProperty("ATK", value);
        }
    }

    [SerializeField] private long _def;

    /// <summary>
    /// DEF
    /// </summary>
    public long DEF
    {
        get { return _def; }
        set
        {
            _def = value;
            NotifyProperty("DEF", value);
        }
    }

    [SerializeField] private long _speed;

    /// <summary>
    /// SPEED
    /// </summary>
    public long SPEED
    {
        get { return _speed; }
        set
        {
            _speed = value;
            NotifyProperty("SPEED", value);
        }
    }

    [SerializeField] private AppData.UserTeam _curTeam;
    /// <summary>
    /// 探索ボタンに表示
    /// </summary>
    public AppData.UserTeam CurTeam
    {
        get { return _curTeam; }
        set
        {
            _curTeam = value;
            NotifyProperty("CurTeam", value);
        }
    }

    /// <summary>
    /// Not serialized. BeforeShow and OnPageChange set it from the team Id.
    /// </summary>
    private int _team;
    /// <summary>
    /// 現在のチーム選択フラグ
    /// </summary>
    public int Team
    {
        get
        {
            return _team;
        }
        set
        {
            _team = value;
            NotifyProperty("Team", value);
        }
    }

    [SerializeField] private bool _blockStart;
    public bool BlockStart
    {
        get { return _blockStart; }
        set
        {
            _blockStart = value;
            NotifyProperty("BlockStart", value);
        }
    }

    #endregion

    /// <summary>
    /// Services are fetched once, when the component is constructed, and reused afterwards.
    /// </summary>
    private TeamService teamService = SF.Get<TeamService>();
    private UserInfoService userInfoService = SF.Get<UserInfoService>();
    private CustomTutorialService cutomTutorialService = SF.Get<CustomTutorialService>();


    /// <summary>
    /// Applies isPvpArenaRule to the screen. Autojoin, the evrario title and the arena switch
    /// button show only under evrario rules. It also restarts polling. Under arena rules the
    /// background is 232 high at y -691 and both buttons sit at y -117. Under evrario rules the
    /// background is 430 high at y -791 and the buttons sit at y -315, so both buttons drop by the
    /// same 198 that the background grows.
    /// </summary>
    private void reloadUiWithMode()
    {
        btnAutojoin.SetActive(!isPvpArenaRule);
        textTitleEvrario.SetActive(!isPvpArenaRule);
        textTitleArena.SetActive(isPvpArenaRule);
        btnChangeArena.SetActive(!isPvpArenaRule);
        btnChangeEvraRio.SetActive(isPvpArenaRule);

        //Search again
        this.SearchRoom();

        if (isPvpArenaRule)
        {
            RectTransform bgRect = (RectTransform)this.btnBg.transform;
            bgRect.sizeDelta = new Vector2(715f, 232f);
            bgRect.anchoredPosition = new Vector3(0f, -691f, 0f);

            RectTransform createRect = (RectTransform)this.btnCreate.transform;
            createRect.anchoredPosition = (new Vector3(348f, -117f, 0f));

            RectTransform searchRect = (RectTransform)this.btnSearch.transform;
            searchRect.anchoredPosition = new Vector3(-71f, -117f, 0f);
        }
        else
        {
            RectTransform bgRect = (RectTransform)this.btnBg.transform;
            bgRect.sizeDelta = new Vector2(715f, 430f);
            bgRect.anchoredPosition = new Vector3(0f, -791f, 0f);

            RectTransform createRect = (RectTransform)this.btnCreate.transform;
            createRect.anchoredPosition = (new Vector3(348f, -315f, 0f));

            RectTransform searchRect = (RectTransform)this.btnSearch.transform;
            searchRect.anchoredPosition = new Vector3(-71f, -315f, 0f);
        }
    }

    /// <summary>
    /// The rule dialog is hidden before anything else. A reload then starts with no stale picker
    /// open.
    /// </summary>
    public override void OnReloadHide(params object[] args)
    {
        //prevent bug when click reload too fast
        SceneManager.Instance.HideDialog(ContextEnum.DIALOG_BATTLE_EVRARIO_RULE_CONFIRM, true);
        base.OnReloadHide(args);

        // The badge source and the badge itself are both cleared, so the old search result does
        // not show before a new one arrives.
        this._preShowNotify = false;
        this.ShowBadgeNotifyRoom = false;
        isShowChoseRule = false;

        // args[0] chooses arena (true) or evrario (false), and args[1] asks for the rule picker.
        // With args (false, true) the screen switches to evrario and the picker opens below. With
        // no args the previous rule stays. A value that is not a bool throws.
        if (args.Length > 0)
        {
            isPvpArenaRule = (bool)args[0];

            if (args.Length > 1)
            {
                isShowChoseRule = (bool)args[1];
            }
        }

        reloadUiWithMode();
        // The three callbacks are, in order, evrario chosen, arena chosen and closed. The flag is
        // cleared so AfterShow does not open the picker a second time.
        if (isShowChoseRule)
        {
            SearchRoom();
            SceneManager.Instance.ShowDialogPushWithoutHandle(ContextEnum.DIALOG_BATTLE_EVRARIO_RULE_CONFIRM,
                DialogContext.CreateCallBacks(OnCloseBattlePopupChoseEvrarioRule, OnCloseBattlePopupChoseArenaRule,OnCloseBattlePopup));

            isShowChoseRule = false;
        }
    }
    /// <summary>
    /// Assign parameter processing
    /// </summary>
    /// <param name="args">Assignment parameter</param>
    public override void PassParams(params object[] args)
    {
        // Parses the arguments just as OnReloadHide does but opens no dialog. isShowChoseRule
        // stays set, so AfterShow opens the picker once the screen is shown.
        base.PassParams(args);
        this._preShowNotify = false;
        this.ShowBadgeNotifyRoom = false;
        isShowChoseRule = false;
        if (args.Length > 0)
        {
            isPvpArenaRule = (bool)args[0];

            if (args.Length > 1)
            {
                isShowChoseRule = (bool)args[1];
            }
        }

        reloadUiWithMode();
    }

    /// <summary>
    /// Team editing button event
    /// </summary>
    public void OnSelectEditTeam()
    {
        // Marks the switch so BeforeHide does not save the team again and OnPageChange ignores
        // scroll events while leaving. The team is saved here before the edit scene opens.
        isSwitchState = true;
        teamService.SetCurrentTeam(scrControl.CurrentTeam.ToString());
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_EDIT_TEAM_MONSTER);
    }

    /// <summary>
    /// Get Footer button type
    /// </summary>
    protected override FooterButtonType ActiveFooterButton
    {
        get { return FooterButtonType.HOME; }
    }

    protected override void Awake()
    {
        base.Awake();

        // Set current page index
        if (scrControl != null)
        {
            // Team Ids are numeric strings. A non-numeric Id throws FormatException. The scroller
            // starts on the current team out of the total count.
            int currentTeamID = int.Parse(teamService.GetCurrentTeam().Id);
            int totalTeam = teamService.GetAllTeam().Count;
            scrControl.Init(currentTeamID, totalTeam);
        }

        // Add Listener handle
        this.RegisterListener<AppData.UserInfo>(OnChangeUserInfo);
        this.RegisterListener<AppData.UserTeam>(OnChangeUserTeam);
    }

    public void OnChangeUserInfo(AppData.UserInfo change)
    {
        // Only sets a flag. The next BeforeShow reads it to scroll back to the current team, then
        // clears it.
        isChangeCurrentTeam = true;
    }
    public void OnChangeUserTeam(AppData.UserTeam changeTeam)
    {
    }

    public void OnCloseBattlePopup(params object[] args)
    {
    }
    /// <summary>
    /// Choosing evrario also clears the badge state, so a badge from an arena search does not
    /// linger.
    /// </summary>
    public void OnCloseBattlePopupChoseEvrarioRule(params object[] args)
    {
        // The badge is cleared twice: StopSearch clears its source, and the property is cleared so
        // the change shows at once instead of on the next Update.
        isPvpArenaRule = false;
        reloadUiWithMode();
        StopSearch();
        ShowBadgeNotifyRoom = false;

    }
    public void OnCloseBattlePopupChoseArenaRule(params object[] args)
    {
        isPvpArenaRule = true;
        // Unlike the evrario choice, the badge state is kept here.
        reloadUiWithMode();
    }

    public override void BeforeShow()
    {
        base.BeforeShow();

        // After returning from a battle, the screen fader is made transparent and its canvas
        // disabled so it no longer covers the screen.
        if (SceneManager.Instance.isBattleBack)
        {
            if (SceneManager.Instance.ScreenFaderImg != null)
            {
                SceneManager.Instance.ScreenFaderImg.color = new Color(0, 0, 0, 0);
                SceneManager.Instance.ScreenFaderImg.GetComponent<Canvas>().enabled = false;
            }

            SceneManager.Instance.isBattleBack = false;
        }

        // Resets the leaving flag set by OnSelectEditTeam, so scroll events update the totals
        // again.
        isSwitchState = false;

        // Set Team id, total HP and ATK
        CurTeam = teamService.GetCurrentTeam();
        Team = int.Parse(CurTeam.Id);

        SetTotalIndex(CurTeam);

        // The scroller moves back to the current team only when user info changed while the screen
        // was away.
        if (isChangeCurrentTeam)
        {
            int currentTeamID = int.Parse(teamService.GetCurrentTeam().Id);
            scrControl.MoveTo(currentTeamID);
        }

        isChangeCurrentTeam = false;

        // In order to match mode, connect to the server
        MultiManager._Instance.Connect();
        MultiManager._Instance.OnSearchRoomNoResult = this.StopSearch;

        // Reset IsContinue
        if (MultiManager._Instance.IsContinue)
        {
            // An ongoing room is left only when a room message and a service both exist.
            MultiManager._Instance.IsContinue = false;

            if (MultiManager._Instance.CurRoomMsg != null && MultiManager._Instance.Service != null)
            {
                // Quit current room
                MultiManager._Instance.QuitRoom();
            }
        }

        SoundManager._Instance.PlayBgmPvP();

        // Re-enables the create, auto-join and search buttons, which return early while BlockStart
        // is true.
        BlockStart = false;

        //Close connection
        if(MultiManager._Instance.Service != null && MultiManager._Instance.Service.IsOpenOrConnecting)
        {
            // The connection opened above is closed 2 seconds later if it is still open or
            // connecting. BeforeHide cancels this if the screen hides first.
            Invoke("CloseConnection", 2f);
        }
    }
    
    //Close any connection if active after change view
    private void CloseConnection()
    {
        MultiManager._Instance.Service.CloseConnection();
    }

    public override void AfterShow()
    {
        base.AfterShow();

        //Check user state
        AppData.UserInfo userInfo = this.userInfoService.FindOne();
        
        // The rune exchange tutorial is offered only once 10 or more evrario points are held and
        // the main tutorial is finished.
        if (userInfo.EvraRioPoint >= 10)
        {
            //Check event exchange rune is open or not
            AppData.MasterCustomTutorial ct = this.cutomTutorialService.GetCustomTutorial(CustomTutorialType.EVRARIO_POINT_EXCHANGE_RUNE);
            if (ct != null && TutorialManager.IsFinishTutorial)
            {
                // Pop up Exchange Rune event
                bool isEx = false;
                // The tutorial dialog receives the master tutorial record and a false flag.
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CUSTOM_TUTORIAL, null, ct, isEx);
            }
        }

        // To display System Information Dialog when system information is updated
        SceneManager.Instance.SkipShowSystemDialog = false;
        SceneManager.Instance.IsShowChangeDeviceDialog = false;

        // Enable footer buttons
        SceneManager.Instance.MainMenuViewModel.FooterButtons[0].LockButton(false, false, false);
        SceneManager.Instance.MainMenuViewModel.FooterButtons[1].LockButton(false, false, false);

        if(!VersionControl.IsApplyPushMissionV2)
        {
            AppData.UserMission mission4 = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_4);

            if(mission4 != null && mission4.StatusType == MissionStatusTypeEnum.COMPLETED)
            {
                SceneManager.Instance.MainMenuViewModel.FooterButtons[2].LockButton(false, false, false);
                SceneManager.Instance.MainMenuViewModel.FooterButtons[3].LockButton(false, false, false);
                SceneManager.Instance.MainMenuViewModel.FooterButtons[5].LockButton(false, false, false);
            }
        }
        else {
            SceneManager.Instance.MainMenuViewModel.FooterButtons[2].LockButton(false, false, false);
            SceneManager.Instance.MainMenuViewModel.FooterButtons[3].LockButton(false, false, false);
            SceneManager.Instance.MainMenuViewModel.FooterButtons[5].LockButton(false, false, false);
        }

        SceneManager.Instance.MainMenuViewModel.FooterButtons[4].LockButton(false, false, false);

        // Opens the rule picker requested through PassParams. The steps are the same as in
        // OnReloadHide, and the flag is cleared afterwards.
        if (isShowChoseRule)
        {
            SearchRoom();
            SceneManager.Instance.ShowDialogPushWithoutHandle(ContextEnum.DIALOG_BATTLE_EVRARIO_RULE_CONFIRM,
                DialogContext.CreateCallBacks(OnCloseBattlePopupChoseEvrarioRule, OnCloseBattlePopupChoseArenaRule, OnCloseBattlePopup));

            isShowChoseRule = false;
        }
    }

    public override void AfterHide()
    {
        base.AfterHide();
        // The callbacks are removed so MultiManager stops calling into this hidden screen. Search
        // sets the result callback again on the next successful poll.
        StopSearch();
        MultiManager._Instance.OnSearchRoomCallback = null;
        MultiManager._Instance.OnSearchRoomNoResult = null;
    }

    /// <summary>
    /// Set HP and ATK
    /// </summary>
    /// <param name="curTeam">MonsterList</param>
    public void SetTotalIndex(AppData.UserTeam curTeam)
    {
        // All four totals come from the team record, and each one raises its own property
        // notification.
        HP = curTeam.TotalHP;
        ATK = curTeam.TotalATK;
        DEF = curTeam.TotalDEF;
        SPEED = curTeam.TotalSpeed;
    }

    /// <summary>
    /// The argument is ignored. The team is read from the scroller, whose CurrentTeam is the
    /// numeric team Id.
    /// </summary>
    public void OnPageChange(int a)
    {
        if (!isSwitchState)
        {
            int id = scrControl.CurrentTeam;
            Team = id;

            AppData.UserTeam team = teamService.FindById(id.ToString());
            CurTeam = team;
            SetTotalIndex(CurTeam);
        }
    }

    /// <summary>
    /// Room Create
    /// </summary>
    public void OnSelectCreatRoom()
    {
        // Only room creation checks rentals. If the check returns true, creation stops here.
        if (SF.Get<RentalService>().CheckAutoReturnRental())
        {
            return;
        }

        if (BlockStart)
        {
            return;
        }

        // An invalid team shows the not-enough-monster message and the scene does not change.
        if (teamService.IsValidTeam(scrControl.CurrentTeam.ToString()).result == BusinessResult.SUCCESS)
        {
            teamService.SetCurrentTeam(scrControl.CurrentTeam.ToString());
            // The room scene receives the select-mode action and the current rule, so it opens
            // with the arena or evrario rules.
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_EVRARIO_ROOM, PvPRoomAction.SELECT_MODE, this.isPvpArenaRule);
        }
        else
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.NOT_ENOUGH_MONSTER);
        }
    }

    /// <summary>
    /// AutoJoin
    /// </summary>
    public void OnSelectAutoJoin()
    {

        if (BlockStart)
        {
            return;
        }
        if (teamService.IsValidTeam(scrControl.CurrentTeam.ToString()).result == BusinessResult.SUCCESS)
        {
            teamService.SetCurrentTeam(scrControl.CurrentTeam.ToString());
            // Auto-join receives no rule argument. Its button is shown only under evrario rules.
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_PVP_AUTO_JOIN);
        }
        else
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.NOT_ENOUGH_MONSTER);
        }
    }

    public void OnSelectSearch()
    {
        if (BlockStart)
        {
            return;
        }

        if (teamService.IsValidTeam(scrControl.CurrentTeam.ToString()).result == BusinessResult.SUCCESS)
        {
            teamService.SetCurrentTeam(scrControl.CurrentTeam.ToString());
            // The room list receives the same room setting that Search uses, along with the
            // current rule.
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_EVRARIO_ROOM_LIST, new RoomSetting("EVRARIO_PLAY_TIMES"), this.isPvpArenaRule);
        }
        else
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.NOT_ENOUGH_MONSTER);
        }
    }

    public void OnBack()
    {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
    }

    public void OnChangeArenaRule()
    {
        // Both switch buttons do the same thing. They restart polling and open the picker, and the
        // chosen callback decides the rule.
        SearchRoom();
        SceneManager.Instance.ShowDialogPushWithoutHandle(ContextEnum.DIALOG_BATTLE_EVRARIO_RULE_CONFIRM,
                DialogContext.CreateCallBacks(OnCloseBattlePopupChoseEvrarioRule, OnCloseBattlePopupChoseArenaRule, OnCloseBattlePopup));
    }

    public void OnChangeEvraRioRule()
    {
        SearchRoom();
        SceneManager.Instance.ShowDialogPushWithoutHandle(ContextEnum.DIALOG_BATTLE_EVRARIO_RULE_CONFIRM,
                DialogContext.CreateCallBacks(OnCloseBattlePopupChoseEvrarioRule, OnCloseBattlePopupChoseArenaRule, OnCloseBattlePopup));
    }

    public override void BeforeHide()
    {
        base.BeforeHide();

        // Stops the delayed connection close scheduled in BeforeShow.
        CancelInvoke("CloseConnection");

        // Set current team when not to switch team edit prefab
        if (!isSwitchState)
        {
            // Saves the scrolled-to team unless leaving for team edit, which already saved it.
            teamService.SetCurrentTeam(scrControl.CurrentTeam.ToString());
        }
        // Hides the rule dialog along with the screen.
        SceneManager.Instance.HideDialog(ContextEnum.DIALOG_BATTLE_EVRARIO_RULE_CONFIRM, true);
    }




    #region Room search for notification badge

    public void SearchRoom()
    {
        // Runs Search right away and then every 3 seconds on this component.
        this.InvokeRepeating("Search", 0, 3f);
    }

    /// <summary>
    /// Does nothing unless the evrario mode scene is current. It reconnects when the socket has
    /// dropped, and searches only with a valid team. A result arrives through OnSearchRoomResult.
    /// </summary>
    void Search()
    {
        // Polling goes on while other scenes are current, but searches are sent only while this
        // mode scene is active.
        ContextEnum currentStateEnum = SceneManager.Instance.CurrentState.ContextEnum;
        if (currentStateEnum != ContextEnum.SCENE_EVRARIO_MODE)
        {
            return;
        }

        // Reconnects only when a service object exists, it is neither open nor connecting, and the
        // device reports some network reachability.
        if (MultiManager._Instance.Service != null && !MultiManager._Instance.Service.IsOpenOrConnecting
            && Application.internetReachability != NetworkReachability.NotReachable)
        {
            MultiManager._Instance.Connect();
        }

        if (MultiManager._Instance.Service != null && MultiManager._Instance.Service.IsOpen)
        {
            // The result callback is set on every poll, because AfterHide sets it to null.
            MultiManager._Instance.OnSearchRoomCallback = this.OnSearchRoomResult;

            if (teamService.IsValidTeam(scrControl.CurrentTeam.ToString()).result == BusinessResult.SUCCESS)
            {
                AppData.UserTeam team = teamService.FindById(scrControl.CurrentTeam.ToString());
                if (team != null)
                {
                    // Searches normal PvP rooms with the evrario play-times setting, the selected
                    // team's monsters and the current rule.
                    MultiManager._Instance.SearchRoomPvP(RoomType.PVP_NORMAL, new RoomSetting("EVRARIO_PLAY_TIMES"), false, team.UserMonsterList, 1, 1, false, false, isPvpArenaRule);
                }
            }
        }
    }

    void Update()
    {
        // The badge changes only while the screen status is SHOW. When the screen is hidden, the
        // last value stays.
        if (this.Status == ContextStatus.SHOW)
        {
            this.ShowBadgeNotifyRoom = _preShowNotify;
        }
    }

    /// <summary>
    /// Set true by any search result. StopSearch, OnReloadHide and PassParams clear it.
    /// </summary>
    bool _preShowNotify = false;
    public void OnSearchRoomResult(ShownRoom room)
    {
        // Show notification badge
        _preShowNotify = true;
    }

    /// <summary>
    /// Stop search match by rooms
    /// </summary>
    public void StopSearch()
    {
        _preShowNotify = false;
    }
    #endregion
}
