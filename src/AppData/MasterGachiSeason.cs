/*
 * Holds one season master record. It stores texts, four long date values, the previous season's
 * id, a PvPType mode, an item flag, a damage value, a list of held time slots, and ids for a
 * reward, a background and two sounds. Either Deserialize overload ends in ParseObject, which
 * fills all properties in one pass. Serialize returns the stored text for Id from the CRUD layer.
 * The ids are kept as plain strings with no cached lookups, so ResetRef has nothing to clear.
 */
using System.Collections.Generic;
using System.Text;

namespace AppData
{
    /// <summary>
    /// app【ガチシーズン】を格納するクラス
    /// </summary>
    public class MasterGachiSeason : JsonSerializer
    {
        /// <summary>
        /// app【ガチシーズン】を初期化する
        /// </summary>
        public MasterGachiSeason()
        {    
        }

        /// <summary>
        /// 【ガチシーズン】ID
        /// </summary>
        public string Id
        {
            get;
            private set;
        }

        /// <summary>
        /// タイトル
        /// </summary>
        public string Title
        {
            get;
            private set;
        }

        /// <summary>
        /// 詳細説明
        /// </summary>
        public string Description
        {
            get;
            private set;
        }

        /// <summary>
        /// 開始日
        /// </summary>
        public long StartDate
        {
            // Read as a long with 0 as the default; this class does no arithmetic on StartDate,
            // EndDate, StatisticDate or AnnouncementDate.
            get;
            private set;
        }

        /// <summary>
        /// 終了日
        /// </summary>
        public long EndDate
        {
            get;
            private set;
        }

        /// <summary>
        /// 集計日
        /// </summary>
        public long StatisticDate
        {
            get;
            private set;
        }

        /// <summary>
        /// 結果発表日
        /// </summary>
        public long AnnouncementDate
        {
            get;
            private set;
        }

        /// <summary>
        /// 前回のガチシーズンベース
        /// </summary>
        public string PreviousSeasonId
        {
            // Only the id is stored; this class does not look up the earlier season.
            get;
            private set;
        }

        /// <summary>
        /// PvPのゲームモード
        /// </summary>
        public PvPType GachiType
        {
            get;
            private set;
        }

        /// <summary>
        /// アイテムありフラグ
        /// </summary>
        public bool IsItem
        {
            get;
            private set;
        }

        /// <summary>
        /// ダメージ軽減
        /// </summary>
        public int GachiDamage
        {
            get;
            private set;
        }

        /// <summary>
        /// 開催時間
        /// </summary>
        public List<MasterAppSetting.PvpTime> GachiTimeList
        {
            // Entries are built by MasterAppSetting.PvpTime.ParseList, so they share the app
            // setting time slot type, in array order.
            get;
            private set;
        }

        /// <summary>
        /// ガチーム報酬ID
        /// </summary>
        public string RewardId
        {
            get;
            private set;
        }

        /// <summary>
        /// バトルガチバックグラウンドID
        /// </summary>
        public string GachiBackgroundId
        {
            get;
            private set;
        }

        /// <summary>
        /// ガチーム用bgm
        /// </summary>
        public string BgSoundGachiId
        {
            get;
            private set;
        }

        /// <summary>
        /// ガチーム用Sc用bgm
        /// </summary>
        public string ScSoundGachiId
        {
            get;
            private set;
        }

        /// <summary>
        /// Idを返却します
        /// </summary>
        /// <returns></returns>
        public string GetId()
        {
            // Throws NullReferenceException if Id has not been parsed yet.
            return Id.ToString();
        }

        /// <summary>
        /// 各々のmodelのシリアライズ実装
        /// </summary>
		/// <returns>The serialize.</returns>
        public string Serialize()
        {
            return CRUDFactory.GetCRUDByModel<MasterGachiSeason>().GetSerializeFromDB(Id);
        }

        /// <summary>
        /// 各々のmodelのデシリアライズ実装Dictionary<string、object>からのデシリアライズ
        /// </summary>
		/// <param name="dict">Dict.</param>
        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        /// <summary>
        /// 各々のmodelのデシリアライズ実装json 文字列からのデシリアライズ
        /// </summary>
		/// <param name="json">Json.</param>
        public void Deserialize(string json)
        {            
            // If the JSON root is not an object this is null, and the properties stay unchanged.
            Dictionary<string, object> objJson = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
            if (objJson != null)
            {
                ParseObject(objJson);
            }
        }

        private void ParseObject(Dictionary<string, object> data)
        {
            // Null data is ignored rather than clearing fields.
            if (data != null)
            {
                Id = JsonParser.GetString(data, "id", "");
                Title = JsonParser.GetString(data, "title", "");
                Description = JsonParser.GetString(data, "description", "");
                // The "gachi_type" text is converted into a PvPType value through
                // ParseEnumDefault.
                GachiType = JsonParser.ParseEnumDefault<PvPType>(JsonParser.GetString(data, "gachi_type", ""));
                StartDate = JsonParser.GetLong(data, "start_date", 0);
                EndDate = JsonParser.GetLong(data, "end_date", 0);
                StatisticDate = JsonParser.GetLong(data, "statistic_date", 0);
                AnnouncementDate = JsonParser.GetLong(data, "announcement_date", 0);
                PreviousSeasonId = JsonParser.GetString(data, "previous_season_id", "");
                // GetBool is called without a default argument, unlike the string, int and long
                // reads around it.
                IsItem = JsonParser.GetBool(data, "is_item");
                GachiDamage = JsonParser.GetInt(data, "gachi_damage", 0);
                GachiTimeList = MasterAppSetting.PvpTime.ParseList(JsonParser.GetListDict(data, "gachi_time_list"));
                RewardId = JsonParser.GetString(data, "reward_id", "");
                GachiBackgroundId = JsonParser.GetString(data, "gachi_background_id", "");
                BgSoundGachiId = JsonParser.GetString(data, "bg_sound_gachi_id", "");
                // Both sound ids are stored as plain strings; nothing here loads the sounds.
                ScSoundGachiId = JsonParser.GetString(data, "sc_sound_gachi_id", "");
            }
        }

        /// <summary>
        ///  このクラスが保持している参照を解除します
        ///  このメソッドを呼び出した後に該当するフィールドにアクセスすると例外の発生
        ///  もしくは再生成を行います
        /// </summary>
        public void ResetRef()
        {            
        }
    }
}
