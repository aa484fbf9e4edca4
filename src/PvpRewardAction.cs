using System.Collections.Generic;

/// <summary>
/// Logs a PvP reward. EvraRioPoint is not set by the constructor, so it is 0 unless a caller assigns
/// it.
/// </summary>
public class PvpRewardAction : ActionBase
{
    public int EvraRioPoint { get; set; }
    public int Gold { get; set; }

    public PvpRewardAction(int gold)
    {
        actionType = ActionLogType.PVP_REWARD;
        Gold = gold;
    }

    public override Dictionary<string, object> Serialize()
    {
        return new Dictionary<string, object>() {
            { "wai_wai_point", EvraRioPoint },
            { "gold", Gold },
        };
    }
}
