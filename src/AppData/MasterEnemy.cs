/*
 * Holds one enemy's master record built from a JSON object. Both Deserialize overloads feed
 * ParseObject, which fills the scalar stats and turns four nested arrays into lists of the nested
 * RoulettePoint, PassiveSkill, SkillScenario and RuleSelectTarget types. Related master records
 * (monster, special skill, roulette skills, passive skills) are fetched through CRUDFactory the
 * first time their property is read, then cached in private fields. ResetRef drops those caches so
 * the next read queries again; parsing again does not clear them by itself. Serialize does not
 * rebuild JSON from the fields but asks the CRUD layer for the stored text under Id.
 */
using MiniJSON;
using System;
using System.Collections.Generic;
namespace AppData
{
    public class MasterEnemy : JsonSerializer
    {
        public MasterEnemy() { }


		public string Id {get; private set;}

		public string Title {get; private set;}

		public string Serif {get; private set;}

		public string MonsterId {get; private set;}

		public int Hp {get; private set;}

		public int Atk {get; private set;}

		public int Def {get; private set;}

		public int Speed {get; private set;}

		public int Speed2 {get; private set;}

		public int Speed3 {get; private set;}

		public ushort Level {get; private set;}

		public int HpGause {get; private set;}


		public List<RoulettePoint> RoulettePointList {get; private set;}

		public List<PassiveSkill> PassiveSkillList {get; private set;}

		public string SpecialSkillId {get; private set;}

		public string SpecialSkillSpeech {get; private set;}

		/// <summary>
		/// Unlike the fields above, these three have public setters, so code outside the class can
		/// replace them after parsing.
		/// </summary>
		public List<SkillScenario> SkillScenarios {get;set;}

		public List<RuleSelectTarget> RuleSelectTargetList {get;set;}

		public int DegreeOfDifficulty {get;set;}


		/// <summary>
		/// Id is assigned only by ParseObject, so calling this on a freshly constructed instance
		/// dereferences null and throws.
		/// </summary>
		public string GetId() 
		{
			return Id.ToString();
		}

		public string Serialize()
		{
			// Returns whatever the CRUD store holds for this Id, so values changed through the
			// public setters are not reflected in the result.
			return CRUDFactory.GetCRUDByModel<MasterEnemy>().GetSerializeFromDB(Id);
		}

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        /// <summary>
        /// When the parsed result is not a Dictionary&lt;string, object&gt;, the as cast yields
        /// null and the instance is left unchanged.
        /// </summary>
        public void Deserialize(string json)
        {
            var dict = Json.Deserialize(json) as Dictionary < string, object>;
            if (dict != null) ParseObject(dict);
        }

        /// <summary>
        /// The third argument of each JsonParser call is the fallback value: empty string for text
        /// and 0 for numbers. The four list keys pass null as their fallback straight into
        /// ParseList, which iterates its argument, so those keys are expected to be present.
        /// </summary>
        private void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
				Id = JsonParser.GetString(data, "id", string.Empty);

				Title = JsonParser.GetString(data, "title", string.Empty);

				Serif = JsonParser.GetString(data, "serif", string.Empty);

				MonsterId = JsonParser.GetString(data, "monster_id", string.Empty);

				Hp = JsonParser.GetInt(data, "hp", 0);

				Atk = JsonParser.GetInt(data, "atk", 0);

				Def = JsonParser.GetInt(data, "def", 0);

				Speed = JsonParser.GetInt(data, "speed", 0);

				Speed2 = JsonParser.GetInt(data, "speed_2", 0);

				Speed3 = JsonParser.GetInt(data, "speed_3", 0);

				Level = JsonParser.GetUshort(data, "level", 0);

				HpGause = JsonParser.GetInt(data, "hp_gause", 0);


				RoulettePointList = RoulettePoint.ParseList(JsonParser.GetListDict(data, "roulette_point_list",null));

				PassiveSkillList = PassiveSkill.ParseList(JsonParser.GetListDict(data, "passive_skill_list",null));

				SpecialSkillId = JsonParser.GetString(data, "special_skill_id", string.Empty);

				SpecialSkillSpeech = JsonParser.GetString(data, "special_skill_speech", string.Empty);

				// This is the only numeric field whose fallback is 1 rather than 0.
				DegreeOfDifficulty = JsonParser.GetInt(data, "degree_of_difficulty", 1);

				SkillScenarios = SkillScenario.ParseList(JsonParser.GetListDict(data, "skill_scenarios",null));

