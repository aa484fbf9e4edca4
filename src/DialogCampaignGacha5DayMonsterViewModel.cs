using UnityEngine;
using System.Collections;
using AppData;
using System.Collections.Generic;
using System;
using System.Linq;
using GarveTec;
using MiniJSON;

public class DialogCampaignGacha5DayMonsterViewModel : DialogContext {

    private string _image;
    public string Image {
        get {
            return _image;
        }
        set {
            _image = value;
            NotifyProperty("Image", value);
        }
    }

    private string _endTime;
    public string EndTime {
        get {
            return _endTime;
        }
        set {
            _endTime = value;
            NotifyProperty("EndTime", value);
        }
    }

    private string _eventTime;
    public string EventTime {
        get {
            return _eventTime;
        }
        set {
            _eventTime = value;
            NotifyProperty("EventTime", value);
        }
    }

    private float _alPhaValue;
    public float AlPhaValue {
        get {
            return _alPhaValue;
        }
        set {
            _alPhaValue = value;
			NotifyProperty("AlPhaValue", value);
        }
    }

    private bool _isLockBuy;
    public bool IsLockBuy {
        get {
            return _isLockBuy;
        }
        set {
            _isLockBuy = value;
            NotifyProperty("IsLockBuy", value);
        }
    }

    private int currentDay = -1;
    private int IAPDay = -1;
    private bool isInProgress;
    private bool _isBlockClick;

