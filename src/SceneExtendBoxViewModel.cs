/*
 * Shop entry scene for extending monster and skill boxes. PassParams can set a ShopAction, and
 * AfterShow then jumps straight to the matching extend scene. AfterHide resets the action to NONE,
 * so a later show without parameters does not jump again.
 */
using Foundation.Databinding.Model;
using AppData;
using UnityEngine;

public class SceneExtendBoxViewModel : SceneContext
{
    public enum ShopAction
    {
        NONE,
        EXTEND_MONSTER_BOX,
        EXTEND_SKILL_BOX,
    }

    private ShopAction shopAction;

    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.SHOP;
        }
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);

        // Only a single argument sets the action. Any other count keeps the current one, which is
        // NONE after a hide.
        if (args != null && args.Length == 1)
        {
            shopAction = (ShopAction)args[0];          
        }
    }

    public override void AfterShow()
    {
        base.AfterShow();

        // NONE matches no case, so the scene just stays shown.
        switch (shopAction)
        {
            case ShopAction.EXTEND_MONSTER_BOX:
                OnExtendMonsterBoxClick();
                break;
            case ShopAction.EXTEND_SKILL_BOX:
                OnExtendSkillBoxClick();
                break;
        }
    }

    public override void AfterHide()
    {
        base.AfterHide();
        shopAction = ShopAction.NONE;
    }

    public void OnExtendMonsterBoxClick()
    {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_EXTEND_MONSTER_BOX);
    }

    public void OnExtendSkillBoxClick()
    {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_EXTEND_SKILL_BOX);
    }
}
