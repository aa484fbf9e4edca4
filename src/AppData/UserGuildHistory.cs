/*
 * Holds one entry of a guild's activity log, filled from a server dictionary and stored
 * cache-only. ParseObjectFromDic reads the raw fields and derives Id from the Time value, so two
 * entries with equal Time share an Id. TimeString, Content and IconShow compute display text and
 * an icon id on first read and keep the result in private fields. ResetRef clears those fields so
 * the next read recomputes them, which is required after ActionType, a nickname, Icon or Time
 * changes. ToDict writes the keys ParseObjectFromDic reads, plus an id key that parsing ignores.
 */
using UnityEngine;
using MiniJSON;
using System.Collections.Generic;
using System.Text;

namespace AppData
{
    public class UserGuildHistory : BaseModel, JsonSerializer, UserModel
    {
        public UserGuildHistory()
        {
        }

        /// <summary>
        /// Builds the entry straight from a server dictionary; a null dictionary leaves every
        /// property at its default.
        /// </summary>
        public UserGuildHistory(Dictionary<string, object> data)
        {
            ParseObjectFromDic(data);
        }

        public string GuildId { set; get; }
        public string Icon { set; get; }
        public string UserId { set; get; }
        public string UserNickName { set; get; }
        public string TargetUserId { set; get; }
        public string TargetUserNickName { set; get; }
        public long Time { set; get; }

        public GuildActionTypeEnum ActionType { set; get; }

        /// <summary>
        /// Cache for TimeString; an empty result counts as not cached and is recomputed on the next
        /// read.
        /// </summary>
        private string _timeString;

        public string TimeString
        {
            get
            {
                if (string.IsNullOrEmpty(_timeString))
                {
                    _timeString = TimeHelper.ConvertTimeToGuildHistory(Time);
                }

                return _timeString;
            }
        }

        public string GetId()
        {
            return Id;
        }

        /// <summary>
        /// Cache for Content; it is checked against null only, so an empty formatted string stays
        /// cached, unlike the other two caches.
        /// </summary>
        private string _content;

        public string Content
        {
            get
            {
                if (_content == null)
                {
                    // Each action picks a GameDefine template and the nickname that fills it. The
                    // acting user (UserNickName) fills joins, leaves, self-retirement and manual
                    // master promotion. The affected user (TargetUserNickName) fills approvals,
                    // kicks, automatic master promotion and sub-master promotion or dismissal.
                    switch (ActionType)
                    {
                        case GuildActionTypeEnum.JOIN:
                            _content = string.Format(GameDefine.GUILD_HISTORY_JOIN, UserNickName);
                            break;
                        case GuildActionTypeEnum.APPROVE:
                            _content = string.Format(GameDefine.GUILD_HISTORY_APPROVE, TargetUserNickName);
                            break;
                        case GuildActionTypeEnum.LEFT:
                            _content = string.Format(GameDefine.GUILD_HISTORY_LEFT, UserNickName);
                            break;
                        case GuildActionTypeEnum.LEFT_AUTO_RANK:
                            _content = string.Format(GameDefine.GUILD_HISTORY_LEFT_AUTO, UserNickName);
                            break;
                        case GuildActionTypeEnum.PROMOTE_MASTER:
                            _content = string.Format(GameDefine.GUILD_HISTORY_PROMOTE_MASTER, UserNickName);
                            break;
                        case GuildActionTypeEnum.PROMOTE_MASTER_AUTO:
                            _content = string.Format(GameDefine.GUILD_HISTORY_PROMOTE_MASTER_AUTO, TargetUserNickName);
                            break;
                        case GuildActionTypeEnum.PROMOTE_SUB_MASTER:
                            _content = string.Format(GameDefine.GUILD_HISTORY_PROMOTE_SUB_MASTER, TargetUserNickName);
                            break;
                        case GuildActionTypeEnum.DISMISS_SUB_MASTER:
                            _content = string.Format(GameDefine.GUILD_HISTORY_DISMISS_SUB_MASTER, TargetUserNickName);
                            break;
                        case GuildActionTypeEnum.RETIRE_SUB_MASTER:
                            _content = string.Format(GameDefine.GUILD_HISTORY_RETIRE_SUB_MASTER, UserNickName);
                            break;
                        case GuildActionTypeEnum.LEFT_AUTO_LOGIN:
                            _content = string.Format(GameDefine.GUILD_HISTORY_KICK, UserNickName);
                            break;
                        case GuildActionTypeEnum.KICK:
                            _content = string.Format(GameDefine.GUILD_HISTORY_KICK, TargetUserNickName);
                            break;
                        case GuildActionTypeEnum.CHANGE_NAME:
                            // These settings-change templates are formatted with no arguments.
                            // string.Format still parses them, so a template containing a
                            // placeholder such as {0} would throw FormatException, and literal
                            // braces must be doubled.
                            _content = string.Format(GameDefine.GUILD_HISTORY_CHANGE_NAME);
                            break;
                        case GuildActionTypeEnum.CHANGE_MARK:
                            _content = string.Format(GameDefine.GUILD_HISTORY_CHANGE_MARK);
                            break;
                        case GuildActionTypeEnum.CHANGE_JOIN_OPTION_TO_OFF:
                            _content = string.Format(GameDefine.GUILD_HISTORY_CHANGE_JOIN_OPTION_TO_OFF);
                            break;
                        case GuildActionTypeEnum.CHANGE_JOIN_OPTION_TO_ON:
                            _content = string.Format(GameDefine.GUILD_HISTORY_CHANGE_JOIN_OPTION_TO_ON);
                            break;
                        case GuildActionTypeEnum.CHANGE_NEWS:
                            _content = string.Format(GameDefine.GUILD_HISTORY_CHANGE_NEWS);
                            break;
                        case GuildActionTypeEnum.CHANGE_ABOUT:
                            _content = string.Format(GameDefine.GUILD_HISTORY_CHANGE_ABOUT);
                            break;
                        // An unmapped action leaves _content null and callers receive null. Every
                        // later read of Content then repeats the switch and logs the error again.
                        default:
                            Debug.LogError("Unknow action " + ActionType);
                            break;
                    }
                }
                return _content;
            }
        }

