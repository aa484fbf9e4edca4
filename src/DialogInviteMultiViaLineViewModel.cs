/*
 * Shares a multiplayer room invite. PassParams stores a message, area name, stage name and pass
 * code. Share keeps the multiplayer connection for that pass code, formats the invite text and
 * passes it to SocialBinding.ShareLine with this GameObject's callback method names.
 */
using UnityEngine;

public class DialogInviteMultiViaLineViewModel : DialogContext
{
	string message = string.Empty;
	string areaName = string.Empty;
	string stageName = string.Empty;
	string passCode = string.Empty;

	public DialogInviteMultiViaLineViewModel ()
	{
	}

	public override void PassParams (params object[] args)
	{

		// Expects four arguments when any are given; args[3] is cast directly to string.
		if (args != null && args.Length > 0) {
			message = args [0].ToString ();
			areaName = args [1].ToString();
			stageName = args [2].ToString();
            passCode = (string)args[3];
		}
	}

	public void Share ()
	{
		// Without an open multiplayer service, the dialog closes without sharing anything.
		if (MultiManager._Instance.Service == null ||
		    !MultiManager._Instance.Service.IsOpen) {
			Hide ();
			return;
		}

		MultiManager._Instance.KeepConnection (Battle.BattleType.MULTI, passCode);
	
		Logger.Log(message, string.Empty, string.Empty);
		string url = "http://game-site.example/";

		// Overwrites message with the full invite, so a second Share call would format the
		// already-formatted text.
		message = string.Format (GameDefine.INVITE_MULTI_LINE_MSG, areaName, stageName, message, url);

		Logger.Log(message, string.Empty, string.Empty);
		// The callbacks are named by string along with gameObject.name, so renaming those methods
		// breaks the callback.
		SocialBinding.ShareLine (message, string.Empty, gameObject.name, "CallbackShareSuccess", "CallbackShareFail");
        
        

		Hide ();
	}

	public void Cancel ()
	{
		DialogCallBack (DiaLogButton.Btn_Ok);
	}

	public void CallbackShareSuccess ()
	{

	}

	public void CallbackShareFail ()
	{
		
	}

}
