/*
 * Holds one player's arena season record: rank, points, win and loss counters, play-off and league
 * state, reward ids and bot-rule fields. Values come in four ways: UpdateData copies from
 * ArenaResult or ArenaRanking objects, ParseObjectFromServer reads server-keyed dictionaries, and
 * ParseObject and Deserialize read the keys that ToDict writes. Because ToDict and ParseObject
 * exchange the same keys, a key changed in one must change in the other. Totals and rates are
 * computed from the stored counters on every read, and the master season is looked up lazily by Id
 * and cached until ResetRef clears it.
 */
using System.Collections.Generic;
using System.Text;
using MiniJSON;
using Gameprotobuf;
using static CommonObj;

namespace AppData
{
	public class UserArenaSeason : BaseModel, JsonSerializer, UserModel
	{

		/// <summary>
		/// The three lists start empty rather than null, so ToDict emits them for a freshly built
		/// instance and callers can add to them without a null check.
		/// </summary>
		public UserArenaSeason ()
		{
			MonsterList = new List<UserMonster>();
			BattleResultList = new List<ArenaResultType>();
			PointRewardList = new List<ItemNum>();
		}

		#region field
		public string SeasonId { get; set; }
		public int OldRank { get; set; }
		public int ArenaRank { get; set; }
		public ArenaClassType ArenaClass { get; set; }
		public int ArenaPoint { get; set; }
		public List<UserMonster> MonsterList { get; set; }
		public List<ArenaResultType> BattleResultList { get; set; }
		public int BestPoint { get; set; }
        /// <summary>
        /// Prefers the best point once it is positive: BestPoint 0 with ArenaPoint 1200 returns
        /// 1200, while BestPoint 1500 returns 1500 whatever ArenaPoint holds.
        /// </summary>
        public int GetArenaPoint
        {
            get
            {
                return BestPoint > 0 ? BestPoint : ArenaPoint;
            }
        }
		/// <summary>
		/// Counts every finished entry, including give-ups and disconnects; 3 wins, 2 losses, 1
		/// draw, 2 give-ups and 1 disconnect give TotalPlay 9.
		/// </summary>
		public int TotalPlay
		{
			get{ return TotalBattle + TotalDisconnect + TotalGiveUp;}
		}
		/// <summary>
		/// Only wins, losses and draws count here; with the numbers above TotalBattle is 6, and
		/// WinRate divides by this, not by TotalPlay.
		/// </summary>
		public int TotalBattle
		{
			get{return TotalWin + TotalLose + TotalDraw;}
		}
		public int TotalWin { get; set; }
		public int TotalLose { get; set; }
		public int TotalDraw { get; set; }
		public int TotalGiveUp { get; set; }
		public int TotalDisconnect { get; set; }
		public int HighestDamage { get; set; }
		public int WinContinues { get; set; }

		public ArenaStatus StatusType { get; set; }
		public string RankingRewardId { get; set; }
		public string MvpPlayRewardId { get; set; }
		public string MvpWinRewardId { get; set; }
		public string MvpDamageRewardId { get; set; }
		public List<ItemNum> PointRewardList { get; set; }
		public int LastPointReward { get; set; }
		public long EndPenalty { get; set; }
		public bool IsIgnoreBan { get; set; }

        public int NextPlayOffPoint { get; set; }
        public int PlayOffWin { get; set; }
        public int PlayOffLose { get; set; }
        public int PlayOffDraw { get; set; }
        /// <summary>
        /// IsPlayOff, IsMasterLeague and IsMainLeague are all derived from StatusLeague alone, so
        /// the play-off counters do not affect them.
        /// </summary>
        public bool IsPlayOff 
        { 
            get 
            { 
                return StatusLeague == ArenaLeagueTypeEnum.PLAYOFF;
            } 
        }

        public long TimeToUpMaster { get; set; }

        public bool IsMasterLeague
        {
            get
            {
                return StatusLeague == ArenaLeagueTypeEnum.MASTER;
            }
        }

        public bool IsMainLeague
        {
            get
            {
                return StatusLeague == ArenaLeagueTypeEnum.MAIN;
            }
        }
        
