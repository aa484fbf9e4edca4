/*
 * Holds arena settings read from the master configuration: reward item counts and types, time
 * limits, point changes per match outcome, boost multipliers, image and sound ids, ranking refresh
 * intervals and bot matching switches. The inherited Config dictionary must be filled before
 * Deserialize is called, and Deserialize passes it to ParseObject. Because every property has a
 * private setter, ParseObject is the only code that assigns them. Each key is read on its own
 * through JsonParser with a fallback argument, so the order of the assignments does not matter. If
 * Config is null nothing is assigned, which leaves ints and longs at 0, bools false, and strings
 * and lists null.
 */
using System.Collections.Generic;
using MiniJSON;
using static CommonObj;

namespace AppData
{
    /// <summary>
    /// Implements ConfigSerialzer through Deserialize and ResetRef; ArenaOfflineConfig derives from
    /// this class and inherits both methods.
    /// </summary>
    public class ArenaConfig : MasterConfig, ConfigSerialzer
    {
        /// <summary>
        /// アリーナ：必ず配置するモンスター数
        /// </summary>
        public int ArenaItemNum { get; private set; }

        /// <summary>
        /// アリーナ：優先的にドロップするアイテム数「下限」
        /// </summary>
        public int ArenaFirstItemNumFrom { get; private set; }

        /// <summary>
        /// アリーナ：優先的にドロップするアイテム数「上限」
        /// </summary>
        public int ArenaFirstItemNumTo { get; private set; }

        /// <summary>
        /// アリーナ：優先的にドロップ対象とするアイテムタイプ
        /// </summary>
        public List<ItemTypeEnum> ArenaItemTypeList { get; private set; }

        /// <summary>
        /// アリーナ：報酬対象となるアイテムタイプと個数
        /// </summary>
        public List<ItemTypeRate> ArenaItemRateList { get; private set; }

        /// <summary>
        /// アリーナ：報酬対象となるアイテムの取得条件
        /// </summary>
        public List<MasterAppSetting.RouletteItemCondition> ArenaItemConditionList { get; private set; }

        /// <summary>
        /// アリーナの制限時間（秒）
        /// </summary>
        public List<MasterAppSetting.PvpTime> TimeList { get; private set; }

        /// <summary>
        /// アリーナ：勝利時にもらえるポイント
        /// </summary>
        public int WinPoint { get; private set; }

        /// <summary>
        /// アリーナ：敗北時に減るポイント
        /// </summary>
        public int LosePoint { get; private set; }

        /// <summary>
        /// アリーナ：ギブアップ時に減るポイント
        /// </summary>
        public int GiveupPoint { get; private set; }

        /// <summary>
        /// アリーナ：対戦中に離断して負けた時に減るポイント
        /// </summary>
        public int DisconnectPoint { get; private set; }
        
        /// <summary>
        /// アリーナ：連続勝利ボーナス
        /// </summary>
        public List<ItemNum> BonusWinContinuesList { get; private set; }

        /// <summary>
        /// アリーナ：無勝負の時にもらえるポイント
        /// </summary>
        public int DrawPoint { get; private set; }

        /// <summary>
        /// アリーナ：ブーストの効果１発動倍率
        /// </summary>
        public int BoostEffect1 { get; private set; }

        /// <summary>
        /// アリーナ：ブーストの効果３発動倍率
        /// </summary>
        public int BoostEffect3 { get; private set; }

        /// <summary>
        /// アリーナ：次へ補正値（分）
        /// </summary>
        public int BonusTime { get; private set; }

        /// <summary>
        /// アリーナ：次へ移動した場合の制限時間（秒）
        /// </summary>
        public List<MasterAppSetting.PvpTime> BonusTimeList { get; private set; }

        /// <summary>
        /// アリーナ：戦闘中の制限時間（秒）
        /// </summary>
        public int BattleLimitTime { get; private set; }

        /// <summary>
        /// アリーナ：アリーナで使用する背景画像
        /// </summary>
        public string BackgroundId { get; private set; }

        /// <summary>
        /// アリーナ：アリーナのトップ画面で流す音
        /// </summary>
        public string TopBgSoundId { get; private set; }

        /// <summary>
        /// アリーナ：アリーナの対戦で流す音
        /// </summary>
        public string BattleBgSoundId { get; private set; }

        /// <summary>
        /// アリーナ：アリーナの結果画面で流す音
        /// </summary>
        public string EndBgSoundId { get; private set; }

        /// <summary>
        /// Background image id for the master league screens, read from master_league_bg_id.
        /// </summary>
        public string MasterLeagueBgId { get; private set; }

