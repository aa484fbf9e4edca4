/*
 * Records buying a material through the item-exchange master. The constructor copies the material
 * id, price type and price from a MasterItemExchange entry, and the bought and free diamond counts
 * from a DiamondSendInfo. Serialize writes all six values under fixed keys.
 */
using AppData;
using System.Collections.Generic;

public class MaterialItemExchangeAction : ActionBase
{
    public string MaterialId;
    public PriceTypeEnum PriceType;
    public int Price;
    public int Quantity;

    public MaterialItemExchangeAction(MasterItemExchange exchangeItem, DiamondSendInfo diamondSend)
    {
        actionType = ActionLogType.MATERIAL_ITEM_EXCHANGE;
        MaterialId = exchangeItem.MaterialId;
        PriceType = exchangeItem.PriceType;
        // Quantity is always 1 here, whatever the caller bought.
        Quantity = 1;
        Price = exchangeItem.Price;
        // Both constructor arguments are read without null checks, so a null for either throws.
        // The diamond counts are narrowed to int by an explicit cast.
        DiamondBought = (int)diamondSend.DiamondBought;
        DiamondFree = (int)diamondSend.DiamondFree;
    }

    public int DiamondBought { get; set; }
    public int DiamondFree { get; set; }

    public override Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> dictRet = new Dictionary<string, object>() {
            { "material_id", MaterialId },
            { "price_type", PriceType },
            { "price", Price },
            { "quantity", Quantity },
            { "diamond_bought", DiamondBought },
            { "diamond_free", DiamondFree }
        };
        return dictRet;
    }
}
