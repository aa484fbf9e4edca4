/*
 * Binds one event-quest area entry to its Unity list cell. Assigning a controller through
 * DataInstance makes InitContent read its UserArea and MasterArea and set sprites, labels, lock
 * overlays and badges. Badge setters chained from IsShowBadgeGuerillaInTime fill BlinkList, the
 * top-left objects that OnUpdateBlinkStatus shows one at a time. The controller's CampaignName and
 * CampaignTime lists are rebuilt on each OnUpdateBlinkStatus call and feed the rotating top-right
 * header. Which view model is assigned decides click routing and how those header lists are built,
 * and images load asynchronously, keyed per Image so only the latest request is applied.
 */
using System;
using System.Collections.Generic;
using Foundation.Databinding;
using TMPro;
using UnityEngine.UI;
using UnityEngine;

public class EventQuestBindingItem:MonoBehaviour,IBinding
{
	/// <summary>
	/// Area view model. When set it receives clicks first; while it is null, InitContent and
	/// OnUpdateBlinkStatus strip the remaining-time entry from the header lists and may prepend a
	/// ticket or diamond title.
	/// </summary>
	public SceneAreaEventViewModel viewModel;
	public SceneMaterialQuestViewModel materialViewModel;
	/// <summary>
	/// When set, it receives the bound controller as curEventQuest on each assignment and makes the
	/// first header entry a ticket or diamond title.
	/// </summary>
	public SceneEventStageSelectionViewModel SpecViewModel;
	
	/// <summary>
	/// Controller currently bound, set only through DataInstance; it supplies the UserArea and
	/// holds the campaign lists this item rewrites.
	/// </summary>
	private EventQuestIconController iconController;

	public GameObject rewardGO;
	public GameObject btnDetailGO;
	
	public GameObject badgeGroupGO;
	public GameObject areaTypeGO;
	public GameObject areaAttributeGO;
	
	public GameObject newAreaSignalGO; //bulat orange NEW
	public GameObject clearAreaSignalGO; // Bintang hijau COMPLETE
	
	public GameObject badgeGO;
	public GameObject badgeMissionGO;
	
	public GameObject inTimeGO;
	public GameObject inTimeMultiGO;
	
	public GameObject newBadgeSignalInTimeGO; //bulat orange NEW
	public GameObject clearBadgeSignalInTimeGO; // Bintang hijau COMPLETE
	
	public GameObject newBadgeSignalMissionGO; //bulat orange NEW
	public GameObject clearBadgeSignalMissionGO; // Bintang hijau COMPLETE

	public GameObject headerTopRight;
	public GameObject headerTopRightMonsterInit;

	public GameObject inProgressGO;
	public GameObject missionBannerImage;
	public TextMeshProUGUI titleBanner;
	public GameObject lockArea;
	public GameObject blockAreaMonpass;
	public GameObject LimitRank;
    public GameObject RecommendChar;

    public TMPro.TextMeshProUGUI rewardMonsterTitle;
	public TMPro.TextMeshProUGUI timeRemainHeader;
	public TMPro.TextMeshProUGUI campaignNameHeader;
	public TMPro.TextMeshProUGUI timeRemainHeaderMonsterInit;
	public TMPro.TextMeshProUGUI campaignNameHeaderMonsterInit;
	public TMPro.TextMeshProUGUI areaNameTitle;
	public TMPro.TextMeshProUGUI BadgeMonsterInitText;
	public TMPro.TextMeshProUGUI LimitRankText;

	// EVENT AREA
	public Image backgroundImage;
	public Image areaAttributeImage;
	public Image dropMonsterAttributeImage;
	public Image imageBorderSpecial;
	public Image imageBorderSpecial2;
	public Image imageNameSpecial;
	public Image imageMonsterInit;
	public GameObject imageMonsterGO;
    
	// sprite nama atribut bulat
	public Sprite treeSprite;
	public Sprite fireSprite;
	public Sprite waterSprite;
	public Sprite lightSprite;
	public Sprite darkSprite;
	public Sprite noneSprite;
	public Sprite defaultBackground;
	public Sprite blankNoneImage;
	public Sprite bgBorderBlue;
	public Sprite bgBorderYellow;
	public Sprite bgNameBlue;
	public Sprite bgNameYellow;

	/// <summary>
	/// Latest image id requested for each Image. A load callback applies its sprite only while its
	/// id still matches, so an older load that finishes after a newer request is dropped.
	/// </summary>
	private readonly Dictionary<Image, string> loadingImageIds = new Dictionary<Image, string>();
	
	//	GetEasy Setting
	public Image BgBorder;
	public Image TextDifficult;
	public Image BadgeWarning;
	public List<Sprite> BgAreaSprites;
	public List<Sprite> TextDifficultSprites;
	public List<Sprite> BadgeWarningList;
	public Animator blinkAnimatorTR;
	public Animator blinkAnimatorTL;
	public RectTransform expandPanel;

    //	Recommend Area
    public bool IsAreaRecommend;
    public Image badge_Recommend;
    public List<Sprite> ImageSpritesRecommend = new List<Sprite>();
    /// <summary>
    /// _isBlinkTR is true when more than one header entry exists, and _isBlinkTL when BlinkList
    /// holds more than one object; both choose between SHOW/HIDE and IDLE triggers.
    /// </summary>
    private bool _isBlinkTR;
    private bool _isBlinkTL;
    private bool _isShowBorderDifficult;
    private bool _isShowWarningBadge;
	public GameObject BgTopRightMaterial;
	public GameObject bgBlack;
	public TextMeshProUGUI TextTopRightMaterial;
	
