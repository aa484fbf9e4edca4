/*
 * Holds one filter-condition master record. Deserialize parses id, title and param, plus two enum
 * fields that ParseEnumDefault maps from their string values. Serialize returns the text the CRUD
 * store holds for Id, not JSON rebuilt from these fields. ResetRef is empty because this class
 * caches no lookups.
 */
using MiniJSON;
using System;
using System.Collections.Generic;
namespace AppData
{
    public class MasterFilterCondition : JsonSerializer
    {
        public MasterFilterCondition() { }


		public string Id {get; private set;}

		public string Title {get; private set;}

		public FilterConditionTypeEnum ConditionType {get; private set;}

		public FilterConstraintTypeEnum ConstraintType {get; private set;}

		public string Param {get; private set;}


		/// <summary>
		/// Id is set only in ParseObject, so calling this before parsing throws.
		/// </summary>
		public string GetId() 
		{
			return Id.ToString();
		}

		public string Serialize()
		{
			return CRUDFactory.GetCRUDByModel<MasterFilterCondition>().GetSerializeFromDB(Id);
		}

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            var dict = Json.Deserialize(json) as Dictionary < string, object>;
            if (dict != null) ParseObject(dict);
        }

        private void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
				Id = JsonParser.GetString(data, "id", string.Empty);

				Title = JsonParser.GetString(data, "title", string.Empty);

				ConditionType = JsonParser.ParseEnumDefault<FilterConditionTypeEnum>(JsonParser.GetString(data, "condition_type", String.Empty));

				ConstraintType = JsonParser.ParseEnumDefault<FilterConstraintTypeEnum>(JsonParser.GetString(data, "constraint_type", String.Empty));

				Param = JsonParser.GetString(data, "param", string.Empty);

			}
		}
		public void ResetRef()
		{
		}
	}
}
