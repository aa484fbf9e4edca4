/*
 * Holds a guild summary built from server data: identity, master info, text, icon, level and
 * points, member counts, check-in counters and flags. ParseObjectFromServer fills it, both from
 * the dictionary constructor and from Deserialize. ToDict writes most of the same fields back
 * under the server's key names, with Description stored as about and DidChangeMark as
 * icon_changed. The model reports CacheOnly storage. MarkIconId and MemberInfo derive display
 * values through GuildService, and IsRequestGuild is a local flag kept out of both directions.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;
using Master;

namespace AppData
{
	public class UserGuild : BaseModel, JsonSerializer, UserModel
	{
		public UserGuild ()
		{
		}

		public UserGuild(Dictionary<string, object> data){
			this.ParseObjectFromServer (data);
		}

		#region user model info

		public string GuildId {
			get;
			set;
		}

		public string MasterNickName {
			get;
			set;
		}

		public string MasterId {
			get;
			set;
		}

		public long MasterLastLogin {
			get;
			set;
		}

		public string Name {
			get;
			set;
		}

		public string Description {
			get;
			set;
		}

		/// <summary>
		/// Cache for MarkIconId; it is separate from the GuildIcon auto-property declared below it.
		/// </summary>
		string _markIconId;
		public string GuildIcon {
			get;
			set;
		}

		public int Level {
			get;
			set;
		}

		public int Point {
			get;
			set;
		}

		public bool IsAutoJoin {
			get;
			set;
		}

		public string News {
			get;
			set;
		}

		public int MemberCounter {
			get;
			set;
		}

		public int MaxMember {
			get;
			set;
		}

		public bool IsMaxMember {
			get;
			set;
		}

		public long CreateAt {
			get;
			set;
		}

		public int TodayCheckin {
			get;
			set;
		}

		public int YesterdayCheckin {
			get;
			set;
		}

		public bool IsActive {
			get;
			set;
		}

		public bool IsNewbieGuild {
			get;
			set;
		}

		public long LastChangeNews {
			get;
			set;
		}

		public bool DidChangeMark {
			get;
			set;
		}

		/// <summary>
		/// Filled from list_guild_member by ParseObjectFromServer but not written by ToDict.
		/// </summary>
		public List<UserGuildMember> ListGuildMember {
			get;
			set;
		}

		/// <summary>
		/// Neither ToDict nor ParseObjectFromServer touches this list.
		/// </summary>
		public List<UserInfoCommon> ListScoutUser {
			get;
			set;
		}

		#endregion


		#region usermodel impl

		public string GetId() {
			return Id;
		}

		public string Serialize()
		{
			return Json.Serialize (this.ToDict ());
		}

		public Dictionary<string, object> ToDict(){
			var dict = this.GetDefaultDict ();
			dict.Add ("id", Id);
			// guild_id is written from Id, and the parser fills both Id and GuildId from guild_id,
			// so after a round trip both equal the old Id.
			dict.Add ("guild_id", Id);
			dict.Add ("name", Name);
			dict.Add ("master_nickname", MasterNickName);
			dict.Add ("master_id", MasterId);
			dict.Add ("master_last_login", MasterLastLogin);
			dict.Add ("about", Description);
			dict.Add ("icon", GuildIcon);
			dict.Add ("level", Level);
			dict.Add ("point", Point);
			dict.Add ("news", News);
			dict.Add ("auto_join", IsAutoJoin);
			dict.Add ("member_counter", MemberCounter);
			dict.Add ("max_member", MaxMember);
			dict.Add ("is_max_member", IsMaxMember);
			dict.Add ("create_at", CreateAt);
			dict.Add ("today_checkin_counter", TodayCheckin);
			dict.Add ("yesterday_checkin_counter", YesterdayCheckin);
			dict.Add ("active", IsActive);
			dict.Add ("newbie", IsNewbieGuild);
			dict.Add ("last_change_news", LastChangeNews);
			dict.Add ("icon_changed", DidChangeMark);
			return dict;
		}

		public void Deserialize(Dictionary<string, object> dict){
			ParseObjectFromServer (dict);
		}

		public void Deserialize(string json){
			var dict = Json.Deserialize (json) as Dictionary<string, object>;
			if (dict != null) {
				ParseObjectFromServer (dict);
			}
		}
		#endregion

		#region converter infomation

		/// <summary>
		/// Overrides the base storage kind so this model reports StorageTypeEnum.CacheOnly.
		/// </summary>
		public override StorageTypeEnum StorageType () {
			return StorageTypeEnum.CacheOnly;
		}

		/// <summary>
		/// Unlike the other models, this does not call ParseDefaultData, and it takes Id from
		/// guild_id instead of id. Missing keys fall back to empty strings, 0 and false, except
		/// active, which defaults to true.
		/// </summary>
		public void ParseObjectFromServer(Dictionary<string, object> data){
			if (data != null) {
				this.Id = JsonParser.GetString (data, "guild_id", string.Empty);
				this.GuildId = JsonParser.GetString (data, "guild_id", string.Empty);
				this.Name = JsonParser.GetString (data, "name", string.Empty);
				this.MasterNickName = JsonParser.GetString (data, "master_nickname", string.Empty);
				this.MasterId = JsonParser.GetString (data, "master_id", string.Empty);
				this.MasterLastLogin = JsonParser.GetLong (data, "master_last_login", 0);
				this.GuildIcon = JsonParser.GetString (data, "icon", string.Empty);
				this.Level = JsonParser.GetInt(data, "level", 0);
				this.Point = JsonParser.GetInt (data, "point", 0);
				this.News = JsonParser.GetString (data, "news", string.Empty);
				this.Description = JsonParser.GetString (data, "about", string.Empty);
				this.IsAutoJoin = JsonParser.GetBool (data, "auto_join", false);
				this.MemberCounter = JsonParser.GetInt (data, "member_counter", 0);
				this.MaxMember = JsonParser.GetInt (data, "max_member", 0);
				this.IsMaxMember = JsonParser.GetBool (data, "is_max_member", false);
				this.CreateAt = JsonParser.GetLong (data, "create_at", 0);
				this.TodayCheckin = JsonParser.GetInt (data, "today_checkin_counter", 0);
				this.YesterdayCheckin = JsonParser.GetInt (data, "yesterday_checkin_counter", 0);
				this.IsActive = JsonParser.GetBool (data, "active", true);
				this.LastChangeNews = JsonParser.GetLong (data, "last_change_news", 0);
				this.DidChangeMark = JsonParser.GetBool (data, "icon_changed", false);
				this.ListGuildMember = UserGuildMember.ParseList (JsonParser.GetListDict (data, "list_guild_member", null));

				this.IsNewbieGuild = JsonParser.GetBool(data, "newbie", false);
			}
		}

		/// <summary>
		/// The list must be non-null and every element a Dictionary&lt;string, object&gt;, because
		/// foreach over null and the direct cast both throw. Each entry goes through the dictionary
		/// constructor.
		/// </summary>
		public static List<UserGuild> ParseList(List<object> list){
			var guilds = new List<UserGuild> ();
			foreach (object item in list) {
				var data = (Dictionary<string, object>)item;
				var guild = new UserGuild (data);
				guilds.Add (guild);
			}
			return guilds;
		}

		/// <summary>
		/// Copies only the id, name, icon, member counts and newbie flag; Level, Point and the
		/// master fields are not carried over.
		/// </summary>
		public GuildInfoCommon ConvertToGuildInfoCommon(){
			var guildInfo = new GuildInfoCommon ();
			guildInfo.GuildId = GuildId;
			guildInfo.GuildName = Name;
			guildInfo.GuildIcon = GuildIcon;
			guildInfo.CurrentNumMember = MemberCounter;
			guildInfo.MaxMember = MaxMember;
			guildInfo.IsNewbie = IsNewbieGuild;
			return guildInfo;
		}
		#endregion

		#region Master ref
		/// <summary>
		/// A newbie guild uses GuildIcon as it is. Otherwise the icon is mapped once through
		/// GuildService.GetGuildMark and cached. A null or empty mapping is not cached and is
		/// looked up again on the next read.
		/// </summary>
		public string MarkIconId {
			get {

				if (IsNewbieGuild) {
					return GuildIcon;
				}
				if (string.IsNullOrEmpty (_markIconId)) {
					_markIconId = SF.Get<GuildService> ().GetGuildMark (GuildIcon);
				}
				return _markIconId;
			}
		}

		string _memberInfo;

		/// <summary>
		/// Built fresh on every read from GameDefine.PROGRESS_FORMAT, MemberCounter and the maximum
		/// that GuildService.MaxGuildMemberUI gives for this guild's newbie flag. The MaxMember
		/// field is not used here.
		/// </summary>
		public string MemberInfo {
			get {
				return string.Format (GameDefine.PROGRESS_FORMAT, MemberCounter, SF.Get<GuildService> ().MaxGuildMemberUI(IsNewbieGuild));
			}
		}
		#endregion



		#region dept. not Model
		/// <summary>
		/// ToDict does not write this flag and the parser does not set it, so it starts false on
		/// every parsed instance.
		/// </summary>
		bool _isRequestGuild = false;
		public bool IsRequestGuild {
			get {
				return _isRequestGuild;
			}
			set {
				_isRequestGuild = value;
			}
		}
		#endregion

		/// <summary>
		/// The body is empty, so calling it changes no state, including the cached _markIconId.
		/// </summary>
		public void ResetRef(){
		}
	}
}
