/*
 * Declares the caches and data-access handles shared by the rest of the arena service:
 * recent-season lists keyed by requested count, and point history, own ranking, MVP lists and
 * ranking pages keyed by season id.
 */
using System.Collections.Generic;
using AppData;

public partial class ArenaOfflineService
{
    private readonly Dictionary<int, List<MasterArenaSeasonOffline>> _currentSeasonCache =
        new Dictionary<int, List<MasterArenaSeasonOffline>>();

    private readonly Dictionary<string, ArenaPointHistory> _arenaPointHistoryCache =
        new Dictionary<string, ArenaPointHistory>();
    
    private readonly Dictionary<string, ArenaRanking> _myRankingCache = new Dictionary<string, ArenaRanking>();
    
    private readonly Dictionary<string, List<ArenaRanking>> _mvpSeasonCache = new Dictionary<string, List<ArenaRanking>>();
    private const string LockPointHistoryCache = "LockPointHistoryOfflineCache_{0}";
    private const string LockRankingCache = "LockRankingOffline_{0}";

    private CRUD<UserArenaSeasonOffline> _crudUserArenaSeason;
    private CRUD<UserInfoCommon> _userInfoCommonCrud;
    private CRUD<MasterGameReward> _rewardCrud;
    /// <summary>
    /// Rankings per season sorted by rank, so a missing key marks the first rank still to fetch.
    /// </summary>
    private readonly Dictionary<string, SortedDictionary<int, ArenaRanking>>
        _rankingSeasonCache = new Dictionary<string, SortedDictionary<int, ArenaRanking>>();

}
