/*
 * Holds one admin message (id, title, text, device type, start and end times) read from JSON. Both
 * Deserialize overloads go through ParseObject, which ignores null. A string that does not decode
 * to an object leaves the message unchanged. Serialize depends on Id being set, because it looks
 * the message up instead of encoding these properties.
 */
using System.Collections.Generic;
using MiniJSON;

namespace AppData
{
	public class MasterAdminMessage:JsonSerializer
	{
		public string Id { get; set; }
		public string Title { get; private set; }
		public string Message { get; set; }
		public DeviceTypeEnum DeviceType { get; private set; }
		public long StartDate { get; private set; }
		public long EndDate { get; private set; }


		public string GetId()
		{
			return Id;
		}

		public string Serialize()
		{
			// This reads the stored text through the MasterAdminMessage model by this message's Id.
			return CRUDFactory.GetCRUDByModel<MasterAdminMessage>().GetSerializeFromDB(Id);
		}

		public void Deserialize(string json)
		{
			var dictionary = Json.Deserialize(json) as Dictionary<string, object>;
			if (dictionary != null)
				ParseObject(dictionary);
		}

		public void Deserialize(Dictionary<string, object> dict)
		{
			ParseObject(dict);
		}

		void ParseObject(Dictionary<string, object> data)
		{
			if (data != null)
			{
				Id = JsonParser.GetString(data, "id");
				Title = JsonParser.GetString(data, "title");
				Message = JsonParser.GetString(data, "message");
				DeviceType = JsonParser.ParseEnumDefault<DeviceTypeEnum>(JsonParser.GetString(data, "device_type"));
				// A missing start_date or end_date reads as 0, which is also the value before
				// parsing.
				StartDate = JsonParser.GetLong(data, "start_date", 0);
				EndDate = JsonParser.GetLong(data, "end_date", 0);
			}
		}

		public void ResetRef()
		{
		}
	}
}
