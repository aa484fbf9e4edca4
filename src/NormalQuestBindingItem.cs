/*
 * Renders one list entry, an area or a quest ticket, from the NormalQuestIconController given to
 * DataInstance. Binding links controller and item both ways and runs InitContent. InitContent
 * pushes the controller's values through write-only properties that switch GameObjects, texts and
 * sprites. Later blink calls, forwarded by the controller, each advance the rotating banner
 * (BlinkList) and the top-right campaign header by one step. Background images load
 * asynchronously, and loadingImageIds keeps only the latest request per Image so that late results
 * are dropped. Clicks pass the area or ticket to UnityEvents or open dialogs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Databinding.Model;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class NormalQuestBindingItem : MonoBehaviour, IBinding
{
	/// <summary>
	/// Bound controller, null until DataInstance is first set. Most members read it without a
	/// check, so they must only run after binding.
	/// </summary>
	private NormalQuestIconController iconController;

	/// <summary>
	/// Banner objects shown one at a time by OnUpdateBlinkStatus when TL blinking is on; a single
	/// entry is just shown.
	/// </summary>
	public List<GameObject> BlinkList = new List<GameObject>();
	public GameObject rewardGO;
	public GameObject btnDetailGO;
	public GameObject badgeGroupGO;
	public GameObject areaTypeGO;
	public GameObject areaAttributeGO;
	public GameObject normalTicket;
	public GameObject ticketHistoryGO;
	public GameObject btnIntroduceRewardGO;
	public GameObject bannerImageIntroduceGO;
	public GameObject newAreaSignalGO;
	public GameObject clearAreaSignalGO;
	public GameObject LockArea;
	public GameObject LockAreaInactive;
	public GameObject AnimDetailBtn;
	public GameObject newBadgeSignalGO;
	public GameObject clearBadgeSignalGO;
	public TMPro.TextMeshProUGUI titleBanner;
	public TMPro.TextMeshProUGUI titleTicket;
	public TMPro.TextMeshProUGUI nearestExpireTime;
	public TMPro.TextMeshProUGUI btnRewardName;
	public GameObject headerTopRight;
	public TMPro.TextMeshProUGUI rewardMonsterTitle;
	public TMPro.TextMeshProUGUI timeRemainHeader;
	public TMPro.TextMeshProUGUI campaignNameHeader;
	public TMPro.TextMeshProUGUI areaNameTitle;

	public Image backgroundImage;
	public Image areaAttributeImage;
	public Image dropMonsterAttributeImage;
	public Image imageIntroduceBanner;

	public Sprite treeSprite;
	public Sprite fireSprite;
	public Sprite waterSprite;
	public Sprite lightSprite;
	public Sprite darkSprite;
	public Sprite noneSprite;
	public Sprite defaultBackground;

	public Animator blinkAnimatorTR;
	public Animator blinkAnimatorTL;

	public RectTransform expandPanel;

	/// <summary>
	/// Inspector flag for ticket layout: drop monster hidden, expiry date and ticket history shown,
	/// ticket badge used instead of mission badge, and TL blinking forced on.
	/// </summary>
	public bool isTicket = false;

	/// <summary>
	/// Latest requested image id per Image. A load callback applies its sprite only if its id is
	/// still the entry here. If a reused item is rebound, or an empty id removes the entry, before
	/// an older load finishes, that older sprite is discarded.
	/// </summary>
	private readonly Dictionary<Image, string> loadingImageIds = new Dictionary<Image, string>();

	/// <summary>
	/// Carries the clicked UserArea; used by both the area click and the detail click.
	/// </summary>
	[Serializable]
	public class OnClickItem : UnityEvent<AppData.UserArea>
	{
	}
	[SerializeField]
	public OnClickItem onClickItem;

	[SerializeField]
	public OnClickItem onClickItemDetail;

	/// <summary>
	/// Carries the clicked ticket for entries that have no area.
	/// </summary>
	[Serializable]
	public class OnClickUserQuest : UnityEvent<AppData.UserQuestTicket>
	{
	}

	[SerializeField]
	public OnClickUserQuest onClickUserTicket;

	/// <summary>
	/// Setting a controller casts it (any other type throws InvalidCastException), links both
	/// directions and rebuilds the view. Setting null needs a controller bound earlier.
	/// </summary>
	public object DataInstance
	{
		get { return iconController; }
		set
		{
			// Unbinding only clears the controller's back-reference, so its forwarding calls
			// become no-ops; iconController itself stays assigned.
			if (value == null)
			{
				iconController.item = null;
				return;
			}
			iconController = (NormalQuestIconController)value;
			iconController.item = this;
			InitContent();
		}
	}

	/// <summary>
	/// Order matters, because later setters override earlier ones on shared objects. Example:
	/// IsHasDropMonster turns rewardGO and btnDetailGO on, IsShowBtnIntroduce then turns
	/// btnDetailGO off for normal areas, and IsShowTicketHistory turns both off for tickets.
	/// </summary>
	private void InitContent()
	{
		// The panel is collapsed before the null check, so even an unbound item starts at height
		// 0.
		expandPanel.sizeDelta = new Vector2(expandPanel.sizeDelta.x, 0.0f);
		if (iconController == null)
		{
			return;
		}
		// A reused item starts again at the first banner and the first campaign entry.
		TLIndex = 0;
		TRIndex = 0;

		setText(titleBanner, string.Empty);
		IsHasDropMonster = iconController.IsHasDropMonster;
		OnSetAttribute(areaAttributeImage, iconController.AttributeType);
		BackgroundImage = iconController.ImageId;

		// Ghi chu: hien khu vuc bi khoa
		if (iconController.UserArea != null)
		{
			// The lock overlay needs both the VersionControl lock feature and a locked area;
			// entries without an area never show it.
			if (!VersionControl.IsApplyLockFeature)
			{
				IsShowLockArea = false;
			}
			else
			{
				IsShowLockArea = iconController.UserArea.IsLocked;
			}
		}
		else
		{
			IsShowLockArea = false;
		}

		// ghi chu: an hien treo thuong
		if (!isTicket && iconController.UserArea != null && iconController.UserArea.MasterArea.AreaType == AreaTypeEnum.NORMAL)
		{
			// Only non-ticket NORMAL areas get the inactive overlay and the introduce
			// button/banner; IsShowBtnIntroduce relies on this guard for its non-null MasterArea.
			IsAreaNotRelease = !iconController.IsActiveArea;
			IsShowBtnIntroduce = iconController.IsShowIntroduce;
			ImageIntroduceBanner = iconController.ImageIntroduceBanner;
		}

		if (isTicket)
		{
			IsHasDropMonster = false;
			// Cleared first because GetNearestTicketTime writes nothing when no ticket is found.
			nearestExpireTime.text = string.Empty;
			if (iconController.UserQuestTicket != null)
			{
				// A ticket entry passes its own ticket. An area shown in ticket mode passes the
				// area, and the helpers resolve its ticket through TicketService.
				GetNearestTicketTime(null, iconController.UserQuestTicket);
				IsShowTicketHistory = IsHaveExpireTicket(null, iconController.UserQuestTicket);
			}
			else
			{
				GetNearestTicketTime(iconController.UserArea);
				IsShowTicketHistory = IsHaveExpireTicket(iconController.UserArea, null);
			}
		}
		if (!isTicket)
		{
			IsShowBadgeMission = iconController.IsShowBadgeMission;
		}
		else
		{
			IsShowBadgeTicket = iconController.IsShowBadgeTicket;
		}
		IsShowAreaIcon = iconController.IsShowAreaIcon;
		// A pure ticket entry hides the area type and reward, forces the ALMIGHTY icon and shows
		// it whatever the controller's IsShowAreaIcon says.
		if (isTicket && iconController.UserArea == null)
		{
			areaTypeGO.SetActive(false);
			rewardGO.SetActive(false);
			OnSetAttribute(areaAttributeImage, AttributeTypeEnum.ALMIGHTY);
			IsShowAreaIcon = true;
		}
		// ghi chu: trang thai mo khoa khu vuc tiep theo
		if (iconController.UserArea != null)
		{
			if (iconController.UserArea.MasterArea != null)
			{
				// The badge-or-signal choice below reads badgeGroupGO.activeSelf, which
				// IsShowBadgeMission or IsShowBadgeTicket set above, so this block must stay after
				// them.
				if (iconController.UserArea.MasterArea.AreaType == AreaTypeEnum.NORMAL)
				{
					// neu la mission thi xet badge, neu khong thi xet theo signal
					if (badgeGroupGO.activeSelf)
					{
						IsShowBadgeNextArea = !iconController.IsActiveArea; // - show badge khu vuc tiep theo neu da clear hoac plan
					}
					else
					{
						IsShowSignalNextArea = !iconController.IsActiveArea; // - show signal khu vuc tiep theo neu da clear hoac plan 
					}
				}
			}
		}
		AreaName = iconController.AreaName; // lable title banner
		// TR blinks only with two or more campaign entries. TL blinks with two or more banners
		// plus a mission badge, or always in ticket mode, because && binds tighter than ||.
		_isBlinkTR = iconController.CampaignTime.Count > 1;
		_isBlinkTL = BlinkList.Count > 1 && iconController.IsShowBadgeMission || isTicket;
		// One rotation step runs at once, so the header and banner are filled when the item is
		// bound.
		OnUpdateBlinkStatus();
		// A non-blinking TR gets a single SHOW here, because OnBlinkShow and OnBlinkHide skip it.
		if (!_isBlinkTR && blinkAnimatorTR != null && blinkAnimatorTR.gameObject.activeInHierarchy)
		{
			blinkAnimatorTR.SetTrigger("SHOW");
		}
	}

	// Ghi chu: ten khu vuc
	public string AreaName
	{
		set
		{
			setText(areaNameTitle, value);
		}
	}

	// Ghi chu: khu vuc tiep theo la khu vuc signal
	public bool IsShowSignalNextArea
	{
		set
		{
			// Both markers are cleared first. With value false (area active) the quest status
			// picks new, clear or neither; with true both stay hidden.
			setActiveGO(clearAreaSignalGO, false);
			setActiveGO(newAreaSignalGO, false);

			if (!value)
			{
				OnCheckClearStatus(clearAreaSignalGO, newAreaSignalGO);
			}
		}
	}

	// Ghi chu: khu vuc tiep theo la badge mission + map
	public bool IsShowBadgeNextArea
	{
		set
		{
			// Same logic as IsShowSignalNextArea, applied to the badge-style markers.
			setActiveGO(clearBadgeSignalGO, false);
			setActiveGO(newBadgeSignalGO, false);

			if (!value)
			{
				OnCheckClearStatus(clearBadgeSignalGO, newBadgeSignalGO);
			}
		}
	}

	// Ghi chu: la ticket dong va hien icon badge
	public bool IsShowBadgeTicket
	{
		set
		{
			// The badge group and the area type icon are mutually exclusive. Without the badge,
			// the area markers show the quest status.
			setActiveGO(badgeGroupGO, value);
			setActiveGO(areaTypeGO, !value);
			if (value)
			{
				setText(titleTicket, iconController.BadgeTicketTitle);
			}
			else
			{
				OnCheckClearStatus(clearAreaSignalGO, newAreaSignalGO);
			}
		}
	}

	// Ghi chu: la mission dong va hien icon badge
	public bool IsShowBadgeMission
	{
		set
		{
			// With the mission badge on, the badge markers carry the quest status; otherwise the
			// area markers do.
			setActiveGO(badgeGroupGO, value);
			setActiveGO(areaTypeGO, !value);
			if (value)
			{
				setText(titleBanner, iconController.BadgeMission);

				OnCheckClearStatus(clearBadgeSignalGO, newBadgeSignalGO);
			}
			else
			{
				OnCheckClearStatus(clearAreaSignalGO, newAreaSignalGO);
			}
		}
	}

#region Ghi chu: Function Introdece
	// Ghi chu: set hien nen khu vuc main Dungeon chua duoc release
	public bool IsAreaNotRelease
	{
		set
		{
			if (LockAreaInactive != null)
			{
				setActiveGO(LockAreaInactive, value);
			}
		}
	}
	
	// Ghi chu: set image banner cua introduce
	public string ImageIntroduceBanner
	{
		set
		{
			// An empty id or "0" shows defaultBackground; removing the pending entry stops an
			// earlier load from overwriting it.
			if (imageIntroduceBanner == null || defaultBackground == null) return;

			if (string.IsNullOrEmpty(value) || value.Equals("0"))
			{
				loadingImageIds.Remove(imageIntroduceBanner);
				imageIntroduceBanner.sprite = defaultBackground;
			}
			else
			{
				LoadImage(imageIntroduceBanner, value);
			}
		}
	}

	// Ghi chu: hien ti le drop reward va set title introduce
	public bool IsShowBtnIntroduce
	{
		set
		{
			// Needs UserArea and MasterArea non-null.
			if (iconController.UserArea.MasterArea.AreaType == AreaTypeEnum.NORMAL) // khu vuc binh thuong
			{
				setActiveGO(btnDetailGO, false);
				if (btnIntroduceRewardGO != null && bannerImageIntroduceGO != null)
				{
					// Id must parse as an int, or int.Parse throws. Example: Id "7" or "25" gets
					// the reward label and the completed-hide rule; "20" or "30" gets the detail
					// label.
					bool isRewardBtn = (int.Parse(iconController.UserArea.Id) < 20 || int.Parse(iconController.UserArea.Id) == 25) ; // khu vuc hien thi nut reward
					// A completed reward area hides the button, its animation and the banner
					// whatever the value.
					if (iconController.UserArea.StatusType == QuestStatusTypeEnum.COMPLETED && isRewardBtn)
					{
						setActiveGO(btnIntroduceRewardGO, false);
						if (btnDetailGO != null)
						{
							setActiveGO(AnimDetailBtn, false);
						}
						setActiveGO(bannerImageIntroduceGO, false);
					}
					else // hien buttton
					{
						// text ten button
						if (btnRewardName != null)
						{
							if (isRewardBtn)
							{
								btnRewardName.text = GameDefine.BUTTON_REWARD_TEXT; // reward
							}
							else
							{
								btnRewardName.text = GameDefine.BUTTON_DETAIL_TEXT; // detail
							}
						}

						// In every other case the button, animation and banner follow value.
						setActiveGO(btnIntroduceRewardGO, value);
						if (btnDetailGO != null)
						{
							setActiveGO(AnimDetailBtn, value);
						}
						setActiveGO(bannerImageIntroduceGO, value);
					}
				}
			}
			else if (btnIntroduceRewardGO != null)// khu vuc tu chon -> huy button
			{
				setActiveGO(btnIntroduceRewardGO, false);
			}
		}
	}
#endregion

	// Ghi chu: hien icon trang thai
	public bool IsShowAreaIcon
	{
		set
		{
			setActiveGO(areaAttributeGO, value);
		}
	}

	// Ghi chu: icon tao moi hoac da hoan thanh
	private void OnCheckClearStatus(GameObject clearGo, GameObject newGo)
	{
		// NEW shows the new marker, COMPLETED shows the clear marker, any other status hides both.
		switch (iconController.QuestStatus)
		{
			case QuestStatusTypeEnum.NEW:
				setActiveGO(newGo, true);
				setActiveGO(clearGo, false);
				break;
			case QuestStatusTypeEnum.COMPLETED:
				setActiveGO(newGo, false);
				setActiveGO(clearGo, true);
				break;
			default:
				setActiveGO(newGo, false);
				setActiveGO(clearGo, false);
				break;
		}
	}

	// Ghi chu: co quai vat roi
	public bool IsHasDropMonster
	{
		set
		{
			setActiveGO(rewardGO, value);
			setActiveGO(btnDetailGO, value);
			// When true, the controller's DropMonster must be non-null.
			if (value)
			{
				setText(rewardMonsterTitle, iconController.DropMonsterTitle);
				OnSetAttribute(dropMonsterAttributeImage, iconController.DropMonster.AttributeType);
			}
		}
	}

	// ghi chu: hien lich su ticket cong khu vuc
	public bool IsShowTicketHistory
	{
		set
		{
			// The reward block and detail button are hidden whatever the value, so ticket history
			// takes their place.
			rewardGO.SetActive(false);
			setActiveGO(btnDetailGO, false);
			setActiveGO(ticketHistoryGO, value);
		}
	}

	// ghi chu: hien thi lock khu vuc
	public bool IsShowLockArea
	{
		set
		{
			setActiveGO(LockArea, value);
		}
	}

	/// <summary>
	/// SetActive is called only when the state differs; a null go throws, so optional objects are
	/// checked by their callers.
	/// </summary>
	private void setActiveGO(GameObject go, bool isActive)
	{
		if (go.activeSelf != isActive)
		{
			go.SetActive(isActive);
		}
	}

	/// <summary>
	/// Has no body; the controller's OnResetBlink forwards here, so that call changes nothing.
	/// </summary>
	public void OnResetBlink()
	{
	}

	/// <summary>
	/// Has no body; the controller's UpdateRemainTime forwards here.
	/// </summary>
	public void UpdateRemainTime()
	{
	}

	#region Blink logic

	/// <summary>
	/// Only animators whose blink flag was set in InitContent get triggers.
	/// </summary>
	public void OnBlinkHide()
	{
		if (_isBlinkTR && blinkAnimatorTR != null)
		{
			blinkAnimatorTR.SetTrigger("HIDE");
		}
		if (_isBlinkTL && blinkAnimatorTL != null)
		{
			blinkAnimatorTL.SetTrigger("HIDE");
		}
	}

	public void OnBlinkShow()
	{
		if (_isBlinkTL && blinkAnimatorTL != null)
		{
			blinkAnimatorTL.SetTrigger("SHOW");
		}
		if (_isBlinkTR && blinkAnimatorTR != null)
		{
			blinkAnimatorTR.SetTrigger("SHOW");
		}
	}

	private bool _isBlinkTR;
	private bool _isBlinkTL;
	/// <summary>
	/// Index of the next banner (TL) or campaign entry (TR) to show.
	/// </summary>
	private int TLIndex;
	private int TRIndex;

	/// <summary>
	/// Each call advances both rotations one step.
	/// </summary>
	public void OnUpdateBlinkStatus()
	{
		// ghi chu: banner
		if (BlinkList != null && _isBlinkTL)
		{
			if (BlinkList.Count > 1)
			{
				// All banners are hidden, then the one at TLIndex is shown and the index wraps.
				// With 3 banners, successive calls show 0, 1, 2, 0.
				foreach (var item in BlinkList)
				{
					setActiveGO(item, false);
				}
				setActiveGO(BlinkList[TLIndex++], true);
				if (TLIndex > BlinkList.Count - 1) TLIndex = 0;
			}
			else if (BlinkList.Count == 1)
			{
				setActiveGO(BlinkList[0], true);
			}
		}

		// ghi chu: textmesh pro
		if (iconController.UserArea != null && !iconController.IsActiveArea)
		{
			// An inactive area shows no header.
			setActiveGO(headerTopRight, false);
			setText(timeRemainHeader, string.Empty);
			setText(campaignNameHeader, string.Empty);
		}
		else
		{
			if (iconController.UserArea != null) // dungeon
			{
				// The lists are reloaded from the area on every call, so the header follows the
				// area's current description.
				iconController.CampaignName = iconController.UserArea.DescriptionCampaign;
				iconController.CampaignTime = iconController.UserArea.DescriptionTime;
			}
			else // ticket
			{
				// Both lists get the same string, so OnCheckSetText treats it as one centered
				// message. Needs UserQuestTicket non-null.
				iconController.CampaignName = new List<string>() { string.Format(GameDefine.REMAIN_TICKET, iconController.UserQuestTicket.Quantity) };
				iconController.CampaignTime = new List<string>() { string.Format(GameDefine.REMAIN_TICKET, iconController.UserQuestTicket.Quantity) };
			}
			// TRIndex is advanced after display and wrapped here, which also keeps it in range if
			// the list shrinks. With 2 entries the calls show 0, then 1, then reset to 0.
			if (TRIndex > iconController.CampaignTime.Count - 1) TRIndex = 0;
			if (iconController.CampaignTime != null)
			{
				if (iconController.CampaignTime.Count > 1)
				{
					OnCheckSetText(TRIndex);
					TRIndex++;
					setActiveGO(headerTopRight, true);
				}
				else if (iconController.CampaignTime.Count == 1)
				{
					OnCheckSetText(0);
					setActiveGO(headerTopRight, true);
				}
				else
				{
					setActiveGO(headerTopRight, false);
					setText(timeRemainHeader, string.Empty);
					setText(campaignNameHeader, string.Empty);
				}
			}
			else
			{
				setActiveGO(headerTopRight, false);
				setText(timeRemainHeader, string.Empty);
				setText(campaignNameHeader, string.Empty);
			}
		}

	}

	/// <summary>
	/// Needs CampaignName at least as long as CampaignTime. Equal time and name strings form a
	/// single message: the time text is cleared and the name is centered. The ticket format applies
	/// when a ticket click handler exists and the text contains the ticket marker.
	/// </summary>
	private void OnCheckSetText(int index)
	{
		if (iconController.CampaignTime[index] == iconController.CampaignName[index])
		{
			setText(timeRemainHeader, string.Empty);
			if (onClickUserTicket != null && iconController.CampaignName[index].Contains(GameDefine.TEXT_TICKET_FOR_LOGIC))
			{
				setText(campaignNameHeader, iconController.CampaignName[index], GameDefine.CENTER_FORMAT_TICKET);
			}
			else
			{
				setText(campaignNameHeader, iconController.CampaignName[index], GameDefine.CENTER_FORMAT);
			}
		}
		else
		{
			setText(timeRemainHeader, iconController.CampaignTime[index]);
			setText(campaignNameHeader, iconController.CampaignName[index]);
		}
	}

	#endregion
	#region Button -> Click item

	// Ghi chu: hien page co nhung reward
	public void OnClickIntroduceReward()
	{
		// Does nothing for entries without an area or master data.
		if (iconController.UserArea != null)
		{
			if (iconController.UserArea.MasterArea != null)
			{
				SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_INTRODUCE_AREA_REWARD, null, DialogIntroduceAreaRewardViewModel.TypeDialog.INTRODUCE_REWARD_AREA_LIST, iconController.UserArea.MasterArea);
			}
		}
	}

	/// <summary>
	/// An area goes to onClickItem; otherwise the ticket, possibly null, goes to onClickUserTicket.
	/// </summary>
	public void OnClickArea()
	{
		if (onClickItem != null && iconController != null && iconController.UserArea != null)
		{
			onClickItem.Invoke(iconController.UserArea);
		}
		else if (onClickUserTicket != null && iconController != null)
		{
			onClickUserTicket.Invoke(iconController.UserQuestTicket);
		}
	}

	public void OnClickDetail()
	{
		// Ticket entries pass a null area here.
		if (onClickItemDetail != null && iconController != null)
		{
			onClickItemDetail.Invoke(iconController.UserArea);
		}
	}

	public void OnExpandItem(float time, LeanTweenType easeType = LeanTweenType.easeOutCubic)
	{
		// Height grows from 0 to 650 over time; updates stop once expandPanel is null or
		// destroyed. OnCollapseItem uses the same 650, so change both together.
		LeanTween.value(expandPanel.gameObject, 0f, 650f, time).setEase(easeType).setOnUpdate((float newVal) =>
		{
			if (expandPanel != null)
			{
				expandPanel.sizeDelta = new Vector2(expandPanel.sizeDelta.x, newVal);
			}
		});
	}

	public void OnCollapseItem(float time, LeanTweenType easeType = LeanTweenType.easeOutCubic)
	{
		// Reverse of OnExpandItem, from 650 back to 0.
		LeanTween.value(expandPanel.gameObject, 650f, 0f, time).setEase(easeType).setOnUpdate((float newVal) =>
		{
			if (expandPanel != null)
			{
				expandPanel.sizeDelta = new Vector2(expandPanel.sizeDelta.x, newVal);
			}
		});
	}

#endregion
#region Image

	/// <summary>
	/// Any attribute without its own case, ALMIGHTY included, gets noneSprite; image must be
	/// non-null.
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
				image.sprite = noneSprite;
				break;
		}
	}

	public string BackgroundImage
	{
		set
		{
			// With no target or no fallback sprite, nothing changes. An empty id shows the default
			// and cancels any pending load.
			if (backgroundImage == null || defaultBackground == null) return;
			if (string.IsNullOrEmpty(value))
			{
				loadingImageIds.Remove(backgroundImage);
				backgroundImage.sprite = defaultBackground;
			}
			else
			{
				LoadImage(backgroundImage, value);
			}
		}
	}

	/// <summary>
	/// Alpha goes to 0 so the old sprite disappears while loading. If the sprite never arrives or
	/// is null, the image stays transparent.
	/// </summary>
	private void LoadImage(Image img, string imageId)
	{
		var color = img.color;
		color.a = 0;
		img.color = color;

		loadingImageIds[img] = imageId;
		TextureManager.Instance.LoadResourceToSprite(imageId,
			(sprite) =>
		 {
			 string currentId;
			 if (loadingImageIds.TryGetValue(img, out currentId) && currentId == imageId)
			 {
				 OnSpriteLoaded(img, sprite);
			 }
		 });
	}

	/// <summary>
	/// Sets the sprite and fades alpha back to 1 over GameDefine.TRANSITION_TIME.
	/// </summary>
	public void OnSpriteLoaded(Image img, Sprite sprite)
	{
		if (img != null && sprite != null)
		{
			img.sprite = sprite;
			LeanTween.alpha(img.GetComponent<RectTransform>(), 1, GameDefine.TRANSITION_TIME);
		}
	}
#endregion
#region text

	/// <summary>
	/// A missing text field is skipped; format must contain a {0} placeholder.
	/// </summary>
	private void setText(TMPro.TextMeshProUGUI text, string content, string format = "{0}")
	{
		if (text != null)
		{
			text.text = string.Format(format, content);
		}
	}

	private void setText(TMPro.TextMeshProUGUI text, int number, string format = "{0}")
	{
		if (text != null)
		{
			text.text = string.Format(format, number);
		}
	}

#endregion

#region Ticket function 

	// Ghi chu: Lay thoi diem ngan nhat
	public void GetNearestTicketTime(AppData.UserArea userArea = null, AppData.UserQuestTicket userQuestTicket = null)
	{
		// With neither argument the ticket stays a new empty instance and its history is still
		// queried. FindById returning null leaves the text as it was. ExpireDate is scaled by
		// MILISECOND_IN_DAY before conversion and shown as yyyy/MM/dd.
		AppData.UserQuestTicket userTicket = new AppData.UserQuestTicket();
		if (userQuestTicket != null)
		{
			userTicket = userQuestTicket;
		}
		else
		{
			if (userArea != null && userArea.MasterArea != null)
			{
				userTicket = SF.Get<TicketService>().FindById(userArea.MasterArea.TicketId);
			}
		}
		if (userTicket != null)
		{
			AppData.UserTicketHistory history = SF.Get<TicketService>().GetNearestExpireTicket(userTicket);
			if (history != null && history.ExpireDate > 0)
			{
				string date = TimeHelper.ConvertTickToDayTime(history.ExpireDate * TimeHelper.MILISECOND_IN_DAY).ToString("yyyy/MM/dd");
				nearestExpireTime.text = string.Format(GameDefine.NEAREST_TICKET_EXPIRE_TIME, date);
			}
			else
			{
				nearestExpireTime.text = string.Empty;
			}
		}
	}

	// Ghi chu: Kiem tra xem co ticket sap het ko
	public bool IsHaveExpireTicket(AppData.UserArea userArea = null, AppData.UserQuestTicket userQuestTicket = null)
	{
		// Resolves the ticket the same way as GetNearestTicketTime. Returns true when any history
		// entry has ExpireDate above 0; needs ListTicketHistory non-null.
		AppData.UserQuestTicket userTicket = new AppData.UserQuestTicket();
		if (userQuestTicket != null)
		{
			userTicket = userQuestTicket;
		}
		else
		{
			if (userArea != null && userArea.MasterArea != null)
			{
				userTicket = SF.Get<TicketService>().FindById(userArea.MasterArea.TicketId);
			}
		}
		if (userTicket != null)
		{
			AppData.UserTicketHistory history = userTicket.ListTicketHistory.FirstOrDefault(s => s.ExpireDate > 0);
			if (history != null)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Resolves the ticket from the bound controller and opens the history dialog with its id.
	/// </summary>
	public void OnShowTicketHistory()
	{
		AppData.UserQuestTicket userTicket = new AppData.UserQuestTicket();
		if (iconController.UserQuestTicket != null)
		{
			userTicket = iconController.UserQuestTicket;
		}
		else
		{
			if (iconController.UserArea != null && iconController.UserArea.MasterArea != null)
			{
				userTicket = SF.Get<TicketService>().FindById(iconController.UserArea.MasterArea.TicketId);
			}
		}
		if (userTicket != null)
		{
			SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_TICKET_HISTORY, null, userTicket.Id);
		}
	}

#endregion

	/// <summary>
	/// Drops references to images and sprites when the object is destroyed.
	/// </summary>
	public void OnDestroy()
	{
		backgroundImage = null;
		areaAttributeImage = null;
		imageIntroduceBanner = null;
		dropMonsterAttributeImage = null;
		treeSprite = null;
		fireSprite = null;
		waterSprite = null;
		darkSprite = null;
		lightSprite = null;
		noneSprite = null;
		defaultBackground = null;
	}
}