	/// <summary>
	/// Top-left objects shown one at a time. It is cleared in InitContent and filled by the badge
	/// setters and the recommend badge, and may hold the same object twice.
	/// </summary>
	private List<GameObject> BlinkList = new List<GameObject> ();
	
	private bool _isLockArea;
	private bool _isBlockAreaMonpass;
	
	//index blink
	private int TLIndex;
	private int TRIndex;

	/// <summary>
	/// Null clears only the controller's back-reference and leaves iconController in place. Any
	/// other value must be an EventQuestIconController, since the cast throws otherwise; it is
	/// linked back to this item, drives InitContent, and is then handed to SpecViewModel.
	/// </summary>
	public object DataInstance
	{
		get { return iconController; }

		set
		{
			if (value == null)
			{
				iconController.item = null;
				return;
			}

			iconController = (EventQuestIconController)value;

			iconController.item = this;

			InitContent();

			if (SpecViewModel != null)
			{
				SpecViewModel.curEventQuest = iconController;
			}
		}
	}
	
	#region Init

	private void InitContent()
	{
		// The panel is collapsed to zero height before the null check, so even an item with no
		// area starts collapsed until OnExpandItem grows it.
		expandPanel.sizeDelta = new Vector2 (expandPanel.sizeDelta.x, 0f);
		if (iconController == null || iconController.UserArea == null) {
			return;
		}

		// Per-binding state is reset because DataInstance may be set again on the same item, and
		// the badge setters below append to BlinkList and read these flags.
		TLIndex = 0;
		TRIndex = 0;
		_isShowBorderDifficult = false;
		_isShowWarningBadge = false;
		BlinkList.Clear ();
		setText (titleBanner, string.Empty);

		IsHasDropMonster = iconController.IsHasDropMonster;
		OnSetAttribute (areaAttributeImage, iconController.AttributeType);
		BackgroundImage = iconController.ImageId;

		// The lock overlay applies only when one of the version flags is on. Block and rank-limit
		// states are set only when the area is unlocked, so otherwise they keep what an earlier
		// binding left.
		bool isLockFeatureApplied = VersionControl.IsApplyLockFeature || VersionControl.IsApplyPushMissionV2;
		IsLockArea = isLockFeatureApplied && iconController.UserArea.IsLocked;

		if (!IsLockArea && iconController.UserArea.MasterArea != null) {
			IsBlockAreaMonpass = iconController.UserArea.MasterArea.IsLockMonpass;
		}
		if (!iconController.UserArea.IsLocked) {
			IsLimitArea = iconController.UserArea.IsLimitRank;
		}

		IsShowAreaIcon = iconController.IsShowAreaIcon;
		IsShowRecommendChar = iconController.IsShowRecommendChar;
		AreaName = iconController.AreaName;

		// Recommend cells always get the special styling, even when their area type is not
		// SPECIAL.
		IsSpecialEvent = IsAreaRecommend
			|| (iconController.UserArea.MasterArea != null && iconController.UserArea.MasterArea.AreaType == AreaTypeEnum.SPECIAL);

		var masterArea = iconController.UserArea.MasterArea;

		// Difficulty picks one index shared by the border and text sprite lists: EXCELLENT gives
		// 2, KINGBOSS 1, anything else 0, so both lists need three entries for EXCELLENT. A
		// nonzero index marks the difficulty text for blinking.
		if (BgAreaSprites.Count > 0) {
			int difficultIndex = 0;
			if (masterArea != null && masterArea.DifficultType == DifficultTypeEnum.EXCELLENT) {
				difficultIndex = 2;
			} else if (masterArea != null && masterArea.DifficultType == DifficultTypeEnum.KINGBOSS) {
				difficultIndex = 1;
			}
			BgBorder.sprite = BgAreaSprites [difficultIndex];
			TextDifficult.sprite = TextDifficultSprites [difficultIndex];
			_isShowBorderDifficult = difficultIndex > 0;
		}

		// The warning badge is considered only when no difficulty border is shown: DANGER gives 1,
		// EASY 2. Index 0 still assigns a sprite but leaves _isShowWarningBadge false, so the
		// badge does not join the rotation.
		if (BadgeWarningList.Count > 0) {
			int warningIndex = 0;
			if (!_isShowBorderDifficult && masterArea != null) {
				if (masterArea.BadgeType == BadgeTypeEnum.DANGER) {
					warningIndex = 1;
				} else if (masterArea.BadgeType == BadgeTypeEnum.EASY) {
					warningIndex = 2;
				}
			}
			BadgeWarning.sprite = BadgeWarningList [warningIndex];
			if (warningIndex > 0) {
				BadgeWarning.SetNativeSize ();
				_isShowWarningBadge = true;
			}
		}

		// This must run after both flags above are computed, because the badge setter chain reads
		// them to decide what to append to BlinkList.
		IsShowBadgeGuerillaInTime = iconController.IsShowBadgeGuerillaInTime;

		// The header lists are built here so _isBlinkTR can be computed below; OnUpdateBlinkStatus
		// rebuilds them on each call. Without an area view model, the first REMAIN_EVENT_TIME
		// entry is removed from both lists at the same index to keep them paired.
		iconController.CampaignName = iconController.UserArea.DescriptionCampaign;
		iconController.CampaignTime = iconController.UserArea.DescriptionTime;
		if (viewModel == null) {
			int remainIndex = -1;
			for (int i = 0; i < iconController.CampaignName.Count; i++) {
				if (iconController.CampaignName [i].Contains (GameDefine.REMAIN_EVENT_TIME)) {
					remainIndex = i;
					break;
				}
			}
			if (remainIndex >= 0) {
				iconController.CampaignName.RemoveAt (remainIndex);
				iconController.CampaignTime.RemoveAt (remainIndex);
			}
			// A diamond or ticket title is inserted at index 0 of both lists. In diamond mode, a
			// second remaining-time entry that has moved to index 1 is removed too. Example: [R1,
			// R2, A] becomes [R2, A] after the first removal, [title, R2, A] after the insert, and
			// finally [title, A].
			if (SpecViewModel != null) {
				string headTitle = SpecViewModel.IsDiamond ? GameDefine.USE_DIAMOND_TITLE : SpecViewModel.UserQuestTicket.Title;
				iconController.CampaignName.Insert (0, headTitle);
				iconController.CampaignTime.Insert (0, headTitle);
				if (SpecViewModel.IsDiamond && iconController.CampaignName.Count > 1 && iconController.CampaignName [1].Contains (GameDefine.REMAIN_EVENT_TIME)) {
					iconController.CampaignName.RemoveAt (1);
					iconController.CampaignTime.RemoveAt (1);
				}
			}
		}

		if (!IsLockArea && masterArea != null && masterArea.IsForMonpassUser) {
			iconController.CampaignName.Add (GameDefine.BLOCK_AREA_FOR_MONPASS_BADGE_TEXT);
			iconController.CampaignTime.Add (GameDefine.BLOCK_AREA_FOR_MONPASS_BADGE_TEXT);
		}

		// The recommend state from AreaService indexes ImageSpritesRecommend. An out-of-range
		// state leaves the badge sprite unchanged, and only states above 0 join the blink
		// rotation.
		if (IsAreaRecommend) {
			int recommendState = SF.Get<AreaService> ().AreaRecommendState;
			if (recommendState < ImageSpritesRecommend.Count) {
				badge_Recommend.sprite = ImageSpritesRecommend [recommendState];
				if (recommendState > 0) {
					BlinkList.Add (badge_Recommend.gameObject);
				}
			}
		}

		// Both flags are fixed here from the lists as built above; later rebuilds in
		// OnUpdateBlinkStatus do not update them.
		_isBlinkTR = iconController.CampaignTime.Count > 1;
		_isBlinkTL = BlinkList.Count > 1;
		OnUpdateBlinkStatus (0);

		// CheckTextMonsterInitArea returns true only with a non-null MasterArea, so masterArea is
		// not null when the second test reads it. That call also writes the badge text.
		bool isMonsterInitArea = CheckTextMonsterInitArea () && masterArea.AreaType == AreaTypeEnum.SPECIAL;
		IsShowBadgeMonsterInit = isMonsterInitArea;
		// This runs after OnUpdateBlinkStatus, so for the init-monster area it hides the headers,
		// clears the text that call just wrote, and overrides the IsShowBadgeMonsterInit value
		// that call set.
		if (isMonsterInitArea) {
			setActiveGO (headerTopRight, false);
			setActiveGO (headerTopRightMonsterInit, false);
			setText (timeRemainHeader, string.Empty);
			setText (timeRemainHeaderMonsterInit, string.Empty);
			setText (campaignNameHeader, string.Empty);
			setText (campaignNameHeaderMonsterInit, string.Empty);
			setActiveGO (newAreaSignalGO, false);
			setActiveGO (clearAreaSignalGO, false);
		}

		// A header that does not rotate is shown once with SHOW, provided its animator object is
		// active.
		if (!_isBlinkTR && blinkAnimatorTR != null && blinkAnimatorTR.gameObject.activeInHierarchy) {
			blinkAnimatorTR.SetTrigger ("SHOW");
		}
	}

