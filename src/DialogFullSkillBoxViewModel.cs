/*
 * Dialog shown when the skill box is full, offering to extend it, learn skills or sell skill
 * jewels. Each navigation button switches scene with SwitchStateWithRef and then closes with
 * result 0. Extending requires the relevant mission to be DONE. Otherwise a blocked-shop message
 * opens and this dialog stays open.
 */
using System;
using UnityEngine;

public class DialogFullSkillBoxViewModel : DialogContext
{
	private int _amoSkill;

	public int AmoSkill
	{
		get
		{
			return this._amoSkill;
		}
		set
		{
			this._amoSkill = value;
			base.NotifyProperty<int>("AmoSkill", value);
		}
	}

	public override void PassParams(params object[] args)
	{
		base.PassParams(args);
		this.AmoSkill = SF.Get<UserInfoService>().AmoSkill();
	}

	public void OnClickExtenSkillBtn()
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
			SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_EXTEND_SKILL_BOX, new object[0]);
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

	public void OnClickLearnSkillBtn()
	{
		SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_SKILL_JEWEL_BOX_HOLDER, new object[0]);
		base.DialogCallBack(0, new object[0]);
	}

	public void OnClickSellSkillBtn()
	{
		SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_SELL_SKILL_JEWEL, new object[0]);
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
