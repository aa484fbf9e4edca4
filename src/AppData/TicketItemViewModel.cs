/*
 * Builds the display data for one ticket exchange offer: a formatted name, id, icon and price
 * string, plus how many of the offer's tickets the user holds. The held count is read from the
 * ticket service when the object is constructed. Refresh checks the service again and, when the
 * count has changed, starts a coroutine that steps the bound value toward the new count.
 */
using System.Collections;
using AppData;
using UnityEngine;

namespace AppData {
public class TicketItemViewModel : BaseContext {
    private TicketService ticketService = SF.Get<TicketService>();
    private UserQuestTicket curUserQuestTicket; 
    public MasterItemExchange masterItemExchange;

    public string TicketPacketName;
    public string TicketID;
    public string Icon;
    public string Price;
    private int _ticketUserOwn;

    public TicketItemViewModel(MasterItemExchange ItemExTicket) {
        TicketPacketName = string.Format(GameDefine.TICKET_PACKET_NAME, ItemExTicket.Title, ItemExTicket.Quantity);
        TicketID = ItemExTicket.Id;

        if (ItemExTicket.PriceType == PriceTypeEnum.DIAMOND) {
            Price = string.Format("{0}{1}", "<sprite=1>", ItemExTicket.Price);
        } else {
            var price = "";
            // The "0,0" format pads to two digits, so a price of 5 would read "05". Single-digit
            // prices therefore use ToString, while 1500 becomes "1,500" with the current culture's
            // separator.
            if (ItemExTicket.Price < 10) {
                price = ItemExTicket.Price.ToString();
            } else {
                price = $"{ItemExTicket.Price:0,0}";
            }
            Price = string.Format("{0}{1}","<sprite=0>", price);
        }

        masterItemExchange = ItemExTicket;
        Icon = ItemExTicket.IconId;

        TicketUserOwn = GetUserTicket(ItemExTicket.TicketId);
    }
    public int TicketUserOwn {
        get { return _ticketUserOwn; }
        set {
            _ticketUserOwn = value;
            // Every assignment notifies bindings, so each step of the counting coroutine updates
            // the view.
            NotifyProperty("TicketUserOwn", value);
        }
    }

    public void Refresh() {
        if (TicketUserOwn != GetUserTicket(masterItemExchange.TicketId)) {
            var ticketCount = GetUserTicket(masterItemExchange.TicketId);
            Run.Coroutine(DelayShowTicketChange(ticketCount));
        }
    }

    IEnumerator DelayShowTicketChange(int ticketCount) {
        // Starts at the count currently shown and adds one every 0.05 seconds. Going from 3 to 6
        // takes three steps over about 0.15 seconds.
        for (int i = TicketUserOwn; i < ticketCount; i++) {
            if (TicketUserOwn < ticketCount) {
                yield return new WaitForSeconds(0.05f);
                TicketUserOwn++;
            } else {
                break;
            }
        }
    }

    public int GetUserTicket(string TicketID) {
        curUserQuestTicket = ticketService.FindById(TicketID);
        // A ticket id with no stored record counts as zero held.
        if (curUserQuestTicket == null) {
            return 0;
        }
        return curUserQuestTicket.Quantity;
    }
}
}
