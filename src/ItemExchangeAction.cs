/*
 * Records one item exchange as an action log entry: the constructor stores the monster, the point
 * amount and the item, and Serialize returns them as a map under fixed snake_case keys.
 */
using System.Collections.Generic;

/// <summary>
/// Logs an item (rune) bought for a monster with EvraRio points.
/// </summary>
public class ItemExchangeAction : ActionBase
{
    private string UserMonsterId;
    private int EvraRioPoint;
    private string ItemId;

    public ItemExchangeAction(string userMonsterId, int evraRioPoint, string itemId)
    {
        // Sets the inherited log type, which files this entry as ITEM_EXCHANGE.
        actionType = ActionLogType.ITEM_EXCHANGE;
        UserMonsterId = userMonsterId;
        EvraRioPoint = evraRioPoint;
        ItemId = itemId;
    }

    public override Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> dictRet = new Dictionary<string, object>() {
            { "user_monster_id", UserMonsterId },
            { "evrario_point", EvraRioPoint },
            { "item_id", ItemId },
        };
        return dictRet;
    }
}
