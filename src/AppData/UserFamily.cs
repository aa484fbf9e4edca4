/*
 * Stores whether the family entry with a given Id has had its detail viewed, and round-trips that
 * flag through a MiniJSON dictionary alongside the base fields.
 */
using System.Collections.Generic;
using MiniJSON;
using Debug = UnityEngine.Debug;

namespace AppData
{
	/// <summary>
	/// 家族.
	/// </summary>
	public class UserFamily : BaseModel, JsonSerializer, UserModel 
	{
		public bool IsViewedDetail { get; set; }

		public string GetId()
		{
			return this.Id;
		}
		
		public string Serialize()
		{	
			return Json.Serialize (this.ToDict());
		}

		public Dictionary<string, object> ToDict()
		{
			var dict = GetDefaultDict ();
			dict.Add ("id", Id);
			dict.Add ("is_viewed_detail", IsViewedDetail);
			return dict;
		}
		
		public void Deserialize(Dictionary<string, object> dict)
		{
			ParseObject(dict);
		}
		
		public void Deserialize(string json)
		{
			Dictionary<string, object> data = Json.Deserialize(json) as Dictionary<string, object>;
			if (data == null)
				return;
			
			ParseObject(data);
		}

		private void ParseObject(Dictionary<string, object> data)
		{
			if (data == null) {
                return;
            }
            ParseDefaultData(data);
			Id = JsonParser.GetString(data, "id", string.Empty);
			// With false passed as the fallback, a record that lacks this key is treated as not
			// yet viewed.
			IsViewedDetail = JsonParser.GetBool(data, "is_viewed_detail", false);
		}

		/// <summary>
		/// No cached references are held, so nothing is cleared.
		/// </summary>
		public void ResetRef()
		{
		}
    }
}
