/*
 * View model for the multiplayer team-selection screen, used both by a host opening a room for a
 * chosen area and stage and by a guest joining through the room list, a QR code or a Line invite.
 * PassParams reads the navigation arguments to pick host or guest mode, resolves area and stage,
 * and fills the team carousel, adding a generated auto team page when that feature is unlocked.
 * BeforeShow then restores the selected team, saved preferences and push-mission tutorial state,
 * and AfterShow starts the looping badge animations that BeforeHide stops. OnConfirmSelectTeam
 * checks the area time window, stage monster conditions, tickets, rentals and attribute warnings
 * before switching to the room scene. BeforeHide saves the chosen team, the auto-team and COM
 * preferences, and the room setting used for a retry.
 */
#define LOGGER
using System.Collections;
using System.Collections.Generic;
using BriteLix;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene context whose public properties raise NotifyProperty under their own name so bound UI
/// refreshes. BeforeLoad, PassParams, BeforeShow, AfterShow and BeforeHide are the SceneContext
/// hooks through which it is filled and cleaned up.
/// </summary>
public class SceneSelectTeamMultiViewModel : SceneContext {

	// StageService
	private StageService stageService = SF.Get<StageService>();
	/// <summary>
	/// Resolved from SF once, when the instance is constructed; used to validate event areas and
	/// tickets.
	/// </summary>
	private AreaService areaService = SF.Get<AreaService>();
	/// <summary>
	/// Used to read mission status for the auto-team feature and the tutorial arrows.
	/// </summary>
	private MissionService missionService = SF.Get<MissionService>();
	public AppData.UserInfoCommon HelperFriend;
	/// <summary>
	/// Area being played. A host gets it from args[1]; a QR code/Line guest gets it looked up from
	/// the stage; an EVERYONE guest keeps whatever value it already had.
	/// </summary>
	public AppData.UserArea userArea;
	/// <summary>
	/// Stage being played. PassParams clears it first, so an EVERYONE guest has no stage and the
	/// null checks below skip stage-based UI.
	/// </summary>
	public AppData.UserStage userStage;
	/// <summary>
	/// Blink animation on the condition button, enabled only when the stage has monster conditions.
	/// </summary>
	public Animator BlinkCondition;
	/// <summary>
	/// Red arrows pointing at the auto team, shown only on step 0 of the auto-team tutorial.
	/// </summary>
	public GameObject[] RedArrowAutoTeams;
	/// <summary>
	/// Overlay that blocks the edit-team button while the auto-team tutorial is running.
	/// </summary>
	public GameObject blockTapEdit;
	/// <summary>
	/// Overlay that blocks the confirm button while the auto-team tutorial is running.
	/// </summary>
	public GameObject blockTapNext;
	/// <summary>
	/// Team carousel. Its pages are 1-based, so CurrentTeam - 1 indexes listUserTeam, and when an
	/// auto team exists it is the last page, maxUserTeam.
	/// </summary>
	public LoopScrollViewTeamBattleMulti scrControl;
	public GameObject BlockScreen;
	[SerializeField]
	private bool _showAutoTeamFeature;
	[SerializeField]
	private long _hp;
	[SerializeField]
	private long _atk;
	[SerializeField]
	private long _def;
	[SerializeField]
	private long _speed;
	[SerializeField]
	private AppData.UserTeam _curTeam;
	[SerializeField]
	private bool _blockStart;
	/// <summary>
	/// 1-based team number, parsed from the team Id, so an Id that is not numeric makes int.Parse
	/// throw.
	/// </summary>
	private int _team;
	[SerializeField]
	private bool _hasSetting;
	[SerializeField]
	private bool _isNew;
	/// <summary>
	/// True for a guest entering through a QR code or Line invite; selects the masterStage-based
	/// title and image instead of userArea.
	/// </summary>
	private bool _isQRCodeOrLine;
	private bool isHost;
	private bool _isShowConditionBtn;
	private bool _isShowMonsterBlack;
	private bool _isShowArrow;
	/// <summary>
	/// Raised by the push-mission checks while a tutorial arrow leads the player; PassParams clears
	/// it on every entry.
	/// </summary>
	private bool _isBlockCondition;
	private bool _showAreaImage;
	private bool _showCondition;
	private bool _showPanelCondition;
	[SerializeField]
	private string _areaInfo = string.Empty;
	[SerializeField]
	private string _nickName = string.Empty;
	/// <summary>
	/// Whether COM players may fill the room. Starts true, is reloaded from IS_ALLOW_COM in
	/// BeforeShow, and is passed on only when CanSettingCom also holds.
	/// </summary>
	[SerializeField]
	private bool _isOnCom = true;
	/// <summary>
	/// False when the stage disallows bots or the host is not in EVERYONE mode; it gates IsOnCom
	/// when the room is opened.
	/// </summary>
	[SerializeField]
	private bool _canSettingCom = true;
	[SerializeField]
	private string areaImage;

	public Sprite treeSprite;
	public Sprite fireSprite;
	public Sprite waterSprite;
	public Sprite lightSprite;
	public Sprite darkSprite;
	public Sprite almightySprite;
	public Image areaAttributeImage;

	/// <summary>
	/// Set just before leaving for the edit or room scene so OnPageChange ignores carousel page
	/// events fired during the switch.
	/// </summary>
	private bool isSwitchState;
	/// <summary>
	/// Set by the user-info listener; BeforeShow consumes it and moves the carousel to the current
	/// team.
	/// </summary>
	private bool isChangeCurrentTeam;
	/// <summary>
	/// Set once OnConfirmSelectTeam has saved the current team, so BeforeHide does not overwrite it
	/// with the carousel page.
	/// </summary>
	private bool isChangeSetCurrentTeam;
	/// <summary>
	/// Entry mode from args[0]; EVERYONE leads to the room list, while QRCODE and LINE lead
	/// straight into a room.
	/// </summary>
	private MultiType multiType;

	//QRCode
	private string qrCodeString;
	/// <summary>
	/// Room id a QR code/Line guest joins, taken from args[2] and passed to the room scene.
	/// </summary>
	private string curRoomId;

	/// <summary>
	/// Room filters edited in the condition dialog. They go to the room scene and, on hide, to
	/// CommonLogicManager.RoomSetting so a retry can restore them.
	/// </summary>
	private RoomSetting curRoomSetting = new RoomSetting ("LV");

	/// <summary>
	/// Stage master data, taken from userStage for hosts or looked up by id for QR code/Line
	/// guests; it stays null for EVERYONE guests.
	/// </summary>
	public AppData.MasterStage masterStage;

	private TeamService teamService = SF.Get<TeamService> ();

	/// <summary>
	/// Set when the player confirms the event banner, so the re-entered OnConfirmSelectTeam skips
	/// the banner and ValidateStage asks for ticket subtraction.
	/// </summary>
	private bool _skipCheckEvent;
	/// <summary>
	/// True when a host came from an event area with args[3] set; it enables the event banner check
	/// and event-aware back navigation.
	/// </summary>
	public bool IsTicketEvent;
	/// <summary>
	/// Set once the player agrees to spend a ticket or diamonds to play, and reset when the ticket
	/// dialog is cancelled.
	/// </summary>
	public bool IsSubtractTicket;
	/// <summary>
	/// Arrow state to return to: BeforeShow and OnCancelUseTicket copy it back into IsShowArrow
	/// after dialogs or scene changes hid the arrow.
	/// </summary>
	private bool preShowArrow;
	/// <summary>
	/// Monster from args[4] that SetAutoTeamKiller forces into the first slot of the auto team; it
	/// also makes BeforeShow jump to the auto team.
	/// </summary>
	private AppData.UserMonster KillerMonster;
	/// <summary>
	/// Last auto-team tutorial step shown; OnPageChange and CheckPushMissonV2 replay it so the
	/// locks match the step.
	/// </summary>
	private int stepMission11V2;
	/// <summary>
	/// Backing values for the looping badge animations driven by LocalYExpire and AlphaExpire.
	/// </summary>
	private float _localYValue;
	private float _alPhaBadge;
	public SceneSelectTeamMultiViewModel () : base () {
    }

	/// <summary>
	/// Shows or hides the full-screen blocker if one is assigned; AfterShow always releases it.
	/// </summary>
	public void ActiveBlock(bool isActive)
    {
        if (BlockScreen != null)
        {
        	BlockScreen.SetActive(isActive);
        }
    }
	/// <summary>
	/// Raising this also notifies bound views; PassParams reads it right after CheckAutoTeamFeature
	/// to decide whether to add the auto team page.
	/// </summary>
	public bool ShowAutoTeamFeature {
		get { return _showAutoTeamFeature; }
		set {
			_showAutoTeamFeature = value;
			NotifyProperty ("ShowAutoTeamFeature", value);
		}
	}
	/// <summary>
	/// HP, ATK, DEF and SPEED hold the totals of the team shown, filled from the team's Total
	/// fields by SetTotalIndex.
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

