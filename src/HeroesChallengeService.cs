using System;
using System.Collections.Generic;
using System.Linq;
using AppData;
using BriteLix;
using Gameprotobuf;
using static CommonObj;

/// <summary>
/// The guild score battle (Heroes Challenge): its seasons (MasterHeroesChallenge) and their phases,
/// the area of the season open now, the player's record of each season (UserHeroesChallenge, id =
/// season id) with its play limit and score rewards, and the server's rankings and achievements
/// (/api/heroes_challenge/*). A season runs from StartDate to EndSeasonDate: battles until EndDate,
/// statistics until SendRewardDate, rewards after that.
/// </summary>
public partial class HeroesChallengeService : DomainService<UserHeroesChallenge>, IService
{
    private CRUD<MasterHeroesChallenge> _seasonCrud;
    private CRUD<UserHeroesChallengeSeasonInfo> _seasonInfoCrud;
    private CRUD<MasterArenaRankingReward> _rankingRewardCrud;
    private CRUD<MasterArenaPointReward> _scoreRewardCrud;
    private CRUD<UserInfo> _userInfoCrud;

    /// <summary>
    /// The server's time of the ranking snapshot last received (0 before any).
    /// </summary>
    public long PreviousTimeCacheRanking;

    public HeroesChallengeService()
    {
        Init();
    }

    public void Init()
    {
        crud = CRUDFactory.GetCRUDByModel<UserHeroesChallenge>();
        _seasonCrud = CRUDFactory.GetCRUDByModel<MasterHeroesChallenge>();
        _seasonInfoCrud = CRUDFactory.GetCRUDByModel<UserHeroesChallengeSeasonInfo>();
        _rankingRewardCrud = CRUDFactory.GetCRUDByModel<MasterArenaRankingReward>();
        _scoreRewardCrud = CRUDFactory.GetCRUDByModel<MasterArenaPointReward>();
        _userInfoCrud = CRUDFactory.GetCRUDByModel<UserInfo>();
    }

    private HeroesChallengeConfig Config
    {
        get { return SF.Get<MasterAppSettingService>().GetConfig<HeroesChallengeConfig>(); }
    }

    /// <summary>
    /// True once the ranking snapshot last received is older than the refresh interval of the
    /// config, so the rankings shown must be fetched again.
    /// </summary>
    public bool IsIntervalCache
    {
        get
        {
            HeroesChallengeConfig config = Config;
            long interval = config != null ? config.RefreshChallengeRankingInterval : 0;
            return TimeHelper.CurrentTimeStamp() >= PreviousTimeCacheRanking + interval;
        }
    }

    public void Update(UserHeroesChallenge userSeason)
    {
        crud.Update(userSeason);
    }

    #region Seasons

    public MasterHeroesChallenge FindMasterChallengeSeason(string seasonId)
    {
        if (string.IsNullOrEmpty(seasonId))
        {
            return null;
        }
        return _seasonCrud.FindById(seasonId);
    }

    public UserHeroesChallenge FindUserChallengeSeason(string seasonId, bool isRealData)
    {
        return crud.FindById(seasonId, isRealData);
    }

    /// <summary>
    /// The season running now (from StartDate until EndSeasonDate, all three phases), or null.
    /// </summary>
    public MasterHeroesChallenge GetCurrentSeason()
    {
        return _seasonCrud.GetListAll().FirstOrDefault(s => s != null && TimeHelper.InDate(s.StartDate, s.EndSeasonDate));
    }

    /// <summary>
    /// The first season that starts after now, or null.
    /// </summary>
    public MasterHeroesChallenge GetNextSeason()
    {
        long now = TimeHelper.CurrentTimeStamp();
        return _seasonCrud.GetListAll().Where(s => s != null && s.StartDate > now).OrderBy(s => s.StartDate).FirstOrDefault();
    }