        public int TotalPlayOffMatch { get; set; }
        public int TotalPlayOffWin { get; set; }
        public int PointShowBadge { get; set; }
        public ArenaLeagueTypeEnum StatusLeague { get; set; }
        public int PlayOffTimes { get; set; }

        public int StarterThreshold { get; set; }
        public int StepThreshold { get; set; }

        /// <summary>
        /// These bot-rule fields keep the same snake_case names as their dictionary keys, and all
        /// four load paths copy them.
        /// </summary>
        public string active_bot_rule_type { get; set; }
        public string condition_bot_rule_1 { get; set; }
        public int lose_accumulate { get; set; }
        public int lose_continue { get; set; }
        public long last_time_lose { get; set; }
        public int bot_battles_remaining { get; set; }
        public long active_bot_time_rule_1 { get; set; }
        public long active_bot_time_rule_2 { get; set; }
        #endregion
        /// <summary>
        /// Gives an integer percentage rounded down, or 0 when there are no battles; 7 wins out of
        /// 9 battles gives 700 / 9 = 77. Multiplying before dividing stops every rate below 100
        /// from collapsing to 0.
        /// </summary>
        public int WinRate
        {
            get
            {
                return TotalBattle > 0 ? 100 * TotalWin / TotalBattle : 0;
            }
        }
        
        /// <summary>
        /// Id is the key for the lazy MasterArenaSeason lookup; the server and update paths set it
        /// equal to SeasonId.
        /// </summary>
        public string GetId ()
        {
            return Id;
        }

        public string Serialize ()
		{
			return Json.Serialize (ToDict ());
		}

		/// <summary>
		/// Sets Id only; a master season cached under the previous Id stays until ResetRef is
		/// called.
		/// </summary>
		public void setID(string Id)
		{
			this.Id = Id;
		}

		/// <summary>
		/// Builds the dictionary that ParseObject reads back, after the base entries from
		/// GetDefaultDict. Dictionary.Add throws on a key that is already present, so no key here
		/// may repeat one from the base. Null lists are left out, monsters and point rewards are
		/// nested as their own dictionaries, and enum properties and BattleResultList are added as
		/// the values themselves, so the serializer decides their text form.
		/// </summary>
		public Dictionary<string, object> ToDict ()
		{
            Dictionary<string, object> data = GetDefaultDict();
			data.Add ("id", Id);
			data.Add ("season_id", SeasonId);
			data.Add ("old_rank", OldRank);
			data.Add ("arena_rank", ArenaRank);
			data.Add ("arena_point", ArenaPoint);
			data.Add ("arena_class", ArenaClass);
			if (MonsterList != null) {
				data.Add ("monster_list", MonsterList.ConvertAll(monster => {
					return monster.ToDict();
				}));
			}
			data.Add ("best_point", BestPoint);
			data.Add ("total_win", TotalWin);
			data.Add ("total_draw", TotalDraw);
			data.Add ("total_lose", TotalLose);
			data.Add ("total_give_up", TotalGiveUp);
			data.Add ("total_disconnect", TotalDisconnect);
			data.Add ("highest_damage", HighestDamage);
			data.Add ("win_continues", WinContinues);
			data.Add ("status_type", StatusType);
			data.Add ("ranking_reward_id", RankingRewardId);
			data.Add ("mvp_play_reward_id", MvpPlayRewardId);
			data.Add ("mvp_win_reward_id", MvpWinRewardId);
			data.Add ("mvp_damage_reward_id", MvpDamageRewardId);
			if (PointRewardList != null) {
				data.Add ("point_reward_list", PointRewardList.ConvertAll(reward => {
					return reward.ToDict();
				}));
			}
			data.Add ("last_point_reward", LastPointReward);
			if (BattleResultList != null) {
				data.Add ("battle_result_list", BattleResultList);
			}
			data.Add ("end_penalty", EndPenalty);
			data.Add ("is_ignore_ban", IsIgnoreBan);
            data.Add("next_play_off_point", NextPlayOffPoint);
            data.Add("play_off_win", PlayOffWin);
            data.Add("play_off_lose", PlayOffLose);
            data.Add("play_off_draw", PlayOffDraw);
            data.Add("time_to_up_master", TimeToUpMaster);
            data.Add("total_play_off_match", TotalPlayOffMatch);
            data.Add("total_play_off_win", TotalPlayOffWin);
            data.Add("point_show_badge", PointShowBadge);
            data.Add("status_league", StatusLeague);
            data.Add("play_off_times", PlayOffTimes);

            // These two keys are camelCase, unlike the others, and must match the camelCase keys
            // read in ParseObject and ParseObjectFromServer.
            data.Add("starterThreshold", StarterThreshold);
            data.Add("stepThreshold", StepThreshold);

            data.Add("active_bot_rule_type", active_bot_rule_type);
            data.Add("condition_bot_rule_1", condition_bot_rule_1);
            data.Add("lose_accumulate", lose_accumulate);
            data.Add("lose_continue", lose_continue);
            data.Add("last_time_lose", last_time_lose);
            data.Add("bot_battles_remaining", bot_battles_remaining);
            data.Add("active_bot_time_rule_1", active_bot_time_rule_1);
            data.Add("active_bot_time_rule_2", active_bot_time_rule_2);
            return data;
		}

