/*
 * Runs the post-battle "good job" screen of a multiplayer quest. PassParams gets the participant
 * list and a dictionary of player data by user id, and keeps each participant other than the local
 * user that has data, reading their good-job count from the deserialized custom data. It adds
 * matching entries to lstInfoCommons and memberList in the same order, and OnAddItem then fills
 * each spawned row from lstInfoCommons using CurIndex and the first-meet dictionary. Friend
 * requests, scouting, retry and stamina regeneration each stop early while a maintenance dialog is
 * pending or showing. BeforeHide clears the after-battle cache only after leaving through
 * OnFinishQuest's delayed switch.
 */
using BattleProto;
using System.Collections.Generic;
using UnityEngine;
using Foundation;
using AppData;
using UnityEngine.UI;
using System.Collections.ObjectModel;
using Gameprotobuf;
using Foundation.Databinding.Model;

public class SceneGoodJobMultiViewModel : SceneContext
{
    // Api service
    MissionService missionService = SF.Get<MissionService>();
    UserFriendService userFriendService = SF.Get<UserFriendService>();
    UserInfoService userInfoService = SF.Get<UserInfoService>();

    // Input
    SceneQuestRewardViewModel mainController;
    AppData.UserInfo userInfo;

    //items
    List<AppData.UserInfoCommon> lstInfoCommons = new List<AppData.UserInfoCommon>();
    public Foundation.Databinding.Model.ObservableCollection<GoodjobMemberController> memberList = new Foundation.Databinding.Model.ObservableCollection<GoodjobMemberController>();
    /// <summary>
    /// Index into lstInfoCommons of the next row OnAddItem binds; it is advanced once per OnAddItem
    /// call.
    /// </summary>
    int CurIndex = 0;
    /// <summary>
    /// Chooses the exit scene for OnFinishQuest and OnReceiveFirstReward: invite friend when true,
    /// my page otherwise.
    /// </summary>
    bool isBackToInviteFriend = false;
    /// <summary>
    /// While true, OnFinishQuest shows the unlock dialog instead of leaving; OnCloseFirstMeet
    /// clears it so the next OnFinishQuest leaves the scene.
    /// </summary>
    [HideInInspector] public bool isShowIntroduce = false;
    /// <summary>
    /// Pending delayed scene switch; while it is non-null a second OnFinishQuest does not schedule
    /// another switch, and the callback sets it back to null.
    /// </summary>
    private LTDescr tweenDelay;
    /// <summary>
    /// User id saved by OnAddFriend and sent by OnYesBtn.
    /// </summary>
    string targetId = string.Empty;
    public GameObject ButtonRetry;

    [SerializeField]
    private bool _isShowArrow = false;
    /// <summary>
    /// Maps a user id to a pair of which only Key is passed to the row in OnAddItem; replaced when
    /// PassParams gets a third argument.
    /// </summary>
    Dictionary<string, KeyValuePair<int, int>> firstMeetDict = new Dictionary<string, KeyValuePair<int, int>>();
    public GridLayoutGroup GridLayoutGroup;
    /// <summary>
    /// Set only inside OnFinishQuest's delayed callback and reset by PassParams; BeforeHide clears
    /// the after-battle cache only when it is true.
    /// </summary>
    bool isClearCache = false;
    private const string FIRST_MEET_DIAMOND_GIVEN = "FIRST_MEET_DIAMOND_GIVEN";
    public bool IsShowArrow
    {
        get { return _isShowArrow; }
        set { _isShowArrow = value; NotifyProperty("IsShowArrow", value); }
    }
    /// <summary>
    /// Hides the footer module while this scene is shown.
    /// </summary>
    public override List<ContextEnum> HideModules()
    {
        return new List<ContextEnum>() { ContextEnum.MODULE_FOOTER };
    }
    /// <summary>
    /// Expects args[0] as the participant list, args[1] as player data by user id and an optional
    /// args[2] as the first-meet dictionary. With fewer than two args it returns after the base
    /// call and changes nothing here.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        if (args == null || args.Length < 2)
            return;
        isClearCache = false;
        var repo = CRUDFactory.GetCRUDByModel<AppData.UserInfo>();
        userInfo = userInfoService.FindOne();
        UserMission userMission = null;
        // The version flag decides which mission counts as completed for the arrow, the
        // introduction and the diamond bonus.
        if (!VersionControl.IsApplyPushMissionV2)
        {
            userMission = missionService.GetUserMission(GameDefine.MISSION_4);
        }
        else
        {
            userMission = missionService.GetUserMission(GameDefine.MISSION_VER2_9);
        }
        
