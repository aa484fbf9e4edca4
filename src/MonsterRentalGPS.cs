using System.Collections;
using UnityEngine;
using AppData;
using Rentalprotobuf;
using UserMonster = AppData.UserMonster;

/// <summary>
/// The GPS rental screen (ContextEnum.SCENE_MONSTER_RENTAL_GPS). Callers open it with the kind of
/// rental as the first argument: RENTAL to lend the chosen monster (second argument), RENT to look
/// for a monster to borrow. It reads the device's location; without one the GPS error dialog sends
/// the player back to the rental hub. RENT then opens the guest search list with the position;
/// RENTAL opens a rental session on the rental socket for the monster and waits there until a
/// guest joins, then hands the connection to the host confirm screen.
/// </summary>
public class MonsterRentalGPS : SceneContext
{
	public enum KindOfRental
	{
		RENTAL,
		RENT
	}

	/// <summary>
	/// Seconds the location service may take to start before the position counts as unavailable.
	/// </summary>
	const int LOCATION_WAIT = 20;

	KindOfRental _kind;
	UserMonster _userMonster;
	MultiRentalService service;
	string sessionId;
	bool _isHandOver;
	bool _isWaiting;
	Coroutine locating;

	public KindOfRental Kind { get { return _kind; } }
	public UserMonster UserMonster { get { return _userMonster; } set { _userMonster = value; NotifyProperty("UserMonster", value); } }
	/// <summary>
	/// True while the lent monster's session is open and waits for a guest.
	/// </summary>
	public bool IsWaiting { get { return _isWaiting; } set { _isWaiting = value; NotifyProperty("IsWaiting", value); } }
	public string SessionId { get { return sessionId; } }

	protected override FooterButtonType ActiveFooterButton
	{
		get
		{
			return FooterButtonType.MONSTER;
		}
	}

	public override void PassParams(params object[] args)
	{
		base.PassParams(args);
		if (args != null && args.Length > 0)
		{
			_kind = (KindOfRental)args[0];
			UserMonster = args.Length > 1 ? args[1] as UserMonster : null;
		}
	}

	public override void BeforeShow()
	{
		base.BeforeShow();
		_isHandOver = false;
		IsWaiting = false;
		sessionId = null;
	}

	public override void AfterShow()
	{
		base.AfterShow();
		locating = StartCoroutine(Locate());
	}

	IEnumerator Locate()
	{
		if (!Input.location.isEnabledByUser)
		{
			ShowGPSError();
			yield break;
		}
		Input.location.Start();
		float waited = 0;
		while (Input.location.status == LocationServiceStatus.Initializing && waited < LOCATION_WAIT)
		{
			yield return new WaitForSeconds(1);
			waited += 1;
		}
		if (Input.location.status != LocationServiceStatus.Running)
		{
			ShowGPSError();
			yield break;
		}
		double lat = Input.location.lastData.latitude;
		double lng = Input.location.lastData.longitude;
		Input.location.Stop();
		if (Status != ContextStatus.SHOW)
		{
			yield break;
		}
		if (_kind == KindOfRental.RENT)
		{
			SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_SEARCH_RENTAL_LIST_GUEST, lat, lng);
		}
		else
		{
			Lease(lat, lng);
		}
	}

	void ShowGPSError()
	{
		SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GPS_ERR, DialogContext.CreateCallBacks(new Callback(OnClickOKGPSErr)));
	}

	public void OnClickOKGPSErr(params object[] args)
	{
		SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_RENTAL);
	}

	/// <summary>
	/// Opens the session for the monster and waits for a guest to join it.
	/// </summary>
	void Lease(double lat, double lng)
	{
		if (_userMonster == null)
		{
			return;
		}
		UserInfo userInfo = SF.Get<UserInfoService>().FindOne();
		UserInfoCommon hostInfo = SF.Get<UserInfoCommonService>().GetCurentUserInfoConmmon();
		MasterAppSetting setting = CRUDFactory.GetCRUDByModel<MasterAppSetting>().FindOne();
		int timeout = setting != null ? setting.RentalSessionTimeout : 0;
		UserMonster monster = _userMonster;

		service = new MultiRentalService();
		service.onWebSocketOpen = () =>
		{
			service.CreateSession(monster, hostInfo, timeout, lat, lng);
		};
		service.OnHostSessionCallBack = (x) =>
		{
			sessionId = x.HostReceiveCreateSessionObj.Id;
			IsWaiting = true;
		};
		service.OnJoinSessionHostCallBack = (x) =>
		{
			JoinSessionMsg join = x.HostReceiveJoinSessionMsgObj;
			if (Status != ContextStatus.SHOW || join == null || join.RentUser == null)
			{
				return;
			}
			MultiRentalService.HostInfo host = new MultiRentalService.HostInfo();
			host.SessionId = join.SessionId;
			host.ClientInfoObj = RentalHelper.GetUserInfoCommonHelperByDes(join.RentUser.CustomData);
			host.ClientInfoObj.NickName = join.RentUser.Name;
			host.UserMonsterObj = monster;
			SF.Get<UserRentalTransactionService>().CreateUserRentalTransaction(join.SessionId, monster.Id, RentalTransisionStatus.Init, RentalStatusTypeEnum.BE_RENTAL);
			// The connection goes on with the confirm screen, so hiding this one must not close it.
			_isHandOver = true;
			IsWaiting = false;
			SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_RENTAL_CONFIRM_HOST, monster, join.SessionId, service, host);
		};
		service.OnSessionTimeOutCallBack = (x) =>
		{
			IsWaiting = false;
			SceneManager.Instance.ShowMessageDialogNewType(GameDefine.HEADER_OUT_TIME, GameDefine.TITLE_OUT_TIME, GameDefine.CONTENT_OUT_TIME, new Callback(OnClickOKGPSErr));
		};
		service.OnErrorCallBack = (x) =>
		{
			IsWaiting = false;
			SceneManager.Instance.ShowMessageDialogNewType(GameDefine.TITLE_CANCEL_RENTAL, GameDefine.CONTENT_CANCEL_RENTAL, " ", new Callback(OnClickOKGPSErr));
		};
		service.OnAppErrorCallBack = (e) =>
		{
			IsWaiting = false;
			SceneManager.Instance.ShowApiError((int)Error.CONNECTION, new Callback(OnClickOKGPSErr));
		};
		service.Connect(SettingHelper.GetRentalWSURL(userInfo.Nickname), true);
	}

	/// <summary>
	/// Back while waiting: the session is given up.
	/// </summary>
	public void OnClickCancel()
	{
		SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_RENTAL);
	}

	public override void BeforeHide()
	{
		base.BeforeHide();
		if (locating != null)
		{
			StopCoroutine(locating);
			locating = null;
		}
		if (!_isHandOver && service != null && service.CheckConnect())
		{
			service.QuitRental();
			service.CloseConnection();
		}
		service = null;
		IsWaiting = false;
	}
}