	public void OnResetBlink()
	{
	}

	/// <summary>
	/// Writes the area's remaining-time string into both time labels, replacing whichever header
	/// entry is currently shown there.
	/// </summary>
	public void UpdateRemainTime()
	{
		if (timeRemainHeader != null && iconController != null ) {
			setText (timeRemainHeader, iconController.UserArea.RemainTimeForBinding);
			setText (timeRemainHeaderMonsterInit, iconController.UserArea.RemainTimeForBinding);
		}
	}
	/// <summary>
	/// Rotating animators get HIDE and static ones IDLE; unlike OnBlinkShow, this does not check
	/// whether the animator object is active.
	/// </summary>
	public void OnBlinkHide(){
		if (blinkAnimatorTR != null) {
			if (_isBlinkTR) {
				blinkAnimatorTR.SetTrigger ("HIDE");
			} else {
				blinkAnimatorTR.SetTrigger ("IDLE");
			}
		}
		if (blinkAnimatorTL != null) {
			if (_isBlinkTL) {
				blinkAnimatorTL.SetTrigger ("HIDE");
			} else {
				blinkAnimatorTL.SetTrigger ("IDLE");
			}
		}
	}
	/// <summary>
	/// Same choice as OnBlinkHide with SHOW, but animators under inactive objects are skipped.
	/// </summary>
	public void OnBlinkShow(){
		if (blinkAnimatorTL != null && blinkAnimatorTL.gameObject.activeInHierarchy) {
			if (_isBlinkTL) {
				blinkAnimatorTL.SetTrigger ("SHOW");
			} else {
				blinkAnimatorTL.SetTrigger ("IDLE");
			}
		} 
		if (blinkAnimatorTR != null && blinkAnimatorTR.gameObject.activeInHierarchy) {
			if(_isBlinkTR){
				blinkAnimatorTR.SetTrigger("SHOW");
			}else{
				blinkAnimatorTR.SetTrigger("IDLE");
			}
		} 

	}
	
