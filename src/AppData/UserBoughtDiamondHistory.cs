/*
 * Stores a diamond purchase record made of a purchase count and the first and last purchase times,
 * which round-trip through the same three keys in ToDict and ParseObject.
 */
using static CommonObj;
using MiniJSON;
using System;
using System.Collections.Generic;

namespace AppData
{
	public class UserBoughtDiamondHistory : BaseModel, JsonSerializer, UserModel
    {
		public UserBoughtDiamondHistory ()
		{
			
		}

		/// <summary>
		/// The setters are internal, so code outside this assembly can change these values only
		/// through Deserialize.
		/// </summary>
		public int BuyTime { get; internal set; }

		public long LastBuyDate { get; internal set; }
		public long FirstBuyDate { get; internal set; }

		#region implemented abstract members of UserModel

		public string GetId ()
		{
			return Id;
		}

		#endregion

		#region implemented abstract members of JSerializer

		public string Serialize ()
		{
			return Json.Serialize (ToDict ());
		}

		public Dictionary<string, object> ToDict ()
		{
			Dictionary<string, object> dict = GetDefaultDict ();
			dict.Add ("id", Id);
			dict.Add ("buy_time", BuyTime);
			dict.Add ("last_buy_date", LastBuyDate);
			dict.Add ("first_buy_date", FirstBuyDate);
			return dict;
		}

		public void Deserialize (Dictionary<string, object> dict)
		{
			ParseObject (dict);
		}

		/// <summary>
		/// Input that does not parse to a JSON object leaves the values unchanged.
		/// </summary>
		public void Deserialize (string json)
		{
			Dictionary<string, object> dict = Json.Deserialize (json) as Dictionary<string, object>;
			if (dict != null) {
				ParseObject (dict);
			}
		}

		/// <summary>
		/// Private, so Deserialize is the only way in; a null dictionary is ignored.
		/// </summary>
		private void ParseObject (Dictionary<string, object> data)
		{
			if (data != null) {
                ParseDefaultData(data);
				Id = JsonParser.GetString (data, "id", String.Empty);
				BuyTime = JsonParser.GetInt (data, "buy_time", 0);
				LastBuyDate = JsonParser.GetLong (data, "last_buy_date", 0);
				FirstBuyDate = JsonParser.GetLong (data, "first_buy_date", 0);
			}
		}

        /// <summary>
        /// There are no cached references to clear.
        /// </summary>
        public void ResetRef()
        {
            
        }

		#endregion
	}
}
