using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using UnityEngine.UI;
using AppData;
using GarveTec;

public class DialogOneTimeBuyDiamondViewModel : DialogContext
{
	public GameObject curBtn;
	public GameObject diamondEffect;

	[SerializeField]
	private string _btnSingle = string.Empty;
	
	[SerializeField]
	private string _btnGacha1 = string.Empty;
	
	[SerializeField]
	private string _btnGacha2 = string.Empty;

	[SerializeField]
	private string _btnClose = string.Empty;

	private PopupShopService popupShopService = SF.Get<PopupShopService>();

	private ShopService shopService = SF.Get<ShopService>();
	
	private GachaService gachaService = SF.Get<GachaService>();

	private UserPreferenceService userPreferenceService = SF.Get<UserPreferenceService>();
	
	private int indexOfGacha = 0;

	private bool isInProgress = false;

	private bool canClick = true;

	[SerializeField]
	private MasterOneTimeShop _masterPackage;

    private MasterDiamondPackage currentBuyDiamondPackage = null;

    [SerializeField]
	private MasterDiamondPackage _masterDiamondPackage;

	private bool isOneTimeGacha = false;

	[SerializeField]
	private bool _isSinglePackage = false;

	[SerializeField]
	private bool _loadDone = false;

	public Image mainImage;
	
	public MasterOneTimeShop MasterPackage 
	{
		get
		{
			return _masterPackage;
		}
		set
		{
			_masterPackage = value;
			NotifyProperty ("MasterPackage", value);
		}
	}

	public MasterDiamondPackage MasterDiamondPackage 
	{
		get
		{
			return _masterDiamondPackage;
		}
		set
		{
			_masterDiamondPackage = value;
			NotifyProperty ("MasterDiamondPackage", value);
		}
	}
	
	public string BtnSingle {
		get {
			return _btnSingle;
		}
		set {
			_btnSingle = value;
			NotifyProperty ("BtnSingle", value);
		}
	}

	public string BtnGacha1 {
		get {
			return _btnGacha1;
		}
		set {
			_btnGacha1 = value;
			NotifyProperty ("BtnGacha1", value);
		}
	}

	public string BtnGacha2 {
		get {
			return _btnGacha2;
		}
		set {
			_btnGacha2 = value;
			NotifyProperty ("BtnGacha2", value);
		}
	}

	public bool IsSinglePackage {
		get {
			return _isSinglePackage;
		}
		set {
			_isSinglePackage = value;
			NotifyProperty ("IsSinglePackage", value);
		}
	}

	public bool LoadDone {
		get {
			return _loadDone;
		}
		set {
			_loadDone = value;
			NotifyProperty ("LoadDone", value);
		}
	}

	public string BtnClose {
		get {
			return _btnClose;
		}
		set {
			_btnClose = value;
			NotifyProperty ("BtnClose", value);
		}
	}

