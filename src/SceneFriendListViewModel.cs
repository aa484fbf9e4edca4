/*
 * Runs the friend hub screen. It shows the player's own customer ID, the counts of new friends and
 * new friend requests with flags that hide each badge at zero, and the invited-friend count. It
 * also shows or hides the invite button by a feature setting and refreshes the main menu friend
 * badge each time the screen is shown.
 */
using UnityEngine;
using AppData;

public class SceneFriendListViewModel : SceneContext
{
	private UserFriendService userFriendService = SF.Get<UserFriendService>();
	private UserInfoService userInfoService = SF.Get<UserInfoService>();
	
	[SerializeField] private int _numFriends;
	[SerializeField] private int _numPendingFriend;
	[SerializeField] private int _inviteFriend;
	[SerializeField] private string _customerID = string.Empty;
	[SerializeField] private bool _isShowNumFriend;
	[SerializeField] private bool _isShowInviteFriend;
	[SerializeField] private bool _isShowPendingFriend;
	
	private UserInfo userInfo;
	
	public int NumFriends {
		get {
			return _numFriends;
		}
		set {
			_numFriends = value;
			NotifyProperty("NumFriends", value);
		}
	}
	
	public int NumPendingFriend {
		get {
			return _numPendingFriend;
		}
		set {
			_numPendingFriend = value;
			NotifyProperty("NumPendingFriend", value);
		}
	}
	
	public int InviteFriend {
		get {
			return _inviteFriend;
		}
		set {
			_inviteFriend = value;
			NotifyProperty("InviteFriend", value);
		}
	}
	
	public bool IsShowNumFriend {
		get {
			return _isShowNumFriend;
		}
		set {
			_isShowNumFriend = value;
			NotifyProperty("IsShowNumFriend", value);
		}
	}
	
	
	public bool IsShowInviteFriend {
		get {
			return _isShowInviteFriend;
		}
		set {
			_isShowInviteFriend = value;
			NotifyProperty("IsShowInviteFriend", value);
		}
	}
	public bool IsShowPendingFriend {
		get {
			return _isShowPendingFriend;
		}
		set {
			_isShowPendingFriend = value;
			NotifyProperty("IsShowPendingFriend", value);
		}
	}
	
	public string CustomerID {
		get {
			return _customerID;
		}
		set {
			_customerID = value;
			NotifyProperty("CustomerID", value);
		}
	}
	
	protected override FooterButtonType ActiveFooterButton {
		get {
			return FooterButtonType.FRIEND;
		}
	}
	
	public override void BeforeLoad ()
	{
		base.BeforeLoad();
		
		// Read once per load. A numeric customer ID is grouped as "000 000 000", and a non-numeric
		// one is inserted as raw text.
		userInfo = userInfoService.FindOne();
		
		try{
			double cusId = double.Parse(userInfo.CustomerId);
			CustomerID = string.Format("{0:000 000 000}", cusId);
		}
		catch{
			CustomerID = string.Format("{0:000 000 000}", userInfo.CustomerId);
		}
		
		
	}
	
	public override void BeforeShow ()
	{
		base.BeforeShow();
		// A zero count hides its badge, so the badge appears only for counts above zero.
		NumFriends = userFriendService.GetNewFriendCount();		
		if (NumFriends == 0) {
			IsShowNumFriend = false;
		} else {
			IsShowNumFriend = true;
		}
		
		NumPendingFriend = userFriendService.GetNewRequestUser();	
		if (NumPendingFriend == 0) {
			IsShowPendingFriend = false;
		}
		else {
			IsShowPendingFriend = true;
		}
		
		if (SceneManager.Instance.MainMenuViewModel != null) {
			SceneManager.Instance.MainMenuViewModel.OnCheckFriendBadge();
		}
		
		// Invite button visibility follows the INVITE_FRIEND_BUTTON feature setting.
		if(GameSetting.IsFeatureEnable(FEATURE.INVITE_FRIEND_BUTTON, true))
		{
			IsShowInviteFriend = true;
		}
		else
		{
			IsShowInviteFriend = false;
		}
	}
	
	public override void PassParams (params object[] args)
	{
		base.PassParams (args);

		// Read again from user info on every PassParams, so the count is current each time the
		// screen is entered.
		InviteFriend = userInfoService.FindOne().InvitedCount;
	}
}
