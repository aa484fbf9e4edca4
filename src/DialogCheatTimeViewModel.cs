/*
 * Dialog that calls SceneManager.Instance.TimeScale(false, -1f) each time it is shown; every other
 * lifecycle override defers to the DialogContext base. Its show transition places it at the show
 * position fully opaque with no animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[BasicView]
public class DialogCheatTimeViewModel : DialogContext
{
    #region MVVM EventHandler 
    public DialogCheatTimeViewModel()
    {
    }
    #endregion

    #region abstract
    public override void PassParams(params object[] args)
    {
    }
    public override void BeforeLoad()
    {
        base.BeforeLoad();
    }

    public override void AfterLoad()
    {
        base.AfterLoad();
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
    }

    public override void AfterShow()
    {
        base.AfterShow();

        // Runs after the base show logic, on every show, not only on the first load.
        SceneManager.Instance.TimeScale(false, -1f);
    }

    public override void BeforeHide()
    {
        base.BeforeHide();
    }

    public override void AfterHide()
    {
        base.AfterHide();
    }

    public override void BeforeUnLoad()
    {
        base.BeforeUnLoad();
    }

    public override void AfterUnload()
    {
        base.AfterUnload();
    }

    public override bool IsCache
    {
        get
        {
            return base.IsCache;
        }
    }

    public override bool IsReadyHide
    {
        get
        {
            return base.IsReadyHide;
        }
    }

    public override bool IsReadyShow
    {
        get
        {
            return base.IsReadyShow;
        }
    }

    public override List<ContextEnum> HideModules()
    {
        return base.HideModules();
    }

    /// <summary>
    /// Snaps into place instead of animating, then yields once so it still works as the coroutine
    /// the base class runs.
    /// </summary>
    protected override IEnumerator ShowTransition()
    {
        RectTransform.anchoredPosition = ShowAnchorPosition();
        canvasGroup.alpha = 1f;

        yield return 0;
    }
    #endregion

}