    /// <summary>
    /// Up to recentNum seasons that have started, newest first (the current one included).
    /// </summary>
    public List<MasterHeroesChallenge> GetListRecentSeasons(int recentNum)
    {
        long now = TimeHelper.CurrentTimeStamp();
        return _seasonCrud.GetListAll().Where(s => s != null && s.StartDate <= now)
            .OrderByDescending(s => s.StartDate).Take(recentNum).ToList();
    }

    /// <summary>
    /// The phase of the season running now; NEXT_SEASON between seasons when one is planned, else
    /// NONE.
    /// </summary>
    public ArenaSeasonTime GetHeroesChallengeSeasonTime()
    {
        long now = TimeHelper.CurrentTimeStamp();
        foreach (MasterHeroesChallenge season in _seasonCrud.GetListAll())
        {
            if (season != null && season.StartDate <= now && now < season.EndSeasonDate)
            {
                if (now < season.EndDate)
                {
                    return ArenaSeasonTime.BATTLE_TIME;
                }
                if (now < season.SendRewardDate)
                {
                    return ArenaSeasonTime.STATISTIC_TIME;
                }
                return ArenaSeasonTime.REWARD_TIME;
            }
        }
        return GetNextSeason() != null ? ArenaSeasonTime.NEXT_SEASON : ArenaSeasonTime.NONE;
    }

    /// <summary>
    /// The player's record of the current season, made (and saved) on first use; null when no
    /// season runs.
    /// </summary>
    public UserHeroesChallenge GetCurrentUserSeason()
    {
        MasterHeroesChallenge season = GetCurrentSeason();
        if (season == null)
        {
            return null;
        }
        UserHeroesChallenge userSeason = crud.FindById(season.Id);
        if (userSeason == null)
        {
            userSeason = new UserHeroesChallenge();
            userSeason.Id = season.Id;
            userSeason.HeroesChallengeSeasonId = season.Id;
            crud.Update(userSeason);
        }
        if (userSeason.ResetBattleInfo == null)
        {
            userSeason.ResetBattleInfo = new HeroesChallengeResetData();
        }
        if (userSeason.ResetBattleInfo.ListJoin == null)
        {
            userSeason.ResetBattleInfo.ListJoin = new List<ItemList>();
        }
        return userSeason;
    }

    /// <summary>
    /// The season time slot (of the current season) whose [StartDate, EndDate) holds now, or null.
    /// </summary>
    private ItemDateTime GetCurrentDateTime()
    {
        MasterHeroesChallenge season = GetCurrentSeason();
        if (season == null)
        {
            return null;
        }
        long now = TimeHelper.CurrentTimeStamp();
        return season.LstDateTime.FirstOrDefault(d => d.AreaInfo != null && d.StartDate <= now && now < d.EndDate);
    }

    /// <summary>
    /// The player's area of the season area open now, or null between slots or seasons.
    /// </summary>
    public UserArea GetCurrentAreaInSeason()
    {
        ItemDateTime slot = GetCurrentDateTime();
        if (slot == null)
        {
            return null;
        }
        return CRUDFactory.GetCRUDByModel<UserArea>().FindById(slot.AreaInfo.Id);
    }

    /// <summary>
    /// The time slots of the current season in time order, the one open now marked CURRENT and the
    /// first later one NEXT. Without a current season: one entry with no area (no session).
    /// </summary>
    public List<TimeListInfo> GetListAreaTime()
    {
        List<TimeListInfo> result = new List<TimeListInfo>();
        MasterHeroesChallenge season = GetCurrentSeason();
        if (season == null || season.LstDateTime.Count == 0)
        {
            result.Add(new TimeListInfo(null, string.Empty, TimeTypeEnum.NONE));
            return result;
        }
        long now = TimeHelper.CurrentTimeStamp();
        bool isNextSet = false;
        foreach (ItemDateTime slot in season.LstDateTime)
        {
            TimeTypeEnum type = TimeTypeEnum.NONE;
            if (slot.StartDate <= now && now < slot.EndDate)
            {
                type = TimeTypeEnum.CURRENT;
            }
            else if (!isNextSet && slot.StartDate > now)
            {
                type = TimeTypeEnum.NEXT;
                isNextSet = true;
            }
            DateTime start = TimeHelper.ConvertTickToDayTimeJP(slot.StartDate);
            DateTime end = TimeHelper.ConvertTickToDayTimeJP(slot.EndDate);
            string text = start.ToString("MM/dd HH:mm") + "~" + end.ToString("MM/dd HH:mm");
            result.Add(new TimeListInfo(slot.AreaInfo, text, type));
        }
        return result;
    }

