/*
 * Records a completed challenge mission as an action log entry with the keys challenge_mission_id
 * and title.
 */
using System.Collections.Generic;
using AppData;

/// <summary>
/// Logs a challenge mission completed.
/// </summary>
public class ChallengeMissionAction : ActionBase
{
    private string MissionId;
    private string Title;

    public ChallengeMissionAction(MasterChallengeMission mission)
    {
        actionType = ActionLogType.CHALLENGE_MISSION;
        // With a null mission both values stay null, and they are still written to the dictionary
        // as null entries.
        if (mission != null)
        {
            MissionId = mission.Id;
            Title = mission.Title;
        }
    }

    public override Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> dictRet = new Dictionary<string, object>() {
            { "challenge_mission_id", MissionId },
            { "title", Title },
        };
        return dictRet;
    }
}
