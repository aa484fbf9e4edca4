/*
 * Backs the guild member settings screen. LoadData reads the guild, the current member and the
 * user options, fills the toggles, the chat icon and the about text, and requests the scout
 * setting. The chat and promotion toggles are sent at once through UpdateMemberInfo, and the bound
 * property changes only in the success callback. Notification and scout toggles change locally and
 * are saved in AfterHide when they differ from the loaded values. About text is checked with
 * CheckGuildAbout before it is saved.
 */
using AppData;
using UnityEngine;
using UnityEngine.UI;

public class SceneGuildSettingViewModel : SceneContext
{
	public SceneGuildSettingViewModel()
	{

	}

	bool _isChat = false;
	public bool IsChat
	{
		get { return this._isChat; }
		set
		{
			this._isChat = value;
			NotifyProperty("IsChat", _isChat);
		}
	}

	bool _isArbitrary = false;
	public bool IsArbitrary
	{
		get { return this._isArbitrary; }
		set
		{
			this._isArbitrary = value;
			NotifyProperty("IsArbitrary", _isArbitrary);
		}
	}

	bool _isRoleMember = false;
	public bool IsRoleMember
	{
		get { return this._isRoleMember; }
		set
		{
			this._isRoleMember = value;
			NotifyProperty("IsRoleMember", _isRoleMember);
		}
	}

	UserGuildMember _userGuildMember = null;
	public UserGuildMember UserGuildMember
	{
		get { return this._userGuildMember; }
		set
		{
			this._userGuildMember = value;
			CheckRoleMember();
			NotifyProperty("UserGuildMember", this._userGuildMember);
		}
	}

	string _iconChat = string.Empty;
	public string IconChat
	{
		get { return this._iconChat; }
		set
		{
			this._iconChat = value;
			NotifyProperty("IconChat", this._iconChat);
		}
	}

	bool _isNotify = false;
	public bool IsNotify
	{
		get { return this._isNotify; }
		set
		{
			this._isNotify = value;
			NotifyProperty("IsNotify", _isNotify);
		}
	}
	private bool originalEnableScout;

	public bool EnableScout
	{
		get => _enableScout;
		set
		{
			_enableScout = value;
			NotifyProperty("EnableScout", _enableScout);
		}
	}
	private bool _enableScout;

	UserGuild userGuild;
	/// <summary>
	/// Its text is written directly, not through a notified property; LoadData and
	/// OnChangeDescription set it.
	/// </summary>
	public InputField guildDescription;
	bool _isReadyShow = false;
	public override bool IsReadyShow
	{
		get
		{
			return _isReadyShow;
		}
	}

	UserOption uOption;
	public override void BeforeShow()
	{
		base.BeforeShow();
		this._isReadyShow = false;

		LoadData();
	}

	/// <summary>
	/// IsRoleMember is true only for a non-null member whose role is MEMBER, and it is forced to
	/// false in a newbie guild. LoadData assigns userGuild before UserGuildMember, so this check
	/// sees the current guild.
	/// </summary>
	private void CheckRoleMember()
	{
		IsRoleMember = UserGuildMember != null && UserGuildMember.Role == GuildMemberRoleEnum.MEMBER;
		if (userGuild != null && userGuild.IsNewbieGuild)
		{
			IsRoleMember = false;
		}
	}

	public void LoadData()
	{
		userGuild = SF.Get<GuildService>().GetMyGuildInData();
		uOption = SF.Get<UserOptionService>().GetUserOption();
		if (uOption != null)
		{
			IsNotify = uOption.IsNotifyAction;
		}
		if (userGuild != null)
		{
			UserGuildMember = SF.Get<GuildService>().GetMyMemberInfo();
			if (UserGuildMember != null)
			{
				// Compared first so that an unchanged icon does not raise a property notification.
				if (IconChat != UserGuildMember.IconChat)
				{
					IconChat = UserGuildMember.IconChat;
				}
				if (SceneManager.Instance.MyPageRealScene != null)
				{
					SceneManager.Instance.MyPageRealScene.FlyController.OnUserGuildMemberChange(UserGuildMember);
				}
				IsArbitrary = UserGuildMember.IsAcceptPromote;
				IsChat = UserGuildMember.ShowGuildChatShortcut;
				guildDescription.text = UserGuildMember.About;
			}
		}
		else
		{
			SceneManager.Instance.ShowMessageDialog(" ", GameDefine.KICK_GUILD_MESSAGE, (args) =>
			{
				SceneManager.Instance.SwitchState(ContextEnum.SCENE_NONE_GUILD);
			});
		}

		var guildService = SF.Get<GuildService>();
		// The screen is marked ready below without waiting for this callback, so EnableScout and
		// its baseline may update after the screen appears.
		guildService.GetScoutSetting(_enable =>
		{
			EnableScout = _enable;
			originalEnableScout = EnableScout;
		}, (_int, _string) =>
		{
			SceneManager.Instance.ShowMessageDialog(GameDefine.SYNC_ERROR);
		});


		_isReadyShow = true;
	}

	#region UnityEvents
	/// <summary>
	/// Holds the requested value until OnChangeChatComplete applies it. A second toggle before the
	/// reply overwrites it.
	/// </summary>
	private bool changeIsChat;

