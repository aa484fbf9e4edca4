/*
 * Tracks which monsters of one family a user has collected, both normally and as limited, along
 * with per-monster over-limit counts, and round-trips that state through ToDict and ParseObject.
 * The family's monsters come from CollectionRewardService and stay cached in two fields until
 * ResetRef clears them. MonsterDefault picks the monster to show for the family from the user's
 * UserCollectionReward. It tries a remembered default first, then the newest new monster, then the
 * lowest-numbered one.
 */
namespace AppData
{
	using MiniJSON;
	using System.Collections.Generic;
	using System;
	using JsonData = MiniJSON.Json;
	using System.Linq;
	public class UserCollectionFamily : BaseModel, JsonSerializer, UserModel
	{
		private List<string> _listMonsterInFamily;
		private List<MasterMonster> _masterMonsterInFamily;

		/// <summary>
		/// Lists start empty so ToDict can run on a fresh instance, because ConvertAll on a null
		/// list would throw.
		/// </summary>
		public UserCollectionFamily()
		{
			ListMonsterCollected = new System.Collections.Generic.List<string>();
			ListMonsterLimitCollected = new System.Collections.Generic.List<string>();
			NormalCollectedResult = CollectedTypeEnum.NONE;
			LimitCollectedResult = CollectedTypeEnum.NONE;
			this.ListOverLimitMonsterUI = new System.Collections.Generic.List<CommonObj.ItemNum>();
		}
		public System.Collections.Generic.List<string> ListMonsterCollected { get; set; }
		public System.Collections.Generic.List<string> ListMonsterLimitCollected { get; set; }
		
		public CollectedTypeEnum NormalCollectedResult { get; set; }
		
		public CollectedTypeEnum LimitCollectedResult { get; set; }
		
		public List<CommonObj.ItemNum> ListOverLimitMonsterUI { get; set; }
		public string GetId() { return this.Id; }
		
		public string Serialize() { return MiniJSON.Json.Serialize(this.ToDict()); }
		
		public Dictionary<string, object> ToDict()
		{
			var result = GetDefaultDict();
			result.Add("id", this.Id);
			result.Add("list_monster_collected", this.ListMonsterCollected);
			result.Add("list_monster_limit_collected", this.ListMonsterLimitCollected);
			result.Add("normal_collected_result", this.NormalCollectedResult);
			result.Add("limit_collected_result", this.LimitCollectedResult);
			// Each over-limit entry is written as its own dictionary, matching
			// CommonObj.ItemNum.ParseList on read.
			result.Add("list_over_limit_monster_ui", this.ListOverLimitMonsterUI.ConvertAll<Dictionary<string,object>>(s => s.ToDict()));
			return result;
		}

		public void Deserialize(Dictionary<string, object> dict)
		{
			ParseObject(dict);
		}

		public void Deserialize(string json)
		{
			var data = JsonData.Deserialize(json) as Dictionary<string, object>;
			if(data != null)
				ParseObject(data);
		}
		private void ParseObject(Dictionary<string, object> data)
		{
			if(data != null)
			{

				this.ParseDefaultData(data);
				// Parsing replaces the lists with whatever JsonParser returns instead of merging
				// them into the current ones.
				this.Id = JsonParser.GetString(data, "id", string.Empty);
				this.ListMonsterCollected = JsonParser.GetListString(data, "list_monster_collected");
				this.ListMonsterLimitCollected = JsonParser.GetListString(data, "list_monster_limit_collected");
				this.NormalCollectedResult = JsonParser.ParseEnumDefault<CollectedTypeEnum> (JsonParser.GetString(data, "normal_collected_result", string.Empty));
				this.LimitCollectedResult = JsonParser.ParseEnumDefault<CollectedTypeEnum> (JsonParser.GetString(data, "limit_collected_result", string.Empty));
				this.ListOverLimitMonsterUI = CommonObj.ItemNum.ParseList(JsonParser.GetListDict(data, "list_over_limit_monster_ui"));
			}
		}

		/// <summary>
		/// Filled once with the ids of service monsters whose FamiyId equals this Id. Every read
		/// then sorts them numerically into a new list, so callers cannot change the cache through
		/// the result. Ids 10, 2 and 9 come back as 2, 9, 10, not in string order 10, 2, 9.
		/// </summary>
		public List<string> ListMonsterInFamily
		{
			get
			{
				if (_listMonsterInFamily == null)
				{
					_listMonsterInFamily = new List<string>();
					var listMonsterDB = SF.Get<CollectionRewardService>().CacheListMonsterInFamily(Id);
					for (int i = 0; i < listMonsterDB.Count; i++)
					{
						if(listMonsterDB[i].FamiyId.Equals(Id))
							_listMonsterInFamily.Add(listMonsterDB[i].Id);
					}
				}
				return _listMonsterInFamily.OrderBy(PrimitiveHelper.StringToInt).ToList();
			}
		}
		/// <summary>
		/// Caches the service list as returned, without the FamiyId filter that ListMonsterInFamily
		/// applies.
		/// </summary>
		public List<MasterMonster> MasterMonsterInFamily
		{
			get
			{
				if(_masterMonsterInFamily == null)
				{
					_masterMonsterInFamily = SF.Get<CollectionRewardService>().CacheListMonsterInFamily(Id);
				}
				return _masterMonsterInFamily;
			}
		}
		public MasterMonster MonsterDefault(UserCollectionReward collection)
		{
			if(collection != null)
			{
				// The remembered default is used only when the series is fully complete and no
				// completion animation is pending. The entry's Id must match this family, and its
				// Content is the monster id.
				if(collection.SeriesCollectedResult == CollectedTypeEnum.FULL_COMPLETE && collection.AnimCollectedResult == AnimCollectedResultEnum.NONE)
				{
					var lastDefaultMonster = collection.LastDefaultMonster;
					for (int i = 0; i < lastDefaultMonster.Count; i++) {
						if(lastDefaultMonster[i].Id.Equals(Id)) {
							var monster = CRUDFactory.GetCRUDByModel<MasterMonster>().FindById(lastDefaultMonster[i].Content);
							if(monster != null)
								return monster;
						}
					}
				}
				// Otherwise the family's newly collected monsters come first, highest numeric id
				// first, so new ids 3 and 12 give 12.
				var listNewMonsterSort = MasterMonsterInFamily.Where(s => collection.ListNewMonster.Contains(s.Id));
				if(listNewMonsterSort.Any())
				return listNewMonsterSort
					.OrderByDescending(m => m.Id.StringToInt())
					.FirstOrDefault();
			}

			// With no collection, or no new monster in this family, the lowest numeric id is used.
			// An empty family gives null.
			return MasterMonsterInFamily.OrderBy(s => s.Id.StringToInt()).FirstOrDefault();
		}
		/// <summary>
		/// Starts from 0, so an empty list or a list of only non-positive counts returns 0.
		/// </summary>
		public int GetHighestOverLimitMonster ()
		{
			var listOfCount = ListOverLimitMonsterUI;
			int max = 0;
			for (int i = 0; i < listOfCount.Count; i++)
			{
				if(max < listOfCount[i].Num)
				{
					max = listOfCount[i].Num;
				}
			}
			return max;
		}

		/// <summary>
		/// Drops both caches so the next read asks CollectionRewardService again.
		/// </summary>
		public void ResetRef ()
		{
			_listMonsterInFamily = null;
			_masterMonsterInFamily = null;
		}
	}
}