    #endregion

    #region Play limit

    /// <summary>
    /// Starts a new play count when the area of the season changed or its time slot began after
    /// the last reset.
    /// </summary>
    public void CheckResetLimitCondition(string areaId)
    {
        UserHeroesChallenge userSeason = GetCurrentUserSeason();
        if (userSeason == null)
        {
            return;
        }
        HeroesChallengeResetData info = userSeason.ResetBattleInfo;
        long slotStart = 0;
        ItemDateTime slot = GetCurrentDateTime();
        if (slot != null && slot.AreaInfo.Id == areaId)
        {
            slotStart = slot.StartDate;
        }
        if (info.AreaId != areaId || info.ResetDate < slotStart)
        {
            userSeason.ResetBattleInfo = new HeroesChallengeResetData();
            userSeason.ResetBattleInfo.AreaId = areaId;
            userSeason.ResetBattleInfo.ResetDate = TimeHelper.CurrentTimeStamp();
            crud.Update(userSeason);
        }
    }

    /// <summary>
    /// Counts one battle in the area; in a multi battle a guest also records the host it joined,
    /// under the guest's guild (RoomInfo.IsLimitGuest reads this).
    /// </summary>
    public void UpdateResetDataHeroesChallenge(bool isSingle, string areaId, List<PlayerDto> members)
    {
        CheckResetLimitCondition(areaId);
        UserHeroesChallenge userSeason = GetCurrentUserSeason();
        if (userSeason == null)
        {
            return;
        }
        HeroesChallengeResetData info = userSeason.ResetBattleInfo;
        info.TotalPlay++;
        if (!isSingle && members != null)
        {
            PlayerDto host = members.FirstOrDefault(m => m != null && m.Master);
            UserInfo me = _userInfoCrud.FindOne();
            UserGuild guild = SF.Get<GuildService>().GetMyGuildInData();
            if (host != null && me != null && guild != null && host.Id != me.Id)
            {
                ItemList join = info.ListJoin.FirstOrDefault(j => j.Id == guild.GuildId);
                if (join == null)
                {
                    join = new ItemList();
                    join.Id = guild.GuildId;
                    info.ListJoin.Add(join);
                }
                if (join.ListIdData == null)
                {
                    join.ListIdData = new List<string>();
                }
                if (!join.ListIdData.Contains(host.Id))
                {
                    join.ListIdData.Add(host.Id);
                }
            }
        }
        crud.Update(userSeason);
        UserDataSyncService.SyncForLogic(DataLogicType.HEROES_CHALLENGE_SEASON);
    }

    /// <summary>
    /// Uses one recovery medicine to restart the play count of the current season.
    /// </summary>
    public BusinessResult ProcessLogicResetMedicine()
    {
        BusinessResult result = new BusinessResult();
        UserInfo userInfo = _userInfoCrud.FindOne();
        UserHeroesChallenge userSeason = GetCurrentUserSeason();
        if (userInfo == null || userSeason == null || userInfo.HeroesChallengeResetMedicine <= 0)
        {
            result.result = BusinessResult.FAIL;
            return result;
        }
        StorageHelper.Begin();
        userInfo.HeroesChallengeResetMedicine = userInfo.HeroesChallengeResetMedicine - 1;
        _userInfoCrud.Update(userInfo);
        string areaId = userSeason.ResetBattleInfo.AreaId;
        userSeason.ClearResetInfo();
        userSeason.ResetBattleInfo.AreaId = areaId;
        userSeason.ResetBattleInfo.ResetDate = TimeHelper.CurrentTimeStamp();
        crud.Update(userSeason);
        StorageHelper.Commit();
        UserDataSyncService.SyncForLogic(DataLogicType.HEROES_CHALLENGE_SEASON);
        result.result = BusinessResult.SUCCESS;
        return result;
    }

