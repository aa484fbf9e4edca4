/*
 * Keeps per-user guild missions in a CRUD table. CompleteQuestClear takes every QUEST_CLEAR_N
 * mission whose filters accept the cleared stage and adds 1 to its progress. When progress reaches
 * ConditionTime, the row is saved and then reloaded and marked COMPLETED. Each table change goes
 * through Update.
 */
using System.Collections.Generic;
using System.Linq;
using AppData;
using System;
public class GuildMissionService : DomainService<UserGuildMission>, BriteLix.IService
{
    private const int EXPIRED_COMPLETED_MISSION = 90;
	public GuildMissionService() : base()
	{
        this.Init();
	}

    public void Init()
    {
        crudTable = CRUDFactory.GetCRUDByModel<UserGuildMission>();
    }

    public void ReceiveGuildAction(Dictionary<string, object> data)
    {
        UserGuildMission item = new UserGuildMission();
        item.Deserialize(data);
    }

    private void SendGuildAction()
    {

    }

    public void CompleteQuestClear(string stageId)
    {
        // Rows with no master mission are skipped, since the condition type and target come from
        // it.
        var list = crudTable.GetListAll().Where(s => s.MasterGuildMission != null && s.MasterGuildMission.ConditionType == MissionConditionTypeEnum.QUEST_CLEAR_N);
        foreach (var item in list)
        {
            var check = CheckQuestClearN(item, stageId);
            if (check)
            {
                // Example: ConditionTime 3 and Progress 2 becomes 3. Since 3 ≥ 3, the row is saved
                // and then completed.
                item.Progress += 1;
                if (item.Progress >= item.MasterGuildMission.ConditionTime)
                {
                    // CompleteMission reloads the row from the DB and only sets the status on it,
                    // so this incremented Progress is written first.
                    Update(item);
                    CompleteMission(item.Id);
                }
                else
                {
                    Update(item);
                }
                SendGuildAction();
            }
        }
    }

    /// <summary>
    /// Unfiltered missions always count. A filtered mission returns false when the stage is not in
    /// a non-empty StageList, and also when the area type or difficulty does not match the ones listed.
    /// </summary>
    private bool CheckQuestClearN(UserGuildMission mission, string stageId)
    {
        if (mission.IsCheckMission)
        {
            var MG = mission.MasterGuildMission;
            var MGSL = MG.StageList;
            if (MGSL != null && MGSL.Count > 0 && MGSL.All(s => s.Id != stageId))
            {
                return false;

            }

            if (MG.AreaType != AreaTypeEnum.NORMAL)
            {
                // The area filter applies only to non-NORMAL missions. A stage with no area
                // passes.
                var area = SF.Get<StageService>().GetArea(stageId);
                if (area != null && area.AreaType != MG.AreaType)
                {
                    return false;
                }
            }

            if (MG.DifficultTypeList != null && MG.DifficultTypeList.Count > 0)
            {
                var ms = SF.Get<StageService>().GetMasterStage(stageId);

                // A stage with no master data passes the difficulty filter.
                if (ms != null && !MG.DifficultTypeList.Contains(ms.DifficultType))
                {
                    return false;
                }
            }
        }
        return true;
    }

    public void CompleteMission(string missionId)
    {
        // Reloads from the DB. An unknown id changes nothing.
        var complete = crudTable.FindByIdFromDB(missionId);
        if (complete != null)
        {
            complete.StatusType = MissionStatusTypeEnum.COMPLETED;
            Update(complete);

        }
    }

    public void Update(UserGuildMission userGuildMission)
    {
        crudTable.Update(userGuildMission);
    }
}