				RuleSelectTargetList = RuleSelectTarget.ParseList(JsonParser.GetListDict(data, "rule_select_target_list",null));
			}
		}


        /// <summary>
        /// A cached value sticks only once FindById returns non-null; an unresolved MonsterId is
        /// looked up again on every read.
        /// </summary>
        private MasterMonster _masterMonster = null;
		public MasterMonster MasterMonster 
		{
			get 
			{
				if (_masterMonster == null)
				{
					_masterMonster = CRUDFactory.GetCRUDByModel<MasterMonster>().FindById(MonsterId.ToString());
				}
				return _masterMonster;
			}
		}
			
        private MasterSkill _masterSkillSpecial = null;
		/// <summary>
		/// The setter overrides the cached skill; setting null makes the next read look up
		/// SpecialSkillId again.
		/// </summary>
		public MasterSkill MasterSkillSpecial 
		{
			get 
			{
				if (_masterSkillSpecial == null)
				{
					_masterSkillSpecial = CRUDFactory.GetCRUDByModel<MasterSkill>().FindById(SpecialSkillId);
				}
				return _masterSkillSpecial;
			}
			set
			{
				_masterSkillSpecial = value;
			}
		}

        private List<MasterSkill> _lstMasterSkill = null;
		/// <summary>
		/// Builds one MasterSkill per roulette point in list order, skips ids that FindById cannot
		/// resolve, and keeps duplicates. For example, points with skill ids A, B, A where B is
		/// unknown yield [A, A]. An empty result is still cached, so it is not rebuilt until
		/// ResetRef.
		/// </summary>
		public List<MasterSkill> ListMasterSkill
		{
			get 
			{
				if (_lstMasterSkill == null)
				{
					_lstMasterSkill = new List<MasterSkill>();
					foreach (var elem in RoulettePointList)
					{
						MasterSkill item = CRUDFactory.GetCRUDByModel<MasterSkill>().FindById(elem.SkillId);
						if(item != null)
						{
							_lstMasterSkill.Add(item);
						}
					}
				}
				return _lstMasterSkill;
			}
		}
			
        private List<MasterPassiveSkill> _lstMasterPassive = null;
		/// <summary>
		/// Resolves each PassiveSkill id the same way as ListMasterSkill: unresolved ids are
		/// dropped, order and duplicates are kept, and the list is built once.
		/// </summary>
		public List<MasterPassiveSkill> ListMasterPassive
		{
			get 
			{
				if (_lstMasterPassive == null)
				{
					_lstMasterPassive = new List<MasterPassiveSkill>();
					foreach (var elem in PassiveSkillList)
					{
						MasterPassiveSkill item = CRUDFactory.GetCRUDByModel<MasterPassiveSkill>().FindById(elem.Id);
						if(item != null)
						{
							_lstMasterPassive.Add(item);
						}
					}
				}
				return _lstMasterPassive;
			}
		}

		/// <summary>
		/// The per-item caches inside RoulettePoint and PassiveSkill are separate objects and are
		/// not cleared here.
		/// </summary>
		public void ResetRef()
		{
			_lstMasterPassive = null;
			_lstMasterSkill = null;
			_masterSkillSpecial = null;
			_masterMonster = null;
		}

        /// <summary>
        /// Pairs a skill id with a point value. Built from a null dictionary, SkillId stays null
        /// and Point stays 0, unlike the empty-string fallback used for a missing key.
        /// </summary>
        public class RoulettePoint
        {
			public RoulettePoint() { }

			public RoulettePoint(Dictionary<string, System.Object> data)
			{
                if (data != null)
                {
					SkillId = JsonParser.GetString(data, "skill_id", string.Empty);

					Point = JsonParser.GetInt(data, "point", 0);

				}				
			}


			public string SkillId {get; private set;}

			public int Point {get; private set;}


        	/// <summary>
        	/// Each element is cast directly to Dictionary&lt;string, object&gt;, so a
        	/// non-dictionary element throws InvalidCastException. A null element yields an item
        	/// with default values.
        	/// </summary>
        	public static List<RoulettePoint> ParseList(List<object> list)
			{
				List<RoulettePoint> lstItem = new List<RoulettePoint>();
				foreach (object objInList in list)
				{
					Dictionary<String, System.Object> data = (Dictionary<String, System.Object>)objInList;
					RoulettePoint item = new RoulettePoint(data);
					lstItem.Add(item);
				}
				return lstItem;
			}

			/// <summary>
			/// Uses the same keys the constructor reads, so ToList output can go back through
			/// ParseList to rebuild equal items.
			/// </summary>
			public Dictionary<string, System.Object> ToDict()
			{
				Dictionary<string, System.Object> data = new Dictionary<string, System.Object>
				{

				{"skill_id", SkillId},

				{"point", Point},
				};
				return data;
			}

			public static List<object> ToList(List<RoulettePoint> list) {
				List<object> lstResult = new List<object>();
				foreach (var val in list)
				{
					lstResult.Add(val.ToDict());
				}
				return lstResult;
			}

			/// <summary>
			/// Cached on first non-null lookup of SkillId; MasterEnemy.ResetRef does not reach this
			/// field.
			/// </summary>
			private MasterSkill _masterSkill = null;
			public MasterSkill MasterSkill 
			{
				get 
				{
					if (_masterSkill == null)
					{
						_masterSkill = CRUDFactory.GetCRUDByModel<MasterSkill>().FindById(SkillId);
					}
					return _masterSkill;
				}
			}
        }

        /// <summary>
        /// Wraps a single passive-skill id; a null dictionary leaves Id null.
        /// </summary>
        public class PassiveSkill
        {
			public PassiveSkill() { }

			public PassiveSkill(Dictionary<string, System.Object> data)
			{
                if (data != null)
                {
					Id = JsonParser.GetString(data, "id", string.Empty);

				}				
			}


			public string Id {get; private set;}


        	public static List<PassiveSkill> ParseList(List<object> list)
			{
				List<PassiveSkill> lstItem = new List<PassiveSkill>();
				foreach (object objInList in list)
				{
					Dictionary<String, System.Object> data = (Dictionary<String, System.Object>)objInList;
					PassiveSkill item = new PassiveSkill(data);
					lstItem.Add(item);
				}
				return lstItem;
			}

			public Dictionary<string, System.Object> ToDict()
			{
				Dictionary<string, System.Object> data = new Dictionary<string, System.Object>
				{

				{"id", Id},
				};
				return data;
			}

			public static List<object> ToList(List<PassiveSkill> list) {
				List<object> lstResult = new List<object>();
				foreach (var val in list)
				{
					lstResult.Add(val.ToDict());
				}
				return lstResult;
			}

			/// <summary>
			/// Cached on first non-null FindById result for Id.
			/// </summary>
			private MasterPassiveSkill _maseterPassiveSkill = null;
			public MasterPassiveSkill MasterPassiveSkill 
			{
				get 
				{
					if (_maseterPassiveSkill == null)
					{
						_maseterPassiveSkill = CRUDFactory.GetCRUDByModel<MasterPassiveSkill>().FindById(Id);
					}
					return _maseterPassiveSkill;
				}
			}
        }

        public class RuleSelectTarget
        {
			public RuleSelectTarget() { }

			public RuleSelectTarget(Dictionary<string, System.Object> data)
			{
                if (data != null)
                {
					// rule_type arrives as a string and is mapped to the RuleType enum by
					// ParseEnumDefault.
					RuleType = JsonParser.ParseEnumDefault<RuleType>(JsonParser.GetString(data, "rule_type", String.Empty));

					StatusList = JsonParser.GetListString(data, "status_list",null);

				}				
			}


			public RuleType RuleType {get; private set;}

			public List<string> StatusList {get; private set;}


        	public static List<RuleSelectTarget> ParseList(List<object> list)
			{
				List<RuleSelectTarget> lstItem = new List<RuleSelectTarget>();
				foreach (object objInList in list)
				{
					Dictionary<String, System.Object> data = (Dictionary<String, System.Object>)objInList;
					RuleSelectTarget item = new RuleSelectTarget(data);
					lstItem.Add(item);
				}
				return lstItem;
			}

			/// <summary>
			/// Stores the enum value itself rather than its name, and puts the same StatusList
			/// instance into the dictionary, so an edit to either is seen by both.
			/// </summary>
			public Dictionary<string, System.Object> ToDict()
			{
				Dictionary<string, System.Object> data = new Dictionary<string, System.Object>
				{

				{"rule_type", RuleType},

				{"status_list", StatusList},
				};
				return data;
			}

			public static List<object> ToList(List<RuleSelectTarget> list) {
				List<object> lstResult = new List<object>();
				foreach (var val in list)
				{
					lstResult.Add(val.ToDict());
				}
				return lstResult;
			}
        }

        public class SkillScenario
        {
			public SkillScenario() { }

			public SkillScenario(Dictionary<string, System.Object> data)
			{
                if (data != null)
                {
					// skill_slots is kept as one string and is not split here.
					SkillSlots = JsonParser.GetString(data, "skill_slots", string.Empty);

					ConditionList = JsonParser.GetListString(data, "condition_list",null);

					IsOneTime = JsonParser.GetBool(data, "is_one_time", false);

				}				
			}


			public string SkillSlots {get; private set;}

			public List<string> ConditionList {get; private set;}

			public bool IsOneTime {get; private set;}


        	public static List<SkillScenario> ParseList(List<object> list)
			{
				List<SkillScenario> lstItem = new List<SkillScenario>();
				foreach (object objInList in list)
				{
					Dictionary<String, System.Object> data = (Dictionary<String, System.Object>)objInList;
					SkillScenario item = new SkillScenario(data);
					lstItem.Add(item);
				}
				return lstItem;
			}

			/// <summary>
			/// ConditionList goes into the dictionary as the same list instance, not a copy.
			/// </summary>
			public Dictionary<string, System.Object> ToDict()
			{
				Dictionary<string, System.Object> data = new Dictionary<string, System.Object>
				{

				{"skill_slots", SkillSlots},

				{"condition_list", ConditionList},

				{"is_one_time", IsOneTime},
				};
				return data;
			}

			public static List<object> ToList(List<SkillScenario> list) {
				List<object> lstResult = new List<object>();
				foreach (var val in list)
				{
					lstResult.Add(val.ToDict());
				}
				return lstResult;
			}
        }
	}
}
