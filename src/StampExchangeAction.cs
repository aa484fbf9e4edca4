/*
 * Records a stamp purchase as an action log entry. The constructor captures the price type, the
 * price, the stamp id and the split between bought and free diamonds, and Serialize returns them
 * under snake_case keys.
 */
using System.Collections.Generic;

/// <summary>
/// Logs a stamp bought, with its price and the diamonds spent.
/// </summary>
public class StampExchangeAction : ActionBase
{
    private PriceTypeEnum PriceType;
    private int Price;
    private string StampId;
    private long DiamondBought;
    private long DiamondFree;

    public StampExchangeAction(PriceTypeEnum priceType, int price, string stampId, DiamondSendInfo diamondSend)
    {
        actionType = ActionLogType.STAMP_EXCHANGE_ACTION;
        PriceType = priceType;
        Price = price;
        StampId = stampId;
        // Without spend info, both diamond counts stay at 0.
        if (diamondSend != null)
        {
            DiamondBought = diamondSend.DiamondBought;
            DiamondFree = diamondSend.DiamondFree;
        }
    }

    public override Dictionary<string, object> Serialize()
    {
        // The price type is written as its enum name.
        Dictionary<string, object> dictRet = new Dictionary<string, object>() {
            { "price_type", PriceType.ToString() },
            { "price", Price },
            { "stamp_id", StampId },
            { "diamond_bought", DiamondBought },
            { "diamond_free", DiamondFree },
        };
        return dictRet;
    }
}