        // When the mission is completed, the free diamonds go up by 3 and are written to the
        // repository once; the preference keeps later PassParams calls from adding the bonus again.
        if (userMission != null && userMission.StatusType == MissionStatusTypeEnum.COMPLETED)
        {
            IsShowArrow = true;
            isShowIntroduce = true;
            if (!SF.Get<UserPreferenceService>().GetBool(FIRST_MEET_DIAMOND_GIVEN))
            {
                userInfo.SetDiamondFree(userInfo.DiamondFree + 3);
                repo.Update(userInfo);
                SF.Get<UserPreferenceService>().SetBool(FIRST_MEET_DIAMOND_GIVEN, true);
            }
        }

        var ids = args[0] as List<AppData.UserInfoCommon>;
        if (args.Length > 2)
        {
            firstMeetDict = (Dictionary<string, KeyValuePair<int, int>>) args[2];
        }
        var dict = args[1] as Dictionary<string, PlayerDto>;
        // Example: with participants [local user, A, B] and data only for A, only A is kept, so
        // both lists get one entry.
        foreach (var e in ids)
        {
            if (e.Id != userInfo.Id && dict.ContainsKey(e.Id))
            {
                BattleProto.PlayerData playerData = BattleProto.PlayerData.Deserialize(dict[e.Id].CustomData);
                e.GoodJob = playerData.GoodJobNum;
                // The controller added here is not given data; rows get their data in OnAddItem
                // from the spawned object's own component.
                var member = new GoodjobMemberController();

                lstInfoCommons.Add(e);
                memberList.Add(member);
            }
        }
        mainController = (SceneQuestRewardViewModel)SceneManager.Instance.GetRef(ContextEnum.SCENE_QUEST_REWARD);
        
