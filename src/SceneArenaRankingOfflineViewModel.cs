/*
 * Shows a paged arena ranking for one season from the offline arena service, together with the
 * player's own rank, rank movement, guild and friend monster, and keeps the list filled as the
 * player scrolls. PassParams or ReloadData resets state and picks a season, then CheckAndSetData
 * sets buttons, header and layout before GetListRankingByType requests the first page. Each page
 * result goes to StartInitData, which refreshes the player's own entry and starts the InitData
 * coroutine that adds entries one per frame up to maxRecordRank. Scrolling calls OnValueChange,
 * which asks for the page above or below. The flags isFirstInitDone, isBlockCallAPI and
 * isBlockAPIAfterHide gate these requests, and topRank and bottomRank track the loaded window of
 * ranks.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Foundation.Databinding;
using Foundation.Databinding.Model;
using UnityEngine.UI;

public class SceneArenaRankingOfflineViewModel : SceneContext
{
    [SerializeField]
    private AppData.ArenaRanking _curUserArena;
    private bool _isCurrentSeason;
    public ObservableCollection<AppData.ArenaRanking> lstUserRanking = new ObservableCollection<AppData.ArenaRanking>();
    private ArenaService arenaService = SF.Get<ArenaService>();
    private ArenaOfflineService arenaOfflineService = SF.Get<ArenaOfflineService>();
    private UserInfoService userInfoService = SF.Get<UserInfoService>();

    private String _latestUpdate = String.Empty;
    private String _nextUpdate = String.Empty;
    private bool _isHaveNoRanking;
    private String _seasonGetData = String.Empty;
    private bool _isShowSelectSeasonBtn;
    private bool _isShowMVPBtn;

    public RectTransform scrollRectMain;
    public LayoutElement listLayoutElement;
    public Vector2 sizeScrollMain = Vector2.zero;
    /// <summary>
    /// Extra height given to the list area for a past season in CheckAndSetData, e.g. 605 + 55 =
    /// 660 with the size set in BeforeLoad.
    /// </summary>
    private const float HEIGHT_TIME_UPDATE = 55;

    //Seasonに更新時刻情報がないため、応急処置
    private AppData.ArenaConfig arenaConfig = SF.Get<MasterAppSettingService>().GetConfig<AppData.ArenaOfflineConfig>();
    /// <summary>
    /// Ranks per page request. PassParams replaces it with the config value when that is positive,
    /// otherwise with MAX_LOAD_PER_SCROLL.
    /// </summary>
    private int numberGetRank = 10;

    [SerializeField]
    private UpDownRankingEnum _stateRankingUser = UpDownRankingEnum.EQUAL;
    private AppData.UserMonster _friendMonsterBinding;

    private const int MAX_LOAD_PER_SCROLL = 10;
    private const int MAX_RECORD_RANKING = 200;

    // 本当の最大表示数
    private int maxRecordRank = 200;

    // Guild
    private bool _isGuildMember = false;
    private string _iconClassUser = String.Empty;
    private string _guildName = string.Empty;
    private string _guildMark = string.Empty;

    private bool _isLoadDone;

    // Prefence
    private UserPreferenceService preferenceService = SF.Get<UserPreferenceService>();

    /// <summary>
    /// Set once the first page has been added, or at once when there is nothing to show or
    /// ReloadData runs; ResetScene clears it.
    /// </summary>
    private bool _isReadyShow;
    public override bool IsReadyShow
    {
        get { return _isReadyShow; }
    }

    public AppData.ArenaRanking CurUserArena
    {
        get { return this._curUserArena; }
        set
        {
            this._curUserArena = value;
            NotifyProperty("CurUserArena", value);
        }
    }

    /// <summary>
    /// 現在表示しているシーズンが現在のシーズンかをチェックする。
    /// 現在のシーズンの場合は、SeasonIDがくっついてこないのでそれをチェックする
    /// </summary>
    public bool IsCurrentSeason
    {
        get { return this._isCurrentSeason; }
        set
        {
            this._isCurrentSeason = value;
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

    public bool IsShowMVPBtn
    {
        get { return _isShowMVPBtn; }
        set
        {
            _isShowMVPBtn = value;
            NotifyProperty("IsShowMVPBtn", value);
        }
    }

    public UpDownRankingEnum StateRankingUser
    {
        get { return this._stateRankingUser; }
        set
        {
            this._stateRankingUser = value;
            NotifyProperty("StateRankingUser", value);
        }
    }

    public string IconClassUser
    {
        get { return _iconClassUser; }
        set
        {
            _iconClassUser = value;
            NotifyProperty("IconClassUser", value);
        }
    }

    public AppData.UserMonster FriendMonsterBinding
    {
        get { return _friendMonsterBinding; }
        set
        {
            _friendMonsterBinding = value;
            NotifyProperty("FriendMonsterBinding", value);
        }
    }

    public bool IsGuildMember
    {
        get { return _isGuildMember; }
        set
        {
            _isGuildMember = value;
            NotifyProperty("IsGuildMember", value);
        }
    }

    public string GuildName
    {
        get { return _guildName; }
        set
        {
            _guildName = value;
            NotifyProperty("GuildName", value);
        }
    }

    public string GuildMark
    {
        get { return _guildMark; }
        set
        {
            _guildMark = value;
            NotifyProperty("GuildMark", value);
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

    protected override void Awake()
    {
        base.Awake();
        // OnClickBack picks the target scene from whichever service reports a running season.
        OnBtnBackClick += OnClickBack;
        // The loading overlay stays up until DelayUnblockCallAPI, the no-page-above case or a
        // no-data branch in CheckAndSetData hides it.
        SceneManager.Instance.ShowLoading(true);
    }
    public override void BeforeShow()
    {
        base.BeforeShow();

        // Check Guild
        AppData.UserGuild userGuild = SF.Get<GuildService>().GetMyGuildInData();
        // With no guild only IsGuildMember is cleared; GuildName and GuildMark keep whatever they
        // held before.
        if (userGuild != null)
        {
            IsGuildMember = true;
            GuildName = userGuild.Name;
            GuildMark = userGuild.MarkIconId;
        }
        else
        {
            IsGuildMember = false;
        }
    }

    public override void BeforeLoad()
    {
        base.BeforeLoad();
        // Base size of the list area; CheckAndSetData either uses it as is or adds
        // HEIGHT_TIME_UPDATE to its height.
        sizeScrollMain = new Vector2(640, 605);
        
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        // Clears the list, paging window and flags before anything is read, so each entry starts
        // from an empty list with the TOP ranking type.
        ResetScene();
        
        // Page size and list cap come from the config only when positive; e.g. NumberGetRanking 0
        // leaves 10 ranks per request.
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
    
        AppData.MasterArenaSeason curSeason = arenaOfflineService.GetCurrentSeason();
        // args[0] is the season id to show and optional args[1] a ShowRankingTypeEnum. When there
        // is no current season, IsCurrentSeason stays false as ResetScene left it.
        if (args != null && args.Length > 0)
        {
            SeasonGetData = args[0] as String;
            if (curSeason != null)
            {
                if (!curSeason.Id.Equals(SeasonGetData))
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
        else if (curSeason != null)
        {
            SeasonGetData = curSeason.Id;
            IsCurrentSeason = true;
        }
        else
        {
            // 現在のシーズンがなかった場合はひとつ前のシーズンを表示する
            AppData.MasterArenaSeason arenaSeason = arenaOfflineService.GetRecentSeasons(1).FirstOrDefault();
            if (arenaSeason != null)
            {
                SeasonGetData = arenaSeason.Id;
                IsCurrentSeason = false;
            }
        }

        // Runs after SeasonGetData and IsCurrentSeason are set, because both decide whether a
        // ranking request is made and how the header and list height look.
        CheckAndSetData();

        // The latest of the recent seasons decides, through its IsMasterLeague flag, which help
        // page applies here and in OnClickHelpBtn.
        AppData.MasterArenaSeason userLastSeasonStatus = arenaOfflineService.GetRecentSeasons(1).FirstOrDefault();
        if (userLastSeasonStatus != null)
        {
            UserLastSeason = arenaOfflineService.FindById(userLastSeasonStatus.Id);
        }

        // Removed before being added on every PassParams call, so entering the scene more than
        // once keeps a single handler.
        OnBtnHelpClick -= OnClickHelpBtn;
        OnBtnHelpClick += OnClickHelpBtn;
        // The help dialog opens by itself when the preference flag for the matching help page is
        // false.
        if (UserLastSeason != null && UserLastSeason.IsMasterLeague)
        {
            if (
                !preferenceService.GetBool(GameDefine.HELP_BOX_ARENA_RANKING))
            {
                OnClickHelpBtn();
            }
        }
        else
        {
            if (
                !preferenceService.GetBool(GameDefine.HELP_BOX_ARENA_RANKING_MAIN))
            {
                OnClickHelpBtn();
            }
        }
    }

    public override void BeforeHide()
    {
        base.BeforeHide();
		// Stops OnValueChange from requesting more pages while the scene is leaving; ResetScene
		// clears the flag on the next entry.
		isBlockAPIAfterHide = true;
    }

    public override void AfterHide()
	{
		base.AfterHide ();
		IsLoadDone = false;
    }

    /// <summary>
    /// TOP pages downward from rank 1; NEAR_ME starts at the player's own rank and can page both up
    /// and down.
    /// </summary>
    private ShowRankingTypeEnum rankingType;
    /// <summary>
    /// In NEAR_ME mode these hold the first loaded rank and the rank after the last requested one;
    /// in TOP mode bottomRank is recomputed from the last list entry before each request.
    /// </summary>
    private int topRank = 0;
    private int bottomRank = 0;

    /// <summary>
    ///共通化して他ページでも使えるようにする
    /// </summary>
    public void StartInitData(List<AppData.ArenaRanking> lstResult,bool isTopAdd)
    {
        // currentTick is read once, so the refresh test and the NextUpdate choice below use the
        // same time.
        long currentTick = TimeHelper.CurrentTimeStamp();
		AppData.MasterArenaSeason currentSeason = arenaOfflineService.GetCurrentSeason();

		// The player's own entry is loaded with the first page, and later only for the current
		// season once NextTimeRanking has passed.
		if (!isFirstInitDone || (currentTick >= arenaOfflineService.NextTimeRanking && IsCurrentSeason))
		{
            CurUserArena = arenaOfflineService.GetMyRank(SeasonGetData);

            // The friend monster is reassigned only when none is bound yet or its id differs from
            // the bound one.
            if (FriendMonsterBinding == null || !this.CurUserArena.UserInfo.FriendMonster.Id.Equals(FriendMonsterBinding.Id))
            {
                FriendMonsterBinding = CurUserArena != null ? this.CurUserArena.UserInfo.FriendMonster : null;
            }
            // Check Icon User
            IconClassUser= this.userInfoService.FindOne().ClassIconId;

            // CheckStateRanking reads the stored old rank, so it runs before the current rank is
            // passed to SetOldRank.
            CheckStateRanking();
			if (CurUserArena != null && IsCurrentSeason )
			{
				arenaOfflineService.SetOldRank(CurUserArena.ArenaRank);
			}
		}

        // An empty first page marks the season as having no ranking; a later empty page leaves
        // both flags as they are, and any non-empty page shows the MVP button.
        if (!isFirstInitDone && lstResult.Count <= 0)
        {
            IsShowMVPBtn = false;
            IsHaveNoRanking = true;
        }
        else if(lstResult.Count > 0)
        {
            IsShowMVPBtn = true;
            IsHaveNoRanking = false;
        }
        
		IsLoadDone = true;

        // Once the list holds maxRecordRank entries, further pages are dropped and InitData is not
        // started, so isBlockCallAPI is not cleared and scrolling requests no more pages.
        if (lstUserRanking.Count < maxRecordRank)
        {
            StartCoroutine(InitData(lstResult,isTopAdd));
        }

        // For the current season NextUpdate shows the season end once it has passed, a placeholder
        // when no cache time is known, and otherwise PreviousTimeCacheRanking.
        if (IsCurrentSeason)
        {
            if (currentSeason != null && currentTick > currentSeason.EndDate)
            {
                NextUpdate = TimeHelper.ConvertTickToDayTime(currentSeason.EndDate).ToString("MM/dd HH:mm");
            }
            else if (arenaOfflineService.PreviousTimeCacheRanking <= 0)
            {
                NextUpdate = "--/-- --:--";
            }
            else
            {
                NextUpdate = TimeHelper.ConvertTickToDayTime(arenaOfflineService.PreviousTimeCacheRanking).ToString("MM/dd HH:mm");
            }
        }
    }

    /// <summary>
    ///共通化して他ページでも使えるようにする
    /// </summary>
    IEnumerator InitData(List<AppData.ArenaRanking> lstResult, bool isTopAdd)
    {
        // Top pages are inserted from their last entry at index 0, so the page keeps its order:
        // ranks 47..56 go in as 56, 55, ... 47, leaving 47 first.
        if (isTopAdd)
        {
            //Add from on top
            if (lstResult.Count > 0)
            {
                SceneManager.Instance.ShowLoading(true);
            }
            for (int i = lstResult.Count - 1; i >= 0; i--)
            {
                if (lstUserRanking.Count < maxRecordRank)
                {
                    lstUserRanking.Insert(0, lstResult[i]);
                    yield return null;// Chờ item add hoàn thành trước khi insert item phía dưới
                }
            }
        }
        else
        {
            //Add from on bottom
            if (lstResult.Count > 0)
            {
                SceneManager.Instance.ShowLoading(true);
            }
            else
            {
                // An empty NEAR_ME bottom page undoes the advance made in GetListRankingByType,
                // e.g. bottomRank 77 back to 67, so the next scroll asks for the same ranks again.
                if (rankingType == ShowRankingTypeEnum.NEAR_ME)
                {
                    bottomRank = bottomRank - numberGetRank;
                }
            }
            for (int i = 0; i < lstResult.Count; i++)
            {
                // The cap is checked for each entry, so a page that would cross maxRecordRank is
                // cut short.
                if (lstUserRanking.Count < maxRecordRank)
                {
                    lstUserRanking.Add(lstResult[i]);
                    yield return null;// Chờ item add hoàn thành trước khi insert item phía dưới
                }
            }
        }

        _isReadyShow = true;
        // The scrollbar is set just below 1 after the first page and after each non-empty top
        // page; OnValueChange needs at least 1 to ask for the page above, so this position alone
        // does not request one.
        if (!isFirstInitDone || (lstResult.Count > 0 && isTopAdd))
        {
            scrollBar.value = 0.9999f;
            this.isFirstInitDone = true;
        }
        // Requests stay blocked for 0.1 seconds after the last entry is added, then
        // DelayUnblockCallAPI lifts the block and hides the loading overlay.
        StartCoroutine(DelayUnblockCallAPI());
    }
    IEnumerator DelayUnblockCallAPI()
    {
        yield return new WaitForSeconds(0.1f);
        this.isBlockCallAPI = false;
        SceneManager.Instance.HideLoading();
    }
    /// <summary>
    /// A scrollbar value of 0 or less requests the page below; 1 or more requests the page above,
    /// only while ranks above topRank remain. Nothing is requested before the first page, during a
    /// request or after BeforeHide.
    /// </summary>
    public void OnValueChange()
    {
        if (isBlockCallAPI || !this.isFirstInitDone || this.isBlockAPIAfterHide)
        {
            return;
        }
        if (scrollBar.value <= 0)
        {
            if (!String.IsNullOrEmpty(SeasonGetData))
            {
                GetListRankingByType();
            }
        }
        else if (scrollBar.value >= 1)
        {
            if (!String.IsNullOrEmpty(SeasonGetData) && topRank > 1)
            {
                GetListRankingByType(true);
            }
        }
    }
    /// <summary>
    /// The chosen season comes back through ReloadData2.
    /// </summary>
    public void OnShowDialogSeasonChoice()
    {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_ARENA_SELECT_SEASON_RANKING, DialogContext.CreateCallBacks(null, ReloadData2), new object[] { FromSceneTypeEnum.SCENE_ARENA_RANKING, rankingType });
    }

    public void OnShowDialogMVPRanking()
    {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_ARENA_SELECT_RANKING, DialogContext.CreateCallBacks(null, ReloadData), new object[] { SeasonGetData, FromSceneTypeEnum.SCENE_ARENA_RANKING });
    }

    /// <summary>
    /// Switches to a fresh ranking scene with only the season id, so PassParams runs again and the
    /// ranking type returns to TOP.
    /// </summary>
    public void ReloadData2(params object[] paramObj)
    {
        if (paramObj != null && paramObj.Length > 0)
        {
            SeasonGetData = paramObj[0] as String;

            SceneManager.Instance.SwitchState(ContextEnum.SCENE_ARENA_RANKING, new object[] { SeasonGetData });
        }
    }

    /// <summary>
    /// Reloads in place with the season and optional ranking type from the MVP dialog, choosing the
    /// season as PassParams does but leaving page size, list cap and help state as they are.
    /// </summary>
    public void ReloadData(params object[] paramObj)
    {
        ResetScene();
        _isReadyShow = true;
        AppData.MasterArenaSeason curSeason = arenaOfflineService.GetCurrentSeason();
        if (paramObj != null && paramObj.Length > 0)
        {
            SeasonGetData = paramObj[0] as String;
            if (curSeason != null)
            {
                if (curSeason.Id != SeasonGetData)
                {
                    IsCurrentSeason = false;
                }
                else
                {
                    IsCurrentSeason = true;
                }
            }

            if (paramObj.Length > 1)
            {
                rankingType = (ShowRankingTypeEnum)paramObj[1];
            }
        }
        else if (curSeason != null)
        {
            SeasonGetData = curSeason.Id;
            IsCurrentSeason = true;
        }
        else
        {
            // 現在のシーズンがなかった場合はひとつ前のシーズンを表示する
            AppData.MasterArenaSeason arenaSeason = arenaOfflineService.GetRecentSeasons(1).FirstOrDefault();
            if (arenaSeason != null)
            {
                SeasonGetData = arenaSeason.Id;
                IsCurrentSeason = false;
            }
        }

        CheckAndSetData();
    }

    void CheckAndSetData()
    {
        // 振り返りできるシーズンの数を計算して、何回閲覧できるかかんがえる
        List<AppData.MasterArenaSeason> lstSeason = arenaService.GetRecentSeasons(3);
        IsShowSelectSeasonBtn = false;
        IsShowMVPBtn = false;
        if (lstSeason != null)
        {
            IsShowSelectSeasonBtn = lstSeason.Count >= 2;
        }

        bool isRewardTime = false;
        // During STATISTIC_TIME of the current season no ranking is requested and the screen shows
        // the no-ranking state.
        if (IsCurrentSeason)
        {
            ArenaSeasonTime arenaTimeStatus = arenaOfflineService.GetArenaSeasonTime();
            if (arenaTimeStatus == ArenaSeasonTime.STATISTIC_TIME)
            {
                isRewardTime = true;
                IsShowMVPBtn = false;
            }
        }

        // Without a season id there is nothing to request, so the overlay is hidden and the
        // no-ranking state is set right away.
        if (isRewardTime == false)
        {
            // レートを取得する
            if (!String.IsNullOrEmpty(SeasonGetData))
            {
                SceneManager.Instance.ShowLoading(true);
                GetListRankingByType();
            }
            else
            {
                //No Data to show
                SceneManager.Instance.HideLoading();
                IsHaveNoRanking = true;
                _isReadyShow = true;
                IsLoadDone = true;
            }
        }
        else
        {
            //No Data to show
            SceneManager.Instance.HideLoading();
            IsHaveNoRanking = true;
            _isReadyShow = true;
            IsLoadDone = true;
        }

        // The current season shows its start and end dates in LatestUpdate, and NextUpdate gets
        // the end date during STATISTIC_TIME; a season id with no master record falls back to the
        // generic ranking header.
        AppData.MasterArenaSeason MasterArenaSeason = arenaOfflineService.FindMasterArenaSeason(SeasonGetData);
        if (MasterArenaSeason != null)
        {
            if (IsCurrentSeason)
            {
                if (isRewardTime)
                {
                    NextUpdate = TimeHelper.ConvertTickToDayTime(MasterArenaSeason.EndDate).ToString("MM/dd HH:mm");
                }

                string startFormat = TimeHelper.ConvertTickToDayTime(MasterArenaSeason.StartDate).ToString("MM/dd");
                string endFormat = TimeHelper.ConvertTickToDayTime(MasterArenaSeason.EndDate).ToString("MM/dd");
                LatestUpdate = string.Format(GameDefine.GACHI_NOTICE_START_TIME_DETAIL, startFormat, endFormat);
            }
        }
        else
        {
            title = GameDefine.HEADER_ARENA_RANKING;
        }

        ChangeHeaderName(title);

        
        // Past seasons make the list area HEIGHT_TIME_UPDATE taller; the current season uses
        // sizeScrollMain as is.
        if (!IsCurrentSeason)
        {
            scrollRectMain.sizeDelta = new Vector2(sizeScrollMain.x, sizeScrollMain.y + HEIGHT_TIME_UPDATE);
            listLayoutElement.preferredHeight = sizeScrollMain.y + HEIGHT_TIME_UPDATE;
        }
        else
        {
            scrollRectMain.sizeDelta = sizeScrollMain;
            listLayoutElement.preferredHeight = sizeScrollMain.y;
        }
    }

    public ScrollRect scrollRect;
    public Scrollbar scrollBar;
    /// <summary>
    /// isFirstInitDone is set by InitData after the first page; isBlockCallAPI is set at each
    /// request and cleared by DelayUnblockCallAPI or when no page above is left;
    /// isBlockAPIAfterHide is set by BeforeHide.
    /// </summary>
    private bool isFirstInitDone = false;
    private bool isBlockCallAPI = false;
    private bool isBlockAPIAfterHide = false;
    /// <summary>
    /// Requests the next page for rankingType, with isTopAdd choosing the page above instead of
    /// below. isBlockCallAPI is set first so scrolling cannot start a second request meanwhile.
    /// </summary>
    private void GetListRankingByType(bool isTopAdd = false)
    {
        this.isBlockCallAPI = true;
        if(rankingType == ShowRankingTypeEnum.TOP)
        {
            //Top
			if (!this.isFirstInitDone)
			{
				// The first TOP page is ranks 1 to numberGetRank, e.g. 1..10, giving topRank 1 and
				// bottomRank 11.
				arenaOfflineService.GetListRanking(SeasonGetData, 1, numberGetRank, (List<AppData.ArenaRanking> res) =>
				{
					StartInitData(res, isTopAdd);
				});
				topRank = 1;
				bottomRank = topRank + numberGetRank;//topRank = 1 dau tien
			}
			else
			{
				// Later TOP pages start right after the last listed rank: a last rank of 10 asks
				// for 11..20.
				AppData.ArenaRanking temp = this.lstUserRanking.LastOrDefault();
				if (temp != null)
					bottomRank = temp.ArenaRank + 1;
				else
					bottomRank = 1;
				arenaOfflineService.GetListRanking(SeasonGetData, bottomRank, bottomRank + numberGetRank - 1, (List<AppData.ArenaRanking> res) =>
				{
					StartInitData(res, isTopAdd);
				});
			}
        }
        else if(rankingType == ShowRankingTypeEnum.NEAR_ME)
        {
            //Near me
            if (!this.isFirstInitDone)
            {
                // The first NEAR_ME request uses the range 0..0; its result is not used, and
                // CallBackUpdateMyRank then requests the real page at the player's rank.
                arenaOfflineService.GetListRanking(SeasonGetData, 0, 0, (List<AppData.ArenaRanking> res) =>
                {
                    CallBackUpdateMyRank(res, isTopAdd);
                });
            }
            else if(isTopAdd)
            {   
                // At rank 1 there is nothing above, so the block and overlay are lifted here,
                // since no callback will do it.
                if (topRank <= 1)
                {
                    SceneManager.Instance.HideLoading();
                    this.isBlockCallAPI = false;
                    return;
                }
                else if (topRank < numberGetRank)
                {
                    // With fewer ranks above than a page, the rest up to rank 1 is loaded: topRank
                    // 5 asks for 1..4 and topRank becomes 1.
                    arenaOfflineService.GetListRanking(SeasonGetData, 1, topRank - 1, (List<AppData.ArenaRanking> res) =>
                    {
                        StartInitData(res, isTopAdd);
                    });
                    topRank = 1;
                }
                else
                {
                    // Otherwise a full page above is loaded: topRank 57 with 10 per page asks for
                    // 47..56 and moves topRank to 47.
                    arenaOfflineService.GetListRanking(SeasonGetData, topRank - numberGetRank, topRank - 1, (List<AppData.ArenaRanking> res) =>
                    {
                        StartInitData(res, isTopAdd);
                    });
                    topRank = topRank - numberGetRank;
                }
            }
            else if (!isTopAdd)
            {
                // bottomRank advances before the result arrives: 67 asks for 67..76 and becomes
                // 77; InitData steps it back if the page is empty.
                arenaOfflineService.GetListRanking(SeasonGetData, bottomRank, bottomRank + numberGetRank - 1, (List<AppData.ArenaRanking> res) =>
                {
                    StartInitData(res, isTopAdd);
                });
                bottomRank = bottomRank + numberGetRank;
            }
        }
    }

    /// <summary>
    /// Builds the first NEAR_ME page from the player's rank: rank 57 with 10 per page requests
    /// 57..66, giving topRank 57 and bottomRank 67. With no rank the list starts at rank 1 as in
    /// TOP.
    /// </summary>
    private void CallBackUpdateMyRank(List<AppData.ArenaRanking> result, bool isTopAdd)
    {
        CurUserArena = arenaOfflineService.GetMyRank(SeasonGetData);
        int userRank = CurUserArena != null ? CurUserArena.ArenaRank : 0;
        if (userRank <= 0)
        {
            arenaOfflineService.GetListRanking(SeasonGetData, 1, numberGetRank, (List<AppData.ArenaRanking> res) =>
            {
                StartInitData(res, isTopAdd);
            });
            topRank = 1;
            bottomRank = 1 + numberGetRank;
        }
        else
        {
            arenaOfflineService.GetListRanking(SeasonGetData, userRank, userRank + numberGetRank - 1, (List<AppData.ArenaRanking> res) =>
            {
                StartInitData(res, isTopAdd);
            });
            topRank = userRank;
            bottomRank = userRank + numberGetRank;
        }
    }

    /// <summary>
    /// Returns the scene to its empty state: clears the list, the paging flags and the bindings,
    /// and sets TOP with an empty season id.
    /// </summary>
    void ResetScene()
    {
        lstUserRanking.Clear();

        isFirstInitDone = false;
        isBlockCallAPI = false;
        isBlockAPIAfterHide = false;
        _isReadyShow = false;

        IsLoadDone = false;
        IsCurrentSeason = false;
        UserLastSeason = null;

        // The scrollbar is put back to 1 only from the second reset on; the first call only
        // records that it ran.
        if (IsInitOneTime)
        {
            scrollBar.value = 1;
        }
        else
        {
            IsInitOneTime = true;
        }

        CurUserArena = null;
        FriendMonsterBinding = null;

        rankingType = ShowRankingTypeEnum.TOP;

        SeasonGetData = String.Empty;

        topRank = 0;
        bottomRank = 0;
    }

    /// <summary>
    /// Sets the up/down marker by comparing the stored old rank with the current one, where a
    /// smaller number is better: old 8 and now 5 gives UP; old 5 and now 8 gives DOWN; equal stays
    /// EQUAL.
    /// </summary>
    public void CheckStateRanking()
    {
        StateRankingUser = UpDownRankingEnum.EQUAL;
        ArenaSeasonTime arenaTimeStatus = arenaOfflineService.GetArenaSeasonTime();
        // No marker is shown without a positive rank, for past seasons, or during REWARD_TIME.
        if (CurUserArena == null || CurUserArena.ArenaRank <= 0 || !IsCurrentSeason || arenaTimeStatus == ArenaSeasonTime.REWARD_TIME)
        {
            StateRankingUser = UpDownRankingEnum.NONE;
            return;
        }
        if (CurUserArena.UserInfo != null)
        {
            // A stored old rank of 0 with a positive current rank counts as UP; without UserInfo
            // the marker stays EQUAL.
            if (arenaOfflineService.GetOldRank() == 0)
            {
				if (CurUserArena.ArenaRank > 0) 
				{
					StateRankingUser = UpDownRankingEnum.UP;
				}
            }
            else
            {
                if (arenaOfflineService.GetOldRank() < CurUserArena.ArenaRank)
                {
                    StateRankingUser = UpDownRankingEnum.DOWN;
                }
                if (arenaOfflineService.GetOldRank() > CurUserArena.ArenaRank)
                {
                    StateRankingUser = UpDownRankingEnum.UP;
                }
            }
        }
    }

    #region SceneInterface Implement

    public void OnClickBack()
    {
        // arenaService is checked first, then arenaOfflineService, and SCENE_MYPAGE is the target
        // when neither reports a current season.
        AppData.MasterArenaSeason arenaSeason = arenaService.GetCurrentSeason(false);
        if (arenaSeason != null)
        {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_GACHI_MODE);
        }
        else
        {
            arenaSeason = arenaOfflineService.GetCurrentSeason();
            if (arenaSeason != null)
            {
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_GACHI_MODE_OFFLINE);
            }
            else
            {
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
            }
        }
        if (SoundManager._Instance != null)
            SoundManager._Instance.PlayCancel();
    }

    public void OnClickHelpBtn()
    {
        // The same IsMasterLeague test as in PassParams picks between the two help pages, each
        // opened in a web view dialog.
        if (UserLastSeason != null && UserLastSeason.IsMasterLeague)
        {
            string url = String.Format("{0}/web/page?id={1}&{2}", SettingHelper.SERVER_URL, GameDefine.HELP_ARENA_RANKING, SettingHelper.WebParam());
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_WEB_VIEW, null, new object[] { HelpViewModel.WebStaticType.HelpArenaRanking, url });
        }
        else
        {
            string url = String.Format("{0}/web/page?id={1}&{2}", SettingHelper.SERVER_URL, GameDefine.HELP_ARENA_RANKING_MAIN, SettingHelper.WebParam());
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_WEB_VIEW, null, new object[] { HelpViewModel.WebStaticType.HelpArenaRankingMain, url });
        }
    }

    protected override FooterButtonType ActiveFooterButton
    {
        get { return FooterButtonType.HOME; }
    }
    #endregion

    // Offline新規実装追加
    public void ShowCurUserAchievement()
    {
        // CurUserArena is passed as it is, so it may be null before the player's entry has loaded.
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_ARENA_ACHIEVEMENT_OFFLINE, null, new object[] { CurUserArena });
    }

    private AppData.UserArenaSeason UserLastSeason;
    private bool IsInitOneTime = false;
}
