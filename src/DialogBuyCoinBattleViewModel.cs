/*
 * Lists diamond packages and buys one through in-app purchase, then verifies the receipt.
 * LaunchIAP is given this object's name and the method names InAppPurchaseSuccess and
 * InAppPurchaseFailed, so those methods must keep their names. isInProgress blocks a second
 * purchase until the first one resolves. On hide, the Action passed as the first argument runs and
 * guild chat is restored.
 */
using System.Collections;
using System.Collections.Generic;
using Foundation.Databinding.Model;
using Foundation.Databinding;
using UnityEngine;
using System;
using System.Diagnostics;
using UnityEngine.UI;

[BasicView]
public class DialogBuyCoinBattleViewModel : DialogTimeScaleContext
{
    /// <summary>
    /// Set when a purchase starts, and cleared on a matching receipt or on failure; used to match
    /// the returned receipt.
    /// </summary>
    private AppData.MasterDiamondPackage _selectedPackage;
    private ShopService shopService = SF.Get<ShopService>();

    public ObservableCollection<AppData.MasterDiamondPackage> DiamondPackages = new ObservableCollection<AppData.MasterDiamondPackage>();
    private bool isInProgress = false;
    /// <summary>
    /// The first argument of PassParams must be an Action, or the cast throws.
    /// </summary>
    private Action _handlerCallback;
    private bool isReadyShow = false;
    public Scrollbar scrollBar;

    /// <summary>
    /// Captured in AfterShow and read in AfterHide to reopen guild chat.
    /// </summary>
    private bool isShowChatGuild;
    public GameObject Container;

    public DialogBuyCoinBattleViewModel()
    {
    }

    public override bool IsReadyShow
    {
        get { return isReadyShow; }
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        if (args != null && args.Length > 0)
        {
            _handlerCallback = (Action)args[0];
        }
    }
    public override void BeforeLoad()
    {
        base.BeforeLoad();
        isInProgress = false;
    }

	public void OnCloseShop(){
		DialogCallBack (0);
	}

    public override void BeforeShow()
    {
        base.BeforeShow();
        // The dialog is held hidden until RefreshData has loaded the packages. If the list is
        // already filled, RefreshData is skipped and the dialog is ready at once.
        isReadyShow = DiamondPackages.Count > 0;
        // The dialog is held until RefreshData marks it ready; with a filled list it is ready at
        // once.
        if (DiamondPackages.Count == 0)
        {
            RefreshData();
        }
        scrollBar.value = 1f;
    }

    public void OnDiamonPackageClick(AppData.MasterDiamondPackage package)
    {
        if (!isInProgress)
        {
            OnDiamondPackageConfirm(package);
        }
    }
    public void OnDiamondPackageCancel(params object[] args)
    {
        SceneManager.Instance.ShowForceMessageDialog(GameDefine.BUY_DIAMOND_CANCELED_TITLE, GameDefine.BUY_DIAMOND_CANCELED);
    }

    public void OnDiamondPackageConfirm(params object[] args)
    {
        // Uses an exact type match, so only a MasterDiamondPackage itself is accepted.
        if (args != null && args.Length > 0 && args[0].GetType() == typeof(AppData.MasterDiamondPackage))
        {
            _selectedPackage = (AppData.MasterDiamondPackage)args[0];
            isInProgress = true;
            SceneManager.Instance.ShowLoading(true, true);
            StartCoroutine(shopService.LaunchIAP(_selectedPackage, gameObject.name, "InAppPurchaseSuccess", "InAppPurchaseFailed"));
        }
    }

    /// <summary>
    /// Verification starts only when the receipt's package matches the selection. isResume is true
    /// when the result is already a UserDiamondReceipt. On a mismatch, loading is hidden and
    /// purchases unlock; with no selection, nothing happens.
    /// </summary>
    void InAppPurchaseSuccess(object result)
    {
        var userReceipt = shopService.SaveDiamondReceiptObj(result);
        if (_selectedPackage != null && userReceipt != null && _selectedPackage.Id == userReceipt.DiamonPackageId)
        {
            _selectedPackage = null;
            this.StartCoroutine(StartVerify(userReceipt, result.GetType() == typeof(AppData.UserDiamondReceipt)));
        }
        else if (_selectedPackage != null)
        {
            SceneManager.Instance.HideLoading();
            isInProgress = false;
        }
    }

