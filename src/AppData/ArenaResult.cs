/*
 * Holds the outcome of a single arena battle for the local player: rank and point changes, win and
 * loss counters, the point breakdown, play-off progress and bot rule state. It is filled either
 * from a server dictionary, whose "data" entry the constructor passes to ParseObject, or from a
 * protobuf UserArenaBattle through Convert. The two paths map mostly the same fields under
 * different source names, but Convert sets fewer of them. Derived properties compute totals,
 * whether a new best was reached and whether the local user won.
 */
using Gameprotobuf;
using System.Collections.Generic;

namespace AppData 
{
    public class ArenaResult
    {
        public ArenaResult() { }
        /// <summary>
        /// Only the nested "data" dictionary is parsed; keys at the top level of the argument are
        /// not read.
        /// </summary>
        public ArenaResult(Dictionary<string, object> data)
        {
            this.ParseObject(JsonParser.GetDict(data, "data"));
        }

        public string SeasonId { get; set; }

        public int OldRank { get; set; }
        public int CurrentRank { get; set; }
        public int OldArenaPoint { get; set; }
        public int CurrentArenaPoint { get; set; }
        public int WinContinues { get; set; }
        /// <summary>
        /// Adds disconnects and give-ups to the battles: with 5 wins, 3 losses, 1 draw, 2 give-ups
        /// and 1 disconnect, TotalBattle is 9 and TotalPlay is 12.
        /// </summary>
        public int TotalPlay { get { return this.TotalBattle + this.TotalDisconnect + this.TotalGiveUp; } }
        /// <summary>
        /// Only wins, losses and draws count as battles; give-ups and disconnects are left out.
        /// </summary>
        public int TotalBattle { get { return this.TotalWin + this.TotalLose + this.TotalDraw; } }
        public int TotalWin { get; set; }
        public int TotalLose { get; set; }
        public int TotalDraw { get; set; }
        public int TotalGiveUp { get; set; }
        public int TotalDisconnect { get; set; }
        public int MaxDamage { get; set; }
       
        public ArenaClassType ClassType { get; set; }
        public int BattlePoint { get; set; }
        public int WinContinuesPoint { get; set; }
        public int TimeBounusPoint { get; set; }
        public int BoostBonusPoint { get; set; }
        public int BattlePointOrigin { get; set; }
        public int TimeBonusPointIncreased { get; set; }
        public int BoostBonusPointIncreased { get; set; }
        public ArenaResultType WinType;
        /// <summary>
        /// Holds a user id, which IsWinner compares with the local user's id.
        /// </summary>
        public string Winner;
        public bool IsOverTime;
        public int TotalDamage { get; set; }
        public int TotalDamageEnemy { get; set; }
        public List<KillMonsterPoint> KillMonsterBonusPoint { get; set; }
        /// <summary>
        /// Starts as an empty list, but both ParseObject and Convert replace it with the source's
        /// list of died monster ids.
        /// </summary>
        public List<string> UserMonsterDies = new List<string>();

        public long BestPoint;
        public long LastBestPoint;
        public bool IsOffseason;
        /// <summary>
        /// True only when this battle raised the best point: BestPoint 1500 over LastBestPoint 1400
        /// gives true, while equal values give false.
        /// </summary>
        public bool IsNewBestWin
        {
            get
            {
                return BestPoint > LastBestPoint;
            }
        }

        public bool IsWinner
        {
            get
            {
                // The local user is read through CRUDFactory on every access, and the result is
                // true only when its id matches Winner.
                UserInfo _UserInfo = CRUDFactory.GetCRUDByModel<UserInfo>().FindOne();
                if (Winner == _UserInfo.Id)
                {
                    return true;
                }
                return false;

            }
        }

        //play off point
        public int NextPlayOffPoint { get; set; }
        public int PlayOffWin { get; set; }
        public int PlayOffLose { get; set; }
        public int PlayOffDraw { get; set; }
        public long TimeToUpMaster { get; set; }

        //check is qualified for MASTER LEAGUE
        public bool IsMasterLeague
        {
            // Only the MASTER status counts; every other league status gives false.
            get
            {
                return StatusLeague == ArenaLeagueTypeEnum.MASTER;
            }
        }
        public int TotalPlayOffMatch { get; set; }
        public int TotalPlayOffWin { get; set; }
        public ArenaLeagueTypeEnum StatusLeague { get; set; }
        public ArenaJustUpEnum JustUpStatus { get; set; }
        public int PlayOffTimes { get; set; }
        public int StarterThreshold { get; set; }
        public int StepThreshold { get; set; }
        //bot
        public string active_bot_rule_type { get; set; }
        public string condition_bot_rule_1 { get; set; }
        public int lose_accumulate { get; set; }
        public int lose_continue { get; set; }
        public long last_time_lose { get; set; }
        public int bot_battles_remaining { get; set; }
        public long active_bot_time_rule_1 { get; set; }
        public long active_bot_time_rule_2 { get; set; }

