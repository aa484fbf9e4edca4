/*
 * Scene context with no logic beyond marking the monster button as the active footer button.
 */
using UnityEngine;
using UnityEngine.UI;
using Foundation.Databinding.View;

[BasicView]
public class MonsterItemMenuViewModel : SceneContext
{
    public MonsterItemMenuViewModel()
    {

    }

    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.MONSTER;
        }
    }
}
