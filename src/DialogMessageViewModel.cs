/*
 * A general message dialog that pauses through the time-scale context and is placed on the scene
 * manager's force-dialog layer. PassParams takes a title, content, an optional callback at index 2
 * and optional callback arguments at index 3. InitMessage promotes the content to the title when
 * the title is empty. AfterShow reacts to two fixed titles: one hides the maintenance screen, and
 * the other closes the native webview and three web dialogs. Only non-clone instances are cached.
 */
using UnityEngine;
using System.Collections.Generic;

[BasicView]
public class DialogMessageViewModel : DialogTimeScaleContext
{
    public static readonly string ANIM_SHOW = "Show";
    public static readonly string ANIM_HIDE = "Hide";

    Callback CallbackMethod;
    object[] CallbackParams;

    public DialogMessageViewModel()
    {
    }

    [Show]
    public string Title
    {
        get { return this.GetValueAsString("Title"); }
        set { this.SetValueAndNotify("Title", value); }
    }

    [Show]
    public string Content
    {
        get { return this.GetValueAsString("Content"); }
        set { this.SetValueAndNotify("Content", value); }
    }

    /// <summary>
    /// Places this dialog on ForceDialogLayer rather than the base class's choice.
    /// </summary>
    protected override void FixDialog()
    {
        FixDialogContext(SceneManager.Instance.ForceDialogLayer);
    }

    public void OnClickOK()
    {
        SendMessageBack(CallbackMethod, CallbackParams);
    }

	public override void PassParams(params object[] args)
	{
        base.PassParams (args);
		Status = ContextStatus.HIDE;
		
		try
		{
		    object[] parameter = null;
		    // Index 3 must be an object[] when present, and index 2 must be a Callback.
		    if (args.Length > 3){
		        parameter = (object[]) args[3];
		    }
            this.InitMessage((string)args[0], (string)args[1], args.Length > 2 ? (Callback)args[2] : null,parameter
			);
		}
		catch (UnityException ex)
		{
			Logger.Log (ex, string.Empty, string.Empty);
		}
	}
    public void InitMessage(string title, string content, Callback callback = null, object[] callbackParams = null)
	    {
	        Title = title;
	        Content = content;
	        CallbackMethod = callback;
	        CallbackParams = callbackParams;
	        // For example, title "" and content "Retry?" become Title "Retry?" and Content "".
	        // With null content, the empty title stays as it is.
	        if(Title == null || Title == string.Empty)
	        {
	            if (Content != null ) {
	                Title = Content;
	                Content = string.Empty;
	            }
	        }

	    }

    //override life circle

    public override void BeforeShow()
    {
        base.BeforeShow();
    }

    public override void AfterShow()
    {
        base.AfterShow();

        // The comparison uses the title after the swap in InitMessage, so a message sent only as
        // content still matches.
        if (Title == GameDefine.UPDATE_MASTER_DATA_MESSAGE)
        { 
            SceneManager.Instance.NotifyCustomEvent(CustomEventType.HIDE_MAINTAINCE);
        }
        // The static string.Equals returns false rather than throwing when Title is null.
        if (string.Equals(Title, GameDefine.BLOCK_EVRARIO_BEFORE_FINISH_ARENA_TRAINING_TITLE))
        { 
            NativeHelper.CloseNativeWebview();
            // The false argument is passed the same way to each of the three dialogs being closed.
            SceneManager.Instance.HideDialog(ContextEnum.DIALOG_NEWS, false);
            SceneManager.Instance.HideDialog(ContextEnum.DIALOG_WEB_VIEW, false);
            SceneManager.Instance.HideDialog(ContextEnum.DIALOG_CUSTOM_WEBVIEW, false);
        }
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
            // Clones return false, so only the primary instance is cached.
            return !IsClone;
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
