/*
 * Runs the guest side of a live monster rental. A four-argument PassParams stores the monster,
 * session id, MultiRentalService and client info, then wires service callbacks in ClientRealTime.
 * A one-argument call shows the guest success dialog instead. The rental finishes either through
 * OnFinishSessionCallBack or through a UserRental change seen by OnUserRentalChange. Both set
 * rentalResult and go to the rental animation scene. A non-null rentalResult silences the later
 * cancel, timeout and disconnect dialogs. BeforeHide closes the connection unless isReadInfo was
 * set by going to a detail screen.
 */
using AppData;
using Rentalprotobuf;
using UserMonster = AppData.UserMonster;
using UnityEngine;
using System.Collections.Generic;
using Foundation.Databinding.Model;
using System.Collections;

public class MonsterRentalConfirmGuestViewModel : SceneContext
{
	/// <summary>
	/// True while leaving for monster or user details or the success dialog, so BeforeHide keeps
	/// the session open.
	/// </summary>
	public bool isReadInfo;
	/// <summary>
	/// Set once the disconnect error is shown, which stops FixedUpdate from showing it again.
	/// </summary>
	private bool isShowDisconnect;
	private MultiRentalService service;
	/// <summary>
	/// Stays null until the rental completes; most handlers check it to skip work after completion.
	/// </summary>
	private MultiRentalService.MultiRentalResult rentalResult;

	private bool _isAccept;
	/// <summary>
	/// One-shot guard so Accept sends AcceptRental only once per session.
	/// </summary>
	public bool _isAcceptOff;
	public  bool _isProgress;
	private MultiRentalService.ClientInfo _client;

	private UserInfo _userInfo;

	private UserMonster _userMonster;

	public string SessionID;
	/// <summary>
	/// Set when the server answers NOT_SUPPORT_ACTION; AfterShow then shows blocking loading and
	/// clears it.
	/// </summary>
	public bool isWaite;

	/// <summary>
	/// Set while waiting or finishing, and also suppresses the disconnect dialog in FixedUpdate;
	/// BeforeHide clears it when the session is dropped.
	/// </summary>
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

	public MultiRentalService.ClientInfo Client
	{
		get
		{
			return this._client;
		}
		set
		{
			this._client = value;
			this.NotifyProperty("Client", value);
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

		if (args != null && args.Length == 1)
		{
			SceneManager.Instance.HideLoading();
			isWaite = false;
			isReadInfo = true;
			SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MONSTER_RENTAL_MONSTER_SUCCESS_GUEST, DialogContext.CreateCallBacks(OnClickOKSuccessGuest), (UserMonster)args[0]);
		}
		// Resets all session state, so a reused scene starts with no result, nothing accepted and
		// Accept enabled.
		if (args != null && args.Length == 4)
		{
			UserMonster = (UserMonster)args[0];
			SessionID = (string)args[1];
			service = (MultiRentalService)args[2];
			Client = null;
			Client = (MultiRentalService.ClientInfo)args[3];
			rentalResult = null;
			isShowDisconnect = false;
			isReadInfo = false;
			IsAccept = false;
			_isAcceptOff = true;
			_isProgress = true;
			UserInfo = SF.Get<UserInfoService>().FindOne();
			isWaite = false;
			ClientRealTime();
		}
		
	}

	/// <summary>
	/// Polls only while shown and before any disconnect dialog.
	/// </summary>
	private void FixedUpdate()
	{
		if (Status != ContextStatus.SHOW || isShowDisconnect || gameObject == (UnityEngine.Object)null)
			return;

		if (Application.internetReachability == NetworkReachability.NotReachable && rentalResult == null && !_isInorgeBackKey)
		{
			SceneManager.Instance.HideLoading();
			isShowDisconnect = true;
			RentalDataServer.isRentalTransaction = true;
			SceneManager.Instance.ShowApiError((int)Error.CONNECTION, new Callback(OnClickOKDisconnect));
		}

		// Resets the static flag before OnCloseSession, so one close request shows one cancel
		// dialog.
		if (MonsterSearchRentalListGuestViewModel.isCloseOrQuitRoom && rentalResult == null)
		{
			MonsterSearchRentalListGuestViewModel.isCloseOrQuitRoom = false;
			OnCloseSession();
		}
	}

