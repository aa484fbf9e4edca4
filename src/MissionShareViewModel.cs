/*
 * Shares a user mission's message to Facebook or Twitter through a native binding and completes
 * the mission once a share succeeds. Each share call passes this GameObject's name and the
 * callback method names, so the result comes back through ShareSocialSuccess or ShareSocialFailed.
 * PassParams must run before either click handler, because both read the mission it stores.
 */
#define LOGGER

using UnityEngine;

public class MissionShareViewModel : SceneContext
{
	private AppData.UserMission userMission;

	private MissionService missionService = SF.Get<MissionService>();

	public MissionShareViewModel()
	{
	}

	public override void PassParams(params object[] args)
	{
		base.PassParams(args);
		// Only a call with exactly one argument sets the mission; any other count leaves the field
		// unchanged.
		if (args != null && args.Length == 1)
		{
			userMission = (AppData.UserMission)args[0];
		}
	}

	public void OnClickFaceBook()
	{
		string messageText = " ";
		if (userMission.MasterMission != null)
		{
			// The loop does not stop at the first match, so the last ALL or FACEBOOK message wins.
			// For example, [ALL "a", FACEBOOK "b"] shares "b". With no match, a single space is
			// shared.
			for (int i = 0; i < userMission.MasterMission.MessageList.Count; i++)
			{
				Logger.Log(userMission.MasterMission.MessageList[i].MessageType, string.Empty, string.Empty);
				if (userMission.MasterMission.MessageList[i].MessageType == SocialTypeEnum.ALL || userMission.MasterMission.MessageList[i].MessageType == SocialTypeEnum.FACEBOOK)
				{
					messageText = userMission.MasterMission.MessageList[i].MessageContent;
				}
			}
			// The callbacks are found by these method names, so renaming them breaks result
			// delivery.
			SocialBinding.ShareFacebook(messageText, string.Empty, gameObject.name, "ShareSocialSuccess", "ShareSocialFailed");
		}
		else
		{
			SceneManager.Instance.SwitchBackState();
		}
	}

	protected override FooterButtonType ActiveFooterButton
	{
		get
		{
			return FooterButtonType.HOME;
		}
	}

	public void OnClickTwitter()
	{
		string messageText = " ";
		if (userMission.MasterMission != null)
		{
			for (int i = 0; i < userMission.MasterMission.MessageList.Count; i++)
			{
				// As with Facebook, the last ALL or TWITTER match is the one shared.
				Logger.Log(userMission.MasterMission.MessageList[i].MessageType, string.Empty, string.Empty);
				if (userMission.MasterMission.MessageList[i].MessageType == SocialTypeEnum.ALL || userMission.MasterMission.MessageList[i].MessageType == SocialTypeEnum.TWITTER)
				{
					messageText = userMission.MasterMission.MessageList[i].MessageContent;
				}
			}
			SocialBinding.ShareTwitter(messageText, string.Empty, gameObject.name, "ShareSocialSuccess", "ShareSocialFailed");
		}
		else
		{
			SceneManager.Instance.SwitchBackState();
		}
	}

	public void ShareSocialSuccess(string message)
	{
		BusinessResult businessResult = missionService.CompleteMission(userMission.Id, 0);
		if (businessResult.result == BusinessResult.SUCCESS)
		{
			SceneManager.Instance.SwitchBackState();
		}
		else
		{
			// The dialog's close callback is Back, so both success and error end by returning to
			// the previous state.
			SceneManager.Instance.ShowMessageDialog("ERROR", businessResult.errorMessage + "-" + message, Back);
		}
	}

	public void ShareSocialFailed(string message)
	{
		SceneManager.Instance.ShowMessageDialog("ERROR", "Share Error : " + message, Back);
	}

	/// <summary>
	/// Its params signature lets it serve as a dialog callback.
	/// </summary>
	public void Back(params object[] args)
	{
		SceneManager.Instance.SwitchBackState();
	}
}
