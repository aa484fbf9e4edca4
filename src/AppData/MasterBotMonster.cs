/*
 * Holds one bot monster's master record: its monster and weapon ids, level, AI personality,
 * behaviour scenarios, target-selection rules, active skills, and the over-limit, rebirth and
 * effort values. Both Deserialize overloads pass a dictionary to ParseObject, which fills every
 * property from snake_case keys. A missing key gives an empty string or zero, and for lists and
 * enums whatever the list and enum parsers return. Serialize does not encode the properties; it
 * asks the CRUD layer for the stored text for Id. MasterMonster resolves MonsterId on first use
 * and caches the result, and IsMaxLevel compares Level against it.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

namespace AppData
{
	/// <summary>
	/// Master bot monster.
	/// </summary>
	public class MasterBotMonster : JsonSerializer
	{
		/// <summary>
		/// id
		/// </summary>
		public string Id
		{
			get;
			private set;	
		}
		/// <summary>
		/// モンスター内部
		/// </summary>
		public string MonsterId 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// レベル
		/// </summary>
		public int Level 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// AI性格
		/// </summary>
		public PersonalityTypeEnum PersonalityType 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// モンスター武器内部
		/// </summary>
		public string MonsterItemId 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// 行動シナリオリスト
		/// </summary>
		public List<MasterEnemy.SkillScenario> SkillScenarios 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// ターゲット選択ルールリスト
		/// </summary>
		public List<MasterEnemy.RuleSelectTarget> RuleSelectTargetList 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// アクティブスキルリスト
		/// </summary>
		public List<CommonObj.Item> ActiveSkillList 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// 限界突破レベル
		/// </summary>
		public int OverLimit 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// 輪廻転生レベル(Atk)
		/// </summary>
		public int RebirthAtk 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// 輪廻転生レベル(Def)
		/// </summary>
		public int RebirthDef 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// 輪廻転生レベル(HP)
		/// </summary>
		public int RebirthHp 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// 輪廻転生レベル(Spd)
		/// </summary>
		public int RebirthSpd 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// 努力値(Atk)
		/// </summary>
		public int EffortAtk 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// 努力値(Def)
		/// </summary>
		public int EffortDef 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// 努力値(HP)
		/// </summary>
		public int EffortHp 
		{ 
			get;
			private set;  
		}
		/// <summary>
		/// 努力値(Spd)
		/// </summary>
		public int EffortSpd 
		{ 
			get;
			private set;  
		}
		public string GetId()
		{
			return this.Id;
		}

		public string Serialize ()
		{
			// Returns what the CRUD store holds for this Id rather than an encoding of the current
			// property values.
			return CRUDFactory.GetCRUDByModel<MasterBotMonster> ().GetSerializeFromDB (this.Id);
		}

		public void Deserialize(Dictionary<string, object> dict) {
			this.ParseObject (dict);
		}

		public void Deserialize(string json)
		{
			// The cast yields null when the JSON root is not an object, and ParseObject then
			// leaves every property unchanged.
			var data = Json.Deserialize (json) as Dictionary<string, object>;
			this.ParseObject (data);
		}

		private void ParseObject(Dictionary<string, object> data)
		{

            // A null dictionary is ignored, so properties keep earlier values or their language
            // defaults: null for strings and lists, zero for ints.
            if (data != null)
			{
			this.Id = JsonParser.GetString(data, "id", string.Empty);
			this.MonsterId = JsonParser.GetString(data, "monster_id", string.Empty);
			this.Level = JsonParser.GetInt(data, "level", 0);
			// The enum is read from the text stored under this exact key and converted by
			// ParseEnumDefault; a missing key passes an empty string to it.
			this.PersonalityType = JsonParser.ParseEnumDefault<PersonalityTypeEnum>(JsonParser.GetString(data, "persionality_type", string.Empty));
			this.MonsterItemId = JsonParser.GetString(data, "monster_item_id", string.Empty);
			// The list fields pass null as the fallback, so what a missing key produces is decided
			// by each ParseList.
			this.SkillScenarios = MasterEnemy.SkillScenario.ParseList(JsonParser.GetListDict(data, "skill_scenarios", null));
			this.RuleSelectTargetList = MasterEnemy.RuleSelectTarget.ParseList(JsonParser.GetListDict(data, "rule_select_target_list", null));
			this.ActiveSkillList = CommonObj.Item.ParseList(JsonParser.GetListDict(data, "active_skill_list", null));
			this.OverLimit = JsonParser.GetInt(data, "overlimit", 0);
			this.RebirthAtk = JsonParser.GetInt(data, "rebirth_atk", 0);
			this.RebirthDef = JsonParser.GetInt(data, "rebirth_def", 0);
			this.RebirthHp = JsonParser.GetInt(data, "rebirth_hp", 0);
			this.RebirthSpd = JsonParser.GetInt(data, "rebirth_spd", 0);
			this.EffortAtk = JsonParser.GetInt(data, "effort_atk", 0);
			this.EffortDef = JsonParser.GetInt(data, "effort_def", 0);
			this.EffortHp = JsonParser.GetInt(data, "effort_hp", 0);
			this.EffortSpd = JsonParser.GetInt(data, "effort_spd", 0);


			}

		}
	
		/// <summary>
		/// Cache for the MasterMonster lookup; null means the record is not resolved yet or was not
		/// found.
		/// </summary>
		private MasterMonster _masterMonster = null;
		public MasterMonster MasterMonster {
			get {
				// A failed lookup leaves the cache null, so the lookup is repeated on every access
				// until a record is found.
				if (this._masterMonster == null)
					this._masterMonster = CRUDFactory.GetCRUDByModel<MasterMonster> ().FindById (this.MonsterId);
				return this._masterMonster;
			}
		}

		/// <summary>
		/// モンスターが現時点で上限レベルかどうか
		/// </summary>
		public bool IsMaxLevel {
			get {
				// Without a matching master monster the bot is reported as not at max level.
				// Example: Level 50 with MaxLevel 50 gives true, and Level 49 gives false.
				if (this.MasterMonster != null) {
					return this.Level >= this.MasterMonster.MaxLevel;
				}
				return false;
			}
		}

		/// <summary>
		/// Clears the cached master monster so that the next access looks it up again by the
		/// current MonsterId.
		/// </summary>
		public void ResetRef ()
		{
			this._masterMonster = null;
		}
	}
}