        /// <summary>
        /// Copies each server key into its property: counters are read with GetInt, timestamps with
        /// GetLong, and enum values are parsed from strings.
        /// </summary>
        private void ParseObject(Dictionary<string, object> data)
        {
            if (data == null)
            {
                //no thing to parse
                return;
            }

            // The season id arrives as a number and is stored as text, so 12 becomes "12".
            SeasonId = JsonParser.GetInt(data, "season_id").ToString();
            OldRank = JsonParser.GetInt(data, "old_rank");
            CurrentRank = JsonParser.GetInt(data, "current_rank");
            OldArenaPoint = JsonParser.GetInt(data, "old_point");
            CurrentArenaPoint = JsonParser.GetInt(data, "current_point");
            // The "super_win" key fills WinContinues, and "super_win_point" fills its point bonus
            // below.
            WinContinues = JsonParser.GetInt(data, "super_win");
            TotalWin = JsonParser.GetInt(data, "win");
            TotalDraw = JsonParser.GetInt(data, "draw");
            TotalLose = JsonParser.GetInt(data, "lose");
            TotalGiveUp = JsonParser.GetInt(data, "lose_give_up");
            TotalDisconnect = JsonParser.GetInt(data, "lose_disconnect");
            MaxDamage = JsonParser.GetInt(data, "max_damage");
            
            // Arena class and win type name their fallback explicitly, NONE and NA, for strings
            // that do not parse.
            ClassType = JsonParser.ParseEnum<ArenaClassType>(JsonParser.GetString(data, "arena_class"), ArenaClassType.NONE);
            BattlePoint = JsonParser.GetInt(data, "battle_point");
            WinContinuesPoint = JsonParser.GetInt(data, "super_win_point");
            TimeBounusPoint = JsonParser.GetInt(data, "time_point");
            BoostBonusPoint = JsonParser.GetInt(data, "boost_point");

            BattlePointOrigin = JsonParser.GetInt(data, "battle_point_origin");
            TimeBonusPointIncreased = JsonParser.GetInt(data, "time_bonus_point_increased");
            BoostBonusPointIncreased = JsonParser.GetInt(data, "boost_bonus_point_increased");
            WinType = JsonParser.ParseEnum<Gameprotobuf.ArenaResultType>(JsonParser.GetString(data, "win_type"), ArenaResultType.NA);
            Winner = JsonParser.GetString(data, "winner");
            IsOverTime = JsonParser.GetBool(data, "over_time");
            TotalDamage = JsonParser.GetInt(data, "total_damage");
            TotalDamageEnemy = JsonParser.GetInt(data, "total_damage_enemy");
            // Each entry of "kill_monster_bonus_point" becomes a KillMonsterPoint holding that
            // entry's "point" and "user_monster_id" values, in the same order.
            KillMonsterBonusPoint = JsonParser.GetListDict(data, "kill_monster_bonus_point")
                .ConvertAll(s =>
                {
                    return new KillMonsterPoint()
                    {
                        KillMonsterPt = JsonParser.GetInt(s as Dictionary<string, object>, "point"),
                        UserMonsterId = JsonParser.GetString(s as Dictionary<string, object>, "user_monster_id")
                    };
                });
            // Best points are read with GetInt and widened into the long fields that IsNewBestWin
            // compares.
            BestPoint = JsonParser.GetInt(data, "best_point");
            LastBestPoint = JsonParser.GetInt(data, "last_best_point");
            UserMonsterDies = JsonParser.GetListString(data, "merged_died_user_monster_ids");

            NextPlayOffPoint = JsonParser.GetInt(data, "next_play_off_point");
            PlayOffWin = JsonParser.GetInt(data, "play_off_win");
            PlayOffLose = JsonParser.GetInt(data, "play_off_lose");
            PlayOffDraw = JsonParser.GetInt(data, "play_off_draw");
            TimeToUpMaster = JsonParser.GetLong(data, "time_to_up_master");

            TotalPlayOffMatch = JsonParser.GetInt(data, "total_play_off_match");
            TotalPlayOffWin = JsonParser.GetInt(data, "total_play_off_win");
            // League and just-up statuses use ParseEnumDefault, which takes no explicit fallback,
            // unlike the class and win type parsing above.
            StatusLeague = JsonParser.ParseEnumDefault<ArenaLeagueTypeEnum>(JsonParser.GetString(data, "status_league"));
            JustUpStatus = JsonParser.ParseEnumDefault<ArenaJustUpEnum>(JsonParser.GetString(data, "just_up_status"));
            PlayOffTimes = JsonParser.GetInt(data, "play_off_times");

            // These two keys are camelCase, unlike the snake_case keys around them.
            StarterThreshold = JsonParser.GetInt(data, "starterThreshold");
            StepThreshold = JsonParser.GetInt(data, "stepThreshold");

            // Bot rule values are copied unchanged into properties named after their server keys.
            active_bot_rule_type = JsonParser.GetString(data, "active_bot_rule_type");
            condition_bot_rule_1 = JsonParser.GetString(data, "condition_bot_rule_1");
            lose_accumulate = JsonParser.GetInt(data, "lose_accumulate");
            lose_continue = JsonParser.GetInt(data, "lose_continue");
            last_time_lose = JsonParser.GetLong(data, "last_time_lose");
            bot_battles_remaining = JsonParser.GetInt(data, "bot_battles_remaining");
            active_bot_time_rule_1 = JsonParser.GetLong(data, "active_bot_time_rule_1");
            active_bot_time_rule_2 = JsonParser.GetLong(data, "active_bot_time_rule_2");
        }

