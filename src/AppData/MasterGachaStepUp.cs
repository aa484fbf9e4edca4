/*
 * Holds one step-up gacha master record: an id, a title, a description, a per-step list parsed as
 * CommonObj.ItemNum entries, an end-step type and a priority. Both Deserialize overloads end in
 * ParseObject, which sets every property together. Serialize fetches the stored text for Id from
 * the CRUD layer. No lookups are cached, so ResetRef has nothing to clear.
 */
using System.Collections.Generic;
using System.Text;

namespace AppData
{
    /// <summary>
    /// app【ガチャランクアップ】を格納するクラス
    /// </summary>
    public class MasterGachaStepUp : JsonSerializer
    {
        /// <summary>
        /// app【ガチャランクアップ】を初期化する
        /// </summary>
        public MasterGachaStepUp()
        {    
        }

        /// <summary>
        /// 【ガチャランクアップ】ID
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
        /// 説明
        /// </summary>
        public string Description
        {
            get;
            private set;
        }

        /// <summary>
        /// 各ステップの詳細
        /// </summary>
        public List<CommonObj.ItemNum> StepInfoList
        {
            // Keeps the order of "step_info_list"; nothing here sorts or checks it.
            get;
            private set;
        }

        /// <summary>
        /// 最終ステップ種類
        /// </summary>
        public EndStepTypeEnum EndStepType
        {
            get;
            private set;
        }

        /// <summary>
        /// 優先順位
        /// </summary>
        public int Priority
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
            // Throws NullReferenceException before deserialization, because Id is still null then.
            return Id.ToString();
        }

        /// <summary>
        /// 各々のmodelのシリアライズ実装
        /// </summary>
		/// <returns>The serialize.</returns>
        public string Serialize()
        {
            // The result comes from data stored under Id, not from these properties.
            return CRUDFactory.GetCRUDByModel<MasterGachaStepUp>().GetSerializeFromDB(Id);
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
            // JSON whose root is not an object yields null and is ignored.
            Dictionary<string, object> objJson = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
            if (objJson != null)
            {
                ParseObject(objJson);
            }
        }

        private void ParseObject(Dictionary<string, object> data)
        {
            // Null data leaves every property as it was.
            if (data != null)
            {
                Id = JsonParser.GetString(data, "id", "");
                Title = JsonParser.GetString(data, "title", "");
                Description = JsonParser.GetString(data, "description", "");
                StepInfoList = CommonObj.ItemNum.ParseList(JsonParser.GetListDict(data, "step_info_list"));
                // The end step type is read as text and converted by
                // ParseEnumDefault<EndStepTypeEnum>.
                EndStepType = JsonParser.ParseEnumDefault<EndStepTypeEnum>(JsonParser.GetString(data, "end_step_type", ""));
                Priority = JsonParser.GetInt(data, "priority", 0);              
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