	public override void PassParams (params object[] args)
	{
		base.PassParams (args);
		canClick = true;
		LoadDone = false;

		MasterPackage = args [0] as MasterOneTimeShop;
		if (MasterPackage.PackageType == PackageType.DIAMOND) 
		{
			BtnSingle = MasterPackage.DiamondPackageList[0].ButtonContent;
			IsSinglePackage = true;
			List<object> items = new List<object>();
			MasterOneTimeShop.DiamondPackage diamondPack = MasterPackage.DiamondPackageList[0];
			Dictionary<string, object> entry = new Dictionary<string, object>();
			string packageId = diamondPack.PackageId;
			MasterDiamondPackage masterPack = CRUDFactory.GetCRUDByModel<MasterDiamondPackage>().FindById(packageId);
			entry.Add( "package_id", masterPack.PackageCode );
			entry.Add( "item_id", packageId );
			entry.Add( "item_type", masterPack.DiamondPackageType );
			entry.Add( "item_name", masterPack.Title );
			items.Add(entry);
			LANBETOLogBuilder log = new LANBETOLogBuilder();
			log.SetName("POPUP_VIEW")
			   .Append("items", items)
			   .Append("popup_type", "ONE_TIME_SHOP_DIA");
			LANBETOLog.LogEvent(log);
		} 
		else 
		{
			if(MasterPackage.GachaPackageList.Count == 1)
			{
				IsSinglePackage = true;
				BtnSingle = MasterPackage.GachaPackageList[0].ButtonContent;
			}
			else
			{
				IsSinglePackage = false;
				BtnGacha1 = MasterPackage.GachaPackageList[0].ButtonContent;
				BtnGacha2 = MasterPackage.GachaPackageList[1].ButtonContent;
			}
			List<object> items = new List<object>();
			foreach(MasterOneTimeShop.GachaPackage g in MasterPackage.GachaPackageList)
			{
				Dictionary<string, object> entry = new Dictionary<string, object>();
				string packageId = g.PackageId;
				string gachaId =g.GachaId;
				MasterDiamondPackage masterPack = CRUDFactory.GetCRUDByModel<MasterDiamondPackage>().FindById(packageId);
				MasterGacha masterGacha = CRUDFactory.GetCRUDByModel<MasterGacha>().FindById(gachaId);
				entry.Add( "package_id", masterPack.PackageCode );
				entry.Add( "item_id", gachaId );
				entry.Add( "item_type", masterGacha.GachaType );
				entry.Add( "item_name", masterGacha.Title );
				items.Add(entry);
			}
			LANBETOLogBuilder log = new LANBETOLogBuilder();
			log.SetName("POPUP_VIEW")
			   .Append("items", items)
			   .Append("popup_type", "ONE_TIME_SHOP_GACHA");
			LANBETOLog.LogEvent(log);
		}

		if (MasterPackage.PackageType != PackageType.DIAMOND) {
			SceneManager.Instance.HeaderViewModel.IsShowChangeDiamond = false;
		}

		if(MasterPackage.Id == "12" || MasterPackage.Id == "13"){
			BtnClose = GameDefine.CLOSE_SPECIAL_ONE_TIME;
		}else{
			BtnClose = GameDefine.CLOSE_NORMAL_ONE_TIME;
		}
		TextureManager.Instance.LoadResourceToSprite(MasterPackage.PopupImageId, (Sprite sprite) =>
																				 {
			OnSpriteLoaded(mainImage, sprite);	
		});
	}

	public void OnCloseDialog()
	{
		if(MasterPackage.Id != "12" && MasterPackage.Id != "13")
		{
			SceneManager.Instance.ShowDialogWithoutHandle (ContextEnum.DIALOG_CONFIRM,
		                                              	   DialogContext.CreateCallBacks (
		                                              	   new BaseContext.Callback[]{OnAcceptClose}
		                                              	   ),
		                                              	   GameDefine.CONFIRM_CLOSE_ONE_TIME_TITLE, GameDefine.CONFIRM_CLOSE_ONE_TIME_MGS);
		}
		else
		{
			popupShopService.ActivePopup(MasterPackage.Id);
			SceneManager.Instance.HideLoading ();
			DialogCallBack(0);
		}
	}

	public void OnAcceptClose(params object[] args)
	{
		popupShopService.ActiveOneTimeShop(MasterPackage.Id, string.Empty, false);
		SceneManager.Instance.HideLoading ();
		DialogCallBack(0);
	}

	public void OnAcceptBuyPackage()
	{
		if (!canClick)
			return;
		
		canClick = false;
		if(MasterPackage.PackageType == PackageType.DIAMOND)
		{
			MasterDiamondPackage newMasterDiaPack = shopService.FindById(MasterPackage.DiamondPackageList[0].PackageId);
			this.MasterDiamondPackage = newMasterDiaPack;
			if(newMasterDiaPack != null)
			{
				OnDiamonPackageClick(newMasterDiaPack);
			}
			MasterOneTimeShop.DiamondPackage  diamondPack = MasterPackage.DiamondPackageList[0];
			string packageId = diamondPack.PackageId;
			MasterDiamondPackage masterPack = CRUDFactory.GetCRUDByModel<MasterDiamondPackage>().FindById(packageId);
			
			LANBETOLogBuilder log = new LANBETOLogBuilder();
			log.SetName("POPUP_CLICK")
			   .Append( "package_id", masterPack.PackageCode )
			   .Append( "item_id", packageId )
			   .Append( "item_type", masterPack.DiamondPackageType )
			   .Append( "item_name", masterPack.Title )
			   .Append("popup_type", "ONE_TIME_SHOP_DIA");
			LANBETOLog.LogEvent(log);
		}
		else
		{
			OnGachaClick(0);
		}
	}

