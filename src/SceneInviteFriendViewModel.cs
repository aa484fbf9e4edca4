/*
 * Runs the invite-friend screen. BeforeLoad clears leftover battle-return overlays, may open a
 * pending invite mission, and formats the player's ID into the invite text. Share buttons compose
 * a message from the app setting text, a fixed invite link and the raw customer ID. They pass it
 * to the social share bindings, naming this GameObject's methods as the success and failure
 * handlers. Other buttons open the code-input page, the note web view or the copy dialog.
 */
using UnityEngine;
using AppData;

public class SceneInviteFriendViewModel : SceneContext
{
	private UserInfoService userInfoService = SF.Get<UserInfoService>();
	private MasterAppSettingService masterAppSetting = SF.Get<MasterAppSettingService>();
	
	private string m_customerId;
	private string m_inviteUrl;
		
	private string inputCodeURL;
	
	private string invite_message;
	
	[SerializeField] private string _userID = string.Empty;
	[SerializeField] private string _inviteText = string.Empty;
	[SerializeField] private int _inviteFriend;
	
	public string UserID {
		get {
			return _userID;
		}
		set {
			_userID = value;
			NotifyProperty("UserID", value);
		}
	}
	
	public string InviteText {
		get {
			return _inviteText;
		}
		set {
			_inviteText = value;
			NotifyProperty("InviteText", value);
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
	
	protected override FooterButtonType ActiveFooterButton {
		get {
			return FooterButtonType.FRIEND;
		}
	}
	
	public override void BeforeLoad ()
	{
		base.BeforeLoad ();
		// After returning from battle the screen fader is made transparent, its canvas is
		// disabled, loading is hidden and the flag is reset, so the invite screen is not left
		// covered.
		if(SceneManager.Instance.isBattleBack)
		{
            if (null != SceneManager.Instance.ScreenFaderImg)
            {
            	SceneManager.Instance.ScreenFaderImg.color = new Color(0,0,0,0);
            	SceneManager.Instance.ScreenFaderImg.GetComponent<Canvas>().enabled = false;
            }
           	SceneManager.Instance.HideLoading();
           	SceneManager.Instance.isBattleBack = false;
		}
		
		CheckPushMission();
		
		m_customerId = userInfoService.GetCustomerId();
		// The same fixed link goes into every share message.
		m_inviteUrl = "http://invite.example/r/9";
		
		try{
			double cusId = double.Parse(m_customerId);
			UserID = string.Format("{0:000 000 000}", cusId);
		}
		catch{
			UserID = string.Format("{0:000 000 000}", m_customerId);
		}
		
		
		// The invite text uses the grouped ID, while shared messages use the raw customer ID.
		InviteText = string.Format(GameDefine.INVITE_FRIEND_TEXT,UserID);
	}
	
	public override void PassParams (params object[] args)
	{
		base.PassParams (args);
		
		InviteFriend = userInfoService.FindOne().InvitedCount;
	}
	
	public void OnFacebookClick()
	{
		// Facebook and Twitter show the busy indicator, and the Line and email shares do not. Both
		// share handlers hide it either way.
		UIIndicator.Show();
		// invite_message is only set by randomMessage, so each share composes it first.
		randomMessage();
		// The handler names go as strings with this object's name, so renaming ShareSocialSuccess,
		// ShareSocialFailed or the GameObject breaks the link without a compile error.
		SocialBinding.ShareFacebook(invite_message, string.Empty, gameObject.name, "ShareSocialSuccess", "ShareSocialFailed");
	}
	
	public void OnTwitterClick()
	{
		UIIndicator.Show();
		randomMessage();
		SocialBinding.ShareTwitter(invite_message, string.Empty, gameObject.name, "ShareSocialSuccess", "ShareSocialFailed");
	}
	
	public void OnLineClick()
	{
		randomMessage();
		SocialBinding.ShareLine(invite_message, string.Empty, gameObject.name, "ShareSocialSuccess", "ShareSocialFailed");
	}
	
	public void OnEmailClick()
	{
		randomMessage();
		SocialBinding.ShareOnEmail(invite_message, string.Empty, string.Empty,gameObject.name, "ShareSocialSuccess", "ShareSocialFailed");
	}
	
	public void ShareSocialSuccess(string param)
    {
		UIIndicator.Hide();
    }
    
    public void ShareSocialFailed(string param)
    {
    	UIIndicator.Hide();
    }

	public void OnClickDone(params object[] args)
	{
		
	}
	
	public void OnInputCodeClick()
	{
			inputCodeURL = SettingHelper.GetInviteFriendWebURL();
			Application.OpenURL(inputCodeURL);	
	}
	
	public void randomMessage()
	{
		// The app setting message, a blank line, the link, a blank line, then the user ID label
		// with the unformatted customer ID.
		invite_message = string.Format("{0}\n\n{1}\n\n{2}: {3}",
		                               masterAppSetting.InviteFriendMessageARD(),
		                               m_inviteUrl,
		                               GameDefine.USER_ID_MESSAGE,
		                               m_customerId);
	}
	
	public void OnCopyClick()
	{	
		SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_INVITE_FRIEND);
	}
	
	public void OnClickNoteBtn()
	{
		string url = SettingHelper.GetNoteFriendWebURL();
		SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_WEB_VIEW, null, HelpViewModel.WebStaticType.NoteFriend, url);
	}

	public void InviteFriendSuccess(string message)
    {
		UIIndicator.Hide();
        Logger.Log("InviteFriendSuccess: " + message);
    }
    
    public void InviteFriendFailed(string message)
    {
		UIIndicator.Hide();
        Logger.Log("InviteFriendFailed: " + message);
    }
    
    public void CheckPushMission()
    {
    	// The flag is cleared only when a mission is found, so the start-mission dialog appears
    	// once. GetDetailMission is requested after the dialog opens.
    	if (CommonLogicManager.Instance.ShowNextMissionInviteFriend) {
			MissionService missionService = SF.Get<MissionService>();
			var missionData = missionService.CheckPushMission(SceneTypeEnum.INVITE_FRIEND);
			if (missionData != null) {
				CommonLogicManager.Instance.ShowNextMissionInviteFriend = false;
				SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_START_MISSION ,null , missionData);
				missionService.GetDetailMission(missionData.Id);
			}
		}
    }
}
