/*
 * Represents one guild member as received from the server, with role, join and check-in times and
 * an embedded UserInfoCommon profile. ParseObject fills the raw fields and creates a new UserInfo
 * whenever the data is non-null. Most display getters (Avatar, NickName, Rank, GoodJob, ClassIcon
 * and others) read straight through that profile, so the member must have been parsed from a
 * non-null dictionary or given a UserInfo by hand. The getters compute on every read and cache
 * nothing, which is why ResetRef is empty. ParseList turns a server array into members, and
 * RoleManager folds role and promotion acceptance into one UI role.
 */
using UnityEngine;
using MiniJSON;
using System.Collections.Generic;

namespace AppData
{
    public class UserGuildMember : BaseModel, JsonSerializer, UserModel
    {
        public UserGuildMember()
        {
            
        }

        /// <summary>
        /// A null dictionary leaves UserInfo null, which later makes ToDict and the UserInfo-backed
        /// getters throw NullReferenceException.
        /// </summary>
        public UserGuildMember(Dictionary<string, object> data)
        {
            ParseObject(data);
        }
        
        public string UserId { set; get; }
        public string GuildId { set; get; }
        public string MemId { set; get; }
        public GuildMemberRoleEnum Role { set; get; }
        public string AvatarChatId { set; get; }
        public long JoinedAt { set; get; }
        public long LastCheckIn { set; get; }
        public long TotalCheckIn { set; get; }
        public UserInfoCommon UserInfo { set; get; }
        public string ChatIcon { set; get; }
        public string About { set; get; }
        public bool ShowGuildChatShortcut { set; get; }
        public bool IsAcceptPromote { set; get; }

        public string GetId()
        {
            return Id;
        }

        public string Serialize()
        {
            return Json.Serialize(ToDict());
        }

        public Dictionary<string, object> ToDict()
        {
            // Calls UserInfo.ToDict, so serializing needs a non-null UserInfo. The id key is
            // written but not read back, because ParseObject rebuilds Id from user_id.
            var dictionary = GetDefaultDict();
            dictionary.Add("id", Id);
            dictionary.Add("user_id", UserId);
            dictionary.Add("guild_id", GuildId);
            dictionary.Add("mem_id", MemId);
            dictionary.Add("role", Role);
            dictionary.Add("avatar_id", AvatarChatId);
            dictionary.Add("joined_at", JoinedAt);
            dictionary.Add("last_checkin", LastCheckIn);
            dictionary.Add("total_checkin", TotalCheckIn);
            dictionary.Add("user_info_common", UserInfo.ToDict());
            dictionary.Add("chat_icon", ChatIcon);
            dictionary.Add("about", About);
            dictionary.Add("show_guild_chat_shortcut", ShowGuildChatShortcut);
            dictionary.Add("accept_promote", IsAcceptPromote);
            return dictionary;
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            var dict = Json.Deserialize(json) as Dictionary<string, object>;
            if (dict != null)
            {
                ParseObject(dict);
            }
        }

        public override StorageTypeEnum StorageType()
        {
            return StorageTypeEnum.CacheOnly;
        }

