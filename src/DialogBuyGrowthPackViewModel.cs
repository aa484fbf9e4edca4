using UnityEngine;
using System.Collections.Generic;
using MiniJSON;
using GarveTec;
using System.Collections;
using System.Text;
#if BUILD_FOR_PUBLISH
#else
using System.Diagnostics;
#endif
using Debug = UnityEngine.Debug;

/// <summary>
///  Dialog buy growth pack viewmodel
/// </summary>
public class DialogBuyGrowthPackViewModel : DialogContext
{
	/// <summary>
	/// The state of is in progress.
	/// </summary>
	private bool isInProgress;
	/// <summary>
	/// The user specialshop ref.
	/// </summary>
	private AppData.UserSpecialShop _specialShopPack;

	/// <summary>
	/// The selected package.
	/// </summary>
	private AppData.MasterDiamondPackage diamondPackage;

	private AppData.MasterGrowthPack _growthPack;

	private string _imageBanner = string.Empty;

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

	/// <summary>
	/// accessor service
	/// </summary>
	private ShopService shopService
	{
		get
		{
			return SF.Get<ShopService>();
		}
	}
	/// <summary>
	/// The user preference service.
	/// </summary>
	private UserPreferenceService preferenceService
	{
		get
		{
			return SF.Get<UserPreferenceService>();
		}
	}

	/// <summary>
	/// The shop service.
	/// </summary>
	private SpecialShopService specialShopService
	{
		get
		{
			return SF.Get<SpecialShopService>();
		}
	}

	/// <summary>
	/// override PassParams
	/// 
	///  - [0] user special shop object.
	/// </summary>
	/// <param name="args">Arguments.</param>
	public override void PassParams(params object[] args)
	{
		base.PassParams(args);
		this._specialShopPack = args [0] as AppData.UserSpecialShop;
		if (this._specialShopPack != null)
		{
			this.diamondPackage = this._specialShopPack.DiamondPackage;
			this._growthPack = this._specialShopPack.MasterSpecialShop.MasterGrowthPack;
			this.ImageBanner = _growthPack.RecommendImageId;
		}
		List<object> items = new List<object>();
		Dictionary<string, object> item = new Dictionary<string, object>();
		if (this._specialShopPack != null && this._specialShopPack.MasterSpecialShop != null && this.diamondPackage != null)
		{	
			item.Add("package_id", this.diamondPackage.PackageCode);
			item.Add("item_id", this._specialShopPack.Id);
			item.Add("item_growth_pack_id", this._specialShopPack.MasterSpecialShop.GrowthPackId);
			item.Add("item_name", this._specialShopPack.MasterSpecialShop.Title);
			items.Add(item);
		}
		LANBETOLogBuilder log = new LANBETOLogBuilder();
		log.SetName("POPUP_VIEW").Append("items", items).Append("popup_type", "GROWTH_PACK");
		LANBETOLog.LogEvent(log);
	}

