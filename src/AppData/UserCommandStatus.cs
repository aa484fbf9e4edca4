/*
 * Carries the outcome of one command, a success flag and a message keyed by Id. Through its
 * BaseModel overrides the record is stored SyncOnly and marked for time logging.
 */
namespace AppData
{
	using System.Collections.Generic;
	using MiniJSON;
	public class UserCommandStatus : BaseModel, JsonSerializer, UserModel
	{
		public UserCommandStatus()
		{
		}
		/// <summary>
		/// Lets a caller create the status already keyed to a command id before the result is
		/// filled in.
		/// </summary>
		public UserCommandStatus(string _id)
		{
			Id = _id;
		}
		public bool IsSuccess { set; get; }
		public string Message { set; get; }

		public override StorageTypeEnum StorageType()
		{
			return StorageTypeEnum.SyncOnly;
		}

		public string GetId() { return Id; }

		public string Serialize() { return MiniJSON.Json.Serialize(ToDict()); }

		public void setID(string Id)
		{
			this.Id = Id;
		}



		public override bool NeedLogTime()
		{
			return true;
		}

		public Dictionary<string, object> ToDict()
		{
			var result = GetDefaultDict();
			result.Add("id", this.Id);
			result.Add("is_success", this.IsSuccess);
			result.Add("message", this.Message);
			return result;
		}

		public void Deserialize(Dictionary<string, object> dict)
		{
			ParseObject(dict);
		}

		public void Deserialize(string json)
		{
			var data = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
			if(data != null)
				ParseObject(data);
		}
		/// <summary>
		/// A missing message becomes an empty string, and the id falls back the same way.
		/// </summary>
		private void ParseObject(Dictionary<string, object> data)
		{
			if(data != null)
			{
				this.ParseDefaultData(data);
				this.Id = JsonParser.GetString(data, "id", string.Empty);
				this.IsSuccess = JsonParser.GetBool(data, "is_success");
				this.Message = JsonParser.GetString(data, "message", string.Empty);
			}
		}

	
		public void ResetRef ()
		{
			
		}
	}
}
