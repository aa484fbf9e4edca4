/*
 * Drives the main-menu footer: it decides which badges, counters and alpha values the footer
 * buttons show, publishes each change through NotifyProperty, and sends button presses to
 * SceneManager scene switches. Data comes in through listeners registered in Awake for user info,
 * friends, preferences, stamps, gacha and missions, and through a coroutine that re-checks free
 * gacha every 30 seconds; each handler recomputes the related badge. Most badges are gated by a
 * mission chosen by VersionControl.IsApplyPushMissionV2 and by TutorialService.IsTutorial. The
 * "new" badges for gacha, shops and exchanges come from dated windows in a MasterBadgeSetting; the
 * key of the window found is kept in a currentKey field so the matching Save method can record it
 * in UserPreferenceService and keep that badge from reappearing. A static Instance lets other code
 * lock or highlight footer buttons.
 */
using System.Collections;
using System.Collections.Generic;
using AppData;
using static CommonObj;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Awake overwrites the static Instance and SceneManager's reference, so the most recently awakened
/// footer is the one static helpers act on.
/// </summary>
public class MainMenuViewModel : CommonModuleContext
{
	#region Footer

	//Variable
	private static MainMenuViewModel Instance;
	/// <summary>
	/// Local position the footer is moved to one fixed-update step after Awake; see FixPosition.
	/// </summary>
	private static readonly Vector3 FOOTER_POSITION = new Vector3(0, -568, 0);
	/// <summary>
	/// Serialized for the inspector, but Awake always resets it to false through the IsBlockFooter
	/// setter.
	/// </summary>
	[SerializeField] private bool _isBlockFooter;

	/// <summary>
	/// Services are resolved once, when the component instance is constructed, not on each call.
	/// </summary>
	private MissionService missionService = SF.Get<MissionService>();
	private UserFriendService userFriendService = SF.Get<UserFriendService>();
	private GachaService gachaService = SF.Get<GachaService>();
	private bool _isNotifyStamp;
	private bool _isGachaMonster5Star;
	private bool _isGachaFree;
	/// <summary>
	/// Indexed by casting FooterButtonType to int in ActiveFooterButton. The code also reads fixed
	/// slots: index 3 gates shop badge refreshes, index 4 the friend badge and index 5 the stamp
	/// notification, each only while that button's LockBtn is inactive. Because of these fixed
	/// reads the array needs at least six entries, or an IndexOutOfRangeException is thrown.
	/// </summary>
	public FooterButton[] FooterButtons;
	/// <summary>
	/// Static, so the highlighted button is shared across instances; ActiveFooterButton fades it
	/// out when another index is chosen.
	/// </summary>
	public static FooterButton preButton;

	public MainMenuViewModel()
	{
	}

	public static MainMenuViewModel PublicInstance
	{
		get { return Instance; }
	}

	public bool IsBlockFooter
	{
		get { return _isBlockFooter; }
		set
		{
			_isBlockFooter = value;
			NotifyProperty("IsBlockFooter", value);
		}
	}

	public bool IsNotifyStamp
	{
		get { return _isNotifyStamp; }
		set
		{
			_isNotifyStamp = value;
			NotifyProperty("IsNotifyStamp", value);
		}
	}

	public bool IsGachaMonster5Star
	{
		get { return _isGachaMonster5Star; }
		set
		{
			_isGachaMonster5Star = value;

			// The gating mission is MISSION_4 without the V2 mission flow and MISSION_VER2_5 with
			// it; the same choice recurs in IsGachaFree, IsShowNewGacha, NumGachaFriend and
			// OnCheckShowBadgeInFooter.
			UserMission userMission;
			if (!VersionControl.IsApplyPushMissionV2)
			{
				userMission = missionService.GetUserMission(GameDefine.MISSION_4);
			}
			else
			{
				userMission = missionService.GetUserMission(GameDefine.MISSION_VER2_5);
			}

			// A missing mission does not block the badge; only an existing mission that is not yet
			// DONE forces the stored value to false. COMPLETED is not enough here, unlike in
			// OnCheckShowBadgeInFooter.
			if (userMission != null && userMission.StatusType != MissionStatusTypeEnum.DONE)
			{
				_isGachaMonster5Star = false;
			}

			NotifyProperty("IsGachaMonster5Star", _isGachaMonster5Star);
			// Uses the incoming value, not the field that may just have been cleared: passing true
			// asks for alpha 0 even when the mission check forced the flag to false. The
			// AlphaBadgeGachaFree setter may then force 0 on its own.
			AlphaBadgeGachaFree = value ? 0 : 1;
		}
	}

	public bool IsGachaFree
	{
		get { return _isGachaFree; }
		set
		{
			_isGachaFree = value;

			UserMission userMission;
			if (!VersionControl.IsApplyPushMissionV2)
			{
				userMission = missionService.GetUserMission(GameDefine.MISSION_4);
			}
			else
			{
				userMission = missionService.GetUserMission(GameDefine.MISSION_VER2_5);
			}

			if (userMission != null && userMission.StatusType != MissionStatusTypeEnum.DONE)
			{
				_isGachaFree = false;
			}

			NotifyProperty("IsGachaFree", _isGachaFree);
			// Keeps the friend and free-gacha badges apart: with free gacha available the friend
			// alpha is 0 and the free alpha is requested as 1; otherwise only the friend alpha is
			// set back to 1 and the free alpha keeps its last value.
			if (_isGachaFree)
			{
				AlphaBadgeGachaFriend = 0;
				AlphaBadgeGachaFree = 1;
			}
			else
			{
				AlphaBadgeGachaFriend = 1;
			}
		}
	}

