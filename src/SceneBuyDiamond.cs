/*
 * Diamond shop scene: it lists packages, runs the in-app purchase and verifies the receipt. A
 * click checks that the package has not expired, then OnDiamondPackageConfirm starts
 * ShopService.LaunchIAP, passing this object's name and the names of the success and failure
 * handlers. InAppPurchaseSuccess saves the receipt and starts StartVerify. Both that path and
 * InAppPurchaseFailed end by clearing the progress flags. isInProgress blocks new clicks until a
 * flow ends. A callback passed to PassParams marks battle use: the canvas sorts on top, and the
 * callback runs after hiding.
 */
using Foundation.Databinding.View;
using System;
using System.Collections;
using System.Collections.Generic;
using AppData;
using Foundation.Databinding.Components;
using Foundation.Databinding.Model;
using MiniJSON;
using UnityEngine.UI;
using UnityEngine;

[BasicView]
public class SceneBuyDiamond : SceneContext
{
    public Scrollbar scrollBar;
    public GameObject blackBgGo;
    public Canvas ShopCanvas;
    public ListPoolBinder diamondList;
    private MasterDiamondPackage _selectedPackage;
    public AttachPrefab curBtn;
    public ObservableCollection<MasterDiamondPackage> DiamondPackages = new ObservableCollection<MasterDiamondPackage>();

    /// <summary>
    /// True only when PassParams received a callback. It drives the dark background, the canvas
    /// sorting, and hiding the scene after a verified purchase.
    /// </summary>
    private bool isInBattle;
    /// <summary>
    /// Guards OnDiamonPackageClick so a second purchase cannot start while one is running.
    /// </summary>
    private bool isInProgress;
    /// <summary>
    /// Static, so the running-purchase state is shared by every instance and readable without a
    /// scene reference.
    /// </summary>
    public static bool isBuycoinInprogress;
    private Action _handlerCallback;
    [SerializeField]
    private bool _isShowBlock;

    /// <summary>
    /// IsReadyShow returns this field. It is false from BeforeShow until RefreshData has filled the
    /// list.
    /// </summary>
    private bool isReadyShow;

    private ShopService shopService = SF.Get<ShopService>();

    public bool IsShowBlock
    {
        get { return _isShowBlock; }
        set
        {
            _isShowBlock = value;
            NotifyProperty("IsShowBlock", value);
        }
    }

    public override bool IsReadyShow
    {
        get
        {
            return isReadyShow;
        }
    }

    /// <summary>
    /// The first argument must be an Action, or the cast throws. It is kept for AfterHide, and its
    /// presence switches on battle mode.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);

