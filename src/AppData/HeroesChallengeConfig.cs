using System.Collections.Generic;
using MiniJSON;
using static CommonObj;

namespace AppData
{
    /// <summary>
    /// Scoring settings, ranking settings and resource ids for the heroes challenge.
    /// </summary>
    public class HeroesChallengeConfig : MasterConfig, ConfigSerialzer
    {
        /// <summary>
        /// Điểm cơ bản
        /// </summary>
        public int BattleScore { get; private set; }

        /// <summary>
        /// Điểm thưởng nhặt item
        /// </summary>
        public int GetBattleItemBonus { get; private set; }

        /// <summary>
        /// Điểm thưởng diệt sạch quái vật
        /// </summary>
        public int OverKillBonus { get; private set; }

        /// <summary>
        /// Điểm thưởng hoàn thành màn với 4 người
        /// </summary>
        public int FourthPlayerFinishBonus { get; private set; }

        /// <summary>
        /// Điểm thưởng hoàn thành màn với Combo Skill
        /// </summary>
        public int CoopFinishBonus { get; private set; }

        /// <summary>
        /// Điểm thưởng hoàn thành màn với Skill Đặc Biệt
        /// </summary>
        public int SpecialSkillFinishBonus { get; private set; }

        /// <summary>
        /// Điểm thưởng hoàn thành màn với Tấn Công Đòn Chí Mạng
        /// </summary>
        public int CriticalFinishBonus { get; private set; }

        /// <summary>
        /// Điểm Thưởng hoàn thành màn trong số lượt hành động giới hạn
        /// </summary>
        public int TurnBonus { get; private set; }

        /// <summary>
        /// Điểm thưởng hoàn thành màn trong số turn cực hạn
        /// </summary>
        public int CrushingTurnBonus { get; private set; }

        /// <summary>
        /// Điểm thưởng hoàn thành màn mà không ai chết.
        /// </summary>
        public int NoDieBonus { get; private set; }

        /// <summary>
        /// Điểm thưởng cho sát thương mạnh nhất ở màn.
        /// </summary>
        public int HighestDamageBonus { get; private set; }

        /// <summary>
        /// Điểm thưởng hoàn thành màn với HP buff
        /// </summary>
        public int HpBonus { get; private set; }

        /// <summary>
        /// Điểm thưởng mỗi monster khác nhau trong màn.
        /// </summary>
        public int DifferentMonsterBonus { get; private set; }

        /// <summary>
        /// Heros_Challengeランキグの更新インターバル(ミリ秒)
        /// </summary>
        public long RefreshChallengeRankingInterval { get; private set; }

        /// <summary>
        /// Score yêu cầu để được xếp hạng.
        /// </summary>
        public int ScoreConditionRanking { get; private set; }

        /// <summary>
        /// Stage yêu cầu để được xếp hạng.
        /// </summary>
        public int StageConditionRanking { get; private set; }

        /// <summary>
        /// Stage test của guest
        /// </summary>
        public int LimitGuestJoinStage { get; private set; }

        /// <summary>
        /// Số lần cho phép được vào 1 màn test
        /// </summary>
        public int LimitPlayBattle { get; private set; }

        /// <summary>
        /// Ani bắt đầu 1 phần
        /// </summary>
        public string AnimStartSeason { get; private set; }

        /// <summary>
        /// Ani kết thúc 1 phần
        /// </summary>
        public string AnimEndSeason { get; private set; }

        /// <summary>
        /// Ani kết quả vượt ải
        /// </summary>
        public string AnimClearStageResult { get; private set; }

        /// <summary>
        /// Ani game over
        /// </summary>
        public string AnimGameOverResult { get; private set; }

        /// <summary>
        /// Image clear stage
        /// </summary>
        public string ImageClearStageId { get; private set; }

        /// <summary>
        /// Image game over
        /// </summary>
        public string ImageGameOverId { get; private set; }
        
        /// <summary>
        /// Image end season
        /// </summary>
        public string ImageEndSeasonId { get; private set; }

        /// <summary>
        /// Banner Không có lịch sắp tới
        /// </summary>
        public string BannerNoneNextSeasonId { get; private set; }

        /// <summary>
        /// Banner Lịch sắp tới
        /// </summary>
        public string BannerNextSeasonId { get; private set; }

        /// <summary>
        /// Banner thời gian battle
        /// </summary>
        public string BannerBattleTimeId { get; private set; }

        /// <summary>
        /// Banner time thống kê score
        /// </summary>
        public string BannerStatisticTimeId { get; private set; }

        /// <summary>
        /// Banner time mở thưởng
        /// </summary>
        public string BannerRewardTimeId { get; private set; }

        /// <summary>
        /// Image Popup Start Battle
        /// </summary>
        public string ImagePopupStartBattleId { get; private set; }

