/*
 * Holds a guild's master settings, its id and two member limits. Both Deserialize overloads fill
 * them from a JSON object through ParseObject.
 */
using System;
using System.Collections.Generic;
using MiniJSON;

namespace AppData
{
    public class MasterGuild : JsonSerializer
    {
        public MasterGuild()
        {
        }

        public string Id { get; private set; }
        public int MaxMember { get; private set; }
        public int MaxSubMember { get; private set; }

        public string GetId()
        {
            return Id.ToString();
        }

        public string Serialize()
        {
            // Fetches the stored serialized form for Id from the CRUD layer; the in-memory
            // properties are not used to build it.
            return CRUDFactory.GetCRUDByModel<MasterGuild>().GetSerializeFromDB(Id);
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            var dict = Json.Deserialize(json) as Dictionary<string, object>;
            // A string that does not parse to a JSON object is ignored, and the properties keep
            // their values.
            if (dict != null) ParseObject(dict);
        }

        void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                Id = JsonParser.GetString(data, "id");
                // MaxMember is read with an extra argument of 1, which the MaxSubMember read does
                // not pass.
                MaxMember = JsonParser.GetInt(data, "max_member", 1);
                MaxSubMember = JsonParser.GetInt(data, "max_sub_member");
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
