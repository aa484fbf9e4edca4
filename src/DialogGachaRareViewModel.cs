/*
 * Confirms a diamond, free or campaign gacha pull and runs it. PassParams takes MasterGacha,
 * listed price and quantity, swaps in a discount price for single pulls, decides through
 * CommonLogicManager.Instance.IsPlay5DayGachaSkill whether the free skill campaign applies, and
 * sets up the mission-10 and normal guide objects. OnClickYes checks network and diamonds, then
 * PlayGacha picks the service call by gacha type and either switches to the animation scene or
 * shows the error. AfterHide hides the guides again.
 */
using UnityEngine;
using System.Collections;

public class DialogGachaRareViewModel : DialogContext
{

	private AppData.MasterGacha _masterGacha;
	private int _price;
	private int _quantity;
	private bool _isReceivedGachaMonster;
	private string _gachaMultiSkillText;
	private bool _isGachaMultiSkill;

	/// <summary>
	/// Indexes 0 and 1 are addressed directly, so the list needs at least two entries when the
	/// mission-10 or campaign paths run.
	/// </summary>
	public System.Collections.Generic.List<GameObject> Mission10;
	public System.Collections.Generic.List<GameObject> Norman;

	private bool isProgress = false;
	/// <summary>
	/// Taken at the end of PassParams and sent with discount and free pulls, so those calls use the
	/// time the dialog opened rather than the time of the tap.
	/// </summary>
	private long currentTime;

	public DialogGachaRareViewModel()
	{

	}

	public AppData.MasterGacha MasterGacha
	{
		get { return _masterGacha; }
		set
		{
			_masterGacha = value;
			NotifyProperty("MasterGacha", value);
		}
	}

	public int Price
	{
		get { return _price; }
		set
		{
			_price = value;
			NotifyProperty("Price", value);
		}
	}

	public int Quantity
	{
		get { return _quantity; }
		set
		{
			_quantity = value;
			NotifyProperty("Quantity", value);
		}
	}

	public bool IsReceivedGachaMonster
	{
		get { return _isReceivedGachaMonster; }
		set
		{
			_isReceivedGachaMonster = value;
			NotifyProperty("IsReceivedGachaMonster", value);
		}
	}

	public string GachaMultiSkillText
	{
		get => _gachaMultiSkillText;
		set
		{
			_gachaMultiSkillText = value;
			NotifyProperty("GachaMultiSkillText", value);
		}
	}

	public bool IsGachaMultiSkill
	{
		get => _isGachaMultiSkill;
		set
		{
			_isGachaMultiSkill = value;
			NotifyProperty("IsGachaMultiSkill", value);
		}
	}

	public override void PassParams(params object[] args)
	{
		base.PassParams(args);
		IsGachaMultiSkill = false;

		// With any other argument count the previous MasterGacha, Price and Quantity stay, and the
		// code after this block still reads MasterGacha, so it must already be set.
		if (args != null && args.Length == 3)
		{
			isProgress = false;
			MasterGacha = (AppData.MasterGacha) args[0];
			// fix sale 
			int numberPrice = SF.Get<GachaService>().GetDiscountPrice(MasterGacha.Id, 0);
			Quantity = (int) args[2];

			// -1 from GetDiscountPrice means no discount here; for example a listed 300 with a
			// discount of 250 gives Price 250 for one pull, while ten pulls keep 300.
			if (numberPrice != -1 && Quantity == 1)
			{
				Price = numberPrice;
			}
			else
			{
				Price = (int) args[1];
			}

			var campaign = SF.Get<GachaCampaignService>().GetActiveGachaCampaign(GachaCampaignTypeEnum.GACHA_SKILL_FREE, GachaShowTypeEnum.HOME);
			// The campaign flag becomes true only for a single pull of the exact gacha the active
			// free skill campaign points to; every other case clears it.
			if (campaign != null && campaign.MasterGachaSkillFree() != null && Quantity==1)
			{ 
				CommonLogicManager.Instance.IsPlay5DayGachaSkill = campaign.MasterGachaSkillFree().Id==MasterGacha.Id;
			}
			else
			{
				CommonLogicManager.Instance.IsPlay5DayGachaSkill = false; 
			}
			
		}
		
		IsReceivedGachaMonster = CheckIsReceivedGachaMonster();
		//Mission 10
		CheckPushMission();
		if (MasterGacha.GachaType == GachaTypeEnum.MULTI_SKILL_GACHA)
		{
			GachaMultiSkillText = MasterGacha.DescriptionConfirm;
			IsGachaMultiSkill = !string.IsNullOrEmpty(GachaMultiSkillText);
		}

		currentTime = TimeHelper.CurrentTimeStamp();
	}

