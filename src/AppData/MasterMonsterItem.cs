/*
 * Models a monster item master record and resolves the records it points to. ParseObject fills the
 * plain fields from a dictionary. It keeps passive effects only as integer ids and the category
 * only as a string id. On first read, the ListMasterPassiveEffect and MasterMonsterItemCategory
 * properties turn those ids into master objects through the CRUD layer and cache them in private
 * fields. IsContainStateTolerance and MasterMonsterItemCategoryName build on those two properties.
 * ResetRef drops both caches, so the next read queries again.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using System.Linq;
 

namespace AppData {
	/// <summary>
	/// モンスターアイテムデータ
	/// </summary>
    public class MasterMonsterItem  : JsonSerializer  {

		//=============
		// properties
		//=============
		public string Id { get; private set;}
		public string Title { get; private set;}
		public string Description { get; private set;}
        /// <summary>
        /// アイコン
        /// </summary>
        /// <value>The icon identifier.</value>
        public string IconId { get; private set; }
        public List<PassiveEffect> PassiveEffectList { get; private set; }
        /// <summary>
        /// Cache behind ListMasterPassiveEffect. Null means the list has not been built yet, and
        /// ResetRef sets it back to null.
        /// </summary>
        private List<MasterPassiveEffect> _listMasterPassiveEffect;
        public bool IsLimitActionTime { get; private set; }

        /// <summary>
        /// 和和交換所に表示するかしないか フラグ
        /// </summary>
        public bool IsNotShowInEvrarioExchange { get; private set; }

        /// <summary>
        /// 和和ポイントの値段
        /// </summary>
        public int EvraRioPointPrice { get; private set; }
        /// <summary>
        /// 優先度
        /// </summary>
        /// <value>The priority.</value>
        public int Priority { get; private set; }
        /// <summary>
        /// カテゴリID
        /// </summary>
        public string ItemCategoryId { get; private set; }
        /// <summary>
        /// カテゴリマスター
        /// </summary>
        private MasterMonsterItemCategory _masterMonsterItemCategory;

		/// <summary>
		/// Class constructor.
		/// </summary>
		public MasterMonsterItem() {
			
		}

        public string GetId()
		{
            return Id.ToString();
		}
		
		public string Serialize() {
		    return CRUDFactory.GetCRUDByModel<MasterMonsterItem>().GetSerializeFromDB(Id);
		}

		public void Deserialize(Dictionary<string, object> dict) {
			ParseObject (dict);
		}

        public void Deserialize(string json)
        {
            var dict = Json.Deserialize(json) as Dictionary<string, object>;
            if (dict != null)
                ParseObject(dict);
        }
        private void ParseObject(Dictionary<string, object> data)
		{
			if (data != null) {
			Id = JsonParser.GetString(data, "id", string.Empty);
			Title = JsonParser.GetString(data, "title", string.Empty);
			Description = JsonParser.GetString(data, "description", string.Empty);
            PassiveEffectList = PassiveEffect.ParseList(JsonParser.GetListDict(data, "passive_effect_list", null));
            IsLimitActionTime = JsonParser.GetBool(data, "is_limit_action_time", false);
                // The price is read from the wai_wai_point_price key, which does not match the
                // property name.
                EvraRioPointPrice = JsonParser.GetInt(data, "wai_wai_point_price", 0);
                IsNotShowInEvrarioExchange = JsonParser.GetBool(data, "is_not_show_in_evrario_exchange", false);
                IconId = JsonParser.GetString (data, "icon_id", string.Empty);
                Priority = JsonParser.GetInt (data, "priority", 0);
                // The category id comes from master_monster_item_catalogue_id. An empty value
                // stops MasterMonsterItemCategory from looking anything up.
                ItemCategoryId = JsonParser.GetString (data, "master_monster_item_catalogue_id", string.Empty);
			}
		}

        /// <summary>
        /// アイテムの効果のマスターリストを取得
        /// </summary>
        public List<MasterPassiveEffect> ListMasterPassiveEffect
        {
            get
            {
                // The list is built once. After the first read it stays cached until ResetRef,
                // even when it is empty, so later changes to stored passive effects are not seen.
                if (_listMasterPassiveEffect == null)
                {
                    _listMasterPassiveEffect = new List<MasterPassiveEffect>();
                    foreach (PassiveEffect item in PassiveEffectList)
                    {
                        // Ids are stored as ints but looked up as strings, so id 12 becomes "12".
                        // Effects the lookup cannot find are skipped, so the result can be shorter
                        // than PassiveEffectList.
                        MasterPassiveEffect masterPassiveEffect = CRUDFactory.GetCRUDByModel<MasterPassiveEffect>().FindById(item.Id.ToString());
                        if (masterPassiveEffect != null) {
                            _listMasterPassiveEffect.Add(masterPassiveEffect);
                        }
                    }
                }
                return _listMasterPassiveEffect;
            }

        }

        /// <summary>
        /// 状態異常耐性を含むか
        /// </summary>
        public bool IsContainStateTolerance
        {
            get
            {
                // Reading this triggers the lazy load above, so the first call may query the CRUD
                // layer once for every passive effect.
                return ListMasterPassiveEffect.Where(s => s.EffectType == PassiveEffectTypeEnum.STATE_TOLERANCE).Count() > 0;
            }
        }

        /// <summary>
        /// カテゴリーマスター
        /// </summary>
        public MasterMonsterItemCategory MasterMonsterItemCategory
        {
            get
            {
                // Unlike the effect list, a null lookup result is not remembered, so a missing
                // category is queried again on every read.
                if (_masterMonsterItemCategory == null && !string.IsNullOrEmpty(ItemCategoryId))
                {
                    _masterMonsterItemCategory = CRUDFactory.GetCRUDByModel<MasterMonsterItemCategory>().FindById(ItemCategoryId);
                }
                return _masterMonsterItemCategory;
            }
        }

        /// <summary>
        /// カテゴリマスター名
        /// </summary>
        public string MasterMonsterItemCategoryName
        {
            get 
            {
                // Returns an empty string when there is no category id or when the lookup finds
                // nothing.
                if (MasterMonsterItemCategory != null)
                {
                 	return MasterMonsterItemCategory.Title;   
                }
                return string.Empty;
            }
        }

        public void ResetRef()
        {
            _listMasterPassiveEffect = null;
            _masterMonsterItemCategory = null;
        }

        /// <summary>
        /// Holds only the integer id of one passive effect; ListMasterPassiveEffect resolves the
        /// master effect itself.
        /// </summary>
        public class PassiveEffect
        {
            public PassiveEffect()
            {
            }
            public PassiveEffect(Dictionary<string, object> data)
            {
                if (data != null)
                {
                    // A null dictionary, which a null list element produces, leaves Id at 0.
                    Id = JsonParser.GetInt(data, "id", 0);
                }
            }
            public int Id { get; private set; }
            public static List<PassiveEffect> ParseList(List<object> list)
            {
                List<PassiveEffect> deckList = new List<PassiveEffect>();
                // Each element must be a Dictionary<string, object>, or the cast throws
                // InvalidCastException. For example, {"id":5} yields Id 5.
                foreach (var pattern in list)
                {
                    var data = (Dictionary<string, object>)pattern;
                    var detail = new PassiveEffect(data);
                    deckList.Add(detail);
                }
                return deckList;
            }
            public Dictionary<string, object> ToDict()
            {
                return new Dictionary<string, object>() { { "id", Id } };
            }
            public static List<object> ToList(List<PassiveEffect> list)
            {
                List<object> data = new List<object>();
                foreach (var Member in list)
                {
                    data.Add(Member.ToDict());
                }
                return data;
            }
        }
    }
}
