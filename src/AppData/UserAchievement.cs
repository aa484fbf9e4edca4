/*
 * Stores one achievement as an id and a string value on top of the base-model fields, written by
 * ToDict and read back by ParseObject under the keys "id" and "value".
 */
using System.Collections.Generic;
using UnityEngine;

namespace AppData
{
	public class UserAchievement : BaseModel, JsonSerializer, UserModel
	{
		public UserAchievement()
		{

		}
		public string Value { get; set; }

		public string GetId()
		{
			return Id;
		}

		public string Serialize()
		{
			return MiniJSON.Json.Serialize(ToDict());
		}

		public Dictionary<string, object> ToDict()
		{
			Dictionary<string, object> dict = GetDefaultDict();
			dict.Add("id", Id);
			dict.Add("value", Value);
			return dict;
		}

		public void Deserialize(Dictionary<string, object> dict)
		{
			ParseObject(dict);
		}

		public void Deserialize(string json)
		{
			// Text that is not a JSON object is ignored, leaving Id and Value as they were.
			if ((MiniJSON.Json.Deserialize(json) as Dictionary<string, object>) is Dictionary<string, object> data)
			{
				ParseObject(data);
			}
		}

		private void ParseObject(Dictionary<string, object> data)
		{
			if (data != null)
			{
				ParseDefaultData(data);
				 Id = data.GetString("id", string.Empty);
				Value = data.GetString("value", string.Empty);
			}
		}

        public void ResetRef()
        {
            
        }
    }
}
