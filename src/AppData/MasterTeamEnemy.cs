/*
 * Holds one enemy team master record parsed from JSON: a drop rate and three enemy slots, each
 * with an enemy id, a priority, a boss flag and a reward list. ParseObject fills all slots in one
 * pass. The EnemyFirst, EnemySecond and EnemyThird properties resolve the slot ids to MasterEnemy
 * records through the CRUD store on first access and keep them cached. ResetRef clears all three
 * caches so the next access queries the store again.
 */
using System.Collections.Generic;

namespace AppData {
	public class MasterTeamEnemy : JsonSerializer {
		/// <summary>
		/// This id is an int, unlike the string enemy ids, so GetId and Serialize convert it to
		/// text; for example, 12 becomes "12".
		/// </summary>
		public int Id   { get; private set; }

		public string Title { get; private set; }
		
		public int DropRate { get; private set; }
		
		public string EnemyFirstId { get; private set; }
		
		public int EnemyFirstPriority { get; private set; }
		
		public bool IsEnemyFirstBoss { get; private set; }
		
		public List<CommonObj.Reward> RewardFirstList { get; private set; }

		public string EnemySecondId { get; private set; }

		public int EnemySecondPriority { get; private set; }

		public bool IsEnemySecondBoss { get; private set; }

		public List<CommonObj.Reward> RewardSecondList { get; private set; }

		public string EnemyThirdId { get; private set; }

		public bool IsEnemyThirdBoss { get; private set; }

		public int EnemyThirdPriority { get; private set; }

		public List<CommonObj.Reward> RewardThirdList { get; private set; }

		MasterEnemy _enemyFirst;

		MasterEnemy _enemySecond;

		MasterEnemy _enemyThird;

		public MasterTeamEnemy() {
		}

		public string GetId() {
			return Id.ToString();
		}
		
		public string Serialize() {
			return CRUDFactory.GetCRUDByModel<MasterTeamEnemy>().GetSerializeFromDB(Id.ToString());
		}
		
		public void Deserialize(Dictionary<string, object> dict) {
			ParseObject(dict);
		}

		public void Deserialize(string json) {
			var responseData = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;

			if(responseData != null) {
				ParseObject(responseData);
			}
		}

		void ParseObject(Dictionary<string, object> data ) {
			if(data != null) {
				Id = JsonParser.GetInt(data, "id");
				Title = JsonParser.GetString(data, "title");
				DropRate = JsonParser.GetInt(data, "drop_rate");
				EnemyFirstId = JsonParser.GetString(data, "enemy_first_id");
				EnemyFirstPriority = JsonParser.GetInt(data, "enemy_first_priority");
				IsEnemyFirstBoss = JsonParser.GetBool(data, "is_enemy_first_boss");
				RewardFirstList = CommonObj.Reward.ParseList(JsonParser.GetListDict(data, "reward_first_list"));
				EnemySecondId = JsonParser.GetString(data, "enemy_second_id");
				EnemySecondPriority = JsonParser.GetInt(data, "enemy_second_priority");
				IsEnemySecondBoss = JsonParser.GetBool(data, "is_enemy_second_boss");
				RewardSecondList = CommonObj.Reward.ParseList(JsonParser.GetListDict(data, "reward_second_list"));
				EnemyThirdId = JsonParser.GetString(data, "enemy_third_id");
				EnemyThirdPriority = JsonParser.GetInt(data, "enemy_third_priority");
				IsEnemyThirdBoss = JsonParser.GetBool(data, "is_enemy_third_boss");
				RewardThirdList = CommonObj.Reward.ParseList(JsonParser.GetListDict(data, "reward_third_list"));
			}
		}

		public MasterEnemy EnemyFirst {
			get {
				// A null lookup result is not cached, so a slot whose id has no matching enemy is
				// queried again on every access; the same holds for the two properties below.
				if (_enemyFirst == null) {
					_enemyFirst = CRUDFactory.GetCRUDByModel<MasterEnemy>().FindById(EnemyFirstId);
				}
				return _enemyFirst;
			}
		}

		public MasterEnemy EnemySecond {
			get {
				if (_enemySecond == null) {
					_enemySecond = CRUDFactory.GetCRUDByModel<MasterEnemy>().FindById(EnemySecondId);
				}
				return _enemySecond;
			}
		}

		public MasterEnemy EnemyThird {
			get {
				if (_enemyThird == null) {
					_enemyThird = CRUDFactory.GetCRUDByModel<MasterEnemy>().FindById(EnemyThirdId);
				}
				return _enemyThird;
			}
		}

		/// <summary>
		/// Clearing the three caches lets the next access return what the store currently holds
		/// instead of the earlier records.
		/// </summary>
		public void ResetRef()
		{
			_enemyFirst = null;
			_enemySecond = null;
			_enemyThird = null;
		}
	}
}
