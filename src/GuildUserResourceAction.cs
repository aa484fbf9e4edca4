/*
 * Records a GUILD_USER_RESOURCE action: which guild, what was done, the price type and amount
 * paid, and how the diamonds split between bought and free. The constructor captures everything up
 * front. Serialize writes it out with enums logged by name.
 */
using System.Collections.Generic;

/// <summary>
/// Logs gold or diamonds a user spent on a guild (creating it, renaming it...).
/// </summary>
public class GuildUserResourceAction : ActionBase
{
    private string GuildId;
    private GuildActionTypeEnum GuildActionType;
    private PriceTypeEnum PriceType;
    private int Amount;
    private long DiamondBought;
    private long DiamondFree;

    public GuildUserResourceAction(string guildId, GuildActionTypeEnum guildActionType, PriceTypeEnum priceType, int amount, DiamondSendInfo diamondSend = null)
    {
        actionType = ActionLogType.GUILD_USER_RESOURCE;
        GuildId = guildId;
        GuildActionType = guildActionType;
        PriceType = priceType;
        Amount = amount;
        // Without diamondSend, both diamond counts keep their default of 0. They are still logged,
        // as 0.
        if (diamondSend != null)
        {
            DiamondBought = diamondSend.DiamondBought;
            DiamondFree = diamondSend.DiamondFree;
        }
    }

    public override Dictionary<string, object> Serialize()
    {
        // Every key is always present; enum values become their member names, such as the
        // PriceTypeEnum name under price_type.
        Dictionary<string, object> dictRet = new Dictionary<string, object>() {
            { "guild_id", GuildId },
            { "guild_action_type", GuildActionType.ToString() },
            { "price_type", PriceType.ToString() },
            { "amount", Amount },
            { "diamond_bought", DiamondBought },
            { "diamond_free", DiamondFree },
        };
        return dictRet;
    }
}
