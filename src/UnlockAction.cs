/*
 * Captures a snapshot for an unlock event: at construction it reads the user record, every user
 * monster and the ids of completed missions from the CRUDFactory stores, then keeps them as public
 * fields. Serialize turns that snapshot, the unlock type and the item used into one dictionary, so
 * later store changes do not alter an action already built.
 */
using AppData;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// なんらかの解禁アクションのモデル
/// </summary>
public class UnlockAction : ActionBase {

    public AppData.UserInfo UserInfo;
    public string UsedItemToUnlock;
    public UnlockActionEnum UnlockActionType;
    public List<string> MissionCompletedList;
    public List<AppData.UserMonster> UserMonsterList;

	public enum UnlockActionEnum
	{
        MONSTER_5_RARITY_EVOLUTION,
	};

    /// <summary>
    /// itemId defaults to an empty string, so used_item_to_unlock is never null unless a caller
    /// passes null explicitly.
    /// </summary>
    public UnlockAction(UnlockActionEnum unlockActionType, string itemId = "") {
        actionType = ActionLogType.UNLOCK;
        UnlockActionType = unlockActionType;
        UserInfo = CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindOne();
        UserMonsterList = CRUDFactory.GetCRUDByModel<AppData.UserMonster>().GetListAll();
        MissionCompletedList = new List<string>();

        // Only missions whose IsCompleted flag is set are kept, and only their Id strings, in the
        // order GetListAll returns them.
        var userMissions = CRUDFactory.GetCRUDByModel<AppData.UserMission>().GetListAll().Where(s => s.IsCompleted);
        foreach (var userMission in userMissions)
        {
            MissionCompletedList.Add(userMission.Id);
        }

        UsedItemToUnlock = itemId;
    }

    /// <summary>
    /// Monsters are serialized through ToSimpleDict and the user through ToDict; the mission ids
    /// stay a List of strings inside the dictionary.
    /// </summary>
    public override Dictionary<string, object> Serialize()
    {
        return new Dictionary<string, object>()
        {
            {"user_info", UserInfo.ToDict() },
            {"unlock_action_type", UnlockActionType.ToString() },
            {"used_item_to_unlock", UsedItemToUnlock },
            {"mission_completed_list", MissionCompletedList },
            {"user_monster_list", UserMonsterList.ConvertAll(s => s.ToSimpleDict())},
        };
    }
}
