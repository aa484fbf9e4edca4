/*
 * Dialog that shows a local push message and closes itself after
 * GameDefine.TIME_AUTO_HIDE_LOCAL_PUSH seconds unless OK is pressed first. Closing runs the same
 * callback either way. After hiding, it hands control back to SceneManager to show any pending
 * server push dialog.
 */
using Foundation.Databinding.View;
using System.Timers;
using System.Collections;
using UnityEngine;

public class DialogLocalNotificationViewModel : DialogContext
{

    [SerializeField]
    string _PushMessage = string.Empty;

    public string PushMessage
    {
        get { return _PushMessage; }
        set
        {
            _PushMessage = value;
            NotifyProperty("PushMessage", value);
        }
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
		// The message is taken only when exactly one argument is passed. Otherwise the previous
		// text stays.
		if(args.Length == 1){
			PushMessage = (string)args[0];
		}
    }
    
    public override void AfterShow () {
		base.AfterShow();
        // Started by name so that StopCoroutine with the same string in AfterHide can stop it.
        // Unity stops string-started coroutines only by their name.
        StartCoroutine("AutoOff");

        if(SceneManager.Instance.CurrentState != null
            && SceneManager.Instance.CurrentState.Context != null)
        {
            CanvasGroup m_CanvasGroup = SceneManager.Instance.CurrentState.Context.GetComponent<CanvasGroup>();
            if (m_CanvasGroup != null)
            {
                // Makes the current scene's canvas block raycasts again while this dialog is up,
                // if the scene has a CanvasGroup.
                m_CanvasGroup.blocksRaycasts = true;
            }
        }
	}

	public override void AfterHide () {
		base.AfterHide();
		StopCoroutine("AutoOff");
        // Called on every hide, whether the dialog closed by timeout or by OK.
        SceneManager.Instance.FinalShowServerPushNotiDialog();
	}

    IEnumerator AutoOff()
    {
        yield return new WaitForSeconds(GameDefine.TIME_AUTO_HIDE_LOCAL_PUSH);
        OnClickOK();
    }
    
    public void OnClickOK()
    {
        DialogCallBack(0);
    }
}
