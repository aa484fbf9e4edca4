/*
 * Edits a room setting's passcode, which must pass a banned-word check, be hiragana only and be at
 * most five characters, and returns the setting through the close callback. Each rejection shows a
 * message and hides this dialog; the message's Reshow callback then opens a new copy with the same
 * setting and callbacks.
 */
using UnityEngine;
using UI;
using UnityEngine.UI;

public class DialogGachiPasscode : DialogContext {

	#region Parameters
	public InputField passCodeInput;

	private RoomSetting roomSetting;

    #endregion
    public DialogGachiPasscode()
	{}

	#region methods

	public object[] data;

	public override void PassParams(params object[] args)
	{
		base.PassParams(args);

		if(args != null)
		{
			data = args;
		}
	}

	public override void BeforeShow ()
	{
		base.BeforeShow ();

		// roomSetting is replaced only when arguments were passed; a null first argument gets a
		// new default setting.
		if(data != null && data.Length > 0)
		{
			if (data [0] != null) {
				roomSetting = data[0] as RoomSetting;
			} else {
				roomSetting = new RoomSetting("GACHI_PLAY_TIMES");
			}
		}

		if(!string.IsNullOrEmpty(roomSetting.PassCode))
		{
			passCodeInput.text = roomSetting.PassCode;
		}
	}

	public void ApplySetting()
	{
		if(!string.IsNullOrEmpty(passCodeInput.text))
		{
			NotGoodWordService.Check(passCodeInput.text, ApplySettingCallback);

		}else
		{
			SceneManager.Instance.ShowMessageDialog(GameDefine.PASSCODE_OVER_5_CHARACTER_TITLE, GameDefine.PASSCODE_OVER_5_CHARACTER_MSG, Reshow);
			Hide();
		}

	}

	/// <summary>
	/// Empty text skips the checks and is stored as null, meaning no passcode; a six-character
	/// hiragana entry fails the length check.
	/// </summary>
	public void ApplySettingCallback(bool isNotGoodWord){
		if(!string.IsNullOrEmpty(passCodeInput.text))
		{
			if(!GameUtil.IsHiragana(passCodeInput.text) || isNotGoodWord)
			{
				SceneManager.Instance.ShowMessageDialog(string.Empty, GameDefine.PASSCODE_INVALID_CHARACTER, Reshow);
				Hide();
				return;
			}
			if(passCodeInput.text.Length > 5)
			{
				SceneManager.Instance.ShowMessageDialog(GameDefine.PASSCODE_OVER_5_CHARACTER_TITLE, GameDefine.PASSCODE_OVER_5_CHARACTER_MSG, Reshow);
				Hide();
				return;
			}
		}
		roomSetting.PassCode = passCodeInput.text;

		if(string.IsNullOrEmpty(roomSetting.PassCode))
			roomSetting.PassCode = null;

		DialogCallBack(DialogResult.Close, roomSetting);
	}

	public void Reshow(params object[] args)
	{
		// roomSetting still holds the last accepted passcode, because rejected text is never
		// copied into it.
		SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GACHI_PASSCODE, CreateCallBacks(CustomCallbacks.ToArray()), roomSetting);
	}

	public void OnEndEditPasscode()
	{
		if(string.IsNullOrEmpty(passCodeInput.text))
		{
			passCodeInput.textComponent.color = new Color(0.25f, 0.25f, 0.25f, 1);
		}else
		{
			passCodeInput.textComponent.color = new Color(0.25f, 0.25f, 0.25f, 1);
		}
			
	}


	public void OnBack() {
        SceneManager.Instance.SwitchBackState();
    }
    #endregion



}
