/*
 * Builds the payload for a batch sync of user records. ToDict collapses UserDataList to one entry
 * per model and record id and puts the result under user_data_list, logging the list before and
 * after. Only ToDict is usable: Serialize and both Deserialize overloads throw.
 */
namespace AppData
{
	using System;
	using System.Collections.Generic;
	using MiniJSON;
	public class UserDataSync : JsonSerializer
	{
		public UserDataSync()
		{
		}
		public List<DataSync> UserDataList { get; set; }
		public string GetId() { return string.Empty; }
		
		public string Serialize() {
			throw new Exception("DO NOT USE THIS");
		}
		public Dictionary<string, object> ToDict()
		{
			var dict = new Dictionary<string, object>();

			var userDataList = new List<object>();
			var logList = new List<object>();
			foreach (var data in UserDataList) {
				logList.Add (data.ToDict ());
			}
			Logger.Log ("BEFORE: " + Json.Serialize (logList));
			// The key is Model_RecordId. A later Time replaces the stored entry, while an equal
			// Time keeps the entry seen first. Entries (A,1,t5), (A,1,t9), (A,1,t9) reduce to the
			// first t9 entry.
			var emulate = new Dictionary<string, DataSync> ();
			foreach (var data in UserDataList) {
				var key = string.Format ("{0}_{1}", data.Model, data.RecordId);
				if (emulate.ContainsKey (key)) {
					var lastSameData = emulate [key];
					if(data.Time > lastSameData.Time)
						emulate [key] = data;
				} else {
					emulate [key] = data;
				}
			}
			// Output order follows Dictionary enumeration, which is not specified.
			foreach (var each in emulate.Values) {
				userDataList.Add (each.ToDict ());
			}
			Logger.Log ("AFTER: " + Json.Serialize (userDataList));
			dict.Add ("user_data_list", userDataList);
			return dict;
		}
		public void Deserialize(Dictionary<string, object> dict)
		{
			throw new Exception("DO NOT USE THIS");
		}
		public void Deserialize(string json)
		{
			throw new Exception("DO NOT USE THIS");
		}
		public void ResetRef()
		{
			
		}
	}
}
