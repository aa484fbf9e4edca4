using AppData;
using Rentalprotobuf;
using UserMonster = AppData.UserMonster;
using UnityEngine;

/// <summary>
/// Host-side screen for a live rental session, the twin of MonsterRentalConfirmGuestViewModel: a
/// guest has joined the host's session, the host agrees, and when the server finishes the session
/// the lease is recorded and the rental animation plays. Cancels, timeouts and lost connections
/// end the session with a message.
/// Arguments: four (the lent monster, the session id, the MultiRentalService holding the
/// connection, the MultiRentalService.HostInfo with the guest) start a session; one (the monster,
/// from the rental animation) shows the success dialog.
/// </summary>
public class MonsterRentalConfirmHostViewModel : SceneContext
{
	public bool isReadInfo;
	private bool isShowDisconnect;
	private MultiRentalService service;
	private MultiRentalService.MultiRentalResult rentalResult;

	private bool _isAccept;
	public bool _isAcceptOff;
	private MultiRentalService.HostInfo _host;

	private UserInfo _userInfo;

	private UserMonster _userMonster;

	public string SessionID;

	private bool _isInorgeBackKey;

	public bool IsAccept
	{
		get
		{
			return this._isAccept;
		}
		set
		{
			this._isAccept = value;
			this.NotifyProperty("IsAccept", value);
		}
	}

	/// <summary>
	/// The session seen from the host: ClientInfoObj is the guest who joined.
	/// </summary>
	public MultiRentalService.HostInfo Host
	{
		get
		{
			return this._host;
		}
		set
		{
			this._host = value;
			this.NotifyProperty("Host", value);
		}
	}

	public UserInfo UserInfo
	{
		get
		{
			return this._userInfo;
		}
		set
		{
			this._userInfo = value;
			this.NotifyProperty("UserInfo", value);
		}
	}

	public UserMonster UserMonster
	{
		get
		{
			return this._userMonster;
		}
		set
		{
			this._userMonster = value;
			this.NotifyProperty("UserMonster", value);
		}
	}

	protected override FooterButtonType ActiveFooterButton
	{
		get
		{
			return FooterButtonType.MONSTER;
		}
	}

	public override bool IsInorgeBackKey
	{
		get
		{
			return this._isInorgeBackKey;
		}
	}