        if (args != null && args.Length > 0)
        {
            FixSortingOrder(18);
            isShowTopHeader(true, true, title, ContextEnum.NONE);
            _handlerCallback = (Action)args[0];
        } else
        {
            FixSortingOrder(0);
        }
    }

    public override void BeforeLoad()
    {
        base.BeforeLoad();
        isInProgress = false;
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
        isReadyShow = false;
        IsShowBlock = false;

        // Packages are fetched only when the collection is empty.
        if (DiamondPackages.Count == 0)
        {
            StartCoroutine(RefreshData());
        }

        scrollBar.value = 1;

        isInBattle = _handlerCallback != null;
        blackBgGo.SetActive(isInBattle);
        ShopCanvas.overrideSorting = isInBattle;

        // Order 25 lifts the shop over the rest of the UI in battle. Outside battle it goes back
        // to 0.
        if (isInBattle)
        {
            ShopCanvas.sortingOrder = 25;
        } else
        {
            ShopCanvas.sortingOrder = 0;
        }
    }

    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.SHOP;
        }
    }

    public void OnDiamonPackageClick(MasterDiamondPackage package)
    {
        if (!isInProgress)
        {
            //check expired
            if (shopService.CheckExpiredPackage(package))
            {
                // HideBlock shows the blocker for 0.5 seconds while the purchase starts.
                StartCoroutine(HideBlock());
                OnDiamondPackageConfirm(package);
            }
            else
            {
                // An expired package shows a dialog whose callback reloads the page to drop stale
                // packages.
                SceneManager.Instance.ShowMessageDialog(GameDefine.BUY_PACKAGE_EXPIRED, string.Empty, OnRefreshPage);
            }
        }
           
    }

    public void OnRefreshPage(params object[] args)
    {
        Reload();
    }

    private IEnumerator HideBlock()
    {
        IsShowBlock = true;
        yield return new WaitForSeconds(0.5f);
        IsShowBlock = false;
    }

    /// <summary>
    /// Moves the curBtn effect onto the clicked button's screen position.
    /// </summary>
    public void AddEffect(GameObject btn)
    {
        curBtn.GetComponent<RectTransform>().position = btn.GetComponent<RectTransform>().position;
    }

    public void OnDiamondPackageCancel(params object[] args)
    {
        SceneManager.Instance.ShowMessageDialog(GameDefine.BUY_DIAMOND_CANCELED_TITLE, GameDefine.BUY_DIAMOND_CANCELED);
    }

    /// <summary>
    /// The first argument must be exactly MasterDiamondPackage, because subclasses fail the type
    /// comparison. Any other input is ignored without a message.
    /// </summary>
    public void OnDiamondPackageConfirm(params object[] args)
    {
        if (args != null && args.Length > 0 && args[0].GetType() == typeof(MasterDiamondPackage))
        {
            _selectedPackage = (MasterDiamondPackage)args[0];
            isInProgress = true;
            SceneManager.Instance.ShowLoading(true, true);
            isBuycoinInprogress = true;
            // The IAP coroutine gets this object's name and the handler names as strings, so
            // renaming either handler changes what it receives.
            StartCoroutine(shopService.LaunchIAP(_selectedPackage, gameObject.name, "InAppPurchaseSuccess", "InAppPurchaseFailed"));
        }

    }

    /// <summary>
    /// The receipt is saved before any other check, so it is kept even when no package is selected.
    /// </summary>
    private void InAppPurchaseSuccess(object result)
    {
        Logger.Log("Unity receive receipt: " + result);
        UserDiamondReceipt userDiamonReceipt = shopService.SaveDiamondReceiptObj(result);
      
        if (_selectedPackage == null)
        {            
            Logger.Log("InAppPurchaseSuccess _selectedPackage null");
            return;
        }

        // Verification runs only when the receipt belongs to the selected package. The selection
        // is cleared so a repeated success message is logged and dropped at the null check above.
        // A mismatch only clears loading and the progress flags.
        if (userDiamonReceipt != null && _selectedPackage.Id == userDiamonReceipt.DiamonPackageId)
        {
            // A result that is already a UserDiamondReceipt is treated as a resumed purchase,
            // which adds a confirmation dialog before continuing.
            StartCoroutine(StartVerify(userDiamonReceipt, result.GetType() == typeof(UserDiamondReceipt)));
            _selectedPackage = null;
        }
        else
        {
            SceneManager.Instance.HideLoading();
            isBuycoinInprogress = false;
            isInProgress = false;
        }
    }

    /// <summary>
    /// Waits for ShopService.VerifyPurchase to report a status, then waits one more frame and
    /// clears loading, the blocker and both progress flags, whatever the status.
    /// </summary>
    private IEnumerator StartVerify(UserDiamondReceipt userDiamonReceipt, bool isResume)
    {
        SceneManager.Instance.ShowLoading(true, true);
        yield return StartCoroutine(shopService.VerifyPurchase(userDiamonReceipt, (status) =>
        {
            if (status == VerifyStatus.VerifyDone)
            {
                Logger.Log("Verify Done");
                BaseContext.Callback continueAction = delegate {

                    MasterDiamondPackage package = shopService.FindById(userDiamonReceipt.DiamonPackageId);
                    // PASS_BONUS packages leave curBtn enabled. Every other known package type
                    // calls Enabled(0) on it.
                    if(curBtn != null && package != null && package.DiamondPackageType != DiamondPackageTypeEnum.PASS_BONUS) {
                        curBtn.Enabled(0);
                    }
                    
                    if(isInBattle)
                    {
                        Hide();
                    }

                    // Only DIAMOND packages have their receipt marked completed and stored again.
                    if(package != null && package.DiamondPackageType == DiamondPackageTypeEnum.DIAMOND)
                    {
                        userDiamonReceipt.Status = UserDiamondReceiptStatus.UserDiamondReceiptStatusCompleted;
                        SF.Get<ShopService>().UpdateReceipt(userDiamonReceipt);
                    }
                };

                // A resumed purchase waits for the user to close a forced dialog before
                // continueAction runs. A fresh purchase continues at once.
                if (isResume)
                {
                    SceneManager.Instance.ShowForceMessageDialog(GameDefine.RETRY_VERIFY_RESUME, string.Empty, continueAction);
                } else
                {
                    continueAction();
                }
            }
            else if (status == VerifyStatus.VerifyFail)
            {
                Logger.Log("Verify Fail");
                SceneManager.Instance.ShowForceMessageDialog(GameDefine.SHOP_BUY_FAIL, string.Empty);
            } else
            {
                SceneManager.Instance.ShowForceMessageDialog(GameDefine.VERIFY_PENDING, string.Empty);
            }
        }));

        yield return null;
        Logger.Log("Retry Done");
        SceneManager.Instance.HideLoading();
        isBuycoinInprogress = false;
        IsShowBlock = false;
        isInProgress = false;
    }

    /// <summary>
    /// Clears loading, the progress flags and the blocker first, so the scene can be used again
    /// whatever the failure.
    /// </summary>
    private void InAppPurchaseFailed(string message)
    {
        SceneManager.Instance.HideLoading();
        isBuycoinInprogress = false;
        isInProgress = false;
        IsShowBlock = false;

        // A pending purchase gets its own message. Other failures append the raw message to the
        // cancel text.
        if (message == IAPBinding.IAPErrorPendingPurchase)
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.BUY_DIAMOND_FORCE_TO_START_GAME);
        } else
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.BUY_DIAMOND_CANCELED_TITLE, GameDefine.BUY_DIAMOND_CANCELED + message);
        }
    }

    /// <summary>
    /// Conditional on UNITY_ANDROID, so calls to LogGA are left out of builds where that symbol is
    /// not defined.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_ANDROID")]
    void LogGA(string json)
    {
        if (!string.IsNullOrEmpty(json))
        {
            Logger.LogMe("on log GA Scene buydiamond: " + json);
            var parsedJson = Json.Deserialize(json) as Dictionary<string, object>;
            var packageCode = JsonParser.GetString(parsedJson, "pck", string.Empty);
            var paymentCode = JsonParser.GetString(parsedJson, "pl", string.Empty);
            // The event is logged only when both codes are present and the package code matches a
            // known package.
            if (!string.IsNullOrEmpty(packageCode) && !string.IsNullOrEmpty(paymentCode))
            {
                MasterDiamondPackage package = shopService.FindPackageByPackageCode(packageCode);
                if (package != null)
                    GoogleAnalyticBuyDiamond.LogGoogleAnalytic(package, paymentCode, "Scene Buy Diamond");
            }
        }
    }

    /// <summary>
    /// Waits 0.2 seconds, shows the indicator and refills the collection with the whole package
    /// list. It waits for the end of the frame before hiding the indicator and marking the scene
    /// ready, then scrolls back to the top.
    /// </summary>
    private IEnumerator RefreshData()
    {
        yield return new WaitForSeconds(0.2f);
        UIIndicator.Show();
        DiamondPackages.Clear();
        List<MasterDiamondPackage> listPackage = shopService.GetListDiamondPackage(false);
        DiamondPackages.Add(listPackage);
        yield return new WaitForEndOfFrame();
        UIIndicator.Hide();
        IsShowBlock = false;
        isReadyShow = true;

        scrollBar.value = 1;
    }

    /// <summary>
    /// The battle callback runs on every hide, before the new-shop save.
    /// </summary>
    public override void AfterHide()
    {
        base.AfterHide();
  
        if (_handlerCallback != null)
        {
            _handlerCallback();
        }

        // SaveNewShop runs only when leaving for a scene other than this one or SCENE_SHOP.
        if(SceneManager.Instance.NextState != ContextEnum.SCENE_BUY_DIAMOND && SceneManager.Instance.NextState != ContextEnum.SCENE_SHOP)
        {
            SceneManager.Instance.MainMenuViewModel.SaveNewShop();
        }
    }

    /// <summary>
    /// False, so the scene is never kept cached.
    /// </summary>
    public override bool IsCache
    {
        get
        {
            return false;
        }
    }

    public void OnClickLeftButton()
    {
        // The page URL is the server address, the left shop page id and the shared web parameters.
        // The right button builds the same URL with its own id.
        string url = $"{SettingHelper.SERVER_URL}/web/page?id={GameDefine.WEBVIEW_SHOP_LEFT}&{SettingHelper.WebParam()}";
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_WEB_VIEW, DialogContext.CreateCallBacks(), HelpViewModel.WebStaticType.LeftShop, url);
    }

    public void OnClickRightButton()
    {
        string url = $"{SettingHelper.SERVER_URL}/web/page?id={GameDefine.WEBVIEW_SHOP_RIGHT}&{SettingHelper.WebParam()}";
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_WEB_VIEW, DialogContext.CreateCallBacks(), HelpViewModel.WebStaticType.RightShop, url);
    }
}
