/*
 * Holds one summon comment master record parsed from JSON, plus a lazily fetched link to its
 * summon pool. ParseObject fills the fields from a dictionary, and MasterSummonPool looks up
 * PoolId through the CRUD store on first use. ResetRef drops that cached pool so the next access
 * queries again.
 */
using System.Collections.Generic;

namespace AppData {
	public class MasterSummonComment : JsonSerializer {
		MasterSummonPool _masterSummonPool;

		public string Id { get; private set; }

		public string Title { get; private set; }

		public string Description { get; private set; }

		public CommentType CommentType { get; private set; }

		public string Comment { get; private set; }

		public string PoolId { get; private set; }

		public MasterSummonComment() {
		}

		public string GetId()
		{
			return Id.ToString();
		}
		
		public string Serialize() {
			return CRUDFactory.GetCRUDByModel<MasterSummonComment>().GetSerializeFromDB(Id);
		}
		
		public void Deserialize(Dictionary<string, object> dict) {
			ParseObject(dict);
		}

		public void Deserialize(string json) {
			var responseData = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;

			if(responseData != null) {
				ParseObject(responseData);
			}
		}

		void ParseObject(Dictionary<string, object> data) {
			if(data != null) {
				Id = JsonParser.GetString(data, "id");
				Title = JsonParser.GetString(data, "title");
				Description = JsonParser.GetString(data, "description");
				CommentType = JsonParser.ParseEnumDefault<CommentType>(JsonParser.GetString(data, "comment_type"));
				Comment = JsonParser.GetString(data, "comment");
				// PoolId is the key for the MasterSummonPool lookup below; "0" is passed as the
				// third argument of this read.
				PoolId = JsonParser.GetString(data, "pool_id", "0");
			}
		}

		public MasterSummonPool MasterSummonPool {
			get {
				// A lookup that returns null is not remembered, so every access retries it until a
				// pool is found.
				if (_masterSummonPool == null) {
					_masterSummonPool = CRUDFactory.GetCRUDByModel<MasterSummonPool>().FindById(PoolId);
				}
				return _masterSummonPool;
			}
		}

		public void ResetRef()
		{
			_masterSummonPool = null;
		}
	}
}
