/*
 * Dialog that shows the text passed as its first argument and returns callback index 0 when Back
 * is pressed.
 */
using UnityEngine;

public class DialogArenaInvalidTeam : DialogContext
{
    string _text = string.Empty;
    public string Text
    {
        get { return _text; }
        set { _text = value; NotifyProperty("Text", value); }
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        Text = (string)args[0];
    }
    public void onClickBack()
    {
        DialogCallBack(0);
    }
}
