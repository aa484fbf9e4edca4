/*
 * Holds one status-effect master record parsed from a JSON object, with speed defaults filled in
 * during parsing. Deserialize(string) turns text into a dictionary with MiniJSON, and both
 * Deserialize overloads hand it to ParseObject, which overwrites every property in one pass.
 * Serialize instead reads the stored text back by Id through the CRUD store for this model.
 * CurrentHasteSpeed and StatusTypeName derive values from the parsed fields, and the nested
 * SleepPoint type parses and rebuilds the entries of the sleep point list.
 */
using System.Collections.Generic;

namespace AppData {
	public class MasterStateEffect : JsonSerializer {
		public string Id { get; private set; }

		public string Title { get; private set; }

		public string Description { get; private set; }

		public StatusTypeEnum StatusType { get; set; }

		public int MinCycle { get; private set; }

		public int MaxCycle { get; private set; }
		
		public byte HpDecreased { get; private set; }

		public byte DisableSkillNumber { get; private set; }

		public byte SlipPointNumber { get; private set; }

		public byte SlipPointNumberFrom { get; private set; }
		
		public byte DisablePointNumber { get; private set; }

		public List<SleepPoint> SleepPointList { get; private set; }

		public string IconId { get; private set; }

		public string StateAnimationId { get; private set; }

		public List<CommonObj.ItemType> SkillAttributeList { get; private set; }

		public List<CommonObj.ItemType> SkillAliasList { get; private set; }

		public List<CommonObj.ItemType> SkillScopeList { get; private set; }

		public int SuicideDamage { get; private set; }

		public DarknessLevel DarknessLevelType { get; private set; }

		public int MinSpeed { get; private set; }

		public int MaxSpeed { get; private set; }

		public MasterStateEffect() {
		}

		public string GetId() {
			// Throws NullReferenceException while Id is still null, as it is until a parse sets
			// it.
			return Id.ToString();
		}
		
		public string Serialize() {
			return CRUDFactory.GetCRUDByModel<MasterStateEffect>().GetSerializeFromDB(Id);
		}
		
		public void Deserialize(Dictionary<string, object> dict) {
			ParseObject(dict);
		}

		public void Deserialize(string json) {
			// If the text is not a JSON object, the as cast yields null and the current values
			// stay untouched.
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
				StatusType = JsonParser.ParseEnumDefault<StatusTypeEnum>(JsonParser.GetString(data, "status_type"));
				MinCycle = JsonParser.GetInt(data, "min_cycle");
				MaxCycle = JsonParser.GetInt(data, "max_cycle");
				HpDecreased = JsonParser.GetByte(data, "hp_decreased");
				DisableSkillNumber = JsonParser.GetByte(data, "disable_skill_number");
				SlipPointNumber = JsonParser.GetByte(data, "slip_point_number");
				// SlipPointNumber is read on the line above so its new value can be passed as the
				// third argument here; swapping the two lines would pass the value from before
				// this parse.
				SlipPointNumberFrom = JsonParser.GetByte(data, "slip_point_number_from", SlipPointNumber);
				DisablePointNumber = JsonParser.GetByte(data, "disable_point_number");
				SleepPointList = SleepPoint.ParseList(JsonParser.GetListDict(data, "sleep_point_list"));
				IconId = JsonParser.GetString(data, "icon_id");
				StateAnimationId = JsonParser.GetString(data, "state_animation_id");
				SkillAttributeList = CommonObj.ItemType.ParseList(JsonParser.GetListDict(data, "skill_attribute_list"));
				SkillAliasList = CommonObj.ItemType.ParseList(JsonParser.GetListDict(data, "skill_alias_list"));
				SkillScopeList = CommonObj.ItemType.ParseList(JsonParser.GetListDict(data, "skill_scope_list"));
				SuicideDamage = JsonParser.GetInt(data, "suicide_damage", 200);
				DarknessLevelType = JsonParser.ParseEnum<DarknessLevel>(JsonParser.GetString(data, "darkness_level_type"), DarknessLevel.LEVEL_2);
				MinSpeed = JsonParser.GetInt(data, "min_speed");
				// StatusType is set earlier in this method, and the default chosen below depends
				// on it: a read of 0 becomes 50 for CHAOTIC and 25 otherwise.
				if (MinSpeed == 0)
				{
					MinSpeed = StatusType == StatusTypeEnum.CHAOTIC ? 50 : 25;
				}
				MaxSpeed = JsonParser.GetInt(data, "max_speed");
				// The same rule applies at the other end: a read of 0 becomes 30 for CHAOTIC and
				// 11 otherwise.
				if (MaxSpeed == 0)
				{
					MaxSpeed = StatusType == StatusTypeEnum.CHAOTIC ? 30 : 11;
				}
			}
		}

