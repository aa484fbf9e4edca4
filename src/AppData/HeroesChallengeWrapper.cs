/*
 * Turns dictionaries decoded from server JSON into guild and personal ranking rows, guild and user
 * hero challenge achievements, guild summaries and per-area score details, and turns area details
 * back into dictionaries. Each parse method reads fixed keys through JsonParser, falling back to
 * an empty string, zero or false, and assigns nothing when handed null. The static list parsers
 * cast each item to a dictionary and call that method. The user-level classes inherit from the
 * guild-level ones and run the base parser on the same dictionary before reading their own keys.
 * Some getters compare against the current player's guild or user, or look up area and mark data
 * once and cache it.
 */
using AppData;
using System.Collections.Generic;
using UnityEngine;

namespace AppData
{
public class GuildRanking
{
    public GuildRanking()
    { 
    }

    public string SeasonId { get; set; }
    public string AreaId { get; set; }
    public GuildInfoCommon GuildInfo { get; set; }
    public int CurrentRank { get; set; }
    public int OldRank { get; set; }

    public int CurrentScore { get; set; }

    public void ParseObjectGuildRanking(Dictionary<string, object> data)
    {
        if (data != null)
        {
			SeasonId = JsonParser.GetString(data, "season_id", string.Empty);
			AreaId = JsonParser.GetString (data, "area_id", string.Empty);
			OldRank = JsonParser.GetInt (data, "old_rank", 0);
			CurrentRank = JsonParser.GetInt (data, "cur_rank", 0);
			CurrentScore = JsonParser.GetInt (data, "cur_score", 0);
			// GuildInfo is always replaced with a fresh object, so if GetDict yields null for a
			// missing key, GuildInfo is not null but its properties stay unset.
			GuildInfo = new GuildInfoCommon ();
			GuildInfo.ParseObject (JsonParser.GetDict (data, "guild_info_common"));
        }
    }

    /// <summary>
    /// Expects a non-null list whose items are all Dictionary&lt;string, object&gt;; any other item
    /// makes the cast throw InvalidCastException, and a null item adds a row with nothing parsed.
    /// </summary>
    public static List<GuildRanking> ParseGuildList(List<object> list)
    {
        List<GuildRanking> lst = new List<GuildRanking>();
        foreach (var item in list)
        {
            var data = (Dictionary<string, object>)item;
            GuildRanking guildRanking = new GuildRanking();
            guildRanking.ParseObjectGuildRanking(data);
            lst.Add(guildRanking);
        }
        return lst;
    }

    /// <summary>
    /// True only when the player has guild data and its GuildId equals this row's guild id; rows
    /// parsed from null data have no GuildInfo and give false.
    /// </summary>
    public bool IsMyGuild
    {
        get
        {
            UserGuild myGuild = SF.Get<GuildService>().GetMyGuildInData();
            if (myGuild != null && GuildInfo != null)
                return myGuild.GuildId == GuildInfo.GuildId;
            return false;
        }
    }
}

public class PersonalRanking : GuildRanking
{
    public PersonalRanking()
    { 
    }

    public UserInfoCommon UserInfo { get; set; }
    public int GlobalRanking { get; set; }
    public List<RankingDetailArea> PersonalDetailAreaList { get; set; }

    /// <summary>
    /// Runs the guild parser first, so season, area, ranks, score and guild come from the same
    /// dictionary, then adds the user, global ranking and per-area list.
    /// </summary>
    public void ParseObjectPersonalRanking(Dictionary<string, object> data)
    {
        if (data != null)
        {
            ParseObjectGuildRanking(data);
			UserInfo = new UserInfoCommon ();
            UserInfo.ParseObject(JsonParser.GetDict(data, "user_info_common"));
			GlobalRanking = JsonParser.GetInt (data, "global_ranking", 0);
			PersonalDetailAreaList = RankingDetailArea.ParseList (JsonParser.GetListDict (data, "personal_detail_area_list"));
        }
    }

    public static List<PersonalRanking> ParsePersonalList(List<object> list)
    {
        List<PersonalRanking> lst = new List<PersonalRanking>();
        foreach (var item in list)
        {
            var data = (Dictionary<string, object>)item;
            PersonalRanking personalRanking = new PersonalRanking();
            personalRanking.ParseObjectPersonalRanking(data);
            lst.Add(personalRanking);
        }
        return lst;
    }

    /// <summary>
    /// An empty guild_id counts the same as having no guild data.
    /// </summary>
    public bool IsGuildMember
	{
		get
		{
			if (GuildInfo == null || string.IsNullOrEmpty(GuildInfo.GuildId))
				return false;
			return true;
		}
	}

