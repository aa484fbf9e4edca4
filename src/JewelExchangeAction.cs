/*
 * Records one jewel purchase as an action log entry. The constructor copies the exchange row's id,
 * jewel, price type and price, along with the diamond split, so the entry keeps the values as they
 * were when it was made. Serialize returns them as a map under fixed snake_case keys.
 */
using System.Collections.Generic;
using AppData;

/// <summary>
/// Logs a skill jewel bought in the item exchange, with its price and the diamonds spent.
/// </summary>
public class JewelExchangeAction : ActionBase
{
    private string ExchangeId;
    private string JewelId;
    private PriceTypeEnum PriceType;
    private int Price;
    private long DiamondBought;
    private long DiamondFree;

    /// <summary>
    /// exchangeItem is read without a null check and must be set; a null diamondSend leaves both
    /// diamond counts at 0.
    /// </summary>
    public JewelExchangeAction(MasterItemExchange exchangeItem, DiamondSendInfo diamondSend)
    {
        actionType = ActionLogType.JEWEL_EXCHANGE;
        ExchangeId = exchangeItem.Id;
        JewelId = exchangeItem.JewelId;
        PriceType = exchangeItem.PriceType;
        Price = exchangeItem.Price;
        if (diamondSend != null)
        {
            DiamondBought = diamondSend.DiamondBought;
            DiamondFree = diamondSend.DiamondFree;
        }
    }

    public override Dictionary<string, object> Serialize()
    {
        // The price type is sent as the name of the enum member rather than its number.
        Dictionary<string, object> dictRet = new Dictionary<string, object>() {
            { "exchange_id", ExchangeId },
            { "jewel_id", JewelId },
            { "price_type", PriceType.ToString() },
            { "price", Price },
            { "diamond_bought", DiamondBought },
            { "diamond_free", DiamondFree },
        };
        return dictRet;
    }
}
