/*
 * Runs the enter-battle menu module. It fades a CanvasGroup in and out, switches among three popup
 * dialogs (quest, recruit and select type), and sends each button to a SceneManager state chosen
 * by CurQuestType. ShowEnterBattle is the entry point. It reads the current area, applies the
 * tutorial mission state (CheckPushMission or CheckPushMissionNew), counts tickets, and, unless
 * mainController reports a return from another scene, reopens the remembered dialog. The mission
 * checks set flags (isInMission, isInMission4, _isBlockTicket, Mission_13_Name) that later decide
 * banner visibility, ticket blocking and the block messages. While the module is shown, Update
 * copies the notify badges and event timer from mainController every frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine.UI;

public class DialogEnterBattleViewModel : ModuleContext
{
    /// <summary>
    /// Values are only compared, never used as numbers. The navigation handlers send every value
    /// other than Single, MultiNormal and MultiQRCode to the LINE multi type.
    /// </summary>
    public enum QuestType
    {
        None = 0,
        Single = 1,
        MultiNormal = 2,
        MultiQRCode = 3,
        MultiLine = 4,
        Multi = 5,
        Normal = 6
    }

    //Ref
    public MypageViewModel mainController = null;
    //Header	
    public List<GameObject> ArrowGroup1;
    /// <summary>
    /// Header overlays shown while the first header mission is active. In V2, CheckBlinkArrow
    /// indexes entries 2, 3 and 5 directly, so the list needs at least six entries.
    /// </summary>
    public List<GameObject> MissionNo0;
    /// <summary>
    /// Only the Button components are disabled during the header mission, so the objects stay
    /// visible but ignore clicks.
    /// </summary>
    public List<Button> btnMissionNo0;
    //Content
    public BannerController bannerModule;
    //Footer
    public GameObject BlockMulti;
    /// <summary>
    /// UnlockMulti and CheckBlinkArrow index entries 0 to 6 directly, so at least seven entries are
    /// required.
    /// </summary>
    public List<GameObject> ArrowGroup4;
    public List<GameObject> MissionNo4;
    public List<Button> btnMissionNo4;
    /// <summary>
    /// Unlock effect that plays once and is destroyed 1.5 seconds later by DestroyUnlockMulti, or
    /// when the dialog is closed.
    /// </summary>
    public AttachPrefab unlockMulti;
    public AudioSource unlockBtnMulti;
    //Popup
    public Animator animatorQuest;
    public Animator animatorRecruit;
    public Animator animatorSelectTypeBattle;
    public GameObject dialogQuest;
    public GameObject dialogRecruit;
    public GameObject dialogSelectTypeBattle;

    public CanvasGroup CanvasGroup;

    //Logic
    private bool _isIgnoreFirstTimeAni = false;
    /// <summary>
    /// Set by the first UnlockMulti run. The BlockMulti overlay is only shown and removed before
    /// this flag is set.
    /// </summary>
    private bool _isUnlockMulti = false;
    /// <summary>
    /// Mission-based ticket lock, kept apart from the bound BlockTicket, which also takes the
    /// ticket count into account.
    /// </summary>
    private bool _isBlockTicket = false;
    private bool _isShowEffectOneTime = false;
    /// <summary>
    /// Ticket badge result from CheckBadgeTicket. It is held back and applied only once the
    /// select-type dialog has opened.
    /// </summary>
    private bool _showTicketBadgeTemp = false;
    /// <summary>
    /// Both mission flags are only ever set to true in this class. Once either is set, the banner
    /// stays hidden and the V1 blink arrows are skipped.
    /// </summary>
    private bool isInMission = false;
    private bool isInMission4 = false;
    private bool isNormal = true;
    /// <summary>
    /// Titles of the V2 missions, inserted into the block-message dialogs. A non-empty
    /// Mission_13_Name also keeps ShowEnterBattle from activating the banner.
    /// </summary>
    private string Mission_9_Name = string.Empty;
    private string Mission_13_Name = string.Empty;
    public QuestType CurQuestType = QuestType.Single;

    TicketService ticketService = SF.Get<TicketService>();


    //=============================================================================
    // Properties
    //=============================================================================
    [SerializeField] private bool _isEnterQuest = false;
    [SerializeField] private bool _isRecruit = false;
    [SerializeField] private bool _isSelectTypeBattle = false;
    [SerializeField] private bool _blockTicket = false;
    [SerializeField] private bool _showBadgeTicket = false;
    [SerializeField] private string _questTypeHeader = string.Empty;
    [SerializeField] private string _badgeTicketName = string.Empty;
    [SerializeField] private bool _blockBtnHelp = false;
    [SerializeField] private bool _showReward = false;
    [SerializeField] private bool _showNotify = false;
    [SerializeField] private bool _showTimeNotify = false;
    [SerializeField] private bool _showSearchRoomNotify = false;
    [SerializeField] private float _timeEvent = 0f;
    [SerializeField] private string _curTicket = string.Empty;
    [SerializeField] private bool _showBlinkArrow = false;
    [SerializeField] private bool _isShowLockJoinRoom = false;
    [SerializeField] private bool _isShowLockImage = false;
    [SerializeField] private bool _isShowBooking = false;
    [SerializeField] private bool _isShowImageCurrentArea = false;
    [SerializeField] private string _imageCurrentId = string.Empty;
    [SerializeField] private bool _isShowImageVeryHard = false;
    [SerializeField] private string _imageVeryHardId = string.Empty;

    /// <summary>
    /// The three dialog properties do not call NotifyProperty. They toggle their GameObject
    /// directly, calling SetActive only on a change, and fire the SHOW trigger every time they are
    /// set to true.
    /// </summary>
    public bool IsEnterQuest
    {
        get { return _isEnterQuest; }
        set
        {
            _isEnterQuest = value;
            if(dialogQuest.activeSelf != value)
            dialogQuest.SetActive(value);
            if (value) animatorQuest.SetTrigger("SHOW");
        }
    }
    public bool IsRecruit
    {
        get { return _isRecruit; }
        set
        {
            _isRecruit = value;
            if(dialogRecruit.activeSelf != value)
            dialogRecruit.SetActive(value);
            if(value) animatorRecruit.SetTrigger("SHOW");
        }
    }

    public bool IsSelectTypeBattle
    {
        get { return _isSelectTypeBattle; }
        set
        {
            _isSelectTypeBattle = value;
            if(dialogSelectTypeBattle.activeSelf != value)
            dialogSelectTypeBattle.SetActive(value);
            if(value) animatorSelectTypeBattle.SetTrigger("SHOW");
        }
    }

    /// <summary>
    /// Each bound property below stores the value and then passes the property name and new value
    /// to NotifyProperty.
    /// </summary>
    public string QuestTypeHeader
    {
        get { return _questTypeHeader; }
        set
        {
            _questTypeHeader = value;
            NotifyProperty("QuestTypeHeader", value);
        }
    }

    public bool BlockTicket
    {
        get { return _blockTicket; }
        set
        {
            _blockTicket = value;
            NotifyProperty("BlockTicket", value);
        }
    }

    public bool ShowBadgeTicket
    {
        get { return _showBadgeTicket; }
        set
        {
            _showBadgeTicket = value;
            NotifyProperty("ShowBadgeTicket", value);
        }
    }

    public string BadgeTicketName
    {
        get { return _badgeTicketName; }
        set
        {
            _badgeTicketName = value;
            NotifyProperty("BadgeTicketName", value);
        }
    }

    public bool BlockBtnHelp
    {
        get { return _blockBtnHelp; }
        set
        {
            _blockBtnHelp = value;
            NotifyProperty("BlockBtnHelp", value);
        }
    }

    public bool ShowReward
    {
        get { return _showReward; }
        set
        {
            _showReward = value;
            NotifyProperty("ShowReward", value);
        }
    }

    public bool ShowNotify
    {
        get { return _showNotify; }
        set
        {
            _showNotify = value;
            NotifyProperty("ShowNotify", value);
        }
    }

    public bool ShowTimeNotify
    {
        get { return _showTimeNotify; }
        set
        {
            _showTimeNotify = value;
            NotifyProperty("ShowTimeNotify", value);
        }
    }

    public bool ShowSearchRoomNotify
    {
        get { return _showSearchRoomNotify; }
        set
        {
            _showSearchRoomNotify = value;
            NotifyProperty("ShowSearchRoomNotify", value);
        }
    }
	
    public float TimeEvent
    {
        get { return _timeEvent; }
        set
        {
            _timeEvent = value;
            NotifyProperty("TimeEvent", value);
        }
    }

    public string CurTicket
    {
        get { return _curTicket; }
        set
        {
            _curTicket = value;
            NotifyProperty("CurTicket", value);
        }
    }

    public bool ShowBlinkArrow
    {
        get { return _showBlinkArrow; }
        set
        {
            _showBlinkArrow = value;
            NotifyProperty("ShowBlinkArrow", value);
        }
    }

    public bool IsShowLockJoinRoom
    {
        get { return _isShowLockJoinRoom; }
        set
        {
            _isShowLockJoinRoom = value;
            NotifyProperty("IsShowLockJoinRoom", value);
        }
    }

    public bool IsShowLockImage
    {
        get { return _isShowLockImage; }
        set
        {
            _isShowLockImage = value;
            NotifyProperty("IsShowLockImage", value);
        }
    }

    public bool IsShowBooking
    {
        get { return _isShowBooking; }
        set
        {
            _isShowBooking = value;
            NotifyProperty("IsShowBooking", value);
        }
    }

    public bool IsShowImageCurrentArea
    {
        get { return _isShowImageCurrentArea; }
        set
        {
            _isShowImageCurrentArea = value;
            NotifyProperty("IsShowImageCurrentArea", value);
        }
    }

    public string ImageCurrentId
    {
        get { return _imageCurrentId; }
        set
        {
            _imageCurrentId = value;
            NotifyProperty("ImageCurrentId", value);
        }
    }

    public bool IsShowImageVeryHard
    {
        get { return _isShowImageVeryHard; }
        set
        {
            _isShowImageVeryHard = value;
            NotifyProperty("IsShowImageVeryHard", value);
        }
    }

    public string ImageVeryHardId
    {
        get { return _imageVeryHardId; }
        set
        {
            _imageVeryHardId = value;
            NotifyProperty("ImageVeryHardId", value);
        }
    }

    //=============================================================================
    // Command
    //=============================================================================

    public override void BeforeLoad()
    {
        base.BeforeLoad();
        // The badge is computed before load, so _showTicketBadgeTemp is ready when a dialog switch
        // later reaches the select-type dialog.
        CheckBadgeTicket();
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
        // Keeps the module invisible and click-through until ShowEnterBattle or AlphaGroup brings
        // it back.
        CanvasGroup.alpha = 0f;
        CanvasGroup.blocksRaycasts = false;
    }

    public void HideEnterBattle()
    {
        CanvasGroup.alpha = 0f;
        CanvasGroup.blocksRaycasts = false;
        // The banner is deactivated here. ShowEnterBattle reactivates it only when no mission
        // blocks it.
        bannerModule.BeforeHide();
        bannerModule.gameObject.SetActive(false);
        SceneManager.Instance.SetFeatureAtlas2();
    }

	public void ShowEnterBattle()
    {
        CanvasGroup.alpha = 1f;
        CanvasGroup.blocksRaycasts = true;
        BlockBtnHelp = false;
        ShowBadgeTicket = false;

        //Show Current Area
        var area = SF.Get<AreaService>().GetCurrentPlayArea();
        // The image is only switched on when the area has a non-empty image id. Otherwise
        // IsShowImageCurrentArea keeps its previous value, and the mission checks below may turn
        // it off again.
        if (area != null && area.MasterArea != null && !string.IsNullOrEmpty(area.MasterArea.ImageCurrentAreaMypageId)) {
            IsShowImageCurrentArea = true;
            ImageCurrentId = area.MasterArea.ImageCurrentAreaMypageId;
        }

        // Alpha is reset to zero so that AlphaGroup(true) at the end fades in from 0 to 1.
        CanvasGroup.alpha = 0f;

        // These calls also set isInMission, isInMission4, _isBlockTicket and Mission_13_Name,
        // which the ticket and banner decisions below rely on.
        if (!mainController.IsApplyPushMissionV2) {
            IsShowLockImage = false;
            IsShowLockJoinRoom = false;
            CheckPushMission();
        } else {
            IsShowLockImage = true;
            CheckPushMissionNew();
        }
		// Must run before the BlockTicket decision, which reads ticketCount.
		CountTicket();

		// When returning from another scene, the notify flags, ticket block and open dialog are
		// left as they were.
		if (!mainController.IsBackScene)
		{
            //Ticket, Reward, Notify, Time
			CheckNotify();
			
			QuestTypeHeader = string.Empty;
			// Example: 4 tickets with _isBlockTicket false gives BlockTicket false. Either 0
			// tickets or a mission lock gives true, and OnTicketClick then shows a message instead
			// of navigating.
			if (ticketCount > 0 && !_isBlockTicket) BlockTicket = false;
			else BlockTicket = true;
			ShowReward = mainController.IsShowReward;
			ShowSearchRoomNotify = mainController.ShowBadgeMultiRoom;

			//Check which one to show
            CheckDialogState();
        }

        // Resets the banner scroller to its first item on every show.
        bannerModule.scrollSnapLoop.curIndex = 0;

		// In V1 the banner shows unless a mission is active. In V2 it is also suppressed while
		// Mission_13_Name is set, in which case it keeps whatever state it had, for example off
		// after HideEnterBattle.
		if(isInMission || isInMission4) {
            bannerModule.gameObject.SetActive(false);
        }
		else if (!VersionControl.IsApplyPushMissionV2) {
            bannerModule.gameObject.SetActive(true);
        } else {
			if(string.IsNullOrEmpty(Mission_13_Name)) {
				bannerModule.gameObject.SetActive(true);
			}
		}

		AlphaGroup(true);

		_isIgnoreFirstTimeAni = false;
	}

	void Update()
	{
		// Copies the badge and timer values every frame, but only while the context is shown and
		// the controller is assigned.
		if(Status == ContextStatus.SHOW && mainController != null)
        {
            ShowNotify = mainController.preShowBadgeCheck;
            ShowTimeNotify = mainController.preShowTimeEvent;
            TimeEvent = mainController.RemainTimeEvent;
		}
	}
	
    /// <summary>
    /// Reopens the dialog that matches the controller's remembered quest state.
    /// ShowQuest goes straight to the quest dialog without a hide animation. Any other state maps its
    /// quest type to the matching click handler.
    /// </summary>
    public void CheckDialogState() {
        // OnSingleClick receives isFirstTime explicitly, and the multi-type paths read this flag.
        // OnMultiClick passes no flag, so it still runs the hide step.
        _isIgnoreFirstTimeAni = true;

        if (mainController.CurQuestEnum == MypageViewModel.QuestEnum.ShowQuest) {
            isNormal = true;
        } else {
            isNormal = false;
        }
        CurQuestType = mainController.CurQuestType;

        if (isNormal) {
            QuestTypeHeader = GameDefine.QUEST_TYPE_SINGLE;
            StartCoroutine(OnSwitchNextDialog("QUEST", true));
        } else {
            // SingleSelection forces the single path whatever the type is. The final else catches
            // MultiQRCode, and also None and Normal, which all open as MultiQRCode through
            // OnMultiTypeClick(3).
            if (CurQuestType == QuestType.Single || mainController.CurQuestEnum == MypageViewModel.QuestEnum.SingleSelection) {
                OnSingleClick(isFirstTime: true);
            } else if (CurQuestType == QuestType.MultiNormal) {
                OnMultiTypeClick(1);
            } else if (CurQuestType == QuestType.MultiLine) {
                OnMultiTypeClick(2);
            } else if (CurQuestType == QuestType.Multi) {
                OnMultiClick();
            } else {
                OnMultiTypeClick(3);
            }
        }
    }

	public void OnMultiClick()
	{
		StartCoroutine(OnSwitchNextDialog("RECRUIT"));
    }
	
	
	public void OnFindRoomClick()
	{
		// Opens the everyone-room search scene, then fades the module out.
		SceneManager.Instance.SwitchState(ContextEnum.SCENE_SELECT_TEAM_MULTI, MultiType.EVERYONE);
		AlphaGroup(false);
	}

	public void OnSingleClick(bool isFirstTime)
	{
        CurQuestType = QuestType.Single;
        OnShowSelectQuestType(GameDefine.QUEST_TYPE_SINGLE, isFirstTime);
	}

	public void OnEventClick()
	{
		// Same routing as the other quest buttons: Single goes to the single scene, and the multi
		// types map to EVERYONE, QRCODE or, for any other value, LINE.
		if (CurQuestType == QuestType.Single) {
			SceneManager.Instance.SwitchState(ContextEnum.SCENE_EVENT_QUEST, null, true);
        } else if (CurQuestType == QuestType.MultiNormal) {
			SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_EVENT, MultiType.EVERYONE, null, true);
        } else if (CurQuestType == QuestType.MultiQRCode) {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_EVENT, MultiType.QRCODE, null, true);
        } else {
			SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_EVENT, MultiType.LINE, null, true);
        }
		
		AlphaGroup(false);
	}

	public void OnTicketClick()
	{
        // When blocked, the mission lock takes priority. It shows the mission message even if
        // tickets are available, and otherwise reports not enough tickets.
        if (BlockTicket)
        {
            if (_isBlockTicket) {
                SceneManager.Instance.ShowForceMessageDialog(string.Empty, GameDefine.BLOCK_TICKET_MISSION);
            } else {
                SceneManager.Instance.ShowForceMessageDialog(GameDefine.BLOCK_NOT_ENOUGH_TICKET, string.Empty);
            }
			return;
        }

		if (CurQuestType == QuestType.Single) {
			SceneManager.Instance.SwitchState(ContextEnum.SCENE_TICKET_NEW);
		} else if (CurQuestType == QuestType.MultiNormal) {
			SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_TICKET, MultiType.EVERYONE);
		} else if (CurQuestType == QuestType.MultiQRCode) {
			SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_TICKET, MultiType.QRCODE);
        } else {
			SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_TICKET, MultiType.LINE);
        }
		
		AlphaGroup(false);
	}

	public void OnNormalClick()
    {
		// Hides the header mission overlays before leaving the module.
		foreach (GameObject Group in MissionNo0)Group.SetActive(false);

        if (CurQuestType == QuestType.Single) {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_NORMAL_QUEST_AREA_NEW);
        } else if (CurQuestType == QuestType.MultiNormal) {
			SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_NORMAL, MultiType.EVERYONE);
        } else if (CurQuestType == QuestType.MultiQRCode) {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_NORMAL, MultiType.QRCODE);
        } else {
			SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_NORMAL, MultiType.LINE);
        }
		
		AlphaGroup(false);
	}

	public void OnMaterialClick()
	{
		if (CurQuestType == QuestType.Single) {
			SceneManager.Instance.SwitchState(ContextEnum.SCENE_MATERIAL_QUEST_POOL, null, true);
        } else if (CurQuestType == QuestType.MultiNormal) {
			SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_MATERIAL_POOL, MultiType.EVERYONE, null, true);
        } else if (CurQuestType == QuestType.MultiQRCode) {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_MATERIAL_POOL, MultiType.QRCODE, null, true);
        } else {
			SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_MATERIAL_POOL, MultiType.LINE, null, true);
        }

		AlphaGroup(false);
	}

	public void OnMultiTypeClick(int multiType)
	{
		// 1 selects MultiNormal and 2 selects MultiLine. Any other number, including 3, selects
		// MultiQRCode.
		if (multiType == 1) {
			CurQuestType = QuestType.MultiNormal;
			OnShowSelectQuestType(GameDefine.QUEST_TYPE_MULTI, _isIgnoreFirstTimeAni);
        } else if (multiType == 2) {
            CurQuestType = QuestType.MultiLine;
            OnShowSelectQuestType(GameDefine.QUEST_TYPE_MULTI, _isIgnoreFirstTimeAni);
        } else {
            CurQuestType = QuestType.MultiQRCode;
            OnShowSelectQuestType(GameDefine.QUEST_TYPE_MULTI, _isIgnoreFirstTimeAni);
        }
	}
	
	public void OnShowSelectQuestType(string headerText, bool isFirstTime = false)
    {
		// StartCoroutine runs the coroutine up to its first yield right away, so the dialogs may
		// already be reset before the header is assigned.
		StartCoroutine(OnSwitchNextDialog("SELECTTYPE", isFirstTime));
		QuestTypeHeader = headerText;
    }

	public void OnCloseDialog()
	{
		mainController.ActiveModuleEnterBattle(false);
		// Removes the unlock effect if it was started during the multi mission and the dialog
		// closes before the scheduled destroy.
		if (_isShowEffectOneTime && isInMission4) unlockMulti.DestroyIns();
		mainController.ShowChallengeMissionDetail();
	}

	/// <summary>
	/// Swaps the open dialog. Unless isFirstTime is set, the visible dialog (checked in the order
	/// recruit, quest, select type) gets HIDE and 0.13 seconds to animate. Then all three are
	/// closed, and after one frame the named one is opened. An unknown name leaves all three
	/// closed.
	/// </summary>
	IEnumerator OnSwitchNextDialog(string nextDialogName, bool isFirstTime = false)
	{
		if (!isFirstTime) {
			if(IsRecruit) animatorRecruit.SetTrigger("HIDE");
			else if (IsEnterQuest) animatorQuest.SetTrigger("HIDE");
			else if (IsSelectTypeBattle) animatorSelectTypeBattle.SetTrigger("HIDE");
			yield return new WaitForSeconds(0.13f);
		}
		// Clearing all three makes sure only one dialog is active after the switch, whatever was
		// open before.
		IsRecruit = false;
		IsEnterQuest = false;
		IsSelectTypeBattle = false;

		yield return new WaitForEndOfFrame();
		switch (nextDialogName)
		{
		case "QUEST":
			IsEnterQuest = true;
			break;
		case "RECRUIT":
			IsRecruit = true;
			break;
		case "SELECTTYPE":
			IsSelectTypeBattle = true;
			break;
		}

		// The ticket badge appears half a second after the select-type dialog opens. Any other
		// dialog clears it.
		if(IsSelectTypeBattle) {
			yield return new WaitForSeconds(0.5f);
			ShowBadgeTicket = _showTicketBadgeTemp;
		} else {
			ShowBadgeTicket = false;
		}
	}
	
	public void OnClickHelpButton()
	{
		// Composes the help page address from the server URL, the help id and the web parameters,
		// then opens it in the web view dialog.
		string url = string.Format( "{0}/web/page?id={1}&{2}", SettingHelper.SERVER_URL, GameDefine.HELP_EVENT_QUEST , SettingHelper.WebParam() );
		SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_WEB_VIEW, null, HelpViewModel.WebStaticType.HelpEventQuest, url);
	}
	
	private MissionService missionService = SF.Get<MissionService>();	
	
	/// <summary>
	/// V1 tutorial state. The header mission takes precedence. The multi mission is only checked
	/// when the header mission is absent or has NONE status, and booking is shown only when neither
	/// is active.
	/// </summary>
	private void CheckPushMission() {
		ShowBlinkArrow = false;
		AppData.UserMission _um = missionService.GetUserMission(GameDefine.MISSION_3);
		if (_um != null && _um.StatusType != MissionStatusTypeEnum.NONE)
		{
			isInMission = true;
			IsShowBooking = false;
            BlockBtnHelp = true;
			foreach (GameObject Group in MissionNo0)Group.SetActive(true);
			foreach (Button _btn in btnMissionNo0) _btn.enabled = false;
			foreach (GameObject Group in ArrowGroup1)Group.SetActive(true);
		} else {
			_um = missionService.GetUserMission(GameDefine.MISSION_4);
			if (_um != null && _um.StatusType != MissionStatusTypeEnum.NONE)
			{
                BlockBtnHelp = true;
				IsShowBooking = false;
				isInMission4 = true;
				StartCoroutine(UnlockMulti());
			} else {
				IsShowBooking = true;
			}
		}
		
		// The ticket lock lifts only when this mission record exists with NONE status. A missing
		// record (null) or any other status keeps tickets locked.
		_um = missionService.GetUserMission(GameDefine.MISSION_ID_65);
		if (_um != null && _um.StatusType == MissionStatusTypeEnum.NONE) {
			_isBlockTicket = false;
        } else {
			_isBlockTicket = true;
		}

		// Hides the current-area image until that mission is unlocked, overriding what
		// ShowEnterBattle set.
		if (!missionService.CheckUnlockState(GameDefine.MISSION_7)) {
			IsShowImageCurrentArea = false;
        }
		
		// Only in V1
		if (mainController.MissionId == GameDefine.MISSION_5 || 
			mainController.MissionId == GameDefine.MISSION_ID_65 || 
			mainController.MissionId == GameDefine.MISSION_7 || 
			(mainController.MissionGuerrilla != null && mainController.preShowBadgeCheck)) 
		{
            // Arrows appear for the listed missions, or for a guerrilla mission while the badge
            // check is pending. CheckBlinkArrow then skips them if a header or multi mission is
            // active.
            CheckBlinkArrow(mainController.MissionId);
        }
	}

	public void CheckPushMissionNew()
    {
        IsShowImageVeryHard = false;

        IsShowLockJoinRoom = false;
        ShowBlinkArrow = false;
        // Unlike V1, the V2 check never locks tickets through a mission, so _isBlockTicket is
        // cleared on every call.
        _isBlockTicket = false;

        bool isHaveMission9 = false;

        AppData.UserMission _um = missionService.GetUserMission(GameDefine.MISSION_VER2_8);
        if (_um != null && _um.StatusType != MissionStatusTypeEnum.NONE)
        {
            isInMission = true;
            foreach (GameObject Group in MissionNo0) Group.SetActive(true);
            foreach (Button _btn in btnMissionNo0) _btn.enabled = false;
            foreach (GameObject Group in ArrowGroup1) Group.SetActive(true);
        }
        else
        {
            foreach (GameObject Group in MissionNo0) Group.SetActive(false);
            _um = missionService.GetUserMission(GameDefine.MISSION_VER2_9);
            if (_um != null && _um.StatusType != MissionStatusTypeEnum.NONE)
            {
                // A VIEWED status keeps the join-room lock hidden. Any other non-NONE status shows
                // it, and OnBlockMultiClick then reacts.
                if (_um.StatusType == MissionStatusTypeEnum.VIEWED)
                {
                    IsShowLockJoinRoom = false;
                }
                else
                {
                    IsShowLockJoinRoom = true;
                }
                isHaveMission9 = true;
                isInMission4 = true;
                StartCoroutine(UnlockMulti());
                // Stored for the join-room block message in OnBlockMultiClick.
                Mission_9_Name = _um.MasterMission.PopupStartTitle;
            }
        }

        // Runs when the header mission took the first branch, or when mission 9 was inactive. It
        // picks up the join-room lock and title without starting the multi unlock or setting
        // isInMission4.
        if (!isHaveMission9)
        {
            _um = missionService.GetUserMission(GameDefine.MISSION_VER2_9);
            if (_um != null && _um.StatusType != MissionStatusTypeEnum.NONE)
            {
                if (_um.StatusType == MissionStatusTypeEnum.VIEWED)
                {
                    IsShowLockJoinRoom = false;
                }
                else
                {
                    IsShowLockJoinRoom = true;
                }
                Mission_9_Name = _um.MasterMission.PopupStartTitle;
            }
        }


        // While this mission is active, booking and help are blocked and the area image is hidden.
        // Its title feeds the event, material and ticket block messages and suppresses the banner.
        _um = missionService.GetUserMission(GameDefine.MISSION_VER2_13);
        if (_um != null && _um.StatusType != MissionStatusTypeEnum.NONE) {
            Mission_13_Name = _um.MasterMission.PopupStartTitle;
            IsShowBooking = false;
            BlockBtnHelp = true;
            IsShowImageCurrentArea = false;
        } else {
            IsShowBooking = true;
        }

        // Only show one arrow
        if (mainController.MissionId == GameDefine.MISSION_VER2_11)
        {
            // At most one of these two arrow sets is shown, chosen by the controller's current
            // mission id.
            CheckBlinkArrow(GameDefine.MISSION_VER2_11);
        }
        else if (mainController.MissionId == GameDefine.MISSION_VER2_18)
        {
            CheckBlinkArrow(GameDefine.MISSION_VER2_18);
            IsShowImageVeryHard = true;
            // The very-hard image id is read from the common resource config only when that
            // mission is current.
            ImageVeryHardId = SF.Get<MasterAppSettingService>().GetConfig<AppData.CommonResource>().ImageVeryHardMonsterInit;
        }
    }
	
	/// <summary>
	/// Turns on arrow and overlay objects by fixed index. It never turns them off, so objects
	/// activated here stay active until other code hides them.
	/// </summary>
	public void CheckBlinkArrow(string idMission)
	{
		if(!VersionControl.IsApplyPushMissionV2) {
			if (!isInMission && !isInMission4) {
                ShowBlinkArrow = true;
                // Example in V1: MISSION_7 activates entries 3 and 2. The id-65 mission (or a
                // controller on mission 5) activates 1 and 2. Any other id activates 4 and 2.
                if (idMission == GameDefine.MISSION_ID_65 || mainController.MissionId == GameDefine.MISSION_5) {
                    ArrowGroup4[1].SetActive(true);
                } else if (idMission == GameDefine.MISSION_7) {
                    ArrowGroup4[3].SetActive(true);
                } else {
                    ArrowGroup4[4].SetActive(true);
                }
                ArrowGroup4[2].SetActive(true);
			}
        } else {
            // In V2 an id other than these two activates nothing.
            if (idMission == GameDefine.MISSION_VER2_11)
            {
                ShowBlinkArrow = true;
                ArrowGroup4[1].SetActive(true);
                ArrowGroup4[2].SetActive(true);
                MissionNo0[2].SetActive(true);
                MissionNo0[3].SetActive(true);
                MissionNo0[5].SetActive(true);
            }
            else if (idMission == GameDefine.MISSION_VER2_18)
            {
                ArrowGroup4[6].SetActive(true);
                ArrowGroup4[2].SetActive(true);
                ArrowGroup4[5].SetActive(true);
            }
        }
	}
	
	/// <summary>
	/// Locks the multi buttons at once, then shows arrows 0 to 2 after half a second. On the first
	/// run only, it plays the unlock effect and sound and removes the BlockMulti overlay. Later
	/// runs just repeat the overlays and arrows.
	/// </summary>
	IEnumerator UnlockMulti() {
		if(!_isUnlockMulti) BlockMulti.SetActive(true);
		foreach (GameObject Group in MissionNo4)Group.SetActive(true);
		foreach (Button _btn in btnMissionNo4) 
			_btn.enabled = false;
		yield return new WaitForSeconds(0.5f);
		ArrowGroup4[0].SetActive(true);
		ArrowGroup4[1].SetActive(true);
		ArrowGroup4[2].SetActive(true);
		if(!_isUnlockMulti) {
			_isUnlockMulti = true;
			if(!_isShowEffectOneTime) {
                _isShowEffectOneTime = true;
                unlockMulti.Enabled(0f);
                unlockBtnMulti.Play();
                // The effect instance is destroyed 1.5 seconds after it starts. OnCloseDialog may
                // remove it sooner.
                StartCoroutine(DestroyUnlockMulti());
			}
			BlockMulti.SetActive(false);
		}
	}

	IEnumerator DestroyUnlockMulti()
	{
		yield return new WaitForSeconds(1.5f);
		unlockMulti.DestroyIns();
	}
    
	public void CheckNotify()
    {
        ShowNotify = mainController.preShowBadgeCheck;
        ShowTimeNotify = mainController.preShowTimeEvent;
        TimeEvent = mainController.RemainTimeEvent;

        // Clears the controller's event flags after their values have been copied, so they are
        // taken up once per ShowEnterBattle.
        mainController.IsShowTimeEvent = false;
        mainController.IsShowQuestEventBadge = false;
    }
	
	public void CheckBadgeTicket()
    {
        // Only a pushed mission whose condition is USE_TICKET yields a badge, labelled with the
        // mission's start title. Every other result leaves both badge flags false.
        AppData.MasterMission infoMission = missionService.CheckPushMission(SceneTypeEnum.MY_PAGE);
        _showTicketBadgeTemp = false;
        ShowBadgeTicket = false;
        if (infoMission != null && infoMission.ConditionType == MissionConditionTypeEnum.USE_TICKET)
        {
            _showTicketBadgeTemp = true;
            BadgeTicketName = string.Format(GameDefine.BADGE_IN_AREA_LIST, infoMission.PopupStartTitle);
        }
    }

	public void OnBookingEventClick()
	{
		// Deactivates the module through the controller before switching to the guerrilla area
		// scene.
		mainController.ActiveModuleEnterBattle(false);
		SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_GUERRILLA_AREA);
		AlphaGroup(false);
	}


	/// <summary>
	/// Tweens alpha from its current value to 1 or 0 over 0.1 seconds. blocksRaycasts is not
	/// changed, so a faded-out module keeps whatever raycast setting it had.
	/// </summary>
	public void AlphaGroup(bool isActive = false) 
	{
		float _alpha = 0f;
		if(isActive) _alpha = 1f;
        LeanTween.value(gameObject, CanvasGroup.alpha, _alpha, 0.1f).setOnUpdate(AlphaModule);
	}
	
	/// <summary>
	/// Update callback for the AlphaGroup tween, writing each interpolated value to the
	/// CanvasGroup.
	/// </summary>
	public void AlphaModule(float value)
    {
        CanvasGroup.alpha = value;
    }

	private int ticketCount;
	/// <summary>
	/// Sums Quantity across every ticket entry. For example, entries of 2 and 3 give 5, and an
	/// empty list gives 0. The total feeds CurTicket and the BlockTicket decision in
	/// ShowEnterBattle.
	/// </summary>
	public void CountTicket()
	{
		ticketCount = 0;
		var tickets = ticketService.GetAllList();
		foreach (var ticket in tickets)
			ticketCount += ticket.Quantity;

		CurTicket = string.Format(GameDefine.TICKET_COUNT, ticketCount);
	}

	/// <summary>
	/// The block handlers act only under V2. Each opens the push-mission dialog with its title, the
	/// mission name inserted into the message, and that mission's record. The join-room handler
	/// also requires IsShowLockJoinRoom.
	/// </summary>
	public void OnBlockMultiClick() {
		if(VersionControl.IsApplyPushMissionV2 && IsShowLockJoinRoom) {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MESSAGE_PUSH_MISSION, null, GameDefine.BLOCK_MULTI_BTN_TITLE,  string.Format(GameDefine.BLOCK_EDIT_TEAM_MSG, Mission_9_Name), SF.Get<MissionService>().FindById(GameDefine.MISSION_VER2_9));
        }
    }

	public void OnBlockEventClick() {
        if (VersionControl.IsApplyPushMissionV2) {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MESSAGE_PUSH_MISSION, null, GameDefine.BLOCK_EVENT_TITLE, string.Format(GameDefine.BLOCK_EDIT_TEAM_MSG, Mission_13_Name), SF.Get<MissionService>().FindById(GameDefine.MISSION_VER2_13));
        }
    }

	public void OnBlockMaterialQuestClick() {
        if (VersionControl.IsApplyPushMissionV2) {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MESSAGE_PUSH_MISSION, null, GameDefine.BLOCK_MATERIAL_TITLE, string.Format(GameDefine.BLOCK_EDIT_TEAM_MSG, Mission_13_Name), SF.Get<MissionService>().FindById(GameDefine.MISSION_VER2_13));
        }
    }

	public void OnBlockTicketClick() {
        if (VersionControl.IsApplyPushMissionV2) {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MESSAGE_PUSH_MISSION, null, GameDefine.BLOCK_TICKET_TITLE, string.Format(GameDefine.BLOCK_EDIT_TEAM_MSG, Mission_13_Name), SF.Get<MissionService>().FindById(GameDefine.MISSION_VER2_13));
        }
    }
}