    #endregion

    #region Rewards

    public List<RewardRange> GetListRewardRanking(string rankingRewardId)
    {
        List<RewardRange> result = new List<RewardRange>();
        MasterArenaRankingReward reward = _rankingRewardCrud.FindById(rankingRewardId);
        if (reward != null && reward.RankingRewardList != null)
        {
            result.AddRange(reward.RankingRewardList);
        }
        return result;
    }

    public List<ItemNum> GetListRewardChallengeScore(string scoreRewardId)
    {
        List<ItemNum> result = new List<ItemNum>();
        MasterArenaPointReward reward = _scoreRewardCrud.FindById(scoreRewardId);
        if (reward != null && reward.PointRewardList != null)
        {
            result.AddRange(reward.PointRewardList);
        }
        return result;
    }

    /// <summary>
    /// The player's season score as last known (the cached season info, else the one kept on the
    /// season record).
    /// </summary>
    private int CurrentScore(UserHeroesChallenge userSeason)
    {
        UserHeroesChallengeSeasonInfo info = FindHeroesChallengeInfoCache(userSeason.Id);
        if (info == null && userSeason.HeroesChallengeInfo != null && userSeason.HeroesChallengeInfo.PersonalGlobalDetailAreaList != null)
        {
            info = userSeason.HeroesChallengeInfo;
        }
        return info != null ? info.TotalPersonGlobalScore : 0;
    }

    /// <summary>
    /// The score rewards reached and not yet taken, by score: [reward, next higher reward or null].
    /// Thresholds above LastScoreReward and up to the current score are added first.
    /// </summary>
    public SortedDictionary<int, KeyValuePair<ItemNum, ItemNum>> CheckScoreReward()
    {
        SortedDictionary<int, KeyValuePair<ItemNum, ItemNum>> result = new SortedDictionary<int, KeyValuePair<ItemNum, ItemNum>>();
        UserHeroesChallenge userSeason = GetCurrentUserSeason();
        MasterHeroesChallenge season = GetCurrentSeason();
        if (userSeason == null || season == null || TimeHelper.CurrentTimeStamp() >= season.SendRewardDate)
        {
            return result;
        }
        List<ItemNum> thresholds = GetListRewardChallengeScore(season.ScoreRewardId);
        if (userSeason.ScoreRewardList == null)
        {
            userSeason.ScoreRewardList = new List<ItemNum>();
        }
        int score = CurrentScore(userSeason);
        if (score > userSeason.LastScoreReward)
        {
            bool isNew = false;
            foreach (ItemNum item in thresholds.Where(t => t.Num > userSeason.LastScoreReward && t.Num <= score))
            {
                if (userSeason.ScoreRewardList.All(s => s.Num != item.Num))
                {
                    userSeason.ScoreRewardList.Add(item);
                    isNew = true;
                }
            }
            if (isNew)
            {
                userSeason.LastScoreReward = score;
                crud.Update(userSeason);
            }
        }
        foreach (ItemNum item in userSeason.ScoreRewardList)
        {
            if (!result.ContainsKey(item.Num))
            {
                ItemNum next = thresholds.Where(t => t.Num > item.Num).OrderBy(t => t.Num).FirstOrDefault();
                result.Add(item.Num, new KeyValuePair<ItemNum, ItemNum>(item, next));
            }
        }
        return result;
    }

