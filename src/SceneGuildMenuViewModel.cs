/*
 * Drives the guild menu screen: on each show it reads the locally held guild from GuildService,
 * fills the bound text properties and finds the current user among the members. That member's role
 * decides which menu buttons are active and where the scout list button leads. Leave and delete
 * first refuse while a heroes challenge season is current, then show role-dependent dialogs.
 * Confirmed requests go to GuildService, and their success callbacks hide the guild chat shortcut
 * and send the user to the no-guild scene. IsReadyShow is cleared in BeforeShow and set again when
 * LoadData finishes, and AfterHide hides every menu button.
 */
using System;
using System.Collections.Generic;
using AppData;
using UnityEngine;
using UnityEngine.UI;

public class SceneGuildMenuViewModel : SceneContext
{
	/// <summary>
	/// Menu buttons in index order, set from outside the class. CheckRoleMember shows or hides them
	/// by position, so the order of this list decides which buttons each role sees.
	/// </summary>
	public List<GameObject> ButtonMenuGuild = new List<GameObject>();

	public SceneGuildMenuViewModel()
	{
	}

	string _guildName;
	public string GuildName
	{
		get { return this._guildName; }
		set
		{
			this._guildName = value;
			NotifyProperty("GuildName", this._guildName);
		}
	}

	string _guildMembers;
	public string GuildMembers
	{
		get { return this._guildMembers; }
		set
		{
			this._guildMembers = value;
			NotifyProperty("GuildMembers", this._guildMembers);
		}
	}

	string _new;
	public string New
	{
		get { return this._new; }
		set
		{
			this._new = value;
			NotifyProperty("New", this._new);
		}
	}

	string _newTitle;
	public string NewTitle
	{
		get { return this._newTitle; }
		set
		{
			this._newTitle = value;
			NotifyProperty("NewTitle", this._newTitle);
		}
	}

	string _mark;
	public string Mark
	{
		get { return this._mark; }
		set
		{
			this._mark = value;
			NotifyProperty("Mark", this._mark);
		}
	}

	string _listScoutText;
	public string ListScoutText
	{
		get => _listScoutText;
		set
		{
			this._listScoutText = value;
			NotifyProperty("ListScoutText", this._listScoutText);
		}
	}

	UserGuildMember _userGuildMember = null;
	public UserGuildMember UserGuildMember
	{
		get { return this._userGuildMember; }
		set
		{
			// The field is stored before CheckRoleMember runs because that method reads the role
			// back through the property.
			this._userGuildMember = value;
			CheckRoleMember();
			NotifyProperty("UserGuildMember", this._userGuildMember);
		}
	}

	bool _isHaveNewUserRequest;
	public bool IsHaveNewUserRequest
	{
		get { return this._isHaveNewUserRequest; }
		set
		{
			this._isHaveNewUserRequest = value;
			NotifyProperty("IsHaveNewUserRequest", _isHaveNewUserRequest);
		}
	}

	string _guildMaster;
	public string GuildMaster
	{
		get { return this._guildMaster; }
		set
		{
			this._guildMaster = value;
			NotifyProperty("GuildMaster", this._guildMaster);
		}
	}

	bool _isHasScoutRequest;

	public bool IsHasScoutRequest
	{
		get => _isHasScoutRequest;
		set
		{
			_isHasScoutRequest = value;
			NotifyProperty("IsHasScoutRequest", _isHasScoutRequest);
		}
	}

	UserGuild userGuild;
	bool _isReadyShow = false;
	public override bool IsReadyShow
	{
		get
		{
			return _isReadyShow;
		}
	}

	/// <summary>
	/// The request badge is reset before LoadData, so a badge from an earlier show does not linger
	/// while the guild data is read again.
	/// </summary>
	public override void BeforeShow()
	{
		base.BeforeShow();
		this._isReadyShow = false;
		IsHaveNewUserRequest = false;

		LoadData();
	}

