/*
 * Drives the top header bar by copying the stored user record into notified view properties:
 * stamina, gold, diamonds, rank, experience and nickname, with values clamped for display.
 * OnUserInfoChange is the main entry point. BeforeLoad calls it directly, and it is also
 * registered as the UserInfo listener. Gains are animated only after AfterShow has set
 * _isFirstInit. While isChangeHeaderData is false, the record is no longer copied in, and callers
 * drive the display through the Change* and Fake* methods instead. BeforeShow starts two
 * coroutines, one counting down the stamina timer each second and one submitting stamina updates
 * repeatedly, and AfterHide stops them.
 */
using UnityEngine;
using System.Collections;
using AppData;
using System.Linq;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

[BasicView]
public class HeaderViewModel : CommonModuleContext
{
	public AudioSource receiveDiamondSE;
	public GameObject blockScreen;
	public GameObject diamondHolder, goldHolder;
    public GameObject ElapseTimeSTM;
    /// <summary>
    /// Set by CountTimeStamina when the remaining time includes hours; used to shift ElapseTimeSTM
    /// left so the longer text fits.
    /// </summary>
    private bool TimeOverHours = false;

    private bool _isFirstInit;

    /// <summary>
    /// Highest diamond count seen once the tutorial is done; starting at -1 means the first
    /// positive count is always accepted.
    /// </summary>
    private long _lastDiamond = -1;

    private long _curDiamond;

    public bool IsShowChangeDiamond = true;

	/// <summary>
	/// True while waiting for the time check after resume; UpdateStamina does not submit while it
	/// is set.
	/// </summary>
	private bool _skipUpdateStamina;

    /// <summary>
    /// Becomes true once diamonds fall below _lastDiamond; nothing in this class sets it back to
    /// false.
    /// </summary>
    private bool isShowDiamondDialog;
    #region DATA MODEL

    [SerializeField]
    private bool _isChangeHeaderData;

    private UpdateStaminaBL staminaBL = SF.Get<UpdateStaminaBL>();

    private UserInfoService userInfoService = SF.Get<UserInfoService>();

    private CustomTutorialService cutomTutorialService = SF.Get<CustomTutorialService>();

    /// <summary>
    /// When true, every user record change is copied into the header; when false, OnUserInfoChange
    /// leaves the stats alone and the Change* methods set them.
    /// </summary>
    public bool isChangeHeaderData
    {
        get
        {
            return _isChangeHeaderData;
        }
        set
        {
            this._isChangeHeaderData = value;
            NotifyProperty("isChangeHeaderData", value);

            // Each set also re-reads the seconds until stamina is full, so the countdown restarts
            // from the stored state.
            elapse = staminaBL.TimeToFullStamina();
        }
    }

    [SerializeField]
    private bool _blockScreen;
    public bool BlockScreen
    {
        get
        {
            return _blockScreen;
        }
        set
        {
            // Ignored when no blockScreen object is assigned; an unchanged value sends no
            // notification.
            if(blockScreen == null)
            {
                return;
            }
            if (value == _blockScreen)
            {
                return;
            }
            this._blockScreen = value;
            NotifyProperty("BlockScreen", value);
        }
    }


    #endregion

    private long tempGold = 0;
    private long goldForAnim = 0;
    private long preDiamond = 0;
    private const float secondPerGold = 0.000005f;
    private const long MAX_GOLD = 999999999L;

    public AttachSound goldSound;

    public override void PassParams(params object[] args)
    {

    }

    protected override IEnumerator FixSceneContext()
    {
        // Kept invisible until the frame ends, then drawn with its own sorting order of 6.
        canvasGroup.alpha = 0;
        yield return new WaitForEndOfFrame();
        canvas.overrideSorting = true;
        canvas.sortingOrder = 6;
    }

	protected override void Awake()
	{
        SceneManager.Instance.HeaderViewModel = this;

        //init 
        RegisterListener<UserInfo>(this.OnUserInfoChange);
        // Going through the property also seeds elapse; the staminaBL field initializer has
        // already run by now.
        isChangeHeaderData = true;

        BlockScreen = false;
        IsShowChangeDiamond = true;

        base.Awake();
    }

    public void OnApplicationPause(bool pauseStatus)
    {
        // Runs only on resume, because the local countdown drifted while paused and must be
        // recomputed once the time check finishes.
        if(pauseStatus == false)
        {
            StartCoroutine(UpdateElapseStaminaBL());
        }
    }

