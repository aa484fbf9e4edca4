/*
 * A message dialog with a header, title and body that passes button presses to callbacks chosen by
 * the caller instead of a fixed button code. PassParams marks the context hidden and then passes
 * its positional arguments to InitMessage. InitMessage stores the texts in the base value store
 * and keeps the callbacks and their argument arrays. OnClickOK and OnClickCancel later forward
 * these through SendMessageBack. The lifecycle and readiness overrides only defer to the base
 * class.
 */
using UnityEngine;
using System.Collections.Generic;
using Foundation.Databinding;

[BasicView]
public class DialogConfirmNewTypeViewModel : DialogContext
{
    public static readonly string ANIM_SHOW = "Show";
    public static readonly string ANIM_HIDE = "Hide";

    BaseContext.Callback OKCallbackMethod;
    /// <summary>
    /// Argument arrays handed back with the matching callback; either one stays null when the
    /// caller supplies none.
    /// </summary>
    object[] OKCallbackParams;

    BaseContext.Callback CancelCallbackMethod;
    object[] CancelCallbackParams;

    /// <summary>
    /// Values are kept in the base class store under the property name rather than in a field.
    /// </summary>
    [Show]
    public string Title
    {
        get { return GetValueAsString("Title"); }
        set
        {
            SetValueAndNotify("Title", value);
        }
    }
    [Show]
    public string Content
    {
        get { return GetValueAsString("Content"); }
        set
        {
            SetValueAndNotify("Content", value);
        }
    }
    /// <summary>
    /// The store key and the notification use the same spelling as the property, so a rename must
    /// change all three strings together.
    /// </summary>
    [Show]
    public string Hearder
    {
        get { return GetValueAsString("Hearder"); }
        set
        {
            SetValueAndNotify("Hearder", value);
        }
    }

    public void OnClickOK()
    {
        SendMessageBack(OKCallbackMethod, OKCallbackParams);
    }

    public void OnClickCancel()
    {
        SendMessageBack(CancelCallbackMethod, CancelCallbackParams);
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        this.Status = ContextStatus.HIDE;

        // Only UnityException is caught. A wrong argument type or too few arguments raises
        // InvalidCastException or IndexOutOfRangeException, which propagate out of this method.
        try
        {
            // The order is header, title, content, OK callback, cancel callback, OK params, cancel
            // params. For example, four arguments set the texts and the OK callback and leave the
            // other three null.
            this.InitMessage(
                (string)args[ 0],
                (string)args[ 1],
                (string)args[ 2],
                (args.Length > 3) ? (BaseContext.Callback)args[ 3] : null,
                (args.Length > 4) ? (BaseContext.Callback)args[ 4] : null,
                (args.Length > 5) ? (object[])args[ 5] : null,
                (args.Length > 6) ? (object[])args[ 6] : null
            );

        }
        catch (UnityException e)
        {
            Logger.Log(e);

        }
    }

    public void InitMessage(string header, string title,
        string content,
        BaseContext.Callback okCallbackMethod,
        BaseContext.Callback cancelCallbackMethod = null,
        object[] okCallbackParams = null,
        object[] cancelCallbackParams = null)
    {
        Hearder = header;
        Title = title;
        Content = content;
        OKCallbackMethod = okCallbackMethod;
        CancelCallbackMethod = cancelCallbackMethod;
        OKCallbackParams = okCallbackParams;
        CancelCallbackParams = cancelCallbackParams;
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
    }

    public override void AfterShow()
    {
        base.AfterShow();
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
            // Logs on every read of this property before deferring to the base.
            Logger.LogMe();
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
}