        private void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                // Id and UserId both come from user_id, so two members parsed for the same user
                // get the same Id.
                Id = JsonParser.GetString(data, "user_id");
                UserId = JsonParser.GetString(data, "user_id");
                GuildId = JsonParser.GetString(data, "guild_id");
                MemId = JsonParser.GetString(data, "mem_id");
                Role = JsonParser.ParseEnumDefault<GuildMemberRoleEnum>(JsonParser.GetString(data, "role"));
                AvatarChatId = JsonParser.GetString(data, "avatar_id");
                JoinedAt = JsonParser.GetLong(data, "joined_at");
                LastCheckIn = JsonParser.GetLong(data, "last_checkin");
                // total_checkin is read as an int and widened into the long property.
                TotalCheckIn = JsonParser.GetInt(data, "total_checkin");
                // A fresh UserInfoCommon replaces any previous profile on every parse, so no data
                // from an earlier parse survives.
                UserInfo = new UserInfoCommon();
                UserInfo.ParseObject(JsonParser.GetDict(data, "user_info_common"));
                ChatIcon = JsonParser.GetString(data, "chat_icon");
                About =  JsonParser.GetString(data, "about");
                ShowGuildChatShortcut = JsonParser.GetBool(data, "show_guild_chat_shortcut");
                IsAcceptPromote = JsonParser.GetBool(data, "accept_promote");
            }
        }

        /// <summary>
        /// Each element must be a dictionary; any other type makes the cast throw
        /// InvalidCastException. A null element yields a member with default fields and a null
        /// UserInfo, and a null list throws on enumeration.
        /// </summary>
        public static List<UserGuildMember> ParseList(List<object> list)
        {
            var result = new List<UserGuildMember>();
            foreach (var item in list)
            {
                var dic = (Dictionary<string, object>) item;
                var userGuildMember = new UserGuildMember(dic);
                result.Add(userGuildMember);
            }

            return result;
        }

        public string Avatar
        {
            get
            {
                // Without a friend monster the avatar is an empty string rather than null.
                var monster = UserInfo.FriendMonster;
                if (monster != null)
                {
                    return monster.MasterMonster.ThumbnailImageId;
                }
                
                return string.Empty;
            }
        }

        public string NickName
        {
            get
            {
                return UserInfo.Nickname;
            }
        }
        
        public string IconChat
        {
            get
            {
                var iconChat = string.Empty;
                // ChatIcon is a monster id and must be non-null because ToString is called on it.
                // When no monster matches, the member's leader thumbnail is used instead.
                var chatIcon = CRUDFactory.GetCRUDByModel<MasterMonster>().FindById(ChatIcon.ToString());
                if (chatIcon != null)
                {
                    iconChat = chatIcon.ThumbnailImageId;
                }
                else
                {
                    iconChat = UserInfo.Leader.ThumbnailImageId;
                }
                return iconChat;
            }
        }
        
        public void ResetRef()
        {
        }

        public string CheckIn
        {
            get
            {
                return TimeHelper.AgoCheckIn(LastCheckIn);
            }
        }

        public string JoinDay
        {
            get
            {
                // JoinedAt is converted with ConvertTickToDayTime, and its year, month and day
                // fill the DAY_JOIN template.
                var date = TimeHelper.ConvertTickToDayTime(JoinedAt);
                return string.Format(GameDefine.DAY_JOIN, date.Year, date.Month, date.Day);
            }
        }

        public string Rank
        {
            get
            {
                return string.Format(GameDefine.GUILD_RANK, UserInfo.Rank);
            }
        }

        public string ClassIcon
        {
            get
            {
                return UserInfo.ClassIconId;
            }
        }

        public string GoodJob
        {
            get
            {
                return string.Format(GameDefine.GUILD_GJ, UserInfo.GoodJob);
            }
        }
        
        public string GoodJobNorman
        {
            get
            {
                return UserInfo.GoodJob.ToString();
            }
        }

        public string UserAbout
        {
            get
            {
                // A null or empty About falls back to the default guild about text.
                return string.IsNullOrEmpty(About) ? GameDefine.GUILD_SETTING_DEFAULT_ABOUT : About;
            }
        }

        public GuildMemberNew GuildMemberNew
        {
            get
            {
                var result = GuildMemberNew.NORMAN;
                var userPreferenceService = SF.Get<UserPreferenceService>();
                // The stored time defaults to 0, so until the preference is saved any member with
                // a positive JoinedAt counts as new. JoinedAt must be strictly later: with a
                // stored 500, a JoinedAt of 600 gives NEW and a JoinedAt of 500 gives NORMAN.
                var timeSeeNewMember = userPreferenceService.GetLong(GameDefine.LAST_TIME_SEE_NEW_MEMBER, 0);
                
                if(JoinedAt > timeSeeNewMember)
                {
                    result = GuildMemberNew.NEW;
                }
                return result;
            }
        }

        public RoleManager RoleManager
        {
            get
            {
                // Starts as MEMBER, so a role outside the three listed cases is treated as a plain
                // member.
                var result = RoleManager.MEMBER;
                switch(Role)
                {
                    case GuildMemberRoleEnum.MASTER:
                        result = RoleManager.MASTER;
                        break;
                    case GuildMemberRoleEnum.SUBMASTER:
                        result = RoleManager.SUBMASTER;
                        break;
                    case GuildMemberRoleEnum.MEMBER:
                        result = RoleManager.MEMBER;
                        break;
                }

                // Only plain members, including those with unlisted roles, who have accepted
                // promotion become MEMBER_HAVE_ACCEPT. Masters and sub-masters keep their role
                // even when IsAcceptPromote is true.
                if (result == RoleManager.MEMBER)
                {
                    if (IsAcceptPromote)
                    {
                        result = RoleManager.MEMBER_HAVE_ACCEPT;
                    }
                }
                
                return result;
            }
        }

        public UserMonster LeaderMonster
        {
            get
            {
                return UserInfo.FriendMonster;
            }
        }
        
        public string Shogo
        {
            get
            {
                return UserInfo.Shougo;
            }
        }
    }
}
