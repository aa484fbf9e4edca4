/*
 * Holds one user's hero challenge record and converts it to and from a JSON-style dictionary.
 * ToDict writes each property under a snake_case key, and ParseObject, reached from either
 * Deserialize overload, reads the same keys back. Parsing replaces the reset data and season info
 * with new objects built from their nested dictionaries. The season info is written only while the
 * status is not NONE. MasterHeroesChallenge looks up master data through HeroesChallengeService
 * using Id and caches it.
 */
using System.Collections.Generic;
using MiniJSON;
using static CommonObj;

namespace AppData {
    public class UserHeroesChallenge : BaseModel, JsonSerializer, UserModel {

        /// <summary>
        /// Cache for the MasterHeroesChallenge property; it is filled on the first non-null lookup,
        /// and neither parsing nor ClearResetInfo clears it.
        /// </summary>
        MasterHeroesChallenge _masterHeroesChallenge;

        /// <summary>
        /// Both members start non-null so ToDict can run on a new instance. ToDict calls
        /// ResetBattleInfo.ToDict() with no null check, and ParseObject and ClearResetInfo also
        /// leave it set.
        /// </summary>
        public UserHeroesChallenge() {
            this.ScoreRewardList = new List<ItemNum>();
            this.ResetBattleInfo = new HeroesChallengeResetData();
        }

        /// <summary>
        /// 英雄挑戰賽Id
        /// </summary>
        public string HeroesChallengeSeasonId { get; set; }

        /// <summary>
        /// ステータス
        /// </summary>
        public HeroesChallengeStatus StatusType { get; set; }

        /// <summary>
        /// スコア報酬済みリスト
        /// </summary>
        public List<ItemNum> ScoreRewardList { get; set; }

        /// <summary>
        /// 最後に報酬をもらった時のスコア
        /// </summary>
        public int LastScoreReward { get; set; }

        /// <summary>
        /// ギルドランキング報酬Id
        /// </summary>
        public string GuildRankingRewardId { get; set; }

        /// <summary>
        /// 個人ランキング報酬Id
        /// </summary>
        public string PersonalRankingRewardId { get; set; }

        /// <summary>
        /// ヒーローチャレンジ情報_リスト_リセット
        /// </summary>
        public HeroesChallengeResetData ResetBattleInfo { get; set; }

        /// <summary>
        /// ヒーローチャレンジ情報_リスト_ギルド/個人ランキング情報
        /// </summary>
        public UserHeroesChallengeSeasonInfo HeroesChallengeInfo { get; set; }

        // CacheModel
        public string GetId() {
            return this.Id;
        }
        // JsonSerializer
        public string Serialize() {
            return Json.Serialize (this.ToDict ());
        }
        // JsonSerializer
        public Dictionary<string, object> ToDict() {
            // Starts from the base entries returned by GetDefaultDict, then adds this class's
            // keys, which ParseObject reads back.
            var dict = GetDefaultDict ();
            dict.Add ("id", this.Id);
            dict.Add("heroes_challenge_season_id", this.HeroesChallengeSeasonId);
            // The enum value is stored as it is; ParseObject reads this key as a string and
            // converts it with ParseEnumDefault.
            dict.Add("status_type", this.StatusType);
            dict.Add("score_reward_list", ItemNum.ToList(this.ScoreRewardList));
            dict.Add("last_score_reward", this.LastScoreReward);
            dict.Add("guild_ranking_reward_id", this.GuildRankingRewardId);
            dict.Add("personal_ranking_reward_id", this.PersonalRankingRewardId);
            dict.Add("data_reset", this.ResetBattleInfo.ToDict());
            // Season info is left out when the status is NONE or when no info is attached, so a
            // NONE record serializes without it even if HeroesChallengeInfo is set.
            if((HeroesChallengeStatus.NONE != this.StatusType) && null != this.HeroesChallengeInfo)
            {
                dict.Add("heroes_challenge_season_info", this.HeroesChallengeInfo.ToDict());
            }

            return dict;
        }

        // JsonSerializer
        public void Deserialize(Dictionary<string, object> dict) {
            ParseObject (dict);
        }
        // JsonSerializer
        public void Deserialize(string json) {
            // JSON whose top level is not an object gives null from the as cast, and then nothing
            // changes.
            Dictionary<string, object> dict = Json.Deserialize (json) as Dictionary<string, object>;
            if (null != dict) {
                ParseObject (dict);
            }
        }

        void ParseObject(Dictionary<string, object> data) {
            if (null != data) {
                // ParseDefaultData reads the base entries first. The lines below then overwrite
                // each property, using an empty string or 0 for a missing key.
                this.ParseDefaultData (data);
                this.Id = JsonParser.GetString(data, "id", string.Empty);
                this.HeroesChallengeSeasonId = JsonParser.GetString(data, "heroes_challenge_season_id", string.Empty);
                this.StatusType = JsonParser.ParseEnumDefault<HeroesChallengeStatus> (JsonParser.GetString(data, "status_type", string.Empty));
                this.ScoreRewardList = ItemNum.ParseList(JsonParser.GetListDict(data, "score_reward_list", null));
                this.LastScoreReward = JsonParser.GetInt(data, "last_score_reward", 0);
                this.GuildRankingRewardId = JsonParser.GetString(data, "guild_ranking_reward_id", string.Empty);
                this.PersonalRankingRewardId = JsonParser.GetString(data, "personal_ranking_reward_id", string.Empty);
                // Both nested objects are rebuilt on every parse, even when their key is absent,
                // so HeroesChallengeInfo is non-null after any parse of non-null data; ToDict
                // still drops it while StatusType is NONE.
                this.ResetBattleInfo = new HeroesChallengeResetData (JsonParser.GetDict(data, "data_reset", null));
                this.HeroesChallengeInfo = new UserHeroesChallengeSeasonInfo(JsonParser.GetDict(data, "heroes_challenge_season_info", null));
            }
        }

        /// <summary>
        /// masterデータ取得用モデルの作成
        /// </summary>
        public MasterHeroesChallenge MasterHeroesChallenge {
            get {
                if (this._masterHeroesChallenge == null) {
                    // The lookup is keyed by this record's Id, not HeroesChallengeSeasonId. A null
                    // result is not cached, so the service is queried again on the next read.
                    this._masterHeroesChallenge = SF.Get<HeroesChallengeService> ().FindMasterChallengeSeason (this.Id);
                }
                return this._masterHeroesChallenge;
            }
        }

        /// <summary>
        /// リセット用情報クリア
        /// </summary>
        public void ClearResetInfo()
        {
            // Installs a fresh default instance rather than null, so ToDict's unchecked call on
            // ResetBattleInfo keeps working.
            this.ResetBattleInfo = new HeroesChallengeResetData();
        }

        /// <summary>
        /// Does nothing in this class.
        /// </summary>
        public void ResetRef() {
        }

    }
}
