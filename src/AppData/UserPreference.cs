/*
 * Stores one string preference as a key-value pair, using Id as the key and Val as the value. Both
 * round-trip through MiniJSON alongside the base model's default fields.
 */
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

namespace AppData
{
    public class UserPreference : BaseModel, JsonSerializer, UserModel
    {
        public UserPreference()
        {
        }

        /// <summary>
        /// The key is stored as Id, so GetId returns the preference key.
        /// </summary>
        public UserPreference(string key, string val)
        {
            this.Id = key;
            this.Val = val;
        }

        public string Val { get; set; }

        public string GetId()
        {
            return Id;
        }

        public string Serialize()
        {
            return Json.Serialize(ToDict());
        }

        public Dictionary<string, object> ToDict()
        {
            Dictionary<string, object> dict = GetDefaultDict();
            dict.Add("id", Id);
            dict.Add("val", Val);
            return dict;
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            // JSON that is not an object leaves the key and value as they were.
            Dictionary<string, object> dict = Json.Deserialize(json) as Dictionary<string, object>;
            if (dict != null)
            {
                ParseObject(dict);
            }
        }

        private void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                ParseDefaultData(data);
                Id = JsonParser.GetString(data, "id", string.Empty);
                // A missing id or val is read as the empty string.
                Val = JsonParser.GetString(data, "val", string.Empty);
            }
        }
        public void ResetRef()
        {
        }
    }
}
