/*
 * Holds the view state for one gacha choice. UpdateData(masterGacha) stores the master record, and
 * the parameterless UpdateData then clears the badge flags and picks a check by gacha type. Friend
 * gachas read a turn count. Campaign and skill gachas look up an active campaign, and while one
 * applies OnCheckEndTime repeats every 30 s to format the remaining time. Free gachas run
 * CheckGachaFree every 30 s. Listeners registered in BeforeLoad rerun the friend or skill-free
 * check when user info or the gacha campaign changes, and each setter raises NotifyProperty under
 * its own name.
 */
using System;

public class ChoiceGachaModel : ModuleContext 
{
	private bool _isFriendGacha;
	private int _maxTurn;
	private string _imageOffId;

	private string _endTime;
	private bool _isCampaignGacha;
	private bool _isShowBadgeFree;
	private string _badgeFreeTitle;
	private bool _isShowGachaLoginXDay;
	private string _titleGachaLoginXDay;

	/// <summary>
	/// The current gacha record. While it is null, UpdateData and both change listeners do nothing.
	/// </summary>
	public AppData.MasterGacha MasterGacha;
	/// <summary>
	/// The campaign found by the last CheckCampaignMonster. OnCheckEndTime reads its time list.
	/// </summary>
	AppData.UserGachaCampaign UserGachaCampaign;

	public bool IsFriendGacha
	{
		get
		{
			return _isFriendGacha;
		}
		set
		{
			_isFriendGacha = value;
			NotifyProperty("IsFriendGacha",value);
		}
	}

	public int MaxTurn
	{
		get
		{
			return _maxTurn;
		}
		set
		{
			_maxTurn = value;
			NotifyProperty("MaxTurn",value);
		}
	}
	public string ImageOffId
	{
		get
		{
			return _imageOffId;
		}
		set
		{
			_imageOffId = value;
			NotifyProperty("ImageOffId",value);
		}
	}
	public string EndTime
	{
		get
		{
			return _endTime;
		}
		set
		{
			_endTime = value;
			NotifyProperty("EndTime",value);
		}
	}

	public bool IsCampaignGacha
	{
		get
		{
			return _isCampaignGacha;
		}
		set
		{
			_isCampaignGacha = value;
			NotifyProperty("IsCampaignGacha",value);
		}
	}

	public bool IsShowBadgeFree
	{
		get
		{
			return _isShowBadgeFree;
		}
		set
		{
			_isShowBadgeFree = value;
			NotifyProperty("IsShowBadgeFree",value);
		}
	}

	public string BadgeFreeTitle
	{
		get
		{
			return _badgeFreeTitle;
		}
		set
		{
			_badgeFreeTitle = value;
			NotifyProperty("BadgeFreeTitle",value);
		}
	}

	public bool IsShowGachaLoginXDay
	{
		get
		{
			return _isShowGachaLoginXDay;
		}

		set
		{
			_isShowGachaLoginXDay = value;
			NotifyProperty("IsShowGachaLoginXDay",_isShowGachaLoginXDay);
		}
	}

	public string TitleGachaLoginXDay
	{
		get
		{
			return _titleGachaLoginXDay;
		}

		set
		{
			_titleGachaLoginXDay = value;
			NotifyProperty("TitleGachaLoginXDay",_titleGachaLoginXDay);
		}
	}

    public override void BeforeLoad()
    {
        base.BeforeLoad();

		RegisterListener<AppData.UserInfo>(OnChangeUserInfo);
		RegisterListener<AppData.UserGachaCampaign>(OnChangeUserGachaCampaign);
    }
	public void OnChangeUserInfo(AppData.UserInfo change)
	{
		// Reruns the turn count only for a friend gacha, since other types ignore user info
		// changes.
		if (MasterGacha != null && MasterGacha.GachaType == GachaTypeEnum.FRIEND_GACHA) {
			CheckFriendPoint (MasterGacha.Id);
		}
	}
	public void OnChangeUserGachaCampaign(AppData.UserGachaCampaign change)
	{
		if (MasterGacha != null && MasterGacha.GachaType == GachaTypeEnum.MULTI_SKILL_GACHA) {
			CheckCampaignMonster (GachaCampaignTypeEnum.GACHA_SKILL_FREE);
		}
	}

	public void UpdateData(AppData.MasterGacha masterGacha)
	{
		// This is cleared before the null check, so a null argument keeps the old MasterGacha but
		// drops its campaign.
		UserGachaCampaign = null;
		if (masterGacha != null) 
		{
			MasterGacha = masterGacha;
			ImageOffId = MasterGacha.ImageOffId;
			IsFriendGacha = (MasterGacha.GachaType == GachaTypeEnum.FRIEND_GACHA);
			UpdateData ();
		}
	}

