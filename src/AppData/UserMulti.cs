/*
 * A JSON-serializable user record that carries only an Id alongside the base model's default
 * fields.
 */
using UnityEngine;
using MiniJSON;
using System.Collections.Generic;

namespace AppData
{
    public class UserMulti : BaseModel, JsonSerializer, UserModel
    {
        public UserMulti()
        {

        }

        public UserMulti(string _id)
        {
            this.Id = _id;
        }

        public string GetId()
        {
            return Id;
        }

        public string Serialize()
        {
            return Json.Serialize(ToDict());
        }
        /// <summary>
        /// Sets the same Id that the single-argument constructor sets, for instances built empty.
        /// </summary>
        public void setID(string Id)
        {
            this.Id = Id;
        }

        /// <summary>
        /// Overrides the base model's NeedLogTime to return true for every instance.
        /// </summary>
        public override bool NeedLogTime()
		{
            return true;
		}

        public Dictionary<string, object> ToDict()
        {
            Dictionary<string, object> dict = GetDefaultDict();
            dict.Add("id", Id);
            return dict;
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            // JSON that is not an object is dropped without error, and the Id stays as it was.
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
            }
        }
        public void ResetRef()
        {
        }
    }
}
