using System.Collections.Generic;

/// <summary>
/// Logs a growth pack reward received, with the user's rank at that time.
/// </summary>
public class GrowthPackAction : ActionBase
{
    private string GrowthPackId;
    private string RewardId;
    private int Rank;

    public GrowthPackAction(string growthPackId, string rewardId, int rank)
    {
        actionType = ActionLogType.GROWTH_PACK;
        GrowthPackId = growthPackId;
        RewardId = rewardId;
        Rank = rank;
    }

    public override Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> dictRet = new Dictionary<string, object>() {
            { "growth_pack_id", GrowthPackId },
            { "reward_id", RewardId },
            { "rank", Rank },
        };
        return dictRet;
    }
}
