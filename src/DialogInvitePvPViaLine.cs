/*
 * Shares a PvP invite: Share keeps the PvP connection open under the passed passcode, formats the
 * invite text and hands it to SocialBinding.ShareLine.
 */
using System;
using UI;

public class DialogInvitePvPViaLine : DialogContext{

	private string message = string.Empty;
	private string passCode = string.Empty;

	public DialogInvitePvPViaLine() {}

	public override void PassParams (params object[] args)
	{
		// If any argument is given, a second one must also be present as the passcode string.
		if (args  != null && args.Length > 0) {
			message = args [0].ToString ();
			passCode = (string)args [1];
		}
	}

	public void Share() {
		if(MultiManager._Instance.Service == null || !MultiManager._Instance.Service.IsOpen) {
			Hide();
			return;
		}

		MultiManager._Instance.KeepConnection(global::Battle.BattleType.PVP, passCode);

		Logger.Log(message, string.Empty, string.Empty);
		var playStore = "http://game.example/";
		message = String.Format(GameDefine.INVITE_PVP_LINE_MSG, message, playStore);
		Logger.Log(message, string.Empty, string.Empty);
		// The callback names are passed as strings and must keep matching the methods below.
		SocialBinding.ShareLine(message, string.Empty, this.gameObject.name, "CallbackShareSuccess", "CallbackShareFail");

		Hide();
	}

	public void Cancel() {
		Hide();
	}

	public void CallbackShareSuccess() {
	}

	public void CallbackShareFail() {
	}
}