	/// <summary>
	/// Advances both rotations one step and rebuilds the header lists. With several blink objects,
	/// all are hidden and one is shown: with exactly two outside the stage selection scene the
	/// caller's index is used, otherwise TLIndex advances. Example with three objects and TLIndex
	/// 2: object 2 shows, TLIndex becomes 3 and wraps to 0.
	/// </summary>
	public void OnUpdateBlinkStatus(int _index = 0)
	{ 
		
		if (BlinkList != null && (_isBlinkTL || BlinkList.Count == 1)) {
			if (BlinkList.Count > 1) {
				// blink item top left
				foreach (GameObject go in BlinkList) {
					setActiveGO (go, false);
				}
				if(BlinkList.Count == 2 && SceneManager.Instance.CurrentState.ContextEnum != ContextEnum.SCENE_EVENT_STAGE_SELECTION){
					TLIndex = _index;
					setActiveGO (BlinkList [_index], true);
				}else{				
					setActiveGO (BlinkList [TLIndex++], true);
				}
				//		reset index k 0
		
				if (TLIndex > BlinkList.Count - 1) {
					TLIndex = 0;
				}
			}else if(BlinkList.Count == 1){
				setActiveGO (BlinkList [0], true);
			}
		}



		// The header lists are rebuilt on every call. Here the ticket title is formatted with
		// TICKET_EVENT_NAME, whereas InitContent inserts the raw title.
		iconController.CampaignName = iconController.UserArea.DescriptionCampaign;
		iconController.CampaignTime = iconController.UserArea.DescriptionTime;
		if(viewModel == null) {			
			int removeRemainIndex = -1;
			for(int i = 0; i < iconController.CampaignName.Count; i++) {
				if(iconController.CampaignName[i].Contains(GameDefine.REMAIN_EVENT_TIME)) {
					removeRemainIndex = i;
					break;
				}
			}
			if(removeRemainIndex >= 0) {
				iconController.CampaignName.RemoveAt(removeRemainIndex);
				iconController.CampaignTime.RemoveAt(removeRemainIndex);
			}
			if(SpecViewModel != null) {
				if(!SpecViewModel.IsDiamond) {
					iconController.CampaignName.Insert(0, string.Format(GameDefine.TICKET_EVENT_NAME, SpecViewModel.UserQuestTicket.Title));
					iconController.CampaignTime.Insert(0, string.Format(GameDefine.TICKET_EVENT_NAME, SpecViewModel.UserQuestTicket.Title));
				}
				else
				{
					iconController.CampaignName.Insert(0, GameDefine.USE_DIAMOND_TITLE);
					iconController.CampaignTime.Insert(0, GameDefine.USE_DIAMOND_TITLE);
					if(iconController.CampaignName.Count > 1 && iconController.CampaignName[1].Contains(GameDefine.REMAIN_EVENT_TIME)) {
						iconController.CampaignName.RemoveAt(1);
						iconController.CampaignTime.RemoveAt(1);
					}
				}
			}
			
		}
		// For unlocked monpass areas with a limited reset type, a play-count line is appended,
		// followed by the monpass badge text. Both go in as equal name/time pairs, which
		// OnCheckSetText shows centered. Example: DAILY with 2 of 5 plays formats PLAY_TIME_DAILY
		// with 2 and 5.
		if(!IsLockArea && iconController.UserArea.MasterArea != null && iconController.UserArea.MasterArea.IsForMonpassUser) {
			if(iconController.UserArea.MasterArea.ResetType != LimitBuyTypeEnum.INFINITY) {
				int playtime = iconController.UserArea.CurrentPlayTime;
				int total = iconController.UserArea.MasterArea.LimitPlayTimes;
				string str = string.Empty;
				if(iconController.UserArea.MasterArea.ResetType == LimitBuyTypeEnum.DAILY)
					str = string.Format(GameDefine.PLAY_TIME_DAILY, playtime, total);
				else if(iconController.UserArea.MasterArea.ResetType == LimitBuyTypeEnum.WEEKLY)
					str = string.Format(GameDefine.PLAY_TIME_WEEKLY, playtime, total);
				else if(iconController.UserArea.MasterArea.ResetType == LimitBuyTypeEnum.MONTHLY)
					str = string.Format(GameDefine.PLAY_TIME_MONTHLY, playtime, total);
				else
					str = string.Format(GameDefine.PLAY_TIME_NO_RESET, playtime, total);
					
				iconController.CampaignName.Add(str);
				iconController.CampaignTime.Add(str);
			}
			
			iconController.CampaignName.Add(GameDefine.BLOCK_AREA_FOR_MONPASS_BADGE_TEXT);
			iconController.CampaignTime.Add(GameDefine.BLOCK_AREA_FOR_MONPASS_BADGE_TEXT);
		}
		
		
		// The index wraps before it is read. With three entries, calls show 0, 1 and 2, then
		// TRIndex 3 is reset to 0; this also covers the lists shrinking between calls.
		if (TRIndex > iconController.CampaignTime.Count - 1) {
			TRIndex = 0;
		}
		
		if (iconController.CampaignTime != null) {
			// With several entries, the current one is shown and the index advances. The
			// init-monster header turns on only for the area id AreaService reports as the init
			// special area, and the init badge is hidden whenever any entry exists.
			if (iconController.CampaignTime.Count > 1) {
				OnCheckSetText (TRIndex);
				TRIndex++;
				setActiveGO (headerTopRight, true);
				string areaId = SF.Get<AreaService> ().GetInitSpecialArea ();
				if (iconController.UserArea != null && iconController.UserArea.Id.Equals (areaId)) {
					setActiveGO (headerTopRightMonsterInit, true);
				}
				IsShowBadgeMonsterInit = false;
			} else if (iconController.CampaignTime.Count == 1) {
				OnCheckSetText (0);
				setActiveGO (headerTopRight, true);
				string areaId = SF.Get<AreaService> ().GetInitSpecialArea ();
				if (iconController.UserArea != null && iconController.UserArea.Id.Equals (areaId)) {
					setActiveGO (headerTopRightMonsterInit, true);
				}
				IsShowBadgeMonsterInit = false;
			} else {
				// With no entries, both headers are hidden and all four header labels cleared.
				setActiveGO (headerTopRight, false);
				setActiveGO (headerTopRightMonsterInit, false);
				setText (timeRemainHeader, string.Empty);
				setText (campaignNameHeader, string.Empty);
				setText (timeRemainHeaderMonsterInit, string.Empty);
				setText (campaignNameHeaderMonsterInit, string.Empty);
			}
		} else {
			setActiveGO (headerTopRight, false);
			setActiveGO (headerTopRightMonsterInit, false);
			setText (timeRemainHeader, string.Empty);
			setText (campaignNameHeader, string.Empty);
			setText (timeRemainHeaderMonsterInit, string.Empty);
			setText (campaignNameHeaderMonsterInit, string.Empty);
		}
		// Material screen only. A dark overlay covers inactive areas. For limited areas the play
		// count goes into a separate top-right badge that replaces the header, unless a monpass
		// area is already showing the header.
		if(materialViewModel != null)
		{
			setActiveGO(bgBlack, !iconController.UserArea.IsActived);
			if(iconController.UserArea.MasterArea.ResetType != LimitBuyTypeEnum.INFINITY)
			{
				if(iconController.UserArea.MasterArea.IsForMonpassUser && headerTopRight.activeSelf)
				{
					setActiveGO(BgTopRightMaterial, false);
				}
				else
				{
					setActiveGO(BgTopRightMaterial, true);
					setActiveGO(headerTopRight, false);
					
					int playtime = iconController.UserArea.CurrentPlayTime;
					int total = iconController.UserArea.MasterArea.LimitPlayTimes;
					if(iconController.UserArea.MasterArea.ResetType == LimitBuyTypeEnum.DAILY)
						setText (TextTopRightMaterial, string.Format(GameDefine.PLAY_TIME_DAILY, playtime, total));
					else if(iconController.UserArea.MasterArea.ResetType == LimitBuyTypeEnum.WEEKLY)
						setText (TextTopRightMaterial, string.Format(GameDefine.PLAY_TIME_WEEKLY, playtime, total));
					else if(iconController.UserArea.MasterArea.ResetType == LimitBuyTypeEnum.MONTHLY)
						setText (TextTopRightMaterial, string.Format(GameDefine.PLAY_TIME_MONTHLY, playtime, total));
					else
						setText (TextTopRightMaterial, string.Format(GameDefine.PLAY_TIME_NO_RESET, playtime, total));
				}
			}
			else
			{
				setActiveGO(BgTopRightMaterial, false);
			}
		}
	}

	
	/// <summary>
	/// Under a selection view model, index 0 is the inserted ticket or diamond title, shown
	/// centered in yellow with no time line. Other entries whose time equals the name are
	/// single-line notices shown centered; otherwise name and time fill their own labels. Each
	/// label is written to both the normal and the init-monster header.
	/// </summary>
	private void OnCheckSetText(int index){
		if(SpecViewModel != null && index == 0){			
			setText (timeRemainHeader, string.Empty);
			setText (campaignNameHeader, iconController.CampaignName[index], GameDefine.CENTER_FORMAT_YELLOW);
			
			setText (timeRemainHeaderMonsterInit, string.Empty);
			setText (campaignNameHeaderMonsterInit, iconController.CampaignName[index], GameDefine.CENTER_FORMAT_YELLOW);
		}else{
			if (iconController.CampaignTime [index] == iconController.CampaignName [index]) {
				setText (timeRemainHeader, string.Empty);
				setText (campaignNameHeader, iconController.CampaignName [index], GameDefine.CENTER_FORMAT);				
				setText (timeRemainHeaderMonsterInit, string.Empty);
				setText (campaignNameHeaderMonsterInit, iconController.CampaignName [index], GameDefine.CENTER_FORMAT);
			} else {
				setText (timeRemainHeader, iconController.CampaignTime [index]);
				setText (campaignNameHeader, iconController.CampaignName [index]);
				
				setText (timeRemainHeaderMonsterInit, iconController.CampaignTime [index]);
				setText (campaignNameHeaderMonsterInit, iconController.CampaignName [index]);
			}
		}
	}

