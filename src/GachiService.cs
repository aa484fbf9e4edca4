/*
 * Tracks a seasonal ranked mode: it finds the active season in master data, fetches and caches
 * that season's reward table and ranking from the server, records rewards the user receives, and
 * turns the season's daily time windows into indices and display lines. Many methods start with
 * GetCurrentSeason; the reward, ranking and rank-init calls use the wider window that runs to the
 * announcement date, while the time-window helpers use the window that ends at the end date.
 * Rewards are cached in a static list and also as JSON in user preferences, stamped with the
 * season id. The ranking list is cached statically behind a time throttle. All static state
 * outlives instances, and Reset clears it at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppData;
using MiniJSON;
using PvPData;
using UnityEngine;

public class GachiService : DomainService<MasterGachiSeason>, BriteLix.IService
{
	/// <summary>
	/// Preference key under which the whole reward response is stored as JSON, including the season
	/// id that GetGachiReward checks.
	/// </summary>
	public const string GACHI_REWARD = "GACHI_REWARD";

	/// <summary>
	/// Holds the reward most recently passed through ReceiveReward. It is static, so it can be read
	/// without an instance, and Reset sets it back to null.
	/// </summary>
	public static MasterGameReward GachiReward;

	/// <summary>
	/// Minimum gap between ranking requests, in the units of TimeHelper.CurrentTimeStamp. Until
	/// this much time has passed since the last successful fetch, RefreshGachiRanking returns the
	/// cached list.
	/// </summary>
	private const long REFRESH_RANKING_INTERVAL = 180000L;

	private CRUD<UserGachiSeason> userGachiCrud;

	private static List<MasterGameReward> _gachiRewardList = new List<MasterGameReward>();

	private static List<UserInfoCommon> _gachiRankingList = new List<UserInfoCommon>();

	/// <summary>
	/// Time of the last successful ranking fetch. Zero lets the next RefreshGachiRanking send a
	/// request once the current timestamp is at least the interval.
	/// </summary>
	private static long _previousTime = 0L;

	public GachiService()
	{
		Init();
	}

	/// <summary>
	/// Clears the static caches and the throttle, so the next reward lookup reads from preferences
	/// and the next ranking refresh goes to the server.
	/// </summary>
	public static void Reset()
	{
		_gachiRewardList.Clear();
		_gachiRankingList.Clear();
		_previousTime = 0L;
		GachiReward = null;
	}

	public void Init()
	{
		// Both CRUDs must be set before any other instance method runs, because every lookup reads
		// from them.
		crud = CRUDFactory.GetCRUDByModel<MasterGachiSeason>();
		userGachiCrud = CRUDFactory.GetCRUDByModel<UserGachiSeason>();
	}

	/// <summary>
	/// Returns the first season, in master-list order, whose date range contains now. With the flag
	/// set, the range ends at AnnouncementDate instead of EndDate. Returns null if no season
	/// matches.
	/// </summary>
	public MasterGachiSeason GetCurrentSeason(bool isIncludeAnnocementDate = false)
	{
		if (isIncludeAnnocementDate)
		{
			return crud.GetListAll().FirstOrDefault((MasterGachiSeason s) => TimeHelper.InDate(s.StartDate, s.AnnouncementDate));
		}
		return crud.GetListAll().FirstOrDefault((MasterGachiSeason s) => TimeHelper.InDate(s.StartDate, s.EndDate));
	}

	public MasterAppSetting.PvpTime GetCurrentTime()
	{
		MasterGachiSeason currentSeason = GetCurrentSeason();
		if (currentSeason == null)
		{
			return null;
		}
		// Returns the first window, in GachiTimeList order rather than sorted order, that contains
		// the current time. Returns null when there is no season or no window matches.
		return currentSeason.GachiTimeList.FirstOrDefault((MasterAppSetting.PvpTime s) => TimeHelper.InTime(s.StartTime, s.EndTime));
	}

	public void GetGachiReward(Action<List<MasterGameReward>> onComplete)
	{
		MasterGachiSeason currentSeason = GetCurrentSeason(true);
		if (currentSeason == null)
		{
			onComplete(new List<MasterGameReward>());
			return;
		}
		// A missing or unparsable preference gives null here, and that takes the refresh path
		// below.
		Dictionary<string, object> storedReward = Json.Deserialize(SF.Get<UserPreferenceService>().GetString("GACHI_REWARD", string.Empty)) as Dictionary<string, object>;
		// The stored response belongs to another season, or there is none, so the in-memory copy
		// is dropped and the table is fetched again. RefreshGachiReward then calls onComplete.
		if (storedReward == null || JsonParser.GetString(storedReward, "gachi_season_id") != currentSeason.Id)
		{
			_gachiRewardList.Clear();
			RefreshGachiReward(onComplete);
			return;
		}
		// The in-memory list is rebuilt from the stored JSON only when it is empty; otherwise the
		// same list instance is handed out again.
		if (!_gachiRewardList.Any())
		{
			_gachiRewardList = JsonParser.GetListDict(storedReward, "gachi_reward").ConvertAll((object s) => new MasterGameReward((Dictionary<string, object>)s));
		}
		onComplete(_gachiRewardList);
	}

	public void ReceiveReward(Dictionary<string, object> data)
	{
		if (data == null)
		{
			return;
		}
		// The season record update and the gift sends sit between Begin and Commit, so they are
		// stored together.
		StorageHelper.Begin();
		MasterGameReward masterGameReward = new MasterGameReward();
		masterGameReward.Deserialize(JsonParser.GetDict(data, "reward_obj"));
		string description = masterGameReward.Description;
		long eventId = JsonParser.GetLong(data, "event_id");
		int legendRank = JsonParser.GetInt(data, "legend_rank");
		int gachiRank = JsonParser.GetInt(data, "gachi_rank");
		int gachiStar = JsonParser.GetInt(data, "gachi_star");
		string seasonId = JsonParser.GetString(data, "gachi_season_id");
		// Saves the final rank, star and legend rank with the current timestamp. GetHistorySeason
		// sorts by that timestamp.
		userGachiCrud.Update(new UserGachiSeason(seasonId, gachiRank, gachiStar, legendRank, TimeHelper.CurrentTimeStamp()));
		GachiReward = masterGameReward;
		GiftboxService giftboxService = SF.Get<GiftboxService>();
		// One reward can become several gifts, and each is sent on its own.
		List<UserGift> gifts = giftboxService.GameRewardToGift(masterGameReward, SourceTypeEnum.GACHI_REWARD, eventId.ToString(), description);
		foreach (UserGift gift in gifts)
		{
			giftboxService.SendGift(gift);
		}
		StorageHelper.Commit();
	}

	public List<UserGachiSeason> GetHistorySeason()
	{
		List<UserGachiSeason> seasons = new List<UserGachiSeason>();
		// Records sorted newest first. The best-record sort below builds on this order.
		IOrderedEnumerable<UserGachiSeason> source = userGachiCrud.GetListAll().OrderByDescending((UserGachiSeason s) => s.ReceivedRewardDate);
		// Best record: lowest GachiLevel, then lowest LegendRank, then highest GachiStar. OrderBy
		// is stable, so among full ties the newest record wins.
		UserGachiSeason userGachiSeason = source.OrderBy((UserGachiSeason s) => s.GachiLevel).ThenBy((UserGachiSeason s) => s.LegendRank).ThenByDescending((UserGachiSeason s) => s.GachiStar)
			.FirstOrDefault();
		if (userGachiSeason != null)
		{
			seasons.Add(userGachiSeason);
			// Adds the two newest records after the best one, so the best record can appear twice
			// in the result.
			seasons.AddRange(source.Take(2));
		}
		return seasons;
	}

	public static void GetBattleResult(string eventId, string roomId, Action<GachiResult> callBackFunction, Action<Dictionary<string, object>, Action<GachiResult>> onComplete)
	{
		// On success the response body goes to onComplete; on a GUI error onComplete gets null, so
		// both paths reach the same handler.
		APIGetBattleResultGachi request = new APIGetBattleResultGachi
		{
			OnComplete = delegate(Dictionary<string, object> body)
			{
				onComplete(body, callBackFunction);
			},
			OnErrorGUI = delegate
			{
				onComplete(null, callBackFunction);
			}
		};
		Dictionary<string, object> requestBody = new Dictionary<string, object>
		{
			{ "eventId", eventId },
			{ "roomId", roomId }
		};
		request.Body = requestBody;
		request.Request();
	}

	public static void GetBattleResult(string eventId, string roomId, Action<GachiResult> callBackFunction)
	{
		// Uses OnGetBattleResultComplete as the default handler for the response.
		GetBattleResult(eventId, roomId, callBackFunction, OnGetBattleResultComplete);
	}

	public static void OnGetBattleResultComplete(Dictionary<string, object> body, Action<GachiResult> callBackFunction)
	{
		// A null body (the error path) or a response without battle_result gives the caller null
		// instead of a result.
		if (body == null || !JsonParser.GetDict(body, "body").ContainsKey("battle_result"))
		{
			callBackFunction(null);
			return;
		}
		GachiResult result = new GachiResult
		{
			OldStar = JsonParser.GetInt(body, "old_star"),
			OldRank = JsonParser.GetInt(body, "old_rank"),
			OldLegendRank = JsonParser.GetInt(body, "old_legend_rank"),
			NewStar = JsonParser.GetInt(body, "new_star"),
			NewRank = JsonParser.GetInt(body, "new_rank"),
			NewLegendRank = JsonParser.GetInt(body, "new_legend_rank")
		};
		callBackFunction(result);
	}

	public void InitGachiRank(Action onComplete = null, Action onError = null)
	{
		MasterGachiSeason currentSeason = GetCurrentSeason(true);
		if (currentSeason != null)
		{
			// On success nothing is called back. On error the request is sent again with no
			// callbacks, and then onError runs.
			APIInitGachiRank api = new APIInitGachiRank
			{
				OnComplete = delegate
				{
				},
				OnErrorGUI = delegate
				{
					InitGachiRank();
					if (onError != null)
					{
						onError();
					}
				}
			};
			Dictionary<string, object> body = new Dictionary<string, object>
			{
				{
					"gachi_season_id",
					currentSeason.Id
				}
			};
			api.Body = body;
			// The request is always issued on the main thread, whichever thread calls this method.
			ThreadUtil.ForceRunMainThread(delegate
			{
				api.Request();
			});
		}
		else if (onComplete != null)
		{
			onComplete();
		}
	}

	public void RefreshGachiReward(Action<List<MasterGameReward>> onComplete = null, Action<APIBase<Dictionary<string, object>>, string> onError = null)
	{
		MasterGachiSeason currentSeason = GetCurrentSeason(true);
		if (currentSeason != null)
		{
			APIGachiReward api = new APIGachiReward
			{
				OnComplete = delegate(Dictionary<string, object> body)
				{
					// The season id is captured at request time, so the stored response is stamped
					// with the season the request was made for.
					OnCompleteGetRewardRanking(body, currentSeason.Id, onComplete);
				},
				OnErrorGUI = delegate(APIBase<Dictionary<string, object>> apiRef, string reason)
				{
					if (onError != null)
					{
						onError(apiRef, reason);
					}
				}
			};
			Dictionary<string, object> requestBody = new Dictionary<string, object>
			{
				{
					"gachi_season_id",
					currentSeason.Id
				}
			};
			api.Body = requestBody;
			ThreadUtil.ForceRunMainThread(delegate
			{
				api.Request();
			});
		}
		else if (onComplete != null)
		{
			onComplete(null);
		}
	}

	private void OnCompleteGetRewardRanking(Dictionary<string, object> data, string seasonId, Action<List<MasterGameReward>> onComplete)
	{
		// Stamps the response with the season id before storing it. GetGachiReward compares this
		// id to decide whether the cache is still valid.
		data.Add("gachi_season_id", seasonId);
		SF.Get<UserPreferenceService>().SetString("GACHI_REWARD", Json.Serialize(data));
		_gachiRewardList = JsonParser.GetListDict(data, "gachi_reward").ConvertAll((object s) => new MasterGameReward((Dictionary<string, object>)s));
		if (onComplete != null)
		{
			onComplete(_gachiRewardList);
		}
	}

	public void RefreshGachiRanking(Action<List<UserInfoCommon>> onComplete = null, Action<APIBase<Dictionary<string, object>>, string> onError = null)
	{
		MasterGachiSeason currentSeason = GetCurrentSeason(true);
		// A request goes out only with a current season and once the throttle interval has passed;
		// otherwise the cached, possibly empty, list is returned.
		if (currentSeason != null && TimeHelper.CurrentTimeStamp() - _previousTime >= REFRESH_RANKING_INTERVAL)
		{
			APIGachiRanking api = new APIGachiRanking
			{
				OnComplete = delegate(Dictionary<string, object> body)
				{
					OnCompleteGetRanking(body);
					if (onComplete != null)
					{
						onComplete(_gachiRankingList);
					}
				},
				OnErrorGUI = delegate(APIBase<Dictionary<string, object>> apiRef, string reason)
				{
					if (onError != null)
					{
						onError(apiRef, reason);
					}
				}
			};
			Dictionary<string, object> body = new Dictionary<string, object> { 
			{
				"gachi_season_id",
				currentSeason.Id
			} };
			api.Body = body;
			ThreadUtil.ForceRunMainThread(delegate
			{
				api.Request();
			});
		}
		else if (onComplete != null)
		{
			onComplete(_gachiRankingList);
		}
	}

	private void OnCompleteGetRanking(Dictionary<string, object> data)
	{
		// The list is replaced in place, so callers already holding _gachiRankingList see the new
		// entries.
		_gachiRankingList.Clear();
		foreach (object entry in JsonParser.GetListDict(data, "top_ranking"))
		{
			UserInfoCommon rankUser = new UserInfoCommon();
			rankUser.Deserialize((Dictionary<string, object>)entry);
			_gachiRankingList.Add(rankUser);
		}
		Dictionary<string, object> dict = JsonParser.GetDict(data, "my_ranking");
		UpdateGachiInfo(JsonParser.GetInt(dict, "legend_rank"), JsonParser.GetInt(dict, "gachi_star"), JsonParser.GetInt(dict, "gachi_rank"));
		// The throttle restarts only after a successful parse, so failed requests do not delay the
		// next attempt.
		_previousTime = TimeHelper.CurrentTimeStamp();
	}

	public void UpdateGachiInfo(int legendRank, int gachiStar, int gachiLevel)
	{
		UserInfoCommon userInfoCommon = CRUDFactory.GetCRUDByModel<UserInfo>().FindOne().UserInfoCommon;
		CRUDFactory.GetCRUDByModel<UserInfoCommon>().Update(userInfoCommon);
	}

	public int CheckCurrentGachiTime()
	{
		MasterGachiSeason currentSeason = GetCurrentSeason();
		if (currentSeason != null)
		{
			// The returned index refers to this list sorted by StartTime string, not to
			// GachiTimeList order. Times sort correctly only if they share one fixed-width format.
			List<MasterAppSetting.PvpTime> windows = currentSeason.GachiTimeList.OrderBy((MasterAppSetting.PvpTime o) => o.StartTime).ToList();
			if (windows.Count == 0)
			{
				return -1;
			}
			for (int i = 0; i < windows.Count; i++)
			{
				if (TimeHelper.InTime(windows[i].StartTime, windows[i].EndTime))
				{
					return i;
				}
			}
		}
		return -1;
	}

	public int CheckNextGachiTime()
	{
		MasterGachiSeason currentSeason = GetCurrentSeason();
		if (currentSeason != null)
		{
			List<MasterAppSetting.PvpTime> windows = currentSeason.GachiTimeList.OrderBy((MasterAppSetting.PvpTime o) => o.StartTime).ToList();
			if (windows.Count == 0)
			{
				// -2 means the season has no windows, and -1 means there is no season or no
				// upcoming window.
				return -2;
			}
			for (int i = 0; i < windows.Count; i++)
			{
				if (TimeHelper.NextTime(windows[i].StartTime, windows[i].EndTime))
				{
					return i;
				}
			}
		}
		return -1;
	}

	public List<string> GetListGachiTime()
	{
		List<string> lines = new List<string>();
		MasterGachiSeason currentSeason = GetCurrentSeason();
		if (currentSeason != null)
		{
			List<MasterAppSetting.PvpTime> windows = currentSeason.GachiTimeList.OrderBy((MasterAppSetting.PvpTime o) => o.StartTime).ToList();
			if (windows.Count == 0)
			{
				lines.Add(GameDefine.TIME_OUT_PVP);
				return lines;
			}
			// Starts from the window in progress; if none is, it starts from the next upcoming
			// window.
			int startIndex = -1;
			for (int i = 0; i < windows.Count; i++)
			{
				if (TimeHelper.InTime(windows[i].StartTime, windows[i].EndTime))
				{
					startIndex = i;
					break;
				}
			}
			if (startIndex < 0)
			{
				for (int j = 0; j < windows.Count; j++)
				{
					if (TimeHelper.NextTime(windows[j].StartTime, windows[j].EndTime))
					{
						startIndex = j;
						break;
					}
				}
			}
			int windowIndex = startIndex;
			// When no window is current or upcoming, the listing starts from the first window
			// today.
			if (windowIndex < 0)
			{
				windowIndex = 0;
				startIndex = 0;
			}
			if (windowIndex < windows.Count && windowIndex >= 0)
			{
				// Builds up to five entries, cycling through the windows in order and wrapping to
				// the next day.
				for (int k = 0; k < 5; k++)
				{
					DateTime jPTime = TimeHelper.GetJPTime();
					// This counts slots left today. Once it is zero or below, the day offset is
					// (-slotsLeftToday)/count + 1. For example, with 3 windows and a start index of 1, k =
					// 0..4 gives slotsLeftToday = 2, 1, 0, -1, -2, which yields day offsets 0, 0, 1, 1, 1
					// for windows 1, 2, 0, 1, 2.
					int slotsLeftToday = windows.Count - startIndex - k;
					int dayOffset = 0;
					if (slotsLeftToday <= 0)
					{
						dayOffset = slotsLeftToday * -1 / windows.Count + 1;
					}
					jPTime = jPTime.AddDays(dayOffset);
					string[] hourMinute = windows[windowIndex].StartTime.Split(':');
					int hour = int.Parse(hourMinute[0]);
					int minute = int.Parse(hourMinute[1]);
					DateTime value = new DateTime(jPTime.Year, jPTime.Month, jPTime.Day, hour, minute, 0);
					// Entries starting at or after the season end are skipped, so fewer than five
					// lines may come back.
					if (TimeHelper.ConvertDateTimeToMiliseconds(value) < TimeHelper.ParseJpTimeToLocalTime(currentSeason.EndDate))
					{
						string line = string.Format(GameDefine.TIME_PVP_NOTIFY, $"{jPTime.Month:00}", $"{jPTime.Day:00}", windows[windowIndex].StartTime, windows[windowIndex].EndTime);
						lines.Add(line);
					}
					windowIndex++;
					if (windowIndex >= windows.Count)
					{
						windowIndex = 0;
					}
				}
				// A single line is padded with a blank second entry, so callers get at least two
				// lines whenever exactly one window is listed.
				if (lines.Count == 1)
				{
					lines.Add(" ");
				}
			}
			else
			{
				lines.Add(GameDefine.TIME_OUT_PVP);
			}
		}
		else
		{
			lines.Add(GameDefine.TIME_OUT_PVP);
		}
		return lines;
	}

	public string GetGachiString()
	{
		string gachiString = string.Empty;
		MasterGachiSeason currentSeason = GetCurrentSeason();
		if (currentSeason != null)
		{
			List<MasterAppSetting.PvpTime> windows = currentSeason.GachiTimeList.OrderBy((MasterAppSetting.PvpTime o) => o.StartTime).ToList();
			if (windows.Count > 0)
			{
				for (int i = 0; i < windows.Count; i++)
				{
					// Start and end strings are joined with no separator; for example, 12:00–13:00
					// and 20:00–21:00 give "12:0013:0020:0021:00". The result is empty when there
					// is no season or no window.
					gachiString = gachiString + windows[i].StartTime + windows[i].EndTime;
				}
			}
		}
		return gachiString;
	}
}
