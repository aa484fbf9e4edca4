/*
 * A warning dialog that closes itself 2 seconds after showing, or earlier when OK is tapped.
 * Closing answers DIALOG0 and starts the title BGM.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[BasicView]
public class DialogMessageWarningViewModel : DialogContext
{
    /// <summary>
    /// Starts true, so OK taps before AfterShow are ignored. It is set back to true on the first
    /// close, so the timer and a tap cannot both fire the callback.
    /// </summary>
    bool isProcess = true;

    public DialogMessageWarningViewModel()
    {
    }

    public void OnClickOK()
    {
       if(isProcess) return;
       // A coroutine started by name can only be stopped by the same name, which is why both calls
       // use the string "AutoTap".
       StopCoroutine ("AutoTap");
       isProcess = true;
       DialogCallBack ((int)DialogMessageEnum.DIALOG0);
       SoundManager._Instance.PlayBgmTitle ();
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
    }

    public override void AfterShow()
    {
        // Cleared before the base runs and the timer starts, so OK is accepted from this point on.
        isProcess = false;
        base.AfterShow ();
        StartCoroutine ("AutoTap");
    }

    IEnumerator AutoTap()
    {
       yield return new WaitForSeconds (2f);
       OnClickOK();
    }
}