	public string AreaName {
		set { setText(areaNameTitle, value); }
	}

	/// <summary>
	/// Entry point of the badge chain. True hands over to IsShowBadgeGuerilla. False adds
	/// difficulty or warning objects to BlinkList, plus the signal group while the area is not
	/// VIEWED; the Contains check stops that group from being added twice when both flags are set.
	/// </summary>
	public bool IsShowBadgeGuerillaInTime {
		set {
			setActiveGO (badgeGroupGO, true);
			setActiveGO (areaTypeGO, !value); //disable logo kotak atribut di header kiri
			
			setActiveGO (badgeGO, false);
			setActiveGO (badgeMissionGO, false);
			if (value) {
				IsShowBadgeGuerilla = iconController.IsShowBadgeGuerilla;
			} else {
				if(_isShowBorderDifficult) 
				{
					BlinkList.Add (TextDifficult.gameObject);
					if(iconController.UserArea.StatusType != QuestStatusTypeEnum.VIEWED)
					{
						BlinkList.Add (clearAreaSignalGO.transform.parent.gameObject);
					}
				}
			
				if(_isShowWarningBadge)
				{
					BlinkList.Add (BadgeWarning.gameObject);
					if(iconController.UserArea.StatusType != QuestStatusTypeEnum.VIEWED && !BlinkList.Contains(clearAreaSignalGO.transform.parent.gameObject))
					{
						BlinkList.Add (clearAreaSignalGO.transform.parent.gameObject);
					}
				}
				OnCheckClearStatus (clearAreaSignalGO, newAreaSignalGO);
			}
		}
	}
	
