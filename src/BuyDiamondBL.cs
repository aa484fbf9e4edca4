using System;
using AppData;

public class BuyDiamondBL
{
	private CRUD<UserInfo> userInfoCrud;
    private CRUD<UserBoughtDiamondHistory> _diamondHistoryCrud;
    private UserInfo userInfo;
    private MasterDiamondPackage diamondPackage;
	private long totalDiamond = -1;

	public class BuyDiamondResult : BusinessResult
	{
		public BuyDiamondResult ()
		{
		}
		public UserInfo UserInfoResult {
			get;
			set;
		}
		public MasterDiamondPackage Package {
			get;
			set;
		}
		public int DiamondReceive {
			get;
			set;
		}
		public bool IsOneTimePackage {
			get;
			set;
		}
		public string TransactionId {
			get;
			set;
		}
		public string Receipt {
			get;
			set;
		}
		public long VerifySuccessTime {
			get;
			set;
		}
	}

	public BuyDiamondBL (UserInfo usrInfo, MasterDiamondPackage package, long totalDiamond = -1)
	{
		userInfoCrud = CRUDFactory.GetCRUDByModel<UserInfo> ();
	    _diamondHistoryCrud = CRUDFactory.GetCRUDByModel<UserBoughtDiamondHistory>();
	    userInfo = usrInfo;
		diamondPackage = package;
		this.totalDiamond = totalDiamond;
    }

	public BuyDiamondResult ProcessLogic (UserInfo usrInfo ,MasterDiamondPackage package, string transactionId, string transactionReceipt = "NA")
	{
		BuyDiamondResult result = new BuyDiamondResult ();
		usrInfo.SetDiamondBought(totalDiamond < 0 ? (long)usrInfo.DiamondBought + package.Diamond : totalDiamond);
		result.result = BusinessResult.SUCCESS;
		result.UserInfoResult = usrInfo;
		result.Package = diamondPackage;
		result.TransactionId = transactionId;
		result.Receipt = transactionReceipt;
		result.DiamondReceive = package.Diamond + package.BonusDiamond;
		if (package.IsPackageOneTime)
		{
			usrInfo.BuyedOneTimePackage = true;
			result.IsOneTimePackage = true;
		}
		DiamondPackageTypeEnum type = package.DiamondPackageType;
		if (type == DiamondPackageTypeEnum.NONE)
		{
			if (package.IsPackageOneTime)
			{
				type = DiamondPackageTypeEnum.ONE_TIME;
			}
			else
			{
				type = DiamondPackageTypeEnum.DIAMOND;
			}
		}
		BuyDiamondAction buyDiamondAction = new BuyDiamondAction (transactionId, package.GetId (), package.Title, package.Diamond, package.Price,type);
		ActionWriter.InitWithAction (buyDiamondAction).SetUserInfo(userInfo).Write ();
        return result;
    }

