/*
 * Shows how many boost items are on offer along with the player's current diamond count, and
 * reports an Ok or Cancel choice to the opener. A third handler changes scene to the special shop
 * instead.
 */
using UnityEngine;
/**
 * info who buy box and ticket 
 */
public class DialogBuyItemArenaViewModel : DialogContext
{

    
    [SerializeField]
    private int _itemBoost;
    [SerializeField]
    private string _description = string.Empty;

    public int ItemBoost
    {
        get { return _itemBoost; }
        set
        {
            _itemBoost = value;
            this.NotifyProperty("ItemBoost", value);
        }
    }

    public string Description
    {
        get { return _description; }
        set { _description = value; NotifyProperty("Description", value); }
    }

    public override void PassParams(params  object[] args)
    {
        base.PassParams(args);
        // args[0] can be any object whose text is an integer, such as the string "3" or a boxed 3;
        // any other text makes int.Parse throw.
        this.ItemBoost = int.Parse(args[0].ToString());
        var userInfo = SF.Get<UserInfoService>().FindOne();
        // The diamond count of the stored user record is passed as the first format argument.
        this.Description = string.Format(GameDefine.SHORT_DESCRIPTION_BUY_ITEM_POPUP,userInfo.Diamond);
    }

    public void OnCancelClick()
    {
        DialogCallBack((int)GameDefine.ButtonCallback.Cancel);
    }

    public void OnOkClick()
    {
        DialogCallBack((int)GameDefine.ButtonCallback.Ok);
    }
    public void OnSwitchToSpecialShop()
    {
        // This handler calls no DialogCallBack, so the opener gets no button code from this path.
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_SPECIAL_SHOP);
    }
}