	/// <summary>
	/// The mission badge replaces the plain badge. Difficulty, warning, title banner, progress and
	/// signal group join the rotation in that order, and false falls through to IsShowOnTimeOnly.
	/// </summary>
	public bool IsShowBadgeGuerilla {
		set {
			setActiveGO (badgeMissionGO, value);
			setActiveGO (badgeGO, !value);
			if (value) {
				if(_isShowBorderDifficult) 
				{
					BlinkList.Add (TextDifficult.gameObject);			
				}
				if(_isShowWarningBadge)
				{
					BlinkList.Add (BadgeWarning.gameObject);
				}
				BlinkList.Add (titleBanner.gameObject);
				BlinkList.Add (inProgressGO);
				BlinkList.Add (clearBadgeSignalMissionGO.transform.parent.gameObject);
				setText (titleBanner, iconController.BadgeMissionGuerilla);
				OnCheckClearStatus (clearBadgeSignalMissionGO, newBadgeSignalMissionGO);
			} else {
				IsShowOnTimeOnly = iconController.IsShowInTimeOnly;
			}
		}
	}
	
	/// <summary>
	/// False shows the multi in-time layout and rotates the mission banner and its signal group.
	/// True adds inTimeGO, and if it is the only object it is added twice, so the count reaches 2
	/// and InitContent marks the top-left as blinking.
	/// </summary>
	public bool IsShowOnTimeOnly {
		set {
			setActiveGO (inTimeGO, value);
			setActiveGO (inTimeMultiGO, !value);
			if (!value) {
				if(_isShowBorderDifficult) 
				{
					BlinkList.Add (TextDifficult.gameObject);			
				}
				if(_isShowWarningBadge)
				{
					BlinkList.Add (BadgeWarning.gameObject);			
				}
				BlinkList.Add (missionBannerImage);
				BlinkList.Add (clearBadgeSignalInTimeGO.transform.parent.gameObject);
				OnCheckClearStatus (clearBadgeSignalInTimeGO, newBadgeSignalInTimeGO);
			} else {
				if(_isShowBorderDifficult) 
				{
					BlinkList.Add (TextDifficult.gameObject);			
				}
				if(_isShowWarningBadge)
				{
					BlinkList.Add (BadgeWarning.gameObject);
				}
				BlinkList.Add (inTimeGO);
				if(BlinkList.Count == 1){
					BlinkList.Add (inTimeGO);
				}
			}
		}
	}

	public bool IsShowAreaIcon {
		set { setActiveGO (areaAttributeGO, value); }
	}

	/// <summary>
	/// NEW shows only the new marker, COMPLETED only the clear marker, and any other status hides
	/// both.
	/// </summary>
	private void OnCheckClearStatus (GameObject clearGo, GameObject newGo)
	{
		switch (iconController.QuestStatus) {
		case QuestStatusTypeEnum.NEW:
			setActiveGO (newGo, true);
			setActiveGO (clearGo, false);
			break;
		case QuestStatusTypeEnum.COMPLETED:
			setActiveGO (newGo, false);
			setActiveGO (clearGo, true);
			break;
		default:
			setActiveGO (newGo, false);
			setActiveGO (clearGo, false);
			
			break;
		}
		
		
	}

	/// <summary>
	/// False hides the reward and detail button. True also reads DropMonster, so a controller
	/// reporting a drop must supply one.
	/// </summary>
	public bool IsHasDropMonster {
		set {

			setActiveGO (rewardGO, value);
			setActiveGO (btnDetailGO, value);
			if(value)
			{
				setText (rewardMonsterTitle, iconController.DropMonsterTitle);			
				OnSetAttribute (dropMonsterAttributeImage, iconController.DropMonster.AttributeType);
			}
		}
	}
	
	public bool IsShowRecommendChar {
		set { setActiveGO (RecommendChar, value); }
	}

	/// <summary>
	/// The stored value is what InitContent and OnUpdateBlinkStatus test; the overlay is toggled
	/// only if it is assigned.
	/// </summary>
	public bool IsLockArea {
		get {
			return _isLockArea;
		}
		set {
			_isLockArea = value;
			if (lockArea != null) {
				
				setActiveGO (lockArea, value);
			}
		}
	}
	
	public bool IsBlockAreaMonpass {
		get 
		{
			return _isBlockAreaMonpass;
		}
		set {
			_isBlockAreaMonpass = value;
			if (blockAreaMonpass != null) {
				
				setActiveGO (blockAreaMonpass, value);
			}
		}
	}
	
	/// <summary>
	/// The rank text is filled only when the limit is shown and both objects are assigned.
	/// </summary>
	public bool IsLimitArea {
		set { 
			if (LimitRank != null) {
				setActiveGO (LimitRank, value);
				if (LimitRankText != null && value) {
					LimitRankText.text = string.Format (GameDefine.LIMIT_RANK_TEXT, iconController.UserArea.LimitRankInStage);
				}
			}
			}
	}

	/// <summary>
	/// Tolerates null, and calls SetActive only when the state actually changes.
	/// </summary>
	private void setActiveGO (GameObject go, bool isActive)
	{
		if (go != null && go.activeSelf != isActive)
			go.SetActive (isActive);
	}

