using UnityEngine;
using GarveTec;
using System.Collections.Generic;

public class DialogBuyPassBonusViewModel : DialogContext
{
	[SerializeField]
	private AppData.MasterPassBonus _passBonusPackage;
	PassBonusService passBonusService = SF.Get<PassBonusService>();
	bool isInProgress;
	private bool _isPassBonusType1;
	private string _imageBanner = string.Empty;

	public AppData.MasterPassBonus PassBonusPackage
	{
		get { return _passBonusPackage; }
		set
		{
			_passBonusPackage = value;
			this.NotifyProperty("PassBonusPackage", value);
		}
	}

	public string ImageBanner
	{
		get
		{
			return this._imageBanner;
		}
		set
		{
			this._imageBanner = value;
			this.NotifyProperty("ImageBanner", value);
		}
	}

	public bool IsPassBonusType1
	{
		get { return this._isPassBonusType1; }
		set
		{
			this._isPassBonusType1 = value;
			this.NotifyProperty("IsPassBonusType1", value);
		}
	}

	public override void PassParams (params object[] args)
	{
		base.PassParams (args);
		PassBonusPackage = args [0] as AppData.MasterPassBonus;
		ImageBanner = PassBonusPackage.PopupStartImageId;
		IsPassBonusType1 = PassBonusPackage.PassBonusType == MonpassTypeEnum.TYPE_ONE;
		this.passBonusService.SkipShowDay ();

		List<object> items = new List<object>();
		var pass = PassBonusPackage;
		var diamondPackageIdIOS = pass.DiamondPackageIosId;
		#if UNITY_IPHONE
		diamondPackageIdIOS = PassBonusPackage.DiamondPackageIosId;
		#else
		diamondPackageIdIOS = PassBonusPackage.DiamondPackageAdrId;
		#endif
		var diamondPackageDoubleIdIOS = pass.DiamondPackageIosDoubleId;
		#if UNITY_IPHONE
		diamondPackageDoubleIdIOS = PassBonusPackage.DiamondPackageIosDoubleId;
		#else
		diamondPackageDoubleIdIOS = PassBonusPackage.DiamondPackageAdrDoubleId;
		#endif
		Dictionary<string, object> item1 = new Dictionary<string, object>();
		var packageIos1 = CRUDFactory.GetCRUDByModel<AppData.MasterDiamondPackage>().FindById(diamondPackageIdIOS);
		item1.Add("package_id", packageIos1.PackageCode);
		item1.Add("item_id", pass.Id);
		item1.Add("item_type", "MonPass_Single");
		item1.Add("item_name", pass.Title);
		items.Add(item1);

		Dictionary<string, object> item2 = new Dictionary<string, object>();
		var packageIos2 = CRUDFactory.GetCRUDByModel<AppData.MasterDiamondPackage>().FindById(diamondPackageDoubleIdIOS);
		item2.Add("package_id", packageIos2.PackageCode);
		item2.Add("item_id", pass.Id);
		item2.Add("item_type", "MonPass_Double");
		item2.Add("item_name", pass.Title);
		items.Add(item2);

		LANBETOLogBuilder log = new LANBETOLogBuilder();
		log.SetName("POPUP_VIEW").Append("items", items).Append("popup_type", "MONPASS");
		LANBETOLog.LogEvent(log);
	}

	public void OnCloseDialog()
	{
		DialogCallBack((int)GameDefine.ButtonCallback.Ok);
	}

	public void OnButtonSingleClick()
	{
		SceneManager.Instance.SwitchState(ContextEnum.SCENE_SELECT_MONSTER_MON_PASS, true, PassBonusPackage);
		LogGas(true);
	}

	public void OnButtonDoubleClick()
	{
		SceneManager.Instance.SwitchState(ContextEnum.SCENE_SELECT_MONSTER_MON_PASS, false, PassBonusPackage);
		LogGas(false);
	}

	private void LogGas(bool isSingle)
	{
		var diamondPackageId = PassBonusPackage.DiamondPackageIosId;
		#if UNITY_IPHONE
		diamondPackageId = PassBonusPackage.DiamondPackageIosId;
		#else
		diamondPackageId = PassBonusPackage.DiamondPackageAdrId;
		#endif
		if (!isSingle)
		{
			diamondPackageId = PassBonusPackage.DiamondPackageIosDoubleId;
			#if UNITY_IPHONE
			diamondPackageId = PassBonusPackage.DiamondPackageIosDoubleId;
			#else
			diamondPackageId = PassBonusPackage.DiamondPackageAdrDoubleId;
			#endif
		}
		var diamondPackage = CRUDFactory.GetCRUDByModel<AppData.MasterDiamondPackage>().FindById(diamondPackageId);
		LANBETOLogBuilder log = new LANBETOLogBuilder();
		log.SetName("POPUP_CLICK")
			.Append("package_id", diamondPackage.PackageCode)
			.Append("item_id", PassBonusPackage.Id);
		if (isSingle)
		{
			log.Append("item_type", "MonPass_Single");
		}
		else
		{
			log.Append("item_type", "MonPass_Double");
		}
		log.Append("item_name", PassBonusPackage.Title)
			.Append("popup_type", "MONPASS");
		LANBETOLog.LogEvent(log);
	}
}
