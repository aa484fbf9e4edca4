/*
 * Holds a master page record with an Id, a name and a text content, all read as strings from a
 * JSON object. Both Deserialize overloads go through ParseObject, and Serialize returns the
 * store's stored text for this Id.
 */
using System.Collections.Generic;

namespace AppData
{
    public class MasterPage : JsonSerializer, CRUDInterface
    {
        public string Id { get; private set; }
        public string Name { get; private set; }
        public string Content { get; private set; }

        #region CRUDInterface implementation
        public string GetId()
        {
            return this.Id.ToString();
        }

        public string Serialize()
        {
            return CRUDFactory.GetCRUDByModel<MasterPage>().GetSerializeFromDB(this.Id);
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            var data = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
            if (data != null) ParseObject(data);
        }

        // Json から各変数に格納する
        private void ParseObject(Dictionary<string, object> data) 
        {
            // A null dictionary, or a JSON string that does not decode to an object, leaves the
            // previous values in place.
            if (data == null) return;
            this.Id = JsonParser.GetString(data, "id", string.Empty);
            this.Name = JsonParser.GetString(data, "name", string.Empty);
            this.Content = JsonParser.GetString(data, "content", string.Empty);
        }
        #endregion

        public void ResetRef()
        {
        }
    }
}
