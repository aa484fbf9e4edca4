using GarveTec;
using MiniJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DialogGachaSpecialShopViewModel : DialogContext {
    string _image = null;
    public string Image {
        set {
            this._image = value;
            this.NotifyProperty(nameof(this.Image), value);
        }

        get {
            return this._image;
        }
    }

    string _endTime = null;
    public string EndTime {
        set {
            this._endTime = value;
            this.NotifyProperty(nameof(this.EndTime), value);
        }

        get {
            return this._endTime;
        }
    }

    AppData.UserSpecialShop UserSpecialShop = null;
    bool isInProgress;
    bool _isBlockClick = false;

    #region Shop
    public override void PassParams(params System.Object[] args) {
        base.PassParams(args);
        if (args != null && args.Length > 0) {
            UserSpecialShop = (AppData.UserSpecialShop)args[0];
            AppData.MasterSpecialShop specialShop = UserSpecialShop.MasterSpecialShop;
            var typeHandle = specialShop.DiamondPackageIosId;
#if UNITY_ANDROID
                typeHandle = specialShop.DiamondPackageAdrId;
#endif
            AppData.MasterGameReward gameReward = CRUDFactory.GetCRUDByModel<AppData.MasterGameReward>().FindById(specialShop.ItemSellId);
            AppData.MasterDiamondPackage package = CRUDFactory.GetCRUDByModel<AppData.MasterDiamondPackage>().FindById(typeHandle);
            var typeHandleList = new List<object>();
            var item = new Dictionary<string, object>();
            item.Add ("package_id", package.PackageCode);
            item.Add ("item_id", specialShop.Id);
            item.Add ("item_type", specialShop.GoodsType);
            item.Add ("item_name", specialShop.Title);
            typeHandleList.Add (item);
            var lanbeto = new LANBETOLogBuilder ();
            lanbeto.SetName ("POPUP_VIEW").
                Append ("items", typeHandleList).
                Append ("popup_type", "SPEC_SHOP");
            GarveTec.LANBETOLog.LogEvent (lanbeto);
        }
    }

    public override void BeforeShow() {
        base.BeforeShow();
        this._isBlockClick = false;
        isInProgress = false;
        this.Image = SF.Get<MasterAppSettingService>().GetConfig<AppData.CommonResource>().SpecialShopGachaImageId;
    }

    public override void AfterShow() {
        base.AfterShow();
        SF.Get<UserPreferenceService>().SetBool("IsShowDialogGachaSpecialShop", true);
        if(this.UserSpecialShop != null)
        {
            SF.Get<SpecialShopService>().SetStartTimeGachaNewbie(this.UserSpecialShop.Id);
        }
        this.UserSpecialShop = SF.Get<SpecialShopService>().GetSpecialGachaNewbie();
        this.InvokeRepeating("OnCheckEndTime", 0f, 30f);
    }

    void OnCheckEndTime() {
        if (this.UserSpecialShop != null) {
            var miliSecond = TimeHelper.RemainFullMinutesRental(UserSpecialShop.GetEndDate);
            if (miliSecond == 0) {
                this.CancelInvoke("OnCheckEndTime");
                miliSecond = 1;
            }
            if (miliSecond > 60) {
                this.EndTime = string.Format(GameDefine.STAMP_EDIT_TIME, miliSecond/60, GameDefine.STAMP_HOUR+"!");
            }
            else {
                this.EndTime = string.Format(GameDefine.STAMP_EDIT_TIME, miliSecond, GameDefine.STAMP_MINUTES + "!");
            }
        }
    }

    public override void AfterHide() {
        base.AfterHide();
        this.CancelInvoke("OnCheckEndTime");
        this.UserSpecialShop = null;
        TextureManager.Instance.ClearCacheById(this.Image);
        this.Image = string.Empty;

    }

    public void OnClickBuy() {
        if (Application.internetReachability == NetworkReachability.NotReachable) {
            SceneManager.Instance.ShowForceMessageDialog(string.Empty, GameDefine.SYNC_ERROR, null);
            return;
        }
        else {
            if (!_isBlockClick) {
                _isBlockClick = true;
                if (this.UserSpecialShop != null) {
                    var startDate = UserSpecialShop.ShopNewbieStartDate;
                    var endDate = UserSpecialShop.GetEndDate;
                    if (!TimeAvailable(startDate, endDate) && !TimeAvailable(UserSpecialShop.MasterSpecialShop.StartDate, UserSpecialShop.MasterSpecialShop.EndDate)) {
                        SceneManager.Instance.ShowForceMessageDialog(GameDefine.TIME_OUT_SHOP, string.Empty, (ps) => {
                            this.DialogCallBack(0);
                        });
                    }
                    else
                    {
                        this.launchInAppPurchase();
                    }
                    AppData.MasterSpecialShop specialShop = UserSpecialShop.MasterSpecialShop;
                    var typeHandleList = new List<object>();
                    var typeHandle = specialShop.DiamondPackageIosId;
#if UNITY_ANDROID
                typeHandle = specialShop.DiamondPackageAdrId;
#endif
                    AppData.MasterGameReward gameReward = CRUDFactory.GetCRUDByModel<AppData.MasterGameReward>().FindById(specialShop.ItemSellId);
                    AppData.MasterDiamondPackage package = CRUDFactory.GetCRUDByModel<AppData.MasterDiamondPackage>().FindById(typeHandle);
                    var lanbeto = new LANBETOLogBuilder ();
                    lanbeto.SetName ("POPUP_CLICK").
                        Append ("package_id", package.PackageCode).
                        Append ("item_id", specialShop.Id).
                        Append ("item_type", specialShop.GoodsType).
                        Append ("item_name", specialShop.Title).
                        Append ("popup_type", "SPEC_SHOP");
                    GarveTec.LANBETOLog.LogEvent (lanbeto);
                }
                else
                {
                    SceneManager.Instance.ShowForceMessageDialog(GameDefine.TIME_OUT_SHOP, string.Empty, (ps) => {
                        this.DialogCallBack(0);
                    });
                }
            }
        }
    }

    bool TimeAvailable (long start, long end) {
        var now = TimeHelper.CurrentTimeStamp();
        if (end <= 0) {
            return start < now;
        } else {
            return start < now && now < end;
        }
    }

    public void OnClickCancel() {
        if (isInProgress) {
            return;
        }
        if (this.UserSpecialShop != null) {
            var remainTimeStr = string.Empty;
            var miliSecond = TimeHelper.RemainFullMinutesRental(UserSpecialShop.GetEndDate);
            if (miliSecond == 0) {
                this.CancelInvoke("OnCheckEndTime");
                miliSecond = 1;
            }
            if (miliSecond > 60) {
                remainTimeStr = ((long)miliSecond / 60).ToString() + GameDefine.STAMP_HOUR;
            }
            else {
                remainTimeStr = miliSecond.ToString() + GameDefine.STAMP_MINUTES;
            }
            this.OnCheckEndTime();
            SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_CONFIRM_GACHA_SPECIAL_SHOP,
                CreateCallBacks(OkCancel),
                remainTimeStr,
                UserSpecialShop.MasterSpecialShop.Title);
        }
    }

    public void OkCancel(params object[] args) {
        this.DialogCallBack(0);
    }

    void launchInAppPurchase() {
        Logger.Log("Verify Done Gacha Special UserSpecialShop DiamonPackageId " + UserSpecialShop.DiamondPackage.Id);
        Logger.Log("Verify Done Gacha Special UserSpecialShop PackageCode" + UserSpecialShop.DiamondPackage.PackageCode.Trim());
        if (!isInProgress) {
            if (SF.Get<ShopService>().CheckIsPendingPackageType(DiamondPackageTypeEnum.SPECIAL_SHOP, UserSpecialShop.DiamondPackage.Id)) {
                SceneManager.Instance.ShowForceMessageDialog(GameDefine.BUY_DIAMOND_FORCE_TO_START_GAME);
                return;
            }
            SF.Get<UserPreferenceService>().SetString(GameDefine.SPECIAL_SHOP_PACKAGE_ID + UserSpecialShop.DiamondPackage.Id, UserSpecialShop.Id);
            isInProgress = true;
            SceneManager.Instance.ShowLoading(true);
            StartCoroutine(
                SF.Get<ShopService>().LaunchIAP(UserSpecialShop.DiamondPackage, gameObject.name, "InAppPurchaseSuccess", "InAppPurchaseFailed"));
        }
    }

    public void OnBuyGachaSpecialShopSuccess(string transactionId, string transactionReceipt) {
        SpecialShopService.BuySpecialShopResult result = SF.Get<SpecialShopService>().OnBuySpecialShopSuccess(UserSpecialShop.MasterSpecialShop, UserSpecialShop.DiamondPackage, transactionId, transactionReceipt, true);
        if (result.result == BusinessResult.SUCCESS) {

            SceneManager.Instance.HideDialog(ContextEnum.DIALOG_CONFIRM_GACHA_SPECIAL_SHOP, true);

            if (UserSpecialShop.MasterSpecialShop.GoodsType == GoodsTypeEnum.GACHA_NEWBIE || UserSpecialShop.MasterSpecialShop.GoodsType == GoodsTypeEnum.GACHA) {
                if (!UserSpecialShop.MasterSpecialShop.IsSkipAnimeGacha) {
                    SceneManager.Instance.SwitchState(ContextEnum.SCENE_ANIMATION_GACHA, result.lstUserMonster, result.lstUserSkillJewel, 0, string.Empty, AniGachaType.MONSTER, null, result.ListUserMaterialGacha());
                }
                else {
                    SceneManager.Instance.SwitchState(ContextEnum.SCENE_GACHA_RESULT, result.lstUserMonster, result.lstUserSkillJewel, 0, string.Empty, AniGachaType.MONSTER, null, result.ListUserMaterialGacha());
                }
            }
        }
    }

    void InAppPurchaseSuccess(object result) {
        Logger.Log("Unity receive receipt: " + result);
        if (this.UserSpecialShop != null && UserSpecialShop.DiamondPackage == null) {
            Logger.Log("InAppPurchaseSuccess _selectedPackage null");
            this.DialogCallBack(0);
            return;
        }
        AppData.UserDiamondReceipt receiptObj = SF.Get<ShopService>().SaveDiamondReceiptObj(result);
        if (isInProgress && receiptObj != null && UserSpecialShop != null && UserSpecialShop.DiamondPackage.Id == receiptObj.DiamonPackageId) {
            isInProgress = false;
            StartCoroutine(StartVerify(receiptObj, result.GetType() == typeof(AppData.UserDiamondReceipt)));
        }
        else if (isInProgress) {
            SceneManager.Instance.HideLoading();
            this._isBlockClick = false;
            isInProgress = false;
        }
    }

    IEnumerator StartVerify(AppData.UserDiamondReceipt userDiamonReceipt, bool isResume) {

        SceneManager.Instance.ShowLoading(true);
        bool waitVerify = true;
        yield return StartCoroutine(
            SF.Get<ShopService>().VerifyPurchase(userDiamonReceipt, (status) => {
                if (status == VerifyStatus.VerifyDone) {
                    System.Action action = () => {
                        Logger.Log("Verify Done");
                        if(UserSpecialShop != null && UserSpecialShop.DiamondPackage.Id == userDiamonReceipt.DiamonPackageId)
                        {
                            OnBuyGachaSpecialShopSuccess(userDiamonReceipt.Id, userDiamonReceipt.Receipt);
                            userDiamonReceipt.Status = AppData.UserDiamondReceiptStatus.UserDiamondReceiptStatusCompleted;
                            SF.Get<ShopService>().UpdateReceipt(userDiamonReceipt);
                        }
                        waitVerify = false;
                    };
                    if (isResume) {
                        SceneManager.Instance.ShowForceMessageDialog(GameDefine.RETRY_VERIFY_RESUME, string.Empty, (ps) => {
                            action();
                        }, null);
                    }
                    else {
                        action();
                    }

                }
                else if (status == VerifyStatus.VerifyFail) {
                    Logger.Log("Verify Fail");
                    waitVerify = false;
                    SceneManager.Instance.ShowForceMessageDialog(GameDefine.SHOP_BUY_FAIL);
                }
                else {
                    waitVerify = false;
                    SceneManager.Instance.ShowForceMessageDialog(GameDefine.VERIFY_PENDING);
                }
            })
        );
        Logger.Log("Retry Done");
        SceneManager.Instance.HideLoading();
        while (waitVerify) {
            yield return null;
        }
        this.DialogCallBack(0);
    }

    void InAppPurchaseFailed(string message) {
        SceneManager.Instance.HideLoading();
        this._isBlockClick = false;
        isInProgress = false;
        if (message == IAPBinding.IAPErrorPendingPurchase) {
            SceneManager.Instance.ShowForceMessageDialog(GameDefine.VERIFY_PENDING);
        }
        else {
            SceneManager.Instance.ShowForceMessageDialog(GameDefine.BUY_DIAMOND_CANCELED_TITLE, GameDefine.BUY_DIAMOND_CANCELED + message);
        }
    }

    public void LogGA (string json) {
        if (!string.IsNullOrEmpty(json)) {
            Logger.LogMe("on log GA gacha special shop: " + json);

            Dictionary<string, object> jsonObj = Json.Deserialize(json) as Dictionary<string, object>;
            string packageCode = JsonParser.GetString(jsonObj, "pck");
            string price = JsonParser.GetString(jsonObj, "pl");
            if (!string.IsNullOrEmpty(packageCode) && !string.IsNullOrEmpty(price)) {
                AppData.MasterDiamondPackage package = SF.Get<ShopService>().FindPackageByPackageCode(packageCode);
                if (package != null) {
                    GoogleAnalyticBuyDiamond.LogGoogleAnalytic(package, price, "Gacha Special Shop");
                }
            }
        }
    }

   #endregion
}
