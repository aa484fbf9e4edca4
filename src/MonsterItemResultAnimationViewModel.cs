/*
 * Scene context that, when passed exactly one user monster, waits two seconds and then switches to
 * that monster's detail scene, passing the rune shop scene as an extra reference. Header and
 * footer modules are hidden while it shows. Any other argument count starts nothing and leaves the
 * scene in place.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Foundation.Databinding.View;
using System.Collections.Generic;

public class MonsterItemResultAnimationViewModel : SceneContext
{

    public MonsterItemResultAnimationViewModel()
    {

    }

    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.MONSTER;
        }
    }

    public override void PassParams(params object[] args)
	{
        base.PassParams(args);
        if (args != null && args.Length == 1)
        {
            StartCoroutine("PlayAnimation", (AppData.UserMonster)args[0]);
        }
    }

    IEnumerator PlayAnimation(AppData.UserMonster userMonster)
    {
        yield return new WaitForSeconds(2f);
		SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_DETAIL, userMonster, ContextEnum.SCENE_RUNE_SHOP);
    }

    public override List<ContextEnum> HideModules()
    {
        return new List<ContextEnum> {ContextEnum.MODULE_HEADER, ContextEnum.MODULE_FOOTER};
    }
}