	public override void PassParams(params object[] args)
	{
		base.PassParams(args);

		// One argument means the lease has already completed, and only the success dialog is shown.
		if (args != null && args.Length == 1)
		{
			SceneManager.Instance.HideLoading();
			isReadInfo = true;
			SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MONSTER_RENTAL_MONSTER_SUCCESS_HOST, DialogContext.CreateCallBacks(OnClickOKSuccessHost), (UserMonster)args[0]);
		}
		// Four arguments start a fresh session; every piece of per-session state is reset here so
		// nothing from an earlier session carries over.
		if (args != null && args.Length == 4)
		{
			UserMonster = (UserMonster)args[0];
			SessionID = (string)args[1];
			service = (MultiRentalService)args[2];
			Host = null;
			Host = (MultiRentalService.HostInfo)args[3];
			rentalResult = null;
			isShowDisconnect = false;
			isReadInfo = false;
			IsAccept = false;
			_isAcceptOff = true;
			_isInorgeBackKey = false;
			UserInfo = SF.Get<UserInfoService>().FindOne();
			HostRealTime();
		}
	}

	private void FixedUpdate()
	{
		// Once the disconnect error is showing, this stops re-checking every physics tick.
		if (Status != ContextStatus.SHOW || isShowDisconnect || gameObject == (UnityEngine.Object)null)
			return;

		if (Application.internetReachability == NetworkReachability.NotReachable && rentalResult == null && !_isInorgeBackKey)
		{
			SceneManager.Instance.HideLoading();
			isShowDisconnect = true;
			RentalDataServer.isRentalTransaction = true;
			SceneManager.Instance.ShowApiError((int)Error.CONNECTION, new Callback(OnClickOKSuccessHost));
		}
	}

	private void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus && Status == ContextStatus.SHOW && rentalResult == null)
		{
			if (service != null)
			{
				service.QuitRental();
				SF.Get<UserRentalTransactionService>().DeleteStatusRental(SessionID);
				SceneManager.Instance.ShowMessageDialogNewType(GameDefine.TITLE_CANCEL_RENTAL, GameDefine.CONTENT_CANCEL_RENTAL, " ", new Callback(OnClickOK));
			}
		}
	}

	protected override void OnApplicationQuit()
	{
		base.OnApplicationQuit();
		if (Status == ContextStatus.SHOW && service != null)
		{
			service.QuitRental();
		}
	}

	/// <summary>
	/// The guest left or the server closed the session before it finished.
	/// </summary>
	private void OnCloseSession()
	{
		if (Status != ContextStatus.SHOW && !isReadInfo)
			return;

		if (rentalResult == null)
		{
			SceneManager.Instance.HideLoading();
			SceneManager.Instance.ShowMessageDialogNewType(GameDefine.TITLE_CANCEL_RENTAL, GameDefine.CONTENT_CANCEL_RENTAL, " ", new Callback(OnClickOK));
		}
	}

	private void HostRealTime()
	{
		service.OnQuitCallBack = delegate (MultiRentalService.MultiRentalResult x)
		{
			OnCloseSession();
		};
		service.OnCloseSessionCallBack = delegate (MultiRentalService.MultiRentalResult x)
		{
			OnCloseSession();
		};
		service.OnSessionTimeOutCallBack = delegate (MultiRentalService.MultiRentalResult x)
		{
			if (rentalResult == null)
			{
				SceneManager.Instance.HideLoading();
				SceneManager.Instance.ShowMessageDialogNewType(GameDefine.HEADER_OUT_TIME, GameDefine.TITLE_OUT_TIME, GameDefine.CONTENT_OUT_TIME, new Callback(OnClickOK));
			}
		};
		service.OnErrorCallBack = delegate (MultiRentalService.MultiRentalResult x)
		{
			// NOT_SUPPORT_ACTION means the session is still being finished on the server: the back
			// key is blocked and the loading overlay waits for the finish message.
			if (x.errorMsgObj != null && x.errorMsgObj.Code == ErrorCode.NOT_SUPPORT_ACTION)
			{
				_isInorgeBackKey = true;
				SceneManager.Instance.ShowLoading(true, true);
			}
			else
			{
				OnCloseSession();
			}
		};

		service.OnFinishSessionCallBack = delegate (MultiRentalService.MultiRentalResult x)
		{
			// rentalResult guards against finishing twice.
			_isInorgeBackKey = true;
			if (rentalResult != null)
				return;
			rentalResult = x;
			if (rentalResult != null && rentalResult.FinishSessionMsgObj != null)
			{
				FinishSessionMsg Rs = rentalResult.FinishSessionMsgObj;
				Host.SessionId = Rs.SessionId;
				Host.rental_at = Rs.RentalAt;
				Host.release_at = Rs.ReleaseAt;
				if (Host.UserMonsterObj == null)
				{
					Host.UserMonsterObj = UserMonster;
				}
				// Completion is recorded through a new service instance, not the one holding this
				// live session, as the guest side does.
				MultiRentalService sr = new MultiRentalService();
				sr.LeaseFinish(Host);
				SF.Get<UserRentalTransactionService>().DeleteStatusRental(SessionID);
			}
			OnFinishSession();
		};
	}

	private void OnFinishSession()
	{
		SceneManager.Instance.HideLoading();
		if (rentalResult != null)
		{
			SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_ANIMATION_RENTAL, UserMonster, RentalStatusTypeEnum.BE_RENTAL);
		}
	}

	public void OnClickOK(params object[] args)
	{
		SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_RENTAL);
		CloseService();
	}

	public void OnClickOKSuccessHost(params object[] args)
	{
		SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_RENTAL);
		CloseService();
	}

	private void CloseService()
	{
		if (service != null && service.CheckConnect())
		{
			service.CloseConnection();
			service = null;
			SF.Get<UserRentalTransactionService>().DeleteStatusRental(SessionID);
		}
	}

	public override void BeforeShow()
	{
		base.BeforeShow();
		RentalDataServer.isRentalTransaction = true;
		isReadInfo = false;
	}

	public override void BeforeHide()
	{
		base.BeforeHide();
		// Leaving for a detail screen, which sets isReadInfo, keeps the session open; any other
		// exit closes it and clears the rental status.
		if (!isReadInfo)
		{
			CloseService();
			_isInorgeBackKey = false;
		}
	}

	public void OnClickButtonAgree()
	{
		// Under maintenance the host leaves the session, and neither accept nor cancel runs.
		if (SceneManager.Instance.CheckMaintenScene(MaintenanceData.MaintenanMap[MaintenanContextEnum.RENTAL][0], true, null))
		{
			service.QuitRental();
			SF.Get<UserRentalTransactionService>().DeleteStatusRental(SessionID);
			return;
		}
		if (IsAccept)
		{
			Cancel();
		}
		else
		{
			Accept();
		}
	}

	public void Accept()
	{
		// _isAcceptOff makes the accept go out only once per session.
		if (_isAcceptOff)
		{
			_isAcceptOff = false;
			service.AcceptRental();
			RentalDataServer.isRentalTransaction = true;
			IsAccept = true;
		}
	}

	public void Cancel()
	{
		service.QuitRental();
		SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_RENTAL);
	}

	public void OnHoldIconMonster()
	{
		if (IsAccept)
			return;
		// Keeps the session alive while the detail scene is open; BeforeHide checks this flag.
		isReadInfo = true;

		SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_DETAIL, UserMonster, MonsterDetailView.DetailType.OTHER);
	}

	public void OnHoldIconUser()
	{
		if (IsAccept || Host == null || Host.ClientInfoObj == null)
			return;
		isReadInfo = true;

		AppData.UserInfoCommon user = RentalHelper.ConverUserInfoCommonFromHelper(Host.ClientInfoObj);
		SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_RENTAL_GUEST_INFO, user);
	}

	public bool isConnect()
	{
		return (service != null && service.CheckConnect());
	}
}