	private void Persist (BuyDiamondResult result)
	{
		if (result.result == BusinessResult.SUCCESS) {
			userInfoCrud.Update (result.UserInfoResult);
        }

        //insert bonus gift
        if (result.Package.BonusDiamond > 0)
        {
            var giftService = new GiftService();
            giftService.InsertDiamondGift(GameDefine.BONUS_DIAMOND_GIFT_TITLE, GameDefine.BONUS_DIAMOND_GIFT_CONTENT, result.Package.BonusDiamond);
        }
        //update diamond history
        this.InsertBoughtDiamondHistory(result);
		var package = result.Package;
		var userAchievement = SF.Get<AchievementService> ().FindOne();
		var packageType = DiamondPackageTypeEnum.NONE;
		if (!package.IsPackageOneTime)
		{
			if (package.DiamondPackageType == DiamondPackageTypeEnum.DIAMOND || package.DiamondPackageType == DiamondPackageTypeEnum.NONE)
			{
				packageType = DiamondPackageTypeEnum.DIAMOND;
			}
		}
		int diamondBeforeEvent = (int)userInfo.DiamondBought - package.Diamond;
		int diamondBeforeEventAchievement = 0;
		int totalCumulativeReal = 0;
		if(userAchievement!=null)
		{			
			totalCumulativeReal = userAchievement.TotalCumulativeReal;
			diamondBeforeEventAchievement = userAchievement.TransactionDiamondBought;
		}
		GarveTec.TransactionBuilder.TransactionServer transactionServer = 
				#if UNITY_STORE_APPLE
				GarveTec.TransactionBuilder.TransactionServer.APPLE;
				#elif UNITY_STORE_GOOGLE_PLAY
				GarveTec.TransactionBuilder.TransactionServer.GOOGLE;
				#else
				GarveTec.TransactionBuilder.TransactionServer.APPLE;
				#endif
		if (packageType == DiamondPackageTypeEnum.DIAMOND)
		{
			GarveTec.TransactionBuilder builder = new GarveTec.TransactionBuilder();
			builder.SetNeedCount (true);
			builder.SetTransactionId(result.TransactionId)
				.SetTransactionReceipt (result.Receipt)
				.SetTransactionServer (transactionServer)
				.SetRealCurrencyType ("JPY")
				.SetAffiliation ("SHOP") //String value: SHOP(Shop diamond exchange), ONLINE(Online Item), EVENT(Special event), OFFERWALL(Offerwall)
				.SetRealCurrencyNum(package.Price)
				.SetPackageId (package.PackageCode)
				.SetRealCurrencyLastCumulativeNum(totalCumulativeReal)
                .AppendItem(new GarveTec.TransactionBuilder.Item(package.Id, DiamondPackageTypeEnum.DIAMOND.ToString(), package.Title, 1))
				.AppendVirtualCurrency (new GarveTec.TransactionBuilder.Currency(EntityTypeEnum.DIAMOND_BOUGHT.ToString(), diamondBeforeEvent, diamondBeforeEventAchievement, package.Diamond))
				.SetVerifySuccessTime(result.VerifySuccessTime);

            Logger.Log("VerifySuccessTime " + result.VerifySuccessTime);
            GarveTec.LANBETOLog.LogEvent(builder);

			if (userAchievement != null) 
			{
				userAchievement.TotalCumulativeReal += package.Price;
				userAchievement.TransactionDiamondBought += package.Diamond;
			}
        }
	}

	private void InsertBoughtDiamondHistory (BuyDiamondResult result)
	{
	    var userBoughtHistory = _diamondHistoryCrud.FindById(result.Package.Id);
	    if (userBoughtHistory == null)
	    {
	        userBoughtHistory = new UserBoughtDiamondHistory
	        {
	            Id = result.Package.Id,
	            BuyTime = 0,
	            FirstBuyDate = TimeHelper.CurrentTimeStamp()
	        };
	    }

	    userBoughtHistory.BuyTime++;
	    userBoughtHistory.LastBuyDate = TimeHelper.CurrentTimeStamp();
	    _diamondHistoryCrud.Update(userBoughtHistory);

		#if LOGGER
		string userCode = SF.Get<UserAccountService> ().GetUserCode ();
		GarveTec.LANBETOLog.SetUserId (userCode);
		GarveTec.LANBETOLog.SetUserInfo ("register_date", userInfo.RegisterDate);
		GarveTec.LANBETOLog.SetUserInfo("begin_vip_date", userInfo.FirstTimeBuyDiamond);
		GarveTec.LANBETOLog.SetUserInfo ("is_vip", userInfo.IsVip);
		#endif

        var userInfoService = SF.Get<UserInfoService>();
        userInfoService.IncreaseBuyDiamondTime();
    }

	public BusinessResult Submit (string transactionId, string transactionReceipt, long VerifySuccessTime)
	{
		userInfoCrud = CRUDFactory.GetCRUDByModel<UserInfo> ();
		userInfo = userInfoCrud.FindOne ();
		var buyResult = ProcessLogic (userInfo, diamondPackage, transactionId,transactionReceipt);
		buyResult.VerifySuccessTime = VerifySuccessTime;
		Persist (buyResult);
        UserDataSyncService.SyncForLogic(DataLogicType.BUY_DIAMOND);
        return buyResult;
	}
}
