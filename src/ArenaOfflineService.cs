/*
 * Runs the client side of a seasonal offline arena: it finds the active season from master data,
 * keeps the player's season record in local storage, scores wins, tracks disconnect and give-up
 * penalties, checks team rules and lists play windows. Server calls fetch battle results, point
 * history, rankings and the player's own standing, and their completion handlers merge the replies
 * into the local record and into the in-memory caches. GetCurrentUserSeason is the hub most
 * methods go through: it creates the record on first use and periodically triggers a refresh of
 * the player's achievement. A battle is stored as a disconnect when it starts in PlayArena, and
 * OverwriteResult later replaces that placeholder with the real outcome. Reward handling moves a
 * season record from DOING to RECEIVED_REWARD when the server reports results, then to DONE once
 * gifts are sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gameprotobuf;
using AppData;
using static CommonObj;
using UnityEngine;

public partial class ArenaOfflineService : DomainService<UserArenaSeasonOffline>, BriteLix.IService {
    private CRUD<UserInfo> _userInfoCrud;
    private ArenaConfig _arenaConfig;
    /// <summary>
    /// Server time of the last ranking snapshot, taken from ranking_time in ranking replies; the
    /// base for NextTimeRanking.
    /// </summary>
    public long PreviousTimeCacheRanking;
    /// <summary>
    /// Set when a battle starts in PlayArena and cleared when its result is applied in
    /// OverwriteResult.
    /// </summary>
    public bool IsDisconnectArena = false;
    
    /// <summary>
    /// Guards _calcPointCache, which is filled both on the calling thread and from a background
    /// task started in CalcArenaPoint.
    /// </summary>
    private static readonly object LockCalcPointCache = new object();
    private static readonly object LockGetIconClass = new object();
    private CRUD<MasterArenaSeasonOffline> _seasonCrud;
    /// <summary>
    /// Maps a streak length (current streak plus one) to the points for boost item values 0, 1 and
    /// 3.
    /// </summary>
    private readonly Dictionary<int, Dictionary<int, int>> _calcPointCache = new Dictionary<int, Dictionary<int, int>>();
    private long _lastTimeGetUserSeason;
    /// <summary>
    /// Three minutes in milliseconds; the minimum gap between achievement refreshes triggered by
    /// GetCurrentUserSeason.
    /// </summary>
    private const int EXPIRED_TIME_USER_SEASON = 3 * 60 * 1000;
    /// <summary>
    /// Format pattern that turns a user id into the lock key used while applying achievement
    /// replies.
    /// </summary>
    private const string LockUserAchivement = "LockAchievement_{0}";

    /// <summary>
    /// Built lazily by CheckPointReward and keyed by point threshold. Set to null wherever the
    /// unclaimed reward list may have changed, so the next read rebuilds it.
    /// </summary>
    private SortedDictionary<int, KeyValuePair<ItemNum, ItemNum>> _cachePointReward;

    /// <summary>
    /// Last penalty status worked out by CheckAlert; PlayArena and StartPenalty reset it to null.
    /// </summary>
    private AlertStatus? _cacheAlertPenalty;
    
    public ArenaOfflineService() {
        Init();
    }

    /// <summary>
    /// Loads the offline arena config from app settings on first access and keeps it, so later
    /// reads return the same object.
    /// </summary>
    public ArenaConfig ArenaConfig {
        get {
            if (_arenaConfig == null) {
                _arenaConfig = SF.Get<MasterAppSettingService>().GetConfig<ArenaOfflineConfig>();
            }

            return _arenaConfig;
        }
    }

    /// <summary>
    /// Ranking caches count as stale once the current time reaches this value: the server's last
    /// ranking time plus the configured refresh interval.
    /// </summary>
    public long NextTimeRanking {
        get { return ArenaConfig.RefreshRankingInterval + PreviousTimeCacheRanking; }
    }

    /// <summary>
    /// Called by the constructor before any data access. It also points the base class crud at the
    /// same user-season handle, so base DomainService methods work on the same records.
    /// </summary>
    public void Init() {
        _seasonCrud = CRUDFactory.GetCRUDByModel<MasterArenaSeasonOffline>();
        _userInfoCrud = CRUDFactory.GetUserCRUDByModel<UserInfo>();
        _crudUserArenaSeason = CRUDFactory.GetCRUDByModel<UserArenaSeasonOffline>();
        crud = _crudUserArenaSeason;
        _userInfoCommonCrud = CRUDFactory.GetCRUDByModel<UserInfoCommon>();
        _rewardCrud = CRUDFactory.GetCRUDByModel<MasterGameReward>();
    }

    /// <summary>
    /// Picks the season with the latest EndSeasonDate, whether or not it has started. Returns null
    /// if there are no seasons or every end date is zero or below, since lastTime starts at 0.
    /// </summary>
    public MasterArenaSeason GetLastestSeason() {
        List<MasterArenaSeasonOffline> listSeason = _seasonCrud.GetListAll();
        MasterArenaSeason season = null;
        long lastTime = 0L;
        foreach (var masterArenaSeason in listSeason) {
            if (masterArenaSeason.EndSeasonDate > lastTime) {
                lastTime = masterArenaSeason.EndSeasonDate;
                season = masterArenaSeason;
            }
        }

        return season;
    }

    /// <summary>
    /// Earliest season whose start is still in the future, or null if there is none.
    /// </summary>
    public MasterArenaSeason GetNextSeason() {
        var currentTime = TimeHelper.CurrentTimeStamp();
        var masterArenaSeason = _seasonCrud.GetListAll().Where(s => s.StartDate > currentTime).OrderBy(s => s.StartDate)
            .FirstOrDefault();
        return masterArenaSeason;
    }

    /// <summary>
    /// Returns 0 when config is missing or boostItem is not 0, 1 or 3. Otherwise it looks up the
    /// points for the next streak length and multiplies them by BonusTime while any bonus window is
    /// open. Example: WinContinues 2 gives totalGame 3; with WinPoint 10, a bonus of 5 at streak 3,
    /// BoostEffect3 of 2 and no bonus window, boostItem 3 returns (10+5)*2 = 30.
    /// </summary>
    public int CalcArenaPoint(UserArenaSeason userArenaSeason, int boostItem) {
        int point = 0;
        if (ArenaConfig == null || (boostItem != 1 && boostItem != 3 && boostItem != 0)) {
            return point;
        }
        // The win being scored extends the streak, so the lookup uses the streak length after this
        // win.
        var totalGame = userArenaSeason.WinContinues + 1;
        lock (LockCalcPointCache) {
            // On a miss the value is computed inline. A background task then fills streak lengths
            // totalGame+1 to totalGame+9 under the same lock, so later wins hit the cache.
            if (!_calcPointCache.ContainsKey(totalGame)) {
                _calcPointCache.Add(totalGame, CalcWinContinues(totalGame));
                ThreadUtil.Run(delegate {
                    lock (LockCalcPointCache) {
                        for (var i = totalGame + 1; i < totalGame + 10; i++) {
                            if (!_calcPointCache.ContainsKey(i)) {
                                _calcPointCache.Add(i, CalcWinContinues(i));
                            }
                        }
                    }
                }, null, null);
            }

            // boostItem was checked above, and CalcWinContinues always fills keys 0, 1 and 3, so
            // this lookup finds its key.
            point = _calcPointCache[totalGame][boostItem];
        }

        int boostTime = 1;
        // The bonus factor multiplies the boosted result; with no bonus window open it stays 1.
        if (ArenaConfig.BonusTimeList.Any(s => TimeHelper.InTime(s.StartTime, s.EndTime))) {
            boostTime = ArenaConfig.BonusTime;
        }

        point *= boostTime;
        return point;
    }

    /// <summary>
    /// Finds the bonus entry with the highest Id (parsed as an int) that is not above the streak,
    /// and adds its Num to WinPoint; the boost variants multiply that sum. Example: with bonus ids
    /// 3 and 5 and a streak of 4, id 3 is picked.
    /// </summary>
    private Dictionary<int, int> CalcWinContinues(int winContinues) {
        var plusby = 0;
        var bonusItem = ArenaConfig.BonusWinContinuesList.Where(s => s.Id.StringToInt() <= winContinues)
            .OrderByDescending(s => s.Id.StringToInt()).FirstOrDefault();
        if (bonusItem != null) {
            plusby = bonusItem.Num;
        }

        var result = new Dictionary<int, int> {
            {0, ArenaConfig.WinPoint + plusby},
            {1, (ArenaConfig.WinPoint + plusby) * ArenaConfig.BoostEffect1},
            {3, (ArenaConfig.WinPoint + plusby) * ArenaConfig.BoostEffect3},
        };
        return result;
    }

    /// <summary>
    /// Forces the next GetCurrentUserSeason call to refresh the achievement from the server.
    /// </summary>
    public void ResetLastTimeUserSeason() {
        _lastTimeGetUserSeason = 0;
    }

    /// <summary>
    /// Records a DISCONNECT before the battle is played, so leaving mid-battle leaves a penalty
    /// entry; OverwriteResult later removes this last entry and adds the real result. IsIgnoreBan
    /// is cleared so CheckAlert evaluates penalties again.
    /// </summary>
    public void PlayArena(int boostItem, string roomId) {
        UserInfo userInfo = _userInfoCrud.FindOneFromDB();
        if (userInfo != null) {
            var currentSeason = GetCurrentUserSeason();
            if (currentSeason != null) {
                currentSeason.BattleResultList.Add(ArenaResultType.DISCONNECT);
                currentSeason.IsIgnoreBan = false;
                _crudUserArenaSeason.Update(currentSeason);
                IsDisconnectArena = true;
            }
            
            // Both cached views depend on the season record, so they are rebuilt on the next read.
            _cacheAlertPenalty = null;
            _cachePointReward = null;
        }
    }

    /// <summary>
    /// Entries are filled only before the season's SendRewardDate and only when the season has a
    /// point reward table; otherwise the cached result stays empty. Each unclaimed reward is paired
    /// with the first table entry, in table order, whose Num is larger, or with null when none is.
    /// Example: table 100, 200, 300 and unclaimed 200 gives key 200 mapped to (200, 300).
    /// </summary>
    public SortedDictionary<int, KeyValuePair<ItemNum, ItemNum>> CheckPointReward() {
        if (_cachePointReward == null) {
            _cachePointReward = new SortedDictionary<int, KeyValuePair<ItemNum, ItemNum>>();
            var currentSeason = GetCurrentUserSeason();
            var time = TimeHelper.CurrentTimeStamp();
            if (currentSeason != null && time < currentSeason.MasterArenaSeasonOffline.SendRewardDate  &&
                currentSeason.MasterArenaSeasonOffline.MasterArenaPointReward != null) {
                var listData = currentSeason.MasterArenaSeasonOffline.MasterArenaPointReward.PointRewardList;
                foreach (var pointReward in currentSeason.PointRewardList) {
                    var itemNext =
                        listData.FirstOrDefault(s => s.Num > pointReward.Num);
                    // UpdateCurrentSeason adds each Num to the unclaimed list only once, which
                    // keeps these keys unique.
                    _cachePointReward.Add(pointReward.Num,
                        new KeyValuePair<ItemNum, ItemNum>(pointReward, itemNext));
                }
            }
        }

        return _cachePointReward;
    }

    /// <summary>
    /// Claims the unclaimed point reward whose Num equals point and does nothing if none matches.
    /// Inside one storage transaction, the entry is removed and saved only when the reward service
    /// reports success; the commit and the sync run either way.
    /// </summary>
    public void ReceivePointReward(int point) {
        var currentSeason = GetCurrentUserSeason();
        if (currentSeason != null) {
            var pointReward = currentSeason.PointRewardList.FirstOrDefault(s => s.Num == point);
            if (pointReward != null) {
                StorageHelper.Begin(true);
                var result = SF.Get<Gamerewardservice>().ReceiveReward(pointReward.Id, false, ActionLogType.ARENA_POINT_REWARD, string.Empty);
                if (result.result == BusinessResult.SUCCESS) {
                    currentSeason.PointRewardList.Remove(pointReward);
                    _crudUserArenaSeason.Update(currentSeason);
                    _cachePointReward = null;
                }
                StorageHelper.Commit(true);
                
                UserDataSyncService.SyncForLogic(DataLogicType.ARENA_SEASON);
            }
        }
    }

    /// <summary>
    /// Applies a server battle result only when the stored record exists, matches the result's
    /// season and is still DOING. After updating the data with the player's own monsters, it queues
    /// every table reward whose Num is above LastPointReward and at or below the new ArenaPoint,
    /// then raises LastPointReward. Example: LastPointReward 90, ArenaPoint 210 and table 100, 200,
    /// 300 queue 100 and 200.
    /// </summary>
    private void UpdateCurrentSeason(ArenaResult newData, Battle.Battle model) {
        Debug.LogError("UpdateCurrentSeason ");
        if (model.Mine == null) {
            Debug.LogError(model.Mine == null);
            return;
        }
        UserArenaSeasonOffline currentSeason = _crudUserArenaSeason.FindById(newData.SeasonId, true);
        if (currentSeason != null && currentSeason.Id == newData.SeasonId && currentSeason.StatusType == ArenaStatus.DOING) {
            StorageHelper.Begin(true);
            var listCharater = model.characters.Where(s => s.OwnerId == model.Mine.Id).Select(s => s.userMonster)
                .ToList();
            currentSeason.UpdateData(newData, listCharater);

            var pointReward = currentSeason.MasterArenaSeasonOffline.MasterArenaPointReward;
            if (pointReward != null) {
                Debug.LogError("UpdateCurrentSeason " + currentSeason.ArenaPoint + " " + currentSeason.LastPointReward);
                var list = pointReward.PointRewardList.Where(s =>
                    s.Num > currentSeason.LastPointReward && !(s.Num > currentSeason.ArenaPoint)).ToList();
                foreach (var pointData in list) {
                    // Rewards already waiting are skipped, so applying the same result twice adds
                    // nothing twice.
                    if (currentSeason.PointRewardList.All(s => s.Num != pointData.Num)) {
                        currentSeason.PointRewardList.Add(pointData);
                    }
                }

                // Raising the mark stops later updates from queuing rewards already passed, even
                // after they are claimed and removed.
                currentSeason.LastPointReward = currentSeason.ArenaPoint;
            }else {
                Debug.LogError("pointReward null " + currentSeason.ArenaPoint);
            }

            _crudUserArenaSeason.Update(currentSeason);
            StorageHelper.Commit(true);
        }
    }

    /// <summary>
    /// Copies the server's verdict onto the battle model (win type, winning team, overtime), then
    /// replaces the DISCONNECT placeholder written by PlayArena with the final outcome. A loss by
    /// give-up or disconnect is stored as such and turns off the penalty warning flag; a win under
    /// those types is stored as NORMAL.
    /// </summary>
    public void OverwriteResult(Battle.Battle model, ArenaResult result) {
        if (result.WinType != ArenaResultType.NA) {
            model.ArenaResultType = result.WinType;
        }

        var winner = model.Players.FirstOrDefault(p => p.Id == result.Winner);
        if (winner != null) {
            model.curTurn.info.team = winner.team;
        }

        model.IsArenaTimeOver = result.IsOverTime;
        IsDisconnectArena = false;
        
        UserArenaSeasonOffline userArenaSeason = GetCurrentUserSeason();
        if (userArenaSeason != null) {
            //Update Unknown Type
            var lastBattle = userArenaSeason.BattleResultList.Count - 1;
            // Drops the placeholder entry that PlayArena appended when the battle started.
            userArenaSeason.BattleResultList.RemoveAt(lastBattle);
            // Trims from the oldest end so that, once the new result is appended, no more than
            // LimitBattleNum entries remain.
            while (userArenaSeason.BattleResultList.Count >= ArenaConfig.LimitBattleNum) {
                userArenaSeason.BattleResultList.RemoveAt(0);
            }

            _crudUserArenaSeason.Update(userArenaSeason);
            
            // Result types other than the four listed append nothing.
            switch (model.ArenaResultType) {
                case ArenaResultType.DRAW:
                    userArenaSeason.BattleResultList.Add(ArenaResultType.DRAW);
                    break;
                case ArenaResultType.GIVE_UP:
                    if (model.Mine.team == model.BattleResult.TeamWin) {
                        userArenaSeason.BattleResultList.Add(ArenaResultType.NORMAL);
                    } else {
                        CommonLogicManager.Instance.IsShowWarningPenlty = false;
                        userArenaSeason.BattleResultList.Add(ArenaResultType.GIVE_UP);
                    }

                    break;
                case ArenaResultType.DISCONNECT:
                    if (model.Mine.team == model.BattleResult.TeamWin) {
                        userArenaSeason.BattleResultList.Add(ArenaResultType.NORMAL);
                    } else {
                        CommonLogicManager.Instance.IsShowWarningPenlty = false;
                        userArenaSeason.BattleResultList.Add(ArenaResultType.DISCONNECT);
                    }

                    break;
                case ArenaResultType.NORMAL:
                    userArenaSeason.BattleResultList.Add(ArenaResultType.NORMAL);
                    break;
                default:
                    break;
            }
            
            // Merges the newest point history entry into the cache (distance 1, insert mode) with
            // no callback.
            GetPointHistory(userArenaSeason.Id, 1, true, null);
            // The PvP log is written on the main thread, and only while a battle is still
            // referenced.
            ThreadUtil.ForceRunMainThread(delegate {
                if (Ref.Battle()!=null) {
                    SF.Get<StageService>().WriteLogPvP(model, Ref.Battle().multi.roomDto, true);
                }
            });

            UserDataSyncService.SyncForLogic(DataLogicType.ARENA_SEASON);
        }
        
        
    }

    /// <summary>
    /// The result is applied to the season before OverwriteResult runs, so the season sync at the
    /// end of OverwriteResult sees the new points; the caller is called last.
    /// </summary>
    public void OnCompleteGetBattleResult(ArenaResult data,
        Action<ArenaResult> callBack, Battle.Battle model) {
        model.ArenaResult = data;
        UpdateCurrentSeason(data, model);

        OverwriteResult(model, data);

        callBack(data);
    }

    /// <summary>
    /// Variant for the raw server reply: it parses the reply and marks it IsOffseason, then follows
    /// the same order.
    /// </summary>
    public void OnCompleteGetBattleResult(Dictionary<string, object> data,
        Action<ArenaResult> callBack, Battle.Battle model) {
        var result = new ArenaResult(data);
        model.ArenaResult = result;
        if (model.ArenaResult != null) {
            model.ArenaResult.IsOffseason = true;
        }

        UpdateCurrentSeason(result, model);

        OverwriteResult(model, result);

        callBack(result);
    }

    /// <summary>
    /// Uses the first season whose StartDate to EndSeasonDate range (both ends exclusive) contains
    /// now. Before EndDate it is battle time, before SendRewardDate statistics time, and otherwise
    /// reward time. NONE when no season is running.
    /// </summary>
    public ArenaSeasonTime GetArenaSeasonTime() {
        var time = TimeHelper.CurrentTimeStamp();
        var allSeason = CRUDFactory.GetCRUDByModel<MasterArenaSeasonOffline>().GetListAll();
        foreach (var season in allSeason) {
            if (season.StartDate < time && time < season.EndSeasonDate) {
                if (time < season.EndDate) {
                    return ArenaSeasonTime.BATTLE_TIME;
                }

                if (time < season.SendRewardDate) {
                    return ArenaSeasonTime.STATISTIC_TIME;
                }

                return ArenaSeasonTime.REWARD_TIME;
            }
        }

        return ArenaSeasonTime.NONE;
    }

    /// <summary>
    /// First season whose StartDate to EndSeasonDate range contains now, as TimeHelper.InDate
    /// decides; null if none does.
    /// </summary>
    public MasterArenaSeasonOffline GetCurrentSeason() {
        return _seasonCrud.GetListAll().FirstOrDefault(s => TimeHelper.InDate(s.StartDate, s.EndSeasonDate));
    }

    /// <summary>
    /// Returns the streak bonus Num for the next win, using the same lookup as CalcWinContinues; 0
    /// when config is missing or no bonus entry applies.
    /// </summary>
    public int IsWinContinuous(UserArenaSeason userArenaSeason) {
        var plusby = 0;
        if (ArenaConfig != null) {
            var bonusItem = ArenaConfig.BonusWinContinuesList.Where(s => s.Id.StringToInt() <= userArenaSeason.WinContinues + 1)
                .OrderByDescending(s => s.Id.StringToInt()).FirstOrDefault();
            if (bonusItem != null) {
                plusby = bonusItem.Num;
            }
        }

        return plusby;
    }

    /// <summary>
    /// Returns BANNED while a penalty is still running. After it ends, returns NONE when
    /// StartPenalty waived the ban or the last battle was neither a disconnect nor a give-up.
    /// Otherwise, during a play window, it counts all disconnect and give-up entries in the kept
    /// history: a count equal to AlertNum gives ALERT, above it BANNED, below it NONE; outside any
    /// window the result is NONE. Example: AlertNum 2 with three such entries gives BANNED.
    /// </summary>
    public AlertStatus CheckAlert() {
        var currentSeason = GetCurrentUserSeason();
        var currentTime = TimeHelper.CurrentTimeStamp();
        if (currentSeason != null) {
            if (currentSeason.EndPenalty <= currentTime ) {
                if (currentSeason.IsIgnoreBan) {
                    return AlertStatus.NONE;
                }  
                var battleResult = currentSeason.BattleResultList.LastOrDefault();
                if (battleResult != ArenaResultType.DISCONNECT && battleResult != ArenaResultType.GIVE_UP) {
                    return AlertStatus.NONE;
                }
                _cacheAlertPenalty = AlertStatus.NONE;
                // Windows are ordered by start time parsed as a TimeSpan, and the first one open
                // now is used.
                var currentTimePlay = ArenaConfig.TimeList.OrderBy( s => TimeSpan.Parse(s.StartTime).TotalSeconds).FirstOrDefault(s => TimeHelper.InTime(s.StartTime, s.EndTime));
                if (currentTimePlay != null) {
                    var giveup = currentSeason.BattleResultList.Count(s =>
                        s == ArenaResultType.GIVE_UP || s == ArenaResultType.DISCONNECT);
                    if (giveup > ArenaConfig.AlertNum) {
                        _cacheAlertPenalty = AlertStatus.BANNED;
                    }

                    if (giveup == ArenaConfig.AlertNum) {
                        _cacheAlertPenalty = AlertStatus.ALERT;
                    }
                }
                // The value is assigned earlier on this path, so it is never null here.
                return _cacheAlertPenalty.Value;
            }

            return AlertStatus.BANNED;
        }

        return AlertStatus.NONE;
    }

    /// <summary>
    /// Starts a penalty only inside a play window: EndPenalty becomes now plus PenaltyTime minutes,
    /// capped at the end of that window today. Example: PenaltyTime 30 at 20:50 with a window
    /// ending at 21:00 gives 21:00. IsIgnoreBan makes CheckAlert return NONE after the penalty
    /// ends, until PlayArena clears it at the next battle.
    /// </summary>
    public void StartPenalty() {
        var currentSeason = GetCurrentUserSeason();
        var currentTime = TimeHelper.CurrentTimeStamp();
        if (currentSeason != null) {
            var currentTimePlay = ArenaConfig.TimeList.OrderBy( s => TimeSpan.Parse(s.StartTime).TotalSeconds).FirstOrDefault(s => TimeHelper.InTime(s.StartTime, s.EndTime));
            if (currentTimePlay != null) {
                currentSeason.EndPenalty = currentTime + ArenaConfig.PenaltyTime * 60000;
                // Start of today plus the window's end time of day, in milliseconds.
                var endTimeStamp = TimeHelper.BeginDayTimeStamp() + (long) TimeSpan.Parse(currentTimePlay.EndTime).TotalMilliseconds;
                if (currentSeason.EndPenalty > endTimeStamp) {
                    currentSeason.EndPenalty = endTimeStamp;
                }
                _cacheAlertPenalty = null;
                currentSeason.IsIgnoreBan = true;
                _crudUserArenaSeason.Update(currentSeason);
                
                UserDataSyncService.SyncForLogic(DataLogicType.ARENA_SEASON);
            }
        }
    }

    /// <summary>
    /// Whole seconds left until EndPenalty, rounded down; 0 when none is left or there is no
    /// season.
    /// </summary>
    public long RemainPenaltyTime() {
        long second = 0;
        var currentSeason = GetCurrentUserSeason();
        if (currentSeason != null) {
            var remainTime = currentSeason.EndPenalty - TimeHelper.CurrentTimeStamp();
            second = remainTime > 0 ? remainTime / 1000 : 0;
        }

        return second;
    }

    /// <summary>
    /// Remaining time of the first bonus window open now, as TimeHelper.RemainTime reports it; 0
    /// when none is open or config is missing.
    /// </summary>
    public long RemainLimitBonus() {
        if (ArenaConfig != null) {
            foreach (var pvpTime in ArenaConfig.BonusTimeList) {
                if (TimeHelper.InTime(pvpTime.StartTime, pvpTime.EndTime)) {
                    return TimeHelper.RemainTime(pvpTime.EndTime);
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Asks the server for the user's rankings in the listed seasons, sending the season ids as
    /// ints. On error, onError runs if given; otherwise callBack receives an empty list.
    /// </summary>
    public void GetUserAchievement(string userId, List<string> seasonList, 
        Action<List<ArenaRanking>> callBack = null, Action<APIBase<Dictionary<string, object>>> onError = null) {
        var api = new APIArenaGetUserOffline();
        api.OnComplete = delegate(Dictionary<string, object> body) {
            OnCompleteGetAchievement(userId, seasonList, body, callBack);
        };
        api.OnErrorGUI = delegate(APIBase<Dictionary<string, object>> apiRef, string reason) {
            if (onError != null) {
                onError(apiRef);
            } else if (callBack != null) {
                callBack(new List<ArenaRanking>());
            }
        };
        var body = new Dictionary<string, object> {
            {"user_id", userId},
            {"season_list", seasonList.ConvertAll(PrimitiveHelper.StringToInt)}
        };
        api.Body = body;
        api.Request();
    }

    /// <summary>
    /// Parses the data list into rankings, copies the current season's entry into the local record
    /// through UpdateMyRanking, then passes the full list on.
    /// </summary>
    private void OnCompleteGetAchievement(string userId, List<string> seasonList, Dictionary<string, object> data,
        Action<List<ArenaRanking>> callBack = null) {
        var rankings = ArenaRanking.ParseList(JsonParser.GetListDict(data, "data"));
        lock (string.Format(LockUserAchivement, userId)) {
            UserArenaSeason bestAchievement = new UserArenaSeason();
            UpdateMyRanking(userId, rankings, bestAchievement);
            if (callBack != null) {
                callBack(rankings);
            }
        }
    }

    /// <summary>
    /// Returns null outside any season. When no record is stored, it creates an empty one keyed by
    /// the master season id.
    /// </summary>
    public UserArenaSeasonOffline GetCurrentUserSeason() {
        var dbSeason = GetCurrentSeason();
        if (dbSeason == null) {
            return null;
        }
        var currentUserSeason = _crudUserArenaSeason.FindById(dbSeason.Id, true);
        if (currentUserSeason == null) {
            currentUserSeason = new UserArenaSeasonOffline {
                Id = dbSeason.Id,
                SeasonId = dbSeason.Id
            };
            // The new record is saved in the background and returned at once.
            ThreadUtil.Run(delegate {
                _crudUserArenaSeason.Update(currentUserSeason);
            }, null, null);
        }

        var currentTime = TimeHelper.CurrentTimeStamp();
        // The timestamp is set before scheduling because the achievement reply calls
        // UpdateMyRanking, which calls this method again; without it each reply would start
        // another request.
        if (_lastTimeGetUserSeason + EXPIRED_TIME_USER_SEASON < currentTime) {
            _lastTimeGetUserSeason = currentTime;
            var userInfo = _userInfoCrud.FindOne();
            ThreadUtil.ForceRunMainThread(delegate {
                GetUserAchievement(userInfo.Id, new List<string> {currentUserSeason.Id});
            });
        }

        return currentUserSeason;
    }

    /// <summary>
    /// Acts only for the logged-in user, only for the current season, and only while that season is
    /// DOING; the server's entry for the season then overwrites the local data.
    /// </summary>
    private void UpdateMyRanking(string userId, List<ArenaRanking> userArenaSeasonList,
        UserArenaSeason bestAchievement = null) {
        var userInfo = _userInfoCrud.FindOne();
        if (userInfo == null || userId != userInfo.Id) {
            return;
        }

        var currentSeason = GetCurrentUserSeason();
        if (currentSeason == null) {
            return;
        }

        var userInfoSeason = userArenaSeasonList.FirstOrDefault(s => s.SeasonId == currentSeason.Id);
        if (userInfoSeason == null) {
            return;
        }
        if (currentSeason.StatusType == ArenaStatus.DOING) {
            currentSeason.UpdateData(userInfoSeason);

            _crudUserArenaSeason.Update(currentSeason);
        }
    }

    /// <summary>
    /// A monster matches when every non-empty list in the condition contains its value, and an
    /// empty list accepts any value. Example: a condition that lists only one rarity matches every
    /// monster of that rarity. A null monster or condition never matches.
    /// </summary>
    public bool isMatchingCondition(UserMonster item, MasterArenaCondition masterArenaCondition) {
        if (item != null && masterArenaCondition != null) {
            bool attributeOk = masterArenaCondition.AttributeTypeList.Count == 0;
            foreach (AttributeTypeEnum attributeTypeEnum in masterArenaCondition.AttributeTypeList) {
                if (attributeTypeEnum == item.MasterMonster.AttributeType) {
                    attributeOk = true;
                    break;
                }
            }

            bool monsterIdOk = masterArenaCondition.MonsterIds.Count == 0;
            foreach (string id in masterArenaCondition.MonsterIds) {
                if (id == item.MonsterId) {
                    monsterIdOk = true;
                    break;
                }
            }

            bool rarityOk = masterArenaCondition.RarityList.Count == 0;
            foreach (RarityTypeEnum rarityTypeEnum in masterArenaCondition.RarityList) {
                if (rarityTypeEnum == item.MasterMonster.RarityType) {
                    rarityOk = true;
                    break;
                }
            }

            bool classOk = masterArenaCondition.ClassIds.Count == 0;
            foreach (string classId in masterArenaCondition.ClassIds) {
                if (classId == item.MasterMonsterClass.Id) {
                    classOk = true;
                    break;
                }
            }

            bool familyOk = masterArenaCondition.FamilySourceTypeEnum.Count == 0;
            foreach (FamilySourceTypeEnum familySourceTypeEnum in masterArenaCondition.FamilySourceTypeEnum) {
                if (item.MasterMonster.MasterMonsterFamily.SourceTypeDetail == familySourceTypeEnum) {
                    familyOk = true;
                    break;
                }
            }

            return attributeOk && monsterIdOk && rarityOk && classOk && familyOk;
        }

        return false;
    }

    /// <summary>
    /// Rejects the team if any monster matches any forbid condition, or if fewer monsters than
    /// MonsterRequireCondition match a required condition. With a null list or no current season
    /// the team counts as valid.
    /// </summary>
    public bool isValidTeam(List<UserMonster> userMonsterList) {
        MasterArenaSeasonOffline masterArenaSeason = GetCurrentSeason();
        if (userMonsterList != null && masterArenaSeason != null) {
            if (masterArenaSeason.ListMasterArenaConditionForbid != null) {
                foreach (UserMonster userMonster in userMonsterList) {
                    if (userMonster != null) {
                        foreach (MasterArenaCondition forbidCondition in masterArenaSeason
                            .ListMasterArenaConditionForbid) {
                            if (this.isMatchingCondition(userMonster, forbidCondition)) {
                                return false;
                            }
                        }
                    }
                }
            }

            if (masterArenaSeason.ListMasterArenaConditionRequird != null) {
                foreach (MasterArenaCondition requiredCondition in masterArenaSeason
                    .ListMasterArenaConditionRequird) {
                    int count = 0;
                    foreach (UserMonster userMonster in userMonsterList) {
                        // Null slots count as non-matching, because isMatchingCondition returns
                        // false for them.
                        if (this.isMatchingCondition(userMonster, requiredCondition)) {
                            count++;
                        }
                    }

                    if (count < requiredCondition.MonsterRequireCondition) {
                        return false;
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Delegates to the list overload; a null team or no running season counts as valid.
    /// </summary>
    public bool isValidTeam(UserTeam userTeam) {
        MasterArenaSeasonOffline masterArenaSeason = GetCurrentSeason();
        if (userTeam != null && masterArenaSeason != null) {
            return this.isValidTeam(userTeam.UserMonsterList);
        }

        return true;
    }

    /// <summary>
    /// Returns the season id as an int when the season has started, ends in more than five minutes,
    /// and the stored shown-already id differs; otherwise 0. Season ids must parse as ints, or
    /// int.Parse throws.
    /// </summary>
    public int IsShowStartAnim() {
        var currentSeason = GetCurrentSeason();
        if (currentSeason != null && 
            TimeHelper.InDate(currentSeason.StartDate, currentSeason.EndDate - TimeHelper.MILISECOND_IN_MINUTE * 5)
            && SF.Get<UserPreferenceService>().GetInt(GameDefine.SHOW_DIALOG_START_GACHI_OFFLLINE_ALREADY, 0) != int.Parse(currentSeason.Id)) {
            return int.Parse(currentSeason.Id);
        }

        return 0;
    }

    /// <summary>
    /// Index, among the windows sorted by their StartTime text, of the window open now. Returns -1
    /// when none is open, the list is empty, or there is no season or config.
    /// </summary>
    public int CheckCurrentGachiTime() {
        var currentSeason = GetCurrentSeason();
        if (currentSeason != null && ArenaConfig != null) {
            var list = ArenaConfig.TimeList.OrderBy(o => o.StartTime).ToList();
            if (list.Count == 0) {
                return -1;
            }

            for (var i = 0; i < list.Count; i++) {
                if (TimeHelper.InTime(list[i].StartTime, list[i].EndTime)) {
                    return i;
                }
            }
        }

        return -1;
    }

    /// <summary>
    /// Same search using TimeHelper.NextTime; -2 marks an empty window list, while -1 means no
    /// match or no season or config.
    /// </summary>
    public int CheckNextGachiTime() {
        var currentSeason = GetCurrentSeason();
        if (currentSeason != null && ArenaConfig != null) {
            var list = ArenaConfig.TimeList.OrderBy(o => o.StartTime).ToList();
            if (list.Count == 0) {
                return -2;
            }

            for (var i = 0; i < list.Count; i++) {
                if (TimeHelper.NextTime(list[i].StartTime, list[i].EndTime)) {
                    return i;
                }
            }
        }

        return -1;
    }

    /// <summary>
    /// Joins each window's start and end text in sorted order into one string; empty when there is
    /// no season or config.
    /// </summary>
    public string GetGachiString() {
        var val = string.Empty;
        var currentSeason = GetCurrentSeason();
        if (currentSeason != null && ArenaConfig != null) {
            var list = ArenaConfig.TimeList.OrderBy(o => o.StartTime).ToList();
            if (list.Count > 0) {
                for (var i = 0; i < list.Count; i++) {
                    val = val + list[i].StartTime + list[i].EndTime;
                }
            }
        }

        return val;
    }

    /// <summary>
    /// Builds up to five notification lines for play windows, starting from the window open now,
    /// else the next one, else the first. Windows that do not start before the season's EndDate are
    /// left out. Falls back to TIME_OUT_PVP when there is no season, config or window.
    /// </summary>
    public List<string> GetListGachiTime() {
        var resultList = new List<string>();
        var currentSeason = GetCurrentSeason();
        if (currentSeason != null && ArenaConfig != null) {
            var list = ArenaConfig.TimeList.OrderBy(o => o.StartTime).ToList();
            if (list.Count == 0) {
                resultList.Add(GameDefine.TIME_OUT_PVP);
                return resultList;
            }

            var currentIdx = -1;
            for (var i = 0; i < list.Count; i++) {
                if (TimeHelper.InTime(list[i].StartTime, list[i].EndTime)) {
                    currentIdx = i;
                    break;
                }
            }

            if (currentIdx < 0) {
                for (var i = 0; i < list.Count; i++) {
                    if (TimeHelper.NextTime(list[i].StartTime, list[i].EndTime)) {
                        currentIdx = i;
                        break;
                    }
                }
            }

            // With no open or upcoming window, the walk starts at the first window and day offsets
            // are counted from there.
            var idx = currentIdx;
            if (idx < 0) {
                idx = 0;
                currentIdx = 0;
            }

            if (idx < list.Count && idx >= 0) {
                for (var i = 0; i < 5; i++) {
                    var curTime = TimeHelper.GetJPTime();
                    // windowsLeft is the number of windows left today after this one. Once it goes to
                    // zero or below, the day offset grows by one for each full cycle. For example,
                    // with 3 windows, start index 2 and i 1, windowsLeft is 0, so day is 1.
                    var windowsLeft = list.Count - currentIdx - i;
                    var day = 0;
                    if (windowsLeft <= 0) {
                        day = (windowsLeft * -1) / list.Count + 1;
                    }

                    curTime = curTime.AddDays(day);
                    var startTime = list[idx].StartTime.Split(':');
                    var hour = startTime[0].StringToInt();
                    var min = startTime[1].StringToInt();
                    var nextTime = new DateTime(curTime.Year, curTime.Month, curTime.Day, hour, min, 0);
                    // The season's EndDate is converted from Japan time before comparing, and a
                    // window that does not start before it is not listed.
                    if (TimeHelper.ConvertDateTimeToMiliseconds(nextTime) <
                        TimeHelper.ParseJpTimeToLocalTime(currentSeason.EndDate)) {
                        var strTime = string.Format(GameDefine.TIME_PVP_NOTIFY, string.Format("{0:00}", curTime.Month),
                            string.Format("{0:00}", curTime.Day),
                            list[idx].StartTime, list[idx].EndTime);
                        resultList.Add(strTime);
                    }

                    idx++;
                    if (idx >= list.Count) {
                        idx = 0;
                    }
                }

                // A lone entry is padded with a blank second line.
                if (resultList.Count == 1) {
                    resultList.Add(" ");
                }
            } else {
                resultList.Add(GameDefine.TIME_OUT_PVP);
            }
        } else {
            resultList.Add(GameDefine.TIME_OUT_PVP);
        }

        return resultList;
    }

    /// <summary>
    /// Returns up to recentNum seasons that have started, newest first. The list is cached per
    /// recentNum until the newest one's EndSeasonDate passes; an empty result is not cached, so it
    /// is queried again on every call.
    /// </summary>
    public List<MasterArenaSeasonOffline> GetRecentSeasons(int recentNum = 3) {
        var currentTime = TimeHelper.CurrentTimeStamp();
        // Index 0 is present because only non-empty lists are cached.
        if (_currentSeasonCache.ContainsKey(recentNum) && _currentSeasonCache[recentNum][0] != null && _currentSeasonCache[recentNum][0].EndSeasonDate > currentTime) {
            return _currentSeasonCache[recentNum];
        }

        _currentSeasonCache.Remove(recentNum);
        var allSeasons = _seasonCrud.GetListAll().Where(s => s.StartDate <= currentTime)
            .OrderByDescending(s => s.StartDate).Take(recentNum).ToList();
        if (allSeasons.Any()) {
            _currentSeasonCache.Add(recentNum, allSeasons);
        }

        return allSeasons;
    }

    /// <summary>
    /// Serves cached history when present and isInsertCache is false; otherwise asks the server for
    /// the latest distance entries. With isInsertCache true the reply is merged into the cache
    /// instead of replacing it.
    /// </summary>
    public void GetPointHistory(string seasonId, int distance, bool isInsertCache, Action<ArenaPointHistory> callBack,
        Action<APIBase<Dictionary<string, object>>> onError = null) {
        if (_arenaPointHistoryCache.ContainsKey(seasonId) && !isInsertCache) {
            var cache = _arenaPointHistoryCache[seasonId];
            if (callBack != null) {
                callBack(cache);
            }
        } else {
            var api = new APIGetArenaPointHistoryOffline();
            api.OnComplete = delegate(Dictionary<string, object> body) {
                OnCompleteGetPointHistory(body, callBack, seasonId, isInsertCache);
            };
            api.OnErrorGUI = delegate(APIBase<Dictionary<string, object>> apiRef, string reason) {
                if (onError != null) {
                    onError(apiRef);
                } else if (callBack != null) {
                    callBack(new ArenaPointHistory());
                }
            };
            var body = new Dictionary<string, object> {
                {"season_id", PrimitiveHelper.StringToInt(seasonId)},
                {"distance", distance}
            };
            api.Body = body;
            api.Request();
        }
    }

    /// <summary>
    /// In insert mode, entries with a RoomId not yet cached go to the front, walking the reply from
    /// its end so the reply's first entry ends up first. Once the cache holds the limit
    /// (NumberGetPointHistory, default 100), its last entry is dropped for each one added. Insert
    /// mode changes nothing if the season was never loaded, while a full load replaces or adds the
    /// entry. The callback gets the cached object, or null when nothing is cached.
    /// </summary>
    private void OnCompleteGetPointHistory(Dictionary<string, object> data, Action<ArenaPointHistory> callBack,
        string seasonId, bool isInsertCache) {
        lock (string.Format(LockPointHistoryCache, seasonId)) {
            var result = new ArenaPointHistory(data);
            if (_arenaPointHistoryCache.ContainsKey(seasonId)) {
                if (isInsertCache) {
                    int amountHistory = 100;
                    if (ArenaConfig != null && ArenaConfig.NumberGetPointHistory > 0) {
                        amountHistory = ArenaConfig.NumberGetPointHistory;
                    }
                    _arenaPointHistoryCache[seasonId].BestPoint = result.BestPoint;
                    for (int i = result.ListPointHistory.Count - 1; i >= 0; i--) {
                        var currentList = _arenaPointHistoryCache[seasonId].ListPointHistory;
                        var amountHistoryCache = currentList.Count;
                        if (currentList.All(s => result.ListPointHistory[i].RoomId != s.RoomId)) {
                            if (amountHistoryCache < amountHistory) {
                                _arenaPointHistoryCache[seasonId].ListPointHistory.Insert(0, result.ListPointHistory[i]);    
                            } else {
                                _arenaPointHistoryCache[seasonId].ListPointHistory.Remove(_arenaPointHistoryCache[seasonId].ListPointHistory[amountHistoryCache - 1]);    
                                _arenaPointHistoryCache[seasonId].ListPointHistory.Insert(0, result.ListPointHistory[i]);   
                            }
                        } 
                    }
                } else {
                    _arenaPointHistoryCache.Remove(seasonId);
                    _arenaPointHistoryCache.Add(seasonId, result);
                }
            } else if (!isInsertCache) {
                _arenaPointHistoryCache.Add(seasonId, result);
            }

            if (callBack != null) {
                if (_arenaPointHistoryCache.ContainsKey(seasonId)) {
                    callBack(_arenaPointHistoryCache[seasonId]);
                } else {
                    callBack(null);
                }
            }
        }
    }

    /// <summary>
    /// Drops every season's history, so the next GetPointHistory call fetches again.
    /// </summary>
    public void ClearCachePointHistory() {
        _arenaPointHistoryCache.Clear();
    }

    /// <summary>
    /// Filled only by OnCompleteGetRanking; null before any ranking fetch for the season or after
    /// its cache is cleared.
    /// </summary>
    public ArenaRanking GetMyRank(string seasonId) {
        if (_myRankingCache.ContainsKey(seasonId)) {
            return _myRankingCache[seasonId];
        }

        return null;
    }

    /// <summary>
    /// 0 in preferences means no rank was stored; int.MaxValue then stands in so any real rank is
    /// smaller.
    /// </summary>
    public int GetOldRank() {
        var oldRank = SF.Get<UserPreferenceService>().GetInt(GameDefine.PRE_RANKING_OFFLINE, 0);
        return oldRank == 0 ? int.MaxValue : oldRank;
    }

    /// <summary>
    /// Writes to preferences only when the rank changes.
    /// </summary>
    public void SetOldRank(int curRank) {
        var oldRank = GetOldRank();
        if (oldRank != curRank) {
            SF.Get<UserPreferenceService>().SetInt(GameDefine.PRE_RANKING_OFFLINE, curRank);
        }
    }

    public MasterArenaSeason FindMasterArenaSeason(string id) {
        return _seasonCrud.FindById(id);
    }

    /// <summary>
    /// Drops the season's ranking caches once the refresh time is reached, then checks ranks
    /// fromRank to toRank in the cache. If all are present they come from memory with no request;
    /// otherwise the server is asked from the first missing rank up to toRank. Example: with ranks
    /// 1-20 cached and 1-30 asked, the request covers 21-30 and the handler returns 1-30 from the
    /// merged cache.
    /// </summary>
    public void GetListRanking(string seasonId, int fromRank, int toRank, Action<List<ArenaRanking>> callBack,
        Action<APIBase<Dictionary<string, object>>> onError = null) {
        // Clear cache
        var currentTime = TimeHelper.CurrentTimeStamp();
        if (currentTime >= NextTimeRanking) {
            RemoveCacheRanking(seasonId);
        }

        var beginRank = fromRank;
        var allCached = false;
        if (_rankingSeasonCache.ContainsKey(seasonId)) {
            beginRank = toRank;
            allCached = true;
            for (var i = fromRank; i <= toRank; i++) {
                if (!_rankingSeasonCache[seasonId].ContainsKey(i)) {
                    beginRank = i;
                    allCached = false;
                    break;
                }
            }
        }

        // A single-rank request (fromRank equal to toRank) always goes to the server, since
        // beginRank then equals fromRank even when the rank is cached.
        if (beginRank == fromRank || !allCached) {
            var api = new APIArenaRankingOffline();
            api.OnComplete = delegate(Dictionary<string, object> body) {
                OnCompleteGetRanking(body, callBack, seasonId, fromRank, toRank);
            };
            api.OnErrorGUI = delegate(APIBase<Dictionary<string, object>> apiRef, string reason) {
                if (onError != null) {
                    onError(apiRef);
                } else {
                    callBack(new List<ArenaRanking>());
                }
            };
            var body = new Dictionary<string, object> {
                {"season_id", PrimitiveHelper.StringToInt(seasonId)},
                {"from_rank", beginRank},
                {"to_rank", toRank}
            };
            api.Body = body;
            api.Request();
        } else {
            if (_rankingSeasonCache.ContainsKey(seasonId)) {
                var ranking = _rankingSeasonCache[seasonId].Where(s => s.Key >= fromRank && s.Key <= toRank)
                    .Select(s => s.Value)
                    .ToList();
                callBack(ranking);
            }
        }
    }

    /// <summary>
    /// With no season id given, targets the current season, or "0" when none is running. Clears the
    /// MVP, ranking and own-rank caches for that one season.
    /// </summary>
    private void RemoveCacheRanking(string seasonId = "") {
        if (string.IsNullOrEmpty(seasonId)) {
            seasonId = "0";

            var currentSeason = GetCurrentSeason();
            if ( currentSeason != null) {
                seasonId = currentSeason.Id;
            }
       
        }

        if (_mvpSeasonCache.ContainsKey(seasonId)) {
            _mvpSeasonCache.Remove(seasonId);
        }

        if (_rankingSeasonCache.ContainsKey(seasonId)) {
            _rankingSeasonCache.Remove(seasonId);
        }

        if (_myRankingCache.ContainsKey(seasonId)) {
            _myRankingCache.Remove(seasonId);
        }
    }

    /// <summary>
    /// Stores ranking_time as the new refresh base and merges the returned ranks into the season's
    /// sorted cache. A newer entry replaces the same rank; in a first reply, the first entry for
    /// each rank wins. It then rebuilds the player's own ranking from my_ranking, adding the local
    /// user's class icon and arena class, and returns ranks from the cache.
    /// </summary>
    private void OnCompleteGetRanking(Dictionary<string, object> data, Action<List<ArenaRanking>> callBack,
        string seasonId, int fromRank = 0, int toRank = 0) {
        var rankings = ArenaRanking.ParseList(JsonParser.GetListDict(data, "data"));
        lock (string.Format(LockRankingCache, seasonId)) {
            PreviousTimeCacheRanking = JsonParser.GetLong(data, "ranking_time", 0);

            if (_rankingSeasonCache.ContainsKey(seasonId)) {
                foreach (var rank in rankings) {
                    if (_rankingSeasonCache[seasonId].ContainsKey(rank.ArenaRank)) {
                        _rankingSeasonCache[seasonId].Remove(rank.ArenaRank);
                    }

                    _rankingSeasonCache[seasonId].Add(rank.ArenaRank, rank);
                }
            } else {
                var rankNow = new SortedDictionary<int, ArenaRanking>();
                foreach (var rank in rankings) {
                    if (!rankNow.ContainsKey(rank.ArenaRank)) {
                        rankNow.Add(rank.ArenaRank, rank);
                    }
                }

                _rankingSeasonCache.Add(seasonId, rankNow);
            }

            var myRank = JsonParser.GetDict(data, "my_ranking");
            var myArenaRank = new ArenaRanking();
            myArenaRank.ParseObjectRanking(myRank);
            var userInfo = SF.Get<UserInfoService>().FindOne();
            myArenaRank.UserInfo = userInfo.UserInfoCommon;
            myArenaRank.UserInfo.ClassIconId = userInfo.ClassIconId;
            myArenaRank.UserInfo.ArenaClass = userInfo.ArenaClass;
            if (_myRankingCache.ContainsKey(seasonId)) {
                _myRankingCache.Remove(seasonId);
            }

            _myRankingCache.Add(seasonId, myArenaRank);

            List<ArenaRanking> result;
            // If either bound is 0, every cached rank for the season is returned.
            if (fromRank != 0 && toRank != 0) {
                result = _rankingSeasonCache[seasonId].Where(s => s.Key >= fromRank && s.Key <= toRank)
                    .Select(s => s.Value).ToList();
            } else {
                result = _rankingSeasonCache[seasonId].Select(s => s.Value).ToList();
            }

            callBack(result);
        }
    }

    /// <summary>
    /// Sends the finished battle to the server: room, season, win type, winner's owner id (empty
    /// when no character is on the winning team), and for each side the id, name, boost item, deck,
    /// fallen monsters, total damage and top damage. Needs a second player and at least one
    /// character on each side, since First throws otherwise. The reply goes to
    /// OnCompleteGetBattleResult; on error only onError runs.
    /// </summary>
    public void GetBattleResult(string roomId, Battle.Battle model,
        Action<ArenaResult> callBack, Action<APIBase<Dictionary<string, object>>> onError = null) {
        var api = new APIArenaEndBattleOffline {
            OnComplete = delegate(Dictionary<string, object> body) {
                OnCompleteGetBattleResult(body, callBack, model);
            },
            OnErrorGUI = delegate(APIBase<Dictionary<string, object>> apiRef, string reason) {
                if (onError != null) {
                    onError(apiRef);
                }
            }
        };

        var mine = model.Mine;
        var mineChars = model.characters.Where(s => s.OwnerId == mine.Id).ToList();
        var enemy = model.Players.First(s => s.Id != mine.Id);
        var enemyChars = model.characters.Where(s => s.OwnerId == enemy.Id).ToList();
        // The top-damage character on each side supplies both the max damage and its monster id.
        var mineHighestDamageChar = mineChars.OrderByDescending(s => s.HighestDamage).First();
        var enemyHighestDamageChar = enemyChars.OrderByDescending(s => s.HighestDamage).First();
        var win = model.characters.FirstOrDefault(s => s.team == model.BattleResult.TeamWin);
        var body = new Dictionary<string, object> {
            {"room_id", roomId},
            { "season_id", model.SeasonId },
            {"win_type", model.ArenaResultType},
            {"winner", win == null ? string.Empty : win.OwnerId},
            {"user_id_1", mine.Id},
            {"nick_name_1", mine.Name},
            { "boost_item_1", mine.BoostItem },
            {
                "deck_1",
                mineChars.Select(s => s.userMonster).ToList().ConvertAll(s => s.ToDict())
            },
            {
                "died_user_monsters_1",
                mineChars.Where(s => s.hp <= 0).Select(s => s.userMonster.Id).ToList()
            },
            {"total_damage_1", mineChars.Sum(s => s.TotalDamage)},
            {"max_damage_1", mineHighestDamageChar.HighestDamage},
            {"max_damage_monster_1", mineHighestDamageChar.userMonster.Id},
            {"user_id_2", enemy.Id},
            {"nick_name_2", enemy.Name},
            { "boost_item_2", enemy.BoostItem },
            {
                "deck_2",
                enemyChars.Select(s => s.userMonster).ToList().ConvertAll(s => s.ToDict())
            },
            {
                "died_user_monsters_2",
                enemyChars.Where(s => s.hp <= 0).Select(s => s.userMonster.Id).ToList()
            },
            {"total_damage_2", enemyChars.Sum(s => s.TotalDamage)},
            {"max_damage_2", enemyHighestDamageChar.HighestDamage},
            {"max_damage_monster_2", enemyHighestDamageChar.userMonster.Id},
            {"over_time", model.IsArenaTimeOver},
            {"is_bot_battle", enemy.isBot}
        };

        api.Body = body;
        api.Request();
    }

    /// <summary>
    /// Updates a stored season from raw server data on a background thread. A missing record is
    /// replaced by a new one keyed by seasonId, and the record is saved only when its status is
    /// DOING.
    /// </summary>
    public void UpdateMyRanking(string seasonId, Dictionary<string, object> serverData) {
        ThreadUtil.Run(delegate {
            var season = _crudUserArenaSeason.FindById(seasonId, true);
            if (season == null) {
                season = new UserArenaSeasonOffline();
                season.Id = seasonId;
                season.SeasonId = seasonId;
            }

            if (season.StatusType == ArenaStatus.DOING) {
                season.ParseObjectFromServer(serverData, false);
                _crudUserArenaSeason.Update(season);
            }
        }, null, null);
    }

    /// <summary>
    /// First stored season whose rewards were reported but not yet sent; null if none.
    /// </summary>
    public UserArenaSeasonOffline GetSeasonReward() {
        return _crudUserArenaSeason.GetListAll().FirstOrDefault(s => s.StatusType == ArenaStatus.RECEIVED_REWARD);
    }

    public string GetIconClass(string seasonId, ArenaClassType classType) {
        return string.Empty;
    }

    /// <summary>
    /// Turns the four reward ids stored by ReceiveReward into gifts, skipping ids with no master
    /// reward, sends them and marks the season DONE, all in one storage transaction. Acts only on a
    /// season in RECEIVED_REWARD, so a second call sends nothing.
    /// </summary>
    public void UpdateSeasonReward(string seasonId) {
        StorageHelper.Begin(true);
        var userSeason = _crudUserArenaSeason.FindById(seasonId, true);
        if (userSeason != null && userSeason.StatusType == ArenaStatus.RECEIVED_REWARD) {
            var giftService = SF.Get<GiftboxService>();
            var giftList = new List<UserGift>();
            var rankingReward = _rewardCrud.FindById(userSeason.RankingRewardId);
            if (rankingReward != null) {
                // Ranking gifts use a fixed label, while each MVP gift uses its reward's
                // description.
                giftList.AddRange(
                    giftService.GameRewardToGift(rankingReward, SourceTypeEnum.ARENA_REWARD, string.Empty, GameDefine.GIFT_ARENA_RANKING_OFFLINE));
            }

            var mvpPlayReward = _rewardCrud.FindById(userSeason.MvpPlayRewardId);
            if (mvpPlayReward != null) {
                giftList.AddRange(
                    giftService.GameRewardToGift(mvpPlayReward, SourceTypeEnum.ARENA_MVP_BATTLE_TIMES, string.Empty, mvpPlayReward.Description));
            }

            var mvpWinReward = _rewardCrud.FindById(userSeason.MvpWinRewardId);
            if (mvpWinReward != null) {
                giftList.AddRange(giftService.GameRewardToGift(mvpWinReward, SourceTypeEnum.ARENA_MVP_WIN_TIMES, string.Empty,
                    mvpWinReward.Description));
            }

            var mvpDamageReward = _rewardCrud.FindById(userSeason.MvpDamageRewardId);
            if (mvpDamageReward != null) {
                giftList.AddRange(giftService.GameRewardToGift(mvpDamageReward, SourceTypeEnum.ARENA_MVP_MAX_DAMAGE, string.Empty,
                    mvpDamageReward.Description));
            }

            foreach (var gift in giftList) {
                giftService.SendGift(gift);
            }

            userSeason.StatusType = ArenaStatus.DONE;
            _crudUserArenaSeason.Update(userSeason);
        }
        StorageHelper.Commit(true);
        
        UserDataSyncService.SyncForLogic(DataLogicType.ARENA_SEASON);
    }

    /// <summary>
    /// Handles the server's season result: a record still in DOING takes the server data and the
    /// four reward ids and moves to RECEIVED_REWARD, which UpdateSeasonReward later consumes. The
    /// season's ranking caches are cleared so the final standings are fetched again.
    /// </summary>
    public void ReceiveReward(Dictionary<string, object> data) {
        if (data != null) {
            StorageHelper.Begin(true);
            var seasonId = JsonParser.GetString(data, "season_id");
            var season = _crudUserArenaSeason.FindById(seasonId, true);
            if (season == null) {
                season = new UserArenaSeasonOffline();
            }

            // Seasons already past DOING are left unchanged, so a repeated result does not reset
            // the reward state; the transaction is still committed.
            if (season.StatusType != ArenaStatus.DOING) {
                StorageHelper.Commit(true);
                return;
            }

            season.ParseObjectFromServer(data, false);
            season.StatusType = ArenaStatus.RECEIVED_REWARD;
            season.RankingRewardId =  JsonParser.GetString(data, "ranking_reward");
            season.MvpPlayRewardId =  JsonParser.GetString(data, "play_reward");
            season.MvpWinRewardId =  JsonParser.GetString(data, "win_reward");
            season.MvpDamageRewardId = JsonParser.GetString(data, "damage_reward");
            _crudUserArenaSeason.Update(season);
            RemoveCacheRanking(seasonId);
            StorageHelper.Commit(true);

            UserDataSyncService.SyncForLogic(DataLogicType.ARENA_SEASON);
        }
    }
}
