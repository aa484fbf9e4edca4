/*
 * Invite dialog that builds a share text and hands it to a social plugin for Facebook, Twitter,
 * LINE or email. BeforeLoad caches the customer id and invite link, and randomMessage combines
 * them with a settings message at each click. The plugin receives this object's name and the
 * method names ShareSocialSuccess and ShareSocialFailed, and both hide the loading indicator.
 */
using Foundation.Databinding.View;
using UnityEngine;

public class DialogInviteFriendViewModel : DialogContext
{
    /// <summary>
    /// Services are resolved once, when the component is constructed.
    /// </summary>
    private UserInfoService userInfoService = SF.Get<UserInfoService>();
    private MasterAppSettingService masterAppSetting = SF.Get<MasterAppSettingService>();
    private string m_customerId;
    private string m_inviteUrl;
    private string invite_message;

    public override void BeforeLoad()
    {
        base.BeforeLoad();

        m_customerId = userInfoService.GetCustomerId();
        m_inviteUrl = "http://invite.example/r/9";
    }

    public void OnFacebookClick()
    {
        UIIndicator.Show();
        randomMessage();
        // The last two arguments name the callback methods on this object, so renaming those
        // methods breaks the callbacks.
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
        // Unlike Facebook and Twitter, LINE and email do not show the indicator first, though
        // their callbacks still hide it.
        randomMessage();
        SocialBinding.ShareLine(invite_message, string.Empty, gameObject.name, "ShareSocialSuccess", "ShareSocialFailed");
    }

    public void OnEmailClick()
    {
        randomMessage();
        SocialBinding.ShareOnEmail(invite_message, string.Empty, string.Empty, gameObject.name, "ShareSocialSuccess", "ShareSocialFailed");
    }

    public void ClickBack()
    {
        DialogCallBack(0);
    }

    public void ShareSocialSuccess(string param)
    {
        UIIndicator.Hide();
    }

    public void ShareSocialFailed(string param)
    {
        UIIndicator.Hide();
    }

    public void randomMessage(){
        // Produces the message, a blank line, the invite link, a blank line, then the user id
        // label and the customer id. It relies on BeforeLoad having set both cached fields.
        invite_message = string.Format("{0}\n\n{1}\n\n{2}: {3}", 
            masterAppSetting.InviteFriendMessageARD(), m_inviteUrl, GameDefine.USER_ID_MESSAGE, m_customerId);
    }
}
