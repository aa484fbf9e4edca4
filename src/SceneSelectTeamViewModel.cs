/*
 * Drives the team-selection screen shown before a single-player stage: it receives the helper,
 * area and stage, fills the bound display properties, and hands the scroll control the saved teams
 * plus, when unlocked, a generated auto team. Most properties raise NotifyProperty so the view
 * updates. Tutorial ("push mission") checks run on every show and page change; CheckInPushMission
 * feeds a three-step lock/unlock sequence whose current step lives in a static field. Confirming a
 * team runs connectivity, maintenance, time-window, event and stage validation in order, opening
 * dialogs whose callbacks re-enter OnConfirmSelectTeam or StartBattle. BeforeHide stores the
 * chosen team and a preference so the auto-team page can be reopened.
 */
using System;
using System.Collections;
using UnityEngine;
using AppData;
using Battle;
using UnityEngine.UI;
using System.Collections.Generic;

public class SceneSelectTeamViewModel : SceneContext
{
    /// <summary>
    /// Services are fetched from SF once, when the scene object is created, and are shared by every
    /// method below.
    /// </summary>
    private TeamService teamService = SF.Get<TeamService>();
    private MissionService missionService = SF.Get<MissionService>();
    private StageService stageService = SF.Get<StageService>();
    private AreaService areaService = SF.Get<AreaService>();
    private MonsterService monsterService = SF.Get<MonsterService>();

    /// <summary>
    /// Objects switched on while the first tutorial mission (v1) or MISSION_VER2_5 (v2) is
    /// unfinished.
    /// </summary>
    public List<GameObject> Mission0;

    public GameObject RedArrow;
    /// <summary>
    /// Arrows pointing at the auto-team page, shown only in tutorial step 0.
    /// </summary>
    public GameObject[] RedArrowAutoTeams;
    public GameObject blockTapEdit;
    public GameObject blockTapNext;

    public UserInfoCommon HelperFriend;
    public UserArea userArea;
    public UserStage userStage;

    public LoopScrollViewTeamBattle scrControl;
    public EditTeamViewModel editTeamViewModel;
    public Animator BlinkCondition;

    // Auto-team v2
    private bool _showAutoTeamFeature = false;
    /// <summary>
    /// Static, so the tutorial step survives this scene being hidden and shown again; OnPageChange
    /// and CheckPushMissonV2 replay whatever step was last reached.
    /// </summary>
    static int stepMission11V2 = 0;
    /// <summary>
    /// Gates the extra auto-team page; set by CheckAutoTeamFeature from mission progress and forced
    /// true while the auto-team tutorial runs.
    /// </summary>
    public bool ShowAutoTeamFeature
    {
        get
        {
            return _showAutoTeamFeature;
        }
        set
        {
            _showAutoTeamFeature = value;
            NotifyProperty("ShowAutoTeamFeature", value);
        }
    }
    private UserMonster _helperMonster;
    public UserMonster HelperMonster
    {
        get
        {
            return _helperMonster;
        }
        set
        {
            _helperMonster = value;
            NotifyProperty("HelperMonster", value);
        }
    }

    private UserTeam _curTeam;

    public UserTeam CurTeam
    {
        get
        {
            return _curTeam;
        }
        set
        {
            _curTeam = value;
            NotifyProperty("CurTeam", value);
        }
    }
    private string _areaInfo = string.Empty;
    public string AreaInfo
    {
        get
        {
            return _areaInfo;
        }
        set
        {
            _areaInfo = value;
            NotifyProperty("AreaInfo", value);
        }
    }
    private string _areaImage = string.Empty;
    public string AreaImage
    {
        get
        {
            return _areaImage;
        }
        set
        {
            _areaImage = value;
            NotifyProperty("AreaImage", value);
        }
    }
    private string _attribute = string.Empty;
    public string Attribute
    {
        get
        {
            return _attribute;
        }
        set
        {
            _attribute = value;
            NotifyProperty("Attribute", value);
        }
    }
    private string _nickName = string.Empty;
    public string NickName
    {
        get
        {
            return _nickName;
        }
        set
        {
            _nickName = value;
            NotifyProperty("NickName", value);
        }
    }

    /// <summary>
    /// While true, OnConfirmSelectTeam returns at once; PassParams resets it to false.
    /// </summary>
    private bool _blockStart;
    public bool BlockStart
    {
        get
        {
            return _blockStart;
        }
        set
        {
            _blockStart = value;
            NotifyProperty("BlockStart", value);
        }
    }
    private bool _showCondition;
    public bool ShowCondition
    {
        get
        {
            return _showCondition;
        }
        set
        {
            _showCondition = value;
            NotifyProperty("ShowCondition", value);
        }
    }
    private bool _showPanelCondition;
    public bool ShowPanelCondition
    {
        get
        {
            return _showPanelCondition;
        }
        set
        {
            _showPanelCondition = value;
            NotifyProperty("ShowPanelCondition", value);
        }
    }

    private int _team;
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
    /// <summary>
    /// Set just before leaving the scene so that page-change events fired during the transition
    /// don't overwrite CurTeam.
    /// </summary>
    private bool isSwitchState;

    public GameObject BlockScreen;

