/*
 * Drives a dialog that shows how many days the user has logged in, with a popup image and
 * milestone markers. PassParams reads the user record and a type argument, then picks the image.
 * For the DayNorman type it also shows a marker for each milestone already passed and fades in the
 * day text. AfterShow starts a coroutine that saves the login count, animates a milestone reached
 * exactly today, then clears the busy flag and fades the buttons in. BeforeHide fades the text
 * out, and AfterHide resets the markers and frees the cached image.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

//////////////////////////////////////////////////
/// class DialogIntroduceLoginRewardViewModel
//////////////////////////////////////////////////
public class DialogIntroduceLoginRewardViewModel : DialogContext
{
    private string _imageId;
    /// <summary>
    /// Button opacity from 0 to 1. Close and Detail clicks are ignored until a tween drives it to
    /// exactly 1.
    /// </summary>
    private float _alphaButton;

    public TextMeshPro Loginday;
    public TextMeshPro LogindayTitle;
    /// <summary>
    /// Entries 0 to 3 match the thresholds 7, 10, 14 and 21 in PassParams. AfterHide indexes it
    /// with listAnimation's count, so it needs at least as many entries as listAnimation.
    /// </summary>
    public List<GameObject> listGet;
    public List<GameObject> listAnimation;
    public ShowIntroduceType ShowIntroduceType;
    public List<GameObject> listShowDay;
    private AppData.UserInfo userinfo;
    /// <summary>
    /// True from PassParams until ShowAnimation finishes its milestone step, and OnClickOK is
    /// blocked meanwhile.
    /// </summary>
    private bool isShowAnimation;
    //////////////////////////////////////////////////
    /// constructor

    public DialogIntroduceLoginRewardViewModel()
    {
    }

    //////////////////////////////////////////////////
    /// properties

    public string ImageId
    {
        get { return _imageId; }
        set
        {
            _imageId = value;
            NotifyProperty("ImageId", _imageId);
        }
    }

    public float AlphaButton
    {
        get { return _alphaButton; }
        set
        {
            _alphaButton = value;
            NotifyProperty("AlphaButton", value);
        }
    }

    private void UpdateAlphaButton(float val)
    {
        AlphaButton = val;
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        isShowAnimation = true;
        userinfo = SF.Get<UserInfoService>().FindOne();
        AlphaButton = 0;
        if (args != null && args.Length > 0)
        {
            // args[0] must be a ShowIntroduceType or the cast throws. With null or empty args
            // nothing below runs, so ImageId and the type keep their earlier values.
            ShowIntroduceType = (ShowIntroduceType) args[0];

            var config = SF.Get<MasterAppSettingService>().GetConfig<AppData.LoginResourceConfig>();
            if (ShowIntroduceType == ShowIntroduceType.DayNorman)
            {
                ImageId = config != null ? config.PopupAImageId : string.Empty;
                if (userinfo != null)
                {
                    Loginday.text = string.Format(GameDefine.LOGIN_DAY_CONTINUE_FORMAT, userinfo.TotalLogin);
                    // The thresholds are strict. At TotalLogin 10, marker 0 shows (10 > 7) but
                    // marker 1 does not, and day 10 itself is animated by ShowAnimation instead.
                    if (userinfo.TotalLogin > 7)
                    {
                        listGet[0].SetActive(true);
                    }

                    if (userinfo.TotalLogin > 10)
                    {
                        listGet[1].SetActive(true);
                    }

                    if (userinfo.TotalLogin > 14)
                    {
                        listGet[2].SetActive(true);
                    }

                    if (userinfo.TotalLogin > 21)
                    {
                        listGet[3].SetActive(true);
                    }
                }

                listShowDay[0].SetActive(true);
                // Fades the day text and title from transparent to opaque over 0.25s through
                // UpdateValue; BeforeHide runs the reverse.
                LeanTween.value(gameObject, 0, 1, 0.25f).setOnUpdate(UpdateValue);
            }
            else
            {
                ImageId = config != null ? config.PopupCImageId : string.Empty;
                listShowDay[1].SetActive(true);
            }
        }
    }

    public override void AfterShow()
    {
        base.AfterShow();
        // The coroutine reads userinfo and ShowIntroduceType, so PassParams must have run before
        // this.
        StartCoroutine(nameof(ShowAnimation));
    }

    IEnumerator ShowAnimation()
    {
        if (userinfo != null)
        {
            // Runs before the first yield, so the count is saved even if the dialog closes during
            // the animation.
            SF.Get<UserPreferenceService>()
                .SetInt(GameDefine.SHOW_APEAL_POPUP_LOGIN, (int) userinfo.TotalLogin);
            yield return new WaitForSeconds(0.5f);

            if (ShowIntroduceType == ShowIntroduceType.DayNorman)
            {
                // Only exact milestone days animate. At 8 nothing plays here, because marker 0 was
                // already shown statically in PassParams.
                switch (userinfo.TotalLogin)
                {
                    case 7:
                        listAnimation[0].SetActive(true);
                        yield return new WaitForSeconds(0.25f);
                        break;
                    case 10:
                        listAnimation[1].SetActive(true);
                        yield return new WaitForSeconds(0.25f);
                        break;
                    case 14:
                        listAnimation[2].SetActive(true);
                        yield return new WaitForSeconds(0.25f);
                        break;
                    case 21:
                        listAnimation[3].SetActive(true);
                        yield return new WaitForSeconds(0.25f);
                        break;
                }
            }
        }

        // Cleared before the 1s wait, so OK works about 1.25s before Close and Detail, which also
        // wait for the 0.25s fade to reach 1.
        isShowAnimation = false;
        yield return new WaitForSeconds(1f);
        LeanTween.value(gameObject, 0, 1, 0.25f).setOnUpdate(UpdateAlphaButton);
    }

    public override void BeforeHide()
    {
        base.BeforeHide();
        if (ShowIntroduceType == ShowIntroduceType.DayNorman)
        {
            LeanTween.value(gameObject, 1, 0, 0.25f).setOnUpdate(UpdateValue);
        }
    }

    void UpdateValue(float val)
    {
        // Copies Loginday's color with the new alpha onto both texts, so the title also takes
        // Loginday's RGB.
        var color = Loginday.color;
        color.a = val;
        Loginday.color = color;
        LogindayTitle.color = color;
    }

    void UpdateTitleColor(float val)
    {
    }

    public override void AfterHide()
    {
        base.AfterHide();
        if (ShowIntroduceType == ShowIntroduceType.DayNorman)
        {
            // Resets the markers so the next PassParams starts from a blank state.
            for (int i = 0; i < listAnimation.Count; i++)
            {
                listAnimation[i].SetActive(false);
                listGet[i].SetActive(false);
            }
        }

        for (int i = 0; i < listShowDay.Count; i++)
        {
            listShowDay[i].SetActive(false);
        }

        // Frees the image cached under the current ImageId once the dialog is hidden.
        TextureManager.Instance.ClearCacheById(ImageId);
    }

    #region UI Event Methods

    public void OnClickOK()
    {
        if (isShowAnimation) return;

        DialogCallBack((int) DialogResult.OK);
    }

    public void OnClickClose()
    {
        if (isShowAnimation || AlphaButton != 1f) return;

        DialogCallBack((int) DialogResult.Close);
    }

    public void OnClickDetail()
    {
        if (isShowAnimation || AlphaButton != 1f) return;

        // Builds the help page address from the server base, the page id and the shared web
        // parameters, then opens it in a web-view dialog.
        var data =
            $"{SettingHelper.SERVER_URL}/web/page?id={GameDefine.HELP_INTRODUCE_LOGIN_REWARD_DETAIL}&{SettingHelper.WebParam()}";
        SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_WEB_VIEW, null, HelpViewModel.WebStaticType.HelpIntroduceLoginRewardDetail, data);
    }

    #endregion
}