    public long ATK
    {
        get { return _atk; }
        set
        {
            _atk = value;
            NotifyProperty("ATK", value);
        }
    }

    public long DEF
    {
        get { return _def; }
        set
        {
            _def = value;
            NotifyProperty("DEF", value);
        }
    }

    public long SPEED
    {
        get { return _speed; }
        set
        {
            _speed = value;
            NotifyProperty("SPEED", value);
        }
    }

    /// <summary>
    /// Changing CurTeam does not recompute the stat totals; callers use SetTotalIndex for that.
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
    /// Two-line title, "area name\nstage title"; PassParams sets it for hosts and for QR code/Line
    /// guests only.
    /// </summary>
    public string AreaInfo {
        get {
            return _areaInfo;
        }
        set {
            _areaInfo = value;
            NotifyProperty ("AreaInfo", value);
        }
    }

    public string NickName {
        get {
            return _nickName;
        }
        set {
            _nickName = value;
            NotifyProperty ("NickName", value);
        }
    }

    /// <summary>
    /// Bound flag that stops confirmation while true; nothing in this view model sets it back to
    /// true after BeforeShow.
    /// </summary>
    public bool BlockStart {
        get {
            return _blockStart;
        }
        set {
            _blockStart = value;
            NotifyProperty ("BlockStart", value);
        }
    }

    /// <summary>
    /// Current 1-based page number, used by BeforeShow to move the carousel after an external team
    /// change.
    /// </summary>
    public int Team {
        get {
            return _team;
        }
        set {
            _team = value;
            NotifyProperty ("Team", value);
        }
    }

    public bool HasSetting {
        get {
            return _hasSetting;
        }
        set {
            _hasSetting = value;
            NotifyProperty ("HasSetting", value);
        }
    }

    public bool IsNew {
        get {
            return _isNew;
        }
        set {
            _isNew = value;
            NotifyProperty ("IsNew", value);
        }
    }

	/// <summary>
	/// Keeps the HOME footer button highlighted while this screen is open.
	/// </summary>
	protected override FooterButtonType ActiveFooterButton {
            get { return FooterButtonType.HOME; }
        }

	public bool QRCodeOrLine {
            get { return _isQRCodeOrLine; }
            set {
                _isQRCodeOrLine = value;
                NotifyProperty("QRCodeOrLine", value);
            }
        }

    public bool IsHost {
            get { return isHost; }
            set {
                isHost = value;
                NotifyProperty("IsHost",isHost);
            }
        }

    public bool IsShowConditionBtn {
            get { return _isShowConditionBtn; }
            set {
                _isShowConditionBtn = value;
                NotifyProperty("IsShowConditionBtn", value);
            }
        }

    public bool IsShowMonsterBlack {
            get { return _isShowMonsterBlack; }
            set {
                _isShowMonsterBlack = value;
                NotifyProperty("IsShowMonsterBlack", value);
            }
        }

    /// <summary>
    /// Blue guidance arrow; the push-mission checks set it, and preShowArrow keeps the value to
    /// restore later.
    /// </summary>
    public bool IsShowArrow {
            get { return _isShowArrow; }
            set {
                _isShowArrow = value;
                NotifyProperty("IsShowArrow", IsShowArrow);
            }
        }

    public bool IsBlockCondition {
            get { return _isBlockCondition; }
            set {
                _isBlockCondition = value;
                NotifyProperty("IsBlockCondition", IsBlockCondition);
            }
        }

    public bool ShowAreaImage {
            get { return _showAreaImage; }
            set {
                _showAreaImage = value;
                NotifyProperty("ShowAreaImage", _showAreaImage);
            }
        }

	public bool ShowCondition {
            get { return _showCondition; }
            set {
                _showCondition = value;
                NotifyProperty("ShowCondition", value);
            }
        }

    public bool ShowPanelCondition {
            get { return _showPanelCondition; }
            set {
                _showPanelCondition = value;
                NotifyProperty("ShowPanelCondition", value);
            }
        }

	public string AreaImage {
            get { return areaImage; }
            set {
                areaImage = value;
                NotifyProperty("AreaImage", value);
            }
        }

	/// <summary>
	/// Forced off when the stage disallows bots, when custom room filters are applied, or for
	/// non-EVERYONE hosts; it is saved on hide.
	/// </summary>
	public bool IsOnCom {
            get {
                return _isOnCom;
            }
            set {
                _isOnCom = value;
                NotifyProperty ("IsOnCom", value);
            }
        }

    public bool CanSettingCom {
            get {
                return _canSettingCom;
            }
            set {
                _canSettingCom = value;
                NotifyProperty ("CanSettingCom", value);
            }
        }


	/// <summary>
	/// Hooks OnClickBack to the back button before the scene loads, so back navigation follows the
	/// host/guest rules below.
	/// </summary>
	public override void BeforeLoad () {
            base.BeforeLoad ();
            OnBtnBackClick += OnClickBack;
        }

	/// <summary>
	/// The feature unlocks on mission 10 of whichever push-mission version VersionControl selects,
	/// and only for hosts, so IsHost must be set before this runs.
	/// </summary>
	public void CheckAutoTeamFeature()
    {
        AppData.UserMission missionBattleQuest10 = missionService.GetUserMission(GameDefine.MISSION_2);
        AppData.UserMission missionBattleQuestV2_10 = missionService.GetUserMission(GameDefine.MISSION_VER2_10);
        bool hasCleared10 = false;

        if (VersionControl.IsApplyPushMissionV2)
        {
            // A missing mission record counts as not cleared.
            hasCleared10 = missionBattleQuestV2_10 != null && missionBattleQuestV2_10.StatusType == MissionStatusTypeEnum.DONE;
        }
        else
        {
            hasCleared10 = missionBattleQuest10 != null && missionBattleQuest10.StatusType == MissionStatusTypeEnum.DONE;
        }
           
		// Guests never see the auto team, even when the mission is cleared.
		ShowAutoTeamFeature = hasCleared10 && IsHost;
    }

	/// <summary>
	/// Puts KillerMonster in the first slot and shifts the others right. For example [A,K,C]
	/// becomes [K,A,C], [A,B,K] becomes [K,A,B], and [A,B,C] without K becomes [K,A,B], dropping C.
	/// With a null team or no killer the team is returned unchanged.
	/// </summary>
	public AppData.UserTeam SetAutoTeamKiller(AppData.UserTeam teamAuto)
	{
		if (KillerMonster != null && teamAuto != null)
		{
			var listMonster = teamAuto.UserMonsterIdList;

			// When the killer is already in the team, only the members before it move; a killer
			// already in slot 0 needs no change.
			if (listMonster.Contains(KillerMonster.Id))
	        {
	          for (var j = 0; j < listMonster.Count; j++)
	          {
	            if (listMonster[j].Equals(KillerMonster.Id))
	            {
	              if (j == 1)
	              {
	                teamAuto.UserMonsterIdList[1] = listMonster[0];
	                teamAuto.UserMonsterIdList[0] = KillerMonster.Id;
	              }
	              else if (j == 2)
	              {
	                // Writes run from the last slot down, so each value is read before its slot is
	                // overwritten.
	                teamAuto.UserMonsterIdList[2] = listMonster[1];
	                teamAuto.UserMonsterIdList[1] = listMonster[0];
	                teamAuto.UserMonsterIdList[0] = KillerMonster.Id;
	              }
	            }
	          }
	        }
	        else
	        {
	          	// A killer not in the team replaces the last member.
	          	teamAuto.UserMonsterIdList[2] = listMonster[1];
	            teamAuto.UserMonsterIdList[1] = listMonster[0];
	            teamAuto.UserMonsterIdList[0] = KillerMonster.Id;
	        }
		}
		return teamAuto;
	}

