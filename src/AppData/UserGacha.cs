/*
 * Tracks one user's play history for a gacha, keyed by the gacha's Id, and serializes the last
 * play time and a purchase count through MiniJSON. The matching master record is fetched lazily by
 * the same Id and cached until ResetRef.
 */
using System.Collections.Generic;
using MiniJSON;
using Debug = UnityEngine.Debug;

namespace AppData
{
	/// <summary>
	/// ユーザー -> ガチャ.
	/// </summary>
	public class UserGacha : BaseModel, JsonSerializer, UserModel 
	{
		private MasterGacha _masterGacha;

		public UserGacha()
		{
			
		}

		public UserGacha(string gachaId)
		{
			// The Id is also the master gacha key used by the MasterGacha property.
			this.Id = gachaId;
		}

		public long LastPlayGacha { get; set; }
		public int BuyTime { get; set; }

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
			dict.Add ("last_play_gacha", LastPlayGacha);
			dict.Add ("buy_time", BuyTime);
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
            this.LastPlayGacha = JsonParser.GetLong(data, "last_play_gacha", 0);
            this.BuyTime = JsonParser.GetInt(data, "buy_time", 0);
		}

		public MasterGacha MasterGacha
		{
			get {
				// Only a non-null result is cached; a failed lookup is tried again on the next
				// read.
				if (_masterGacha == null)
				{
                    _masterGacha = CRUDFactory.GetCRUDByModel<MasterGacha>().FindById(Id); 
				}
				return this._masterGacha; 
			}
		}

		public void ResetRef()
		{
			// Makes the next MasterGacha read query the store again.
			_masterGacha = null;
		}
	}
}
