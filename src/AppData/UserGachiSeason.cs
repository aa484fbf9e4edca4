/*
 * Records a user's standing in one season, keyed by season: level, star count, legend rank, the
 * time a reward was received and a monster id. The full constructor also copies the monster id of
 * the first monster in the current team, so it reads the team at construction time. The season
 * master is fetched by SeasonId and cached until ResetRef.
 */
using System.Collections.Generic;
using MiniJSON;
using System.Linq;
using Debug = UnityEngine.Debug;

namespace AppData
{
	/// <summary>
	/// ユーザー -> 天魔シーズン.
	/// </summary>
	public class UserGachiSeason : BaseModel, JsonSerializer, UserModel 
	{
		private MasterGachiSeason _masterGachiSeason;

		public UserGachiSeason()
		{
		}

		public UserGachiSeason(string seasonId, int gachiLevel, int gachiStar, int legendRank, long receivedRewardDate = 0)
		{
			// Id and SeasonId start equal. setID can later change Id alone, while
			// MasterGachiSeason still looks up by SeasonId.
			this.Id = seasonId;
			this.SeasonId = seasonId;
			this.GachiLevel = gachiLevel;
			this.GachiStar = gachiStar;
			this.LegendRank = legendRank;
			this.ReceivedRewardDate = receivedRewardDate;

			// チームの最初のモンスターを登録する
			UserMonster userMonster = SF.Get<TeamService>().GetCurrentTeam().UserMonsterList.FirstOrDefault();
			// An empty team leaves MonsterId unset, so it stays null.
			if (userMonster != null)
			{
				this.MonsterId = userMonster.MonsterId;
			}
		}

		public string SeasonId { get; set; }
		public int GachiLevel { get; set; }
		public int GachiStar { get; set; }

		public int LegendRank { get; set; }
		public long ReceivedRewardDate { get; set; }
		public string MonsterId { get; set; }

		public string GetId()
		{
			return this.Id;
		}
		
		public string Serialize()
		{	
			return Json.Serialize (this.ToDict());
		}
        
		public void setID(string Id)
        {
            this.Id = Id;
        }

		public Dictionary<string, object> ToDict()
		{
			var dict = GetDefaultDict ();
			dict.Add ("id", Id);
			dict.Add ("season_id", SeasonId);
            // GachiLevel is stored under the key "gachi_rank", and ParseObject reads that same
            // key, so both sides must change together for saved data to stay readable.
            dict.Add ("gachi_rank", GachiLevel);
			dict.Add ("gachi_star", GachiStar);
			dict.Add ("legend_rank", LegendRank);
			dict.Add ("monster_id", MonsterId);
			dict.Add ("received_reward_date", ReceivedRewardDate);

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
			SeasonId = JsonParser.GetString(data, "season_id", string.Empty);
            GachiLevel = JsonParser.GetInt (data, "gachi_rank", 0);
			GachiStar = JsonParser.GetInt (data, "gachi_star", 0);
			LegendRank = JsonParser.GetInt (data, "legend_rank", 0);
			MonsterId = JsonParser.GetString (data, "monster_id", string.Empty);
			ReceivedRewardDate = JsonParser.GetLong (data, "received_reward_date", 0);
		}
			
		public MasterGachiSeason MasterGachiSeason
		{
			get {
				if (_masterGachiSeason == null)
				{
					// Looks up by SeasonId rather than Id; only a master that was found is cached.
					_masterGachiSeason = SF.Get<GachiService>().FindById(this.SeasonId);
				}
				return this._masterGachiSeason;
			}
		}

		public void ResetRef()
		{
			// Makes the next MasterGachiSeason read look up the season again.
			_masterGachiSeason = null;
		}
	}
}
