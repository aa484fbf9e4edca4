/*
 * Friend-point shortage notice: BeforeShow loads the user's current friend points, cast to int,
 * into the bound FriendPoint, and OK hides the dialog.
 */
using UnityEngine;

public class DialogGachaFriendNotEnoughFriendPointViewModel : DialogContext
{

	private int _friendPoint;
	
	public DialogGachaFriendNotEnoughFriendPointViewModel()
	{

	}

	public int FriendPoint
	{
		get { return _friendPoint; }
		set
		{
			_friendPoint = value;
			NotifyProperty("FriendPoint", value);
		}
	}
	
	public override void BeforeShow()
	{
		base.BeforeShow();

		FriendPoint = (int)SF.Get<UserInfoService>().FindOne().FriendPoint;
	}
	
	public void OnClickOK()
	{
		this.Hide();
	}
}