	/// <summary>
	/// Polling loop: waits 30 seconds, re-checks free gacha, then starts a fresh copy of itself by
	/// name instead of looping, which is why OnDestroy stops it by the same string name.
	/// </summary>
	private IEnumerator CheckGachaFree()
	{
		if (gameObject == null)
		{
			StopCoroutine("CheckGachaFree");
		}

		yield return new WaitForSeconds(30);
		CheckNotifyGachaFree();
		StartCoroutine("CheckGachaFree");
	}

	protected override void Awake()
	{
		base.Awake();
		// Set before the listeners and the first checks, so static helpers and SceneManager see
		// this footer from the start.
		Instance = this;
		SceneManager.Instance.MainMenuViewModel = this;
		RegisterListener<UserInfo>(OnUserInfoChange);
		RegisterListener<UserFriend>(OnUserFriendChange);
		RegisterListener<UserPreference>(OnUserPreferenceChange);
		RegisterListener<UserStamp>(OnUserStampChange);
		RegisterListener<UserGacha>(OnChangeUserGacha);
		RegisterListener<UserMission>(OnChangeUserMissionchange);
		// Deferred by one fixed-update step; see FixPosition.
		StartCoroutine(FixPosition());

		// During the tutorial the footer ignores pointer input by disabling its GraphicRaycaster;
		// nothing in this class turns it back on.
		if (TutorialService.IsTutorial())
		{
			var graphic = GetComponent<GraphicRaycaster>();
			graphic.enabled = false;
		}

		IsBlockFooter = false;

		// First stamp badge evaluation; no preference is passed because OnUserPreferenceChange
		// does not read its parameter.
		OnUserPreferenceChange();

		// Started by name so that StopCoroutine with the same string can find it.
		StartCoroutine("CheckGachaFree");
	}

	public void OnChangeUserGacha(UserGacha UserGacha)
	{
		CheckNotifyGachaFree();
	}

	public void OnChangeUserMissionchange(UserMission UserMission)
	{
		OnUserPreferenceChange();
	}

	public void OnUserStampChange(UserStamp UserStamp)
	{
		OnUserPreferenceChange();
	}

	/// <summary>
	/// Recomputes only the stamp notification; mission and stamp changes are forwarded here too.
	/// The gate is MISSION_4, or MISSION_VER2_10 under the V2 flow. The badge shows only when that
	/// mission is DONE, footer button 5 is unlocked, StampService reports a new or expired stamp
	/// and the shared footer check passes. Example: mission DONE, button unlocked and a new stamp
	/// present, but the tutorial still running, gives false.
	/// </summary>
	public void OnUserPreferenceChange(UserPreference UserPreference = null)
	{
		UserMission mission4 = missionService.GetUserMission(GameDefine.MISSION_4);
		if (VersionControl.IsApplyPushMissionV2)
		{
			mission4 = missionService.GetUserMission(GameDefine.MISSION_VER2_10);
		}

		if (mission4 != null && mission4.StatusType == MissionStatusTypeEnum.DONE &&
		    FooterButtons[5].LockBtn.activeInHierarchy == false)
		{
			IsNotifyStamp = SF.Get<StampService>().IsHaveNewOrExpiredStamp() && OnCheckShowBadgeInFooter();
		}
		else
		{
			IsNotifyStamp = false;
		}
	}

	/// <summary>
	/// Anchor used when the footer is hidden: 120 units below the origin.
	/// </summary>
	public override Vector3 HideAnchorPosition()
	{
		return new Vector3(0, -120, 0);
	}

	/// <summary>
	/// Waits one fixed-update step, then overwrites the local position with FOOTER_POSITION,
	/// replacing whatever position the transform had when Awake ran.
	/// </summary>
	private IEnumerator FixPosition()
	{
		yield return new WaitForFixedUpdate();
		transform.localPosition = FOOTER_POSITION;
	}

	private void OnUserFriendChange(UserFriend userFriend)
	{
		OnCheckFriendBadge();
	}

	/// <summary>
	/// Refreshes the gacha indicators. UpdateNewGacha runs last, and when its IsShowNewGacha setter
	/// receives false it re-runs the 5-star and friend checks along with the free check.
	/// </summary>
	private void OnUserInfoChange(UserInfo userInfo)
	{
		CheckNotifyGachaMonster5Star();
		CheckNotifyGachaFriend();
		UpdateNewGacha();
	}

	#region IMainMenu Implementation

	/// <summary>
	/// Before loading, only the friend badge and the two gacha checks are refreshed; the new-gacha
	/// and shop badges are recomputed in BeforeShow.
	/// </summary>
	public override void BeforeLoad()
	{
		base.BeforeLoad();
		OnCheckFriendBadge();
		CheckNotifyGachaMonster5Star();
		CheckNotifyGachaFriend();
	}

	#endregion

	/// <summary>
	/// While a one-time 5-star gacha is available the friend count is forced to 0, and through
	/// NumGachaFriend that also hides the friend gacha badge.
	/// </summary>
	public void CheckNotifyGachaFriend()
	{
		if (!gachaService.CheckHaveOneTimeGachaMonster())
		{
			NumGachaFriend = gachaService.GetNumOfFriendGacha();
		}
		else
		{
			NumGachaFriend = 0;
		}
	}

	public void CheckNotifyGachaMonster5Star()
	{
		IsGachaMonster5Star = gachaService.CheckHaveOneTimeGachaMonster();
	}

	/// <summary>
	/// Gets GachaService through SF.Get at call time and passes its free-gacha availability to
	/// IsGachaFree, which applies the mission gate and the badge alphas.
	/// </summary>
	public void CheckNotifyGachaFree()
	{
		IsGachaFree = SF.Get<GachaService>().IsAvailableFreeGacha();
	}

