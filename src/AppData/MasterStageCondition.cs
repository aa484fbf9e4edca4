/*
 * Holds a stage condition record listing which attributes, rarities, classes and monsters may
 * appear, filled by ParseObject from JSON text or a parsed dictionary. ClassIds and MonsterIds map
 * the item lists to their Ids and cache the result until ResetRef clears it. RarityList returns
 * the rarity list sorted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


namespace AppData 
{
	/// <summary>
	/// MasterStageConditionモデル
	/// </summary>
	public class MasterStageCondition : JsonSerializer
	{
		/// <summary>
		/// id
		/// </summary>
		public string Id { get; private set; }

		/// <summary>
		/// タイトル
		/// </summary>
		public string Title { get; private set; }

		/// <summary>
		/// 説明
		/// </summary>
		public string Description { get; private set; }

		/// <summary>
		/// 出現可能属性
		/// </summary>
		public List<AttributeTypeEnum> AttributeTypeList { get; private set;}

		/// <summary>
		/// 出現可能レア
		/// </summary>
		public List<RarityTypeEnum> RarityTypeList { get; private set;}

		/// <summary>
		/// 出現可能クラス
		/// </summary>
		public List<CommonObj.Item> ClassList { get; private set;}

		/// <summary>
		/// 出現可能モンスター
		/// </summary>
		public List<CommonObj.Item> MonsterList { get; private set;}

		/// <summary>
		/// IDを取得
		/// </summary>
		public string GetId()
		{
			return Id.ToString();
		}

		/// <summary>
		/// DBを参照して、Serializeした情報を生成
		/// </summary>
		public string Serialize()
		{
			return CRUDFactory.GetCRUDByModel<MasterStageCondition>().GetSerializeFromDB(Id);
		}

		/// <summary>
		/// Dictionaryを参照して、Deserializeする
		/// </summary>
		public void Deserialize(Dictionary<string,object> dict)
		{
			ParseObject(dict);
		}

		/// <summary>
		/// JSONを参照して、Deserializeする
		/// </summary>
		public void Deserialize(string json)
		{
			Dictionary<string,object> dict = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
			if(dict != null)
			{
				ParseObject(dict);
			}
		}

		/// <summary>
		/// データを解析する
		/// </summary>
		private void ParseObject(Dictionary<string, object> data)
		{
			if (data != null)
			{
				this.Id = JsonParser.GetString(data, "id", string.Empty);
				this.Title = JsonParser.GetString(data, "title", string.Empty);
				this.Description = JsonParser.GetString(data, "description", string.Empty);
				this.AttributeTypeList = JsonParser.GetListEnum<AttributeTypeEnum>(data, "attribute_type_list");
				this.RarityTypeList = JsonParser.GetListEnum<RarityTypeEnum>(data, "rarity_type_list");
				this.ClassList = CommonObj.Item.ParseList(JsonParser.GetListDict(data, "class_list"));
				this.MonsterList = CommonObj.Item.ParseList(JsonParser.GetListDict(data, "monster_list"));
			}
		}

        public List<RarityTypeEnum> RarityList
        {
            get
            {
                List<RarityTypeEnum> list = this.RarityTypeList;
                // Sorts the stored RarityTypeList in place and returns that same list, so reading
                // RarityList also reorders RarityTypeList. The order follows the enum's underlying
                // values.
                list.Sort();
                return list;
            }
        }

        private List<string> _classIds;
        public List<string> ClassIds
        {
            get
            {
                if (_classIds == null)
                {
                    // Built once from ClassList, keeping its order and duplicates. Later changes
                    // to ClassList are not seen until ResetRef.
                    _classIds = ClassList.Select(s => s.Id).ToList();
                }
                return _classIds;
            }
        }

        private List<string> _monsterIds;
        public List<string> MonsterIds
        {
            get
            {
                if (_monsterIds == null)
                {
                    _monsterIds = MonsterList.Select(s => s.Id).ToList();
                }
                return _monsterIds;
            }
        }

        /// <summary>
        /// Clears both id caches; RarityList keeps no cache and needs no reset. Call this after
        /// deserializing into an existing instance, because ParseObject leaves the caches in place.
        /// </summary>
        public void ResetRef()
        {
            _monsterIds = null;
            _classIds = null;
        }
    }
}