		public void Deserialize (Dictionary<string, object> dict)
		{
			ParseObject (dict);
		}

		/// <summary>
		/// Input that does not parse to a JSON object leaves every property unchanged.
		/// </summary>
		public void Deserialize (string json)
		{

			Dictionary<string, object> dict = Json.Deserialize (json) as Dictionary<string, object>;
			if (dict != null) {
				ParseObject (dict);
			}
		}

        /// <summary>
        /// Copies a result object onto this season and also sets Id to the season id. The monster
        /// list is replaced only when the given list has at least one entry, so a null or empty
        /// list keeps the current team. StatusType, the reward ids, PointRewardList,
        /// LastPointReward, BattleResultList, EndPenalty, IsIgnoreBan and PointShowBadge are not
        /// touched. The cached master season is not reset, even when Id changes.
        /// </summary>
        public void UpdateData(ArenaResult newData, List<UserMonster> monsterList)
	    {
            Id = newData.SeasonId;
            SeasonId = newData.SeasonId;
			OldRank = newData.OldRank;
			ArenaRank = newData.CurrentRank;
			ArenaClass = newData.ClassType;
			ArenaPoint = newData.CurrentArenaPoint;
			if (monsterList != null && monsterList.Count > 0) {
				MonsterList = monsterList;
			}
			TotalWin = newData.TotalWin;
			TotalLose = newData.TotalLose;
			TotalDraw = newData.TotalDraw;
			TotalDisconnect = newData.TotalDisconnect;
			TotalGiveUp = newData.TotalGiveUp;
			HighestDamage = newData.MaxDamage;
			WinContinues = newData.WinContinues;
			// This is the only value in this method converted with an explicit int cast.
			BestPoint = (int)newData.BestPoint;
            NextPlayOffPoint = newData.NextPlayOffPoint;
            PlayOffWin = newData.PlayOffWin;
            PlayOffLose = newData.PlayOffLose;
            PlayOffDraw = newData.PlayOffDraw;
            TimeToUpMaster = newData.TimeToUpMaster;
            TotalPlayOffMatch = newData.TotalPlayOffMatch;
            TotalPlayOffWin = newData.TotalPlayOffWin;
            StatusLeague = newData.StatusLeague;
            PlayOffTimes = newData.PlayOffTimes;
            StarterThreshold = newData.StarterThreshold;
            StepThreshold = newData.StepThreshold;
            active_bot_rule_type = newData.active_bot_rule_type;
            condition_bot_rule_1 = newData.condition_bot_rule_1;
            lose_accumulate = newData.lose_accumulate;
            lose_continue = newData.lose_continue;
            last_time_lose = newData.last_time_lose;
            bot_battles_remaining = newData.bot_battles_remaining;
            active_bot_time_rule_1 = newData.active_bot_time_rule_1;
            active_bot_time_rule_2 = newData.active_bot_time_rule_2;
	    }

