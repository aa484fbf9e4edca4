/*
 * Searches for nearby hosts that offer monsters for rent over a MultiRentalService socket, and
 * lets the user join one. AfterShow opens a fresh connection. Once it opens, the SearchRental
 * coroutine sends searches at the coordinates from PassParams and repeats on empty results until a
 * list arrives or TimeOut fires after 20 seconds. Joining a listed session hands the same service
 * to the guest confirm scene, and isCloseService decides whether BeforeHide closes the connection.
 */
using UnityEngine;
using System.Collections;
using AppData;
using System.Collections.Generic;
using Foundation.Databinding.View;
using Foundation.Databinding.Model;
using Rentalprotobuf;
using System;

public class MonsterSearchRentalListGuestViewModel : SceneContext
{


	double lat;
	double lng;
	UserInfo userInfo;
	bool _isNoItem=false;
	bool _isLoading=false;
	bool _isSearch;

	MultiRentalService service;
	MultiRentalService.ClientInfo clientInfoObj = new MultiRentalService.ClientInfo();

	/// <summary>
	/// BeforeShow sets this to true. A successful join sets it to false, so the service passed to
	/// the confirm scene stays connected.
	/// </summary>
	public bool isCloseService = false;

    public ObservableCollection<RentalInfo> listHostInfo = new ObservableCollection<RentalInfo>();

	public bool IsNoItem { get { return _isNoItem; } set { _isNoItem = value; NotifyProperty ("IsNoItem", value); } }
	public bool IsLoading { get { return _isLoading; } set { _isLoading = value; NotifyProperty ("IsLoading", value); } }
	public bool IsSearch { get { return _isSearch; } set { _isSearch = value; NotifyProperty ("IsSearch", value); } }

    /// <summary>
    /// It is static, so the flag is shared across instances. Quit or close-session messages set it,
    /// and each new search clears it.
    /// </summary>
    public static bool isCloseOrQuitRoom = false;

	protected override FooterButtonType ActiveFooterButton
	{
		get
		{
			return FooterButtonType.MONSTER;
		}
	}

	public override void AfterShow()
	{
		base.AfterShow();
		SearchHostRental ();
	}
		