	/// <summary>
	/// The area view model takes precedence over the material one; with neither set, the click does
	/// nothing.
	/// </summary>
	public void OnClickArea ()
	{
		if (viewModel != null) {
			viewModel.OnThisAreaClick (iconController.UserArea);
		} else if (materialViewModel != null) {
			materialViewModel.OnThisAreaClick (iconController.UserArea);
		}
	}

	public void OnClickDetail ()
	{
		if (viewModel != null) {
			viewModel.OnShowAreaDetails (iconController.UserArea);
		} else if (materialViewModel != null) {
			materialViewModel.OnShowAreaDetails (iconController.UserArea);
		}

	}
	public void OnShowRecommendCharClick ()
	{
		if (viewModel != null) {
			viewModel.OnRecommendCharClick(iconController.UserArea);
		} else if (materialViewModel != null) {
			materialViewModel.OnRecommendCharClick(iconController.UserArea);
		}
	}
	
	/// <summary>
	/// Tweens the panel height from 0 to 650, minus viewModel.tempHeightRecommend when a recommend
	/// area is shown and this cell is not it; with 150 the target would be 500. The update callback
	/// checks expandPanel before each write.
	/// </summary>
	public void OnExpandItem (float time, LeanTweenType easeType = LeanTweenType.easeOutCubic)
	{

		float tempSizeDeltaY = 650f;
		if (!IsAreaRecommend && (viewModel != null && viewModel.IsShowRecommendArea)) {
			// jika konten bukan milik recomend dan recommend di tampilkan lakukan hal berikut

			tempSizeDeltaY -= viewModel.tempHeightRecommend;
		}
		LeanTween.value (expandPanel.gameObject, 0, tempSizeDeltaY, time)
			.setEase (easeType)
			.setOnUpdate (
			(float newVal) => {
				if (expandPanel != null)
					expandPanel.sizeDelta = new Vector2 (expandPanel.sizeDelta.x, newVal);
				
			}
		);
	}

	/// <summary>
	/// Mirror of OnExpandItem: it tweens from the same computed height back to 0.
	/// </summary>
	public void OnCollapseItem (float time, LeanTweenType easeType = LeanTweenType.easeOutCubic)
	{

		float tempSizeDeltaY = 650f;
		if (!IsAreaRecommend && (viewModel != null && viewModel.IsShowRecommendArea)) {
			// jika konten bukan milik recomend dan recommend di tampilkan lakukan hal berikut

			tempSizeDeltaY -= viewModel.tempHeightRecommend;
		}
		LeanTween.value (expandPanel.gameObject, tempSizeDeltaY, 0, time)
			.setEase (easeType)
			.setOnUpdate (
			(float newVal) => {
				if (expandPanel != null)
					expandPanel.sizeDelta = new Vector2 (expandPanel.sizeDelta.x, newVal);
				
			}
		);
	}

	/// <summary>
	/// Maps an attribute to its sprite; any value not listed uses noneSprite.
	/// </summary>
	public void OnSetAttribute (Image image, AttributeTypeEnum att)
	{
		switch (att) {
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
			image.sprite = noneSprite;
			break;
		}
	}

	/// <summary>
	/// Does nothing if either the image or the default sprite is unassigned. A null or empty id
	/// cancels any pending load and shows the default background.
	/// </summary>
	public string BackgroundImage {
		set {
            if (backgroundImage == null || defaultBackground == null) {
                return;
            }
            if (string.IsNullOrEmpty(value)) {
                loadingImageIds.Remove(backgroundImage);
                backgroundImage.sprite = defaultBackground;
            }
			else{            	
				LoadImage (backgroundImage, value);
			}			
		}
	}


	/// <summary>
	/// True tints the frames and name yellow and may show the init monster art. False hides that
	/// art, blanks it, and restores blue frames when all three images exist.
	/// </summary>
	public bool IsSpecialEvent {
		set {
			if(value){
				CheckShowImageMonsterSpecial();
				imageBorderSpecial.sprite = bgBorderYellow;
				imageBorderSpecial2.sprite = bgBorderYellow;
				imageNameSpecial.sprite = bgNameYellow;
				imageNameSpecial.color = new Color (1f, 0.73f, 0f);
			}else{
				if(imageMonsterGO != null){
					setActiveGO(imageMonsterGO, false);
				}
				MonsterInitImage = string.Empty;
				
				if(imageBorderSpecial != null && imageBorderSpecial2 != null && imageNameSpecial != null){
					imageBorderSpecial.sprite = bgBorderBlue;
					imageBorderSpecial2.sprite = bgBorderBlue;
					imageNameSpecial.sprite = bgNameBlue;
					imageNameSpecial.color = Color.white;
				} 				
			}

		}
	}

	//cek aktiv atau tidak background event
	private bool IsShowBadgeMonsterInit {
		// The badge shows only for a SPECIAL area with StartDate at or below 0 whose init-monster
		// title resolves; CheckTextMonsterInitArea also refreshes the badge text.
		set {
			if(value){
				if(BadgeMonsterInitText != null){
					if (iconController.UserArea != null && iconController.UserArea.MasterArea.AreaType == AreaTypeEnum.SPECIAL && iconController.UserArea.StartDate <= 0 && CheckTextMonsterInitArea()) {
						BadgeMonsterInitText.gameObject.SetActive (true);
					} else {
						BadgeMonsterInitText.gameObject.SetActive (false);
					}
				}
			}else {
				if(BadgeMonsterInitText != null){
					BadgeMonsterInitText.gameObject.SetActive (false);
				}
			}
		}
	}
	