        /// <summary>
        /// Works like the ArenaResult overload, except that MonsterList is taken as given, even
        /// when null or empty, and PointShowBadge is copied. A null list is then left out by
        /// ToDict.
        /// </summary>
        public void UpdateData(ArenaRanking newData)
        {
            Id = newData.SeasonId;
            SeasonId = newData.SeasonId;
            OldRank = newData.OldRank;
            ArenaRank = newData.ArenaRank;
            ArenaClass = newData.ArenaClass;
            ArenaPoint = newData.ArenaPoint;
            TotalWin = newData.TotalWin;
            TotalLose = newData.TotalLose;
            TotalDraw = newData.TotalDraw;
            MonsterList = newData.MonsterList;
            TotalDisconnect = newData.TotalDisconnect;
            TotalGiveUp = newData.TotalGiveUp;
            HighestDamage = newData.HighestDamage;
            WinContinues = newData.WinContinues;
            BestPoint = newData.BestPoint;
            NextPlayOffPoint = newData.NextPlayOffPoint;
            PlayOffWin = newData.PlayOffWin;
            PlayOffLose = newData.PlayOffLose;
            PlayOffDraw = newData.PlayOffDraw;
            TimeToUpMaster = newData.TimeToUpMaster;
            TotalPlayOffMatch = newData.TotalPlayOffMatch;
            TotalPlayOffWin = newData.TotalPlayOffWin;
            PointShowBadge = newData.PointShowBadge;
            StatusLeague = newData.StatusLeague;
            PlayOffTimes = newData.PlayOffTimes;
            StarterThreshold = newData.StarterThreshold;
            StepThreshold = newData.StepThreshold;
            active_bot_rule_type = newData.active_bot_rule_type;
            condition_bot_rule_1 = newData.condition_bot_rule_1;
            lose_accumulate = newData.lose_accumulate;
            lose_continue = newData.lose_continue;
            last_time_lose = newData.last_time_lose;
            bot_battles_remaining = newData.bot_battles_remaining;
            active_bot_time_rule_1 = newData.active_bot_time_rule_1;
            active_bot_time_rule_2 = newData.active_bot_time_rule_2;

        }

        /// <summary>
        /// Reads the keys ToDict writes, after ParseDefaultData handles the base entries, and
        /// ignores a null dictionary. Each property is assigned from its key with the fallback
        /// passed to the parser. PlayOffTimes, StarterThreshold and StepThreshold use the GetInt
        /// overload that takes no fallback.
        /// </summary>
        public void ParseObject(Dictionary<string, object> data)
		{
			if (data != null) {
                ParseDefaultData(data);
                Id = JsonParser.GetString(data, "id", string.Empty);
				SeasonId = JsonParser.GetString(data, "season_id", string.Empty);
				OldRank = JsonParser.GetInt (data, "old_rank", 0);
				ArenaRank = JsonParser.GetInt (data, "arena_rank", 0);
				// The arena class is read back as text and mapped through ParseEnum, with
				// ArenaClassType.NONE passed as the fallback.
				ArenaClass = JsonParser.ParseEnum(JsonParser.GetString(data, "arena_class", string.Empty), ArenaClassType.NONE);
				ArenaPoint = JsonParser.GetInt (data, "arena_point", 0);
				BestPoint = JsonParser.GetInt (data, "best_point", 0);
				MonsterList = UserMonster.ParseList(JsonParser.GetListDict (data, "monster_list"));
				TotalWin = JsonParser.GetInt (data, "total_win", 0);
				TotalLose = JsonParser.GetInt(data, "total_lose", 0);
				TotalDraw = JsonParser.GetInt(data, "total_draw", 0);
				TotalDisconnect = JsonParser.GetInt(data, "total_disconnect", 0);
				TotalGiveUp = JsonParser.GetInt(data, "total_give_up", 0);
				HighestDamage = JsonParser.GetInt(data, "highest_damage", 0);
				WinContinues = JsonParser.GetInt(data, "win_continues", 0);
				StatusType = JsonParser.ParseEnumDefault<ArenaStatus>(JsonParser.GetString(data, "status_type", string.Empty));
				RankingRewardId = JsonParser.GetString(data, "ranking_reward_id", string.Empty);
				MvpPlayRewardId = JsonParser.GetString(data, "mvp_play_reward_id", string.Empty);
				MvpWinRewardId = JsonParser.GetString(data, "mvp_win_reward_id", string.Empty);
				MvpDamageRewardId = JsonParser.GetString(data, "mvp_damage_reward_id", string.Empty);
				PointRewardList = ItemNum.ParseList (JsonParser.GetListDict (data, "point_reward_list"));
				LastPointReward = JsonParser.GetInt(data, "last_point_reward", 0);
				BattleResultList = JsonParser.GetListEnum<ArenaResultType>(data, "battle_result_list");
				EndPenalty = JsonParser.GetLong(data, "end_penalty", 0);
				IsIgnoreBan = JsonParser.GetBool(data, "is_ignore_ban", false);
                NextPlayOffPoint = JsonParser.GetInt(data, "next_play_off_point", 0);
                PlayOffWin = JsonParser.GetInt(data, "play_off_win", 0);
                PlayOffLose = JsonParser.GetInt(data, "play_off_lose", 0);
                PlayOffDraw = JsonParser.GetInt(data, "play_off_draw", 0);
                TimeToUpMaster = JsonParser.GetLong(data, "time_to_up_master", 0);
                TotalPlayOffMatch = JsonParser.GetInt(data, "total_play_off_match", 0);
                TotalPlayOffWin = JsonParser.GetInt(data, "total_play_off_win", 0);
                PointShowBadge = JsonParser.GetInt(data, "point_show_badge", 0);
                StatusLeague = JsonParser.ParseEnumDefault<ArenaLeagueTypeEnum>(JsonParser.GetString(data, "status_league", string.Empty));
                PlayOffTimes = JsonParser.GetInt(data, "play_off_times");

                 StarterThreshold = JsonParser.GetInt(data, "starterThreshold");
                StepThreshold = JsonParser.GetInt(data, "stepThreshold");

                active_bot_rule_type = JsonParser.GetString(data, "active_bot_rule_type", string.Empty);
                condition_bot_rule_1 = JsonParser.GetString(data, "condition_bot_rule_1", string.Empty);
                lose_accumulate = JsonParser.GetInt(data, "lose_accumulate", 0);
                lose_continue = JsonParser.GetInt(data, "lose_continue", 0);
                last_time_lose = JsonParser.GetLong(data, "last_time_lose", 0);
                bot_battles_remaining = JsonParser.GetInt(data, "bot_battles_remaining", 0);
                active_bot_time_rule_1 = JsonParser.GetLong(data, "active_bot_time_rule_1", 0);
                active_bot_time_rule_2 = JsonParser.GetLong(data, "active_bot_time_rule_2", 0);
                
			}
		}

