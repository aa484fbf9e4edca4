/*
 * Drives the event ticket selection screen. PassParams takes a ticket, a single-or-multi flag and
 * an optional MultiType, fills MonsterDropsList with one entry per area that passes its filters,
 * and sets the title. Clicking an entry validates its area again and opens an event banner dialog.
 * That dialog's confirm callback calls SwitchScene(true) for a running area or SwitchScene(false)
 * for an expired one, and its other callback re-syncs running flags through ResetMonsterList.
 * curUserArea is shared state set by OnMonsterClick and read by those callbacks, and PassParams
 * must run before any other member touches userQuestTicket.
 */
using System.Linq;
using AppData;
using Foundation.Databinding.Model;

public class SceneSelectEventTicketViewModel : SceneContext
{
    private string _userQuestTicketName;
    private string _userQuestTicketBackground;

    // quest type for multi
    private MultiType curMultiType;
    /// <summary>
    /// Set by PassParams and read again by ResetMonsterList and the expired-area path of
    /// SwitchScene.
    /// </summary>
    private UserQuestTicket userQuestTicket;
    /// <summary>
    /// Area of the last clicked entry, read by the dialog callbacks; null means no click since the
    /// last PassParams.
    /// </summary>
    private UserArea curUserArea;
    private MasterMonster curMasterMonster;

    private MonsterService monsterService = SF.Get<MonsterService>();
    private AreaService areaService = SF.Get<AreaService>();

    /// <summary>
    /// Holds one entry per area that passes PassParams's filters. After PassParams, entries are
    /// neither added nor removed; only their IsEventRunning flags change.
    /// </summary>
    public ObservableCollection<MonsterEventTicketDrop> MonsterDropsList = new ObservableCollection<MonsterEventTicketDrop>();

    /// <summary>
    /// Chooses the title and, in SwitchScene, whether single or multi scenes are opened.
    /// </summary>
    public bool IsSingle = true;

    public SceneSelectEventTicketViewModel() { }

    protected override FooterButtonType ActiveFooterButton
    {
        get { return FooterButtonType.HOME; }
    }

    public string UserQuestTicketName
    {
        get { return _userQuestTicketName; }
        set { _userQuestTicketName = value; NotifyProperty("UserQuestTicketName", value); }
    }

    public string UserQuestTicketBackground
    {
        get { return _userQuestTicketBackground; }
        set { _userQuestTicketBackground = value; NotifyProperty("UserQuestTicketBackground", value); }
    }

    /// <summary>
    /// Expects args[0] to be a UserQuestTicket and args[1] to be a bool or its string form. A third
    /// element, if present, is cast to MultiType.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);

        // Clearing the list and the clicked area lets the view model be reused without stale
        // entries or a leftover target for dialog callbacks.
        MonsterDropsList.Clear();
        curUserArea = null;

        userQuestTicket = (UserQuestTicket)args[0];
        // bool.Parse accepts only "True" or "False" in any letter case, so any other value throws
        // FormatException.
        IsSingle = bool.Parse(args[1].ToString());
        UserQuestTicketName = userQuestTicket.MasterQuestTicket.TicketAreaName;
        UserQuestTicketBackground = userQuestTicket.MasterQuestTicket.BackgroundId;

        if (args.Length > 2)
        {
            curMultiType = (MultiType)args[2];
        }

