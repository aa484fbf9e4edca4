/*
 * Runs the rental hub screen. It shows whether the user is renting a monster, how many of their
 * monsters are leased out, and how many more may be leased. While shown, listeners on UserLease
 * and UserRental refresh these values. A five-second poll asks RentalService to check rental data,
 * and MonsterRentViewModel counts down the active rental. Returning a monster early goes through a
 * dialog and RentalService.Release, and _isProgress lets only one return run at a time.
 */
using UnityEngine;
using AppData;
using System.Collections.Generic;
using Foundation.Databinding.View;

public class MonsterRentalViewModel : SceneContext
{
	bool _isMax = false;
	int _maxMonsterForLease = 0;
	UserMonster _userMonster;
	int _amoMonsterRental;
	bool _isRental=false;
	bool _isHaveBeRental=false;
	bool _isProgress;

	public UserRental _userRental;
	public MonsterRentViewModel monsterRent;

	public bool IsMax
	{
		get { return _isMax; }
		set
		{
			_isMax = value;
			NotifyProperty("IsMax", value);
		}
	}
	public int MaxMonsterForLease
	{
		get { return _maxMonsterForLease; }
		set
		{
			_maxMonsterForLease = value;
			NotifyProperty("MaxMonsterForLease", value);
			// IsMax turns true only when the remaining lease slots are exactly zero.
			IsMax = value == 0;
		}
	}
	public UserMonster UserMonster{ get { return _userMonster; } set { _userMonster = value; NotifyProperty ("UserMonster", value); } }
	/// <summary>
	/// IsHaveBeRental is true for a count of zero or less and false for one or more.
	/// </summary>
	public int AmoMonsterRental { get { return _amoMonsterRental; } set { _amoMonsterRental = value; NotifyProperty ("AmoMonsterRental", value); if (value > 0) IsHaveBeRental = false; else IsHaveBeRental = true;} }
	public bool IsRental { get { return _isRental; } set { _isRental = value; NotifyProperty ("IsRental", value); } }
	public bool IsHaveBeRental { get { return _isHaveBeRental; } set { _isHaveBeRental = value; NotifyProperty ("IsHaveBeRental", value); } }

    public override void BeforeLoad()
    {
		base.BeforeLoad ();
		// The poll starts five seconds after load and repeats every five seconds. It is cancelled
		// in OnDestroy, not on hide.
		InvokeRepeating ("CheckDataRental",5,5);
		// Both listeners ignore changes while the screen is hidden, and BeforeShow runs Init to
		// catch up.
		RegisterListener<UserLease> (ul => {
			if (Status == ContextStatus.SHOW)
				OnChangeUserLease();
		});
		RegisterListener<UserRental> (ur => {
			if (Status == ContextStatus.SHOW)
				CheckMonsterRent();
		});
    }

	/// <summary>
	/// The slot count is requested from the server asynchronously. The lease count is zeroed first,
	/// so a null list shows no leases.
	/// </summary>
	public void OnChangeUserLease()
    {
        GetCurrentRental();
		List <UserLease> listLease =SF.Get<UserLeaseService>().GetUserLease();
		AmoMonsterRental = 0;
		if (listLease != null)
			AmoMonsterRental = listLease.Count;
    }

	public void CheckMonsterRent()
	{
		//自分がレンタル中のモンスタがあるかないか
		_userRental = SF.Get<RentalService>().GetUserRetalIsRental();
		if (_userRental == null) {

			IsRental = false;
		} else {
			IsRental = true;
            UserMonster = SF.Get<MonsterService>().GetUserMonsterById(_userRental.UserMonsterId);
			// Only the renting branch starts the countdown, and AfterHide stops it.
			monsterRent.StartCallTime ();
		}

	}

	public override void PassParams (params object[] args)
	{
		base.PassParams(args);

        // args[0] goes through ToString and bool.Parse, so it must print as True or False; other
        // text throws FormatException. When it is true, rental help opens unless its preference is
        // set, and a pending mission dialog may follow.
        if (args != null && args.Length>0)
        {
            if (bool.Parse(args[0].ToString()))
            {
                if (!SF.Get<UserPreferenceService>().GetBool(GameDefine.HELP_BOX_RENTAL, false))
                {
                    OnClickHelpButton();
                }
                ShowDialogMission();
            }
        }
		// Handler is removed before being added, so repeated entries keep a single one.
		OnBtnHelpClick -= OnClickHelpButton;
		OnBtnHelpClick += OnClickHelpButton;
	}

	public override void BeforeShow()
	{
		base.BeforeShow();
        Init();
	}
	public override void AfterHide()
	{
		base.AfterHide ();
		monsterRent.StopCallTime();
	}