	/// <summary>
	/// True only for a single pull of a rare monster gacha that has first-time extra boxes, when
	/// the user has not received them yet.
	/// </summary>
	private bool CheckIsReceivedGachaMonster()
	{
		if (Quantity == 1 && MasterGacha.GachaType == GachaTypeEnum.RARE_MONSTER_GACHA && MasterGacha.FirstTimeExtraBoxList != null && MasterGacha.FirstTimeExtraBoxList.Count > 0)
        {
			var userInfo = SF.Get<UserInfoService>().FindOne();
			return !userInfo.IsReceivedGachaMonster;
        }

		return false;
    }

	/// <summary>
	/// When mission 10 is the current push mission on a rare skill gacha, Mission10[1] appears now
	/// and ShowArrow adds Mission10[0] 0.25 seconds later; otherwise the guides are hidden and
	/// Norman shown. The campaign block runs afterwards and overrides both, showing only
	/// Mission10[1].
	/// </summary>
	private void CheckPushMission()
	{
		var currentMission = SF.Get<MissionService>().CheckPushMission(SceneTypeEnum.PLAY_GACHA);
		if (currentMission != null && currentMission.Id == GameDefine.MISSION_10 &&
		    MasterGacha.GachaType == GachaTypeEnum.RARE_SKILL_GACHA)
		{
			Mission10[1].SetActive(true);
			this.Invoke("ShowArrow", 0.25f);
		}
		else
		{
			if (Mission10 !=null )
			{
				for (int i = 0; i < Mission10.Count; i++)
				{
					Mission10[i].SetActive(false);
				}
			}
			 
			if (Norman !=null )
			{
				for (int i = 0; i < Norman.Count; i++)
				{
					Norman[i].SetActive(true);
				}
			}
		}
		
		// show 5 day
		if (CommonLogicManager.Instance.IsPlay5DayGachaSkill)
		{
			if (Mission10 !=null)
			{
				Mission10[0].SetActive(false);
				Mission10[1].SetActive(true);
			}

			if (Norman !=null )
			{
				for (int i = 0; i < Norman.Count; i++)
				{
					Norman[i].SetActive(false);
				}
			} 
		}
	}

	private void ShowArrow()
	{
		Mission10[0].SetActive(true);
		
		if (Norman !=null )
		{
			for (int i = 0; i < Norman.Count; i++)
			{
				Norman[i].SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// isProgress is set before any check and reset only by the next PassParams, so a second tap
	/// does nothing.
	/// </summary>
	public void OnClickYes()
	{
		if (!isProgress)
		{
			isProgress = true;
			if (!SceneManager.Instance.CheckNetworkOk())
			{
				this.Hide();
				return;
			}

			// The system-dialog suppression set here is restored only in PlayGacha's failure
			// branch.
			SceneManager.Instance.SkipShowSystemDialog = true;
			this.DialogCallBack(1);
			var userInfo = SF.Get<UserInfoService>().FindOne();
			// Free campaign pulls skip the diamond check. For a rare skill gacha the shortage
			// dialog appears only once mission 10 is DONE or COMPLETED; for example with 100
			// diamonds, price 300 and mission 10 still open, the pull goes ahead and PlayGacha
			// passes true as its third argument.
			if (userInfo.Diamond < Price && !CommonLogicManager.Instance.IsPlay5DayGachaSkill)
			{
				//check mission kiem ngoc
				if (MasterGacha.GachaType == GachaTypeEnum.RARE_SKILL_GACHA)
				{
					var currentMission = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_10);
					if (currentMission != null && (currentMission.StatusType == MissionStatusTypeEnum.DONE || currentMission.StatusType == MissionStatusTypeEnum.COMPLETED))
					{
						SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GACHA_RARE_NOT_ENOUGH_DIAMOND);
						return;
					}
				}
				else
				{
					SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GACHA_RARE_NOT_ENOUGH_DIAMOND);
					return;
				}
			}

			StartCoroutine("PlayGacha");
		}
	}

	/// <summary>
	/// Clearing the campaign flag keeps it from carrying into the next gacha dialog.
	/// </summary>
	public void OnClickCancel()
	{
		CommonLogicManager.Instance.IsPlay5DayGachaSkill=false;
		DialogCallBack(0);
	}

