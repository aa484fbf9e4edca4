/*
 * Lets the user set an optional passcode for a PvP room. BeforeShow reads a RoomSetting and a
 * message from the parameters that PassParams stored, then copies the room's passcode into the
 * input and the toggle. ApplySetting sends an enabled, non-empty passcode through
 * NotGoodWordService before ApplySettingCallback validates it; any other case goes straight to the
 * callback with false. On invalid input the dialog hides itself and shows a message dialog whose
 * callback, Reshow, opens a fresh copy carrying the same RoomSetting and callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using Foundation.Databinding;
using AppData;
using UnityEngine.EventSystems;


public class DialogPvPPasscode : DialogContext
{
	public InputField passCodeInput;
    RoomSetting roomSetting;

    public Toggle togglePasscode;
	/// <summary>
	/// Filled by PassParams and read later by BeforeShow: index 0 is the RoomSetting and index 1 is
	/// the optional message.
	/// </summary>
	public object[] data;

	private string message;
	public string Message
	{
		get { return message; }
		set
		{
			message = value;
			NotifyProperty("Message", value);
		}
	}


	public override void PassParams(params object[] args)
	{
		base.PassParams(args);
		// A null args keeps the previous data, so a reused dialog shows its last settings.
		if (args != null)
		{
			data = args;
		}
	}

	public override void BeforeShow()
	{
		base.BeforeShow();

		if (data != null && data.Length > 0)
		{
			if (data[0] != null)
			{
				// Any value that is not a RoomSetting becomes null through the as cast.
				roomSetting = data[0] as RoomSetting;
			}
			else
			{
				roomSetting = new RoomSetting("EVRARIO_PLAY_TIMES");
			}

			if (data.Length > 1)
			{
				Message = data[1].ToString();
			}
			else
			{
				Message = GameDefine.PVP_CREATE_ROOM_PASSCODE;
			}
		}

        // A non-empty stored passcode fills the input and turns the toggle on.
        if (!string.IsNullOrEmpty(roomSetting.PassCode))
        {
            this.passCodeInput.text = roomSetting.PassCode;
			this.togglePasscode.isOn = true;
        }
        else
        {
            this.togglePasscode.isOn = false;            
        }
    }

    public void ApplySetting()
    {
        if(this.togglePasscode.isOn && !String.IsNullOrEmpty(passCodeInput.text))
		{
            NotGoodWordService.Check(passCodeInput.text, ApplySettingCallback); 
		}
		else
		{
            ApplySettingCallback(false);
		}
     }


    /// <summary>
    /// Runs either as the word-check callback or directly with false. The checks run in order: text
    /// that fails GameUtil.IsHiragana or was flagged by the word check comes first, then length, so
    /// six valid characters get the over-5 message.
    /// </summary>
    public void ApplySettingCallback(bool isNotGoodWord)
    {
        if (this.togglePasscode.isOn && !String.IsNullOrEmpty(passCodeInput.text))
        {
            if (!GameUtil.IsHiragana(passCodeInput.text) || isNotGoodWord)
            {
                SceneManager.Instance.ShowMessageDialog(string.Empty, GameDefine.PASSCODE_INVALID_CHARACTER,
                this.Reshow);
                // Hiding before the return leaves roomSetting unchanged, so Reshow reopens the
                // dialog with it.
                this.Hide();
                return;
            }
            else if (passCodeInput.text.Length > 5)
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.PASSCODE_OVER_5_CHARACTER_TITLE, GameDefine.PASSCODE_OVER_5_CHARACTER_MSG,
                this.Reshow);
                this.Hide();
                return;
            }
        }

        // With the toggle off the input text is ignored, and OnSelectPasscode has already set
        // PassCode to null if it ran when the toggle went off.
        if (this.togglePasscode.isOn)
        {
            roomSetting.PassCode = passCodeInput.text;
        }

        // Turns an empty passcode into null, so the caller gets either null or a non-empty string.
        if (String.IsNullOrEmpty(roomSetting.PassCode))
        {
            roomSetting.PassCode = null;
        }
        this.DialogCallBack((int)DialogEnum.OK, roomSetting);
    }

    public void Reshow(params object[] args)
    {
        // Opens a new instance of this dialog with the same callbacks, passing the current
        // roomSetting so the new dialog starts from it.
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_PVP_PASSCODE, DialogContext.CreateCallBacks(this.CustomCallbacks.ToArray()), roomSetting);
    }

    public void OnSelectPasscode()
    {
        if (!this.togglePasscode.isOn)
        {
            // Lighter grey marks the input as disabled, and the passcode is dropped at once.
            this.passCodeInput.textComponent.color = new Color(0.5f, 0.5f, 0.5f);
            roomSetting.PassCode = null;
        }
        else
        {
            this.passCodeInput.textComponent.color = new Color(0.25f, 0.25f, 0.25f);
        }
    }

    public void OnEndEditPasscode()
    {
        // An empty input turns the toggle off, and any text turns it on.
        if (String.IsNullOrEmpty(passCodeInput.text))
        {
            this.togglePasscode.isOn = false;
        }
        else
        {
            this.togglePasscode.isOn = true;
        }

    }
}