    public void Init()
    {
        CheckMonsterRent();
        OnChangeUserLease();
		_isProgress = true;
    }


    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.MONSTER;
        }
    }

    //レンタルを貸出モンスタを選び

    public void OnClickMonsterForRelase()
    {
		// When offline, only the connection error is shown. Otherwise the lease selection scene
		// opens with two zero arguments.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			SceneManager.Instance.ShowApiError((int)Error.CONNECTION, new BaseContext.Callback(OnClickOK));
		}
		else
        	SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_RENTAL_FOR_RELEASE,0,0);

    }
	public void OnClickOK(params object[] args)
	{

	}

    public void OnClickForReturn()
    {
        //レンタルのモンスタを前もって返す
		if (_isProgress) {
            _isProgress = false;
            UserRental userRental = _userRental;
            long timeNow = CRUDFactory.GetCRUDByModel<MasterAppSetting>().FindOne().RentalExpireTime;
            // Example: with 90 whole minutes left, the text shows 1 hour, because the hours are
            // truncated.
            long validDate = userRental.RentalDate + timeNow * 1000;
            int timeNowMinutes = TimeHelper.RemainFullMinutesRental(validDate);
            string remainTime = string.Empty;
            if (timeNowMinutes < 60)
            {
                remainTime = timeNowMinutes.ToString() + GameDefine.STAMP_MINUTES;
            }
            else
            {
                remainTime = (timeNowMinutes / 60).ToString() + GameDefine.STAMP_HOUR;
            }

            // The dialog gets the renting monster and the remaining-time text. Yes and No call
            // back to OnClickYes and OnClickNo.
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MONSTER_RENTAL_MONSTER_RETURN, DialogContext.CreateCallBacks(
                new BaseContext.Callback(OnClickYes),
                new BaseContext.Callback(OnClickNo)
            ), UserMonster, remainTime);
        }
    }

    /// <summary>
    /// OKをおしたら、
    /// </summary>
    /// <param name="args">Arguments.</param>
    public void OnClickYes(params object[] args)
    {


        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
			_isProgress = true;
            SceneManager.Instance.ShowApiError((int)Error.CONNECTION, null);
        }
        else
        {
            ReturnMonster();
        }
    }

    void ReturnMonster()
    {
        // The active rental is looked up again from RentalService. Its id and serialized form go
        // to Release, whose result comes back in SelectCallBackFunct.
        UserRental userRental = SF.Get<RentalService>().GetUserRetalIsRental();


        if (userRental != null)
        {
            SF.Get<RentalService>().Release(userRental.Id, userRental.Serialize(), SelectCallBackFunct);
        }

    }


    //後貸し出しを返す
    void SelectCallBackFunct(RentalService.RentalServiceResult result)
    {
        var _result = result;

        // Both outcomes hide loading and re-arm _isProgress. Only success records the return as
        // done by hand.
        SceneManager.Instance.HideLoading();
        if (_result.result == BusinessResult.SUCCESS)
        {
            _isProgress = true;
            SF.Get<RentalService>().SetAutoReturnRental(GameDefine.RETURN_BY_HAND);

        }
        else
        {
            _isProgress = true;
        }


    }

    //詳細　払い終わるモンスタとなるから該当ボタン使用禁止
    public void OnHold()
    {
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_DETAIL, UserMonster, MonsterDetailView.DetailType.OTHER);
    }

    /// <summary>
    /// NOを押したら
    /// </summary>
    /// <param name="args">Arguments.</param>
    public void OnClickNo(params object[] args)
    {
		_isProgress = true;
    }
    public void OnClickForRental()
    {
      
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_RENTAL_GPS, MonsterRentalGPS.KindOfRental.RENT, null);
    }
	public void OnClickHelpButton()
	{
		// The help URL combines the server address, the rental help id and the common web
		// parameters, and opens in a web view dialog.
		var Help = string.Format("{0}/web/page?id={1}&{2}", SettingHelper.SERVER_URL, GameDefine.HELP_RENTAL, SettingHelper.WebParam());
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_WEB_VIEW, null, HelpViewModel.WebStaticType.HelpRental, Help);
	}

    void ShowDialogMission()
    {
        // The flag is cleared before the lookup, so the mission check runs once each time the flag
        // is set.
        if(CommonLogicManager.Instance.ShowNextMissionRental)
        {
            CommonLogicManager.Instance.ShowNextMissionRental = false;
            MissionService _missionService = SF.Get<MissionService>();
            MasterMission _TipsActiveMission = _missionService.CheckPushMission(SceneTypeEnum.MONSTER_RENTAL);
            if (_TipsActiveMission != null)
            {
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_START_MISSION, null, _TipsActiveMission);
                _missionService.GetDetailMission(_TipsActiveMission.Id);
            }
         
        }
    }

    //チェック　モンスタ借りり終わったかどうか
    void CheckDataRental()
    {
        SF.Get<RentalService>().CheckDataRental();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        CancelInvoke("CheckDataRental");
    }

    void GetCurrentRental()
    {

		APIGetCurrentRental api = new APIGetCurrentRental();
        // Remaining slots are the maximum rental limit minus current_rental, which defaults to 0.
        // A limit of 3 with 1 current gives 2; with 3 current it gives 0 and sets IsMax.
        api.OnComplete = (responseDict) =>
        {
			Dictionary<string, object> body = responseDict.GetDict ("body");
            int currentRentalNum = body.GetInt("current_rental" , 0);
			MaxMonsterForLease = SF.Get<MasterAppSettingService>().GetMaxRentalLimit() - currentRentalNum;
        };

		api.OnErrorGUI = (apiRef, reason) =>
		{
			// A failure shows a connection error, and its OK button sends the same request again.
			SceneManager.Instance.ShowApiError((int)Error.CONNECTION, OnClickOKErrGetCurrentRental);
		};
		api.Request ();
    }
	public void OnClickOKErrGetCurrentRental(params object[] args)
	{
		GetCurrentRental ();
	}
}
