/*
 * Holds one login bonus master record and its list of per-day rewards, which both Deserialize
 * overloads parse by passing a JSON object to ParseObject. Serialize returns the stored form for
 * Id from the CRUD store.
 */
using System.Collections.Generic;
using MiniJSON;

namespace AppData
{
	public class MasterLoginBonus : JsonSerializer
	{
		public MasterLoginBonus() {}

		public string Id { get; private set; }
		public string Title { get; private set; }
		public string Description { get; private set; }
		public long StartDate { get; private set; }
		public long EndDate { get; private set; }
		public string ImageId { get; private set; }
		public List<Reward> RewardObjList { get; private set; }

		public int Priority { get; private set; }

		public string GetId()
		{
			return Id.ToString();
		}


		public string Serialize()
		{
			return CRUDFactory.GetCRUDByModel<MasterLoginBonus>().GetSerializeFromDB(Id);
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
		/// Missing keys give empty strings and zeros, and a missing reward_obj_list gives an empty
		/// RewardObjList rather than null.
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
				ImageId = JsonParser.GetString(data, "image_id", string.Empty);
				RewardObjList = Reward.ParseList( JsonParser.GetListDict(data, "reward_obj_list", null));
				Priority = JsonParser.GetInt(data, "priority", 0);
			}
		}

		/// <summary>
		/// Nothing is cached from lookups here, so there is nothing to clear.
		/// </summary>
		public void ResetRef()
		{
		}

		/// <summary>
		/// One reward entry holds an index read from day_idx and a reward id read from reward_id.
		/// </summary>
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
			/// Returns an empty list for null input. Each element is cast to a dictionary, so an
			/// element of any other type throws InvalidCastException.
			/// </summary>
			public static List<Reward> ParseList(List<object> list)
			{
				List<Reward> ret = new List<Reward>();
				if (list == null)
				{
					return ret;
				}
				foreach (object item in list)
				{
					Dictionary<string, object> data = (Dictionary<string, object>)item;
					var model = new Reward(data);
					ret.Add(model);
				}

				return ret;
			}

			/// <summary>
			/// Writes back the same keys the constructor reads, so ToList output can be parsed
			/// again by ParseList.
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