        /// <summary>
        /// Cache for IconShow; like TimeString it counts as unset when empty, so a failed lookup is
        /// retried on every read.
        /// </summary>
        private string _iconShow;

        public string IconShow
        {
            get
            {
                if (string.IsNullOrEmpty(_iconShow))
                {
                    var useTargetUserId = false;
                    // The icon depends on the guild returned by GetMyGuildInData, not on this
                    // entry's GuildId, so a change to that guild's state needs ResetRef to show.
                    var guildMaster = SF.Get<GuildService>().GetMyGuildInData();
                    // In a newbie guild every entry shows the guild's mark icon. Otherwise only
                    // automatic master promotions show it, and all other actions use the Icon
                    // monster.
                    if (guildMaster.IsNewbieGuild)
                    {
                        useTargetUserId = true;
                    }
                    else if (ActionType == GuildActionTypeEnum.PROMOTE_MASTER_AUTO)
                    {
                        useTargetUserId = true;
                    }

                    if (useTargetUserId)
                    {
                        _iconShow =  guildMaster.MarkIconId;
                    }
                    else
                    {
                        // Icon holds a monster id, and the entry shows that monster's thumbnail.
                        // An empty Icon or an unknown id leaves IconShow null.
                        if (!string.IsNullOrEmpty(Icon))
                        {
                            var masterMonster =
                                CRUDFactory.GetCRUDByModel<MasterMonster>().FindById(Icon);
                            if (masterMonster != null)
                            {
                                _iconShow = masterMonster.ThumbnailImageId;
                            }
                        }
                    }
                }

                return _iconShow;
            }
        }

        public string Serialize()
        {
            return Json.Serialize(ToDict());
        }

        public Dictionary<string, object> ToDict()
        {
            // Only raw fields are written, not the cached display strings, so an instance rebuilt
            // by ParseObjectFromDic recomputes them lazily.
            var dictionary = GetDefaultDict();
            dictionary.Add("id", Id);
            dictionary.Add("guild_id", GuildId);
            dictionary.Add("user_id", UserId);
            dictionary.Add("nickname", UserNickName);
            dictionary.Add("target_user", TargetUserId);
            dictionary.Add("target_nickname", TargetUserNickName);
            dictionary.Add("time", Time);
            // ActionType goes in as an enum value; ParseObjectFromDic reads the action key back as
            // a string through ParseEnumDefault.
            dictionary.Add("action", ActionType);
            dictionary.Add("icon", Icon);
            return dictionary;
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObjectFromDic(dict);
        }

        public void Deserialize(string json)
        {
            var dict = Json.Deserialize(json) as Dictionary<string, object>;
            if (dict != null)
            {
                ParseObjectFromDic(dict);
            }
        }

        public override StorageTypeEnum StorageType()
        {
            // CacheOnly selects the same storage mode as UserGuildMember, in contrast to the
            // SyncOnly action and notify models.
            return StorageTypeEnum.CacheOnly;
        }

        public void ParseObjectFromDic(Dictionary<string, object> data)
        {
            if (data != null)
            {
                // No defaults are passed here, so missing keys take JsonParser's own defaults.
                // Base-model fields are not parsed, unlike in the SyncOnly models.
                GuildId = JsonParser.GetString(data, "guild_id");
                Time = JsonParser.GetLong(data, "time");
                // Id is the event time as text: a Time of 12345 gives Id "12345". The id key
                // written by ToDict is not read back.
                Id = Time.ToString();
                UserId = JsonParser.GetString(data, "user_id");
                UserNickName = JsonParser.GetString(data, "nickname");
                TargetUserId = JsonParser.GetString(data, "target_user");
                TargetUserNickName = JsonParser.GetString(data, "target_nickname");
                Icon = JsonParser.GetString(data, "icon");
                ActionType = JsonParser.ParseEnumDefault<GuildActionTypeEnum>(JsonParser.GetString(data, "action"));
            }
        }

        public void ResetRef()
        {
            // Clearing all three caches makes Content, IconShow and TimeString rebuild from
            // current fields, for instance after the current guild's newbie flag or mark icon
            // changes.
            _content = null;
            _iconShow = null;
            _timeString = null;
        }
    }
}
