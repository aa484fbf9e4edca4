/*
 * Holds one master record for a monster class, filled from a JSON object or from a dictionary that
 * has already been parsed. Both Deserialize overloads go through ParseObject, which sets every
 * field at once. Serialize does not build text from the fields; it asks the CRUD object for this
 * model for the stored form, keyed by Id.
 */
using System.Collections.Generic;
using MiniJSON;

namespace AppData
{
    /// <summary>
    /// 職業を表す定義
    /// </summary>
    public class MasterMonsterClass : JsonSerializer
    {
        //=============
        // properties
        //=============

        public string Id { get; private set; }
        public string Title { get; private set; }
        public string Description { get; private set; }
        public int priority { get; private set; }

        /// <summary>
        /// Class constructor.
        /// </summary>
        public MasterMonsterClass()
        {

        }

        public string GetId()
        {
            // Id is set only by ParseObject, so calling this before a successful Deserialize
            // throws NullReferenceException.
            return Id.ToString();
        }

        public string Serialize()
        {
            return CRUDFactory.GetCRUDByModel<MasterMonsterClass>().GetSerializeFromDB(Id);
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            var dict = Json.Deserialize(json) as Dictionary<string, object>;
            if (dict != null)
                ParseObject(dict);
        }
        private void ParseObject(Dictionary<string, object> data)
        {
            if (data != null) {
                Id = JsonParser.GetString(data, "id", string.Empty);
                Title = JsonParser.GetString(data, "title", string.Empty);
                Description = JsonParser.GetString(data, "description", string.Empty);
                priority = JsonParser.GetInt(data, "priority", 0);
            }
        }

        public void ResetRef()
        {

        }
    }
}