        /// <summary>
        /// Builds a result from the protobuf battle message field by field. TotalGiveUp,
        /// TotalDisconnect, IsOverTime, TimeBonusPointIncreased and BoostBonusPointIncreased are
        /// not assigned here and keep their defaults, so for a converted result TotalPlay equals
        /// TotalBattle.
        /// </summary>
        public static ArenaResult Convert(UserArenaBattle data)
        {
            data.KillMonsterBonusPoint.ForEach(k =>
            {
            });
            // Points and damage are cast to int, and the class, win type and league strings go
            // through the same enum parsing calls as ParseObject.
            var result = new ArenaResult()
            {
                SeasonId = data.SeasonId.ToString(),
                OldRank = data.OldRank,
                CurrentRank = data.CurrentRank,
                OldArenaPoint = (int)data.OldPoint,
                CurrentArenaPoint = (int)data.CurrentPoint,
                TotalWin = data.Win,
                TotalLose = data.Lose,
                TotalDraw = data.Draw,
                MaxDamage = (int)data.MaxDamage,
                ClassType = JsonParser.ParseEnum<ArenaClassType>(data.ArenaClass, ArenaClassType.NONE),
                BattlePoint = data.BattlePoint,
                BattlePointOrigin = data.BattlePointOrigin,
                WinContinues = data.SuperWin,
                WinContinuesPoint = data.SuperWinPoint,
                TimeBounusPoint = data.TimePoint,
                BoostBonusPoint = data.BoostPoint,
                WinType = JsonParser.ParseEnum<ArenaResultType>(data.WinType, ArenaResultType.NA),
                Winner = data.Winner,
                TotalDamage = (int)data.TotalDamage,
                TotalDamageEnemy = (int)data.TotalDamageEnemy,
                KillMonsterBonusPoint = data.KillMonsterBonusPoint,
                BestPoint = data.BestPoint,
                LastBestPoint = data.LastBestPoint,
                UserMonsterDies = data.MergedDiedUserMonsterIds,
                NextPlayOffPoint = data.NextPlayOffPoint,
                PlayOffWin = data.PlayOffWin,
                PlayOffLose = data.PlayOffLose,
                PlayOffDraw = data.PlayOffDraw,
                TimeToUpMaster = data.TimeToUpMaster,
                TotalPlayOffMatch = data.TotalPlayOffMatch,
                TotalPlayOffWin = data.TotalPlayOffWin,
                StatusLeague = JsonParser.ParseEnumDefault<ArenaLeagueTypeEnum>(data.StatusLeague),
                JustUpStatus = JsonParser.ParseEnumDefault<ArenaJustUpEnum>(data.JustUpStatus),
                PlayOffTimes = data.PlayOffTimes,
                StarterThreshold = data.StarterThreshold,
                StepThreshold = data.StepThreshold,
                active_bot_rule_type = data.ActiveBotRuleType,
                condition_bot_rule_1 = data.ConditionBotRule1,
                lose_accumulate = data.LoseAccumulate,
                lose_continue = data.LoseContinue,
                last_time_lose = data.LastTimeLose,
                bot_battles_remaining = data.BotBattlesRemaining,
                active_bot_time_rule_1 = data.ActiveBotTimeRule1,
                active_bot_time_rule_2 = data.ActiveBotTimeRule2
            };
            return result;
        }
    }

}
