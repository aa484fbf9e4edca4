/*
 * Lets the player pick one stage of an area and starts the matching flow. PassParams binds each
 * prepared row to a HeroesChallengeStage for the stage at the same index, hides rows past the
 * stage count, and stores the battle type and an optional room setting. OnClickStage checks the
 * network and the current team against the stage's conditions. It then switches to helper
 * selection for Single, a hosted room for Multi, or the room list for Guest.
 */
using System;
using System.Collections.Generic;




using Foundation.Databinding.View;



public class DialogHeroesChallengeStageViewModel : DialogContext
{	
	public AppData.UserArea UserArea;
	public BattleStageType BattleStageType;
	/// <summary>
	/// Rows supplied from outside before PassParams. Their count caps how many stages can be shown.
	/// </summary>
	public List<BindingContext> listBindingContext = new List<BindingContext> ();
	public RoomSetting curRoomSetting;

	public DialogHeroesChallengeStageViewModel() {}

	public override void PassParams(params object[] args)
	{
		base.PassParams (args);

		if (args != null && args.Length >= 2)
		{
			this.UserArea = (AppData.UserArea)args [0];

			// Rows change only when both the stage list and the row list are non-empty. An empty
			// stage list leaves every row as it was.
			if (UserArea != null && UserArea.UserStageList != null
				&& UserArea.UserStageList.Count > 0
				&& listBindingContext != null
				&& listBindingContext.Count > 0) {
				// With 5 rows and 3 stages, rows 0 to 2 get data and stay active, and rows 3 and 4
				// are hidden. Stages beyond the row count are not shown.
				for (int index = 0; index < listBindingContext.Count; index++) {
					if (UserArea.UserStageList.Count > index) {
						listBindingContext [index].DataInstance = new HeroesChallenge.HeroesChallengeStage (UserArea.UserStageList [index]);
					}

					listBindingContext [index].gameObject.SetActive (UserArea.UserStageList.Count > index);
				}	
			}

			this.BattleStageType = (BattleStageType)args [1];

			// The room setting comes only from a third argument. With two arguments,
			// curRoomSetting keeps its previous value, which the Multi and Guest branches pass on.
			if (args.Length == 3) {
				curRoomSetting = (RoomSetting)args [2];
			}


		}			
	}

	public void OnClickCancel()
	{
		DialogCallBack(0);
	}
		
	public void OnClickStage(BindingContext binding)
	{
		// Without a connection a sync error message is shown and nothing else happens.
		if(UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable)
		{
			SceneManager.Instance.ShowForceMessageDialog(string.Empty, GameDefine.SYNC_ERROR);
			return;
		}

		if (UserArea != null && UserArea.UserStageList != null && UserArea.UserStageList.Count > 0) {
			HeroesChallenge.HeroesChallengeStage heroesChallengeStage = binding.DataInstance as HeroesChallenge.HeroesChallengeStage;

			if (heroesChallengeStage != null && heroesChallengeStage.UserStage != null) {
				// With no current team the condition check is skipped and the stage still opens.
				AppData.UserTeam currentTeam = SF.Get<TeamService> ().GetCurrentTeam ();
				if (currentTeam != null) {					
					// The team is checked as a whole here for every battle type, since isSingle is
					// passed as true.
					if (!CheckStageConditionOk (heroesChallengeStage.UserStage.Id, currentTeam.UserMonsterList, true)) {
						SceneManager.Instance.ShowDialogWithoutHandle (ContextEnum.DIALOG_QUEST_CONDITION, null, new object[] {
							heroesChallengeStage.UserStage.MasterStage,
							true
						});
						return;
					}
				}	
					
				// A battle type other than these three does nothing.
				switch (this.BattleStageType) {
				case global::BattleStageType.Single:
					SceneManager.Instance.SwitchState (ContextEnum.SCENE_HELPER_SELECTION_GSB, new object[] {
						this.UserArea,
						heroesChallengeStage.UserStage
					});

					break;
				case global::BattleStageType.Multi:
					SceneManager.Instance.SwitchState (ContextEnum.SCENE_ROOM_GSB, new object[] {
						MultiType.EVERYONE,
						MultiRole.HOST,
						curRoomSetting,
						this.UserArea,
						heroesChallengeStage.UserStage,
						false,
						currentTeam
					});

					break;
				case global::BattleStageType.Guest:
					SceneManager.Instance.SwitchState (ContextEnum.SCENE_ROOM_LIST_GSB, new object[] {
						curRoomSetting
					});

					break;

				}
			}
		}
	}

	/// <summary>
	/// With isSingle false, only the first two monsters are checked one by one, so the list needs
	/// at least two entries. With true, the whole list goes to the team check. A FAIL result gives
	/// false; any other result gives true.
	/// </summary>
	public bool CheckStageConditionOk(string stageId, List<AppData.UserMonster> lstMonster, bool isSingle = true)
	{
		if (!isSingle) {
			AppData.MasterMonster master1 = lstMonster [0].MasterMonster;
			AppData.MasterMonster master2 = lstMonster [1].MasterMonster;

			if (SF.Get<StageService> ().ValidateConditionMonster (master1.Id, stageId).result == BusinessResult.FAIL ||
				SF.Get<StageService> ().ValidateConditionMonster (master2.Id, stageId).result == BusinessResult.FAIL) {				
				return false;
			}
		} else {
			BusinessResult condition = SF.Get<StageService> ().ValidateConditionTeam (lstMonster, stageId);
			if (condition.result == BusinessResult.FAIL) {					
				return false;
			}
		}

		return true;
	}
}

namespace HeroesChallenge
{
	public class HeroesChallengeStage
	{
		public AppData.UserStage UserStage;
		public string StageName;

		public HeroesChallengeStage (AppData.UserStage oUserStage)
		{
			UserStage = oUserStage;
			// Title is read at construction, so the stage passed in must not be null.
			StageName = oUserStage.Title;
		}
	}
}
