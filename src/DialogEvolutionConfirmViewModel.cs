/*
 * Confirmation dialog shown before evolving or fusing a monster. PassParams first checks mission
 * 12, then takes the current monster, the result monster and a title. When the title equals
 * GameDefine.FUSION, it copies the fusion materials from the evolution action scene into
 * ListMonsterFusion. BeforeShow uses the mission flag to show the cancel blocker and the red
 * arrow, and OnClickNoBtn ignores presses while that flag is set. Yes reports 0 and No reports 1.
 */
using UnityEngine;
using Foundation.Databinding.Model;
using Foundation.Databinding.View;


public class DialogEvolutionConfirmViewModel : DialogContext
{
	private MissionService missionService = SF.Get<MissionService>();

	/// <summary>
	/// True only while push mission v2 is on and mission 12 is active and NEW or VIEWED; set by
	/// CheckInMission12.
	/// </summary>
	private bool isInNewMission12;

	[SerializeField]
	private bool _showFusionBox;

	[SerializeField]
	private string _boxTitle = string.Empty;

	[SerializeField]
	private AppData.UserMonster _userMonster = new AppData.UserMonster();

	[SerializeField]
	private AppData.UserMonster _nextMonster = new AppData.UserMonster();

	public ObservableCollection<AppData.UserMonster> ListMonsterFusion = new ObservableCollection<AppData.UserMonster>();

	public GameObject blockBtnCancel;

	public GameObject redArrow;

	public string BoxTitle
	{
		get
		{
			return this._boxTitle;
		}
		set
		{
			this._boxTitle = value;
			base.NotifyProperty<string>("BoxTitle", value);
		}
	}

	public AppData.UserMonster userMonster
	{
		get
		{
			return this._userMonster;
		}
		set
		{
			this._userMonster = value;
			base.NotifyProperty<AppData.UserMonster>("userMonster", value);
		}
	}

	public AppData.UserMonster NextMonster
	{
		get
		{
			return this._nextMonster;
		}
		set
		{
			this._nextMonster = value;
			base.NotifyProperty<AppData.UserMonster>("NextMonster", value);
		}
	}

	public bool ShowFusionBox
	{
		get
		{
			return this._showFusionBox;
		}
		set
		{
			this._showFusionBox = value;
			base.NotifyProperty<bool>("ShowFusionBox", value);
		}
	}

	public override void PassParams(params object[] args)
	{
		base.PassParams(args);
		this.CheckInMission12();
		// Cleared on every call so that materials from an earlier showing are not kept.
		this.ListMonsterFusion.Clear();
		this.userMonster = (args[0] as AppData.UserMonster);
		this.NextMonster = (args[1] as AppData.UserMonster);
		this.BoxTitle = args[2].ToString();
		if (this.BoxTitle == GameDefine.FUSION)
		{
			this.ShowFusionBox = true;
			// The materials come from the evolution action scene context found through
			// SceneManager; this dialog keeps its own copy of the list.
			SceneEvolutionActionViewModel sceneEvolutionActionViewModel = (SceneEvolutionActionViewModel)SceneManager.Instance.GetRef(ContextEnum.SCENE_EVOLUTION_ACTION, null, RefContextPositon.FORWARD);
			foreach (AppData.UserMonster item in sceneEvolutionActionViewModel.ListFusionMonsters)
			{
				this.ListMonsterFusion.Add(item);
			}
		}
		else
		{
			this.ShowFusionBox = false;
		}
	}

    public override void BeforeShow()
    {
        base.BeforeShow();
        // Relies on PassParams having already run CheckInMission12 for this showing.
        this.blockBtnCancel.SetActive(this.isInNewMission12);
        this.redArrow.SetActive(this.isInNewMission12);
    }



    public void OnClickYesBtn()
	{
		base.DialogCallBack(0, new object[0]);
	}

	public void OnClickNoBtn()
	{
		if (this.isInNewMission12)
		{
			return;
		}
		else
		{
			base.DialogCallBack(1, new object[0]);
		}
	}

	public void CheckInMission12()
	{
		// Reset first so the flag is false when push mission v2 is off, or when the mission is
		// missing, inactive or in any other status.
		this.isInNewMission12 = false;
		if (!VersionControl.IsApplyPushMissionV2)
		{
			return;
		}

		AppData.UserMission userMission = missionService.GetUserMission(GameDefine.MISSION_VER2_12);
		if (userMission != null && userMission.IsActived)
		{
			if (userMission.StatusType == MissionStatusTypeEnum.NEW || userMission.StatusType == MissionStatusTypeEnum.VIEWED)
			{
				if (userMission.Id == GameDefine.MISSION_VER2_12)
				{
					this.isInNewMission12 = true;
				}
			}
		}
	}
}