        /// <summary>
        /// Reads the server key names, which differ from those in ToDict: current_rank,
        /// current_point, win, lose, draw, lose_disconnect, lose_give_up, max_damage and super_win.
        /// Id is taken from season_id, the same key as SeasonId. With isParseLeague false, the
        /// play-off, league and threshold fields keep their current values, while the bot-rule
        /// fields are always read. StatusType, the reward ids and lists, and the penalty and ban
        /// fields are not read here, and ParseDefaultData is not called.
        /// </summary>
        public void ParseObjectFromServer(Dictionary<string, object> data, bool isParseLeague)
        {
            if (data != null)
            {
                Id = JsonParser.GetString(data, "season_id", string.Empty);
                SeasonId = JsonParser.GetString(data, "season_id", string.Empty);
                OldRank = JsonParser.GetInt(data, "old_rank", 0);
                ArenaRank = JsonParser.GetInt(data, "current_rank", 0);
                ArenaClass = JsonParser.ParseEnum(JsonParser.GetString(data, "arena_class", string.Empty), ArenaClassType.NONE);
                ArenaPoint = JsonParser.GetInt(data, "current_point", 0);
                BestPoint = JsonParser.GetInt(data, "best_point", 0);
                MonsterList = UserMonster.ParseList(JsonParser.GetListDict(data, "monster_list"));
                TotalWin = JsonParser.GetInt(data, "win", 0);
                TotalLose = JsonParser.GetInt(data, "lose", 0);
                TotalDraw = JsonParser.GetInt(data, "draw", 0);
                TotalDisconnect = JsonParser.GetInt(data, "lose_disconnect", 0);
                TotalGiveUp = JsonParser.GetInt(data, "lose_give_up", 0);
                HighestDamage = JsonParser.GetInt(data, "max_damage", 0);
                WinContinues = JsonParser.GetInt(data, "super_win", 0);
                if (isParseLeague)
                {
                    NextPlayOffPoint = JsonParser.GetInt(data, "next_play_off_point", 0);
                    PlayOffWin = JsonParser.GetInt(data, "play_off_win", 0);
                    PlayOffLose = JsonParser.GetInt(data, "play_off_lose", 0);
                    PlayOffDraw = JsonParser.GetInt(data, "play_off_draw", 0);
                    TimeToUpMaster = JsonParser.GetLong(data, "time_to_up_master", 0);
                    TotalPlayOffMatch = JsonParser.GetInt(data, "total_play_off_match", 0);
                    TotalPlayOffWin = JsonParser.GetInt(data, "total_play_off_win", 0);
                    PointShowBadge = JsonParser.GetInt(data, "point_show_badge", 0);
                    StatusLeague = JsonParser.ParseEnumDefault<ArenaLeagueTypeEnum>(JsonParser.GetString(data, "status_league", string.Empty));
                    PlayOffTimes = JsonParser.GetInt(data, "play_off_times");

                    StarterThreshold = JsonParser.GetInt(data, "starterThreshold");
                    StepThreshold = JsonParser.GetInt(data, "stepThreshold");
                }
                
                active_bot_rule_type = JsonParser.GetString(data, "active_bot_rule_type", string.Empty);
                condition_bot_rule_1 = JsonParser.GetString(data, "condition_bot_rule_1", string.Empty);
                lose_accumulate = JsonParser.GetInt(data, "lose_accumulate", 0);
                lose_continue = JsonParser.GetInt(data, "lose_continue", 0);
                last_time_lose = JsonParser.GetLong(data, "last_time_lose", 0);
                bot_battles_remaining = JsonParser.GetInt(data, "bot_battles_remaining", 0);
                active_bot_time_rule_1 = JsonParser.GetLong(data, "active_bot_time_rule_1", 0);
                active_bot_time_rule_2 = JsonParser.GetLong(data, "active_bot_time_rule_2", 0);
            }
        }

