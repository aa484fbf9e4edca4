/*
 * Opens the rune shop for the monster bound to the tapped item. Taps are ignored while a tutorial
 * runs, and with push missions v2 on they are blocked by a message while mission MISSION_VER2_18
 * is unfinished.
 */
using UnityEngine;
using Foundation.Databinding.View;
using Foundation.Databinding;
using AppData;

public class ChangeMonsterItem : MonoBehaviour
{

  	public void OnClickChangeItem(BindingContext bind)
  	{
  		if (TutorialService.IsTutorial())
  		{
  			return;
  		}
		
		//skip if pass圧ミッション
		if(VersionControl.IsApplyPushMissionV2)
		{
			UserMission mission = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_VER2_18);
			// A missing mission record does not block the tap; only an existing mission that is
			// not DONE shows the notice.
			if (mission != null && mission.StatusType != MissionStatusTypeEnum.DONE)
			{
			    SceneManager.Instance.ShowMessageDialog(" ", 
					string.Format(GameDefine.BLOCK_ARENA_MEDAL_MSG_NEW_USER,CommonLogicManager.Instance.Event_Init_Name),null);
			    return;
			}
		}

      	SceneManager.Instance.SwitchState(ContextEnum.SCENE_RUNE_SHOP, (UserMonster)bind.DataInstance);    	
  	}
}
