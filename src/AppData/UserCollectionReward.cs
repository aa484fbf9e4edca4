/*
 * Stores a user's progress on one collection series. This covers completion state, animation
 * state, timestamps, badge and animation bookkeeping lists, and per-family completion times.
 * ToDict writes every field and ParseObject reads it back under the same key, so the two must
 * change together. The matching MasterCollectionReward is found by the same Id and cached until
 * ResetRef, and the reward checks and PercentProgress all read it. The badge checks use only local
 * state.
 */
namespace AppData
{
	using MiniJSON;
	using System.Collections.Generic;
	using System;
	using JsonData = MiniJSON.Json;
	public class UserCollectionReward : BaseModel, JsonSerializer, UserModel
	{
		private MasterCollectionReward _masterCollectionReward;

		/// <summary>
		/// The defaults mean nothing has been collected or received yet. A
		/// ReceivedNormalCompleteTime of 0 is what the reward checks treat as unclaimed.
		/// </summary>
		public UserCollectionReward()
		{
			SeriesCollectedResult = CollectedTypeEnum.NONE;
			AnimCollectedResult = AnimCollectedResultEnum.NONE;
			SeriesCompleteTime = 0;
			ReceivedNormalCompleteTime = 0;
			Progress = 0;
			ListNewMonster = new System.Collections.Generic.List<string>();
			ListLimitFamily = new System.Collections.Generic.List<string>();
			LastDefaultMonster = new List<CommonObj.ItemHintMonster> ();
			ListBadgeNewAlreadyShow = new System.Collections.Generic.List<string>();
			ListBadgeLimitAlreadyShow = new System.Collections.Generic.List<string>();
			ListMonsterLimitAnim = new List<string> ();
			ListFamilyLimitAnimAlreadyShow = new List<string> ();
			ListFamilyCompleteTime = new List<CommonObj.ItemTime>();
		}
		public CollectedTypeEnum SeriesCollectedResult { get; set; }
		
		public long SeriesCompleteTime { get; set; }
		
		public long ReceivedNormalCompleteTime { get; set; }
		
		public AnimCollectedResultEnum AnimCollectedResult { get; set; }
		
		public int Progress { get; set; }
		
		public List<string> ListNewMonster { get; set; }
		
		/// <summary>
		/// Stored under list_limit_monster in both ToDict and ParseObject, so the key differs from
		/// the property name but still round-trips.
		/// </summary>
		public List<string> ListLimitFamily { get; set; }
		
		public List<string> ListBadgeNewAlreadyShow { get; set; }
		
		public List<string> ListBadgeLimitAlreadyShow { get; set; }
		
		public List<CommonObj.ItemHintMonster> LastDefaultMonster { get; set; }
		
		public List<string> ListMonsterLimitAnim { get; set; }
		
		public List<string> ListFamilyLimitAnimAlreadyShow { get; set; }
		
		public bool IsShowRewardAlready { get; set; }
		
		public List<CommonObj.ItemTime> ListFamilyCompleteTime{ set; get;}
		public string GetId() { return this.Id; }
		
		public string Serialize() { return MiniJSON.Json.Serialize(this.ToDict()); }
		
