/*
 * Opens the detail scene for an icon's jewel, read either from the BindingContext's data instance
 * or from a passed controller. Both pass a one-element argument array, so the detail view opens
 * without learn-mode arguments.
 */
using Foundation.Databinding.View;
using UnityEngine;

public class SkillJewelIcon : MonoBehaviour
{
    public void OpenSkillJewelDetails()
    {
        BindingContext bindingContext = GetComponent<BindingContext>();
        if (bindingContext != null) {
            // The explicit cast throws if DataInstance is another type.
            AppData.SkillJewelIconController skillJewel = (AppData.SkillJewelIconController)bindingContext.DataInstance;
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_SKILL_JEWEL_DETAIL, new object[] {skillJewel.UserSkillJewel});
        }
    }

    public void OpenSkillJewelDetails (AppData.SkillJewelIconController skill) {
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_SKILL_JEWEL_DETAIL, new object[] {skill.UserSkillJewel});
    }
}