		public float CurrentHasteSpeed(int cycle)
		{
			// Moves linearly from MinSpeed at cycle 0 to MaxSpeed at cycle 5, and the product is
			// computed in integers before the float division. With the defaults 25 and 11, cycle 2
			// gives 25 - 28/5 = 19.4 and cycle 5 gives 11. Nothing clamps cycle, so cycle 6 gives
			// 8.2.
			return MinSpeed - cycle * (MinSpeed - MaxSpeed) / 5f;
		}

		public string StatusTypeName {
			get {
				var result = string.Empty;

				// Any StatusType without a case here leaves the result as an empty string.
				switch (StatusType) {
				case StatusTypeEnum.POISONED:
					result = GameDefine.POISON;
					break;
				case StatusTypeEnum.PARALYSED:
					result = GameDefine.PARALYSED;
					break;
				case StatusTypeEnum.FREEZED:
					result = GameDefine.FREEZED;
					break;
				case StatusTypeEnum.BURNED:
					result = GameDefine.BURNED;
					break;
				case StatusTypeEnum.SLEEP:
					result = GameDefine.SLEEP;
					break;
				case StatusTypeEnum.DARKNESS:
					result = GameDefine.DARKNESS;
					break;
				case StatusTypeEnum.MERO_MERO:
					result = GameDefine.MEROMERO;
					break;
				case StatusTypeEnum.HASTE:
					result = GameDefine.HASTE;
					break;
				case StatusTypeEnum.SLIP:
					result = GameDefine.SLIP;
					break;
				case StatusTypeEnum.CHAOTIC:
					result = GameDefine.CHAOTIC;
					break;
				case StatusTypeEnum.SEALED:
					result = GameDefine.SEALED;
					break;
				}
				
				return result;
			}
		}

		public void ResetRef()
		{
		}

		public class SleepPoint {
			public PointTypeEnum PointType { get; private set; }

			public int PointNumber { get; private set; }

			public string Content { get; private set; }

			public SleepPoint() {
			}

			public SleepPoint(Dictionary<string, object> data) {
				if (data != null) {
					PointType = JsonParser.ParseEnumDefault<PointTypeEnum>(JsonParser.GetString(data, "point_type"));
					PointNumber = JsonParser.GetInt(data, "point_number");
					Content = JsonParser.GetString(data, "content");
				}
			}

			public static List<SleepPoint> ParseList(List<object> list) {
				var result = new List<SleepPoint>();
				// A null list throws on iteration. Each item must be a dictionary or null; a null
				// item yields a SleepPoint with default values because the constructor skips
				// parsing.
				foreach (var item in list) {
					var data = (Dictionary<string, object>)item;
					var sleepPoint = new SleepPoint(data);
					result.Add(sleepPoint);
				}
				return result;
			}

			public Dictionary<string, object> ToDict() {
				// point_type is written as the enum name, which is the text form the constructor
				// parses back.
				return new Dictionary<string, object> {
					{ "point_type", PointType.ToString() },
					{ "point_number", PointNumber },
					{ "content", Content }
				};
			}
		
			public static List<object> ToList(List<SleepPoint> list) {
				var result = new List<object>();
				foreach (var item in list) {
					result.Add(item.ToDict());
				}
				return result;
			}
		}
	}
}
