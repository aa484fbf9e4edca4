/*
 * Simple message dialog: PassParams shows args[0] as the content, OK reports result 0, and Cancel
 * only hides the dialog without any callback.
 */
using UnityEngine;
using Foundation.Databinding.Model;
using AppData;
using static CommonObj;
using UnityEngine.UI;

public class DialogMessageCenter : DialogContext
{
    private string _content;
    public string Content
    {
        get { return _content; }
        set
        {
            _content = value;
            NotifyProperty("Content", _content);
        }
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        Content = (string)args[0];
    }

    public void OnClickOk()
    {
        DialogCallBack(0);
    }

    public void OnClickCancel()
    {
        Hide();
    }
}
