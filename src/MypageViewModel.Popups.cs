/*
 * Decides which popups, dialogs and badges the my-page scene shows, using service data, stored
 * preferences and mission state. OnCheckLoginBonus is the main entry and runs the checks in a
 * fixed order: login stamps, pass bonus, shop packages, area intro, news, helper summary, rewards,
 * special shop, gacha campaigns and mission starts. Many checks depend on a gate mission chosen by
 * IsApplyPushMissionV2. Many show-once rules rest on UserPreferenceService keys or
 * CommonLogicManager flags that one method reads and another sets. Dialog close callbacks come
 * back into this class to release the header's BlockScreen, refresh badges or show the next lease
 * reward, while Search keeps the multiplayer room badge current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public partial class MypageViewModel : SceneContext
{
	/// <summary>
	/// Sets ShowBadgeMultiRoom from whether a joinable room exists, and only while the my-page
	/// scene is current; when offline it just clears the badge. StopSearch cancels pending Invoke
	/// calls made by this method's name.
	/// </summary>
	public void Search()
	{
		ContextEnum context = SceneManager.Instance.CurrentState.ContextEnum;
		if(context != ContextEnum.SCENE_MYPAGE)return;
		if(Application.internetReachability !=  NetworkReachability.NotReachable)
		{
			
			if(AppData.GameSetting.SearchRoomRealTime())
			{			
				// When a service exists but is neither open nor connecting, this call only starts
				// the connection and hides the badge; the room search itself waits for a later
				// Search call.
				if(MultiManager._Instance.Service != null && !MultiManager._Instance.Service.IsOpenOrConnecting)
				{
					MultiManager._Instance.Connect(true); 
					ShowBadgeMultiRoom = false;
					return;
				}
				// The callbacks are assigned, replacing any earlier handler, and StopSearch clears
				// them again.
				MultiManager._Instance.OnSearchRoomCallback = new Action<Gameprotobuf.ShownRoom>(OnSearchRoomResult);
				MultiManager._Instance.OnSearchRoomNoResult = new Action(OnFailSearchRoom);
				MultiManager._Instance.SearchRoom(roomSetting, false);
			}
			else
			{
				TeamService tsrv = SF.Get<TeamService>();
				// An invalid current team stops the fallback search and leaves the badge
				// unchanged.
				BusinessResultData valierTeam = tsrv.IsValidTeam(tsrv.GetCurrentTeam().Id);
				if (valierTeam.result != BusinessResult.SUCCESS)return;
				// The API search passes the level of the current team's first monster. Its bool
				// result becomes the badge directly, and an error response hides the badge.
				APIMultiSearchRoom api = new APIMultiSearchRoom(false,0,999, tsrv.GetCurrentTeam().UserMonsterList[0].Level, null, false, null);
				api.OnComplete = delegate(bool result) {
					ShowBadgeMultiRoom = result;
				};
				api.OnErrorGUI = delegate(APIBase<bool> api2, string s) {
					ShowBadgeMultiRoom = false;
				};
				api.Request();
			}			
		}
		else
		{
			ShowBadgeMultiRoom = false;
		}
	}

	public void OnSearchRoomResult(Gameprotobuf.ShownRoom room)
	{
		ShowBadgeMultiRoom = true;
	}
	public void OnFailSearchRoom()
	{
		ShowBadgeMultiRoom = false;
	}
	/// <summary>
	/// Detaches both room-search callbacks so a late result no longer changes the badge, and
	/// cancels any pending Invoke of Search on this component.
	/// </summary>
	public void StopSearch()
	{
		MultiManager._Instance.OnSearchRoomCallback = null;
		MultiManager._Instance.OnSearchRoomNoResult = null;
		CancelInvoke("Search");
	}
	/// <summary>
	/// Rebuilds the package list from the shop service and opens the one-time package dialog for
	/// its first entry only; closing that dialog runs OnEndBuyPackage.
	/// </summary>
	public void CheckShopPackage()
	{
		listPackageShop.Clear();
		listPackageShop.AddRange(popupShopService.GetAvailablePopup());
		if (listPackageShop.Count > 0)
		{
			SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_ONE_TIME_PACKAGE, DialogContext.CreateCallBacks(OnEndBuyPackage), listPackageShop[0]);
		}
	}
	/// <summary>
	/// Restores the header after the package dialog, syncs user data and refreshes the one-time
	/// banner; the rental check only runs when that banner ends up hidden.
	/// </summary>
	public void OnEndBuyPackage(params object[] args)
	{
		SceneManager.Instance.HeaderViewModel.IsShowChangeDiamond = true;
		SceneManager.Instance.HeaderViewModel.BlockScreen = false;
		UserDataSyncService.InvokeIfNeeded();
		CheckBannerOneTimeShop();
		if(!IsShowOneTimeBanner)
			OnCheckMonsterRental();
	}
	public void OnShowPopupIntroduceArea()
	{
		// The stored area id decides the intro popup; an empty value and the values "0" and "2"
		// show nothing.
		string newAreaRewardId = SF.Get<UserPreferenceService>().GetString(GameDefine.SHOW_POPUP_INTRODUCE_AREA_REWARD_ID, string.Empty);
		if (!string.IsNullOrEmpty(newAreaRewardId) && !newAreaRewardId.Equals("0"))
		{
			if (newAreaRewardId.Equals("2"))
				return;
			AppData.MasterArea masterArea = SF.Get<AreaService>().GetMasterArea(newAreaRewardId);
			if (masterArea != null && masterArea.IsShowPopupIntroduce)
			{
				// The screen stays blocked until OnEndShowPopupIntroduce runs when the dialog
				// closes.
				SceneManager.Instance.HeaderViewModel.BlockScreen = true;
				SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_INTRODUCE_AREA_REWARD, DialogContext.CreateCallBacks(OnEndShowPopupIntroduce), masterArea);
			}
		}
	}
	public void OnEndShowPopupIntroduce(params object[] args)
	{
		SceneManager.Instance.HeaderViewModel.BlockScreen = false;
	}
	/// <summary>
	/// Sets isShowNewsDialog for OnShowNewsDialog by comparing calendar days, not times: both
	/// timestamps are cut to their date, so playing at 23:50 and returning at 00:10 counts as a new
	/// day. ShowDate acts as a force time. Before it, the news is raised on each new day and
	/// isShowForceAlready is reset; from it on, a new day raises the news and marks it forced.
	/// Without both a user record and an app setting nothing changes.
	/// </summary>
	public static void OnCheckShowNews()
	{	
		CRUD<AppData.UserInfo> userInfoCrud = CRUDFactory.GetCRUDByModel<AppData.UserInfo>();
		AppData.MasterAppSetting appSetting = CRUDFactory.GetCRUDByModel<AppData.MasterAppSetting>().FindOne();
		AppData.UserInfo userInfo = userInfoCrud.FindOne();
		if(userInfo != null && appSetting != null)
		{
			DateTime lastPlayTime = TimeHelper.ConvertTickToDayTime(userInfo.LastPlayDate);
			long currentTime = TimeHelper.CurrentTimeStamp();
			DateTime timeInUtc = TimeHelper.ConvertTickToDayTime(currentTime);
			long forceTime = appSetting.ShowDate;
			if (currentTime < forceTime)
			{
				if(DateTime.Parse(lastPlayTime.ToShortDateString())<DateTime.Parse(timeInUtc.ToShortDateString()))
				{
					CommonLogicManager.Instance.isShowNewsDialog = true;
				}
				CommonLogicManager.Instance.isShowForceAlready = false;
			}
			else
			if(currentTime >= forceTime)
			{
				if(DateTime.Parse(lastPlayTime.ToShortDateString())<DateTime.Parse(timeInUtc.ToShortDateString()))
				{
					CommonLogicManager.Instance.isShowNewsDialog = true;
					CommonLogicManager.Instance.isShowForceAlready = true;
				}
				else
				if(!CommonLogicManager.Instance.isShowForceAlready)
				{
					// A later visit on the same day after the force time forces the news once,
					// only when today matches the force date's calendar day.
					DateTime forceDate = TimeHelper.ConvertTickToDayTime(forceTime);
					if(DateTime.Parse(forceDate.ToShortDateString())==DateTime.Parse(timeInUtc.ToShortDateString()))
					{
						CommonLogicManager.Instance.isShowNewsDialog = true;
						CommonLogicManager.Instance.isShowForceAlready = true;
					}
				}
			}
		}
	}
	/// <summary>
	/// Sorts the available news newest first and shows the badge when the stored last-read time is
	/// older than the newest start date. Example: last read 100 and newest start 150 gives a badge;
	/// a last read of 150 or more clears it, and so does an empty list. The news dialog also uses
	/// this method as its close callback.
	/// </summary>
	public void CheckShowBadgeNews(params object[] args)
	{
		NewsService newsService = SF.Get<NewsService>();
		List<AppData.MasterNews> newsListAvailable = newsService.GetAllNewsAvailable().OrderByDescending(s => s.StartDate).ToList();
		long lastTimeReadNews = userPreferenceService.GetLong(GameDefine.LAST_READ_NEWS_TIME, 0L);
		if (newsListAvailable.Count() > 0 && lastTimeReadNews< newsListAvailable[0].StartDate)
		{
			IsShowBadgeNews = true;
		}
		else
		{
			IsShowBadgeNews = false;
		}
	}
	/// <summary>
	/// Shows the news dialog only when OnCheckShowNews raised the flag, outside the tutorial, and
	/// once the gate mission (picked by IsApplyPushMissionV2) is done or absent.
	/// </summary>
	void OnShowNewsDialog()
	{		
		if(!CommonLogicManager.Instance.isShowNewsDialog)return;
		AppData.UserMission mission;
		if(!IsApplyPushMissionV2)
			mission    = missionService.GetUserMission(GameDefine.MISSION_4);
		else
			mission    = missionService.GetUserMission(GameDefine.MISSION_VER2_5);
		if (TutorialService.IsTutorial() || (mission != null && mission.StatusType != MissionStatusTypeEnum.DONE)) return;
		NewsService newsService = SF.Get<NewsService>();
		List<AppData.MasterNews> newsListAvailable = newsService.GetAllNewsAvailable();
		if (newsListAvailable.Count <= 0) return;
		SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_NEWS, DialogContext.CreateCallBacks(CheckShowBadgeNews), null);
		// Clearing the flag after opening stops the dialog from reopening on the next pass until
		// OnCheckShowNews raises the flag again.
		CommonLogicManager.Instance.isShowNewsDialog = false;
	}
	
	/// <summary>
	/// Shows one summary dialog of helper uses, good jobs and new friend requests. It uses the same
	/// flag, tutorial and mission gates as the news dialog, but with the first gate mission.
	/// </summary>
	void OnShowHelperAndFriendRequest()
	{
		if(!CommonLogicManager.Instance.isShowHelperAndRequest)return;
		AppData.UserMission mission;
		if(!IsApplyPushMissionV2)
			mission    = missionService.GetUserMission(GameDefine.MISSION_1);
		else
			mission    = missionService.GetUserMission(GameDefine.MISSION_VER2_1);
		if (TutorialService.IsTutorial() || (mission != null && mission.StatusType != MissionStatusTypeEnum.DONE)) return;
		int helperTime 	  	 =  userPreferenceService.GetHelpedTime();
		int goodJob		  	 =	userPreferenceService.GetNumGoodJob();
		int goodJobTotal 	 = userInfoService.FindOne().GoodJob;
		int requestTotal     = userFriendService.GetNewRequestUser();
		// Good jobs count only when both the preference count and the user's total are positive.
		// Example: helperTime 0, goodJob 3, goodJobTotal 0 and no requests shows nothing.
		if(helperTime > 0 || (goodJob > 0 && goodJobTotal > 0) || requestTotal > 0)
		{
			SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_SHOW_HELPER_GJ, DialogContext.CreateCallBacks(ClearFriendPoint), helperTime, goodJob, requestTotal);
		}
	}

	public void ClearFriendPoint(params object[] args)
	{
		userPreferenceService.ClearTempHelper();
	}
	
	/// <summary>
	/// Caches whether an event booking is running now; OnBookingEventClick reads the cached value
	/// to choose the tab.
	/// </summary>
	public void OnCheckBookingPushEvent() 
	{
		IsBookingEventOntime = areaService.IsHaveEventBookingOnTime();
	}

	public void OnBookingEventClick() // khi bấm vào popup event booking!
	{
		// When BlockBooking is active, the click shows the push-mission lock message, and only if
		// _pushMission13 is set; otherwise the guerrilla area opens on the current or future tab.
		if(!BlockBooking.activeInHierarchy)
		{
			if(IsBookingEventOntime)
			{			
				// trong thời gian active event booking rồi.
				SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_GUERRILLA_AREA, SceneGuellaAreaViewModel.GuerrillaTab.Current);

			}else
			{
				// event chưa bắt đầu
				SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_GUERRILLA_AREA, SceneGuellaAreaViewModel.GuerrillaTab.Future);
			}
		}
		else if (_pushMission13 != null)
		{
			SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MESSAGE_PUSH_MISSION, null, GameDefine.BLOCK_BOOKING_TITLE, string.Format(GameDefine.BLOCK_EDIT_TEAM_MSG, _pushMission13.PopupStartTitle), _pushMission13);
		}
		
	}

	/// <summary>
	/// Hiding restores the quest-event badge and, when that badge is off, the time-event flag from
	/// the saved pre-values. It then turns the guide arrow back on in two cases: when the cached
	/// push mission is a quest or event-init clearance, or, without v2 push missions, when a
	/// guerrilla mission exists and the badge was on. Showing only resets IsBackScene.
	/// </summary>
	public void ActiveModuleEnterBattle(bool isActive = true)
	{
		if(!isActive)
		{
			IsShowQuestEventBadge = preShowBadgeCheck;
			if(!IsShowQuestEventBadge)
		        IsShowTimeEvent = preShowTimeEvent;
			if (_pushMissionCache != null )
			{
				if (_pushMissionCache.ConditionType == MissionConditionTypeEnum.QUEST_CLEAR 
				    || _pushMissionCache.ConditionType == MissionConditionTypeEnum.QUEST_CLEAR_MULTI 
				    || _pushMissionCache.ConditionType == MissionConditionTypeEnum.CLEAR_STAGE_EVENT_INIT)
				{
					IsShowArrow = true;
				}
				
			}

			if (!IsApplyPushMissionV2)
			{
				if (MissionGuerrilla != null   	&& preShowBadgeCheck )
					IsShowArrow = true;
			}

		}
		else
		{
			IsBackScene = false;
		}

		IsShowModuleEnterBattle = isActive;

		if (IsShowModuleEnterBattle)
		{
			EnterBattleControl.ShowEnterBattle();
		}
		else
		{
			EnterBattleControl.HideEnterBattle();

		}
	}
	/// <summary>
	/// Runs every my-page popup check in a fixed order, which is the order in which the calls reach
	/// SceneManager. Passing false for isShowNews skips only the news dialog.
	/// </summary>
	private void OnCheckLoginBonus(bool isShowNews = true)
	{
		// chưa nhận quà online
		if (loginService.HaveNewGift && loginService.GifInfo != null)
		{
			// nhận quà xong xóa badge
			loginService.ClearNotification();
		}

		// quà comback và quà điểm danh
		OnCheckLoginStamp();
		OnCheckLoginStampComeBack();

		CheckRewardPassBonus();
		CheckRewardGrowthPack();
		CheckShopPackage();
		OnShowPopupIntroduceArea();

		if (isShowNews) 				OnShowNewsDialog();

		OnShowHelperAndFriendRequest();


		if (IsUnlockArena)
		{
			ShowStartEndGachi(false);
		}

		ShowReward();

		if (VersionControl.IsApplyPushMissionV2)
		{
			// When this shows the intro it sets SHOW_INTRODUCE_AFTER_GACHA_NEWBIE, so the
			// identical check after the special-shop dialog below fires only when the mission lock
			// stopped this one.
			ShowPopupIntro4AfterPushMission13();
			//kiểm tra đã show Special Shop Gacha Newbie lần đầu hay chưa
			bool isShownDialogGachaSpecialShop = SF.Get<UserPreferenceService>().GetBool("IsShowDialogGachaSpecialShop", false);
			// Once this preference is set, no lookup happens and UserSpecialShop keeps whatever
			// value it already held.
			if (!isShownDialogGachaSpecialShop)
			{
				UserSpecialShop = SF.Get<SpecialShopService>().IsHaveNewGachaNewbie();
				if(UserSpecialShop == null)
				{
					//kiểm tra có Special Shop Gacha Newbie hay không
					UserSpecialShop = SF.Get<SpecialShopService>().GetSpecialGachaNewbieUnlock();
				}
			}

			if (UserSpecialShop != null)
			{
				SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GACHA_SPECIAL_SHOP, null, UserSpecialShop);
				if (_isShowIntroduceGame && 
				    !SF.Get<UserPreferenceService>().GetBool(GameDefine.SHOW_INTRODUCE_AFTER_GACHA_NEWBIE, false) &&
				    VersionControl.IsBetweenVersion(VersionControl.VERSION_2_2_0))
				{
					SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_INTRO_GAME, null,
														   SF.Get<MasterAppSettingService>().GetConfig<AppData.IntroGameConfig>().IntroResource4);
					SF.Get<UserPreferenceService>().SetBool(GameDefine.SHOW_INTRODUCE_AFTER_GACHA_NEWBIE, true);
				}
			}
		}

		CheckGetGachaCampaign();
		SF.Get<GuildService>().ShowDialogNewbieLeftMypage();

		ShowIntroLowStamina();
		CheckShowPopupStartPushMissionEventInit();
		// The forced battle dialog comes last, after every other check has run.
		if (isForceShowEvraRio)
		{
			SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_BATTLE, DialogContext.CreateCallBacks(OnCloseBattlePopup), IsShowEffectUnlockGachi, true);
		}
	}

	/// <summary>
	/// Shows the fourth intro resource once, guarded by a preference that it sets itself; a locked
	/// mission service skips it entirely.
	/// </summary>
	public void ShowPopupIntro4AfterPushMission13()
	{
		if (missionService.IsLock)
		{
			return;
		}
		if (_isShowIntroduceGame && 
		    !SF.Get<UserPreferenceService>().GetBool(GameDefine.SHOW_INTRODUCE_AFTER_GACHA_NEWBIE, false) &&
		    VersionControl.IsBetweenVersion(VersionControl.VERSION_2_2_0))
		{
			SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_INTRO_GAME, null,
			                                       SF.Get<MasterAppSettingService>().GetConfig<AppData.IntroGameConfig>().IntroResource4);
			SF.Get<UserPreferenceService>().SetBool(GameDefine.SHOW_INTRODUCE_AFTER_GACHA_NEWBIE, true);
		}
	}
	/// <summary>
	/// Opens the start-mission dialog for an event-init push mission and consumes ShowNextMission,
	/// so it opens once each time that flag is raised.
	/// </summary>
	void CheckShowPopupStartPushMissionEventInit()
	{
		if (CommonLogicManager.Instance.ShowNextMission
		    && _pushMissionCache != null && _pushMissionCache.ConditionType == MissionConditionTypeEnum.CLEAR_STAGE_EVENT_INIT)
		{
			CommonLogicManager.Instance.ShowNextMission = false;
			SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_START_MISSION, null, _pushMissionCache);
		}
	}

	/// <summary>
	/// Counts calendar days from the registration date to today's date in Japan time, with the
	/// registration day included, and starts the login-reward appeals once that count reaches
	/// StartAfterNDay (8 without config). Example: registered on the 1st, today the 8th: Days is 7,
	/// plus 1 gives 8, which meets the default.
	/// </summary>
	public void CheckShowApealPOPUP()
	{
		AppData.UserInfo userInfo = SF.Get<UserInfoService>().FindOne();
		if (userInfo == null)
		{
			return;
		}
		DateTime currentRegisterDay = TimeHelper.ConvertTickToDayTime(userInfo.RegisterDate);
		DateTime jpTimeMysteryShop = TimeHelper.GetJPTime();

		DateTime now = new DateTime(currentRegisterDay.Year, currentRegisterDay.Month, currentRegisterDay.Day);
		DateTime expiredToday = new DateTime(jpTimeMysteryShop.Year, jpTimeMysteryShop.Month, jpTimeMysteryShop.Day);
		TimeSpan dayValue = expiredToday - now;

		int nDayOperate = 0;
		AppData.LoginResourceConfig loginResourceConfig = SF.Get<MasterAppSettingService>().GetConfig<AppData.LoginResourceConfig>();
		if (loginResourceConfig != null)
		{
			nDayOperate = loginResourceConfig.StartAfterNDay;
		}
		else
			nDayOperate = 8;


		// Only the first 30 logins get appeals. Login 30 shows the Day30 variant that leads to
		// gacha, earlier logins show the normal variant, and login 15 also offers the special
		// shop. Each appeal is skipped when its stored preference already equals TotalLogin.
		if (userInfo != null && userInfo.TotalLogin < 31)
		{
			if (dayValue.Days + 1 >= nDayOperate)
			{
				if (userInfo.TotalLogin == 30)
				{
					if (userInfo.TotalLogin != SF.Get<UserPreferenceService>().GetInt(GameDefine.SHOW_APEAL_POPUP_LOGIN, 0))
					{
						SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_INTRODUCE_LOGIN_REWARD, DialogContext.CreateCallBacks(OnClickMoveToGacha), ShowIntroduceType.Day30);
					}
				}
				else
				{
					if (userInfo.TotalLogin < 30 && userInfo.TotalLogin != SF.Get<UserPreferenceService>().GetInt(GameDefine.SHOW_APEAL_POPUP_LOGIN, 0))
					{
						SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_INTRODUCE_LOGIN_REWARD, null, ShowIntroduceType.DayNorman);
					}
					if (userInfo.TotalLogin == 15 && userInfo.TotalLogin != SF.Get<UserPreferenceService>().GetInt(GameDefine.SHOW_APEAL_POPUP_SPECIALSHOP, 0))
					{
						SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_ONE_TIME_SPECIAL_SHOP, DialogContext.CreateCallBacks(OnClickMoveToSpecialShop), null);
					}
				}
			}
		}
	}

	public void OnClickMoveToGacha(params object[] args)
	{
		AppData.UserMission mission = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_VER2_5);
		// Gacha opens once the v2 gate mission is cleared, or when the user has no record of it
		// (as the footer leaves it unlocked). Otherwise the lock message is shown.
		if (mission == null || mission.StatusType == MissionStatusTypeEnum.DONE)
		{
			SceneManager.Instance.SwitchState(ContextEnum.SCENE_GACHA);
		}
		else
		{
			SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_MESSAGE_PUSH_MISSION, null, GameDefine.BLOCK_FOOTER_GACHA, string.Format(GameDefine.BLOCK_EDIT_TEAM_MSG, mission.MasterMission.Title), mission.MasterMission);
		}
	}
	
	/// <summary>
	/// Uses the same mission gate as OnClickMoveToGacha but leads to the special shop.
	/// </summary>
	public void OnClickMoveToSpecialShop(params object[] args)
	{
		AppData.UserMission mission = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_VER2_5);
		if (mission == null || mission.StatusType == MissionStatusTypeEnum.DONE)
		{
			SceneManager.Instance.SwitchState(ContextEnum.SCENE_SPECIAL_SHOP);
		}
		else
		{
			SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_MESSAGE_PUSH_MISSION, null, GameDefine.BLOCK_FOOTER_SHOP, string.Format(GameDefine.BLOCK_EDIT_TEAM_MSG, mission.MasterMission.Title), mission.MasterMission);
		}
	}

	/// <summary>
	/// The PvP notice shows when CheckPvp returns zero or more, and never while the arena time text
	/// is visible.
	/// </summary>
	public void CheckPvPNotify()
	{
		if (!IsShowTextArenaTime)
		{
			if(areaService.CheckPvp() >= 0 )
			{
				ShowPvpNotify = true;
			}
			else
			{
				ShowPvpNotify = false;
			}
		}
		else
		{
			ShowPvpNotify = false;
		}
	}

	/// <summary>
	/// Picks the home-screen gacha campaign dialogs for the day; nothing shows while the footer
	/// button at index 2 has its lock object active.
	/// </summary>
	public void CheckGetGachaCampaign()
	{
		var isLockGacha = SceneManager.Instance.MainMenuViewModel.FooterButtons[2].LockBtn.activeSelf;
		if (isLockGacha)
		{
			return;
		}

		AppData.UserGachaCampaign UserCampaignGachaMonster =
			SF.Get<GachaCampaignService>().GetActiveGachaCampaign(GachaCampaignTypeEnum.GACHA_MONSTER_BATCH, GachaShowTypeEnum.HOME);
		AppData.UserGachaCampaign UserCampaignGachaSkill =
			SF.Get<GachaCampaignService>().GetActiveGachaCampaign(GachaCampaignTypeEnum.GACHA_SKILL_FREE, GachaShowTypeEnum.HOME);
		DateTime dateTimeJP = TimeHelper.GetJPTime();
		// The JP day, month and year are joined without separators into a day key. A stored
		// confirm key equal to it means today's confirmation step has already been handled.
		string timeStamp = dateTimeJP.Day.ToString() + dateTimeJP.Month.ToString() + dateTimeJP.Year.ToString();
		bool isConfirm = SF.Get<UserPreferenceService>().GetString(GameDefine.CAMPAIGN_PACKAGE_CONFIRM, string.Empty) == timeStamp ? true : false;
		if (!isConfirm)
		{
			// On a campaign's first day without confirmation there are two outcomes. If the
			// monster preference is 1, the preference is reset, today's key and both campaigns'
			// current days are stored, and the method returns with no dialog. Otherwise the
			// combined confirm dialog opens.
			if ((UserCampaignGachaMonster != null && UserCampaignGachaMonster.CurrentDay == 1) ||
				(UserCampaignGachaSkill != null && UserCampaignGachaSkill.CurrentDay == 1))
			{
				if (UserCampaignGachaMonster != null &&
					SF.Get<UserPreferenceService>().GetInt(GameDefine.CAMPAIGN_GACHA_MONSTER, -1) == 1)
				{
					SF.Get<UserPreferenceService>().SetInt(GameDefine.CAMPAIGN_GACHA_MONSTER, -1);
					SF.Get<UserPreferenceService>().SetString(GameDefine.CAMPAIGN_PACKAGE_CONFIRM, timeStamp);
					if (UserCampaignGachaSkill != null)
					{
						SF.Get<UserPreferenceService>().SetInt(GameDefine.CAMPAIGN_GACHA_SKILL_FREE, UserCampaignGachaSkill.CurrentDay);
					}

					if (UserCampaignGachaMonster != null)
					{
						SF.Get<UserPreferenceService>().SetInt(GameDefine.CAMPAIGN_GACHA_MONSTER_VER2, UserCampaignGachaMonster.CurrentDay);
					}

					return;
				}

				string campaignConfirmStartId = SF.Get<MasterAppSettingService>().GetConfig<AppData.CommonResource>().CampaignImageConfirmStartId;
				SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CG5DAY_CONFIRMSHOW, null, UserCampaignGachaMonster, UserCampaignGachaSkill, campaignConfirmStartId);
			}
			else
			{
				// On other days, each campaign dialog opens when its stored day differs from the
				// current day; the skill dialog also needs the current day not to be in its bought
				// list.
				if ((UserCampaignGachaMonster != null) &&
					SF.Get<UserPreferenceService>().GetInt(GameDefine.CAMPAIGN_GACHA_MONSTER_VER2, -1) != UserCampaignGachaMonster.CurrentDay)
				{
					SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CAMPAIGN_GACHA_5_DAY_MONSTER, null,
														   GachaCampaignTypeEnum.GACHA_MONSTER_BATCH, UserCampaignGachaMonster);
				}

				if ((UserCampaignGachaSkill != null) &&
					SF.Get<UserPreferenceService>().GetInt(GameDefine.CAMPAIGN_GACHA_SKILL_FREE, -1) != UserCampaignGachaSkill.CurrentDay &&
					!UserCampaignGachaSkill.ListBuyGachaDay.Contains(UserCampaignGachaSkill.CurrentDay))
				{
					SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CAMPAIGN_GACHA_5_DAY_SKILL_FREE, null,
														   GachaCampaignTypeEnum.GACHA_SKILL_FREE, UserCampaignGachaSkill);
				}
			}
		}
		else
		{
			// Already confirmed today: the same per-campaign rules as the branch for days other
			// than the first.
			if ((UserCampaignGachaMonster != null) &&
				SF.Get<UserPreferenceService>().GetInt(GameDefine.CAMPAIGN_GACHA_MONSTER_VER2, -1) != UserCampaignGachaMonster.CurrentDay)
			{
				SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CAMPAIGN_GACHA_5_DAY_MONSTER, null,
													   GachaCampaignTypeEnum.GACHA_MONSTER_BATCH, UserCampaignGachaMonster);
			}

			if ((UserCampaignGachaSkill != null) &&
				SF.Get<UserPreferenceService>().GetInt(GameDefine.CAMPAIGN_GACHA_SKILL_FREE, -1) != UserCampaignGachaSkill.CurrentDay &&
				!UserCampaignGachaSkill.ListBuyGachaDay.Contains(UserCampaignGachaSkill.CurrentDay))
			{
				SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CAMPAIGN_GACHA_5_DAY_SKILL_FREE, null,
													   GachaCampaignTypeEnum.GACHA_SKILL_FREE, UserCampaignGachaSkill);
			}
		}
	}

	/// <summary>
	/// Shows a login-stamp dialog for every non-comeback stamp the service holds, then clears its
	/// ordinary notification. After the loop, the game intro is shown at most once, guarded by its
	/// preference, when a new-user stamp appears while the first v2 mission is still NEW.
	/// </summary>
	public void OnCheckLoginStamp()
	{
		bool showIntroduceGame = false;
		if (loginStampService.GifInfo != null && loginStampService.UserGetLoginBonusStampMaster != null)
		{
			for (int i = 0; i < loginStampService.UserGetLoginBonusStampMaster.Count; i++)
			{
				AppData.MasterLoginBonusStamp masterLoginBonusStamp = loginStampService.UserGetLoginBonusStampMaster[i];
				if (masterLoginBonusStamp.IsComeBack) continue;

				if (_isShowIntroduceGame && masterLoginBonusStamp.IsNewUser && VersionControl.IsBetweenVersion(VersionControl.VERSION_2_2_0) &&
				    !SF.Get<UserPreferenceService>().GetBool(GameDefine.SHOW_INTRODUCE_AFTER_LOGIN_STAMP, false))
				{
					AppData.UserMission mission = missionService.GetUserMission(GameDefine.MISSION_VER2_1);
					if (mission != null && mission.StatusType == MissionStatusTypeEnum.NEW)
					{
						showIntroduceGame = true;
					}
				}

				SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_LOGIN_STAMP, null, 
					masterLoginBonusStamp.AnimationId, loginStampService.getListBonus(masterLoginBonusStamp), masterLoginBonusStamp, false);
				Debug.LogError("OnCheckLoginStamp " + loginStampService.UserGetLoginBonusStampMaster.Count);
			}

			loginStampService.ClearNotification(false);
		}

		if (showIntroduceGame)
		{
			SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_INTRO_GAME, null, 
			                                       SF.Get<MasterAppSettingService>().GetConfig<AppData.IntroGameConfig>().IntroResource3);
			SF.Get<UserPreferenceService>().SetBool(GameDefine.SHOW_INTRODUCE_AFTER_LOGIN_STAMP, true);
		}
	}

	/// <summary>
	/// Mirrors OnCheckLoginStamp for comeback stamps only and clears the comeback notification
	/// instead; it has no intro step.
	/// </summary>
	public void OnCheckLoginStampComeBack()
	{
		if (loginStampService.GifInfo != null && loginStampService.UserGetLoginBonusStampMaster != null)
		{
			for (int i = 0; i < loginStampService.UserGetLoginBonusStampMaster.Count; i++)
			{
				AppData.MasterLoginBonusStamp masterLoginBonusStamp = loginStampService.UserGetLoginBonusStampMaster[i];
				if (!masterLoginBonusStamp.IsComeBack)
				{
					continue;
				}

				SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_LOGIN_STAMP, null,
					masterLoginBonusStamp.AnimationId, loginStampService.getListBonus(masterLoginBonusStamp), masterLoginBonusStamp, false);
				Debug.LogError("OnCheckLoginStampComeBack " + loginStampService.UserGetLoginBonusStampMaster.Count);
			}
			loginStampService.ClearNotification(true);
		}
	}

	/// <summary>
	/// Handles lease rewards one at a time from the first entry. A reward already claimed, or one
	/// whose monster no longer exists, is deleted, and ShowReward runs again from the delete
	/// callback. Otherwise the return dialog opens, and its close callback reruns ShowReward after
	/// TRANSITION_TIME. With no rewards left, the learn-skill check runs instead. The pass-bonus
	/// and growth-pack checks at the end run on every call, reruns included.
	/// </summary>
	public void ShowReward()
	{
		_listUserLeaseReward.Clear();
		_listUserLeaseReward = SF.Get<UserLeaseRewardService>().GetListAllUserLeaseReward();
		if (_listUserLeaseReward != null && _listUserLeaseReward.Count > 0)
		{
			AppData.UserLease userLease = SF.Get<UserLeaseService>().FindById(_listUserLeaseReward[0].Id);
			if (userLease != null && userLease.IsReward)
			{
				SF.Get<UserLeaseRewardService>().DeleteUserLeaseReward(_listUserLeaseReward[0].Id, () =>
				{
					ShowReward();
				});
			}
			else
			{
				if (SF.Get<UserMonsterService>().FindById(_listUserLeaseReward[0].UserMonsterID) != null)
				{
					SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MONSTER_RENTAL_MONSTER_RETURN_COMPLETE,
														   DialogContext.CreateCallBacks(OnCheckRewardCallback), _listUserLeaseReward[0]);
				}
				else
				{
					SF.Get<UserLeaseRewardService>().DeleteUserLeaseReward(_listUserLeaseReward[0].Id, () =>
					{
						ShowReward();
					});
				}
			}
		}
		else
		{
			OnCheckShowDialogLearnSkill();
		}

		OnCheckShowPassBonusAuto();
		OnCheckShowGrowthPack();
	}

	/// <summary>
	/// Manual variant: blocks the header and opens the buy dialog when the service allows it;
	/// OnCloseBuyPassBonus unblocks the header.
	/// </summary>
	public void OnCheckShowPassBonus()
	{
		if (passBonusService.CanShowDialogBuy())
		{
			SceneManager.Instance.HeaderViewModel.BlockScreen = true;
			SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_BUY_PASS_BONUS, DialogContext.CreateCallBacks(OnCloseBuyPassBonus), SF.Get<PassBonusService>().GetShopPackagePassBonus());
		}
	}

	/// <summary>
	/// A pending continue reward, when CommonLogicManager allows it, comes first and opens the
	/// expired dialog without blocking the header. Otherwise the auto buy dialog opens, and only
	/// this path logs the showing.
	/// </summary>
	public void OnCheckShowPassBonusAuto()
	{
		if (passBonusService.IsHaveContinueReward() && CommonLogicManager.Instance.IsShowContinuePassBonus)
		{
			SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_EXPIRED_PASS_BONUS, DialogContext.CreateCallBacks(OnCloseBuyExpiredPassBonus),
			       SF.Get<PassBonusService>().GetShopPackagePassBonus());

		}
		else if (passBonusService.CanAutoShowDialogBuy())
		{
			SceneManager.Instance.HeaderViewModel.BlockScreen = true;
			SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_BUY_PASS_BONUS, DialogContext.CreateCallBacks(OnCloseBuyPassBonus), SF.Get<PassBonusService>().GetShopPackagePassBonus());
			SF.Get<PassBonusService>().LogShowDialogBuy();
		}
	}

	/// <summary>
	/// Unblocks the header that was blocked when the buy dialog opened and rechecks rewards. The
	/// pass banner shows only when neither the one-time banner nor the rental banner is shown.
	/// </summary>
	public void OnCloseBuyPassBonus(params object[] args)
	{
		SceneManager.Instance.HeaderViewModel.BlockScreen = false;
		CheckRewardPassBonus();
		if (!IsShowOneTimeBanner && !IsShowMonsterRental)
		{
			CheckPassBonusBanner();
		}
		else
		{
			IsShowPassBonusBanner = false;
		}
	}

	/// <summary>
	/// Waits TRANSITION_TIME before ShowReward looks at the next lease reward.
	/// </summary>
	public void OnCheckRewardCallback(params object[] args)
	{
		Invoke("ShowReward", GameDefine.TRANSITION_TIME);
	}

	/// <summary>
	/// Nothing runs until the gate mission chosen by IsApplyPushMissionV2 is cleared, and that
	/// includes the expired check at the end. When a reward is due, its dialog also gets the
	/// received-day and remaining-day counts.
	/// </summary>
	public void CheckRewardPassBonus()
	{
		if (!IsApplyPushMissionV2)
		{
			if (passBonusService.IsClearMission(GameDefine.MISSION_4) == false)
			{
				return;
			}
		}
		else
		{
			if (passBonusService.IsClearMission(GameDefine.MISSION_VER2_5) == false)
			{
				return;
			}
		}

		if(passBonusService.HasReward())
		{
			AppData.MasterGameReward masterGameReward = passBonusService.CheckGetReward();
			SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_REWARD_PASS_BONUS, null, masterGameReward, passBonusService.ReceiveRewardDay(), passBonusService.RemainDay());
		}
		CheckExpiredPassBonus();
	}

	/// <summary>
	/// Handles a tap on the pass banner. A bought pass is logged as a click through
	/// CountUserClickAction and as an analytics event, then opens the status dialog; TYPE_TWO
	/// passes use their own dialog with two monster-detail callbacks. If no pass is bought, the
	/// shop package gets the same logging, then the buy dialog opens, or the expired dialog when a
	/// continue reward is pending.
	/// </summary>
	public void OnCurrentBannerClick()
	{
		if (IsShowPassBonusBanner)
		{
			if (IsBuyPassBonus)
			{
				AppData.UserPassBonus userPassBonus = passBonusService.BoughtPassBonus();
				if (userPassBonus != null)
				{
					CountUserClickAction clickAction =
						new CountUserClickAction(CountUserClickAction.ClickTargetTypeEnum.BANNER_MONPASS, userPassBonus.Id);
					clickAction.Write();

					GarveTec.LANBETOLogBuilder countUserClickLog = new GarveTec.LANBETOLogBuilder();
					countUserClickLog.SetName("COUNT_USER_CLICK").Append("click_target_type", clickAction.ClickTargetType)
						.Append("target_value", clickAction.TargetValue).Append("raw_value", clickAction.RawValue);
					GarveTec.LANBETOLog.LogEvent(countUserClickLog);
					// Read again after logging, and the dialog opens only if a bought pass is
					// still found.
					userPassBonus = passBonusService.BoughtPassBonus();
					if (userPassBonus != null)
					{
						//kiểm tra các loại moon pass loại 2 hiển thị dialog khác
						if (userPassBonus.MasterPassBonus.PassBonusType != MonpassTypeEnum.TYPE_TWO)
						{
							SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_STATUS_PASS_BONUS, DialogContext.CreateCallBacks(OnCloseDialogStatusPassBonus, OnShowDetailsMonsterPassBonus), userPassBonus);
						}
						else
						{
							SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_STATUS_PASS_BONUS_TYPE_2, DialogContext.CreateCallBacks(OnCloseDialogStatusPassBonus, OnShowDetailsMonster1PassBonus, OnShowDetailsMonster2PassBonus), userPassBonus);
						}
					}
				}
			}
			else
			{
				AppData.MasterPassBonus masterPassBonus = SF.Get<PassBonusService>().GetShopPackagePassBonus();
				if (masterPassBonus != null)
				{
					CountUserClickAction clickAction =
						new CountUserClickAction(CountUserClickAction.ClickTargetTypeEnum.BANNER_MONPASS, masterPassBonus.Id);
					clickAction.Write();

					GarveTec.LANBETOLogBuilder countUserClickLog = new GarveTec.LANBETOLogBuilder();
					countUserClickLog.SetName("COUNT_USER_CLICK").Append("click_target_type", clickAction.ClickTargetType)
						.Append("target_value", clickAction.TargetValue).Append("raw_value", clickAction.RawValue);
					GarveTec.LANBETOLog.LogEvent(countUserClickLog);

					if (!passBonusService.IsHaveContinueReward())
					{
						SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_BUY_PASS_BONUS, DialogContext.CreateCallBacks(OnCloseBuyPassBonus), masterPassBonus);
					}
					else
					{
						SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_EXPIRED_PASS_BONUS, DialogContext.CreateCallBacks(OnCloseBuyExpiredPassBonus), 
						                                       SF.Get<PassBonusService>().GetShopPackagePassBonus());
					}
				}
			}
		}
	}
}
