/*
 * Lets the room host pick a PvP team size. Each toggle maps by index to toggleValues and to a
 * block overlay in listBlock, and only the types passed in are unblocked. The chosen type becomes
 * per-team player limits, which OnApply sends to the room before going back to the previous scene.
 * Escape asks for confirmation and, if confirmed, clears the room callbacks and leaves the room.
 */
using System.Collections.Generic;
using UnityEngine;
using LWF;
using Gameprotobuf;
using UnityEngine.UI;

public class ScenePvPSettingViewModel : SceneContext
{
	public List<Toggle> pvpTypeToggles;
	public List<GameObject> listBlock;

	/// <summary>
	/// Indexed in the same order as pvpTypeToggles and listBlock, so those lists must not hold more
	/// than these four entries.
	/// </summary>
	PvPType[] toggleValues = new PvPType[] { PvPType.ONE_VS_ONE,PvPType.TWO_VS_TWO,PvPType.THREE_VS_THREE,PvPType.ONE_VS_THREE };
	/// <summary>
	/// Player limits for team A and team B, set by OnSelectPvPType and sent by OnApply.
	/// </summary>
	int maxA;
	int maxB;

	string _buttonDecision;
	public string ButtonDecision
	{
		get { return _buttonDecision; }
		set
		{
			_buttonDecision = value;
			NotifyProperty("ButtonDecision", value);
		}
	}

	public override List<ContextEnum> HideModules()
	{
		return new List<ContextEnum>(){ContextEnum.MODULE_HEADER, ContextEnum.MODULE_FOOTER};
	}

	public override void PassParams(params object[] args)
	{
		base.PassParams(args);
		List<PvPType> availableTypes;
		bool isFirstSelected = false;
		// args[0] is the list of allowed types, and the first allowed toggle becomes the
		// selection. For example, with ONE_VS_ONE missing and TWO_VS_TWO allowed, index 1 is
		// turned on and maxA and maxB become 2. Disallowed toggles are switched off and covered by
		// their block. Without args, toggles and limits are left as they were.
		if(args != null && args.Length > 0)
		{
			availableTypes = args[0] as List<PvPType>;
			for (int i = 0; i < pvpTypeToggles.Count; i++)
			{
				if (availableTypes.Contains(toggleValues[i]))
				{
					listBlock[i].SetActive(false);
					if (!isFirstSelected)
					{
						isFirstSelected = true;
                        OnSelectPvPType(i); // need to set maxAB => should not use delegate
						pvpTypeToggles[i].isOn = true;
					}
				}
				else
				{
					pvpTypeToggles[i].isOn = false;
					listBlock[i].SetActive(true);
				}
			}
		}
	}

	public override void BeforeShow()
	{
		base.BeforeShow();
		// Paired with the removal in AfterHide so OnBack is subscribed once per showing.
		BaseRealScene.Instance.OnEscape += OnBack;
	}

	public override void AfterHide()
	{
		base.AfterHide();
		BaseRealScene.Instance.OnEscape -= OnBack;
	}

	protected override FooterButtonType ActiveFooterButton
	{
		get
		{
			return FooterButtonType.NONE;
		}
	}

	public void OnBack()
	{
        SceneManager.Instance.ShowConfirmNewDialog(GameDefine.CONFIRM_QUIT_ROOM_PVP_HEADER, GameDefine.CONFIRM_QUIT_ROOM_PVP_TITLE, GameDefine.CONFIRM_QUIT_ROOM_PVP_MSG, OnConfirmQuitRoomCallback);
    }

    public void OnConfirmQuitRoomCallback(params object[] args)//confirm Quit
    {
        // All room callbacks are cleared before quitting so none of them fire after this scene has
        // moved on.
        RemoveAllEventListener();
        MultiManager._Instance.QuitRoom();
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_EVRARIO_MODE);
    }

    public void OnSelectPvPType(int type) // need to set maxAB => should not use delegate with toggles
    {
		// Maps the toggle index to limits; for example, index 3 (ONE_VS_THREE) gives maxA 1 and
		// maxB 3. Any other value leaves the limits unchanged.
		switch (toggleValues[type])
		{
			case PvPType.ONE_VS_ONE:
                maxA = 1;
                maxB = 1;
				break;
			case PvPType.TWO_VS_TWO:
                maxA = 2;
                maxB = 2;
                break;
			case PvPType.THREE_VS_THREE:
                maxA = 3;
                maxB = 3;
                break;
			case PvPType.ONE_VS_THREE:
                maxA = 1;
                maxB = 3;
                break;
			default:
				break;
		}
	}

	public void OnApply()
    {
        MultiManager._Instance.ChangeMaxPlayer(maxA, maxB);
        // Returns to the previous scene as HOST with "unblock_join" passed along.
        SceneManager.Instance.SwitchBackState(MultiRole.HOST, false, "unblock_join");
    }

    private void RemoveAllEventListener()
    {
        MultiManager._Instance.OnCloseRoomCallback = null;
        MultiManager._Instance.OnStartGameCallback = null;
        MultiManager._Instance.OnMemberUpdateCallback = null;
        MultiManager._Instance.OnQuitCallback = null;
        MultiManager._Instance.OnChangeSlotCallback = null;
        MultiManager._Instance.OnServerUpdateTeamCallback = null;
        MultiManager._Instance.OnChangeMaxPlayerCallback = null;
        MultiManager._Instance.OnUserUpdateCustomData = null;
        MultiManager._Instance.OnKickCallback = null;
        MultiManager._Instance.OnMemberNameQuitCallback = null;
        MultiManager._Instance.OnUpdateTime = null;
        MultiManager._Instance.OnBlockJoinCallback = null;
        MultiManager._Instance.OnGetPlayerInfos = null;
    }
}