	/// <summary>
	/// Handle close dialog.
	/// </summary>
	public void OnCloseDialog()
	{
		SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_CONFIRM, DialogContext.CreateCallBacks(this.OnAcceptCloseDialog), GameDefine.GROWTH_PACK_CANCEL_BUY_TITLE, GameDefine.GROWTH_PACK_CANCEL_BUY_MSG);

	}

	/// <summary>
	/// Handle purchase item.
	/// </summary>
	public void OnClickAcceptBuy()
	{
		this.launchInAppPurchase();
	}

	/// <summary>
	/// Accepts close dialog callback.
	/// </summary>
	/// <param name="args">Arguments.</param>
	private void OnAcceptCloseDialog(params object[] args)
	{
		this.specialShopService.CloseRecommendPopup(this._specialShopPack.Id);
		DialogCallBack(0);
	}

	/// <summary>
	/// Launchs the in app purchase.
	/// </summary>
	private void launchInAppPurchase()
	{
		if (!this.isInProgress)
		{
			if (this.diamondPackage != null)
			{
				if (this.diamondPackage.DiamondPackageType == DiamondPackageTypeEnum.SPECIAL_SHOP)
				{
					if (this.shopService.CheckIsPendingPackageType(DiamondPackageTypeEnum.SPECIAL_SHOP, diamondPackage.Id))
					{
						SceneManager.Instance.ShowForceMessageDialog(GameDefine.BUY_DIAMOND_FORCE_TO_START_GAME);
						return;
					}
					this.isInProgress = true;
					SceneManager.Instance.ShowLoading(true, true);
					// save data for supporting resume case
					this.preferenceService.SetString(GameDefine.SPECIAL_SHOP_PACKAGE_ID + diamondPackage.Id, this._specialShopPack.Id);
					// start payment flow
					StartCoroutine(this.shopService.LaunchIAP(this.diamondPackage, this.gameObject.name, "InAppPurchaseSuccess", "InAppPurchaseFailed"));
				}
			}
		}
	}

	private bool OnBuyGrowthPackSuccess(AppData.MasterDiamondPackage diamondPackage, string transactionId, string transactionReceipt)
	{
		if (this._specialShopPack != null && diamondPackage != null)
		{
			this.specialShopService.OnBuySpecialShopSuccess(_specialShopPack.MasterSpecialShop, diamondPackage, transactionId, transactionReceipt, true);
			this.OnAcceptCloseDialog();
			return true;
		}
		return false;
	}

	private void InAppPurchaseSuccess(object result)
	{
		Logger.Log("Unity receive receipt: " + result);
		if (this._specialShopPack.DiamondPackage == null)
		{
			Logger.Log("InAppPurchaseSuccess _selectedPackage null");
			return;
		}
		var userDiamond = shopService.SaveDiamondReceiptObj(result);

		if (userDiamond != null && this.diamondPackage != null && this.diamondPackage.Id == userDiamond.DiamonPackageId)
		{
			StartCoroutine(StartVerify(userDiamond, result.GetType() == typeof(AppData.UserDiamondReceipt)));
		} 
		else if (this.isInProgress)
		{
			SceneManager.Instance.HideLoading();
			this.isInProgress = false;
		}
	}

	IEnumerator StartVerify(AppData.UserDiamondReceipt userDiamonReceipt, bool isResume)
	{
		var waitVerify = true;

		yield return StartCoroutine(shopService.VerifyPurchase(userDiamonReceipt, (status) =>
			{

				// Success case
				if (status == VerifyStatus.VerifyDone)
				{
					BaseContext.Callback showDialog = (ps) =>
					{	
						var temp = shopService.FindById(userDiamonReceipt.DiamonPackageId );
						if (temp.DiamondPackageType == DiamondPackageTypeEnum.SPECIAL_SHOP
						    && this._specialShopPack.DiamondPackage.Id == userDiamonReceipt.DiamonPackageId )
						{	
							var isOKToBuy = OnBuyGrowthPackSuccess(temp, userDiamonReceipt.IdOfPurchase, userDiamonReceipt.Receipt);

							if (isOKToBuy)
							{
								userDiamonReceipt.Status = AppData.UserDiamondReceiptStatus.UserDiamondReceiptStatusCompleted;
								SF.Get<ShopService>().UpdateReceipt(userDiamonReceipt);
							}
						}

						waitVerify = false;
					};			

					if (isResume)
					{
						SceneManager.Instance.ShowForceMessageDialog(GameDefine.RETRY_VERIFY_RESUME, string.Empty, showDialog);
						return;
					}

					showDialog(new object[0]);

				} 
				else if (status == VerifyStatus.VerifyFail)  // When verify fail
				{
					Logger.Log("Verify Fail");
					SceneManager.Instance.ShowForceMessageDialog(GameDefine.SHOP_BUY_FAIL);
					waitVerify = false;

				} else {
					SceneManager.Instance.ShowForceMessageDialog(GameDefine.VERIFY_PENDING);
					waitVerify = false;
				}
			}));

		while (waitVerify)
		{
			yield return null;
		}

		yield return null;
		Logger.Log("Retry Done");
		SceneManager.Instance.HideLoading();	
		this.isInProgress = false;
	} 

	private void InAppPurchaseFailed(string message)
	{
		SceneManager.Instance.HideLoading();
		this.isInProgress = false;
		SceneManager.Instance.ShowForceMessageDialog(GameDefine.BUY_DIAMOND_CANCELED_TITLE, GameDefine.BUY_DIAMOND_CANCELED + message);
	}

	/// <summary>
	/// Logs the GA.
	/// </summary>
	/// <param name="json">Json.</param>
	public void LogGA(string json)
	{
		if (!string.IsNullOrEmpty(json))
		{
			Logger.LogMe("on log GA monpass: " + json);
			var attrs = Json.Deserialize(json) as Dictionary<string, object>;
			string packageCode = JsonParser.GetString (attrs, "pck", string.Empty);
			string productId = JsonParser.GetString (attrs, "pl", string.Empty);
			if (!string.IsNullOrEmpty (packageCode) && ! string.IsNullOrEmpty (productId)) {
				var package = this.shopService.FindPackageByPackageCode (packageCode);
				if (package != null) {
					GoogleAnalyticBuyDiamond.LogGoogleAnalytic(package, productId, "GrowthPack");
				}
			}
		}
	}
}
