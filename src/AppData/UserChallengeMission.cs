/*
 * Stores a challenge mission's status under its Id and serializes both through ToDict, which
 * ParseObject reads back. It lazily fetches the matching master mission by Id and caches it until
 * ResetRef.
 */
using static CommonObj;
using MiniJSON;
using System.Collections.Generic;

namespace AppData
{
	public class UserChallengeMission : BaseModel, JsonSerializer, UserModel
    {
		public UserChallengeMission ()
		{
			
		}

		public MissionStatusTypeEnum StatusType { get; set; }

		#region implemented abstract members of UserModel

		public string GetId ()
		{
			return Id;
		}

		#endregion

		#region implemented abstract members of JSerializer

		public string Serialize ()
		{
			return Json.Serialize (ToDict ());
		}

		public Dictionary<string, object> ToDict ()
		{
			Dictionary<string, object> data = GetDefaultDict ();
			data.Add ("id", Id);
			// Added as the enum value itself; ParseObject reads it back as a string and maps it
			// with ParseEnumDefault.
			data.Add ("status_type", StatusType);
			return data;
		}

		public void Deserialize (Dictionary<string, object> dict)
		{
			ParseObject (dict);
		}

		public void Deserialize (string json)
		{
			Dictionary<string, object> dict = Json.Deserialize (json) as Dictionary<string, object>;
			if (dict != null) {
				ParseObject (dict);
			}
		}

		private void ParseObject (Dictionary<string, object> data)
		{
			if (data != null) {
                ParseDefaultData(data);
				Id = JsonParser.GetString (data, "id", string.Empty);
				StatusType = JsonParser.ParseEnumDefault<MissionStatusTypeEnum> (JsonParser.GetString (data, "status_type", string.Empty));
			}
		}

		#endregion

		private MasterChallengeMission _masterChallengeMission;

		/// <summary>
		/// Looked up on first read and reused after that; a null result is not kept, so later reads
		/// query again.
		/// </summary>
		public MasterChallengeMission MasterChallengeMission {
			get {
				if (_masterChallengeMission == null) {
					_masterChallengeMission = CRUDFactory.GetCRUDByModel<MasterChallengeMission> ().FindById (Id);
				}
				return _masterChallengeMission;
			}
		}

        /// <summary>
        /// Call this after Id changes, so the next read fetches the master mission for the new Id.
        /// </summary>
        public void ResetRef()
        {
            _masterChallengeMission = null;
        }
	}
}