        /// <summary>
        /// Background music id for master league, read from master_league_bgm_id.
        /// </summary>
        public string MasterLeagueBgmId { get; private set; }
        
        /// <summary>
        /// Music id for master league battles, read from master_league_battle_bgm_id.
        /// </summary>
        public string MasterLeagueBattleBgmId { get; private set; }

        /// <summary>
        /// ArenaStartで使用するスタートアニメ画像１
        /// </summary>
        public string StartImage1Id { get; private set; }

        /// <summary>
        /// ArenaStartで使用するスタートアニメ画像２
        /// </summary>
        public string StartImage2Id { get; private set; }

        /// <summary>
        /// ArenaStartで使用する勝敗画像
        /// </summary>
        public string ImageAnimResultId { get; private set; }

        /// <summary>
        /// ArenaStartで使用する start画像
        /// </summary>
        public string ImageAnimStartEnd1Id { get; private set; }

        /// <summary>
        /// ArenaStartで使用する end画像
        /// </summary>
        public string ImageAnimStartEnd2Id { get; private set; }

        /// <summary>
        /// アリーナ：キャッシュ等の更新インターバル(ミリ秒)
        /// </summary>
        public long RefreshCacheInterval { get; private set; }

        /// <summary>
        /// アリーナ：ランキング更新インターバル(ミリ秒)
        /// </summary>
        public long RefreshRankingInterval { get; private set; }

        /// <summary>
        /// アリーナ：1回の取得数
        /// </summary>
        public int NumberGetRanking { get; private set; }

        /// <summary>
        /// アリーナ：キャッシュ中のランキング100位以内数
        /// </summary>
        public int MaxRecordRanking { get; private set; }

        /// <summary>
        /// アリーナ：１回の取得数
        /// </summary>
        public int NumberGetPointHistory { get; private set; }

        /// <summary>
        /// アリーナ：作戦変更ボタン点滅アラート数
        /// </summary>
        public int AlertNum { get; private set; }

        /// <summary>
        /// アリーナ：ガチャで獲得した1回あたりに対戦できる上限値
        /// </summary>
        public int LimitBattleNum { get; private set; }

        /// <summary>
        /// アリーナ：勝利ボーナス発生中に敗北した場合に次回からのアリーナ報酬に時間経過による回復を起こさない期間
        /// </summary>
        public int PenaltyTime { get; private set; }

        /// <summary>
        /// アリーナ：ボットマッチングルール１を利用するか
        /// </summary>
        public bool AllowBotRule1 { get; private set; }

        /// <summary>
        /// アリーナ：ボットマッチングルール２を利用するか
        /// </summary>
        public bool AllowBotRule2 { get; private set; }

        /// <summary>
        /// アリーナ：ボットと次戦うまでの時間
        /// </summary>
        public long TimeRemeetBot { get; private set; }

        #region ConfigSerialzer members
        /// <summary>
        /// Loading entry point. It reads the inherited Config, so Config has to be set first.
        /// Calling it again overwrites every property from the current dictionary, provided that
        /// dictionary is not null.
        /// </summary>
        public void Deserialize()
        {
            ParseObject(Config);
        }