	/// <summary>
	/// Returns true only for the area id AreaService returns, of type SPECIAL, when the user's init
	/// monster matches an InitMonsterResource entry with a non-empty title and the badge label
	/// exists. A matching entry without a title keeps the scan going.
	/// </summary>
	private bool CheckTextMonsterInitArea(){
		string areaId = SF.Get<AreaService>().GetInitSpecialArea();
		if(iconController.UserArea != null && iconController.UserArea.MasterArea != null && iconController.UserArea.MasterArea.AreaType == AreaTypeEnum.SPECIAL && iconController.UserArea.Id.Equals(areaId)){
			
			AppData.UserMonster userInitMonster = SF.Get<UserInfoService>().FindOne().InitUserMonster;
			if(userInitMonster != null) {
				List<CommonObj.InitMonsterResource> initMonsterResource = SF.Get<MasterAppSettingService> ().GetConfig<AppData.CommonResource> ().InitMonsterResourceList;
				
				for(int k=0;k<initMonsterResource.Count;k++) {
					if(initMonsterResource[k].MonsterId.Equals(userInitMonster.MonsterId)){ 
						if(BadgeMonsterInitText != null && !string.IsNullOrEmpty(initMonsterResource[k].Title)){
							BadgeMonsterInitText.text = string.Format (GameDefine.AREA_EVENT_SPECIAL_NAME, initMonsterResource [k].Title);
							return true;
						}
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Same lookup without the type or title test. A match shows the monster image from the
	/// resource's ImageId and hides the multi in-time and area-type objects; any other outcome
	/// hides the image and blanks it.
	/// </summary>
	private void CheckShowImageMonsterSpecial(){
		string areaId = SF.Get<AreaService>().GetInitSpecialArea();
		if(iconController.UserArea != null && iconController.UserArea.Id.Equals(areaId)){
			
			AppData.UserMonster userInitMonster = SF.Get<UserInfoService>().FindOne().InitUserMonster;
			if(userInitMonster != null) {
				List<CommonObj.InitMonsterResource> initMonsterResource = SF.Get<MasterAppSettingService> ().GetConfig<AppData.CommonResource> ().InitMonsterResourceList;
				
				for(int k=0;k<initMonsterResource.Count;k++) {
					if(initMonsterResource[k].MonsterId.Equals(userInitMonster.MonsterId)){ 
						if(imageMonsterGO != null){
							setActiveGO(imageMonsterGO, true);
						}
						MonsterInitImage = initMonsterResource[k].ImageId;
						setActiveGO(inTimeMultiGO,false);
						
						setActiveGO(areaTypeGO,false);
						
						return;
					}
				}
			}
		}		
		if(imageMonsterGO != null){
			setActiveGO(imageMonsterGO, false);
		}

		MonsterInitImage = string.Empty;
	}
	
	/// <summary>
	/// Works like BackgroundImage: an empty id cancels pending loads and shows blankNoneImage.
	/// </summary>
	public string MonsterInitImage {
		set {
            if (imageMonsterInit == null || blankNoneImage == null) {
                return;
            }
			if(string.IsNullOrEmpty(value))
			{
				loadingImageIds.Remove(imageMonsterInit);
				imageMonsterInit.sprite = blankNoneImage;
			}
			else
			{
				LoadImage (imageMonsterInit, value);
			}
		}
	}
	
	/// <summary>
	/// Hides the image by zeroing its alpha and records imageId as the latest request. The loaded
	/// sprite is applied only if no newer request or cancel has happened for that Image since.
	/// </summary>
	private void LoadImage(Image img, string imageId) {		
		
		Color tempColor = img.color;
		tempColor.a = 0f;
		img.color = tempColor;
		loadingImageIds[img] = imageId;
		TextureManager.Instance.LoadResourceToSprite (imageId, (Sprite sprite)=>{
			string currentId;
			if (loadingImageIds.TryGetValue(img, out currentId) && currentId == imageId) {
				OnSpriteLoaded(img, sprite);
			}
		});
	}
	
	/// <summary>
	/// Fades alpha back to 1 over TRANSITION_TIME; a null sprite leaves the image transparent.
	/// </summary>
	public void OnSpriteLoaded(Image img ,Sprite sprite)
	{
		if(img != null && sprite != null){
			img.sprite = sprite;
			LeanTween.alpha(img.GetComponent<RectTransform>(), 1f , GameDefine.TRANSITION_TIME);
		}
	}
	
	/// <summary>
	/// The content is placed into the format string, so callers pass formats such as CENTER_FORMAT
	/// for styled text.
	/// </summary>
	private void setText (TextMeshProUGUI text, string content, string format = "{0}") {
		if(text != null){
			text.text = string.Format (format, content);
		}
	}
	
	private void setText (TextMeshProUGUI text, int number, string format = "{0}") {
		if(text != null){
			text.text = string.Format (format, number);
		}
	}
	
	/// <summary>
	/// Drops the references to the serialized images and sprites.
	/// </summary>
	public void OnDestroy()
	{
		backgroundImage = null;
		areaAttributeImage = null;
		dropMonsterAttributeImage = null;
		imageMonsterInit = null;
		imageNameSpecial = null;
		imageBorderSpecial = null;
		imageBorderSpecial2 = null;
		
		treeSprite = null;
		fireSprite = null;
		waterSprite = null;
		darkSprite = null;
		lightSprite = null;
		noneSprite = null;
		defaultBackground = null;
		blankNoneImage = null;
		bgBorderBlue = null;
		bgBorderYellow = null;
		bgNameBlue = null;
		bgNameYellow = null;
	}
	#endregion
}
