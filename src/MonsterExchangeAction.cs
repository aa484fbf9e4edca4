/*
 * Records buying a monster through the item-exchange master, keyed by monster id instead of
 * material id. The constructor copies the id, price type and price from the exchange entry and the
 * diamond split from DiamondSendInfo. Serialize writes six fixed keys.
 */
using AppData;
using System.Collections.Generic;

public class MonsterExchangeAction : ActionBase
{
    public string MonsterId;
    public PriceTypeEnum PriceType;
    public int Price;
    public int Quantity;

    public MonsterExchangeAction(MasterItemExchange exchangeItem, DiamondSendInfo diamondSend)
    {
        actionType = ActionLogType.MONSTER_EXCHANGE;
        MonsterId = exchangeItem.MonsterId;
        PriceType = exchangeItem.PriceType;
        // Quantity is always 1. Neither argument is null-checked, so a null for either throws.
        Quantity = 1;
        Price = exchangeItem.Price;
        DiamondBought = (int)diamondSend.DiamondBought;
        DiamondFree = (int)diamondSend.DiamondFree;
    }

    public int DiamondBought { get; set; }
    public int DiamondFree { get; set; }

    public override Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> dictRet = new Dictionary<string, object>() {
            { "monster_id", MonsterId },
            { "price_type", PriceType },
            { "price", Price },
            { "quantity", Quantity },
            { "diamond_bought", DiamondBought },
            { "diamond_free", DiamondFree }
        };
        return dictRet;
    }
}