	public void OnGachaClick(int index)
	{
		indexOfGacha = index;
		MasterDiamondPackage newMasterDiaPack = shopService.FindById(MasterPackage.GachaPackageList[indexOfGacha].PackageId);
		this.MasterDiamondPackage = newMasterDiaPack;
		if (newMasterDiaPack != null) 
		{
			userPreferenceService.SetString (GameDefine.GACHA_PACKAGE_ID + newMasterDiaPack.Id, MasterPackage.GachaPackageList [indexOfGacha].GachaId);
			OnDiamonPackageClick (newMasterDiaPack, true);
		}

		MasterOneTimeShop.GachaPackage gachaPack = MasterPackage.GachaPackageList[indexOfGacha];
		string packageId = gachaPack.PackageId;
		MasterGacha masterGacha = CRUDFactory.GetCRUDByModel<MasterGacha>().FindById(gachaPack.GachaId);

		LANBETOLogBuilder log = new LANBETOLogBuilder();
		log.SetName("POPUP_CLICK")
		   .Append( "package_id", newMasterDiaPack.PackageCode )
		   .Append( "item_id", masterGacha.Id )
		   .Append( "item_type", masterGacha.GachaType )
		   .Append( "item_name", masterGacha.Title )
		   .Append("popup_type", "ONE_TIME_SHOP_GACHA");
		LANBETOLog.LogEvent(log);
	}

	public void GetAllPendingListPurchaseFailed(string param)
	{
		InAppPurchaseFailed (param);
	}

	public void OnDiamonPackageClick (MasterDiamondPackage masterDiamond, bool isGacha = false)
	{
		if (shopService.CheckIsPendingPackageType (DiamondPackageTypeEnum.ONE_TIME, masterDiamond.Id)) {
			SceneManager.Instance.ShowForceMessageDialog (GameDefine.BUY_DIAMOND_FORCE_TO_START_GAME, string.Empty);
		} else {
		
			if (isGacha) {
				userPreferenceService.SetString (GameDefine.ONE_TIME_PACKAGE_ID + masterDiamond.Id, MasterPackage.Id);
			}

			if (!isInProgress) {
				SceneManager.Instance.ShowLoading (true, true);
				isInProgress = true;

				currentBuyDiamondPackage = masterDiamond;
				StartCoroutine (shopService.LaunchIAP (masterDiamond, gameObject.name, "InAppPurchaseSuccess", "InAppPurchaseFailed"));
			}
		}
	}

	void InAppPurchaseSuccess(System.Object result)
	{
		Logger.Log ("Unity receive receipt: " + result);

		// save receipt invormation
		UserDiamondReceipt userDiamondReceipt = shopService.SaveDiamondReceiptObj(result);
        if (isInProgress && userDiamondReceipt != null && currentBuyDiamondPackage.Id == userDiamondReceipt.DiamonPackageId)
        {
            // start verify
            StartCoroutine(StartVerify(userDiamondReceipt, result.GetType() == typeof(UserDiamondReceipt)));
        }
        else if (isInProgress)
        {
            SceneManager.Instance.HideLoading();
            canClick = true;
            isInProgress = false;
        }
	}

	IEnumerator StartVerify(UserDiamondReceipt userDiamondReceipt, bool isResume)
	{
		bool waitVerify = true;
		SceneManager.Instance.ShowLoading(true, true);
        yield return StartCoroutine(shopService.VerifyPurchase(userDiamondReceipt, (status) => {

            if (status == VerifyStatus.VerifyDone)
            {
                Callback onCompleteVerify = (ps) =>
                {
                    if (currentBuyDiamondPackage.Id == userDiamondReceipt.DiamonPackageId)
                    {
                        OnBuyCoinSuccess(userDiamondReceipt.IdOfPurchase, userDiamondReceipt.Receipt);
                        userDiamondReceipt.Status = UserDiamondReceiptStatus.UserDiamondReceiptStatusCompleted;
                        SF.Get<ShopService>().UpdateReceipt(userDiamondReceipt);
                    }
                    waitVerify = false;
                };

                if (isResume)
                {
                    this.DialogCallBack(0);
                    SceneManager.Instance.ShowForceMessageDialog(GameDefine.RETRY_VERIFY_RESUME, string.Empty, onCompleteVerify);
                }
                else
                {
                    onCompleteVerify();
                }
                
            }
            else if (status == VerifyStatus.VerifyFail)
            {
                this.DialogCallBack(0);
                SceneManager.Instance.ShowForceMessageDialog(GameDefine.SHOP_BUY_FAIL, string.Empty);
                waitVerify = false;
            }
            else
            {
                this.DialogCallBack(0);
                SceneManager.Instance.ShowForceMessageDialog(GameDefine.VERIFY_PENDING, string.Empty);
                waitVerify = false;
            }
        }));

        while (waitVerify)
		{
			yield return null;
		}
		yield return null;
		SceneManager.Instance.HideLoading ();
		canClick = true;
		isInProgress = false;
	}

