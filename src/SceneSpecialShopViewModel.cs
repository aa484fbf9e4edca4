/*
 * Drives the special shop screen. Each time it is opened or refreshed, it rebuilds a bound list of
 * shop rows and a banner carousel from the available special shops, adding at most one pass bonus
 * row, and then runs looping tweens that feed bound alpha and offset properties. Tapping a row
 * either starts an in-app purchase or opens the pass bonus purchase dialog. A purchase runs
 * LaunchIAP, then InAppPurchaseSuccess or InAppPurchaseFailed, then StartVerify, which grants the
 * goods through OnBuyPassPackageSuccess or OnBuyItemSuccess and reloads the page. The row chosen
 * in OnBuySpecialItem stays in a field, and the grant step later checks it against the bought
 * package; isInProgress and the static isBuycoinInprogress stay set from launch until the purchase
 * ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Foundation.Databinding.Model;
using Foundation.Databinding.View;
using UnityEngine;
using UnityEngine.UI;
using AppData;
using UI;

public class SceneSpecialShopViewModel : SceneContext
{
    /// <summary>
    /// Services are fetched once, when the object is built; the pending check and the receipt
    /// updates fetch ShopService again through SF instead of using this field.
    /// </summary>
    private SpecialShopService specialShopService= SF.Get<SpecialShopService>();
    private ShopService shopService = SF.Get<ShopService>();
    private PassBonusService passBonusService = SF.Get<PassBonusService>();
    private UserPreferenceService userPreferenceService = SF.Get<UserPreferenceService>();
    /// <summary>
    /// Bound rows; when any banner image exists, index 0 holds an empty controller that is added
    /// before the shop rows.
    /// </summary>
    public ObservableCollection<ItemSpecialShopController> SpecialItem = new ObservableCollection<ItemSpecialShopController>();

    public ScrollRect MScrollRect;

    [SerializeField] private bool _isShowPassBonus;
    [SerializeField] private MasterPassBonus _passBonusPackage;
    [SerializeField] private bool _isBlockPassBonus;

    /// <summary>
    /// Each bound property here stores the value and then raises a change notification under the
    /// same name as the property, which is how bound views learn of the change.
    /// </summary>
    public bool IsShowPassBonus 
    { 
        get { return _isShowPassBonus; }
        set
        {
            _isShowPassBonus = value;
            NotifyProperty("IsShowPassBonus", value);
        }
    }

    public MasterPassBonus PassBonusPackage
    {
        get {return _passBonusPackage; }
        set
        {
            _passBonusPackage = value;
            NotifyProperty("PassBonusPackage", value);
        }
    }

    /// <summary>
    /// CheckShowPassBonus sets this to true only when the buy status is AVAILABLE and to false
    /// otherwise, a pass purchase sets it to true, and ResetData passes it into each pass bonus
    /// row.
    /// </summary>
    public bool IsBlockPassBonus
    {
        get {return _isBlockPassBonus; }
        set
        {
            _isBlockPassBonus = value;
            NotifyProperty("IsBlockPassBonus", value);
        }
    }

    /// <summary>
    /// Reported through IsReadyShow; PassParams sets it to false and it stays false until ResetData
    /// has rebuilt the list.
    /// </summary>
    private bool isReadyShow = false;
    public override bool IsReadyShow
    {
        get { return this.isReadyShow; }
    }

    /// <summary>
    /// Package of the purchase now running; it is cleared when a matching receipt arrives, on
    /// failure and in BeforeHide, so a success callback that comes later finds no selection.
    /// </summary>
    private MasterDiamondPackage _selectedPackage;
    private bool isInProgress = false;
    /// <summary>
    /// Static, so the in-progress state is shared by every instance; it is set and cleared at the
    /// same points as isInProgress, which blocks new taps in OnBuySpecialItem.
    /// </summary>
    public static bool isBuycoinInprogress = false;

    private List<string> bannerImage = new List<string>();
    /// <summary>
    /// Row tapped last: OnDiamondPackageConfirm uses it to store the package-to-shop link, and
    /// OnBuyItemSuccess grants goods only when its package id matches the bought one.
    /// </summary>
    private UserSpecialShop curSelectSpecialShop;

    private bool isShowBuyPassBonus;
    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.SHOP;
        }
    }

    /// <summary>
    /// Clears readiness, rereads the pass bonus state before the rebuild, and reads an optional
    /// single argument as a flag that opens the pass bonus purchase dialog once the list is built.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);

        this.isReadyShow = false;

        CheckShowPassBonus();

        isShowBuyPassBonus = false;
        if (args != null && args.Length == 1)
        {
            // The argument is converted through its string form, so it must read as a boolean; any
            // other text makes bool.Parse throw.
            isShowBuyPassBonus = bool.Parse(args[0].ToString());
        }

        // ResetData is started by name so that this StopCoroutine call can end a rebuild that is
        // still waiting for its first frame before a new one starts.
        StopCoroutine("ResetData");
        StartCoroutine("ResetData");
    }

    public override void AfterShow()
    {
        base.AfterShow();
        this.AlphaValue = 1f;
    }


    /// <summary>
    /// Hides the bound content, forgets any selected package and stops the alpha loop; the offset
    /// loop and the banner motion are stopped in AfterHide instead.
    /// </summary>
    public override void BeforeHide()
    {
        base.BeforeHide();
        this.AlphaValue = 0f;
        this._selectedPackage = null;
        StopCoroutine("AlphaExpire");
    }

    public override void AfterHide()
    {
        base.AfterHide();
        // New-item markers are saved only when the next scene is neither this one nor the main
        // shop.
        if (SceneManager.Instance.NextState != ContextEnum.SCENE_SPECIAL_SHOP
        && SceneManager.Instance.NextState != ContextEnum.SCENE_SHOP)
        {
            SceneManager.Instance.MainMenuViewModel.SaveNewSpecialShop();
        }

        StopCoroutine("LocalXExpire");

        LoopScrollViewBannerSpecialShop.StopAutoMove();
        this.LoopScrollViewBannerSpecialShop.ClearCacheImage();
    }

    /// <summary>
    /// Rebuilds the screen: collects banner images from the available shops, picks one of two
    /// layouts depending on whether any image was found, then fills SpecialItem; MONPASS shops
    /// appear only when a pass bonus package exists.
    /// </summary>
    private IEnumerator ResetData()
    {
        // Drops these two screens from the navigation history before rebuilding.
        SceneManager.Instance.RemoveContextFromHistory(ContextEnum.SCENE_GACHA_RESULT);
        SceneManager.Instance.RemoveContextFromHistory(ContextEnum.SCENE_SELECT_MONSTER_MON_PASS);

        // The clear and the rebuild run on the frame after the coroutine starts.
        yield return null;
        SpecialItem.Clear();
        bool gotMonPass = false;

        StopCoroutine("AlphaExpire");

        List<UserSpecialShop> listItem = specialShopService.GetListAvailableShop();

        bannerImage = new List<string>();
        if (listItem != null && listItem.Count > 0)
        {
            List<ItemSpecialShopController> listBanner = new List<ItemSpecialShopController>();
            // This first pass builds controllers only to read IsBlockUi and the banner ids; these
            // controllers are not added to SpecialItem.
            for (int i = 0; i < listItem.Count; i++)
            {
                if (listItem[i].MasterSpecialShop.GoodsType != GoodsTypeEnum.MONPASS)
                {
                    ItemSpecialShopController item = new ItemSpecialShopController(listItem[i]);
                    listBanner.Add(item);
                }
                else
                {
                    if (PassBonusPackage != null && !gotMonPass)
                    {
                        listBanner.Add(new ItemSpecialShopController(listItem[i], PassBonusPackage, IsBlockPassBonus));
                    }
                }
            }

            if (listBanner != null && listBanner.Count > 0)
            {
                for (int i = 0; i < listBanner.Count; i++)
                {
                    // An image is used only when its row is not blocked and its id is not null,
                    // not empty and not the string "0"; for example, ids "a", "0" and "" give a
                    // carousel with one image.
                    if (!listBanner[i].IsBlockUi)
                    {
                        if (!string.IsNullOrEmpty(listBanner[i].UserSpecialShop.MasterSpecialShop.BannerImageId))
                        {
                            if (listBanner[i].UserSpecialShop.MasterSpecialShop.BannerImageId != "0")
                            {
                                bannerImage.Add(listBanner[i].UserSpecialShop.MasterSpecialShop.BannerImageId);
                            }
                        }
                    }
                }
            }
        }
            
        // With banners, the carousel is shown, the empty row goes to index 0, and the scroll bar
        // and content take the layout that leaves room for it; without banners, the carousel is
        // moved under hideBanner and the other layout is used.
        if (bannerImage != null && bannerImage.Count > 0)
        {
            this.LoopScrollViewBannerSpecialShop.gameObject.SetActive(true);
            SpecialItem.Add(new ItemSpecialShopController());

            this.LoopScrollViewBannerSpecialShop.Init(bannerImage);
            StartCoroutine("LocalXExpire");
            scrollBar.localPosition = new Vector3(314, -161, 0);
            scrollBar.sizeDelta = new Vector2(14, 594);
            mainObj.anchoredPosition = new Vector2(0, 21);
        }
        else
        {
            this.LoopScrollViewBannerSpecialShop.gameObject.SetActive(false);
            this.LoopScrollViewBannerSpecialShop.transform.SetParent(hideBanner, false);
            scrollBar.localPosition = new Vector3(314, -69, 0);
            scrollBar.sizeDelta = new Vector2(14, 778);
            mainObj.anchoredPosition = Vector2.zero;
        }
            
        // gotMonPass is set only in this loop, so SpecialItem gets at most one pass bonus row even
        // when several MONPASS shops are listed.
        foreach (UserSpecialShop model in listItem)
        {
            if (model.MasterSpecialShop.GoodsType != GoodsTypeEnum.MONPASS)
            {
                ItemSpecialShopController item = new ItemSpecialShopController(model);
                SpecialItem.Add(item);
            }
            else
            {
                if (PassBonusPackage != null && !gotMonPass)
                {
                    gotMonPass = true;
                    SpecialItem.Add(new ItemSpecialShopController(model, PassBonusPackage, IsBlockPassBonus));
                }
            }
        }

        // The flag comes from PassParams, so the dialog opens only after an opening that asked for
        // it, once the list is ready.
        if(isShowBuyPassBonus && PassBonusPackage != null)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_BUY_PASS_BONUS, null, PassBonusPackage);
        }

        this.isReadyShow = true;
        // A normalized position of 1 scrolls the list back to its top; the alpha loop that was
        // stopped at the start is restarted here.
        MScrollRect.verticalNormalizedPosition = 1;
        StartCoroutine("AlphaExpire");
    }

    /// <summary>
    /// Ignored while a purchase is running. A non-MONPASS row goes straight to the purchase flow
    /// with its diamond package; a MONPASS row only opens the pass bonus purchase dialog.
    /// </summary>
    public void OnBuySpecialItem(BindingContext item)
    {
        if(!isInProgress)
        {
            var controllerData = item.DataInstance as ItemSpecialShopController;
            if (controllerData != null && controllerData.UserSpecialShop != null)
            {
                this.curSelectSpecialShop = controllerData.UserSpecialShop;

                var userModel = controllerData.UserSpecialShop;

                if (userModel.MasterSpecialShop.GoodsType != GoodsTypeEnum.MONPASS)
                {
                    OnDiamondPackageConfirm(curSelectSpecialShop.DiamondPackage);
                }
                else
                {
                    if(PassBonusPackage != null)
                    {
                        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_BUY_PASS_BONUS, null, PassBonusPackage);
                    }
                }
            }
        }
    }

    /// <summary>
    /// MONPASS and GROWTH_PACK rows open their own detail dialogs; any other goods type opens a web
    /// view whose URL is built from the server URL, the row's PageDetailId and the shared web
    /// parameters.
    /// </summary>
    public void OnDetailBtnClick(BindingContext item)
    {
        var controllerData = item.DataInstance as ItemSpecialShopController;
        if (controllerData != null)
        {
            var userModel = controllerData.UserSpecialShop;
            if (userModel != null && userModel.MasterSpecialShop != null)
            {
                if (userModel.MasterSpecialShop.GoodsType == GoodsTypeEnum.MONPASS)
                {
                    OnClickDetailPassBonus();
                }
                else if (userModel.MasterSpecialShop.GoodsType == GoodsTypeEnum.GROWTH_PACK)
                {
                    OnClickDetailGrowthPack(userModel.MasterSpecialShop);
                }
                else
                {
                    string pageId = userModel.MasterSpecialShop.PageDetailId;
                    string urlWebView = SettingHelper.SERVER_URL + "/web/page?id=" + pageId + "&" + @SettingHelper.WebParam();

                    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_WEB_VIEW, null, HelpViewModel.WebStaticType.Gacha, urlWebView, pageId);
                }
            }
        }
    }

    /// <summary>
    /// IsShowPassBonus follows whether the service returns a package; when it returns none,
    /// IsBlockPassBonus keeps its last value.
    /// </summary>
    public void CheckShowPassBonus()
    {
        PassBonusPackage = passBonusService.GetShopPackagePassBonus();
        
        if(PassBonusPackage != null)
        {
            PassBonusBuyStatus buyStatus = passBonusService.GetBuyStatus();
            if(buyStatus != PassBonusBuyStatus.AVAILABLE)
            {
                IsBlockPassBonus = false;
            }
            else
            {
                IsBlockPassBonus = true;
            }
            IsShowPassBonus = true;
        }
        else
        {
            IsShowPassBonus = false;
        }
    }

    public void OnClickBuyPassBonus()
    {
        if(PassBonusPackage != null && PassBonusPackage.DiamondPackage != null)
        {
            // The purchase starts only when both checks return true; otherwise an expired message
            // is shown, and closing it reloads the page through OnRefreshPage.
            if (passBonusService.CheckExpiredPackage(PassBonusPackage) && shopService.CheckExpiredPackage(PassBonusPackage.DiamondPackage))
            {
                OnDiamondPackageConfirm(PassBonusPackage.DiamondPackage);
            }
            else
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.BUY_PACKAGE_EXPIRED, string.Empty, (ps) => {
                    this.OnRefreshPage();
                });
            }
        }
    }

    public void OnClickDetailPassBonus()
    {
        if(PassBonusPackage != null)
        {
            // The first callback buys; the second opens the pass monster info dialog, whose own
            // callback reopens this detail dialog through OnResumeDialog.
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_PASS_BONUS_DETAIL, DialogContext.CreateCallBacks(new Callback(OnBuyPassBonus), new Callback(OnShowDetailPassBonus)), PassBonusPackage);
        }
    }

    public void OnClickDetailGrowthPack(MasterSpecialShop currentSpecialShop)
    {
        if(currentSpecialShop.MasterGrowthPack != null)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GROWTH_PACK_DETAIL, null, currentSpecialShop);
        }
    }

    public void OnBuyPassBonus(params object[] args)
    {
        OnClickBuyPassBonus();
    }

    public void OnShowDetailPassBonus(params object[] args)
    {
        if (PassBonusPackage != null)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_INFO_PASS_BONUS, DialogContext.CreateCallBacks(new Callback(OnResumeDialog)), PassBonusPackage.MonsterInfoId, true);
        }
    }

    public void OnResumeDialog(params object[] args)
    {
        OnClickDetailPassBonus();
    }

    #region Special Shop Buy Diamond Service
    public void OnDiamondPackageConfirm(params object[] args)
    {
        // The first argument must be exactly a MasterDiamondPackage, not a derived type, or
        // nothing happens; a null first argument throws on GetType.
        if (args != null && args.Length > 0 && args[0].GetType() == typeof(MasterDiamondPackage))
        {
            this._selectedPackage = (MasterDiamondPackage)args[0];

            // For special shop packages, the tapped shop's id is stored under the prefix plus the
            // package id, so the link is kept in preferences beyond this screen. A pending
            // purchase of the same package shows a forced message and returns before any progress
            // flag is set.
            if(this._selectedPackage.DiamondPackageType == DiamondPackageTypeEnum.SPECIAL_SHOP && curSelectSpecialShop != null)
            {
                if(SF.Get<ShopService>().CheckIsPendingPackageType(DiamondPackageTypeEnum.SPECIAL_SHOP, this._selectedPackage.Id))
                {
                    SceneManager.Instance.ShowForceMessageDialog(GameDefine.BUY_DIAMOND_FORCE_TO_START_GAME, string.Empty);
                    return;
                }

                userPreferenceService.SetString(GameDefine.SPECIAL_SHOP_PACKAGE_ID + this._selectedPackage.Id, curSelectSpecialShop.Id);
            }

            // Both flags and the loading overlay stay on until InAppPurchaseFailed runs or
            // StartVerify ends. The result handlers are passed by name together with this object's
            // name, so InAppPurchaseSuccess and InAppPurchaseFailed must keep those names.
            this.isInProgress = true;
            SceneManager.Instance.ShowLoading(true, true);
            isBuycoinInprogress = true;
            StartCoroutine(this.shopService.LaunchIAP(this._selectedPackage, gameObject.name, "InAppPurchaseSuccess", "InAppPurchaseFailed"));
        }
    }

    /// <summary>
    /// Reload runs first, then the pass bonus state is reread, and the list is rebuilt.
    /// </summary>
    public void OnRefreshPage(params object[] args)
    {
        this.Reload();
        CheckShowPassBonus();
        StopCoroutine("ResetData");
        StartCoroutine("ResetData");
    }

    private void InAppPurchaseSuccess(System.Object result)
    {
        Logger.Log("Unity receive receipt: " + result);

        // The receipt is saved before the id check. When it belongs to the selected package, the
        // selection is cleared and verification starts; it counts as resumed when the result is
        // already a UserDiamondReceipt. A mismatch while a package is selected just ends the
        // purchase state.
        UserDiamondReceipt userReceipt = this.shopService.SaveDiamondReceiptObj(result);
        if (this._selectedPackage != null && userReceipt != null && this._selectedPackage.Id == userReceipt.DiamonPackageId)
        {
            this._selectedPackage = null;

            StartCoroutine(StartVerify(userReceipt, result.GetType() == typeof(UserDiamondReceipt)));
        }
        else if (this._selectedPackage != null)
        {
            SceneManager.Instance.HideLoading();
            isBuycoinInprogress = false;
            this.isInProgress = false;
        }
    }

    /// <summary>
    /// Shows loading and waits for VerifyPurchase to report; the local waitVerify flag holds the
    /// coroutine until a branch below clears it, then one more frame passes before loading is
    /// hidden and both progress flags are cleared.
    /// </summary>
    IEnumerator StartVerify(UserDiamondReceipt userDiamonReceipt, bool isResume)
    {
        bool waitVerify = true;
        SceneManager.Instance.ShowLoading(true, true);
        yield return StartCoroutine(this.shopService.VerifyPurchase(userDiamonReceipt, (status) =>
        {
            if (status == VerifyStatus.VerifyDone)
            {
                Logger.Log("Verify Done");
                // Grants the goods. Pass bonus receipts are always marked completed, while other
                // receipts are marked only when OnBuyItemSuccess returns true, so a failed grant
                // leaves that receipt uncompleted; the page is then reloaded.
                Callback callBackResume = (ps) =>
                {
                    var diamonPack = this.shopService.FindById(userDiamonReceipt.DiamonPackageId);
                    if(diamonPack != null)
                    {
                        if(diamonPack.DiamondPackageType == DiamondPackageTypeEnum.PASS_BONUS)
                        { 
                            OnBuyPassPackageSuccess(userDiamonReceipt.IdOfPurchase, userDiamonReceipt.Receipt);
                            userDiamonReceipt.Status = UserDiamondReceiptStatus.UserDiamondReceiptStatusCompleted;
                            SF.Get<ShopService>().UpdateReceipt(userDiamonReceipt);
                        }
                        else
                        {
                            bool reuslt = OnBuyItemSuccess(diamonPack, userDiamonReceipt.IdOfPurchase, userDiamonReceipt.Receipt);
                            if (reuslt)
                            {
                                userDiamonReceipt.Status = UserDiamondReceiptStatus.UserDiamondReceiptStatusCompleted;
                                SF.Get<ShopService>().UpdateReceipt(userDiamonReceipt);
                            }
                        }
                        OnRefreshPage();
                        waitVerify = false;
                    }
                };

                // For a resumed purchase, the grant waits until the player closes a forced
                // message.
                if (isResume)
                {
                    SceneManager.Instance.ShowForceMessageDialog(GameDefine.RETRY_VERIFY_RESUME, string.Empty, callBackResume);
                }
                else
                {
                    callBackResume();
                }
            }
            else if (status == VerifyStatus.VerifyFail)
            {
                Logger.Log("Verify Fail");
                SceneManager.Instance.ShowForceMessageDialog( GameDefine.SHOP_BUY_FAIL, string.Empty);
                waitVerify = false;
            }
            else
            {
                SceneManager.Instance.ShowForceMessageDialog( GameDefine.VERIFY_PENDING, string.Empty);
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
        isBuycoinInprogress = false;
        isInProgress = false;
    }

    private void InAppPurchaseFailed(string message)
    {
        // All purchase state is cleared before any message is shown; the pending-purchase error
        // gets its own text, and any other message is appended to the canceled text.
        SceneManager.Instance.HideLoading();
        isBuycoinInprogress = false;
        this.isInProgress = false;
        this._selectedPackage = null;

        if(message == IAPBinding.IAPErrorPendingPurchase)
        {
            // show message about cannot buy because others do not verify
            SceneManager.Instance.ShowMessageDialog(GameDefine.BUY_DIAMOND_FORCE_TO_START_GAME, string.Empty);
        }
        else
        {
            // show message with detail error
            SceneManager.Instance.ShowMessageDialog(GameDefine.BUY_DIAMOND_CANCELED_TITLE, GameDefine.BUY_DIAMOND_CANCELED + message);
        }
    }

    /// <summary>
    /// Because of the Conditional attribute, calls to this method are removed unless UNITY_ANDROID
    /// is defined. It reads the "pck" and "pl" strings from the JSON and logs only when both are
    /// non-empty and the package code is found.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_ANDROID")]
    private void LogGA(string json)
    {
        if (!string.IsNullOrEmpty(json))
        {
            Logger.LogMe("on log GA special shop: " + json);
            var dict = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
            string packageCode = JsonParser.GetString(dict, "pck", string.Empty);
            string price = JsonParser.GetString(dict, "pl", string.Empty);
            if (!string.IsNullOrEmpty(packageCode) && !string.IsNullOrEmpty(price))
            {
                MasterDiamondPackage mPackage = shopService.FindPackageByPackageCode(packageCode);
                if (mPackage != null)
                {
                    GoogleAnalyticBuyDiamond.LogGoogleAnalytic(mPackage, price, "Special Shop");
                }
            }
        }
    }

    /// <summary>
    /// Records a single pass purchase, marks the pass row as blocked, and moves to the my page
    /// scene when the service reports a reward.
    /// </summary>
    public void OnBuyPassPackageSuccess(string transId, string transReceipt)
    {
        this.passBonusService.BuyPassBonus(transId, transReceipt, MonpassPackageChoice.SINGLE, false, false);

        this.IsBlockPassBonus = true;

        if (this.passBonusService.HasReward())
        {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
        }
    }

    public bool OnBuyItemSuccess(MasterDiamondPackage boughtDiamondPackage, string transId, string transReceipt)
    {
        // Grants only when the last tapped row's package has the same id as the bought one. Any
        // goods type returns true on SUCCESS; only gacha types change scene, either to the
        // animation or straight to the results, depending on IsSkipAnimeGacha.
        if (curSelectSpecialShop != null && curSelectSpecialShop.MasterSpecialShop != null && boughtDiamondPackage != null && curSelectSpecialShop.DiamondPackage.Id == boughtDiamondPackage.Id)
        {
            var master = curSelectSpecialShop.MasterSpecialShop;
            var status = specialShopService.OnBuySpecialShopSuccess(master, boughtDiamondPackage, transId, transReceipt);
            if(status.result == BusinessResult.SUCCESS)
            {
                if(master.GoodsType == GoodsTypeEnum.ITEM)
                {
                    
                }
                else if(master.GoodsType == GoodsTypeEnum.GACHA || master.GoodsType == GoodsTypeEnum.GACHA_NEWBIE)
                {
                    if (!master.IsSkipAnimeGacha)
                    {
                        SceneManager.Instance.SwitchState(ContextEnum.SCENE_ANIMATION_GACHA, status.lstUserMonster, status.lstUserSkillJewel, 0, String.Empty, AniGachaType.MONSTER, null, status.ListUserMaterialGacha());
                    }
                    else
                    {
                        SceneManager.Instance.SwitchState(ContextEnum.SCENE_GACHA_RESULT, status.lstUserMonster, status.lstUserSkillJewel, 0, String.Empty, AniGachaType.MONSTER, null, status.ListUserMaterialGacha());
                    }
                }

                return true;
            }
        }

        return false;
    }
    #endregion

    //Banner
    public LoopScrollViewBannerSpecialShop LoopScrollViewBannerSpecialShop;
    public Transform hideBanner;

    public RectTransform mainObj;
    public RectTransform scrollBar;

    private float _localXValue;

    public float LocalXValue 
    { 
        get { return _localXValue; }
        set
        {
            _localXValue = value;
            NotifyProperty("LocalXValue", value);
        }
    }

    /// <summary>
    /// Repeats by starting itself again by name: LocalXValue goes from 0 to 20 in 0.5 s and back in
    /// 0.5 s, a 1 s cycle, until AfterHide stops it by name.
    /// </summary>
    private IEnumerator LocalXExpire()
    {
        LeanTween.value(gameObject, 0f, 20f, 0.5f).setOnUpdate(UpdateValue);
        yield return new WaitForSeconds(0.5f);

        LeanTween.value(gameObject, 20f, 0f, 0.5f).setOnUpdate(UpdateValue);
        yield return new WaitForSeconds(0.5f);

        StartCoroutine("LocalXExpire");
    }

    private void UpdateValue(float val)
    {
        LocalXValue = val;
    }

    private float _alphaValue;
    /// <summary>
    /// Set to 1 in AfterShow and to 0 in BeforeHide.
    /// </summary>
    public float AlphaValue
    {
        get { return _alphaValue; }
        set
        {
            _alphaValue = value;
            NotifyProperty("AlphaValue", _alphaValue);
        }
    }

    private float _alPhaValue2;
    public float AlPhaValue2
    {
        get { return _alPhaValue2; }
        set
        {
            _alPhaValue2 = value;
            NotifyProperty("AlPhaValue2", value);
        }
    }

    private float _alPhaValue1;
    public float AlPhaValue1
    {
        get { return _alPhaValue1; }
        set
        {
            _alPhaValue1 = value;
            NotifyProperty("AlPhaValue1", value);
        }
    }

    /// <summary>
    /// Fades the two bound alphas in turn. AlPhaValue1 fades in over 0.3 s, is held until 1.2 s
    /// have passed, fades out over 0.3 s, and then a 0.4 s wait follows; AlPhaValue2 does the same.
    /// One cycle lasts 3.2 s before the coroutine starts itself again by name.
    /// </summary>
    private IEnumerator AlphaExpire()
    {
        LeanTween.value(gameObject, 0f, 1f, 0.3f).setOnUpdate(UpdateValue1);
        yield return new WaitForSeconds(1.2f);

        LeanTween.value(gameObject, 1f, 0f, 0.3f).setOnUpdate(UpdateValue1);
        yield return new WaitForSeconds(0.4f);

        LeanTween.value(gameObject, 0f, 1f, 0.3f).setOnUpdate(UpdateValue2);
        yield return new WaitForSeconds(1.2f);

        LeanTween.value(gameObject, 1f, 0f, 0.3f).setOnUpdate(UpdateValue2);
        yield return new WaitForSeconds(0.4f);

        StartCoroutine("AlphaExpire");
    }

    private void UpdateValue2(float val)
    {
        AlPhaValue2 = val;
    }

    private void UpdateValue1(float val)
    {
        AlPhaValue1 = val;
    }
}
