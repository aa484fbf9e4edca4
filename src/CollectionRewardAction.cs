using System.Collections.Generic;
using AppData;

/// <summary>
/// Logs a step of a monster collection: completed, its completion animation seen, or its reward
/// received (with the reward given).
/// </summary>
public class CollectionRewardAction : ActionBase
{
    private string CollectionId;
    private CollectionRewardActionEnum CollectionAction;
    private string GameRewardId;

    public CollectionRewardAction(string collectionId, CollectionRewardActionEnum collectionAction, MasterGameReward reward = null)
    {
        actionType = ActionLogType.COLLECTION_REWARD;
        CollectionId = collectionId;
        CollectionAction = collectionAction;
        GameRewardId = reward != null ? reward.Id : string.Empty;
    }

    public override Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> dictRet = new Dictionary<string, object>() {
            { "collection_id", CollectionId },
            { "collection_action", CollectionAction.ToString() },
            { "gamereward_id", GameRewardId },
        };
        return dictRet;
    }
}