    /// <summary>
    /// Grants the score rewards of these scores; a reward whose grant fails stays to be taken.
    /// </summary>
    public void ReceiveScoreRewards(List<int> scores)
    {
        UserHeroesChallenge userSeason = GetCurrentUserSeason();
        if (userSeason == null || scores == null || userSeason.ScoreRewardList == null)
        {
            return;
        }
        StorageHelper.Begin();
        foreach (int score in scores)
        {
            ItemNum item = userSeason.ScoreRewardList.FirstOrDefault(s => s.Num == score);
            if (item == null)
            {
                continue;
            }
            BusinessResult result = SF.Get<Gamerewardservice>().ReceiveReward(item.Id, false, ActionLogType.HERO_CHALLENGE_SCORE_REWARD);
            if (result.result == BusinessResult.SUCCESS)
            {
                userSeason.ScoreRewardList.Remove(item);
            }
        }
        crud.Update(userSeason);
        StorageHelper.Commit();
        UserDataSyncService.SyncForLogic(DataLogicType.HEROES_CHALLENGE_SEASON);
    }

    /// <summary>
    /// Score rewards left untaken in seasons whose rewards were sent go to the gift box.
    /// </summary>
    public void CheckExpiredScoreReward()
    {
        long now = TimeHelper.CurrentTimeStamp();
        List<UserHeroesChallenge> expired = crud.GetListAll().Where(s => s != null && s.ScoreRewardList != null && s.ScoreRewardList.Count > 0
            && s.MasterHeroesChallenge != null && s.MasterHeroesChallenge.SendRewardDate <= now).ToList();
        if (expired.Count == 0)
        {
            return;
        }
        StorageHelper.Begin();
        GiftboxService giftboxService = SF.Get<GiftboxService>();
        foreach (UserHeroesChallenge season in expired)
        {
            foreach (ItemNum item in season.ScoreRewardList)
            {
                giftboxService.SendGift(item.Id, SourceTypeEnum.HERO_CHALLENGE_SCORE_REWARD, season.Id, string.Empty, false);
            }
            season.ScoreRewardList.Clear();
            crud.Update(season);
        }
        StorageHelper.Commit();
        UserDataSyncService.SyncForLogic(DataLogicType.HEROES_CHALLENGE_SEASON);
    }

    /// <summary>
    /// A season whose ranking rewards arrived from the server but are not yet sent to the gift box.
    /// </summary>
    public UserHeroesChallenge GetSeasonReward()
    {
        return crud.GetListAll().FirstOrDefault(s => s != null && s.StatusType == HeroesChallengeStatus.RECEIVED_REWARD);
    }

    /// <summary>
    /// Sends the guild and personal ranking rewards of the season to the gift box once, then marks
    /// the season DONE.
    /// </summary>
    public void UpdateChallengeSeasonReward(string seasonId)
    {
        UserHeroesChallenge userSeason = crud.FindById(seasonId);
        if (userSeason == null || userSeason.StatusType != HeroesChallengeStatus.RECEIVED_REWARD)
        {
            return;
        }
        StorageHelper.Begin();
        GiftboxService giftboxService = SF.Get<GiftboxService>();
        if (!string.IsNullOrEmpty(userSeason.GuildRankingRewardId))
        {
            giftboxService.SendGift(userSeason.GuildRankingRewardId, SourceTypeEnum.HERO_CHALLENGE_GUILD_RANKING, seasonId, GameDefine.HEROES_CHALLENGE_REWARD_GUILD_RANKING, false);
        }
        if (!string.IsNullOrEmpty(userSeason.PersonalRankingRewardId))
        {
            giftboxService.SendGift(userSeason.PersonalRankingRewardId, SourceTypeEnum.HERO_CHALLENGE_PERSONAL_RANKING, seasonId, GameDefine.HEROES_CHALLENGE_REWARD_PERSONAL_RANKING, false);
        }
        userSeason.StatusType = HeroesChallengeStatus.DONE;
        crud.Update(userSeason);
        StorageHelper.Commit();
        UserDataSyncService.SyncForLogic(DataLogicType.HEROES_CHALLENGE_SEASON);
    }