    public List<CampaignGachaItemControl> listCampaignGachaItemControl = new List<CampaignGachaItemControl>();
    public GachaCampaignTypeEnum gachaType;
    private UserGachaCampaign UserGachaCampaign;

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        isBackToMypage = false;
        if (args != null && args.Length >= 2) {
            gachaType = (GachaCampaignTypeEnum)args[0];
			UserGachaCampaign = (UserGachaCampaign)args[1];

            if(SceneManager.Instance.NextState == ContextEnum.SCENE_MYPAGE){
                switch(gachaType){
                    case GachaCampaignTypeEnum.GACHA_MONSTER_BATCH:
                        SF.Get<UserPreferenceService>().SetInt(GameDefine.CAMPAIGN_GACHA_MONSTER_VER2, UserGachaCampaign.CurrentDay);
                        break;
                    case GachaCampaignTypeEnum.GACHA_SKILL_BATCH:
                        SF.Get<UserPreferenceService>().SetInt(GameDefine.CAMPAIGN_GACHA_SKILL, UserGachaCampaign.CurrentDay);
                        break;
                    case GachaCampaignTypeEnum.GACHA_SKILL_FREE:
                        SF.Get<UserPreferenceService>().SetInt(GameDefine.CAMPAIGN_GACHA_SKILL_FREE, UserGachaCampaign.CurrentDay);
                        break;
                }
            }

            UpdateDate(UserGachaCampaign);

            InvokeRepeating("OnCheckEndTime", 0f, 30f);

            var masterGachaCampaign = UserGachaCampaign.MasterGachaCampaign;
            List<object> itemsList = new List<object>();
            var diamondPackageId = masterGachaCampaign.DiamondPackageIosId;
#if UNITY_ANDROID
            diamondPackageId = masterGachaCampaign.DiamondPackageAdrId;
#endif
            MasterDiamondPackage packageDia = CRUDFactory.GetCRUDByModel<MasterDiamondPackage>().FindById(diamondPackageId);
            if (packageDia != null){
                foreach (MasterGacha gacha in masterGachaCampaign.ListGacha)
                {

                    Dictionary<string, object> itemDict = new Dictionary<string, object>();
                    itemDict.Add("package_id", packageDia.PackageCode);
                    itemDict.Add("item_id", gacha.Id);
                    itemDict.Add("item_type", gacha.GachaType);
                    itemDict.Add("item_name", gacha.Title);

                    itemsList.Add(itemDict);
                }

                LANBETOLogBuilder builder = new LANBETOLogBuilder();
                builder.SetName("POPUP_VIEW").
                Append("items", itemsList).
                    Append("popup_type", "GACHA_CAMP");

                LANBETOLog.LogEvent(builder);
            }

            if (args.Length == 3){
                string backToMypage = args[2].ToString();
                bool.TryParse(backToMypage, out isBackToMypage);
            }
        }    
    }

    public void UpdateDate(UserGachaCampaign userGachaCampaign)
    {
        if (userGachaCampaign != null)
        {
            currentDay = UserGachaCampaign.CurrentDay;
            EventTime = userGachaCampaign.MasterGachaCampaign.TimeDetailText;
            if (userGachaCampaign.MasterGachaCampaign != null && userGachaCampaign.MasterGachaCampaign.ListGacha != null && userGachaCampaign.MasterGachaCampaign.ListGacha.Count > 0)
            {
                for (var i = 0; i < userGachaCampaign.MasterGachaCampaign.ListGacha.Count; i++)
                {
                    var gacha = userGachaCampaign.MasterGachaCampaign.ListGacha[i];
                    bool isShowGet = userGachaCampaign.ListBuyGachaDay.Contains(i + 1);
                    var isShowLock = isShowGet || i < userGachaCampaign.CurrentDay - 1;
                    var isShowFrame = i == userGachaCampaign.CurrentDay - 1;
                    var iconGacha = gacha.IconCampaignId;
                    listCampaignGachaItemControl[i].UpdateData(isShowGet, isShowLock, isShowFrame, iconGacha);
                    if(isShowFrame){
						Image = gacha.ImagePopupCampaignId;
                    }

                    if (isShowFrame){
						IsLockBuy = isShowGet;
                    }
                }   
            }
        }
        _isBlockClick = false;
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
        _isBlockClick = false;
        isInProgress = false;
        StartCoroutine("AlphaExpire");
    }

    public override void AfterHide()
    {
        base.AfterHide();
		StopCoroutine("AlphaExpire");
        CancelInvoke("OnCheckEndTime");
        UserGachaCampaign = null;
		currentDay = -1;
    }

    IEnumerator AlphaExpire()
    {
        LeanTween.value(gameObject, 0f, 1f, 0.6f).setOnUpdate(UpdateValue);
        yield return new WaitForSeconds(1.3f);
        LeanTween.value(gameObject, 1f, 0f, 0.6f).setOnUpdate(UpdateValue);
        yield return new WaitForSeconds(0.5f);
       StartCoroutine("AlphaExpire");
    }

	void UpdateValue(float val)
	{
        AlPhaValue = val;
	}

	private void OnCheckEndTime()
	{
        if (UserGachaCampaign != null)
		{
            long limitTimeGacha = TimeHelper.RemainFullMinutesRental(UserGachaCampaign.ListTimeAvailable[UserGachaCampaign.CurrentDay]); 
            if (limitTimeGacha == 0)
            {
                BusinessResult isExpireGachaCampaign = SF.Get<GachaCampaignService>().IsExpireGachaCampaign(UserGachaCampaign);
                if (isExpireGachaCampaign.result == BusinessResult.SUCCESS && isExpireGachaCampaign.errorCode == BusinessResult.SPECIAL_CODE_GACHA_CAMPAIGN_IS_HAVE_CHANGE){

                    UserGachaCampaign = SF.Get<GachaCampaignService>().GetActiveGachaCampaign(gachaType, GachaShowTypeEnum.HOME_GACHA);

                    if(SceneManager.Instance.NextState == ContextEnum.SCENE_MYPAGE){
                        switch(gachaType){
                            case GachaCampaignTypeEnum.GACHA_MONSTER_BATCH:
                                SF.Get<UserPreferenceService>().SetInt(GameDefine.CAMPAIGN_GACHA_MONSTER_VER2, UserGachaCampaign.CurrentDay);
                                break;
                            case GachaCampaignTypeEnum.GACHA_SKILL_BATCH:
                                SF.Get<UserPreferenceService>().SetInt(GameDefine.CAMPAIGN_GACHA_SKILL, UserGachaCampaign.CurrentDay);
                                break;
                            case GachaCampaignTypeEnum.GACHA_SKILL_FREE:
                                SF.Get<UserPreferenceService>().SetInt(GameDefine.CAMPAIGN_GACHA_SKILL_FREE, UserGachaCampaign.CurrentDay);
                                break;
                        }
                    }
                }
                limitTimeGacha = TimeHelper.RemainFullMinutesRental(UserGachaCampaign.ListTimeAvailable[UserGachaCampaign.CurrentDay]);
            }

			if(currentDay != UserGachaCampaign.CurrentDay){
				UpdateDate(UserGachaCampaign);
			}

            string monsterName = string.Empty;
            if (UserGachaCampaign.MasterGachaCampaign != null && UserGachaCampaign.MasterGachaCampaign.ListGacha != null && UserGachaCampaign.MasterGachaCampaign.ListGacha.Count >= currentDay)
            {
                monsterName = UserGachaCampaign.MasterGachaCampaign.ListGacha[currentDay - 1].Title;
            }

            if (limitTimeGacha > 60) {
				EndTime = string.Format("{2}はあと{0}{1}", limitTimeGacha /60, GameDefine.STAMP_HOUR + "!", monsterName); 
			} else {
				EndTime = string.Format("{2}はあと{0}{1}", limitTimeGacha, GameDefine.STAMP_MINUTES + "!", monsterName); 
			}
        }

	}

    bool TimeAvailable(long start, long end)
    {
        long currentTimeStamp = TimeHelper.CurrentTimeStamp();
        if (end <= 0)
            return start < currentTimeStamp;
        return start < currentTimeStamp && currentTimeStamp < end;
    }

    public void OnClickBuy(){
        if (!_isBlockClick && UserGachaCampaign != null  && !IsLockBuy){
            _isBlockClick = true;
            var startTime = UserGachaCampaign.ListTimeAvailable.FirstOrDefault();
            var endTime = UserGachaCampaign.ListTimeAvailable.LastOrDefault();
            if (!TimeAvailable(startTime, endTime) && !TimeAvailable(UserGachaCampaign.MasterGachaCampaign.StartDate,
                                                                    UserGachaCampaign.MasterGachaCampaign.EndDate)){
                SceneManager.Instance.ShowForceMessageDialog(GameDefine.TIME_OUT_SHOP, string.Empty, (ps) =>
                {
                    DialogCallBack(0);
			    });
                return;
            }

            if(gachaType == GachaCampaignTypeEnum.GACHA_SKILL_FREE){
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_GACHA, GameDefine.CAMPAIGN_GACHA_SKILL_FREE);
            } else {
                BusinessResult isExpireGachaCampaign = SF.Get<GachaCampaignService>().IsExpireGachaCampaign(UserGachaCampaign);
                if (isExpireGachaCampaign.result == BusinessResult.SUCCESS && isExpireGachaCampaign.errorCode == BusinessResult.SPECIAL_CODE_GACHA_CAMPAIGN_IS_HAVE_CHANGE){

                    UserGachaCampaign = SF.Get<GachaCampaignService>().GetActiveGachaCampaign(gachaType, GachaShowTypeEnum.HOME_GACHA);
                    UpdateDate(UserGachaCampaign);

                } else {
                    launchInAppPurchase();

                    var masterGachaCampaign = UserGachaCampaign.MasterGachaCampaign;
                    List<object> itemsList = new List<object>();
                    var diamondPackageId = masterGachaCampaign.DiamondPackageIosId;
#if UNITY_ANDROID
                    diamondPackageId = masterGachaCampaign.DiamondPackageAdrId;
#endif
                    MasterDiamondPackage packageDia = CRUDFactory.GetCRUDByModel<MasterDiamondPackage>().FindById(diamondPackageId);
                    var monsterGacha = masterGachaCampaign.ListGacha[0];

                    LANBETOLogBuilder builder = new LANBETOLogBuilder();
                    builder.SetName("POPUP_CLICK").
                    Append("package_id", packageDia.PackageCode).
                        Append("item_id", monsterGacha.Id).
                        Append("item_type", monsterGacha.GachaType).
                        Append("item_name", monsterGacha.Title).
                        Append("popup_type", "GACHA_CAMP");
                    LANBETOLog.LogEvent(builder);
                }
            }
        } 
    }

    bool isBackToMypage;
    public void OnClickCancel(){
        if(this.UserGachaCampaign != null){
            SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_CONFIRM_CAMPAIGN_GACHA_5_DAY, DialogContext.CreateCallBacks(OkCancel), this.UserGachaCampaign, this.gachaType);   
        }
    }
    public void OkCancel(params object[] args){
        if (isBackToMypage){
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
            return;
        }
        DialogCallBack(0);
    }

    void launchInAppPurchase()
    {
        if (!isInProgress)
        {
            if (SF.Get<ShopService>().CheckIsPendingPackageType(DiamondPackageTypeEnum.GACHA_CAMPAIGN_MONSTER, UserGachaCampaign.MasterGachaCampaign.DiamondPackage.Id)){
                SceneManager.Instance.ShowForceMessageDialog(GameDefine.BUY_DIAMOND_FORCE_TO_START_GAME);
                return;
            } else if (SF.Get<ShopService>().CheckIsPendingPackageType(DiamondPackageTypeEnum.GACHA_CAMPAIGN_SKILL, UserGachaCampaign.MasterGachaCampaign.DiamondPackage.Id)){
                SceneManager.Instance.ShowForceMessageDialog(GameDefine.BUY_DIAMOND_FORCE_TO_START_GAME);
                return;
            }
            SF.Get<UserPreferenceService>().SetString(GameDefine.CAMPAIGN_PACKAGE + UserGachaCampaign.MasterGachaCampaign.DiamondPackage.Id, UserGachaCampaign.Id);
            isInProgress = true;
            SceneManager.Instance.ShowLoading(true, true);
            IAPDay = UserGachaCampaign.CurrentDay;
            StartCoroutine(SF.Get<ShopService>().LaunchIAP(UserGachaCampaign.MasterGachaCampaign.DiamondPackage, gameObject.name, "InAppPurchaseSuccess", "InAppPurchaseFailed"));
        }
    }
    public bool OnBuySuccess(string transactionId, string transactionReceipt)
    {
        if (UserGachaCampaign == null && this != null)
        {
            DialogCallBack(0);
            return false;
        }

        GachaCampaignService.GachaCampaignResult result = SF.Get<GachaCampaignService>().OnBuyGachaCampaignSuccess(UserGachaCampaign, UserGachaCampaign.MasterGachaCampaign.DiamondPackage, transactionId, transactionReceipt, IAPDay);
        if (result.result == BusinessResult.SUCCESS)
        {
            CommonLogicManager.Instance.IsPlayGachaCampaign = true;
            CommonLogicManager.Instance.backScene = SceneManager.Instance.NextState;
            if (UserGachaCampaign.MasterGachaCampaign.GachaCampaignType == GachaCampaignTypeEnum.GACHA_MONSTER_BATCH)
            {
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_ANIMATION_GACHA, result.lstUserMonster, result.lstUserSkillJewel, 0, string.Empty, AniGachaType.MONSTER, null, result.ListUserMaterialGacha());
            }
            if (UserGachaCampaign.MasterGachaCampaign.GachaCampaignType == GachaCampaignTypeEnum.GACHA_SKILL_BATCH)
            {
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_ANIMATION_GACHA, result.lstUserMonster, result.lstUserSkillJewel, 0, string.Empty, AniGachaType.SKILL, null, result.ListUserMaterialGacha());
            }

            return true;
        }
        else
        {
            IAPDay = -1;
            return false;
        }
    }

    void InAppPurchaseSuccess(object result)
    {
        Logger.Log("Unity receive receipt: " + result);

        if (UserGachaCampaign == null || UserGachaCampaign.MasterGachaCampaign == null)
        {
            return;
        }

        if (UserGachaCampaign.MasterGachaCampaign.DiamondPackage == null)
        {
            Logger.Log("InAppPurchaseSuccess _selectedPackage null");
            DialogCallBack(0);
            return;
        }

        UserDiamondReceipt userDiamonReceipt = SF.Get<ShopService>().SaveDiamondReceiptObj(result);
        if (userDiamonReceipt != null && userDiamonReceipt.DiamonPackageId == UserGachaCampaign.MasterGachaCampaign.DiamondPackage.Id && isInProgress)
        {
            StartCoroutine(StartVerify(userDiamonReceipt, result.GetType() == typeof(UserDiamondReceipt)));
        }
        else if (isInProgress)
        {
            SceneManager.Instance.HideLoading();
            _isBlockClick = false;
            isInProgress = false;
        }
    }

    IEnumerator StartVerify(UserDiamondReceipt userDiamonReceipt, bool isResume)
    {
        SceneManager.Instance.ShowLoading(true, true);
        bool waitVerify = true;
        yield return StartCoroutine(SF.Get<ShopService>().VerifyPurchase(userDiamonReceipt, (status) =>
        {
            if (status == VerifyStatus.VerifyDone)
            {
                Logger.Log("Verify Done");
                BaseContext.Callback VerifyDone = (ps) =>
                {
                    if (UserGachaCampaign.MasterGachaCampaign.DiamondPackage.Id == userDiamonReceipt.DiamonPackageId)
                    {
                        var purchaseResult = OnBuySuccess(userDiamonReceipt.Id, userDiamonReceipt.Receipt);
                        if (purchaseResult)
                        {
                            userDiamonReceipt.Status = UserDiamondReceiptStatus.UserDiamondReceiptStatusCompleted;
                            SF.Get<ShopService>().UpdateReceipt(userDiamonReceipt);
                        }
                    }
                    waitVerify = false;
                };

                if (isResume)
                {
                    SceneManager.Instance.ShowForceMessageDialog(GameDefine.RETRY_VERIFY_RESUME, string.Empty, VerifyDone);
                }
                else
                {
                    VerifyDone();
                }
            }
            else if (status == VerifyStatus.VerifyFail)
            {
                waitVerify = false;
                SceneManager.Instance.ShowForceMessageDialog(GameDefine.SHOP_BUY_FAIL);
            }
            else
            {
                waitVerify = false;
                SceneManager.Instance.ShowForceMessageDialog(GameDefine.VERIFY_PENDING);
            }
        }));

        SceneManager.Instance.HideLoading();

        while (waitVerify)
        {
            yield return null;
        }

        isInProgress = false;
        Logger.Log("Retry Done");
        SceneManager.Instance.HideLoading();
        DialogCallBack(0);
    }

    void InAppPurchaseFailed(string message)
    {

        if (message == IAPBinding.IAPErrorPendingPurchase)
        {
            SceneManager.Instance.ShowForceMessageDialog(GameDefine.BUY_DIAMOND_FORCE_TO_START_GAME);
        }
        else if (isInProgress)
        {
            SceneManager.Instance.ShowForceMessageDialog(GameDefine.BUY_DIAMOND_CANCELED_TITLE, GameDefine.BUY_DIAMOND_CANCELED + message);
        }

        SceneManager.Instance.HideLoading();
        _isBlockClick = false;
        isInProgress = false;
    }

    public void LogGA(string json)
    {
        if (!string.IsNullOrEmpty(json)){
            Logger.LogMe("on log GA dialog gacha 5 day: " + json);
            var dict = Json.Deserialize(json) as Dictionary<string, object>;
            string packageCode = JsonParser.GetString(dict, "pck", string.Empty);
            string del = JsonParser.GetString(dict, "pl", string.Empty);
            if (!string.IsNullOrEmpty(packageCode) && !string.IsNullOrEmpty(del))
            {
                var package = SF.Get<ShopService>().FindPackageByPackageCode(packageCode);
                if (package != null)
                {
                    GoogleAnalyticBuyDiamond.LogGoogleAnalytic(package, del, "Gacha 5 Day");
                }
            }
        }
    }
}
