/*
 * Records the outcome of a cleared stage as an action log entry. Stage, area, room and reward
 * figures are copied at construction and exposed as a dictionary with snake_case keys.
 */
using System.Collections.Generic;
using AppData;
using BattleProto;

/// <summary>
/// Logs the rewards of a cleared stage: the stage and area, the room, whether this player hosted,
/// and the experience, gold and reward ids obtained.
/// </summary>
public class ClearStageRewardAction : ActionBase
{
    private string StageId;
    private string AreaId;
    private string AreaType;
    private string RoomId;
    private bool IsHost;
    private int GainUserExp;
    private int ObtainGold;
    private int GainWaveExp;

    public ClearStageRewardAction(string stageId, MasterArea area, StageService.ClearStageResult rewards, string roomId, bool isHost)
    {
        actionType = ActionLogType.CLEAR_STAGE_REWARD;
        StageId = stageId;
        // A null area leaves area_id and area_type null. Otherwise AreaType is stored by its enum
        // name.
        if (area != null)
        {
            AreaId = area.Id;
            AreaType = area.AreaType.ToString();
        }
        RoomId = roomId;
        IsHost = isHost;
        // A null rewards object leaves all three amounts at 0. In the log this looks the same as a
        // clear that earned nothing.
        if (rewards != null)
        {
            GainUserExp = rewards.GainUserExp;
            ObtainGold = rewards.ObtainGold;
            GainWaveExp = rewards.GainWaveExp;
        }
    }

    public override Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> dictRet = new Dictionary<string, object>() {
            { "stage_id", StageId },
            { "area_id", AreaId },
            { "area_type", AreaType },
            { "room_id", RoomId },
            { "is_host", IsHost },
            { "gain_user_exp", GainUserExp },
            { "obtain_gold", ObtainGold },
            { "gain_wave_exp", GainWaveExp },
        };
        return dictRet;
    }
}