    public void ActiveBlock(bool isActive)
    {
        if (BlockScreen != null)
        {
            BlockScreen.SetActive(isActive);
        }
    }

    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.HOME;
        }
    }
    private bool isInMission1 = false;
    private bool isInMission3 = false;
    private UserMonster KillerMonster;
    /// <summary>
    /// Runs one step of the auto-team tutorial, and only while CheckInPushMission reports 0
    /// (previous mission done, this one not). Step 0 locks editing, footer, back button, scrolling
    /// and Next, pointing the arrows at the auto team. Step 1 keeps the locks and either opens the
    /// intro dialog or goes straight to step 2. Step 2 removes all locks, shows the main arrow and
    /// ends the SetAnchoPos pinning loop.
    /// </summary>
    private void CheckPushMission11V2(int step)
    {
        int result = CheckInPushMission(GameDefine.MISSION_VER2_11);
        if (result != 0) return;
        stepMission11V2 = step;
        ShowAutoTeamFeature = true;
        switch (step)
        {
            case 0:
                blockTapEdit.SetActive(true);
                SceneManager.Instance.BlockAllFooter(true);
                LockBtnBack(true);
                scrControl.BlockScroll = true;
                blockTapNext.SetActive(true);
                RedArrow.SetActive(false);

                foreach (var item in RedArrowAutoTeams)
                {
                    item.SetActive(true);
                }

                break;
            case 1:
                blockTapEdit.SetActive(true);
                SceneManager.Instance.BlockAllFooter(true);
                LockBtnBack(true);
                scrControl.BlockScroll = true;
                blockTapNext.SetActive(true);
                if (CommonLogicManager.Instance.ShowPopUpAutoTeamIntro)
                {
                    // The dialog closes through OnCloseIntroAutoTeam, which clears the flag and
                    // calls step 2.
                    StartCoroutine(DelaysShowDialog());
                }
                    
                RedArrow.SetActive(false);

                foreach (var item in RedArrowAutoTeams)
                {
                    item.SetActive(false);
                }

                // When the intro was already seen, nothing else would reach step 2, so it is
                // called here directly.
                if (!CommonLogicManager.Instance.ShowPopUpAutoTeamIntro)
                    CheckPushMission11V2(2);
                break;
            case 2:
                blockTapEdit.SetActive(false);
                SceneManager.Instance.BlockAllFooter(false);
                LockBtnBack(false);
                scrControl.BlockScroll = false;
                blockTapNext.SetActive(false);
                RedArrow.SetActive(true);

                foreach (var item in RedArrowAutoTeams)
                {
                    item.SetActive(false);
                }
                scrControl.scrollRect.horizontal = true;
                // Stops by name the loop that PassParams started by name; a coroutine started by
                // name can only be stopped this way.
                StopCoroutine("SetAnchoPos");
                break;

        }
    }

    /// <summary>
    /// Blocks the header for one second so nothing can be tapped before the intro dialog opens. The
    /// dialog image id comes from the app settings config.
    /// </summary>
    private IEnumerator DelaysShowDialog()
    {
        SceneManager.Instance.HeaderViewModel.BlockScreen = true;
        yield return new WaitForSeconds(1f);
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_INTRODUCE_PUSH_MISSION, 
                                                DialogContext.CreateCallBacks(new Callback(OnCloseIntroAutoTeam)),
                                                SF.Get<MasterAppSettingService>().GetConfig<PushMissionResource>().AutoImageId);
        SceneManager.Instance.HeaderViewModel.BlockScreen = false;
    }

    /// <summary>
    /// Tutorial indicators for the v2 flow. Mission0 objects stay visible until MISSION_VER2_5 is
    /// done. The MISSION_VER2_11 state then picks one of three layouts: not yet reached (-1) hides
    /// the auto feature and rearms the intro popup; in progress (0) replays the stored step; passed
    /// (1) shows the auto feature with no arrow and no popup.
    /// </summary>
    private void CheckPushMissonV2()
    {
        UserMission userMission5 = missionService.GetUserMission(GameDefine.MISSION_VER2_5);

        if (userMission5 == null || userMission5.StatusType != MissionStatusTypeEnum.DONE)
        {
            foreach (var item in Mission0)
            {
                item.SetActive(true);
            }
        }

        int isInPushMission11 = CheckInPushMission(GameDefine.MISSION_VER2_11);
        if (isInPushMission11 < 0)
        {
            ShowAutoTeamFeature = false;
            RedArrow.SetActive(true);
            CommonLogicManager.Instance.ShowPopUpAutoTeamIntro = true;

            foreach (var item in RedArrowAutoTeams)
            {
                item.SetActive(false);
            }
        }
        else if (isInPushMission11 == 0)
        {
            CheckPushMission11V2(stepMission11V2);
        }
        else
        {
            ShowAutoTeamFeature = true;
            RedArrow.SetActive(false);
            CommonLogicManager.Instance.ShowPopUpAutoTeamIntro = false;

            foreach (var item in RedArrowAutoTeams)
            {
                item.SetActive(false);
            }
        }

        // Checked last so it can switch the arrow back on in special areas while the MY_PAGE push
        // mission is MISSION_VER2_18.
        var checkPush = missionService.CheckPushMission(SceneTypeEnum.MY_PAGE);
        if (checkPush != null && checkPush.Id == GameDefine.MISSION_VER2_18)
        {
            if (userArea != null)
            {
                if (userArea.MasterArea.AreaType == AreaTypeEnum.SPECIAL)
                {
                    RedArrow.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Tutorial indicators for the v1 flow. An unfinished MISSION_1 scrolls to team 1 and shows the
    /// Mission0 hints. MISSION_2 done with MISSION_3 pending also lights the arrow. Both cases
    /// return early, so the area checks below only run outside those missions.
    /// </summary>
    private void CheckPushMisson()
    {
        UserMission userMission0 = missionService.GetUserMission(GameDefine.MISSION_1);
        UserMission userMission1 = missionService.GetUserMission(GameDefine.MISSION_2);
        UserMission userMission2 = missionService.GetUserMission(GameDefine.MISSION_3);
        isInMission1 = false;
        isInMission3 = false;

        if (userMission0 != null && userMission0.StatusType != MissionStatusTypeEnum.DONE)
        {
            isInMission1 = true;
            scrControl.MoveTo(1);
        }

        if (isInMission1)
        {
            foreach (var item in Mission0)
            {
                item.SetActive(true);
            }

            scrControl.BlockScroll = false;
        }

        if (userMission1 != null && userMission2 != null && userMission1.StatusType == MissionStatusTypeEnum.DONE && userMission2.StatusType != MissionStatusTypeEnum.DONE)
        {
            isInMission3 = true;
        }

        if (isInMission1 || isInMission3)
        {
            RedArrow.SetActive(true);
            return;
        }

        // In area "2" the arrow shows only while the stage is uncompleted and MISSION_5, or
        // failing that MISSION_ID_65, is unfinished. Any other area shows it only when the area's
        // guerrilla badge flag is set.
        if (userArea.Id == "2")
        {
            if (userStage != null && userStage.StatusType != QuestStatusTypeEnum.COMPLETED)
            {
                userMission0 = missionService.GetUserMission(GameDefine.MISSION_5);
                if (userMission0 != null && userMission0.StatusType != MissionStatusTypeEnum.DONE)
                {
                    RedArrow.SetActive(true);
                }
                else
                {
                    userMission0 = missionService.GetUserMission(GameDefine.MISSION_ID_65);
                    if (userMission0 != null && userMission0.StatusType != MissionStatusTypeEnum.DONE)
                        RedArrow.SetActive(true);
                    else
                        RedArrow.SetActive(false);
                }
            }
            else
            {
                RedArrow.SetActive(false);
            }
        }
        else
        {
            if (userArea.IsShowBadgeGuerrilla)
            {
                RedArrow.SetActive(true);
            }
            else
            {
                RedArrow.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The bounce and badge-fade loops are started by name so BeforeHide can stop them by name.
    /// </summary>
    public override void AfterShow()
    {
        base.AfterShow();
        ActiveBlock(false);
        StartCoroutine("LocalYExpire");
        scrControl.CanScroll();

        // PassParams turns horizontal scrolling off; it is turned back on here unless the
        // auto-team tutorial is in progress, where step 2 turns it on instead.
        int isInPushMission11 = CheckInPushMission(GameDefine.MISSION_VER2_11);
        if (isInPushMission11 != 0)
        {
            scrControl.scrollRect.horizontal = true;
        }

        StartCoroutine("CheckHaveBlockScreen");
        SceneManager.Instance.SkipShowSystemDialog = false;
        StartCoroutine("AlphaExpire");
    }

    /// <summary>
    /// After GameDefine.TIME_UNLOCK_SCREEN seconds, clears a fade lock or battle-return flag still
    /// left set, hides the fader canvas and clears the scene history.
    /// </summary>
    private IEnumerator CheckHaveBlockScreen()
    {
        yield return new WaitForSeconds(GameDefine.TIME_UNLOCK_SCREEN);
        if (SceneManager.Instance.isLockScreenFade || SceneManager.Instance.isBattleBack)
        {
            SceneManager.Instance.isLockScreenFade = false;
            SceneManager.Instance.isBattleBack = false;
            if (SceneManager.Instance.ScreenFaderImg != null)
            {
                SceneManager.Instance.ScreenFaderImg.color = new Color(0f, 0f, 0f, 0f);
                SceneManager.Instance.ScreenFaderImg.GetComponent<Canvas>().enabled = false;
            }
            SceneManager.Instance.ClearHistory();
        }
    }

    /// <summary>
    /// Listeners are registered before load so changes that arrive before the scene is shown are
    /// still caught.
    /// </summary>
    public override void BeforeLoad()
    {
        base.BeforeLoad();
        RegisterListener<UserInfo>(OnChangeUserInfo);
        RegisterListener<UserTeam>(OnChangeUserTeam);
        OnBtnBackClick += OnClickBack;
    }

    public void OnChangeUserTeam(UserTeam changeTeam)
    {
        changeTeam = teamService.FindById(changeTeam.Id);
    }

    /// <summary>
    /// Only sets a flag; the next BeforeShow scrolls to the current team.
    /// </summary>
    public void OnChangeUserInfo(UserInfo change)
    {
        isChangeCurrentTeam = true;
    }

    /// <summary>
    /// Going to battle uses the black fade; every other destination uses the normal fade.
    /// </summary>
    protected override IEnumerator HideTransition()
    {
        yield return null;
        if (SceneManager.Instance.NextState == ContextEnum.SCENE_BATTLE)
        {
            yield return StartCoroutine(FadeOutBlack());
            yield break;
        }
        else
        {
            yield return StartCoroutine(FadeOut());
        }
    }
    /// <summary>
    /// Set by OnChangeUserInfo and cleared by the BeforeShow that acts on it.
    /// </summary>
    bool isChangeCurrentTeam = false;
    /// <summary>
    /// Set when OnConfirmSelectTeam has already saved the current team, so BeforeHide does not save
    /// it again.
    /// </summary>
    bool isChangeSetCurrentTeam = false;
    /// <summary>
    /// Team is parsed from the team id, so ids must be numeric strings, for example "3" gives Team
    /// 3.
    /// </summary>
    public override void BeforeShow()
    {
        base.BeforeShow();
        SkipCheckTicketAgain = false;
        isSwitchState = false;
        CurTeam = teamService.GetCurrentTeam();
        Team = int.Parse(CurTeam.Id);
        if (isChangeCurrentTeam)
        {
            isChangeCurrentTeam = false;
            scrControl.MoveTo(Team);
        }
        isChangeSetCurrentTeam = false;

        UserPreferenceService _userPrefs = SF.Get<UserPreferenceService>();
        // BeforeHide sets this preference when the last team shown was the generated auto team, so
        // returning reopens that page and finishes the tutorial at step 2.
        bool AUTOTEAM_SELECT = _userPrefs.GetBool("AUTOTEAM_SELECT", false);
        if (AUTOTEAM_SELECT)
        {
            scrControl.MoveTo(scrControl.maxUserTeam);

            CheckPushMission11V2(2);
        }

        // A killer monster or a recommended area means the auto team should be shown straight
        // away.
        if (KillerMonster != null || CommonLogicManager.Instance.RecommendArea != null)
        {
            OnAutoTeam();
        }

        if (!VersionControl.IsApplyPushMissionV2)
            CheckPushMisson();
        else
            CheckPushMissonV2();
    }

    /// <summary>
    /// For a retry of a completed stage, PassParams kept the arguments, so back goes to helper
    /// selection with them; otherwise the usual history back is used.
    /// </summary>
    public void OnClickBack()
    {
        if (CommonLogicManager.Instance.PassParamsSingleRetry != null)
        {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_HELPER_SELECTION, CommonLogicManager.Instance.PassParamsSingleRetry.CovertToPassParamsHelper());
        }
        else
        {
            SceneManager.Instance.SwitchBackState();
        }
    }

    /// <summary>
    /// CurrentTeam is 1-based, so team 2 reads listUserTeam[1]. The tutorial step is replayed so
    /// its locks stay in place after scrolling.
    /// </summary>
    public void OnPageChange(int pageIndex)
    {
        if (!isSwitchState)
        {
            int team = scrControl.CurrentTeam;
            Team = team;
            CurTeam = scrControl.listUserTeam[team - 1];
            CheckPushMission11V2(stepMission11V2);
        }
    }

    /// <summary>
    /// The auto team's id (maxTeam + 1) is not known to teamService, so FindById returning null
    /// means the auto page was showing.
    /// </summary>
    public override void BeforeHide()
    {
        base.BeforeHide();
        CommonLogicManager.Instance.RecommendArea = null;
        UserPreferenceService _userPrefs = SF.Get<UserPreferenceService>();

        UserTeam teamCurrent = teamService.FindById(CurTeam.Id);
        if (teamCurrent == null)
        {
            _userPrefs.SetBool("AUTOTEAM_SELECT", true);
        }
        else
        {
            _userPrefs.SetBool("AUTOTEAM_SELECT", false);
        }

        // Saves the team that was showing as current unless OnConfirmSelectTeam already saved it.
        if (!isChangeSetCurrentTeam)
        {
            teamService.SetCurrentTeam(scrControl.CurrentTeam.ToString());
        }
        StopCoroutine("LocalYExpire");
        StopCoroutine("AlphaExpire");
    }

    public void OnCloseIntroAutoTeam(object[] args)
    {
        CommonLogicManager.Instance.ShowPopUpAutoTeamIntro = false;
        CheckPushMission11V2(2);
    }

    /// <summary>
    /// The auto team is the last page (maxUserTeam); tutorial step 1 starts from there.
    /// </summary>
    public void OnAutoTeam()
    {
        scrControl.MoveTo(scrControl.maxUserTeam);
        CheckPushMission11V2(1);
    }

    /// <summary>
    /// Does nothing while tutorial mission 1 runs. On the last page with a virtual auto team, it
    /// scrolls one page left instead of opening the editor.
    /// </summary>
    public void OnEditTeamClick()
    {
        if (!isInMission1)
        {
            if (ShowAutoTeamFeature && scrControl.CurrentTeam == scrControl.listDot.Count)
            {
                if (scrControl.VirtualTeam != null)
                {
                    scrControl.MoveLeft();
                    return;
                }
            }
            isSwitchState = true;
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_EDIT_TEAM_MONSTER);
        }
    }

    public void MoveToMypage()
    {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
    }

    /// <summary>
    /// Checks run in a fixed order and each failure returns: start blocked, no network, quest
    /// maintenance, then area time window (skipped for ticket events). Only then is the team saved
    /// and the event and stage checks run. Dialog callbacks either set skip flags and call this
    /// method again, or call StartBattle.
    /// </summary>
    public void OnConfirmSelectTeam()
    {
        string currentTeam = scrControl.CurrentTeam.ToString();
        if (BlockStart)
        {
            return;
        }
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            SceneManager.Instance.ShowApiError((int)Error.CONNECTION, null);
            SkipCheckTicketAgain = false;
            _skipCheckEvent = false;
            return;
        }
        // CheckMaintenScene is taken to return true when the quest maintenance entry applies,
        // ending the attempt here.
        if (SceneManager.Instance.CheckMaintenScene(MaintenanceData.MaintenanMap[MaintenanContextEnum.QUEST][0]))
        {
            return;
        }
        var isExpired = !areaService.CheckInTimeArea(userArea);
        if (!IsTicketEvent && isExpired)
        {
            string timeAreaText = areaService.GetTextAreaDailyAndGuerrillaQuest(userArea);
            // Daily or guerrilla areas with a time text get the reset-time message; others get the
            // generic expired message. Both go back to My Page when closed.
            if (! string.IsNullOrEmpty(timeAreaText))
            {
                SceneManager.Instance.ShowMessageDialog(" ", string.Format(GameDefine.RESET_PER_DAY_AREA, timeAreaText), delegate (object[] p) { MoveToMypage(); });
            }else
                SceneManager.Instance.ShowMessageDialog(GameDefine.EXPIRED_AREA, string.Empty, delegate (object[] p) { MoveToMypage(); });
            return;
        }
        isChangeSetCurrentTeam = true;
        teamService.SetCurrentTeam(currentTeam);
        // The event banner appears only once per confirmation: OnConfirmCheckEvent sets
        // _skipCheckEvent and calls this method again, so the banner is skipped the second time.
        if (IsTicketEvent && !_skipCheckEvent && userArea.MasterArea.AreaType == AreaTypeEnum.EVENT)
        {
            BusinessResult validateArea = areaService.ValidateArea(userArea.Id);
            MasterMonster monster = monsterService.FindMasterMonsterById(userArea.MasterArea.DropMonsterId);
            if (monster != null && validateArea.result == BusinessResult.SUCCESS)
            {
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_EVENT_BANNER,
                    DialogContext.CreateCallBacks(new Callback(OnConfirmCheckEvent), new Callback(OnCancelCheckEvent)),
                    DialogEventBannerViewModel.DialogEventType.UnlockEvent, monster, userArea.MasterArea.Title
                    );
                return;
            }
        }


        UserTeam userTeam = scrControl.listUserTeam[scrControl.CurrentTeam - 1];

        // The last argument asks the stage check to include the ticket check for non-event areas.
        // SkipCheckTicketAgain lets the battle start even when validation fails, once the user has
        // already agreed to a ticket or event dialog.
        BusinessResult bResult = stageService.PlayStageValidate(userStage.StageId, userTeam, false, !IsTicketEvent);
        if (bResult.result == BusinessResult.SUCCESS || SkipCheckTicketAgain)
        {
            StartBattle();
        }
        else if (bResult.errorMessage == BusinessResult.ERROR_MESSAGE_CONDITION_STAGE)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_SHOW_CONDITION, null, GameDefine.MULTI_QUEST_LIMIT_SELECTTEAM, false, userStage.MasterStage, true);
            
        }
        else if (bResult.errorMessage == BusinessResult.ERROR_MESSAGE_NOT_ACTIVE_TICKET)
        {
            TicketService ticketService = SF.Get<TicketService>();
            // With tickets held, the ticket-use dialog is offered; with none, the user is asked to
            // spend diamonds instead, through OnAcceptUsedDiamond.
            UserQuestTicket t = ticketService.FindById(userArea.MasterArea.TicketId);
            if (t != null && t.Quantity > 0)
            {
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_USE_TICKET_CONFIRM,
                    DialogContext.CreateCallBacks(new Callback(OnConfirmUseTicket), new Callback(OnCancelUseTicket)),
                    userArea);
            }
            else
            {
                SceneManager.Instance.ShowConfirmDialog(string.Format(GameDefine.USE_DIAMOND_PLAY_BATTLE_TITLE, userArea.AreaName), string.Empty, new Callback(OnAcceptUsedDiamond));
            }
        }
        else if (bResult.errorMessage == BusinessResult.ERROR_MESSAGE_TEAM_INVALID)
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.TITLE_VALIDATE_TEAM, GameDefine.CONTENT_VALIDATE_TEAM);
        }
        else if (bResult.errorMessage == BusinessResult.ERROR_MESSAGE_AREA_EXPIRED)
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.EXPIRED_AREA, string.Empty, new Callback(OnExpiredTicketConfirm));
        }
        else if (userArea.MasterArea.AreaType == AreaTypeEnum.TICKET)
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.EXPIRED_TICKET, string.Empty, new Callback(OnExpiredTicketConfirm));
        }
        else if (bResult.errorMessage == BusinessResult.ERROR_MESSAGE_RENTAL_IN_STAGE_EXCELLENT)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CONFIRM_ARENA, DialogContext.CreateCallBacks(new Callback(OnEditTeam)), GameDefine.INVALID_RENTAL_IN_STAGE_EXCELLENT_TITLE, GameDefine.INVALID_RENTAL_IN_STAGE_EXCELLENT_MSG, GameDefine.BTN_OK_TEAM_INVALID, GameDefine.BTN_CANCEL_TEAM_INVALID);
        }
    }
    public void OnEditTeam(params object[] args)
    {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_EDIT_TEAM_MONSTER);
    }
    public void OnConfirmLowSetting(params object[] args)
    {
        DeviceHelper.memoryWarning = true;
        StartBattle();
    }

    private bool SkipCheckTicketAgain = false;
    public bool IsTicketEvent;
    public bool IsSubtractTicket = false;
    /// <summary>
    /// Marks the run as paid for: OnStartBattle shows one diamond deducted when no ticket is left.
    /// </summary>
    public void OnAcceptUsedDiamond(params object[] args)
    {
        IsSubtractTicket = true;
        StartBattle();
    }
    public void OnCancelLowSetting(params object[] args)
    {
        StartBattle();
    }
    /// <summary>
    /// Checks the first monster of the selected team. An attribute mismatch with the stage wins
    /// over the king-boss warning; both dialogs continue to OnStartBattle on confirm, and with no
    /// warning it is called directly.
    /// </summary>
    public void StartBattle()
    {
        UserTeam userTeam = scrControl.listUserTeam[scrControl.CurrentTeam - 1];

        if (userTeam != null && userTeam.UserMonsterList.Count > 0
            && stageService.CheckAlertAttributeWarning(userTeam.UserMonsterList[0], userStage))
        {
            string nameAttribute = GetTextAttribute(userTeam.UserMonsterList[0].AttributeType);
            string nameAreaAttribute = GetTextAttribute(userArea.AreaAttribute);
            string msg = string.Format(GameDefine.MESSAGE_DIALOG_ALERT_ATTRIBUTE, nameAttribute, nameAreaAttribute);
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_ATTRIBUTE_WARNING,
                DialogContext.CreateCallBacks(new Callback(OnStartBattle)),
                msg);
        }
        else if (userTeam != null && userTeam.UserMonsterList.Count > 0
            && stageService.CheckAlertKingBossTeamWarning(userTeam.UserMonsterList[0], userStage))
        {
            string msg = GameDefine.MESSAGE_DIALOG_ALERT_KINGBOSS_TEAM;
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_KINGBOS_TEAM_WARNING,
                DialogContext.CreateCallBacks(new Callback(OnStartBattle)),
                string.Empty,
                msg,
                GameDefine.MESSAGE_DIALOG_ALERT_KINGBOSS_TEAM_OK,
                GameDefine.MESSAGE_DIALOG_ALERT_KINGBOSS_TEAM_CANCEL);
        }
        else
        {
            OnStartBattle(new object[] { });
        }
    }
    /// <summary>
    /// Stamina, and a diamond when paying without tickets, are deducted in the header for display
    /// only. The scene switch is skipped if this scene is no longer shown or a fade or
    /// battle-return is in progress.
    /// </summary>
    private void OnStartBattle(params object[] args)
    {
        isSwitchState = true;
        SceneManager.Instance.HeaderViewModel.FakeDownStamina(userStage.StaminaCost);
        if (IsSubtractTicket)
        {
            UserQuestTicket t = SF.Get<TicketService>().FindById(userArea.MasterArea.TicketId);
            if (t != null && t.Quantity == 0)
            {
                SceneManager.Instance.HeaderViewModel.FakeDownDiamond(1);
            }
        }
        if (Status != ContextStatus.SHOW || SceneManager.Instance.isLockScreenFade || SceneManager.Instance.isBattleBack)
        {
            return;
        }
        UserTeam userTeam = scrControl.listUserTeam[scrControl.CurrentTeam - 1];
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_BATTLE, Battle.BattleType.SINGLE, userArea, userStage, HelperFriend, IsSubtractTicket, userTeam.UserMonsterList);
    }

    /// <summary>
    /// Any attribute other than fire or water gets the tree text.
    /// </summary>
    private string GetTextAttribute(AttributeTypeEnum type)
    {
        switch (type)
        {
            case AttributeTypeEnum.FIRE:
                return GameDefine.MESSAGE_FIRE_ATTRIBUTE;
            case AttributeTypeEnum.WATER:
                return GameDefine.MESSAGE_WATER_ATTRIBUTE;
            default:
                return GameDefine.MESSAGE_TREE_ATTRIBUTE;
        }
    }
    private bool _skipCheckEvent;
    /// <summary>
    /// Called when the event banner is confirmed; sets both skip flags so the second pass skips the
    /// banner and may start even if stage validation fails.
    /// </summary>
    public void OnConfirmCheckEvent(params object[] args)
    {
        SkipCheckTicketAgain = true;
        _skipCheckEvent = true;
        OnConfirmSelectTeam();       
    }

    public void OnCancelCheckEvent(params object[] args)
    {
        _skipCheckEvent = false;
    }

    /// <summary>
    /// IsAddHistory is false so this screen is not returned to. Ticket areas go to the ticket list,
    /// event areas to event quests, everything else to the material quest pool, and history is
    /// cleared back to that screen.
    /// </summary>
    public void OnExpiredTicketConfirm(params object[] args)
    {
        IsAddHistory = false;
        if (userArea.MasterArea.AreaType == AreaTypeEnum.TICKET)
        {
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_TICKET_NEW);
            SceneManager.Instance.ClearHistoryToState(ContextEnum.SCENE_TICKET_NEW);
        }
        else if (userArea.MasterArea.AreaType == AreaTypeEnum.EVENT)
        {
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_EVENT_QUEST);
            SceneManager.Instance.ClearHistoryToState(ContextEnum.SCENE_EVENT_QUEST);
        }
        else
        {
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MATERIAL_QUEST_POOL);
            SceneManager.Instance.ClearHistoryToState(ContextEnum.SCENE_MATERIAL_QUEST_POOL);
        }
    }
    /// <summary>
    /// Sets isSwitchState early so a page change during the re-run cannot switch the selected team.
    /// </summary>
    public void OnConfirmUseTicket(params object[] args)
    {
        isSwitchState = true;
        SkipCheckTicketAgain = true;
        IsSubtractTicket = true;
        OnConfirmSelectTeam();
    }

    public void OnCancelUseTicket(params object[] args)
    {
        _skipCheckEvent = false;
        IsSubtractTicket = false;
    }

    public void OnConditionBtnClick()
    {
        if (userStage.IsHaveCondition)
        {
            MasterStage mS = userStage.MasterStage;
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_QUEST_CONDITION, null, mS,  true);
        }
    }
    /// <summary>
    /// The panel shows when any team slot is empty or any monster fails the stage condition; a team
    /// with no slots, no CurTeam, or a stage without a condition hides it.
    /// </summary>
    public void CheckTeamCondition()
    {
        if (CurTeam != null && ShowCondition)
        {
            List<UserMonster> userMonsters = CurTeam.UserMonsterList;
            for (int i = 0; i < userMonsters.Count; i++)
            {
                if (userMonsters[i] != null)
                {
                    BusinessResult result = stageService.ValidateConditionMonster(userMonsters[i].MasterMonster.Id, userStage.MasterStage.Id);
                    if (result.result != BusinessResult.SUCCESS)
                    {
                        ShowPanelCondition = true;
                        return;
                    }
                }
                else
                {
                    ShowPanelCondition = true;
                    return;
                }
            }
            ShowPanelCondition = false;
        }
        else
        {
            ShowPanelCondition = false;
        }
    }

    /// <summary>
    /// Reads two missions: the given id and the one before it (for "12", mission "11"). Returns -1
    /// if the previous mission is missing or unfinished, 0 if the previous is done and this one
    /// exists and is unfinished, and 1 otherwise. The id must parse as an int.
    /// </summary>
    private int CheckInPushMission(string id)
    {
        int currentMissionId = int.Parse(id);
        int prevMissionId = currentMissionId - 1;

        UserMission currentMission = missionService.GetUserMission(id);
        UserMission previousMission = missionService.GetUserMission(prevMissionId.ToString());

        if (previousMission == null || previousMission.StatusType != MissionStatusTypeEnum.DONE)
        {
            return -1;
        }

        if (previousMission.StatusType == MissionStatusTypeEnum.DONE && 
            currentMission != null && currentMission.StatusType != MissionStatusTypeEnum.DONE)
        {
            return 0; // step 0
        }
        
        return 1;
    }

    private float _localYValue;
    public float LocalYValue
    {
        get
        {
            return _localYValue;
        }
        set
        {
            _localYValue = value;
            NotifyProperty("LocalYValue", value);
        }
    }

    /// <summary>
    /// Moves LocalYValue 0→20 over 0.5 s and back over 0.5 s, then restarts itself by name so a
    /// single StopCoroutine("LocalYExpire") ends the loop.
    /// </summary>
    private IEnumerator LocalYExpire()
    {
        LeanTween.value(gameObject, 0, 20f, 0.5f).setOnUpdate(UpdateValue);
        yield return new WaitForSeconds(0.5f);
        LeanTween.value(gameObject, 20f, 0f, 0.5f).setOnUpdate(UpdateValue);
        yield return new WaitForSeconds(0.5f);
        StartCoroutine("LocalYExpire");
    }

    private void UpdateValue(float val)
    {
        LocalYValue = val;
    }

    private float _alPhaBadge;
    public float AlPhaBadge
    {
        get
        {
            return _alPhaBadge;
        }
        set
        {
            _alPhaBadge = value;
            NotifyProperty("AlPhaBadge", value);
        }
    }

    private void UpdateAlPhaBadge(float val)
    {
        AlPhaBadge = val;
    }

    /// <summary>
    /// Fades AlPhaBadge in over 0.6 s, starts the fade-out at 1.3 s and restarts after 0.5 s more,
    /// so one cycle lasts 1.8 s.
    /// </summary>
    private IEnumerator AlphaExpire()
    {
        LeanTween.value(gameObject, 0, 1f, 0.6f).setOnUpdate(UpdateAlPhaBadge);
        yield return new WaitForSeconds(1.3f);
        LeanTween.value(gameObject, 1f, 0, 0.6f).setOnUpdate(UpdateAlPhaBadge);
        yield return new WaitForSeconds(0.5f);
        StartCoroutine("AlphaExpire");
    }

    /// <summary>
    /// Argument layout: [0] helper as UserInfoCommon (read at once, so it must not be null), [1]
    /// UserArea, [2] UserStage, [3] any value whose text parses as a bool (ticket event), and an
    /// optional [4] killer UserMonster. Per-visit flags are reset first so nothing carries over
    /// from the last stage.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        scrControl.scrollRect.horizontal = false;
        base.PassParams(args);
        _skipCheckEvent = false;
        IsSubtractTicket = false;
        KillerMonster = null;

        HelperFriend = args[0] as UserInfoCommon;
        HelperMonster = HelperFriend.FriendMonster;
        NickName = HelperFriend.Nickname;
        userArea = args[1] as UserArea;
        userStage = args[2] as UserStage;
        IsTicketEvent = bool.Parse(args[3].ToString());
        if (args.Length > 4)
        {
            KillerMonster = args[4] as UserMonster;
        }
        ShowCondition = userStage.IsHaveCondition;
        if (ShowCondition)
        {
            BlinkCondition.enabled = true;
        }
        else
        {
            BlinkCondition.enabled = false;
        }

        AreaInfo = userArea.AreaName + "\n" + userStage.Title;
        AreaImage = userArea.ImageId;
        Attribute = userArea.AreaAttribute.ToString();

        // Must run before scrControl.Init, because ShowAutoTeamFeature decides whether an
        // auto-team page is added.
        CheckAutoTeamFeature();
        if (scrControl != null)
        {
            int currentTeam = int.Parse(teamService.GetCurrentTeam().Id);
            int maxTeam = teamService.GetAllTeam().Count;
            if (ShowAutoTeamFeature)
            {
                // The auto team gets id maxTeam + 1 so it comes after the saved teams; with 5
                // teams it becomes "6" and is the last page.
                UserTeam autoTeam = teamService.GetOneAutoTeam(userArea.MasterArea, userStage.MasterStage, BattleType.SINGLE);
                autoTeam = SetAutoTeamKiller(autoTeam);
                autoTeam.Id = (maxTeam + 1).ToString();

                scrControl.Init(currentTeam, maxTeam, true, autoTeam);
            }
            else
            {
                scrControl.Init(currentTeam, maxTeam, false);
            }
        }

        BlockStart = false;

        // In tutorial step 0 the scroll is locked and its content is pinned to the start until
        // step 2 stops SetAnchoPos.
        if (VersionControl.IsApplyPushMissionV2)
        {
            int isInPush11 = CheckInPushMission(GameDefine.MISSION_VER2_11);
            if (isInPush11 == 0 && scrControl != null)
            {
                scrControl.BlockScroll = true;
                StartCoroutine("SetAnchoPos");
            }
        }

        if (KillerMonster != null || CommonLogicManager.Instance.RecommendArea != null)
        {
            OnAutoTeam();
        }

        // Stored so the back button can return to helper selection with the same arguments; only
        // completed stages outside heroes challenge get this.
        if (userStage.StatusType == QuestStatusTypeEnum.COMPLETED && userArea.MasterArea.AreaType != AreaTypeEnum.HEROES_CHALLENGE)
        {
            CommonLogicManager.Instance.PassParamsSingleRetry = new PassParamsSingleRetry(HelperFriend, userArea, userStage, IsTicketEvent, KillerMonster, CommonLogicManager.Instance.QuestScene);
        }
        else
        {
            CommonLogicManager.Instance.PassParamsSingleRetry = null;
        }
    }

    /// <summary>
    /// Resets the content position every 0.1 s so a scroll attempt cannot move off the first page
    /// during the tutorial.
    /// </summary>
    private IEnumerator SetAnchoPos()
    {
        scrControl.scrollRect.content.anchoredPosition3D = Vector3.zero;

        yield return new WaitForSeconds(0.1f);

        StartCoroutine("SetAnchoPos");
    }

    /// <summary>
    /// v2 unlocks the auto team after MISSION_VER2_10 and v1 after MISSION_2; a missing mission
    /// counts as not done.
    /// </summary>
    public void CheckAutoTeamFeature()
    {
        UserMission userMission1 = missionService.GetUserMission(GameDefine.MISSION_2);
        UserMission userMission2 = missionService.GetUserMission(GameDefine.MISSION_VER2_10);
        bool status = false;

        if (VersionControl.IsApplyPushMissionV2)
        {
            status = userMission2 != null && userMission2.StatusType == MissionStatusTypeEnum.DONE;
        }
        else
        {
            status = userMission1 != null && userMission1.StatusType == MissionStatusTypeEnum.DONE;
        }

        ShowAutoTeamFeature = status;
    }

    /// <summary>
    /// Puts the killer monster first in the auto team, with the other slots shifting right. K at
    /// index 1 in A,K,C gives K,A,C; at index 2 in A,B,K gives K,A,B. When K is absent, A,B,C
    /// becomes K,A,B and the third id is dropped. A null team, or no killer, is returned unchanged.
    /// </summary>
    public UserTeam SetAutoTeamKiller(UserTeam teamAuto)
    {
        if (KillerMonster != null && teamAuto != null)
        {
            List<string> monsterList = teamAuto.UserMonsterIdList;
            if (monsterList.Contains(KillerMonster.Id))
            {
                for (int i = 0; i < monsterList.Count; i++)
                {
                    if (monsterList[i].Equals(KillerMonster.Id))
                    {
                        if (i == 1)
                        {
                            teamAuto.UserMonsterIdList[1] = monsterList[0];
                            teamAuto.UserMonsterIdList[0] = KillerMonster.Id;
                        }
                        else if (i == 2)
                        {
                            teamAuto.UserMonsterIdList[2] = monsterList[1];
                            teamAuto.UserMonsterIdList[1] = monsterList[0];
                            teamAuto.UserMonsterIdList[0] = KillerMonster.Id;
                        }
                    }
                }
            }
            else
            {
                teamAuto.UserMonsterIdList[2] = monsterList[1];
                teamAuto.UserMonsterIdList[1] = monsterList[0];
                teamAuto.UserMonsterIdList[0] = KillerMonster.Id;
            }
        }

        return teamAuto;
    }
}