    private IEnumerator UpdateElapseStaminaBL()
    {
        // Blocks UpdateStamina from submitting while TimeHelper is polled every 2 seconds; the
        // do-while makes the wait at least 2 s even if the check is already done.
        _skipUpdateStamina = true;
        do
        {
			yield return new WaitForSeconds(2);
        } while (TimeHelper.Status != TimeStatus.CheckDone);
        if (staminaBL != null)
        {
            elapse = staminaBL.TimeToFullStamina();
        }

        _skipUpdateStamina = false;
    }

	#region pipeline
	#region ShowingData

	[Show]
	public string Title
	{
		get { return GetValueAsString("Title"); }
		set { SetValueAndNotify("Title", value); }
	}
    [Show]
    public int Stamina
    {
        get { return GetValueAsInt("Stamina"); }
        set {
            // Values above MAX_VALUE_STAMINA_FOR_UI are stored as that cap; the derived percent
            // and the full flag are then re-published.
            if (value > GameDefine.MAX_VALUE_STAMINA_FOR_UI)
            {
                SetValueAndNotify("Stamina", GameDefine.MAX_VALUE_STAMINA_FOR_UI);
            }
            else
            {
                SetValueAndNotify("Stamina", value);
            }
            NotifyProperty("StaminaPercent", this.StaminaPercent);
            SetValueAndNotify("IsMaxStamina", IsMaxStamina);
        }
    }


    public bool IsMaxStamina
    {
        get
        {
            return Stamina >= StaminaMax;
        }
    }
    [Show]
    public int StaminaMax
    {
        get { return GetValueAsInt("StaminaMax"); }
        set {
            if (value > GameDefine.MAX_VALUE_STAMINA_FOR_UI)
            {
                SetValueAndNotify("StaminaMax", GameDefine.MAX_VALUE_STAMINA_FOR_UI);
            }
            else
            {
                SetValueAndNotify("StaminaMax", value);
            }
            NotifyProperty("StaminaPercent", this.StaminaPercent);
            SetValueAndNotify("IsMaxStamina", IsMaxStamina);
        }
    }

    [DeriveProperty]
    public float StaminaPercent
    {
        get
        {
            // Example: 30 of 60 gives 0.5; whenever Stamina is at or above StaminaMax the result
            // is 1, which also covers a max of 0 without dividing.
            return Stamina < StaminaMax ? (float)Stamina / StaminaMax : 1;
        }
        set { }
    }

    [Show]
    public string NickName
    {
        get {
            // One fixed name, compared ignoring case, is treated as no name; the getter and the
            // setter both map it to empty.
            var value = GetValueAsString("NickName");
            if( "MonsterDrive".Equals(value, StringComparison.OrdinalIgnoreCase)) {
                return string.Empty;
            }
            else {
                return value;
            }            
        }
        set {
            if( "MonsterDrive".Equals(value, StringComparison.OrdinalIgnoreCase)) {
                SetValueAndNotify("NickName", string.Empty);
            }
            else {
                SetValueAndNotify("NickName", value);
            }            
        }
    }
    [Show]
    public int Rank
    {
        get { return GetValueAsInt("Rank"); }
        set { SetValueAndNotify("Rank", value); }
    }
    [Show]
    public string ElapseTime
    {
        get { return GetValueAsString("ElapseTime"); }
        set { SetValueAndNotify("ElapseTime", value); }
    }
    [Show]
    public int Exp
    {
        get { return GetValueAsInt("Exp"); }
        set {
            SetValueAndNotify("Exp", value);
            NotifyProperty("PercentExp", this.PercentExp);
            NotifyProperty("NeedExp", this.NeedExp);
        }
    }
    [Show]
    public int NextExp
    {
        get { return GetValueAsInt("NextExp"); }
        set {
            SetValueAndNotify("NextExp", value);
            NotifyProperty("PercentExp", this.PercentExp);
            NotifyProperty("NeedExp", this.NeedExp);
        }
    }
    [Show]
    public string Gold
    {
        get { return GetValueAsString("Gold"); }
        set { SetValueAndNotify("Gold", value); }
    }
    [Show]
    public long Diamond
    {
        get { return GetValueAsLong("Diamond"); }
        set {
            // Display clamp: anything above MAX_SHOW_DIAMOND is stored as that cap.
            if (value > GameDefine.MAX_SHOW_DIAMOND)
            {
                value = GameDefine.MAX_SHOW_DIAMOND;
            }
            SetValueAndNotify("Diamond", value);
        }
    }
	[DeriveProperty]
	public float PercentExp
	{
		get { return (this.Exp * 1f / this.NextExp); }
        set { }
    }
    [DeriveProperty]
    public int NeedExp
    {
        get {
            // Example: NextExp 100 and Exp 120 give 0, not -20.
            if(this.NextExp - this.Exp > 0)
            {
                return (this.NextExp - this.Exp);
            }
            return 0;
        }
        set { }
    }
	#endregion

