/*
 * Holds one gacha box master record: an id, a title, a box type enum and three content lists of
 * monsters, skill jewels and materials. Both Deserialize overloads go through ParseObject, which
 * converts the "box_type" string to BoxTypeEnum and builds each list with the matching nested
 * class's ParseList. The three nested classes share one shape: an id and a count read from a
 * dictionary, a ParseList that maps a list of dictionaries in order, and ToDict and ToList that
 * write the same two keys back. Serialize returns the stored text for Id from the CRUD layer
 * instead of building it from these properties.
 */
using System.Collections.Generic;
using System.Text;

namespace AppData
{
    /// <summary>
    /// app【ガチャ BOX】を格納するクラス
    /// </summary>
    public class MasterGachaBox : JsonSerializer
    {
        /// <summary>
        /// app【ガチャ BOX】を初期化する
        /// </summary>
        public MasterGachaBox()
        {    
        }

        /// <summary>
        /// ガチャ BOXのID
        /// </summary>
        public string Id
        {
            // Null until a dictionary has been parsed; GetId depends on it being set.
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
        /// ボックスの種類
        /// </summary>
        public BoxTypeEnum BoxType
        {
            // Arrives as text, not a number: the "box_type" string is converted by
            // JsonParser.ParseEnumDefault<BoxTypeEnum>.
            get;
            private set;
        }

        /// <summary>
        /// 【ガチャ BOX】モンスター
        /// </summary>
        public List<MasterGachaBox.Monster> MonsterList
        {
            // Null before ParseObject runs; afterwards it holds one Monster per element of
            // "monster_list", in array order.
            get;
            private set;
        }

        /// <summary>
        /// 【ガチャ BOX】スキルジュエル
        /// </summary>
        public List<MasterGachaBox.SkillJewel> SkillJewelList
        {
            get;
            private set;
        }

        /// <summary>
        /// 【ガチャ BOX】素材
        /// </summary>
        public List<MasterGachaBox.Material> MaterialList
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
            // Throws NullReferenceException if called before deserialization, because Id is still
            // null then.
            return Id.ToString();
        }

        /// <summary>
        /// 各々のmodelのシリアライズ実装
        /// </summary>
		/// <returns>The serialize.</returns>
        public string Serialize()
        {
            // Returns the stored serialization for Id from the MasterGachaBox CRUD layer; it does
            // not reflect this object's properties.
            return CRUDFactory.GetCRUDByModel<MasterGachaBox>().GetSerializeFromDB(Id);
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
            // Only a JSON object at the root gets parsed; any other root gives null here and
            // leaves the properties as they were.
            Dictionary<string, object> objJson = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
            if (objJson != null)
            {
                ParseObject(objJson);
            }
        }

