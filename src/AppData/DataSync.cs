/*
 * Records one pending change to a stored record, with the record id, model name, action type and
 * timestamp, and converts it to and from MiniJSON data. Entries parsed from data keep their source
 * JSON in RawData, which Serialize returns verbatim, while entries built by the constructor
 * serialize from their fields. ToDict builds the outgoing payload and, for insert, overwrite and
 * sync-only actions, embeds the changed record fetched through CRUDFactory.
 */
using System.Collections.Generic;


namespace AppData
{
	public class DataSync : BaseModel, UserModel, JsonSerializer
	{
		public DataSync()
		{
		}

		public DataSync(string id, string modelName, ActionTypeEnum actionType)
		{
			 Id = GuidService.GetGUID();
			RecordId = id;
			ActionType = actionType;
			Model = modelName;
			Time = TimeHelper.CurrentTimeStamp();
		}

        public string RawData { get; private set; }

		public string RecordId { get; private set; }

		public ActionTypeEnum ActionType { get; private set; }

		public string Model { get; private set; }

		public long Time { get; private set; }

		public string GetId()
		{
			return Id.ToString();
		}

		public string Serialize()
		{
            // A parsed entry is re-emitted exactly as received, including keys that ParseObject
            // does not read.
            if(RawData != null)
            {
                return RawData;
            }

			return MiniJSON.Json.Serialize(new Dictionary<string, object>
			{
				{
					"id",
					Id
				},
				{
					"action_type",
					ActionType.ToString()
				},
				{
					"record_id",
					RecordId
				},
				{
					"model",
					Model
				},
				{
					"time",
					Time
				}
			});
		}

		public void Deserialize(Dictionary<string, object> dict)
		{
            RawData = MiniJSON.Json.Serialize(dict);

			ParseObject(dict);
		}

		public void Deserialize(string json)
		{
            // RawData is kept even if the text is not a JSON object; the fields then stay
            // unchanged while Serialize returns this text.
            RawData = json;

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
				ActionType = JsonParser.ParseEnumDefault<ActionTypeEnum>(data.GetString("action_type", string.Empty));
				Model = data.GetString("model", string.Empty);
				RecordId = data.GetString("record_id", string.Empty);
				Time = data.GetLong("time");
			}
		}

		public Dictionary<string, object> ToDict()
		{
			var result = new Dictionary<string, object>();
			result.Add("id", Id);
			result.Add("record_id", RecordId);
			result.Add("action_type", ActionType.ToString());
			result.Add("model", Model);
			switch (ActionType)
			{
				case ActionTypeEnum.INSERT:
				case ActionTypeEnum.OVERWRITE:
				case ActionTypeEnum.SYNC_ONLY:
                    {
						
						// Whatever ParseEnum or GetCRUDByModel throws is not caught here; only the
						// lookup below is inside the try.
						UserModelEnum userModel = JsonParser.ParseEnum<UserModelEnum>(Model);
						var crud = CRUDFactory.GetCRUDByModel(userModel);
						try
						{
							// Falls back to the entry's own Id when RecordId is null or empty, so
							// RecordId "" with Id "a1" looks up "a1".
							var id = string.IsNullOrEmpty(RecordId) ? Id : RecordId;
							var jsonModel = (JsonSerializer)crud.FindObjectById(id);
							// A record that is not found, or a lookup failure that gets logged,
							// leaves the "data" key out of the payload.
							if (jsonModel != null)
							{
								result.Add("data", jsonModel.Serialize());
							}
						}
						catch (System.Exception e)
						{
							Logger.Log("Error in DataSync", e.ToString());
						}
						break;
					}
				default:
					break;
			}

			return result;
		}

        public void ResetRef()
        {

        }
    }
}