    #endregion

    #region Ranking helpers

    public int SumScore(List<RankingDetailArea> list)
    {
        if (list == null)
        {
            return 0;
        }
        return list.Where(a => a != null).Sum(a => a.Score);
    }

    /// <summary>
    /// The rank (isRank) or the score in this area of the list; 0 when the area is not there.
    /// </summary>
    public int FindInfoInArea(bool isRank, List<RankingDetailArea> list, string areaId)
    {
        if (list == null)
        {
            return 0;
        }
        RankingDetailArea area = list.FirstOrDefault(a => a != null && a.AreaId == areaId);
        if (area == null)
        {
            return 0;
        }
        return isRank ? area.Ranking : area.Score;
    }

    public ArenaRanking.ArenaIconTop GetIconRank(int rank)
    {
        switch (rank)
        {
            case 1:
                return ArenaRanking.ArenaIconTop.ICON_RANK_GOLD;
            case 2:
                return ArenaRanking.ArenaIconTop.ICON_RANK_SILVER;
            case 3:
                return ArenaRanking.ArenaIconTop.ICON_RANK_BRONZE;
            default:
                return ArenaRanking.ArenaIconTop.NONE;
        }
    }

    /// <summary>
    /// NONE when unranked; UP when there was no earlier rank or the number fell; DOWN when it rose.
    /// </summary>
    public UpDownRankingEnum CheckStateRanking(int oldRank, int currentRank)
    {
        if (currentRank <= 0)
        {
            return UpDownRankingEnum.NONE;
        }
        if (oldRank <= 0 || oldRank > currentRank)
        {
            return UpDownRankingEnum.UP;
        }
        if (oldRank < currentRank)
        {
            return UpDownRankingEnum.DOWN;
        }
        return UpDownRankingEnum.EQUAL;
    }

    /// <summary>
    /// The error dialog of a failed request; the retry runs after the player closes it.
    /// </summary>
    public void ShowMessage(Action retry = null)
    {
        SceneManager.Instance.HideLoading();
        SceneManager.Instance.ShowApiError((int)Error.CONNECTION, (args) =>
        {
            if (retry != null)
            {
                SceneManager.Instance.ShowLoading(true, true);
                retry();
            }
        });
    }

    public UserHeroesChallengeSeasonInfo FindHeroesChallengeInfoCache(string seasonId)
    {
        if (string.IsNullOrEmpty(seasonId))
        {
            return null;
        }
        return _seasonInfoCrud.FindById(seasonId);
    }

    #endregion

    #region Server requests

    private static Action<APIBase<Dictionary<string, object>>, string> OnError(Action<int, string> onError, Action onNoHandler)
    {
        return (apiRef, reason) =>
        {
            if (onError != null)
            {
                onError(apiRef.StatusCode, reason);
            }
            else if (onNoHandler != null)
            {
                onNoHandler();
            }
        };
    }

    private static int SeasonIdValue(string seasonId)
    {
        return PrimitiveHelper.StringToInt(seasonId);
    }

    private void KeepRankingTime(Dictionary<string, object> body)
    {
        long time = JsonParser.GetLong(body, "ranking_time", 0);
        if (time > 0)
        {
            PreviousTimeCacheRanking = time;
        }
    }

    /// <summary>
    /// The player's ranks and scores of the season, kept as the season's cached info.
    /// </summary>
    public void GetMySeasonInfo(string seasonId, Action<UserHeroesChallengeSeasonInfo> callBack, Action<int, string> onError = null)
    {
        APIGetMySeasonInfo api = new APIGetMySeasonInfo();
        api.OnComplete = (body) =>
        {
            UserHeroesChallengeSeasonInfo info = null;
            if (body != null)
            {
                KeepRankingTime(body);
                info = SaveSeasonInfo(seasonId, new UserHeroesChallengeSeasonInfo(body));
            }
            if (callBack != null)
            {
                callBack(info);
            }
        };
        api.OnErrorGUI = OnError(onError, () =>
        {
            if (callBack != null)
            {
                callBack(null);
            }
        });
        api.Body = new Dictionary<string, object>
        {
            {"season_id", SeasonIdValue(seasonId)},
        };
        api.Request();
    }

