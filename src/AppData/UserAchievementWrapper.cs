/*
 * Keeps a player's achievement and statistics counters in memory and mirrors each one to a
 * key–value store of UserAchievement rows, where a row's Id is a snake_case key and its Value is
 * the text form of the number, name or JSON list. The shared object is built on the first
 * Instance() call, and its constructor loads every field through GetField and typed readers that
 * turn missing or unparsable text into 0, an empty string or an empty list. Each public setter
 * updates its backing field first and then calls a Save overload, which turns the value into text
 * and hands an insert-or-update to ThreadUtil.Run. That write is skipped while the UserMission for
 * GameDefine.MISSION_4 exists with IsNotCompleteStatus. A few getters are computed rather than
 * stored: the arena totals are sums of stored counters, and the monster-limit and
 * most-used-monster getters query UserMonsterCollectionService on each read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiniJSON;
using static CommonObj;

namespace AppData
{
	/// <summary>
	/// The constructor is public, so an object made with new sits beside the one from Instance().
	/// It loads its own copy of the fields and writes to the same rows.
	/// </summary>
	public class UserAchievementWrapper
	{
		#region Constructor
		public UserAchievementWrapper ()
		{
            // Field initializers have already run by this point, and every assignment below
            // replaces them with what the store holds. For a key with no row, GetStringField gives
            // an empty string and GetIntField gives 0, so _consecutiveLoginDays ends at 0 rather
            // than its initializer of 1 when consecutive_login_days is absent. Each line is a
            // separate FindById call on the store.
            _rankName = GetStringField("rank_name");
            _consecutiveLoginDays = GetIntField("consecutive_login_days");
            _totalLoginDays = GetIntField("total_login_days");
            _totalFriendPoint = GetIntField("total_friend_point");
            _totalGoldAcquired = GetLongField("total_gold_acquired");
            _totalEXPEarned = GetLongField("total_exp_earned");
            _totalPlay = GetIntField("total_play");
            _totalExcellentPlay = GetIntField("total_excellent_play");
            _totalUltimatePlay = GetIntField("total_ultimate_play");
            _totalClear = GetIntField("total_clear");
            _totalExcellentClear = GetIntField("total_excellent_clear");
            _totalUltimateClear = GetIntField("total_ultimate_clear");
            _totalClearPerfect = GetIntField("total_clear_perfect");
            _totalExcellentPerfectClear = GetIntField("total_excellent_perfect_clear");
            _totalRevolutionPerfectClear = GetIntField("total_revolution_perfect_clear");
            _numberDriverModeMaxSet = GetIntField("number_driver_mode_max_set");
            _maxDamage = GetLongField("max_damage");
            _areaName = GetStringField("area_name");
            _stageName = GetStringField("stage_name");
            _userMonsterMaxDamage = GetStringField("user_monster_max_damage");
            _callHelp = GetIntField("call_help");
            _helpTimes = GetIntField("help_times");
            _totalPlayMuti = GetIntField("total_play_multi");
            _totalPlayHost = GetIntField("total_play_host");
            _totalPlayGuest = GetIntField("total_play_guest");
            _totalEvolution = GetIntField("total_evolution");
            _totalFusion = GetIntField("total_fusion");
            _totalMonsterLimitOver = GetIntField("total_monster_limit_over");
            _totalRetal = GetIntField("total_retal");
            _totalBeRetal = GetIntField("total_be_retal");
            _totalpvp = GetIntField("total_pvp");
            _totalpvpwin = GetIntField("total_pvp_win");
            _totalEvraRioPlayTimes = GetIntField("total_wai_wai_play_times");
            _totalGachiProMode = GetIntField("total_gachi_pro_mode");
            _totalWinEvraRioMode = GetIntField("total_win_wai_wai_mode");
            _totalWinGachiProMode = GetIntField("total_win_gachi_pro_mode");
            _totalEvraRioPointEarned = GetIntField("total_wai_wai_point_earned");
            _highestRankName = GetStringField("highest_rank_name");
            _totalRoullete = GetIntField("total_roullete");
            // Loaded from stored JSON here, but the first read of MostMonsterUsing replaces this
            // list with a live ranking built from the monster collection.
            _mostMonsterUsing = GetListObjNumField("most_monster_using");
            _totalSourceGold = GetIntField("total_source_gold");
            _totalSinkGold = GetIntField("total_sink_gold");
            _totalSourceDiamondFree = GetIntField("total_source_diamond_free");
            _totalSinkDiamondFree = GetIntField("total_sink_diamond_free");
            _transactionDiamondBought = GetIntField("transaction_diamond_bought");
            _totalSinkDiamondBought = GetIntField("total_sink_diamond_bought");
            _totalCumulativeReal = GetIntField("total_cumulative_real");
            // The four material and berry lists are not null after construction, because
            // GetListItemNumField returns a new empty list whenever the text is missing, not a
            // JSON array, empty, or fails to parse.
            _listSourceMaterial = GetListItemNumField("list_source_material");
            _listSinkMaterial = GetListItemNumField("list_sink_material");
            _listSourceBerry = GetListItemNumField("list_source_berry");
            _listSinkBerry = GetListItemNumField("list_sink_berry");
            _arenaHighestRanking = GetIntField("arena_highest_ranking");
            _arenaHighestRankingSeasonId = GetStringField("arena_highest_ranking_season_id");
            // The stored text is the enum name written by the ArenaHighestClass setter. It is
            // passed to ToEnum with ArenaClassType.NONE as the fallback argument, and an absent
            // row supplies an empty string.
            _arenaHighestClass = GetStringField("arena_highest_class").ToEnum(ArenaClassType.NONE);
            _arenaHighestClassSeasonId = GetStringField("arena_highest_class_season_id");
            _arenaHighestDamage = GetIntField("arena_highest_damage");
            _arenaHighestDamageSeasonId = GetStringField("arena_highest_damage_season_id");
            _arenaTotalWin = GetIntField("arena_total_win");
            _arenaTotalLose = GetIntField("arena_total_lose");
            _arenaTotalDraw = GetIntField("arena_total_draw");
            _arenaTotalPoint = GetIntField("arena_total_point");
            _arenaTotalDisconnect = GetIntField("arena_total_disconnect");
            _arenaTotalGiveUp = GetIntField("arena_total_give_up");
            _trainingArenaTotalWin = GetIntField("training_arena_total_win");
            _trainingArenaTotalPlay = GetIntField("training_arena_total_play");
            _guildName = GetStringField("guild_name");
            _guildRanking = GetIntField("guild_ranking");
            _guildScore = GetIntField("guild_score");
            _rankingInGuild = GetIntField("ranking_in_guild");
            _personalRanking = GetIntField("personal_ranking");
            _personalScore = GetIntField("personal_score");
            _totalHeroesChallengeBattle = GetIntField("total_heroes_challenge_battle");
            _rankingFire = GetIntField("ranking_fire");
            _scoreFire = GetIntField("score_fire");
            _rankingWater = GetIntField("ranking_water");
            _scoreWater = GetIntField("score_water");
            _rankingTree = GetIntField("ranking_tree");
            _scoreTree = GetIntField("score_tree");
            _rankingLight = GetIntField("ranking_light");
            _scoreLight = GetIntField("score_light");
            _rankingDark = GetIntField("ranking_dark");
            _scoreDark = GetIntField("score_dark");
		}
        #endregion

        #region private param
        private string _rankName = string.Empty;
        private int _consecutiveLoginDays = 1;
        private string _areaName = string.Empty;
        private string _stageName = string.Empty;
        private string _userMonsterMaxDamage = string.Empty;
        private string _highestRankName = string.Empty;
        private string _guildName = string.Empty;
        /// <summary>
        /// Fetches the UserAchievement CRUD from CRUDFactory on every access instead of keeping it.
        /// GetField and each upsert inside Save both go through this property.
        /// </summary>
        private CRUD<UserAchievement> curd
        {
            get
            {
                return CRUDFactory.GetCRUDByModel<UserAchievement>();
            }
        }

        /// <summary>
        /// Stays null until the first Instance() call, then holds the shared object for the rest of
        /// the process.
        /// </summary>
        private static UserAchievementWrapper _instance = null;

        /// <summary>
        /// Arena counters and season ids. The id strings have no initializer, but the constructor
        /// assigns them, so an absent row leaves an empty string rather than null.
        /// </summary>
        private int _arenaHighestRanking;
        private string _arenaHighestRankingSeasonId;
        private ArenaClassType _arenaHighestClass;
        private string _arenaHighestClassSeasonId;
        private int _arenaHighestDamage;
        private string _arenaHighestDamageSeasonId;
        private int _arenaTotalWin;
        private int _arenaTotalLose;
        private int _arenaTotalDraw;
        private int _arenaTotalGiveUp;
        private int _arenaTotalDisconnect;
        private int _trainingArenaTotalWin;
        private int _trainingArenaTotalPlay;
        private int _arenaTotalPoint;
        private int _totalLoginDays;
        private int _totalFriendPoint;
        private long _totalGoldAcquired;
        private long _totalEXPEarned;
        private int _totalPlay;
        private int _totalExcellentPlay;
        private int _totalUltimatePlay;
        private int _totalClear;
        private int _totalExcellentClear;
        private int _totalUltimateClear;
        private int _totalClearPerfect;
        private int _totalExcellentPerfectClear;
        private int _totalRevolutionPerfectClear;
        private int _numberDriverModeMaxSet;
        private long _maxDamage;
        private int _callHelp;
        private int _helpTimes;
        private int _totalPlayMuti;
        private int _totalPlayHost;
        private int _totalPlayGuest;
        private int _totalEvolution;
        private int _totalFusion;
        private int _totalMonsterLimitOver;
        /// <summary>
        /// SaveListMostMonsterUsing writes from this field as it stands. It holds whatever the
        /// constructor, the MostMonsterUsing getter or its setter last put there.
        /// </summary>
        private List<ObjNum> _mostMonsterUsing;
        private int _totalRetal;
        private int _totalBeRetal;
        private int _totalEvraRioPlayTimes;
        private int _totalGachiProMode;
        private int _totalWinEvraRioMode;
        private int _totalWinGachiProMode;
        private int _totalEvraRioPointEarned;
        private int _totalRoullete;
        private int _totalpvp;
        private int _totalpvpwin;
        private int _guildRanking;
        private int _guildScore;
        private int _rankingInGuild;
        private int _personalRanking;
        private int _personalScore;
        private int _totalHeroesChallengeBattle;
        private int _rankingFire;
        private int _scoreFire;
        private int _rankingWater;
        private int _scoreWater;
        private int _rankingTree;
        private int _scoreTree;
        private int _rankingLight;
        private int _scoreLight;
        private int _rankingDark;
        private int _scoreDark;
        private int _totalSinkDiamondFree;
        private int _totalSourceDiamondFree;
        private int _totalSinkGold;
        private int _totalSourceGold;
        private List<ItemNum> _listSinkMaterial;
        private List<ItemNum> _listSourceMaterial;
        private List<ItemNum> _listSinkBerry;
        private List<ItemNum> _listSourceBerry;
        private int _transactionDiamondBought;
        private int _totalCumulativeReal;
        private int _totalSinkDiamondBought;
        #endregion

        #region private method
        /// <summary>
        /// Creates the shared object on first use, which is when every key is read from the store.
        /// Later calls return that same object, so its fields are not reloaded from the store after
        /// the first load.
        /// </summary>
        public static UserAchievementWrapper Instance()
        {
            if (_instance == null) {
                _instance = new UserAchievementWrapper();
            }

            return _instance;
        }

        private string GetField(string fieldName)
        {
            // Every typed reader goes through this lookup, with the key used as the row Id. A
            // missing row comes back as an empty string, the same as a row whose Value is empty,
            // so callers cannot tell the two apart.
            UserAchievement userachivement = curd.FindById(fieldName);

            if (userachivement != null) {
                return userachivement.Value;
            }

            return string.Empty;
        }

        /// <summary>
        /// Strings need no conversion, so the raw Value, or an empty string for a missing row, is
        /// used as is.
        /// </summary>
        private string GetStringField(string fieldName)
        {
            return this.GetField(fieldName);
        }

        private int GetIntField(string fieldName)
        {
            try {
                var fieldText = this.GetField(fieldName);
                // Empty text returns 0 at once without parsing. Text that int.Parse rejects throws
                // and is logged, and the method also returns 0. Examples are "12.5", or
                // "3000000000", which is above int.MaxValue (2147483647).
                if (!string.IsNullOrEmpty(fieldText)) {
                    return int.Parse(fieldText);
                }
            } catch (Exception e) {
                // Only the exception message is logged, not the key, so the log line by itself
                // does not show which field failed.
                Logger.Log(e.Message);
            }

            return 0;
        }

        /// <summary>
        /// Same rules as GetIntField but over the long range, so "3000000000" parses to 3000000000
        /// here. The gold, EXP and max damage totals use this reader.
        /// </summary>
        private long GetLongField(string fieldName)
        {
            try {
                var fieldText = this.GetField(fieldName);
                if (!string.IsNullOrEmpty(fieldText)) {
                    return long.Parse(fieldText);
                }

            } catch (Exception e) {
                Logger.Log(e.Message);
            }

            return 0;
        }

        private List<ObjNum> GetListObjNumField(string fieldName)
        {
            try {
                var fieldText = this.GetField(fieldName);
                if (!string.IsNullOrEmpty(fieldText)) {
                    // Json.Deserialize yields a List<object> only for a JSON array. For "{}" the
                    // as-cast gives null, and for "[]" the list is empty. Both fall through to a
                    // new empty list, as does any exception raised while parsing.
                    var data = Json.Deserialize(fieldText) as List<object>;
                    if (data != null && data.Count > 0) {
                        // Element conversion is left to ObjNum.ParseList. Anything it throws is
                        // caught below, and the method then returns an empty list.
                        return ObjNum.ParseList(data);
                    }
                }

            } catch (Exception e) {
                Logger.Log(e.Message);
            }

            // A new list on every fallback, so two fields loaded empty never share one List
            // object.
            return new List<ObjNum>();
        }

        private List<ItemNum> GetListItemNumField(string fieldName)
        {
            try {
                var fieldText = this.GetField(fieldName);
                if (!string.IsNullOrEmpty(fieldText)) {
                    // Same JSON handling as GetListObjNumField, but the array elements become
                    // ItemNum entries through ItemNum.ParseList.
                    var data = Json.Deserialize(fieldText) as List<object>;
                    if (data != null && data.Count > 0) {
                        return ItemNum.ParseList(data);
                    }
                }
            } catch (Exception e) {
                Logger.Log(e.Message);
            }

            return new List<ItemNum>();
        }

        /// <summary>
        /// Every setter ends up here. The value has already been turned into text on the caller's
        /// side, and the mission check, lookup and write run inside the closure given to
        /// ThreadUtil.Run. The closure captures fieldName and value, so later changes to the
        /// backing field do not alter what this call writes, and Save reports nothing back to its
        /// caller.
        /// </summary>
        private void Save(string fieldName, string value)
        {
            ThreadUtil.Run(() => {
                // The mission row is read again on every save, so writes resume as soon as that
                // mission's status changes.
                UserMission mission =
                    CRUDFactory.GetCRUDByModel<UserMission>().FindById(GameDefine.MISSION_4);

                // While the GameDefine.MISSION_4 row exists with IsNotCompleteStatus, nothing is
                // written. The setter has already changed the in-memory field, though, so getters
                // show the new value while the store keeps the old one until a later save of the
                // same key. With no such mission row, the write goes ahead.
                if (mission != null && mission.IsNotCompleteStatus) {
                    return;
                }

                // Upsert keyed on fieldName: insert a new row when FindById finds nothing,
                // otherwise update the found row with the new Value.
                var userAchievement = curd.FindById(fieldName);
                if (userAchievement == null) {
                    userAchievement = new UserAchievement();
                    userAchievement.Id = fieldName;
                    userAchievement.Value = value;

                    this.curd.Insert(userAchievement);
                } else {
                    userAchievement.Id = fieldName;
                    userAchievement.Value = value;

                    this.curd.Update(userAchievement);
                }
            });
        }

        /// <summary>
        /// There is no int overload, so int arguments widen to long and land here. Both int and
        /// long values are stored with ToString, so 42 becomes "42", which GetIntField or
        /// GetLongField parse back.
        /// </summary>
        private void Save(string fieldName, long value)
        {
            this.Save(fieldName, value.ToString());
        }

        private void Save(string fieldName, List<ObjNum> value)
        {
            // The list is turned into JSON before Save queues the write. Later edits to the same
            // List object therefore do not change the text written by this call.
            List<object> data = ObjNum.ToList(value);
            var text = Json.Serialize(data);
            this.Save(fieldName, text);
        }

        private void Save(string fieldName, List<ItemNum> value)
        {
            // Mirror of the ObjNum overload for ItemNum lists, used by the material and berry
            // properties.
            List<object> data = ItemNum.ToList(value);
            var text = Json.Serialize(data);
            this.Save(fieldName, text);
        }
        #endregion

        #region Arena
        /// <summary>
        /// The arena setters store whatever they are given, without comparing it to the current
        /// value. Keeping the highest ranking, class or damage at a maximum is left to the caller.
        /// </summary>
        public int ArenaHighestRanking
        {
            get	{ return this._arenaHighestRanking; }
            set {
                _arenaHighestRanking = value;
                this.Save("arena_highest_ranking", value);
            }
        }

        public string ArenaHighestRankingSeasonId
        {
            get { return this._arenaHighestRankingSeasonId; }
            set {
                _arenaHighestRankingSeasonId = value;
                this.Save("arena_highest_ranking_season_id", value);
            }
        }

        public ArenaClassType ArenaHighestClass
        {
            get { return this._arenaHighestClass; }
            set {
                _arenaHighestClass = value;
                // Written as the enum's name through ToString, which is the text the constructor
                // passes to ToEnum when it loads.
                this.Save("arena_highest_class", value.ToString());
            }
        }

        public string ArenaHighestClassSeasonId
        {
            get { return this._arenaHighestClassSeasonId; }
            set {
                _arenaHighestClassSeasonId = value;
                this.Save("arena_highest_class_season_id", value);
            }
        }

        public int ArenaHighestDamage
        {
            get { return this._arenaHighestDamage; }
			set {
                _arenaHighestDamage = value;
                this.Save("arena_highest_damage", value);
            }
        }

        public string ArenaHighestDamageSeasonId
        {
            get { return this._arenaHighestDamageSeasonId; }
            set {
                _arenaHighestDamageSeasonId = value;
                this.Save("arena_highest_damage_season_id", value);
            }
        }

        public int ArenaTotalPlay
        {
            // Derived, not stored: the sum of all five outcome counters. For example, 3 wins, 1
            // loss, 0 draws, 2 give-ups and 1 disconnect give 7. Setting any of those counters
            // changes this result at once.
            get { return this.ArenaTotalWin + this.ArenaTotalLose + this.ArenaTotalDraw + this.ArenaTotalGiveUp + this.ArenaTotalDisconnect;}
        }

        public int ArenaTotalBattle
        {
            // Counts only win, loss and draw, leaving out give-ups and disconnects. With the
            // numbers above it is 3 + 1 + 0 = 4.
            get { return this.ArenaTotalWin + this.ArenaTotalLose + this.ArenaTotalDraw;}
        }

        public int ArenaTotalWin
        {
            get { return this._arenaTotalWin; }
            set {
                _arenaTotalWin = value;
                this.Save("arena_total_win", value);
            }
        }

        public int ArenaTotalLose
        {
            get { return this._arenaTotalLose; }
            set {
                _arenaTotalLose = value;
                this.Save("arena_total_lose", value);
            }
        }

        public int ArenaTotalDraw
        {
            get { return this._arenaTotalDraw; }
            set {
                _arenaTotalDraw = value;
                this.Save("arena_total_draw", value);
            }
        }

        public int ArenaTotalGiveUp
        {
            get { return this._arenaTotalGiveUp; }
            set {
                _arenaTotalGiveUp = value;
                this.Save("arena_total_give_up", value);
            }
        }

        public int ArenaTotalDisconnect
        {
            get { return this._arenaTotalDisconnect; }
            set {
                _arenaTotalDisconnect = value;
                this.Save("arena_total_disconnect", value);
            }
        }

        public int TrainingArenaTotalWin
        {
            // Training arena counters are separate from the ranked ones and take no part in
            // ArenaTotalPlay, ArenaTotalBattle or ArenaWinRate.
            get { return this._trainingArenaTotalWin; }
            set {
                _trainingArenaTotalWin = value;
                this.Save("training_arena_total_win", value);
            }
        }

        public int TrainingArenaTotalPlay
        {
            get { return this._trainingArenaTotalPlay; }
            set {
                _trainingArenaTotalPlay = value;
                this.Save("training_arena_total_play", value);
            }
        }

        private int ArenaWinRate
        {
            get {
                int totalBattle = this.ArenaTotalBattle;
                if (totalBattle == 0) {
                    return 0;
                }
                // An integer percent truncated toward zero. For example, 3 wins of 4 battles give
                // 300 / 4 = 75, and 2 of 3 give 200 / 3 = 66. The zero check above returns 0
                // before dividing, and give-ups and disconnects are not in the denominator.
                return (100 * this.ArenaTotalWin) / totalBattle;
            }
        }

        public int ArenaTotalPoint
        {
            get { return this._arenaTotalPoint;}
            set {
                _arenaTotalPoint = value;
                this.Save("arena_total_point", value);
            }
        }
        #endregion

        #region Access
        /// <summary>
        /// Each property in this region assigns its field and then saves under a key. That key must
        /// match the one the constructor reads, or a saved value is not loaded back the next time
        /// the object is built.
        /// </summary>
        public string RankName
        {
            get { return this._rankName; }
            set
            {
                this._rankName = value;
                this.Save("rank_name", value);
            }
        }

        public int ConsecutiveLoginDays
        {
            // Left at 0 by the constructor when no consecutive_login_days row exists.
            get { return this._consecutiveLoginDays; }
            set
            {
                this._consecutiveLoginDays = value;
                this.Save("consecutive_login_days", value);
            }
        }

        public int TotalLoginDays
        {
            get { return this._totalLoginDays; }
            set
            {
                this._totalLoginDays = value;
                this.Save("total_login_days", value);
            }
        }

        public int TotalFriendPoint
        {
            get { return this._totalFriendPoint; }
            set
            {
                this._totalFriendPoint = value;
                this.Save("total_friend_point", value);
            }
        }

        public long TotalGoldAcquired
        {
            // Long-typed, like TotalEXPEarned and MaxDamage. The read (GetLongField) and the write
            // (the long Save overload) both cover values above int.MaxValue.
            get { return this._totalGoldAcquired; }
            set
            {
                this._totalGoldAcquired = value;
                this.Save("total_gold_acquired", value);
            }
        }

        public long TotalEXPEarned
        {
            get { return this._totalEXPEarned; }
            set
            {
                this._totalEXPEarned = value;
                this.Save("total_exp_earned", value);
            }
        }

        public int TotalPlay
        {
            // The play, clear and perfect-clear counters below are independent of each other. None
            // is derived from another here, so each one a caller wants raised has to be set
            // separately.
            get { return this._totalPlay; }
            set
            {
                this._totalPlay = value;
                this.Save("total_play", value);
            }
        }

        public int TotalExcellentPlay
        {
            get { return this._totalExcellentPlay; }
            set
            {
                this._totalExcellentPlay = value;
                this.Save("total_excellent_play", value);
            }
        }

        public int TotalUltimatePlay
        {
            get { return this._totalUltimatePlay; }
            set
            {
                this._totalUltimatePlay = value;
                this.Save("total_ultimate_play", value);
            }
        }

        public int TotalClear
        {
            get { return this._totalClear; }
            set
            {
                this._totalClear = value;
                this.Save("total_clear", value);
            }
        }

        public int TotalExcellentClear
        {
            get { return this._totalExcellentClear; }
            set
            {
                this._totalExcellentClear = value;
                this.Save("total_excellent_clear", value);
            }
        }

        public int TotalUltimateClear
        {
            get { return this._totalUltimateClear; }
            set
            {
                this._totalUltimateClear = value;
                this.Save("total_ultimate_clear", value);
            }
        }

        public int TotalClearPerfect
        {
            get { return this._totalClearPerfect; }
            set
            {
                this._totalClearPerfect = value;
                this.Save("total_clear_perfect", value);
            }
        }

        public int TotalExcellentPerfectClear
        {
            get { return this._totalExcellentPerfectClear; }
            set
            {
                this._totalExcellentPerfectClear = value;
                this.Save("total_excellent_perfect_clear", value);
            }
        }

        public int TotalRevolutionPerfectClear
        {
            get { return this._totalRevolutionPerfectClear; }
            set
            {
                this._totalRevolutionPerfectClear = value;
                this.Save("total_revolution_perfect_clear", value);
            }
        }

        public int NumberDriverModeMaxSet
        {
            get { return this._numberDriverModeMaxSet; }
            set
            {
                this._numberDriverModeMaxSet = value;
                this.Save("number_driver_mode_max_set", value);
            }
        }

        public long MaxDamage
        {
            get { return this._maxDamage; }
            set
            {
                this._maxDamage = value;
                this.Save("max_damage", value);
            }
        }

        public string AreaName
        {
            get { return this._areaName; }
            set
            {
                this._areaName = value;
                this.Save("area_name", value);
            }
        }

        public string StageName
        {
            get { return this._stageName; }
            set
            {
                this._stageName = value;
                this.Save("stage_name", value);
            }
        }

        public string UserMonsterMaxDamage
        {
            // Kept as free text under user_monster_max_damage. Nothing in this class parses it.
            get { return this._userMonsterMaxDamage; }
            set
            {
                this._userMonsterMaxDamage = value;
                this.Save("user_monster_max_damage", value);
            }
        }

        public int CallHelp
        {
            get { return this._callHelp; }
            set
            {
                this._callHelp = value;
                this.Save("call_help", value);
            }
        }

        public int HelpTimes
        {
            get { return this._helpTimes; }
            set
            {
                this._helpTimes = value;
                this.Save("help_times", value);
            }
        }

        public int TotalPlayMuti
        {
            get { return this._totalPlayMuti; }
            set
            {
                this._totalPlayMuti = value;
                this.Save("total_play_multi", value);
            }
        }

        public int TotalPlayHost
        {
            get { return this._totalPlayHost; }
            set
            {
                this._totalPlayHost = value;
                this.Save("total_play_host", value);
            }
        }

        public int TotalPlayGuest
        {
            get { return this._totalPlayGuest; }
            set
            {
                this._totalPlayGuest = value;
                this.Save("total_play_guest", value);
            }
        }

        public int TotalEvolution
        {
            get { return this._totalEvolution; }
            set
            {
                this._totalEvolution = value;
                this.Save("total_evolution", value);
            }
        }

        public int TotalFusion
        {
            get { return this._totalFusion; }
            set
            {
                this._totalFusion = value;
                this.Save("total_fusion", value);
            }
        }

        public virtual int TotalMonsterLimitOver
        {
            get
            {
                // The getter does not read _totalMonsterLimitOver. On every read it counts the
                // monsters in UserMonsterCollectionService whose OverLimitMaxTimes is above 0. The
                // setter still saves whatever value it is given, so the stored number and the
                // returned one can differ.
                return SF.Get<UserMonsterCollectionService>().GetListAll().Where(c => c.OverLimitMaxTimes > 0).Count();
            }
            set
            {
                this._totalMonsterLimitOver = value;
                this.Save("total_monster_limit_over", value);
            }
        }



        public List<ObjNum> MostMonsterUsing
        {
            get
            {
                // Each read rebuilds the ranking: monsters with UsedTimes above 0, sorted by
                // UsedTimes descending, with the first 10 kept, each as ObjNum(Id, UsedTimes).
                // Ties keep the collection's order because OrderByDescending is stable. Twelve
                // used monsters yield 10 entries, and none yields an empty list. The result
                // overwrites the field but is not saved.
                _mostMonsterUsing = SF.Get<UserMonsterCollectionService>().GetListAll().Where(s => s.UsedTimes > 0).OrderByDescending(s => s.UsedTimes).Take(10).Select(s => new ObjNum(s.Id, s.UsedTimes)).ToList();

                return _mostMonsterUsing;
            }

            set
            {
                // Saves the given list at once. A later read of the getter still replaces the
                // field with the live ranking.
                this._mostMonsterUsing = value;
                this.Save("most_monster_using", value);
            }
        }

        public virtual int TotalRetal
        {
            get { return this._totalRetal; }
            set
            {
                this._totalRetal = value;
                this.Save("total_retal", value);
            }
        }

        public virtual int TotalBeRetal
        {
            get { return this._totalBeRetal; }
            set
            {
                this._totalBeRetal = value;
                this.Save("total_be_retal", value);
            }
        }

        public int TotalEvraRioPlayTimes
        {
            get { return this._totalEvraRioPlayTimes; }
            set
            {
                this._totalEvraRioPlayTimes = value;
                this.Save("total_wai_wai_play_times", value);
                // TotalPVP is rebuilt from both mode counts on every change. With
                // TotalGachiProMode at 3, setting this to 5 makes TotalPVP 8 and saves it too, so
                // one assignment queues two Save calls.
                this.TotalPVP = value + this.TotalGachiProMode;
            }
        }

        /// <summary>
        /// Mirror of TotalEvraRioPlayTimes: changing this count also rewrites TotalPVP.
        /// </summary>
        public int TotalGachiProMode
        {
            get { return this._totalGachiProMode; }
            set
            {
                this._totalGachiProMode = value;
                this.Save("total_gachi_pro_mode", value);
                // With TotalEvraRioPlayTimes at 6, setting this to 4 saves 4 under
                // total_gachi_pro_mode and then 10 under total_pvp.
                this.TotalPVP = value + this.TotalEvraRioPlayTimes;
            }
        }

        public int TotalWinEvraRioMode
        {
            get { return this._totalWinEvraRioMode; }
            set
            {
                this._totalWinEvraRioMode = value;
                this.Save("total_win_wai_wai_mode", value);
                // Same derivation for wins: 2 here plus 1 in TotalWinGachiProMode sets and saves
                // TotalPVPWin as 3.
                this.TotalPVPWin = value + this.TotalWinGachiProMode;
            }
        }

        /// <summary>
        /// Mirror of TotalWinEvraRioMode: changing this count also rewrites TotalPVPWin.
        /// </summary>
        public int TotalWinGachiProMode
        {
            get { return this._totalWinGachiProMode; }
            set
            {
                this._totalWinGachiProMode = value;
                this.Save("total_win_gachi_pro_mode", value);
                this.TotalPVPWin = value + this.TotalWinEvraRioMode;
            }
        }

        public int TotalEvraRioPointEarned
        {
            get { return this._totalEvraRioPointEarned; }
            set
            {
                this._totalEvraRioPointEarned = value;
                this.Save("total_wai_wai_point_earned", value);
            }
        }

        public string HighestRankName
        {
            // Kept apart from RankName. Neither setter reads or updates the other.
            get { return this._highestRankName; }
            set
            {
                this._highestRankName = value;
                this.Save("highest_rank_name", value);
            }
        }

        public int TotalRoullete
        {
            get { return this._totalRoullete; }
            set
            {
                this._totalRoullete = value;
                this.Save("total_roullete", value);
            }
        }

        public void SaveListMostMonsterUsing()
        {
            // Writes _mostMonsterUsing as it stands, without recomputing it. Reading
            // MostMonsterUsing first makes the saved list the current top 10. Otherwise the saved
            // list is the one loaded at construction or last assigned.
            this.Save("most_monster_using", this._mostMonsterUsing);
        }

        //--Begin PVP

        public int TotalPVP
        {
            // Can be set directly, but the next change to TotalEvraRioPlayTimes or
            // TotalGachiProMode overwrites it with their sum.
            get { return this._totalpvp; }
            set {
                this._totalpvp = value;
                this.Save("total_pvp", value);
            }
        }

        public int TotalPVPWin
        {
            // Can be set directly, but the next change to either mode's win count overwrites it
            // with their sum.
            get { return this._totalpvpwin; }
            set {
                this._totalpvpwin = value;
                this.Save("total_pvp_win", value);
            }
        }

        //-- End PVP.

        //-- Begin Guild.

        public string GuildName
        {
            get
            {
                return this._guildName;
            }
            set
            {
                this._guildName = value;
                this.Save("guild_name", value);
            }
        }

        public int GuildRanking
        {
            // The guild setters pass the field just assigned, which equals value. As ints, they
            // all go through the long Save overload.
            get
            {
                return this._guildRanking;
            }
            set
            {
                this._guildRanking = value;
                this.Save("guild_ranking", this._guildRanking);
            }
        }

        public int GuildScore
        {
            get
            {
                return this._guildScore;
            }
            set
            {
                this._guildScore = value;
                this.Save("guild_score", this._guildScore);
            }
        }

        public int RankingInGuild
        {
            get
            {
                return this._rankingInGuild;
            }
            set
            {
                this._rankingInGuild = value;
                this.Save("ranking_in_guild", this._rankingInGuild);
            }
        }

        public int PersonalRanking
        {
            get
            {
                return this._personalRanking;
            }
            set
            {
                this._personalRanking = value;
                this.Save("personal_ranking", this._personalRanking);
            }
        }

        public int PersonalScore
        {
            get
            {
                return this._personalScore;
            }
            set
            {
                this._personalScore = value;
                this.Save("personal_score", this._personalScore);
            }
        }

        //-- End Guild.

        //-- Begin Hero Challenge

        public int TotalHeroesChallengeBattle
        {
            get
            {
                return this._totalHeroesChallengeBattle;
            }
            set
            {
                this._totalHeroesChallengeBattle = value;
                this.Save("total_heroes_challenge_battle", (this._totalHeroesChallengeBattle));
            }
        }

        public int RankingFire
        {
            // Hero challenge results are kept as a ranking and score pair per element: fire,
            // water, tree, light and dark. Each one has its own key and its own Save call.
            get
            {
                return this._rankingFire;
            }
            set
            {
                this._rankingFire = value;
                this.Save("ranking_fire", (this._rankingFire));
            }
        }

        public int ScoreFire
        {
            get
            {
                return this._scoreFire;
            }
            set
            {
                this._scoreFire = value;
                this.Save("score_fire", (this._scoreFire));
            }
        }

        public int RankingWater
        {
            get
            {
                return this._rankingWater;
            }
            set
            {
                this._rankingWater = value;
                this.Save("ranking_water", (this._rankingWater));
            }
        }

        public int ScoreWater
        {
            get
            {
                return this._scoreWater;
            }
            set
            {
                this._scoreWater = value;
                this.Save("score_water", (this._scoreWater));
            }
        }

        public int RankingTree
        {
            get
            {
                return this._rankingTree;
            }
            set
            {
                this._rankingTree = value;
                this.Save("ranking_tree", (this._rankingTree));
            }
        }

        public int ScoreTree
        {
            get
            {
                return this._scoreTree;
            }
            set
            {
                this._scoreTree = value;
                this.Save("score_tree", (this._scoreTree));
            }
        }

        public int RankingLight
        {
            get
            {
                return this._rankingLight;
            }
            set
            {
                this._rankingLight = value;
                this.Save("ranking_light", (this._rankingLight));
            }
        }

        public int ScoreLight
        {
            get
            {
                return this._scoreLight;
            }
            set
            {
                this._scoreLight = value;
                this.Save("score_light", (this._scoreLight));
            }
        }

        public int RankingDark
        {
            get
            {
                return this._rankingDark;
            }
            set
            {
                this._rankingDark = value;
                this.Save("ranking_dark", (this._rankingDark));
            }
        }

        public int ScoreDark
        {
            get
            {
                return this._scoreDark;
            }
            set
            {
                this._scoreDark = value;
                this.Save("score_dark", (this._scoreDark));
            }
        }

        //-- End Hero Challenge

        public int TotalSinkDiamondFree
        {
            // The sink and source counters for free diamonds and gold are plain ints set by the
            // caller. Nothing here adds them up or checks one against the other.
            get { return this._totalSinkDiamondFree; }
            set
            {
                this._totalSinkDiamondFree = value;
                this.Save("total_sink_diamond_free", value);
            }
        }

        public int TotalSourceDiamondFree
        {
            get { return this._totalSourceDiamondFree; }
            set
            {
                this._totalSourceDiamondFree = value;
                this.Save("total_source_diamond_free", value);
            }
        }

        public int TotalSinkGold
        {
            get { return this._totalSinkGold; }
            set
            {
                this._totalSinkGold = value;
                this.Save("total_sink_gold", value);
            }
        }

        public int TotalSourceGold
        {
            get { return this._totalSourceGold; }
            set
            {
                this._totalSourceGold = value;
                this.Save("total_source_gold", value);
            }
        }

        public List<ItemNum> ListSinkMaterial
        {
            // The getters return the stored List itself, so changing its contents in place does
            // not call Save. Assigning the property, even with the same list, runs the setter and
            // persists the current contents.
            get { return this._listSinkMaterial; }
            set
            {
                this._listSinkMaterial = value;
                this.Save("list_sink_material", value);
            }
        }

        public List<ItemNum> ListSourceMaterial
        {
            get { return this._listSourceMaterial; }
            set
            {
                this._listSourceMaterial = value;
                this.Save("list_source_material", value);
            }
        }

        public List<ItemNum> ListSinkBerry
        {
            get { return this._listSinkBerry; }
            set
            {
                this._listSinkBerry = value;
                this.Save("list_sink_berry", value);
            }
        }

        public List<ItemNum> ListSourceBerry
        {
            get { return this._listSourceBerry; }
            set
            {
                this._listSourceBerry = value;
                this.Save("list_source_berry", value);
            }
        }

        public int TransactionDiamondBought
        {
            // Stored like the counters above, under transaction_diamond_bought. This class keeps
            // no link between it, TotalCumulativeReal and TotalSinkDiamondBought.
            get { return this._transactionDiamondBought; }
            set
            {
                this._transactionDiamondBought = value;
                this.Save("transaction_diamond_bought", value);
            }
        }

        public int TotalCumulativeReal
        {
            get { return this._totalCumulativeReal; }
            set
            {
                this._totalCumulativeReal = value;
                this.Save("total_cumulative_real", value);
            }
        }

        public int TotalSinkDiamondBought
        {
            get { return this._totalSinkDiamondBought; }
            set
            {
                this._totalSinkDiamondBought = value;
                this.Save("total_sink_diamond_bought", value);
            }
        }
        #endregion

        public void ResetRef()
        {

        }

    }
}