    public bool IsSameGuild
    {
        get
        {
			// The current player's own row returns false, so only other members are flagged;
			// UserInfo must already be set, which the parser does for any non-null data.
			if (UserInfo.Id == SF.Get<UserInfoService>().FindOne().Id)
				return false;
            UserGuild myGuild = SF.Get<GuildService>().GetMyGuildInData();
            if (myGuild != null && GuildInfo != null)
                return myGuild.GuildId == GuildInfo.GuildId;
            return false;

        }
    }
    /// <summary>
    /// Filled from AreaId on first read and then kept, so a later change to AreaId does not change
    /// the returned area.
    /// </summary>
    private MasterArea _masterArea;

	public MasterArea MasterArea
	{
		get
		{
			// A null lookup result is not cached, so the lookup repeats on every read until an
			// area is found.
			if (_masterArea == null)
			{
				_masterArea = SF.Get<AreaService>().GetMasterArea(AreaId);
			}

			return _masterArea;
		}
	}
}

public class GuildHeroChallengeAchievement
{
    public GuildHeroChallengeAchievement()
    { 
    }

    public GuildInfoCommon GuildInfo { get; set; }
    public string SeasonId { get; set; }
    public int GuildRank { get; set; }
    public int GuildScore { get; set; }
    public List<RankingDetailArea> GuildDetailList { get; set; }

    public void ParseGuildAchievement(Dictionary<string, object> data)
    {
        if (data != null)
        {
			GuildInfo = new GuildInfoCommon();
			GuildInfo.ParseObject(JsonParser.GetDict(data, "guild_info_common"));
			SeasonId = JsonParser.GetString(data, "season_id", string.Empty);
			GuildRank = JsonParser.GetInt(data, "guild_rank", 0);
			GuildScore = JsonParser.GetInt(data, "guild_score", 0);
			GuildDetailList = RankingDetailArea.ParseList(JsonParser.GetListDict(data, "guild_detail_area_list"));
        }
    }

    public static List<GuildHeroChallengeAchievement> ParseGuildList(List<object> list)
    {
        List<GuildHeroChallengeAchievement> lst = new List<GuildHeroChallengeAchievement>();
        foreach (var item in list)
        {
            var data = (Dictionary<string, object>)item;
            GuildHeroChallengeAchievement guildAchievement = new GuildHeroChallengeAchievement();
            guildAchievement.ParseGuildAchievement(data);
            lst.Add(guildAchievement);
        }
        return lst;
    }

    /// <summary>
    /// Computed from the per-area details rather than taken from the GuildScore read from
    /// guild_score.
    /// </summary>
    public int SumScoreGuild()
    {
        return SF.Get<HeroesChallengeService>().SumScore(GuildDetailList);
    }
}

public class UserHeroChallengeAchievement : GuildHeroChallengeAchievement
{
    public UserHeroChallengeAchievement()
    { 
    }

    public UserInfoCommon UserInfo { get; set; }
    public int PersonalGuildRank { get; set; }
    public int PersonalGuildScore { get; set; }
    public int PersonalGlobalRank { get; set; }
    public int PersonalGlobalScore { get; set; }
    public List<RankingDetailArea> PersonalGlobalDetailList { get; set; }

    public void ParseUserAchievement(Dictionary<string, object> data)
    {
        if (data != null)
        {
            // Guild-level fields come from the same dictionary first; the player's own guild and
            // global rank and score follow.
            ParseGuildAchievement (data);
			UserInfo = new UserInfoCommon ();
			UserInfo.ParseObject (JsonParser.GetDict (data, "user_info_common"));
			PersonalGlobalRank = JsonParser.GetInt (data, "personal_global_rank", 0);
			PersonalGlobalScore = JsonParser.GetInt (data, "personal_global_score", 0);
			PersonalGuildRank = JsonParser.GetInt (data, "personal_guild_rank", 0);
			PersonalGuildScore = JsonParser.GetInt (data, "personal_guild_score", 0);
			PersonalGlobalDetailList = RankingDetailArea.ParseList (JsonParser.GetListDict (data, "personal_global_detail_area_list"));
        }
    }

    public static List<UserHeroChallengeAchievement> ParseUserList(List<object> list)
    {
        List<UserHeroChallengeAchievement> lst = new List<UserHeroChallengeAchievement>();
        foreach (var item in list)
        {
            var data = (Dictionary<string, object>)item;
            UserHeroChallengeAchievement userAchievement = new UserHeroChallengeAchievement();
            userAchievement.ParseUserAchievement(data);
            lst.Add(userAchievement);
        }
        return lst;
    }