	/// <summary>
	/// Shop badges are recomputed only while footer button 3 is unlocked.
	/// </summary>
	public override void BeforeShow()
	{
		base.BeforeShow();
		UpdateNewGacha();
		if (!FooterButtons[3].LockBtn.activeInHierarchy)
		{
			OnCheckShowBadgeButtonShop();
		}
	}

	#region IsNewGacha

	public bool IsShowNewGacha
	{
		get { return _isShowNewGacha; }
		set
		{
			_isShowNewGacha = value;

			// Showing the new badge hides the friend gacha badge; clearing it re-runs the 5-star,
			// friend and free checks so those badges can show again.
			if (value)
			{
				IsShowGachaFriendBadge = false;
			}
			else
			{
				CheckNotifyGachaMonster5Star();
				CheckNotifyGachaFriend();
				CheckNotifyGachaFree();
			}

			UserMission userMission;
			if (!VersionControl.IsApplyPushMissionV2)
			{
				userMission = missionService.GetUserMission(GameDefine.MISSION_4);
			}
			else
			{
				userMission = missionService.GetUserMission(GameDefine.MISSION_VER2_5);
			}

			// Same mission gate as the other gacha setters: an existing mission that is not DONE
			// keeps the badge off.
			if (userMission != null && userMission.StatusType != MissionStatusTypeEnum.DONE)
			{
				_isShowNewGacha = false;
			}

			// A pending one-time 5-star gacha takes priority over the new badge. Example: value
			// true, mission DONE and a one-time gacha available give a stored and published false.
			if (value && gachaService.CheckHaveOneTimeGachaMonster())
			{
				_isShowNewGacha = false;
			}

			NotifyProperty("IsShowNewGacha", _isShowNewGacha);
			// As in IsGachaMonster5Star, this uses the requested value; AlphaBadgeGachaFree then
			// forces 0 while IsShowNewGacha or IsGachaMonster5Star reads true.
			AlphaBadgeGachaFree = value ? 0 : 1;
		}
	}

	#endregion

	#region FriendBadge

	/// <summary>
	/// Reads and writes isShowGachaFriendBadge; this property and IsShowGachaFriendBadge never
	/// share a field.
	/// </summary>
	public bool IsShowFriendBadge
	{
		get { return isShowGachaFriendBadge; }
		set
		{
			isShowGachaFriendBadge = value;
			NotifyProperty("IsShowFriendBadge", isShowGachaFriendBadge);
		}
	}

	/// <summary>
	/// The field always takes the value, but the view sees it only while the new-gacha badge is
	/// off; while that badge shows, false is published instead. Publishing true also publishes
	/// IsShowNewGacha as false without changing _isShowNewGacha.
	/// </summary>
	public bool IsShowGachaFriendBadge
	{
		get { return isShowFriendBadge; }
		set
		{
			isShowFriendBadge = value;
			if (!IsShowNewGacha)
			{
				NotifyProperty("IsShowGachaFriendBadge", value);
				if (value)
				{
					NotifyProperty("IsShowNewGacha", false);
				}
			}
			else
			{
				NotifyProperty("IsShowGachaFriendBadge", false);
			}
		}
	}

	public int NumGachaFriend
	{
		get { return numGachaFriend; }
		set
		{
			numGachaFriend = value;

			// Clamped so the count never exceeds two digits; for example 150 is stored and
			// published as 99.
			if (numGachaFriend > 99)
			{
				numGachaFriend = 99;
			}

			NotifyProperty("NumGachaFriend", numGachaFriend);

			bool isHavingMission = false;
			UserMission userMission;
			if (!VersionControl.IsApplyPushMissionV2)
			{
				userMission = missionService.GetUserMission(GameDefine.MISSION_4);
			}
			else
			{
				userMission = missionService.GetUserMission(GameDefine.MISSION_VER2_5);
			}

			// The friend gacha badge needs a positive count and no unfinished gating mission; a
			// missing mission counts as finished.
			if (userMission != null && userMission.StatusType != MissionStatusTypeEnum.DONE)
			{
				isHavingMission = true;
			}

			if (numGachaFriend > 0 && !isHavingMission)
			{
				IsShowGachaFriendBadge = true;
			}
			else
			{
				IsShowGachaFriendBadge = false;
			}
		}
	}

	/// <summary>
	/// Evaluated only while footer button 4 is unlocked; otherwise the previous badge value stays.
	/// The badge shows when new requests plus new friends exceed zero, for example 0 + 2 gives
	/// true.
	/// </summary>
	public void OnCheckFriendBadge()
	{
		if (FooterButtons[4].LockBtn.activeInHierarchy == false)
		{
			IsShowFriendBadge = userFriendService.GetNewRequestUser() + userFriendService.GetNewFriendCount() > 0;
		}
	}

	#endregion

	#region FooterMainMenu

	/// <summary>
	/// Static so other screens can block all footer input without a reference; it does nothing if
	/// no footer has awakened or there is no canvasGroup.
	/// </summary>
	public static void ToogltFooterLock(bool isLock)
	{
		if (Instance != null && Instance.canvasGroup != null)
		{
			Instance.canvasGroup.blocksRaycasts = !isLock;
		}
	}

