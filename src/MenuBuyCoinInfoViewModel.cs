/*
 * Shows the user's bought and free diamond counts on a menu screen. BeforeShow reads the single
 * user record and formats each count into a display string with its own format template, and each
 * setter notifies the view.
 */
using UInput = UnityEngine.Input;
using UnityEngine;

public class MenuBuyCoinInfoViewModel : SceneContext
{
    private string _diamondBought;
    private string _diamondFree;

    public MenuBuyCoinInfoViewModel()
    {

    }

    public string DiamondBought
    {
        get
        {
            return _diamondBought;
        }
        set
        {
            _diamondBought = value;
            NotifyProperty("DiamondBought", value);
        }
    }

    public string DiamondFree
    {
        get
        {
            return _diamondFree;
        }
        set
        {
            _diamondFree = value;
            NotifyProperty("DiamondFree", value);
        }
    }

    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.MENU;
        }
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
        AppData.UserInfo userInfo = SF.Get<UserInfoService>().FindOne();
        // Without a user record both strings keep their previous values, which are null on the
        // first show.
        if(userInfo != null)
        {
            DiamondBought = string.Format(GameDefine.USER_DIAMOND_BOUGHT, userInfo.DiamondBought);
            DiamondFree = string.Format(GameDefine.USER_DIAMOND_FREE, userInfo.DiamondFree);
        }
    }

}
