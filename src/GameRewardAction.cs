using System.Collections.Generic;

/// <summary>
/// Logs one part of a game reward given (gold, diamonds, monsters...): the event that gave it, the
/// reward and the amount of the part.
/// </summary>
public class GameRewardAction : ActionBase
{
    private string EventId;
    private ActionLogType SourceType;
    private string GameRewardId;
    private string GameRewardName;
    private RewardTypeEnum PresentType;
    private object Data;

    public GameRewardAction(string eventId, ActionLogType sourceType, string gameRewardId = "", string gameRewardName = "")
    {
        actionType = ActionLogType.GAMEREWARD;
        EventId = eventId;
        SourceType = sourceType;
        GameRewardId = gameRewardId;
        GameRewardName = gameRewardName;
    }

    public void SetParameter(RewardTypeEnum presentType, object data)
    {
        PresentType = presentType;
        Data = data;
    }

    public override Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> dictRet = new Dictionary<string, object>() {
            { "event_id", EventId },
            { "source_type", SourceType.ToString() },
            { "gamereward_id", GameRewardId },
            { "gamereward_name", GameRewardName },
            { "present_type", PresentType.ToString() },
            { "data", Data },
        };
        return dictRet;
    }
}
