/*
 * Records a GROUP_CHALLENGE_MISSION action. The constructor copies the group's id and title, and
 * Serialize writes them out under fixed keys.
 */
using System.Collections.Generic;
using AppData;

/// <summary>
/// Logs a group of challenge missions completed.
/// </summary>
public class GroupChallengeMissionAction : ActionBase
{
    private string GroupId;
    private string Title;

    public GroupChallengeMissionAction(MasterGroupChallengeMission group)
    {
        actionType = ActionLogType.GROUP_CHALLENGE_MISSION;
        // With a null group both fields stay null. Serialize still writes both keys, with null
        // values.
        if (group != null)
        {
            GroupId = group.Id;
            Title = group.Title;
        }
    }

    public override Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> dictRet = new Dictionary<string, object>() {
            { "group_challenge_mission_id", GroupId },
            { "title", Title },
        };
        return dictRet;
    }
}
