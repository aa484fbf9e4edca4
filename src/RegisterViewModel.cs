/*
 * Runs the nickname dialog and the account registration request. BeforeShow hides the sync tip and
 * fills the field with a random nickname. OnValidateText cleans the input and enables OK.
 * OnClickOK checks the network and validates the name, then ChangeNickName sends the change
 * request and handles the reply. Register is a coroutine that sends APIRegister and waits until a
 * callback answers; on success it sets the static flag that JustRegister reports.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RegisterViewModel : DialogContext
{
	public InputField NickName;

	public Button ButtonOK;

	public GameObject MessageBox;

	public GameObject buttonYes;

	public TextMeshProUGUI Message;

	public TextMeshProUGUI Content;

	/// <summary>
	/// Static, so it outlives the dialog instance; it is set only in Register's success callback.
	/// </summary>
	private static bool register;

	public static bool JustRegister()
	{
		return RegisterViewModel.register;
	}

	public override void BeforeHide()
	{
		base.BeforeHide();
		if (TutorialManager.Instance != null)
		{
			TutorialManager.Instance.ActionLogPoint(TutorialAction.TutorialLogPoint.TUTORIAL_INPUT_NICKNAME, false);
		}
	}

	public void OnValidateText()
	{
		try
		{
			// The cleaned text is written back, so "  Bob " becomes "Bob" and enables OK, while "
			// " becomes empty and disables it.
			string nickName = this.NickName.text.Trim();
			nickName = NativeHelper.FilterEmoji(nickName);
			this.ButtonOK.interactable = !string.IsNullOrEmpty(nickName);
			this.NickName.text = nickName;
		}
		catch (Exception ex)
		{
			Logger.Log(ex.ToString(), string.Empty, string.Empty);
		}
	}

	public override void BeforeShow()
	{
		base.BeforeShow();
		SyncViewModel syncViewModel = UnityEngine.Object.FindObjectOfType<SyncViewModel>();
		// Each link is checked, since FindObjectOfType returns null when no SyncViewModel is in
		// the scene.
		if (syncViewModel != null && syncViewModel.loopScrollViewTip != null && syncViewModel.loopScrollViewTip.canvasGroup != null)
		{
			syncViewModel.loopScrollViewTip.canvasGroup.alpha = 0f;
		}
		this.NickName.text = TutorialService.RandomNickname();
	}

	public void ChangeNickName(string nickName)
	{
		APIChangeNickName apiChangeNickName = new APIChangeNickName(nickName);
		// Both callbacks branch on StatusCode, and only a 200 reply reaching OnComplete commits
		// the nickname.
		apiChangeNickName.OnComplete = delegate(string result)
		{
			if (apiChangeNickName.StatusCode == 1004)
			{
				SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_MESSAGE, null, new object[]
				{
					GameDefine.NICKNAME_NOT_GOOD_WORD,
					string.Empty
				});
			}
			else if (apiChangeNickName.StatusCode != 200)
			{
				SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_MESSAGE, null, new object[]
				{
					GameDefine.NICKNAME_UNKOWN_MESSAGE,
					string.Empty
				});
			}
			else
			{
				// The nickname is stored locally and both tutorial steps are marked finished.
				// DialogCallBack with 0 then reports success to the caller.
				SF.Get<UserInfoService>().SetNickname(nickName);
				TutorialService.SetFinishStep(TutorialFinishStep.NICK_NAME);
				TutorialService.SetFinishStep(TutorialFinishStep.END);
				this.DialogCallBack(0, new object[0]);
			}
		};
		apiChangeNickName.OnErrorGUI = delegate(APIBase<string> api, string s)
		{
			int statusCode = api.StatusCode;
			if (statusCode != 200)
			{
				if (statusCode == 1004)
				{
					SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_MESSAGE, null, new object[]
					{
						GameDefine.NICKNAME_NOT_GOOD_WORD,
						string.Empty
					});
					// Only this 1004 error path clears the field.
					this.NickName.text = string.Empty;
					return;
				}
				SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_MESSAGE, null, new object[]
				{
					GameDefine.NICKNAME_UNKOWN_MESSAGE,
					string.Empty
				});
			}
		};
		apiChangeNickName.Request();
	}

	public void OnClickOK()
	{
		// The offline check runs before the field is read, so the typed text is kept when there is
		// no connection.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			SceneManager.Instance.ShowApiError((int)Error.CONNECTION, null);
			return;
		}
		string title = string.Empty;
		string content = string.Empty;
		string nickName = this.NickName.text;
		// The field is cleared before validation, so it is empty whether validation passes or
		// fails.
		this.NickName.text = string.Empty;
		// The title and content for the message dialog come back through the ref parameters.
		if (!NicknameHelper.VaidationNickName(nickName, ref title, ref content))
		{
			SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_MESSAGE, null, new object[]
			{
				title,
				content
			});
			return;
		}
		this.ChangeNickName(nickName);
	}

	public IEnumerator Register()
	{
		// Both callbacks capture this flag, and the loop below yields once per frame until one of
		// them clears it.
		bool wait = true;
		APIRegister apiRegister = new APIRegister();
		apiRegister.Body = ParameterHelper.RegisterParams(this.NickName.text);
		apiRegister.OnComplete = delegate(string uId)
		{
			// The registration record uses the field's text at callback time.
			RegisterAction registerAction = new RegisterAction(this.NickName.text, uId);
			registerAction.Write();
			this.buttonYes.SetActive(true);
			wait = false;
			SetUserIdBL setUserIdBL = new SetUserIdBL(uId);
			setUserIdBL.Submit();
			// This hides the dialog's own GameObject, and the registration flags are set after it.
			base.gameObject.SetActive(false);
			InvitaionFriendService.JustRegister = true;
			RegisterViewModel.register = true;
		};
		apiRegister.OnErrorGUI = delegate(APIBase<string> api, string s)
		{
			this.buttonYes.SetActive(true);
			wait = false;
			int statusCode = api.StatusCode;
			if (statusCode != 200)
			{
				if (statusCode == 1004)
				{
					SceneManager.Instance.ShowMessageDialog(GameDefine.NICKNAME_NOT_GOOD_WORD, string.Empty, null, new object[0]);
				}
				else if (statusCode == 7002)
				{
					string message = GameDefine.SYNC_ERROR;
					// A non-empty server message replaces the default SYNC_ERROR text.
					if (!string.IsNullOrEmpty(s))
					{
						message = s;
					}
					SceneManager.Instance.ShowMessageDialog(string.Empty, message, null, new object[0]);
				}
				else if (api.StatusCode == 7001)
				{
					NativeHelper.MakeCrashApp();
				}
				else
				{
					SceneManager.Instance.ShowMessageDialog(GameDefine.NICKNAME_UNKOWN_MESSAGE, string.Empty, null, new object[0]);
				}
			}
		};
		apiRegister.Request();
		while (wait)
		{
			yield return null;
		}
		yield break;
	}
}
