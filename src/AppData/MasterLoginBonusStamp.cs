/*
 * Holds one stamp-style login bonus master record, which both Deserialize overloads parse by
 * passing a JSON object to ParseObject. Besides a date window and a reward list, it carries flags
 * for new-user, come-back and looping cases. LastDay finds the highest day index in the reward
 * list and caches it, and IsActiveForRegisterDate checks a registration date against the new-user
 * window. Serialize returns the stored form for Id from the CRUD store.
 */
using System.Collections.Generic;
using MiniJSON;

namespace AppData
{
	public class MasterLoginBonusStamp : JsonSerializer
	{
		public MasterLoginBonusStamp() {}

		public string Id { get; private set; }
		public string Title { get; private set; }
		public string Description { get; private set; }
		public long StartDate { get; private set; }
		public long EndDate { get; private set; }
		public int Priority { get; private set; }
		public List<Reward> RewardObjList { get; private set; }
		public string AnimationId { get; private set; }

		public bool IsNewUser { get; private set; }
		public bool IsComeBack { get; private set; }
		public int numDayShowComeBack { get; private set; }
		public bool IsLoop { get; private set; }
		public string TitleImageId { get; private set; }
		public long NewUserRegistStartDate { get; private set; }
		public long NewUserRegistEndDate { get; private set; }    

        /// <summary>
        /// Zero also means "not yet computed", so when every Idx is 0 or the list is empty, the
        /// scan runs again on each read.
        /// </summary>
        private int _lastDay;
        /// <summary>
        /// Takes the largest Idx rather than the count, so Idx values 1, 3 and 7 give 7.
        /// RewardObjList must first be set by a parse, because it is null before that.
        /// </summary>
        public int LastDay
        {
            get
            {
                if ( _lastDay != 0 )
                {
                    return _lastDay;
                }
                for ( int i=0;i<RewardObjList.Count;i++ )
                {
                    if ( _lastDay < RewardObjList[i].Idx  )
                    {
                        _lastDay = RewardObjList[i].Idx;
                    }
                }
                return _lastDay;
            }
        }
		

        /// <summary>
        /// The window is half-open: with start 100 and end 200, a date of 100 passes and 200 fails.
        /// If both dates stay at their default of 0, no date passes.
        /// </summary>
        public bool IsActiveForRegisterDate( long registerDate ) {
			return (NewUserRegistStartDate <= registerDate) && (registerDate < NewUserRegistEndDate);
		}
        

		public string GetId()
		{
			return Id.ToString();
		}


		public string Serialize()
		{
			return CRUDFactory.GetCRUDByModel<MasterLoginBonusStamp>().GetSerializeFromDB(Id);
		}

		public void Deserialize(Dictionary<string, object> dict)
		{
			ParseObject(dict);
		}

		public void Deserialize(string json)
		{

			var dict = Json.Deserialize(json) as Dictionary<string, object>;
			if (dict != null)
			{
				ParseObject(dict);
			}
		}

		/// <summary>
		/// The null coalescing on reward_obj_list is needed because this Reward.ParseList does not
		/// accept null. num_day_show_come_back defaults to 10, other numbers default to 0 and flags
		/// default to false.
		/// </summary>
		private void ParseObject(Dictionary<string, object> data)
		{
			if (data != null)
			{
				Id = JsonParser.GetString(data, "id", string.Empty);
				Title = JsonParser.GetString(data, "title", string.Empty);
				Description = JsonParser.GetString(data, "description", string.Empty);
				StartDate = JsonParser.GetLong(data, "start_date", 0);
				EndDate = JsonParser.GetLong(data, "end_date", 0);
				Priority = JsonParser.GetInt(data, "priority", 0);
				RewardObjList = Reward.ParseList( JsonParser.GetListDict(data, "reward_obj_list", null) ?? new List<object>());
				AnimationId = JsonParser.GetString(data, "animation_id", string.Empty);
				IsNewUser = JsonParser.GetBool(data, "is_new_user", false);
				IsComeBack = JsonParser.GetBool(data, "is_come_back", false);
				numDayShowComeBack = JsonParser.GetInt(data, "num_day_show_come_back", 10);
				IsLoop = JsonParser.GetBool(data, "is_loop", false);
				TitleImageId = JsonParser.GetString(data, "title_image_id", string.Empty);
				NewUserRegistStartDate = JsonParser.GetLong(data, "new_user_regist_start_date", 0);
				NewUserRegistEndDate = JsonParser.GetLong(data, "new_user_regist_end_date", 0);
			}
		}

		public void ResetRef()
		{
		}

		public class Reward
		{
			public Reward(Dictionary<string, object> data)
			{
				if (data != null)
				{
					Idx = JsonParser.GetInt(data, "day_idx", 0);
					RewardId = JsonParser.GetString(data, "reward_id", string.Empty);
				}
			}
			public int Idx { get; private set; }
			public string RewardId { get; private set; }

			/// <summary>
			/// Unlike the login bonus version, this throws on null input, so callers must pass a
			/// list, as ParseObject does. An element that is not a dictionary throws
			/// InvalidCastException.
			/// </summary>
			public static List<Reward> ParseList(List<object> list)
			{
				List<Reward> ret = new List<Reward>();
				foreach (object item in list)
				{
					Dictionary<string, object> data = (Dictionary<string, object>)item;
					var model = new Reward(data);
					ret.Add(model);
				}

				return ret;
			}

			/// <summary>
			/// Writes the keys the constructor reads, so ToList output can go back through
			/// ParseList.
			/// </summary>
			public Dictionary<string, object> ToDict()
			{
				var dict = new Dictionary<string, object>();
				dict.Add("day_idx", Idx);
				dict.Add("reward_id", RewardId);
				return dict;
			}

			public static List<object> ToList(List<Reward> list)
			{
				var l = new List<object>();
				foreach(Reward item in list) {
					l.Add(item.ToDict());
				}
				return l;
			}
		}
	}

}
