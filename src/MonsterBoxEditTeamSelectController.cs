/*
 * Runs the team edit screen, where the player picks a team slot and a monster from the shared
 * monster box, and each pairing is written through TeamService.EditTeam. The box is a
 * MonsterBoxViewModel fetched from SceneManager, which this controller sets up, subscribes to and
 * hides again. The screen's calls come in order: PassParams gives the team number and box
 * reference, BeforeShow rebuilds the box and decides on tutorial mode, and AfterShow starts the
 * looping LocalXValue tween. BeforeHide and AfterHide then unlock, save the current team and stop
 * the tween. While a push mission is active, Step1 and Step2 limit input to a two-tap guided
 * sequence that ends by completing the mission.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AppData;
using Battle;
using Foundation.Databinding;
using UnityEngine;
using UnityEngine.UI;


	public class MonsterBoxEditTeamSelectController : SceneContext
	{
		/// <summary>
		/// Ready only once the box view-model has been fetched and reports isInit.
		/// </summary>
		public override bool IsReadyShow
		{
			get
			{
				return this.mainController != null && this.mainController.isInit;
			}
		}

		/// <summary>
		/// True while the guided push mission runs; input handlers, the Step2 setter and BeforeHide
		/// read it to restrict actions.
		/// </summary>
		public bool IsPushMission
		{
			get
			{
				return this._isPushMission;
			}
			set
			{
				this._isPushMission = value;
				this.NotifyProperty("IsPushMission", value);
			}
		}

		/// <summary>
		/// First tutorial step, waiting for a tap on team slot position 3; OnClickMonsterInTeam
		/// clears it.
		/// </summary>
		public bool Step1
		{
			get
			{
				return this._step1;
			}
			set
			{
				this._step1 = value;
				this.NotifyProperty("Step1", value);
			}
		}

		/// <summary>
		/// Second tutorial step, waiting for the mission monster to be picked from the box; outside
		/// push mission mode the setter only notifies.
		/// </summary>
		public bool Step2
		{
			get
			{
				return this._step2;
			}
			set
			{
				this._step2 = value;
				this.NotifyProperty("Step2", value);
				// Entering Step2 places ArrowMonster on the first box icon holding the mission
				// monster, then shifts it 100 local units down; if no icon matches, the arrow is
				// left as it was.
				if (this.IsPushMission)
				{
					if (this.Step2)
					{
						MonsterIconController monsterIconController = null;
						if (this.mainController.monsterListMain != null)
						{
							for (int i = 0; i < this.mainController.monsterListMain.Count; i++)
							{
								if (this.mainController.monsterListMain[i].UserMonster.MonsterId == GameDefine.MISSION_VER2_5_MONTSER)
								{
									monsterIconController = this.mainController.monsterListMain[i];
									break;
								}
							}
						}
						if (monsterIconController != null)
						{
							Vector3 position = monsterIconController.item.gameObject.transform.position;
							GameUtil.ActiveObject(this.ArrowMonster, true);
							this.ArrowMonster.transform.position = position;
							Vector3 localPosition = this.ArrowMonster.transform.localPosition;
							this.ArrowMonster.transform.localPosition = new Vector3(localPosition.x, localPosition.y - 100f, localPosition.z);
						}
					}
					else
					{
						// Leaving Step2 hides the arrow, and once both steps are false the
						// completion dialog is scheduled; BeforeShow clears Step2 while Step1 is
						// true, so that call only hides the arrow.
						GameUtil.ActiveObject(this.ArrowMonster, false);
						if (!this.Step1 && !this.Step2)
						{
							base.StartCoroutine(this.DelaysShowDialog());
						}
					}
				}
			}
		}

		/// <summary>
		/// Blocks the screen and locks the box, waits one second, completes the mission, unlocks
		/// and points at the first footer button, then opens the introduction dialog with the
		/// configured image id. Only the header block is lifted here; the sort and details locks
		/// stay until BeforeHide.
		/// </summary>
		private IEnumerator DelaysShowDialog()
		{
			SceneManager.Instance.HeaderViewModel.BlockScreen = true;
			GameUtil.ActiveObject(this.Lock, true);
			this.ScrollRectThreshold.enabled = false;
			this.mainController.IsLockSortBtn = true;
			this.mainController.IsLockDetails = true;
			yield return new WaitForSeconds(1f);
			SF.Get<MissionService>().CompleteMission(GameDefine.MISSION_VER2_5, 0);
			SceneManager.Instance.MainMenuViewModel.FooterButtons[0].ShowArrow(true);
			SceneManager.Instance.MainMenuViewModel.FooterButtons[0].LockButton(false, false, false);
			SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_INTRODUCE_PUSH_MISSION, null, new object[]
			{
				SF.Get<MasterAppSettingService>().GetConfig<PushMissionResource>().EditTeamImageId
			});
			SceneManager.Instance.HeaderViewModel.BlockScreen = false;
			yield break;
		}

		public void DeSelect()
		{
			if (this.currentMonsterInTeam != null)
			{
				this.currentMonsterInTeam.IsSelect = false;
				this.currentMonsterInTeam = null;
			}
		}

		public void DeSelectIcon()
		{
			if (this.currentIconSelect != null)
			{
				this.currentIconSelect.IsShowFrameSelect = false;
				this.currentIconSelect = null;
			}
		}

		public override void BeforeLoad()
		{
			base.BeforeLoad();
			this.FixSortingOrder(2);
			this.RegisterListener<UserTeam>(new CRUDOnChange<UserTeam>(this.OnChangeUserTeam));
		}

		public void OnChangeUserTeam(UserTeam changeTeam)
		{
		}

		protected override FooterButtonType ActiveFooterButton
		{
			get
			{
				return FooterButtonType.MONSTER;
			}
		}

		/// <summary>
		/// In tutorial mode only slot position 3 during Step1 is accepted. The tap then resolves in
		/// order: a framed box icon goes into the tapped slot; else, with another slot selected,
		/// the tapped slot's monster moves to that slot's position, or, if the tapped slot is
		/// empty, the selected slot's monster moves to the tapped position; else the slot selection
		/// toggles.
		/// </summary>
		public void OnClickMonsterInTeam(MonsterEditSelectMonsterInTeam monsterEditSelectMonsterInTeam)
		{
			if (this.IsPushMission && (monsterEditSelectMonsterInTeam.monsterDetailInfo.positionMonster != 3 || !this.Step1))
			{
				return;
			}
			// These run in every mode, but the Step2 setter acts only when IsPushMission is set.
			this.Step1 = false;
			this.Step2 = true;
			// Highlights are cleared, but both selection fields keep their references.
			if (this.currentIconSelect != null && this.currentIconSelect.IsShowFrameSelect)
			{
				this.teamService.EditTeam(this.currentTeam.ToString(), this.currentIconSelect.UserMonster.Id, monsterEditSelectMonsterInTeam.monsterDetailInfo.positionMonster);
				if (this.currentMonsterInTeam != null)
				{
					this.currentMonsterInTeam.IsSelect = false;
				}
				if (this.currentIconSelect != null)
				{
					this.currentIconSelect.IsShowFrameSelect = false;
				}
				return;
			}
			if (this.currentMonsterInTeam != null && this.currentMonsterInTeam.IsSelect && this.currentMonsterInTeam.monsterDetailInfo.positionMonster != monsterEditSelectMonsterInTeam.monsterDetailInfo.positionMonster)
			{
				this.currentMonsterInTeam.IsSelect = false;
				if (monsterEditSelectMonsterInTeam.monsterDetailInfo.UserMonster != null)
				{
					this.teamService.EditTeam(this.currentTeam.ToString(), monsterEditSelectMonsterInTeam.monsterDetailInfo.UserMonster.Id, this.currentMonsterInTeam.monsterDetailInfo.positionMonster);
					return;
				}
				if (this.currentMonsterInTeam.monsterDetailInfo.UserMonster != null)
				{
					this.teamService.EditTeam(this.currentTeam.ToString(), this.currentMonsterInTeam.monsterDetailInfo.UserMonster.Id, monsterEditSelectMonsterInTeam.monsterDetailInfo.positionMonster);
					return;
				}
			}
			// Also reached when both slots are empty. Tapping the selected slot again deselects
			// it.
			if (this.currentMonsterInTeam != null)
			{
				this.currentMonsterInTeam.IsSelect = false;
				if (this.currentMonsterInTeam.monsterDetailInfo.positionMonster != monsterEditSelectMonsterInTeam.monsterDetailInfo.positionMonster)
				{
					this.currentMonsterInTeam = monsterEditSelectMonsterInTeam;
					this.currentMonsterInTeam.IsSelect = true;
				}
				else
				{
					this.currentMonsterInTeam = null;
				}
			}
			else
			{
				this.currentMonsterInTeam = monsterEditSelectMonsterInTeam;
				this.currentMonsterInTeam.IsSelect = true;
			}
		}

		/// <summary>
		/// Expects one boxed int, the 1-based team number: for team 2 the view moves to 2 and
		/// listDot[1] is highlighted. The box list position is reset to zero and its scrollbar
		/// value to 1.
		/// </summary>
		public override void PassParams(params object[] args)
		{
			base.PassParams(args);
			if (args != null && args.Length == 1)
			{
				this.currentTeam = (int)args[0];
				this.loopScrollView.MoveTo(this.currentTeam);
				this.loopScrollView.listDot[this.currentTeam - 1].sprite = this.loopScrollView.dotHight;
				this.mainController = (MonsterBoxViewModel)SceneManager.Instance.GetRef(ContextEnum.SCENE_MONSTER_BOX, null, RefContextPositon.FORWARD);
				this.mainController.CurPosListMonster = Vector2.zero;
				this.mainController.scrollBar.value = 1f;
			}
			this.ScrollRectThreshold.enabled = false;
		}

		/// <summary>
		/// The threshold scroll stays off through ResetData and comes back on only when no tutorial
		/// starts. Tutorial mode needs the feature applied and the mission NEW or VIEWED. It
		/// freezes box scrolling, the back button and sorting, and begins at Step1.
		/// </summary>
		public override void BeforeShow()
		{
			this.ScrollRectThreshold.enabled = false;
			base.BeforeShow();
			this.ResetData();
			GameUtil.ActiveObject(this.Lock, false);
			this.IsPushMission = false;
			if (VersionControl.IsApplyPushMissionV2)
			{
				UserMission userMissionActive = SF.Get<MissionService>().GetUserMissionActive(GameDefine.MISSION_VER2_5);
				if (userMissionActive != null && (userMissionActive.StatusType == MissionStatusTypeEnum.NEW || userMissionActive.StatusType == MissionStatusTypeEnum.VIEWED))
				{
					this.IsPushMission = true;
					this.mainController.scrollRect.enabled = false;
					this.LockBtnBack(true);
					this.mainController.IsLockSortBtn = true;
					this.ScrollRectThreshold.enabled = false;
					this.Step1 = true;
					this.Step2 = false;
				}
				else
				{
					this.mainController.scrollRect.enabled = true;
					this.ScrollRectThreshold.enabled = true;
				}
			}
			else
			{
				this.ScrollRectThreshold.enabled = true;
			}
		}

		public void ResetData()
		{
			this.UpdateMonsterBox(this.currentTeam);
			this.isShow = true;
			this.DeSelect();
		}

		/// <summary>
		/// If the team's id list is null, nothing is rebuilt and mainController keeps its previous
		/// value. Otherwise the box is fetched again, switched to team-edit mode with these ids as
		/// InTeamCustom, initialised and wired to this controller's handlers.
		/// </summary>
		public void UpdateMonsterBox(int currTeam)
		{
			List<string> list = new List<string>();
			list = this.teamService.FindById(currTeam.ToString()).UserMonsterIdList;
			if (list == null)
			{
				return;
			}
			this.mainController = (MonsterBoxViewModel)SceneManager.Instance.GetRef(ContextEnum.SCENE_MONSTER_BOX, null, RefContextPositon.FORWARD);
			if (this.mainController != null)
			{
				this.mainController.isEditeam = true;
				this.mainController.InTeamCustom.Clear();
				this.mainController.InTeamCustom.AddRange(list);
				this.mainController.Show();
				this.mainController.isSmallBox = false;
				this.mainController.Init(true);
				this.mainController.OnClickSortAction += this.OnClickSort;
				this.mainController.OnClickAction += this.OnChooseMonsterEdit;
				this.mainController.OnCheckInTeam();
				// Icons already in the team, monsters with BE_RENTAL status and fusion material
				// monsters are disabled; tapping one calls OnSelectMonsterDisable.
				this.mainController.AddDisableFilter((MonsterIconController monsterIcon) => monsterIcon.IsInTeamEdit || monsterIcon.UserMonster.RentalStatusType == RentalStatusTypeEnum.BE_RENTAL || monsterIcon.UserMonster.MasterMonster.MonsterType == MonsterType.MATERIAL_FUSION);
				this.mainController.OnClickDisableMonster += this.OnSelectMonsterDisable;
			}
		}

		/// <summary>
		/// Only fusion material monsters get a message; other disabled taps do nothing.
		/// </summary>
		public void OnSelectMonsterDisable(MonsterIconController userMonsterIcon)
		{
			if (userMonsterIcon.UserMonster.MasterMonster.MonsterType == MonsterType.MATERIAL_FUSION)
			{
				SceneManager.Instance.ShowMessageDialog(GameDefine.BLOCK_MONSTER_MATERIAL, string.Empty, null, new object[0]);
			}
		}

		public void OnClickSort()
		{
			this.ResetData();
			if (this.mainController != null)
			{
				this.mainController.ListPool.transform.localPosition = Vector3.zero;
			}
		}

		/// <summary>
		/// Releases the box locks, hides the box and stores currentTeam as the team service's
		/// current team.
		/// </summary>
		public override void BeforeHide()
		{
			base.BeforeHide();
			this.isShow = false;
			this.DeSelectIcon();
			if (this.mainController != null)
			{
				this.mainController.IsLockDetails = false;
				this.mainController.IsLockSortBtn = false;
				this.mainController.Hide();
			}
			this.teamService.SetCurrentTeam(this.currentTeam.ToString());
			if (this.IsPushMission)
			{
				SceneManager.Instance.MainMenuViewModel.FooterButtons[0].ShowArrow(false);
			}
			this.ScrollRectThreshold.enabled = false;
		}

		public override void AfterHide()
		{
			base.AfterHide();
			if (this.mainController != null)
			{
				this.mainController.isEditeam = false;
				this.mainController.scrollRect.enabled = true;
			}
			// The string form matters because LocalXExpire is started, and restarts itself, by
			// name, and StopCoroutine(string) stops only coroutines started that way.
			base.StopCoroutine("LocalXExpire");
		}

		public void OnChooseMonsterEdit(MonsterIconController monster)
		{
			// In tutorial mode anything but the mission monster during Step2 is rejected.
			// Otherwise the icon frame toggles: a different icon takes the frame and resets the
			// sort blink, while the same icon loses it.
			if (this.IsPushMission && (!this.Step2 || (this.Step2 && monster.UserMonster.MonsterId != GameDefine.MISSION_VER2_5_MONTSER)))
			{
				monster.IsSelected = false;
				return;
			}
			if (this.currentIconSelect != null)
			{
				this.currentIconSelect.IsShowFrameSelect = false;
				if (this.currentIconSelect.UserMonster.Id != monster.UserMonster.Id)
				{
					this.currentIconSelect = monster;
					this.currentIconSelect.IsShowFrameSelect = false;
					this.currentIconSelect.IsShowFrameSelect = true;
					this.mainController.OnResetBlinkSort();
				}
				else
				{
					this.currentIconSelect.IsShowFrameSelect = false;
					this.currentIconSelect = null;
				}
			}
			else
			{
				this.currentIconSelect = monster;
				this.currentIconSelect.IsShowFrameSelect = false;
				this.currentIconSelect.IsShowFrameSelect = true;
				this.mainController.OnResetBlinkSort();
			}
			monster.IsSelected = false;
			// Team 1 refuses RENTAL monsters, and every team refuses BE_RENTAL ones. Otherwise,
			// with a slot selected, the tapped monster goes into it, even when this tap removed
			// its frame.
			if ((this.currentTeam == 1 && monster.UserMonster.RentalStatusType == RentalStatusTypeEnum.RENTAL) || monster.UserMonster.RentalStatusType == RentalStatusTypeEnum.BE_RENTAL)
			{
				SceneManager.Instance.ShowMessageDialog(GameDefine.TITLE_MONSTER_CAN_NOT_EDIT, GameDefine.CONTENT_MONSTER_CAN_NOT_EDIT, null, new object[0]);
				this.DeSelectIcon();
			}
			else if (this.currentMonsterInTeam != null && this.currentMonsterInTeam.IsSelect)
			{
				base.StartCoroutine("SetMonsterInTeam", monster.UserMonster);
			}
			this.mainController.selectedMonster.Clear();
			// After the slot tap has cleared Step1, clearing Step2 here ends the tutorial and
			// schedules the completion dialog.
			this.Step2 = false;
		}

		/// <summary>
		/// Runs synchronously up to the first yield, so the edit uses the slot selected at the tap;
		/// the selections are cleared one frame later.
		/// </summary>
		private IEnumerator SetMonsterInTeam(UserMonster userMonster)
		{
			this.teamService.EditTeam(this.currentTeam.ToString(), userMonster.Id, this.currentMonsterInTeam.monsterDetailInfo.positionMonster);
			yield return null;
			this.DeSelect();
			this.DeSelectIcon();
			yield break;
		}

		/// <summary>
		/// Team switching is ignored during the tutorial.
		/// </summary>
		public void MoveRight()
		{
			if (this.IsPushMission)
			{
				return;
			}
			this.loopScrollView.MoveRight();
		}

		public void MoveLeft()
		{
			if (this.IsPushMission)
			{
				return;
			}
			this.loopScrollView.MoveLeft();
		}

		public float LocalXValue
		{
			get
			{
				return this._localXValue;
			}
			set
			{
				this._localXValue = value;
				this.NotifyProperty("LocalXValue", value);
			}
		}

		/// <summary>
		/// Tweens LocalXValue from 0 to 20 over 0.5 s and back over 0.5 s, then starts a fresh copy
		/// by name, so it cycles every second until AfterHide stops it.
		/// </summary>
		private IEnumerator LocalXExpire()
		{
			LeanTween.value(base.gameObject, 0f, 20f, 0.5f).setOnUpdate(new Action<float>(this.UpdateValue));
			yield return new WaitForSeconds(0.5f);
			LeanTween.value(base.gameObject, 20f, 0f, 0.5f).setOnUpdate(new Action<float>(this.UpdateValue));
			yield return new WaitForSeconds(0.5f);
			base.StartCoroutine("LocalXExpire");
			yield break;
		}

		private void UpdateValue(float val)
		{
			this.LocalXValue = val;
		}

		public override void AfterShow()
		{
			base.AfterShow();
			base.StartCoroutine("LocalXExpire");
		}

		/// <summary>
		/// Fetched in PassParams and again in UpdateMonsterBox.
		/// </summary>
		public MonsterBoxViewModel mainController;

		public MonsterEditSelectMonsterInTeam currentMonsterInTeam;

		/// <summary>
		/// 1-based team number.
		/// </summary>
		public int currentTeam;

		public LoopScrollViewTeamMonster loopScrollView;

		public bool isShow;

		public ScrollRectThreshold ScrollRectThreshold;

		public GameObject ArrowMonster;

		public GameObject Lock;

		private bool _isPushMission;

		private bool _step1;

		private bool _step2;

		private TeamService teamService = SF.Get<TeamService>();

		/// <summary>
		/// Box icon whose selection frame is shown, or null.
		/// </summary>
		public MonsterIconController currentIconSelect;

		private float _localXValue;
	}