	/// <summary>
	/// Drives the auto-team tutorial and does nothing unless the mission is in progress
	/// (CheckInPushMission returns 0) and the player is host. Step 0 locks the screen and shows the
	/// red arrows, step 1 keeps the locks and shows the intro dialog, and step 2 releases
	/// everything.
	/// </summary>
	private void ShowPushMission11(int step)
	{
		int result = CheckInPushMission(GameDefine.MISSION_VER2_11);
        if (result != 0)
            return;

        if (!IsHost)
        	return;

        // Stored before the switch so later page changes replay the same step.
        stepMission11V2 = step;
    	ShowAutoTeamFeature = true;
        IsBlockCondition = true;
        IsNew = false;

		switch(step)
		{
			case 0:
				// Step 0 blocks editing, the footer, back, scrolling and confirmation so only the
				// auto team action stays reachable.
				blockTapEdit.SetActive(true);
        		SceneManager.Instance.BlockAllFooter(true);
        		LockBtnBack(true);
        		scrControl.BlockScroll = true;
        		blockTapNext.SetActive(true);
	    		IsShowArrow = false;
	    		foreach (var go in RedArrowAutoTeams)
			    {
			    	go.SetActive(true);
			    }
				break;
			case 1:
				blockTapEdit.SetActive(true);
        		SceneManager.Instance.BlockAllFooter(true);
        		LockBtnBack(true);
        		scrControl.BlockScroll = true;
        		blockTapNext.SetActive(true);

        		// The intro dialog is shown only once per flag; its close callback moves on to
        		// step 2.
        		if (CommonLogicManager.Instance.ShowPopUpAutoTeamIntro)
        		StartCoroutine(DelaysShowDialog());
				
	    		IsShowArrow = false;
	    		foreach (var go in RedArrowAutoTeams)
			    {
			    	go.SetActive(false);
			    }

			    // Without a pending intro, step 1 moves straight on to step 2 in this same call.
			    if(!CommonLogicManager.Instance.ShowPopUpAutoTeamIntro)
				{
					ShowPushMission11(2);
				}
				break;
			case 2:
				blockTapEdit.SetActive(false);
	    		SceneManager.Instance.BlockAllFooter(false);
	    		LockBtnBack(false);
	    		scrControl.BlockScroll = false;
	    		blockTapNext.SetActive(false);
				IsShowArrow = true;
				foreach (var go in RedArrowAutoTeams)
			    {
			    	go.SetActive(false);
			    }
			    // Releases the carousel and stops the SetAnchoPos loop that PassParams started to
			    // hold it in place during the tutorial.
			    scrControl.scrollRect.horizontal = true;
			    StopCoroutine("SetAnchoPos");
				break;
		}
	}