    /// <summary>
    /// Like SumScoreGuild, but over PersonalGlobalDetailList instead of the PersonalGlobalScore
    /// field.
    /// </summary>
    public int SumScorePersonal()
    {
        return SF.Get<HeroesChallengeService>().SumScore(PersonalGlobalDetailList);
    }
}

public class GuildInfoCommon
{
    public GuildInfoCommon()
    { 
    }

    private string _markIconId;
    private string _memberInfo;

    public string GuildId { get; set; }

    public string GuildName { get; set; }

    public string GuildIcon { get; set; }

	public int CurrentNumMember { get; set; }

	public int MaxMember { get; set; }

	public bool IsNewbie { get; set; }

    public void ParseObject(Dictionary<string, object> data)
    {
        if (data != null)
        {
			GuildId = JsonParser.GetString (data, "guild_id", string.Empty);
			GuildName = JsonParser.GetString (data, "guild_name", string.Empty);
			GuildIcon = JsonParser.GetString (data, "guild_icon", string.Empty);
			CurrentNumMember = JsonParser.GetInt (data, "cur_num_member", 0);
			IsNewbie = JsonParser.GetBool(data, "is_newbie", false);

			// MaxMember is not read from the payload; it depends on IsNewbie, so it has to be set
			// after is_newbie is parsed.
			MaxMember = SF.Get<GuildService> ().MaxGuildMemberUI (IsNewbie);
        }
    }

	public static List<GuildInfoCommon> ParseList(List<object> list)
    {
		List<GuildInfoCommon> lst = new List<GuildInfoCommon>();
        foreach (var item in list)
        {
            var data = (Dictionary<string, object>)item;
			GuildInfoCommon guildInfo = new GuildInfoCommon();
			guildInfo.ParseObject(data);
			lst.Add(guildInfo);
        }
        return lst;
    }

    public string MarkIconId
    {
        get
        {
            // Newbie guilds show GuildIcon as is; others map it through GetGuildMark once, and the
            // result is reused only while it is non-empty, so an empty mapping is recomputed on
            // each read.
            if (IsNewbie)
                return GuildIcon;
            if (string.IsNullOrEmpty(_markIconId))
                _markIconId = SF.Get<GuildService>().GetGuildMark(GuildIcon);
            return _markIconId;
        }
    }

    public string MemberInfo
    {
        get
        {
            // Arguments go in as current then maximum; 12 members of a 30 cap pass 12 and 30 to
            // GameDefine.PROGRESS_FORMAT.
            return string.Format(GameDefine.PROGRESS_FORMAT, CurrentNumMember, MaxMember);
        }
    }
}

public class RankingDetailArea
{
    public RankingDetailArea()
    { 
    }

	private UserArea _userArea;

    public string AreaId { get; set; }
    public List<UserMonster> LstUserMonster { get; set; }
    public int Ranking { get; set; }
    public int Score { get; set; }

    public void ParseObject(Dictionary<string, object> data)
    {
        if (data != null)
        {
			AreaId = JsonParser.GetString(data, "area_id", string.Empty);
			LstUserMonster = UserMonster.ParseList(JsonParser.GetListDict(data, "user_monsters"));
			Ranking = JsonParser.GetInt(data, "ranking", 0);
			Score = JsonParser.GetInt(data, "score", 0);
        }
    }

    /// <summary>
    /// Writes the same four keys ParseObject reads, so passing this dictionary to ParseObject
    /// restores the area id, ranking and score.
    /// </summary>
    public Dictionary<string, object> ToDict()
    {
        return new Dictionary<string, object>()
        {
            {"area_id", AreaId},
            {"user_monsters", UserMonster.ToListDict(LstUserMonster)},
            {"ranking", Ranking},
            {"score", Score}
        };
    }

    public static List<RankingDetailArea> ParseList(List<object> list)
    {
        List<RankingDetailArea> lst = new List<RankingDetailArea>();
        foreach (var item in list)
        {
            var data = (Dictionary<string, object>)item;
            RankingDetailArea rankingDetailArea = new RankingDetailArea();
            rankingDetailArea.ParseObject(data);
            lst.Add(rankingDetailArea);
        }
        return lst;
    }

    /// <summary>
    /// Inverse of ParseList: each detail becomes its ToDict dictionary, in the same order.
    /// </summary>
    public static List<object> ToList(List<RankingDetailArea> list)
    {
        List<object> lst = new List<object>();
        foreach (var item in list)
        {
            lst.Add(item.ToDict());
        }
        return lst;
    }

	public UserArea UserArea
	{
		get
		{
			// Looked up from AreaId on first read and cached; a null result is looked up again on
			// the next read.
			if (_userArea == null)
			{
				_userArea = SF.Get<AreaService>().GetUserArea(AreaId);
			}
			return _userArea;
		}
	}
}
}
