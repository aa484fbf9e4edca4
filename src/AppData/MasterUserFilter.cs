/*
 * Holds a saved filter (id, title, description and the ids of its conditions) parsed from MiniJSON
 * data, and resolves those ids to full MasterFilterCondition records on first access. Serialize
 * does not build JSON from the fields but reads the stored text for this Id through CRUDFactory.
 * The resolved list is cached until ResetRef clears it.
 */
using System.Collections.Generic;

using System.Linq;
namespace AppData
{
	public class MasterUserFilter : JsonSerializer
	{
		private List<MasterFilterCondition> _masterFilterConditions;

		public MasterUserFilter()
		{
		}

		public string Id { get; private set; }

		public string Title { get; private set; }

		public string Description { get; private set; }

		public List<Condition> ConditionList { get; private set; }

		public string GetId()
		{
			return Id.ToString();
		}

		public string Serialize()
		{
			return CRUDFactory.GetCRUDByModel<MasterUserFilter>().GetSerializeFromDB(Id);
		}

		public void Deserialize(Dictionary<string, object> dict)
		{
			ParseObject(dict);
		}

		public void Deserialize(string json)
		{
			if ((MiniJSON.Json.Deserialize(json) as Dictionary<string, object>) is Dictionary<string, object> dict)
			{
				ParseObject(dict);
			}
		}

		private void ParseObject(Dictionary<string, object> data)
		{
			if (data != null)
			{
				Id = data.GetString("id", string.Empty);
				Title = data.GetString("title", string.Empty);
				Description = data.GetString("description", string.Empty);
                ConditionList = Condition.ParseList(data.GetListDict("condition_list"));
            }
		}

		public List<MasterFilterCondition> MasterFilterConditions
		{
			get
			{
				if(_masterFilterConditions == null)
                {
					// Scans every stored MasterFilterCondition and keeps those whose Id appears in
					// ConditionList, so the result follows storage order rather than ConditionList
					// order, and ids with no stored record are dropped.
					var differentArr = CRUDFactory.GetCRUDByModel<MasterFilterCondition>().GetListAll().Where((o) => ConditionList.FirstOrDefault((x) => x.Id == o.Id) != null);
					_masterFilterConditions = differentArr.ToList();
				}
				return _masterFilterConditions;
            }
		}

		public void ResetRef()
        {
			// Drops the cached list so the next MasterFilterConditions access re-reads storage,
			// for example after ConditionList changes.
			_masterFilterConditions = null;
		}

		public class Condition
		{
			public Condition(Dictionary<string, object> data)
			{
				if(data != null)
                {
                    Id = data.GetString("id");
                }
			}

			public string Id { get; private set; }

			public static List<MasterUserFilter.Condition> ParseList(List<object> list)
			{
				var conditions = new List<MasterUserFilter.Condition>();
				// Every item must be a dictionary, since the cast below throws otherwise.
				foreach (var item in list)
				{
					var data = (Dictionary<string, object>)item;
					var condition = new MasterUserFilter.Condition(data);
					conditions.Add(condition);
				}
				return conditions;
			}

            public Dictionary<string, object> ToDict()
            {
				return new Dictionary<string, object>() {
					{"id", Id },
				};
            }

            /// <summary>
            /// Inverse of ParseList: produces the list of id-only dictionaries in the shape read
            /// from condition_list.
            /// </summary>
            public static List<object> ToList(List<MasterUserFilter.Condition> list)
            {
                var result = new List<object>();
                foreach (Condition o in list)
				{
                    result.Add(o.ToDict());
				}
                return result;
            }
		}
	}
}
