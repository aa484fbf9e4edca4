/*
 * A confirm dialog with a title and body, built on the time-scale dialog context. PassParams marks
 * the context hidden and hands its positional arguments to InitMessage. InitMessage stores both
 * texts, keeps the caller's callbacks with their argument arrays, and restarts an optional content
 * object. OK forwards to the stored callback or, when none was given, reports the Ok code through
 * DialogCallBack; Cancel always forwards to the stored cancel callback. The lifecycle and
 * readiness overrides only defer to the base class.
 */
using UnityEngine;
using System.Collections.Generic;
using Foundation.Databinding;

[BasicView]
public class DialogConfirmViewModel : DialogTimeScaleContext
{
    public static readonly string ANIM_SHOW = "Show";
    public static readonly string ANIM_HIDE = "Hide";

    BaseContext.Callback OKCallbackMethod;
    object[] OKCallbackParams;

    BaseContext.Callback CancelCallbackMethod;
    object[] CancelCallbackParams;

	/// <summary>
	/// Optional child object, assigned outside this script, that InitMessage switches off and on
	/// each time the message is set.
	/// </summary>
	public GameObject contentGo;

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

    public void OnClickOK()
    {        
        // Without an OK callback the dialog still reports the standard Ok code, so a caller may
        // pass only the two texts.
        if(OKCallbackMethod!=null)
            SendMessageBack(OKCallbackMethod, OKCallbackParams);
        else
            DialogCallBack((int)GameDefine.ButtonCallback.Ok);
    }

    public void OnClickCancel()
    {
        SendMessageBack(CancelCallbackMethod, CancelCallbackParams);
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        this.Status = ContextStatus.HIDE;

        try
        {
            // The order is title, content, OK callback, cancel callback, OK params, cancel params,
            // so two arguments give text only. Only UnityException is caught, so a wrong type or
            // fewer than two arguments throws out of this method.
            this.InitMessage(
                (string)args[0],
                (string)args[1],
                (args.Length > 2) ? (BaseContext.Callback)args[2] : null,
                (args.Length > 3) ? (BaseContext.Callback)args[3] : null,
                (args.Length > 4) ? (object[])args[4] : null,
                (args.Length > 5) ? (object[])args[5] : null
                );
            
        }
        catch (UnityException e)
        {
            Logger.Log(e);
            
        }        
    }
 
    public void InitMessage(string title, string content, BaseContext.Callback okCallbackMethod, BaseContext.Callback cancelCallbackMethod = null, object[] okCallbackParams = null, object[] cancelCallbackParams = null)
    {    
        Title = title;
        Content = content;
        OKCallbackMethod = okCallbackMethod;
        CancelCallbackMethod = cancelCallbackMethod;
        OKCallbackParams = okCallbackParams;
        CancelCallbackParams = cancelCallbackParams;

		if (this.contentGo != null)
		{
			// Disabling and re-enabling in one step runs OnDisable and OnEnable on the object and
			// its components, which restarts enable-driven behaviour for the new text.
			this.contentGo.SetActive (false);
			this.contentGo.SetActive (true);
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
