/*
 * Represents one friend entry, kept in local storage only, with favourite, invite, status,
 * timestamp and seen flags that round-trip through a MiniJSON dictionary. The friend's profile is
 * not stored here. UserCommon loads it on demand by the entry's Id, and FriendMonster builds a
 * standalone UserMonster from that profile's leader. The loaded profile stays in a private field
 * until ResetRef clears it, so a replaced profile is picked up only after ResetRef.
 */
using System.Collections.Generic;
using MiniJSON;
using Debug = UnityEngine.Debug;

namespace AppData
{
	/// <summary>
	/// ユーザー -> フレンド名.
	/// </summary>
	public class UserFriend : BaseModel, JsonSerializer, UserModel 
	{
		/// <summary>
		/// Cache for UserCommon; null means the profile is not yet loaded or was not found.
		/// </summary>
		private UserInfoCommon _userCommon;
		/// <summary>
		/// Holds the last copy FriendMonster built; it survives a later failed lookup until
		/// ResetRef clears it.
		/// </summary>
		private UserMonster _friendMonster;

		public bool IsFavorite { get; internal set; }
		public FriendStatusTypeEnum FriendStatusType { get; internal set; }
		public bool IsInvited { get; set; }
		public long CreatedDate { get;  internal set; }
		public long ModifiedDate { get; internal set; }
		public bool IsNew { get; set; }
		public bool IsViewed { get; set; }

		public override StorageTypeEnum StorageType()
		{
			return StorageTypeEnum.LocalOnly;
		}

		public string GetId()
		{
			return this.Id;
		}
		
		public string Serialize()
		{	
			return Json.Serialize (this.ToDict());
		}

		public Dictionary<string, object> ToDict()
		{
			var dict = GetDefaultDict ();
			dict.Add ("id", Id);
			dict.Add ("is_favorite", IsFavorite);
			dict.Add ("is_invited", IsInvited);
			// The enum is written as its name text, so renaming an enum member changes what gets
			// stored.
			dict.Add ("friend_status_type", FriendStatusType.ToString());
			dict.Add ("created_date", CreatedDate);
			dict.Add ("modified_date", ModifiedDate);
			dict.Add ("is_new", IsNew);
			dict.Add ("is_viewed", IsViewed);
			return dict;
		}
		
		public void Deserialize(Dictionary<string, object> dict)
		{
			ParseObject(dict);
		}
		
		public void Deserialize(string json)
		{
			Dictionary<string, object> data = Json.Deserialize(json) as Dictionary<string, object>;
			if (data == null)
				return;
			
			ParseObject(data);
		}

		private void ParseObject(Dictionary<string, object> data)
		{
			if (data == null) {
                return;
            }
            ParseDefaultData(data);
			Id = JsonParser.GetString(data, "id", string.Empty);
			IsFavorite = JsonParser.GetBool(data, "is_favorite", false);
			IsInvited = JsonParser.GetBool(data, "is_invited", false);
			// When the status key is absent, ParseEnumDefault receives an empty string.
			FriendStatusType = JsonParser.ParseEnumDefault<FriendStatusTypeEnum>(JsonParser.GetString(data, "friend_status_type", string.Empty));
			CreatedDate = JsonParser.GetLong(data, "created_date", 0);
			ModifiedDate = JsonParser.GetLong(data, "modified_date", 0);
			// Unlike the other flags, IsNew passes true as its fallback, so an entry saved without
			// this key is treated as new.
			IsNew = JsonParser.GetBool(data, "is_new", true);
			IsViewed = JsonParser.GetBool(data, "is_viewed", false);
		}

		public UserInfoCommon UserCommon
		{
			get
			{
				// A successful lookup is kept. A null result is not cached, so each later read
				// tries the lookup again, and an empty Id skips the lookup entirely.
				if (_userCommon == null 
				    && !string.IsNullOrEmpty(this.Id))
				{
					_userCommon = CRUDFactory.GetCRUDByModel<UserInfoCommon>().FindById(this.Id, true);
				}
				return _userCommon;
			}
		}

		public UserMonster FriendMonster
		{
			get
			{
				// UserCommon is null when Id is empty or no common info is found; no copy is built
				// then.
				if(this.UserCommon != null && this.UserCommon.Leader != null)
				{
                    // A new UserMonster with the placeholder Id "-1" is built on every read while
                    // the leader exists, so two reads return different instances.
                    _friendMonster = new UserMonster()
                    {
						Id = "-1",
                        MonsterId = this.UserCommon.Leader.MonsterId.ToString(),
                        Level = this.UserCommon.Leader.Level,
                        Exp = (int)this.UserCommon.Leader.Exp,
                        OverLimitLevel = this.UserCommon.Leader.OverLimitLevel,
                        ActiveSkillList = this.UserCommon.Leader.ActiveSkillList,
                        PersonalityType = this.UserCommon.Leader.PersonalityType,
                        EffortHp = this.UserCommon.Leader.EffortHp,
                        EffortAtk = this.UserCommon.Leader.EffortAtk,
                        EffortDef = this.UserCommon.Leader.EffortDef,
                        EffortSpeed = this.UserCommon.Leader.EffortSpeed,
                        RebirthTime = this.UserCommon.Leader.RebirthTime,
                        RebirthHp = this.UserCommon.Leader.RebirthHp,
                        RebirthAtk = this.UserCommon.Leader.RebirthAtk,
                        RebirthDef = this.UserCommon.Leader.RebirthDef,
                        RebirthSpeed = this.UserCommon.Leader.RebirthSpeed,
                        ItemId = this.UserCommon.Leader.ItemId,
                        ItemId2 = this.UserCommon.Leader.ItemId2,
                        Awake = this.UserCommon.Leader.Awake
                    };
				}
				return _friendMonster;
			}
		}


		public void ResetRef()
		{
			// Clearing both fields makes the next UserCommon read reload the profile and the next
			// FriendMonster read rebuild from it.
			_friendMonster = null;
			_userCommon = null;
		}
	}
}
