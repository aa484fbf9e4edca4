using UnityEngine;

/// <summary>
/// Base of the parts shown inside a screen (list items, panels, tabs) and of dialogs. It keeps
/// BaseContext's load, show and hide life cycle; the owning SceneContext collects its modules in
/// BeforeLoad and calls their BeforeShow, AfterShow, BeforeHide and AfterHide with its own.
/// </summary>
[BasicView]
public class ModuleContext : BaseContext
{
    private ContextEnum _currentContextEnum = ContextEnum.NONE;

    /// <summary>
    /// Resolved lazily from the GameObject name, as SceneContext does: a trailing "(Clone)" is cut
    /// off and the rest is matched against the ContextEnum descriptions, then cached.
    /// </summary>
    public ContextEnum CurrentContextEnum
    {
        get
        {
            if (_currentContextEnum == ContextEnum.NONE)
            {
                string realName = gameObject.name;
                if (realName.IndexOf("(Clone)") > 0)
                {
                    realName = realName.Substring(0, realName.IndexOf("(Clone)"));
                }
                _currentContextEnum = SceneManager.Instance.GetPrefabEnum(realName);
            }

            return _currentContextEnum;
        }
    }
}