        /// <summary>
        /// Record Ranking
        /// </summary>
        public int LimitGetRecordRanking { get; private set; }

        /// <summary>
        /// Record Ranking up next use
        /// </summary>
        public int RecordRankingPerGet { get; private set; }

        #region ISound

        /// <summary>
        /// サウンド：HeroesChallengeのトップ画面で流す音
        /// </summary>
        public string TopBgSoundId { get; private set; }

        #endregion ISound

        #region ConfigSerialzer members
        public void Deserialize()
        {
            ParseObject(Config);
        }

        /// <summary>
        /// Only BattleScore, OverKillBonus, HighestDamageBonus and LimitPlayBattle fall back to 1.
        /// All other numbers fall back to 0, so a missing bonus key adds no points.
        /// </summary>
        private void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                this.BattleScore = JsonParser.GetInt(data, "battle_score", 1);
                this.GetBattleItemBonus = JsonParser.GetInt(data, "get_battle_item_bonus", 0);
                this.OverKillBonus = JsonParser.GetInt(data, "over_kill_bonus", 1);
                this.FourthPlayerFinishBonus = JsonParser.GetInt(data, "fourth_player_finish_bonus", 0);
                this.CoopFinishBonus = JsonParser.GetInt(data, "coop_finish_bonus", 0);
                this.SpecialSkillFinishBonus = JsonParser.GetInt(data, "special_skill_finish_bonus", 0);
                this.CriticalFinishBonus = JsonParser.GetInt(data, "critical_finish_bonus", 0);
                this.TurnBonus = JsonParser.GetInt(data, "turn_bonus", 0);
                this.CrushingTurnBonus = JsonParser.GetInt(data, "crushing_turn_bonus", 0);
                this.NoDieBonus = JsonParser.GetInt(data, "no_die_bonus", 0);
                // The key is spelled "hightest_damage_bonus". It must stay as written to match the
                // data.
                this.HighestDamageBonus = JsonParser.GetInt(data, "hightest_damage_bonus", 1);
                this.HpBonus = JsonParser.GetInt(data, "hp_bonus", 0);
                this.DifferentMonsterBonus = JsonParser.GetInt(data, "different_monster_bonus", 0);
                // Falls back to 600000 ms, which is 10 minutes, the same default as the arena
                // ranking refresh.
                this.RefreshChallengeRankingInterval = JsonParser.GetLong(data, "refresh_challenge_ranking_interval", 600000);
                this.ScoreConditionRanking = JsonParser.GetInt(data, "score_condition_ranking", 0);
                this.StageConditionRanking = JsonParser.GetInt(data, "stage_condition_ranking", 0);
                this.LimitGuestJoinStage = JsonParser.GetInt(data, "limit_guest_join_stage", 0);
                this.LimitPlayBattle = JsonParser.GetInt(data, "limit_play_battle", 1);
                this.AnimStartSeason = JsonParser.GetString(data, "anim_start_season", string.Empty);
                this.AnimEndSeason = JsonParser.GetString(data, "anim_end_season", string.Empty);
                // The key puts the words in a different order from the property name:
                // "anim_stage_clear_result".
                this.AnimClearStageResult = JsonParser.GetString(data, "anim_stage_clear_result", string.Empty);
                this.AnimGameOverResult = JsonParser.GetString(data, "anim_game_over_result", string.Empty);
                this.ImageClearStageId = JsonParser.GetString(data, "image_clear_stage_id", string.Empty);
                this.ImageGameOverId = JsonParser.GetString(data, "image_game_over_id", string.Empty);
                this.ImageEndSeasonId = JsonParser.GetString(data, "image_end_season_id", string.Empty);
                this.BannerNoneNextSeasonId = JsonParser.GetString(data, "banner_none_next_season_id", string.Empty);
                this.BannerNextSeasonId = JsonParser.GetString(data, "banner_next_season_id", string.Empty);
                this.BannerBattleTimeId = JsonParser.GetString(data, "banner_battle_time_id", string.Empty);
                this.BannerStatisticTimeId = JsonParser.GetString(data, "banner_statistic_time_id", string.Empty);
                this.BannerRewardTimeId = JsonParser.GetString(data, "banner_reward_time_id", string.Empty);
                this.ImagePopupStartBattleId = JsonParser.GetString(data, "image_popup_start_battle_id", string.Empty);
                this.LimitGetRecordRanking = JsonParser.GetInt(data, "limit_get_record_ranking", 0);
                this.RecordRankingPerGet = JsonParser.GetInt(data, "record_ranking_per_get", 0);
                // The key carries an "hc_" prefix, which keeps it separate from the arena's
                // "top_bg_sound_id".
                this.TopBgSoundId = JsonParser.GetString(data, "hc_top_bg_sound_id", string.Empty);
            }
        }

        #endregion
        public void ResetRef()
        {
        }
    }
}
