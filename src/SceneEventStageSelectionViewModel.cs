/*
 * Runs a stage-selection screen for one quest area. PassParams reads the area, single/multi mode,
 * multi type, ticket and optional diamond and killer-monster arguments, then ResetScene loads the
 * area's stages into CurrentStageList one per frame and starts a looping blink animation. A stage
 * tap goes through OnThisStageClick (lock, rank and area checks) and then SwitchNextScene (diamond
 * or ticket, stamina and condition checks) before selecting the stage and moving to helper
 * selection or multi-host team selection. Dialog callbacks re-enter SwitchNextScene, so
 * _isCheckCondition and CurUserInfo carry state between those calls.
 */
using Foundation.Databinding.Model;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SceneEventStageSelectionViewModel : SceneContext
{
    /// <summary>
    /// Its DataInstance is replaced by a new EventQuestIconController for the selected area on
    /// every ResetScene.
    /// </summary>
    public EventQuestBindingItem CurAreaControl;

    /// <summary>
    /// Set by PassParams: false with four arguments, true with exactly five, parsed from args[4]
    /// with six or more.
    /// </summary>
    public bool IsDiamond;

    /// <summary>
    /// Only forwarded to the multi-host team scene; this class never reads it otherwise.
    /// </summary>
    public MultiType multiType;

    public AppData.UserQuestTicket UserQuestTicket;

    [SerializeField]
    private bool _isShowAreaFirstClearReward;

    [SerializeField]
    private bool _isShowSwitchScene;

    private AppData.UserInfo CurUserInfo;

    /// <summary>
    /// Driven by the blink loop in OnIntervalStatus, so it must be assigned before the first stage
    /// list finishes loading.
    /// </summary>
    public EventQuestIconController curEventQuest;

    /// <summary>
    /// Handle to the running blink coroutine, kept so DelaysAddStage can stop the old loop before
    /// starting a new one.
    /// </summary>
    private IEnumerator intervalUpdateStatus;

    /// <summary>
    /// Cleared in BeforeShow and set by OnShowConditionConfirm, so the second pass through
    /// SwitchNextScene skips the condition dialog.
    /// </summary>
    private bool _isCheckCondition;

    private StageService stageService = SF.Get<StageService>();

    private AreaService areaService = SF.Get<AreaService>();

    private UserInfoService userInfoService = SF.Get<UserInfoService>();

    private TicketService ticketService = SF.Get<TicketService>();

    public ObservableCollection<UserStageController> CurrentStageList = new ObservableCollection<UserStageController>();

    /// <summary>
    /// Stage data from StageService for the current area; DelaysAddStage wraps each entry in a
    /// UserStageController.
    /// </summary>
    private List<AppData.UserStage> listStage = new List<AppData.UserStage>();

    /// <summary>
    /// Defaults to true, is overwritten from args[1] in PassParams and flipped by
    /// OnSwitchSceneClick.
    /// </summary>
    public bool IsSingle = true;

    [SerializeField]
    private int _numAreaFirstClearReward = 2;

    [SerializeField]
    private AppData.UserArea _curSelectArea = new AppData.UserArea();

    [SerializeField]
    private AppData.UserStage _curUserStage = new AppData.UserStage();

    [SerializeField]
    private string _switchSceneText = string.Empty;

    /// <summary>
    /// Optional sixth argument; forwarded to the next scene only when its ListStageKiller contains
    /// the chosen stage id.
    /// </summary>
    private AppData.UserMonster KillerMonster;

    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.HOME;
        }
    }

    /// <summary>
    /// Each bound property setter stores the value and calls NotifyProperty with the property name,
    /// which the view depends on to refresh.
    /// </summary>
    public bool IsShowAreaFirstClearReward
    {
        get
        {
            return _isShowAreaFirstClearReward;
        }
        set
        {
            _isShowAreaFirstClearReward = value;
            NotifyProperty("IsShowAreaFirstClearReward", value);
        }
    }

    public int NumAreaFirstClearReward
    {
        get
        {
            return _numAreaFirstClearReward;
        }
        set
        {
            _numAreaFirstClearReward = value;
            NotifyProperty("NumAreaFirstClearReward", value);
        }
    }

    public AppData.UserArea CurSelectArea
    {
        get
        {
            return _curSelectArea;
        }
        set
        {
            _curSelectArea = value;
            NotifyProperty("CurSelectArea", value);
        }
    }

    public AppData.UserStage CurUserStage
    {
        get
        {
            return _curUserStage;
        }
        set
        {
            _curUserStage = value;
            NotifyProperty("CurUserStage", value);
        }
    }

    public bool IsShowSwitchScene
    {
        get
        {
            return _isShowSwitchScene;
        }
        set
        {
            _isShowSwitchScene = value;
            NotifyProperty("IsShowSwitchScene", value);
        }
    }

    public string SwitchSceneText
    {
        get
        {
            return _switchSceneText;
        }
        set
        {
            _switchSceneText = value;
            NotifyProperty("SwitchSceneText", value);
        }
    }

    /// <summary>
    /// Expected args: 0 area, 1 single flag (parsed from its string form), 2 MultiType, 3 quest
    /// ticket, optional 4 diamond flag and 5 killer monster.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        KillerMonster = null;
        IsDiamond = false;
        CurSelectArea = (args[0] as AppData.UserArea);
        IsSingle = bool.Parse(args[1].ToString());
        multiType = (MultiType)args[2];
        UserQuestTicket = (AppData.UserQuestTicket)args[3];
        // Example: six arguments read both the flag and the monster; exactly five arguments ignore
        // args[4]'s value and set IsDiamond to true.
        if (args.Length > 5)
        {
            IsDiamond = bool.Parse(args[4].ToString());
            KillerMonster = (args[5] as AppData.UserMonster);
        }
        else if (args.Length > 4)
        {
            IsDiamond = true;
        }
        ResetScene();
        IsShowAreaFirstClearReward = false;
        // Example: FirstClearRewad 50 on an uncompleted area shows 50. If FirstClearRewadObj has a
        // non-NONE type, it overrides that: DIAMOND with Num 3 shows 3, while any other type hides
        // the reward.
        if (CurSelectArea.MasterArea.AreaType == AreaTypeEnum.EVENT)
        {
            IsShowAreaFirstClearReward = (CurSelectArea.StatusType != QuestStatusTypeEnum.COMPLETED && CurSelectArea.MasterArea.FirstClearRewad > 0);
            NumAreaFirstClearReward = CurSelectArea.MasterArea.FirstClearRewad;
            if (CurSelectArea.MasterArea.FirstClearRewadObj != null && CurSelectArea.MasterArea.FirstClearRewadObj.RewardType != RewardTypeEnum.NONE)
            {
                IsShowAreaFirstClearReward = (CurSelectArea.StatusType != QuestStatusTypeEnum.COMPLETED && CurSelectArea.MasterArea.FirstClearRewadObj.RewardType == RewardTypeEnum.DIAMOND && CurSelectArea.MasterArea.FirstClearRewadObj.Num > 0);
                NumAreaFirstClearReward = CurSelectArea.MasterArea.FirstClearRewadObj.Num;
            }
        }
        SetTitle();
    }

    /// <summary>
    /// Rebuilds the screen for CurSelectArea, so CurSelectArea must already be set, as PassParams
    /// does before calling it.
    /// </summary>
    public void ResetScene()
    {
        EventQuestIconController dataInstance = new EventQuestIconController(CurSelectArea);
        CurAreaControl.DataInstance = dataInstance;
        listStage = stageService.GetListStage(CurSelectArea.Id, true);
        // Runs asynchronously; CurrentStageList fills over the following frames, not before this
        // method returns.
        StartCoroutine(DelaysAddStage());
        // IsShowSwitchScene becomes true only when the master area has both IsMulti and IsSingle
        // false.
        if (!CurSelectArea.MasterArea.IsMulti && !CurSelectArea.MasterArea.IsSingle)
        {
            IsShowSwitchScene = true;
        }
        else
        {
            IsShowSwitchScene = false;
        }
        SetTitle();
    }

    /// <summary>
    /// Clears the condition flag so each visit asks again, and loads the user record that
    /// SwitchNextScene later refreshes.
    /// </summary>
    public override void BeforeShow()
    {
        base.BeforeShow();
        _isCheckCondition = false;
        CurUserInfo = userInfoService.FindOne();
    }

    /// <summary>
    /// The yield before each Add spreads the list over frames, one stage per frame; an empty list
    /// yields nothing and starts the blink loop at once.
    /// </summary>
    private IEnumerator DelaysAddStage()
    {
        CurrentStageList.Clear();
        foreach (AppData.UserStage item in listStage)
        {
            yield return null;
            CurrentStageList.Add(new UserStageController(item));
        }
        // Stopping the previous loop keeps a reload from leaving two blink loops running on
        // curEventQuest.
        if (intervalUpdateStatus != null)
        {
            StopCoroutine(intervalUpdateStatus);
        }
        intervalUpdateStatus = OnIntervalStatus();
        StartCoroutine(intervalUpdateStatus);
    }

    /// <summary>
    /// One cycle hides the icon, waits 0.25 s, resets blink status to 0 and shows it, then waits
    /// 1.25 s, giving a 1.5 s period. It restarts itself as a new coroutine and stores the handle
    /// so DelaysAddStage can stop it.
    /// </summary>
    private IEnumerator OnIntervalStatus()
    {
        curEventQuest.OnBlinkHide();
        yield return new WaitForSeconds(0.25f);
        curEventQuest.OnUpdateBlinkStatus(0);
        curEventQuest.OnBlinkShow();
        curEventQuest.OnBlinkShow();
        yield return new WaitForSeconds(1.25f);
        intervalUpdateStatus = OnIntervalStatus();
        StartCoroutine(intervalUpdateStatus);
    }

    public void OnDetailsClick()
    {
        // The recipe dialog opens only for a non-empty DropMonsterId other than "0".
        if (!string.IsNullOrEmpty(CurSelectArea.MasterArea.DropMonsterId) && CurSelectArea.MasterArea.DropMonsterId != "0")
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_FUSION_RECEIPT, null, CurSelectArea.MasterArea.DropMonsterId);
        }
    }

    /// <summary>
    /// Checks run in order: mission lock, then rank limit, then area validation; only the last can
    /// lead to SwitchNextScene.
    /// </summary>
    public void OnThisStageClick(AppData.UserStage uStage)
    {
        CurUserStage = uStage;
        if (SF.Get<MissionService>().IsLockStage(CurUserStage))
        {
            // The lock message depends on the push-mission version flag; the newer one includes
            // the event name.
            if (!VersionControl.IsApplyPushMissionV2)
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.LOCK_STAGE_LIST, GameDefine.BLOCK_PVP_MAX_LEVEL_MSG);
            }
            else
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.BLOCK_EVENT_VERYHARD, string.Format(GameDefine.BLOCK_EVENT_VERYHARD_MSG, CommonLogicManager.Instance.Event_Init_Name));
            }
        }
        else if (CurUserStage.IsLimitRank)
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.LIMIT_RANK_TITLE, string.Format(GameDefine.LIMIT_RANK_MSG, CurUserStage.MasterStage.LimitUserRank));
        }
        else
        {
            BusinessResult _BusinessResult = areaService.ValidateArea(CurSelectArea.Id);
            // Expired-area and not-enough-ticket results still proceed, because SwitchNextScene
            // does its own diamond and ticket check. Any other failure is only logged.
            if (_BusinessResult.result == BusinessResult.SUCCESS || _BusinessResult.errorMessage == BusinessResult.ERROR_MESSAGE_AREA_EXPIRED || _BusinessResult.errorMessage == BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_TICKET)
            {
                SwitchNextScene();
            }
            else
            {
                Logger.Log(_BusinessResult.errorCode.ToString(), _BusinessResult.errorMessage, string.Empty);
            }
        }
    }

    /// <summary>
    /// Re-entered from the condition-confirm and stamina-regen callbacks, so it rereads the user
    /// record each time instead of trusting the cached one.
    /// </summary>
    public void SwitchNextScene()
    {
        CurUserInfo = userInfoService.FindOne();
        AppData.UserQuestTicket _UserQuest = ticketService.FindById(CurSelectArea.MasterArea.TicketId);
        // Blocked only when diamonds are zero or less and there is no ticket with a positive
        // quantity; either one lets play continue.
        if (CurUserInfo.Diamond <= 0L && (_UserQuest == null || _UserQuest.Quantity <= 0))
        {
            SceneManager.Instance.ShowConfirmDialog(GameDefine.NOT_ENOUGH_DIAMOND_TITLE, GameDefine.MESSAGE_BUY_DIAMOND, OpenShop);
        }
        else if (CurUserInfo.StaminaMax < CurUserStage.StaminaCost && CurUserInfo.Stamina < CurUserStage.StaminaCost)
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.TITLE_NOT_ENOUGHT_MAX_STAMINA, GameDefine.NOT_ENOUGH_MAX_STAMINA);
        }
        else if (CurUserStage.IsHaveCondition && !_isCheckCondition)
        {
            // Confirm sets _isCheckCondition and calls this method again, close does nothing, and
            // "again" reopens the same dialog.
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_SHOW_CONDITION, DialogContext.CreateCallBacks(OnShowConditionClose, OnShowConditionConfirm, OnShowConditionAgain), GameDefine.QUEST_CONDITION_CONFIRM, true, CurUserStage.MasterStage, IsSingle);
        }
        else
        {
            BusinessResult _BusinessResult = stageService.SelectStage(CurSelectArea.Id, CurUserStage.StageId);
            if (_BusinessResult.result == BusinessResult.SUCCESS)
            {
                // Single mode goes to helper selection and multi mode to multi-host team
                // selection. Either one also passes KillerMonster when the stage is in its killer
                // list.
                if (IsSingle)
                {
                    if (IsSetAutoTeamForKiller())
                    {
                        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_HELPER_SELECTION, CurSelectArea, CurUserStage, true, KillerMonster);
                    }
                    else
                    {
                        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_HELPER_SELECTION, CurSelectArea, CurUserStage, true);
                    }
                }
                else if (IsSetAutoTeamForKiller())
                {
                    SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_SELECT_TEAM_MULTI_HOST, multiType, CurSelectArea, CurUserStage, true, KillerMonster);
                }
                else
                {
                    SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_SELECT_TEAM_MULTI_HOST, multiType, CurSelectArea, CurUserStage, true);
                }
            }
            else if (_BusinessResult.errorMessage == BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_STAMINA)
            {
                // The regen offer appears only when stamina is below max; at full stamina this
                // failure shows nothing. The mission check only picks which dialog is used, and
                // both call OnRegenStamina.
                if (CurUserInfo.Stamina < CurUserInfo.StaminaMax)
                {
                    AppData.UserMission _UserMission = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_VER2_13);
                    if (_UserMission != null && _UserMission.StatusType != MissionStatusTypeEnum.DONE)
                    {
                        SceneManager.Instance.ShowConfirmNewDialog(GameDefine.HEADER_NOT_ENOUGHT_STAMINA, GameDefine.TITLE_NOT_ENOUGH_STAMINA, GameDefine.CONTENT_NOT_ENOUGH_STAMINA, OnRegenStamina);
                    }
                    else
                    {
                        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_LOW_STAMINA, DialogContext.CreateCallBacks(OnRegenStamina));
                    }
                }
            }
            else
            {
                Logger.Log(_BusinessResult.errorMessage, string.Empty, string.Empty);
            }
        }
    }

    /// <summary>
    /// False when there is no killer monster, no stage, or the stage id is not in ListStageKiller.
    /// </summary>
    public bool IsSetAutoTeamForKiller()
    {
        if (KillerMonster != null && CurUserStage != null && KillerMonster.ListStageKiller.Contains(CurUserStage.StageId))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Confirm callback of the no-diamond dialog in SwitchNextScene; its arguments are ignored.
    /// </summary>
    public void OpenShop(params object[] args)
    {
        AppData.UserMission _UserMission;
        if (!VersionControl.IsApplyPushMissionV2)
        {
            _UserMission = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_4);
        }
        else
        {
            _UserMission = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_VER2_5);
        }
        // The diamond shop opens only when the mission exists and its StatusType is DONE. Otherwise
        // the shop is blocked with a forced message. The mission id depends on the push mission
        // version flag.
        if (_UserMission != null && _UserMission.StatusType == MissionStatusTypeEnum.DONE)
        {
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_BUY_DIAMOND);
        }
        else
        {
            SceneManager.Instance.ShowForceMessageDialog(GameDefine.BLOCK_SHOP, string.Empty);
        }
    }

    /// <summary>
    /// Closing leaves _isCheckCondition false, so the next stage tap shows the condition dialog
    /// again.
    /// </summary>
    public void OnShowConditionClose(params object[] args)
    {
    }

    /// <summary>
    /// The flag must be set before re-entering, or SwitchNextScene would reopen this dialog. It
    /// stays set until BeforeShow.
    /// </summary>
    public void OnShowConditionConfirm(params object[] args)
    {
        _isCheckCondition = true;
        SwitchNextScene();
    }

    public void OnShowConditionAgain(params object[] args)
    {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_SHOW_CONDITION, DialogContext.CreateCallBacks(OnShowConditionClose, OnShowConditionConfirm, OnShowConditionAgain), GameDefine.QUEST_CONDITION_CONFIRM, true, CurUserStage.MasterStage, IsSingle);
    }

    /// <summary>
    /// Shows the conditions of the passed stage, which need not be CurUserStage, and changes no
    /// selection state.
    /// </summary>
    public void OnClickStageLimitDetail(AppData.UserStage uStage)
    {
        AppData.MasterStage _MasterStage = uStage.MasterStage;
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_QUEST_CONDITION, null, _MasterStage, IsSingle);
    }

    /// <summary>
    /// Used by both low-stamina dialogs. On success it syncs the stamina restore, reloads the user
    /// record and retries SwitchNextScene, so a successful regen goes straight on to stage
    /// selection.
    /// </summary>
    public void OnRegenStamina(params object[] args)
    {
        UpdateStaminaBL _UpdateStaminaBL = new UpdateStaminaBL();
        UpdateStaminaBL.UpdateStaminaResult _UpdateStaminaResult = _UpdateStaminaBL.Submit(true) as UpdateStaminaBL.UpdateStaminaResult;
        if (_UpdateStaminaResult.result == BusinessResult.SUCCESS)
        {
            UserDataSyncService.SyncForLogic(DataLogicType.RESTORE_STAMINA);
            CurUserInfo = userInfoService.FindOne();
            SwitchNextScene();
        }
        else if (_UpdateStaminaResult.result == BusinessResult.FAIL)
        {
            // Not enough diamonds offers the shop, full stamina gets its own message, and any
            // other failure code shows the raw error message.
            if (_UpdateStaminaResult.errorCode == BusinessResult.ERROR_CODE_NOT_ENOUGH_DIAMOND)
            {
                SceneManager.Instance.ShowMessageDialog(string.Empty, GameDefine.NOT_ENOUGH_DIAMOND_MESSAGE, OnGoToDiamondShop);
            }
            else if (_UpdateStaminaResult.errorCode == BusinessResult.ERROR_CODE_STAMINA_IS_FULL)
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.STAMINA_IS_FULL_NOT_RECOVERY_TITLE, GameDefine.STAMINA_IS_FULL_NOT_RECOVERY);
            }
            else
            {
                SceneManager.Instance.ShowMessageDialog("Error", _UpdateStaminaResult.errorMessage);
            }
        }
    }

    /// <summary>
    /// Uses the same mission gate as OpenShop: DONE opens the diamond shop, and anything else,
    /// including a missing mission, shows the forced block message.
    /// </summary>
    public void OnGoToDiamondShop(params object[] args)
    {
        AppData.UserMission _UserMission;
        if (!VersionControl.IsApplyPushMissionV2)
        {
            _UserMission = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_4);
        }
        else
        {
            _UserMission = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_VER2_5);
        }
        if (_UserMission != null && _UserMission.StatusType == MissionStatusTypeEnum.DONE)
        {
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_BUY_DIAMOND);
        }
        else
        {
            SceneManager.Instance.ShowForceMessageDialog(GameDefine.BLOCK_SHOP, string.Empty);
        }
    }

    public void OnRecommendCharClick()
    {
        // The callbacks are passed as edit-team then gacha, and each switches scene with no
        // arguments.
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_RECOMMEND_MONSTER, DialogContext.CreateCallBacks(OnSwitchEditTeam, OnSwitchGacha), CurSelectArea);
    }

    public void OnSwitchEditTeam(params object[] args)
    {
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_EDIT_TEAM_MONSTER);
    }

    public void OnSwitchGacha(params object[] args)
    {
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_GACHA);
    }

    /// <summary>
    /// Reload runs before IsSingle is flipped, and SetTitle runs after, so the title and switch
    /// text reflect the new mode.
    /// </summary>
    public void OnSwitchSceneClick()
    {
        Reload();
        IsSingle = !IsSingle;
        SetTitle();
    }

    /// <summary>
    /// The title names the current mode, while SwitchSceneText names the other one, which is the
    /// mode the switch button changes to. EVENT areas use the event title format, and all other
    /// area types use the material format.
    /// </summary>
    public void SetTitle()
    {
        if (IsSingle)
        {
            if (CurSelectArea.MasterArea.AreaType == AreaTypeEnum.EVENT)
            {
                title = string.Format(GameDefine.SELECT_EVENT_TICKET_TITLE, GameDefine.QUEST_TYPE_SINGLE);
            }
            else
            {
                title = string.Format(GameDefine.SELECT_MATERIAL_TICKET_TITLE, GameDefine.QUEST_TYPE_SINGLE);
            }
            SwitchSceneText = GameDefine.QUEST_TYPE_MULTI;
        }
        else
        {
            if (CurSelectArea.MasterArea.AreaType == AreaTypeEnum.EVENT)
            {
                title = string.Format(GameDefine.SELECT_EVENT_TICKET_TITLE, GameDefine.QUEST_TYPE_MULTI);
            }
            else
            {
                title = string.Format(GameDefine.SELECT_MATERIAL_TICKET_TITLE, GameDefine.QUEST_TYPE_MULTI);
            }
            SwitchSceneText = GameDefine.QUEST_TYPE_SINGLE;
        }
        ChangeHeaderName(title);
    }
}
