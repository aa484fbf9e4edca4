/*
 * Warning dialog with a title and content; OK sends back an optional callback with optional
 * parameters.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DialogMultiWarningViewModel : DialogContext 
{

    BaseContext.Callback CallbackMethod;


    object[] CallbackParams;

    [ShowAttribute]
    public string Title
    {
        get { return GetValueAsString("Title"); }
        set { SetValueAndNotify("Title", value); }
    }

    [ShowAttribute]
    public string Content
    {
        get { return GetValueAsString("Content"); }
        set { SetValueAndNotify("Content", value); }
    }

	protected override IEnumerator FixContext (int sortingOrder = 50)
	{
		// Ignores the passed sorting order and always uses 100.
		return base.FixContext (100);
	}
    
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        Title = args[0].ToString();
        Content = args[1].ToString();
        // Cleared on every call so a callback from an earlier showing is not reused. args[2] must
        // be a BaseContext.Callback and args[3] an object[].
        CallbackMethod = null;
        CallbackParams = null;
        if (args.Length > 2)
        {
            CallbackMethod = (BaseContext.Callback)args[2];
        }
        if (args.Length > 3)
        {
            CallbackParams = (object[])args[3];
        }
    }

    public void OnClickOK()
    {
        // Taps are ignored while the dialog is not fully shown.
        if (Status != ContextStatus.SHOW)
        {
            return;
        }

        SendMessageBack(CallbackMethod, CallbackParams);
    }

}
