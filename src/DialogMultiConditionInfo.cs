/*
 * Shows a room's join conditions from the RoomInfo in args[0]. It sets bound text for who may
 * join, the minimum level and the host message, and shows one icon per filtered attribute. It then
 * moves the panel vertically depending on where the pointer is on screen.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using MultiData;

public class DialogMultiConditionInfo : DialogContext 
{
	public GameObject[] attributes;
	public RectTransform root;
	
	public string _friend = string.Empty;
	public string Friend {
		get { 
			return _friend; 
		}
		set { 
			_friend = value; 
			NotifyProperty("Friend", value);
		}
	}
	
	public string _level = string.Empty;
	public string Level {
		get { 
			return _level; 
		}
		set { 
			_level = value; 
			NotifyProperty("Level", value);
		}
	}
	
	public string _message = string.Empty;
	public string Message {
		get { 
			return _message; 
		}
		set { 
			_message = value; 
			NotifyProperty("Message", value);
		}
	}
	
	public override void PassParams(params object[] args)
	{
		base.PassParams (args);
		
			// args[0] must be a RoomInfo; its showRoom settings drive every value below.
			RoomInfo room = args[0] as RoomInfo;
			
			// Friend takes priority over guild; with neither set, the room is open to everyone.
			if (room.showRoom.CheckFriend)
			{
				Friend = GameDefine.MULTI_CONDITION_CHECKFRIEND;
			}
			else if (room.showRoom.CheckGuild)
			{
				Friend = GameDefine.MULTI_CONDITION_GUILD;
			}
			else
			{
				Friend = GameDefine.MULTI_CONDITION_EVERYONE;
			}
			
			// A MinPoint of zero means no level limit; any other value is formatted into the
			// "level above" text.
			if (room.showRoom.MinPoint == 0)
			{
				Level = GameDefine.MULTI_CONDITION_ALL_LV;
			}
			else
			{
				Level = string.Format(GameDefine.MULTI_CONDITION_LV_ABOVE, room.showRoom.MinPoint);
			}
			
			if (string.IsNullOrEmpty(room.showRoom.Message))
			{
				Message = GameDefine.MULTI_CONDITION_NO_MSG;
			}
			else
			{
				Message = room.showRoom.Message;
			}

			// All icons are hidden first, so only the room's current attributes remain visible.
			for (int i = 0; i < attributes.Length; ++i)
			{
				attributes[i].SetActive(false);
			}
			
			// FIRE, WATER, TREE and LIGHT map to icons 0 to 3; any other parsed attribute lights
			// icon 4.
			for (int i = 0; i < room.showRoom.AttributeTypeFilter.Count; ++i)
			{
				AttributeTypeEnum type = (AttributeTypeEnum)Enum.Parse(typeof(AttributeTypeEnum), room.showRoom.AttributeTypeFilter[i]);
				
				if (type == AttributeTypeEnum.FIRE)
				{
					attributes[0].SetActive(true);
				}
				else if (type == AttributeTypeEnum.WATER)
				{
					attributes[1].SetActive(true);
				}
				else if (type == AttributeTypeEnum.TREE)
				{
					attributes[2].SetActive(true);
				}
				else if (type == AttributeTypeEnum.LIGHT)
				{
					attributes[3].SetActive(true);
				}
				else
				{
					attributes[4].SetActive(true);
				}
			}
			// Chooses the panel offset from pointer height against bands of 133 pixels around
			// mid-screen. With Screen.height 1920, the middle is 960, so y=1100 gives zero offset
			// and y=900 gives 202.
			float yPos = Input.mousePosition.y;
			
			if (yPos >= Screen.height/2 + 133)
			{
				root.transform.localPosition = Vector3.zero;
			}
			else if (yPos >= Screen.height/2)
			{
				root.transform.localPosition = new Vector3(0,-170,0);
			}
			else if (yPos >= Screen.height/2 - 133)
			{
				root.transform.localPosition = new Vector3(0,202,0);
			}
			else
			{
				root.transform.localPosition = new Vector3(0,40,0);
			}
	}
	
	public void HideMe()
	{
		Hide();
	}

}