	private IEnumerator PlayGacha()
	{
		SceneManager.Instance.ShowLoading(true, true);
		// Starts as a fresh result so the campaign branch can append to its lists.
		GachaService.PlayGachaResult playGachaResult = new GachaService.PlayGachaResult();
		var gachaService = SF.Get<GachaService>();
		// fix normal sale
		if (MasterGacha.GachaType == GachaTypeEnum.RARE_MONSTER_GACHA)
		{
			if (MasterGacha.DiscountType != DiscountTypeEnum.NONE)
			{
				int numberPrice = SF.Get<GachaService>().GetDiscountPrice(MasterGacha.Id, 0);
				if (numberPrice != -1 && Quantity == 1)
				{
					// A discounted single pull goes through PlayDiscountGacha with quantity 1 and
					// currentTime; more pulls or no discount price use the normal call.
					playGachaResult = gachaService.PlayDiscountGacha(MasterGacha.Id, 1, currentTime);
				}
				else
				{
					playGachaResult = gachaService.PlayGacha(MasterGacha.Id, Quantity, false, string.Empty,
						string.Empty, false, false, null);
				}
			}
			else
			{
				playGachaResult = gachaService.PlayGacha(MasterGacha.Id, Quantity, false, string.Empty,
					string.Empty, false, false, null);
			}
		}
		else if (MasterGacha.GachaType == GachaTypeEnum.RARE_SKILL_GACHA || MasterGacha.GachaType == GachaTypeEnum.MULTI_SKILL_GACHA)
		{
			var currentMission = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_10);
            if (CommonLogicManager.Instance.IsPlay5DayGachaSkill)
            {
				var gachaCampaignService = SF.Get<GachaCampaignService>();
				var gachaCampaign =  gachaCampaignService.GetActiveGachaCampaign(GachaCampaignTypeEnum.GACHA_SKILL_FREE, GachaShowTypeEnum.HOME);
				if (gachaCampaign!=null)
                {
					// The campaign result's monsters, skill jewels, material ids and status are
					// copied into the shared result, then the campaign is passed to
					// IsExpireGachaCampaign.
					var resultGachaSkillFree =  gachaCampaignService.PlayGachaSkillFree(gachaCampaign);
					playGachaResult.userMonsterLst.AddRange(resultGachaSkillFree.lstUserMonster);
					playGachaResult.userSkillJewelLst.AddRange(resultGachaSkillFree.lstUserSkillJewel);
					playGachaResult.userMaterialIdLst.AddRange(resultGachaSkillFree.lstUserMaterialId);
                    playGachaResult.result = resultGachaSkillFree.result;

					gachaCampaignService.IsExpireGachaCampaign(gachaCampaign);
				} 
            }
            else
            {
				if (currentMission != null && currentMission.StatusType != MissionStatusTypeEnum.DONE &&
				                               currentMission.StatusType != MissionStatusTypeEnum.COMPLETED)
				{
					playGachaResult = gachaService.PlayGacha(MasterGacha.Id, Quantity, true, string.Empty,
						string.Empty, false, false, null);
				}
				else
				{
					playGachaResult = gachaService.PlayGacha(MasterGacha.Id, Quantity, false, string.Empty,
						string.Empty, false, false, null);
				}
			}
			
		}
		else if (MasterGacha.GachaType == GachaTypeEnum.FREE_GACHA)
		{
			playGachaResult = gachaService.PlayFreeGacha(MasterGacha.Id, currentTime);
		}
		else
		{
            playGachaResult = gachaService.PlayGacha(MasterGacha.Id, Quantity, false, string.Empty,
                string.Empty, false, false, null);
        }

		yield return null;
		// Only rare monster gachas animate as MONSTER; every other successful type, free gacha
		// included, animates as SKILL.
		if (playGachaResult.result != BusinessResult.FAIL)
		{
			if (MasterGacha.GachaType == GachaTypeEnum.RARE_MONSTER_GACHA)
			{
				SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_ANIMATION_GACHA,
					playGachaResult.userMonsterLst, playGachaResult.userSkillJewelLst, Quantity, MasterGacha.Id,
					AniGachaType.MONSTER, MasterGacha, playGachaResult.ListUserMaterialGacha());
			}
			else
			{
				SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_ANIMATION_GACHA,
					playGachaResult.userMonsterLst, playGachaResult.userSkillJewelLst, Quantity, MasterGacha.Id,
					AniGachaType.SKILL, MasterGacha, playGachaResult.ListUserMaterialGacha());
			}
		}
		else
		{
			// On failure the dialog and loading overlay close, the error is shown with InitGacha
			// run when it is dismissed, and system dialogs are allowed again.
			Hide();
			SceneManager.Instance.HideLoading();
			SceneManager.Instance.ShowMessageDialog(" ", playGachaResult.errorMessage,
				(args) => { SceneManager.Instance.InitGacha(); });

			SceneManager.Instance.SkipShowSystemDialog = false;
		}
	}

	/// <summary>
	/// Deactivates every Mission10 and Norman object and clears IsReceivedGachaMonster, so the next
	/// opening starts with all guides hidden until CheckPushMission turns some on.
	/// </summary>
	public override void AfterHide()
	{
		base.AfterHide();
		//Mission 10
		if (Mission10 !=null)
		{
			for (int i = 0; i < Mission10.Count; i++)
			{
				Mission10[i].SetActive(false);
			}
		}

		IsReceivedGachaMonster = false;
		//Mission 10
		if (Norman !=null )
		{
			for (int i = 0; i < Norman.Count; i++)
			{
				Norman[i].SetActive(false);
			}
		} 
	}
}
