/*
 * Lists the helper players a user can pick before a stage battle, in a NORMAL mode and a
 * SCORE_BATTLE mode. PassParams takes the area and stage, sets the mission push-panel flags and
 * calls ResetScene. ResetScene gets helpers either at once or through a service callback, and
 * hands them to CallBackFriend. A coroutine then adds them one per frame into HelperList and
 * sortList, and SortHelper rebuilds the shown list from sortList with the current sort and
 * filters. While a sort is active, Update cycles the row display flags on a timer. In
 * SCORE_BATTLE, CheckKickGuild polls every 3 seconds and sends the user back if the guild, the
 * season phase or the area changes.
 */
using AppData;
using Foundation.Databinding.Components;
using BriteLix;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// SceneHelperSelection 的viewmodel
/// </summary>
public class SceneHelperSelectionViewModel : SceneContext
{
    /// <summary>
    /// Picks between the NORMAL and SCORE_BATTLE paths for the helper source, item clicks, back
    /// handling and guild polling; a value that is neither skips most of those branches.
    /// </summary>
    public BattleMode BattleMode;

    /// <summary>
    /// The bound list shown on screen. SortHelper rebuilds it from sortList, so it holds the
    /// filtered and sorted view rather than every helper received.
    /// </summary>
    public Foundation.Databinding.Model.ObservableCollection<UserInfoCommon> HelperList = new Foundation.Databinding.Model.ObservableCollection<UserInfoCommon>();
    /// <summary>
    /// Row controllers registered by OnAddItem as the list binder creates rows. Update calls
    /// CheckBlink on each one, and PassParams clears the list.
    /// </summary>
    public List<SortHelperController> HelperListControl = new List<SortHelperController>();
    public ListPoolBinder listBinderHeadObj;

    public GameObject ListHolder;
    /// <summary>
    /// Every helper received for the current scene, unfiltered. SortHelper reads from it, so
    /// filters can be changed and reapplied without losing entries.
    /// </summary>
    public List<UserInfoCommon> sortList = new List<UserInfoCommon>();

    MissionService missionService = SF.Get<MissionService>();

    public GameObject PanelPush;
    public bool isPanelDown = false;

    public GameObject AttributePanel;
    public GameObject HeaderStageCondition;
    StageService stageService = SF.Get<StageService>();
    /// <summary>
    /// Length in seconds of one display cycle in Update. The level flag flips once deltaTime passes
    /// swapTime - 1 (0.5 s), and the good-job flag flips when the cycle ends at 1.5 s.
    /// </summary>
    float swapTime = 1.5f;
    /// <summary>
    /// These display flags are set together by CheckSort for each sort type and are then flipped by
    /// Update while isSorted is true.
    /// </summary>
    public bool isShowLevel = true;
    public bool isSorted = false;
    public bool isFading = false;
    public bool isBlink = false;
    public bool isShowGoodJob = true;
    public bool IsBlinkGoodJob = false;

    AppData.UserArea userArea;

    AppData.UserStage userStage;

    [SerializeField] private bool _isClassSort = false;
    [SerializeField] private bool _isBlockSort = false;
    /// <summary>
    /// Time elapsed in the current display cycle. CheckSort sets it back to 0, so a newly chosen
    /// sort starts a fresh cycle.
    /// </summary>
    public float deltaTime = 0;

    private bool isFilterAllClass = false;
    private bool _isFilterAllStatus = false;
    private bool _isBlinkSort = false;
    private bool _isShowEmptyText = false;
    public Scrollbar scrollBar;

    /// <summary>
    /// Mission push flags set in BeforeShow and PassParams and cleared only in AfterHide. If any of
    /// them is true, PanelPush is shown, and PassParams also blocks sorting.
    /// </summary>
    bool isInMission = false;
    bool isInMission3 = false;
    bool isInMission4 = false;

    [SerializeField]
    public bool hasStageCondition = false;
    public GameObject smallBox;
    public GameObject scrollRect;
    /// <summary>
    /// The scroll area's layout, captured in BeforeLoad and restored by the HasStageCondition
    /// setter when the condition header is hidden.
    /// </summary>
    private Vector2 defaultSize;
    private Vector3 defaultlPosition;

    public bool isFavoriteSort = false;
    /// <summary>
    /// Set by ResetSort and passed to the sort dialog on its next opening only; OnSortClick then
    /// clears it.
    /// </summary>
    private bool isResetSort = false;

    /// <summary>
    /// Backs IsReadyShow. PassParams sets it to false, and it turns true only once the helper load
    /// finishes or the tutorial branch returns.
    /// </summary>
    private bool isInitDone;

    /// <summary>
    /// Returns sorting and filtering to their defaults: attribute sort, empty filter lists with the
    /// "all" flags on, favorite sort off, and the display flags at their starting state. BeforeLoad
    /// and every PassParams call it.
    /// </summary>
    public void ResetSort()
    {
        isResetSort = true;
        SortText = GameDefine.ATTRIBUTE_SORT_TYPE;
        preSortType = UserFriendService.FriendSortEnum.ATTRIBUTE;
        SortType = preSortType.ToString();

        classFilterList = new List<string>();
        StatusFilterList = new List<StatusTypeEnum>();

        // The "all" setters also put in new empty filter lists, so turning both flags on leaves no
        // class or status filter in place.
        IsFilterAllClass = true;
        IsFilterAllStatus = true;

        attFilterList = new List<AttributeTypeEnum>();

        IsShowEmptyText = false;

        deltaTime = 0;

        isShowLevel = true;
        isSorted = false;
        isFading = false;
        isBlink = false;
        IsBlinkGoodJob = false;
        isShowGoodJob = true;

        isFavoriteSort = false;
    }
    [SerializeField] private string _sortText = string.Empty;
    public List<string> _classFilterList = new List<string>();
    public List<StatusTypeEnum> _statusFilterList = new List<StatusTypeEnum>();

