/*
 * Dialog shown when the monster box is full, offering to extend it, strengthen monsters or sell
 * monsters. Each navigation button switches scene with SwitchStateWithRef and then closes with
 * result 0. Extending is allowed only once the relevant mission is DONE. Otherwise a blocked-shop
 * message opens and this dialog stays open.
 */
using System;
using UnityEngine;

public class DialogFullMonsterBoxViewModel : DialogContext
{
	private int _amoMonster;

	public int AmoMonster
	{
		get
		{
			return this._amoMonster;
		}
		set
		{
			this._amoMonster = value;
			base.NotifyProperty<int>("AmoMonster", value);
		}
	}

	public override void PassParams(params object[] args)
	{
		base.PassParams(args);
		this.AmoMonster = SF.Get<UserInfoService>().AmoMonster();
	}

	public void OnClickExtenBoxBtn()
	{
		AppData.UserMission userMission;

		// The mission checked depends on push mission v2: MISSION_4 when it is off, MISSION_VER2_5
		// when it is on.
		if (!VersionControl.IsApplyPushMissionV2)
		{
			userMission = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_4);
		}
		else
		{
			userMission = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_VER2_5);
		}

		if (userMission != null && userMission.StatusType == MissionStatusTypeEnum.DONE)
		{
			SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_EXTEND_MONSTER_BOX, new object[0]);
			base.DialogCallBack(0, new object[0]);
		}
		else
		{
			// The message dialog opens without a result handler, and this dialog does not close.
			SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_MESSAGE, null, new object[]
			{
				GameDefine.BLOCK_SHOP,
				string.Empty
			});
		}
	}

	public void OnClickStrengthenBtn()
	{
		SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_STRENGTHEN, new object[0]);
		base.DialogCallBack(0, new object[0]);
	}

	public void OnClickSellBtn()
	{
		SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_SELL_MONSTER, new object[0]);
		base.DialogCallBack(0, new object[0]);
	}

	public void OnCloseDialog()
	{
		base.DialogCallBack(0, new object[0]);

        // After closing, if a MypageViewModel is found and showing, it reopens its challenge
        // mission detail.
        MypageViewModel mypageViewModel = UnityEngine.Object.FindObjectOfType<MypageViewModel>();
        if (mypageViewModel != null && mypageViewModel.Status == ContextStatus.SHOW)
        {
            mypageViewModel.ShowChallengeMissionDetail();
        }
    }
}
