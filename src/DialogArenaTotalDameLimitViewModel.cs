/*
 * Dialog that shows the team passed as args[0] through its TeamControl, with args[1] as the
 * message text, and returns callback index 0 on Back.
 */
using UnityEngine;

public class DialogArenaTotalDameLimitViewModel : DialogContext
{
    public TeamControl teamControl;
    string _text = string.Empty;
    public string Text
    {
        get { return _text; }
        set { _text = value; NotifyProperty("Text", value); }
    }
    public void onClickBack()
    {
        DialogCallBack(0);
    }
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        AppData.UserTeam userTeam = (AppData.UserTeam)args[0];
        Text = (string)args[1];
        teamControl.UpdateData(userTeam,true);
    }
}
