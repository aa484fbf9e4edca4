/*
 * Holds how many quest tickets of one kind the player has and turns them to and from JSON, adding
 * its own keys to the base model's default fields. The master ticket row is looked up by Id on
 * first use and cached until ResetRef. Title reads through that cached row. Ticket histories and
 * areas are not cached: each read filters a full table by this ticket's Id.
 */
using System.Collections.Generic;
using MiniJSON;

namespace AppData
{
    /// <summary>
    /// How many quest tickets of one kind the player holds; Id is the master ticket id. The grant
    /// history and the areas the ticket opens are looked up from their own tables.
    /// </summary>
    public class UserQuestTicket : BaseModel, JsonSerializer, UserModel
    {
        /// <summary>
        /// Filled on the first MasterQuestTicket read; ResetRef clears it so a changed Id or a
        /// reloaded master table is looked up again.
        /// </summary>
        private MasterQuestTicket _masterQuestTicket;

        public UserQuestTicket()
        {
        }

        public int Quantity { get; set; }

        /// <summary>
        /// Tickets lost to expiry so far.
        /// </summary>
        public int ExpireTicketCount { get; set; }

        public string GetId()
        {
            return Id;
        }

        public string Serialize()
        {
            return Json.Serialize(ToDict());
        }

        public override bool NeedLogTime()
        {
            return true;
        }

        public Dictionary<string, object> ToDict()
        {
            var dict = GetDefaultDict();
            dict.Add("id", Id);
            dict.Add("quantity", Quantity);
            dict.Add("expire_ticket_count", ExpireTicketCount);
            return dict;
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            var dict = Json.Deserialize(json) as Dictionary<string, object>;
            // Text that does not parse to a JSON object leaves every field as it was.
            if (dict != null) ParseObject(dict);
        }

        private void ParseObject(Dictionary<string, object> data)
        {
            if (data == null) return;
            // Default fields are read first; missing keys then fall back to an empty id and zero
            // counts.
            ParseDefaultData(data);
            Id = JsonParser.GetString(data, "id", string.Empty);
            Quantity = JsonParser.GetInt(data, "quantity", 0);
            ExpireTicketCount = JsonParser.GetInt(data, "expire_ticket_count", 0);
        }

        public MasterQuestTicket MasterQuestTicket
        {
            get
            {
                // If the lookup gives null, the cache stays null and the lookup runs again on the
                // next read.
                if (_masterQuestTicket == null && !string.IsNullOrEmpty(Id))
                {
                    _masterQuestTicket = CRUDFactory.GetCRUDByModel<MasterQuestTicket>().FindById(Id);
                }
                return _masterQuestTicket;
            }
        }

        public string Title
        {
            get
            {
                // Empty when Id is empty or no master row was found.
                return MasterQuestTicket != null ? MasterQuestTicket.Title : string.Empty;
            }
        }

        /// <summary>
        /// The grant rows of this ticket, read on every access.
        /// </summary>
        public List<UserTicketHistory> ListTicketHistory
        {
            get
            {
                var result = new List<UserTicketHistory>();
                // Every history row is scanned on each read, so a caller that needs the list
                // several times should keep the returned list.
                foreach (UserTicketHistory history in CRUDFactory.GetCRUDByModel<UserTicketHistory>().GetListAll())
                {
                    if (history.TicketId == Id)
                    {
                        result.Add(history);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// The player's ticket areas opened by this ticket.
        /// </summary>
        public List<UserArea> UserAreaTicketList
        {
            get { return GetUserAreaList(AreaTypeEnum.TICKET); }
        }

        /// <summary>
        /// The player's event areas entered with this ticket.
        /// </summary>
        public List<UserArea> UserAreaEventList
        {
            get { return GetUserAreaList(AreaTypeEnum.EVENT); }
        }

        private List<UserArea> GetUserAreaList(AreaTypeEnum areaType)
        {
            var result = new List<UserArea>();
            foreach (UserArea userArea in CRUDFactory.GetCRUDByModel<UserArea>().GetListAll())
            {
                MasterArea masterArea = userArea.MasterArea;
                // Areas with no master row are skipped, and both the area type and the ticket id
                // must match; an EVENT area with this TicketId shows only in UserAreaEventList.
                if (masterArea != null && masterArea.AreaType == areaType && masterArea.TicketId == Id)
                {
                    result.Add(userArea);
                }
            }
            return result;
        }

        public void ResetRef()
        {
            // Only the master row is cached, so this is the only field to clear.
            _masterQuestTicket = null;
        }
    }
}
