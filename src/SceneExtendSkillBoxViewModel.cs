using AppData;
using UnityEngine;

/// <summary>
/// The skill box extension screen. Its offer (set in the view: a number of slots for a diamond
/// price) is shown by its row (ExtendItemViewModel). A tap on the offer asks for confirmation, then
/// ExtendSkillBoxBL spends the diamonds and widens the box; its refusals show their messages.
/// </summary>
public class SceneExtendSkillBoxViewModel : SceneContext
{
    public ExtendItemViewModel Item;
    public string Title;
    public int Price;
    public int ExtendNum;

    private ExtendItem selectedItem;

    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.SHOP;
        }
    }

    public override void BeforeShow()
    {
        base.BeforeShow();

        Item.ShopAction = SceneExtendBoxViewModel.ShopAction.EXTEND_SKILL_BOX;
        Item.DataInstance = new ExtendItem(Title, Price, ExtendNum, string.Empty);
    }

    public void OnExtendClick()
    {
        selectedItem = Item._extendItem;
        SceneManager.Instance.ShowConfirmNewDialog(selectedItem.Title,
            string.Format(GameDefine.EXTEND_SKILL_BOX_STEP, selectedItem.ExtendNum),
            string.Format(GameDefine.EXTEND_SKILL_BOX_COST, selectedItem.Price), OnExtendConfirm);
    }

    public void OnExtendConfirm(params object[] args)
    {
        BusinessResult result = new ExtendSkillBoxBL().Submit(selectedItem.ExtendNum, selectedItem.Price);
        if (result.result == BusinessResult.SUCCESS)
        {
            SceneManager.Instance.ShowMessageDialog(selectedItem.Title, string.Empty);
        }
        else if (result.errorCode == BusinessResult.ERROR_CODE_NOT_ENOUGH_DIAMOND)
        {
            SceneManager.Instance.ShowMessageDialog(string.Empty, GameDefine.NOT_ENOUGH_DIAMOND_MESSAGE, OnGoToDiamondShop);
        }
        else if (result.errorCode == BusinessResult.ERROR_CODE_JEWEL_BOX_IS_FULL)
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.FULL_BOX, string.Empty);
        }
        else
        {
            SceneManager.Instance.ShowMessageDialog("Error", result.errorMessage);
        }
    }

    public void OnGoToDiamondShop(params object[] args)
    {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_BUY_DIAMOND);
    }

    public void OnBackClick()
    {
        SceneManager.Instance.SwitchBackState();
    }
}
