/*
 * Runs the client side of a seasonal arena mode. It reads season master data and the player's
 * per-season record from local CRUD stores, and uses them to decide the current season, the PvP
 * time windows and the penalty state. It also computes points for a win, records battle outcomes
 * and turns season-end data into gifts. Server calls for ranking, MVP, achievements, point history
 * and battle results go through API request objects, whose OnComplete handlers fill in-memory
 * dictionaries keyed by season or user id; the getters answer from those dictionaries until
 * NextTimeRanking or a configured interval has passed. Many methods take an isOfflineAvalible flag
 * and, when no online season matches, hand the work to ArenaOfflineService. Most state changes are
 * written with crud.Update, often between StorageHelper.Begin and Commit, and are then pushed with
 * UserDataSyncService.SyncForLogic.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using AppData;
using static CommonObj;
using GarveTec;
using Gameprotobuf;
using BriteLix;
using UnityEngine;
using Battle;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The inherited crud field is assigned in Init and holds the player's UserArenaSeason records.
/// Every lookup in this class finds a record through crud.FindById with a season id, so a season's
/// id is also the key of its user record.
/// </summary>
public class ArenaService : DomainService<AppData.UserArenaSeason>, IService
{
	/// <summary>
	/// The player's own ranking for each season id. It is replaced on every ranking or near-ranking
	/// response, removed by RemoveCacheRanking, and read by GetMyRank and GetNearRanking.
	/// </summary>
	private readonly Dictionary<string, ArenaRanking> _myRankingCache = new Dictionary<string, ArenaRanking>();
	/// <summary>
	/// MVP rows for each season id, filled by OnCompleteGetMvp and removed together with the
	/// ranking caches.
	/// </summary>
	private readonly Dictionary<string, List<ArenaRanking>> _mvpSeasonCache = new Dictionary<string, List<ArenaRanking>>();
	/// <summary>
	/// Ranking rows for each season id, keyed by rank number. Because the inner dictionary is
	/// sorted, the range queries in GetListRanking and OnCompleteGetRanking return rows in rank
	/// order.
	/// </summary>
	private readonly Dictionary<string, SortedDictionary<int, ArenaRanking>> _rankingSeasonCache = new Dictionary<string, SortedDictionary<int, ArenaRanking>>();
	/// <summary>
	/// For each user id, the Key is the time of the fetch and the Value is the per-season
	/// achievement list. GetUserAchievement drops an entry once it is older than
	/// RefreshCacheInterval, or when it lacks any requested season.
	/// </summary>
	private readonly Dictionary<string, KeyValuePair<long, List<ArenaRanking>>> _userAchievementCache = new Dictionary<string, KeyValuePair<long, List<ArenaRanking>>>();
	/// <summary>
	/// Win-point tables keyed by streak length (WinContinues + 1). Each inner map goes from a boost
	/// key (0, 1 or 3) to the points for a win; entries are built by CalcWinContinues.
	/// </summary>
	private readonly Dictionary<int, Dictionary<int, int>> _calcPointCache = new Dictionary<int, Dictionary<int, int>>();
	/// <summary>
	/// Results of GetRecentSeasons, keyed by the requested count. Each entry stays valid until the
	/// newest season in it passes its EndSeasonDate.
	/// </summary>
	private readonly Dictionary<int, List<MasterArenaSeason>> _currentSeasonCache = new Dictionary<int, List<MasterArenaSeason>>();
	/// <summary>
	/// The best-achievement record parsed from each user's achievement response, returned by
	/// GetBestAchievement.
	/// </summary>
	private readonly Dictionary<string, UserArenaSeason> _bestAchievementCache = new Dictionary<string, UserArenaSeason>();
	/// <summary>
	/// Point history for each season id. OnCompleteGetPointHistory either replaces an entry or
	/// merges new rows into it, and ClearCachePointHistory empties the whole dictionary.
	/// </summary>
	private readonly Dictionary<string, ArenaPointHistory> _arenaPointHistoryCache = new Dictionary<string, ArenaPointHistory>();

	/// <summary>
	/// Holds the server's "ranking_time" from the last MVP or ranking response; NextTimeRanking
	/// adds the refresh interval to it.
	/// </summary>
	public long PreviousTimeCacheRanking;
	private ArenaConfig _arenaConfig;
	private UserPreferenceService _preferenceService;
	private CRUD<MasterArenaSeason> _seasonCrud;
	private CRUD<UserInfo> _userInfoCrud;
	private CRUD<UserInfoCommon> _userInfoCommonCrud;
	private CRUD<MasterArenaClassReward> _arenaClassCrud;
	private CRUD<MasterArenaRankingReward> _rankingRewardCrud;
	private CRUD<MasterGameReward> _rewardCrud;
	private CRUD<MasterArenaPointReward> _arenaPointRewardCrud;
	/// <summary>
	/// Static, so every instance shares it while building the point tables in CalcArenaPoint.
	/// </summary>
	private static readonly object LockCalcPointCache = new object();
	/// <summary>
	/// Set by OnCompleteGetTopAllSeason. Once it is set, GetTopAllSeason answers from it without a
	/// request.
	/// </summary>
	private List<ArenaRanking> _topAllSeason;
	/// <summary>
	/// Set to true by PlayArena when a season record exists, and back to false by OverwriteResult
	/// once a result has been applied.
	/// </summary>
	public bool IsDisconnectArena = false;
	/// <summary>
	/// The next season, cached. An empty MasterArenaSeason with StartDate 0 is stored when no next
	/// season exists online or offline, so later calls return null without querying again.
	/// </summary>
	private MasterArenaSeason _nextSeason;
	/// <summary>
	/// The season whose rewards were sent most recently, as found by GetLastEndSeason.
	/// </summary>
	private MasterArenaSeason _lastSeason;
	/// <summary>
	/// The earliest SendRewardDate that was still in the future at the last scan. GetLastEndSeason
	/// does not rescan until the current time reaches it.
	/// </summary>
	private long _expireTimeEndSeason;
	/// <summary>
	/// The time GetCurrentUserSeason last started an achievement refresh. ResetLastTimeUserSeason
	/// sets it to 0 so that the next call refreshes.
	/// </summary>
	private long _lastTimeGetUserSeason;
	/// <summary>
	/// Time don't show anim start season
	/// </summary>
	private const int TIME_DONT_SHOW_ANIM_START_SEASON = 5; // 5p
	/// <summary>
	/// 3 × 60 × 1000 = 180000 ms, the minimum gap between the achievement refreshes that
	/// GetCurrentUserSeason starts.
	/// </summary>
	private const int EXPIRED_TIME_USER_SEASON = 3 * 60 * 1000; // 3p
	/// <summary>
	/// Format strings that build a lock key per season or user id for the MVP, ranking, achievement
	/// and point-history handlers.
	/// </summary>
	private const string LockMvpCache = "LockMvp_{0}";
	private const string LockRankingCache = "LockRanking_{0}";
	private const string LockUserAchivement = "LockAchievement_{0}";
	private const string LockPointHistoryCache = "LockPointHistoryCache_{0}";
	private static readonly object LockGetIconClass = new object();
	/// <summary>
	/// IconCache for clear when receive reward
	/// </summary>
	private readonly Dictionary<string, Dictionary<ArenaClassType, string>> _iconClassCache = new Dictionary<string, Dictionary<ArenaClassType, string>>();
	/// <summary>
	/// Fetched once, when the field is initialized; all offline fallbacks below go through this
	/// instance.
	/// </summary>
	private ArenaOfflineService arenaOfflineService = SF.Get<ArenaOfflineService>();
	public bool showPopupLastDay = true;

	/// <summary>
	/// Calls Init so that every CRUD handle exists before any other member runs.
	/// </summary>
	public ArenaService()
	{
		Init();
	}

	/// <summary>
	/// For example, an interval of 300000 and a PreviousTimeCacheRanking of 1,000,000 give
	/// 1,300,000. The ranking getters drop a season's caches once the current time reaches this
	/// value. Before any ranking response, PreviousTimeCacheRanking is 0, so the result is just the
	/// interval and the caches count as expired.
	/// </summary>
	public long NextTimeRanking
	{
		get
		{
			return ArenaConfig.RefreshRankingInterval + PreviousTimeCacheRanking;
		}
	}

	/// <summary>
	/// Loaded on first access and kept for the life of the service, so later changes in the app
	/// settings are not read again here.
	/// </summary>
	public ArenaConfig ArenaConfig
	{
		get
		{
			if (this._arenaConfig == null)
				this._arenaConfig = SF.Get<MasterAppSettingService>().GetConfig<ArenaConfig>();
			return this._arenaConfig;
		}
	}

	/// <summary>
	/// Picks the online config or the offline config by comparing the latest online and offline
	/// seasons. The config whose latest season ends later wins, and a tie goes to online. A missing
	/// offline season selects online, a missing online season selects offline, and any exception
	/// also falls back to online.
	/// </summary>
	public ArenaConfig getArenaConfigWithTime()
	{
		try
		{
			MasterArenaSeason currentArenaSeason = GetLastestSeason();
			MasterArenaSeason currentArenaSeasonOffline = arenaOfflineService.GetLastestSeason();
			// The offline check runs first, so with no season on either side this returns the
			// online config.
			if (currentArenaSeasonOffline == null)
			{
				return SF.Get<MasterAppSettingService>().GetConfig<ArenaConfig>();
			}
			if (currentArenaSeason == null)
			{
				return SF.Get<MasterAppSettingService>().GetConfig<ArenaOfflineConfig>();
			}
			// Compares the EndSeasonDate values of the two latest seasons, each found by its own
			// GetLastestSeason.
			if (currentArenaSeason.EndSeasonDate >= currentArenaSeasonOffline.EndSeasonDate)
			{
				return SF.Get<MasterAppSettingService>().GetConfig<ArenaConfig>();
			}
			else
			{
				return SF.Get<MasterAppSettingService>().GetConfig<ArenaOfflineConfig>();
			}
		}
		catch (Exception e)
		{
			return SF.Get<MasterAppSettingService>().GetConfig<ArenaConfig>();
		}
	}
	/// <summary>
	/// Returns the offline config whenever the offline service reports a current season, even if an
	/// online season is running too.
	/// </summary>
	public ArenaConfig getArenaConfigWithOffline()
	{
		if (arenaOfflineService.GetCurrentSeason() != null)
		{
			return SF.Get<MasterAppSettingService>().GetConfig<ArenaOfflineConfig>();
		}
		return SF.Get<MasterAppSettingService>().GetConfig<ArenaConfig>();

	}
	public UserPreferenceService UserPreferenceService
	{
		get
		{
			if (_preferenceService == null)
				_preferenceService = SF.Get<UserPreferenceService>();
			return _preferenceService;
		}
	}

	/// <summary>
	/// Must run before any data access. It sets the inherited crud and the master-data handles;
	/// only UserInfo is obtained through GetUserCRUDByModel.
	/// </summary>
	public void Init()
	{
		crud = CRUDFactory.GetCRUDByModel<UserArenaSeason>();
		_seasonCrud = CRUDFactory.GetCRUDByModel<MasterArenaSeason>();
		_userInfoCrud = CRUDFactory.GetUserCRUDByModel<UserInfo>();
		_arenaClassCrud = CRUDFactory.GetCRUDByModel<MasterArenaClassReward>();
		_rankingRewardCrud = CRUDFactory.GetCRUDByModel<MasterArenaRankingReward>();
		_rewardCrud = CRUDFactory.GetCRUDByModel<MasterGameReward>();
		_userInfoCommonCrud = CRUDFactory.GetCRUDByModel<UserInfoCommon>();
		_arenaPointRewardCrud = CRUDFactory.GetCRUDByModel<MasterArenaPointReward>();
	}

	/// <summary>
	/// After this, the next GetCurrentUserSeason call starts an achievement refresh, whatever the
	/// time since the last one.
	/// </summary>
	public void ResetLastTimeUserSeason()
	{
		_lastTimeGetUserSeason = 0;
	}

	/// <summary>
	/// Stores the status that CheckAlert computed for the disconnect/give-up branch. StartPenalty
	/// and PlayArena set it back to null.
	/// </summary>
	private AlertStatus? _cacheAlertPenalty;
	/// <summary>
	/// Returns NONE with no season record and BANNED while EndPenalty is still in the future. Once
	/// the penalty has ended, it returns NONE if IsIgnoreBan is set; otherwise it looks at the last
	/// battle result. For example, with AlertNum 2 inside a PvP window, the list [NORMAL, GIVE_UP,
	/// DISCONNECT] counts 2 and gives ALERT, one more quit gives BANNED, and fewer than 2 gives
	/// NONE.
	/// </summary>
	public AlertStatus CheckAlert()
	{
		var userSeason = GetCurrentUserSeason();
		var currentTime = TimeHelper.CurrentTimeStamp();
		if (userSeason != null)
		{
			// Victim not have penalty
			if (userSeason.EndPenalty <= currentTime)
			{
				// StartPenalty sets this flag and PlayArena clears it, so a finished penalty
				// suppresses warnings until the next battle starts.
				if (userSeason.IsIgnoreBan)
				{
					return AlertStatus.NONE;
				}
				// Only the most recent result decides whether the quits are counted at all; the
				// count below then covers the whole stored history.
				var result = userSeason.BattleResultList.LastOrDefault();
				if (result == ArenaResultType.DISCONNECT || result == ArenaResultType.GIVE_UP)
				{
					_cacheAlertPenalty = AlertStatus.NONE;
					// The windows are ordered by start time, parsed as TimeSpan. The first one
					// that contains the current time is taken; outside every window the status
					// stays NONE.
					var pvpTime = ArenaConfig.TimeList.OrderBy(s => TimeSpan.Parse(s.StartTime).TotalSeconds).FirstOrDefault(s => TimeHelper.InTime(s.StartTime, s.EndTime));
					if (pvpTime != null)
					{
						var count = userSeason.BattleResultList.Count(s => s == ArenaResultType.GIVE_UP || s == ArenaResultType.DISCONNECT);
						if (count > ArenaConfig.AlertNum)
							_cacheAlertPenalty = AlertStatus.BANNED;
						if (count == ArenaConfig.AlertNum)
							_cacheAlertPenalty = AlertStatus.ALERT;
					}

					return _cacheAlertPenalty.Value;
				}

				return AlertStatus.NONE;
			}

			return AlertStatus.BANNED;
		}

		return AlertStatus.NONE;
	}

	/// <summary>
	/// Applies a penalty only while a PvP window is open. The penalty runs for PenaltyTime minutes
	/// but is cut off at the end of today's window. Example: at 20:50 in a 20:00–21:00 window with
	/// PenaltyTime 30, the end would be 21:20 and is capped to 21:00.
	/// </summary>
	public void StartPenalty()
	{
		var userSeason = GetCurrentUserSeason();
		var currentTime = TimeHelper.CurrentTimeStamp();
		if (userSeason != null)
		{
			var pvpTime = ArenaConfig.TimeList.OrderBy(s => TimeSpan.Parse(s.StartTime).TotalSeconds).FirstOrDefault(s => TimeHelper.InTime(s.StartTime, s.EndTime));
			if (pvpTime != null)
			{
				// Absolute end time in milliseconds: now plus PenaltyTime minutes.
				userSeason.EndPenalty = currentTime + ArenaConfig.PenaltyTime * TimeHelper.MILISECOND_IN_MINUTE;
				// Check end penalty time > pvp end time
				var pvpTimeEnd = TimeHelper.BeginDayTimeStamp() + (long)TimeSpan.Parse(pvpTime.EndTime).TotalMilliseconds;
				if (userSeason.EndPenalty > pvpTimeEnd)
				{
					userSeason.EndPenalty = pvpTimeEnd;
				}
				// Clearing the cached status and setting IsIgnoreBan make CheckAlert report NONE
				// once this penalty expires.
				_cacheAlertPenalty = null;
				// Hind has penalty
				userSeason.IsIgnoreBan = true;
				//update local
				crud.Update(userSeason);
				//update server
				UserDataSyncService.SyncForLogic(DataLogicType.ARENA_SEASON);
			}
		}
	}

	/// <summary>
	/// Whole seconds left in the penalty, or 0 when there is no record or the penalty has ended.
	/// For example, 90500 ms left gives 90.
	/// </summary>
	public long RemainPenaltyTime()
	{
		var result = (long)0;
		var userSeason = GetCurrentUserSeason();
		if (userSeason != null)
		{
			result = (userSeason.EndPenalty - TimeHelper.CurrentTimeStamp());
			result = result > 0 ? result / 1000 : 0;
		}
		return result;
	}

	/// <summary>
	/// Built by CheckPointReward and kept until ReceivePointReward succeeds or PlayArena clears it.
	/// An empty dictionary is also kept, so nothing is recomputed until one of those clears it.
	/// </summary>
	private SortedDictionary<int, KeyValuePair<ItemNum, ItemNum>> _cachePointReward;
	/// <summary>
	/// Check List point reward, return [point-current, point-next]
	/// </summary>
	/// <returns></returns>
	public SortedDictionary<int, KeyValuePair<ItemNum, ItemNum>> CheckPointReward()
	{
		// An existing dictionary is returned as it is, even when empty; only a null cache triggers
		// a rebuild.
		if (_cachePointReward == null)
		{
			_cachePointReward = new SortedDictionary<int, KeyValuePair<ItemNum, ItemNum>>();
			var userSeason = GetCurrentUserSeason();
			var currentSeason = GetCurrentSeason();
			var currentTime = TimeHelper.CurrentTimeStamp();
			if (userSeason != null && currentSeason != null && currentTime < currentSeason.SendRewardDate && currentSeason.MasterArenaPointReward != null)
			{
				try
				{
					var pointReward = currentSeason.MasterArenaPointReward;
					// New thresholds are collected here only when the pending list is empty;
					// UpdateCurrentSeason also adds them after each battle.
					if (pointReward != null && userSeason.PointRewardList.Count == 0)
					{
						var isHasNewReward = false;
						// A threshold is crossed when it lies in (LastPointReward, ArenaPoint].
						// Thresholds at or below LastPointReward were handled earlier and are
						// skipped.
						var newReward = pointReward.PointRewardList
							.Where(s => s.Num > userSeason.LastPointReward && s.Num <= userSeason.ArenaPoint).ToList();
						foreach (var reward in newReward)
						{
							if (userSeason.PointRewardList.All(s => s.Num != reward.Num))
							{
								userSeason.PointRewardList.Add(reward);
								isHasNewReward = true;
							}
						}
						// LastPointReward moves up only when something was added, and the record
						// is written only then.
						if (isHasNewReward)
						{
							userSeason.LastPointReward = userSeason.ArenaPoint;
							crud.Update(userSeason);
						}
					}
				}
				catch (Exception e)
				{
				}


				// Any exception in the collection step above is caught and ignored, so the
				// dictionary is still built from whatever PointRewardList holds.
				var pointList = currentSeason.MasterArenaPointReward.PointRewardList;
				foreach (var itemA in userSeason.PointRewardList)
				{
					// Takes the first entry in master-list order whose Num is above the current
					// one, so the "next" reward depends on that list being in ascending order.
					var itemB = pointList.FirstOrDefault(s => s.Num > itemA.Num);
					_cachePointReward.Add(itemA.Num, new KeyValuePair<ItemNum, ItemNum>(itemA, itemB));
				}
			}
		}
		return _cachePointReward;
	}

	/// <summary>
	/// Receives the point reward.
	/// </summary>
	/// <param name="point">Point.</param>
	public void ReceivePointReward(int point)
	{
		var userSeason = GetCurrentUserSeason();
		if (userSeason != null)
		{
			var item = userSeason.PointRewardList.FirstOrDefault(s => s.Num == point);
			if (item != null)
			{
				StorageHelper.Begin();
				var result = SF.Get<Gamerewardservice>().ReceiveReward(item.Id, false, ActionLogType.ARENA_POINT_REWARD);
				// On failure the item stays pending, so a later call can try again.
				if (result.result == BusinessResult.SUCCESS)
				{
					userSeason.PointRewardList.Remove(item);
					crud.Update(userSeason);
					_cachePointReward = null;
				}
				StorageHelper.Commit();
				UserDataSyncService.SyncForLogic(DataLogicType.ARENA_SEASON);
			}
		}
	}

	/// <summary>
	/// Send Gift point reward
	/// </summary>
	public void CheckExpiredPointReward()
	{
		var currentTime = TimeHelper.CurrentTimeStamp();
		// Selects every stored season whose reward date has passed while point rewards are still
		// unclaimed; each reward is sent to the gift box and the list is emptied. The sync runs
		// even when nothing matched.
		var expiredSeasons = crud.GetListAll().Where(
			s => s.MasterArenaSeason != null && s.MasterArenaSeason.SendRewardDate <= currentTime &&
				 s.PointRewardList.Any());
		StorageHelper.Begin();
		foreach (var season in expiredSeasons)
		{
			foreach (var itemNum in season.PointRewardList)
			{
				SF.Get<GiftboxService>().SendGift(itemNum.Id, SourceTypeEnum.ARENA_REWARD, itemNum.Id, GameDefine.GIFT_ARENA_POINT, false);
			}
			season.PointRewardList.Clear();
			crud.Update(season);
		}
		StorageHelper.Commit();
		UserDataSyncService.SyncForLogic(DataLogicType.ARENA_SEASON);
	}

	/// <summary>
	/// Returns the season whose rewards were most recently sent. Example: with the marker at 0,
	/// send dates 100/200/300 and now 250, the seasons at 100 and 200 are skipped, i = 2 sets
	/// _lastSeason to the season at 200, and the marker becomes 300. If no send date is in the
	/// future, nothing changes and the next call rescans.
	/// </summary>
	public MasterArenaSeason GetLastEndSeason()
	{
		var currentTime = TimeHelper.CurrentTimeStamp();
		// Between scans, the cached answer stays valid until the next pending send date arrives.
		if (currentTime >= _expireTimeEndSeason)
		{
			// Only seasons at or after the previous marker are considered, sorted by send date, so
			// earlier seasons are never scanned again.
			var seasons = _seasonCrud.GetListAll().Where(s => s.SendRewardDate >= _expireTimeEndSeason).OrderBy(
				s => s.SendRewardDate).ToList();
			for (var i = 0; i < seasons.Count; i++)
			{
				if (seasons[i].SendRewardDate <= currentTime)
				{
					//the last season
					continue;
				}

				// When the first future season is at index 0, no earlier season falls in the
				// scanned range and _lastSeason keeps its previous value.
				if (i > 0)
				{
					_lastSeason = seasons[i - 1];
				}
				// The loop stops here, so this holds the earliest pending SendRewardDate.
				_expireTimeEndSeason = seasons[i].SendRewardDate;
				break;
			}
		}

		return _lastSeason;
	}

	/// <summary>
	/// check last day seaon
	/// </summary>
	/// <returns></returns>
	public bool CheckLastDaySeason()
	{
		var currenSeason = GetCurrentSeason();
		if (currenSeason != null)
		{
			var currentTime = TimeHelper.CurrentTimeStamp();
			var endTime = TimeHelper.BeginDayTimeStampJP(currenSeason.EndDate);
			if (currentTime > endTime)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// check Expire Class
	/// </summary>
	/// <returns></returns>
	public bool CheckExpireClass()
	{
		MasterArenaSeason lastSeason = null;
		var currentTime = TimeHelper.CurrentTimeStamp();

		var listSeason = _seasonCrud.GetListAll();
		long maxSendRewardTime = 0;

		foreach (var season in listSeason)
		{
			// Keeps the season with the largest send date that is strictly in the past.
			if (season.SendRewardDate < currentTime && maxSendRewardTime < season.SendRewardDate)
			{
				maxSendRewardTime = season.SendRewardDate;
				lastSeason = season;
			}
		}

		if (lastSeason != null)
		{
			var _userInfo = _userInfoCrud.FindOne();
			try
			{
				// The ids are compared as integers, so "9" counts as lower than "10". A parse
				// error or a missing user record is caught and ends in false.
				if (!string.IsNullOrEmpty(_userInfo.SeasonId) && !string.IsNullOrEmpty(lastSeason.Id) && int.Parse(_userInfo.SeasonId) < int.Parse(lastSeason.Id))
				{
					_userInfo.SeasonId = "0";
					_userInfo.ClassIconId = "0";
					_userInfo.ArenaClass = ArenaClassType.NONE;
					_userInfoCrud.Update(_userInfo);
					var userInfoCommon = _userInfo.UserInfoCommon;
					if (userInfoCommon != null)
					{
						userInfoCommon.ArenaClass = ArenaClassType.NONE;
						userInfoCommon.SeasonId = "0";
						userInfoCommon.ClassIconId = "0";
						_userInfoCommonCrud.Update(userInfoCommon);
					}

					return true;
				}
			}
			catch (Exception e)
			{
			}
		}
		return false;
	}

	/// <summary>
	/// Callback form. It passes null when no season is running. When more than 3 minutes have
	/// passed since the last refresh, it first fetches the user's achievement for the current
	/// season, which updates the local record, and then invokes the callback. If that request fails
	/// and onError is null, GetUserAchievement still calls back with an empty list, so callBack
	/// runs.
	/// </summary>
	public void GetCurrentUserSeason(Action<UserArenaSeason> callBack, Action<APIBase<Dictionary<string, object>>> onError = null)
	{
		var currentSeason = GetCurrentSeason();
		if (currentSeason == null)
		{
			callBack.Invoke(null);
			return;
		}
		var currentTime = TimeHelper.CurrentTimeStamp();
		// The timestamp is updated before the request, so the synchronous GetCurrentUserSeason
		// called inside the callback does not start a second refresh.
		if (_lastTimeGetUserSeason + EXPIRED_TIME_USER_SEASON < currentTime)
		{
			_lastTimeGetUserSeason = currentTime;
			var userInfo = _userInfoCrud.FindOne();
			GetUserAchievement(userInfo.Id, new List<string> { currentSeason.Id }, a =>
			{
				callBack.Invoke(GetCurrentUserSeason());
			}, onError);
		}
		else
		{
			callBack.Invoke(GetCurrentUserSeason());
		}
	}

	/// <summary>
	/// True only when a season is running but no local record exists for it; false when no season
	/// is running.
	/// </summary>
	public bool isNoDataCurrentUserSeason()
	{
		var currentSeason = GetCurrentSeason();
		if (currentSeason == null)
		{
			return false;
		}
		var currentUserSeason = crud.FindById(currentSeason.Id);
		return currentUserSeason == null ? true : false;
	}

	/// <summary>
	/// Returns the player's record for the running season, or, with the flag set and no online
	/// season, the offline record. Because many methods call this, any of them can start the
	/// background achievement refresh below.
	/// </summary>
	public UserArenaSeason GetCurrentUserSeason(bool isOfflineAvalible = false)
	{
		var currentSeason = GetCurrentSeason();
		if (currentSeason == null)
		{
			if (isOfflineAvalible)
			{
				return arenaOfflineService.GetCurrentUserSeason();
			}
			return null;
		}
		var currentUserSeason = crud.FindById(currentSeason.Id);
		// The new record is returned at once; the call that stores it is handed to ThreadUtil.Run
		// instead of being made here.
		if (currentUserSeason == null)
		{
			currentUserSeason = new UserArenaSeason()
			{
				Id = currentSeason.Id,
				SeasonId = currentSeason.Id,
			};
			ThreadUtil.Run(() =>
			{
				crud.Update(currentUserSeason);
			});
		}
		var currentTime = TimeHelper.CurrentTimeStamp();
		// The refresh runs without a callback. The object returned now is the one read above; the
		// refresh changes the stored record later, through UpdateMyRanking.
		if (_lastTimeGetUserSeason + EXPIRED_TIME_USER_SEASON < currentTime)
		{
			_lastTimeGetUserSeason = currentTime;
			var userInfo = _userInfoCrud.FindOne();
			ThreadUtil.ForceRunMainThread(() =>
			{
				GetUserAchievement(userInfo.Id, new List<string> { currentUserSeason.Id }, null, null);
			});
		}
		return currentUserSeason;
	}

	/// <summary>
	/// Gets the current arena season
	/// </summary>
	/// <returns>The current season.</returns>
	public MasterArenaSeason GetCurrentSeason(bool isOfflineAvalible = false)
	{
		var result = _seasonCrud.GetListAll().FirstOrDefault(s => TimeHelper.InDate(s.StartDate, s.EndSeasonDate));
		if (result == null && isOfflineAvalible)
		{
			return arenaOfflineService.GetCurrentSeason();
		}
		return result;
	}

	/// <summary>
	/// Gets first seaon
	/// </summary>
	/// <returns></returns>
	public MasterArenaSeason GetFirstSeason()
	{
		return _seasonCrud.GetListAll().FirstOrDefault();
	}

	/// <summary>
	/// Gets the recent all season, recentNum - number seasons so that included currentSeason, NULL if there are no seasons
	/// </summary>
	/// <param name="recentNum"></param>
	/// <returns></returns>
	public List<MasterArenaSeason> GetRecentSeasons(int recentNum = 3)
	{
		var currentTime = TimeHelper.CurrentTimeStamp();
		// Only the first (newest) season's EndSeasonDate is checked to decide whether the cached
		// list is still valid.
		if (_currentSeasonCache.ContainsKey(recentNum) && _currentSeasonCache[recentNum][0] != null && _currentSeasonCache[recentNum][0].EndSeasonDate > currentTime)
		{
			return _currentSeasonCache[recentNum];
		}
		_currentSeasonCache.Remove(recentNum);
		// Seasons that have not started yet are excluded, so a future season never shows up here.
		var result = _seasonCrud.GetListAll().Where(s => s.StartDate <= currentTime)
			.OrderByDescending(s => s.StartDate).Take(recentNum).ToList();
		if (result.Any())
		{
			_currentSeasonCache.Add(recentNum, result);
		}
		return result;
	}

	/// <summary>
	/// Gets the season with the latest end date
	/// </summary>
	/// <returns>The last season.</returns>
	public MasterArenaSeason GetLastestSeason()
	{
		var listSeason = _seasonCrud.GetListAll();
		MasterArenaSeason lastSeason = null;
		long endSeason = 0;
		foreach (var season in listSeason)
		{
			if (season.EndSeasonDate > endSeason)
			{
				endSeason = season.EndSeasonDate;
				lastSeason = season;
			}
		}
		return lastSeason;
	}

	/// <summary>
	/// Gets the next season.
	/// </summary>
	/// <returns>The next season.</returns>
	public MasterArenaSeason GetNextSeason()
	{
		var currentTime = TimeHelper.CurrentTimeStamp();
		if (this._nextSeason != null)
		{
			// StartDate 0 identifies the empty marker stored below.
			if (_nextSeason.StartDate == 0)
				return null; // Có thể tồn tại các season không hồi sinh (GetCurrent null, get tiếp), Next maxvalue

			if (_nextSeason.StartDate <= currentTime)
				this._nextSeason = null;
		}
		if (this._nextSeason == null)
		{
			_nextSeason = _seasonCrud.GetListAll().Where(s => s.StartDate > currentTime).OrderBy(s => s.StartDate).FirstOrDefault();
			if (_nextSeason == null)
			{
				_nextSeason = arenaOfflineService.GetNextSeason();
			}
			if (_nextSeason == null)
			{
				// The marker is stored instead of null, so that the next call does not query
				// again.
				_nextSeason = new MasterArenaSeason();
				return null;
			}
		}

		return this._nextSeason;
	}

	/// <summary>
	/// Gets the current time. If current time is not in any season, return false
	/// </summary>
	/// <returns><c>true</c>, if current time was gotten, <c>false</c> otherwise.</returns>
	public bool GetCurrentTime()
	{
		var currentSeason = GetCurrentSeason();
		if (currentSeason == null)
			return false;
		return true;
	}

	/// <summary>
	/// Tính số điểm nhận được khi thắng, số điểm sẽ thay đổi theo số trận win liên tiếp, boost item & bonus thời gian
	/// </summary>
	/// <param name="userArenaSeason"></param>
	/// <param name="boostItem"></param>
	/// <returns></returns>
	public int CalcArenaPoint(UserArenaSeason userArenaSeason, int boostItem)
	{
		var arenaPoint = 0;
		// These three values match the keys of the tables that CalcWinContinues builds, so any
		// other value would have no entry.
		if (ArenaConfig == null || (boostItem != 1 && boostItem != 3 && boostItem != 0))
			return arenaPoint;
		// The point table is looked up for the streak the player would reach with this win.
		var k = userArenaSeason.WinContinues + 1;
		lock (LockCalcPointCache)
		{
			if (!_calcPointCache.ContainsKey(k))
			{
				_calcPointCache.Add(k, CalcWinContinues(k));
				// After building the table for k, the tables for the next nine streak lengths are
				// queued on ThreadUtil.Run so later wins find them ready.
				ThreadUtil.Run(() =>
				{
					for (var t = k + 1; t < k + 10; t++)
					{
						if (!_calcPointCache.ContainsKey(t))
							_calcPointCache.Add(t, CalcWinContinues(t));
					}
				});
			}

			arenaPoint = _calcPointCache[k][boostItem];
		}

		// Calc bonus time
		var bonus = 1;
		// The multiplier applies only while a BonusTimeList window is open; otherwise it stays 1.
		if (ArenaConfig.BonusTimeList.Any(s => TimeHelper.InTime(s.StartTime, s.EndTime)))
			bonus = ArenaConfig.BonusTime;
		arenaPoint *= bonus;
		return arenaPoint;
	}

	/// <summary>
	/// Caching số điểm
	/// </summary>
	/// <param name="winContinues"></param>
	/// <returns></returns>
	private Dictionary<int, int> CalcWinContinues(int winContinues)
	{
		var bonus = 0;
		var bonusObj = ArenaConfig.BonusWinContinuesList.Where(s => PrimitiveHelper.StringToInt(s.Id) <= winContinues).OrderByDescending(s => PrimitiveHelper.StringToInt(s.Id)).FirstOrDefault();
		if (bonusObj != null)
			bonus = bonusObj.Num;
		// Key 0 is the plain win; keys 1 and 3 multiply the same base by BoostEffect1 and
		// BoostEffect3.
		var arenaPoints = new Dictionary<int, int>
			{
				{0, ArenaConfig.WinPoint + bonus},
				{1, (ArenaConfig.WinPoint + bonus) * ArenaConfig.BoostEffect1},
				{3, (ArenaConfig.WinPoint + bonus) * ArenaConfig.BoostEffect3}
			};
		return arenaPoints;
	}

	/// <summary>
	/// Appends a DISCONNECT entry to the current season's history and stores it. OverwriteResult
	/// later removes the last entry when the model's isShowStartbattle is set.
	/// </summary>
	public void playArenaLogbattle()
	{
		var userSeason = GetCurrentUserSeason();
		if (userSeason != null)
		{
			userSeason.BattleResultList.Add(ArenaResultType.DISCONNECT);
			crud.Update(userSeason);
		}
	}

	/// <summary>
	/// Play arena with boost item
	/// </summary>
	public void PlayArena(int boostItem, string roomId)
	{
		var userInfo = _userInfoCrud.FindOneFromDB();
		if (userInfo != null)
		{
			var achievementService = SF.Get<AchievementService>();
			var userAchievement = achievementService.FindOne();
			// Counted in advance; OverwriteResult subtracts one when a result arrives, so a battle
			// that never reports stays counted as a disconnect.
			userAchievement.ArenaTotalDisconnect++;
			var userSeason = GetCurrentUserSeason();
			if (userSeason != null)
			{
				// Clearing the flag lets CheckAlert judge this battle's outcome again.
				userSeason.IsIgnoreBan = false;
				crud.Update(userSeason);
				IsDisconnectArena = true;
			}
			/* chi tra uu tien ticket boosts trc */
			var sinkBuilder = new SinkBuilder();

			IList<SinkBuilder.SinkEntity> entities = new List<SinkBuilder.SinkEntity>();
			DiamondSendInfo diamondSendInfo = new DiamondSendInfo();

			// When the tickets cover the whole cost, no diamonds are spent.
			if (userInfo.ArenaBoostItem >= boostItem)
			{
				//su dung 1 tiket
				userInfo.ArenaBoostItem -= boostItem;
				var boostEntity = new SinkBuilder.SinkEntity("a_b_item", EntityTypeEnum.BOOST_ITEM.ToString(), boostItem, ActionLogType.BATTLE_ARENA_START.ToString());
				boostEntity.SetEntityName("BoostItem");
				entities.Add(boostEntity);
			}
			else
			{
				// ticketSink is the shortfall that diamonds pay; siked is the number of tickets
				// used before the diamonds.
				var ticketSink = boostItem - userInfo.ArenaBoostItem;
				var siked = userInfo.ArenaBoostItem;

				// The shortfall is spent while ArenaBoostItem still holds the old count, and the
				// tickets are zeroed only afterwards.
				userInfo.SpendDiamond(boostItem - userInfo.ArenaBoostItem, diamondSendInfo);
				userInfo.ArenaBoostItem = 0;

				if (siked > 0)
				{
					var sikedEntity = new SinkBuilder.SinkEntity("a_b_item", EntityTypeEnum.BOOST_ITEM.ToString(), siked, ActionLogType.BATTLE_ARENA_START.ToString());
					sikedEntity.SetEntityName("BoostItem");
					entities.Add(sikedEntity);
				}
				if (ticketSink > 0)
				{
					DiamondGoldLog iLog = new DiamondGoldLog(
						TypeLogEnum.SINK,
						EntityTypeEnum.DIAMOND_FREE,
						ticketSink,
						ActionLogType.BATTLE_ARENA_START.ToString(), diamondSendInfo, DiamondTypeEnum.FREE, false);
					entities.Add(iLog.GetSink());
				}
			}
			_userInfoCrud.Update(userInfo);

			// The sink log is written only when a boost was bought; a free battle logs nothing
			// here.
			if (boostItem > 0)
			{
				sinkBuilder.AppendEntities(EntityUtil.MinimizeList(entities));
				var diaFree = EntityUtil.NumberChange(EntityTypeEnum.DIAMOND_FREE, entities);
				if (diaFree > 0)
				{
					sinkBuilder.Append("diaF_num", -diamondSendInfo.DiamondFree);
					sinkBuilder.Append("diaF_before_balance", EntityUtil.NumberBeforeEvent((int)(long)userInfo.DiamondFree, (int)diamondSendInfo.DiamondFree, TypeLogEnum.SINK));
				}
				LANBETOLog.LogEvent(sinkBuilder);
			}
			// Both caches depend on the season record changed above, so the next CheckAlert or
			// CheckPointReward works from fresh values.
			_cacheAlertPenalty = null;
			_cachePointReward = null;
			UserDataSyncService.SyncForLogic(DataLogicType.ARENA_SEASON);
		}
	}

	/// <summary>
	/// Gets the old rank.
	/// </summary>
	/// <returns>The old rank.</returns>
	public int GetOldRank()
	{
		int result = SF.Get<UserPreferenceService>().GetInt(GameDefine.PRE_RANKING, 0);//gia su lan dau play arena
		if (result == 0)
			return int.MaxValue;
		return result;
	}

	/// <summary>
	/// Sets the old rank.
	/// </summary>
	/// <param name="curRank">Cur rank.</param>
	public void SetOldRank(int curRank)
	{
		int oldRank = GetOldRank();
		if (oldRank != curRank)
			SF.Get<UserPreferenceService>().SetInt(GameDefine.PRE_RANKING, curRank);
	}

	/// <summary>
	/// Return season id if user start new season
	/// </summary>
	/// <returns></returns>
	public int IsShowStartAnim()
	{
		var oCurrentSeason = GetCurrentSeason();
		var showAlready = SF.Get<UserPreferenceService>().GetInt(GameDefine.SHOW_DIALOG_START_GACHI_ALREADY, 0);
		// The window ends TIME_DONT_SHOW_ANIM_START_SEASON minutes, that is 5 ×
		// MILISECOND_IN_MINUTE, before EndDate.
		if (oCurrentSeason != null && TimeHelper.InDate(oCurrentSeason.StartDate, oCurrentSeason.EndDate - TimeHelper.MILISECOND_IN_MINUTE * TIME_DONT_SHOW_ANIM_START_SEASON)
			&& (showAlready != int.Parse(oCurrentSeason.Id)))
		{
			return int.Parse(oCurrentSeason.Id);
		}

		return 0;
	}

	/// <summary>
	/// Return season id if user start new season
	/// </summary>
	/// <returns></returns>
	public int IsShowStartMainAnim()
	{
		var oCurrentSeason = GetCurrentSeason();
		var showAlready = SF.Get<UserPreferenceService>().GetInt(GameDefine.SHOW_DIALOG_FIRST_TIME_ENTER_ARENA_MAIN_SEASON, 0);
		if (oCurrentSeason != null && TimeHelper.InDate(oCurrentSeason.StartDate, oCurrentSeason.EndDate - TimeHelper.MILISECOND_IN_MINUTE * TIME_DONT_SHOW_ANIM_START_SEASON)
			&& (showAlready != int.Parse(oCurrentSeason.Id)))
		{
			return int.Parse(oCurrentSeason.Id);
		}

		return 0;
	}

	/// <summary>
	/// Return season id if user start new season
	/// </summary>
	/// <returns></returns>
	public int IsShowStartMasterAnim()
	{
		var oCurrentSeason = GetCurrentSeason();
		var showAlready = SF.Get<UserPreferenceService>().GetInt(GameDefine.SHOW_DIALOG_FIRST_TIME_ENTER_ARENA_MASTER_SEASON, 0);
		if (oCurrentSeason != null && TimeHelper.InDate(oCurrentSeason.StartDate, oCurrentSeason.EndDate - TimeHelper.MILISECOND_IN_MINUTE * TIME_DONT_SHOW_ANIM_START_SEASON)
			&& (showAlready != int.Parse(oCurrentSeason.Id)))
		{
			return int.Parse(oCurrentSeason.Id);
		}

		return 0;
	}

	/// <summary>
	/// return index. If true, index = 0. Else, index > 0. Next time, index = -1
	/// </summary>
	/// <returns></returns>
	public int CheckCurrentGachiTime(bool isOfflineAvalible = false)
	{
		var oCurrentSeason = GetCurrentSeason();
		if (oCurrentSeason != null && ArenaConfig != null)
		{
			// Sorted by the StartTime text, not by a parsed time as in CheckAlert; every index
			// returned refers to this ordering.
			var lstPvpTime = ArenaConfig.TimeList.OrderBy(o => o.StartTime).ToList();
			if (lstPvpTime.Count == 0)
			{
				return -1;
			}

			for (int i = 0; i < lstPvpTime.Count; i++)
			{
				if (TimeHelper.InTime(lstPvpTime[i].StartTime, lstPvpTime[i].EndTime))
				{
					return i;
				}
			}
		}
		if (isOfflineAvalible)
		{
			return arenaOfflineService.CheckCurrentGachiTime();
		}
		return -1;
	}

	/// <summary>
	/// True only for the final round, on the day whose day-of-month equals that of the season's
	/// EndDate; the month is not compared.
	/// </summary>
	public bool IsLastBattleRound(int indexRound, int totalRound)
	{
		if (indexRound == (totalRound - 1))
		{
			var oCurrentSeason = GetCurrentSeason();
			if (oCurrentSeason != null && ArenaConfig != null)
			{
				// Today's date comes from GetJPToday, and EndDate is converted with
				// ConvertTickToDayTime before the day numbers are compared.
				if (TimeHelper.GetJPToday().Day == TimeHelper.ConvertTickToDayTime(oCurrentSeason.EndDate).Day)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// return index. If true, index = 0 / Return -2 if do not have setting. Next time, index = -1
	/// </summary>
	/// <returns></returns>
	public int CheckNextGachiTime(bool isOfflineAvalible = false)
	{
		var oCurrentSeason = GetCurrentSeason();
		if (oCurrentSeason != null && ArenaConfig != null)
		{
			var lstPvpTime = ArenaConfig.TimeList.OrderBy(o => o.StartTime).ToList();
			if (lstPvpTime.Count == 0)
			{
				return -2;
			}

			for (int i = 0; i < lstPvpTime.Count; i++)
			{
				if (TimeHelper.NextTime(lstPvpTime[i].StartTime, lstPvpTime[i].EndTime))
				{
					return i;
				}
			}
		}
		if (isOfflineAvalible)
		{
			return arenaOfflineService.CheckNextGachiTime();
		}
		return -1;
	}

	/// <summary>
	///  Get string in bottom of Tournament button
	/// </summary>
	/// <returns></returns>
	public List<string> GetListGachiTime(bool isOfflineAvalible = false)
	{
		var result = new List<string>();

		var currentSeason = GetCurrentSeason();
		if (currentSeason != null && ArenaConfig != null)
		{
			var lstPvpTime = ArenaConfig.TimeList.OrderBy(o => o.StartTime).ToList();
			if (lstPvpTime.Count == 0)
			{
				result.Add(GameDefine.TIME_OUT_PVP);
				return result;
			}

			var index = -1;
			//Time
			for (int i = 0; i < lstPvpTime.Count; i++)
			{
				if (TimeHelper.InTime(lstPvpTime[i].StartTime, lstPvpTime[i].EndTime))
				{
					index = i;
					break;
				}
			}

			// No window is open now, so counting starts from the first upcoming one.
			if (index < 0)
			{
				for (int i = 0; i < lstPvpTime.Count; i++)
				{
					if (TimeHelper.NextTime(lstPvpTime[i].StartTime, lstPvpTime[i].EndTime))
					{
						index = i;
						break;
					}
				}
			}

			// With neither an open nor an upcoming window, counting starts at window 0 today.
			var count = index;
			if (count < 0)
			{
				count = 0;
				index = 0;
			}
			if (count < lstPvpTime.Count && count >= 0)
			{
				for (int i = 0; i < 5; i++)
				{
					//Date
					var dt = TimeHelper.GetJPTime();
					// Once the labels pass the end of today's windows, dayCount drops to 0 or
					// below, and (-dayCount) / N + 1 gives the number of days ahead. With N = 2:
					// dayCount 0 gives 1, -1 gives 1, -2 gives 2 and -3 gives 2.
					var dayCount = lstPvpTime.Count - index - i;
					var dayOffset = 0;
					if (dayCount <= 0)
					{
						dayOffset = dayCount * -1 / lstPvpTime.Count + 1;
					}
					dt = dt.AddDays(dayOffset);

					var lstTime = lstPvpTime[count].StartTime.Split(':');
					var hour = PrimitiveHelper.StringToInt(lstTime[0]);
					var minute = PrimitiveHelper.StringToInt(lstTime[1]);
					var time = new DateTime(dt.Year, dt.Month, dt.Day, hour, minute, 0);
					// Labels for windows that start at or after the season's EndDate, converted
					// from JP time, are dropped, which is why fewer than five may remain.
					if (TimeHelper.ConvertDateTimeToMiliseconds(time) < TimeHelper.ParseJpTimeToLocalTime(currentSeason.EndDate))
					{
						var lstTimeInday = string.Format(GameDefine.TIME_PVP_NOTIFY, string.Format("{0:00}", dt.Month), string.Format("{0:00}", dt.Day), lstPvpTime[count].StartTime, lstPvpTime[count].EndTime);
						result.Add(lstTimeInday);
					}

					count++;
					if (count >= lstPvpTime.Count)
					{
						count = 0;
					}
				}
				// A single label gets a blank second entry, so the result has two lines.
				if (result.Count == 1)
				{
					result.Add(" ");
				}
			}
			else
			{
				result.Add(GameDefine.TIME_OUT_PVP);
			}
		}
		else
		{
			if (isOfflineAvalible)
			{
				return arenaOfflineService.GetListGachiTime();
			}
			result.Add(GameDefine.TIME_OUT_PVP);
		}

		return result;
	}

	/// <summary>
	/// Concatenates the start and end of every configured window in StartTime text order, so the
	/// string changes whenever the schedule changes. It is empty without a season; with the flag
	/// set, an empty result is replaced by the offline string.
	/// </summary>
	public string GetGachiString(bool isOfflineAvalible = false)
	{
		var result = string.Empty;

		var currentSeason = GetCurrentSeason();
		if (currentSeason != null && ArenaConfig != null)
		{
			var lstPvpTime = ArenaConfig.TimeList.OrderBy(o => o.StartTime).ToList();
			if (lstPvpTime.Count > 0)
			{
				for (int i = 0; i < lstPvpTime.Count; i++)
				{
					result += lstPvpTime[i].StartTime + lstPvpTime[i].EndTime;
				}
			}
		}
		if (isOfflineAvalible && string.IsNullOrEmpty(result))
		{
			return arenaOfflineService.GetGachiString();
		}
		return result;
	}

	/// <summary>
	/// Gets the season whose reward has been received but not yet sent.
	/// </summary>
	/// <returns>The season reward.</returns>
	public UserArenaSeason GetSeasonReward()
	{
		UserArenaSeason oRet = crud.GetListAll().FirstOrDefault(s => s.StatusType == ArenaStatus.RECEIVED_REWARD);

		return oRet;
	}

	/// <summary>
	/// Change a season in the past to completed.
	/// </summary>
	/// <param name="seasonId">Season identifier.</param>
	public void UpdateSeasonReward(string seasonId)
	{
		// The transaction opens before the status check, so Commit and the sync run even when
		// nothing was done.
		StorageHelper.Begin();
		var userSeason = crud.FindById(seasonId);
		if (userSeason != null && userSeason.StatusType == ArenaStatus.RECEIVED_REWARD)
		{
			var giftBoxService = SF.Get<GiftboxService>();
			var listRewards = new List<UserGift>();
			var rankingReward = _rewardCrud.FindById(userSeason.RankingRewardId);
			if (rankingReward != null)
				listRewards.AddRange(giftBoxService.GameRewardToGift(rankingReward, SourceTypeEnum.ARENA_REWARD, string.Empty,
					GameDefine.GIFT_ARENA_RANKING));
			var mvpPlayReward = _rewardCrud.FindById(userSeason.MvpPlayRewardId);
			if (mvpPlayReward != null)
				listRewards.AddRange(giftBoxService.GameRewardToGift(mvpPlayReward, SourceTypeEnum.ARENA_MVP_BATTLE_TIMES, string.Empty,
					mvpPlayReward.Description));
			var mvpWinReward = _rewardCrud.FindById(userSeason.MvpWinRewardId);
			if (mvpWinReward != null)
				listRewards.AddRange(giftBoxService.GameRewardToGift(mvpWinReward, SourceTypeEnum.ARENA_MVP_WIN_TIMES, string.Empty,
					mvpWinReward.Description));
			var mvpDamageReward = _rewardCrud.FindById(userSeason.MvpDamageRewardId);
			if (mvpDamageReward != null)
				listRewards.AddRange(giftBoxService.GameRewardToGift(mvpDamageReward, SourceTypeEnum.ARENA_MVP_MAX_DAMAGE, string.Empty,
					mvpDamageReward.Description));
			foreach (var gift in listRewards)
			{
				giftBoxService.SendGift(gift);
			}
			userSeason.StatusType = ArenaStatus.DONE;
			crud.Update(userSeason);
		}
		StorageHelper.Commit();
		UserDataSyncService.SyncForLogic(DataLogicType.ARENA_SEASON);
	}

	/// <summary>
	/// Receives the reward.
	/// </summary>
	/// <param name="data">Response data.</param>
	public void ReceiveReward(Dictionary<string, object> data)
	{
		if (data != null)
		{
			StorageHelper.Begin();
			var currentSeasonId = data.GetString("season_id");
			var currentSeason = crud.FindById(currentSeasonId);
			if (currentSeason == null)
				currentSeason = new UserArenaSeason();
			// For the early exit, the transaction is committed without any changes.
			if (currentSeason.StatusType != ArenaStatus.PROGRESSING)
			{
				StorageHelper.Commit();
				return;
			}
			currentSeason.ParseObjectFromServer(data, true);
			currentSeason.StatusType = ArenaStatus.RECEIVED_REWARD;
			currentSeason.RankingRewardId = data.GetString("ranking_reward");
			currentSeason.MvpPlayRewardId = data.GetString("play_reward");
			currentSeason.MvpWinRewardId = data.GetString("win_reward");
			currentSeason.MvpDamageRewardId = data.GetString("damage_reward");
			crud.Update(currentSeason);
			var userInfo = _userInfoCrud.FindOne();
			// The season's class becomes the profile class. The icon is resolved through
			// GetIconClass, which caches it per season and class.
			userInfo.ArenaClass = currentSeason.ArenaClass;
			userInfo.SeasonId = currentSeasonId;
			userInfo.ClassIconId = GetIconClass(currentSeasonId, currentSeason.ArenaClass);
			_userInfoCrud.Update(userInfo);
			var userInfoCommon = userInfo.UserInfoCommon;
			if (userInfoCommon != null)
			{
				userInfoCommon.ArenaClass = currentSeason.ArenaClass;
				userInfoCommon.SeasonId = currentSeasonId;
				userInfoCommon.ClassIconId = userInfo.ClassIconId;
				//Update cache (common)
				_userInfoCommonCrud.Update(userInfoCommon);
			}
			//Update Achievement
			var oAchievement = SF.Get<AchievementService>().FindOne();
			if (oAchievement != null)
			{
				// The lower ArenaClassType value replaces the stored one, so lower values count as
				// the higher class here.
				if (oAchievement.ArenaHighestClass > currentSeason.ArenaClass)
				{
					oAchievement.ArenaHighestClass = currentSeason.ArenaClass;
					oAchievement.ArenaHighestClassSeasonId = currentSeasonId;
				}
				if (oAchievement.ArenaHighestDamage < currentSeason.HighestDamage)
				{
					oAchievement.ArenaHighestDamage = currentSeason.HighestDamage;
					oAchievement.ArenaHighestDamageSeasonId = currentSeasonId;
				}
				// A rank of 0 means none has been recorded yet; after that, only a smaller
				// (better) rank replaces it.
				if (oAchievement.ArenaHighestRanking == 0 || oAchievement.ArenaHighestRanking > currentSeason.ArenaRank)
				{
					oAchievement.ArenaHighestRanking = currentSeason.ArenaRank;
					oAchievement.ArenaHighestRankingSeasonId = currentSeasonId;
				}
			}

			// Cached rankings for this season are dropped so the next queries fetch final data.
			RemoveCacheRanking(currentSeasonId);
			StorageHelper.Commit();

			UserDataSyncService.SyncForLogic(DataLogicType.ARENA_SEASON);
		}
	}

	/// <summary>
	/// Hàm này chuyển dữ liệu từ model game, sang dữ liệu proto để gửi server
	/// </summary>
	/// <param name="model"></param>
	public static UpdateBattleResultGachiMsg GetBattleResultProto(Battle.Battle model)
	{
		var pbRequest = new UpdateBattleResultGachiMsg();
		var mine = model.Mine;
		pbRequest.SeasonId = model.SeasonId;
		var characters = model.characters.Where(s => s.OwnerId == mine.Id).ToList();
		var enemy = model.Players.FirstOrDefault(s => s.Id != mine.Id);
		var enemyCharacters = model.characters.Where(s => enemy != null && s.OwnerId == enemy.Id).ToList();
		// Assumes this side has at least one character; First throws on an empty team.
		var characterHighestDamage = characters.OrderByDescending(s => s.HighestDamage).First();
		var enemyCharacterHighestDamage = enemyCharacters.OrderByDescending(s => s.HighestDamage).FirstOrDefault();
		// 10 is the default turn count; the real count is used only when the battle result exists
		// and loading has finished.
		pbRequest.TotalTurn = 10;
		if (model != null && model.BattleResult != null && model.isLoadingDone)
		{
			pbRequest.TotalTurn = model.BattleResult.TotalTurn;
		}
		pbRequest.SeasonId = model.SeasonId;
		pbRequest.WinType = model.ArenaResultType.ToString();
		pbRequest.IsOverTime = model.IsArenaTimeOver;
		pbRequest.Result = new List<GachiResultData>();
		// Without an opponent, only the local player's entry is added and IsBotBattle is not set.
		if (enemy != null)
		{
			var diedCharacterEnemy = enemyCharacters.Where(s => s.hp <= 0).ToList();
			var enemyResult = new GachiResultData()
			{
				BoostItem = enemy.BoostItem,
				MemId = enemy.Id,
				MaxDamage = enemyCharacterHighestDamage.HighestDamage,
				MaxDamageMonster = enemyCharacterHighestDamage.userMonster.Id,
				IsMaster = enemy.Id == model.HostPlayer.Id,
				Team = (int)enemy.team,
				TotalDamage = enemyCharacters.Sum(s => s.TotalDamage),
				DiedMonsterIds = diedCharacterEnemy.Select(s => s.userMonster.MonsterId).ToList(),
				DiedUserMonsterIds = diedCharacterEnemy.Select(s => s.userMonster.Id).ToList()
			};

			if (model.ArenaResultType == ArenaResultType.DRAW)
				enemyResult.Win = 0;
			else
				enemyResult.Win = model.BattleResult.TeamWin == enemy.team ? 1 : 2;

			pbRequest.Result.Add(enemyResult);

			pbRequest.IsBotBattle = enemy.isBot;
		}

		var deadMonsters = characters.Where(s => s.hp <= 0).ToList();
		var mineResult = new GachiResultData()
		{
			BoostItem = mine.BoostItem,
			MemId = mine.Id,
			MaxDamage = characterHighestDamage.HighestDamage,
			MaxDamageMonster = characterHighestDamage.userMonster.Id,
			IsMaster = mine.Id == model.HostPlayer.Id,
			Team = (int)mine.team,
			TotalDamage = characters.Sum(s => s.TotalDamage),
			DiedMonsterIds = deadMonsters.Select(s => s.userMonster.MonsterId).ToList(),
			DiedUserMonsterIds = deadMonsters.Select(s => s.userMonster.Id).ToList()
		};
		if (model.ArenaResultType == ArenaResultType.DRAW)
			mineResult.Win = 0;
		else
			mineResult.Win = model.BattleResult.TeamWin == mine.team ? 1 : 2;

		pbRequest.Result.Add(mineResult);

		return pbRequest;
	}

	/// <summary>
	/// To get the result of a PVP fight.
	/// </summary>
	/// <param name="roomId">room_id.</param>
	/// <param name="model">game model</param>
	/// <param name="callBack">Call back.</param>
	/// <param name="onError">Error callback (server error or network error).</param>
	public void GetBattleResult(string roomId, Battle.Battle model, Action<ArenaResult> callBack, Action<APIBase<Dictionary<string, object>>> onError = null)
	{
		var request = new APIArenaEndBattle()
		{
			OnComplete = body =>
			{
				OnCompleteGetBattleResult(body, callBack, model);
			},
			OnErrorGUI = (apiRef, reason) =>
			{
				if (onError != null)
				{
					onError(apiRef);
				}
			}
		};

		var totalTurn = 10;
		if (model != null && model.BattleResult != null && model.isLoadingDone)
		{
			totalTurn = model.BattleResult.TotalTurn;
		}

		var mine = model.Mine;
		var characters = model.characters.Where(s => s.OwnerId == mine.Id).ToList();
		// First requires an opponent player, and each side needs at least one character for the
		// First calls below; they throw otherwise.
		var enemy = model.Players.First(s => s.Id != mine.Id);
		var enemyCharacters = model.characters.Where(s => s.OwnerId == enemy.Id).ToList();

		var characterHighestDamage = characters.OrderByDescending(s => s.HighestDamage).First();
		var enemyCharacterHighestDamage = enemyCharacters.OrderByDescending(s => s.HighestDamage).First();

		// The winner's id is the owner of any character on the winning team, or an empty string
		// when none is found.
		var winCharacter = model.characters.FirstOrDefault(s => s.team == model.BattleResult.TeamWin);

		var body = new Dictionary<string, object>
		{
			{"room_id", roomId},
			{"season_id", model.SeasonId},
			{"win_type", model.ArenaResultType},
			{"winner", winCharacter == null ? string.Empty : winCharacter.OwnerId},

			{"user_id_1", mine.Id},
			{"nick_name_1", mine.Name},
			{"boost_item_1", mine.BoostItem},
			{"deck_1", characters.Select(s => s.userMonster).ToList().ConvertAll(s => s.ToDict())},
			{"died_user_monsters_1", characters.Where(s => s.hp <= 0).Select(s => s.userMonster.Id).ToList()},
			{"total_damage_1", characters.Sum(s => s.TotalDamage)},
			{"max_damage_1", characterHighestDamage.HighestDamage},
			{"max_damage_monster_1", characterHighestDamage.userMonster.Id},

			{"user_id_2", enemy.Id},
			{"nick_name_2", enemy.Name},
			{"boost_item_2", enemy.BoostItem},
			{"deck_2", enemyCharacters.Select(s => s.userMonster).ToList().ConvertAll(s => s.ToDict())},
			{"died_user_monsters_2", enemyCharacters.Where(s => s.hp <= 0).Select(s => s.userMonster.Id).ToList()},
			{"total_damage_2", enemyCharacters.Sum(s => s.TotalDamage)},
			{"max_damage_2", enemyCharacterHighestDamage.HighestDamage},
			{"max_damage_monster_2", enemyCharacterHighestDamage.userMonster.Id},
			{"over_time", model.IsArenaTimeOver},
			{"is_bot_battle",enemy.isBot },
			{"total_turn",totalTurn },
		};

		request.Body = body;

		request.Request();
	}


	/// <summary>
	/// To get the Get user achievement.
	/// </summary>
	/// <param name="userId">user_id.</param>
	/// <param name="seasonList">season list.</param>
	/// <param name="callBack">Call back.</param>
	/// <param name="onError">Error callback (server error or network error).</param>
	public void GetUserAchievement(string userId, List<string> seasonList, Action<List<ArenaRanking>> callBack = null, Action<APIBase<Dictionary<string, object>>> onError = null)
	{
		if (_userAchievementCache.ContainsKey(userId))
		{
			var cache = _userAchievementCache[userId];
			var currentTime = TimeHelper.CurrentTimeStamp();
			// The age is measured from the time stored in the entry's Key when the response was
			// cached.
			if (currentTime - cache.Key > ArenaConfig.RefreshCacheInterval)
			{
				_userAchievementCache.Remove(userId);
			}
			else
			{
				//kiem tra cache co du 3 season khong?
				foreach (var season in seasonList)
				{
					// A single missing season invalidates the whole entry, so the request below
					// asks for every season in seasonList.
					if (cache.Value.All(s => s.Id != season))
					{
						_userAchievementCache.Remove(userId);
						break;
					}
				}
			}
		}

		// A valid entry answers synchronously, before this method returns.
		if (_userAchievementCache.ContainsKey(userId))
		{
			if (callBack != null)
				callBack.Invoke(_userAchievementCache[userId].Value);
		}
		else
		{
			var request = new APIArenaGetUser()
			{
				OnComplete = body =>
				{
					OnCompleteGetAchievement(userId, seasonList, body, callBack);
				},
				OnErrorGUI = (apiRef, reason) =>
				{
					// When a request fails, onError takes priority over the callback; with neither
					// set, the failure goes unreported.
					if (onError != null)
					{
						onError(apiRef);
					}
					else if (callBack != null)
					{
						callBack.Invoke(new List<ArenaRanking>());
					}
				}
			};

			var body = new Dictionary<string, object>
			{
				{"user_id", userId},
				{"season_list", seasonList.ConvertAll(PrimitiveHelper.StringToInt)},
			};

			request.Body = body;

			request.Request();
		}
	}

	/// <summary>
	/// Request the arena battle totals from server
	/// </summary>
	public void GetArenaAchievement()
	{
		var request = new APIArenaAchievement()
		{
			OnComplete = body =>
			{
				var achievementService = SF.Get<AchievementService>();
				var userAchievement = achievementService.FindOne();
				userAchievement.ArenaTotalDraw = body.GetInt("total_draw");
				userAchievement.ArenaTotalGiveUp = body.GetInt("total_give_up");
				userAchievement.ArenaTotalDisconnect = body.GetInt("total_disconnect");
				userAchievement.ArenaTotalWin = body.GetInt("total_win");
				userAchievement.ArenaTotalLose = body.GetInt("total_lose");
			}
		};

		request.Request();
	}

	/// <summary>
	/// Reads only the cache, so it returns null until GetUserAchievement has received a response
	/// for this user.
	/// </summary>
	public UserArenaSeason GetBestAchievement(string userId)
	{
		if (_bestAchievementCache.ContainsKey(userId))
		{
			return _bestAchievementCache[userId];
		}
		return null;
	}

	/// <summary>
	/// Gets the member ranking of a specified season.
	/// </summary>
	/// <returns>The ranking.</returns>
	/// <param name="seasonId">Season identifier.</param>
	public ArenaRanking GetMyRank(string seasonId)
	{
		if (_myRankingCache.ContainsKey(seasonId))
		{
			return _myRankingCache[seasonId];
		}
		return null;
	}

	/// <summary>
	/// Gets the ranking of all season, cached when call api success, clear cache when user update userArena success
	/// </summary>
	/// <param name="callBack"></param>
	/// <param name="onError"></param>
	public void GetTopAllSeason(Action<List<ArenaRanking>> callBack, Action<APIBase<Dictionary<string, object>>> onError = null)
	{
		if (_topAllSeason != null)
		{
			callBack.Invoke(_topAllSeason);
			return;
		}
		var request = new APIArenaTop1All()
		{
			OnComplete = body =>
			{
				OnCompleteGetTopAllSeason(body, callBack);
			},
			OnErrorGUI = (apiRef, reason) =>
			{
				if (onError != null)
				{
					onError(apiRef);
				}
				else
					callBack.Invoke(new List<ArenaRanking>());
			}
		};
		request.Request();
	}

	/// <summary>
	/// Gets the list mvp.
	/// </summary>
	/// <param name="seasonId">Season identifier.</param>
	/// <param name="callBack">Call back.</param>
	/// <param name="onError">On error.</param>
	public void GetListMvp(string seasonId, Action<List<ArenaRanking>> callBack, Action<APIBase<Dictionary<string, object>>> onError = null)
	{
		lock (string.Format(LockMvpCache, seasonId))
		{
			var currentTime = TimeHelper.CurrentTimeStamp();
			// Reaching NextTimeRanking removes the MVP, ranking and own-rank caches for this
			// season together.
			if (currentTime >= NextTimeRanking)
			{
				RemoveCacheRanking(seasonId);
			}
			if (_mvpSeasonCache.ContainsKey(seasonId))
			{
				callBack.Invoke(_mvpSeasonCache[seasonId]);
			}
			else
			{
				var request = new APIArenaMvp()
				{
					OnComplete = body =>
					{
						OnCompleteGetMvp(body, callBack, seasonId);
					},
					OnErrorGUI = (apiRef, reason) =>
					{
						if (onError != null)
						{
							onError(apiRef);
						}
						else
							callBack.Invoke(new List<ArenaRanking>());
					}
				};

				var body = new Dictionary<string, object>
						{
							{"season_id", PrimitiveHelper.StringToInt(seasonId)},
						};

				request.Body = body;

				request.Request();
			}
		}
	}

	/// <summary>
	/// Gets the list ranking.
	/// </summary>
	/// <param name="seasonId">Season identifier.</param>
	/// <param name="fromRank">From rank.</param>
	/// <param name="toRank">To rank.</param>
	/// <param name="callBack">Call back.</param>
	/// <param name="onError">On error.</param>
	public void GetListRanking(string seasonId, int fromRank, int toRank, Action<List<ArenaRanking>> callBack, Action<APIBase<Dictionary<string, object>>> onError = null)
	{
		var currentTime = TimeHelper.CurrentTimeStamp();
		if (currentTime >= NextTimeRanking)
		{
			RemoveCacheRanking(seasonId);
		}
		var start = fromRank;
		var allCached = false;
		// The scan stops at the first rank missing from the cache; the request then covers that
		// rank through toRank.
		if (_rankingSeasonCache.ContainsKey(seasonId))
		{
			start = toRank;
			allCached = true;
			for (var i = fromRank; i <= toRank; i++)
			{
				if (!_rankingSeasonCache[seasonId].ContainsKey(i))
				{
					start = i;
					allCached = false;
					break;
				}
			}
		}
		// The response handler filters the merged cache by the original fromRank and toRank, so
		// the callback still gets the full range.
		if (start == fromRank || !allCached)
		{
			var request = new APIArenaRanking()
			{
				OnComplete = body =>
				{
					OnCompleteGetRanking(body, callBack, seasonId, fromRank, toRank);
				},
				OnErrorGUI = (apiRef, reason) =>
				{
					if (onError != null)
					{
						onError(apiRef);
					}
					else
						callBack.Invoke(new List<ArenaRanking>());
				}
			};

			var body = new Dictionary<string, object>
			{
				{"season_id", PrimitiveHelper.StringToInt(seasonId)},
				{"from_rank", start},
				{"to_rank", toRank},
			};

			request.Body = body;

			request.Request();
		}
		else if (_rankingSeasonCache.ContainsKey(seasonId))
		{
			// Every rank in the range is cached, so the rows are returned in rank order without a
			// request.
			var result = _rankingSeasonCache[seasonId].Where(s => s.Key >= fromRank && s.Key <= toRank).Select(s => s.Value).ToList();
			callBack.Invoke(result);
		}
	}

	/// <summary>
	/// Returns the rows around the player's own rank. When the ranking is still fresh and the own
	/// rank is known, it reuses GetListRanking for [rank − range, rank + range], clamped at 0; for
	/// example, rank 3 with range 5 gives 0–8. Otherwise the server is asked with the distance, and
	/// the callback gets every cached row for the season.
	/// </summary>
	public void GetNearRanking(string seasonId, int range, Action<List<ArenaRanking>> callBack, Action<APIBase<Dictionary<string, object>>> onError = null)
	{
		var currentTime = TimeHelper.CurrentTimeStamp();
		// The cache is used up to and including NextTimeRanking, while the other getters treat
		// that same moment as expired.
		if (currentTime <= NextTimeRanking && _myRankingCache.ContainsKey(seasonId))
		{
			//1. Search in cached ranking
			var from = Math.Max(_myRankingCache[seasonId].ArenaRank - range, 0);
			var to = Math.Max(_myRankingCache[seasonId].ArenaRank + range, 0);
			GetListRanking(seasonId, from, to, callBack, onError);
		}
		else
		{
			//2. call api
			var request = new APIArenaNearRanking()
			{
				OnComplete = body =>
				{
					OnCompleteGetRanking(body, callBack, seasonId);
				},
				OnErrorGUI = (apiRef, reason) =>
				{
					if (onError != null)
					{
						onError(apiRef);
					}
					else
						callBack.Invoke(new List<ArenaRanking>());
				}
			};

			var body = new Dictionary<string, object>
			{
				{"season_id", PrimitiveHelper.StringToInt(seasonId)},
				{"distance", range},
			};

			request.Body = body;

			request.Request();
		}
	}

	/// <summary>
	/// Without isInsertCache, a cached history answers directly. With isInsertCache, a request is
	/// always made and new rows are merged into the existing entry. If no entry exists yet, the
	/// response is not stored and the callback receives null.
	/// </summary>
	public void GetPointHistory(string seasonId, int distance, bool isInsertCache, Action<ArenaPointHistory> callBack, Action<APIBase<Dictionary<string, object>>> onError = null)
	{
		// isInsertCache bypasses the cache even when an entry exists.
		if (_arenaPointHistoryCache.ContainsKey(seasonId) && !isInsertCache)
		{
			var result = _arenaPointHistoryCache[seasonId];
			if (callBack != null)
			{
				callBack(result);
			}
		}
		else
		{
			var request = new APIGetArenaPointHistory()
			{
				OnComplete = body =>
				{
					OnCompleteGetPointHistory(body, callBack, seasonId, isInsertCache);
				},
				OnErrorGUI = (apiRef, reason) =>
				{
					if (onError != null)
					{
						onError(apiRef);
					}
					else if (callBack != null)
					{
						callBack.Invoke(new ArenaPointHistory());
					}
				}
			};

			var body = new Dictionary<string, object>
			{
				{"season_id", PrimitiveHelper.StringToInt(seasonId)},
				{"distance", distance},
			};

			request.Body = body;

			request.Request();
		}
	}

	/// <summary>
	/// Always requests; the result is passed to the callback and not cached.
	/// </summary>
	public void GetListPlayOffBattle(string seasonId, Action<ArenaPointHistory> callBack, Action<APIBase<Dictionary<string, object>>> onError = null)
	{
		var request = new APIArenaGetPlayOffBattle()
		{
			OnComplete = body =>
			{
				OnCompleteGetListPlayOffBattle(body, callBack, seasonId);
			},
			OnErrorGUI = (apiRef, reason) =>
			{
				if (onError != null)
				{
					onError(apiRef);
				}
				else if (callBack != null)
				{
					callBack.Invoke(new ArenaPointHistory());
				}
			}
		};


		var body = new Dictionary<string, object>
		{
			{"season_id", PrimitiveHelper.StringToInt(seasonId)},
		};

		request.Body = body;

		request.Request();
	}

	/// <summary>
	/// call server get Ranking of All Season
	/// </summary>
	/// <param name="data"></param>
	/// <param name="callBack"></param>
	private void OnCompleteGetTopAllSeason(Dictionary<string, object> data, Action<List<ArenaRanking>> callBack)
	{
		var rankings = ArenaRanking.ParseList(data.GetListDict("data"));
		_topAllSeason = rankings;
		callBack.Invoke(rankings);
	}

	/// <summary>
	/// Stores ranking_time, which the ranking caches share, so an MVP response also moves
	/// NextTimeRanking for the ranking getters.
	/// </summary>
	private void OnCompleteGetMvp(Dictionary<string, object> data, Action<List<ArenaRanking>> callBack, string seasonId)
	{
		var rankings = ArenaRanking.ParseList(data.GetListDict("data"));
		lock (string.Format(LockMvpCache, seasonId))
		{
			PreviousTimeCacheRanking = data.GetLong("ranking_time");
			_mvpSeasonCache[seasonId] = rankings;
		}
		callBack.Invoke(rankings);
	}

	/// <summary>
	/// Merges the response into the season's rank cache, records the player's own ranking from
	/// "my_ranking" and persists it through UpdateMyRanking. With both fromRank and toRank nonzero,
	/// the callback receives just that range; otherwise it receives every cached row for the
	/// season.
	/// </summary>
	private void OnCompleteGetRanking(Dictionary<string, object> data, Action<List<ArenaRanking>> callBack, string seasonId, int fromRank = 0, int toRank = 0)
	{
		var rankings = ArenaRanking.ParseList(data.GetListDict("data"));
		lock (string.Format(LockRankingCache, seasonId))
		{
			PreviousTimeCacheRanking = data.GetLong("ranking_time");
			// For a season already cached, incoming rows replace any row with the same rank.
			if (_rankingSeasonCache.ContainsKey(seasonId))
			{
				foreach (var arenaRanking in rankings)
				{
					if (_rankingSeasonCache[seasonId].ContainsKey(arenaRanking.ArenaRank))
						_rankingSeasonCache[seasonId].Remove(arenaRanking.ArenaRank);
					_rankingSeasonCache[seasonId].Add(arenaRanking.ArenaRank, arenaRanking);
				}
			}
			else
			{
				// For a new season, only the first row for each rank is kept if the response
				// repeats one.
				var rankingDict = new SortedDictionary<int, ArenaRanking>();
				foreach (var arenaRanking in rankings)
				{
					if (!rankingDict.ContainsKey(arenaRanking.ArenaRank))
						rankingDict.Add(arenaRanking.ArenaRank, arenaRanking);
				}
				_rankingSeasonCache.Add(seasonId, rankingDict);
			}

			// The own ranking is rebuilt from the response each time and given the current user's
			// common info, class icon and class.
			var myRanking = data.GetDict("my_ranking");
			var newArenaRanking = new ArenaRanking();
			newArenaRanking.ParseObjectRanking(myRanking);
			var userInfo = SF.Get<UserInfoService>().FindOne();
			newArenaRanking.UserInfo = userInfo.UserInfoCommon;
			newArenaRanking.UserInfo.ClassIconId = userInfo.ClassIconId;
			newArenaRanking.UserInfo.ArenaClass = userInfo.ArenaClass;
			if (_myRankingCache.ContainsKey(seasonId))
			{
				_myRankingCache.Remove(seasonId);
			}
			_myRankingCache.Add(seasonId, newArenaRanking);
			UpdateMyRanking(seasonId, myRanking);

			List<ArenaRanking> result;
			// GetNearRanking passes no range, so it receives every cached row for the season.
			if (fromRank != 0 && toRank != 0)
			{
				result = _rankingSeasonCache[seasonId].Where(s => s.Key >= fromRank && s.Key <= toRank).Select(s => s.Value).ToList();
			}
			else
			{
				result = _rankingSeasonCache[seasonId].Select(s => s.Value).ToList();
			}
			callBack.Invoke(result);
		}
	}

	/// <summary>
	/// With no season id, the current season's id is used, or "0" when none is running. All three
	/// ranking caches for that id are removed.
	/// </summary>
	private void RemoveCacheRanking(string seasonId = "")
	{
		if (string.IsNullOrEmpty(seasonId))
		{
			seasonId = "0";
			var currentSeason = GetCurrentSeason();
			if (currentSeason != null)
				seasonId = currentSeason.Id;
		}

		if (_mvpSeasonCache.ContainsKey(seasonId))
		{
			_mvpSeasonCache.Remove(seasonId);
		}
		if (_rankingSeasonCache.ContainsKey(seasonId))
		{
			_rankingSeasonCache.Remove(seasonId);
		}
		if (_myRankingCache.ContainsKey(seasonId))
			_myRankingCache.Remove(seasonId);
	}

	/// <summary>
	/// Caches the achievement list for the user, together with a timestamp. If the response has
	/// fewer rows than requested, an ArenaClassType.NONE entry is added for each missing season, so
	/// every requested season appears. It also caches best_achievement, updates the local season
	/// record for the logged-in user and calls back.
	/// </summary>
	private void OnCompleteGetAchievement(string userId, List<string> seasonList, Dictionary<string, object> data, Action<List<ArenaRanking>> callBack = null)
	{
		var achevementList = ArenaRanking.ParseList(data.GetListDict("data"));
		lock (string.Format(LockUserAchivement, userId))
		{
			if (_userAchievementCache.ContainsKey(userId))
				_userAchievementCache.Remove(userId);
			// Placeholders have Id and SeasonId equal to the season id, so the Id check in
			// GetUserAchievement finds them later.
			if (achevementList.Count < seasonList.Count)
			{
				foreach (var seasonId in seasonList)
				{
					if (achevementList.All(s => s.SeasonId != seasonId))
					{
						achevementList.Add(new ArenaRanking()
						{
							Id = seasonId,
							ArenaClass = ArenaClassType.NONE,
							SeasonId = seasonId,
						});
					}
				}
			}

			_userAchievementCache.Add(userId, new KeyValuePair<long, List<ArenaRanking>>(TimeHelper.CurrentTimeStamp(), achevementList));

			var userArenaSeason = new UserArenaSeason();
			var bestAchievement = data.GetDict("best_achievement");
			userArenaSeason.ParseObjectFromServer(bestAchievement, true);

			if (_bestAchievementCache.ContainsKey(userId))
				_bestAchievementCache.Remove(userId);
			_bestAchievementCache.Add(userId, userArenaSeason);


			// Only applies when userId is the logged-in user; for other users this only fills the
			// caches.
			UpdateMyRanking(userId, achevementList, userArenaSeason);
			if (callBack != null)
			{
				callBack.Invoke(achevementList);
			}
		}
	}

	/// <summary>
	/// Update user info
	/// </summary>
	/// <param name="userId"></param>
	/// <param name="userArenaSeasonList">User rank info</param>
	/// <param name="bestAchievement">User best achievement</param>
	private void UpdateMyRanking(string userId, List<ArenaRanking> userArenaSeasonList, UserArenaSeason bestAchievement = null)
	{
		var userInfo = _userInfoCrud.FindOne();

		if (userInfo == null || userId != userInfo.Id)
			return;
		var currentSeason = GetCurrentUserSeason();
		if (currentSeason == null) return;
		var ranking = userArenaSeasonList.FirstOrDefault(s => s.SeasonId == currentSeason.Id);
		if (ranking == null) return;
		if (currentSeason.StatusType == ArenaStatus.PROGRESSING)
		{
			currentSeason.UpdateData(ranking);
			crud.Update(currentSeason);
		}
	}

	/// <summary>
	/// Update user info
	/// </summary>
	public void UpdateMyRanking(string seasonId, Dictionary<string, object> serverData)
	{
		ThreadUtil.Run(() =>
		{
			var userSeason = crud.FindById(seasonId);
			if (userSeason == null)
			{
				userSeason = new UserArenaSeason();
				userSeason.Id = seasonId;
				userSeason.SeasonId = seasonId;
			}
			if (userSeason.StatusType == ArenaStatus.PROGRESSING)
			{
				userSeason.ParseObjectFromServer(serverData, true);
				crud.Update(userSeason);
			}
		});
	}

	/// <summary>
	/// Steps for a battle result, in order: parse it and store it on the model, clear point history
	/// when the player moves from play-off to main, save the league-change status for
	/// GetUpLeagueStatus, update the season record, then overwrite the model's outcome and call
	/// back.
	/// </summary>
	public void OnCompleteGetBattleResult(Dictionary<string, object> data, Action<ArenaResult> callBack, Battle.Battle model)
	{
		var battleResult = new ArenaResult(data);
		model.ArenaResult = battleResult;
		//Clear cache point history only for case current time is other season
		if (battleResult.JustUpStatus == ArenaJustUpEnum.PLAYOFF_TO_MAIN)
		{
			ClearCachePointHistory();
		}
		SF.Get<UserPreferenceService>().SetString(GameDefine.ARENA_UP_LEAGUE_STATUS_INFO, battleResult.JustUpStatus.ToString());
		UpdateCurrentSeason(battleResult, model);
		OverwriteResult(model, battleResult);
		callBack.Invoke(battleResult);
	}

	/// <summary>
	/// Same sequence as the dictionary overload, for a result already parsed.
	/// </summary>
	public void OnCompleteGetBattleResult(ArenaResult data, Action<ArenaResult> callBack, Battle.Battle model)
	{
		model.ArenaResult = data;
		//Clear cache point history only for case current time is other season
		if (data.JustUpStatus == ArenaJustUpEnum.PLAYOFF_TO_MAIN)
		{
			ClearCachePointHistory();
		}
		SF.Get<UserPreferenceService>().SetString(GameDefine.ARENA_UP_LEAGUE_STATUS_INFO, data.JustUpStatus.ToString());
		UpdateCurrentSeason(data, model);
		OverwriteResult(model, data);
		callBack.Invoke(data);
	}

	public void resetPenalTy()
	{

	}
	/// <summary>
	/// Overwrites the model result with battle result data
	/// </summary>
	/// <param name="model">Model.</param>
	/// <param name="result">Result.</param>
	public void OverwriteResult(Battle.Battle model, ArenaResult result)
	{
		// The server's win type replaces the model's unless it is NA.
		if (result.WinType != Gameprotobuf.ArenaResultType.NA)
		{
			model.ArenaResultType = result.WinType;
		}

		// The winner's team is written into the current turn info; when the winner id matches no
		// player, the turn info is left as it is.
		var playWin = model.Players.FirstOrDefault(p => p.Id == result.Winner);
		if (playWin != null)
		{
			model.curTurn.info.team = playWin.team;
		}
		model.IsArenaTimeOver = result.IsOverTime;
		IsDisconnectArena = false;

		var userSeason = GetCurrentUserSeason();
		if (userSeason != null)
		{
			var achievementService = SF.Get<AchievementService>();
			var userAchievement = achievementService.FindOne();
			// Balances the increment made in PlayArena, since this battle did report a result.
			userAchievement.ArenaTotalDisconnect--;
			if (userSeason.BattleResultList.Count > 0 && model.isShowStartbattle)
			{
				// Remove the provisional result added when the battle started
				userSeason.BattleResultList.RemoveAt(userSeason.BattleResultList.Count - 1);
			}
			// Trims to LimitBattleNum − 1 entries before the append below. Example: with a limit
			// of 10 and 10 entries, one is removed, and after the append there are 10 again.
			while (userSeason.BattleResultList.Count >= ArenaConfig.LimitBattleNum)
			{
				userSeason.BattleResultList.RemoveAt(0);
			}

			crud.Update(userSeason);
			switch (model.ArenaResultType)
			{
				case ArenaResultType.DRAW:
					userAchievement.ArenaTotalDraw++;
					userSeason.BattleResultList.Add(ArenaResultType.DRAW);
					break;
				// A give-up won by the local team is stored as NORMAL and counted as a win; only
				// the local side's own give-up is stored as GIVE_UP and feeds CheckAlert.
				case ArenaResultType.GIVE_UP:
					if (model.Mine.team == model.BattleResult.TeamWin)
					{
						// Increase natural win
						userAchievement.ArenaTotalWin++;
						userSeason.BattleResultList.Add(ArenaResultType.NORMAL);
					}
					else
					{
						userAchievement.ArenaTotalGiveUp++;
						CommonLogicManager.Instance.IsShowWarningPenlty = false;
						userSeason.BattleResultList.Add(ArenaResultType.GIVE_UP);
					}
					break;
				// An opponent's disconnect counts as a normal win for the local player.
				case ArenaResultType.DISCONNECT:
					if (model.Mine.team == model.BattleResult.TeamWin)
					{
						// Counter has disconnect so increase natural win
						userAchievement.ArenaTotalWin++;
						userSeason.BattleResultList.Add(ArenaResultType.NORMAL);
					}
					else
					{
						CommonLogicManager.Instance.IsShowWarningPenlty = false;
						// A disconnect during the first wave is left out of the history and the
						// totals, so it does not count toward CheckAlert's limit.
						if (!model.IsFirstWave)
						{
							userAchievement.ArenaTotalDisconnect++;
							userSeason.BattleResultList.Add(ArenaResultType.DISCONNECT);
						}
					}
					break;
				case ArenaResultType.NORMAL:
					userSeason.BattleResultList.Add(ArenaResultType.NORMAL);
					if (model.Mine.team == model.BattleResult.TeamWin)
					{
						// Increase natural win
						userAchievement.ArenaTotalWin++;
					}
					else
					{
						// Increase natural lose
						userAchievement.ArenaTotalLose++;
					}
					break;
			}

			crud.Update(userSeason);

			// update point history
			this.GetPointHistory(userSeason.Id, 1, true, null);

			// The log is written only while Ref.Battle() returns a battle, and the write is forced
			// onto the main thread.
			ThreadUtil.ForceRunMainThread(() =>
			{
				if (Ref.Battle() != null)
				{

					SF.Get<StageService>().WriteLogPvP(model, Ref.Battle().multi.roomDto, true);
				}
			});

			UserDataSyncService.SyncForLogic(DataLogicType.ARENA_SEASON);
		}
	}


	/// <summary>
	/// Without isInsertCache, the response replaces the season's entry. With isInsertCache, rows
	/// whose RoomId is not cached yet are put at the front. The response is walked from the last
	/// row to the first, so its order is kept at the top. Example: cache [C,B,A] and response [E,D]
	/// give [E,D,C,B,A].
	/// </summary>
	private void OnCompleteGetPointHistory(Dictionary<string, object> data, Action<ArenaPointHistory> callBack, string seasonId, bool isInsertCache)
	{
		lock (string.Format(LockPointHistoryCache, seasonId))
		{
			var result = new ArenaPointHistory(data);
			if (_arenaPointHistoryCache.ContainsKey(seasonId))
			{
				// The cap is NumberGetPointHistory when it is positive, and 100 otherwise.
				if (isInsertCache)
				{
					var maxItem = 100;
					if (ArenaConfig != null && ArenaConfig.NumberGetPointHistory > 0)
					{
						maxItem = ArenaConfig.NumberGetPointHistory;
					}

					_arenaPointHistoryCache[seasonId].BestPoint = result.BestPoint;
					// Going backwards means the response's first row is inserted last and ends up
					// at index 0.
					for (int i = result.ListPointHistory.Count - 1; i >= 0; i--)
					{
						var listCache = _arenaPointHistoryCache[seasonId].ListPointHistory;
						var cacheCount = listCache.Count;
						if (!listCache.Any(s => result.ListPointHistory[i].RoomId == s.RoomId))
						{
							if (cacheCount < maxItem)
							{
								_arenaPointHistoryCache[seasonId].ListPointHistory.Insert(0, result.ListPointHistory[i]);
							}
							else
							{
								// At the cap, the oldest, last row is removed before each new row
								// is added, so the size stays at maxItem.
								_arenaPointHistoryCache[seasonId].ListPointHistory.Remove(_arenaPointHistoryCache[seasonId].ListPointHistory[cacheCount - 1]);

								_arenaPointHistoryCache[seasonId].ListPointHistory.Insert(0, result.ListPointHistory[i]);
							}
						}
					}
				}
				else
				{
					// A plain fetch replaces the whole entry with the response.
					_arenaPointHistoryCache.Remove(seasonId);
					_arenaPointHistoryCache.Add(seasonId, result);
				}
			}
			else if (!isInsertCache)
			{
				// With isInsertCache and no existing entry, nothing is stored, so the callback
				// below receives null.
				_arenaPointHistoryCache.Add(seasonId, result);

			}

			if (callBack != null)
			{
				if (_arenaPointHistoryCache.ContainsKey(seasonId))
				{
					callBack.Invoke(_arenaPointHistoryCache[seasonId]);
				}
				else
				{
					callBack.Invoke(null);
				}
			}
		}
	}

	/// <summary>
	/// Parses the play-off battles into an ArenaPointHistory; no cache is involved.
	/// </summary>
	private void OnCompleteGetListPlayOffBattle(Dictionary<string, object> data, Action<ArenaPointHistory> callBack, string seasonId)
	{
		var result = new ArenaPointHistory(data);
		if (callBack != null)
		{
			callBack.Invoke(result);
		}
	}

	/// <summary>
	/// clear cache point history
	/// </summary>
	public void ClearCachePointHistory()
	{
		_arenaPointHistoryCache.Clear();
	}

	/// <summary>
	/// Return the status of the user's move up to a superior league
	/// </summary>
	/// <returns></returns>
	public ArenaJustUpEnum GetUpLeagueStatus()
	{
		var result = this.UserPreferenceService.GetString(GameDefine.ARENA_UP_LEAGUE_STATUS_INFO);
		return JsonParser.ParseEnumDefault<ArenaJustUpEnum>(result);
	}

	/// <summary>
	/// Stores NONE, so GetUpLeagueStatus reports no pending change.
	/// </summary>
	public void RemoveUpLeagueStatus()
	{
		this.UserPreferenceService.SetString(GameDefine.ARENA_UP_LEAGUE_STATUS_INFO, ArenaJustUpEnum.NONE.ToString());
	}

	/// <summary>
	/// Converts every arena boost ticket the player holds into compensation. It first claims
	/// finished missions and gifts that carry tickets, so all tickets are in ArenaBoostItem. Up to
	/// the purchased count is refunded as diamonds, and each remaining ticket becomes 5 arena
	/// medals. Example: 50 tickets with 30 bought give 30 diamonds and 20 × 5 = 100 medals; 80
	/// bought gives 50 diamonds and no medals.
	/// </summary>
	public void ClearBoostItem()
	{
		var missionService = SF.Get<MissionService>();
		// Only missions that are completed, pre-completed or expired and whose reward includes
		// boost items are claimed.
		var userMissions = missionService.FindUserMissions().Where(s => s.StatusType == MissionStatusTypeEnum.COMPLETED || s.StatusType == MissionStatusTypeEnum.EXPIRED || s.StatusType == MissionStatusTypeEnum.PRECOMPLETED).ToList();
		foreach (var userMission in userMissions)
		{
			if (userMission.MasterGameReward != null && userMission.MasterGameReward.ArenaBoostItem > 0)
				missionService.ReceiveReward(userMission.Id, false);
		}
		var giftService = SF.Get<GiftboxService>();
		// Every pending gift of type ARENA_BOOST_ITEM is claimed.
		var boostArena = giftService.GetListGift().Where(s => s.PresentType == RewardTypeEnum.ARENA_BOOST_ITEM).ToList();
		foreach (var gift in boostArena)
		{
			giftService.ReceiveGift(gift.Id);
		}

		var userInfo = _userInfoCrud.FindOne();
		if (userInfo != null && userInfo.ArenaBoostItem > 0)
		{
			// The user record is read after the claims above, so its ticket count includes them.
			var boughtItem = BoostItemBought();
			var diamond = Math.Min(userInfo.ArenaBoostItem, boughtItem);
			userInfo.ArenaBoostItem = Math.Max(userInfo.ArenaBoostItem - boughtItem, 0);
			var arenaMedal = userInfo.ArenaBoostItem * 5;
			userInfo.ArenaBoostItem = 0;
			//Reset ticket arena
			StorageHelper.Begin();
			_userInfoCrud.Update(userInfo);
			if (diamond > 0)
			{
				giftService.SendGift(new UserGift()
				{
					PresentType = RewardTypeEnum.DIAMOND,
					SourceType = SourceTypeEnum.ARENA_REMOVE_BOOST_ITEM,
					Diamond = diamond,
					Title = GameDefine.GIFT_ARENA_RESET_BOOST_ITEM,
					Description = GameDefine.GIFT_ARENA_RESET_BOOST_ITEM,
				});
			}
			if (arenaMedal > 0)
			{
				giftService.SendGift(new UserGift()
				{
					PresentType = RewardTypeEnum.ARENA_MEDAL,
					SourceType = SourceTypeEnum.ARENA_REMOVE_BOOST_ITEM,
					ArenaMedal = arenaMedal,
					Title = GameDefine.GIFT_ARENA_RESET_BOOST_ITEM,
					Description = GameDefine.GIFT_ARENA_RESET_BOOST_ITEM,
				});
			}

			StorageHelper.Commit();
			UserDataSyncService.InvokeIfNeeded();
		}
	}

	/// <summary>
	/// Counts tickets that came from purchases. It sums BuyTime for the purchase records with ids
	/// "33"/"34" and multiplies by 10, then adds the sum for "35"/"36" multiplied by 30. Example: 2
	/// purchases of the first pair and 1 of the second give 2 × 10 + 1 × 30 = 50.
	/// </summary>
	private int BoostItemBought()
	{
		var result = 0;
		var boughtCrud = CRUDFactory.GetCRUDByModel<UserBoughtDiamondHistory>();
		// The two sums read the purchase history separately.
		var number30 = boughtCrud.GetListAll().Where(s => s.Id == "33" || s.Id == "34").Sum(s => s.BuyTime);
		result += number30 * 10;
		var number50 = boughtCrud.GetListAll().Where(s => s.Id == "35" || s.Id == "36").Sum(s => s.BuyTime);
		result += number50 * 30;
		return result;
	}


	/// <summary>
	/// Update cache user season, checking season same season and status progressing
	/// </summary>
	/// <param name="newData"></param>
	private void UpdateCurrentSeason(ArenaResult newData, Battle.Battle model)
	{
		List<UserMonster> userMonsterList = null;
		try
		{
			// If building the monster list throws, it stays null and the update below still runs.
			if (model.Mine != null)
			{
				userMonsterList = model.characters.Where(s => s.OwnerId == model.Mine.Id).Select(s => s.userMonster).ToList();
			}
		}
		catch (Exception e)
		{
		}
		var cache = crud.FindById(newData.SeasonId);
		// Results for another season, or for a season no longer PROGRESSING, leave the local data
		// untouched.
		if (cache != null && cache.Id == newData.SeasonId && cache.StatusType == ArenaStatus.PROGRESSING)
		{
			// The play-off flag is saved before UpdateData changes the record.
			if (cache.IsPlayOff)
			{
				this.UserPreferenceService.SetBool(GameDefine.ARENA_LEAGUE_PLAY_OFF_END_BATTLE, true);
			}
			StorageHelper.Begin();
			cache.UpdateData(newData, userMonsterList);

			// A threshold counts as crossed when it lies in (LastPointReward, ArenaPoint].
			// Thresholds already pending are not added twice.
			var seasonPointReward = cache.MasterArenaSeason.MasterArenaPointReward;
			if (seasonPointReward != null)
			{
				var newReward = seasonPointReward.PointRewardList
									.Where(s => s.Num > cache.LastPointReward && s.Num <= cache.ArenaPoint).ToList();
				foreach (var reward in newReward)
				{
					if (cache.PointRewardList.All(s => s.Num != reward.Num))
					{
						cache.PointRewardList.Add(reward);
					}
				}
				// Advanced even when nothing new was added, so later checks start from the current
				// points.
				cache.LastPointReward = cache.ArenaPoint;
			}
			crud.Update(cache);

			SetOldRank(newData.OldRank);
			SF.Get<MissionService>().CheckMissionArena(newData);
			//send ProgressData by Arena action
			SF.Get<MissionService>().SendArenaAction(newData);
			StorageHelper.Commit();

			var log = new LANBETOLogBuilder();
			log.Name = "ARENA_REWARD";
			// Logs the point change from this battle, for example 1250 − 1200 = 50.
			log.Append("arena_point", newData.CurrentArenaPoint - newData.OldArenaPoint);
			LANBETOLog.LogEvent(log);
		}
	}

	/// <summary>
	/// Reports the phase of the season that contains now. (StartDate, EndDate) is BATTLE_TIME,
	/// [EndDate, SendRewardDate) is STATISTIC_TIME, and [SendRewardDate, EndSeasonDate) is
	/// REWARD_TIME. Outside every season the result is NONE, or the offline answer when the flag is
	/// set.
	/// </summary>
	public ArenaSeasonTime GetArenaSeasonTime(bool isOfflineAvalible = false)
	{
		var list = CRUDFactory.GetCRUDByModel<MasterArenaSeason>().GetListAll();
		var now = TimeHelper.CurrentTimeStamp();
		foreach (var season in list)
		{
			// Both bounds are strict here, so the exact StartDate or EndSeasonDate belongs to no
			// phase.
			if (season.StartDate < now && now < season.EndSeasonDate)
			{
				if (now < season.EndDate)
				{
					return ArenaSeasonTime.BATTLE_TIME;
				}
				else if (now < season.SendRewardDate)
				{
					return ArenaSeasonTime.STATISTIC_TIME;
				}
				else
				{
					return ArenaSeasonTime.REWARD_TIME;
				}
			}
		}

		if (isOfflineAvalible)
		{
			return arenaOfflineService.GetArenaSeasonTime();
		}
		else
		{
			return ArenaSeasonTime.NONE;
		}
	}

	/// <summary>
	/// Return bonus int win continue battle
	/// </summary>
	/// <param name="userArenaSeason"></param>
	/// <returns></returns>
	public int IsWinContinuous(UserArenaSeason userArenaSeason)
	{
		var bonus = 0;
		if (ArenaConfig != null)
		{
			var bonusObj = ArenaConfig.BonusWinContinuesList.Where(s => PrimitiveHelper.StringToInt(s.Id) <= userArenaSeason.WinContinues + 1).OrderByDescending(s => PrimitiveHelper.StringToInt(s.Id)).FirstOrDefault();
			if (bonusObj != null)
				bonus = bonusObj.Num;
		}
		return bonus;
	}



	/// <summary>
	/// Returns RemainTime for the end of the first bonus window open now, or 0 when none is open.
	/// </summary>
	public long RemainLimitBonus()
	{
		if (ArenaConfig != null)
		{
			foreach (var time in ArenaConfig.BonusTimeList)
			{
				if (TimeHelper.InTime(time.StartTime, time.EndTime))
				{
					return TimeHelper.RemainTime(time.EndTime);
				}
			}
		}

		return 0;
	}

	/// <summary>
	/// return icon of class
	/// </summary>
	/// <param name="seasonId"></param>
	/// <param name="classType"></param>
	/// <returns></returns>
	public string GetIconClass(string seasonId, ArenaClassType classType)
	{
		lock (LockGetIconClass)
		{
			if (!_iconClassCache.ContainsKey(seasonId))
			{
				_iconClassCache.Add(seasonId, new Dictionary<ArenaClassType, string>());
			}

			if (!_iconClassCache[seasonId].ContainsKey(classType))
			{
				// The placeholder is cached first, so later calls return "0" when no icon is
				// found.
				_iconClassCache[seasonId].Add(classType, "0");

				var masterSeason = FindMasterArenaSeason(seasonId);
				if (masterSeason != null)
				{
					var classReward = _arenaClassCrud.FindById(masterSeason.ClassRewardId);
					if (classReward != null)
					{
						foreach (var arenaClassReward in classReward.ClassRewardList)
						{
							if (arenaClassReward.ClassType == classType)
							{
								_iconClassCache[seasonId][classType] = arenaClassReward.IconId;
								break;
							}
						}

						// Checked after ClassRewardList, so the main-list icon wins when the class
						// appears in both.
						foreach (var arenaClassReward in classReward.MainClassRewardList)
						{
							if (arenaClassReward.ClassType == classType)
							{
								_iconClassCache[seasonId][classType] = arenaClassReward.IconId;
								break;
							}
						}
					}
				}
			}
			return _iconClassCache[seasonId][classType];
		}
	}

	/// <summary>
	/// Returns ClassRewardList for a master-league player and MainClassRewardList otherwise, or an
	/// empty list when the season or its reward data is missing.
	/// </summary>
	public List<ArenaClassReward> GetClassReward(string seasonId)
	{
		var season = FindMasterArenaSeason(seasonId);
		if (season != null)
		{
			var classReward = _arenaClassCrud.FindById(season.ClassRewardId);
			if (classReward != null)
			{
				// The league is taken from the current season's record, whatever seasonId was
				// passed.
				var userSeason = GetCurrentUserSeason();
				if (userSeason != null && userSeason.IsMasterLeague)
				{
					return classReward.ClassRewardList;
				}
				return classReward.MainClassRewardList;
			}
		}
		return new List<ArenaClassReward>();
	}

	public MasterArenaSeason FindMasterArenaSeason(string id)
	{
		return _seasonCrud.FindById(id);
	}

	/// <summary>
	/// Copies the season's ranking reward ranges into a new list; the list is empty when the id is
	/// unknown.
	/// </summary>
	public List<RewardRange> GetListReward(string rankingRewardId)
	{
		var result = new List<RewardRange>();
		var rankRewardList = _rankingRewardCrud.FindById(rankingRewardId);
		if (rankRewardList != null)
		{
			result.AddRange(rankRewardList.RankingRewardList);
		}
		return result;
	}

	/// <summary>
	/// Copies the point reward thresholds for the given id into a new list; the list is empty when
	/// the id is unknown.
	/// </summary>
	public List<ItemNum> GetListRewardArenaPoint(string rankingRewardId)
	{
		var result = new List<ItemNum>();
		var rankRewardList = _arenaPointRewardCrud.FindById(rankingRewardId);
		if (rankRewardList != null)
		{
			result.AddRange(rankRewardList.PointRewardList);
		}
		return result;
	}

	/// <summary>
	/// Lists the future window start times from the season's first day up to EndDate, for
	/// scheduling pushes. Example: windows at 12:00 and 20:00 with EndDate at 15:00 two days later
	/// give 12:00 and 20:00 on the first two days plus 12:00 on the third, each kept only if it is
	/// later than now. With no windows the list is empty.
	/// </summary>
	public List<long> GetListPushArena(string seasonId)
	{
		var result = new List<long>();
		var oConfig = SF.Get<ArenaService>().ArenaConfig;
		if (oConfig != null && oConfig.TimeList.Any())
		{
			var seasonData = CRUDFactory.GetCRUDByModel<MasterArenaSeason>().FindById(seasonId);
			var lstPvpTime = oConfig.TimeList.OrderBy(o => TimeSpan.Parse(o.StartTime).TotalSeconds);
			var timeX = (long)0;
			var dayStart = TimeHelper.BeginDayTimeStamp(seasonData.StartDate);
			var currentTime = TimeHelper.CurrentTimeStamp();
			// timeX holds the start of the last window on the current day, so the loop ends on the
			// first day whose last window falls at or after EndDate.
			while (timeX < seasonData.EndDate)
			{
				foreach (var pvpTime in lstPvpTime)
				{
					timeX = dayStart + (long)TimeSpan.Parse(pvpTime.StartTime).TotalMilliseconds;
					if (timeX > currentTime && timeX < seasonData.EndDate)
					{
						result.Add(timeX);
					}
				}
				dayStart += TimeHelper.MILISECOND_IN_DAY;
			}
		}
		return result;
	}

	/// <summary>
	/// During a season, the current record decides. Otherwise the record of the most recently
	/// started season is used. The master-league background is returned only when that record is
	/// master league.
	/// </summary>
	public ContextBackgroundType GetArenaBg()
	{
		//Check current season or watting for result
		var currentSeason = GetCurrentUserSeason();
		if (currentSeason != null)
		{
			if (currentSeason.IsMasterLeague)
			{
				return ContextBackgroundType.IMG_BG_MASTER_ARENA_LEAGUE;
			}
		}
		//Check season new or latest
		else
		{
			// The inherited FindById looks up the user's record for the newest season that has
			// started.
			var recentSeasons = GetRecentSeasons();
			if (recentSeasons != null && recentSeasons.Count > 0)
			{
				var masterSeasonUser = FindById(recentSeasons[0].Id);
				if (masterSeasonUser != null && masterSeasonUser.IsMasterLeague)
				{
					return ContextBackgroundType.IMG_BG_MASTER_ARENA_LEAGUE;
				}
			}
		}
		return ContextBackgroundType.IMG_ARENA;
	}

	/// <summary>
	/// Each list in the condition works as a filter, and an empty list accepts any monster. A
	/// monster matches only when it passes all five: attribute, monster id, rarity, class and
	/// family. Example: AttributeTypeList [fire] with every other list empty matches any fire
	/// monster.
	/// </summary>
	public bool isMatchingCondition(UserMonster item, MasterArenaCondition masterArenaCondition)
	{
		if (item != null && masterArenaCondition != null)
		{
			// Starting from "list is empty" makes an unused filter pass.
			bool attributeOk = masterArenaCondition.AttributeTypeList.Count == 0;
			foreach (var attribute in masterArenaCondition.AttributeTypeList)
			{
				if (attribute == item.MasterMonster.AttributeType) { attributeOk = true; break; }
			}

			bool monsterIdOk = masterArenaCondition.MonsterIds.Count == 0;
			foreach (var monsterId in masterArenaCondition.MonsterIds)
			{
				if (monsterId == item.MonsterId) { monsterIdOk = true; break; }
			}

			bool rarityOk = masterArenaCondition.RarityList.Count == 0;
			foreach (var rarity in masterArenaCondition.RarityList)
			{
				if (rarity == item.MasterMonster.RarityType) { rarityOk = true; break; }
			}

			bool classOk = masterArenaCondition.ClassIds.Count == 0;
			foreach (var classId in masterArenaCondition.ClassIds)
			{
				if (classId == item.MasterMonsterClass.Id) { classOk = true; break; }
			}


			bool familyOk = masterArenaCondition.FamilySourceTypeEnum.Count == 0;
			foreach (var family in masterArenaCondition.FamilySourceTypeEnum)
			{
				if (item.MasterMonster.MasterMonsterFamily.SourceTypeDetail == family)
				{
					familyOk = true;
					break;
				}
			}

			return attributeOk && monsterIdOk && rarityOk && classOk && familyOk;
		}
		return false;
	}

	/// <summary>
	/// A team is invalid if any monster matches a forbidden condition, or if a required condition
	/// is met by fewer than MonsterRequireCondition monsters. Without a season or a list, the team
	/// is valid.
	/// </summary>
	public bool isValidTeam(List<UserMonster> userMonsterList)
	{
		var masterArenaSeason = GetCurrentSeason();
		if (userMonsterList != null && masterArenaSeason != null)
		{
			// Null monsters are skipped for the forbidden rules; in the required count below,
			// isMatchingCondition returns false for them.
			if (masterArenaSeason.ListMasterArenaConditionForbid != null)
			{
				foreach (var userMonster in userMonsterList)
				{
					if (userMonster!=null)
						foreach (var forbidCondition in masterArenaSeason.ListMasterArenaConditionForbid)
						{
							//nếu kiểm tra được đối tượng vi phạm luật
							if (isMatchingCondition(userMonster, forbidCondition))
							{
								return false;
							}
						}
				}
			}
			// Every required condition must be met on its own; the first one short of its count
			// makes the team invalid.
			if (masterArenaSeason.ListMasterArenaConditionRequird != null)
			{
				foreach (var requiredCondition in masterArenaSeason.ListMasterArenaConditionRequird)
				{
					var count = 0;
					//kiểm tra số đếm đáp ứng đủ điều kiện.
					foreach (var userMonster in userMonsterList)
					{
						if (isMatchingCondition(userMonster, requiredCondition))
						{
							count++;
						}
					}
					if (count < requiredCondition.MonsterRequireCondition)
					{
						return false;
					}
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Nếu vi phạm luật trả về FALSE, nếu hợp lệ trả về TRUE. không cần check data null
	/// </summary>
	/// <param name="userTeam"></param>
	/// <returns></returns>
	public bool isValidTeam(UserTeam userTeam)
	{
		var masterArenaSeason = GetCurrentSeason();
		if (userTeam != null && masterArenaSeason != null)
		{
			return this.isValidTeam(userTeam.UserMonsterList);
		}
		return true;
	}

	/// <summary>
	/// Get list point Play Off for help user
	/// </summary>
	/// <param name="lstReward"></param>
	/// <returns></returns>
	public List<int> getListPlayOffPoint(List<ItemNum> lstReward)
	{
		List<int> result = new List<int>();
		var userSeason = GetCurrentUserSeason();
		if (userSeason != null)
		{
			var starterThreshold = userSeason.StarterThreshold;
			var stepThreshold = userSeason.StepThreshold;

			// A stored 0 means no threshold was set, so the default is used.
			if (starterThreshold == 0)
			{
				starterThreshold = 500;
			}
			if (stepThreshold == 0)
			{
				stepThreshold = 100;
			}

			if (lstReward != null && lstReward.Count > 0)
			{
				var maxPointReward = lstReward[lstReward.Count - 1].Num;
				var starterPoint = starterThreshold;
				var i = 0;
				// The last reward in lstReward is taken as the highest, and the loop runs until
				// the mark passes both limits.
				while (starterPoint <= maxPointReward || starterPoint <= userSeason.NextPlayOffPoint)
				{
					result.Add(starterThreshold + i * stepThreshold);
					i++;
					starterPoint = starterThreshold + (i * stepThreshold);
				}
			}
		}
		return result;
	}
}