	#region life-cyle 

	public override void BeforeLoad()
	{
		base.BeforeLoad();
		// Separate instance used by the UpdateStamina coroutine; staminaBL serves the time-to-full
		// queries.
		updateStamina = new UpdateStaminaBL ();

        _isFirstInit = false;

        // Seeding tempGold, preDiamond and goldForAnim from the record means the first
        // OnUserInfoChange finds no gain to animate; _isFirstInit being false also forces direct
        // assignment.
        userInfo = CRUDFactory.GetCRUDByModel<UserInfo>().FindOne();
        tempGold = (long)userInfo.Gold;
        preDiamond = userInfo.Diamond;
        goldForAnim = (long)userInfo.Gold;
        isActiveGoldSound = false;

        this.OnUserInfoChange(userInfo);
    }

    public UserInfo userInfo;
    
    private UpdateStaminaBL updateStamina;
	public override void BeforeShow()
	{
		base.BeforeShow();
        Logger.Log("Header view model Befor Show");
        // Each show flips the timer mode (unless stamina is full), then starts the countdown and
        // the periodic submit.
        ChangeTypeShowTimeStamina();
        StartCoroutine(CountTimeStamina());
        StartCoroutine(UpdateStamina());
    }

	public override void AfterHide()
	{
		base.AfterHide();
		// Stops the countdown, the UpdateStamina loop and any pending delayed diamond, gold or
		// sound coroutines.
		StopAllCoroutines ();

    }

    public bool isActiveGoldSound = true;
	public override void AfterShow()
	{
		base.AfterShow();
		// From here on, gains in OnUserInfoChange are shown with delays and sounds.
		_isFirstInit = true;

        this.StaminaMax = userInfo.StaminaMax;
        // Longer text needs more room: x is 0.55 when max stamina is at least 100 and hours are
        // shown, otherwise 0.75.
        if (this.StaminaMax >= 100 && TimeOverHours)
        {
            ElapseTimeSTM.transform.position = new Vector3(0.55f  , ElapseTimeSTM.transform.position.y, 0);
        }
        else
        {
            ElapseTimeSTM.transform.position = new Vector3(0.75f  , ElapseTimeSTM.transform.position.y,0);
        }
    }


    public void OnCheckUsedDiamond(UserInfo userInfo)
    {
        if (!TutorialManager.IsFinishTutorial)
        {
            //Neu tutorial chua hoan thanh
            return;
        }
        _curDiamond = userInfo.Diamond;

        // Example: _lastDiamond starts at -1; receiving 50 sets it to 50, and a later 40 sets the
        // dialog flag. Once the flag is set, rises no longer move _lastDiamond.
        if (_lastDiamond < _curDiamond && !isShowDiamondDialog && _curDiamond > 0)
        {
            _lastDiamond = _curDiamond;
        }
        else if (_lastDiamond > _curDiamond)
        {
            isShowDiamondDialog = true;
        }
    }

