/*
 * Runs a popup that shows the details of one challenge mission. Showing it fades the popup in over
 * a quarter second and fills bindable properties from the mission and its group. It also starts a
 * blink animation that loops until the popup is hidden. Closing it fades the popup out, then
 * either gives the my-page view model back its challenge button or runs a stored callback and
 * deactivates the object. The help and play buttons read the mission stored by
 * ShowChallengMissionDetail, which turns the mission's link type into a scene switch or a dialog.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class DialogChallengeMissionDetailViewModel : ModuleContext
{
	private string _missionGroupTitle;

	private string _missionContent;

	private string _progress;

	private float _progressPercent;

	private string _missionReward;

	private string _missionGroupReward;

	private bool _isLockHelp;

	private float _alphaPopUp;

	/// <summary>
	/// Assigned by ShowChallengMissionDetail only when a non-null mission is passed, and read later
	/// by OnClickHelp and OnClickPlayMission.
	/// </summary>
	public AppData.MasterChallengeMission MasterChallengeMission;

	/// <summary>
	/// When this is set, showing and hiding toggle its challenge-mission flags instead of running
	/// endAction. Quest link types also switch its module in place rather than loading the my-page
	/// scene.
	/// </summary>
	public MypageViewModel MypageViewModel;

	/// <summary>
	/// Inside battle, closing does not store the preference flag, and playing clears the battle
	/// cache before navigating.
	/// </summary>
	private bool isInBattle;

	/// <summary>
	/// Runs at most once, on hide, and only when MypageViewModel is null; it is cleared after
	/// running.
	/// </summary>
	private Action endAction;

	private float _alphaBlink;

	public string MissionGroupTitle
	{
		get
		{
			return _missionGroupTitle;
		}
		set
		{
			_missionGroupTitle = value;
			NotifyProperty("MissionGroupTitle", _missionGroupTitle);
		}
	}

	public string MissionContent
	{
		get
		{
			return _missionContent;
		}
		set
		{
			_missionContent = value;
			NotifyProperty("MissionContent", _missionContent);
		}
	}

	public string Progress
	{
		get
		{
			return _progress;
		}
		set
		{
			_progress = value;
			NotifyProperty("Progress", _progress);
		}
	}

	public float ProgressPercent
	{
		get
		{
			return _progressPercent;
		}
		set
		{
			_progressPercent = value;
			NotifyProperty("ProgressPercent", _progressPercent);
		}
	}

	public string MissionReward
	{
		get
		{
			return _missionReward;
		}
		set
		{
			_missionReward = value;
			NotifyProperty("MissionReward", _missionReward);
		}
	}

	public string MissionGroupReward
	{
		get
		{
			return _missionGroupReward;
		}
		set
		{
			_missionGroupReward = value;
			NotifyProperty("MissionGroupReward", _missionGroupReward);
		}
	}

	public bool IsLockHelp
	{
		get
		{
			return _isLockHelp;
		}
		set
		{
			_isLockHelp = value;
			NotifyProperty("IsLockHelp", _isLockHelp);
		}
	}

	public float AlphaPopUp
	{
		get
		{
			return _alphaPopUp;
		}
		set
		{
			_alphaPopUp = value;
			NotifyProperty("AlphaPopUp", _alphaPopUp);
		}
	}

	/// <summary>
	/// Tween update callback that routes every animated frame through the AlphaPopUp setter, so
	/// each step notifies the binding.
	/// </summary>
	private void UpdateAlphaPopUp(float val)
	{
		AlphaPopUp = val;
	}

	/// <summary>
	/// Stores the callback and the battle flag, then fades AlphaPopUp from 0 to 1 over 0.25
	/// seconds. If MCMission is null, the displayed properties keep their previous values.
	/// </summary>
	public void ShowChallengMissionDetail(AppData.MasterChallengeMission MCMission, bool IsInBattle = false, Action EndAction = null)
	{
		endAction = EndAction;
		LeanTween.value(base.gameObject, 0f, 1f, 0.25f).setOnUpdate((Action<float>)UpdateAlphaPopUp);
		isInBattle = IsInBattle;
		if (MCMission != null)
		{
			MasterChallengeMission = MCMission;
			MissionContent = MCMission.ContentChallengeMission;
			MissionReward = MCMission.RewardDetailImageId;
			// Help is locked when the page id is null, empty or "0". This is the same test
			// OnClickHelp uses before opening anything.
			IsLockHelp = string.IsNullOrEmpty(MCMission.HelpPageId) || MCMission.HelpPageId == "0";
			AppData.MasterGroupChallengeMission masterGroupChallengeMission = MCMission.MasterGroupChallengeMission;
			if (masterGroupChallengeMission != null)
			{
				MissionGroupTitle = masterGroupChallengeMission.TitleGroupChallengeMission;
				Progress = string.Format(GameDefine.PROGRESS_FORMAT, masterGroupChallengeMission.ProgressChallengeMission, masterGroupChallengeMission.TotalChallengeMission);
				// Float division, so a group at 3 of 4 gives 0.75. A total of zero yields infinity
				// or NaN instead of throwing.
				ProgressPercent = (float)masterGroupChallengeMission.ProgressChallengeMission / (float)masterGroupChallengeMission.TotalChallengeMission;
				MissionGroupReward = masterGroupChallengeMission.RewardDetailImageId;
			}
		}
		if (MypageViewModel != null)
		{
			MypageViewModel.IsShowChallengeMission = true;
			MypageViewModel.IsShowButtonChallengeMission = false;
		}
		// Started by name so that StopCoroutine("AlphaBlinkAction") in HideChallengeMissionDetail
		// can stop it.
		StartCoroutine("AlphaBlinkAction");
	}

	/// <summary>
	/// Starts the fade-out and stops the blink loop. Stopping by name also ends the copies the loop
	/// starts of itself.
	/// </summary>
	public void HideChallengeMissionDetail()
	{
		StartCoroutine("HideChallengeMissionDetailAction");
		StopCoroutine("AlphaBlinkAction");
	}

	private IEnumerator HideChallengeMissionDetailAction()
	{
		LeanTween.value(base.gameObject, 1f, 0f, 0.25f).setOnUpdate((Action<float>)UpdateAlphaPopUp);
		// The wait matches the 0.25-second fade, so the visibility flags change only after the
		// popup is transparent.
		yield return new WaitForSeconds(0.25f);
		if (MypageViewModel != null)
		{
			MypageViewModel.IsShowButtonChallengeMission = true;
			MypageViewModel.IsShowChallengeMission = false;
			// On my page the popup stays active and endAction is neither run nor cleared.
			yield break;
		}
		if (endAction != null)
		{
			endAction();
			endAction = null;
		}
		base.gameObject.SetActive(false);
	}

	public void OnClickChallengeMission()
	{
		SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CHALLENGE_MISSION, null, null);
	}

	public void OnClickHelp()
	{
		// Stores the page id in a static field, then opens a web view dialog. Its URL is built
		// from the server URL, the page id and the shared web parameters.
		if (!string.IsNullOrEmpty(MasterChallengeMission.HelpPageId) && MasterChallengeMission.HelpPageId != "0")
		{
			GameDefine.HELP_CHALLENGE_MISSION_DETAIL = MasterChallengeMission.HelpPageId;
			string fullURL = $"{SettingHelper.SERVER_URL}/web/page?id={MasterChallengeMission.HelpPageId}&{SettingHelper.WebParam()}";
			SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_WEB_VIEW, null, HelpViewModel.WebStaticType.HelpChallengeMissionDetail, fullURL);
		}
	}

	public void OnClickClose()
	{
		// Only outside battle does closing write false to the preference key that controls showing
		// this detail.
		if (!isInBattle)
		{
			SF.Get<UserPreferenceService>().SetBool(GameDefine.IS_SHOW_CHALLENGE_MISSION_DETAIL, false);
		}
		HideChallengeMissionDetail();
	}

	public void OnClickPlayMission()
	{
		TicketService ticketService = SF.Get<TicketService>();
		// Total ticket quantity over all quest tickets. Together with the mission below, it gates
		// both ticket link types.
		int sumTicket = ticketService.GetAllList().Sum((AppData.UserQuestTicket s) => s.Quantity);
		AppData.UserMission userMission;
		// The VersionControl flag decides which user mission is checked for the ticket links.
		if (!VersionControl.IsApplyPushMissionV2)
		{
			userMission = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_ID_65);
		}
		else
		{
			userMission = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_VER2_13);
		}
		// Runs before the switch for every link type, including those that end up only showing a
		// dialog.
		if (isInBattle)
		{
			SceneManager.Instance.ClearCacheAfterBattle();
		}
		switch (MasterChallengeMission.LinkMissionType)
		{
		case LinkMissionType.OPEN_MYPAGE:
			SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MYPAGE);
			break;
		case LinkMissionType.OPEN_MYPAGE_QUEST:
			// Inside my page, hides this popup and switches the quest module in place. Otherwise
			// it loads the my-page scene with the same quest mode.
			if (MypageViewModel != null)
			{
				HideChallengeMissionDetail();
				MypageViewModel.ShowModuleMypage(MypageViewModel.QuestEnum.ShowQuest);
			}
			else
			{
				SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE, MypageViewModel.QuestEnum.ShowQuest);
			}
			break;
		case LinkMissionType.OPEN_MYPAGE_QUEST_SINGLE:
			if (MypageViewModel != null)
			{
				HideChallengeMissionDetail();
				MypageViewModel.ShowModuleMypage(MypageViewModel.QuestEnum.SingleSelection);
			}
			else
			{
				SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE, MypageViewModel.QuestEnum.SingleSelection);
			}
			break;
		case LinkMissionType.OPEN_NORMAL_TYPE_SINGLE:
			SceneManager.Instance.SwitchState(ContextEnum.SCENE_NORMAL_QUEST_AREA_NEW, null);
			break;
		case LinkMissionType.OPEN_EVENT_TYPE_SINGLE:
			SceneManager.Instance.SwitchState(ContextEnum.SCENE_EVENT_QUEST, null);
			break;
		case LinkMissionType.OPEN_TICKET_TYPE_SINGLE:
			// The ticket scene opens only when at least one ticket is held and the checked mission
			// exists with status DONE. Otherwise a blocking not-enough-ticket message is shown.
			if (sumTicket > 0 && userMission != null && userMission.StatusType == MissionStatusTypeEnum.DONE)
			{
				SceneManager.Instance.SwitchState(ContextEnum.SCENE_TICKET_NEW, null);
			}
			else
			{
				SceneManager.Instance.ShowForceMessageDialog(GameDefine.BLOCK_NOT_ENOUGH_TICKET, string.Empty);
			}
			break;
		case LinkMissionType.OPEN_MYPAGE_QUEST_MULTI_HOST:
			SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MYPAGE, MypageViewModel.QuestEnum.MultiSelection, DialogEnterBattleViewModel.QuestType.Multi);
			break;
		case LinkMissionType.OPEN_MYPAGE_QUEST_MULTI_HOST_ANYONE:
			SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MYPAGE, MypageViewModel.QuestEnum.MultiSelection, DialogEnterBattleViewModel.QuestType.MultiNormal);
			break;
		case LinkMissionType.OPEN_NORMAL_TYPE_MULTI:
			SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_NORMAL, MultiType.EVERYONE);
			break;
		case LinkMissionType.OPEN_EVENT_TYPE_MULTI:
			SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_EVENT, MultiType.EVERYONE);
			break;
		case LinkMissionType.OPEN_TICKET_TYPE_MULTI:
			if (sumTicket > 0 && userMission != null && userMission.StatusType == MissionStatusTypeEnum.DONE)
			{
				SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_TICKET, MultiType.EVERYONE);
			}
			else
			{
				SceneManager.Instance.ShowForceMessageDialog(GameDefine.BLOCK_NOT_ENOUGH_TICKET, string.Empty);
			}
			break;
		case LinkMissionType.OPEN_MYPAGE_QUEST_MULTI_GUEST_SELECTTEAM:
			SceneManager.Instance.SwitchState(ContextEnum.SCENE_SELECT_TEAM_MULTI, MultiType.EVERYONE);
			break;
		case LinkMissionType.OPEN_MYPAGE_QUEST_MULTI_GUEST_SEARCHROOM:
		{
			// Selects team "1" before opening the room list. If the service lookup returns null,
			// nothing happens.
			TeamService teamService = SF.Get<TeamService>();
			if (teamService != null)
			{
				teamService.SetCurrentTeam("1");
				SceneManager.Instance.SwitchState(ContextEnum.SCENE_ROOM_LIST);
			}
			break;
		}
		case LinkMissionType.OPEN_SCENE_GUERRILLA_FUTURE_EVENT:
			SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUERRILLA_AREA, SceneGuellaAreaViewModel.GuerrillaTab.Future);
			break;
		case LinkMissionType.OPEN_SCENE_GUERRILLA_CURRENT_EVENT:
			SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUERRILLA_AREA, SceneGuellaAreaViewModel.GuerrillaTab.Current);
			break;
		case LinkMissionType.OPEN_SCENE_GUERRILLA_END_EVENT:
			SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUERRILLA_AREA, SceneGuellaAreaViewModel.GuerrillaTab.Past);
			break;
		case LinkMissionType.OPEN_SCENE_MONSTERMENU:
			SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_MENU);
			break;
		case LinkMissionType.OPEN_SCENE_STRENGTHEN:
			SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_STRENGTHEN);
			break;
		case LinkMissionType.OPEN_SCENE_EVOLUTION:
			SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_EVOLUTION);
			break;
		case LinkMissionType.OPEN_RUNE_SHOP:
			SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_SHOP);
			break;
		case LinkMissionType.OPEN_SCENE_FUSION:
			// Under the V2 push-mission flag, when the special-area check passes, fusion is
			// blocked with a message naming the current event. Otherwise the evolution scene opens
			// with true as its argument.
			if (VersionControl.IsApplyPushMissionV2 && SF.Get<AreaService>().CheckStartInitSpecialArea())
			{
				SceneManager.Instance.ShowMessageDialog(GameDefine.BLOCK_FUSION_TITLE_NEW_PUSH_MISSION, string.Format(GameDefine.BLOCK_FUSION_MSG_NEW_PUSH_MISSION, CommonLogicManager.Instance.Event_Init_Name));
			}
			else
			{
				SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_EVOLUTION, true);
			}
			break;
		}
	}

	public float AlphaBlink
	{
		get
		{
			return _alphaBlink;
		}
		set
		{
			_alphaBlink = value;
			NotifyProperty("AlphaBlink", _alphaBlink);
		}
	}

	/// <summary>
	/// One cycle: fade in over 0.6 seconds, wait 1.3, fade out over 0.6, wait 0.5, then restart.
	/// That is 1.8 seconds per cycle, so the next fade-in starts 0.1 seconds before the previous
	/// 0.6-second fade-out would end.
	/// </summary>
	private IEnumerator AlphaBlinkAction()
	{
		LeanTween.value(base.gameObject, 0f, 1f, 0.6f).setOnUpdate((Action<float>)UpdateAlphaBlink);
		yield return new WaitForSeconds(1.3f);
		LeanTween.value(base.gameObject, 1f, 0f, 0.6f).setOnUpdate((Action<float>)UpdateAlphaBlink);
		yield return new WaitForSeconds(0.5f);
		// Restarts by name rather than looping in place, so StopCoroutine("AlphaBlinkAction") can
		// still find the running copy.
		StartCoroutine("AlphaBlinkAction");
	}

	/// <summary>
	/// Tween update callback that routes each blink frame through the AlphaBlink setter.
	/// </summary>
	private void UpdateAlphaBlink(float val)
	{
		AlphaBlink = val;
	}
}
