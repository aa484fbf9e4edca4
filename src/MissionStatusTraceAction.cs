/*
 * Records a mission's current status. It reads the user's mission record by id and takes its
 * status type, then takes the mission type and condition type from the linked master mission.
 * Serialize writes these four values under fixed keys.
 */
using System.Collections.Generic;

public class MissionStatusTraceAction : ActionBase
{
    private string MissionId { get; set; }
    private MissionStatusTypeEnum StatusType { get; set; }
    private MissionTypeEnum MissionType { get; set; }
    private MissionConditionTypeEnum ConditionType { get; set; }

    public MissionStatusTraceAction(string id)
    {
        actionType = ActionLogType.MISSION_STATUS_TRACE;

        AppData.UserMission obj_ = CRUDFactory.GetCRUDByModel<AppData.UserMission>().FindById(id);
        // When no user mission is found, every field keeps its default. That includes MissionId,
        // which is only set inside this branch, so mission_id is logged as null for an unknown id.
        if(obj_ != null)
        {
            MissionId = id;
            StatusType = obj_.StatusType;
            // The type and condition come from the linked master mission; if it is absent they keep
            // their default values.
            if(obj_.MasterMission != null)
            {
                MissionType = obj_.MasterMission.MissionType;
                ConditionType = obj_.MasterMission.ConditionType;
            }
        }
    }

    public override Dictionary<string, object> Serialize()
    {
        return new Dictionary<string, object>()
        {
            {"mission_id", MissionId },
            {"status_type", StatusType },
            {"mission_type", MissionType },
            {"condition_type", ConditionType },
        };
    }
}