	void InAppPurchaseFailed(string message)
	{
		SceneManager.Instance.HideLoading();
		canClick = true;
		isInProgress = false;
        if (message == IAPBinding.IAPErrorPendingPurchase)
        {
            SceneManager.Instance.ShowForceMessageDialog(GameDefine.BUY_DIAMOND_FORCE_TO_START_GAME, string.Empty);
        }
        else
        {
            SceneManager.Instance.ShowForceMessageDialog(GameDefine.BUY_DIAMOND_CANCELED_TITLE,  GameDefine.BUY_DIAMOND_CANCELED + message);
		}
	}

	public void OnBuyCoinSuccess(string transId, string transReceipt)
	{
        popupShopService.CompleteOneTimeShop(MasterPackage.Id, MasterDiamondPackage.Id);
		if (MasterPackage.PackageType == PackageType.DIAMOND && curBtn != null) {
			SceneManager.Instance.HeaderViewModel.IsShowChangeDiamond = true;
			GameObject effect = (GameObject)GameObject.Instantiate (diamondEffect);
			effect.transform.SetParent (curBtn.transform);
			effect.transform.localScale = Vector3.one;
			effect.transform.localPosition = Vector3.zero;
			effect.SetActive (true);

			//Transaction log process
			UserAchievementWrapper userAchievement = SF.Get<AchievementService>().FindOne();
			int lastTotalDiamondBought = (int)SF.Get<UserInfoService>().FindOne().DiamondBought - MasterDiamondPackage.Diamond;
			int lastTotalDiamondBoughtAchivement = 0;
			int lastTotalRealCurrency = 0;
			if (userAchievement != null) {
				lastTotalDiamondBoughtAchivement = userAchievement.TransactionDiamondBought;
				lastTotalRealCurrency = userAchievement.TotalCumulativeReal;
			}

			var server = TransactionBuilder.TransactionServer.APPLE;
			#if UNITY_IPHONE
			server = TransactionBuilder.TransactionServer.APPLE;
			#elif UNITY_ANDROID
			server = TransactionBuilder.TransactionServer.GOOGLE;
			#endif
			TransactionBuilder log = new TransactionBuilder();
			log.SetNeedCount( true );
			log.SetTransactionId(transId)
				.SetTransactionReceipt(transReceipt)
				.SetTransactionServer(server)
				.SetRealCurrencyType("JPY")
				.SetAffiliation("POPUP")
				.SetRealCurrencyNum(MasterDiamondPackage.Price)
				.SetPackageId(MasterDiamondPackage.PackageCode)
				.SetRealCurrencyLastCumulativeNum(lastTotalRealCurrency)
				.AppendItem(new TransactionBuilder.Item(MasterDiamondPackage.Id, "" + DiamondPackageTypeEnum.ONE_TIME, MasterDiamondPackage.Title, 1))
				.AppendVirtualCurrency(new TransactionBuilder.Currency(EntityTypeEnum.DIAMOND_BOUGHT.ToString(), lastTotalDiamondBought, lastTotalDiamondBoughtAchivement, MasterDiamondPackage.Diamond))
				.SetVerifySuccessTime( SF.Get<ShopService>().ServerVerifyTime(transId));
			LANBETOLog.LogEvent(log);

			if (userAchievement != null) {
				userAchievement.TotalCumulativeReal += MasterDiamondPackage.Price;
				userAchievement.TransactionDiamondBought += MasterDiamondPackage.Diamond;
			}
			//End transaction log
		}
		else 
		{
			GachaService.PlayGachaResult resultObj = gachaService.PlayGacha (MasterPackage.GachaPackageList[indexOfGacha].GachaId, 1, false, MasterPackage.Id, MasterDiamondPackage.Id, false, false);
			MasterGacha masterGacha = gachaService.FindById (MasterPackage.GachaPackageList [indexOfGacha].GachaId);
			AniGachaType aniType = AniGachaType.MONSTER;
			if (masterGacha.GachaType == GachaTypeEnum.RARE_SKILL_GACHA) {
				aniType = AniGachaType.SKILL;
			} else if (masterGacha.GachaType == GachaTypeEnum.FRIEND_GACHA) {
				aniType = AniGachaType.FRIEND;
			}

			if (resultObj.result != BusinessResult.FAIL) {
				// buy success
				CommonLogicManager.Instance.isOneTimeBuyDiamond = true;
				SceneManager.Instance.SwitchStateWithRef (ContextEnum.SCENE_ANIMATION_GACHA, resultObj.userMonsterLst, resultObj.userSkillJewelLst, 1,
					masterGacha.Id, aniType, masterGacha, resultObj.ListUserMaterialGacha ());

				// write transaction log.
				UserAchievementWrapper userAchievement = SF.Get<AchievementService>().FindOne();
				int lastTotalDiamondBought = (int)SF.Get<UserInfoService>().FindOne().DiamondBought;
				int lastTotalDiamondBoughtAchivement = 0;
				int lastTotalRealCurrency = 0;
				if (userAchievement != null) {
					lastTotalDiamondBoughtAchivement = userAchievement.TransactionDiamondBought;
					lastTotalRealCurrency = userAchievement.TotalCumulativeReal;
				}

				var server = TransactionBuilder.TransactionServer.APPLE;
				#if UNITY_IPHONE
				server = TransactionBuilder.TransactionServer.APPLE;
				#elif UNITY_ANDROID
				server = TransactionBuilder.TransactionServer.GOOGLE;
				#endif
				TransactionBuilder log = new TransactionBuilder();
				log.SetNeedCount(true);
				log.SetTransactionId (transId)
				    .SetTransactionReceipt (transReceipt)
				    .SetTransactionServer (server)
				    .SetRealCurrencyType ("JPY")
				    .SetAffiliation("POPUP")
				    .SetRealCurrencyNum(MasterDiamondPackage.Price)
				    .SetPackageId(MasterDiamondPackage.PackageCode)
				    .SetRealCurrencyLastCumulativeNum(lastTotalRealCurrency)
				    .AppendItem (new TransactionBuilder.Item (MasterDiamondPackage.Id, "" + DiamondPackageTypeEnum.ONE_TIME, MasterDiamondPackage.Title, 1))
				    .AppendItem (new TransactionBuilder.Item (masterGacha.Id, masterGacha.GachaType.ToString(), masterGacha.Title, 1))
				    .AppendVirtualCurrency (new TransactionBuilder.Currency (EntityTypeEnum.DIAMOND_BOUGHT.ToString(), lastTotalDiamondBought, lastTotalDiamondBoughtAchivement, MasterDiamondPackage.Diamond))
				    .SetVerifySuccessTime( SF.Get<ShopService>().ServerVerifyTime(transId));
				LANBETOLog.LogEvent (log);

				if (userAchievement != null) {
					userAchievement.TotalCumulativeReal += MasterDiamondPackage.Price;
					userAchievement.TransactionDiamondBought += MasterDiamondPackage.Diamond;
				}
			} else {
				Run.ShowMsgError ("One Time Gacha --", String.Format("Id: {0} -- Type: {1} -- Error msg: {2}", MasterPackage.GachaPackageList [indexOfGacha].GachaId, resultObj.result, resultObj.errorMessage));
				SceneManager.Instance.SkipShowSystemDialog = false;
			}
		}
		DialogCallBack (0);
	}

	public void OnSpriteLoaded(Image Target,Sprite sprite)
	{
		Color color = Target.color;
		Target.color = Color.white;
		if(Target != null)
		{
			Target.sprite = sprite;
			LeanTween.value(gameObject, new Color(color.r, color.g, color.b, 0), color, 0.01f);
			LoadDone = true;
		}
	}

}
