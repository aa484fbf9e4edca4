/*
 * Dialog shown when a pass bonus has expired, offering single and double purchases. PassParams
 * reads the package, fills both prices and asks PassBonusService whether a continue reward
 * applies. If it does, the dialog shows the continue image and texts and polls CheckTimePassBonus
 * to count down the remaining continue window, switching to the normal view at zero. Buying
 * switches to the monster-select pass scene; closing reports 0.
 */
using UnityEngine;

public class DialogExpiredPassBonusViewModel : DialogContext
{
	private PassBonusService passBonusService = SF.Get<PassBonusService>();

	[SerializeField]
	private AppData.MasterPassBonus _passBonusPackage;

	[SerializeField]
	private bool _isContinue;

	[SerializeField]
	private string _price = string.Empty;

	[SerializeField]
	private string _textBuy = string.Empty;

	[SerializeField]
	private string _textBuy2 = string.Empty;

	[SerializeField]
	private string _price2 = string.Empty;

	[SerializeField]
	private string _imagePassBonus = string.Empty;

	private bool isInProgress;

	private string _timeContinuePassBonus = string.Empty;

	public AppData.MasterPassBonus PassBonusPackage
	{
		get
		{
			return this._passBonusPackage;
		}
		set
		{
			this._passBonusPackage = value;
			base.NotifyProperty<AppData.MasterPassBonus>("PassBonusPackage", value);
		}
	}

	public string Price
	{
		get
		{
			return this._price;
		}
		set
		{
			this._price = value;
			base.NotifyProperty<string>("Price", value);
		}
	}

	public string TextBuy
	{
		get
		{
			return this._textBuy;
		}
		set
		{
			this._textBuy = value;
			base.NotifyProperty<string>("TextBuy", value);
		}
	}

	public string TextBuy2
	{
		get
		{
			return this._textBuy2;
		}
		set
		{
			this._textBuy2 = value;
			base.NotifyProperty<string>("TextBuy2", value);
		}
	}

	public string Price2
	{
		get
		{
			return this._price2;
		}
		set
		{
			this._price2 = value;
			base.NotifyProperty<string>("Price2", value);
		}
	}

	public bool IsContinue
	{
		get
		{
			return this._isContinue;
		}
		set
		{
			this._isContinue = value;
			base.NotifyProperty<bool>("IsContinue", value);
		}
	}

	public string ImagePassBonus
	{
		get
		{
			return this._imagePassBonus;
		}
		set
		{
			this._imagePassBonus = value;
			base.NotifyProperty<string>("ImagePassBonus", value);
		}
	}

	public string TimeContinuePassBonus
	{
		get
		{
			return this._timeContinuePassBonus;
		}
		set
		{
			this._timeContinuePassBonus = value;
			base.NotifyProperty<string>("TimeContinuePassBonus", value);
		}
	}

	public override void PassParams(params object[] args)
	{
		base.PassParams(args);
		this.PassBonusPackage = (args[0] as AppData.MasterPassBonus);
		this.Price = this.PassBonusPackage.DiamondPackage.Price.ToString();
		this.Price2 = this.PassBonusPackage.DiamondPackageDouble.Price.ToString();
		this.IsContinue = this.passBonusService.IsHaveContinueReward();
		// The continue texts start with a newline where the normal texts carry
		// PASS_BONUS_BUTTON_BUY_TOP_NORMAL.
		if (this.IsContinue)
		{
			this.ImagePassBonus = this.PassBonusPackage.PopupEndContinueImageId;
			this.TextBuy = "\n" + GameDefine.PASS_BONUS_TITLE_SINGLE;
			this.TextBuy2 = "\n" + GameDefine.PASS_BONUS_TITLE_DOUBLE;
			// The first check runs at once (delay 0), then every 15 seconds until
			// CheckTimePassBonus cancels it.
			base.InvokeRepeating("CheckTimePassBonus", 0f, 15f);
		}
		else
		{
			this.ImagePassBonus = this.PassBonusPackage.PopupEndImageId;
			this.TextBuy = GameDefine.PASS_BONUS_BUTTON_BUY_TOP_NORMAL + GameDefine.PASS_BONUS_TITLE_SINGLE;
			this.TextBuy2 = GameDefine.PASS_BONUS_BUTTON_BUY_TOP_NORMAL + GameDefine.PASS_BONUS_TITLE_DOUBLE;
		}
	}

	public void OnBuyPackage(bool IsSingle)
	{
		// IsSingle and the package are passed to the next scene in that order; this handler does
		// not call DialogCallBack.
		SceneManager.Instance.SwitchState(ContextEnum.SCENE_SELECT_MONSTER_MON_PASS, new object[]
		{
			IsSingle,
			this.PassBonusPackage
		});
	}

	public void OnCloseDialog()
	{
		base.DialogCallBack(0, new object[0]);
	}

	private void CheckTimePassBonus()
	{
		AppData.UserPassBonus userPassBonus = this.passBonusService.GetUserPassBonus();
		if (userPassBonus != null)
		{
			// Whole minutes left until the continue-buy window ends.
			long num = TimeHelper.RemainFullMinutesRental(userPassBonus.GetEndBuyContinue());
			// At zero the dialog falls back to the same image and texts as the non-continue branch
			// of PassParams, and polling stops.
			if (num == 0L)
			{
				this.ImagePassBonus = this.PassBonusPackage.PopupEndImageId;
				this.TextBuy = GameDefine.PASS_BONUS_BUTTON_BUY_TOP_NORMAL + GameDefine.PASS_BONUS_TITLE_SINGLE;
				this.TextBuy2 = GameDefine.PASS_BONUS_BUTTON_BUY_TOP_NORMAL + GameDefine.PASS_BONUS_TITLE_DOUBLE;
				base.CancelInvoke("CheckTimePassBonus");
				num = 0L;
			}
			// Above 60 minutes it shows whole hours by integer division, so 150 becomes 2 with
			// STAMP_HOUR. At 60 or below it shows minutes, so 45 becomes 45 with STAMP_MINUTES.
			if (num > 60L)
			{
				this.TimeContinuePassBonus = num / 60L + GameDefine.STAMP_HOUR;
			}
			else
			{
				this.TimeContinuePassBonus = num + GameDefine.STAMP_MINUTES;
			}
		}
	}
}