	/// <summary>
	/// Example with 5 buttons: MEMBER shows indexes 0 and 1; SUBMASTER shows 0 to 2 (i &lt; 5 - 2);
	/// MASTER shows every index except 1. A role outside these three cases leaves the buttons and
	/// ListScoutText as they were. IsHasScoutRequest is cleared first, so it can only become true
	/// through the scout callback below.
	/// </summary>
	private void CheckRoleMember()
	{
		IsHasScoutRequest = false;
		switch (UserGuildMember.Role)
		{
			case GuildMemberRoleEnum.MEMBER:

				// Only plain members query their scouts. The callback may run after this method
				// returns, and it sets the flag only when the list is non-empty.
				SF.Get<GuildService>().GetUserScout(
				list =>
				{
					if (list.Count > 0)
					{
						Debug.Log(list.Count);
						IsHasScoutRequest = true;
					}
				}, null);

				ListScoutText = GameDefine.LIST_GUILD_SCOUT;
				for (int i = 0; i < ButtonMenuGuild.Count; i++)
				{
					ButtonMenuGuild[i].SetActive(i < 2);
				}
				break;
			case GuildMemberRoleEnum.SUBMASTER:
				ListScoutText = GameDefine.LIST_USER_SCOUT;
				for (int i = 0; i < ButtonMenuGuild.Count; i++)
				{
					ButtonMenuGuild[i].SetActive((i < ButtonMenuGuild.Count - 2));
				}
				break;
			case GuildMemberRoleEnum.MASTER:
				ListScoutText = GameDefine.LIST_USER_SCOUT;
				for (int i = 0; i < ButtonMenuGuild.Count; i++)
				{
					ButtonMenuGuild[i].SetActive(i != 1);
				}
				break;
		}
	}

	/// <summary>
	/// GetMyGuildInData returns the guild at once, with no request callback. When it is null, a
	/// dialog is shown and the no-guild scene opens after it is closed. The screen is marked ready
	/// in both branches.
	/// </summary>
	void LoadData()
	{
		userGuild = SF.Get<GuildService>().GetMyGuildInData();
		if (userGuild != null)
		{
			GuildName = userGuild.Name;
			Mark = userGuild.MarkIconId;
			GuildMaster = userGuild.MasterNickName;
			New = userGuild.Description;

			OnGetMembersComplete();

		}
		else
		{
			SceneManager.Instance.ShowMessageDialog(" ", GameDefine.KICK_GUILD_MESSAGE, (args) =>
			{
				SceneManager.Instance.SwitchState(ContextEnum.SCENE_NONE_GUILD);
			});
		}

		_isReadyShow = true;
	}

	/// <summary>
	/// The current user is matched by UserId. If the list is empty or the user is not found,
	/// UserGuildMember keeps its previous value and CheckRoleMember does not run. Example: 12
	/// members and a limit of 30 pass 12 and 30 into GUILD_MEMBERS. The request badge is read from
	/// BadgeRequestCache even when the member list is empty.
	/// </summary>
	void OnGetMembersComplete()
	{
		List<UserGuildMember> members = userGuild.ListGuildMember;
		UserInfo userInfo = SF.Get<UserInfoService>().FindOne();
		if (members != null && members.Count > 0)
		{
			if (userInfo != null)
			{
				for (int i = 0; i < members.Count; i++)
				{
					if (members[i].UserId == userInfo.Id)
					{
						UserGuildMember = members[i];
						break;
					}
				}
			}

			GuildMembers = string.Format(GameDefine.GUILD_MEMBERS, members.Count, SF.Get<GuildService>().MaxGuildMemberUI(userGuild.IsNewbieGuild));
		}

		IsHaveNewUserRequest = SF.Get<GuildService>().BadgeRequestCache;
		_isReadyShow = true;
	}

	/// <summary>
	/// Hides every menu button, marks the screen ready and removes the loading overlay.
	/// </summary>
	void OnGetMembersErr(int status, string meassge)
	{
		for (int i = 0; i < ButtonMenuGuild.Count; i++)
		{
			ButtonMenuGuild[i].SetActive(false);
		}
		_isReadyShow = true;
		SceneManager.Instance.HideLoading();
	}

