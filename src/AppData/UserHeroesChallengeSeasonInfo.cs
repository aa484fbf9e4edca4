/*
 * Holds one season's ranking snapshot for the user's hero challenge: guild and personal ranks
 * before and after the latest update, the top guild score, the previous personal score, three
 * lists of per-area score details and shared user info. ParseObjectFromServer fills it from a
 * server dictionary, reached through the dictionary constructor, either Deserialize overload or
 * the static ParseList, and ToDict writes the same keys back. UpdateNewData copies a newer
 * snapshot into an existing instance. The Total properties and MasterHeroesChallenge pass the
 * lists and SeasonId to HeroesChallengeService, and StorageType marks the model as cache only.
 */
using System.Collections.Generic;
using MiniJSON;

namespace AppData {
    /// <summary>
    /// ヒーローチャレンジ_シーズン情報
    /// </summary>
    public class UserHeroesChallengeSeasonInfo : BaseModel, JsonSerializer, UserModel {
        /// <summary>
        /// Cache for MasterHeroesChallenge, keyed by SeasonId at the first non-null lookup.
        /// UpdateNewData does not clear it, so after a SeasonId change the earlier master data is
        /// still returned.
        /// </summary>
        MasterHeroesChallenge _masterHeroesChallenge;


        /// <summary>
        /// Lists start empty so ToDict works before any parse; UserCommon stays null here, and
        /// ToDict leaves it out then.
        /// </summary>
        public UserHeroesChallengeSeasonInfo() {

            this.PersonalGlobalDetailAreaList = new List<RankingDetailArea>();
            this.PersonalGuildDetailAreaList = new List<RankingDetailArea>();
            this.GuildDetailAreaList = new List<RankingDetailArea>();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="data">Data.</param>
        public UserHeroesChallengeSeasonInfo(Dictionary<string, object> data) {
            // Unlike the parameterless constructor, this one does not create the lists first. With
            // null data every property keeps its default, so the three lists and UserCommon stay
            // null.
            this.ParseObjectFromServer (data);
        }

        /// <summary>
        /// シーズンId
        /// </summary>
        public string SeasonId { get; set; }

        /// <summary>
        /// ギルドId
        /// </summary>
        public string GuildId { get; set; }

        /// <summary>
        /// ギルド名
        /// </summary>
        public string GuildName { get; set; }

        /// <summary>
        /// １つ前のギルド順位
        /// </summary>
        public int OldGuildRank { get; set; }

        /// <summary>
        /// 最新のギルド順位
        /// </summary>
        public int CurrentGuildRank { get; set; }

        /// <summary>
        /// 世界1位ギルドのスコア
        /// </summary>
        public int Top1GuildScore { get; set; }

        /// <summary>
        /// 1つ前の世界順位
        /// </summary>
        public int OldPersonalGlobalRank { get; set; }

        /// <summary>
        /// 最新の世界順位
        /// </summary>
        public int CurrentPersonalGlobalRank { get; set; }

        /// <summary>
        /// 1つ前のギルド貢献順位
        /// </summary>
        public int OldPersonalGuildRank { get; set; }

        /// <summary>
        /// 最新のギルド貢献順位
        /// </summary>
        public int CurrentPersonalGuildRank { get; set; }

        /// <summary>
        /// 1つ前の個人スコア
        /// </summary>
        public int OldScore { get; set; }

        /// <summary>
        /// 世界ランキング 個人スコア詳細リスト
        /// </summary>
        public List<RankingDetailArea> PersonalGlobalDetailAreaList { get; set; }

        /// <summary>
        /// ギルドランキング 個人スコア詳細リスト
        /// </summary>
        public List<RankingDetailArea> PersonalGuildDetailAreaList { get; set; }

        /// <summary>
        /// ギルドランキング ギルドスコア詳細リスト
        /// </summary>
        public List<RankingDetailArea> GuildDetailAreaList { get; set; }

        //	ユーザ共通情報
        //	利用先： SharedUser
        public UserInfoCommon UserCommon { get; set; }

        // CacheModel
        public string GetId() {
            return Id;
        }

        // JsonSerializer
        public string Serialize() {
            return Json.Serialize (this.ToDict ());
        }
        // JsonSerializer
        public Dictionary<string, object> ToDict() {
            // Scalar keys match those read by ParseObjectFromServer, so they survive a round trip;
            // for example, CurrentGuildRank 12 is written as cur_guild_rank 12 and read back into
            // CurrentGuildRank.
            var dict = GetDefaultDict ();
            dict.Add ("id", this.Id);
            dict.Add("season_id", this.SeasonId);
            dict.Add("guild_id", this.GuildId);
            dict.Add("guild_name", this.GuildName);
            dict.Add("old_guild_rank", this.OldGuildRank);
            dict.Add("cur_guild_rank", this.CurrentGuildRank);
            dict.Add("top_1_guild_score", this.Top1GuildScore);
            dict.Add("old_personal_global_rank", this.OldPersonalGlobalRank);
            dict.Add("cur_personal_global_rank", this.CurrentPersonalGlobalRank);
            dict.Add("old_personal_guild_rank", this.OldPersonalGuildRank);
            dict.Add("cur_personal_guild_rank", this.CurrentPersonalGuildRank);
            dict.Add("old_score", this.OldScore);
            dict.Add("personal_global_detail_area_list", RankingDetailArea.ToList(this.PersonalGlobalDetailAreaList));
            dict.Add("personal_guild_detail_area_list", RankingDetailArea.ToList(this.PersonalGuildDetailAreaList));
            dict.Add("guild_detail_area_list", RankingDetailArea.ToList(this.GuildDetailAreaList));
            // UserCommon is null after the parameterless constructor; it is left out then.
            if (this.UserCommon != null)
                dict.Add("user_info_common", this.UserCommon.ToDict());
            return dict;
        }
        // JsonSerializer
        public void Deserialize(Dictionary<string, object> dict) {
            // Follows the same path as the dictionary constructor; a null dictionary leaves every
            // field as it was.
            ParseObjectFromServer(dict);
        }
        // JsonSerializer
        public void Deserialize(string json) {
            // Top-level JSON that is not an object gives null and is ignored.
            Dictionary<string, object> dict = Json.Deserialize (json) as Dictionary<string, object>;
            if (null != dict) {
                this.ParseObjectFromServer (dict);
            }
        }
        //JsonもDBに保存しない
        public override StorageTypeEnum StorageType() { return StorageTypeEnum.CacheOnly; }

        public void ParseObjectFromServer(Dictionary<string, object> data)
        {
            if (null != data)
            {
                // Only the keys below are read, because unlike UserHeroesChallenge.ParseObject
                // this method does not call ParseDefaultData. A missing string becomes empty and a
                // missing number becomes 0.
                this.Id = JsonParser.GetString(data, "id", string.Empty);
                this.SeasonId = JsonParser.GetString(data, "season_id", string.Empty);
                this.GuildId = JsonParser.GetString(data, "guild_id", string.Empty);
                this.GuildName = JsonParser.GetString(data, "guild_name", string.Empty);
                this.OldGuildRank = JsonParser.GetInt(data, "old_guild_rank", 0);
                this.CurrentGuildRank = JsonParser.GetInt(data, "cur_guild_rank", 0);
                this.Top1GuildScore = JsonParser.GetInt(data, "top_1_guild_score", 0);
                this.OldPersonalGlobalRank = JsonParser.GetInt(data, "old_personal_global_rank", 0);
                this.CurrentPersonalGlobalRank = JsonParser.GetInt(data, "cur_personal_global_rank", 0);
                this.OldPersonalGuildRank = JsonParser.GetInt(data, "old_personal_guild_rank", 0);
                this.CurrentPersonalGuildRank = JsonParser.GetInt(data, "cur_personal_guild_rank", 0);
                this.OldScore = JsonParser.GetInt(data, "old_score", 0);
                this.PersonalGlobalDetailAreaList = RankingDetailArea.ParseList(JsonParser.GetListDict(data, "personal_global_detail_area_list", null));
                this.PersonalGuildDetailAreaList = RankingDetailArea.ParseList(JsonParser.GetListDict(data, "personal_guild_detail_area_list", null));
                this.GuildDetailAreaList = RankingDetailArea.ParseList(JsonParser.GetListDict(data, "guild_detail_area_list", null));
                // A new UserInfoCommon is created on every parse, even when user_info_common is
                // absent, so after any non-null parse ToDict includes that key.
                this.UserCommon = new UserInfoCommon();
                this.UserCommon.ParseObject(JsonParser.GetDict(data, "user_info_common", null));
            }
        }

        /// <summary>
        /// データの上書き
        /// </summary>
        /// <param name="newData">New data.</param>
        public void UpdateNewData(UserHeroesChallengeSeasonInfo newData)
        {
            // newData must not be null. Id is taken from the new snapshot's SeasonId rather than
            // its Id, so afterwards Id and SeasonId hold the same value.
            this.Id = newData.SeasonId;
            this.SeasonId = newData.SeasonId;
            this.GuildId = newData.GuildId;
            this.GuildName = newData.GuildName;
            this.OldGuildRank = newData.OldGuildRank;
            this.CurrentGuildRank = newData.CurrentGuildRank;
            this.Top1GuildScore = newData.Top1GuildScore;
            this.OldPersonalGlobalRank = newData.OldPersonalGlobalRank;
            this.CurrentPersonalGlobalRank = newData.CurrentPersonalGlobalRank;
            this.OldPersonalGuildRank = newData.OldPersonalGuildRank;
            this.CurrentPersonalGuildRank = newData.CurrentPersonalGuildRank;
            // The lists are assigned by reference, so both instances then share the same list
            // objects and a change made through one shows in the other. OldScore and UserCommon
            // are not copied and keep their current values.
            this.PersonalGlobalDetailAreaList = newData.PersonalGlobalDetailAreaList;
            this.PersonalGuildDetailAreaList = newData.PersonalGuildDetailAreaList;
            this.GuildDetailAreaList = newData.GuildDetailAreaList;
        }

        /// <summary>
        /// シーズンインフォリストの作成
        /// </summary>
        /// <returns>The list.</returns>
        /// <param name="list">List.</param>
        public static List<UserHeroesChallengeSeasonInfo> ParseList(List<object> list) {
            // Returns one new instance per element, in the order of the input.
            var results = new List<UserHeroesChallengeSeasonInfo> ();

            // A null list throws at the foreach, and an element that is not a Dictionary<string,
            // object> throws InvalidCastException at the cast. A null element yields an instance
            // whose fields, lists included, keep their defaults.
            foreach(object item in list) {
                Dictionary<string, object> data = (Dictionary<string, object>)item;
                var seasonInfo = new UserHeroesChallengeSeasonInfo (data);
                results.Add (seasonInfo);
            }
            return results;
        }


        /// <summary>
        /// masterデータ取得用モデルの作成
        /// </summary>
        public MasterHeroesChallenge MasterHeroesChallenge {
            get {
                if (this._masterHeroesChallenge == null) {
                    // Looked up by SeasonId. If the service returns null, the lookup repeats on
                    // the next read.
                    this._masterHeroesChallenge = SF.Get<HeroesChallengeService> ().FindMasterChallengeSeason (this.SeasonId);
                }
                return this._masterHeroesChallenge;
            }
        }

        /// <summary>
        /// 世界ランキング詳細リストから合計スコアを算出する
        /// </summary>
        public int TotalPersonGlobalScore
        {
            get
            {
                // Computed by HeroesChallengeService.SumScore on every read with nothing cached,
                // so the result follows the current list, including one swapped in by
                // UpdateNewData.
                return SF.Get<HeroesChallengeService>().SumScore(this.PersonalGlobalDetailAreaList);
            }
        }

        /// <summary>
        /// ギルドに対する個人ランキング詳細リストから合計スコアを算出する
        /// </summary>
        public int TotalPersonalInGuildScore
        {
            get
            {
                // Computed by the service from the guild-contribution list on every read.
                return SF.Get<HeroesChallengeService>().SumScore(this.PersonalGuildDetailAreaList);
            }
        }

        /// <summary>
        /// ギルドのランキング詳細リストから合計スコアを算出する
        /// </summary>
        public int TotalMyGuildScore
        {
            get
            {
                // Computed by the service from the guild list on every read.
                return SF.Get<HeroesChallengeService>().SumScore(this.GuildDetailAreaList);
            }
        }

        /// <summary>
        /// Does nothing in this class.
        /// </summary>
        public void ResetRef() {
        }
    }
}
