/*
 * Records a rune bought from an exchange item for a monster, copying the item's ids and price when
 * it is built and adding the bought and free diamonds spent.
 */
using System.Collections.Generic;
using AppData;

/// <summary>
/// Logs a rune bought in the item exchange and put on a monster, with its price and the diamonds
/// spent.
/// </summary>
public class RuneExchangeAction : ActionBase
{
    private string ExchangeId;
    private string RuneId;
    private string UserMonsterId;
    private PriceTypeEnum PriceType;
    private int Price;
    private long DiamondBought;
    private long DiamondFree;

    public RuneExchangeAction(MasterItemExchange exchangeItem, string userMonsterId, DiamondSendInfo diamondSend)
    {
        actionType = ActionLogType.RUNE_EXCHANGE;
        ExchangeId = exchangeItem.Id;
        RuneId = exchangeItem.RuneId;
        UserMonsterId = userMonsterId;
        PriceType = exchangeItem.PriceType;
        Price = exchangeItem.Price;
        // With no diamond info the diamond counts stay 0.
        if (diamondSend != null)
        {
            DiamondBought = diamondSend.DiamondBought;
            DiamondFree = diamondSend.DiamondFree;
        }
    }

    public override Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> dictRet = new Dictionary<string, object>() {
            { "exchange_id", ExchangeId },
            { "rune_id", RuneId },
            { "user_monster_id", UserMonsterId },
            { "price_type", PriceType.ToString() },
            { "price", Price },
            { "diamond_bought", DiamondBought },
            { "diamond_free", DiamondFree },
        };
        return dictRet;
    }
}
