/*
 * Toast dialog that shows a bound Message and hides itself after a delay. PassParams sets the
 * message and the number of seconds. AfterShow starts a coroutine that waits that long and then
 * asks SceneManager to hide the toast dialog. The show transition has no animation.
 */
using System.Collections;
using System.Collections.Generic;
using Foundation.Databinding.Model;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Foundation.Databinding;
using Battle;
using TMPro;
using AppData;
using Spine.Unity;

[BasicView]
public class DialogToastViewModel : DialogContext
{
    string _message;
    public string Message
    {
        get
        {
            return _message;
        }
        set
        {
            _message = value;
            NotifyProperty("Message", value);
        }
    }

    /// <summary>
    /// Delay in whole seconds; it is used when PassParams has not supplied one.
    /// </summary>
    int timeHiden = 2;

    #region abstract
    public DialogToastViewModel()
    {
    }
    public override void PassParams(params object[] args)
    {
        // Fewer than two arguments keep the previous message and delay; the second argument must
        // be a boxed int, or the cast throws.
        if(args.Length >= 2)
        {
            Message = (string)args[0];
            timeHiden = (int)args[1];
        }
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

        // A new countdown starts on each show; as a Unity coroutine it stops if this object is
        // disabled or destroyed.
        StartCoroutine(AutoHiden());
    }

    public override void BeforeHide()
    {
        base.BeforeHide();
    }

    public override void AfterHide()
    {
        base.AfterHide();
    }

    IEnumerator AutoHiden()
    {
        yield return new WaitForSeconds(timeHiden);

        // Hides by the DIALOG_TOAST context rather than through this instance's own Hide.
        SceneManager.Instance.HideDialog(ContextEnum.DIALOG_TOAST, true);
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
    /// Places the toast and makes it opaque at once, yielding a single frame.
    /// </summary>
    protected override IEnumerator ShowTransition()
    {
        RectTransform.anchoredPosition = ShowAnchorPosition();
        canvasGroup.alpha = 1f;

        yield return 0;
    }
    #endregion

}