	public void OnClickChat(bool isChat)
	{
		if (IsChat != isChat)
		{
			changeIsChat = isChat;
			SF.Get<GuildService>().UpdateMemberInfo(userGuild.Id, isShowGuildChat: isChat, null, null, null, null, OnChangeChatComplete, OnErrChangeSetting);
		}
	}

	void OnChangeChatComplete()
	{
		IsChat = changeIsChat;
	}

	private bool changeArbitrary;

	public void OnClickArbitrary(bool isArbitrary)
	{
		if (IsArbitrary != isArbitrary)
		{
			changeArbitrary = isArbitrary;
			SF.Get<GuildService>().UpdateMemberInfo(userGuild.Id, null, chatIcon: null, isAcceptPromote: isArbitrary, null, null, OnChangeComplete, OnErrChangeSetting);
		}
	}

	private bool changeNotify;

	/// <summary>
	/// Changes only the local value; AfterHide writes it to the user options.
	/// </summary>
	public void OnClickNotify(bool isNotify)
	{
		if (IsNotify != isNotify)
		{
			IsNotify = isNotify;
		}
	}

	public void OnClickScout(bool _enableScout)
	{
		if (EnableScout != _enableScout)
		{
			EnableScout = _enableScout;
		}
	}

	public void OnclickSetIcon()
	{
		SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUILD_EDIT_CHAT_ICON, UserGuildMember.ChatIcon);
	}

	void OnChangeComplete()
	{
		IsArbitrary = changeArbitrary;
	}

	string description;
	public void OnClickChangeDescription()
	{
		SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_INPUT_GUILD, DialogContext.CreateCallBacks(InputGuildDescription), false, false, false);
	}

	/// <summary>
	/// args[0] is the entered text. It is kept in description so OnChangeDescription can display it
	/// after the server accepts the update. The loading overlay is hidden once the check passes,
	/// before the update is sent.
	/// </summary>
	public void InputGuildDescription(params object[] args)
	{
		SceneManager.Instance.ShowLoading(true,true);
		description = args[0].ToString();
		SF.Get<GuildService>().CheckGuildAbout(args[0].ToString(), () =>
		{
			SceneManager.Instance.HideLoading();
			SF.Get<GuildService>().UpdateMemberInfo(userGuild.Id, null, null, null, args[0].ToString(), null, OnChangeDescription, OnErrChangeSetting);
		}, OnCheckAboutErr);
	}

	void OnChangeDescription()
	{
		guildDescription.text = description;
	}

	/// <summary>
	/// Codes 1009 and 1011 share a message and 1007 has its own. Closing any of these dialogs
	/// reopens the input dialog through OnClickOKERR. Other codes only hide the overlay.
	/// </summary>
	void OnCheckAboutErr(int code, string message)
	{
		SceneManager.Instance.HideLoading();
		switch (code)
		{
			case 1009:
				SceneManager.Instance.ShowMessageDialog(" ", GameDefine.GUILD_CREAT_NG_MESSAGE, OnClickOKERR);
				break;
			case 1007:
				SceneManager.Instance.ShowMessageDialog(" ", GameDefine.GUILD_CREAT_MESSAGE_ERR, OnClickOKERR);
				break;
			case 1011:
				SceneManager.Instance.ShowMessageDialog(" ", GameDefine.GUILD_CREAT_NG_MESSAGE, OnClickOKERR);
				break;
		}
	}

	/// <summary>
	/// Status 1020 sends the user to the no-guild scene and 1022 returns to the guild menu. Other
	/// statuses only hide the overlay.
	/// </summary>
	void OnErrChangeSetting(int status, string meassge)
	{
		SceneManager.Instance.HideLoading();
		switch (status)
		{
			case 1020:
				SceneManager.Instance.ShowMessageDialog(" ", GameDefine.GUILD_MEMBER_NOT_EXISTS_MESSAGE, OnClickMoveToNoneGuild);
				break;
			case 1022:
				SceneManager.Instance.ShowMessageDialog(" ", "サブマスターを解任されているため、\n変更することができません。", OnClickMoveToMenu);
				break;
		}
	}

	public void OnClickMoveToNoneGuild(params object[] args)
	{
		SceneManager.Instance.SwitchState(ContextEnum.SCENE_NONE_GUILD);
	}

	public void OnClickMoveToMenu(params object[] args)
	{
		SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUILD_MENU);
	}

	public void OnClickOKERR(params object[] args)
	{
		OnClickChangeDescription();
	}

	/// <summary>
	/// Saves the notification option only when it differs from the stored option, and sends the
	/// scout setting only when it differs from the value fetched in LoadData.
	/// </summary>
	public override void AfterHide()
	{
		base.AfterHide();
		if (uOption != null)
		{
			if (IsNotify != uOption.IsNotifyAction)
			{
				uOption.IsNotifyAction = IsNotify;
				SF.Get<UserOptionService>().SaveUserOption(uOption);
			}
		}
		if(EnableScout != originalEnableScout)
		{
			var guildService = SF.Get<GuildService>();
			guildService.SetScoutSetting(EnableScout, () =>
			{

			}, (_int, _string) =>
			{

				SceneManager.Instance.ShowMessageDialog(GameDefine.SYNC_ERROR);
			});
		}
		
	}

	protected override FooterButtonType ActiveFooterButton
	{
		get { return FooterButtonType.HOME; }
	}
	#endregion
}
