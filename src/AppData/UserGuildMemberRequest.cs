/*
 * Describes a pending request to join a guild, built from a server dictionary and kept as a plain
 * object rather than a stored model. ParseList converts a server array one element at a time.
 * Avatar resolves the request's avatar id to a monster thumbnail.
 */
using UnityEngine;
using System.Collections.Generic;

namespace AppData
{
    public class UserGuildMemberRequest
    {
        public UserGuildMemberRequest()
        {
            
        }

        public UserGuildMemberRequest(Dictionary<string, object> data)
        {
            ParseObject(data);
        }
        
        public string UserId { set; get; }
        public string GuildId { set; get; }
        public string MemId { set; get; }
        public long RequestTime { set; get; }
        public string AvatarChatId { set; get; }
        public UserInfoCommon UserInfo { set; get; }

        private void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                // UserInfo is created only for non-null data, so a request built from null keeps a
                // null profile.
                UserInfo = new UserInfoCommon();
                UserInfo.ParseObject(JsonParser.GetDict(data, "user_info_common"));
                UserId = JsonParser.GetString(data, "user_id");
                GuildId = JsonParser.GetString(data, "guild_id");
                // MemId is also filled from user_id, so after parsing it equals UserId.
                MemId = JsonParser.GetString(data, "user_id");
                RequestTime = JsonParser.GetLong(data, "requested_at");
                AvatarChatId = JsonParser.GetString(data, "avatar_id");
            }
        }

        public string Avatar
        {
            get
            {
                var avatar = string.Empty;
                // An avatar id with no matching monster gives an empty string rather than null.
                var chatIcon = SF.Get<MonsterService>().FindMasterMonsterById(AvatarChatId);
                if (chatIcon != null)
                {
                    avatar = chatIcon.ThumbnailImageId;
                }
                return avatar;
            }
        }
        
        public static List<UserGuildMemberRequest> ParseList(List<object> list)
        {
            var result = new List<UserGuildMemberRequest>();
            foreach (var item in list)
            {
                // Each element must be a dictionary, or the cast throws InvalidCastException.
                var dic = (Dictionary<string, object>) item;
                var request = new UserGuildMemberRequest(dic);
                result.Add(request);
            }

            return result;
        }
    }
}