        // Skips an area if its drop monster is not found or if validation fails with any error
        // other than expiry.
        foreach (UserArea userArea in userQuestTicket.UserAreaEventList)
        {
            MasterMonster monster = monsterService.FindMasterMonsterById(userArea.MasterArea.DropMonsterId);
            if (monster != null)
            {
                BusinessResult result = areaService.ValidateArea(userArea.Id);
                if (result.result == BusinessResult.SUCCESS)
                {
                    // A passing area is listed as running.
                    MonsterDropsList.Add(new MonsterEventTicketDrop(monster.ThumbnailImageId, true, userArea.MasterArea.Id, userArea.MasterArea.DropMonsterId));
                }
                else
                {
                    if (result.errorMessage == BusinessResult.ERROR_MESSAGE_AREA_EXPIRED)
                    {
                        // An expired area is still listed, but as not running.
                        MonsterDropsList.Add(new MonsterEventTicketDrop(monster.ThumbnailImageId, false, userArea.MasterArea.Id, userArea.MasterArea.DropMonsterId));
                    }
                }
            }
        }
        // The title uses the same format string in both branches; only the quest type text
        // inserted into it differs.
        if (IsSingle)
        {
            title = string.Format(GameDefine.SELECT_EVENT_TICKET_TITLE, GameDefine.QUEST_TYPE_SINGLE);
        }
        else
        {
            title = string.Format(GameDefine.SELECT_EVENT_TICKET_TITLE, GameDefine.QUEST_TYPE_MULTI);
        }
    }

    public void OnMonsterClick(Foundation.Databinding.View.BindingContext curBindingData)
    {
        MonsterEventTicketDrop monsterEventTicketDrop = curBindingData.DataInstance as MonsterEventTicketDrop;

        // Looks up the area using the AreaId stored on the entry when the list was built.
        UserArea userArea = areaService.FindById(monsterEventTicketDrop.AreaId);
        if (userArea != null)
        {
            // Stored before any dialog opens so the callbacks know their target; it stays set even
            // when only a log line follows.
            curUserArea = userArea;
            MasterMonster monsterTmp = monsterService.FindMasterMonsterById(monsterEventTicketDrop.MonsterId);

            // Validates again instead of trusting the entry's IsEventRunning flag, so the dialog
            // matches the area's state at click time.
            BusinessResult result = areaService.ValidateArea(userArea.Id);
            if (result.result == BusinessResult.SUCCESS)
            {
                // For a running area, the dialog type follows the limit type (NONE gives
                // UnlockEvent, SINGLE gives Single, anything else gives Multi), and confirming
                // calls OnSwitchToUnlockEvent.
                if (curUserArea.MasterArea.LimitType == LimitType.NONE)
                {
                    SceneManager.Instance.ShowCustomDialog(contextEnum: ContextEnum.DIALOG_EVENT_BANNER,
                                                           callbacks: DialogContext.CreateCallBacks(new Callback(OnSwitchToUnlockEvent), new Callback(RefreshMonsterState)),
                                                           args: new object[] { DialogEventBannerViewModel.DialogEventType.UnlockEvent, monsterTmp, userArea.MasterArea.Title });
                }
                else if (curUserArea.MasterArea.LimitType == LimitType.SINGLE)
                {
                    SceneManager.Instance.ShowCustomDialog(contextEnum: ContextEnum.DIALOG_EVENT_BANNER,
                                                           callbacks: DialogContext.CreateCallBacks(new Callback(OnSwitchToUnlockEvent), new Callback(RefreshMonsterState)),
                                                           args: new object[] { DialogEventBannerViewModel.DialogEventType.Single, monsterTmp, userArea.MasterArea.Title });
                }
                else
                {
                    SceneManager.Instance.ShowCustomDialog(contextEnum: ContextEnum.DIALOG_EVENT_BANNER,
                                                           callbacks: DialogContext.CreateCallBacks(new Callback(OnSwitchToUnlockEvent), new Callback(RefreshMonsterState)),
                                                           args: new object[] { DialogEventBannerViewModel.DialogEventType.Multi, monsterTmp, userArea.MasterArea.Title });
                }
            }

            else
            {
                if (result.errorMessage == BusinessResult.ERROR_MESSAGE_AREA_EXPIRED)
                {
                    // For an expired area, NONE gives LockedEvent, and confirming calls
                    // ConfirmSwitchSceneEvent, which leads to stage selection instead of a quest
                    // scene.
                    if (curUserArea.MasterArea.LimitType == LimitType.NONE)
                    {
                        SceneManager.Instance.ShowCustomDialog(contextEnum: ContextEnum.DIALOG_EVENT_BANNER,
                                                               callbacks: DialogContext.CreateCallBacks(new Callback(ConfirmSwitchSceneEvent), new Callback(RefreshMonsterState)),
                                                               args: new object[] { DialogEventBannerViewModel.DialogEventType.LockedEvent, monsterTmp, userArea.MasterArea.Title });
                    }
                    else if (curUserArea.MasterArea.LimitType == LimitType.SINGLE)
                    {
                        SceneManager.Instance.ShowCustomDialog(contextEnum: ContextEnum.DIALOG_EVENT_BANNER,
                                                               callbacks: DialogContext.CreateCallBacks(new Callback(ConfirmSwitchSceneEvent), new Callback(RefreshMonsterState)),
                                                               args: new object[] { DialogEventBannerViewModel.DialogEventType.Single, monsterTmp, userArea.MasterArea.Title });
                    }
                    else
                    {
                        SceneManager.Instance.ShowCustomDialog(contextEnum: ContextEnum.DIALOG_EVENT_BANNER,
                                                               callbacks: DialogContext.CreateCallBacks(new Callback(ConfirmSwitchSceneEvent), new Callback(RefreshMonsterState)),
                                                               args: new object[] { DialogEventBannerViewModel.DialogEventType.Multi, monsterTmp, userArea.MasterArea.Title });
                    }
                }
                else
                {
                    // Any other validation error only logs, and no dialog is shown.
                    Logger.Log(result.errorMessage);
                }
            }
        }
    }

    public void OnSwitchToUnlockEvent(params object[] args)
    {
        if (curUserArea != null)
            SwitchScene(true);
    }

    /// <summary>
    /// isUnlock is true when reached from a running area's dialog and false when reached from an
    /// expired one. The lock check runs first, then the rank limit check, and either one stops the
    /// switch.
    /// </summary>
    public void SwitchScene(bool isUnlock)
    {
        if (curUserArea != null)
        {
            // NOTE:Check for hard mode lock or pushmission lock
            if ((curUserArea.IsLocked && (VersionControl.IsApplyLockFeature || VersionControl.IsApplyPushMissionV2)))
            {
                // If both flags are on, the lock feature message wins; a locked area with neither
                // flag on passes through this check.
                if (VersionControl.IsApplyLockFeature)
                {
                    SceneManager.Instance.ShowMessageDialog(GameDefine.LOCK_AREA_LIST, GameDefine.BLOCK_PVP_MAX_LEVEL_MSG);
                }
                else
                if (VersionControl.IsApplyPushMissionV2)
                {
                    SceneManager.Instance.ShowMessageDialog(GameDefine.BLOCK_EVENT_VERYHARD, string.Format(GameDefine.BLOCK_EVENT_VERYHARD_MSG, CommonLogicManager.Instance.Event_Init_Name));
                }
                return;
            }

            if (curUserArea.IsLimitRank)
            {
                // The required rank from LimitRankInStage is inserted into the message.
                SceneManager.Instance.ShowMessageDialog(GameDefine.LIMIT_RANK_TITLE, string.Format(GameDefine.LIMIT_RANK_MSG, curUserArea.LimitRankInStage));
                return;
            }

            if (isUnlock)
            {
                // Single-player scenes open in single mode unless the area is MULTI-only, and in
                // multi mode only for a SINGLE-only area. For example, IsSingle true with limit
                // MULTI takes the multi branch below, while IsSingle false with limit NONE also
                // goes multi.
                if ((IsSingle && curUserArea.MasterArea.LimitType != LimitType.MULTI) || (!IsSingle && curUserArea.MasterArea.LimitType == LimitType.SINGLE))
                {
                    if (curUserArea.MasterArea.AreaType == AreaTypeEnum.EVENT)
                    {
                        SceneManager.Instance.SwitchState(ContextEnum.SCENE_EVENT_QUEST, new object[] { curUserArea });
                    }
                    else
                    {
                        // Any area type other than EVENT opens the material quest pool.
                        SceneManager.Instance.SwitchState(ContextEnum.SCENE_MATERIAL_QUEST_POOL, new object[] { curUserArea });
                    }
                }
                else
                {
                    if (IsSingle)
                    {
                        // A single-mode player sent to a multi scene gets EVERYONE instead of
                        // whatever curMultiType held before.
                        curMultiType = MultiType.EVERYONE;
                    }
                    if (curUserArea.MasterArea.AreaType == AreaTypeEnum.EVENT)
                    {
                        SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_EVENT, new object[] { curMultiType, curUserArea });
                    }
                    else
                    {
                        SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_MATERIAL_POOL, new object[] { curMultiType, curUserArea });
                    }
                }
            }
            else
            {
                // For an expired area, a SINGLE or MULTI limit fixes the single flag passed on; a
                // NONE limit passes IsSingle through. The ticket is passed along too.
                if (curUserArea.MasterArea.LimitType == LimitType.SINGLE)
                {
                    SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_EVENT_STAGE_SELECTION, new object[] { curUserArea, true, curMultiType, userQuestTicket });
                }
                else if (curUserArea.MasterArea.LimitType == LimitType.MULTI)
                {
                    SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_EVENT_STAGE_SELECTION, new object[] { curUserArea, false, curMultiType, userQuestTicket });
                }
                else
                {
                    SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_EVENT_STAGE_SELECTION, new object[] { curUserArea, IsSingle, curMultiType, userQuestTicket });
                }
            }
        }
    }

    /// <summary>
    /// Used as the banner dialog's second callback.
    /// </summary>
    public void RefreshMonsterState(params object[] args)
    {
        ResetMonsterList();
    }

    public void ConfirmSwitchSceneEvent(params object[] args)
    {
        if (curUserArea != null)
            SwitchScene(false);
    }

    public void OnHoldMonster(Foundation.Databinding.View.BindingContext curBindingData)
    {
        MonsterEventTicketDrop monsterEventTicketDrop = curBindingData.DataInstance as MonsterEventTicketDrop;
        UserMonster userMonster = monsterService.NewMonsterToShowDetail(monsterEventTicketDrop.MonsterId);
        if (userMonster != null)
        {
            // Nothing opens if NewMonsterToShowDetail returns null.
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_DETAIL, new object[] { userMonster, MonsterDetailView.DetailType.MATERIAL });
        }
    }

    /// <summary>
    /// Re-validates every area and updates existing entries' IsEventRunning flags in place rather
    /// than rebuilding the list, so an area filtered out by PassParams is never added here.
    /// </summary>
    public void ResetMonsterList()
    {
        bool isChanged = false;

        // Walks the areas with the same filters as PassParams and updates each area's own entry.
        // Areas with no master monster or no entry in MonsterDropsList, or failing with any error
        // other than expiry, change nothing.
        for (int i = 0; i < userQuestTicket.UserAreaEventList.Count; ++i)
        {
            UserArea userArea = userQuestTicket.UserAreaEventList[i];
            MasterMonster monster = monsterService.FindMasterMonsterById(userArea.MasterArea.DropMonsterId);
            // Matches on MasterArea.Id, the value PassParams stored as AreaId; with duplicates,
            // FirstOrDefault takes the first.
            MonsterEventTicketDrop drop = MonsterDropsList.FirstOrDefault(m => m.AreaId == userArea.MasterArea.Id);
            if (monster != null)
            {
                BusinessResult result = areaService.ValidateArea(userArea.Id);
                if (result.result == BusinessResult.SUCCESS)
                {
                    // Only an actual flip counts. For example, an entry marked not running whose
                    // area now validates is set to running and sets isChanged, while one already
                    // running changes nothing.
                    if (drop != null && !drop.IsEventRunning)
                    {
                        drop.IsEventRunning = true;
                        isChanged = true;
                    }
                }
                else
                {
                    if (result.errorMessage == BusinessResult.ERROR_MESSAGE_AREA_EXPIRED)
                    {
                        if (drop != null && drop.IsEventRunning)
                        {
                            drop.IsEventRunning = false;
                            isChanged = true;
                        }
                    }
                }
            }
        }

        if (isChanged)
        {
            // Raised once after the loop, however many entries changed, and not at all when none
            // did.
            NotifyProperty("MonsterDropsList", MonsterDropsList);
        }
    }
}
