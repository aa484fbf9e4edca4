/*
 * Holds a user's progress in CRM events. Each event is read from a server dictionary into
 * UserCRMEvent, which carries a list of UserCRMReward entries. The event's Id is the master event
 * id, and DidReceiveFullReward uses it to load the master event and check that every partner
 * trigger has a reward with a matching TriggerId. Each reward looks up its own trigger lazily
 * through CRUDFactory. The event record is kept in the cache only.
 */
namespace AppData
{
	using System;
	using System.Collections.Generic;
	public class UserCRMReward
	{
		public UserCRMReward(Dictionary<string, object> data)
		{
			ParseObjectFromServer (data);
		}
		public string TriggerId { get; set; }
		public string RewardId { get; set; }
		public long DateCreate { get; set; }

		private MasterCRMPartnerTrigger _trigger;

		/// <summary>
		/// Looked up by TriggerId on first read and then kept. A failed lookup leaves the field
		/// null, so every later read queries again.
		/// </summary>
		public MasterCRMPartnerTrigger Trigger {
			get {
				if (_trigger == null) {
					_trigger = CRUDFactory.GetCRUDByModel<MasterCRMPartnerTrigger>().FindById(TriggerId);
				}
				return _trigger;
			}
		}

		/// <summary>
		/// Missing keys become empty strings. A null dictionary leaves every property at its
		/// default.
		/// </summary>
		public void ParseObjectFromServer (Dictionary<string, object> data)
		{
			if (data != null) {
				TriggerId = JsonParser.GetString (data, "trigger_id", string.Empty);
				RewardId = JsonParser.GetString (data, "reward_id", string.Empty);
				DateCreate = JsonParser.GetLong (data, "date_create");
			}
		}
		/// <summary>
		/// Each item must be a Dictionary&lt;string, object&gt;, or the cast throws
		/// InvalidCastException. The result keeps the input order.
		/// </summary>
		public static List<UserCRMReward> ParseListReward (List<object> list)
		{
			var rs = new List<UserCRMReward> ();
			foreach (object item in list) {
				var dict = (Dictionary<string,object>)item;
				var reward = new UserCRMReward (dict);
				rs.Add (reward);
			}
			return rs;
		}
	}

	public class UserCRMEvent : BaseModel, JsonSerializer, UserModel
	{
		public DeviceTypeEnum DeviceType;
		public string PairUserId;
		public UserCRMEventStatus EventStatus;
		public List<UserCRMReward> ListReward;
		public Boolean IsFullWhenJoin;

		public UserCRMEvent ()
		{
		}

		public string GetId() {  return Id; }
		public string Serialize() { return MiniJSON.Json.Serialize(ToDict()); }
		public void setID(string Id)
		{
			this.Id = Id;
		}

		public Dictionary<string, object> ToDict()
		{
			throw new Exception ("Eo support!");
		}
		public override StorageTypeEnum StorageType()
		{
			return StorageTypeEnum.CacheOnly;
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
		private void ParseObject(Dictionary<string, object> data)
		{
			if(data != null) {
				this.ParseDefaultData(data);  
				// The id comes from master_event_id, so it equals the MasterCRMEvent id that
				// DidReceiveFullReward looks up.
				this.Id = JsonParser.GetString(data, "master_event_id", string.Empty);  
				// IOS and UserCRMEventStatusNew are passed as the fallbacks for absent or empty
				// strings.
				this.DeviceType = JsonParser.ParseEnum<DeviceTypeEnum> (JsonParser.GetString (data, "device_type", string.Empty), DeviceTypeEnum.IOS);
				this.PairUserId = JsonParser.GetString(data, "pair_user_id", string.Empty);
				this.EventStatus = JsonParser.ParseEnum<UserCRMEventStatus> (JsonParser.GetString (data, "event_status", string.Empty), UserCRMEventStatus.UserCRMEventStatusNew);
				this.IsFullWhenJoin = JsonParser.GetBool(data, "is_full_when_join");
				this.ListReward = UserCRMReward.ParseListReward(JsonParser.GetListDict(data, "list_reward"));
				if (ListReward == null) {
					ListReward = new List<UserCRMReward> ();
				}
			}
		}
		/// <summary>
		/// The status must be Done first, and then each partner trigger of the master event must
		/// have a reward. With triggers A and B and a reward only for A, the loop stops at B and
		/// returns false. A master event with no triggers gives true once the status is Done.
		/// </summary>
		public bool DidReceiveFullReward()
		{
			if (EventStatus != UserCRMEventStatus.UserCRMEventStatusDone) {
				return false;
			}
			var masterEvent = CRUDFactory.GetCRUDByModel<MasterCRMEvent> ().FindById (GetId ());
			foreach (MasterCRMPartnerTrigger trigger in masterEvent.PartnerTriggers) {
				if (!DidReceiveReward (trigger)) {
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Scans the list linearly, comparing each reward's TriggerId with the trigger's Id by
		/// string value. An empty reward list gives false.
		/// </summary>
		public bool DidReceiveReward(MasterCRMPartnerTrigger trigger)
		{
			foreach (UserCRMReward reward in ListReward) {
				if (reward.TriggerId == trigger.Id) {
					return true;
				}
			}
			return false;
		}
		public UserCRMEventStatus GetUserCRMEventStatus()
		{
			return this.EventStatus;
		}

		public void ResetRef ()
		{
			
		}
	}
}
