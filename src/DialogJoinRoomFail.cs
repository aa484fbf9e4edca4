/*
 * Shows a join-failure text taken from the first argument; Confirm reports Btn_Ok only when
 * callbacks are registered.
 */
using UnityEngine;

public class DialogJoinRoomFail : DialogContext {
	
	private string _message;
	public string Message {
		get { 
			return _message;
		}
		set {
			_message = value;
			NotifyProperty("Message", _message);
		}
	}
	
	public DialogJoinRoomFail () {
	}
	
	public override void PassParams(params object[] args)
	{
		if (args != null && args.Length > 0) {
			Message = args[0].ToString();
		}
	}
	
	public void Confirm()
	{
		if (CustomCallbacks.Count > 0){
			DialogCallBack(DiaLogButton.Btn_Ok);
		}
	}
}