	public void OnClickSettingGuild()
	{
		SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUILD_SETTING);
	}

	/// <summary>
	/// Routes to the same list that CheckRoleMember named in ListScoutText: members go to the guild
	/// scout list, submasters and masters go to the user scout list.
	/// </summary>
	public void OnClickListUserScout()
	{
		switch (UserGuildMember.Role)
		{
			case GuildMemberRoleEnum.MEMBER:
				SceneManager.Instance.SwitchState(ContextEnum.SCENE_LIST_GUILD_SCOUT);
				break;

			case GuildMemberRoleEnum.SUBMASTER:
				SceneManager.Instance.SwitchState(ContextEnum.SCENE_LIST_USER_SCOUT);
				break;

			case GuildMemberRoleEnum.MASTER:
				SceneManager.Instance.SwitchState(ContextEnum.SCENE_LIST_USER_SCOUT);
				break;
		}
	}

	/// <summary>
	/// Only a MEMBER is offered a confirmation that leads to OnClickYes. Submasters and masters see
	/// an informational dialog and nothing is sent.
	/// </summary>
	public void OnClickLeaveGuild()
	{
		var currentSeason = SF.Get<HeroesChallengeService>().GetCurrentSeason();
		if (currentSeason != null)
		{
			SceneManager.Instance.ShowMessageDialog(GameDefine.GUILD_LEAVE_HAVE_HEROES_CHALLENGE_TITLE, GameDefine.GUILD_LEAVE_HAVE_HEROES_CHALLENGE_MESSAGE);
			return;
		}
		switch (UserGuildMember.Role)
		{
			case GuildMemberRoleEnum.MEMBER:
				SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GUILD_CONFIRM,
				DialogContext.CreateCallBacks(OnClickYes),
				string.Format(GameDefine.LEAVE_GUILD, GuildName), string.Empty, GameDefine.GUILD_MEMBER_LEAVE_RED, GameDefine.GUILD_MEMBER_LEAVE_BLUE);
				break;

			case GuildMemberRoleEnum.SUBMASTER:
				SceneManager.Instance.ShowMessageDialog(string.Format(GameDefine.GUILD_SUB_LEAVE_TITLE, GuildName), GameDefine.GUILD_SUB_LEAVE_MESSAGE);
				break;

			case GuildMemberRoleEnum.MASTER:
				SceneManager.Instance.ShowMessageDialog(string.Format(GameDefine.GUILD_MASTER_LEAVE_TITLE, GuildName), GameDefine.GUILD_MASTER_LEAVE_MESSAGE);
				break;
		}
	}

	public void OnClickYes(params object[] args)
	{
		SceneManager.Instance.ShowLoading(true,true);
		// Both callbacks hide the loading overlay that was shown above.
		SF.Get<GuildService>().LeftGuild(OnLeaveComplete, OnLeaveErr);
	}

	void OnLeaveComplete()
	{
		SceneManager.Instance.HideLoading();

		SceneManager.Instance.MyPageRealScene.FlyController.CheckShowChatGuild(false);

		SceneManager.Instance.ShowMessageDialog(" ", string.Format(GameDefine.LEAVE_GUILD_SUCCESS, GuildName), MoveToNoneGuild);
	}

	public void MoveToNoneGuild(params object[] args)
	{
		SceneManager.Instance.SwitchState(ContextEnum.SCENE_NONE_GUILD);
	}

	/// <summary>
	/// Status 1020 takes the same path as a successful leave. Statuses 1031 and 1032 show the
	/// master or submaster leave message and then reload the data, so the role-based buttons follow
	/// the role the server reports. Any other status only hides the loading overlay.
	/// </summary>
	void OnLeaveErr(int status, string meassge)
	{
		SceneManager.Instance.HideLoading();

		if (status == 1020)
		{
			SceneManager.Instance.MyPageRealScene.FlyController.CheckShowChatGuild(false);
			SceneManager.Instance.ShowMessageDialog(" ", string.Format(GameDefine.LEAVE_GUILD_SUCCESS, GuildName), MoveToNoneGuild);
		}
		else if (status == 1031)
		{
			SceneManager.Instance.ShowMessageDialog(string.Format(GameDefine.GUILD_MASTER_LEAVE_TITLE, GuildName), GameDefine.GUILD_MASTER_LEAVE_MESSAGE);
			LoadData();
		}
		else if (status == 1032)
		{
			SceneManager.Instance.ShowMessageDialog(string.Format(GameDefine.GUILD_SUB_LEAVE_TITLE, GuildName), GameDefine.GUILD_SUB_LEAVE_MESSAGE);
			LoadData();
		}
	}

	public void OnClickEditGuildInfo()
	{
		SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUILD_CHANGE_INFO);
	}

	public void OnClickManageMember()
	{
		SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUILD_MEMBERS_MANAGE, true);
	}

	public void OnClickManagerRole()
	{
		SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUILD_ROLE_MANAGE);
	}

	public void OnClickDeleteGuild()
	{
		var currentSeason = SF.Get<HeroesChallengeService>().GetCurrentSeason();
		if (currentSeason != null)
		{
			SceneManager.Instance.ShowMessageDialog(string.Format(GameDefine.GUILD_DELETE_HAVE_HEROES_CHALLENGE_TITLE, GuildName), string.Empty);
			return;
		}
		// Only the guild master reaches the delete confirmation; other roles get no response.
		if (UserGuildMember.Role == GuildMemberRoleEnum.MASTER)
		{
			SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GUILD_CONFIRM,
			DialogContext.CreateCallBacks(OnClickYesDeleteGuild),
			string.Format(GameDefine.GUILD_MASTER_DELETE_TITLE, GuildName), string.Empty, GameDefine.GUILD_MASTER_DELETE_RED, GameDefine.GUILD_MASTER_DELETE_BLUE);
		}
	}

	public void OnClickYesDeleteGuild(params object[] args)
	{
		SceneManager.Instance.ShowLoading(true,true);
		SF.Get<GuildService>().DeleteGuild(null, OnDeleteComplete, OnDeleteErr);
	}

	void OnDeleteComplete()
	{
		SceneManager.Instance.HideLoading();
		SceneManager.Instance.MyPageRealScene.FlyController.CheckShowChatGuild(false);

		SceneManager.Instance.ShowMessageDialog(" ", string.Format(GameDefine.GUILD_MASTER_DELETE_COMPLETE, GuildName), MoveToNoneGuild);
	}

	/// <summary>
	/// Only status 1027 shows a message; every other failure only removes the loading overlay.
	/// </summary>
	void OnDeleteErr(int status, string meassge)
	{
		SceneManager.Instance.HideLoading();

		switch (status)
		{
			case 1027:
				SceneManager.Instance.ShowMessageDialog(" ", string.Format(GameDefine.GUILD_MASTER_DELETE_HAVE_MEMBER_IN_GUILD, GuildName));
				break;
		}
	}

	protected override FooterButtonType ActiveFooterButton
	{
		get { return FooterButtonType.HOME; }
	}

	/// <summary>
	/// All buttons are hidden, so on the next show they stay hidden until CheckRoleMember enables
	/// them for the user's role.
	/// </summary>
	public override void AfterHide()
	{
		base.AfterHide();
		for (int i = 0; i < ButtonMenuGuild.Count; i++)
		{
			ButtonMenuGuild[i].SetActive(false);
		}
	}

	#region UnityEvents
	public void OnClickGuildHistory()
	{
		SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUILD_HISTORY);
	}

	public void OnClickGuildSearch()
	{
		SceneManager.Instance.SwitchState(ContextEnum.SCENE_NONE_GUILD, true);
	}
	#endregion
}
