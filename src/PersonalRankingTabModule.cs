/*
 * Drives the personal ranking tab of the heroes challenge ranking scene. It reads the ranking
 * type, area, tab and season from mainController, gets the player's own season info from the cache
 * or the service, and then loads ranking records page by page into lstPersonalRanking for the
 * bound list. OnPersonalRankingTab resets all state and starts the chain CheckAndSetData →
 * GetMySeasonInfo → GetListRankingByType → StartInitData → InitData, and the service callbacks
 * carry it forward. topRank and bottomRank track the window of ranks already requested, and
 * isFirstInitDone marks that the first page has arrived. isBlockCallAPI stops OnValueChange from
 * starting another request while one is still in flight or being inserted.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Foundation.Databinding.View;
using Foundation.Databinding.Model;

public class PersonalRankingTabModule : BaseContext
{
    #region Member
    [SerializeField]
    private AppData.UserHeroesChallengeSeasonInfo _mySeasonInfo;
    private AppData.UserInfoCommon _userDataInfoCommon;
    private AppData.ArenaRanking.ArenaIconTop _iconRank;
    private int _myScore;
    private int _myRank;
    private string _rankBinding;
    private UpDownRankingEnum _stateRankingUser;
    private bool _isCurrentSeason;
    private bool _isHaveNoRanking;
    private bool _isGuildMember;
    private bool _isShowSelectSeasonBtn;
    private bool _isLoadDone;
    private string _latestUpdate = string.Empty;
    private string _nextUpdate = string.Empty;
    private string _seasonGetData = string.Empty;
    private string _guildName = string.Empty;
    private string _guildMark = string.Empty;

    /// <summary>
    /// Source of the ranking type, area, current tab, season key and current-season flag that
    /// OnPersonalRankingTab copies at each tab start, so it must be assigned before that call.
    /// </summary>
    public SceneHeroesChallengeRankingViewModel mainController;

    //Xử lý tăng giảm kích thước khi không có đồng hồ
    public RectTransform scrollRectMain;
    public LayoutElement listLayoutElement;
    /// <summary>
    /// Base size of the list area. Awake overwrites it with 640x556, and CheckAndSetData adds
    /// HEIGHT_TIME_UPDATE to its height when the update-time row is hidden.
    /// </summary>
    public Vector2 sizeScrollMain = Vector2.zero;

    public ScrollRect scrollRect;
    public Scrollbar scrollBar;

    /// <summary>
    /// Height given back to the list when the update-time row is hidden for a past season, e.g. 556
    /// + 49 = 605.
    /// </summary>
    private const float HEIGHT_TIME_UPDATE = 49.0f;
    /// <summary>
    /// Fallbacks for the page size and the record cap, used when the config is null or its value is
    /// zero or negative.
    /// </summary>
    private const int MAX_LOAD_PER_SCROLL = 10;
    private const int MAX_RECORD_RANKING = 200;

    private ShowRankingTypeEnum rankingType = ShowRankingTypeEnum.TOP;
    private string areaSelected = GameDefine.AREA_ID_GLOBAL;
    private bool isGlobal = true;

    /// <summary>
    /// Page size for each ranking request, and the most rows lstPersonalRanking may hold. Both are
    /// reloaded from config on every tab start.
    /// </summary>
    private int numberGetRank = 10;
    private int maxRecordRank = 200;

    /// <summary>
    /// Ranks already requested. topRank is the first rank of the window, and bottomRank is the rank
    /// where the next downward page starts in NEAR_ME mode. Upward paging happens only while
    /// topRank is above 1.
    /// </summary>
    private int topRank = 0;
    private int bottomRank = 0;

    /// <summary>
    /// Stays false until InitData finishes its first batch. While false, GetListRankingByType
    /// requests an initial page and OnValueChange ignores scrolling.
    /// </summary>
    private bool isFirstInitDone = false;
    /// <summary>
    /// Set when a request starts. Cleared by DelayUnblockCallAPI after rows are inserted, by the
    /// nothing-above branch in GetListRankingByType, or by ResetTab.
    /// </summary>
    private bool isBlockCallAPI = false;
    /// <summary>
    /// Handle of the running InitData, kept so StopCoroutineInit can stop it.
    /// </summary>
    private Coroutine initDataCoroutine;

    #endregion Member
    #region Property
    /// <summary>
    /// Resolved through SF on every access, not stored.
    /// </summary>
    private HeroesChallengeService challengeService
    {
        get
        {
            return SF.Get<HeroesChallengeService>();
        }
    }

    /// <summary>
    /// Read again on every access and may be null, which OnPersonalRankingTab checks before reading
    /// its limits.
    /// </summary>
    private AppData.HeroesChallengeConfig challengeConfig
    {
        get
        {
            return SF.Get<MasterAppSettingService>().GetConfig<AppData.HeroesChallengeConfig>();
        }
    }

    /// <summary>
    /// Thông tin season của bản thân
    /// </summary>
    public AppData.UserHeroesChallengeSeasonInfo MySeasonInfo
    {
        get
        {
            return _mySeasonInfo;
        }
        set
        {
            _mySeasonInfo = value;
            // NotifyProperty sends the new value under this name to bound views. Every bound
            // property below uses the same pattern.
            NotifyProperty("MySeasonInfo", value);
        }
    }

    /// <summary>
    /// Thông tin của bản thân
    /// </summary>
    public AppData.UserInfoCommon UserDataInfoCommon
    {
        get
        {
            return _userDataInfoCommon;
        }
        set
        {
            _userDataInfoCommon = value;
            NotifyProperty("UserDataInfoCommon", value);
        }
    }

    /// <summary>
    /// Icon của bản thân
    /// </summary>
    public AppData.ArenaRanking.ArenaIconTop IconRank
    {
        get
        {
            return _iconRank;
        }
        set
        {
            _iconRank = value;
            NotifyProperty("IconRank", value);
        }
    }

    /// <summary>
    /// Số điểm của bản thân
    /// </summary>
    public int MyScore
    {
        get
        {
            return _myScore;
        }
        set
        {
            _myScore = value;
            NotifyProperty("MyScore", value);
        }
    }

    /// <summary>
    /// Xếp hạng của bản thân
    /// </summary>
    public int MyRank
    {
        get
        {
            return _myRank;
        }
        set
        {
            _myRank = value;
            NotifyProperty("MyRank", value);
        }
    }

    /// <summary>
    /// Rank để bind data
    /// </summary>
    public string RankBinding
    {
        get
        {
            return _rankBinding;
        }
        set
        {
            _rankBinding = value;
            NotifyProperty("RankBinding", value);
        }
    }

    /// <summary>
    /// Trạng thái thứ hạng so với trước đó của bản thân (up/down)
    /// </summary>
    public UpDownRankingEnum StateRankingUser
    {
        get
        {
            return _stateRankingUser;
        }
        set
        {
            _stateRankingUser = value;
            NotifyProperty("StateRankingUser", value);
        }
    }


    /// <summary>
    /// Luôn luôn là season mới nhất:
    /// Khi false: ẩn thông tin của bản thân và ẩn time update
    /// Khi true: hiện thông tin
    /// </summary>
    public bool IsCurrentSeason
    {
        get
        {
            return _isCurrentSeason;
        }
        set
        {
            _isCurrentSeason = value;
            NotifyProperty("IsCurrentSeason", value);
        }
    }
    /// <summary>
    /// Thời gian bắt đầu - kết thúc season
    /// </summary>
    public string LatestUpdate
    {
        get
        {
            return _latestUpdate;
        }
        set
        {
            _latestUpdate = value;
            NotifyProperty("LatestUpdate", value);
        }
    }

    /// <summary>
    /// Thời gian Update tuần kế tiếp
    /// </summary>
    public string NextUpdate
    {
        get
        {
            return _nextUpdate;
        }
        set
        {
            _nextUpdate = value;
            NotifyProperty("NextUpdate", value);
        }
    }

    /// <summary>
    /// Ẩn hiện refresh data
    /// </summary>
    public bool IsHaveNoRanking
    {
        get
        {
            return _isHaveNoRanking;
        }
        set
        {
            _isHaveNoRanking = value;
            NotifyProperty("IsHaveNoRanking", value);
        }
    }

    /// <summary>
    /// ƯSeason đã lấy dữ liệu
    /// </summary>
    public string SeasonGetData
    {
        get
        {
            return _seasonGetData;
        }
        set
        {
            _seasonGetData = value;
            NotifyProperty("SeasonGetData", value);
        }
    }

    /// <summary>
    /// Trạng thái khi click vào:
    /// False: Chuyển sang guild
    /// True: Không làm gì cả
    /// </summary>
    public bool IsGuildMember
    {
        get
        {
            return _isGuildMember;
        }
        set
        {
            _isGuildMember = value;
            NotifyProperty("IsGuildMember", value);
        }
    }

    /// <summary>
    /// Tên guild
    /// </summary>
    public string GuildName
    {
        get
        {
            return _guildName;
        }
        set
        {
            _guildName = value;
            NotifyProperty("GuildName", value);
        }
    }

    /// <summary>
    /// Guild mark
    /// </summary>
    public string GuildMark
    {
        get
        {
            return _guildMark;
        }
        set
        {
            _guildMark = value;
            NotifyProperty("GuildMark", value);
        }
    }

    /// <summary>
    /// Hiện nút xem kỷ lục
    /// </summary>
    public bool IsShowSelectSeasonBtn
    {
        get
        {
            return _isShowSelectSeasonBtn;
        }
        set
        {
            _isShowSelectSeasonBtn = value;
            NotifyProperty("IsShowSelectSeasonBtn", value);
        }
    }

    /// <summary>
    /// Load dữ liệu xong
    /// </summary>
    public bool IsLoadDone
    {
        get
        {
            return _isLoadDone;
        }
        set
        {
            _isLoadDone = value;
            NotifyProperty("IsLoadDone", value);
        }
    }

    /// <summary>
    /// Area and global/guild choice of the current tab start. They are read-only here and change
    /// only in OnPersonalRankingTab and ResetTab.
    /// </summary>
    public string AreaSelected
    {
        get
        {
            return areaSelected;
        }
    }

    public bool IsGlobal
    {
        get
        {
            return isGlobal;
        }
    }
    #endregion Prop

    /// <summary>
    /// Bound ranking rows kept in rank order as pages arrive: upward pages are inserted at index 0
    /// and downward pages are appended. InitData stops adding rows once maxRecordRank is reached.
    /// </summary>
    public ObservableCollection<AppData.PersonalRanking> lstPersonalRanking = new ObservableCollection<AppData.PersonalRanking>();

    protected override void Awake()
    {
        base.Awake();
        // Fixed base size of the list area. It replaces any value set on sizeScrollMain in the
        // inspector.
        sizeScrollMain = new Vector2(640.0f, 556.0f);
    }

    #region method trong scene
    /// <summary>
    /// Bắt đầu Tab
    /// </summary>
    public void OnPersonalRankingTab()
    {
        //Hiển thị loading
        SceneManager.Instance.ShowLoading(true,true);

        //ResetTab
        ResetTab();

        // These are copied only after ResetTab, because ResetTab puts them back to TOP, the global
        // area and global scope.
        rankingType = mainController.RankingShowType;
        areaSelected = mainController.AreaTypeSelect;
        // Only the PERSONAL_IN_GUILD tab ranks inside the guild; every other tab is global.
        isGlobal = mainController.CurrentTab != RankingTabEnum.PERSONAL_IN_GUILD ? true : false;

        // An empty season key makes CheckAndSetData show the no-ranking state without calling the
        // API.
        SeasonGetData = mainController.SeasonGetData;
        IsCurrentSeason = mainController.IsCurrentSeason;


        //Get config
        if (challengeConfig != null && challengeConfig.RecordRankingPerGet > 0)
        {
            // Page size comes from config; zero or negative falls back to MAX_LOAD_PER_SCROLL
            // (10).
            numberGetRank = challengeConfig.RecordRankingPerGet;
        }
        else
        {
            numberGetRank = MAX_LOAD_PER_SCROLL;
        }

        if (challengeConfig != null && challengeConfig.LimitGetRecordRanking > 0)
        {
            // Same rule for the record cap, which falls back to MAX_RECORD_RANKING (200).
            maxRecordRank = challengeConfig.LimitGetRecordRanking;
        }
        else
        {
            maxRecordRank = MAX_RECORD_RANKING;
        }
        CheckAndSetData();
    }
    /// <summary>
    /// Check mùa và lấy data
    /// </summary>
    private void CheckAndSetData()
    {
        //Bind data guild
        BindingGuildData();

        //Hiện thị nút chọn season
        List<AppData.MasterHeroesChallenge> lstSeasons = challengeService.GetListRecentSeasons(3);
        // The season selector shows only when at least two of the recent seasons (requested with
        // 3) exist. A null list keeps it hidden.
        IsShowSelectSeasonBtn = false;
        if (lstSeasons != null)
        {
            IsShowSelectSeasonBtn = lstSeasons.Count >= 2;
        }

        //Trường hợp đang chốt TOP/ THÔNG BÁO KẾT QUẢ
        //Lấy data --> Hiển thị thông tin update
        bool isIgnoreGetApi = false;
        // While the current season is in STATISTIC_TIME, no ranking request is made. The tab shows
        // the no-ranking state, and NextUpdate shows the season end below.
        if (IsCurrentSeason)
        {
            ArenaSeasonTime currentSeasonTime = challengeService.GetHeroesChallengeSeasonTime();
            if (currentSeasonTime == ArenaSeasonTime.STATISTIC_TIME)
            {
                isIgnoreGetApi = true;
            }
        }

        //Call lấy thông tin my data
        if (!isIgnoreGetApi)
        {
            if (!string.IsNullOrEmpty(SeasonGetData))
            {
                SceneManager.Instance.ShowLoading(true, false);
                // Starts the fetch chain. false means the first page loads downward from the start
                // of the window.
                GetMySeasonInfo(false);
            }
            else
            {
                //Ẩn loading
                SceneManager.Instance.HideLoading();
                // With no season key there is nothing to query, so the empty state is shown and
                // loading is marked done.
                IsHaveNoRanking = true;
                IsLoadDone = true;
            }
        }
        else
        {
            //Ẩn loading
            SceneManager.Instance.HideLoading();
            IsHaveNoRanking = true;
            IsLoadDone = true;
        }

        //Hiển thị thời gian update
        AppData.MasterHeroesChallenge currentSeason = challengeService.FindMasterChallengeSeason(SeasonGetData);
        //Hiển thị time update nếu là current season
        if (currentSeason != null && IsCurrentSeason)
        {
            // NextUpdate is set here only when the API is skipped. Otherwise StartInitData sets it
            // once the list response arrives.
            if (isIgnoreGetApi)
            {
                NextUpdate = TimeHelper.ConvertTickToDayTime(currentSeason.EndDate).ToString("MM/dd HH:mm");
            }
            // Start and end are formatted as month/day and placed into the
            // GACHI_NOTICE_START_TIME_DETAIL format.
            string startSeasonTime = TimeHelper.ConvertTickToDayTime(currentSeason.StartDate).ToString("MM/dd");
            string endSeasonTime = TimeHelper.ConvertTickToDayTime(currentSeason.EndDate).ToString("MM/dd");
            LatestUpdate = string.Format(GameDefine.GACHI_NOTICE_START_TIME_DETAIL, startSeasonTime, endSeasonTime);
        }

        //Resize nếu cần thiết
        if (!IsCurrentSeason)
        {
            // Past seasons hide the update-time row, so the list grows by its height: 556 + 49 =
            // 605 with the Awake size.
            scrollRectMain.sizeDelta = new Vector2(sizeScrollMain.x, sizeScrollMain.y + HEIGHT_TIME_UPDATE);
            listLayoutElement.preferredHeight = sizeScrollMain.y + HEIGHT_TIME_UPDATE;
        }
        else
        {
            // The current season goes back to the base size, which undoes any growth from an
            // earlier tab start on the same component.
            scrollRectMain.sizeDelta = sizeScrollMain;
            listLayoutElement.preferredHeight = sizeScrollMain.y;
        }
    }

    /// <summary>
    /// Lấy thông tin season của bản thân
    /// </summary>
    private void GetMySeasonInfo(bool isTopAdd = false)
    {
        // Blocks scroll paging for the whole chain, including the own-info request that may come
        // before the ranking request.
        isBlockCallAPI = true;

        MySeasonInfo = challengeService.FindHeroesChallengeInfoCache(SeasonGetData);
        // Goes to the server when nothing is cached, or when the service reports IsIntervalCache
        // while the current season is shown. Because && binds tighter than ||, the cache flag
        // counts only for the current season.
        if (MySeasonInfo == null || challengeService.IsIntervalCache && IsCurrentSeason)
        {
            //Lấy thông tin của bản thân
            challengeService.GetMySeasonInfo(SeasonGetData, (data) =>
            {
                // On success the own data is bound and then the ranking page is requested in the
                // same direction.
                OnCompleteGetMySeasonSuccess(data, isTopAdd);
            }, (error, message) =>
            {
                // On failure OnCompleteGetMySeasonFail may offer a retry that reruns this method
                // with the same direction.
                OnCompleteGetMySeasonFail(error, message, isTopAdd);
            });
        }
        else
        {
            // When the cache is used, own data is bound only before the first page has loaded.
            // Later scroll pages reuse it without binding again.
            if (!isFirstInitDone)
            {
                BindingMyData();
            }
            GetListRankingByType(isTopAdd);
        }

    }

    /// <summary>
    /// Lấy danh sách ranking theo từng loại
    /// </summary>
    /// <param name="isTopAdd"></param>
    private void GetListRankingByType(bool isTopAdd = false)
    {
        isBlockCallAPI = true;

        // When the service reports IsIntervalCache for the current season, the window, the
        // first-load flag and the list are all reset, so the branches below request a fresh first
        // page.
        if (challengeService.IsIntervalCache && IsCurrentSeason)
        {
            topRank = 0;
            bottomRank = 0;
            isFirstInitDone = false;
            lstPersonalRanking.Clear();
        }


        if (rankingType == ShowRankingTypeEnum.TOP)
        {
            if (!isFirstInitDone)
            {
                // First TOP page covers ranks 1..numberGetRank, e.g. 1..10 with the default size.
                challengeService.GetListPersonalRanking(isGlobal, SeasonGetData, areaSelected, 1, numberGetRank, (res) =>
                {
                    StartInitData(res, isTopAdd);
                }, null);
                // These are set as soon as the request is issued, before the callback arrives.
                // bottomRank then points just past the page, e.g. 11.
                topRank = 1;
                bottomRank = topRank + numberGetRank;
            }
            else
            {
                // Later TOP pages continue after the last rank actually held, e.g. last rank 10
                // requests 11..20. An empty list starts again at 1. topRank stays 1 in TOP mode,
                // so only downward paging happens.
                AppData.PersonalRanking lastData = lstPersonalRanking.LastOrDefault();
                if (lastData != null)
                {
                    bottomRank = lastData.CurrentRank + 1;
                }
                else
                {
                    bottomRank = 1;
                }
                challengeService.GetListPersonalRanking(isGlobal, SeasonGetData, areaSelected, bottomRank, bottomRank + numberGetRank - 1, (res) =>
                {
                    StartInitData(res, isTopAdd);
                }, null);
            }
        }
        else if (rankingType == ShowRankingTypeEnum.NEAR_ME)
        {
            if (!isFirstInitDone)
            {
                int myRank = this.MyRank;
                // NEAR_ME with no rank (0 or less) falls back to the top page.
                if (myRank <= 0)
                {
                    challengeService.GetListPersonalRanking(isGlobal, SeasonGetData, areaSelected, 1, numberGetRank, (res) =>
                    {
                        StartInitData(res, isTopAdd);
                    }, null);
                    topRank = 1;
                    bottomRank = topRank + numberGetRank;
                }
                else
                {
                    // The window starts at the player's own rank, e.g. rank 57 with a page of 10
                    // requests 57..66, with topRank 57 and bottomRank 67.
                    challengeService.GetListPersonalRanking(isGlobal, SeasonGetData, areaSelected, myRank, myRank + numberGetRank - 1, (res) =>
                    {
                        StartInitData(res, isTopAdd);
                    }, null);
                    topRank = myRank;
                    bottomRank = myRank + numberGetRank;
                }
            }
            else
            {
                if (isTopAdd)
                {
                    // Already at rank 1 there is nothing above to fetch, so paging is simply
                    // unblocked and loading hidden.
                    if (topRank <= 1)//Khong lam gi ca
                    {
                        SceneManager.Instance.HideLoading();
                        isBlockCallAPI = false;
                    }
                    else if (topRank < numberGetRank)
                    {
                        // When less than a full page lies above, everything from 1 up is fetched,
                        // e.g. topRank 5 requests 1..4 and topRank becomes 1.
                        challengeService.GetListPersonalRanking(isGlobal, SeasonGetData, areaSelected, 1, topRank - 1, (res) =>
                        {
                            StartInitData(res, isTopAdd);
                        }, null);
                        topRank = 1;
                    }
                    else
                    {
                        // A full page above is fetched, e.g. topRank 57 with a page of 10 requests
                        // 47..56 and topRank becomes 47.
                        challengeService.GetListPersonalRanking(isGlobal, SeasonGetData, areaSelected, topRank - numberGetRank, topRank - 1, (res) =>
                        {
                            StartInitData(res, isTopAdd);
                        }, null);
                        topRank = topRank - numberGetRank;
                    }
                }
                else
                {
                    // Downward page from bottomRank, e.g. 67..76, after which bottomRank moves to
                    // 77. InitData moves it back if the page comes back empty.
                    challengeService.GetListPersonalRanking(isGlobal, SeasonGetData, areaSelected, bottomRank, bottomRank + numberGetRank - 1, (res) =>
                    {
                        StartInitData(res, isTopAdd);
                    }, null);
                    bottomRank = bottomRank + numberGetRank;
                }
            }
        }

    }

    /// <summary>
    /// Load dữ liệu vào list
    /// </summary>
    /// <param name="lstResult"></param>
    /// <param name="isTopAdd"></param>
    /// <returns></returns>
    private IEnumerator InitData(List<AppData.PersonalRanking> lstResult, bool isTopAdd)
    {
        // An upward page is walked from its end while each row is inserted at index 0, so the
        // order stays ascending, e.g. 47..56 ends with 47 at the top.
        if (isTopAdd)
        {
            if (lstResult.Count > 0)
            {
                SceneManager.Instance.ShowLoading(true, false);
            }
            for (int i = lstResult.Count - 1; i >= 0; i--)
            {
                // Once the list holds maxRecordRank rows, the remaining rows of the page are
                // skipped rather than added.
                if (lstPersonalRanking.Count < maxRecordRank)
                {
                    lstPersonalRanking.Insert(0, lstResult[i]);
                    // One row per frame, so a large page is spread over several frames.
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
            else
            {
                if (rankingType == ShowRankingTypeEnum.NEAR_ME)
                {
                    bottomRank = bottomRank - numberGetRank;//Do start tu 0 nen do sau + 1, nếu không có record thì giảm lại
                }
            }
            for (int i = 0; i < lstResult.Count; i++)
            {
                if (lstPersonalRanking.Count < maxRecordRank)
                {
                    lstPersonalRanking.Add(lstResult[i]);
                    yield return null;
                }
            }
        }

        // setup scroll bar position.
        if (!isFirstInitDone || (lstResult.Count > 0 && isTopAdd))
        {
            // Puts the scrollbar just under 1.0, the value at which OnValueChange requests an
            // upward page, so this jump does not trigger one. The first batch, and any non-empty
            // upward batch, mark the first load as done.
            scrollBar.value = 0.9999f;
            isFirstInitDone = true;
        }
        //Đợi 1 lúc để set flag isBlockCallAPI về false
        if (lstResult.Count > 0)
        {
            // After rows arrive, paging stays blocked for another 0.3 seconds. An empty page
            // unblocks with no wait.
            StartCoroutine(DelayUnblockCallAPI(0.3f));
        }
        else
        {
            StartCoroutine(DelayUnblockCallAPI(0.0f));
        }
    }

    /// <summary>
    /// Mở call api sau thời gian chờ
    /// </summary>
    /// <param name="delay"></param>
    /// <returns></returns>
    private IEnumerator DelayUnblockCallAPI(float delay)
    {
        // Also hides the loading overlay that InitData or the earlier steps showed.
        yield return new WaitForSeconds(delay);
        isBlockCallAPI = false;
        SceneManager.Instance.HideLoading();
    }

    /// <summary>
    /// Lấy season info thành công
    /// </summary>
    /// <param name="newData"></param>
    /// <param name="isTopAdd"></param>
    private void OnCompleteGetMySeasonSuccess(AppData.UserHeroesChallengeSeasonInfo newData, bool isTopAdd)
    {
        MySeasonInfo = newData;
        // Binding comes before the list request so that MyRank is already set when NEAR_ME uses it
        // to choose the window.
        BindingMyData();
        GetListRankingByType(isTopAdd);
    }

    /// <summary>
    /// Load fail
    /// </summary>
    /// <param name="code"></param>
    /// <param name="msg"></param>
    private void OnCompleteGetMySeasonFail(int code, string msg, bool isTopAdd)
    {
        // Timeouts and connection errors get a retry through the service's message, which reruns
        // GetMySeasonInfo in the same direction. Any other error only hides loading.
        if (code == (int)Error.TIME_OUT || code == (int)Error.CONNECTION)
        {
            challengeService.ShowMessage(() => { GetMySeasonInfo(isTopAdd); });
        }
        else
        {
            SceneManager.Instance.HideLoading();
        }

    }

    private void StartInitData(List<AppData.PersonalRanking> lstResult, bool isTopAdd)
    {
        //Thời gian hiện tại
        long curTime = TimeHelper.CurrentTimeStamp();
        AppData.MasterHeroesChallenge currentSeason = challengeService.GetCurrentSeason();

        // An empty first response switches to the no-ranking state.
        if (!isFirstInitDone && lstResult.Count <= 0)
        {
            IsHaveNoRanking = true;
            SceneManager.Instance.HideLoading();
        }
        // Set on every response, including empty ones.
        IsLoadDone = true;


        //Load dữ liệu
        if (lstPersonalRanking.Count < maxRecordRank)
        {
            initDataCoroutine = StartCoroutine(InitData(lstResult, isTopAdd));
        }
        else
        {
            SceneManager.Instance.HideLoading();
        }


        //Hiển thị thời gian update gần nhất
        if (IsCurrentSeason)
        {
            // For the current season, NextUpdate shows the season end once that time has passed.
            // It shows a placeholder when the service has no previous cache time (0 or less), and
            // otherwise shows that cache time.
            if (currentSeason != null && curTime > currentSeason.EndDate)
            {
                NextUpdate = TimeHelper.ConvertTickToDayTime(currentSeason.EndDate).ToString("MM/dd HH:mm");
            }
            else if (challengeService.PreviousTimeCacheRanking <= 0)
            {
                NextUpdate = "--/-- --:--";
            }
            else
            {
                NextUpdate = TimeHelper.ConvertTickToDayTime(challengeService.PreviousTimeCacheRanking).ToString("MM/dd HH:mm");
            }
        }
    }

    /// <summary>
    ///Reset tab 
    /// </summary>
    private void ResetTab()
    {
        // The season key is cleared here too. OnPersonalRankingTab sets it again from
        // mainController right after.
        lstPersonalRanking.Clear();
        SeasonGetData = string.Empty;

        //reset dữ liệu
        MySeasonInfo = null;
        UserDataInfoCommon = null;
        MyRank = 0;
        MyScore = 0;
        RankBinding = GameDefine.NONE_FIELD;
        StateRankingUser = UpDownRankingEnum.NONE;
        IconRank = AppData.ArenaRanking.ArenaIconTop.NONE;
        // The paging flags are reset so the next load is treated as a first load.
        isFirstInitDone = false;
        isBlockCallAPI = false;
        IsCurrentSeason = false;
        IsHaveNoRanking = false;
        IsLoadDone = false;
        rankingType = ShowRankingTypeEnum.TOP;
        areaSelected = GameDefine.AREA_ID_GLOBAL;
        isGlobal = true;

        topRank = 0;
        bottomRank = 0;

    }

    /// <summary>
    /// Bind thong tin guild
    /// </summary>
    private void BindingGuildData()
    {
        // IsGuildMember follows whether the player has a guild. Name and mark are left unchanged
        // when there is none.
        AppData.UserGuild guildData = SF.Get<GuildService>().GetMyGuildInData();
        if(guildData != null) 
        {
            IsGuildMember = true;
            GuildName = guildData.Name;
            GuildMark = guildData.MarkIconId;
        }
        else
        {
            IsGuildMember = false;
        }
    }

    private void BindingMyData()
    {

        // The user info from the season data is preferred when it carries an Id; otherwise the
        // local user info is used.
        if (MySeasonInfo != null && MySeasonInfo.UserCommon != null && !string.IsNullOrEmpty(MySeasonInfo.UserCommon.Id))
        {
            UserDataInfoCommon = MySeasonInfo.UserCommon;
        }
        else
        {
            UserDataInfoCommon = SF.Get<UserInfoService>().FindOne().UserInfoCommon;
        }

        if (MySeasonInfo != null)
        {
            // prevRank stays 0 for a specific area, because only the whole-area totals carry an
            // old rank.
            int prevRank = 0;
            if (isGlobal)
            {
                if (areaSelected.Equals(GameDefine.AREA_ID_GLOBAL))
                {
                    MyScore = MySeasonInfo.TotalPersonGlobalScore;
                    MyRank = MySeasonInfo.CurrentPersonalGlobalRank;
                    prevRank = MySeasonInfo.OldPersonalGlobalRank;
                }
                else
                {
                    // For a specific area, FindInfoInArea is called with false for the score and
                    // true for the rank.
                    MyScore = challengeService.FindInfoInArea(false, MySeasonInfo.PersonalGlobalDetailAreaList, areaSelected);
                    MyRank = challengeService.FindInfoInArea(true, MySeasonInfo.PersonalGlobalDetailAreaList, areaSelected);
                }
            }
            else
            {
                if (areaSelected.Equals(GameDefine.AREA_ID_GLOBAL))
                {
                    MyScore = MySeasonInfo.TotalPersonalInGuildScore;
                    MyRank = MySeasonInfo.CurrentPersonalGuildRank;
                    prevRank = MySeasonInfo.OldPersonalGuildRank;
                }
                else
                {
                    MyScore = challengeService.FindInfoInArea(false, MySeasonInfo.PersonalGuildDetailAreaList, areaSelected);
                    MyRank = challengeService.FindInfoInArea(true, MySeasonInfo.PersonalGuildDetailAreaList, areaSelected);
                }
            }
            // A rank of 0 or less shows NONE_FIELD; e.g. 12 shows "12".
            RankBinding = MyRank <= 0 ? GameDefine.NONE_FIELD : MyRank.ToString();
            IconRank = challengeService.GetIconRank(MyRank);

            //So sánh thoát hạng
            if (IsCurrentSeason && areaSelected.Equals(GameDefine.AREA_ID_GLOBAL))
            {
                StateRankingUser = challengeService.CheckStateRanking(prevRank, MyRank);
            }
        }
    }

    /// <summary>
    /// Call khi value thay đổi
    /// </summary>
    public void OnValueChange()
    {
        // Scrolling is ignored while a request is running or before the first page has loaded.
        if (isBlockCallAPI || !isFirstInitDone)
        {
            return;
        }

        // The bottom end (value 0) loads the next page downward. The top end (value 1) loads
        // upward only while ranks remain above topRank. Both go through GetMySeasonInfo, so own
        // info may be fetched again first.
        if (scrollBar.value <= 0.0f)
        {
            if (!string.IsNullOrEmpty(SeasonGetData))
            {
                GetMySeasonInfo();
            }

        }
        else if (scrollBar.value >= 1.0f)
        {
            if (!string.IsNullOrEmpty(SeasonGetData) && topRank > 1)
            {
                GetMySeasonInfo(true);
            }
        }
    }

    /// <summary>
    /// Stop coroutine
    /// </summary>
    public void StopCoroutineInit() {
        // InitData is started through an IEnumerator, so it is stopped through the handle kept
        // when it was started.
        if (initDataCoroutine != null)
        {
            StopCoroutine(initDataCoroutine);
            initDataCoroutine = null;
        }
    }

    /// <summary>
    /// Mở dialog thành tích cá nhân của bản thân
    /// </summary>
    public void OnClickMyPersonalDetail() {
        // Does nothing until UserDataInfoCommon has been bound.
        if (UserDataInfoCommon != null)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_HEROES_CHALLENGE_PERSONAL_ACHIEVEMENT, null, UserDataInfoCommon);
        }
    }
    #endregion Method
}
