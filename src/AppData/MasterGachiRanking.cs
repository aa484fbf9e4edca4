/*
 * Holds one ranking master record: an id, a title, a description, a mode of the GachiType enum, a
 * required challenge point count and a reward id. A JSON string or dictionary reaches ParseObject,
 * which sets all six properties in one pass. Serialize instead returns the CRUD layer's stored
 * text for Id. Nothing is cached, so ResetRef has nothing to release.
 */
using System.Collections.Generic;
using System.Text;

namespace AppData
{
    /// <summary>
    /// app【ガチランキング】を格納するクラス
    /// </summary>
    public class MasterGachiRanking : JsonSerializer
    {
        /// <summary>
        /// app【ガチランキング】を初期化する
        /// </summary>
        public MasterGachiRanking()
        {    
        }

        /// <summary>
        /// 【ガチランキング】ID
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
        /// 説明文
        /// </summary>
        public string Description
        {
            get;
            private set;
        }

        /// <summary>
        /// ガチランキングモード
        /// </summary>
        public GachiType GachiType
        {
            get;
            private set;
        }

        /// <summary>
        /// 必要チャレンジポイント
        /// </summary>
        public int ChallengePoint
        {
            // Read with 0 passed as the default for "challenge_point".
            get;
            private set;
        }

        /// <summary>
        /// 報酬ID
        /// </summary>
        public string RewardId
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
            // Id is null until it has been parsed, and this throws in that state.
            return Id.ToString();
        }

        /// <summary>
        /// 各々のmodelのシリアライズ実装
        /// </summary>
		/// <returns>The serialize.</returns>
        public string Serialize()
        {
            return CRUDFactory.GetCRUDByModel<MasterGachiRanking>().GetSerializeFromDB(Id);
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
            // A root that is not a JSON object gives null, and the call then changes nothing.
            Dictionary<string, object> objJson = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
            if (objJson != null)
            {
                ParseObject(objJson);
            }
        }

        private void ParseObject(Dictionary<string, object> data)
        {
            // Null data is skipped, so earlier values are kept.
            if (data != null)
            {
                Id = JsonParser.GetString(data, "id", "");
                Title = JsonParser.GetString(data, "title", "");
                Description = JsonParser.GetString(data, "description", "");
                // The mode arrives as text and is mapped onto GachiType with ParseEnumDefault.
                GachiType = JsonParser.ParseEnumDefault<GachiType>(JsonParser.GetString(data, "gachi_type", ""));
                ChallengePoint = JsonParser.GetInt(data, "challenge_point", 0);
                // Only the reward id is kept; no reward record is looked up here.
                RewardId = JsonParser.GetString(data, "reward_id", "");              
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
