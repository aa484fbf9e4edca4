/*
 * Holds one guild mark entry: its id, texts, priority and the id of its mark. Both Deserialize
 * overloads fill these from a JSON object through ParseObject, and the class keeps no cached
 * references.
 */
using System;
using System.Collections.Generic;
using MiniJSON;

namespace AppData
{
    public class MasterGuildMark : JsonSerializer
    {
        public MasterGuildMark()
        {
        }

        public string Id { get; private set; }
        public string Title { get; private set; }
        public string Description { get; private set; }
        public string MarkId { get; private set; }
        public int Priority { get; private set; }

        public string GetId()
        {
            return Id.ToString();
        }

        public string Serialize()
        {
            // Returns the CRUD layer's stored serialized form for this Id, not a string built from
            // the properties.
            return CRUDFactory.GetCRUDByModel<MasterGuildMark>().GetSerializeFromDB(Id);
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            var dict = Json.Deserialize(json) as Dictionary<string, object>;
            // JSON that is not an object is ignored, so an instance parsed earlier keeps its
            // values.
            if (dict != null) ParseObject(dict);
        }

        void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                Id = JsonParser.GetString(data, "id");
                Title = JsonParser.GetString(data, "title");
                Description = JsonParser.GetString(data, "description");
                Priority = JsonParser.GetInt(data, "priority");
                // Each parse overwrites all five properties, so re-parsing replaces earlier data
                // rather than merging with it.
                MarkId = JsonParser.GetString(data, "mark_id");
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
