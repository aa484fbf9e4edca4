/*
 * Records one growth pack for the user: the special shop id, the pack id, a last rank reward value
 * and a list of ItemNum rewards. The two-argument constructor makes a new record with a fresh
 * GUID, a LastRankReward of 0 and an empty reward list. The parameterless one leaves everything
 * for Deserialize to fill. MasterGrowthPack resolves GrowthPackId to its master record lazily.
 */
using System.Collections.Generic;
using MiniJSON;

namespace AppData
{
	public class UserGrowthPack : BaseModel, JsonSerializer, UserModel
	{
		/// <summary>
		/// Leaves RewardList null, so ToDict omits reward_list until a list is assigned or parsed.
		/// </summary>
		public UserGrowthPack ()
		{
		}
		public UserGrowthPack(string specialId, string packId){
			this.Id = GuidService.GetGUID ();
			this.SpecialShopId = specialId;
			this.GrowthPackId = packId;
			this.LastRankReward = 0;
			//reward
			RewardList = new List<CommonObj.ItemNum> ();
		}

		public string SpecialShopId {
			get;
			set;
		}
		public string GrowthPackId {
			get;
			set;
		}
		public int LastRankReward {
			get;
			set;
		}
		public List<CommonObj.ItemNum> RewardList {
			get;
			set;
		}

		#region UserModel implementation
		
		public string GetId ()
		{
			return Id;
		}
		
		public string Serialize ()
		{
			return MiniJSON.Json.Serialize (ToDict ());
		}
		
		public Dictionary<string, object> ToDict ()
		{
			var dict = GetDefaultDict ();
			dict.Add ("id", Id);
			dict.Add ("special_shop_id", SpecialShopId);
			dict.Add ("growth_pack_id", GrowthPackId);
			dict.Add ("last_rank_reward", LastRankReward);
			// Each ItemNum is converted with its own ToDict, giving a list of dictionaries that
			// ItemNum.ParseList reads back in ParseObject.
			if (RewardList != null) {
				dict.Add ("reward_list", RewardList.ConvertAll<Dictionary<string, object>> ((s) => {
					return s.ToDict ();
				}));
			}
			return dict;
		}
		
		public void Deserialize (Dictionary<string, object> dict)
		{
			ParseObject (dict);
		}
		
		public void Deserialize (string json)
		{
			var dict = Json.Deserialize (json) as Dictionary<string, object>;
			if (dict != null) {
				ParseObject (dict);
			}
		}
		
		void ParseObject (Dictionary<string, object> data)
		{
			if (data != null) {
				ParseDefaultData (data);
				Id = JsonParser.GetString (data, "id", string.Empty);
				SpecialShopId = JsonParser.GetString (data, "special_shop_id", string.Empty);
				GrowthPackId = JsonParser.GetString (data, "growth_pack_id", string.Empty);
				LastRankReward = JsonParser.GetInt (data, "last_rank_reward", 0);
				RewardList = CommonObj.ItemNum.ParseList (JsonParser.GetListDict (data, "reward_list", null));
			}
		}
		#endregion

		MasterGrowthPack _masterGrowthPack;
		
		/// <summary>
		/// The record is cached after the first non-null lookup, and ResetRef clears it so a
		/// changed GrowthPackId takes effect.
		/// </summary>
		public MasterGrowthPack MasterGrowthPack {
			get {
				if (_masterGrowthPack == null) {
					_masterGrowthPack = CRUDFactory.GetCRUDByModel<MasterGrowthPack> ().FindById (GrowthPackId);
				}
				return _masterGrowthPack;
			}
		}

		public void ResetRef(){
			_masterGrowthPack = null;
		}
	}
}
