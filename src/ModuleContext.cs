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
    private bool _wasEnabled;

    /// <summary>
    /// A module enabled again after its object was switched off (as My Page's quest banner is, by
    /// HideEnterBattle and ShowEnterBattle) reloads its data through BeforeShow, unless
    /// ReLoadDataOnEnable is off. The first enable is left to the owning screen, which calls
    /// BeforeShow with its own.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();
        if (_wasEnabled && ReLoadDataOnEnable)
        {
            BeforeShow();
        }
        _wasEnabled = true;
    }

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
