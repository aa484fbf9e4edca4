/*
 * Records one exchange step: whether the amount was added or spent, whether it came from a
 * monster, a skill jewel or a material, and the item id, quantity and value. The constructor
 * stores these five values in public fields. Serialize writes them under fixed keys, and the two
 * enums go into the dictionary as enum values.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

public class MedalExchangeAction : ActionBase
{
    [SuppressMessage("CodeQuality", "IDE1006", Justification = "Auto-Generate Code", Scope = "member")]
    public enum ActionType
    {
        ADD,
        SPENT,
    }

    [SuppressMessage("CodeQuality", "IDE1006", Justification = "Auto-Generate Code", Scope = "member")]
    public enum SourceType
    {
        MONSTER,
        SKILL_JEWEL,
        MATERIAL,
    }

    public ActionType action;
    public SourceType source;
    public string itemId;
    public int quantity;
    /// <summary>
    /// value is stored beside quantity, and no relation between the two is enforced.
    /// </summary>
    public int value;

    public MedalExchangeAction(ActionType action, SourceType source, string itemId, int quantity, int value)
    {
        actionType = ActionLogType.MEDAL_EXCHANGE;

        this.action = action;
        this.source = source;
        this.itemId = itemId;
        this.quantity = quantity;
        this.value = value;
    }

    public override Dictionary<string, object> Serialize()
    {
        return new Dictionary<string, object>() {
            { "action", action },
            { "source", source },
            { "item_id", itemId },
            { "quantity", quantity },
            { "value", value }
        };
    }
}