    public void OnCheckShowTutorial()
    {
        if (!TutorialManager.IsFinishTutorial)
        {
            //Neu tutorial chua hoan thanh
            return;
        }
        // Reads a fresh record through the service; the tutorial dialog opens unfocused and only
        // if data exists for the first-diamond-use tutorial.
        OnCheckUsedDiamond(userInfoService.FindOne());
        if (isShowDiamondDialog)
        {
            AppData.MasterCustomTutorial customTutorialData = cutomTutorialService.GetCustomTutorial(CustomTutorialType.FIRST_USING_DIAMOND);
            if (customTutorialData != null)
            {
                bool isFocusShow = false;
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CUSTOM_TUTORIAL, null, customTutorialData, isFocusShow);
            }
        }
    }

	public void OnUserInfoChange(UserInfo userInfo)
	{
		if(userInfo != null)
		{
            // Diamond tracking runs even when display updates are switched off.
            OnCheckUsedDiamond(userInfo);

            if (IsShowChangeDiamond)
            {
				if(isChangeHeaderData)
                {
					Stamina = (int)userInfo.Stamina;
					StaminaMax = userInfo.StaminaMax;

					if(this.StaminaMax >= 100 && TimeOverHours)
					{
						ElapseTimeSTM.transform.position = new Vector3(0.55f  , ElapseTimeSTM.transform.position.y, 0);
					}
					else
					{
						ElapseTimeSTM.transform.position = new Vector3(0.75f  , ElapseTimeSTM.transform.position.y,0);
					}
					
					// For a gain below the cap, after AfterShow the new value appears after 1 s
					// with a sound via DelaysShowDiamond; before that it is assigned directly.
					if (Diamond < userInfo.Diamond && Diamond != GameDefine.MAX_SHOW_DIAMOND)
					{
						// animation thoi gian 
						if (this != null && _isFirstInit == true)
						{// cho 1 thoi gian khi ko phai check luc khoi tao ban dau
							StartCoroutine(DelaysShowDiamond(userInfo));
						}
						else
						{
							this.Diamond = userInfo.Diamond;
							if (Diamond > GameDefine.MAX_SHOW_DIAMOND)
							{
								Diamond = GameDefine.MAX_SHOW_DIAMOND;
								if (_isFirstInit && preDiamond != userInfo.Diamond)
								{
									StartCoroutine(DelaysShowSE(true));
								}
							}
						}

					}
					else
					{
						// Reached when the display is already at or above the new value, or
						// already at the cap; a real gain at the cap still plays the sound after 1
						// s if preDiamond differs.
						if (Diamond < userInfo.Diamond && preDiamond != userInfo.Diamond && _isFirstInit)
						{
							StartCoroutine(DelaysShowSE(true));
						}
						this.Diamond = userInfo.Diamond;
					}

					// Gold animates from the previous baseline tempGold up to the new value;
					// before AfterShow, or when gold did not rise, the text is set at once.
					if (tempGold < (long)userInfo.Gold && _isFirstInit)
					{
						goldForAnim = tempGold;
						StartCoroutine(DelaysShowGold(userInfo));
					}
					else
					{
						this.Gold = SetFormatForGold((long)userInfo.Gold);
					}

					// Baselines that the next change is compared against.
					tempGold = (long)userInfo.Gold;
					preDiamond = userInfo.Diamond;
					this.Rank = userInfo.Rank;
					this.Exp = (int)userInfo.Exp;
					this.NextExp = userInfo.NextExp;

					elapse = staminaBL.TimeToFullStamina();
				}
				else
				{
					//skip because isChangeHeaderData == false
				}
            }
            // The nickname updates even when IsShowChangeDiamond is false.
            this.NickName = userInfo.Nickname;
        }
		else
		{
			Logger.Log("UserInfo is null");
		}
	}

	public void ChangeShowGold(long addGold)
	{
		if(!isChangeHeaderData && addGold > 0)
		{
			// Based on the cached userInfo.Gold rather than tempGold, so calls do not add up: with
			// Gold 100, adding 50 shows "150", and then adding 30 shows "130".
			var gold = (long)userInfo.Gold + addGold;
			this.tempGold = gold;
			this.Gold = SetFormatForGold(gold);
		}
	}

    public void ChangeExpData(int _TempExp, int _TempNextExp, int _TempRank)
    {
        if (!isChangeHeaderData) {
            this.Exp = _TempExp;
            this.NextExp = _TempNextExp;
            if( _TempRank > Rank) {
                // On rank-up, stamina is refilled to the new rank's maximum, and the current and
                // max values are shown the same.
                this.Stamina = userInfoService.CountStaminaMax(_TempRank);
                this.StaminaMax = this.Stamina;
                this.Rank = _TempRank;

                elapse = staminaBL.TimeToFullStamina();
            }
        }
    }

    public void ChangeShowDiamond(long addDiamond)
    {
        if (!isChangeHeaderData)
        {
            // The argument is the new total to show, not an amount to add.
            this.Diamond = addDiamond;
            receiveDiamondSE.Play();
        }
    }

	IEnumerator DelaysShowDiamond(UserInfo userInfo)
	{
		yield return new WaitForSeconds(1f);
		this.Diamond = userInfo.Diamond;
		// The diamond sound is muted during the tutorial.
		if (!TutorialService.IsTutorial())
		{
			receiveDiamondSE.Play();
		}
	}
	IEnumerator DelaysShowSE(bool isDiamond)
	{
		if (isDiamond)
		{
			yield return new WaitForSeconds(1f);
			receiveDiamondSE.Play();
		}
		else
		{
			yield return new WaitForSeconds(1.25f);
			if(goldSound != null && isActiveGoldSound)
			{
				goldSound.Play();
			}
		}
	}
	private string SetFormatForGold(long gold)
	{
		string formatGold = string.Empty;
		// Values under 10 use ToString because "0,0" pads to two digits (5 would show as "05").
		// For example, 1234567 becomes "1,234,567", and anything at or above GameDefine.MAX_GOLD
		// shows that cap.
		if (gold < 10)
		{
			formatGold = gold.ToString();
		}
		else if (gold < GameDefine.MAX_GOLD)
		{
			formatGold = string.Format("{0:0,0}", gold);
		}
		else
		{
			formatGold = string.Format("{0:0,0}", GameDefine.MAX_GOLD);
		}
		return formatGold;
	}

	IEnumerator DelaysShowGold(UserInfo userInfo)
	{
		yield return new WaitForSeconds(1.25f);
		if(goldSound != null && isActiveGoldSound)
		{
			goldSound.Play();
		}
		// Duration grows with the gain at 0.000005 s per gold, so 200,000 gold takes 1 s; above
		// MAX_GOLD the gain is measured up to MAX_GOLD.
		float time = 0;
		if ((long)userInfo.Gold < MAX_GOLD)
		{
			time = secondPerGold * ((long)userInfo.Gold - goldForAnim);
		}
		else
		{
			time = secondPerGold * (MAX_GOLD - goldForAnim);
		}

		LeanTween.value(gameObject, goldForAnim, (long)userInfo.Gold, time)
		   .setOnUpdate(OnChangeGold)
		   .setEase(GameDefine.TWEEN_EASE_IN)
		   .setOnComplete(OnCompleteChangeGold);
	}

	void OnChangeGold(float gold)
	{
		this.Gold = SetFormatForGold((long)gold);
	}

	void OnCompleteChangeGold(object obj)
	{
		// The tween runs on floats, which cannot hold large counts exactly (123456789 becomes
		// 123456792), so the final text is reloaded from the stored record.
		UserInfo userInfo = userInfoService.FindOne();

		this.Gold = SetFormatForGold((long)userInfo.Gold);
	}

    /// <summary>
    /// Seconds until stamina is full, counted down locally each tick. It is reset from staminaBL
    /// when header data changes, on resume and on rank-up.
    /// </summary>
    private long elapse;

    private bool isShowMaxTimeStamina;

    string TimeToMaxStamina = string.Empty;
    string TimePerStamina = string.Empty;

    IEnumerator CountTimeStamina()
    {
        while (true)
        {
            if (elapse > 0)
            {
                elapse--;
            }
            if (elapse < 0)
            {
                elapse = 0;
            }


            // Example: elapse 3725 gives Hours 1, Minutes 2, Seconds 5, shown as "01:02:05" in
            // total mode and "2:05" per point.
            long Hours = elapse / 60 / 60;
            long Minutes = elapse / 60 - (Hours * 60);
            long Seconds = (elapse % 60);


            if (elapse / 60 / 60 < 100)
            {
                if (Hours > 0)
                {
                    TimeToMaxStamina = string.Format("{0:00}:{1:00}:{2:00}", Hours, Minutes, Seconds);
					TimeOverHours = true;
                }
                else
                {
                    TimeToMaxStamina = string.Format("{0:00}:{1:00}", Minutes, Seconds);
					TimeOverHours = false;
                }

                // While the header is frozen, displayed stamina rises by one each time the
                // remaining time hits an exact multiple of 3 minutes, treating each point as 3
                // minutes.
                if (!isChangeHeaderData && Stamina < StaminaMax)
                {
                    if(Seconds == 0 && Minutes % 3 == 0)
                    {
                        Stamina++;
                    }
                }
            }
            else
            {
                // At 100 hours or more, the total text is capped and no local stamina increase
                // happens.
                TimeToMaxStamina = "99:59:59";
            }

			TimePerStamina = string.Format("{0:0}:{1:00}", Minutes % 3, Seconds);

            if (isShowMaxTimeStamina)
            {
                ElapseTime = TimeToMaxStamina;
            }
            else
            {
                ElapseTime = TimePerStamina;
            }
           
            yield return new WaitForSeconds(1f);
        }
    }

    public void ResetTempGold()
    {
        tempGold = (long)userInfoService.FindOne().Gold;
    }

    public void UpdateMaxStaminaUI()
    {
        userInfo = CRUDFactory.GetCRUDByModel<UserInfo>().FindOne();
        StaminaMax = userInfo.StaminaMax;

        // Adds StaminaMax on top of the current display; the Stamina setter clamps the result.
        Stamina += StaminaMax;

        Rank = userInfo.Rank;
    }

    int RECHARGE_STAMINA_SECONDS = 1;
    /// <summary>
    /// Waits 1 s, submits if time is checked and not skipped, waits RECHARGE_STAMINA_SECONDS, then
    /// starts a fresh copy of itself, repeating about every 2 s until coroutines are stopped.
    /// </summary>
    IEnumerator UpdateStamina()
    {
        if (updateStamina == null)
        {
            updateStamina = new UpdateStaminaBL();
        }
        yield return new WaitForSeconds(1f);

		if (TimeHelper.Status == TimeStatus.CheckDone && !_skipUpdateStamina)
		{
			updateStamina.Submit();
		}

        yield return new WaitForSeconds(RECHARGE_STAMINA_SECONDS);
        StartCoroutine(UpdateStamina());
    }

    public void OnHandleLink(string param)
    {
		// Expects "app<scene>" optionally followed by "/<param>". The "app" prefix is
		// skipped to reach the scene, and the part after the first "/" is the parameter.
		if(param.Contains("app") && param.IndexOf("app") == 0)
		{
			// Example "appShop/42": sub1 is 7, linkParam is "42", sub1 becomes 3 (the length of
			// "/42"), and the scene is Substring(3, 4), "Shop". Without "/", IndexOf gives -1,
			// sub1 becomes 0, and everything after "app" is the scene name.
			string _info = param;
			string linkParam = string.Empty;
			int sub1 = _info.IndexOf("/");
			if (sub1 > 0)
			{
				linkParam = _info.Substring(sub1 + 1, _info.Length - (sub1 + 1));
				sub1 = _info.Length - sub1;
			}
			else
			{
				sub1 = 0;
			}
			string sceneName = _info.Substring(3, _info.Length - (3 + sub1));
			SceneManager.Instance.HideDialog(ContextEnum.DIALOG_NEWS, true);
			BannerController.OnHandleOpenScene(sceneName, linkParam);
		}
	}

    public void FakeDownStamina(int stamina)
    {
        // When the display sits at the cap, the true stamina may be higher, so the cost is taken
        // from the stored value and shown only once it drops below the cap.
        if(Stamina == GameDefine.MAX_VALUE_STAMINA_FOR_UI)
        {
            int staminaCurrent = (int)userInfo.Stamina - stamina;
            if(staminaCurrent < GameDefine.MAX_VALUE_STAMINA_FOR_UI)
            {
                Stamina = staminaCurrent;
            }
        }else
        {
            this.Stamina -= stamina;
        }
    }
    public void FakeDownDiamond(int diamond)
    {
        // Subtracts only if enough is shown; a negative amount always passes the check, raises the
        // display and plays the sound.
        if (this.Diamond >= diamond)
            this.Diamond -= diamond;
        if (diamond < 0)
            receiveDiamondSE.Play();
    }

    public void FakeShowDiamond(long diamond)
    {
        this.Diamond = diamond;
    }

    public void UpdateStaminaUI()
    {
        userInfo = CRUDFactory.GetCRUDByModel<UserInfo>().FindOne();
        Stamina = (int)userInfo.Stamina;
    }

    public void ChangeTypeShowTimeStamina()
    {
        // Does nothing while stamina is full; otherwise flips between total time and per-point
        // time.
        if (this.Stamina >= this.StaminaMax)
		{
			return;
		}
		
		ElapseTimeSTM.SetActive(false);
        isShowMaxTimeStamina = !isShowMaxTimeStamina;

        if (isShowMaxTimeStamina)
        {
            ElapseTime = TimeToMaxStamina;
        }
        else
        {
            ElapseTime = TimePerStamina;
        }
        ElapseTimeSTM.SetActive(true);
    }

	#endregion
	#endregion
}
