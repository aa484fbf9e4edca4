/*
 * Holds one guild stamp entry: its id, texts, priority, icon id and an in-battle flag. Both
 * Deserialize overloads fill these from a JSON object through ParseObject, and the class has no
 * cached references to reset.
 */
using System;
using System.Collections.Generic;
using MiniJSON;

namespace AppData
{
    public class MasterGuildStamp : JsonSerializer
    {
        public MasterGuildStamp()
        {
        }

        public string Id { get; private set; }
        public string Title { get; private set; }
        public string Description { get; private set; }
        public bool IsInBattle { get; private set; }
        public string GuildStampId { get; private set; }
        public int Priority { get; private set; }

        public string GetId()
        {
            return Id.ToString();
        }

        public string Serialize()
        {
            // Returns the stored serialized form for this Id from the CRUD layer, not one built
            // from the current properties.
            return CRUDFactory.GetCRUDByModel<MasterGuildStamp>().GetSerializeFromDB(Id);
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            var dict = Json.Deserialize(json) as Dictionary<string, object>;
            // Input that is not a JSON object leaves the properties unchanged.
            if (dict != null) ParseObject(dict);
        }

        void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                // Every parse overwrites all six properties, so earlier values are not merged with
                // new ones.
                Id = JsonParser.GetString(data, "id");
                Title = JsonParser.GetString(data, "title");
                Description = JsonParser.GetString(data, "description");
                Priority = JsonParser.GetInt(data, "priority");
                // GuildStampId is read from the "icon_id" key, not from a key matching its own
                // name.
                GuildStampId = JsonParser.GetString(data, "icon_id");
                IsInBattle = JsonParser.GetBool(data, "is_in_battle");
            }
        }

        #region Action

        /// <summary>
        ///     Reset All Ref
        /// </summary>
        public void ResetRef()
        {
        }

        #endregion
    }
}
