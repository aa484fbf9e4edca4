/*
 * Records quest tickets lost to expiry as an action log entry: the constructor tags it
 * TICKET_EXPIRED and keeps the four values, which Serialize hands back under snake_case keys.
 */
using System.Collections.Generic;

/// <summary>
/// Logs quest tickets lost because they expired: how many, how many are left, and the expiry.
/// </summary>
public class TicketExpiredAction : ActionBase
{
    private string UserTicketId;
    private int DecreaseQuantity;
    private int Quantity;
    private int ExpireDate;

    public TicketExpiredAction(string userTicketId, int decreaseQuantity, int quantity, int expireDate)
    {
        actionType = ActionLogType.TICKET_EXPIRED;
        UserTicketId = userTicketId;
        DecreaseQuantity = decreaseQuantity;
        Quantity = quantity;
        ExpireDate = expireDate;
    }

    public override Dictionary<string, object> Serialize()
    {
        // A new dictionary is built on each call; its four keys follow the constructor's arguments
        // in order.
        Dictionary<string, object> dictRet = new Dictionary<string, object>() {
            { "user_ticket_id", UserTicketId },
            { "decrease_quantity", DecreaseQuantity },
            { "quantity", Quantity },
            { "expire_date", ExpireDate },
        };
        return dictRet;
    }
}
