/*
 * Dialog that shows an API error with a title and a message on the forced dialog layer. When OK is
 * pressed it hands its stored callback parameters back through the first custom callback.
 * PassParams unpacks the arguments and calls InitMessage, which fills the bound Title and Content,
 * moves a lone message into the title, and sizes the main panel to fit. Most lifecycle overrides
 * only pass through to the base class.
 */
using System.Collections.Generic;
using Foundation.Databinding;
using UnityEngine;

[BasicView]
public class DialogApiErrorViewModel : DialogTimeScaleContext
{
    public static readonly string ANIM_SHOW = "Show";

    public static readonly string ANIM_HIDE = "Hide";

    public RectTransform MainPanel;
    /// <summary>
    /// Set by InitMessage and passed unchanged to the OK callback; null when no third argument was
    /// given.
    /// </summary>
    private object[] CallbackParams;

    [Show]
    public string Title
    {
        get { return GetValueAsString("Title"); }
        set { SetValueAndNotify("Title", value); }
    }

    [Show]
    public string Content
    {
        get { return GetValueAsString("Content"); }
        set { SetValueAndNotify("Content", value); }
    }

    protected override void FixDialog()
    {
        FixDialogContext(SceneManager.Instance.ForceDialogLayer);
    }

    public void OnClickOK()
    {
        // Needs at least one custom callback to have been registered when the dialog was opened.
        SendMessageBack(CustomCallbacks[0], CallbackParams);
    }

    /// <summary>
    /// Expects args[0] as the title and args[1] as the content, both strings, and optionally
    /// args[2] as an object array. The status is set to HIDE before the message is filled in. A
    /// UnityException thrown while doing this is logged and not passed on.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        this.Status = BaseContext.ContextStatus.HIDE;

        try
        {
            object[] callbackParams = null;
            if (args.Length > 2)
            {
                callbackParams = (object[])args[2];
            }

            this.InitMessage((string)args[0], (string)args[1], callbackParams);
        }
        catch (UnityException ex)
        {
            Logger.Log(ex, string.Empty, string.Empty);
        }
    }

    public void InitMessage(string title, string content, object[] callbackParams = null)
    {
        this.Title = title;
        this.Content = content;
        CallbackParams = callbackParams;

        // When there is no title but there is a content string, the content becomes the title and
        // the content is cleared, so the panel below gets the shorter height.
        if (this.Title == null || this.Title == string.Empty)
        {
            if (this.Content != null)
            {
                this.Title = this.Content;
                this.Content = string.Empty;
            }
        }

        if (this.MainPanel != null)
        {
            // The panel is 300 high without content and 350 high with it; the width stays 500 in
            // both cases.
            if (string.IsNullOrEmpty(this.Content))
            {
                this.MainPanel.sizeDelta = new Vector2(500f, 300f);
            }
            else
            {
                this.MainPanel.sizeDelta = new Vector2(500f, 350f);
            }
        }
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
        Logger.LogMe(string.Empty);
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
            // Only instances that are not clones report themselves as cacheable.
            return !this.IsClone;
        }
    }

    public override bool IsReadyHide
    {
        get
        {
            Logger.LogMe(string.Empty);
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
