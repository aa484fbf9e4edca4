/*
 * Edits a multiplayer room's RoomSetting: who may join, minimum level, attributes, pass code and
 * message. PassParams only stores the arguments, and BeforeShow applies them to the controls:
 * data[0] is the RoomSetting (null makes a new one) and data[1] says whether the user hosts.
 * Control events write into roomSetting as they happen. ApplySetting checks the pass code and
 * message text and returns roomSetting through Btn_Ok, while on invalid text it hides and Reshow
 * reopens the dialog with the same setting.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogMultiConditionSetting : DialogContext 
{
	private string passCode = string.Empty;
	private string description = string.Empty;
	public Toggle All;
	public Toggle Friend;
	public Toggle Guild;
	public Toggle None;
	public Toggle Lv40;
	public Toggle Lv70;
	public Toggle Lv99;
	
	public FilterElementController AllAttribute;
    public FilterElementController Fire;
	public FilterElementController Water;
	public FilterElementController Wood;
	public FilterElementController Light;
    public FilterElementController Dark;

	public InputField Passcode;
	public InputField Message;

    public InputField passCodeInput;
	private RoomSetting roomSetting;
    public Toggle togglePasscode;

	public bool isHost = false;
	/// <summary>
	/// Not referenced in this class.
	/// </summary>
	public Toggle[] guestDisable;
	
	/// <summary>
	/// Filled by PassParams and read in BeforeShow, so the arguments must be passed before the
	/// dialog is shown.
	/// </summary>
	public object[] data;

	public Toggle toggleMessage;
	public InputField messageInput;

	public GameObject messageGroup;

	public GameObject guildCover;
	
	public Toggle DefaultLvLimitToggle;
	public Toggle DefaultFriendFilterToggle;
	/// <summary>
	/// Rebuilt from child components in every BeforeShow; index 0, the first in hierarchy order, is
	/// treated as the catch-all attribute element.
	/// </summary>
	public List<FilterElementController> attributes = new List<FilterElementController>();
	
	public override void PassParams (params object[] args)
	{
		base.PassParams (args);

		if (args != null) {
			data = args;
		}
		Debug.Log ("passparam DialogMultiConditionSetting");
	}

	public override void BeforeShow ()
	{
		base.BeforeShow ();
		
		attributes.Clear();
		
		FilterElementController [] allattributes = GetComponentsInChildren<FilterElementController> ();
		foreach (FilterElementController controller in allattributes) {
			attributes.Add(controller);
		}

		// data[1] is cast directly to bool, so a non-empty data array needs at least two entries.
		if (data != null && data.Length > 0) {
            if (data[0] != null)
            {
                roomSetting = data[0] as RoomSetting;
            }
            else
            {
                roomSetting = new RoomSetting("LV");
            }

			passCode = roomSetting.PassCode;
			description = roomSetting.Message;
			isHost = (bool) data[1];

			// When the setting is not custom, every control is reset: no message or pass code,
			// open to all, no level limit, and all attributes cleared.
			if (!GameUtil.IsCustomRoomSetting(roomSetting)) {
				toggleMessage.isOn = false;
				messageInput.text = string.Empty;

				togglePasscode.isOn = false;
				passCodeInput.text = string.Empty;

                OnSelectFriendOnly(false);
                DefaultFriendFilterToggle.isOn = true;
				
                OnSelectLevelLimit(0);
               	DefaultLvLimitToggle.isOn = true;

				FilterElementController controller = attributes[0].GetComponent<FilterElementController>();
				controller.IsActive = true;
				// With element 0 just set active, this click turns it off and activates every
				// other element, which empties roomSetting.Attributes.
				OnAttributeClick(attributes[0].gameObject);
			}
		}
		else {
			isHost = false;
			roomSetting = new RoomSetting("LV");
		}
		
		
		// Only the host sees the message controls; a guest's message toggle and text are cleared.
		if (isHost) {
			messageGroup.SetActive(true);
		}
		else {
			messageGroup.SetActive(false);
			toggleMessage.isOn = false;
			messageInput.text = string.Empty;
		}

		// The guild option is covered when the user has no guild.
		AppData.UserGuild guild = SF.Get<GuildService>().GetMyGuildInData();
		if (guild != null) {
			guildCover.SetActive(false);
		}
		else {
			guildCover.SetActive(true);
		}

		toggleMessage.isOn = !string.IsNullOrEmpty(description);

	

		togglePasscode.isOn = !string.IsNullOrEmpty(passCode);
		
		if (roomSetting.CheckFriend) {
			Friend.isOn = true;
		}
		else if (roomSetting.CheckGuild) {
			Guild.isOn = true;
		}
		else {
			All.isOn = true;
		}

		// Only 0, 40, 70 and 99 select a toggle; any other MinPoint leaves the level toggles as
		// they were.
		long point = roomSetting.MinPoint;
		switch (point) {
		case 0:
			None.isOn = true;
			break;
		case 40:
			Lv40.isOn = true;
			break;
		case 70:
			Lv70.isOn = true;
			break;
		case 99:
			Lv99.isOn = true;
			break;
		}
	

			// Active means excluded: an attribute element is active when its name is absent from
			// roomSetting.Attributes, and the catch-all is active when the list has entries.
			AllAttribute.IsActive = (roomSetting.Attributes == null || roomSetting.Attributes.Count == 0) ? false : true;
			Fire.IsActive = roomSetting.Attributes!=null && roomSetting.Attributes.Contains("FIRE") ? false : true;
			Water.IsActive = roomSetting.Attributes!=null && roomSetting.Attributes.Contains("WATER") ? false : true;
			Wood.IsActive = roomSetting.Attributes!=null && roomSetting.Attributes.Contains("TREE") ? false : true;
			Light.IsActive = roomSetting.Attributes!=null && roomSetting.Attributes.Contains("LIGHT") ? false : true;
            Dark.IsActive = roomSetting.Attributes != null && roomSetting.Attributes.Contains("DARK") ? false : true;

		if (toggleMessage.isOn) {

         	Message.text = description;
        }
		if (togglePasscode.isOn) {
           	Passcode.text = passCode;
		}
		else {
			Passcode.text = string.Empty;

		}
	}

	/// <summary>
	/// Friend and guild limits are exclusive, so setting either clears the other.
	/// </summary>
	public void OnSelectFriendOnly (bool friendOnly)
	{
		roomSetting.CheckFriend = friendOnly;
		roomSetting.CheckGuild = false;	
	}
	
	public void OnSelectGuildOnly (bool guildOnly)
	{
		roomSetting.CheckGuild = guildOnly;
		roomSetting.CheckFriend = false;
	}

	public void OnSelectLevelLimit (int limit)
	{
		roomSetting.MinPoint = limit;
	}

	public void ApplySetting ()
	{
        string password = string.Empty;

        // The pass code and message count only when their toggle is on and the text is non-empty.
        if (togglePasscode.isOn && !string.IsNullOrEmpty(passCodeInput.text))
        {
            password = passCodeInput.text;
        }

        string description = string.Empty;
        if (toggleMessage.isOn && !string.IsNullOrEmpty(messageInput.text))
        {
            description = messageInput.text;
        }

        if (!string.IsNullOrEmpty(password) || !string.IsNullOrEmpty(description))
        {
            // Both texts are checked together in one asynchronous call; with neither present, the
            // callback runs at once with false.
            NotGoodWordService.Check(password + description, ApplySettingCallback);
        }
        else
        {
            ApplySettingCallback(false);
        }

	}

	public void ApplySettingCallback(bool isNotGoodWord)
    {
		// The pass code must be hiragana, pass the word check and be at most 5 characters. A
		// 6-character code fails the length check after passing the earlier ones.
		if (togglePasscode.isOn && !string.IsNullOrEmpty(passCodeInput.text)) {

			if (!GameUtil.IsHiragana(passCodeInput.text) || isNotGoodWord) {
				// Each failure shows a message dialog whose close reopens this dialog through
				// Reshow; this one hides so it can be shown again.
				SceneManager.Instance.ShowMessageDialog(string.Empty, GameDefine.PASSCODE_INVALID_CHARACTER, Reshow);
				Hide();
				return;
			}
			else if (passCodeInput.text.Length > 5) {
				SceneManager.Instance.ShowMessageDialog(GameDefine.PASSCODE_OVER_5_CHARACTER_TITLE, GameDefine.PASSCODE_OVER_5_CHARACTER_MSG, Reshow);
				Hide();
				return;
			}
			
		}

		if (toggleMessage.isOn && !string.IsNullOrEmpty(messageInput.text)) {

			if (isNotGoodWord) {
				SceneManager.Instance.ShowMessageDialog(string.Empty, GameDefine.PASSCODE_INVALID_CHARACTER, Reshow);
				Hide();
				return;
			}
			else if (messageInput.text.Length > 24) {
				SceneManager.Instance.ShowMessageDialog(GameDefine.PASSCODE_OVER_5_CHARACTER_TITLE, GameDefine.TEXTE_OVER_24_CHARACTER_MSG, Reshow);
				Hide();
				return;
			}
			
		}
		
		if (togglePasscode.isOn) {
			roomSetting.PassCode = passCodeInput.text;
		}
		if (toggleMessage.isOn) {
			roomSetting.Message = messageInput.text;
		}

		// Empty strings become null, so the caller sees null for an unset pass code or message.
		if (string.IsNullOrEmpty(roomSetting.PassCode)) {
			roomSetting.PassCode = null;
		}
		
		if (string.IsNullOrEmpty(roomSetting.Message)) {
			roomSetting.Message = null;
		}
		
		DialogCallBack (DiaLogButton.Btn_Ok, roomSetting);
	}
	
	public void Reshow (params object[] args)
	{
		// Passes roomSetting and isHost in the same order as data[0] and data[1], with the
		// existing callbacks, so BeforeShow restores the edited values.
		SceneManager.Instance.ShowCustomDialog (ContextEnum.DIALOG_MULTI_CONDITION_SETTING, CreateCallBacks (CustomCallbacks.ToArray ()),
			roomSetting, isHost);
	}
	
	public void OnSelectPasscode()
	{
		// Turning the pass code off greys the text and clears the stored code at once; turning it
		// on darkens the text.
		if (!togglePasscode.isOn) {
			passCodeInput.textComponent.color = new Color (0.5f, 0.5f, 0.5f, 1);
			roomSetting.PassCode = null;
		}
		else {
			passCodeInput.textComponent.color = new Color (0.25f, 0.25f, 0.25f, 1);
		}
	}
	
	public void OnEndEditPasscode()
	{
		// The toggle follows the text: a non-empty entry turns it on, and an empty one turns it
		// off.
		if (string.IsNullOrEmpty(passCodeInput.text)) {
			togglePasscode.isOn = false;

		}
		else {
			togglePasscode.isOn = true;
		}
	}
	
	public void OnSelectMessage()
	{
		if (!toggleMessage.isOn) {
			messageInput.textComponent.color = new Color (0.5f, 0.5f, 0.5f, 1);
			roomSetting.Message = null;
		}
		else {
			messageInput.textComponent.color = new Color (0.25f, 0.25f, 0.25f, 1);
		}
	}
	
	public void OnEndEditMessage()
	{
		if (string.IsNullOrEmpty(messageInput.text)) {
			toggleMessage.isOn = false;
		}
		else {
			toggleMessage.isOn = true;
		}
	}
	
	public void OnAttributeClick(GameObject control)
	{
		FilterElementController ctrl = control.GetComponent<FilterElementController>();
		// Clicking the catch-all flips it; when it ends inactive, every other element turns
		// active, which empties the list below.
		if (ctrl == attributes[0]) { //預設 
			if (ctrl.IsActive) {
				ctrl.IsActive = false;
				roomSetting.IsDefaultAttributes = true;
			}
			else {
				ctrl.IsActive = true;
				roomSetting.IsDefaultAttributes = false;
			}
			
			if (!ctrl.IsActive) {
				foreach (FilterElementController c in attributes) {
					if (c != attributes[0]) {
						c.IsActive = true;
					}
				}
			}
			
		}
		else {
			
			// Clicking a single attribute makes the catch-all active and flips that element.
			roomSetting.IsDefaultAttributes = false;
			attributes[0].IsActive = true;
			
			if (ctrl.IsActive)
				ctrl.IsActive = false;
            else
               	ctrl.IsActive = true;
		}
		
		
		// Syncs the list with the elements: inactive elements are added by AttType name, active
		// ones removed, and duplicates are skipped.
		foreach (FilterElementController c in attributes) {
			
			if (c != attributes [0]) {
				
				if (c.IsActive) {
					//if already have
					if (roomSetting.Attributes.Contains(c.AttType.ToString())) {
						roomSetting.Attributes.Remove(c.AttType.ToString());
					}
				}
				else {//not
					if (!roomSetting.Attributes.Contains(c.AttType.ToString())) {
					    roomSetting.Attributes.Add(c.AttType.ToString());
					}
				}
				
			}
		}
		Debug.Log(roomSetting.Attributes.Count);
		
	}
}
