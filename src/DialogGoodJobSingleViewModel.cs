/*
 * Result screen for a finished quest, offering a friend request to the helper, a retry and a way
 * out. PassParams stores the helper and the reward controllers, picks the exit scene, and shows
 * retry only for repeat clears of completed stages. Friend requests end in CallBackAdd; its
 * max-friend branch sets isFriendBack so that BeforeShow repeats the request later. OnClickRetry
 * runs area, box, ticket and stamina checks. Any failure shows a message that ends the quest, and
 * otherwise team selection reopens with the stored retry params. Most handlers first return while
 * maintenance is pending.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class DialogGoodJobSingleViewModel : SceneContext
{
	/// <summary>
	/// Optional; when assigned it shows the over-limit content for the helper's friend monster.
	/// </summary>
	public MonsterOverLimitController monsterLimitController;
	[SerializeField]
	private AppData.UserInfoCommon _helperInfo;
	public AppData.UserInfoCommon HelperInfo {
		get{ return _helperInfo;}
		set {
			_helperInfo = value;
			NotifyProperty ("HelperInfo", value);
		}
	}
	
	/// <summary>
	/// Bound flag set from IsRequestOrFriend in PassParams and forced true as soon as a friend
	/// request starts.
	/// </summary>
	private bool _isShowBlack;
	public bool IsShowBlack {
		get{ return _isShowBlack;}
		set {
			_isShowBlack = value;
			NotifyProperty ("IsShowBlack", value);
		}
	}
 
    /// <summary>
    /// Always read from SceneManager's SCENE_QUEST_REWARD reference in PassParams and used for the
    /// invite-friend decision. The public MainController below comes only from args and drives
    /// retry.
    /// </summary>
    private SceneQuestRewardViewModel mainController;   

	private UserFriendService userFriendService = SF.Get<UserFriendService> ();    
    private UserInfoService userInfoService = SF.Get<UserInfoService>();

    /// <summary>
    /// Non-null while the exit transition is scheduled, so repeated OnFinishQuest taps do not queue
    /// a second scene switch.
    /// </summary>
    private LTDescr tweenDelay = null;
    /// <summary>
    /// Set inside the exit transition; AfterHide clears the battle cache and unblocks the footers
    /// only when it is true.
    /// </summary>
    private bool isClearCache = false;
    private AppData.UserInfo userInfo;
    /// <summary>
    /// Set when adding the helper failed on the max-friend error, so BeforeShow can repeat the
    /// request when the screen is shown again.
    /// </summary>
    private bool isFriendBack = false;
    private MissionService missionService = SF.Get<MissionService>();
    /// <summary>
    /// Objects shown only while the push mission is still open; nothing here hides them again.
    /// </summary>
    public List<GameObject> Mission0;
     
    /// <summary>
    /// True after the first clear of the invite-friend stage. It sends OnFinishQuest to the
    /// invite-friend scene instead of my page.
    /// </summary>
    private bool isBackToInviteFriend = false;

	public GameObject ButtonRetry;
	public GridLayoutGroup GridLayoutGroup;
	public override List<ContextEnum> HideModules ()
	{
		return new List<ContextEnum>{ ContextEnum.MODULE_FOOTER };
	}

    protected override void Awake()
    {
        base.Awake(); 
        isClearCache = false;
    }
	public SceneQuestRewardViewModel MainController;
    public override void BeforeLoad()
    {
        base.BeforeLoad();
        CheckPushMission();
    } 

    public void CheckPushMission()
    {
        AppData.UserMission mission;
        // The mission id depends on the VersionControl flag; OnGoToDiamondShop uses the same
        // switch with other ids.
        if(!VersionControl.IsApplyPushMissionV2){
            mission = missionService.GetUserMission(GameDefine.MISSION_3);
        }else{
            mission = missionService.GetUserMission(GameDefine.MISSION_VER2_11);
        }
        // The objects are activated only outside the tutorial, and only for an existing mission
        // that is not yet DONE.
        if (!TutorialService.IsTutorial() && mission != null && mission.StatusType != MissionStatusTypeEnum.DONE){
            foreach(var t in Mission0)
            {
                t.SetActive(true);
            }
        }
    }

	public override void PassParams (params object[] args)
	{
		base.PassParams (args);
		HelperInfo = args [0] as AppData.UserInfoCommon;
		// MainController is assigned only when exactly two args arrive. With one arg it keeps
		// whatever value it had, and retry stays hidden while that value is null.
		if (args != null && args.Length == 2) {
			MainController = (SceneQuestRewardViewModel)args [1];
		}
        userInfo = userInfoService.FindOne(); 
        IsShowBlack = HelperInfo.IsRequestOrFriend; 
        isFriendBack = false;

        mainController = (SceneQuestRewardViewModel)SceneManager.Instance.GetRef(ContextEnum.SCENE_QUEST_REWARD);

        var result = mainController.result;
        // Only the first clear of that one stage sends the player to invite friends afterwards.
        if (result.UserStageInfo.MasterStage.Id == GameDefine.ID_STAGE_SWITCH_TO_INVITE_FRIEND && result.IsFirstClear)
        {
            isBackToInviteFriend = true;
        }

		if (monsterLimitController != null) {
            monsterLimitController.InitContentOverLimit(HelperInfo.FriendMonster, true, false);
		}
		  
		// Retry starts hidden with 200x75 cells; CheckShowRetry widens the cells to 300x75 when it
		// shows the button.
		ButtonRetry.SetActive (false);
		GridLayoutGroup.cellSize = new Vector2 (200, 75);
		CheckShowRetry ();
	}
      
	protected override FooterButtonType ActiveFooterButton {
		get {
			return FooterButtonType.HOME;
		}
	} 
 
	public override void BeforeShow ()
	{
		base.BeforeShow (); 
        // Repeats a request that failed on the max-friend error, but only once the player's friend
        // count is below FriendMax again.
        if(isFriendBack && userFriendService.GetFriendCount() < userInfo.FriendMax){
            userFriendService.Add(HelperInfo.Id, CallBackAdd);
        }
	}

	public void OnAddFriend(){
		// Existing friends get no request. OnYesBtn ignores its arguments and goes straight to
		// OnConfirmAddFriend.
		if (!HelperInfo.IsFriend) {
            OnYesBtn(null);
		}
	}

	public void OnYesBtn (params object[] args)
	{
        OnConfirmAddFriend();
	}

	/// <summary>
	/// Declining takes no action.
	/// </summary>
	public void OnNoBtn (params object[] args)
	{
	}

    public void OnConfirmAddFriend()
    {
        // The same guard opens most handlers here: SkipShowSystemDialog is reset first, then the
        // handler returns while a maintenance notice is pending or already showing.
        bool isMaintenance = SceneManager.Instance.MaintenanceNeedShow != null;
        SceneManager.Instance.SkipShowSystemDialog = false;
        if (isMaintenance || SceneManager.Instance._isShowingDialogMaintenance)
        {
            return;
        }
        IsShowBlack = true;
        // Helper ids containing "NPC" send no server request; the success message is shown locally
        // instead.
        if (!HelperInfo.Id.Contains("NPC"))
        {
            userFriendService.Add(HelperInfo.Id, CallBackAdd);
        }
        else
        {
            NotifyProperty("HelperInfo", HelperInfo);
            SceneManager.Instance.ShowMessageDialog(string.Format(GameDefine.ADD_FRIEND_GOOD_JOB_MESS, HelperInfo.Nickname), string.Empty, ShowResult);
        }
    }
	public void OnFinishQuest ()
	{
        bool isMaintenance = SceneManager.Instance.MaintenanceNeedShow != null;
        SceneManager.Instance.SkipShowSystemDialog = false;
        if (isMaintenance || SceneManager.Instance._isShowingDialogMaintenance)
        {
            return;
        }
        // Loading is shown at once, and the scene switch runs after GameDefine.TRANSITION_TIME
        // through LeanTween.
        if (tweenDelay == null)
        {
            SceneManager.Instance.ShowLoading(true, true);
            tweenDelay = LeanTween.delayedCall(GameDefine.TRANSITION_TIME, () =>
            {
                // Set before the switch, so that AfterHide clears the battle cache when it runs.
                isClearCache = true;
                if (!isBackToInviteFriend)
                {
                    SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
                }
                else
                {
                    SceneManager.Instance.SwitchState(ContextEnum.SCENE_INVITE_FRIEND);
                }
                
                tweenDelay = null;
            });
        }
	}

    
    public void CallBackAdd(UserFriendService.FriendResult result){

        // Success and the full-list, already-friend and already-requested errors each show their
        // own message with the no-op ShowResult. The max-friend error instead offers the friend
        // list.
        if (result.result == BusinessResult.SUCCESS)
        {
            NotifyProperty("HelperInfo", HelperInfo);
            SceneManager.Instance.ShowMessageDialog(string.Format(GameDefine.ADD_FRIEND_GOOD_JOB_MESS, HelperInfo.Nickname), string.Empty, ShowResult);
        }
        else if (result.errorCode == BusinessResult.ERROR_CODE_MAX_FRIEND)
        {
            // Marks the request to be repeated in BeforeShow after the player frees a slot in the
            // friend list.
            isFriendBack = true;
            SceneManager.Instance.ShowMessageDialog(GameDefine.MAX_FRIEND_GOOD_JOB_MESS, string.Empty, ShowSceneFriend);
           
        }
        else if (result.errorCode == BusinessResult.ERROR_CODE_YOUR_FRIEND_MAX)
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.YOUR_FRIEND_FULL_MESSAGE, string.Empty, ShowResult);
        }
        else if (result.errorCode == BusinessResult.ERROR_CODE_ALREADY_FRIEND)
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.ALREADY_FRIEND_MESSAGE, string.Empty, ShowResult);
        }
        else if (result.errorCode == BusinessResult.ERROR_CODE_ALREADY_REQUEST)
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.ALREADY_REQUEST, string.Empty, ShowResult);
        }
        else if (result.errorCode == (int)Error.MAINTENANCE || result.errorCode == (int)Error.FORCE_UPDATE_APP)
        {
            // Maintenance and forced update get no message here, only the SkipShowSystemDialog
            // reset.
            SceneManager.Instance.SkipShowSystemDialog = false;
        }
        else
        {
            // Every other error code is shown as a connection error.
            SceneManager.Instance.ShowApiError((int)Error.CONNECTION, ShowResult);
        }
    }

    /// <summary>
    /// No-op callback for dialogs that need nothing after closing.
    /// </summary>
    public void ShowResult(params object[] args)
    {
    }
	
	public override void AfterHide ()
	{
		base.AfterHide (); 
		// Only the exit through OnFinishQuest sets isClearCache, so other hides keep the battle
		// cache and the footer block.
		if (isClearCache) {
            SceneManager.Instance.BlockAllFooter(false);
			SceneManager.Instance.ClearCacheAfterBattle (null);	
		}
	}
    public void ShowSceneFriend(params object[] args)
    {
        bool isMaintenance = SceneManager.Instance.MaintenanceNeedShow != null;
        SceneManager.Instance.SkipShowSystemDialog = false;
        if (isMaintenance || SceneManager.Instance._isShowingDialogMaintenance){
            return;
        }
        // Opens the friend list with a true flag and blocks every footer button. The block is
        // lifted in AfterHide only when isClearCache is set.
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_FRIEND_FULL_LIST, new object[] { true });
        SceneManager.Instance.BlockAllFooter(true);
    }

    /// <summary>
    /// Same switch as ShowSceneFriend, but the footers stay usable.
    /// </summary>
    public void SwitchSceneToFriend(params object[] args){
        bool isMaintenance = SceneManager.Instance.MaintenanceNeedShow != null;
        SceneManager.Instance.SkipShowSystemDialog = false;
        if (isMaintenance || SceneManager.Instance._isShowingDialogMaintenance){
            return;
        }
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_FRIEND_FULL_LIST, new object[] { true });
    }

	public void OnClickRetry(){
        bool isMaintenance = SceneManager.Instance.MaintenanceNeedShow != null;
        SceneManager.Instance.SkipShowSystemDialog = false;
        if (isMaintenance || SceneManager.Instance._isShowingDialogMaintenance)
        {
            return;
        }
		// These nested conditions match CheckShowRetry. They require a controller, a repeat clear,
		// a known stage and an area outside HEROES_CHALLENGE, and stored single or multi retry
		// params.
		if (MainController != null) {
			if (!MainController.result.IsFirstClear) {
				if (MainController.userStage != null && MainController.userArea != null &&
					MainController.userArea.AreaType != AreaTypeEnum.HEROES_CHALLENGE) {
					if (CommonLogicManager.Instance.PassParamsSingleRetry != null ||CommonLogicManager.Instance.PassParamsMultiRetry !=null) {
					    // Area and stage are fetched again from their services instead of using
					    // the controller's copies.
					    var userArea = SF.Get<AreaService> ().FindById(MainController.userArea.Id);
					    var userStage = SF.Get<StageService> ().FindById (MainController.userStage.Id);
						// A full monster or skill box blocks retry. As with every failure below,
						// closing the message ends the quest through OnFinishQuest.
						if (SF.Get<UserInfoService> ().isMonsterBoxFull(0) ||SF.Get<UserInfoService> ().isSkillBoxFull(0)) {
                            SceneManager.Instance.ShowMessageDialog(GameDefine.FULL_BOX, " " , (p) => {
                                OnFinishQuest();
                            });
							return;
						}
                        if (userArea.MasterArea != null && userArea.MasterArea.IsLockMonpass)
                        {
                            SceneManager.Instance.ShowMessageDialog(GameDefine.BLOCK_AREA_FOR_MONPASS_USER, " ", (p) => {
                                OnFinishQuest();
                            });
                            return;
                        }
						// Validated once up front; its error code is read only by the ticket
						// checks further down.
						var resultPlayStageValidate = SF.Get<StageService> ().PlayStageValidate (MainController.userStage.Id, false, true);
						var isTicketEvent = (CommonLogicManager.Instance.PassParamsMultiRetry != null && CommonLogicManager.Instance.PassParamsMultiRetry.IsTicketEvent) ||
                        (CommonLogicManager.Instance.PassParamsSingleRetry != null && CommonLogicManager.Instance.PassParamsSingleRetry.IsTicketEvent);
						var resultAreaValidate = SF.Get<AreaService> ().ValidateArea (userArea.Id);
						// True when the area is outside its open time; ticket events skip this
						// check.
						var checkAreaTime = !SF.Get<AreaService>().CheckInTimeArea(userArea);
						if(!isTicketEvent && checkAreaTime ){
							var reset = SF.Get<AreaService>().GetTextAreaDailyAndGuerrillaQuest(userArea);
							// A non-empty reset text is shown through RESET_PER_DAY_AREA; an empty
							// one gives the expired-area message.
							if(!string.IsNullOrEmpty(reset)){
								SceneManager.Instance.ShowMessageDialog (" ", string.Format(GameDefine.RESET_PER_DAY_AREA, reset), (p) => {
                                    OnFinishQuest();
								});
							}else{
								SceneManager.Instance.ShowMessageDialog (GameDefine.EXPIRED_AREA, string.Empty, (p) => {
                                    OnFinishQuest();
								});
							}
							return;
						}
						// A LimitPlayTimes of 0 skips this check. With a limit of 3 and
						// CurrentPlayTime 3, the reset type picks the message, and a reset type
						// outside these four lets the retry continue.
						if (userArea != null && userArea.MasterArea != null && userArea.CurrentPlayTime == userArea.MasterArea.LimitPlayTimes &&
						userArea.MasterArea.LimitPlayTimes != 0) {
                            if (userArea.MasterArea.ResetType == LimitBuyTypeEnum.DAILY)
                            {
                                SceneManager.Instance.ShowMessageDialog(" ", GameDefine.RESET_DAILY_AREA, (p) => {
                                    OnFinishQuest();
                                });
                                return;
                            }
                            else if (userArea.MasterArea.ResetType == LimitBuyTypeEnum.WEEKLY)
                            {
                                SceneManager.Instance.ShowMessageDialog(" ", GameDefine.RESET_WEEKLY_AREA, (p) => {
                                    OnFinishQuest();
								});
                                return;
							} else if (userArea.MasterArea.ResetType == LimitBuyTypeEnum.MONTHLY) {
								SceneManager.Instance.ShowMessageDialog (" ", GameDefine.RESET_MONTHLY_AREA, (p) => {
                                    OnFinishQuest();
								});
                                return;
                            } 
                            else if (userArea.MasterArea.ResetType == LimitBuyTypeEnum.NO_RESET)
                            {
                                SceneManager.Instance.ShowMessageDialog(GameDefine.EXPIRED_AREA, string.Empty, (p) => {
                                    OnFinishQuest();
                                });
                                return;
							}
						}
                        // Ticket shortage is checked only for ticket events or TICKET areas, for
                        // whichever retry params are stored.
                        if (CommonLogicManager.Instance.PassParamsSingleRetry != null && (CommonLogicManager.Instance.PassParamsSingleRetry.IsTicketEvent || userArea.MasterArea.AreaType == AreaTypeEnum.TICKET)) {
							if (resultPlayStageValidate.errorCode == BusinessResult.ERROR_CODE_NOT_ENOUGH_TICKET) {
								SceneManager.Instance.ShowMessageDialog (GameDefine.RETRY_TICKET, " ", (p) => {
                                    OnFinishQuest();
								});
								return;
							}
						}
						if (CommonLogicManager.Instance.PassParamsMultiRetry != null &&(CommonLogicManager.Instance.PassParamsMultiRetry.IsTicketEvent || userArea.MasterArea.AreaType == AreaTypeEnum.TICKET)) {
							if (resultPlayStageValidate.errorCode == BusinessResult.ERROR_CODE_NOT_ENOUGH_TICKET) {
								SceneManager.Instance.ShowMessageDialog (GameDefine.RETRY_TICKET, " ", (p) => {
                                    OnFinishQuest();
								});
								return;
							}
						}

						// Only a stamina shortage is handled here, through a confirm dialog whose
						// accept handler is OnRegenStamina; every other SelectStage result goes on
						// to team selection.
						var result = SF.Get<StageService> ().SelectStage (MainController.userArea.Id, MainController.userStage.Id);
						if (result.errorMessage == BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_STAMINA) {
							SceneManager.Instance.ShowConfirmNewDialog(GameDefine.HEADER_NOT_ENOUGHT_STAMINA, GameDefine.TITLE_NOT_ENOUGH_STAMINA, GameDefine.CONTENT_NOT_ENOUGH_STAMINA, this.OnRegenStamina);
						}else {
                            // Single retry params win when both exist. The battle cache is cleared
                            // first, and the scene switch happens in ClearCacheAfterBattle's
                            // callback.
                            if (CommonLogicManager.Instance.PassParamsSingleRetry != null){
                               
                                SceneManager.Instance.ClearCacheAfterBattle(() =>
                                {
                                    SceneManager.Instance.SwitchState(ContextEnum.SCENE_SELECT_TEAM, CommonLogicManager.Instance.PassParamsSingleRetry.CovertToPassParams());
                                });
                                SceneManager.Instance.isLockScreenFade = true;
                            }
                            else if (CommonLogicManager.Instance.PassParamsMultiRetry != null){
                                SceneManager.Instance.ClearCacheAfterBattle(() =>
                                {
                                    SceneManager.Instance.SwitchState(ContextEnum.SCENE_SELECT_TEAM_MULTI_HOST, CommonLogicManager.Instance.PassParamsMultiRetry.CovertToPassParams());
                                });
                                SceneManager.Instance.isLockScreenFade = true;
                            }
						}
					}
				}
			}
		}
	}

	public void OnRegenStamina(params object[] args){
        bool isMaintenance = SceneManager.Instance.MaintenanceNeedShow != null;
        SceneManager.Instance.SkipShowSystemDialog = false;
        if (isMaintenance || SceneManager.Instance._isShowingDialogMaintenance)
        {
            return;
        }
		UpdateStaminaBL updateFactory = new UpdateStaminaBL ();
		// On SUCCESS, OnClickRetry runs again before the stamina restore is synced.
		UpdateStaminaBL.UpdateStaminaResult result = updateFactory.Submit (true) as UpdateStaminaBL.UpdateStaminaResult;
		if (result.result == BusinessResult.SUCCESS) {
			OnClickRetry ();
			UserDataSyncService.SyncForLogic (DataLogicType.RESTORE_STAMINA);
		} else if (result.result == BusinessResult.FAIL) {
			if (result.errorCode == BusinessResult.ERROR_CODE_NOT_ENOUGH_DIAMOND) {
				SceneManager.Instance.ShowConfirmDialog(GameDefine.NOT_ENOUGH_DIAMOND_TITLE, GameDefine.MESSAGE_BUY_DIAMOND, this.OnGoToDiamondShop);
			} else if (result.errorCode == BusinessResult.ERROR_CODE_STAMINA_IS_FULL) {
				SceneManager.Instance.ShowMessageDialog (GameDefine.STAMINA_IS_FULL_NOT_RECOVERY_TITLE, GameDefine.STAMINA_IS_FULL_NOT_RECOVERY);
			} else {
				// Any other failure shows the raw error message.
				SceneManager.Instance.ShowMessageDialog ("Error", result.errorMessage);
			}
		}
	}

	public void OnGoToDiamondShop(params object[] args){
        bool isMaintenance = SceneManager.Instance.MaintenanceNeedShow != null;
        SceneManager.Instance.SkipShowSystemDialog = false;
        if (isMaintenance || SceneManager.Instance._isShowingDialogMaintenance)
        {
            return;
        }
        AppData.UserMission mission;
        if (!VersionControl.IsApplyPushMissionV2)
        {
            mission = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_4);
        }
        else
        {
            mission = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_VER2_5);
        }
        // The coin dialog opens only when the mission is DONE; otherwise a forced blocking message
        // appears.
        if (mission != null && mission.StatusType == MissionStatusTypeEnum.DONE) {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_BUY_COIN, null);
        } else {
            SceneManager.Instance.ShowForceMessageDialog(GameDefine.BLOCK_SHOP, string.Empty);
        }
	}

	public void CheckShowRetry(){
		if (MainController != null) {
			if (!MainController.result.IsFirstClear) {
				if (MainController.userStage != null && MainController.userArea != null &&
					MainController.userArea.AreaType != AreaTypeEnum.HEROES_CHALLENGE) {
					if (CommonLogicManager.Instance.PassParamsSingleRetry != null ||CommonLogicManager.Instance.PassParamsMultiRetry !=null) {
                        var userStage = SF.Get<StageService> ().FindById (MainController.userStage.Id);
						// The stage is looked up fresh from StageService, and retry shows only
						// when its status is COMPLETED.
						if (userStage .StatusType == QuestStatusTypeEnum.COMPLETED) {
							GridLayoutGroup.cellSize = new Vector2 (300, 75);
							ButtonRetry.SetActive (true);
						}
					}
				}
			}
		}
	}
}