    private UserHeroesChallengeSeasonInfo SaveSeasonInfo(string seasonId, UserHeroesChallengeSeasonInfo newData)
    {
        if (string.IsNullOrEmpty(newData.SeasonId))
        {
            newData.SeasonId = seasonId;
        }
        UserHeroesChallengeSeasonInfo cache = _seasonInfoCrud.FindById(newData.SeasonId);
        if (cache == null)
        {
            newData.Id = newData.SeasonId;
            cache = newData;
        }
        else
        {
            cache.UpdateNewData(newData);
            cache.Top1GuildScore = newData.Top1GuildScore;
            cache.OldScore = newData.OldScore;
            if (newData.UserCommon != null)
            {
                cache.UserCommon = newData.UserCommon;
            }
        }
        _seasonInfoCrud.Update(cache);
        return cache;
    }

    public void GetListGuildRanking(string seasonId, string areaId, int fromRank, int toRank, Action<List<GuildRanking>> callBack, Action<int, string> onError = null)
    {
        APIGetListGuildRanking api = new APIGetListGuildRanking();
        api.OnComplete = (body) =>
        {
            List<GuildRanking> list = new List<GuildRanking>();
            if (body != null)
            {
                KeepRankingTime(body);
                list = GuildRanking.ParseGuildList(JsonParser.GetListDict(body, "data") ?? new List<object>());
            }
            if (callBack != null)
            {
                callBack(list);
            }
        };
        api.OnErrorGUI = OnError(onError, () =>
        {
            if (callBack != null)
            {
                callBack(new List<GuildRanking>());
            }
        });
        api.Body = new Dictionary<string, object>
        {
            {"season_id", SeasonIdValue(seasonId)},
            {"area_id", areaId},
            {"from_rank", fromRank},
            {"to_rank", toRank},
        };
        api.Request();
    }

    /// <summary>
    /// Players' ranking of the season: over all players (isGlobal) or inside the player's guild.
    /// </summary>
    public void GetListPersonalRanking(bool isGlobal, string seasonId, string areaId, int fromRank, int toRank, Action<List<PersonalRanking>> callBack, Action<int, string> onError = null)
    {
        APIGetListPersonalRanking api = new APIGetListPersonalRanking();
        api.OnComplete = (body) =>
        {
            List<PersonalRanking> list = new List<PersonalRanking>();
            if (body != null)
            {
                KeepRankingTime(body);
                list = PersonalRanking.ParsePersonalList(JsonParser.GetListDict(body, "data") ?? new List<object>());
            }
            if (callBack != null)
            {
                callBack(list);
            }
        };
        api.OnErrorGUI = OnError(onError, () =>
        {
            if (callBack != null)
            {
                callBack(new List<PersonalRanking>());
            }
        });
        UserGuild guild = SF.Get<GuildService>().GetMyGuildInData();
        api.Body = new Dictionary<string, object>
        {
            {"season_id", SeasonIdValue(seasonId)},
            {"area_id", areaId},
            {"is_global", isGlobal},
            {"guild_id", guild != null ? guild.GuildId : string.Empty},
            {"from_rank", fromRank},
            {"to_rank", toRank},
        };
        api.Request();
    }

