/*
 * A tutorial confirm dialog with no state of its own; it only reports a button code to its opener
 * through DialogCallBack.
 */
using UnityEngine;

[BasicView]
public class DialogConfirmMonsterTutorialViewModel : DialogContext
{
    public void CancelOnClick()
    {
        DialogCallBack((int)GameDefine.ButtonCallback.Ok);
    }
    public void OkOnClick()
    {
        DialogCallBack((int)GameDefine.ButtonCallback.Cancel);
    }
}