    private string _areaImage = string.Empty;
    private string _areaAttribute = string.Empty;
    private string _areaInfo = string.Empty;
    private string _helperAttribute = string.Empty;

    public bool IsTicketEvent = false;
    AppData.UserMonster KillerMonster;

    public string myGuildId;
    string areaId;
    /// <summary>
    /// Set when the SCORE_BATTLE confirm dialog starts a battle; while it is true, CheckKickGuild
    /// makes no checks.
    /// </summary>
    bool isStartBattle;

    /// <summary>
    /// True shrinks and moves the scroll area to smallBox's size and position to make room for the
    /// condition header; false restores the layout saved in BeforeLoad. If BeforeLoad has not run
    /// yet, the saved size and position are still zero vectors.
    /// </summary>
    public bool HasStageCondition
    {
        get
        {
            return hasStageCondition;
        }
        set
        {
            hasStageCondition = value;
            if (value)
            {
                scrollRect.GetComponent<RectTransform>().sizeDelta = smallBox.GetComponent<RectTransform>().sizeDelta;
                scrollRect.GetComponent<RectTransform>().transform.localPosition = smallBox.GetComponent<RectTransform>().transform.localPosition;
            }
            else
            {
                scrollRect.GetComponent<RectTransform>().sizeDelta = defaultSize;
                scrollRect.gameObject.transform.localPosition = defaultlPosition;
            }
            HeaderStageCondition.SetActive(value);
        }
    }
    public string SortText
    {
        get { return _sortText; }
        set
        {
            _sortText = value;
            NotifyProperty("SortText", value);
        }
    }
    public bool IsClassSort
    {
        get { return _isClassSort; }
        set
        {
            _isClassSort = value;
            NotifyProperty("IsClassSort", value);
        }
    }
    public bool IsBlockSort
    {
        get { return _isBlockSort; }
        set
        {
            _isBlockSort = value;
            NotifyProperty("IsBlockSort", value);
        }
    }
    /// <summary>
    /// A plain field wrapper that sends no change notification; the sort dialog and the stage
    /// service read it through SortHelper and ResetScene.
    /// </summary>
    public List<string> classFilterList
    {
        get
        {
            return _classFilterList;
        }
        set
        {
            _classFilterList = value;
        }
    }
    public List<StatusTypeEnum> StatusFilterList
    {
        get
        {
            return _statusFilterList;
        }
        set
        {
            _statusFilterList = value;
        }
    }
    /// <summary>
    /// Turning this on swaps in an empty class filter list. Turning it off keeps whatever list is
    /// already set.
    /// </summary>
    public bool IsFilterAllClass
    {
        get
        {
            return isFilterAllClass;
        }
        set
        {
            isFilterAllClass = value;
            if (isFilterAllClass)
            {
                classFilterList = new List<string>();
            }
            NotifyProperty("isFilterAllClass", value);
        }
    }
    /// <summary>
    /// Turning this on swaps in an empty status filter list. Turning it off keeps the current list.
    /// </summary>
    public bool IsFilterAllStatus
    {
        get
        {
            return _isFilterAllStatus;
        }
        set
        {
            _isFilterAllStatus = value;
            if (IsFilterAllStatus)
            {
                StatusFilterList = new List<StatusTypeEnum>();
            }
            NotifyProperty("IsFilterAllStatus", value);
        }
    }
    public bool IsBlinkSort
    {
        get { return _isBlinkSort; }
        set
        {
            _isBlinkSort = value;
            NotifyProperty("IsBlinkSort", value);
        }
    }
    public bool IsShowEmptyText
    {
        get { return _isShowEmptyText; }
        set
        {
            _isShowEmptyText = value;
            NotifyProperty("IsShowEmptyText", value);
        }
    }

    #region Area/Helper Attribute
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
    public string AreaAttribute
    {
        get
        {
            return _areaAttribute;
        }
        set
        {
            _areaAttribute = value;
            NotifyProperty("AreaAttribute", value);
        }
    }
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
    public string HelperAttribute
    {
        get
        {
            return _helperAttribute;
        }
        set
        {
            _helperAttribute = value;
            NotifyProperty("HelperAttribute", value);
        }
    }

    #endregion

