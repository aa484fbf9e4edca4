/*
 * Confirms a step-up gacha purchase, paid either with in-game diamonds or through an in-app
 * purchase of a diamond package. PassParams resolves the current step for the gacha and fills the
 * price and quantity texts. OnClickOK then takes one of two paths. The diamond path settles
 * locally through OnBuyByDiamondSuccess. The purchase path launches the store, and the result
 * comes back through InAppPurchaseSuccess or InAppPurchaseFailed, then StartVerify and
 * OnBuyByPurchaseSuccess. Both paths end in OnBuySucess or OnBuyField. The isInProgress flag
 * blocks repeated clicks and cancel until one of those two clears it.
 */
using System.Collections;
using System.Collections.Generic;
using AppData;
using Foundation;
using UnityEngine;

public class DialogConfirmGachaStepUpViewModel : DialogContext
{
   
    #region Property
	
    private string _price;

    public string Price
    {
        get { return _price; }
        set
        {
            _price = value;
            NotifyProperty("Price", _price);
        }
    }

    private string _quantity;

    public string Quantity
    {
        get { return _quantity; }
        set
        {
            _quantity = value;
            NotifyProperty("Quantity", _quantity);
        }
    }

    #endregion

    public MasterGacha MasterGacha;

    public MasterGacha MasterGachaStep;

    /// <summary>
    /// Set by OnClickOK and cleared only by OnBuySucess or OnBuyField, so a purchase that never
    /// reports back leaves OK and Cancel ignored.
    /// </summary>
    private bool isInProgress;

    private SceneGachaViewModel _sceneGachaViewModel;

    /// <summary>
    /// Looks up the scene view model on first use and caches it; if none exists the field stays
    /// null and every later access searches again.
    /// </summary>
    public SceneGachaViewModel SceneGachaViewModel
    {
        get
        {
            if (_sceneGachaViewModel == null)
            {
                _sceneGachaViewModel = GameObject.FindObjectOfType<SceneGachaViewModel>();
            }
            return _sceneGachaViewModel;
                
        }
    }

	/// <summary>
	/// args[0] must be a MasterGacha; when no step is found, the price and quantity texts are left
	/// unset.
	/// </summary>
	public override void PassParams( params object[] args )
	{
		base.PassParams( args );

		if( args != null && args.Length > 0 )
		{
            MasterGacha = (MasterGacha)args[0];

            MasterGachaStep = SF.Get<GachaService>().GetGachaStep(MasterGacha);

            isInProgress = false;

            // Diamond steps show their own Price. Other steps show the linked diamond package's
            // price, run through GUIUtils.FormatNumber.
            if (MasterGachaStep != null)
			{
                if (MasterGachaStep.GachaPriceType == GachaPriceTypeEnum.DIAMOND)
                {
                    Price = string.Format(GameDefine.PRICE_DIALOG_GACHA_STEPUP_DIAMOND, MasterGachaStep.Price);
                }
                else
                {
                    Price = string.Format(GameDefine.PRICE_DIALOG_GACHA_STEPUP_PURCHASE, GUIUtils.FormatNumber(MasterGachaStep.DiamondPackage.Price));
                }

                Quantity = string.Format(GameDefine.QUANITY_DIALOG_GACHA_STEPUP, MasterGachaStep.BatchQuantity);
                // Remembers which gacha this dialog was opened for, stored under the fixed
                // preference key.
                SF.Get<UserPreferenceService>().SetString("GACHA_STEP_UP_BACK", MasterGacha.Id);
			}
		}
	}
    