	public override void BeforeLoad()
	{
		base.BeforeLoad ();
		RegisterListener<UserRental>(new CRUDOnChange<UserRental>(OnChangeUserRental));
	}
	public void OnChangeUserRental(UserRental change)
	{
		if (Status == ContextStatus.SHOW) {
			if (SF.Get <RentalService> ().GetUserRetalIsRental () != null) {
				SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_RENTAL);
			}
		}
	}
	
	void TimeOut()
	{
		// Ends the search with no result: the coroutine stops, the timer is cancelled, the list is
		// emptied, and IsSearch is set so late replies are ignored.
		StopCoroutine("SearchRental");
		CancelInvoke("TimeOut");
		IsSearch = true;
		listHostInfo.Clear();
		IsNoItem = true;
		IsLoading = false;
	}

	public override void BeforeHide()
	{
		base.BeforeHide();
		TimeOut();
		//サービスとめるばしょちゅ
		if (isCloseService) {
			// The connection is dropped only when no join handed the service on.
			if (service != null && service.CheckConnect ()) {
				service.CloseConnection ();
				service = null;
			}
		}
			
	}

	public override void PassParams (params object [] args)
	{
		base.PassParams (args);

		// Only a call with exactly two arguments sets the coordinates and userInfo. Both values
		// must be boxed doubles, because other boxed numbers throw InvalidCastException on
		// unboxing.
		if (args != null && args.Length == 2) {
			lat = (double)args [0];
			lng = (double)args [1];
			userInfo = SF.Get<UserInfoService> ().FindOne ();
		}


	}

	public void OnClickOK(params object[] args)
	{
		
	}

	public override void BeforeShow()
	{
		base.BeforeShow();

        //レンタル
        if (SF.Get<RentalService>().GetUserRetalIsRental() != null)
        {
            // If a rental is already active, the screen leaves at once for the rental hub.
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_RENTAL);
        }
        // Re-arms the one-time disconnect dialog from FixedUpdate.
        isShowDisconnect = false;
		listHostInfo.Clear ();
		IsNoItem = false;
		IsLoading = true;
		IsSearch = false;
		isCloseService = true;

	}

    private bool isShowDisconnect = false;

    /// <summary>
    /// ソケットインスタンスを作成しサーバへ接続する
    /// </summary>
    public void SearchHostRental()
	{
        isCloseOrQuitRoom = false;
        // Each search builds a new service, and the callbacks below attach to it.
        service = new MultiRentalService();

        service.onWebSocketOpen = () => {
            listHostInfo.Clear();
            IsNoItem = false;
            IsLoading = true;
            IsSearch = false;
            StartCoroutine("SearchRental");
            // Any pending TimeOut is cancelled before a new one is set 20 seconds out, so reopened
            // connections do not stack timers.
            CancelInvoke("TimeOut");
            Invoke("TimeOut", 20);
        };

        service.OnAppErrorCallBack = (e) =>
        {
            IsNoItem = true;
            IsLoading = false;
            IsSearch = true;
        };

        //サービスがタイトルから接続
        if (!service.CheckConnect()){
			// The socket URL uses userInfo.Nickname, so a two-argument PassParams must come first.
			service.Connect(SettingHelper.GetRentalWSURL(userInfo.Nickname),true);

        }
	}

	//ホストのデータ見る。
	//最初にInitializeMasterDataだけ、モンスタネームなど見る
	//そのビューばしょセッションみてクライアントが他のユーザーデーター履歴。。。
	IEnumerator SearchRental()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			SceneManager.Instance.ShowApiError((int)Error.CONNECTION, OnClickOK);
			TimeOut ();
			yield break;
		}

		if (Status == ContextStatus.SHOW ) { //FIND SESSION MSG
			

			if(service != null && service.CheckConnect()){
				// A search is sent only while shown, connected and not yet finished. Otherwise the
				// coroutine ends without action.
				if (IsSearch==false)
				{
					IsNoItem = false;
					IsLoading = true;

					// The callback is replaced on every pass. Exceptions inside it are logged and
					// swallowed, so a bad reply leaves the screen loading until TimeOut.
					service.OnSearchCallBack=(x)=>{
						try{
							if(x!=null)
							{
								SearchRentalResultMsg searchMsgObj = x.ClientSearchRentalResultMsgObj;
								List<RentalSession> resultLst = searchMsgObj.Sessions;

								if(resultLst != null && resultLst.Count > 0)
								{
									if(IsSearch == false)
									{
										// The list is rebuilt only when the results differ from
										// what is shown. Searching then stops and the timer is
										// cancelled.
										if (CheckHost (resultLst)) {
											listHostInfo.Clear ();
											IsSearch = true;
											StopCoroutine ("SearchRental");
											CancelInvoke ("TimeOut");
											IsNoItem = false;
											IsLoading = false;


											foreach(RentalSession item in resultLst)
											{


												string id = item.Id;
												User leasingUser = item.LeasingUser;
												Rentalprotobuf.UserMonster userMonster = item.UserMonster;

												RentalHelperProto.UserInfoCommon habUsrInf = RentalHelper.GetUserInfoCommonHelperByDes (leasingUser.CustomData);
												RentalHelperProto.UserMonster habUsrMon = RentalHelper.GetUserMonsterHelperByDes (userMonster.CustomData);

												// The host's display name comes from the session
												// user, not from its custom data.
												habUsrInf.NickName = leasingUser.Name;
												RentalInfo info = new RentalInfo (id, habUsrMon, habUsrInf);


												if (info != null) {
													listHostInfo.Add (info);
												}
											}
										}
									}
								}
								else
								{
									// An empty reply restarts the coroutine, which sends another
									// search until results arrive or TimeOut sets IsSearch.
									if (IsSearch == false) {
										StartCoroutine ("SearchRental");
									}
								}
							}
						}catch(Exception ex){
							Logger.Log(ex.ToString(), string.Empty, string.Empty);
						}
					};

					service.SearchRental(lat, lng);
				}
			}
		}
	}


	public void MessageOK(params object[] args){
		SceneManager.Instance.SwitchBackState ();
	}

	//レンタルのホストのモンスタデータを取り寄せ
	//クライアントは自分に入った
	public void OnClickJoint(BindingContext bind)
	{

		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			SceneManager.Instance.ShowApiError((int)Error.CONNECTION, OnClickOK);
			return;
		}


		RentalInfo backData = bind.DataInstance as RentalInfo;
		UserInfoCommon clientInfoCommon1 = SF.Get<UserInfoCommonService>().GetCurentUserInfoConmmon();

		if (clientInfoCommon1 == null) {
			return;
		}
		//レンタル中のClassIconIdをサーバーからとるう
		if (userInfo != null && clientInfoCommon1 != null) {
			clientInfoCommon1.ClassIconId = userInfo.ClassIconId;
		}

		
		clientInfoObj.SessionId = backData.SessionID;


		// Quit and close-session replies only raise the static flag.
		service.OnQuitCallBack = (data) =>
		   {
              isCloseOrQuitRoom = true;
                return;
		   };

		service.OnCloseSessionCallBack= (data) =>
			{
                isCloseOrQuitRoom = true;

				return;
			};


		service.OnJoinSessionClientCallBack=(x) => {
			try{
				if(x!=null){
					AcceptJoinMsg acceptJoinMsg = x.ClientReceiveJoinSessionMsgObj;
					clientInfoObj.SessionId = acceptJoinMsg.SessionId;
					User leasingUser = acceptJoinMsg.LeasingUser;
					Rentalprotobuf.UserMonster monster = acceptJoinMsg.Monster;



					clientInfoObj.HostInfoObj = RentalHelper.GetUserInfoCommonHelperByDes (leasingUser.CustomData);
					clientInfoObj.UserMonsterObj = RentalHelper.GetUserMonsterHelperByDes (monster.CustomData);

					clientInfoObj.HostInfoObj.NickName = leasingUser.Name;



					// Keeps BeforeHide from closing the service that travels to the confirm scene
					// along with the session id and host info.
					isCloseService = false;
					SceneManager.Instance.SwitchStateWithRef(
						ContextEnum.SCENE_MONSTER_RENTAL_CONFIRM_GUEST,
						RentalHelper.ConvertUserMonster(clientInfoObj.UserMonsterObj),
						clientInfoObj.SessionId,
						service,
						clientInfoObj);
				}
			}catch(Exception ex){
				Logger.Log(ex.ToString(), string.Empty, string.Empty);
			}
		};



		// A server error shows the cancel message and starts a fresh search on a new service.
		service.OnErrorCallBack=(ServerErrorMsg) => {

			try{
				if(ServerErrorMsg != null){

					SceneManager.Instance.ShowMessageDialogNewType(GameDefine.TITLE_CANCEL_RENTAL,GameDefine.CONTENT_CANCEL_RENTAL," ");
					SearchHostRental();
				}
			}catch(Exception ex){
				Logger.Log(ex.ToString(), string.Empty, string.Empty);
			}
		};

		service.JoinSession(clientInfoObj.SessionId,clientInfoCommon1);


	}

	bool CheckHost(List<RentalSession> resultLst)
	{
		// An empty list always counts as changed. Otherwise a change means a different first
		// session id or count: the same first id with 3 versus 4 sessions gives true, and the same
		// id and count gives false.
		if (listHostInfo == null || (listHostInfo!=null&&listHostInfo.Count==0)) {
			return true;
		}
		if (listHostInfo[0].SessionID != resultLst[0].Id || listHostInfo.Count != resultLst.Count) {
			return true;
		}
		return false;
	}


	void FixedUpdate()
	{
        // Reachability is polled while shown. isShowDisconnect limits the error dialog to once per
        // show, and its OK returns to the rental hub.
        if (Status != ContextStatus.SHOW || isShowDisconnect)
        {
            return;
        }

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            isShowDisconnect = true;
            SceneManager.Instance.ShowApiError((int)Error.CONNECTION, OnClickOKDisconnect);

            return;
        }
	}
    public void OnClickOKDisconnect(params object[] args)
    {
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_RENTAL);
    }
}
