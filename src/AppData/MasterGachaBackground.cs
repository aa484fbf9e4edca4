/*
 * Holds one gacha background master record read from a JSON object: an id, a title and a list of
 * priority entries, each built by the nested class from its own dictionary. Both Deserialize
 * overloads funnel into ParseObject, which fills the properties in one pass. Serialize does not
 * build text from these properties; it asks the CRUD layer for the stored text under Id. Each
 * priority entry can look up its two monster records on first access and keeps them until its own
 * ResetRef clears them. Setters are private, so parsing is the only way values change.
 */
using System.Collections.Generic;
using System.Text;

namespace AppData
{
    /// <summary>
    /// app【ガチャ背景】を格納するクラス
    /// </summary>
    public class MasterGachaBackground : JsonSerializer
    {
        /// <summary>
        /// app【ガチャ背景】を初期化する
        /// </summary>
        public MasterGachaBackground()
        {    
        }

        /// <summary>
        /// ガチャのバックグラウンドのID
        /// </summary>
        public string Id
        {
            // Null until ParseObject runs; it is then set from the "id" key, with "" passed as the
            // default.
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
        /// 優先度付けガチャ背景
        /// </summary>
        public List<MasterGachaBackground.PriorityGachaBackground> PriorityList
        {
            // Keeps the order of the "priority_list" array as parsed; nothing here sorts it by
            // priority.
            get;
            private set;
        }

        /// <summary>
        /// Idを返却します
        /// </summary>
        /// <returns></returns>
        public string GetId()
        {
            // Id must already be set: before any deserialization it is null, and calling ToString
            // on it throws NullReferenceException.
            return Id.ToString();
        }

        /// <summary>
        /// 各々のmodelのシリアライズ実装
        /// </summary>
		/// <returns>The serialize.</returns>
        public string Serialize()
        {
            // The text comes from the store, looked up by Id, so it reflects the record held under
            // that id rather than this instance's property values.
            return CRUDFactory.GetCRUDByModel<MasterGachaBackground>().GetSerializeFromDB(Id);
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
            // The as cast yields null when the JSON root is not an object, for example a top-level
            // array, and the properties then keep their previous values.
            Dictionary<string, object> objJson = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
            if (objJson != null)
            {
                ParseObject(objJson);
            }
        }

        private void ParseObject(Dictionary<string, object> data)
        {
            // A null dictionary leaves every property unchanged rather than resetting it.
            if (data != null)
            {
                Id = JsonParser.GetString(data, "id", "");
                Title = JsonParser.GetString(data, "title", "");
                // The value under "priority_list" is handed to ParseList, which loops over it
                // directly, so it must be a non-null list of dictionaries.
                PriorityList = PriorityGachaBackground.ParseList(JsonParser.GetListDict(data, "priority_list"));              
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

        /// <summary>
        /// One entry of a background's priority list: ten values read from a dictionary, a ToDict
        /// that writes them back under the same key names, and on-demand lookups of the two
        /// monsters it names.
        /// </summary>
        public class PriorityGachaBackground
        {
            /// <summary>
            /// app【ガチャ背景】を初期化する
            /// </summary>
            public PriorityGachaBackground(Dictionary<string, object> data)
            {
                // With null data every string stays null and every flag stays false.
                if (data != null)
                {
                    LoopType = JsonParser.GetString(data, "loop_type", "");
                    BannerId = JsonParser.GetString(data, "banner_id", "");
                    Comment = JsonParser.GetString(data, "comment", "");
                    MonsterId = JsonParser.GetString(data, "monster_id", "");
                    OriginalMonsterId = JsonParser.GetString(data, "original_monster_id", "");
                    URL = JsonParser.GetString(data, "url", "");
                    IsShowDetail = JsonParser.GetBool(data, "is_show_detail");
                    PageId = JsonParser.GetString(data, "page_id", "");
                    IsShowMonsterInfo = JsonParser.GetBool(data, "is_show_monster_info");
                    IsShowButtonSpecialShop = JsonParser.GetBool(data, "is_show_button_special_shop");
                   
                }
            }

            /// <summary>
            /// ガチャ背景ループの種類ID
            /// </summary>
            public string LoopType
            {
                get;
                private set;
            }

            /// <summary>
            /// バナーID
            /// </summary>
            public string BannerId
            {
                get;
                private set;
            }

            /// <summary>
            /// 吹き出しコメント
            /// </summary>
            public string Comment
            {
                get;
                private set;
            }

            /// <summary>
            /// 元モンスターID
            /// </summary>
            public string OriginalMonsterId
            {
                get;
                private set;
            }

            /// <summary>
            /// モンスターID (右側に表示するモンスター)
            /// </summary>
            public string MonsterId
            {
                get;
                private set;
            }

            /// <summary>
            /// 詳細ボタンの遷移先URL
            /// </summary>
            public string URL
            {
                get;
                private set;
            }

            /// <summary>
            /// 詳細ボタンを表示するならtrue
            /// </summary>
            public bool IsShowDetail
            {
                get;
                private set;
            }

            /// <summary>
            /// 遷移先のページID
            /// </summary>
            public string PageId
            {
                get;
                private set;
            }

            /// <summary>
            /// モンスター詳細ボタンを表示するならtrue
            /// </summary>
            public bool IsShowMonsterInfo
            {
                get;
                private set;
            }

            /// <summary>
            /// 特設ショップの表示
            /// </summary>
            public bool IsShowButtonSpecialShop
            {
                get;
                private set;
            }

            /// <summary>
            /// Dictionaryのリストから変換
            /// </summary>
            /// <param name="list">Dictionaryのリスト</param>
            /// <returns>モデルのリスト</returns>
            public static List<MasterGachaBackground.PriorityGachaBackground> ParseList(List<object> list)
            {
                List<MasterGachaBackground.PriorityGachaBackground> lst = new List<MasterGachaBackground.PriorityGachaBackground>();

                // Builds one entry per element, in input order; a null list throws when the loop
                // starts.
                foreach (object obj in list)
                {
                    // Direct cast: an element that is not a Dictionary<string, object> throws
                    // InvalidCastException, while a null element casts to null and yields an entry
                    // holding only defaults.
                    Dictionary<string, object> dictData = (Dictionary<string, object>)obj;
                    MasterGachaBackground.PriorityGachaBackground priorityGachaBackground = new MasterGachaBackground.PriorityGachaBackground(dictData);
                    lst.Add(priorityGachaBackground);
                }
                return lst;
            }

            /// <summary>データを辞書化する。</summary>
            /// <returns>辞書。</returns>
            public Dictionary<string, object> ToDict()
            {
                // Uses the same key names the constructor reads, so the result has the shape the
                // constructor expects; flags are stored as boxed bools.
                var d = new Dictionary<string, object>();
                d["loop_type"] = LoopType;
                d["banner_id"] = BannerId;
                d["comment"] = Comment;
                d["monster_id"] = MonsterId;
                d["original_monster_id"] = OriginalMonsterId;
                d["url"] = URL;
                d["is_show_detail"] = IsShowDetail;
                d["page_id"] = PageId;
                d["is_show_monster_info"] = IsShowMonsterInfo;
                d["is_show_button_special_shop"] = IsShowButtonSpecialShop;
                return d;
            }

            /// <summary>データのリストを辞書のリストに変換する。</summary>
            /// <param name="list">変換前データ。</param>
            /// <returns>変換後データ。</returns>
            public static List<object> ToList(List<MasterGachaBackground.PriorityGachaBackground> list)
            {
                var l = new List<object>();
                // Maps each entry through ToDict in order; a null list or a null entry throws
                // NullReferenceException.
                foreach (MasterGachaBackground.PriorityGachaBackground d in list)
                {
                    l.Add(d.ToDict());
                }
                return l;
            }

            /// <summary>
            /// Cache for the MasterMonster property; filled on the first lookup that finds a record
            /// and cleared by ResetRef.
            /// </summary>
            private MasterMonster _masterMonster = null;

            /// <summary>
            /// 右側に表示するモンスター
            /// </summary>
            public MasterMonster MasterMonster
            {
                get
                {
                    // Queries only when nothing is cached and MonsterId is non-empty. If FindById
                    // returns null, nothing is cached and the next access queries again. An empty
                    // MonsterId gives null without any lookup.
                    if (this._masterMonster == null && !string.IsNullOrEmpty(MonsterId))
                    {
                        this._masterMonster = CRUDFactory.GetCRUDByModel<MasterMonster>().FindById(MonsterId);
                    }
                    return this._masterMonster;
                }
            }

            private MasterMonster _originalMonster = null;

            /// <summary>
            /// 左側に表示するモンスター
            /// </summary>
            public MasterMonster OriginalMonster
            {
                get
                {
                    // Same caching as MasterMonster, but keyed by OriginalMonsterId and kept in
                    // its own field, so filling or clearing one cache does not touch the other.
                    if (this._originalMonster == null && !string.IsNullOrEmpty(OriginalMonsterId))
                    {
                        this._originalMonster = CRUDFactory.GetCRUDByModel<MasterMonster>().FindById(OriginalMonsterId);
                    }
                    return this._originalMonster;
                }
            }

            /// <summary>
            /// Drops both cached monsters, so the next read of either property queries the CRUD
            /// layer again.
            /// </summary>
            public void ResetRef()
            {
                _originalMonster = null;
                _masterMonster = null;
            }
        }
    }
}