    /// <summary>
    /// Purchases unlock at once, and loading shows until verification ends. On success the shop
    /// closes and diamond-type receipts are marked completed. For a resumed receipt, that step
    /// waits for the player to confirm a message.
    /// </summary>
    IEnumerator StartVerify(AppData.UserDiamondReceipt userDiamonReceipt, bool isResume)
    {
        isInProgress = false;
        SceneManager.Instance.ShowLoading(true, true);
        yield return StartCoroutine(shopService.VerifyPurchase(userDiamonReceipt, status =>
        {
            if (status == VerifyStatus.VerifyDone)
            {
                BaseContext.Callback successCallback = (ps) =>
                {
                    OnCloseShop();
                    AppData.MasterDiamondPackage temp = SF.Get<ShopService>().FindById(userDiamonReceipt.DiamonPackageId);
                    if (userDiamonReceipt != null && temp.DiamondPackageType == DiamondPackageTypeEnum.DIAMOND)
                    {
                        userDiamonReceipt.Status = AppData.UserDiamondReceiptStatus.UserDiamondReceiptStatusCompleted;
                        SF.Get<ShopService>().UpdateReceipt(userDiamonReceipt);
                    }
                };
                if (isResume)
                {
                    SceneManager.Instance.ShowForceMessageDialog(GameDefine.RETRY_VERIFY_RESUME, string.Empty, successCallback);
                }
                else { successCallback(new object[0]); }
            }
            else if (status == VerifyStatus.VerifyFail)
            {
                SceneManager.Instance.ShowForceMessageDialog(GameDefine.SHOP_BUY_FAIL, string.Empty);
            }
            else
            {
                SceneManager.Instance.ShowForceMessageDialog(GameDefine.VERIFY_PENDING, string.Empty);
            }
        }));
        SceneManager.Instance.HideLoading();
    }

    void InAppPurchaseFailed(string message)
    {
        SceneManager.Instance.HideLoading();
        isInProgress = false;
        // A pending-purchase error gets its own message; any other failure shows the canceled text
        // followed by the raw message.
        if (message == IAPBinding.IAPErrorPendingPurchase)
        {
            SceneManager.Instance.ShowForceMessageDialog(GameDefine.BUY_DIAMOND_FORCE_TO_START_GAME, string.Empty);
        }
        else
        {
            SceneManager.Instance.ShowForceMessageDialog(GameDefine.BUY_DIAMOND_CANCELED_TITLE, GameDefine.BUY_DIAMOND_CANCELED + message);
        }
        _selectedPackage = null;
    }

    /// <summary>
    /// Calls to this method are compiled out except in Android builds. It needs both "pck" and "pl"
    /// in the JSON before it logs.
    /// </summary>
    [Conditional("UNITY_ANDROID")]
    private void LogGA(string json)
    {
        if (!string.IsNullOrEmpty(json))
        {
            Logger.LogMe("on log GA Battle: " + json);
            Dictionary<string, object> dic = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
            string pck = dic.GetString("pck");
            string pl = dic.GetString("pl");
            if (!string.IsNullOrEmpty(pck) && !string.IsNullOrEmpty(pl))
            {
                var package = shopService.FindPackageByPackageCode(pck);
                if (package != null)
                {
                    GoogleAnalyticBuyDiamond.LogGoogleAnalytic(package, pl, "Battle View Model");
                }
            }
        }
    }

    /// <summary>
    /// The list is only replaced when the count differs, so a list of the same size with changed
    /// content is kept. The container is reset after 0.1 s of real time, so this also runs while
    /// time scale is 0.
    /// </summary>
    private void RefreshData()
    {
        UIIndicator.Show();
        scrollBar.value = 1f;

        var list = shopService.GetListDiamondPackage(false);
        if (list.Count != DiamondPackages.Count)
        {
            DiamondPackages.Clear();
            DiamondPackages.AddRange(list);
        }

        LeanTween.delayedCall(gameObject, 0.1f, () =>
        {
            Container.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        }).setIgnoreTimeScale(true);
        
        UIIndicator.Hide();
        isReadyShow = true;
    }

    public override void AfterShow()
    {
        base.AfterShow();
        if (SF.Get<GuildService>().IsInGuild())
        {
            SceneManager.Instance.NotifyCustomEvent(CustomEventType.HIDE_MAINTAINCE);
            isShowChatGuild = SceneManager.Instance.MyPageRealScene != null &&
                SceneManager.Instance.MyPageRealScene.FlyController != null &&
                SceneManager.Instance.MyPageRealScene.FlyController.IsActiveChat;
        }        
    }
    public override void AfterHide()
    {
        base.AfterHide();

        // The handler runs first; then guild chat is reopened if it was open when shown, otherwise
        // the fly controller rechecks chat.
        if (_handlerCallback != null)
        {
            _handlerCallback();
        }
        if (isShowChatGuild)
        {
            SceneManager.Instance.MyPageRealScene.FlyController.OnFlyClicK();
        }
        else if (SceneManager.Instance.MyPageRealScene != null &&
            SceneManager.Instance.MyPageRealScene.FlyController != null)
        {
            SceneManager.Instance.MyPageRealScene.FlyController.CheckShowChatGuild(SF.Get<GuildService>().IsInGuild(), true);
        }
    }
}
