/*
 * Holds a user's record for one group challenge mission, made up of the shared base fields, an id
 * and a status. Serialize and Deserialize go through MiniJSON via ToDict and ParseObject.
 * MasterGroupChallengeMission finds the master record with the same Id and caches it until
 * ResetRef.
 */
using System.Collections.Generic;
using MiniJSON;

namespace AppData
{
	public class UserGroupChallengeMission : BaseModel, JsonSerializer, UserModel
	{
		public UserGroupChallengeMission ()
		{

		}
			
		#region my part
		public MissionStatusTypeEnum StatusType{
			get;
			set;
		}
		#endregion
		#region UserModel implementation
		
		public string GetId ()
		{
			return Id;
		}
		
		public string Serialize ()
		{
			return MiniJSON.Json.Serialize (ToDict ());
		}
		
		public Dictionary<string, object> ToDict ()
		{
			var dict = GetDefaultDict ();
			dict.Add ("id", Id);
			// StatusType is added as the enum value itself, while ParseObject reads it back from a
			// string through ParseEnumDefault.
			dict.Add ("status_type", StatusType);
			return dict;
		}
		
		public void Deserialize (Dictionary<string, object> dict)
		{
			ParseObject (dict);
		}
		
		public void Deserialize (string json)
		{
			var dict = Json.Deserialize (json) as Dictionary<string, object>;
			if (dict != null) {
				ParseObject (dict);
			}
		}
		
		void ParseObject (Dictionary<string, object> data)
		{
			if (data != null) {
				ParseDefaultData (data);
				Id = JsonParser.GetString (data, "id", string.Empty);
				StatusType = JsonParser.ParseEnumDefault<MissionStatusTypeEnum> (JsonParser.GetString (data, "status_type", string.Empty));
			}
		}
		#endregion
		#region Master Part
		MasterGroupChallengeMission _masterGroupChallengeMission;
		
		public MasterGroupChallengeMission MasterGroupChallengeMission {
			get {
				// A null lookup result is not cached, so later reads retry the CRUD.
				if (_masterGroupChallengeMission == null) {
					_masterGroupChallengeMission = CRUDFactory.GetCRUDByModel<MasterGroupChallengeMission> ().FindById (Id);
				}
				return _masterGroupChallengeMission;
			}
		}

		public void ResetRef(){
			_masterGroupChallengeMission = null;
		}
		#endregion
	}
}
