/*
 * Holds a monster draw pattern master record: an id, a title, a price and a list of monster
 * entries. Each entry has an id, an over-limit value and a count. Parsing runs from Deserialize
 * into ParseObject and then into Monster.ParseList for the entries. Monster.ToDict and ToList
 * write entries back with the same keys.
 */
using System.Collections.Generic;
using MiniJSON;


namespace AppData {
	/// <summary>
	/// モンスター抽選パターン
	/// </summary>
    public class MasterMonsterPattern  : JsonSerializer  {
     	//=============
		// properties
		//=============

		public string Id { get; private set;}

		public string Title { get; private set;}

		/// <summary>
		/// MonsterList is built by iterating the parsed list; a record without monster_list
		/// yields an empty list.
		/// </summary>
		public List<Monster> MonsterList { get; private set;}

		public int Price { get; private set;}

		/// <summary>
		/// Class constructor.
		/// </summary>
		public MasterMonsterPattern() {
			
		}

        public string GetId()
		{
            return Id.ToString();
		}
		
		public string Serialize() {
		    return CRUDFactory.GetCRUDByModel<MasterMonsterPattern>().GetSerializeFromDB(Id);
		}

		public void Deserialize(Dictionary<string, object> dict) {
			ParseObject (dict);
		}

        public void Deserialize(string json)
        {
            var dict = Json.Deserialize(json) as Dictionary<string, object>;
            // JSON that is not an object is skipped, and the previous values stay.
            if (dict != null)
                ParseObject(dict);
        }
        private void ParseObject(Dictionary<string, object> data)
		{
			if (data != null) {
				Id = JsonParser.GetString(data, "id", string.Empty);
				Title = JsonParser.GetString(data, "title", string.Empty);
				// The ?? fallback hands ParseList an empty list whenever GetListDict returns null,
				// so its foreach never iterates over null.
				MonsterList = Monster.ParseList(JsonParser.GetListDict(data, "monster_list", null) ?? new List<object>());
				Price = JsonParser.GetInt(data, "price", 0);
			}
		}

        public void ResetRef()
        {

        }

        /// <summary>
        /// One entry of the pattern. A null dictionary leaves Id null and leaves OverLimit and Num
        /// at 0.
        /// </summary>
        public class Monster
        {
            public Monster(Dictionary<string, object> data)
            {
                if (data != null)
                {
                    Id = JsonParser.GetString(data, "id", string.Empty);
                    OverLimit = JsonParser.GetInt(data, "overlimit", 0);
                    Num = JsonParser.GetInt(data, "num", 0);
                }
            }
            public string Id { get; private set; }
            public int OverLimit { get; private set; }
            public int Num { get; private set; }

            public static List<Monster> ParseList(List<object> list)
            {
                List<Monster> deckList = new List<Monster>();
                // Elements must be Dictionary<string, object>, or the cast throws
                // InvalidCastException. For example, {"id":"m1","overlimit":2,"num":1} gives Id
                // "m1", OverLimit 2 and Num 1.
                foreach (var pattern in list)
                {
                    var data = (Dictionary<string, object>)pattern;
                    var detail = new Monster(data);
                    deckList.Add(detail);
                }
                return deckList;
            }
            public Dictionary<string, object> ToDict()
            {
                // These keys match the constructor's, including overlimit without an underscore,
                // so ToList output parses back to entries with the same values.
                return new Dictionary<string, object>() { { "id", Id }, { "overlimit", OverLimit }, { "num", Num } };
            }
            public static List<object> ToList(List<Monster> list)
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
