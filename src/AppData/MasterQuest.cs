/*
 * Holds a quest master record with id, title and description, which ParseObject fills from a JSON
 * dictionary through either Deserialize overload. Serialize returns the database copy stored under
 * Id. No linked records are cached, so ResetRef has nothing to clear.
 */
using System.Collections.Generic;

namespace AppData
{
    public class MasterQuest : JsonSerializer
    {
        public MasterQuest() { }

        public string Id { get; private set; }
        public string Title { get; private set; }
        public string Description { get; private set; }

        public string GetId()
        {
            return Id.ToString();
        }

        public string Serialize()
        {
            return CRUDFactory.GetCRUDByModel<MasterQuest>().GetSerializeFromDB(Id);
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        /// <summary>
        /// Text that does not deserialize to a JSON object leaves the fields unchanged.
        /// </summary>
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
            }
        }

        public void ResetRef()
        {
        }
    }
}
