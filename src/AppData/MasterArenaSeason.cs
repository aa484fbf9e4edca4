/*
 * Holds one arena season record read from JSON: its dates, reward ids, a damage limit and lists of
 * required and forbidden condition items. Deserialize hands the data to ParseObject, which fills
 * every property. The reference properties below then look up other master records by id through
 * CRUDFactory on first read and keep the result. ResetRef drops those cached results so the next
 * read queries again. Serialize does not build JSON from the properties; it asks the season's CRUD
 * table for the stored form under Id.
 */
using System.Collections.Generic;
using Master;
using MiniJSON;
using UnityEngine;

namespace AppData
{
	public class MasterArenaSeason : JsonSerializer
	{
		public MasterArenaSeason ()
		{
		}
		public string Id { get; private set; }
		public string Title { get; private set; }
		public string Description { get; private set; }
		public long StartDate{ get; private set; }
		public long EndDate{ get; private set; }
		public long SendRewardDate{ get; private set; }
		public long EndSeasonDate{ get; private set; }
		public int ReceiveRewardCondition{ get; private set; }
		public string PointRewardId{ get; private set; }
		public string RankingRewardId{ get; private set; }
		public string ClassRewardId{ get; private set; }
		public string BestWinTimeRewardId{ get; private set; }
		public string BestPlayTimeRewardId{ get; private set; }
		public string BestDamageRewardId{ get; private set; }
		public long TotalDamageLimit{ get; private set; }
		public List<CommonObj.Item> ListRequireCondition{ get; private set; }
		public List<CommonObj.Item> ListForbidCondition{ get; private set; }
		public string ConditionDescription{ get; private set; }
		/// <summary>
		/// Ordinary seasons answer false; MasterArenaSeasonOffline overrides this to return true.
		/// </summary>
		public virtual bool IsOffSeasson(){
			return false;
		}

		/// <summary>
		/// Id is set only by ParseObject, so calling this before a successful parse throws on the
		/// null Id.
		/// </summary>
		public string GetId ()
		{
			return Id.ToString ();
		}

		public string Serialize ()
		{
			return CRUDFactory.GetCRUDByModel<MasterArenaSeason> ().GetSerializeFromDB (Id);
		}

		public void Deserialize (Dictionary<string, object> dict)
		{
			ParseObject (dict);
		}

		/// <summary>
		/// Text that does not parse to a JSON object is ignored, and every property keeps its
		/// current value.
		/// </summary>
		public void Deserialize (string json)
		{

			Dictionary<string, object> dict = Json.Deserialize (json) as Dictionary<string, object>;
			if (dict != null) {
				ParseObject (dict);
			}

		}