    /// <summary>
    /// The scene reports ready only after the helpers have been added, which DelayInit or the
    /// tutorial path of ResetScene signals.
    /// </summary>
    public override bool IsReadyShow
    {
        get
        {
            return isInitDone;
        }
    }
    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.HOME;
        }
    }

    /// <summary>
    /// Saves the default scroll layout before any HasStageCondition change can alter it. It also
    /// resets sorting and hooks OnAddItem so each row the binder creates registers its controller.
    /// In SCORE_BATTLE it cancels any CheckKickGuild polling still pending.
    /// </summary>
    public override void BeforeLoad()
    {
        base.BeforeLoad();
        //Save default panel size
        defaultSize = scrollRect.GetComponent<RectTransform>().sizeDelta;
        defaultlPosition = scrollRect.GetComponent<RectTransform>().transform.localPosition;

        ResetSort();

        listBinderHeadObj.onAddItem.AddListener(OnAddItem);
        if (BattleMode == BattleMode.SCORE_BATTLE)
        {
            CancelInvoke("CheckKickGuild");
        }
    }

    /// <summary>
    /// Recomputes the mission flags the same way PassParams does, using the v1 or v2 mission ids
    /// according to VersionControl.IsApplyPushMissionV2. The flags are only ever set true here,
    /// never false.
    /// </summary>
    public override void BeforeShow()
    {
        AppData.UserMission mission;
        AppData.UserMission mission_1;
        AppData.UserMission mission_2;
        if (!VersionControl.IsApplyPushMissionV2)
        {
            mission = missionService.GetUserMission(GameDefine.MISSION_1);
            mission_1 = missionService.GetUserMission(GameDefine.MISSION_2);
            mission_2 = missionService.GetUserMission(GameDefine.MISSION_3);
        }
        else
        {
            mission = missionService.GetUserMission(GameDefine.MISSION_VER2_1);
            mission_1 = missionService.GetUserMission(GameDefine.MISSION_VER2_2);
            mission_2 = missionService.GetUserMission(GameDefine.MISSION_VER2_3);
        }

        if (mission != null && mission.StatusType != MissionStatusTypeEnum.DONE)
        {
            isInMission = true;
        }
        // The third push flag is set when the second mission is done and the third is not.
        if (mission_1 != null && mission_1.StatusType == MissionStatusTypeEnum.DONE && mission_2.StatusType != MissionStatusTypeEnum.DONE)
        {
            isInMission3 = true;
        }

        if (VersionControl.IsApplyPushMissionV2)
        {
            AppData.UserMission mission_3 = missionService.GetUserMission(GameDefine.MISSION_VER2_4);
            // Under v2 only, the fourth push flag is set when the third mission is done and the
            // fourth is not.
            if (mission_3 != null && mission_2.StatusType == MissionStatusTypeEnum.DONE && mission_3.StatusType != MissionStatusTypeEnum.DONE)
            {
                isInMission4 = true;
            }
        }

        if (isInMission || isInMission3 || isInMission4)
        {
            scrollBar.value = 1;
            PanelPush.SetActive(true);
        }

        base.BeforeShow();
        // Applies the stage-condition layout after base.BeforeShow, which needs userStage to have
        // been set by PassParams.
        HasStageCondition = userStage.IsHaveCondition;
        if (BattleMode == BattleMode.SCORE_BATTLE)
        {
            // Each subscription here is matched by an unsubscription in AfterHide under the same
            // conditions, so one handler stays attached per showing.
            OnBtnBackClick += OnClickBack;
        }
        else
        {
            if (CommonLogicManager.Instance.PassParamsSingleRetry != null)
            {
                OnBtnBackClick += OnClickBackRetry;
            }
        }
    }

    /// <summary>
    /// Subscribed only when retry params exist. A retry that came from event stage selection goes
    /// to the ticket scene; any other retry returns to the recorded context with userArea. With no
    /// retry params it falls back to a plain back navigation.
    /// </summary>
    public void OnClickBackRetry()
    {
        if (CommonLogicManager.Instance.PassParamsSingleRetry != null)
        {
            if (CommonLogicManager.Instance.PassParamsSingleRetry.ContextEnum == ContextEnum.SCENE_EVENT_STAGE_SELECTION)
            {
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_TICKET_NEW);
            }
            else
            {
                SceneManager.Instance.SwitchState(CommonLogicManager.Instance.PassParamsSingleRetry.ContextEnum, userArea);
            }
        }
        else
        {
            SceneManager.Instance.SwitchBackState();
        }
    }

    /// <summary>
    /// Expects args[0] as UserArea and args[1] as UserStage. args[2], if present, must have a
    /// ToString that bool.Parse accepts, and args[3] is an optional UserMonster. Example: with
    /// three args, IsTicketEvent is parsed and KillerMonster stays null. With fewer than two args,
    /// reading args[1] throws.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);

        areaId = string.Empty;
        isStartBattle = false;

        myGuildId = string.Empty;
        // myGuildId stays an empty string when the user has no guild.
        AppData.UserGuild userGuild = SF.Get<GuildService>().GetMyGuildInData();
        if (userGuild != null)
        {
            myGuildId = userGuild.GuildId;
        }

        // Clears the lists left over from an earlier visit before loading new helpers.
        if (HelperList != null)
        {
            HelperList.Clear();
        }
        if (HelperListControl != null)
        {
            HelperListControl.Clear();
        }

        // DelayInit or the tutorial branch of ResetScene hides this loading indicator again.
        SceneManager.Instance.ShowLoading(true);
        KillerMonster = null;

        AppData.UserMission mission;
        AppData.UserMission mission_1;
        AppData.UserMission mission_2;
        if (!VersionControl.IsApplyPushMissionV2)
        {
            mission = missionService.GetUserMission(GameDefine.MISSION_1);
            mission_1 = missionService.GetUserMission(GameDefine.MISSION_2);
            mission_2 = missionService.GetUserMission(GameDefine.MISSION_3);
        }
        else
        {
            mission = missionService.GetUserMission(GameDefine.MISSION_VER2_1);
            mission_1 = missionService.GetUserMission(GameDefine.MISSION_VER2_2);
            mission_2 = missionService.GetUserMission(GameDefine.MISSION_VER2_3);
        }

        if (mission != null && mission.StatusType != MissionStatusTypeEnum.DONE)
        {
            isInMission = true;
        }
        if (mission_1 != null && mission_1.StatusType == MissionStatusTypeEnum.DONE && mission_2.StatusType != MissionStatusTypeEnum.DONE)
        {
            isInMission3 = true;
        }

        if (VersionControl.IsApplyPushMissionV2)
        {
            AppData.UserMission mission_3 = missionService.GetUserMission(GameDefine.MISSION_VER2_4);
            if (mission_3 != null && mission_2.StatusType == MissionStatusTypeEnum.DONE && mission_3.StatusType != MissionStatusTypeEnum.DONE)
            {
                isInMission4 = true;
            }
        }

        IsTicketEvent = false;
        userArea = args[0] as UserArea;
        userStage = args[1] as UserStage;

        if (args.Length > 3)
        {
            IsTicketEvent = bool.Parse(args[2].ToString());
            KillerMonster = args[3] as AppData.UserMonster;
        }
        else if (args.Length > 2)
        {
            IsTicketEvent = bool.Parse(args[2].ToString());
        }

        // Order matters here. CheckHelperAttribute needs userArea and userStage, and ResetSort
        // must run before ResetScene because ResetScene passes the sort and filter fields to the
        // stage service.
        isInitDone = false;
        HelperListControl.Clear();
        CheckHelperAttribute();
        ResetSort();
        ResetScene();

        // This runs after ResetScene, so it replaces any IsBlockSort value set there.
        // OnCheckBlockSort may still set blocking afterwards.
        if (isInMission || isInMission3 || isInMission4)
        {
            scrollBar.value = 1;
            PanelPush.SetActive(true);
            IsBlockSort = true;
        }
        else
        {
            PanelPush.SetActive(false);
            IsBlockSort = false;
        }
        OnCheckBlockSort();

        AreaImage = userArea.ImageId;
        AreaAttribute = userArea.AreaAttribute.ToString();
        // SCORE_BATTLE shows the area name followed by a newline and a space; NORMAL adds the
        // stage title on the second line. Any other mode leaves AreaInfo unchanged.
        if (BattleMode == BattleMode.SCORE_BATTLE)
        {
            AreaInfo = userArea.AreaName + "\n ";
        }
        else if (BattleMode == BattleMode.NORMAL)
        {
            AreaInfo = userArea.AreaName + "\n" + userStage.Title;
        }

        // areaId is recorded only in SCORE_BATTLE, where CheckKickGuild compares it with the
        // season's current area.
        if (BattleMode == BattleMode.SCORE_BATTLE)
        {
            if (userArea != null)
            {
                areaId = userArea.Id;
            }
        }

        // Outside a retry, remembers the context of the previous scene as the quest scene.
        if (CommonLogicManager.Instance.PassParamsSingleRetry == null)
        {
            BriteLix.SceneState before = SceneManager.Instance.GetLastState();
            if (before != null)
            {
                CommonLogicManager.Instance.QuestScene = before.ContextEnum;
            }
        }
    }

    /// <summary>
    /// In SCORE_BATTLE, starts CheckKickGuild after 3 seconds and repeats it every 3 seconds until
    /// it is cancelled.
    /// </summary>
    public override void AfterShow()
    {
        base.AfterShow();
        if (BattleMode == BattleMode.SCORE_BATTLE)
        {
            InvokeRepeating("CheckKickGuild", 3f, 3f);
        }
    }

    #region filter helper
    /// <summary>
    /// preSortType drives the stage service's sort and filter, while the SortType string drives the
    /// display flags in CheckSort. OnConfirmSort updates SortType and SortText but not preSortType.
    /// </summary>
    public UserFriendService.FriendSortEnum preSortType = UserFriendService.FriendSortEnum.ATTRIBUTE;
    public string SortType = string.Empty;
    public List<AttributeTypeEnum> attFilterList = new List<AttributeTypeEnum>();
    /// <summary>
    /// Clears both lists and loads helpers for the current mode. Examples for NORMAL: area "3"
    /// gives _Id 3, case 3 fetches fire helpers, and CallBackFriend runs at the end. Area "12" goes
    /// to the general branch. A non-numeric area Id makes int.Parse throw.
    /// </summary>
    public void ResetScene()
    {
        HelperList.Clear();
        sortList.Clear();

        int _Id = int.Parse(userArea.Id);
        if (BattleMode == BattleMode.NORMAL)
        {
            // Tutorial stages get four generated water helpers and blocked sorting, then return at
            // once. This skips the blink and CheckSort steps. These helpers are added to
            // HelperList only, not to sortList.
            if (TutorialService.IsTutorialStage_2_1(userArea, userStage) || TutorialService.IsTutorialStage_2_2(userArea, userStage))
            {
                IsBlockSort = true;
                List<UserInfoCommon> tempUserList = SF.Get<StageService>().GenerateTempUser(4, AttributeTypeEnum.WATER);
                foreach (var item in tempUserList)
                {
                    HelperList.Add(item);
                }
                SceneManager.Instance.HideLoading();
                isInitDone = true;
                return;
            }
            else if (_Id < 7)
            {
                List<UserInfoCommon> helpers = new List<UserInfoCommon>();
                // Marks branches that have already called CallBackFriend or handed it to the
                // service, so the shared call below does not run a second time.
                bool isAsync = false;
                switch (_Id)
                {
                    case 1:
                        // Area 1's first three master stages each get helpers of a fixed
                        // attribute: water, fire, then tree.
                        if (userStage.MasterStage.Id == "1")
                        {
                            helpers = stageService.GetFriendHelper(AttributeTypeEnum.WATER);
                        }
                        else if (userStage.MasterStage.Id == "2")
                        {
                            helpers = stageService.GetFriendHelper(AttributeTypeEnum.FIRE);

                        }
                        else if (userStage.MasterStage.Id == "3")
                        {
                            helpers = stageService.GetFriendHelper(AttributeTypeEnum.TREE);
                        }
                        else
                        {
                            if (!userStage.IsHaveCondition)
                            {
                                helpers = stageService.GetFriendHelper(userStage.StageId, preSortType, false, isFavoriteSort, attFilterList, classFilterList, StatusFilterList);
                                // This path calls CallBackFriend directly; isAsync is set only to
                                // stop the shared call from running it again.
                                CallBackFriend(helpers);
                                isAsync = true;
                            }
                            else
                            {
                                // For stages with conditions, the service is handed CallBackFriend
                                // as the callback for its helper result.
                                stageService.GetFriendHelper(userStage.StageId, CallBackFriend);
                                isAsync = true;
                            }
                        }
                        break;
                    case 2:
                        helpers = stageService.GetFriendHelper(AttributeTypeEnum.WATER);
                        break;
                    case 3:
                        helpers = stageService.GetFriendHelper(AttributeTypeEnum.FIRE);
                        break;
                    case 4:
                        helpers = stageService.GetFriendHelper(AttributeTypeEnum.TREE);
                        break;
                    case 5:
                        helpers = stageService.GetFriendHelper(AttributeTypeEnum.LIGHT);
                        break;
                    case 6:
                        helpers = stageService.GetFriendHelper(AttributeTypeEnum.DARK);
                        break;
                }
                if (!isAsync)
                {
                    CallBackFriend(helpers);
                }
            }
            else
            {
                if (!userStage.IsHaveCondition)
                {
                    List<UserInfoCommon> helpers = stageService.GetFriendHelper(userStage.StageId, preSortType, false, isFavoriteSort, attFilterList, classFilterList, StatusFilterList);
                    CallBackFriend(helpers);
                }
                else
                {
                    stageService.GetFriendHelper(userStage.StageId, CallBackFriend);
                }
            }
        }
        else if (BattleMode == BattleMode.SCORE_BATTLE)
        {
            // SCORE_BATTLE loads guild helpers for the attribute of the current season area. With
            // no current area it passes an empty list, so loading still ends and the empty text
            // shows.
            AppData.UserArea area = SF.Get<HeroesChallengeService>().GetCurrentAreaInSeason();
            if (area != null)
            {
                SF.Get<HeroesChallengeService>().GetGuildHelper(userStage.StageId, area.AreaAttribute, (helps) =>
                {
                    CallBackFriend(helps);
                });
            }
            else
            {
                CallBackFriend(new List<UserInfoCommon>());
            }

        }
        // The sort button blinks whenever the sort or any filter differs from the defaults. Right
        // after ResetSort this is false; turning on favorite sort makes it true.
        if (preSortType != UserFriendService.FriendSortEnum.ATTRIBUTE || !IsFilterAllClass || !IsFilterAllStatus || isFavoriteSort || attFilterList.Count > 0)
        {
            IsBlinkSort = true;
        }
        else
        {
            IsBlinkSort = false;
        }
        // Runs before any callback-delivered helpers arrive; it only sets display flags and does
        // not touch the lists.
        CheckSort();
    }
    /// <summary>
    /// NORMAL opens team selection, passing the helper data, area, stage, ticket flag and killer
    /// monster. SCORE_BATTLE acts only if the current team has a monster list: a confirm dialog
    /// then stops polling, marks the battle as started and switches to the battle scene. Without
    /// such a team, the click does nothing.
    /// </summary>
    public void OnHelperItemClick(SortHelperController helperData)
    {
        if (BattleMode == BattleMode.NORMAL)
        {
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_SELECT_TEAM, helperData.DataInstance, userArea, userStage, IsTicketEvent, KillerMonster);
        }
        else if (BattleMode == BattleMode.SCORE_BATTLE)
        {
            AppData.UserTeam userTeam = SF.Get<TeamService>().GetCurrentTeam();
            if (userTeam != null && userTeam.UserMonsterList != null)
            {
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CONFIRM_SINGLE_HEROES_CHALLENGE, DialogContext.CreateCallBacks(new Callback((object[] p) =>
                {
                    CancelInvoke("CheckKickGuild");
                    isStartBattle = true;
                    SceneManager.Instance.SwitchState(ContextEnum.SCENE_BATTLE, Battle.BattleType.SINGLE, userArea, userStage, (UserInfoCommon)helperData.DataInstance, false, userTeam.UserMonsterList);
                })), (UserInfoCommon)helperData.DataInstance, userTeam.UserMonsterList);
            }
        }
    }
    public void CallBackFriend(List<UserInfoCommon> friend)
    {
        StartCoroutine(DelayInit(friend));
    }

    /// <summary>
    /// Adds one helper per frame by yielding null after each, which spreads large lists over
    /// several frames. SCORE_BATTLE skips a null or empty input and avoids duplicate Ids in both
    /// lists; NORMAL adds every entry as given. SortHelper then replaces HelperList with the sorted
    /// result, and the scene is marked ready.
    /// </summary>
    IEnumerator DelayInit(List<UserInfoCommon> friend)
    {
        if (BattleMode == BattleMode.SCORE_BATTLE)
        {
            if (friend != null && friend.Count > 0)
            {
                for (int i = 0; i < friend.Count; i++)
                {
                    if (!HelperList.Any(s => s.Id.Equals(friend[i].Id)))
                    {
                        HelperList.Add(friend[i]);
                    }

                    if (!sortList.Any(s => s.Id.Equals(friend[i].Id)))
                    {
                        sortList.Add(friend[i]);
                    }

                    yield return null;
                }
            }
        }
        else if (BattleMode == BattleMode.NORMAL)
        {
            foreach (var helper in friend)
            {
                HelperList.Add(helper);
                sortList.Add(helper);
                yield return null;
            }
        }

        SortHelper();
        SceneManager.Instance.HideLoading();
        isInitDone = true;
        if (HelperList.Count > 0)
        {
            IsShowEmptyText = false;
        }
        else
        {
            IsShowEmptyText = true;
        }
    }
    /// <summary>
    /// Opens the sort dialog that matches the mode and passes the reset flag, which is then cleared
    /// so only the first opening after ResetSort sees it. The dialog's confirm callback is
    /// OnConfirmSort.
    /// </summary>
    public void OnSortClick()
    {
        if (BattleMode == BattleMode.NORMAL)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_SORT_HELPER, DialogContext.CreateCallBacks(new Callback(OnConfirmSort)), isResetSort);
        }
        else
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_SORT_HELPER_HEROES_CHALLENGE, DialogContext.CreateCallBacks(new Callback(OnConfirmSort)), isResetSort);
        }

        if (isResetSort)
        {
            isResetSort = false;
        }
    }
    /// <summary>
    /// args[0] is the label to display, and args[1] is a sort type name compared against
    /// FriendSortEnum names in CheckSort.
    /// </summary>
    public void OnConfirmSort(params object[] args)
    {
        SortText = args[0].ToString();
        SortType = args[1].ToString();
        CheckSort();
        SortHelper();
    }

    /// <summary>
    /// Stat sorts (HP, ATK, DEF, SPEED, RARITY) start with the level hidden and rows blinking.
    /// LAST_PLAY keeps the level shown and hides good-job with good-job blinking. Any other type
    /// sets isSorted to false, so Update runs no cycle.
    /// </summary>
    public void CheckSort()
    {
        deltaTime = 0;
        if (SortType == UserFriendService.FriendSortEnum.HP.ToString()
            || SortType == UserFriendService.FriendSortEnum.ATK.ToString()
            || SortType == UserFriendService.FriendSortEnum.DEF.ToString()
            || SortType == UserFriendService.FriendSortEnum.SPEED.ToString()
            || SortType == UserFriendService.FriendSortEnum.RARITY.ToString())
        {
            isShowLevel = false;
            isSorted = true;
            isBlink = true;

            IsBlinkGoodJob = false;
            isShowGoodJob = true;

        }
        else if (SortType == UserFriendService.FriendSortEnum.LAST_PLAY.ToString())
        {
            isShowLevel = true;
            isSorted = true;
            isBlink = false;

            IsBlinkGoodJob = true;
            isShowGoodJob = false;
        }
        else
        {
            isShowLevel = true;
            isSorted = false;
            isBlink = false;

            IsBlinkGoodJob = false;
            isShowGoodJob = true;
        }
    }

    /// <summary>
    /// Runs only while the scene is shown and a sort is active. Example with swapTime 1.5: a frame
    /// at deltaTime 0.52 flips isShowLevel and calls CheckBlink on the rows once, and isFading
    /// stops repeats. On the frame after deltaTime reaches 1.5, the timer resets and isShowGoodJob
    /// flips.
    /// </summary>
    void Update()
    {
        if (Status == BaseContext.ContextStatus.SHOW && isSorted)
        {
            if (deltaTime < swapTime)
            {
                deltaTime += Time.deltaTime;

                if (deltaTime > swapTime - 1 && !isFading)
                {
                    isFading = true;
                    isShowLevel = !isShowLevel;

                    if (HelperListControl.Count > 0)
                    {
                        if (isBlink || IsBlinkGoodJob)
                        {
                            foreach (var item in HelperListControl)
                            {
                                item.CheckBlink();
                            }
                        }
                    }

                }
            }
            else
            {
                deltaTime = 0;
                isFading = false;
                isShowGoodJob = !isShowGoodJob;
            }
        }

    }
    /// <summary>
    /// Fades PanelPush to full opacity over 0.4 seconds; the two panel moves below chain to it once
    /// their own fade completes.
    /// </summary>
    public void ActiveFadeInPanel()
    {
        LeanTween.alpha(PanelPush.GetComponent<RectTransform>(), 1, 0.4f);
    }
    /// <summary>
    /// Fades PanelPush from 0.3 opacity, moves it to local Y -345 over 0.3 seconds and records that
    /// it is down.
    /// </summary>
    void TransPanelDown()
    {
        LeanTween.alpha(PanelPush.GetComponent<RectTransform>(), 0.3f, 0.4f).setFrom(0.3f).setOnComplete(ActiveFadeInPanel);
        LeanTween.moveLocalY(PanelPush.gameObject, -345, 0.3f);
        isPanelDown = true;
    }
    /// <summary>
    /// The same fade as TransPanelDown, moving PanelPush up to local Y 120 and recording that it is
    /// no longer down.
    /// </summary>
    void TransPanelUp()
    {
        LeanTween.alpha(PanelPush.GetComponent<RectTransform>(), 0.3f, 0.4f).setFrom(0.3f).setOnComplete(ActiveFadeInPanel);
        LeanTween.moveLocalY(PanelPush.gameObject, 120, 0.3f);
        isPanelDown = false;
    }

    /// <summary>
    /// Registers the row's controller found among its children. The Contains check keeps each
    /// controller once, even if the same row object is reported again.
    /// </summary>
    public void OnAddItem(GameObject obj)
    {
        var item = obj.GetComponentInChildren<SortHelperController>();
        if (!HelperListControl.Contains(item))
        {
            HelperListControl.Add(item);
        }
    }

    /// <summary>
    /// Sorts a copy of sortList, so sortList keeps its received order whatever the service does
    /// with its argument. It then refills HelperList and updates the empty text and the sort-button
    /// blink from the same default check ResetScene uses.
    /// </summary>
    public void SortHelper()
    {
        List<UserInfoCommon> sortTemp = new List<UserInfoCommon>();
        foreach (var item in sortList)
        {
            sortTemp.Add(item);
        }
        sortTemp = stageService.SortHelper(sortTemp, preSortType, false, isFavoriteSort, attFilterList, classFilterList, StatusFilterList);
        HelperList.Clear();
        foreach (var item in sortTemp)
        {
            HelperList.Add(item);
        }
        if (HelperList.Count == 0)
        {
            IsShowEmptyText = true;
        }
        else
        {
            IsShowEmptyText = false;
        }

        if (preSortType != UserFriendService.FriendSortEnum.ATTRIBUTE || !IsFilterAllClass || !IsFilterAllStatus || isFavoriteSort || attFilterList.Count > 0)
        {
            IsBlinkSort = true;
        }
        else
        {
            IsBlinkSort = false;
        }
    }
    #endregion

    /// <summary>
    /// Hides the panel and clears the mission flags so the next showing recomputes them. It removes
    /// the back handler BeforeShow added under the same conditions, and the retry branch also
    /// clears isRetry.
    /// </summary>
    public override void AfterHide()
    {
        base.AfterHide();
        PanelPush.SetActive(false);
        isInMission = false;
        isInMission3 = false;
        isInMission4 = false;
        if (BattleMode == BattleMode.SCORE_BATTLE)
        {
            OnBtnBackClick -= OnClickBack;
        }
        else
        {
            if (CommonLogicManager.Instance.PassParamsSingleRetry != null)
            {
                CommonLogicManager.Instance.isRetry = false;
                OnBtnBackClick -= OnClickBackRetry;
            }
        }
    }
    /// <summary>
    /// Applies only under v2 and only when sorting is not already blocked. Sorting is blocked if
    /// any of missions 6, 7 or 8 exists, is active and is not done; the loop stops at the first
    /// match.
    /// </summary>
    public void OnCheckBlockSort()
    {
        if (VersionControl.IsApplyPushMissionV2)
        {
            if (!IsBlockSort)
            {
                List<string> missionAlwayBlockInv2 = new List<string>()
                {
                    GameDefine.MISSION_VER2_6,
                    GameDefine.MISSION_VER2_7,
                    GameDefine.MISSION_VER2_8
                };
                for (int i = 0; i < missionAlwayBlockInv2.Count; i++)
                {
                    AppData.UserMission mission = missionService.GetUserMission(missionAlwayBlockInv2[i]);
                    if (mission != null && !mission.IsDone && mission.IsActived)
                    {
                        IsBlockSort = true;
                        break;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Shows the quest condition dialog for the current stage's master data.
    /// </summary>
    public void OnClickStageLimitDetail()
    {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_QUEST_CONDITION, null, userStage.MasterStage,true);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        scrollBar = null;
    }

    /// <summary>
    /// Hides the attribute panel, then shows it with the area's attribute text for areas 2 to 6.
    /// Example: for area "4", if the stage is the area's first stage and not COMPLETED, the tree
    /// attribute dialog also opens. Areas 1 and 7 and above keep the panel hidden. UserStageList
    /// must have at least one entry.
    /// </summary>
    public void CheckHelperAttribute()
    {
        AttributePanel.SetActive(false);
        int _Id = int.Parse(userArea.Id);
        if (_Id >= 2 && _Id <= 6)
        {


            switch (_Id)
            {
                case 2://Water
                    if (userArea.UserStageList[0].Id == userStage.StageId && userStage.StatusType != QuestStatusTypeEnum.COMPLETED)
                    {
                        TutorialService.ShowDialogAttribute(AttributeTypeEnum.WATER);
                    }

                    HelperAttribute = string.Format(GameDefine.PANEL_ATTRIBUTE_HELPER, GameDefine.ATTRIBUTE_WATER);
                    AttributePanel.SetActive(true);
                    break;
                case 3://Fire
                    if (userArea.UserStageList[0].Id == userStage.StageId && userStage.StatusType != QuestStatusTypeEnum.COMPLETED)
                    {
                        TutorialService.ShowDialogAttribute(AttributeTypeEnum.FIRE);
                    }
                    HelperAttribute = string.Format(GameDefine.PANEL_ATTRIBUTE_HELPER, GameDefine.ATTRIBUTE_FIRE);
                    AttributePanel.SetActive(true);
                    break;
                case 4://Tree
                    if (userArea.UserStageList[0].Id == userStage.StageId && userStage.StatusType != QuestStatusTypeEnum.COMPLETED)
                    {
                        TutorialService.ShowDialogAttribute(AttributeTypeEnum.TREE);
                    }
                    HelperAttribute = string.Format(GameDefine.PANEL_ATTRIBUTE_HELPER, GameDefine.ATTRIBUTE_TREE);
                    AttributePanel.SetActive(true);
                    break;
                case 5://Light
                    if (userArea.UserStageList[0].Id == userStage.StageId && userStage.StatusType != QuestStatusTypeEnum.COMPLETED)
                    {
                        TutorialService.ShowDialogAttribute(AttributeTypeEnum.LIGHT);
                    }
                    HelperAttribute = string.Format(GameDefine.PANEL_ATTRIBUTE_HELPER, GameDefine.ATTRIBUTE_LIGHT);
                    AttributePanel.SetActive(true);
                    break;
                case 6://Dark
                    if (userArea.UserStageList[0].Id == userStage.StageId && userStage.StatusType != QuestStatusTypeEnum.COMPLETED)
                    {
                        TutorialService.ShowDialogAttribute(AttributeTypeEnum.DARK);
                    }
                    HelperAttribute = string.Format(GameDefine.PANEL_ATTRIBUTE_HELPER, GameDefine.ATTRIBUTE_DARK);
                    AttributePanel.SetActive(true);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// With both a season and a guild, goes back using GetBackParams when it returns something, and
    /// plainly otherwise. With no guild it goes to the no-guild scene; with a guild but no season
    /// it goes to the guild top. The cancel sound plays in every case.
    /// </summary>
    public void OnClickBack()
    {
        AppData.MasterHeroesChallenge season = SF.Get<HeroesChallengeService>().GetCurrentSeason();
        AppData.UserGuild userGuild = SF.Get<GuildService>().GetMyGuildInData();
        if (season != null && userGuild != null)
        {
            var btnParam = GetBackParams();
            if (btnParam != null)
            {
                SceneManager.Instance.SwitchBackState(GetBackParams());
            }
            else
            {
                SceneManager.Instance.SwitchBackState();
            }
        }
        else if (userGuild == null)
        {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_NONE_GUILD);
        }
        else if (season == null)
        {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUILD_TOP);
        }
        if (SoundManager._Instance != null)
        {
            SoundManager._Instance.PlayCancel();
        }
    }

    /// <summary>
    /// The polling body. It acts only while the scene is shown and no battle has started. Each of
    /// its three checks (guild lost, statistic time, area changed) cancels polling before showing
    /// its dialog, so no second dialog opens 3 seconds later, and confirming the dialog goes back.
    /// </summary>
    public void CheckKickGuild()
    {
        if (Status == BaseContext.ContextStatus.SHOW && !isStartBattle)
        {
            AppData.UserGuild userGuild = SF.Get<GuildService>().GetMyGuildInData();
            if (userGuild == null)
            {
                CancelInvoke("CheckKickGuild");
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MESSAGE_HEROES_CHALLENGE, DialogContext.CreateCallBacks(new Callback((object[] pass) =>
                {
                    OnClickBack();
                })), " ", GameDefine.HEROES_CHALLENGE_KICK_GUILD);
                return;
            }

            ArenaSeasonTime season = SF.Get<HeroesChallengeService>().GetHeroesChallengeSeasonTime();
            if (season == ArenaSeasonTime.STATISTIC_TIME)
            {
                CancelInvoke("CheckKickGuild");
                SceneManager.Instance.ShowMessageDialog(GameDefine.BLOCK_HEROES_CHALLENGE_STATISTIC_TITLE, GameDefine.BLOCK_HEROES_CHALLENGE_STATISTIC_MSG, new Callback((object[] pass) =>
                {
                    OnClickBack();
                }));
                return;
            }

            AppData.UserArea currentArea = SF.Get<HeroesChallengeService>().GetCurrentAreaInSeason();
            // areaId is empty outside SCORE_BATTLE or when no area was passed, and then the area
            // check is skipped.
            if (!string.IsNullOrEmpty(areaId))
            {
                if (currentArea == null || currentArea.MasterArea.Id != areaId)
                {
                    CancelInvoke("CheckKickGuild");
                    SceneManager.Instance.ShowMessageDialog(GameDefine.CHANGE_STAGE, " ", new Callback((object[] pass) =>
                    {
                        OnClickBack();
                    }));
                    return;
                }

            }
        }
    }
}