        /// <summary>
        /// Checks for a null dictionary, then assigns each property from its snake_case key. Each
        /// call passes its own fallback argument to JsonParser.
        /// </summary>
        private void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                // Plain counts, each with 0 as the fallback.
                this.ArenaItemNum = JsonParser.GetInt(data, "arena_item_num", 0);
                // The From/To pair bounds how many priority drop items are used. The two values
                // are read independently and nothing here compares them, so a config with From 3
                // and To 1 is stored exactly as given.
                this.ArenaFirstItemNumFrom = JsonParser.GetInt(data, "arena_first_item_num_from", 0);
                this.ArenaFirstItemNumTo = JsonParser.GetInt(data, "arena_first_item_num_to", 0);
                // null is passed as the fallback for this enum list, so ArenaItemTypeList can end
                // up null.
                this.ArenaItemTypeList = JsonParser.GetListEnum<ItemTypeEnum>(data, "arena_item_type_list", null);
                // Each list setting is fetched as a list of dictionaries with null as the fallback
                // to GetListDict. Whatever GetListDict returns is handed to the element type's own
                // ParseList.
                this.ArenaItemRateList = ItemTypeRate.ParseList(JsonParser.GetListDict(data, "arena_item_rate_list", null));
                this.ArenaItemConditionList = MasterAppSetting.RouletteItemCondition.ParseList(JsonParser.GetListDict(data, "arena_item_condition_list", null));
                // TimeList and BonusTimeList, further down, share the PvpTime element type but are
                // read from separate keys, time_list and bonus_time_list.
                this.TimeList = MasterAppSetting.PvpTime.ParseList(JsonParser.GetListDict(data, "time_list", null));
                // Point values for each match outcome, each with 0 as the fallback. No negation
                // happens here, so the stored sign is whatever the config holds.
                this.WinPoint = JsonParser.GetInt(data, "win_point", 0);
                this.LosePoint = JsonParser.GetInt(data, "lose_point", 0);
                this.GiveupPoint = JsonParser.GetInt(data, "giveup_point", 0);
                this.DisconnectPoint = JsonParser.GetInt(data, "disconnect_point", 0);
                this.BonusWinContinuesList = ItemNum.ParseList(JsonParser.GetListDict(data, "bonus_win_continues_list", null));
                this.DrawPoint = JsonParser.GetInt(data, "draw_point", 0);
                // BonusTime is documented in minutes, while the time lists are documented in
                // seconds. Mixing them needs a conversion; for example, 5 minutes is 300 seconds.
                this.BonusTime = JsonParser.GetInt(data, "bonus_time", 0);
                this.BonusTimeList = MasterAppSetting.PvpTime.ParseList(JsonParser.GetListDict(data, "bonus_time_list", null));
                // Boost multipliers read from boost_effect_1 and boost_effect_3.
                this.BoostEffect1 = JsonParser.GetInt(data, "boost_effect_1", 0);
                this.BoostEffect3 = JsonParser.GetInt(data, "boost_effect_3", 0);
                this.BattleLimitTime = JsonParser.GetInt(data, "battle_limit_time", 0);
                // When data is present, string ids fall back to string.Empty rather than null, so
                // a missing key gives an empty id.
                this.BackgroundId = JsonParser.GetString(data, "background_id", string.Empty);
                this.TopBgSoundId = JsonParser.GetString(data, "top_bg_sound_id", string.Empty);
                this.BattleBgSoundId = JsonParser.GetString(data, "battle_bg_sound_id", string.Empty);
                this.EndBgSoundId = JsonParser.GetString(data, "end_bg_sound_id", string.Empty);
                this.StartImage1Id = JsonParser.GetString(data, "start_image_1_id", string.Empty);
                this.StartImage2Id = JsonParser.GetString(data, "start_image_2_id", string.Empty);
                this.ImageAnimResultId = JsonParser.GetString(data, "image_anim_result_id", string.Empty);
                this.ImageAnimStartEnd1Id = JsonParser.GetString(data, "image_anim_start_end_1_id", string.Empty);
                this.ImageAnimStartEnd2Id = JsonParser.GetString(data, "image_anim_start_end_2_id", string.Empty);
                this.MasterLeagueBgId = JsonParser.GetString(data, "master_league_bg_id", string.Empty);
                this.MasterLeagueBgmId = JsonParser.GetString(data, "master_league_bgm_id", string.Empty);
                this.MasterLeagueBattleBgmId = JsonParser.GetString(data, "master_league_battle_bgm_id", string.Empty);
                // Millisecond intervals are read as long; the cache interval falls back to 0.
                this.RefreshCacheInterval = JsonParser.GetLong(data, "refresh_cache_interval", 0);
                // The ranking interval falls back to 600000 ms, which is 600 seconds or 10
                // minutes.
                this.RefreshRankingInterval = JsonParser.GetLong(data, "refresh_ranking_interval", 600000);
                this.NumberGetRanking = JsonParser.GetInt(data, "number_get_ranking", 0);
                this.MaxRecordRanking = JsonParser.GetInt(data, "max_record_ranking", 0);
                this.NumberGetPointHistory = JsonParser.GetInt(data, "number_get_point_history", 0);
                // These three settings have non-zero fallbacks: 5 alerts, 20 battles per gacha
                // grant, and 20 for PenaltyTime.
                this.AlertNum = JsonParser.GetInt(data, "alert_num", 5);
                this.LimitBattleNum = JsonParser.GetInt(data, "limit_battle_num", 20);
                this.PenaltyTime = JsonParser.GetInt(data, "penalty_time", 20);
                // Both bot matching rules get true as the fallback, while an instance whose Config
                // was null leaves them false.
                this.AllowBotRule1 = JsonParser.GetBool(data, "allow_bot_rule_1", true);
                this.AllowBotRule2 = JsonParser.GetBool(data, "allow_bot_rule_2", true);
                // Read from the key time_re_meet_bot with 0 as the fallback.
                this.TimeRemeetBot = JsonParser.GetLong(data, "time_re_meet_bot", 0);
            }
        }
        #endregion

        /// <summary>
        /// Has an empty body, so calling it changes nothing; parsed values stay in place until the
        /// next Deserialize.
        /// </summary>
        public void ResetRef()
        {
        }
    }
}