		private void ParseObject (Dictionary<string, object> data)
		{
			if (data != null) {
				Id = JsonParser.GetString (data, "id", string.Empty);
				Title = JsonParser.GetString (data, "title", string.Empty);
				Description = JsonParser.GetString (data, "description", string.Empty);
				StartDate = JsonParser.GetLong (data, "start_date", 0);
				EndDate = JsonParser.GetLong (data, "end_date", 0);
				SendRewardDate = JsonParser.GetLong (data, "send_reward_date", 0);
				EndSeasonDate = JsonParser.GetLong (data, "end_season_date", 0);
				ReceiveRewardCondition = JsonParser.GetInt (data, "receive_reward_condition", 0);
				PointRewardId = JsonParser.GetString (data, "point_reward_id", string.Empty);
				RankingRewardId = JsonParser.GetString (data, "ranking_reward_id", string.Empty);
				ClassRewardId = JsonParser.GetString (data, "class_reward_id", string.Empty);
				BestWinTimeRewardId = JsonParser.GetString (data, "best_win_time_reward_id", string.Empty);
				BestPlayTimeRewardId = JsonParser.GetString (data, "best_play_time_reward_id", string.Empty);
				BestDamageRewardId = JsonParser.GetString (data, "best_damage_reward_id", string.Empty);
				// The limit falls back to 100000 both when the key is missing and when it is
				// stored as 0; for example 0 becomes 100000, while 250000 is kept as it is.
				TotalDamageLimit = JsonParser.GetLong (data, "total_damege_limit", 100000);
				if (TotalDamageLimit == 0) {
					TotalDamageLimit = 100000;
				}
				// The condition lists hold only item ids; ListMasterArenaConditionRequird and
				// ListMasterArenaConditionForbid turn them into condition records.
				ListRequireCondition = CommonObj.Item.ParseList (JsonParser.GetListDict (data, "require_condition_list", null));
				ListForbidCondition = CommonObj.Item.ParseList (JsonParser.GetListDict (data, "forbid_condition_list", null));
				ConditionDescription = JsonParser.GetString (data, "condition_description", string.Empty);
			}
		}
		/// <summary>
		/// Cached on first read; a lookup that yields null is not cached, so each later read
		/// queries again.
		/// </summary>
		MasterArenaRankingReward _masterRankingReward = null;
		public MasterArenaRankingReward MasterArenaRankingReward{ 
			get{ 
				if (_masterRankingReward == null) {
					_masterRankingReward = CRUDFactory.GetCRUDByModel<MasterArenaRankingReward> ().FindById (RankingRewardId);
				}
				return _masterRankingReward;
			}
		}
		MasterArenaClassReward _masterArenaClassRewardReward = null;
		public MasterArenaClassReward MasterArenaClassReward{
			get{ 
				if (_masterArenaClassRewardReward == null) {
					_masterArenaClassRewardReward = CRUDFactory.GetCRUDByModel<MasterArenaClassReward> ().FindById (ClassRewardId);
				}
				return _masterArenaClassRewardReward;
			}
		}
		MasterArenaPointReward _masterArenaPointReward = null;
		public MasterArenaPointReward MasterArenaPointReward{ 
			get{ 
				if (_masterArenaPointReward == null) {
					_masterArenaPointReward = CRUDFactory.GetCRUDByModel<MasterArenaPointReward> ().FindById (PointRewardId);
				}
				return _masterArenaPointReward;
			}
		}
		List<MasterArenaCondition> listMasterArenaConditionForbid;
		public List<MasterArenaCondition> ListMasterArenaConditionForbid {
			get {
				// Stays null when the forbid list itself is null; ids with no matching condition
				// record are dropped, so the result can be shorter than ListForbidCondition.
				if (listMasterArenaConditionForbid == null && ListForbidCondition != null) {
					listMasterArenaConditionForbid = new List<MasterArenaCondition> ();
					foreach (CommonObj.Item arenaFobidCondition in ListForbidCondition) {
						MasterArenaCondition masterArenaCondition = CRUDFactory.GetCRUDByModel<MasterArenaCondition> ().FindById (arenaFobidCondition.Id);
						if (masterArenaCondition != null) {
							listMasterArenaConditionForbid.Add (masterArenaCondition);
						}

					}
				}
				return listMasterArenaConditionForbid;
			}

		}
		List<MasterArenaCondition> listMasterArenaConditionRequird;
		public List<MasterArenaCondition> ListMasterArenaConditionRequird {
			get {
				// Built the same way from ListRequireCondition: null when that list is null,
				// unmatched ids left out, and the item list's order kept.
				if (listMasterArenaConditionRequird == null && ListRequireCondition != null) {
					listMasterArenaConditionRequird = new List<MasterArenaCondition> ();
					foreach (CommonObj.Item arenaFobidCondition in ListRequireCondition) {
						MasterArenaCondition masterArenaCondition = CRUDFactory.GetCRUDByModel<MasterArenaCondition> ().FindById (arenaFobidCondition.Id);
						if (masterArenaCondition != null) {
							listMasterArenaConditionRequird.Add (masterArenaCondition);
						}

					}
				}
				return listMasterArenaConditionRequird;
			}

		}
		
		/// <summary>
		/// Clears every cached lookup, so the next read of each reference property queries
		/// CRUDFactory again with the current ids.
		/// </summary>
		public void ResetRef ()
		{
			_masterRankingReward = null;
			_masterArenaClassRewardReward = null;
			_masterArenaPointReward = null;
			listMasterArenaConditionForbid = null;
			listMasterArenaConditionRequird = null;
		}
	}
}
