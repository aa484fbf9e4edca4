/*
 * Holds one item category master record with an id, title and description, loaded from JSON text
 * or a parsed dictionary through ParseObject. MasterMonsterItem looks records of this type up by
 * its category id and shows Title as the category name.
 */
using System.Collections.Generic;
using MiniJSON;

namespace AppData
{
    /// <summary>
    /// アイテムカテゴリマスター
    /// </summary>
    public class MasterMonsterItemCategory : JsonSerializer
    {
        //=============
        // properties
        //=============

        public string Id { get; private set; }
        public string Title { get; private set; }
        public string Description { get; private set; }

        /// <summary>
        /// Class constructor.
        /// </summary>
        public MasterMonsterItemCategory()
        {

        }

        public string GetId()
        {
            // Id is set only by ParseObject, so this throws NullReferenceException until a record
            // has been deserialized.
            return Id.ToString();
        }

        public string Serialize()
        {
            return CRUDFactory.GetCRUDByModel<MasterMonsterItemCategory>().GetSerializeFromDB(Id);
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
            // A null dictionary changes nothing, so a failed parse leaves the earlier values in
            // place.
            if (data != null)
            {
                Id = JsonParser.GetString(data, "id", string.Empty);
                Title = JsonParser.GetString(data, "title", string.Empty);
                Description = JsonParser.GetString(data, "description", string.Empty);
            }
        }

        public void ResetRef()
        {

        }
    }
}