	/// <summary>
	/// The enum value is the array index. If a different button was highlighted before, it is faded
	/// out and marked as not playing. The chosen button plays its animation only when it is not
	/// already playing, so repeated calls for the same button do not restart it. Does nothing
	/// before any footer has awakened.
	/// </summary>
	public static void ActiveFooterButton(FooterButtonType footerButtonType)
	{
		if (Instance != null)
		{
			int value = (int)footerButtonType;
			for (int i = 0; i < Instance.FooterButtons.Length; i++)
			{
				if (value == i)
				{
					if (preButton != null && preButton != Instance.FooterButtons[i])
					{
						preButton.FaceOutOverlay();
						preButton.isPlay = false;
					}

					if (!Instance.FooterButtons[i].isPlay)
					{
						Instance.FooterButtons[i].PlayAnim(false);
					}

					preButton = Instance.FooterButtons[i];
				}
			}
		}
	}

	/// <summary>
	/// Each footer handler passes its target scene to SceneManager.SwitchState and changes no badge
	/// state.
	/// </summary>
	public void OnHomeButton()
	{
		SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
	}

	public void OnMonsterButton()
	{
		SceneManager.Instance.SwitchState(ContextEnum.SCENE_MONSTER_BOX);
	}

	public void OnGachaButton()
	{
		SceneManager.Instance.SwitchState(ContextEnum.SCENE_GACHA);
	}

	public void OnFriendButton()
	{
		SceneManager.Instance.SwitchState(ContextEnum.SCENE_FRIEND);
	}

	public void OnPresentButton()
	{
		SceneManager.Instance.SwitchState(ContextEnum.SCENE_PRESENT);
	}

	public void OnMenuButton()
	{
		SceneManager.Instance.SwitchState(ContextEnum.SCENE_MENU);
	}

	#endregion

	#region NewGacha

	//IsNewGacha
	private void Load(GameObject obj)
	{
		Instantiate(obj);
	}

