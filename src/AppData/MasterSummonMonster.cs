/*
 * Holds one summon monster master record parsed from JSON: rank, attack and level, a list of skill
 * effect references, and several ally and skill filters that each pair an IsAny flag with a type
 * list. ParseObject fills every property from one dictionary in a single pass, building nested
 * lists through the CommonObj parsers and the ally HP rule through the nested HpConstraint.
 * ListMasterSkillEffect turns the skill effect references into full MasterSkillEffect records on
 * first use and caches them until ResetRef clears the cache.
 */
using System.Collections.Generic;

namespace AppData {
	public class MasterSummonMonster : JsonSerializer {
		public string Id { get; private set; }

		public string Title { get; private set; }

		public string Description { get; private set; }

		public string SummonImageId { get; private set; }

		public string SummonAnimationId { get; private set; }

		public RankTypeEnum RankType { get; private set; }

		public int Attack { get; private set; }

		public int Level { get; private set; }

		public bool IsRecipe { get; private set; }

		public bool IsPackageDamage { get; private set; }

		public List<CommonObj.Item> SkillEffectList { get; private set; }

		public bool IsAnySkillAttribute { get; private set; }

		public List<CommonObj.ItemType> SkillAttributeTypeList { get; private set; }

		public bool IsAnySkillAlias { get; private set; }

		public List<CommonObj.ItemType> SkillAliasTypeList { get; private set; }

		public byte AllySurvive { get; private set; }

		public bool IsAnyAllyAttribute { get; private set; }

		public List<CommonObj.ItemType> AllyAttributeTypeList { get; private set; }

		public bool IsAnyAllyStatus { get; private set; }

		public List<CommonObj.ItemType> AllyStatusTypeList { get; private set; }

		public HpConstraint AllyHpObj { get; private set; }

		public bool IsAnyAllyClass { get; private set; }

		public List<CommonObj.Item> AllyClassList { get; private set; }

		/// <summary>
		/// Public backing cache for ListMasterSkillEffect; null means it is not built yet, and code
		/// outside this class can also set or clear it.
		/// </summary>
		public List<MasterSkillEffect> _listMasterSkillEffect;

		public MasterSummonMonster() {
		}
		
		public string GetId() {
			return Id.ToString();
		}
		
		public string Serialize() {
			return CRUDFactory.GetCRUDByModel<MasterSummonMonster>().GetSerializeFromDB(Id);
		}
		
		public void Deserialize(Dictionary<string, object> dict) {
			ParseObject(dict);
		}

		public void Deserialize(string json) {
			// Text that does not parse to a JSON object leaves the instance as it was.
			var responseData = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;

			if(responseData != null) {
				ParseObject(responseData);
			}
		}

		void ParseObject(Dictionary<string, object> data) {
			if(data != null) {
				Id = JsonParser.GetString(data, "id");
				Title = JsonParser.GetString(data, "title");
				Description = JsonParser.GetString(data, "description");
				SummonImageId = JsonParser.GetString(data, "summon_image_id");
				SummonAnimationId = JsonParser.GetString(data, "summon_animation_id");
				RankType = JsonParser.ParseEnumDefault<RankTypeEnum>(JsonParser.GetString(data, "rank_type"));
				Attack = JsonParser.GetInt(data, "attack");
				Level = JsonParser.GetInt(data, "level");
				IsRecipe = JsonParser.GetBool(data, "is_recipe");
				IsPackageDamage = JsonParser.GetBool(data, "is_package_damage");
				SkillEffectList = CommonObj.Item.ParseList(JsonParser.GetListDict(data, "skill_effect_list"));
				IsAnySkillAttribute = JsonParser.GetBool(data, "is_any_skill_attribute");
				SkillAttributeTypeList = CommonObj.ItemType.ParseList(JsonParser.GetListDict(data, "skill_attribute_type_list"));
				IsAnySkillAlias = JsonParser.GetBool(data, "is_any_skill_alias");
				SkillAliasTypeList = CommonObj.ItemType.ParseList(JsonParser.GetListDict(data, "skill_alias_type_list"));
				AllySurvive = JsonParser.GetByte(data, "ally_survive");
				IsAnyAllyAttribute = JsonParser.GetBool(data, "is_any_ally_attribute");
				AllyAttributeTypeList = CommonObj.ItemType.ParseList(JsonParser.GetListDict(data, "ally_attribute_type_list"));
				IsAnyAllyStatus = JsonParser.GetBool(data, "is_any_ally_status");
				AllyStatusTypeList = CommonObj.ItemType.ParseList(JsonParser.GetListDict(data, "ally_status_type_list"));
				// An HpConstraint is always created, even when the key yields null; in that case
				// its constructor leaves ConstraintType and Hp at their defaults.
				AllyHpObj = new HpConstraint(JsonParser.GetDict(data, "ally_hp_obj"));
				IsAnyAllyClass = JsonParser.GetBool(data, "is_any_ally_class");
				AllyClassList = CommonObj.Item.ParseList(JsonParser.GetListDict(data, "ally_class_list"));
			}
		}

		public List<MasterSkillEffect> ListMasterSkillEffect {
			get {
				// Built once: each SkillEffectList id is looked up in the MasterSkillEffect store,
				// and ids with no match are skipped, so the result can be shorter than
				// SkillEffectList or empty. An empty result is still cached. SkillEffectList must
				// already be parsed, or the foreach throws on null.
				if (_listMasterSkillEffect == null) {
					_listMasterSkillEffect = new List<MasterSkillEffect>();
					var crud = CRUDFactory.GetCRUDByModel<MasterSkillEffect>();
					foreach (var item in SkillEffectList) {
						// The id is turned into text for the lookup.
						var master = crud.FindById(item.Id.ToString());
						if (master != null) {
							_listMasterSkillEffect.Add(master);
						}
					}
				}
				return _listMasterSkillEffect;
			}
		}

		public void ResetRef()
		{
			// Forces the next ListMasterSkillEffect read to rebuild the list from the store.
			_listMasterSkillEffect = null;
		}

		public class HpConstraint {
			public FilterConstraintTypeEnum ConstraintType { get; private set; }

			public int Hp { get; private set; }

			public HpConstraint() {
			}

			/// <summary>
			/// A null dictionary leaves both properties at their defaults.
			/// </summary>
			public HpConstraint(Dictionary<string, object> data) {
				if (data != null) {
					ConstraintType = JsonParser.ParseEnumDefault<FilterConstraintTypeEnum>(JsonParser.GetString(data, "constraint_type"));
					Hp = JsonParser.GetInt(data, "hp");
				}
			}

			public static List<HpConstraint> ParseList(List<object> list) {
				var result = new List<HpConstraint>();
				foreach (var item in list) {
					// Each element must be a dictionary or null, since anything else throws
					// InvalidCastException; a null list throws on iteration.
					var data = (Dictionary<string, object>)item;
					var constraint = new HpConstraint(data);
					result.Add(constraint);
				}
				return result;
			}

			public Dictionary<string, object> ToDict() {
				// ConstraintType is stored as the enum value itself, not its name.
				return new Dictionary<string, object> {
					{ "constraint_type", ConstraintType },
					{ "hp", Hp }
				};
			}
			
			public static List<object> ToList(List<HpConstraint> list) {
				var result = new List<object>();
				foreach (var item in list) {
					result.Add(item.ToDict());
				}
				return result;
			}
		}
	}
}
