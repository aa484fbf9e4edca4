/*
 * Stores a user's login bonus day counter and a time value, and converts them to and from a
 * dictionary and JSON through ToDict and ParseObject. Day and Time can only be set inside the
 * assembly or by parsing, while setID lets any caller assign the Id.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

namespace AppData
{
    public class UserLoginBonus : BaseModel, JsonSerializer, UserModel
    {
		public int Day{ get; internal set;}
        public long Time { get; internal set;}
        public UserLoginBonus()
        {
			
        }

        public string GetId()
        {
            return Id;
        }

        public string Serialize()
        {
            return Json.Serialize (ToDict ());
        }
		/// <summary>
		/// Sets the inherited Id directly; ToDict writes it under "id", and ParseObject overwrites
		/// it.
		/// </summary>
		public void setID(string Id){
			this.Id=Id;
		}

        public Dictionary<string, object> ToDict()
        {
			var dict = GetDefaultDict ();
			dict.Add ("id", Id);
			dict.Add ("day", Day);
			dict.Add ("time", Time);

			return dict;
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
			ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            var dict = Json.Deserialize(json) as Dictionary<string, object>;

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
				// Missing keys fall back to 0 for both Day and Time.
				Day = JsonParser.GetInt(data, "day", 0);
				Time = JsonParser.GetLong(data, "time", 0);
            }
        }
		

		public void ResetRef(){
			
		}

    }
}