        /// <summary>
        /// Each element is cast to a dictionary, so a non-dictionary element throws
        /// InvalidCastException and a null list throws on enumeration. A null element passes the
        /// cast and yields a season with constructor defaults, since ParseObject ignores null.
        /// </summary>
        public static List<UserArenaSeason> ParseList(List<object> list)
		{
			List<UserArenaSeason> dataList = new List<UserArenaSeason>();
			foreach (object data in list) {
                Dictionary<string, object> dict = (Dictionary<string, object>)data;
                UserArenaSeason model = new UserArenaSeason();
				model.ParseObject (dict);
				dataList.Add (model);
			}
			return dataList;
		}

        /// <summary>
        /// Handles elements the same way as ParseList, but reads every entry with the server key
        /// names and includes the league fields.
        /// </summary>
        public static List<UserArenaSeason> ParseListFromServer(List<object> list)
        {
            List<UserArenaSeason> dataList = new List<UserArenaSeason>();
            foreach (object data in list)
            {
                Dictionary<string, object> dict = (Dictionary<string, object>)data;
                UserArenaSeason model = new UserArenaSeason();
                model.ParseObjectFromServer(dict, true);
                dataList.Add(model);
            }
            return dataList;
        }
        /// <summary>
        /// Caches the master season looked up by Id; it is protected so the offline subclass can
        /// clear it in its own ResetRef.
        /// </summary>
        protected MasterArenaSeason _masterArenaSeason;

        /// <summary>
        /// Fetched on first read and reused after that. A null result is not kept, because only a
        /// non-null value skips the lookup, so later reads query again.
        /// </summary>
        public MasterArenaSeason MasterArenaSeason
        {
            get
            {
                if (_masterArenaSeason == null)
                {
                    _masterArenaSeason = CRUDFactory.GetCRUDByModel<MasterArenaSeason>().FindById(Id);
                }
                return _masterArenaSeason;
            }
        }

        /// <summary>
        /// Base seasons return false; UserArenaSeasonOffline overrides this to return true.
        /// </summary>
        public virtual bool isOfflineSeason()
        {
            return false;
        }

        /// <summary>
        /// Clears the cache so the next read of MasterArenaSeason looks it up again with the
        /// current Id.
        /// </summary>
        public void ResetRef()
        {
            _masterArenaSeason = null;
        }
    }
}
