/*
 * Shows a suggested room from args[0]; Join returns it with Btn_Ok, and Cancel returns Btn_Cancel
 * with no room.
 */
using UnityEngine;

public class DialogRoomSuggest : DialogContext
{
	private MultiData.RoomInfo _suggestRoom;
	public MultiData.RoomInfo SuggestRoom { 
		get {
			return _suggestRoom;
		} 
		set {
			_suggestRoom = value;
			NotifyProperty("SuggestRoom", value);
		}
	}

	public DialogRoomSuggest ()
	{

	}

	public override void PassParams (params object[] args)
	{
		if (args != null && args.Length > 0)
		{
			// A non-RoomInfo argument gives null, and Join then passes null back.
			SuggestRoom = args[0] as MultiData.RoomInfo;
		}
	}
	
	public void Join()
	{
		DialogCallBack(DiaLogButton.Btn_Ok, _suggestRoom);
	}
	
	public void Cancel()
	{
		DialogCallBack(DiaLogButton.Btn_Cancel);
	}
}