	/// <summary>
	/// Blocks the header for one second before the intro dialog, then releases it; the dialog shows
	/// the auto-team image from the push-mission settings.
	/// </summary>
	IEnumerator DelaysShowDialog()
	{
		SceneManager.Instance.HeaderViewModel.BlockScreen = true;
		yield return new WaitForSeconds(1f);
		SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_INTRODUCE_PUSH_MISSION, DialogContext.CreateCallBacks(new Callback[]{OnCloseIntroAutoTeam}), SF.Get<MasterAppSettingService>().GetConfig<AppData.PushMissionResource>().AutoImageId);
		SceneManager.Instance.HeaderViewModel.BlockScreen = false;
	}


	/// <summary>
	/// Push-mission v2 guidance. While mission 9 is in progress only the arrow and condition block
	/// are shown. Otherwise a host's auto-team state follows mission 11: before it is unlocked the
	/// feature is hidden and the intro is queued, while it is in progress the stored step is
	/// replayed, and once it is done the feature shows without arrows.
	/// </summary>
	private void CheckPushMissonV2()
    {
        int result9 = CheckInPushMission(GameDefine.MISSION_VER2_9);

        if (result9 == 0)
        {
        	IsShowArrow = true;
            IsBlockCondition = true;
            IsNew = false; 
        }
        else
        {
        	if (IsHost)
        	{

        		int result11 = CheckInPushMission(GameDefine.MISSION_VER2_11);

        		// A negative result means mission 10 is not done yet, so the intro popup is queued
        		// for when mission 11 starts.
        		if (result11 < 0)
        		{
        			ShowAutoTeamFeature = false;
        			IsShowArrow = true;
        			CommonLogicManager.Instance.ShowPopUpAutoTeamIntro = true;
        			foreach (var go in RedArrowAutoTeams)
				    {
				    	go.SetActive(false);
				    }
        		}
        		else if (result11 == 0)
        		{
        			if (IsHost)
        				ShowPushMission11(stepMission11V2);
        			else
        				ShowPushMission11(2);
        		}
        		else
        		{
        			ShowAutoTeamFeature = true;
        			IsShowArrow = false;
        			CommonLogicManager.Instance.ShowPopUpAutoTeamIntro = false;
        			foreach (var go in RedArrowAutoTeams)
				    {
				    	go.SetActive(false);
				    }
        		}
        	}

        	// Mission 18, when it is the pending my-page push mission, also points an arrow at
        	// special-area stages.
        	if (IsHost)
        	{
        		var masterMission = missionService.CheckPushMission(SceneTypeEnum.MY_PAGE);
	        	if (masterMission != null && masterMission.Id == GameDefine.MISSION_VER2_18 && userArea != null && userArea.MasterArea.AreaType == AreaTypeEnum.SPECIAL)
	        		IsShowArrow = true;
        	}
        }

        
    }

	/// <summary>
	/// Version 1 guidance, used when push mission v2 is off. Finishing mission 4 unlocks footer
	/// buttons 2, 3 and 5; while it is pending the arrow shows. Otherwise a host gets arrows for
	/// the first unfinished stage mission of specific areas, or for a guerrilla area that has its
	/// badge showing.
	/// </summary>
	private void CheckPushMisson ()
    {
        AppData.UserMission missionBattleQuest4 = missionService.GetUserMission(GameDefine.MISSION_4);
        if (missionBattleQuest4 != null && missionBattleQuest4.StatusType == MissionStatusTypeEnum.DONE)
        {
            SceneManager.Instance.MainMenuViewModel.FooterButtons[2].LockButton(false, false, false);
            SceneManager.Instance.MainMenuViewModel.FooterButtons[3].LockButton(false, false, false);
            SceneManager.Instance.MainMenuViewModel.FooterButtons[5].LockButton(false, false, false);
        }
        if (missionBattleQuest4 != null && missionBattleQuest4.StatusType != MissionStatusTypeEnum.DONE)
        {
            IsShowArrow = true;
            IsBlockCondition = true;
            IsNew = false;
        }
        else
        {
            // The NEW mark stays until the condition-setting dialog has been opened once.
            IsNew = !SF.Get<UserPreferenceService>().GetBool("IS_OPEN_MULTI_CONDITION_SETTING");
            if (IsHost)
            {
                if (userArea != null)
                {
                    if (userArea.MasterArea.Id == GameDefine.MISSION_2)
                    {
                        if (userStage != null)
                        {
                            if (userStage.StatusType != QuestStatusTypeEnum.COMPLETED)
                            {
                                CheckShowArrowMission(GameDefine.MISSION_5);
                                // Falls back to the second mission only when the first did not
                                // already raise the arrow.
                                if (!IsShowArrow)
                                    CheckShowArrowMission(GameDefine.MISSION_ID_65);
                            }
                        }
                    }
                    else if (userArea.MasterArea.Id == GameDefine.AREA_MISSION_7)
                    {
                        CheckShowArrowMission(GameDefine.MISSION_7);
                    }
                    else if (userArea.MasterArea.AreaType == AreaTypeEnum.GUERRILLA)
                    {
                        if (userArea.IsShowBadgeGuerrilla)
                        {
                            IsShowArrow = true;
                            preShowArrow = true;
                        }
                    }
                }
            }
        }
    }

	/// <summary>
	/// Reads the navigation arguments. args[0] is the MultiType. Three items mean a host with area
	/// and stage; four or five with a bool at index 3 mean a host from an event area, the fifth
	/// being the killer monster. Anything else is a guest, and a QR code/Line guest supplies the
	/// room setting, room id and stage id at indexes 1, 2 and 4.
	/// </summary>
	public override void PassParams (params object[] args) {
            // Horizontal scrolling stays off until AfterShow or tutorial step 2 turns it on.
            scrControl.scrollRect.horizontal = false;
			// Per-visit state is reset first so values from an earlier visit do not leak into this
			// one.
			userStage = null;
			masterStage = null;

			ShowCondition = false;
            IsShowArrow = false;
            IsBlockCondition = false;
            IsTicketEvent = false;
            _skipCheckEvent = false;
            IsSubtractTicket = false;
            preShowArrow = false;
            KillerMonster = null;

            if (args != null && args.Length > 0) {
                multiType = (MultiType) args[0];
                if (args.Length == 3) { //HOST
                    userArea = args[1] as AppData.UserArea;
                    userStage = args[2] as AppData.UserStage;
                    // Host mode needs a non-null stage; args that are not a UserStage make this
                    // dereference throw.
                    masterStage = userStage.MasterStage;
                    IsHost = true;
                    QRCodeOrLine = false;
                    ShowAreaImage = true;
                } else if (args.Length == 4 && args[3].GetType() == typeof(bool)) { //HOST from Area_Event
                    userArea = args[1] as AppData.UserArea;
                    userStage = args[2] as AppData.UserStage;
                    masterStage = userStage.MasterStage;
                    IsHost = true;
                    QRCodeOrLine = false;
                    ShowAreaImage = true;
                    IsTicketEvent = (bool) args[3];
                } else if (args.Length == 5 && args[3].GetType() == typeof(bool)) { //HOST from Area_Event
                    userArea = args[1] as AppData.UserArea;
                    userStage = args[2] as AppData.UserStage;
                    masterStage = userStage.MasterStage;
                    IsHost = true;
                    QRCodeOrLine = false;
                    ShowAreaImage = true;
                    IsTicketEvent = (bool) args [3];
                    KillerMonster = args[4] as AppData.UserMonster;
                } else { //GEUST
                    IsHost = false;
                    // A QR code/Line guest knows only the stage id, so the stage, user stage and
                    // area are looked up from it.
                    if (multiType != MultiType.EVERYONE) { // QR code/Line
						curRoomSetting = args [1] as RoomSetting;
						curRoomId = args [2].ToString ();
						Logger.Log("Stage------------" + args [4], string.Empty, string.Empty);
                        masterStage = stageService.GetMasterStage(args [4].ToString()); 
						userStage = stageService.FindById(masterStage.Id); 
						userArea = areaService.FindById (userStage.AreaId);
                        QRCodeOrLine = true;
                        ShowAreaImage = true;
                        
					} else {
                        QRCodeOrLine = false;
                        ShowAreaImage = false;
                    }

                }
            }

            // Must run after IsHost is set above, since the feature is host-only.
            CheckAutoTeamFeature();

            if (scrControl != null) {
                var teamId = int.Parse (teamService.GetCurrentTeam().Id);
                var teamCount = teamService.GetAllTeam().Count;
                if (ShowAutoTeamFeature && IsHost) {
                    // The generated team gets the next id after the saved teams, so it becomes the
                    // last page. With 4 saved teams its id is "5".
                    var virtualUserTeam = teamService.GetOneAutoTeam(userArea.MasterArea, userStage.MasterStage, Battle.BattleType.MULTI);

                    virtualUserTeam = SetAutoTeamKiller(virtualUserTeam);
                    virtualUserTeam.Id = (teamCount + 1).ToString ();
                    scrControl.Init (teamId, teamCount, true, virtualUserTeam);
                } else {
                    scrControl.Init (teamId, teamCount, false, null);
                }
            }

            // Computed before any retry setting is restored below; BeforeShow recomputes it.
            HasSetting = GameUtil.IsCustomRoomSetting(curRoomSetting);
            if (IsHost) {
                AreaInfo = userArea.AreaName + "\n" + userStage.Title;
            } else if(QRCodeOrLine) {
				AreaInfo = stageService.GetArea(masterStage.Id).Title + "\n" + masterStage.Title;
            }

            // Only hosts and EVERYONE guests get the condition button; QR code/Line guests join a
            // room whose settings are already fixed.
            if (IsHost || multiType == MultiType.EVERYONE) {
                IsShowConditionBtn = true;
            } else {
                IsShowConditionBtn = false;
            }
            if (userStage != null) {
                AreaImage = stageService.GetArea(userStage.MasterStage.Id).ImageId;
                OnSetAttribute(areaAttributeImage,userArea.AreaAttribute);
                ShowCondition = userStage.IsHaveCondition;
            }
            else if(QRCodeOrLine)
            {
                AreaImage = stageService.GetArea(masterStage.Id).ImageId;
                OnSetAttribute(areaAttributeImage,stageService.GetArea(masterStage.Id).AttributeType);
            }
            // Refreshes the carousel after the team list and area data above are set.
            scrControl.UpdateDataTeam();

            if (ShowCondition) {
            	BlinkCondition.enabled = true;
            } else {
				BlinkCondition.enabled = false;
            }

            if (IsHost) {
              // Stages that disallow bots also switch COM off.
              if (masterStage != null)
              {
                CanSettingCom = masterStage.IsAllowBot;
	              if (!CanSettingCom)
	              {
		              IsOnCom = false;
	              } 
              }
              

                if (userStage != null && userStage.IsHaveCondition) {
                    IsShowMonsterBlack = true;
                } else {
                    IsShowMonsterBlack = false;
                }
            } else {
                IsShowMonsterBlack = false;
            }

            if (VersionControl.IsApplyPushMissionV2)
            {
            	if (IsHost)
            	{
            		
            		// While mission 11 is in progress the carousel is frozen and kept at its start
            		// position until step 2 stops SetAnchoPos.
            		int result11 = CheckInPushMission(GameDefine.MISSION_VER2_11);
            		if (result11 == 0 && scrControl != null)
            		{
            			scrControl.BlockScroll = true;
	            		StartCoroutine("SetAnchoPos");
            		}
            	}
            }


            // -------------------Retry------------------
            if(curRoomSetting != null)
                curRoomSetting.PassCode = null;

            // Hosts of QR code or Line rooms cannot add COM players.
            if(multiType != MultiType.EVERYONE && isHost)
            {
                Debug.Log(multiType);
                CanSettingCom = false;
                IsOnCom = false;
            }

			// Only a host on a completed stage, outside heroes challenge areas, stores the retry
			// parameters with the scene to return to; every other case clears them.
			if (IsHost) {
				 if (userStage.StatusType == QuestStatusTypeEnum.COMPLETED && userArea.MasterArea.AreaType != AreaTypeEnum.HEROES_CHALLENGE) {
					var returnSence = SceneManager.Instance.GetLastState();
					if (returnSence != null){
						CommonLogicManager.Instance.QuestScene = returnSence.ContextEnum;
					}

					CommonLogicManager.Instance.PassParamsMultiRetry = new PassParamsMultiRetry(multiType, userArea, userStage, IsTicketEvent, KillerMonster, CommonLogicManager.Instance.QuestScene);
				}else
					CommonLogicManager.Instance.PassParamsMultiRetry = null;
			}else
				CommonLogicManager.Instance.PassParamsMultiRetry = null;

			// On a retry the room setting saved by the last BeforeHide replaces the one just
			// built.
			if(CommonLogicManager.Instance.isRetry && CommonLogicManager.Instance.RoomSetting != null)
			{
				curRoomSetting = CommonLogicManager.Instance.RoomSetting;
			}
			//----------------------------------------------
        }

    /// <summary>
    /// Resets the carousel content to the origin every 0.1 s. It restarts itself by name, so
    /// StopCoroutine("SetAnchoPos") in tutorial step 2 ends the loop.
    /// </summary>
    IEnumerator SetAnchoPos()
    {
    	scrControl.scrollRect.content.anchoredPosition3D = Vector3.zero;
    	yield return new WaitForSeconds(0.1f);
    	StartCoroutine("SetAnchoPos");
    }

	/// <summary>
	/// Enables horizontal scrolling unless a host is in the mission 11 tutorial, and starts the
	/// badge animation loops that BeforeHide stops.
	/// </summary>
	public override void AfterShow () {
		base.AfterShow();
		ActiveBlock(false);
		int result = CheckInPushMission(GameDefine.MISSION_VER2_11);
        if (result != 0 || !IsHost)
        	scrControl.scrollRect.horizontal = true;
		StartCoroutine("CheckHaveBlockScreen");

		SceneManager.Instance.SkipShowSystemDialog = false;

		StartCoroutine ("LocalYExpire");
        StartCoroutine ("AlphaExpire");
	}

	/// <summary>
	/// After GameDefine.TIME_UNLOCK_SCREEN seconds, clears a fade or battle-return lock still
	/// active: it hides the fader, resets both flags and clears scene history.
	/// </summary>
	IEnumerator CheckHaveBlockScreen()
    {
        yield return new WaitForSeconds(GameDefine.TIME_UNLOCK_SCREEN);
        
        if (SceneManager.Instance.isLockScreenFade || SceneManager.Instance.isBattleBack)
        {
            SceneManager.Instance.isLockScreenFade = false;
            SceneManager.Instance.isBattleBack = false;
            if (SceneManager.Instance.ScreenFaderImg != null)
            {
                SceneManager.Instance.ScreenFaderImg.color = new Color(0, 0, 0, 0);
                SceneManager.Instance.ScreenFaderImg.GetComponent<Canvas>().enabled = false;
            }
            SceneManager.Instance.ClearHistory();
        }
    }

    
    /// <summary>
    /// Maps an area attribute to its sprite; any attribute without its own case uses
    /// almightySprite.
    /// </summary>
    public void OnSetAttribute(Image image, AttributeTypeEnum att)
    {
        switch (att)
        {
            case AttributeTypeEnum.DARK:
                image.sprite = darkSprite;
                break;
            case AttributeTypeEnum.FIRE:
                image.sprite = fireSprite;
                break;
            case AttributeTypeEnum.LIGHT:
                image.sprite = lightSprite;
                break;
            case AttributeTypeEnum.TREE:
                image.sprite = treeSprite;
                break;
            case AttributeTypeEnum.WATER:
                image.sprite = waterSprite;
                break;
            default:
                image.sprite = almightySprite;
                break;
        }
    }

	/// <summary>
	/// Raises the arrow when the stage is not yet completed and the mission exists but is not done.
	/// preShowArrow is set too, so BeforeShow keeps the arrow after a round trip.
	/// </summary>
	public void CheckShowArrowMission(string missionId)
	{
		if (userStage != null)
        {
            if (userStage.StatusType != QuestStatusTypeEnum.COMPLETED)
            {
                AppData.UserMission missionMulti = missionService.GetUserMission(missionId);
                if (missionMulti != null)
                {
                    if (missionMulti.StatusType != MissionStatusTypeEnum.DONE)
                    {
                        IsShowArrow = true;
                        preShowArrow = true;
                    }
                }
            }
        }
	}

    /// <summary>
    /// Registers for user and team changes; a user change makes BeforeShow move the carousel to the
    /// current team.
    /// </summary>
    protected override void Awake () {
            base.Awake ();
            this.RegisterListener<AppData.UserInfo>(this.OnChangeUserInfo);
            this.RegisterListener<AppData.UserTeam> (this.OnChangeUserTeam);
        }

    public void OnGotoEditStamp () {
            SceneManager.Instance.SwitchState (ContextEnum.SCENE_EDIT_STAMP);
        }

        public void OnChangeUserTeam (AppData.UserTeam changeTeam) {
            changeTeam = teamService.FindById (changeTeam.Id);
        }

		public void OnChangeUserInfo (AppData.UserInfo change) {
            isChangeCurrentTeam = true;
        }

        /// <summary>
        /// Called each time the screen is shown: reloads the current team, restores the remembered
        /// arrow and COM preference, and reruns the push-mission checks. Order matters:
        /// preShowArrow is applied before the checks so they can raise the arrow again.
        /// </summary>
        public override void BeforeShow () {
            base.BeforeShow();
            HasSetting = GameUtil.IsCustomRoomSetting(curRoomSetting);
            isSwitchState = false;
            CurTeam = teamService.GetCurrentTeam();
            Team = int.Parse(CurTeam.Id);
			// Only moves the carousel when user info changed while away.
			if (isChangeCurrentTeam) {
				isChangeCurrentTeam = false;
                scrControl.MoveTo(Team);
			}
            isChangeSetCurrentTeam = false;
            BlockStart = false;
            IsShowArrow = preShowArrow;


            UserPreferenceService userPreferenceService = SF.Get<UserPreferenceService>();
            bool autoTeamSelect = userPreferenceService.GetBool("AUTOTEAM_SELECT");
            IsOnCom = userPreferenceService.GetBool("IS_ALLOW_COM",true);

            // AUTOTEAM_SELECT is saved when the player left while on the auto team, so the
            // carousel returns to that last page and the tutorial ends.
            if (autoTeamSelect && IsHost && ShowAutoTeamFeature)
            {
            	scrControl.MoveTo(scrControl.maxUserTeam);
            	ShowPushMission11(2);
            }

            // Footer buttons 0, 1 and 4 are always unlocked here; v1 guidance unlocks the others.
            SceneManager.Instance.MainMenuViewModel.FooterButtons[0].LockButton(false, false, false);
            SceneManager.Instance.MainMenuViewModel.FooterButtons[1].LockButton(false, false, false);
            SceneManager.Instance.MainMenuViewModel.FooterButtons[4].LockButton(false, false, false);
			if  (!VersionControl.IsApplyPushMissionV2)
            	CheckPushMisson();
            else
            	CheckPushMissonV2();

            // A host arriving with a killer monster or a recommended area jumps straight to the
            // auto team.
            if (KillerMonster != null || CommonLogicManager.Instance.RecommendArea != null)
            {
            	if (IsHost)
					OnAutoTeam();
            }
		}

        /// <summary>
        /// Follows carousel swipes unless a scene switch is in progress. Pages are 1-based, so page
        /// 3 reads listUserTeam[2]; the tutorial step is replayed to keep its locks.
        /// </summary>
        public void OnPageChange (int a) {
            if (!isSwitchState) {
                var page = scrControl.CurrentTeam;
                Team = page;
                CurTeam = scrControl.listUserTeam[page - 1];
                ShowPushMission11(stepMission11V2);
            }
        }

        /// <summary>
        /// Copies the team's precomputed totals into the four bound stat properties.
        /// </summary>
        public void SetTotalIndex (AppData.UserTeam curTeam) {
            HP = curTeam.TotalHP;
            ATK = curTeam.TotalATK;
            DEF = curTeam.TotalDEF;
            SPEED = curTeam.TotalSpeed;
        }

        /// <summary>
        /// Saves state on leaving: AUTOTEAM_SELECT is true when the team shown is not a saved team,
        /// i.e. the virtual auto team, and the COM choice goes to IS_ALLOW_COM.
        /// </summary>
        public override void BeforeHide () {
            base.BeforeHide();
            CommonLogicManager.Instance.RecommendArea = null;
            UserPreferenceService userPreferenceService = SF.Get<UserPreferenceService>();
		    if (teamService.FindById(CurTeam.Id) == null)
                userPreferenceService.SetBool("AUTOTEAM_SELECT", true);
            else
                userPreferenceService.SetBool("AUTOTEAM_SELECT", false);

            userPreferenceService.SetBool("IS_ALLOW_COM", IsOnCom);

			// Saves the carousel page as the current team unless confirmation already did.
			if (!isChangeSetCurrentTeam)
                teamService.SetCurrentTeam (scrControl.CurrentTeam.ToString ());

              CommonLogicManager.Instance.isRetry = false;

            // Keeps the room filters for a possible retry; PassParams restores them when isRetry
            // is set.
            if(curRoomSetting != null)
                CommonLogicManager.Instance.RoomSetting = curRoomSetting;

            StopCoroutine("LocalYExpire");
            StopCoroutine("AlphaExpire");
        }

        /// <summary>
        /// Shows the condition warning panel when the stage has conditions and the first two team
        /// members do not both pass them; a missing member counts as failing, and without a team,
        /// stage or condition the panel is hidden.
        /// </summary>
        public void CheckTeamCondition () {
            if (CurTeam != null && ShowCondition && masterStage != null) {
                var teamMembers = CurTeam.UserMonsterList;
                if (teamMembers[0] != null && teamMembers[1] != null) {
                    var validateResult1 = stageService.ValidateConditionMonster (teamMembers[0].MasterMonster.Id, masterStage.Id);
                    var validateResult2 = stageService.ValidateConditionMonster (teamMembers[1].MasterMonster.Id, masterStage.Id);
                    if (validateResult1.result != BusinessResult.SUCCESS || validateResult2.result != BusinessResult.SUCCESS) { //隊伍魔王條件未達成
                        ShowPanelCondition = true;
                    } else {
                        ShowPanelCondition = false;
                    }
                } else { //隊伍魔王有空缺
                    ShowPanelCondition = true;
                }
            } else {
                ShowPanelCondition = false;
            }
        }

        /// <summary>
        /// Close callback of the intro dialog: clears the pending flag and finishes the tutorial.
        /// </summary>
        public void OnCloseIntroAutoTeam(object[] args)
        {
        	CommonLogicManager.Instance.ShowPopUpAutoTeamIntro = false;
			ShowPushMission11(2);
		}

		/// <summary>
		/// Moves to the last page, where the auto team sits, and starts tutorial step 1.
		/// </summary>
		public void OnAutoTeam()
        {
        	scrControl.MoveTo(scrControl.maxUserTeam);
        	ShowPushMission11(1);
        }

		/// <summary>
		/// The virtual auto team cannot be edited, so on that last page the button just scrolls one
		/// page left; otherwise it opens the team editor.
		/// </summary>
		public void OnEditTeamClick ()
        {
            if (scrControl.CurrentTeam == scrControl.listDot.Count && scrControl.VirtualTeam != null)
            {
                scrControl.MoveLeft();
            }
            else
            {
                isSwitchState = true;
                SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_EDIT_TEAM_MONSTER);
            }
        }

		public void MoveToMypage()
        {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
        }

        /// <summary>
        /// Entry point of the confirm button. It first checks the area time window and rental
        /// auto-return for everyone, then saves the chosen team. A guest is checked for a locked
        /// stage, a valid team, monster conditions and rentals; a host for event banners,
        /// conditions and tickets. Each failure shows a dialog and returns, while success goes
        /// through the attribute and king boss warnings to the room scene.
        /// </summary>
        public void OnConfirmSelectTeam () {

            if(userArea != null)
			{
                // Holds true when CheckInTimeArea returns false, i.e. the area is outside its time
                // window.
                bool isInTimeArea = !SF.Get<AreaService>().CheckInTimeArea(userArea);
				// Ticket events skip the time check; both messages send the player to the my page
				// when dismissed.
				if (!IsTicketEvent && isInTimeArea && IsHost){ //in case eventArea DailyQuest
					string timeAreaText = SF.Get<AreaService>().GetTextAreaDailyAndGuerrillaQuest(userArea);
					if (!string.IsNullOrEmpty(timeAreaText))
						SceneManager.Instance.ShowMessageDialog(" ", string.Format(GameDefine.RESET_PER_DAY_AREA, timeAreaText), (object[] p) => {
							MoveToMypage();
						});
					else
						SceneManager.Instance.ShowMessageDialog(GameDefine.EXPIRED_AREA, string.Empty, (object[] p) => {
							MoveToMypage();
						});
					return;
				}
			}

            //Rental 邏輯, 如果是自動歸還 則直接返回案後直接回mypage
            if(SF.Get<RentalService>().CheckAutoReturnRental())
            {
                return;
            }

            var teamIndex = scrControl.CurrentTeam.ToString ();
            // Checked after the area and rental checks, so those dialogs can still appear while
            // start is blocked.
            if (BlockStart)
            {
                return;
            }

            // Marks the team as saved so BeforeHide does not overwrite it with another page.
            isChangeSetCurrentTeam = true;
            teamService.SetCurrentTeam (teamIndex);
			Logger.Log("(1) Roomid: " + curRoomId + " - Roomsetting: " + curRoomSetting + "- Teamservice: " + teamService, string.Empty, string.Empty);

			if (!IsHost)
            {
                
                // Which lock message appears follows the push-mission version, not the stage.
                if (userStage != null && missionService.IsLockStage(userStage))
                {
                    if(!VersionControl.IsApplyPushMissionV2)
                        SceneManager.Instance.ShowMessageDialog(GameDefine.LOCK_STAGE_LIST, GameDefine.BLOCK_PVP_MAX_LEVEL_MSG);
                    else
                        SceneManager.Instance.ShowMessageDialog(GameDefine.BLOCK_EVENT_VERYHARD, string.Format(GameDefine.BLOCK_EVENT_VERYHARD_MSG, CommonLogicManager.Instance.Event_Init_Name));
                    
                    return ;
                }
				
				if (teamService.IsValidTeam (CurTeam.Id, false).result == BusinessResult.SUCCESS) {

					AppData.MasterMonster masterMonster1 = CurTeam.UserMonsterList [0].MasterMonster;
					AppData.MasterMonster masterMonster2 = CurTeam.UserMonsterList [1].MasterMonster;
					bool isHaveCondition = true;
					Logger.Log("Master stage: " + masterStage, string.Empty, string.Empty);
                    // Empty and "0" both mean the stage has no monster condition.
                    if (masterStage != null && 
                        !string.IsNullOrEmpty (masterStage.StageConditionId) && 
                        !masterStage.StageConditionId.Equals ("0")) 
					{
                        AppData.MasterArea masterArea = stageService.GetArea (masterStage.Id);
						Logger.Log("Master area: " + masterArea, string.Empty, string.Empty);
                        if (stageService.ValidateConditionMonster (masterMonster1.Id, masterStage.Id).result != BusinessResult.SUCCESS ||
                            stageService.ValidateConditionMonster (masterMonster2.Id, masterStage.Id).result != BusinessResult.SUCCESS) { //隊伍魔王條件未達成

							Logger.Log("MULTI~~~~~~~~~~~~~~~~~~~User enter lobby", string.Empty, string.Empty);
							isHaveCondition = false;
							SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_SHOW_CONDITION, DialogContext.CreateCallBacks(null, null, null), GameDefine.MULTI_QUEST_LIMIT_SELECTTEAM, false, masterStage, false);
						} else {
							isHaveCondition = true;
						}
                    }
					if (isHaveCondition) {

						// Excellent stages reject rental monsters for QR code/Line guests; the
						// host path checks this in ValidateStage.
						if (multiType == MultiType.QRCODE || multiType == MultiType.LINE) {
							//優秀任務被租借魔物 不准遊玩
							if (masterStage != null && masterStage.DifficultType == DifficultTypeEnum.EXCELLENT) {

								//判斷是否租借中or過期租借
								if (CurTeam.UserMonsterList[0].RentalStatusType != RentalStatusTypeEnum.NONE 
                                    || CurTeam.UserMonsterList[1].RentalStatusType != RentalStatusTypeEnum.NONE ) {
									//該任務有使用到被租借魔物 不能進入對戰
									SceneManager.Instance.ShowMessageDialog( GameDefine.INVALID_RENTAL_IN_STAGE_EXCELLENT_TITLE , GameDefine.INVALID_RENTAL_IN_STAGE_EXCELLENT_MSG);
									return;
								}
							}
						}

						if (multiType == MultiType.EVERYONE) {
							SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_ROOM_LIST, curRoomSetting);

						} else {
							// Only the first member's attribute is checked for the warnings;
							// confirming the warning continues into the room, cancelling stays
							// here.
							if (CurTeam != null && CurTeam.UserMonsterList.Count > 0 && stageService.CheckAlertAttributeWarning(CurTeam.UserMonsterList[0], userStage)) {
								CallDialogAttributeWarning(CurTeam, (object[] arg) => {
									SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_ROOM, multiType, MultiRole.GUEST, curRoomSetting, curRoomId);
								});
							} //king boss attribute attack team member
							else if (CurTeam != null && CurTeam.UserMonsterList.Count > 0 && stageService.CheckAlertKingBossTeamWarning(CurTeam.UserMonsterList[0], userStage)) {
								CallDialogKingBossWarning(CurTeam, (object[] arg) => {
									SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_ROOM, multiType, MultiRole.GUEST, curRoomSetting, curRoomId);
								});
							} else {
								SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_ROOM, multiType, MultiRole.GUEST, curRoomSetting, curRoomId);
							}
						}
					}
				} else {
					SceneManager.Instance.ShowMessageDialog(GameDefine.TITLE_VALIDATE_TEAM, GameDefine.CONTENT_VALIDATE_TEAM);
                }
            }
            else
            {
		        Logger.Log("MULTI~~~~~~~~~~~~~~~~~~~User create room", string.Empty, string.Empty);
                // The stage and area ids are written to PlayerPrefs and saved immediately when a
                // host creates a room.
                PlayerPrefs.SetString("stage_id",userStage.StageId);
                PlayerPrefs.SetString("area_id",userArea.Id);
                PlayerPrefs.Save();

                //--------------------------------[Area type logic]----------------------------------
                if(this.IsTicketEvent && !this._skipCheckEvent && userArea.MasterArea.AreaType == AreaTypeEnum.EVENT)
                {
                    BusinessResult rs = areaService.ValidateArea(userArea.Id);
                    if(rs.result == BusinessResult.SUCCESS)
                    {
                        AppData.MasterMonster monsterBlack = SF.Get<MonsterService>().FindMasterMonsterById(this.userArea.MasterArea.DropMonsterId);
                        if(monsterBlack != null)
                        {
                            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_EVENT_BANNER, 
                            DialogContext.CreateCallBacks(OnConfirmCheckEvent, OnCancelCheckEvent),
                                                            DialogEventBannerViewModel.DialogEventType .UnlockEvent, monsterBlack, userArea.MasterArea.Title);
                            return;
                        }
                    }
                }
                //------------------------------------------------------------------------------------------------
                    bool isValidate = false;
                    // With a monster condition, a TICKET area still needs ValidateStage for ticket
                    // handling; other areas are valid once both leaders pass. Without a condition,
                    // ValidateStage decides alone.
                    if (!string.IsNullOrEmpty(userStage.MasterStage.StageConditionId) && !userStage.MasterStage.StageConditionId.Equals("0")) { //有魔王條件
                        if (teamService.IsValidTeam (CurTeam, false).result == BusinessResult.SUCCESS) {
                            AppData.MasterMonster masterMonster1 = CurTeam.UserMonsterList[0].MasterMonster;
                            AppData.MasterMonster masterMonster2 = CurTeam.UserMonsterList[1].MasterMonster;

                            AppData.MasterArea masterArea = stageService.GetArea(userStage.MasterStage.Id);
                            if (stageService.ValidateConditionMonster(masterMonster1.Id, userStage.MasterStage.Id).result != BusinessResult.SUCCESS ||
                                stageService.ValidateConditionMonster(masterMonster2.Id, userStage.MasterStage.Id).result != BusinessResult.SUCCESS) { //隊伍魔王條件未達成
                                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_SHOW_CONDITION, DialogContext.CreateCallBacks(null, null, null), GameDefine.MULTI_QUEST_LIMIT_SELECTTEAM, false, userStage.MasterStage, false);
                            } else if (masterArea.AreaType == AreaTypeEnum.TICKET) { //隊伍子供和玩家條件相符
                                isValidate = ValidateStage();
                            } else {
                                isValidate = true;
                            }
                        } else {
                            SceneManager.Instance.ShowMessageDialog (GameDefine.TITLE_VALIDATE_TEAM, GameDefine.CONTENT_VALIDATE_TEAM);
                        }
                    } else {
                        isValidate = ValidateStage ();
                    }

                    if (isValidate) {
                        isSwitchState = true;
                        // Uses the team on the current page, which may be the virtual auto team.
                        var team = scrControl.listUserTeam[scrControl.CurrentTeam - 1];
                        if (team != null && team.UserMonsterList.Count > 0 && stageService.CheckAlertAttributeWarning(team.UserMonsterList[0], userStage)) {
                            CallDialogAttributeWarning (team, (object[] arg) => {
                                // COM is passed only when the player turned it on and the stage
                                // and mode allow it.
                                SceneManager.Instance.SwitchStateWithRef (ContextEnum.SCENE_ROOM, multiType, MultiRole.HOST, curRoomSetting, userArea, userStage, false, team, IsOnCom && CanSettingCom);
                            });
                        } //king boss attribute attack team member
                        else if (team != null && team.UserMonsterList.Count > 0 && stageService.CheckAlertKingBossTeamWarning(team.UserMonsterList[0], userStage)) {
                            CallDialogKingBossWarning(team, (object[] arg) => {
                                SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_ROOM, multiType, MultiRole.HOST, curRoomSetting, userArea, userStage, false, team, IsOnCom && CanSettingCom);
                            });
                        } else {
                            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_ROOM, multiType, MultiRole.HOST, curRoomSetting, userArea, userStage, false, team, IsOnCom && CanSettingCom);
                        }
			}
		}
        }

        /// <summary>
        /// Asks the stage service whether the host may play, returning true only on success or on a
        /// rental error with no rental monsters in the first two slots. Other failures open a
        /// dialog and return false, and those dialogs' callbacks may then continue into the room.
        /// </summary>
        public bool ValidateStage()
        {
            bool valid = false;
            bool needSubtractTicket = true;
            //確認玩家是否在確認跳過收費後按確認開房間
            if(this.IsTicketEvent && !this._skipCheckEvent)
            {
                // A ticket event whose banner was not confirmed validates without subtracting a
                // ticket.
                needSubtractTicket = false;
            }
            // Syncs CurTeam with the carousel page before validating, so dialogs below inspect the
            // same team.
            CurTeam = scrControl.listUserTeam[scrControl.CurrentTeam - 1];
            var rs = stageService.PlayStageValidate (userStage.StageId, CurTeam, true, needSubtractTicket);
            if (rs.result == BusinessResult.SUCCESS) {
                valid = true;
            }else if(rs.errorMessage == BusinessResult.ERROR_MESSAGE_NOT_ACTIVE_TICKET)
            {
                AppData.UserQuestTicket ticket = SF.Get<TicketService>().FindById(this.userArea.MasterArea.TicketId);

                if(ticket != null && ticket.Quantity > 0)
                {
                    IsShowArrow = false;//彈窗時藍色箭頭隱藏
                    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_USE_TICKET_CONFIRM, 
                                                                            DialogContext.CreateCallBacks(OnConfirmUseTicket, OnCancelUseTicket),
                                                                                userArea, preShowArrow);
                }
                else
                {
                    SceneManager.Instance.ShowConfirmDialog(string.Format(GameDefine.USE_DIAMOND_PLAY_BATTLE_TITLE, userArea.AreaName), 
                        string.Empty, OnConfirmUseDiamond, null);
                }
            }
            else if(rs.errorMessage == BusinessResult.ERROR_MESSAGE_TEAM_INVALID)
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.TITLE_VALIDATE_TEAM, GameDefine.CONTENT_VALIDATE_TEAM); 
            }
            else if(rs.errorMessage == BusinessResult.ERROR_MESSAGE_AREA_EXPIRED)
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.EXPIRED_AREA, string.Empty, OnExpiredTicketConfirm); 
            }
            else if(this.userArea.MasterArea.AreaType == AreaTypeEnum.TICKET)
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.EXPIRED_TICKET, string.Empty, OnExpiredTicketConfirm); 
            }
			//優秀任務被租借魔物 不准遊玩
			else if (rs.errorMessage == BusinessResult.ERROR_MESSAGE_RENTAL_IN_STAGE_EXCELLENT) {

				//判斷是否租借中or過期租借
				if (CurTeam.UserMonsterList[0].RentalStatusType != RentalStatusTypeEnum.NONE 
                    || CurTeam.UserMonsterList[1].RentalStatusType != RentalStatusTypeEnum.NONE ) {
					//該任務有使用到被租借魔物 不能進入對戰
					SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CONFIRM_ARENA, 
                                                             DialogContext.CreateCallBacks(OnEditTeam), 
                                                             GameDefine.INVALID_RENTAL_IN_STAGE_EXCELLENT_TITLE, 
                                                             GameDefine.INVALID_RENTAL_IN_STAGE_EXCELLENT_MSG,
                                                             GameDefine.BTN_OK_TEAM_INVALID, 
                                                             GameDefine.BTN_CANCEL_TEAM_INVALID);

				}else{

					valid = true;
				}
			}
            return valid;
        }

		/// <summary>
		/// Confirm callback of the rental dialog; sends the player to the team editor.
		/// </summary>
		public void OnEditTeam(params object[] args)
        {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_EDIT_TEAM_MONSTER);
        }

        /// <summary>
        /// Confirm callback for paying with diamonds: marks the subtraction and opens the host room
        /// through the same warning chain as a normal confirm.
        /// </summary>
        public void OnConfirmUseDiamond(params object[] args)
        {
            isSwitchState = true;
            IsSubtractTicket = true;
            var team = scrControl.listUserTeam[scrControl.CurrentTeam - 1];
            if (team != null && team.UserMonsterList.Count > 0 && stageService.CheckAlertAttributeWarning(team.UserMonsterList[0], userStage)) {
                CallDialogAttributeWarning (team, (object[] arg) => {
                    SceneManager.Instance.SwitchStateWithRef (ContextEnum.SCENE_ROOM, multiType, MultiRole.HOST, curRoomSetting, userArea, userStage, false, team, IsOnCom && CanSettingCom);
                });
            } //king boss attribute attack team member
            else if (team != null && team.UserMonsterList.Count > 0 && stageService.CheckAlertKingBossTeamWarning(team.UserMonsterList[0], userStage)) {
                CallDialogKingBossWarning(team, (object[] arg) => {
                    SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_ROOM, multiType, MultiRole.HOST, curRoomSetting, userArea, userStage, false, team, IsOnCom && CanSettingCom);
                });
            } else {
                SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_ROOM, multiType, MultiRole.HOST, curRoomSetting, userArea, userStage, false, team, IsOnCom && CanSettingCom);
            }
        }

        /// <summary>
        /// The event banner's confirm callback; reruns confirmation with the banner skipped.
        /// </summary>
        public void OnConfirmCheckEvent(params object[] args)
        {
            this._skipCheckEvent = true;
            this.OnConfirmSelectTeam();
        }

        /// <summary>
        /// Banner cancelled; the next confirm will show the banner again.
        /// </summary>
        public void OnCancelCheckEvent(params object[] args)
        {
            this._skipCheckEvent = false;
        }

        /// <summary>
        /// Leaves for the ticket or event area list without keeping this screen in history, then
        /// trims history back to that list.
        /// </summary>
        public void OnExpiredTicketConfirm(params object[] args)
        {
            this.IsAddHistory = false;
            if(this.userArea.MasterArea.AreaType == AreaTypeEnum.TICKET)
            {
                SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MULTI_TICKET);
                SceneManager.Instance.ClearHistoryToState(ContextEnum.SCENE_MULTI_TICKET);
            }
            else
            {
                SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MULTI_EVENT);
                SceneManager.Instance.ClearHistoryToState(ContextEnum.SCENE_MULTI_EVENT);
            }
        }

        /// <summary>
        /// Ticket dialog confirm: enters the room only when the area check still reports that a
        /// ticket is needed; any other result leaves the player here.
        /// </summary>
        public void OnConfirmUseTicket(params object[] args)
        {
            var rs = this.areaService.CheckQuestTicket(this.userArea.MasterArea.Id);
            if(rs.errorCode == BusinessResult.ERROR_CODE_NEED_TICKET)
            {
                isSwitchState = true;
                IsSubtractTicket = true;
                var team = scrControl.listUserTeam[scrControl.CurrentTeam - 1];
                if (team != null && team.UserMonsterList.Count > 0 && stageService.CheckAlertAttributeWarning(team.UserMonsterList[0], userStage)) {
                    CallDialogAttributeWarning (team, (object[] arg) => {
                        SceneManager.Instance.SwitchStateWithRef (ContextEnum.SCENE_ROOM, multiType, MultiRole.HOST, curRoomSetting, userArea, userStage, false, team, IsOnCom && CanSettingCom);
                    });
                } //king boss attribute attack team member
                else if (team != null && team.UserMonsterList.Count > 0 && stageService.CheckAlertKingBossTeamWarning(team.UserMonsterList[0], userStage)) {
                    CallDialogKingBossWarning(team, (object[] arg) => {
                        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_ROOM, multiType, MultiRole.HOST, curRoomSetting, userArea, userStage, false, team, IsOnCom && CanSettingCom);
                    });
                } else {
                    SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_ROOM, multiType, MultiRole.HOST, curRoomSetting, userArea, userStage, false, team, IsOnCom && CanSettingCom);
                }
            }
        }

        /// <summary>
        /// Restores the arrow hidden when the ticket dialog opened and clears the payment flags.
        /// </summary>
        public void OnCancelUseTicket(params object[] args)
        {
            this._skipCheckEvent = false;
            IsSubtractTicket = false;
            this.IsShowArrow = this.preShowArrow;//取消使用責王時根據以前狀態判定是否要打開藍色箭頭
        }

        /// <summary>
        /// Opens the condition details of the host's stage when it has conditions.
        /// </summary>
        public void OnConditionBtnClick () {
            if (userStage.IsHaveCondition) {
                AppData.MasterStage masterStage = userStage.MasterStage;
				SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_QUEST_CONDITION, null, masterStage, false);
            }
        }

        /// <summary>
        /// A host on a retry returns to the scene stored in PassParamsMultiRetry, with event stage
        /// selection mapped to the ticket list, or steps back when none is stored. An event host
        /// returns to the event list while the area is still valid. Guests always go to the my
        /// page.
        /// </summary>
        public void OnClickBack () {
            if (isHost) {
                if (CommonLogicManager.Instance.isRetry) {
                    if (CommonLogicManager.Instance.PassParamsMultiRetry != null)
                    {
                        
                        if(CommonLogicManager.Instance.PassParamsMultiRetry.ContextEnum == ContextEnum.SCENE_EVENT_STAGE_SELECTION){
                            SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_TICKET , multiType, userArea);
                        }else{
                            SceneManager.Instance.SwitchState(CommonLogicManager.Instance.PassParamsMultiRetry.ContextEnum, multiType, userArea);
                        }
                    }
                    else
                    {
                        SceneManager.Instance.SwitchBackState();
                    }
                    return;
                }

                if (IsTicketEvent && userArea.MasterArea.AreaType == AreaTypeEnum.EVENT) { //Area event again
					BusinessResult rs = areaService.ValidateArea(userArea.Id);
					if (rs.result == BusinessResult.SUCCESS)
						SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_EVENT, multiType, userArea);
					else
                    	SceneManager.Instance.SwitchBackState();
                } else {
                    SceneManager.Instance.SwitchBackState();
                }
			} else {
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
			}
        }

		/// <summary>
		/// Opens the room filter dialog with the current settings; the first opening also clears
		/// the NEW mark and saves that it was seen.
		/// </summary>
		public void OnSettingCondition () {
			SceneManager.Instance.ShowCustomDialog (ContextEnum.DIALOG_MULTI_CONDITION_SETTING, DialogContext.CreateCallBacks (OnSettingComplete), curRoomSetting, isHost);
			if (IsNew) {
				IsNew = false;
				SF.Get<UserPreferenceService> ().SetBool ("IS_OPEN_MULTI_CONDITION_SETTING", true);
			}
		}

		/// <summary>
		/// Stores the setting returned by the dialog when one is given. Custom filters and COM
		/// players exclude each other, so a custom setting turns COM off.
		/// </summary>
		public void OnSettingComplete (params object[] args) {
			if (args != null && args.Length > 0) {
				curRoomSetting = args [0] as RoomSetting;
			}
			HasSetting = GameUtil.IsCustomRoomSetting (curRoomSetting);
			if (IsOnCom && HasSetting)
				IsOnCom = false;
		}

        /// <summary>
        /// Builds the warning text from the leader's attribute and the area's attribute; the
        /// dialog's confirm runs the given action.
        /// </summary>
        void CallDialogAttributeWarning(AppData.UserTeam teamCheck, Callback action) {
            string message = string.Format(GameDefine.MESSAGE_DIALOG_ALERT_ATTRIBUTE, GetTextAttribute(teamCheck.UserMonsterList[0].AttributeType), GetTextAttribute(userArea.AreaAttribute));
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_ATTRIBUTE_WARNING, DialogContext.CreateCallBacks(action), message);
        }

        /// <summary>
        /// Shows the king boss team warning with its own confirm and cancel labels; confirming runs
        /// the given action.
        /// </summary>
        void CallDialogKingBossWarning(AppData.UserTeam teamCheck, Callback action) {
            string message = GameDefine.MESSAGE_DIALOG_ALERT_KINGBOSS_TEAM;
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_KINGBOS_TEAM_WARNING, DialogContext.CreateCallBacks(action), string.Empty, message,
                                                    GameDefine.MESSAGE_DIALOG_ALERT_KINGBOSS_TEAM_OK,GameDefine.MESSAGE_DIALOG_ALERT_KINGBOSS_TEAM_CANCEL);
        }

        /// <summary>
        /// Text for fire and water, with every other attribute falling back to the tree text.
        /// </summary>
        string GetTextAttribute(AttributeTypeEnum type) {
            switch (type) {
                case AttributeTypeEnum.FIRE:
                    return GameDefine.MESSAGE_FIRE_ATTRIBUTE;
                case AttributeTypeEnum.WATER:
                    return GameDefine.MESSAGE_WATER_ATTRIBUTE;
                default:
                    return GameDefine.MESSAGE_TREE_ATTRIBUTE;
            }
        }

		/// <summary>
		/// Sets COM from the toggle; turning it on resets all room filters to defaults so
		/// HasSetting becomes false again.
		/// </summary>
		public void OnClickCom (bool isCom) {
			IsOnCom = isCom;
			if (IsOnCom) {
				curRoomSetting.CheckGuild = false;
                curRoomSetting.Attributes.Clear();
				curRoomSetting.CheckFriend = false;
				curRoomSetting.MinPoint = 0;
				curRoomSetting.PassCode = null;
                curRoomSetting.IsDefaultAttributes = true;
                curRoomSetting.Message = null;
				HasSetting = GameUtil.IsCustomRoomSetting (curRoomSetting);
			}
		}

		/// <summary>
		/// Button variant that flips COM, with the same filter reset when it turns on.
		/// </summary>
		public void OnClickCom () {
			IsOnCom = !IsOnCom;
			if (IsOnCom) {
				curRoomSetting.CheckGuild = false;
				curRoomSetting.Attributes.Clear();
				curRoomSetting.CheckFriend = false;
				curRoomSetting.MinPoint = 0;
				curRoomSetting.PassCode = null;
                curRoomSetting.IsDefaultAttributes = true;
                curRoomSetting.Message = null;
				HasSetting = GameUtil.IsCustomRoomSetting(curRoomSetting);
			}
		}

		/// <summary>
		/// Returns -1 when the mission before id (id minus one, as a string) is missing or not
		/// done, 0 when that one is done and id exists but is not done, and 1 otherwise, including
		/// when id is done or has no record. For example, id "7" looks up "6". The id must parse as
		/// an integer.
		/// </summary>
		private int CheckInPushMission(string id)
		{
			var missionInt = int.Parse(id);
			int missionStep = 0;
			missionStep = missionInt - 1;
        	MissionService missionService = SF.Get<MissionService>();
        	AppData.UserMission missionPush = missionService.GetUserMission(id);
        	AppData.UserMission missionBefore = missionService.GetUserMission(missionStep.ToString());
        	if (missionBefore == null || missionBefore.StatusType != MissionStatusTypeEnum.DONE) 
        		return -1;

        	if (missionBefore.StatusType == MissionStatusTypeEnum.DONE  && missionPush != null && missionPush.StatusType != MissionStatusTypeEnum.DONE)
        		return 0;
        	else
        		return 1;
		}

		/// <summary>
		/// Vertical offset of the bouncing badge, animated by LocalYExpire.
		/// </summary>
		public float LocalYValue {
            get { 
                return _localYValue; 
            }
            set {
                _localYValue = value;
                NotifyProperty ("LocalYValue", value);
            }
        }

        /// <summary>
        /// Tweens the offset 0 to 20 and back over 0.5 s each, then restarts by name; BeforeHide
        /// stops it with StopCoroutine("LocalYExpire").
        /// </summary>
        IEnumerator LocalYExpire(){
            LeanTween.value(this.gameObject,0, 20, 0.5f).setOnUpdate((float val)=>{
                UpdateValue(val);
            });

            yield return new WaitForSeconds(0.5f);

            LeanTween.value(this.gameObject,20, 0, 0.5f).setOnUpdate((float val)=>{
                UpdateValue(val);
            });

            yield return new WaitForSeconds(0.5f);

            StartCoroutine("LocalYExpire");
        }

        private void UpdateValue(float val){
            LocalYValue = val;
        }


		/// <summary>
		/// Badge opacity from 0 to 1, animated by AlphaExpire.
		/// </summary>
		public float AlPhaBadge {
            get { 
                return _alPhaBadge; 
            }
            set {
                _alPhaBadge = value;
                NotifyProperty ("AlPhaBadge", value);
            }
        }

		private void UpdateAlPhaBadge(float val){
            AlPhaBadge = val;
        }

        /// <summary>
        /// Fades the badge in over 0.6 s, holds until 1.3 s, then starts a 0.6 s fade-out and
        /// restarts 0.5 s later, giving a 1.8 s cycle; BeforeHide stops it.
        /// </summary>
        IEnumerator AlphaExpire()
        {
            LeanTween.value(this.gameObject,0, 1, 0.6f).setOnUpdate((float val)=>{
                UpdateAlPhaBadge(val);
            });
        
            yield return new WaitForSeconds(1.3f);

            LeanTween.value(this.gameObject,1, 0, 0.6f).setOnUpdate((float val)=>{
                UpdateAlPhaBadge(val);
            });

            yield return new WaitForSeconds(0.5f);
            StartCoroutine("AlphaExpire");
        }
	}