		public Dictionary<string, object> ToDict()
		{
			var result = GetDefaultDict();
			result.Add("id", this.Id);
			result.Add("series_collected_result", this.SeriesCollectedResult);
			result.Add("anim_collected_result", this.AnimCollectedResult);
			result.Add("series_complete_time", this.SeriesCompleteTime);
			result.Add("received_normal_complete_time", this.ReceivedNormalCompleteTime);
			result.Add("progress", this.Progress);
			result.Add("list_new_monster", this.ListNewMonster);
			result.Add("list_limit_monster", this.ListLimitFamily);
			result.Add("list_badge_new_already_show", this.ListBadgeNewAlreadyShow);
			result.Add("list_badge_limit_already_show", this.ListBadgeLimitAlreadyShow);
			// Item lists are turned into dictionaries here and rebuilt by their ParseList methods
			// in ParseObject.
			result.Add("last_default_monster", this.LastDefaultMonster.ConvertAll<Dictionary<string,object>>(s => s.ToDict()));
			result.Add("list_monster_limit_anim", this.ListMonsterLimitAnim);
			result.Add("list_family_limit_anim_already_show", this.ListFamilyLimitAnimAlreadyShow);
			result.Add("is_show_reward_already", this.IsShowRewardAlready);
			result.Add ("list_family_complete_time", this.ListFamilyCompleteTime.ConvertAll<Dictionary<string,object>>(s => s.ToDict()));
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
				this.Id = JsonParser.GetString(data, "id", string.Empty);
				this.SeriesCollectedResult = JsonParser.ParseEnumDefault<CollectedTypeEnum> (JsonParser.GetString(data, "series_collected_result", string.Empty));
				this.AnimCollectedResult = JsonParser.ParseEnumDefault<AnimCollectedResultEnum> (JsonParser.GetString(data, "anim_collected_result", string.Empty));
				// Absent times parse to 0, which the reward checks read as not yet received.
				this.SeriesCompleteTime = JsonParser.GetLong(data, "series_complete_time", 0);
				this.ReceivedNormalCompleteTime = JsonParser.GetLong(data, "received_normal_complete_time", 0);
				this.Progress = JsonParser.GetInt(data, "progress", 0);
				this.ListNewMonster = JsonParser.GetListString(data, "list_new_monster");
				this.ListLimitFamily = JsonParser.GetListString(data, "list_limit_monster");
				this.ListBadgeNewAlreadyShow = JsonParser.GetListString(data, "list_badge_new_already_show");
				this.ListBadgeLimitAlreadyShow = JsonParser.GetListString(data, "list_badge_limit_already_show");
				this.LastDefaultMonster = CommonObj.ItemHintMonster.ParseList(JsonParser.GetListDict(data, "last_default_monster"));
				this.ListMonsterLimitAnim = JsonParser.GetListString(data, "list_monster_limit_anim");
				this.ListFamilyLimitAnimAlreadyShow = JsonParser.GetListString(data, "list_family_limit_anim_already_show");
				this.IsShowRewardAlready = JsonParser.GetBool(data, "is_show_reward_already", false);
				this.ListFamilyCompleteTime = CommonObj.ItemTime.ParseList(JsonParser.GetListDict(data, "list_family_complete_time"));
			}
		}
		/// <summary>
		/// Found by this record's Id on first read. A null result is not cached, so the lookup
		/// repeats until it succeeds.
		/// </summary>
		public MasterCollectionReward MasterCollectionReward
		{
			get
			{
				if (_masterCollectionReward == null)
				{
					_masterCollectionReward = CRUDFactory.GetCRUDByModel<MasterCollectionReward>().FindById(Id);
				}
				return _masterCollectionReward;
			}
		}
		/// <summary>
		/// True only when the master exists, names a normal complete reward id, and that reward
		/// resolves to an object.
		/// </summary>
		public bool IsHaveNormalCompleteReward()
		{
			if(MasterCollectionReward != null && !string.IsNullOrEmpty(MasterCollectionReward.NormalCompleteRewardId) && MasterCollectionReward.NormalCompleteReward != null)
				return true;
			return false;
		}
		/// <summary>
		/// Adds two conditions to IsHaveNormalCompleteReward: the series must have some collected
		/// result, and no receive time may be set. A receive time of 0 or below counts as
		/// unclaimed.
		/// </summary>
		public bool IsCompleteAndReward()
		{
			if(IsHaveNormalCompleteReward() && SeriesCollectedResult != CollectedTypeEnum.NONE && ReceivedNormalCompleteTime <= 0)
				return true;
			return false;
		}
		/// <summary>
		/// Same as IsCompleteAndReward but without the series-result check, so it can be true
		/// before the series is complete.
		/// </summary>
		public bool IsNotReceivedReward()
		{
			if(IsHaveNormalCompleteReward() && ReceivedNormalCompleteTime <= 0)
				return true;
			return false;
		}
		public bool IsShowBadgeComplete()
		{
			return (AnimCollectedResult != AnimCollectedResultEnum.NONE);
		}
		/// <summary>
		/// The badges follow list contents: any id in ListNewMonster or ListLimitFamily shows the
		/// matching badge.
		/// </summary>
		public bool IsShowBadgeNewMonster()
		{
			return (ListNewMonster.Count > 0);
		}
		public bool IsShowBadgeLimitMonster()
		{
			return (ListLimitFamily.Count > 0);
		}
		/// <summary>
		/// Progress divided by the number of families in the master, so 3 of 4 gives 0.75. Because
		/// this is float division, zero families give Infinity, or NaN when Progress is also 0,
		/// rather than an exception.
		/// </summary>
		public float PercentProgress
		{
			get
			{
				return (float)Progress / (float)MasterCollectionReward.ListFamily.Count;
			}
		}

		public void ResetRef ()
		{
			_masterCollectionReward = null;
		}
	}
}
