/*
 * Captures a quest ticket purchase, with its price type, price, ticket id, quantity and the split
 * between bought and free diamonds. Serialize returns it under snake_case keys for the action log.
 */
using System.Collections.Generic;

/// <summary>
/// Logs quest tickets bought in the item exchange.
/// </summary>
public class TicketExchangeAction : ActionBase
{
    private PriceTypeEnum PriceType;
    private int Price;
    private string TicketId;
    private int Quantity;
    private long DiamondBought;
    private long DiamondFree;

    public TicketExchangeAction(PriceTypeEnum priceType, int price, string ticketId, int quantity, DiamondSendInfo diamondSend)
    {
        actionType = ActionLogType.TICKET_EXCHANGE_ACTION;
        PriceType = priceType;
        Price = price;
        TicketId = ticketId;
        Quantity = quantity;
        // Without spend info, both diamond counts stay at 0.
        if (diamondSend != null)
        {
            DiamondBought = diamondSend.DiamondBought;
            DiamondFree = diamondSend.DiamondFree;
        }
    }

    public override Dictionary<string, object> Serialize()
    {
        // The price type goes in as its enum name, and the price is logged as given alongside the
        // quantity.
        Dictionary<string, object> dictRet = new Dictionary<string, object>() {
            { "price_type", PriceType.ToString() },
            { "price", Price },
            { "ticket_id", TicketId },
            { "quantity", Quantity },
            { "diamond_bought", DiamondBought },
            { "diamond_free", DiamondFree },
        };
        return dictRet;
    }
}