    /// <summary>
    /// The members' ranking inside one guild for the season.
    /// </summary>
    public void GetGuildDetailRanking(string seasonId, string guildId, Action<List<PersonalRanking>> callBack, Action<int, string> onError = null)
    {
        APIGetGuildDetailRanking api = new APIGetGuildDetailRanking();
        api.OnComplete = (body) =>
        {
            List<PersonalRanking> list = new List<PersonalRanking>();
            if (body != null)
            {
                KeepRankingTime(body);
                list = PersonalRanking.ParsePersonalList(JsonParser.GetListDict(body, "data") ?? new List<object>());
            }
            if (callBack != null)
            {
                callBack(list);
            }
        };
        api.OnErrorGUI = OnError(onError, () =>
        {
            if (callBack != null)
            {
                callBack(new List<PersonalRanking>());
            }
        });
        api.Body = new Dictionary<string, object>
        {
            {"season_id", SeasonIdValue(seasonId)},
            {"guild_id", guildId},
        };
        api.Request();
    }

    private List<int> RecentSeasonIds()
    {
        return GetListRecentSeasons(3).Select(s => SeasonIdValue(s.Id)).ToList();
    }

    /// <summary>
    /// A guild's results in the recent seasons.
    /// </summary>
    public void GetGuildAchievement(string guildId, Action<List<GuildHeroChallengeAchievement>> callBack, Action<int, string> onError = null)
    {
        APIGetGuildAchievementChallenge api = new APIGetGuildAchievementChallenge();
        api.OnComplete = (body) =>
        {
            List<GuildHeroChallengeAchievement> list = new List<GuildHeroChallengeAchievement>();
            if (body != null)
            {
                list = GuildHeroChallengeAchievement.ParseGuildList(JsonParser.GetListDict(body, "data") ?? new List<object>());
            }
            if (callBack != null)
            {
                callBack(list);
            }
        };
        api.OnErrorGUI = OnError(onError, () =>
        {
            if (callBack != null)
            {
                callBack(new List<GuildHeroChallengeAchievement>());
            }
        });
        api.Body = new Dictionary<string, object>
        {
            {"guild_id", guildId},
            {"season_list", RecentSeasonIds()},
        };
        api.Request();
    }

    /// <summary>
    /// A player's results in the recent seasons.
    /// </summary>
    public void GetUserAchievement(string userId, Action<List<UserHeroChallengeAchievement>> callBack, Action<int, string> onError = null)
    {
        APIGetUserAchievementChallenge api = new APIGetUserAchievementChallenge();
        api.OnComplete = (body) =>
        {
            List<UserHeroChallengeAchievement> list = new List<UserHeroChallengeAchievement>();
            if (body != null)
            {
                list = UserHeroChallengeAchievement.ParseUserList(JsonParser.GetListDict(body, "data") ?? new List<object>());
            }
            if (callBack != null)
            {
                callBack(list);
            }
        };
        api.OnErrorGUI = OnError(onError, () =>
        {
            if (callBack != null)
            {
                callBack(new List<UserHeroChallengeAchievement>());
            }
        });
        api.Body = new Dictionary<string, object>
        {
            {"user_id", userId},
            {"season_list", RecentSeasonIds()},
        };
        api.Request();
    }

    /// <summary>
    /// The other members of the player's guild as helpers; those whose leader has the attribute
    /// of the area come first.
    /// </summary>
    public void GetGuildHelper(string stageId, AttributeTypeEnum attribute, Action<List<UserInfoCommon>> callBack)
    {
        UserGuild guild = SF.Get<GuildService>().GetMyGuildInData();
        if (guild == null)
        {
            callBack(new List<UserInfoCommon>());
            return;
        }
        UserInfo me = _userInfoCrud.FindOne();
        string myId = me != null ? me.Id : string.Empty;
        SF.Get<GuildService>().ListGuildMember(guild.GuildId, (members, requests) =>
        {
            List<UserInfoCommon> helpers = new List<UserInfoCommon>();
            if (members != null)
            {
                helpers = members.Where(m => m != null && m.UserInfo != null && m.UserId != myId)
                    .Select(m => m.UserInfo)
                    .OrderBy(u => u.LeaderAttribute == attribute ? 0 : 1)
                    .ToList();
            }
            callBack(helpers);
        }, (code, msg) =>
        {
            callBack(new List<UserInfoCommon>());
        });
    }

    #endregion
}
