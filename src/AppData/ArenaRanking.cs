/*
 * Represents one row of an arena leaderboard, extending the season data of UserArenaSeason with
 * the player's common info, point values, class icon and guild relationship. ParseList builds rows
 * from dictionaries through ParseObjectRanking, which first lets the base class parse the shared
 * season fields and then fills the ranking fields and guild state. The computed properties turn
 * rank, points and class into display values, some of them querying services fetched through
 * SF.Get on every read.
 */
using System.Collections.Generic;
using System.Text;

namespace AppData
{
    public class ArenaRanking : UserArenaSeason
    {
        public UserInfoCommon UserInfo { get; set; }
        public int OldArenaPoint { get; set; }
        public int CurrentRankPoint { get; set; }
        public string GuildId { get; set; }
        public string GuildMark { get; set; }
        public string GuildName { get; set; }
        public bool SameGuild { get; set; }
        public bool IsGuildMember { get; set; }
        public enum ArenaIconTop
        {
            NONE = 0,
            ICON_RANK_GOLD = 1,
            ICON_RANK_SILVER = 2,
            ICON_RANK_BRONZE = 3,
        }

        public string ArenaClassIconId { get; set; }

        /// <summary>
        /// UserInfo must be filled before GetGuildInfo runs, since the guild fields are copied from
        /// it; a null dictionary returns before anything is set.
        /// </summary>
        public void ParseObjectRanking(Dictionary<string, object> data)
        {
            if (data == null)
            {
                return;
            }

            this.ParseObjectFromServer (data, true);

            this.UserInfo = new UserInfoCommon ();
            this.UserInfo.ParseObject (JsonParser.GetDict (data, "user_info_common"));
            OldArenaPoint = JsonParser.GetInt (data, "old_rank_point");
            CurrentRankPoint = JsonParser.GetInt(data, "current_rank_point");
			ArenaClassIconId = JsonParser.GetString (data, "arena_icon_id");
            GetGuildInfo();
        }

        /// <summary>
        /// IsGuildMember is true whenever the row's user has a non-empty guild id, and an empty id
        /// returns before SameGuild is touched, leaving it at its prior value. SameGuild is false
        /// for the current user's own row; otherwise it compares the row's guild id with the local
        /// player's guild and is false when that lookup returns null.
        /// </summary>
        private void GetGuildInfo()
        {
            GuildId = this.UserInfo.GuildId;
            GuildMark = this.UserInfo.GuildIconId;
            GuildName = this.UserInfo.GuildName;
            if (string.IsNullOrEmpty(GuildId))
            {
                IsGuildMember = false;
                return;
            }
            IsGuildMember = true;
            if (this.UserInfo.Id == SF.Get<UserInfoService>().FindOne().Id)
            {
                SameGuild = false;
                return;
            }
            var myGuildInfo = SF.Get<GuildService>().GetMyGuildInData();
             
            if (myGuildInfo != null)
            {
                SameGuild = myGuildInfo.GuildId == GuildId;
            }
            else
            {
                SameGuild = false;
            }
        }

        public static List<ArenaRanking> ParseList(List<object> list)
        {
            List<ArenaRanking> rankings = new List<ArenaRanking>();
            foreach (object userItemObject in list)
            {
                Dictionary<string, object> userItemDict = (Dictionary<string, object>) userItemObject;
                ArenaRanking userItemData = new ArenaRanking();
                userItemData.ParseObjectRanking(userItemDict);
                rankings.Add(userItemData);
            }

            return rankings;
        }


        /// <summary>
        /// Prefers the best point when it is positive: BestPoint 1500 shows 1500, while BestPoint 0
        /// with CurrentRankPoint 1200 shows 1200.
        /// </summary>
        public int ArenaPointBinding
        {
            get
            {
                return BestPoint > 0 ? BestPoint : CurrentRankPoint;
            }
        }

        /// <summary>
        /// Looks up the locally stored user on every read; false if either that user or this row's
        /// UserInfo is null.
        /// </summary>
        public bool IsUser
        {
            get
            {
                var userInfo = SF.Get<UserInfoService>().FindOne();

                if (userInfo != null && UserInfo != null)
                {
                   return userInfo.Id == UserInfo.Id;
                }
                return false;
            }
        }

        /// <summary>
        /// A rank of zero or below shows GameDefine.NONE_FIELD instead of a number.
        /// </summary>
        public string GetArenaRank
        {
            get
            {
                if (ArenaRank <= 0)
                {
                    return GameDefine.NONE_FIELD;
                }
                return ArenaRank.ToString();
            }
        }

	    /// <summary>
	    /// Uses the icon id sent with the ranking when it is non-empty, otherwise falls back to the
	    /// icon looked up from season and class.
	    /// </summary>
	    public string ClassIconOffSeason
		{
			get
			{
				if (!string.IsNullOrEmpty (ArenaClassIconId))
				{
					return ArenaClassIconId;
				}

				return ClassIcon;
			}
		}

		public string ClassIcon
        {
            get
            {
                // A NONE class skips the service lookup and shows the placeholder field.
                if (ArenaClass == ArenaClassType.NONE)
                {
                    return GameDefine.NONE_FIELD;
                }

                return SF.Get<ArenaService>().GetIconClass(SeasonId, ArenaClass);
            }
        }

        public string SeasonName
        {
            get
            {
                return MasterArenaSeason != null ? MasterArenaSeason.Title : string.Empty;
            }
        }

        /// <summary>
        /// Ranks 1, 2 and 3 get gold, silver and bronze; every other rank, including 0 or below,
        /// gets NONE.
        /// </summary>
        public ArenaIconTop GetIconRank
        {
            get
            {
                if (ArenaRank == 1)
                {
                    return ArenaIconTop.ICON_RANK_GOLD;
                }
                else if (ArenaRank == 2)
                {
                    return ArenaIconTop.ICON_RANK_SILVER;
                }
                else if (ArenaRank == 3)
                {
                    return ArenaIconTop.ICON_RANK_BRONZE;
                }
                return ArenaIconTop.NONE;
            }
        }
    }
}