        private void ParseObject(Dictionary<string, object> data)
        {
            // Null data is ignored, so earlier values are kept.
            if (data != null)
            {
                Id = JsonParser.GetString(data, "id", "");
                Title = JsonParser.GetString(data, "title", "");
                BoxType = JsonParser.ParseEnumDefault<BoxTypeEnum>(JsonParser.GetString(data, "box_type", ""));
                // Each of the three list keys must hold a list of dictionaries, because each
                // ParseList loops over the value directly and a null list throws.
                MonsterList = Monster.ParseList(JsonParser.GetListDict(data, "monster_list"));
                SkillJewelList = SkillJewel.ParseList(JsonParser.GetListDict(data, "skill_jewel_list"));
                MaterialList = Material.ParseList(JsonParser.GetListDict(data, "material_list"));              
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
        /// A material granted by the box, with its count. Monster and SkillJewel below have the
        /// same fields and conversion methods and differ only in type.
        /// </summary>
        public class Material
        {
            /// <summary>
            /// app【ガチャ BOX】を初期化する
            /// </summary>
            public Material(Dictionary<string, object> data)
            {
                // Null data leaves Id null and Num at zero.
                if (data != null)
                {
                    Id = JsonParser.GetString(data, "id", "");
                    // Read with 0 passed as the default for "num".
                    Num = JsonParser.GetInt(data, "num", 0);
                }
            }

            /// <summary>
            /// 【ガチャ BOX】素材のID
            /// </summary>
            public string Id
            {
                get;
                private set;
            }

            /// <summary>
            /// 素材の数
            /// </summary>
            public int Num
            {
                get;
                private set;
            }

            /// <summary>
            /// Dictionaryのリストから変換
            /// </summary>
            /// <param name="list">Dictionaryのリスト</param>
            /// <returns>モデルのリスト</returns>
            public static List<MasterGachaBox.Material> ParseList(List<object> list)
            {
                List<MasterGachaBox.Material> lst = new List<MasterGachaBox.Material>();

                // One Material per element, in input order; a null element casts to null and
                // produces a Material with Id null and Num 0.
                foreach (object obj in list)
                {
                    // Elements that are not Dictionary<string, object> throw InvalidCastException
                    // here.
                    Dictionary<string, object> dictData = (Dictionary<string, object>)obj;
                    MasterGachaBox.Material material = new MasterGachaBox.Material(dictData);
                    lst.Add(material);
                }
                return lst;
            }

            /// <summary>データを辞書化する。</summary>
            /// <returns>辞書。</returns>
            public Dictionary<string, object> ToDict()
            {
                // Writes the same "id" and "num" keys the constructor reads, with Num boxed as an
                // int. Example: Id "m1" and Num 3 give {"id": "m1", "num": 3}.
                var d = new Dictionary<string, object>();
                d["id"] = Id;
                d["num"] = Num;
                return d;
            }

            /// <summary>データのリストを辞書のリストに変換する。</summary>
            /// <param name="list">変換前データ。</param>
            /// <returns>変換後データ。</returns>
            public static List<object> ToList(List<MasterGachaBox.Material> list)
            {
                var l = new List<object>();
                // Converts in order; a null list or a null entry throws NullReferenceException.
                foreach (MasterGachaBox.Material d in list)
                {
                    l.Add(d.ToDict());
                }
                return l;
            }
        }

        /// <summary>
        /// A monster granted by the box, with how many; it is parsed and written back exactly like
        /// Material.
        /// </summary>
        public class Monster
        {
            /// <summary>
            /// app【ガチャ BOX】を初期化する
            /// </summary>
            public Monster(Dictionary<string, object> data)
            {
                // Null data keeps the defaults: Id null, Num 0.
                if (data != null)
                {
                    Id = JsonParser.GetString(data, "id", "");
                    Num = JsonParser.GetInt(data, "num", 0);
                }
            }

            /// <summary>
            /// 【ガチャ BOX】モンスターのID
            /// </summary>
            public string Id
            {
                get;
                private set;
            }

            /// <summary>
            /// モンスターの数
            /// </summary>
            public int Num
            {
                get;
                private set;
            }

            /// <summary>
            /// Dictionaryのリストから変換
            /// </summary>
            /// <param name="list">Dictionaryのリスト</param>
            /// <returns>モデルのリスト</returns>
            public static List<MasterGachaBox.Monster> ParseList(List<object> list)
            {
                List<MasterGachaBox.Monster> lst = new List<MasterGachaBox.Monster>();

                // Keeps the order of the "monster_list" array; the cast below requires every
                // element to be a dictionary.
                foreach (object obj in list)
                {
                    Dictionary<string, object> dictData = (Dictionary<string, object>)obj;
                    MasterGachaBox.Monster monster = new MasterGachaBox.Monster(dictData);
                    lst.Add(monster);
                }
                return lst;
            }

            /// <summary>データを辞書化する。</summary>
            /// <returns>辞書。</returns>
            public Dictionary<string, object> ToDict()
            {
                // Writes only the two keys the constructor reads, so the output can be parsed back
                // into an equal Monster.
                var d = new Dictionary<string, object>();
                d["id"] = Id;
                d["num"] = Num;
                return d;
            }

            /// <summary>データのリストを辞書のリストに変換する。</summary>
            /// <param name="list">変換前データ。</param>
            /// <returns>変換後データ。</returns>
            public static List<object> ToList(List<MasterGachaBox.Monster> list)
            {
                var l = new List<object>();
                // Empty input gives an empty list; a null list or a null element throws.
                foreach (MasterGachaBox.Monster d in list)
                {
                    l.Add(d.ToDict());
                }
                return l;
            }
        }

        /// <summary>
        /// A skill jewel granted by the box, with its count, using the same parse and write-back
        /// methods as Material and Monster.
        /// </summary>
        public class SkillJewel
        {
            /// <summary>
            /// app【ガチャ BOX】を初期化する
            /// </summary>
            public SkillJewel(Dictionary<string, object> data)
            {
                // Null data leaves Id null and Num 0.
                if (data != null)
                {
                    Id = JsonParser.GetString(data, "id", "");
                    Num = JsonParser.GetInt(data, "num", 0);
                }
            }

            /// <summary>
            /// 【ガチャ BOX】スキルジュエルのID
            /// </summary>
            public string Id
            {
                get;
                private set;
            }

            /// <summary>
            /// スキルジュエルの数
            /// </summary>
            public int Num
            {
                get;
                private set;
            }

            /// <summary>
            /// Dictionaryのリストから変換
            /// </summary>
            /// <param name="list">Dictionaryのリスト</param>
            /// <returns>モデルのリスト</returns>
            public static List<MasterGachaBox.SkillJewel> ParseList(List<object> list)
            {
                List<MasterGachaBox.SkillJewel> lst = new List<MasterGachaBox.SkillJewel>();

                // Empty input gives an empty list; a non-dictionary element throws
                // InvalidCastException at the cast.
                foreach (object obj in list)
                {
                    Dictionary<string, object> dictData = (Dictionary<string, object>)obj;
                    MasterGachaBox.SkillJewel skillJewel = new MasterGachaBox.SkillJewel(dictData);
                    lst.Add(skillJewel);
                }
                return lst;
            }

            /// <summary>データを辞書化する。</summary>
            /// <returns>辞書。</returns>
            public Dictionary<string, object> ToDict()
            {
                // Only "id" and "num" are written, matching what the constructor reads.
                var d = new Dictionary<string, object>();
                d["id"] = Id;
                d["num"] = Num;
                return d;
            }

            /// <summary>データのリストを辞書のリストに変換する。</summary>
            /// <param name="list">変換前データ。</param>
            /// <returns>変換後データ。</returns>
            public static List<object> ToList(List<MasterGachaBox.SkillJewel> list)
            {
                var l = new List<object>();
                // Produces one dictionary per jewel, in the order given.
                foreach (MasterGachaBox.SkillJewel d in list)
                {
                    l.Add(d.ToDict());
                }
                return l;
            }
        }
    }
}
