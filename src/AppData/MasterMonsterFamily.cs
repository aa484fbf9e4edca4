/*
 * Describes a monster family master record: its title, roulette skill points, over-limit link,
 * source types, awake settings and active skills. Deserialize takes either JSON text or a
 * dictionary, and both paths end in ParseObject. ParseObject fills every property and builds the
 * two nested lists through RoulettePoint.ParseList and MasterMonster.ActiveSkill.ParseList.
 * RoulettePoint can also be turned back into dictionaries with the same keys. Serialize fetches
 * the stored form from the CRUD layer by Id.
 */
using System.Collections.Generic;
using MiniJSON;


namespace AppData {
	/// <summary>
	/// モンスター系統データ
	/// </summary>
    public class MasterMonsterFamily  : JsonSerializer  {
     	//=============
		// properties
		//=============

		public string Id { get; private set;}

		public string Title { get; private set;}

		public List<RoulettePoint> RoulettePointList { get; private set;}

		public string OverLimitId { get; private set;}

        public MonsterSourceTypeEnum SourceType { get; private set; }

        public FamilySourceTypeEnum SourceTypeDetail { get; private set; }

        public AwakeType AwakeType { get; private set; }

        /// <summary>
        /// 覚醒解放の際のアイテム
        /// </summary>
        public int AwakeUnlockSecondItem { get; private set; }

        /// <summary>
        /// アクティブスキル一覧
        /// </summary>
        public List<MasterMonster.ActiveSkill> ActiveSkillList { get; private set; }

        /// <summary>
        /// Max awake level
        /// </summary>
        public int MaxAwake { get; private set; }

		/// <summary>
		/// Class constructor.
		/// </summary>
		public MasterMonsterFamily() {
			
		}

        public string GetId()
		{
            return Id.ToString();
		}
		
		public string Serialize() {
		    return CRUDFactory.GetCRUDByModel<MasterMonsterFamily>().GetSerializeFromDB(Id);
		}

		public void Deserialize(Dictionary<string, object> dict) {
			ParseObject (dict);
		}

        public void Deserialize(string json)
        {
            var dict = Json.Deserialize(json) as Dictionary<string, object>;
            // Text that does not parse to a JSON object is ignored, and all properties keep their
            // earlier values.
            if (dict != null)
                ParseObject(dict);
        }
        private void ParseObject(Dictionary<string, object> data)
		{
			if (data != null) {
				Id = JsonParser.GetString(data, "id", string.Empty);
				Title = JsonParser.GetString(data, "title", string.Empty);
				RoulettePointList = RoulettePoint.ParseList(JsonParser.GetListDict(data, "roulette_point_list", null));
				OverLimitId = JsonParser.GetString(data, "over_limit_id", string.Empty);
                // The enum fields arrive as strings and go through ParseEnumDefault; a missing key
                // is passed in as an empty string.
                SourceType = JsonParser.ParseEnumDefault<MonsterSourceTypeEnum>(JsonParser.GetString(data, "source_type", string.Empty));
                AwakeType = JsonParser.ParseEnumDefault<AwakeType>(JsonParser.GetString(data, "awake_type", string.Empty)); 
                ActiveSkillList = MasterMonster.ActiveSkill.ParseList(JsonParser.GetListDict(data, "active_skill_list", null));
                AwakeUnlockSecondItem = JsonParser.GetInt(data, "awake_unlock_second_item", 0);
                SourceTypeDetail = JsonParser.ParseEnumDefault<FamilySourceTypeEnum>(JsonParser.GetString(data, "source_type_detail", string.Empty));
                MaxAwake = JsonParser.GetInt(data, "max_awake", 0);
			}
		}

        public void ResetRef()
        {

        }

        /// <summary>
        /// Pairs a skill id with a point value for the family's roulette. The constructor and
        /// ToDict use the same keys, so ParseList can read back what ToList produces.
        /// </summary>
        public class RoulettePoint
        {
            public RoulettePoint(Dictionary<string, object> data)
            {
                // A null dictionary leaves SkillId null and Point at 0; a null element in the
                // source list produces this case.
                if (data != null)
                {
                    SkillId = JsonParser.GetString(data, "skill_id", string.Empty);
                    Point = JsonParser.GetInt(data, "point", 0);
                }
            }
            public string SkillId { get; private set; }
            public int Point { get; private set; }

            public static List<RoulettePoint> ParseList(List<object> list)
            {
                List<RoulettePoint> deckList = new List<RoulettePoint>();
                // Each element must be a Dictionary<string, object>, or the cast throws
                // InvalidCastException. For example, {"skill_id":"s1","point":3} becomes SkillId
                // "s1" with Point 3.
                foreach (var pattern in list)
                {
                    var data = (Dictionary<string, object>)pattern;
                    var detail = new RoulettePoint(data);
                    deckList.Add(detail);
                }
                return deckList;
            }
            public Dictionary<string, object> ToDict()
            {
                return new Dictionary<string, object>() { { "skill_id", SkillId }, { "point", Point } };
            }
            public static List<object> ToList(List<RoulettePoint> list)
            {
                List<object> data = new List<object>();
                // Order is kept, so a list that is parsed and written back keeps each element in
                // its position.
                foreach (var Member in list)
                {
                    data.Add(Member.ToDict());
                }
                return data;
            }
        }

    }
}