	public void OnClickOKDisconnect(params object[] args)
	{
		RentalDataServer.isRentalTransaction = true;
		SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_RENTAL);
	}

	/// <summary>
	/// On pause while shown, the guest leaves the rental, the stored status is deleted and the
	/// cancel dialog appears.
	/// </summary>
	private void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus && Status == ContextStatus.SHOW)
		{
			if (service != null)
			{
				service.QuitRental();
				SF.Get<UserRentalTransactionService>().DeleteStatusRental(SessionID);
				SceneManager.Instance.ShowMessageDialogNewType(GameDefine.TITLE_CANCEL_RENTAL, GameDefine.CONTENT_CANCEL_RENTAL, " ", new Callback(OnClickOK));
			}
		}
	}

	private void OnApplicationQuit()
	{
		if (Status == ContextStatus.SHOW)
		{
			if (service != null)
			{
				service.QuitRental();
			}
		}
	}

	/// <summary>
	/// Returns only when the scene is not shown and no detail screen is open; the cancel dialog
	/// appears only if no result arrived.
	/// </summary>
	private void OnCloseSession()
	{
		if (Status != ContextStatus.SHOW && !isReadInfo)
			return;

		if (rentalResult == null)
		{
			StopCheckTimeOut();
			SceneManager.Instance.HideLoading();
			SceneManager.Instance.ShowMessageDialogNewType(GameDefine.TITLE_CANCEL_RENTAL, GameDefine.CONTENT_CANCEL_RENTAL, " ", new Callback(OnClickOK));
		}

	}

	/// <summary>
	/// Uses assignment, so each call replaces the three previous handlers rather than adding to
	/// them.
	/// </summary>
	private void ClientRealTime()
	{
		service.OnSessionTimeOutCallBack = delegate (MultiRentalService.MultiRentalResult x)
		{
			if (rentalResult == null)
			{
				SceneManager.Instance.HideLoading();
				SceneManager.Instance.ShowMessageDialogNewType(GameDefine.HEADER_OUT_TIME, GameDefine.TITLE_OUT_TIME, GameDefine.CONTENT_OUT_TIME, new Callback(OnClickOKSuccessGuest));
			}
		};
		service.OnErrorCallBack = delegate (MultiRentalService.MultiRentalResult x)
		{
			// NOT_SUPPORT_ACTION means waiting: show blocking loading here, or switch back to this
			// scene, then poll with CheckTimeOut.
			if (x.errorMsgObj.Code == ErrorCode.NOT_SUPPORT_ACTION)
			{
				isWaite = true;
				if (Status == ContextStatus.SHOW)
				{
					_isInorgeBackKey = true;
					SceneManager.Instance.ShowLoading(true, true);
				}
				else
				{
					SceneManager.Instance.SwitchState(ContextEnum.SCENE_MONSTER_RENTAL_CONFIRM_GUEST);
					_isInorgeBackKey = true;
				}
				CheckTimeOut();
			}
			else
			{
				if (rentalResult == null)
				{
					SceneManager.Instance.HideLoading();
					SceneManager.Instance.ShowMessageDialogNewType(GameDefine.TITLE_CANCEL_RENTAL, GameDefine.CONTENT_CANCEL_RENTAL, " ", new Callback(OnClickOK));
				}
			}

		};

		service.OnFinishSessionCallBack = delegate (MultiRentalService.MultiRentalResult x)
		{
			// Only the first result counts. Its session id and rental times are copied into Client
			// before RentalFinish runs on a new service instance.
			_isInorgeBackKey = true;
			if (rentalResult != null)
				return;
			rentalResult = x;
			if (rentalResult != null)
			{
				FinishSessionMsg Rs = rentalResult.FinishSessionMsgObj;
				Client.SessionId = Rs.SessionId;
				Client.rental_at = Rs.RentalAt;
				Client.release_at = Rs.ReleaseAt;
				MultiRentalService sr = new MultiRentalService();
				sr.RentalFinish(Client);
				SF.Get<UserRentalTransactionService>().DeleteStatusRental(SessionID);
				SF.Get<MissionService>().CompleteMissionRental();
			}
			OnFinishSession();
		};
	}

	/// <summary>
	/// Switches scenes only when a result exists.
	/// </summary>
	private void OnFinishSession()
	{
		SceneManager.Instance.HideLoading();
		_isProgress = true;
		if (rentalResult != null)
		{
			SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_ANIMATION_RENTAL, UserMonster, RentalStatusTypeEnum.RENTAL);
		}
	}

	/// <summary>
	/// Switches scenes first; the connection is closed and the status deleted only while it is
	/// still connected.
	/// </summary>
	public void OnClickOK(params object[] args)
	{
		SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_SEARCH_RENTAL_LIST_GUEST);
		if (service != null && service.CheckConnect())
		{
			service.CloseConnection();
			service = null;
			SF.Get<UserRentalTransactionService>().DeleteStatusRental(SessionID);
		}
	}

	public void OnClickOKSuccessGuest(params object[] args)
	{
		SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_RENTAL);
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

	public override void AfterShow()
	{
		base.AfterShow();
		if (isWaite)
		{
			_isInorgeBackKey = true;
			SceneManager.Instance.ShowLoading(true, true);
			isWaite = false;
		}
	}

	/// <summary>
	/// Drops the session only when not leaving for a detail screen, and stops any running timeout
	/// poll.
	/// </summary>
	public override void BeforeHide()
	{
		base.BeforeHide();
		if (!isReadInfo)
		{
			if (service != null && service.CheckConnect())
			{
				service.CloseConnection();
				service = null;
				SF.Get<UserRentalTransactionService>().DeleteStatusRental(SessionID);
			}
			_isInorgeBackKey = false;

			StopCheckTimeOut();
		}
	}

	private void Back(RentalService.RentalServiceResult result)
	{
		
	}

	public void OnClickButtonAgree()
	{
		
		// When CheckMaintenScene returns true, the rental is abandoned instead of accepted or
		// cancelled.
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
		SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_SEARCH_RENTAL_LIST_GUEST);
	}

	/// <summary>
	/// Ignored after accepting; otherwise isReadInfo keeps the connection open through BeforeHide.
	/// </summary>
	public void OnHoldIconMonster()
	{
		if (IsAccept)
			return;
		isReadInfo = true;

		SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_DETAIL, UserMonster, MonsterDetailView.DetailType.OTHER);
	}

	public void OnHoldIconUser()
	{
		if (IsAccept)
			return;
		isReadInfo = true;

		AppData.UserInfoCommon user = new AppData.UserInfoCommon();
		user = RentalHelper.ConverUserInfoCommonFromHelper(Client.HostInfoObj);
		SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_RENTAL_GUEST_INFO, user);
		
	}

	public override void BeforeLoad()
	{
		base.BeforeLoad();
		this.RegisterListener<UserRental>(OnUserRentalChange);
	}

	/// <summary>
	/// Fallback completion: a rental record for this UserMonster's Id finishes the session as the
	/// service callback would, and any exception is logged.
	/// </summary>
	private void OnUserRentalChange(UserRental userRental)
	{
		if (rentalResult == null && Status == ContextStatus.SHOW)
		{
			UserRental ss = SF.Get<RentalService>().GetUserRetalIsRental();

			if (ss != null)
			{
				if (ss.UserMonsterId == UserMonster.Id)
				{
					try
					{
						StopCheckTimeOut();
						rentalResult = new MultiRentalService.MultiRentalResult();
						SF.Get<UserRentalTransactionService>().DeleteStatusRental(SessionID);
						SF.Get<MissionService>().CompleteMissionRental();
						OnFinishSession();
					}
					catch
					{
						Logger.Log("Bug rental data change Guest");
					}
				}
			}
		}	
	}

	private void CheckTimeOut()
	{
		// Started by name so StopCoroutine with the same string can stop it.
		StartCoroutine("CheckTimeOutAction");
	}

	private void StopCheckTimeOut()
	{
		// The Unity null check skips StopCoroutine when this component was destroyed.
		if (this != null)
		{
			StopCoroutine("CheckTimeOutAction");
		}
	}

	/// <summary>
	/// Polls at 4 s and 6 s, then decides at 10 s. If still offline with no result, it shows an
	/// error and starts again; otherwise OnCloseSession shows the cancel dialog only if no result
	/// arrived.
	/// </summary>
	IEnumerator CheckTimeOutAction()
	{
		yield return new WaitForSeconds(4.0f);
		GetDataRental();
		yield return new WaitForSeconds(2.0f);
		GetDataRental();
		yield return new WaitForSeconds(4.0f);
		if (Application.internetReachability == NetworkReachability.NotReachable && rentalResult == null)
		{
			SceneManager.Instance.ShowApiError((int)Error.CONNECTION, null);
			CheckTimeOut();
		}
		else
		{
			OnCloseSession();
		}
	}

	void GetDataRental()
	{
		RentalDataServer.isRentalTransaction = true;
		SF.Get<RentalService>().CheckDataRental();
	}

	public bool isConnect()
	{
		return (service != null && service.CheckConnect());
	}
}
