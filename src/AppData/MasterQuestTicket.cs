/*
 * Holds a quest-ticket master record: display text, image and background ids, area name, priority
 * and expiry. ParseObject fills it from a JSON dictionary through either Deserialize overload, and
 * Serialize returns the copy stored in the database under Id. ResetRef is empty because no linked
 * records are cached.
 */
using System.Collections.Generic;

namespace AppData
{
    public class MasterQuestTicket : JsonSerializer
    {
        public MasterQuestTicket() { }

        /// <summary>
        /// Id and ExpireTime have public setters, so callers may change them after parsing; the
        /// other fields are set only by ParseObject.
        /// </summary>
        public string Id { get; set; }
        public string Title { get; private set; }
        public string Description { get; private set; }
        public string ImageId { get; private set; }
        public string TicketAreaName { get; private set; }
        public int ExpireTime { get; set; }
        public string BackgroundId { get; private set; }
        public int Priority { get; private set; }

        public string GetId()
        {
            return Id.ToString();
        }

        public string Serialize()
        {
            return CRUDFactory.GetCRUDByModel<MasterQuestTicket>().GetSerializeFromDB(Id);
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            Dictionary<string, object> data = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
            if (data != null)
            {
                this.ParseObject(data);
            }
        }

        private void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                Id = JsonParser.GetString((IDictionary<string, object>)data, "id");
                Title = JsonParser.GetString((IDictionary<string, object>)data, "title");
                Description = JsonParser.GetString((IDictionary<string, object>)data, "description");
                ImageId = JsonParser.GetString((IDictionary<string, object>)data, "image_id");
                TicketAreaName = JsonParser.GetString((IDictionary<string, object>)data, "ticket_area_name");
                BackgroundId = JsonParser.GetString((IDictionary<string, object>)data, "background_id");
                // Priority and ExpireTime default to 0 when their keys are absent; ExpireTime is
                // read through GetUshort and stored in an int property.
                Priority = JsonParser.GetInt(data, "priority", 0);
                ExpireTime = JsonParser.GetUshort(data, "expire_time", 0);
            }
        }

        public void ResetRef()
        {
        }
    }
}