        // Leaving goes to invite friend only when the local player is the host, the stage is the
        // designated switch stage and this is its first clear.
        if (mainController.model.HostPlayer.IsMine && mainController.result.UserStageInfo.MasterStage.Id == GameDefine.ID_STAGE_SWITCH_TO_INVITE_FRIEND
            && mainController.result.IsFirstClear)
        {
            isBackToInviteFriend = true;
        }
        MultiManager._Instance.ClearMemberCache();
        // The retry button is hidden and the cell size reset to 200x75 before CheckShowRetry,
        // which may widen the cells and show the button again.
        this.ButtonRetry.SetActive(false);
        GridLayoutGroup.cellSize = new Vector2(200, 75);
        CheckShowRetry();
    }
    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.HOME;
        }
    }

    /// <summary>
    /// Only non-friends are handled. The button is disabled before the request, and the request
    /// goes out only when no maintenance message is pending; OnYesBtn checks maintenance again.
    /// </summary>
    public void OnAddFriend(AppData.UserInfoCommon target, GoodjobMemberController member)
    {
        if (target.IsFriend == false)
        {
            targetId = target.Id;
            member.CanAddFriend = false;
            SceneManager.Instance.SkipShowSystemDialog = false;
            if (SceneManager.Instance.MaintenanceNeedShow == null)
                this.OnYesBtn();
        }
    }

    /// <summary>
    /// CanScout is cleared only after the confirmation dialog opens, so a return caused by
    /// maintenance leaves scouting enabled for another try.
    /// </summary>
    public void OnScoutUser(AppData.UserInfoCommon target, GoodjobMemberController uiMember,
                             BaseContext.Callback ScoutSuccess = null,
                             BaseContext.Callback ScoutError = null,
                             BaseContext.Callback cancelScout = null)
    {
        if (uiMember.CanScout == false)
            return;
        bool isDisplayingMaintain = SceneManager.Instance.MaintenanceNeedShow != null;
        SceneManager.Instance.SkipShowSystemDialog = false;
        if (isDisplayingMaintain || SceneManager.Instance._isShowingDialogMaintenance) return;
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CONFIRM_SCOUT, DialogContext.CreateCallBacks(ScoutSuccess, ScoutError, cancelScout), target);
        uiMember.CanScout = false;
    }

    public void OnYesBtn(params object[] args)
    {
        bool isDisplayingMaintain = SceneManager.Instance.MaintenanceNeedShow != null;
        SceneManager.Instance.SkipShowSystemDialog = false;
        if (isDisplayingMaintain || SceneManager.Instance._isShowingDialogMaintenance) return;
        this.OnConfirmAddFriend(targetId);
    }

    /// <summary>
    /// Only resets the system-dialog skip flag; no request is sent.
    /// </summary>
    public void OnNoBtn(params object[] args)
    {
        SceneManager.Instance.SkipShowSystemDialog = false;
    }

    /// <summary>
    /// The outcome comes back through CallBackAdd.
    /// </summary>
    public void OnConfirmAddFriend(string id)
    {
        bool isDisplayingMaintain = SceneManager.Instance.MaintenanceNeedShow != null;
        SceneManager.Instance.SkipShowSystemDialog = false;
        if (isDisplayingMaintain || SceneManager.Instance._isShowingDialogMaintenance) return;
        userFriendService.Add(id, CallBackAdd);
    }
    /// <summary>
    /// Callback of the unlock dialog opened by OnFinishQuest; clearing isShowIntroduce makes the
    /// next OnFinishQuest leave the scene.
    /// </summary>
    public void OnCloseFirstMeet(params object[] args)
    {
        IsShowArrow = true;
        this.isShowIntroduce = false;
    }
    public void OnFinishQuest()
    {
        bool isDisplayingMaintain = SceneManager.Instance.MaintenanceNeedShow != null;
        SceneManager.Instance.SkipShowSystemDialog = false;
        if (isDisplayingMaintain || SceneManager.Instance._isShowingDialogMaintenance) return;
        if (this.isShowIntroduce == true)
        {
            this.IsShowArrow = false;
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_UNLOCK_GACHA, DialogContext.CreateCallBacks(new BaseContext.Callback(OnCloseFirstMeet)),
                SF.Get<MasterAppSettingService>().GetConfig<PushMissionResource>().FirstMeetImageId);
        }
        else
        {
            if (this.tweenDelay == null)
            {
                // The loading screen is shown first and the switch runs after TRANSITION_TIME.
                SceneManager.Instance.ShowLoading(true, true);
                tweenDelay = LeanTween.delayedCall(GameDefine.TRANSITION_TIME, () =>
                {
                    // Set before the switch so that BeforeHide, run while this scene is hidden,
                    // clears the after-battle cache and unblocks the footer.
                    isClearCache = true;
                    if (!this.isBackToInviteFriend)
                        SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
                    else
                        SceneManager.Instance.SwitchState(ContextEnum.SCENE_INVITE_FRIEND);

                    tweenDelay = null;
                });
            }
        }
    }
    /// <summary>
    /// Switches at once, with no loading screen and without setting isClearCache.
    /// </summary>
    public void OnReceiveFirstReward(params object[] args)
    {
        if (!this.isBackToInviteFriend)
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
        else
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_INVITE_FRIEND);
    }
    /// <summary>
    /// Success does nothing here. Max friends leads to the full friend list, maintenance or
    /// force-update only resets the skip flag, and any unmatched error code is shown as a
    /// connection error.
    /// </summary>
    public void CallBackAdd(UserFriendService.FriendResult result)
    {
        if (result.result == BusinessResult.SUCCESS)
        {
        }
        else
        {
            // Can not add friend (max friend)
            if (result.errorCode == BusinessResult.ERROR_CODE_MAX_FRIEND)
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.MAX_FRIEND_GOOD_JOB_MESS, string.Empty, this.ShowSceneFriend);
            }
            else if (result.errorCode == BusinessResult.ERROR_CODE_YOUR_FRIEND_MAX)
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.YOUR_FRIEND_FULL_MESSAGE, string.Empty, this.ShowResult);
            }
            // Error is already friend
            else if (result.errorCode == BusinessResult.ERROR_CODE_ALREADY_FRIEND)
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.ALREADY_FRIEND_MESSAGE, string.Empty, this.ShowResult);
            }
            // Error is already request
            else if (result.errorCode == BusinessResult.ERROR_CODE_ALREADY_REQUEST)
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.ALREADY_REQUEST, string.Empty, this.ShowResult);
            }
            // the error is maintenance
            else if (result.errorCode == (int)Error.MAINTENANCE || result.errorCode == (int)Error.FORCE_UPDATE_APP)
            {
                SceneManager.Instance.SkipShowSystemDialog = false;
            }
            else
            {
                SceneManager.Instance.ShowApiError((int)Error.CONNECTION, this.ShowResult);
            }
        }
    }
    /// <summary>
    /// Empty callback, used so the error dialogs just close.
    /// </summary>
    public void ShowResult(params object[] args)
    {
    }


    /// <summary>
    /// switch to scene Friend
    /// </summary>
    /// <param name="args"></param>
    public void ShowSceneFriend(params object[] args)
    {
        bool isDisplayingMaintain = SceneManager.Instance.MaintenanceNeedShow != null;
        SceneManager.Instance.SkipShowSystemDialog = false;
        if (isDisplayingMaintain || SceneManager.Instance._isShowingDialogMaintenance) return;
        SceneManager.Instance.BlockAllFooter(true);
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_FRIEND_FULL_LIST, true);
    }

    /// <summary>
    /// switch to scene Friend
    /// </summary>
    /// <param name="args"></param>
    public void SwitchSceneToFriend(params object[] args)
    {
        bool isDisplayingMaintain = SceneManager.Instance.MaintenanceNeedShow != null;
        SceneManager.Instance.SkipShowSystemDialog = false;
        if (isDisplayingMaintain || SceneManager.Instance._isShowingDialogMaintenance) return;

        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_FRIEND_FULL_LIST, true);
    }

    // when switch scene, gameobject in popup be hide
    public override void BeforeHide()
    {
        // The footer is unblocked and the cache cleared only when leaving through OnFinishQuest;
        // an open or connecting multiplayer connection is closed in every case.
        base.BeforeHide();
        if (isClearCache) {
            SceneManager.Instance.BlockAllFooter(false);
            SceneManager.Instance.ClearCacheAfterBattle();
        }
        // disconnect
        if (MultiManager._Instance.Service != null && MultiManager._Instance.Service.IsOpenOrConnecting)
            MultiManager._Instance.Service.CloseConnection();
    }

    /// <summary>
    /// The object is inactive while its data is set and is activated afterwards. Example: if the
    /// entry at CurIndex has id "x" and firstMeetDict maps "x" to (5, 2), SetData gets 5; without
    /// an entry it gets 0.
    /// </summary>
    public void OnAddItem(GameObject obj)
    {
        obj.SetActive(false);
        if (firstMeetDict.ContainsKey(lstInfoCommons[CurIndex].Id))
        {
            obj.GetComponent<GoodjobMemberController>().SetData(lstInfoCommons[CurIndex],
            firstMeetDict[lstInfoCommons[CurIndex].Id].Key);
        }
        else
        {
            obj.GetComponent<GoodjobMemberController>().SetData(lstInfoCommons[CurIndex],0);
        }
        CurIndex++;
        obj.SetActive(true);
    }

    SceneQuestRewardViewModel _mainController;
    /// <summary>
    /// Looked up from the scene manager on first use and cached; separate from the mainController
    /// field set in PassParams.
    /// </summary>
    public SceneQuestRewardViewModel MainController
    {
        get
        {
            if (this._mainController == null)
                this._mainController = (SceneQuestRewardViewModel)SceneManager.Instance.GetRef(ContextEnum.SCENE_QUEST_REWARD);
            return this._mainController;
        }
    }
    /// <summary>
    /// Uses the same conditions as CheckShowRetry, then checks in order for full boxes, an area
    /// outside its time window, a reached play limit, missing tickets and stamina. Each blocking
    /// message calls OnFinishQuest when closed, so the player leaves instead of retrying.
    /// </summary>
    public void OnClickRetry()
    {
        bool isDisplayingMaintain = SceneManager.Instance.MaintenanceNeedShow != null;
        SceneManager.Instance.SkipShowSystemDialog = false;
        if (isDisplayingMaintain || SceneManager.Instance._isShowingDialogMaintenance) return;

        if (MainController != null && !MainController.result.IsFirstClear && MainController.userStage != null && MainController.userArea != null && MainController.userArea.AreaType != AreaTypeEnum.HEROES_CHALLENGE
            && CommonLogicManager.Instance.PassParamsMultiRetry != null)
        {
            UserArea userArea = SF.Get<AreaService>().FindById(MainController.userArea.Id);
            UserStage userStage = SF.Get<StageService>().FindById(MainController.userStage.Id);
            if (SF.Get<UserInfoService>().isMonsterBoxFull() || SF.Get<UserInfoService>().isSkillBoxFull()) {
                SceneManager.Instance.ShowMessageDialog(GameDefine.FULL_BOX, " ", (p) =>
                {
                    OnFinishQuest();
                });
                return;
            }
            // Used only for its not-enough-ticket error code below.
            var result = SF.Get<StageService>().PlayStageValidate(MainController.userStage.Id,false,true);
            bool isTicketEvent = CommonLogicManager.Instance.PassParamsMultiRetry.IsTicketEvent;
            BusinessResult checkValidService = SF.Get<AreaService>().ValidateArea(userArea.Id);
            // True when the area is outside its time window; ticket events skip this check.
            bool isEventArea = !SF.Get<AreaService>().CheckInTimeArea(userArea);
            if (!isTicketEvent && isEventArea == true)
            {
                var textTime = SF.Get<AreaService>().GetTextAreaDailyAndGuerrillaQuest(userArea);
                if (!string.IsNullOrEmpty(textTime))
                {
                    SceneManager.Instance.ShowMessageDialog(" ", string.Format(GameDefine.RESET_PER_DAY_AREA, textTime),
                        (p) =>
                        {
                            OnFinishQuest();
                        });
                }
                else
                {
                    SceneManager.Instance.ShowMessageDialog(GameDefine.EXPIRED_AREA, string.Empty, (p) =>
                            {
                                OnFinishQuest();
                            });
                }
                return;
            }
            else if (userArea != null && userArea.MasterArea != null && userArea.CurrentPlayTime == userArea.MasterArea.LimitPlayTimes && userArea.MasterArea.LimitPlayTimes != 0)
            {
                if (userArea.MasterArea.ResetType == LimitBuyTypeEnum.DAILY)
                {
                    SceneManager.Instance.ShowMessageDialog(" ", GameDefine.RESET_DAILY_AREA, (p) =>
                    {
                        OnFinishQuest();
                    });
                    return;
                }
                if (userArea.MasterArea.ResetType == LimitBuyTypeEnum.WEEKLY)
                {
                    SceneManager.Instance.ShowMessageDialog(" ", GameDefine.RESET_WEEKLY_AREA, (p) =>
                    {
                        OnFinishQuest();
                    });
                    return;
                }
                if (userArea.MasterArea.ResetType == LimitBuyTypeEnum.MONTHLY)
                {
                    SceneManager.Instance.ShowMessageDialog(" ", GameDefine.RESET_MONTHLY_AREA, (p) =>
                    {
                        OnFinishQuest();
                    });
                    return;
                }
                if (userArea.MasterArea.ResetType == LimitBuyTypeEnum.NO_RESET)
                {
                    SceneManager.Instance.ShowMessageDialog(GameDefine.EXPIRED_AREA, string.Empty, (p) =>
                    {
                        OnFinishQuest();
                    });
                    return;
                }
            }

            if (CommonLogicManager.Instance.PassParamsMultiRetry != null)
            {
                if (CommonLogicManager.Instance.PassParamsMultiRetry.IsTicketEvent || userArea.MasterArea.AreaType == AreaTypeEnum.TICKET)
                {
                    if (result.errorCode == BusinessResult.ERROR_CODE_NOT_ENOUGH_TICKET)
                    {
                        SceneManager.Instance.ShowMessageDialog(GameDefine.RETRY_TICKET, " ", (p) =>
                        {
                            OnFinishQuest();
                        });
                        return;
                    }
                }
            }
            BusinessResult service = SF.Get<StageService>().SelectStage(MainController.userArea.Id, MainController.userStage.Id);
            if (service.errorMessage == BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_STAMINA)
            {
                // Confirming the dialog calls OnRegenStamina, which starts this method again once
                // stamina is restored.
                SceneManager.Instance.ShowConfirmNewDialog(GameDefine.HEADER_NOT_ENOUGHT_STAMINA,
                    GameDefine.TITLE_NOT_ENOUGH_STAMINA, GameDefine.CONTENT_NOT_ENOUGH_STAMINA,
                    this.OnRegenStamina);
            }
            else
            {
                // Goes to host team selection with the saved retry parameters, then clears the
                // after-battle cache.
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_SELECT_TEAM_MULTI_HOST, CommonLogicManager.Instance.PassParamsMultiRetry.CovertToPassParams());
                SceneManager.Instance.ClearCacheAfterBattle();
                SceneManager.Instance.isLockScreenFade = true;
            }
        }
    }
    public void OnRegenStamina(params object[] args)
        {
        bool isDisplayingMaintain = SceneManager.Instance.MaintenanceNeedShow != null;
        SceneManager.Instance.SkipShowSystemDialog = false;
        if (isDisplayingMaintain || SceneManager.Instance._isShowingDialogMaintenance) return;

        UpdateStaminaBL updateSta = new UpdateStaminaBL();
        // Stamina regeneration is submitted with true as its argument.
        var result = updateSta.Submit(true) as UpdateStaminaBL.UpdateStaminaResult;
        if (result.result == BusinessResult.SUCCESS)
        {
            // Runs the whole retry check again now that stamina is restored, then syncs the
            // restored stamina.
            this.OnClickRetry();
            UserDataSyncService.SyncForLogic(DataLogicType.RESTORE_STAMINA);
        }
        // Stamina service had error
        else if (result.result == BusinessResult.FAIL)
        {
            // You can't regen stamina because you don't have enough diamond
            if (result.errorCode == BusinessResult.ERROR_CODE_NOT_ENOUGH_DIAMOND)
            {
                SceneManager.Instance.ShowConfirmDialog(GameDefine.NOT_ENOUGH_DIAMOND_TITLE, GameDefine.MESSAGE_BUY_DIAMOND,
                    this.OnGoToDiamondShop, null);
            }
            // You can't regen stamina because it is already full
            else if (result.errorCode == BusinessResult.ERROR_CODE_STAMINA_IS_FULL)
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.STAMINA_IS_FULL_NOT_RECOVERY_TITLE, GameDefine.STAMINA_IS_FULL_NOT_RECOVERY,
                    null);
            }
            else
            {
                SceneManager.Instance.ShowMessageDialog("Error", result.errorMessage, null);
            }
        }
    }
    /// <summary>
    /// The shop opens only when the mission chosen by the version flag is completed; otherwise a
    /// blocking message is shown.
    /// </summary>
    public void OnGoToDiamondShop(params object[] args)
    {
        UserMission userMission = null;
        if (!VersionControl.IsApplyPushMissionV2)
            userMission = missionService.GetUserMission(GameDefine.MISSION_4);
        else
            userMission = missionService.GetUserMission(GameDefine.MISSION_VER2_5);
        if (userMission != null && userMission.StatusType == MissionStatusTypeEnum.COMPLETED)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_BUY_COIN);
        }
        else
        {
            SceneManager.Instance.ShowForceMessageDialog(GameDefine.BLOCK_SHOP, string.Empty);
        }
    }
    /// <summary>
    /// The button is shown only for a stage that is not a first clear and not in a heroes-challenge
    /// area, with retry parameters saved and the stage stored as completed; the wider 300x75 cells
    /// make room for it.
    /// </summary>
    public void CheckShowRetry()
    {
        if (MainController != null && !MainController.result.IsFirstClear && MainController.userStage != null && MainController.userArea != null && MainController.userArea.AreaType != AreaTypeEnum.HEROES_CHALLENGE
            && CommonLogicManager.Instance.PassParamsMultiRetry != null)
        {
            UserStage userStage = SF.Get<StageService>().FindById(MainController.userStage.Id);
            if (userStage.StatusType == QuestStatusTypeEnum.COMPLETED)
            {
                GridLayoutGroup.cellSize= new Vector2(300, 75);
                ButtonRetry.SetActive(true);
            }
        }
    }
}