	/// <summary>
	/// Returns true for the first configured window that contains the current time and has not been
	/// saved as seen. As a side effect, currentKeyInGacha keeps the key of that window, or of the
	/// last window checked when none matches, and SaveNewGacha later writes that key. The key is
	/// the prefix plus the first six characters of each date's string form, so ToString must give
	/// at least six characters or Substring throws.
	/// </summary>
	private bool IsShowBadgeNew()
	{
		if (!AppSetting.IsShowBadgeNewInGacha)
		{
			return false;
		}

		foreach (ItemDateTime showBadgeNewInGachaDate in AppSetting.ShowBadgeNewInGachaDateList)
		{
			currentKeyInGacha = GameDefine.CHECK_BADGE_NEW_IN_GACHA +
			                    showBadgeNewInGachaDate.StartDate.ToString().Substring(0, 6) +
			                    showBadgeNewInGachaDate.EndDate.ToString().Substring(0, 6);
			if (TimeHelper.InDate(showBadgeNewInGachaDate.StartDate, showBadgeNewInGachaDate.EndDate) &&
			    !userPreference.GetBool(currentKeyInGacha))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Records the current window as seen, clears the key so a second call does nothing, then sets
	/// IsShowNewGacha to false, which also re-runs the other gacha checks.
	/// </summary>
	public void SaveNewGacha()
	{
		if (IsShowNewGacha && !string.IsNullOrEmpty(currentKeyInGacha))
		{
			userPreference.SetBool(currentKeyInGacha, true);
			currentKeyInGacha = string.Empty;
			IsShowNewGacha = false;
		}
	}

	/// <summary>
	/// Leaves IsShowNewGacha unchanged while the shared footer gate fails, for example during the
	/// tutorial.
	/// </summary>
	public void UpdateNewGacha()
	{
		if (!OnCheckShowBadgeInFooter())
		{
			return;
		}

		IsShowNewGacha = IsShowBadgeNew();
	}

	#endregion

	#region NewInShop

	/// <summary>
	/// Read once, at construction, and used by every dated badge check.
	/// </summary>
	private readonly MasterBadgeSetting AppSetting = MasterBadgeSettingService.GetSetting();

	private UserPreferenceService userPreference = SF.Get<UserPreferenceService>();
	private bool isShowFriendBadge;
	private bool isShowGachaFriendBadge;
	private int numGachaFriend;

	private bool _isShowNewGacha;
	private string currentKeyInGacha;

	/// <summary>
	/// The per-shop flags below are plain properties with no notification; only the aggregates
	/// IsShowBadgeMainNew and IsShowBadgeMainSale, computed from them, call NotifyProperty.
	/// </summary>
	public bool IsShowBadgeNewInShop
	{
		get { return _isShowBadgeNewInShop; }
		set { _isShowBadgeNewInShop = value; }
	}

	public bool IsShowBadgeNewInSpecialShop
	{
		get { return _isShowBadgeNewInSpecialShop; }
		set { _isShowBadgeNewInSpecialShop = value; }
	}

	public bool IsShowBadgeNewInTicket
	{
		get { return _isShowBadgeNewInTicket; }
		set { _isShowBadgeNewInTicket = value; }
	}

	public bool IsShowBadgeNewInStamp
	{
		get { return _isShowBadgeNewInStamp; }
		set { _isShowBadgeNewInStamp = value; }
	}

	public bool IsShowBadgeNewInArenaMedal
	{
		get { return _isShowBadgeNewInArenaMedal; }
		set { _isShowBadgeNewInArenaMedal = value; }
	}

	public bool IsShowBadgeNewInHeroesChallengeMedal
	{
		get { return _isShowBadgeNewInHeroesChallengeMedal; }
		set { _isShowBadgeNewInHeroesChallengeMedal = value; }
	}

	public bool IsShowBadgeNewInRuneShop
	{
		get { return _isShowBadgeNewInRuneShop; }
		set { _isShowBadgeNewInRuneShop = value; }
	}

	public bool IsShowBadgeNewInRareMedal
	{
		get { return _isShowBadgeNewInRareMedal; }
		set { _isShowBadgeNewInRareMedal = value; }
	}

	public bool IsShowBadgeSaleInShop
	{
		get { return _isShowBadgeSaleInShop; }
		set { _isShowBadgeSaleInShop = value; }
	}

	public bool IsShowBadgeSaleInSpecialShop
	{
		get { return _isShowBadgeSaleInSpecialShop; }
		set { _isShowBadgeSaleInSpecialShop = value; }
	}

	public bool IsShowBadgeMainSale
	{
		get { return _isShowBadgeMainSale; }
		set
		{
			_isShowBadgeMainSale = value;
			NotifyProperty("IsShowBadgeMainSale", value);
		}
	}

	public bool IsShowBadgeMainNew
	{
		get { return _isShowBadgeMainNew; }
		set
		{
			_isShowBadgeMainNew = value;
			NotifyProperty("IsShowBadgeMainNew", value);
		}
	}

	public bool IsShowTimePackageNewbie
	{
		get { return _isShowTimePackageNewbie; }
		set
		{
			_isShowTimePackageNewbie = value;
			NotifyProperty("IsShowTimePackageNewbie", value);
		}
	}

	/// <summary>
	/// Set from SpecialShopService in OnCheckShowTimeNewbie; null means there is no newbie package
	/// and the time package indicator is hidden.
	/// </summary>
	public UserSpecialShop CurSpecialShop
	{
		get { return _curSpecialShop; }
		set
		{
			_curSpecialShop = value;
			NotifyProperty("CurSpecialShop", value);
		}
	}

	private bool _isShowBadgeNewInShop;
	private bool _isShowBadgeNewInSpecialShop;

	/// <summary>
	/// Sale badges have no seen key: they show for as long as any configured window contains the
	/// current time.
	/// </summary>
	private bool IsShowBadgeSale()
	{
		if (!AppSetting.IsShowBadgeSaleInShop)
		{
			return false;
		}

		foreach (ItemDateTime showBadgeSaleInShopDate in AppSetting.ShowBadgeSaleInShopDateList)
		{
			if (TimeHelper.InDate(showBadgeSaleInShopDate.StartDate, showBadgeSaleInShopDate.EndDate))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Same scheme as IsShowBadgeNew: the first active, unseen window wins and its key stays in
	/// currentKeyInShop for SaveNewShop.
	/// </summary>
	private bool IsShowBadgeNewShop()
	{
		if (!AppSetting.IsShowBadgeNewInShop)
		{
			return false;
		}

		foreach (ItemDateTime showBadgeNewInShopDate in AppSetting.ShowBadgeNewInShopDateList)
		{
			currentKeyInShop = GameDefine.CHECK_BADGE_NEW_IN_SHOP +
			                   showBadgeNewInShopDate.StartDate.ToString().Substring(0, 6) +
			                   showBadgeNewInShopDate.EndDate.ToString().Substring(0, 6);
			if (TimeHelper.InDate(showBadgeNewInShopDate.StartDate, showBadgeNewInShopDate.EndDate) &&
			    !userPreference.GetBool(currentKeyInShop))
			{
				return true;
			}
		}

		return false;
	}

	private bool IsShowBadgeNewSpecialShop()
	{
		if (!AppSetting.IsShowBadgeNewInSpecialShop)
		{
			return false;
		}

		foreach (ItemDateTime showBadgeNewInSpecialShopDate in AppSetting.ShowBadgeNewInSpecialShopDateList)
		{
			currentKeyInSpecialShop = GameDefine.CHECK_BADGE_NEW_IN_SPECIAL_SHOP +
			                          showBadgeNewInSpecialShopDate.StartDate.ToString().Substring(0, 6) +
			                          showBadgeNewInSpecialShopDate.EndDate.ToString().Substring(0, 6);
			if (TimeHelper.InDate(showBadgeNewInSpecialShopDate.StartDate, showBadgeNewInSpecialShopDate.EndDate) &&
			    !userPreference.GetBool(currentKeyInSpecialShop))
			{
				return true;
			}
		}

		return false;
	}

	private bool IsShowBadgeSaleSpecialShop()
	{
		if (!AppSetting.IsShowBadgeSaleInSpecialShop)
		{
			return false;
		}

		foreach (ItemDateTime showBadgeSaleInSpecialShopDate in AppSetting.ShowBadgeSaleInSpecialShopDateList)
		{
			if (TimeHelper.InDate(showBadgeSaleInSpecialShopDate.StartDate, showBadgeSaleInSpecialShopDate.EndDate))
			{
				return true;
			}
		}

		return false;
	}

	#region NewInExchinge

	/// <summary>
	/// Each key holds the window last checked by its method; an empty key makes the matching Save
	/// method skip the preference write.
	/// </summary>
	private string currentKeyInShop = string.Empty;
	private string currentKeyInTicket = string.Empty;
	private string currentKeyInStamp = string.Empty;
	private string currentKeyInSpecialShop = string.Empty;
	private string currentKeyInArenaMedal = string.Empty;
	private string currentKeyInRareMedal = string.Empty;
	private string currentKeyInRuneShop = string.Empty;
	private string currentKeyInHeroesChallengeMedal = string.Empty;

	/// <summary>
	/// Besides the setting flag and the window list, this needs MISSION_4 unlocked, or
	/// MISSION_VER2_13 under the V2 flow.
	/// </summary>
	private bool IsShowBadgeNewTicket()
	{
		if (!AppSetting.IsShowBadgeNewInExchangeTicket)
		{
			return false;
		}

		if (!VersionControl.IsApplyPushMissionV2)
		{
			if (!missionService.CheckUnlockState(GameDefine.MISSION_4))
			{
				return false;
			}
		}
		else
		{
			if (!missionService.CheckUnlockState(GameDefine.MISSION_VER2_13))
			{
				return false;
			}
		}

		foreach (ItemDateTime showBadgeNewInExchangeTicketDate in AppSetting.ShowBadgeNewInExchangeTicketDateList)
		{
			currentKeyInTicket = GameDefine.CHECK_BADGE_NEW_IN_EXCHANGE_TICKET +
			                     showBadgeNewInExchangeTicketDate.StartDate.ToString().Substring(0, 6) +
			                     showBadgeNewInExchangeTicketDate.EndDate.ToString().Substring(0, 6);
			if (TimeHelper.InDate(showBadgeNewInExchangeTicketDate.StartDate, showBadgeNewInExchangeTicketDate.EndDate) &&
			    !userPreference.GetBool(currentKeyInTicket))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// The unlock gate is MISSION_4, or MISSION_VER2_10 under the V2 flow, the same mission that
	/// gates the stamp notification.
	/// </summary>
	private bool IsShowBadgeNewStamp()
	{
		if (!AppSetting.IsShowBadgeNewInExchangeStamp)
		{
			return false;
		}

		if (!VersionControl.IsApplyPushMissionV2)
		{
			if (!missionService.CheckUnlockState(GameDefine.MISSION_4))
			{
				return false;
			}
		}
		else
		{
			if (!missionService.CheckUnlockState(GameDefine.MISSION_VER2_10))
			{
				return false;
			}
		}

		foreach (ItemDateTime showBadgeNewInExchangeStampDate in AppSetting.ShowBadgeNewInExchangeStampDateList)
		{
			currentKeyInStamp = GameDefine.CHECK_BADGE_NEW_IN_EXCHANGE_STAMP +
			                    showBadgeNewInExchangeStampDate.StartDate.ToString().Substring(0, 6) +
			                    showBadgeNewInExchangeStampDate.EndDate.ToString().Substring(0, 6);
			if (TimeHelper.InDate(showBadgeNewInExchangeStampDate.StartDate, showBadgeNewInExchangeStampDate.EndDate) &&
			    !userPreference.GetBool(currentKeyInStamp))
			{
				return true;
			}
		}

		return false;
	}

	private bool IsShowBadgeNewArenaMedal()
	{
		if (!AppSetting.IsShowBadgeNewInExchangeArenaMedal)
		{
			return false;
		}

		// Only the V2 flow adds an unlock gate (MISSION_VER2_18); without that flow the badge
		// depends only on the settings and dates. The heroes challenge and rune shop checks use
		// the same gate.
		if (VersionControl.IsApplyPushMissionV2)
		{
			if (!missionService.CheckUnlockState(GameDefine.MISSION_VER2_18))
			{
				return false;
			}
		}

		foreach (ItemDateTime showBadgeNewInExchangeArenaMedalDate in AppSetting.ShowBadgeNewInExchangeArenaMedalDateList)
		{
			currentKeyInArenaMedal = GameDefine.CHECK_BADGE_NEW_IN_EXCHANGE_ARENA_MEDAL +
			                         showBadgeNewInExchangeArenaMedalDate.StartDate.ToString().Substring(0, 6) +
			                         showBadgeNewInExchangeArenaMedalDate.EndDate.ToString().Substring(0, 6);
			if (TimeHelper.InDate(showBadgeNewInExchangeArenaMedalDate.StartDate,
				    showBadgeNewInExchangeArenaMedalDate.EndDate) &&
			    !userPreference.GetBool(currentKeyInArenaMedal))
			{
				return true;
			}
		}

		return false;
	}

	private bool IsShowBadgeNewHeroesChallengeMedal()
	{
		if (!AppSetting.IsShowBadgeNewInExchangeHeroesChallengeMedal)
		{
			return false;
		}

		if (VersionControl.IsApplyPushMissionV2)
		{
			if (!missionService.CheckUnlockState(GameDefine.MISSION_VER2_18))
			{
				return false;
			}
		}

		foreach (ItemDateTime showBadgeNewInExchangeHeroesChallengeMedalDate in AppSetting
			.ShowBadgeNewInExchangeHeroesChallengeMedalDateList)
		{
			currentKeyInHeroesChallengeMedal = GameDefine.CHECK_BADGE_NEW_IN_EXCHANGE_HEROES_CHALLENGE_MEDAL +
			                                   showBadgeNewInExchangeHeroesChallengeMedalDate.StartDate.ToString().Substring(0, 6) +
			                                   showBadgeNewInExchangeHeroesChallengeMedalDate.EndDate.ToString().Substring(0, 6);
			if (TimeHelper.InDate(showBadgeNewInExchangeHeroesChallengeMedalDate.StartDate,
				    showBadgeNewInExchangeHeroesChallengeMedalDate.EndDate) &&
			    !userPreference.GetBool(currentKeyInHeroesChallengeMedal))
			{
				return true;
			}
		}

		return false;
	}

	private bool IsShowBadgeNewRuneShop()
	{
		if (!AppSetting.IsShowBadgeNewInRuneShop)
		{
			return false;
		}

		if (VersionControl.IsApplyPushMissionV2)
		{
			if (!missionService.CheckUnlockState(GameDefine.MISSION_VER2_18))
			{
				return false;
			}
		}

		foreach (ItemDateTime showBadgeNewInRuneShopDate in AppSetting.ShowBadgeNewInRuneShopDateList)
		{
			currentKeyInRuneShop = GameDefine.CHECK_BADGE_NEW_IN_RUNE_SHOP +
			                       showBadgeNewInRuneShopDate.StartDate.ToString().Substring(0, 6) +
			                       showBadgeNewInRuneShopDate.EndDate.ToString().Substring(0, 6);
			if (TimeHelper.InDate(showBadgeNewInRuneShopDate.StartDate, showBadgeNewInRuneShopDate.EndDate) &&
			    !userPreference.GetBool(currentKeyInRuneShop))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// No mission gate: only the setting flag, the date windows and the seen key decide.
	/// </summary>
	private bool IsShowBadgeNewRareMedal()
	{
		if (!AppSetting.IsShowBadgeNewInExchangeRareMedal)
		{
			return false;
		}

		foreach (ItemDateTime showBadgeNewInExchangeRareMedalDate in AppSetting.ShowBadgeNewInExchangeRareMedalDateList)
		{
			currentKeyInRareMedal = GameDefine.CHECK_BADGE_NEW_IN_EXCHANGE_RARE_MEDAL +
			                        showBadgeNewInExchangeRareMedalDate.StartDate.ToString().Substring(0, 6) +
			                        showBadgeNewInExchangeRareMedalDate.EndDate.ToString().Substring(0, 6);
			if (TimeHelper.InDate(showBadgeNewInExchangeRareMedalDate.StartDate,
				    showBadgeNewInExchangeRareMedalDate.EndDate) &&
			    !userPreference.GetBool(currentKeyInRareMedal))
			{
				return true;
			}
		}

		return false;
	}

	#endregion

	#region TimePackageNewbie

	private bool _isShowTimePackageNewbie;
	private UserSpecialShop _curSpecialShop;

	/// <summary>
	/// An active newbie package replaces the special shop badges, so its new and sale flags are
	/// both cleared while the package is shown.
	/// </summary>
	public void OnCheckShowTimeNewbie()
	{
		CurSpecialShop = SF.Get<SpecialShopService>().GetSpecialGachaNewbie();

		if (CurSpecialShop != null)
		{
			IsShowTimePackageNewbie = true;
			IsShowBadgeNewInSpecialShop = false;
			IsShowBadgeSaleInSpecialShop = false;
		}
		else
		{
			IsShowTimePackageNewbie = false;
		}
	}

	#endregion

	//Check
	public void OnCheckShowBadgeButtonShop()
	{
		// Recomputes every shop and exchange flag, then the two aggregates; nothing changes while
		// the footer gate fails. Special shop flags are recomputed only when there is no newbie
		// package, so they stay cleared while one exists. Main sale shows only when no new badge
		// does. Example: shop new false, ticket new true and shop sale true give main new true and
		// main sale false.
		if (!OnCheckShowBadgeInFooter())
		{
			return;
		}

		OnCheckShowTimeNewbie();
		if (!IsShowTimePackageNewbie)
		{
			IsShowBadgeNewInSpecialShop = IsShowBadgeNewSpecialShop();
			IsShowBadgeSaleInSpecialShop = IsShowBadgeSaleSpecialShop();
		}

		IsShowBadgeNewInShop = IsShowBadgeNewShop();
		IsShowBadgeNewInTicket = IsShowBadgeNewTicket();
		IsShowBadgeNewInStamp = IsShowBadgeNewStamp();
		IsShowBadgeNewInArenaMedal = IsShowBadgeNewArenaMedal();
		IsShowBadgeSaleInShop = IsShowBadgeSale();
		IsShowBadgeNewInRareMedal = IsShowBadgeNewRareMedal();
		IsShowBadgeNewInRuneShop = IsShowBadgeNewRuneShop();
		IsShowBadgeNewInHeroesChallengeMedal = IsShowBadgeNewHeroesChallengeMedal();
		IsShowBadgeMainNew = IsShowBadgeNewInShop || IsShowBadgeNewInSpecialShop || IsShowBadgeNewInTicket ||
		                     IsShowBadgeNewInStamp ||
		                     IsShowBadgeNewInArenaMedal || IsShowBadgeNewInRareMedal || IsShowBadgeNewInRuneShop ||
		                     IsShowBadgeNewInHeroesChallengeMedal;
		if (!IsShowBadgeMainNew)
		{
			IsShowBadgeMainSale = IsShowBadgeSaleInShop || IsShowBadgeSaleInSpecialShop;
		}
		else
		{
			IsShowBadgeMainSale = false;
		}
	}

	/// <summary>
	/// Marks the current shop window as seen and clears its flag, then refreshes all shop badges if
	/// button 3 is unlocked, so the aggregates drop as well. The other Save methods follow the same
	/// steps with their own flag and key.
	/// </summary>
	public void SaveNewShop()
	{
		if (IsShowBadgeNewInShop && !currentKeyInShop.Equals(string.Empty))
		{
			userPreference.SetBool(currentKeyInShop, true);
			IsShowBadgeNewInShop = false;
			currentKeyInShop = string.Empty;
		}

		if (!FooterButtons[3].LockBtn.activeInHierarchy)
		{
			OnCheckShowBadgeButtonShop();
		}
	}

	public void SaveNewSpecialShop()
	{
		if (IsShowBadgeNewInSpecialShop && !currentKeyInSpecialShop.Equals(string.Empty))
		{
			userPreference.SetBool(currentKeyInSpecialShop, true);
			IsShowBadgeNewInSpecialShop = false;
			currentKeyInSpecialShop = string.Empty;
		}

		if (!FooterButtons[3].LockBtn.activeInHierarchy)
		{
			OnCheckShowBadgeButtonShop();
		}
	}

	public void SaveNewTicket()
	{
		if (IsShowBadgeNewInTicket && !currentKeyInTicket.Equals(string.Empty))
		{
			userPreference.SetBool(currentKeyInTicket, true);
			IsShowBadgeNewInTicket = false;
			currentKeyInTicket = string.Empty;
		}

		if (!FooterButtons[3].LockBtn.activeInHierarchy)
		{
			OnCheckShowBadgeButtonShop();
		}
	}

	public void SaveNewStamp()
	{
		if (IsShowBadgeNewInStamp && !currentKeyInStamp.Equals(string.Empty))
		{
			userPreference.SetBool(currentKeyInStamp, true);
			IsShowBadgeNewInStamp = false;
			currentKeyInStamp = string.Empty;
		}

		if (!FooterButtons[3].LockBtn.activeInHierarchy)
		{
			OnCheckShowBadgeButtonShop();
		}
	}

	public void SaveNewArenaMedal()
	{
		if (IsShowBadgeNewInArenaMedal && !currentKeyInArenaMedal.Equals(string.Empty))
		{
			userPreference.SetBool(currentKeyInArenaMedal, true);
			IsShowBadgeNewInArenaMedal = false;
			currentKeyInArenaMedal = string.Empty;
		}

		if (!FooterButtons[3].LockBtn.activeInHierarchy)
		{
			OnCheckShowBadgeButtonShop();
		}
	}

	public void SaveNewHeroesChallengeMedal()
	{
		if (IsShowBadgeNewInHeroesChallengeMedal && !currentKeyInHeroesChallengeMedal.Equals(string.Empty))
		{
			userPreference.SetBool(currentKeyInHeroesChallengeMedal, true);
			IsShowBadgeNewInHeroesChallengeMedal = false;
			currentKeyInHeroesChallengeMedal = string.Empty;
		}

		if (!FooterButtons[3].LockBtn.activeInHierarchy)
		{
			OnCheckShowBadgeButtonShop();
		}
	}

	public void SaveNewRareMedal()
	{
		if (IsShowBadgeNewInRareMedal && !currentKeyInRareMedal.Equals(string.Empty))
		{
			userPreference.SetBool(currentKeyInRareMedal, true);
			IsShowBadgeNewInRareMedal = false;
			currentKeyInRareMedal = string.Empty;
		}

		if (!FooterButtons[3].LockBtn.activeInHierarchy)
		{
			OnCheckShowBadgeButtonShop();
		}
	}

	public void SaveNewRuneShop()
	{
		if (IsShowBadgeNewInRuneShop && !currentKeyInRuneShop.Equals(string.Empty))
		{
			userPreference.SetBool(currentKeyInRuneShop, true);
			IsShowBadgeNewInRuneShop = false;
			currentKeyInRuneShop = string.Empty;
		}

		if (!FooterButtons[3].LockBtn.activeInHierarchy)
		{
			OnCheckShowBadgeButtonShop();
		}
	}

	private bool _isShowBadgeSaleInShop;
	private bool _isShowBadgeSaleInSpecialShop;
	private bool _isShowBadgeMainSale;
	private bool _isShowBadgeMainNew;
	private bool _isShowBadgeNewInTicket;
	private bool _isShowBadgeNewInStamp;
	private bool _isShowBadgeNewInArenaMedal;
	private bool _isShowBadgeNewInHeroesChallengeMedal;
	private bool _isShowBadgeNewInRuneShop;
	private bool _isShowBadgeNewInRareMedal;

	/// <summary>
	/// Shared footer gate: false while the gating mission exists and is neither COMPLETED nor DONE,
	/// or while the tutorial runs; a missing mission passes. Example: status COMPLETED outside the
	/// tutorial gives true, though the gacha setters, which need DONE, still clear their badges.
	/// </summary>
	private bool OnCheckShowBadgeInFooter()
	{
		UserMission userMission;
		if (!VersionControl.IsApplyPushMissionV2)
		{
			userMission = missionService.GetUserMission(GameDefine.MISSION_4);
		}
		else
		{
			userMission = missionService.GetUserMission(GameDefine.MISSION_VER2_5);
		}

		if (userMission != null && userMission.StatusType != MissionStatusTypeEnum.COMPLETED &&
		    userMission.StatusType != MissionStatusTypeEnum.DONE)
		{
			return false;
		}

		if (TutorialService.IsTutorial())
		{
			return false;
		}

		return true;
	}

	#region FreeGachaButtonNotify

	//Variable
	public AnimationBage5StarGacha Bage5StarGacha;
	public AnimationBage5StarGacha BadgeGachaFree;
	private float _alphaBadgeGachaFriend;
	private float _alphaBadgeGachaFree;

	public float AlphaBadgeGachaFriend
	{
		get { return _alphaBadgeGachaFriend; }
		set
		{
			_alphaBadgeGachaFriend = value;
			NotifyProperty("AlphaBadgeGachaFriend", value);
		}
	}

	/// <summary>
	/// Whatever alpha is requested, the free gacha badge stays at 0 while the new-gacha or 5-star
	/// badge is active, so it never shows over them.
	/// </summary>
	public float AlphaBadgeGachaFree
	{
		get { return _alphaBadgeGachaFree; }
		set
		{
			_alphaBadgeGachaFree = value;

			if (IsShowNewGacha || IsGachaMonster5Star)
			{
				_alphaBadgeGachaFree = 0;
			}

			NotifyProperty("AlphaBadgeGachaFree", _alphaBadgeGachaFree);
		}
	}

	#endregion

	#endregion

	#endregion

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Stops the polling coroutine by the name it was started with.
		StopCoroutine("CheckGachaFree");
	}

	/// <summary>
	/// Unlike the static ToogltFooterLock, this works on each button through LockButton instead of
	/// on the canvas group.
	/// </summary>
	public void LockFooter(bool isLock)
	{
		for (int i = 0; i < FooterButtons.Length; i++)
		{
			FooterButtons[i].LockButton(isLock, false, false);
		}
	}
}
