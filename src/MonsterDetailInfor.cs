/*
 * Holds one team slot's monster and reflects it in the view: assigning UserMonster notifies
 * bindings and refreshes the slot state at once. MontserDetail opens the monster detail scene for
 * that monster unless the push mission tutorial is active.
 */
using AppData;
using Foundation.Databinding.View;


	public class MonsterDetailInfor : ModuleContext
	{
		public UserMonster UserMonster
		{
			get
			{
				return this._userMonster;
			}
			set
			{
				this._userMonster = value;
				this.NotifyProperty("UserMonster", value);
				this.UpdateData();
			}
		}

		public bool IsViewInfo
		{
			get
			{
				return this._isViewInfo;
			}
			set
			{
				this._isViewInfo = value;
				this.NotifyProperty("IsViewInfo", value);
			}
		}

		/// <summary>
		/// Both branches reset changeStatus, if set, and record whether a monster is present;
		/// IsViewInfo follows the same null check.
		/// </summary>
		public void UpdateData()
		{
			if (this.UserMonster == null)
			{
				if (this.changeStatus != null)
				{
					this.changeStatus.SetDefault();
					this.changeStatus.isHaveMonster = false;
				}
				this.IsViewInfo = false;
			}
			else
			{
				if (this.changeStatus != null)
				{
					this.changeStatus.SetDefault();
					this.changeStatus.isHaveMonster = true;
				}
				this.IsViewInfo = true;
			}
		}

		/// <summary>
		/// Blocked while the mission is NEW or VIEWED, the same condition that starts the tutorial
		/// on the team edit screen.
		/// </summary>
		public void MontserDetail()
		{
			if (VersionControl.IsApplyPushMissionV2)
			{
				UserMission userMissionActive = SF.Get<MissionService>().GetUserMissionActive(GameDefine.MISSION_VER2_5);
				if (userMissionActive != null && (userMissionActive.StatusType == MissionStatusTypeEnum.NEW || userMissionActive.StatusType == MissionStatusTypeEnum.VIEWED))
				{
					return;
				}
			}
			SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_DETAIL, new object[]
			{
				this.UserMonster
			});
		}

		public int positionMonster;

		public BindingContext bindind;

		public ChangeStatusMonster changeStatus;

		private UserMonster _userMonster;

		private bool _isViewInfo;
	}
