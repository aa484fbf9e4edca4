/*
 * Drives the guild ranking tab as a data-bound context. OnGuildRankingTabModule resets state and
 * copies season, area and display mode from mainController, then CheckAndSetData decides whether
 * any ranking can be fetched. When it can, GetMySeasonInfo loads the player's own guild standing,
 * from cache or the service, before GetListRankingByType requests a page of ranks. StartInitData
 * hands each page to the InitData coroutine, which adds one entry per frame to lstGuildRanking.
 * Scrolling to either end of the scrollbar calls OnValueChange, which requests the next page below
 * or above the loaded range. isBlockCallAPI is shared by all these steps so only one page load
 * runs at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using Foundation.Databinding.Model;
using UnityEngine;
using UnityEngine.UI;

public class GuildRankingTabModule :BaseContext
{
    /// <summary>
    /// Serialized so it shows in the Inspector. GetMySeasonInfo or the service response replaces
    /// it, and ResetTab clears it.
    /// </summary>
    [SerializeField] private AppData.UserHeroesChallengeSeasonInfo _mySeasonInfo;
    private AppData.UserGuild _myGuildInfo;
    private AppData.ArenaRanking.ArenaIconTop _iconRank;
    private int _myGuildScore;
    private int _myGuildRank;
    private string _rankBinding;
    private UpDownRankingEnum _stateRankingGuild;
    private bool _isCurrentSeason;
    private bool _isHaveNoRanking;
    private bool _isShowSelectSeasonBtn;
    private bool _isNoGuild;
    private bool _isLoadDone;
    /// <summary>
    /// Bound list of loaded guild rows. Pages above the loaded range are inserted at the front and
    /// pages below are appended, and InitData never grows it past maxRecordRank.
    /// </summary>
    public ObservableCollection<AppData.GuildRanking> lstGuildRanking =
        new ObservableCollection<AppData.GuildRanking>();
    
    public SceneHeroesChallengeRankingViewModel mainController;
    public LayoutElement listLayoutElement;
    public ScrollRect scrollRect;
    public Scrollbar scrollBar;
    public Vector2 sizeScrollMain = Vector2.zero;
    /// <summary>
    /// Base list viewport size. OnGuildRankingTabModule adds HEIGHT_NO_GUILD_INFO to the height
    /// when the player has no guild, and CheckAndSetData adds HEIGHT_TIME_UPDATE for a past season.
    /// </summary>
    private Vector2 DEFAULT_SIZE = new Vector2(640, 556f);
    private float HEIGHT_TIME_UPDATE = 49f;
    private float HEIGHT_NO_GUILD_INFO = 170f;
    /// <summary>
    /// Fallback page size and record cap, used when the config is missing or its values are not
    /// positive.
    /// </summary>
    private const int MAX_LOAD_PER_SCROLL = 10;
    private const int MAX_RECORD_RANKING = 200;

    private string _latestUpdate = string.Empty;

    private string _nextUpdate = string.Empty;
    private string _seasonGetData = string.Empty;
    
    private ShowRankingTypeEnum rankingType;
    private string areaSelected = GameDefine.AREA_ID_GLOBAL;
    /// <summary>
    /// topRank is the highest-placed (smallest) rank already requested, and bottomRank is the next
    /// rank to request below the loaded range. Both are 0 until the first page request.
    /// </summary>
    private int topRank;
    private int bottomRank;
    /// <summary>
    /// isFirstInitDone turns true once the first page has been shown, and it enables scroll paging.
    /// isBlockCallAPI stays true while a load or its display is in progress, and it makes
    /// OnValueChange ignore scrolls.
    /// </summary>
    private bool isFirstInitDone;
    private bool isBlockCallAPI;
    private bool isGetMySeasonAgain;
    /// <summary>
    /// Handle of the running InitData coroutine, kept so StopCoroutineInit can stop it.
    /// </summary>
    private Coroutine initDataCoroutine;
    /// <summary>
    /// Ranks per request and the cap on loaded rows. Both are overwritten from the config each time
    /// the tab opens.
    /// </summary>
    private int numberGetRank = 10;
    private int maxRecordRank = 200;

    /// <summary>
    /// Expression-bodied, so the service and config are looked up again on every access rather than
    /// stored.
    /// </summary>
    private HeroesChallengeService challengeService => SF.Get<HeroesChallengeService>();

    private AppData.HeroesChallengeConfig challengeConfig =>
        SF.Get<MasterAppSettingService>().GetConfig<AppData.HeroesChallengeConfig>();

    private GuildService guildService => SF.Get<GuildService>();

    public AppData.UserHeroesChallengeSeasonInfo MySeasonInfo
    {
        get { return _mySeasonInfo; }
        set
        {
            _mySeasonInfo = value;
            NotifyProperty("MySeasonInfo", value);
        }
    }
    public AppData.UserGuild MyGuildInfo
    {
        get { return _myGuildInfo; }
        set
        {
            _myGuildInfo = value;
            NotifyProperty("MyGuildInfo", value);
        }
    }

    public AppData.ArenaRanking.ArenaIconTop IconRank
    {
        get { return _iconRank; }
        set
        {
            _iconRank = value;
            NotifyProperty("IconRank", value);
        }
    }

    public int MyGuildScore
    {
        get { return _myGuildScore; }
        set
        {
            _myGuildScore = value;
            NotifyProperty("MyGuildScore", value);
        }
    }

    public int MyGuildRank
    {
        get { return _myGuildRank; }
        set
        {
            _myGuildRank = value;
            NotifyProperty("MyGuildRank", value);
        }
    }

    public string RankBinding
    {
        get { return _rankBinding; }
        set
        {
            _rankBinding = value;
            NotifyProperty("RankBinding", value);
        }
    }

    public UpDownRankingEnum StateRankingGuild
    {
        get { return _stateRankingGuild; }
        set
        {
            _stateRankingGuild = value;
            NotifyProperty("StateRankingGuild", value);
        }
    }

    public bool IsCurrentSeason
    {
        get { return _isCurrentSeason; }
        set
        {
            _isCurrentSeason = value;
            NotifyProperty("IsCurrentSeason", value);
        }
    }
    public string LatestUpdate
    {
        get { return _latestUpdate; }
        set
        {
            _latestUpdate = value;
            NotifyProperty("LatestUpdate", value);
        }
    }

    public string NextUpdate
    {
        get { return _nextUpdate; }
        set
        {
            _nextUpdate = value;
            NotifyProperty("NextUpdate", value);
        }
    }

    public bool IsHaveNoRanking
    {
        get { return _isHaveNoRanking; }
        set
        {
            _isHaveNoRanking = value;
            NotifyProperty("IsHaveNoRanking", value);
        }
    }

    public string SeasonGetData
    {
        get { return _seasonGetData; }
        set
        {
            _seasonGetData = value;
            NotifyProperty("SeasonGetData", value);
        }
    }

    public bool IsShowSelectSeasonBtn
    {
        get { return _isShowSelectSeasonBtn; }
        set
        {
            _isShowSelectSeasonBtn = value;
            NotifyProperty("IsShowSelectSeasonBtn", value);
        }
    }

    public bool IsNoGuild
    {
        get { return _isNoGuild; }
        set
        {
            _isNoGuild = value;
            NotifyProperty("IsNoGuild", value);
        }
    }

    public bool IsLoadDone
    {
        get { return _isLoadDone; }
        set
        {
            _isLoadDone = value;
            NotifyProperty("IsLoadDone", value);
        }
    }

    /// <summary>
    /// Read-only view of the area used for ranking requests and for the own-guild summary.
    /// </summary>
    public string AreaSelected => areaSelected;

    protected override void Awake()
    {
        base.Awake();
    }

    public void OnGuildRankingTabModule()
    {
        // Loading is shown before the reset, so the tab stays covered until CheckAndSetData or a
        // later page result hides it.
        SceneManager.Instance.ShowLoading(true, true);

        // ResetTab must run first because it clears SeasonGetData and the area, which are copied
        // from mainController just below.
        ResetTab();
        IsNoGuild = mainController.IsNoGuild;
        sizeScrollMain = DEFAULT_SIZE;
        // Without a guild the list height grows by HEIGHT_NO_GUILD_INFO, for example 556 + 170 =
        // 726.
        if (IsNoGuild)
        {
            sizeScrollMain = new Vector2(sizeScrollMain.x, sizeScrollMain.y + HEIGHT_NO_GUILD_INFO);
        }

        rankingType = mainController.RankingShowType;
        areaSelected = mainController.AreaTypeSelect;
        SeasonGetData = mainController.SeasonGetData;
        IsCurrentSeason = mainController.IsCurrentSeason;

        // A missing config, or a value of 0 or less, falls back to 10 ranks per request. The cap
        // below falls back to 200 the same way.
        if (challengeConfig != null && challengeConfig.RecordRankingPerGet > 0)
        {
            numberGetRank = challengeConfig.RecordRankingPerGet;
        }
        else
        {
            numberGetRank = MAX_LOAD_PER_SCROLL;
        }

        if (challengeConfig != null && challengeConfig.LimitGetRecordRanking > 0)
        {
            maxRecordRank = challengeConfig.LimitGetRecordRanking;
        }
        else
        {
            maxRecordRank = MAX_RECORD_RANKING;
        }

        //Check season show
        CheckAndSetData();
    }

    private void CheckAndSetData()
    {
        // The season selector appears only when the recent-season list holds at least two entries.
        // A null list counts as none.
        var pastSeason = challengeService.GetListRecentSeasons(3);
        IsShowSelectSeasonBtn = false;
        if (pastSeason != null)
        {
            IsShowSelectSeasonBtn = pastSeason.Count >= 2;
        }

        //init season get data time
        bool isStatisticTime = false;
        // Statistic time is checked only for the current season, so a past season is never blocked
        // by it.
        if (IsCurrentSeason)
        {
            var seasonState = challengeService.GetHeroesChallengeSeasonTime();

            if (seasonState == ArenaSeasonTime.STATISTIC_TIME)
            {
                isStatisticTime = true;
            }
        }

        //get my challenge info
        if (!isStatisticTime)
        {
            if (!string.IsNullOrEmpty(SeasonGetData))
            {
                SceneManager.Instance.ShowLoading(true, false);
                GetMySeasonInfo();
            }
            else
            {
                SceneManager.Instance.HideLoading();
                IsHaveNoRanking = true;
                IsLoadDone = true;
            }
        }
        else
        {
            SceneManager.Instance.HideLoading();
            IsHaveNoRanking = true;
            IsLoadDone = true;
        }

        // This runs whether or not data was requested, so the update labels are set even during
        // statistic time. NextUpdate shows the season end only in that case; otherwise
        // StartInitData sets it.
        var seasonInfo = challengeService.FindMasterChallengeSeason(SeasonGetData);
        if (seasonInfo != null && IsCurrentSeason)
        {
            //excute next time update
            if (isStatisticTime)
            {
                NextUpdate = TimeHelper.ConvertTickToDayTime(seasonInfo.EndDate).ToString("MM/dd HH:mm");
            }
            
            string startTime = TimeHelper.ConvertTickToDayTime(seasonInfo.StartDate).ToString("MM/dd");
            string endTime = TimeHelper.ConvertTickToDayTime(seasonInfo.EndDate).ToString("MM/dd");
            
            LatestUpdate = string.Format(GameDefine.GACHI_NOTICE_START_TIME_DETAIL,
                startTime,endTime);
        }

        // Past seasons get HEIGHT_TIME_UPDATE extra: with a guild 556 + 49 = 605, and without one
        // 726 + 49 = 775.
        if (!IsCurrentSeason)
        {
            listLayoutElement.preferredHeight = sizeScrollMain.y + HEIGHT_TIME_UPDATE;
        }
        else
        {
            listLayoutElement.preferredHeight = sizeScrollMain.y;
        }
    }

    private void GetMySeasonInfo(bool isTopAdd = false)
    {
        // Blocks scroll-driven loads for the whole chain. It is released by DelayUnblockCallAPI or
        // by the top-of-list early return in GetListRankingByType.
        isBlockCallAPI = true;
        if (!IsNoGuild)
        {
            MySeasonInfo = challengeService.FindHeroesChallengeInfoCache(SeasonGetData);
            // Fetches from the service when nothing is cached, or when the service's cache
            // interval applies to the current season. Otherwise the cached info is reused, and the
            // guild data is bound only before the first page.
            if (MySeasonInfo == null || (challengeService.IsIntervalCache && IsCurrentSeason))
            {
                challengeService.GetMySeasonInfo(SeasonGetData, (data) =>
                {
                    OnCompleteGetMySeasonSuccess(data, isTopAdd);
                }, (err, msg) => { OnCompleteGetMySeasonFail(err, msg, isTopAdd); });
            }
            else
            {
                if (!isFirstInitDone)
                {
                    MyGuildInfo = guildService.GetMyGuildInData();
                    BindingMyData();
                }

                GetListRankingByType(isTopAdd);
            }
        }
        else
        {
            // Without a guild, no own season info is loaded and the list is requested directly.
            GetListRankingByType(isTopAdd);
        }
    }

    private void GetListRankingByType(bool isTopAdd = false)
    {
        isBlockCallAPI = true;
        // When the service's cache interval applies to the current season, paging restarts.
        // Positions reset and the list is cleared, so the request below fetches the first page
        // again.
        if (challengeService.IsIntervalCache && IsCurrentSeason)
        {
            topRank = 0;
            bottomRank = 0;
            isFirstInitDone = false;
            lstGuildRanking.Clear();
        }

        // TOP pages downward from rank 1. With numberGetRank 10, the first call asks for 1 to 10.
        // Later, if the last row has rank 10, it asks for 11 to 20.
        if (rankingType == ShowRankingTypeEnum.TOP)
        {
            if (!isFirstInitDone)
            {
                challengeService.GetListGuildRanking(SeasonGetData, areaSelected, 1,
                    numberGetRank, res => { StartInitData(res, isTopAdd); });
                topRank = 1;
                bottomRank = topRank + numberGetRank;
            }
            else
            {
                // The next start rank comes from the last loaded row, not from bottomRank. An
                // empty list restarts at 1.
                var last = lstGuildRanking.LastOrDefault();
                if (last != null)
                {
                    bottomRank = last.CurrentRank + 1;
                }
                else
                {
                    bottomRank = 1;
                }

                challengeService.GetListGuildRanking(SeasonGetData, areaSelected, bottomRank, bottomRank + numberGetRank - 1,
                    res => { StartInitData(res, isTopAdd); });
            }
        }
        else if (rankingType == ShowRankingTypeEnum.NEAR_ME)
        {
            // NEAR_ME starts at the guild's own rank and can grow in both directions. With
            // MyGuildRank 37 and a page of 10, it loads 37 to 46 and sets topRank to 37 and
            // bottomRank to 47. An unranked guild (0 or less) starts at rank 1, like TOP.
            if (!isFirstInitDone)
            {
                var initRank = MyGuildRank;
                if (initRank <= 0)
                {
                    challengeService.GetListGuildRanking(SeasonGetData, areaSelected, 1,
                        numberGetRank, res => { StartInitData(res, isTopAdd); });
                    topRank = 1;
                    bottomRank = 1 + numberGetRank;
                }
                else
                {
                    challengeService.GetListGuildRanking(SeasonGetData, areaSelected, initRank, initRank + numberGetRank - 1,
                        res => { StartInitData(res, isTopAdd); });
                    topRank = initRank;
                    bottomRank = initRank + numberGetRank;
                }
            }
            else
            {
                // Paging upward from topRank 37 requests 27 to 36 and moves topRank to 27. From
                // topRank 5 it requests only 1 to 4, so it never asks above rank 1. At rank 1
                // nothing is requested and the block is lifted directly.
                if (isTopAdd)
                {
                    if (topRank <= 1)
                    {
                        SceneManager.Instance.HideLoading();
                        isBlockCallAPI = false;
                    }
                    else if (topRank < numberGetRank)
                    {
                        challengeService.GetListGuildRanking(SeasonGetData, areaSelected, 1,
                            topRank - 1, res => { StartInitData(res, isTopAdd); });
                        topRank = 1;
                    }
                    else
                    {
                        challengeService.GetListGuildRanking(SeasonGetData, areaSelected,
                            topRank - numberGetRank,
                            topRank - 1, res => { StartInitData(res, isTopAdd); });
                        topRank = topRank - numberGetRank;
                    }
                }
                else
                {
                    // Paging downward from bottomRank 47 requests 47 to 56 and advances bottomRank
                    // to 57 before the result arrives. InitData steps it back if the page comes
                    // back empty.
                    challengeService.GetListGuildRanking(SeasonGetData, areaSelected, bottomRank,
                        bottomRank + numberGetRank - 1,
                        res => { StartInitData(res, isTopAdd); });
                    bottomRank = bottomRank + numberGetRank;
                }
            }
        }
    }

    /// <summary>
    /// Adds results one row per frame. A page above the list is walked backwards and each row is
    /// inserted at index 0, so 27 to 36 ends up in order in front of 37. Rows past maxRecordRank
    /// are skipped, not added.
    /// </summary>
    private IEnumerator InitData(List<AppData.GuildRanking> lstResult, bool isTopAdd)
    {
        if (isTopAdd)
        {
            if (lstResult.Count > 0)
            {
                SceneManager.Instance.ShowLoading(true, false);
            }

            for (int i = lstResult.Count - 1; i >= 0; i--)
            {
                if (lstGuildRanking.Count < maxRecordRank)
                {
                    lstGuildRanking.Insert(0, lstResult[i]);
                    yield return null;
                }
            }
        }
        else
        {
            if (lstResult.Count > 0)
            {
                SceneManager.Instance.ShowLoading(true, false);
            }
            else if (rankingType == ShowRankingTypeEnum.NEAR_ME)
            {
                bottomRank = bottomRank - numberGetRank;
            }

            for (int i = 0; i < lstResult.Count; i++)
            {
                if (lstGuildRanking.Count < maxRecordRank)
                {
                    lstGuildRanking.Add(lstResult[i]);
                    yield return null;
                }
            }
        }

        // After the first page, or after a non-empty page inserted above, the scrollbar is set
        // just under 1. OnValueChange then does not see the top edge (1 or above) and so does not
        // request another page above at once.
        if (!isFirstInitDone || (lstResult.Count > 0 && isTopAdd))
        {
            scrollBar.value = 0.9999f;
            isFirstInitDone = true;
        }

        // Paging stays blocked for another 0.3 seconds after the rows are added, and loading is
        // hidden then.
        StartCoroutine(DelayUnblockCallAPI());
    }

    private IEnumerator DelayUnblockCallAPI()
    {
        yield return new WaitForSeconds(0.3f);
        isBlockCallAPI = false;
        SceneManager.Instance.HideLoading();
    }

    private void OnCompleteGetMySeasonSuccess(AppData.UserHeroesChallengeSeasonInfo newData, bool isTopAdd)
    {
        MyGuildInfo = guildService.GetMyGuildInData();
        MySeasonInfo = newData;
        BindingMyData();
        GetListRankingByType(isTopAdd);
    }

    private void OnCompleteGetMySeasonFail(int code, string msg, bool isTopAdd)
    {
        // Timeout and connection errors show a retry message whose callback reruns GetMySeasonInfo
        // in the same direction. Other errors only hide loading.
        if (code == (int)Error.TIME_OUT || code == (int)Error.CONNECTION)
        {
            challengeService.ShowMessage(() => { GetMySeasonInfo(isTopAdd); });
        }
        else
        {
            SceneManager.Instance.HideLoading();
        }
    }

    private void StartInitData(List<AppData.GuildRanking> lstResult, bool isTopAdd)
    {
        
        // Receives each page from the service. An empty first page marks the tab as having no
        // ranking. Once the list is at maxRecordRank, no coroutine starts and the page is dropped.
        long currentTime = TimeHelper.CurrentTimeStamp();
        var currentSeason = challengeService.GetCurrentSeason();
        
        if (!isFirstInitDone && lstResult.Count <= 0)
        {
            IsHaveNoRanking = true;
            SceneManager.Instance.HideLoading();
        }

        IsLoadDone = true;
        if (lstGuildRanking.Count < maxRecordRank)
        {
            initDataCoroutine = StartCoroutine(InitData(lstResult, isTopAdd));
        }
        else
        {
            SceneManager.Instance.HideLoading();
        }

        // For the current season, NextUpdate shows the season end once it has passed. It shows a
        // placeholder when the service's previous cache time is 0 or less, and that cache time
        // otherwise.
        if (IsCurrentSeason)
        {
            if (currentSeason != null && currentTime > currentSeason.EndDate)
            {
                NextUpdate = TimeHelper.ConvertTickToDayTime(currentSeason.EndDate).ToString("MM/dd HH:mm");
            }
            else if (challengeService.PreviousTimeCacheRanking <= 0)
            {
                NextUpdate = "--/-- --:--";
            }
            else
            {
                NextUpdate = TimeHelper.ConvertTickToDayTime(challengeService.PreviousTimeCacheRanking)
                    .ToString("MM/dd HH:mm");
            }
        }
    }

    private void ResetTab()
    {
        // Returns every bound value and paging position to its empty state so a reopened tab
        // starts a fresh load. The ranking type and area get defaults that OnGuildRankingTabModule
        // then overwrites.
        lstGuildRanking.Clear();
        SeasonGetData = string.Empty;
        MyGuildRank = 0;
        MyGuildScore = 0;
        RankBinding = GameDefine.NONE_FIELD;
        MySeasonInfo = null;
        MyGuildInfo = null;
        StateRankingGuild = UpDownRankingEnum.NONE;
        IconRank = AppData.ArenaRanking.ArenaIconTop.NONE;
        isFirstInitDone = false;
        isBlockCallAPI = false;
        IsCurrentSeason = false;
        IsHaveNoRanking = false;
        IsNoGuild = false;
        IsLoadDone = false;
        rankingType = ShowRankingTypeEnum.TOP;
        areaSelected = GameDefine.AREA_ID_GLOBAL;
        topRank = 0;
        bottomRank = 0;
    }

    private void BindingMyData()
    {
        // Fills the own-guild summary only when MySeasonInfo is set. The global area uses the
        // season totals; other areas look up score (false) and rank (true) in GuildDetailAreaList.
        if (MySeasonInfo != null)
        {
            int oldServerRank = 0;

            if (areaSelected.Equals(GameDefine.AREA_ID_GLOBAL))
            {
                MyGuildScore = MySeasonInfo.TotalMyGuildScore;
                MyGuildRank = MySeasonInfo.CurrentGuildRank;
                oldServerRank = MySeasonInfo.OldGuildRank;
            }
            else
            {
                MyGuildScore = challengeService.FindInfoInArea(false, MySeasonInfo.GuildDetailAreaList, areaSelected);
                MyGuildRank = challengeService.FindInfoInArea(true, MySeasonInfo.GuildDetailAreaList, areaSelected);
            }

            // A rank of 0 or less displays as NONE_FIELD instead of a number.
            RankBinding = MyGuildRank <= 0 ? GameDefine.NONE_FIELD : MyGuildRank.ToString();
            IconRank = challengeService.GetIconRank(MyGuildRank);

            // The previous rank is read only for the global area, so the up or down state is
            // computed only for the current season in global. Otherwise it keeps the value set by
            // ResetTab.
            if (IsCurrentSeason && areaSelected.Equals(GameDefine.AREA_ID_GLOBAL))
            {
                StateRankingGuild = challengeService.CheckStateRanking(oldServerRank, MyGuildRank);
            }
        }
    }

    //use for scroll bar 
    public void OnValueChange()
    {
        // Ignores scroll events until the first page is shown and while a load is in progress.
        if (isBlockCallAPI || !isFirstInitDone)
        {
            return;
        }

        // A value of 0 or below requests the next page below. A value of 1 or above requests the
        // page above only while ranks above topRank remain. Both go through GetMySeasonInfo, so
        // the own-guild data can be refreshed first.
        if (scrollBar.value <= 0)
        {
            if (!string.IsNullOrEmpty(SeasonGetData))
            {
                GetMySeasonInfo();
            }
        }
        else if (scrollBar.value >= 1)
        {
            if (!string.IsNullOrEmpty(SeasonGetData))
            {
                if (topRank > 1)
                {
                    GetMySeasonInfo(true);
                }
            }
        }
    }

    public void StopCoroutineInit()
    {
        // Stopping by name only affects coroutines started through the string overload, so the
        // InitData run started with StartCoroutine(IEnumerator) is stopped through its handle.
        StopCoroutine(nameof(InitData));
        // The handle is cleared so a later call does not try to stop a coroutine that has already
        // ended.
        if (initDataCoroutine != null)
        {
            StopCoroutine(initDataCoroutine);
            initDataCoroutine = null;
        }
    }

    public void OnClickMyGuildDetail()
    {
        // The detail dialog opens only once the guild info has been loaded.
        if (MyGuildInfo != null)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_HEROES_CHALLENGE_GUILD_ACHIEVEMENT, null,
                MyGuildInfo.ConvertToGuildInfoCommon());
        }
    }
}
