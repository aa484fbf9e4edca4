/*
 * Dialog with one OK action that reports button 0 through DialogCallBack.
 */
using UnityEngine;

public class DialogGPSErrViewModel : DialogContext
{
    public void OnClickOK()
    {
        DialogCallBack(0);
    }
}
