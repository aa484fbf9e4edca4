/*
 * Drives the arena ranking screen: it picks which season to show, pages ranking rows from
 * ArenaService into lstUserRanking as the user scrolls, and publishes bound properties for the
 * header, the user's own rank card and the empty state. PassParams or ReloadData first calls
 * ResetScene, then sets SeasonGetData and IsCurrentSeason, then calls CheckAndSetData, which
 * requests the first page through GetListRankingByType. Each response reaches StartInitData, which
 * refreshes the user's rank and starts the InitData coroutine to add rows one per frame.
 * DelayUnblockCallAPI then clears isBlockCallAPI, so OnValueChange can request the next page at
 * either end of the scrollbar. topRank, bottomRank, isFirstInitDone and rankingType are shared
 * paging state that ResetScene clears before a new season loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AppData;
using Foundation.Databinding.Model;
using UnityEngine;
using UnityEngine.UI;

public class SceneArenaRankingViewModel : SceneContext
{
    private ArenaService arenaService = SF.Get<ArenaService>();
    private ArenaOfflineService arenaOfflineService = SF.Get<ArenaOfflineService>();
    private UserInfoService userInfoService = SF.Get<UserInfoService>();

    // DATA Display
    [SerializeField] private ArenaRanking _curUserArena;
    /// <summary>
    /// User's own ranking row for SeasonGetData, read from arenaService.GetMyRank; null after
    /// ResetScene until StartInitData or CallBackUpdateMyRank loads it.
    /// </summary>
    public ArenaRanking CurUserArena
    {
        get { return _curUserArena; }
        set { _curUserArena = value; NotifyProperty("CurUserArena", value); }
    }

    private bool _isCurrentSeason;
    /// <summary>
    /// True only when SeasonGetData equals the id of arenaService's current season; it controls the
    /// rank-card refresh, the up/down state, NextUpdate and the list height.
    /// </summary>
    public bool IsCurrentSeason
    {
        get { return _isCurrentSeason; }
        set { _isCurrentSeason = value; NotifyProperty("IsCurrentSeason", value); }
    }

    private string _latestUpdate = string.Empty;
    public string LatestUpdate
    {
        get { return _latestUpdate; }
        set { _latestUpdate = value; NotifyProperty("LatestUpdate", value); }
    }

    private string _nextUpdate = string.Empty;
    public string NextUpdate
    {
        get { return _nextUpdate; }
        set { _nextUpdate = value; NotifyProperty("NextUpdate", value); }
    }

    private bool _isHaveNoRanking;
    public bool IsHaveNoRanking
    {
        get { return _isHaveNoRanking; }
        set { _isHaveNoRanking = value; NotifyProperty("IsHaveNoRanking", value); }
    }

    private string _seasonGetData = string.Empty;
    /// <summary>
    /// Id of the season whose ranking is shown, empty after ResetScene; an empty or null value
    /// makes CheckAndSetData show the empty state and makes OnValueChange do nothing.
    /// </summary>
    public string SeasonGetData
    {
        get { return _seasonGetData; }
        set { _seasonGetData = value; NotifyProperty("SeasonGetData", value); }
    }

    private bool _isShowSelectSeasonBtn;
    public bool IsShowSelectSeasonBtn
    {
        get { return _isShowSelectSeasonBtn; }
        set { _isShowSelectSeasonBtn = value; NotifyProperty("IsShowSelectSeasonBtn", value); }
    }

    private bool _isShowMVPBtn;
    public bool IsShowMVPBtn
    {
        get { return _isShowMVPBtn; }
        set { _isShowMVPBtn = value; NotifyProperty("IsShowMVPBtn", value); }
    }

    [SerializeField] private UpDownRankingEnum _stateRankingUser;
    public UpDownRankingEnum StateRankingUser
    {
        get { return _stateRankingUser; }
        set { _stateRankingUser = value; NotifyProperty("StateRankingUser", value); }
    }

    private string _iconClassUser = string.Empty;
    public string IconClassUser
    {
        get { return _iconClassUser; }
        set { _iconClassUser = value; NotifyProperty("IconClassUser", value); }
    }

    private UserMonster _friendMonsterBinding;
    /// <summary>
    /// Replaced only when null or when its Id differs from the rank card's friend monster, so an
    /// unchanged monster is not rebound.
    /// </summary>
    public UserMonster FriendMonsterBinding
    {
        get { return _friendMonsterBinding; }
        set { _friendMonsterBinding = value; NotifyProperty("FriendMonsterBinding", value); }
    }

    private bool _isGuildMember;
    public bool IsGuildMember
    {
        get { return _isGuildMember; }
        set { _isGuildMember = value; NotifyProperty("IsGuildMember", value); }
    }

    private string _guildName = string.Empty;
    public string GuildName
    {
        get { return _guildName; }
        set { _guildName = value; NotifyProperty("GuildName", value); }
    }

    private string _guildMark = string.Empty;
    public string GuildMark
    {
        get { return _guildMark; }
        set { _guildMark = value; NotifyProperty("GuildMark", value); }
    }
    /// <summary>
    /// Extra list height used for seasons that are not current, e.g. 605 + 55 = 660 with the
    /// BeforeLoad size.
    /// </summary>
    private const float HEIGHT_TIME_UPDATE = 55f;
    /// <summary>
    /// Fallback page size, used when the arena config has no positive NumberGetRanking.
    /// </summary>
    private const int MAX_LOAD_PER_SCROLL = 10;
    /// <summary>
    /// Base size of the scroll area; BeforeLoad sets it to 640 by 605 and CheckAndSetData sizes the
    /// list from it.
    /// </summary>
    public Vector2 sizeScrollMain = Vector2.zero;

    private ArenaConfig arenaConfig = SF.Get<MasterAppSettingService>().GetConfig<ArenaConfig>();
    private UserPreferenceService preferenceService = SF.Get<UserPreferenceService>();

    /// <summary>
    /// Rows requested per page; PassParams overwrites it from the config or with
    /// MAX_LOAD_PER_SCROLL.
    /// </summary>
    private int numberGetRank = 10;

    private bool _isLoadDone;
    /// <summary>
    /// Set once a page response is handled or the empty state is chosen; cleared by ResetScene and
    /// AfterHide.
    /// </summary>
    public bool IsLoadDone
    {
        get => _isLoadDone;
        set { _isLoadDone = value; NotifyProperty("IsLoadDone", value); }
    }

    private bool _isReadyShow;
    /// <summary>
    /// Set after InitData adds its rows or when CheckAndSetData picks the empty state; ReloadData
    /// sets it at once instead of waiting for rows.
    /// </summary>
    public override bool IsReadyShow => _isReadyShow;

    /// <summary>
    /// Most recent season's user record, used to choose between the master-league and main help
    /// pages.
    /// </summary>
    private UserArenaSeason UserLastSeason;
    /// <summary>
    /// False only until the first ResetScene, which skips moving the scrollbar on that call.
    /// </summary>
    private bool IsInitOneTime;

    protected override void Awake()
    {
        base.Awake();
        OnBtnBackClick += OnClickBack;
        // The loading overlay stays up until DelayUnblockCallAPI or a no-data branch of
        // CheckAndSetData hides it.
        SceneManager.Instance.ShowLoading();
    }

    public override void BeforeShow()
    {
        this.BackGround = arenaService.GetArenaBg();
        base.BeforeShow();
        UserGuild myGuild = SF.Get<GuildService>().GetMyGuildInData();
        // Guild name and mark are bound only when the user has a guild; otherwise only
        // IsGuildMember is cleared and the earlier text is left as it was.
        if (myGuild != null)
        {
            IsGuildMember = true;
            this.GuildName = myGuild.Name;
            this.GuildMark = myGuild.MarkIconId;
        }
        else
        {
            IsGuildMember = false;
        }
    }

    public override void BeforeLoad()
    {
        base.BeforeLoad();
        sizeScrollMain = new Vector2(640f, 605f);
    }

    /// <summary>
    /// Rows shown in the list, kept in ascending rank order; InitData never grows it past
    /// maxRecordRank.
    /// </summary>
    public ObservableCollection<ArenaRanking> lstUserRanking = new ObservableCollection<ArenaRanking>();

    private const int MAX_RECORD_RANKING = 200;
    /// <summary>
    /// Cap on rows held in lstUserRanking; PassParams replaces it with a positive config value or
    /// with MAX_RECORD_RANKING.
    /// </summary>
    private int maxRecordRank = 200;
    /// <summary>
    /// Load data based on params
    /// </summary>
    /// <param name="args">
    /// args[0] SeasonId
    /// </param>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        ResetScene();
        if (arenaConfig != null && arenaConfig.NumberGetRanking > 0)
        {
            numberGetRank = arenaConfig.NumberGetRanking;
        }
        else
        {
            numberGetRank = MAX_LOAD_PER_SCROLL;
        }

        if (arenaConfig != null && arenaConfig.MaxRecordRanking > 0)
        {
            maxRecordRank = arenaConfig.MaxRecordRanking;
        }
        else
        {
            maxRecordRank = MAX_RECORD_RANKING;
        }

        var currentSeason = arenaService.GetCurrentSeason();
        if (args != null && args.Length > 0)
        {
            SeasonGetData = args[0] as string;

            // With no current season, IsCurrentSeason keeps the false value set by ResetScene.
            if (currentSeason != null)
            {
                if (!currentSeason.Id.Equals(SeasonGetData))
                {
                    IsCurrentSeason = false;
                }
                else
                {
                    IsCurrentSeason = true;
                }
            }

            if (args.Length > 1)
            {
                rankingType = (ShowRankingTypeEnum) args[1];
            }
        }
        else
        {
            if (currentSeason != null)
            {
                SeasonGetData = currentSeason.Id;
                IsCurrentSeason = true;
            }
            else
            {
                // With no running season, fall back to the latest season; if there is none,
                // SeasonGetData stays empty and CheckAndSetData shows the empty state.
                var firstSeason = arenaService.GetRecentSeasons(1).FirstOrDefault();
                if (firstSeason != null)
                {
                    SeasonGetData = firstSeason.Id;
                    IsCurrentSeason = false;
                }
            }
        }

        this.CheckAndSetData();

        // UserLastSeason comes from the most recent season, whatever season is displayed.
        MasterArenaSeason lastRecentSeason = arenaService.GetRecentSeasons(1).FirstOrDefault();
        if (lastRecentSeason != null)
        {
            UserLastSeason = arenaService.FindById(lastRecentSeason.Id);
        }

        // Removing before adding keeps exactly one OnClickHelpBtn subscription however often
        // PassParams runs.
        OnBtnHelpClick -= OnClickHelpBtn;
        OnBtnHelpClick += OnClickHelpBtn;
        // The help page opens by itself only while the matching preference flag is false.
        if (UserLastSeason != null && UserLastSeason.IsMasterLeague)
        {
            if (!preferenceService.GetBool(GameDefine.HELP_BOX_ARENA_RANKING))
            {
                this.OnClickHelpBtn();
            }
        }
        else
        {
            if (!preferenceService.GetBool(GameDefine.HELP_BOX_ARENA_RANKING_MAIN))
            {
                this.OnClickHelpBtn();
            }
        }
    }

    public override void BeforeHide()
    {
        base.BeforeHide();
        // Stops OnValueChange from starting page requests while the screen is hidden; ResetScene
        // clears the flag on the next load.
        isBlockAPIAfterHide = true;
    }

    public override void AfterHide()
    {
        base.AfterHide();
        IsLoadDone = false;
    }

    /// <summary>
    /// Handles every page response. On the first page, or later once the current time reaches
    /// arenaService.NextTimeRanking for the current season, it reloads the rank card, the friend
    /// monster and the up/down state. In that case it also stores the rank with SetOldRank for the
    /// next comparison. It then updates the empty-state flags, queues the rows and refreshes
    /// NextUpdate.
    /// </summary>
    public void StartInitData(List<ArenaRanking> lstResult, bool isTopAdd)
    {
        var curTimeStamp = TimeHelper.CurrentTimeStamp();
        var season = arenaService.GetCurrentSeason();
        if (!isFirstInitDone || (curTimeStamp >= arenaService.NextTimeRanking && this.IsCurrentSeason))
        {
            CurUserArena = arenaService.GetMyRank(SeasonGetData);
            if (FriendMonsterBinding == null ||
                !CurUserArena.UserInfo.FriendMonster.Id.Equals(FriendMonsterBinding.Id))
            {
                FriendMonsterBinding =
                    CurUserArena != null ? CurUserArena.UserInfo.FriendMonster : null;
            }

            IconClassUser = userInfoService.FindOne().ClassIconId;

            CheckStateRanking();
            if (CurUserArena != null && IsCurrentSeason)
            {
                arenaService.SetOldRank(CurUserArena.ArenaRank);
            }
        }

        // Only the first page may switch to the empty state; an empty later page leaves the rows
        // already shown in place.
        if (!isFirstInitDone)
        {
            if (lstResult.Count <= 0)
            {
                IsShowMVPBtn = false;
                IsHaveNoRanking = true;
            }
            else if (lstResult.Count > 0)
            {
                IsShowMVPBtn = true;
                IsHaveNoRanking = false;
            }
        }
        else
        {
            if (lstResult.Count > 0)
            {
                IsShowMVPBtn = true;
                IsHaveNoRanking = false;
            }
        }

        this.IsLoadDone = true;

        // Once the list holds maxRecordRank rows no coroutine starts, so isBlockCallAPI stays set
        // and OnValueChange requests nothing more until the next reset.
        if (lstUserRanking.Count < maxRecordRank)
        {
            StartCoroutine(InitData(lstResult, isTopAdd));
        }

        if (IsCurrentSeason)
        {
            // After the season's end date, NextUpdate shows the end date; otherwise it shows
            // PreviousTimeCacheRanking, or a dash placeholder when that value is not positive.
            if (season != null && curTimeStamp > season.EndDate)
            {
                NextUpdate = TimeHelper.ConvertTickToDayTime(season.EndDate).ToString("MM/dd HH:mm");
            }
            else
            {
                if (arenaService.PreviousTimeCacheRanking <= 0)
                {
                    NextUpdate = "--/-- --:--";
                }
                else
                {
                    NextUpdate = TimeHelper.ConvertTickToDayTime(arenaService.PreviousTimeCacheRanking)
                        .ToString("MM/dd HH:mm");
                }
            }
        }
    }

    /// <summary>
    /// Adds one row per frame, yielding after each insert, and checks the cap before every row, so
    /// a page can be cut short. Top pages are walked from the last item backwards and each row is
    /// inserted at index 0: for ranks 47 to 56, rank 56 goes in first and rank 47 ends at the top,
    /// which keeps ascending order.
    /// </summary>
    private IEnumerator InitData(List<ArenaRanking> lstResult, bool isTopAdd)
    {
        if (isTopAdd)
        {
            if (lstResult.Count > 0)
            {
                SceneManager.Instance.ShowLoading();
            }

            for (int i = lstResult.Count - 1; i >= 0; i--)
            {
                if (lstUserRanking.Count < maxRecordRank)
                {
                    lstUserRanking.Insert(0, lstResult[i]);
                    yield return null;
                }
            }
        }
        else
        {
            if (lstResult.Count > 0)
            {
                SceneManager.Instance.ShowLoading();
            }
            else
            {
                // An empty bottom page in NEAR_ME mode undoes the bottomRank advance made when it
                // was requested, e.g. 77 back to 67 with a page size of 10, so the next scroll
                // asks for the same range again.
                if (rankingType == ShowRankingTypeEnum.NEAR_ME)
                {
                    bottomRank = bottomRank - numberGetRank;
                }
            }

            for (int i = 0; i < lstResult.Count; i++)
            {
                if (lstUserRanking.Count < maxRecordRank)
                {
                    lstUserRanking.Add(lstResult[i]);
                    yield return null;
                }
            }
        }

        _isReadyShow = true;

        // The code treats scrollbar value 1 as the top, and OnValueChange loads upward at 1 or
        // more, so 0.9999 holds the view at the top without meeting that condition.
        // isFirstInitDone is set only here, which keeps OnValueChange idle until the first page is
        // in place.
        if (!isFirstInitDone || (lstResult.Count > 0 && isTopAdd))
        {
            scrollBar.value = 0.9999f;
            isFirstInitDone = true;
        }

        StartCoroutine(DelayUnblockCallAPI());
    }

    /// <summary>
    /// Keeps paging blocked for 0.1 seconds after rows are added, so scroll events in that window
    /// start no request.
    /// </summary>
    private IEnumerator DelayUnblockCallAPI()
    {
        yield return new WaitForSeconds(0.1f);
        isBlockCallAPI = false;
        SceneManager.Instance.HideLoading();
    }

    #region ANIM_LIST

    public RectTransform scrollRectMain;
    public LayoutElement listLayoutElement;
    public ScrollRect scrollRect;
    public Scrollbar scrollBar;

    /// <summary>
    /// Requests more rows when the scrollbar reaches an end: at 0 the next page below, at 1 the
    /// page above, the latter only while topRank is above 1. Nothing happens while a request is
    /// running, before the first page, after hiding, or with no season selected.
    /// </summary>
    public void OnValueChange()
    {
        if (isBlockCallAPI || !isFirstInitDone || isBlockAPIAfterHide)
        {
            return;
        }

        if (scrollBar.value <= 0)
        {
            if (!string.IsNullOrEmpty(this.SeasonGetData))
            {
                GetListRankingByType();
            }
        }
        else if (scrollBar.value >= 1)
        {
            if (!string.IsNullOrEmpty(this.SeasonGetData))
            {
                if (this.topRank > 1)
                {
                    GetListRankingByType(true);
                }
            }
        }
    }

    #endregion ANIM_LIST

    /// <summary>
    /// Both dialogs get ReloadData as their callback, and ReloadData reads the callback parameters
    /// as a season id, then a ranking type.
    /// </summary>
    public void OnShowDialogSeasonChoice()
    {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_ARENA_SELECT_SEASON_RANKING, DialogContext.CreateCallBacks(null, ReloadData), FromSceneTypeEnum.SCENE_ARENA_RANKING, this.rankingType);
    }

    public void OnShowDialogMVPRanking()
    {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_ARENA_SELECT_RANKING, DialogContext.CreateCallBacks(null, ReloadData), SeasonGetData, FromSceneTypeEnum.SCENE_ARENA_RANKING);
    }

    /// <summary>
    /// Same season choice as PassParams, for a pick made in a dialog, but it leaves the config
    /// values and help button alone and sets _isReadyShow at once instead of after the first rows.
    /// </summary>
    public void ReloadData(params object[] paramObj)
    {
        this.ResetScene();

        this._isReadyShow = true;

        var currentSeason = arenaService.GetCurrentSeason();
        if (paramObj != null && paramObj.Length > 0)
        {
            this.SeasonGetData = paramObj[0] as string;
            if (currentSeason != null)
            {
                if (currentSeason.Id != this.SeasonGetData)
                {
                    this.IsCurrentSeason = false;
                }
                else
                {
                    this.IsCurrentSeason = true;
                }
            }

            if (paramObj.Length > 1)
            {
                rankingType = (ShowRankingTypeEnum) paramObj[1];
            }
        }
        else
        {
            if (currentSeason != null)
            {
                this.SeasonGetData = currentSeason.Id;
                this.IsCurrentSeason = true;
            }
            else
            {
                var firstSeason = arenaService.GetRecentSeasons(1).FirstOrDefault();
                if (firstSeason != null)
                {
                    this.SeasonGetData = firstSeason.Id;
                    this.IsCurrentSeason = false;
                }
            }
        }

        this.CheckAndSetData();
    }

    /// <summary>
    /// Shows the season picker when at least two of the three most recent seasons exist. It then
    /// requests the first page, or shows the empty state and hides the loading overlay when the
    /// current season is in STATISTIC_TIME or there is no season id. It also sets the header title,
    /// the season date range and the list height.
    /// </summary>
    private void CheckAndSetData()
    {
        var lastestSeasons = arenaService.GetRecentSeasons(3);

        this.IsShowSelectSeasonBtn = false;
        this.IsShowMVPBtn = false;
        if (lastestSeasons != null)
        {
            this.IsShowSelectSeasonBtn = lastestSeasons.Count >= 2;
        }

        bool isShowNoDataNotice = false;
        if (this.IsCurrentSeason)
        {
            ArenaSeasonTime seasonTime = arenaService.GetArenaSeasonTime();
            if (seasonTime == ArenaSeasonTime.STATISTIC_TIME)
            {
                isShowNoDataNotice = true;
                IsShowMVPBtn = false;
            }
        }

        if (!isShowNoDataNotice)
        {
            if (!string.IsNullOrEmpty(this.SeasonGetData))
            {
                SceneManager.Instance.ShowLoading();
                this.GetListRankingByType();
            }
            else
            {
                SceneManager.Instance.HideLoading();
                this.IsHaveNoRanking = true;
                this._isReadyShow = true;
                IsLoadDone = true;
            }
        }
        else
        {
            SceneManager.Instance.HideLoading();
            this.IsHaveNoRanking = true;
            this._isReadyShow = true;
            IsLoadDone = true;
        }

        // Here NextUpdate is set only in the statistic period; otherwise StartInitData fills it
        // when a page arrives.
        var season = arenaService.FindMasterArenaSeason(this.SeasonGetData);
        if (season != null)
        {
            this.title = season.Title + GameDefine.HEADER_ARENA_RANKING;
            if (IsCurrentSeason)
            {
                if (isShowNoDataNotice)
                {
                    NextUpdate = TimeHelper.ConvertTickToDayTime(season.EndDate).ToString("MM/dd HH:mm");
                }

                string fromStr = TimeHelper.ConvertTickToDayTime(season.StartDate).ToString("MM/dd");
                string endStr = TimeHelper.ConvertTickToDayTime(season.EndDate).ToString("MM/dd");
                LatestUpdate = string.Format(GameDefine.GACHI_NOTICE_START_TIME_DETAIL, fromStr, endStr);
            }
        }
        else
        {
            this.title = GameDefine.HEADER_ARENA_RANKING;
        }

        this.ChangeHeaderName(this.title);

        // Non-current seasons extend the list by HEIGHT_TIME_UPDATE, e.g. 605 + 55 = 660 with the
        // BeforeLoad size; the current season uses the base height.
        if (!IsCurrentSeason)
        {
            scrollRectMain.sizeDelta = new Vector2(
                sizeScrollMain.x,
                sizeScrollMain.y + HEIGHT_TIME_UPDATE);

            listLayoutElement.preferredHeight = sizeScrollMain.y + HEIGHT_TIME_UPDATE;
        }
        else
        {
            scrollRectMain.sizeDelta = sizeScrollMain;
            listLayoutElement.preferredHeight = sizeScrollMain.y;
        }
    }

    /// <summary>
    /// True from the moment a page request starts until DelayUnblockCallAPI clears it, so
    /// OnValueChange starts no second request in the meantime.
    /// </summary>
    private bool isBlockCallAPI = false;

    /// <summary>
    /// Issues the next ranking request for the current mode and moves topRank and bottomRank to
    /// match. TOP mode loads ranks 1 to numberGetRank first, then each bottom page starts one rank
    /// after the last row held. NEAR_ME mode first asks for a 0 to 0 range and continues in
    /// CallBackUpdateMyRank; later pages move up from topRank or down from bottomRank.
    /// </summary>
    private void GetListRankingByType(bool isTopAdd = false)
    {
        this.isBlockCallAPI = true;

        if (this.rankingType == ShowRankingTypeEnum.TOP)
        {
            if (!isFirstInitDone)
            {
                arenaService.GetListRanking(this.SeasonGetData, 1, numberGetRank,
                    (res) =>
                    {
                        StartInitData(res, isTopAdd);
                    });

                this.topRank = 1;
                this.bottomRank = this.topRank + numberGetRank;
            }
            else
            {
                // bottomRank is rebuilt from the last row instead of kept as a counter: a last
                // rank of 20 requests 21 to 30 with a page size of 10.
                var bottomItem = lstUserRanking.LastOrDefault();
                if (bottomItem != null)
                {
                    this.bottomRank = bottomItem.ArenaRank + 1;
                }
                else
                {
                    this.bottomRank = 1;
                }

                arenaService.GetListRanking(this.SeasonGetData, bottomRank, bottomRank + numberGetRank - 1,
                    (res) =>
                    {
                        StartInitData(res, isTopAdd);
                    });
            }
        }
        else if (this.rankingType == ShowRankingTypeEnum.NEAR_ME)
        {
            if (!isFirstInitDone)
            {
                arenaService.GetListRanking(this.SeasonGetData, 0, 0,
                    (res) =>
                    {
                        CallBackUpdateMyRank(res, isTopAdd);
                    });
            }
            else
            {
                if (isTopAdd) //call loadmore top
                {
                    // topRank 1 means rank 1 is already loaded; the block is released here because
                    // no response will come back to clear it.
                    if (this.topRank <= 1)
                    {
                        SceneManager.Instance.HideLoading();
                        this.isBlockCallAPI = false;
                        return;
                    }
                    else if (this.topRank < numberGetRank)
                    {
                        arenaService.GetListRanking(this.SeasonGetData, 1, this.topRank - 1,
                            (res) =>
                            {
                                StartInitData(res, isTopAdd);
                            });
                        this.topRank = 1;
                    }
                    else
                    {
                        // A full page remains above: topRank 57 with a page size of 10 requests 47
                        // to 56 and sets topRank to 47.
                        arenaService.GetListRanking(this.SeasonGetData,
                            this.topRank - numberGetRank, this.topRank - 1,
                            (res) =>
                            {
                                StartInitData(res, isTopAdd);
                            });

                        this.topRank = this.topRank - numberGetRank;
                    }
                }
                else if (!isTopAdd) // call loadmore bottom
                {
                    // bottomRank is the first rank not yet loaded: 67 requests 67 to 76 and then
                    // becomes 77.
                    arenaService.GetListRanking(this.SeasonGetData, this.bottomRank, this.bottomRank + numberGetRank - 1,
                        (res) =>
                        {
                            StartInitData(res, isTopAdd);
                        });

                    this.bottomRank = this.bottomRank + numberGetRank;
                }
            }
        }
    }

    /// <summary>
    /// Ignores the 0 to 0 response itself and reads the user's rank from arenaService, then starts
    /// the NEAR_ME list at that rank. A rank of 0 or less falls back to ranks 1 to numberGetRank. A
    /// rank of 57 with a page size of 10 requests 57 to 66 and sets topRank to 57 and bottomRank to
    /// 67.
    /// </summary>
    private void CallBackUpdateMyRank(List<ArenaRanking> result, bool isTopAdd)
    {
        this.CurUserArena = arenaService.GetMyRank(this.SeasonGetData);

        var myRank = this.CurUserArena != null ? this.CurUserArena.ArenaRank : 0;
        if (myRank <= 0) //enemy or no data ranking
        {
            arenaService.GetListRanking(this.SeasonGetData, 1, numberGetRank,
                (res) =>
                {
                    StartInitData(res, isTopAdd);
                });
            this.topRank = 1;
            this.bottomRank = 1 + this.numberGetRank;
        }
        else //my data
        {
            arenaService.GetListRanking(this.SeasonGetData, myRank, myRank + numberGetRank - 1,
                (res) =>
                {
                    StartInitData(res, isTopAdd);
                });
            this.topRank = myRank;
            this.bottomRank = myRank + this.numberGetRank;
        }
    }

    /// <summary>
    /// Set by InitData once the first page is added; it gates OnValueChange and decides whether
    /// StartInitData reloads the rank card and may show the empty state.
    /// </summary>
    private bool isFirstInitDone = false;

    /// <summary>
    /// Taken from the second parameter of PassParams or ReloadData; TOP pages down from rank 1,
    /// while NEAR_ME starts at the user's own rank.
    /// </summary>
    private ShowRankingTypeEnum rankingType = ShowRankingTypeEnum.TOP;
    /// <summary>
    /// Smallest rank requested so far in NEAR_ME mode; upward loading stops once it reaches 1.
    /// </summary>
    private int topRank = 0;
    /// <summary>
    /// In NEAR_ME mode, the next rank to request below the list; TOP mode recomputes it from the
    /// last row.
    /// </summary>
    private int bottomRank = 0;
    private bool isBlockAPIAfterHide = false;

    /// <summary>
    /// Returns all paging and display state to its starting values before a season loads.
    /// isFirstInitDone is cleared before the scrollbar moves, so OnValueChange ignores any change
    /// caused by that move.
    /// </summary>
    private void ResetScene()
    {
        this.lstUserRanking.Clear();
        isFirstInitDone = false;
        isBlockCallAPI = false;
        isBlockAPIAfterHide = false;
        this._isReadyShow = false;
        this.IsLoadDone = false;
        IsCurrentSeason = false;
        UserLastSeason = null;
        // The first reset only records that it ran; later resets move the scrollbar back to 1, the
        // top.
        if (IsInitOneTime)
        {
            scrollBar.value = 1f;
        }
        else
        {
            IsInitOneTime = true;
        }
        CurUserArena = null;
        FriendMonsterBinding = null;
        rankingType = ShowRankingTypeEnum.TOP;
        SeasonGetData = string.Empty;
        topRank = 0;
        bottomRank = 0;
    }

    /// <summary>
    /// Compares the stored old rank with the current one, where a smaller number is a better rank:
    /// old 12 and now 8 gives UP, old 8 and now 12 gives DOWN, and an equal rank stays EQUAL. A
    /// stored rank of 0 with a positive current rank counts as UP. NONE is used with no positive
    /// rank, a season that is not current, or REWARD_TIME, and a rank card without UserInfo stays
    /// EQUAL.
    /// </summary>
    public void CheckStateRanking()
    {
        StateRankingUser = UpDownRankingEnum.EQUAL;
        var seasonTime = arenaService.GetArenaSeasonTime();
        if (CurUserArena == null || CurUserArena.ArenaRank <= 0 || !IsCurrentSeason || seasonTime == ArenaSeasonTime.REWARD_TIME)
        {
            StateRankingUser = UpDownRankingEnum.NONE;
            return;
        }

        if (CurUserArena.UserInfo != null)
        {
            if (arenaService.GetOldRank() == 0)
            {
                if (CurUserArena.ArenaRank > 0)
                {
                    StateRankingUser = UpDownRankingEnum.UP;
                }
            }
            else
            {
                if (arenaService.GetOldRank() < CurUserArena.ArenaRank)
                {
                    StateRankingUser = UpDownRankingEnum.DOWN;
                }

                if (arenaService.GetOldRank() > CurUserArena.ArenaRank)
                {
                    StateRankingUser = UpDownRankingEnum.UP;
                }
            }
        }
    }

    /// <summary>
    /// Goes to the online mode scene if an online season is running, else to the offline scene if
    /// an offline season is running, else to my page; then plays the cancel sound if a SoundManager
    /// exists.
    /// </summary>
    public void OnClickBack()
    {
        var season = arenaService.GetCurrentSeason();
        if (season != null)
        {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_GACHI_MODE);
        }
        else
        {
            season = arenaOfflineService.GetCurrentSeason();
            if (season != null)
            {
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_GACHI_MODE_OFFLINE);
            }
            else
            {
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
            }
        }


        if (SoundManager._Instance != null)
        {
            SoundManager._Instance.PlayCancel();
        }
    }

    /// <summary>
    /// Opens the master-league help page only when the most recent season's user record is master
    /// league; otherwise it opens the main ranking help page, both built from the server URL, a
    /// page id and the web parameters.
    /// </summary>
    public void OnClickHelpBtn()
    {
        if (UserLastSeason != null && UserLastSeason.IsMasterLeague)
        {
            string url = String.Format("{0}/web/page?id={1}&{2}", SettingHelper.SERVER_URL, GameDefine.HELP_ARENA_RANKING, SettingHelper.WebParam());
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_WEB_VIEW, null, HelpViewModel.WebStaticType.HelpArenaRanking, url);
        }
        else
        {
            string url = String.Format("{0}/web/page?id={1}&{2}", SettingHelper.SERVER_URL, GameDefine.HELP_ARENA_RANKING_MAIN, SettingHelper.WebParam());
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_WEB_VIEW, null, HelpViewModel.WebStaticType.HelpArenaRankingMain, url);
        }
    }

    /// <summary>
    /// Passes CurUserArena, which may be null, straight to the achievement dialog.
    /// </summary>
    public void ShowCurUserAchievement()
    {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_ARENA_ACHIEVEMENT, null, CurUserArena);
    }

    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.HOME;
        }
    }
}
