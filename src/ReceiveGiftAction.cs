/*
 * Records opening a gift. The constructor keeps the object that ObjectUtils.CloneObject returns
 * for the given UserGift. Serialize writes that gift's dictionary and, when the gift holds quest
 * tickets, the user's current total of that ticket.
 */
using AppData;
using System.Collections.Generic;

public class ReceiveGiftAction : ActionBase
{
    private UserGift userGift;
    private int totalTicket;

    public ReceiveGiftAction(UserGift userGift)
    {
        actionType = ActionLogType.GIFT_BOX;
        UserGift gift = ObjectUtils.CloneObject(userGift);
        this.userGift = gift;
    }

    private void GetTotalTicket(string ticketId)
    {
        UserQuestTicket userTicket = SF.Get<TicketService>().FindById(ticketId);
        totalTicket = userTicket != null ? userTicket.Quantity : 0;
    }

    public override Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> dictRet = new Dictionary<string, object>();
        dictRet.Add("user_gift", userGift.ToDict());
        // The ticket total is looked up when Serialize runs, not at construction, so it is the
        // ticket service's count at that moment. A ticket the service cannot find is logged as 0.
        if (userGift.QuestTicketObj != null && userGift.QuestTicketObj.Num > 0)
        {
            GetTotalTicket(userGift.QuestTicketObj.Id);
            dictRet.Add("total_ticket", totalTicket);
        }
        return dictRet;
    }
}