	public void UpdateData()
	{
		// The flags are cleared first, so a type with no check of its own shows no campaign, free
		// badge or login badge.
		IsCampaignGacha = false;
		IsShowBadgeFree = false;
		IsShowGachaLoginXDay = false;
		if (MasterGacha != null) 
	{
			switch (MasterGacha.GachaType) 
			{
				case GachaTypeEnum.FRIEND_GACHA:
					CheckFriendPoint (MasterGacha.Id);
					break;
				case GachaTypeEnum.GACHA_CAMPAIGN_MONSTER:
					CheckCampaignMonster (GachaCampaignTypeEnum.GACHA_MONSTER_BATCH);
					break;
				case GachaTypeEnum.GACHA_CAMPAIGN_SKILL:
					CheckCampaignMonster (GachaCampaignTypeEnum.GACHA_SKILL_BATCH);
					break;
				case GachaTypeEnum.MULTI_SKILL_GACHA:
					CheckCampaignMonster (GachaCampaignTypeEnum.GACHA_SKILL_FREE);
					break;
			}
			if (MasterGacha.GachaType == GachaTypeEnum.FREE_GACHA) 
			{
				// The first check runs at once (delay 0) and then every 30 s. Any other gacha type
				// cancels this repeat.
				InvokeRepeating ("CheckGachaFree",0,30);
			}
			else 
			{
				CancelInvoke ("CheckGachaFree");
			}
		}
	}

	public void CheckGachaLoginXday()
	{
		// The badge is set visible even when no user info is found. In that case the title keeps
		// its previous value.
		IsShowGachaLoginXDay = true;
		var userInfo = SF.Get<UserInfoService>().FindOne();
		if(userInfo != null)
		{
			TitleGachaLoginXDay = string.Format(GameDefine.TITLE_GACHA_LOGIN_X_DAY_FORMAT,30);
		}
	}
	
	void CheckCampaignMonster(GachaCampaignTypeEnum gachaType)
	{
		UserGachaCampaign = SF.Get<GachaCampaignService> ().GetActiveGachaCampaign (gachaType,GachaShowTypeEnum.GACHA);
		IsCampaignGacha = (UserGachaCampaign != null);
		// For the skill-free campaign, the gacha counts as a campaign only while CurrentDay is not
		// in ListBuyGachaDay.
		if (UserGachaCampaign != null && gachaType == GachaCampaignTypeEnum.GACHA_SKILL_FREE) {
			IsCampaignGacha = !(UserGachaCampaign.ListBuyGachaDay.Contains (UserGachaCampaign.CurrentDay));
		}
		if(IsCampaignGacha)
		{
			// Polls the end time every 30 s while a campaign applies, and stops polling when none
			// does.
			InvokeRepeating("OnCheckEndTime",0,30);
		}
		else 
		{
			CancelInvoke("OnCheckEndTime");
		}
	}
	public void CheckGachaFree()
	{
		// If the free gacha is available now, the badge shows the plain header title. Otherwise a
		// non-empty next-time string turns into a countdown, and an empty one hides the badge.
		IsShowBadgeFree = SF.Get<GachaService>().IsAvailableFreeGacha(MasterGacha.Id, 0);
		if (!IsShowBadgeFree) 
		{
			string time = SF.Get<GachaService> ().NextTimeFreeGacha (MasterGacha.Id);
			if (!string.IsNullOrEmpty (time)) 
			{
				IsShowBadgeFree = true;
				TimeSpan timeSpan = System.TimeSpan.Parse(time);
				// Only hours and minutes are shown: "05:42:10" parses to 5 h 42 min and gives
				// "05:42". Any days part is dropped.
				string mm = string.Format ("{0:00}:{1:00}", timeSpan.Hours, timeSpan.Minutes);
				BadgeFreeTitle = string.Format (GameDefine.GACHA_FREE_HEADER_TITLE_TIME,mm);
			} 
			else 
			{
				IsShowBadgeFree = false;
				BadgeFreeTitle = string.Empty;
			}
		} 
		else 
		{
			BadgeFreeTitle = GameDefine.GACHA_FREE_HEADER_TITLE;
		}
	}

	void OnCheckEndTime()
	{
		if (UserGachaCampaign != null) {
			// Remaining minutes are taken from the availability entry indexed by the campaign's
			// CurrentDay.
			long remainMinutes = TimeHelper.RemainFullMinutesRental (UserGachaCampaign.ListTimeAvailable[UserGachaCampaign.CurrentDay]);
			// At zero, UpdateData reruns the campaign check, which may stop polling. The value
			// then becomes 1, so the label is formatted with 1 rather than 0.
			if(remainMinutes == 0)
			{
				UpdateData ();
				remainMinutes = 1;
			}
			// Above 60 minutes, whole hours are shown using integer division: 150 minutes gives 2
			// hours. 60 or fewer is shown in minutes.
			if (remainMinutes > 60) {
				EndTime = string.Format (GameDefine.STAMP_EDIT_TIME, remainMinutes / 60,GameDefine.STAMP_HOUR+"!");
			} else {
				EndTime = string.Format (GameDefine.STAMP_EDIT_TIME, remainMinutes,GameDefine.STAMP_MINUTES+"!");
			}
		}
	}
	void CheckFriendPoint(string gachaID)
	{
		// Element [1] of GetMinMaxTurn is read as the maximum turn count.
		int maxTurn = SF.Get<GachaService> ().GetMinMaxTurn (gachaID) [1];
		if (maxTurn > 0) 
		{
			// The count is capped for display, so 150 shows as 99. A count of zero or less hides
			// the friend gacha.
			if (maxTurn > 99) 
			{
				maxTurn = 99;
			}
			MaxTurn = maxTurn;
			IsFriendGacha = true;
		} 
		else 
		{
			IsFriendGacha = false;
		}
	}
}
