/*
 * Manages the diamond packages on sale and the in-app purchase flow for them. Packages come from
 * the base CRUD store and are filtered by device, date window and type. Each purchase is tracked
 * as a UserDiamondReceipt keyed by its payload, whose Status moves between New, Fail, AddedCoin
 * and Completed. LaunchIAP checks local receipts, fetches a payload from the server and hands off
 * to IAPBinding. SaveDiamondReceiptObj turns a purchase result into a stored receipt, and
 * VerifyPurchase verifies it with the server, consumes it and credits diamonds. Both coroutines
 * wait on API callbacks by polling a flag once per frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using AppData;

public class ShopService : DomainService<MasterDiamondPackage>
{
    #region ---Constructors---
    /// <summary>
    /// Binds three stores: the base CRUD holds master packages, and the other two hold per-user
    /// receipts and the bought-package history used to hide one-time packages.
    /// </summary>
    public ShopService() : base()
    {
        CRUD = CRUDFactory.GetCRUDByModel<MasterDiamondPackage>();
        _diamondReceiptCrud = CRUDFactory.GetCRUDByModel<UserDiamondReceipt>();
        _diamondHistoryCrud = CRUDFactory.GetCRUDByModel<UserBoughtDiamondHistory>();
    }
    #endregion

    #region ---FIELDS---
    /// <summary>
    /// A record found under a package's OnceTimeCoinPackage id marks that one-time package as
    /// bought.
    /// </summary>
    private CRUD<UserBoughtDiamondHistory> _diamondHistoryCrud;
    /// <summary>
    /// Receipts keyed by purchase id (the payload). Their Status drives the pending checks, replay
    /// handling and verification.
    /// </summary>
    private CRUD<UserDiamondReceipt> _diamondReceiptCrud;
    #endregion

    /// <summary>
    /// Returns the first ANDROID package whose code equals packageCode exactly, with no trimming.
    /// Returns null for a null or empty code or when nothing matches. Packages with device type ALL
    /// are not matched here.
    /// </summary>
    public MasterDiamondPackage FindPackageByPackageCode(string packageCode)
    {
        if(string.IsNullOrEmpty(packageCode))
        {
            return null;
        }
        DeviceTypeEnum deviceType = DeviceTypeEnum.ANDROID;
        return CRUD.GetListAll().Where(o => o.DeviceType == deviceType && packageCode.Equals(o.PackageCode)).FirstOrDefault();
    }

    /// <summary>
    /// Returns true at the first non-empty code that matches a trimmed stored code of an ANDROID
    /// package whose type is neither NONE nor DIAMOND. For example, ["", "x"] where x is a DIAMOND
    /// package gives false. A null array throws.
    /// </summary>
    public bool CheckListPackageCode(string[] packageCodeList)
    {
        DeviceTypeEnum deviceType = DeviceTypeEnum.ANDROID;
        List<MasterDiamondPackage> packageByDevice = new List<MasterDiamondPackage>();
        List<MasterDiamondPackage> allPackage = CRUD.GetListAll();
        foreach (MasterDiamondPackage package in allPackage)
        {
            if (package.DeviceType == deviceType)
            {
                packageByDevice.Add(package);
            }
        }
        for (int i = 0; i < packageCodeList.Length; i++)
        {
            if (!string.IsNullOrEmpty(packageCodeList[i]))
            {
                for (int j = 0; j < packageByDevice.Count; j++)
                {
                    // Only the stored code is trimmed, so an incoming code with spaces never
                    // matches.
                    if (packageCodeList[i] == packageByDevice[j].PackageCode.Trim() && packageByDevice[j].DiamondPackageType != DiamondPackageTypeEnum.NONE && packageByDevice[j].DiamondPackageType != DiamondPackageTypeEnum.DIAMOND)
                    {
                        Logger.Log("CheckListPackageCode:  " + packageCodeList[i]);
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Scans the popups PopupShopService reports as available now and returns the first one whose
    /// package list contains this id, or null.
    /// </summary>
    public MasterOneTimeShop GetOneTimeByMasterPackage(string packageId)
    {
        List<MasterOneTimeShop> availableNow = SF.Get<PopupShopService>().GetAvailablePopup();
        foreach (MasterOneTimeShop popup in availableNow)
        {
            foreach (var package in popup.DiamondPackageList)
            {
                if (package.PackageId == packageId)
                {
                    return popup;
                }
            }
        }
        return null;
    }

    public List<MasterDiamondPackage> GetListDiamondPackage(bool includeOneTimePackage = false)
    {
        List<MasterDiamondPackage> packageGroup = null;
        if (includeOneTimePackage)
        {
            packageGroup = CRUD.GetListAll().ToList();
        }
        else
        {
            // When one-time packages are left out, so are packages of the pass, special shop,
            // campaign gacha and step-up gacha types.
            packageGroup = CRUD.GetListAll().Where(s => s.IsPackageOneTime == false
                && s.DiamondPackageType != DiamondPackageTypeEnum.PASS_BONUS
                && s.DiamondPackageType != DiamondPackageTypeEnum.SPECIAL_SHOP
                && s.DiamondPackageType != DiamondPackageTypeEnum.GACHA_CAMPAIGN_MONSTER
                && s.DiamondPackageType != DiamondPackageTypeEnum.GACHA_CAMPAIGN_SKILL
                //step up package 
                && s.DiamondPackageType != DiamondPackageTypeEnum.GACHA_STEPUP).ToList();
        }

        DeviceTypeEnum deviceType = DeviceTypeEnum.ANDROID;

        // Keeps packages inside their date window that are for ANDROID or ALL devices. They are
        // ordered by ascending Priority, then by numeric Id descending, and int.Parse throws on a
        // non-integer Id. For example, priorities 1, 1, 2 with ids 5, 9, 3 give the order 9, 5, 3.
        List<MasterDiamondPackage> result = packageGroup.Where(p => FilterDate( p.StartDate, p.EndDate)
            && (p.DeviceType == deviceType || p.DeviceType == DeviceTypeEnum.ALL)).OrderBy(p => p.Priority).ThenByDescending(p => int.Parse(p.Id)).ToList();
        // only get 1 once time package per coin package
        var oneTimePackageList = result.Where(package => package.OnceTimeCoinPackage != string.Empty).ToList();
        // Leaves only one package of each pair. Take A with OnceTimeCoinPackage B: if B is in the
        // bought history, B is removed and A stays; if not, A is removed so B is offered instead.
        // Any OnceTimeCoinPackage other than the empty string, null included, counts as a pair.
        foreach(var oneTimePackage in oneTimePackageList)
        {
            var isPurchased = _diamondHistoryCrud.FindById(oneTimePackage.OnceTimeCoinPackage) != null;
            if (isPurchased)
            {
                var oncePackage = CRUD.FindById(oneTimePackage.OnceTimeCoinPackage);
                if (oncePackage != null)
                {
                    result.Remove(oncePackage);
                }
            }
            else
            {
                result.Remove(oneTimePackage);
            }
        }

        return result;
    }

    /// <summary>
    /// A zero or negative start or end means no window, so the package always passes; otherwise
    /// TimeHelper.InDate decides.
    /// </summary>
    private bool FilterDate(long startDate = 0, long endDate = 0)
    {
        if (startDate <= 0 || endDate <= 0)
            return true;
        return TimeHelper.InDate(startDate, endDate);
    }

    /// <summary>
    /// Same rule as FilterDate: true when the package lacks a full date range or the current time
    /// is within it.
    /// </summary>
    public Boolean CheckExpiredPackage(MasterDiamondPackage package)
    {
        if (package.StartDate <= 0 || package.EndDate <= 0)
            return true;
        return TimeHelper.InDate(package.StartDate, package.EndDate);
    }

    #region public method
    private int ComparePriority(MasterDiamondPackage a, MasterDiamondPackage b)
    {
        return a.Priority.CompareTo(b.Priority);
    }

    /// <summary>
    /// Thin wrappers over the receipt store, which is keyed by purchase id.
    /// </summary>
    public void InsertUserDiamondReceipt(UserDiamondReceipt receipt)
    {
        _diamondReceiptCrud.Insert(receipt);
    }

    public void DeleteUserDiamonReceipt(string id)
    {
        _diamondReceiptCrud.Delete(id);
    }

    public UserDiamondReceipt GetUserDiamondReceipt(string id)
    {
        return _diamondReceiptCrud.FindById(id);
    }

    public List<UserDiamondReceipt> GetAllUserDiamondReceipt()
    {
        return _diamondReceiptCrud.GetListAll();
    }

    public void UpdateReceipt(UserDiamondReceipt userDiamondReceipt)
    {
        _diamondReceiptCrud.Update(userDiamondReceipt);
    }
    /// <summary>
    /// Returns the verification time VerifyPurchase copies from the server response onto the
    /// receipt. Returns 0 when no receipt has this purchase id.
    /// </summary>
    public long ServerVerifyTime(string idOfPurchase)
    {
        UserDiamondReceipt receipt = _diamondReceiptCrud.FindById(idOfPurchase);
        if (receipt != null)
        {
            return receipt.ServerVerifyTime;
        }
        return 0;
    }

    /// <summary>
    /// When the setting is off, always returns false. When it is on, the method returns true if an
    /// unfinished receipt (IsDone false) for another package has a master package of the same type.
    /// It also returns true if the receipt for avoidPackageId itself is in AddedCoin state.
    /// </summary>
    public bool CheckIsPendingPackageType(DiamondPackageTypeEnum type, string avoidPackageId)
    {
        bool isPendingPackage = false;
        if (!GameSetting.CheckPendingPackageBeforeBuy)
        {
            return isPendingPackage;
        }
        var receipts = GetAllUserDiamondReceipt();
        foreach (var receipt in receipts)
        {
            if (receipt.IsDone())
                continue;
            if (receipt.DiamonPackageId != avoidPackageId)
            {
                // Resolves the receipt's package id to its master package to compare types; a
                // receipt whose package is no longer in the master data is ignored.
                var masterPackage = FindById(receipt.DiamonPackageId);
                if (masterPackage != null && masterPackage.DiamondPackageType == type)
                {
                    isPendingPackage = true;
                    break;
                }
            }
            else
            {
                if (receipt.Status == UserDiamondReceiptStatus.UserDiamondReceiptStatusAddedCoin)
                {
                    isPendingPackage = true;
                    break;
                }

            }
        }
        return isPendingPackage;
    }
    #endregion
    #region Iap

    /// <summary>
    /// Coroutine that reports only through SendMessage to the GameObject with this name.
    /// errorMethod receives an IAPBinding error code, and successMethod receives an existing
    /// pending receipt. Otherwise the purchase is passed to IAPBinding with the same object and
    /// method names.
    /// </summary>
    public IEnumerator LaunchIAP(MasterDiamondPackage diamondPackage, string gameObject, string successMethod,
            string errorMethod)
    {
        // Yields one frame first, so no check runs in the frame the coroutine is started.
        yield return null;
        if (!IAPBinding.CanMakePurchase())
        {
            SendMessage(gameObject, errorMethod, IAPBinding.IAPErrorNotSupport);
            yield break;
        }

        bool waite;
        var userDiamondReceipts = GetAllUserDiamondReceipt();
        Logger.Log("CheckPedingTransactions " + userDiamondReceipts.Count);

        UserDiamondReceipt currentPendingReceipt = null;
        var skipBecauseReceiptPending = false;
        // Scans unfinished receipts. A receipt for this exact package wins at once, so the pending
        // purchase is resumed instead of bought again. Otherwise, a non-DIAMOND purchase is
        // blocked when any unfinished receipt belongs to a package of the same type; plain DIAMOND
        // packages are never blocked.
        foreach (var userDiamondReceipt in userDiamondReceipts)
        {
            if (userDiamondReceipt.IsFinished())
                continue;
            if (diamondPackage.Id == userDiamondReceipt.DiamonPackageId)
            {
                //Buy exactly as current pending package, proceed to consume
                currentPendingReceipt = userDiamondReceipt;
                break;
            }

            if (diamondPackage.DiamondPackageType != DiamondPackageTypeEnum.DIAMOND)
            {
                var otherPendingPackage = FindById(userDiamondReceipt.DiamonPackageId);
                if (otherPendingPackage != null)
                {
                    if (otherPendingPackage.DiamondPackageType == diamondPackage.DiamondPackageType)
                        skipBecauseReceiptPending = true;
                }
            }
        }

        // Sends the receipt object itself, which SaveDiamondReceiptObj returns unchanged.
        if (currentPendingReceipt != null)
        {
            //try to consume
            SendMessage(gameObject, successMethod, currentPendingReceipt);
            yield break;
        }
        if (skipBecauseReceiptPending)
        {
            SendMessage(gameObject, errorMethod, IAPBinding.IAPErrorPendingPurchase);
            yield break;
        }
        // The payload request is asynchronous, and either callback clears waite. An API error
        // leaves payload null, which ends in IAPErrorNotSupport below.
        waite = true;
        string payload = null;
        APIGetPayLoad api = new APIGetPayLoad(diamondPackage.PackageCode.Trim());
        api.OnComplete = (pl) =>
        {
            payload = pl;
            waite = false;
        };
        api.OnErrorGUI = (apiRef, s) => waite = false;
        api.Request();
        while (waite)
        {
            yield return null;
        }
        bool result = false;
        // The trimmed package code goes to the store with the server payload. A missing payload
        // and a false return both report IAPErrorNotSupport.
        if (!string.IsNullOrEmpty(payload))
        {
            result = IAPBinding.PurchaseProduct(diamondPackage.PackageCode.Trim(), payload, gameObject, successMethod,
                errorMethod);
        }
        if (!result)
        {
            SendMessage(gameObject, errorMethod, IAPBinding.IAPErrorNotSupport);
        }
    }

    /// <summary>
    /// Finds the target GameObject by name on each call. If none exists, the message is dropped and
    /// logged as an exception.
    /// </summary>
    private void SendMessage(string gameObjectName, string method, object message = null)
    {
        var message1 = GameObject.Find(gameObjectName);
        if (message1 != null)
        {
            message1.SendMessage(method, message);
        }
        else
        {
            GoogleAnalyticHelper.Instance.LogExceptionMainThread("IAP " + gameObjectName + " not found");
        }
    }

    /// <summary>
    /// Turns a purchase result into a stored receipt, and an existing UserDiamondReceipt is
    /// returned as is. Otherwise the result is a string of four underscore-separated fields: base64
    /// original JSON, payload, package code and store receipt. Fewer fields, bad base64 or a null
    /// result throw. The payload becomes the receipt id. Returns null when the package code is
    /// unknown, the receipt cannot be read back, or the id already has a New, Completed or
    /// AddedCoin receipt.
    /// </summary>
    public UserDiamondReceipt SaveDiamondReceiptObj(object result)
    {
        if (result.GetType() == typeof(UserDiamondReceipt))
        {
            return result as UserDiamondReceipt;
        }

        var resultString = result as string;
        var valueSplit = resultString.Split('_');
        Logger.Log("IAP receipt " + resultString);
        string pr = valueSplit[0]; // originaljson_payload_payloadtype_receipt
        var dataDecode = Convert.FromBase64String(pr);
        var json = System.Text.Encoding.UTF8.GetString(dataDecode);
        var pl = valueSplit[1];
        var payloadType = valueSplit[2];
        var receiptProduction = valueSplit[3];
        Logger.Log("Unity receive payload shopservice: " + pl + "-> " + payloadType);

        string idOfPurchase = pl;
        MasterDiamondPackage diamondPackage = null;
        // One-time packages are included, but the list is still limited by date window, device and
        // the one-time pairing rule, so a code outside it is reported as not found.
        var packages = GetListDiamondPackage(true);

        foreach (var item in packages)
        {
            if (item.PackageCode.Trim() == payloadType)
            {
                diamondPackage = item;
                break;
            }
        }
        Logger.Log("DiamondPackage : " + diamondPackage);
        if (diamondPackage == null)
        {
            GoogleAnalyticHelper.Instance.LogExceptionMainThread("IAP " + payloadType + " not found!");
            return null;
        }

        UserDiamondReceipt userDiamondReceiptResult = null;
        // The lookup and the write run under a lock on this service. This way two results for the
        // same purchase id on this instance cannot both create a receipt.
        lock (this)
        {
            var oldUserDiamondReceipt = _diamondReceiptCrud.FindById(idOfPurchase);
            if (oldUserDiamondReceipt == null)
            {
                //not exist receipt
                userDiamondReceiptResult = new UserDiamondReceipt
                {
                    Id = idOfPurchase,
                    DiamonPackageId = diamondPackage.Id,
                    Status = UserDiamondReceiptStatus.UserDiamondReceiptStatusNew,
                    Receipt = receiptProduction,
                    Payload = pl,
                    OriginalJson = json
                };
                InsertUserDiamondReceipt(userDiamondReceiptResult);
                Logger.Log("SaveDiamondReceiptObj Create New");

            }
            else
            {
                switch (oldUserDiamondReceipt.Status)
                {
                    case UserDiamondReceiptStatus.UserDiamondReceiptStatusNew:
                        {
                            Logger.Log("SaveDiamondReceiptObj UserDiamondReceiptStatusNew");
                            break;
                        }
                    // A failed receipt is reset to New with the fresh store data and package id,
                    // so it can be verified again.
                    case UserDiamondReceiptStatus.UserDiamondReceiptStatusFail:
                        {
                            oldUserDiamondReceipt.Status = UserDiamondReceiptStatus.UserDiamondReceiptStatusNew;
                            oldUserDiamondReceipt.Receipt = receiptProduction;
                            oldUserDiamondReceipt.Payload = pl;
                            oldUserDiamondReceipt.OriginalJson = json;
                            oldUserDiamondReceipt.DiamonPackageId = diamondPackage.Id;

                            _diamondReceiptCrud.Update(oldUserDiamondReceipt);
                            userDiamondReceiptResult = oldUserDiamondReceipt;
                            Logger.Log("SaveDiamondReceiptObj UserDiamondReceiptStatusFail");
                            break;
                        }
                    // Purchases already credited or completed are not credited again; they are
                    // only logged, and the method returns null for them.
                    case UserDiamondReceiptStatus.UserDiamondReceiptStatusCompleted:
                    case UserDiamondReceiptStatus.UserDiamondReceiptStatusAddedCoin:
                        {
                            Logger.Log("SaveDiamondReceiptObj UserDiamondReceiptStatusCompleted");
                            GoogleAnalyticHelper.Instance.LogExceptionMainThread("IAP cheat replay " + idOfPurchase);
                        }
                        break;
                }
            }
        }
        // Reads the receipt back to confirm it was stored. For receipts already credited or
        // completed, it starts the scene's consume coroutine and ignores its outcome.
        var exits = _diamondReceiptCrud.FindById(idOfPurchase);
        if (exits == null)
        {
            GoogleAnalyticHelper.Instance.LogExceptionMainThread("IAP can not save to DB " + idOfPurchase);
            userDiamondReceiptResult = null;
        }
        else if (exits.Status == UserDiamondReceiptStatus.UserDiamondReceiptStatusCompleted || exits.Status == UserDiamondReceiptStatus.UserDiamondReceiptStatusAddedCoin)
        {
            Logger.Log("IAP ADR cheat replay " + exits.IdOfPurchase);
            //not add coin so far but need to consume if needed!
            Loom.Current.StartCoroutine(SceneManager.Instance.ConsumePurchase(exits, (success, message) => { }));
        }
        if (userDiamondReceiptResult != null)
        {
            Logger.Log("userDiamondReceiptResult.status " + userDiamondReceiptResult.Status);
        }
        return userDiamondReceiptResult;
    }


    /// <summary>
    /// Coroutine that sends the receipt's original JSON, the store receipt and the user's
    /// DiamondBought count to the server. complete gets VerifyDone only when verification,
    /// consumption and crediting all succeed. It gets VerifyFail for a null or rejected receipt,
    /// and VerifyPending otherwise, which leaves the receipt retryable.
    /// </summary>
    public IEnumerator VerifyPurchase(UserDiamondReceipt receiptObj, Action<VerifyStatus> complete)
    {
        if (receiptObj == null)
        {
            yield return null;
            Logger.Log("VerifyPurchase null receipt");
            complete(VerifyStatus.VerifyFail);
            yield break;
        }
        var userinfo = SF.Get<UserInfoService>().FindOne();
        // These defaults stand when the server omits total_diamond or verify_success_time.
        long totalDiamond = -1;
        long verifySuccessTime = 0;
        VerifyStatus status = VerifyStatus.VerifyPending;
        bool wait = true;
        APIVerifyReceipt apiReceipt = new APIVerifyReceipt();
        bool needConsume = false;
        apiReceipt.Body = ParameterHelper.VerifyReceiptParams(receiptObj.OriginalJson, receiptObj.Receipt, userinfo.DiamondBought);

        apiReceipt.OnComplete = (data) =>
        {
            totalDiamond = JsonParser.GetLong(data, "total_diamond", -1);
            verifySuccessTime = JsonParser.GetLong(data, "verify_success_time", 0);
            receiptObj.ServerVerifyTime = verifySuccessTime;
            Logger.Log("totalDiamond " + totalDiamond);
            status = VerifyStatus.VerifyDone;
            wait = false;
        };

        apiReceipt.OnErrorGUI = (apiRef, s) =>
        {
            var code = apiRef.StatusCode;
            // Payload-not-found and verify-fail are final: the receipt is saved as Fail.
            // Payload-not-found also triggers consumption. Any other error keeps the status
            // pending and leaves the stored receipt unchanged.
            if (code == GameDefine.BUY_COIN_PAYLOAD_NOT_FOUND || code == GameDefine.BUY_COIN_VERIFY_FAIL)
            {
                if (code == GameDefine.BUY_COIN_PAYLOAD_NOT_FOUND)
                {
                    needConsume = true;
                }
                receiptObj.Status = UserDiamondReceiptStatus.UserDiamondReceiptStatusFail;
                _diamondReceiptCrud.Update(receiptObj);
                status = VerifyStatus.VerifyFail;
            }
            else
            {
                status = VerifyStatus.VerifyPending;
                GoogleAnalyticHelper.getInstance().LogExceptionMainThread("Verify Purchase " + receiptObj.IdOfPurchase +
                                                                          " error : " + apiRef.StatusCode);
            }
            wait = false;
        };

        apiReceipt.Request();
        while (wait)
        {
            yield return null;
        }

        if (status == VerifyStatus.VerifyDone || needConsume)
        {
            // Waits for the consume coroutine. A consume failure turns a verified result back to
            // pending, which skips crediting below.
            yield return SceneManager.Instance.ConsumePurchase(receiptObj, (success, message) =>
            {
                Logger.Log("IAP Consume done with " + success + " - " +  message);
                if ((!success) && (status == VerifyStatus.VerifyDone))
                {
                    status = VerifyStatus.VerifyPending;
                }
            });
        }
        if (status == VerifyStatus.VerifyDone)
        {
            // BuyDiamondBL receives the server's total_diamond and verification time. On success
            // the receipt moves to AddedCoin, which makes SaveDiamondReceiptObj refuse to credit
            // it again, and the sale is reported to analytics.
            MasterDiamondPackage diamondPackage = FindById(receiptObj.DiamonPackageId);
            //Add coin to userinfo
            BuyDiamondBL bl = new BuyDiamondBL(userinfo, diamondPackage, totalDiamond);
            BuyDiamondBL.BuyDiamondResult finalResult = bl.Submit(receiptObj.IdOfPurchase, receiptObj.Receipt, verifySuccessTime) as BuyDiamondBL.BuyDiamondResult;
            if (finalResult.result == BusinessResult.SUCCESS)
            {
                receiptObj.Status = UserDiamondReceiptStatus.UserDiamondReceiptStatusAddedCoin;
                _diamondReceiptCrud.Update(receiptObj);
                GoogleAnalyticBuyDiamond.LogGoogleAnalytic(diamondPackage, receiptObj.IdOfPurchase, "DIAMOND");
                AppsFlyerTracking.DidBuyCoin(diamondPackage.PackageCode.Trim(), diamondPackage.Price);
                status = VerifyStatus.VerifyDone;
            }
            else
            {
                GoogleAnalyticHelper.Instance.LogExceptionMainThread("IAP add coin error " + receiptObj.IdOfPurchase);
                status = VerifyStatus.VerifyPending;
            }
        }
        if (complete != null)
        {
            complete.Invoke(status);
        }
    }

    /// <summary>
    /// Marks the receipt with this purchase id Completed. Unknown ids are ignored.
    /// </summary>
    public void ConsumePurchase(string purchaseId)
    {
        var userReceipt = _diamondReceiptCrud.FindById(purchaseId);
        if (userReceipt != null)
        {
            userReceipt.Status = UserDiamondReceiptStatus.UserDiamondReceiptStatusCompleted;
            _diamondReceiptCrud.Update(userReceipt);
        }
    }

    /// <summary>
    /// Marks every stored receipt Completed whatever its current state, New and Fail included.
    /// </summary>
    public void ConsumeAllPurchase()
    {
        var all = _diamondReceiptCrud.GetListAll();
        foreach (var receipt in all)
        {
            receipt.Status = UserDiamondReceiptStatus.UserDiamondReceiptStatusCompleted;
            _diamondReceiptCrud.Update(receipt);
        }
    }

    #endregion
}