    public void OnClickOK()
    {
        // Without a network the dialog simply closes and no purchase is attempted.
        if (!SceneManager.Instance.CheckNetworkOk())
        {
            DialogCallBack(0);
            return;
        }


        if (isInProgress || MasterGachaStep == null || MasterGachaStep == null)
			return;

        isInProgress = true;

        if (MasterGachaStep.GachaPriceType == GachaPriceTypeEnum.DIAMOND)
		{
            AppData.UserInfo user = SF.Get<UserInfoService>().FindOne();

            // Not enough diamonds: the scene flag is raised and cleared 0.5 s later by
            // UnLockLinkToSpecialShop. The dialog then closes and the not-enough-diamond dialog
            // opens.
            if (user.Diamond < MasterGachaStep.Price)
			{
				if (SceneGachaViewModel != null)
				{
					SceneGachaViewModel.isClickedLinkToSpecialShop = true;
				}
				Invoke("UnLockLinkToSpecialShop", 0.5f);
                DialogCallBack(0);
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GACHA_RARE_NOT_ENOUGH_DIAMOND);
				return;
			}

            SceneManager.Instance.ShowLoading(true);

            // The loading overlay shown above is hidden again at the end of OnBuySucess.
            OnBuyByDiamondSuccess();
        }
        else
        {
			SceneManager.Instance.ShowLoading(true);

            launchInAppPurchase();
        }
    }
	public void UnLockLinkToSpecialShop()
	{
		if (SceneGachaViewModel != null)
		{
			SceneGachaViewModel.isClickedLinkToSpecialShop = false;
		}
	}
	public void OnBuyByDiamondSuccess()
	{
        var playGachaResult = SF.Get<GachaStepUpService>().ProcessPlayGachaByDiamond( MasterGacha.UserGachaStepUp, MasterGachaStep );

        OnBuySucess(playGachaResult);
	}
    /// <summary>
    /// On success it switches to the gacha animation scene with the new monsters and skill jewels,
    /// the batch count and the gacha id. The animation type is MONSTER only for RARE_MONSTER_GACHA;
    /// any other type plays as SKILL. On failure it closes the dialog and shows the service's error
    /// text. Both outcomes hide loading and clear isInProgress.
    /// </summary>
    public void OnBuySucess(GachaStepUpService.BuyGachaStepUpResult playGachaResult)
    {
        if( playGachaResult.result == BusinessResult.SUCCESS )
        {
            SceneManager.Instance.SkipShowSystemDialog = true;
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_ANIMATION_GACHA, playGachaResult.lstUserMonster, playGachaResult.lstUserSkillJewel, MasterGachaStep.BatchQuantity, 
                MasterGacha.Id, MasterGachaStep.GachaType == GachaTypeEnum.RARE_MONSTER_GACHA? AniGachaType.MONSTER : AniGachaType.SKILL, MasterGachaStep,
                new List<UserMaterial>()); 
        }
        else
        {
            DialogCallBack(0);
            SceneManager.Instance.ShowMessageDialog(" ", playGachaResult.errorMessage);
        }
		SceneManager.Instance.HideLoading();
        isInProgress = false;
    }

	/// <summary>
	/// Common exit for every failed or finished purchase path: closes the dialog, hides loading and
	/// allows new clicks.
	/// </summary>
	public void OnBuyField()
	{
		DialogCallBack(0);
		SceneManager.Instance.HideLoading();
        isInProgress = false;
	}

    private void launchInAppPurchase()
    {
        if (MasterGacha == null || MasterGachaStep == null || this == null || MasterGachaStep.DiamondPackage == null)
		{
            OnBuyField();
			return;
		}
		
		SceneManager.Instance.ShowLoading(true);
        // Stores the user's step-up record id under a key built from the package id, so the
        // step-up can be linked to this package later.
        SF.Get<UserPreferenceService>().SetString(GameDefine.GACHA_STEP_UP + MasterGachaStep.DiamondPackage.Id, MasterGacha.UserGachaStepUp.Id);
        // Marks a pending purchase; InAppPurchaseSuccess ignores results while this is null.
        select = MasterGachaStep.DiamondPackage;
        SceneManager.Instance.SkipShowSystemDialog = true;

        // The handler names passed as strings must match the InAppPurchaseSuccess and
        // InAppPurchaseFailed methods on this object.
        StartCoroutine(SF.Get<ShopService>().LaunchIAP(MasterGachaStep.DiamondPackage, gameObject.name, "InAppPurchaseSuccess", "InAppPurchaseFailed"));
	}

	/// <summary>
	/// Grants the step-up for a verified transaction and reports the result through OnBuySucess;
	/// returns false only when the step is missing.
	/// </summary>
	public bool OnBuyByPurchaseSuccess(string transactionId, string transactionReceipt)
	{
		if( MasterGachaStep == null || this == null ) 
		{
			OnBuyField();
			return false;
		}

        GachaStepUpService.BuyGachaStepUpResult playGachaResult = SF.Get<GachaStepUpService>().BuyGachaStepUpSuccess( MasterGacha.UserGachaStepUp, MasterGachaStep, null, MasterGachaStep.DiamondPackage
                                                                                    , transactionId, transactionReceipt);

        OnBuySucess( playGachaResult );

		return true;
	}
    public AppData.MasterDiamondPackage select;
    void InAppPurchaseSuccess(object result)
    {
        SceneManager.Instance.SkipShowSystemDialog = false;
        // The receipt is saved before the pending check, so it is stored even when this dialog has
        // no purchase waiting.
        UserDiamondReceipt userDiamonReceipt = SF.Get<ShopService>().SaveDiamondReceiptObj(result);
        if (select == null)
            return;

        // Cleared at once so a second success call for the same purchase returns early.
        select = null;
        // Verification runs only when the receipt is for this step's package; any other receipt
        // ends the purchase through OnBuyField.
        if (userDiamonReceipt != null && userDiamonReceipt.DiamonPackageId == MasterGachaStep.DiamondPackage.Id)
        {

            // isResume is true when the store handed back an already saved UserDiamondReceipt
            // rather than a fresh result.
            StartCoroutine(StartVerify(userDiamonReceipt, result.GetType() == typeof(AppData.UserDiamondReceipt)));
        }
        else
        {
            OnBuyField();
        }
    }
    IEnumerator StartVerify(UserDiamondReceipt userDiamonReceipt , bool isResume)
    {
        SceneManager.Instance.ShowLoading(true);
        bool waitVerify = true;
        // VerifyPurchase reports one status through the lambda. Every branch clears waitVerify,
        // the done branch only after its callback has run.
        yield return StartCoroutine(SF.Get<ShopService>().VerifyPurchase(userDiamonReceipt, (status) =>
        {
            if (status == VerifyStatus.VerifyDone)
            {
                var callback = new BaseContext.Callback((ps) =>
                {
                    Logger.Log("Verify Done");
                    var diamondPackages = SF.Get<ShopService>().FindById(userDiamonReceipt.DiamonPackageId);
                    Logger.Log("Verify Done Gacha Special DiamonPackageId " + userDiamonReceipt.DiamonPackageId);
                    if (userDiamonReceipt.DiamonPackageId == MasterGachaStep.DiamondPackage.Id)
                    {
                        Logger.Log("Verify Done Gacha Special " + diamondPackages.DiamondPackageType);
                        var result = OnBuyByPurchaseSuccess(userDiamonReceipt.IdOfPurchase, userDiamonReceipt.Receipt);
                        userDiamonReceipt.Status = UserDiamondReceiptStatus.UserDiamondReceiptStatusCompleted;
                        SF.Get<ShopService>().UpdateReceipt(userDiamonReceipt);
                    }
                    waitVerify = false;
                });
                // For a resumed receipt, the step-up is granted only after the player dismisses
                // the forced message.
                if (isResume)
                    SceneManager.Instance.ShowForceMessageDialog(GameDefine.RETRY_VERIFY_RESUME, string.Empty, callback);
                else
                    callback();
            }
            else if (status == VerifyStatus.VerifyFail)
            {
                waitVerify = false;
                Logger.Log("Verify Fail");
                SceneManager.Instance.ShowForceMessageDialog(GameDefine.SHOP_BUY_FAIL, string.Empty);
            }
            else
            {
                waitVerify = false;
                SceneManager.Instance.ShowForceMessageDialog(GameDefine.VERIFY_PENDING, string.Empty);
            }
        }));
		SceneManager.Instance.HideLoading();
        // Waits frame by frame until the player has closed the resume message.
        while (waitVerify)
        {
            yield return null;
        }
        yield return null;
        Logger.Log("Retry Done");
        // Runs after every outcome, including success, so the dialog is closed and isInProgress is
        // cleared in all cases.
        OnBuyField();

    }
    void InAppPurchaseFailed(string message)
    {
        SceneManager.Instance.SkipShowSystemDialog = false;
        OnBuyField();
        // A pending purchase gets its own message; any other failure shows the cancel text with
        // the store message appended.
        if(message == IAPBinding.IAPErrorPendingPurchase)
            SceneManager.Instance.ShowForceMessageDialog(GameDefine.BUY_DIAMOND_FORCE_TO_START_GAME, string.Empty);
        else
            SceneManager.Instance.ShowForceMessageDialog(GameDefine.BUY_DIAMOND_CANCELED_TITLE, GameDefine.BUY_DIAMOND_CANCELED + message);
        select = null;
    }

    /// <summary>
    /// Reads "pck" as a package code and "pl" as a currency. An analytics event is logged only when
    /// both are non-empty and the package code matches a known package.
    /// </summary>
    public void LogGA(string json)
    {
        if (!string.IsNullOrEmpty(json))
        {
            Logger.LogMe("on log GA dialog gacha 5 day: " + json);
            var node = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
            string id = JsonParser.GetString(node, "pck", string.Empty);
            string currency = JsonParser.GetString(node, "pl", string.Empty);

            if (!string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(currency))
            {
                var dp = SF.Get<ShopService>().FindPackageByPackageCode(id);
                if (dp != null)
                {
                    GoogleAnalyticBuyDiamond.LogGoogleAnalytic(dp, currency, "Gacha 5 Day");
                }
            }
        }
    }
    /// <summary>
    /// Cancel is ignored while a purchase is running.
    /// </summary>
    public void OnClickCancel()
    {
        if (isInProgress)
            return;

        SceneManager.Instance.SkipShowSystemDialog = false;
        DialogCallBack(0);
    }
}
