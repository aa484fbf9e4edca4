/*
 * Shows a one-time special shop popup. BeforeShow takes PopupBImageId from the login resource
 * config and sets AlphaButton to 0. AfterShow saves the login count and starts a coroutine that
 * waits 1s, then fades AlphaButton to 1. AfterHide frees the cached image. Close is ignored until
 * the fade finishes, while OK has no such check.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

//////////////////////////////////////////////////
/// class DialogOneTimeSpecialShopViewModel
//////////////////////////////////////////////////
public class DialogOneTimeSpecialShopViewModel : DialogContext
{
    private string _imageId;
    private float _alphaButton;

    //////////////////////////////////////////////////
    /// constructor

    public DialogOneTimeSpecialShopViewModel() { }

    //////////////////////////////////////////////////
    /// properties

    public string ImageId
    {
        get { return _imageId; }
        set { _imageId = value; NotifyProperty("ImageId", _imageId); }
    }

    public float AlphaButton
    {
        get { return _alphaButton; }
        set { 
            _alphaButton = value;
            NotifyProperty("AlphaButton", value);
        }
    }

    private void UpdateAlphaButton(float val)
    {
        AlphaButton = val;
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
        var config = SF.Get<MasterAppSettingService>().GetConfig<AppData.LoginResourceConfig>();
        ImageId = config != null ? config.PopupBImageId : string.Empty;
        // Reset on every show, so a reopened dialog starts with Close hidden and unclickable.
        AlphaButton = 0;
    }
    
    IEnumerator ShowAnimation()
    {
        yield return new WaitForSeconds(1f);
        // Each tween step goes through the property, so every value is notified.
        LeanTween.value(gameObject, 0, 1, 0.25f).setOnUpdate(UpdateAlphaButton);
    }

    public override void AfterShow()
    {
        base.AfterShow();
        var userinfo = SF.Get<UserInfoService>().FindOne();
        if (userinfo != null)
        {
            // Skipped when there is no user record; the fade still starts.
            SF.Get<UserPreferenceService>().SetInt(GameDefine.SHOW_APEAL_POPUP_SPECIALSHOP, (int) userinfo.TotalLogin);
        }
        
        StartCoroutine(nameof(ShowAnimation));
    }

    public override void AfterHide()
    {
        base.AfterHide();
        TextureManager.Instance.ClearCacheById(ImageId);
    }
    
    #region UI Event Methods

    public void OnClickOK()
    {
        DialogCallBack((int)DialogResult.OK);
    }

    public void OnClickClose()
    {
        // This is an exact comparison, so only the tween's final value of 1 enables Close.
        if (AlphaButton != 1f) return;
        
        DialogCallBack((int)DialogResult.Close);
    }

    #endregion
}
