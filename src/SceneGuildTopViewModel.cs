/*
 * Backs the guild home screen as a bindable view model: property setters push values through
 * NotifyProperty, and the scene lifecycle overrides decide when data loads and coroutines run.
 * BeforeShow uses the season state to choose between the checked-in member strip and the Heroes
 * Challenge ranking panels. LoadData then fills the header from the cached guild, finds the
 * player's member record and, when rankings are shown, fetches season info and ranking pages.
 * Those pages load in windows of numberGetRank ranks around the player's rank and grow as the
 * scroll views reach their ends. _isReadyShow resets on each show and turns true on the paths that
 * end or abandon loading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AppData;
using TMPro;
using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// Uses StartCoroutine and gameObject from its SceneContext base, so ranking loads, the bounce
/// value and the news ticker all run as coroutines on this object.
/// </summary>
public class SceneGuildTopViewModel : SceneContext
{
    /// <summary>
    /// Selects which of four help web pages CallHelp opens: the newbie page for newbie guilds,
    /// otherwise one page per member role.
    /// </summary>
    public enum HelpTypeEnum
    {
        GUILD_NEWBIE = 0,
        GUILD_ROLE_MEMBER = 1,
        GUILD_ROLE_SUBMASTER = 2,
        GUILD_ROLE_MASTER = 3
    }

    private bool _isShowTip1;
    private bool _isShowTipChat;
    private bool _isCheckIn;
    private string _guildName;
    private string _guildMembers;
    private string _new;
    private string _newTitle;
    private string _mark;
    private UserGuildMember _userGuildMember;
    private string _checkInCount;
    private bool _isNewButtonMember;
    private bool _isHaveNewMessageChat;
    private bool _isHaveMissionGuild;
    private bool _isHaveNewUserRequest;
    private bool _isShowLeft;
    private bool _isNewBie;
    /// <summary>
    /// Cached preference service used by BeforeLoad and OnCheckAutoShowHelp; the other methods call
    /// SF.Get&lt;UserPreferenceService&gt;() each time instead.
    /// </summary>
    private UserPreferenceService preferenceService = SF.Get<UserPreferenceService>();
    private bool _isShowHand;
    /// <summary>
    /// Member strip shown only when rankings are hidden; OnGetMembersComplete initialises it only
    /// while its GameObject is active.
    /// </summary>
    public ModernLoopScrollGuildMembers ModernLoopScrollGuildMembers;
    /// <summary>
    /// Anchors whose localPosition BeforeShow copies onto Banner: the season anchor when rankings
    /// show, the default one otherwise.
    /// </summary>
    public RectTransform PositionBannerDefault;
    public RectTransform PositionBannerHaveSeason;
    public RectTransform Banner;

    /// <summary>
    /// Guild read from GuildService by LoadData; null means the player has no guild, and the screen
    /// redirects to the no-guild scene.
    /// </summary>
    private UserGuild userGuild = null;
    /// <summary>
    /// False until OnGetMembersComplete finishes once per show. While it is false,
    /// OnCheckAutoShowHelp consults the stored help flag. Once it is true, a reload such as the one
    /// after check-in skips the auto help.
    /// </summary>
    private bool IsFirstLoadDataComplete = false;
    private bool _isReadyShow;
    /// <summary>
    /// Season info fetched once per show and reused by later reloads; AfterHide clears it so the
    /// next show fetches it again.
    /// </summary>
    private UserHeroesChallengeSeasonInfo UserHeroesChallengeSeasonInfo = null;
    private float _localXValue;
    private bool _isHaveEvent = false;
    /// <summary>
    /// Banner image and the resource id last requested for it; ClearCacheBanner releases that id
    /// from TextureTipManager.
    /// </summary>
    public Image Image;
    public string ImageId;

    /// <summary>
    /// Tip that shows the point gap to the guild ranked just above the player's guild, with the gap
    /// written into PointToUpRranking.
    /// </summary>
    public GameObject TipGuildRanking;
    public TextMeshProUGUI PointToUpRranking;
    public GameObject Ranking;
    public bool isShowRanking = false;
    public ScrollGuildRanking ScrollGuildRanking;
    /// <summary>
    /// Ranks per page request. BeforeLoad replaces this default of 10 with RecordRankingPerGet when
    /// the Heroes Challenge config exists.
    /// </summary>
    private int numberGetRank = 10;
    /// <summary>
    /// Cap on rows held in either ranking list; scroll extension and row insertion stop once a list
    /// reaches it.
    /// </summary>
    private int maxRecordRank = 200;
    /// <summary>
    /// Loaded guild window: topGuildRank is the first rank held (inclusive), and bottomGuildRank is
    /// the next rank to request (exclusive).
    /// </summary>
    private int topGuildRank = 0;
    private int bottomGuildRank = 0;
    /// <summary>
    /// Set after the first page is handed to ScrollGuildRanking.Init. Until then, scroll events are
    /// ignored and GetListGuildRanking builds the window around the player's rank.
    /// </summary>
    public bool isFirstInitGuildRankingDone = false;
    /// <summary>
    /// Player guild's rank taken from season info; it is the centre of the first window.
    /// </summary>
    private int guildRank = 0;
    public ScrollRect ScrollRectGuildRanking;
    /// <summary>
    /// True while a guild ranking request or row insertion is in flight. DelayUnblockCallAPI clears
    /// it 0.25 s after the rows are added.
    /// </summary>
    private bool isBlockCallGuildRankingAPI = false;
    /// <summary>
    /// Index of the player's guild within the latest page that contains it; the first scroll jump
    /// targets the row just above it.
    /// </summary>
    private int indexGuildRanking = 0;
    /// <summary>
    /// Rows bound to ScrollGuildRanking, kept in ascending rank order by StartInit.
    /// </summary>
    List<GuildRankingData> list = new List<GuildRankingData>();
    public ScrollPersonalRanking ScrollPersonalRanking;
    /// <summary>
    /// Same window bookkeeping as the guild fields above, applied to the personal ranking inside
    /// the guild.
    /// </summary>
    private int topPersonalRank = 0;
    private int bottomPersonalRank = 0;
    public bool isFirstInitPersonalRankingDone = false;
    private int personalRank = 0;
    public ScrollRect ScrollRectPersonalRanking;
    public bool isBlockCallPersonalRankingAPI = false;
    private int indexPersonalRanking = 0;
    List<PersonalRankingData> listPersonalData = new List<PersonalRankingData>();
    /// <summary>
    /// Two news labels that take turns scrolling left in RunTextAction; each is parked at x 640
    /// between runs.
    /// </summary>
    public RectTransform TextNews1;
    public RectTransform TextNews2;
    /// <summary>
    /// Seconds each news label takes to move from its start to minus its own width.
    /// </summary>
    public float timeMove = 8f;
    /// <summary>
    /// Divisor that sets the delay between the two labels' starts; CheckRunText overwrites it from
    /// the news length.
    /// </summary>
    public float temp = 5f;
    private bool _isStatisticTime;
    /// <summary>
    /// Static flag, true from BeforeShow until AfterShow or OnDestroy, readable by other classes
    /// while this screen is loading.
    /// </summary>
    public static bool isLoadTopGuild = false;

    public SceneGuildTopViewModel()
    {
    }

    /// <summary>
    /// Like every bindable property here, the setter stores the value before calling
    /// NotifyProperty, so a listener reading the getter sees the new value.
    /// </summary>
    public bool IsShowTip1
    {
        get { return _isShowTip1; }
        set
        {
            _isShowTip1 = value;
            NotifyProperty("IsShowTip1", _isShowTip1);
        }
    }

    public bool IsShowTipChat
    {
        get { return _isShowTipChat; }
        set
        {
            _isShowTipChat = value;
            NotifyProperty("IsShowTipChat", _isShowTipChat);
        }
    }

    public bool IsCheckIn
    {
        get { return _isCheckIn; }
        set
        {
            _isCheckIn = value;
            NotifyProperty("IsCheckIn", _isCheckIn);
        }
    }

    public string GuildName
    {
        get { return _guildName; }
        set
        {
            _guildName = value;
            NotifyProperty("GuildName", _guildName);
        }
    }

    public string GuildMembers
    {
        get { return _guildMembers; }
        set
        {
            _guildMembers = value;
            NotifyProperty("GuildMembers", _guildMembers);
        }
    }

    public string New
    {
        get { return _new; }
        set
        {
            _new = value;
            NotifyProperty("New", _new);
        }
    }

    public string NewTitle
    {
        get { return _newTitle; }
        set
        {
            _newTitle = value;
            NotifyProperty("NewTitle", _newTitle);
        }
    }

    public string Mark
    {
        get { return _mark; }
        set
        {
            _mark = value;
            NotifyProperty("Mark", _mark);
        }
    }

    /// <summary>
    /// Setting this runs CheckCheckIn before notifying, so IsCheckIn and IsShowHand are current
    /// when listeners see the new member. The value must not be null, because CheckCheckIn reads
    /// its LastCheckIn.
    /// </summary>
    public UserGuildMember UserGuildMember
    {
        get { return _userGuildMember; }
        set
        {
            _userGuildMember = value;
            CheckCheckIn();
            NotifyProperty("UserGuildMember", _userGuildMember);
        }
    }

    public string CheckInCount
    {
        get { return _checkInCount; }
        set
        {
            _checkInCount = value;
            NotifyProperty("CheckInCount", _checkInCount);
        }
    }

    public bool IsNewButtonMember
    {
        get { return _isNewButtonMember; }
        set
        {
            _isNewButtonMember = value;
            NotifyProperty("IsNewButtonMember", _isNewButtonMember);
        }
    }

    public bool IsHaveNewMessageChat
    {
        get { return _isHaveNewMessageChat; }
        set
        {
            _isHaveNewMessageChat = value;
            NotifyProperty("IsHaveNewMessageChat", _isHaveNewMessageChat);
        }
    }

    public bool IsHaveMissionGuild
    {
        get { return _isHaveMissionGuild; }
        set
        {
            _isHaveMissionGuild = value;
            NotifyProperty("IsHaveMissionGuild", _isHaveMissionGuild);
        }
    }

    public bool IsHaveNewUserRequest
    {
        get { return _isHaveNewUserRequest; }
        set
        {
            _isHaveNewUserRequest = value;
            NotifyProperty("IsHaveNewUserRequest", _isHaveNewUserRequest);
        }
    }

    /// <summary>
    /// False through loading and hiding; only AfterShow sets it true.
    /// </summary>
    public bool IsShowLeft
    {
        get { return _isShowLeft; }
        set
        {
            _isShowLeft = value;
            NotifyProperty("IsShowLeft", value);
        }
    }

    public bool IsNewBie
    {
        get { return _isNewBie; }
        set
        {
            _isNewBie = value;
            NotifyProperty("IsNewBie", _isNewBie);
        }
    }
    public bool IsShowHand
    {
        get { return _isShowHand; }
        set
        {
            _isShowHand = value;
            NotifyProperty("IsShowHand", _isShowHand);
        }
    }

    /// <summary>
    /// Read-only here. PassParams and BeforeShow reset it, and the load and failure paths set it
    /// true.
    /// </summary>
    public override bool IsReadyShow
    {
        get { return _isReadyShow; }
    }

    /// <summary>
    /// Runs before the screen loads: hooks the help button, resets a stored arrow flag and pulls
    /// the ranking page limits from config.
    /// </summary>
    public override void BeforeLoad()
    {
        base.BeforeLoad();

        // Subscribed here so the shared help button opens the role-specific page through
        // OnClickHelpGuild.
        OnBtnHelpClick += OnClickHelpGuild;

        // When VersionControl.IsBetweenVersion passes for VERSION_3_0_0 with an empty bound, a
        // non-zero SHOW_ARROW_UNLOCK_GUILD preference is written back to 0; a stored 0 is left
        // alone.
        if (VersionControl.IsBetweenVersion(VersionControl.VERSION_3_0_0, string.Empty))
        {
            if (preferenceService.GetInt(GameDefine.SHOW_ARROW_UNLOCK_GUILD, 0) != 0)
            {
                preferenceService.SetInt(GameDefine.SHOW_ARROW_UNLOCK_GUILD, 0);
            }
        }
        // Without a config, the defaults of 10 ranks per page and 200 rows stay in place.
        HeroesChallengeConfig heroesChallengeConfig = SF.Get<MasterAppSettingService>().GetConfig<HeroesChallengeConfig>();
        if (heroesChallengeConfig != null)
        {
            maxRecordRank = heroesChallengeConfig.LimitGetRecordRanking;
            numberGetRank = heroesChallengeConfig.RecordRankingPerGet;
        }
    }

    public override void PassParams(params object[] args)
    {
        // Resets readiness whenever parameters arrive, so IsReadyShow reports false until a load
        // path sets it again.
        base.PassParams(args);
        _isReadyShow = false;
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
        SoundManager._Instance.PlayBgmHome();

        // Under the same version check, the never-entered flag is cleared on the first visit and
        // left as it is afterwards.
        if (VersionControl.IsBetweenVersion(VersionControl.VERSION_3_0_0, string.Empty))
        {
            if (SF.Get<UserPreferenceService>().GetBool(GameDefine.IS_NEVER_ENTER_SCENE_GUILD_BEFORE, true))
            {
                SF.Get<UserPreferenceService>().SetBool(GameDefine.IS_NEVER_ENTER_SCENE_GUILD_BEFORE, false);
            }

        }
        isLoadTopGuild = true;
        // Must run before LoadData, because it decides whether the member strip is active and
        // OnGetMembersComplete checks that before initialising the strip. With rankings shown, the
        // loading overlay raised here stays up until the ranking pages finish or AfterShow hides
        // it.
        if (CheckShowRanking())
        {
            SceneManager.Instance.ShowLoading(true, true);
            Ranking.SetActive(true);
            ModernLoopScrollGuildMembers.gameObject.SetActive(false);
            Banner.localPosition = PositionBannerHaveSeason.localPosition;
        }
        else
        {
            Ranking.SetActive(false);
            ModernLoopScrollGuildMembers.gameObject.SetActive(true);
            Banner.localPosition = PositionBannerDefault.localPosition;
        }

        // The banner image and IsStatisticTime follow the same season state that chose the panels
        // above.
        CheckBanner();

        // Per-show reset: readiness and first-load state go false before LoadData, so auto help
        // and the ranking fetches take their first-load paths.
        IsFirstLoadDataComplete = false;
        _isReadyShow = false;
        IsShowLeft = false;
        IsShowTip1 = false;
        IsShowTipChat = false;
        // Tip 1 shows until the check-in button is first pressed; after that, the chat tip may
        // show instead.
        if (!SF.Get<UserPreferenceService>().GetBool(GameDefine.CLICKED_TIP1_GUILD, false))
        {
            IsShowTip1 = true;
        }
        else
        {
            CheckGuildTip();
        }
        // Started by name so BeforeHide's StopCoroutine("LocalXExpire") can stop it; Unity's
        // string overload stops only coroutines that were started with a string.
        StartCoroutine("LocalXExpire");
        IsHaveMissionGuild = SF.Get<MissionService>().IsHaveBadgeGuildTop();
        IsNewButtonMember = false;
        IsHaveNewUserRequest = false;
        // Ranking state is reset before LoadData, because LoadData may request the first ranking
        // pages straight away.
        ResetDataGuildRanking();
        ResetDataPersonalRanking();
        LoadData();
    }

    public override void AfterShow()
    {
        base.AfterShow();
        IsShowLeft = true;
        // Member panel positions are refreshed once the screen is visible.
        this.ModernLoopScrollGuildMembers.UpdateAllPosPanel();
        isLoadTopGuild = false;
        // Hides any overlay still up, such as the one BeforeShow raised for rankings.
        SceneManager.Instance.HideLoading();
    }

    /// <summary>
    /// Drops the cached rows and season info so the next show reloads from scratch.
    /// </summary>
    public override void AfterHide()
    {
        base.AfterHide();
        IsFirstLoadDataComplete = false;
        ModernLoopScrollGuildMembers.ClearAllCache();
        ScrollGuildRanking.ResetData();
        ScrollPersonalRanking.ResetData();
        UserHeroesChallengeSeasonInfo = null;
    }

    /// <summary>
    /// Every frame while shown, recomputes the chat badge from the fly controller's message count;
    /// any value other than CHAT_VIEWED_ALL counts as unread.
    /// </summary>
    void Update()
    {
        if (Status == ContextStatus.SHOW)
        {
            IsHaveNewMessageChat = SceneManager.Instance.MyPageRealScene.FlyController.NumMessage != GameDefine.CHAT_VIEWED_ALL;
        }
    }

    /// <summary>
    /// Fills the header from the guild cached in GuildService, then hands over to
    /// OnGetMembersComplete. With no guild, it shows the kicked message, and the dialog's callback
    /// switches to the no-guild scene.
    /// </summary>
    void LoadData()
    {
        userGuild = SF.Get<GuildService>().GetMyGuildInData();

        if (userGuild != null)
        {
            GuildName = userGuild.Name;
            Mark = userGuild.MarkIconId;
            // Empty news shows the title with NEW_NONE, and the ticker receives an empty string,
            // so it stays still at x 0.
            if (string.IsNullOrEmpty(userGuild.News))
            {
                NewTitle = string.Format(GameDefine.NEW_TITLE, string.Empty);
                New = "\t\t\t" + NewTitle + "    " + GameDefine.NEW_NONE;
                CheckRunText(string.Empty);
            }
            else
            {
                // Newbie guilds show the news with no change time; other guilds format
                // NEW_TITLE_NEW with the time derived from LastChangeNews.
                if (userGuild.IsNewbieGuild)
                {
                    NewTitle = string.Format(GameDefine.NEW_TITLE, string.Empty);
                    New = "\t\t\t" + NewTitle + "    " + userGuild.News;
                }
                else
                {
                    NewTitle = string.Format(GameDefine.NEW_TITLE_NEW, TimeHelper.NewTimeGuld(userGuild.LastChangeNews));
                    New = "\t" + NewTitle + userGuild.News;
                }

                // The ticker's length check uses only the raw news text, not the title prefix
                // built above.
                CheckRunText(userGuild.News);
            }

            IsNewBie = userGuild.IsNewbieGuild;
            OnGetMembersComplete();
        }
        else
        {
            SceneManager.Instance.ShowMessageDialog(" ", GameDefine.KICK_GUILD_MESSAGE, (args) =>
            {
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_NONE_GUILD);
            });
            // Marked ready even without data, so IsReadyShow does not stay false while the dialog
            // is up.
            _isReadyShow = true;
        }
    }

    /// <summary>
    /// Compares the day start of the last check-in with the day start of now, both through
    /// BeginDayTimeStampJP, so a check-in counts only on the same day.
    /// </summary>
    private void CheckCheckIn()
    {
        long checkInDate = TimeHelper.BeginDayTimeStampJP(UserGuildMember.LastCheckIn);
        long currentDate = TimeHelper.BeginDayTimeStampJP(TimeHelper.CurrentTimeStamp());
        // TimeHelper reads a time of 0 as "now"; 0 here means the member never checked in.
        IsCheckIn = UserGuildMember.LastCheckIn > 0 && checkInDate == currentDate;
        // The hand pointer shows only after tip 1 has been dismissed and while today's check-in is
        // still pending.
        IsShowHand = !IsCheckIn && SF.Get<UserPreferenceService>().GetBool(GameDefine.CLICKED_TIP1_GUILD, false);
    }


    private void OnGetMembersComplete()
    {
        List<UserGuildMember> listMembers = userGuild.ListGuildMember;
        UserInfo userInfo = SF.Get<UserInfoService>().FindOne();
        if (listMembers != null && listMembers.Count > 0)
        {
            if (userInfo != null)
            {
                // Locates the player's own record by matching UserId to UserInfo.Id. Setting
                // UserGuildMember also refreshes the check-in flags.
                for (int i = 0; i < listMembers.Count; i++)
                {
                    if (listMembers[i].UserId == userInfo.Id)
                    {
                        UserGuildMember = listMembers[i];
                        break;
                    }
                }
            }

            // Runs after the lookup so the auto help page can follow the player's role.
            ActionPageHelp();

            // Sorted by LastCheckIn with the most recent first, so the strip lists recent
            // check-ins first.
            listMembers = listMembers.OrderByDescending(s => s.LastCheckIn).ToList();
            CheckInCount = string.Format(GameDefine.GUILD_CHECK_IN_COUNT, userGuild.TodayCheckin,
                listMembers.Count);
            GuildMembers = string.Format(GameDefine.GUILD_MEMBERS, listMembers.Count, SF.Get<GuildService>().MaxGuildMemberUI(userGuild.IsNewbieGuild));
            List<UserGuildMember> listUserCheckIn = new List<UserGuildMember>();
            // Collects the members whose check-in day start equals today's, keeping the sorted
            // order.
            for (int i = 0; i < listMembers.Count; i++)
            {
                long checkInDate = TimeHelper.BeginDayTimeStampJP(listMembers[i].LastCheckIn);
                long currentDate = TimeHelper.BeginDayTimeStampJP(TimeHelper.CurrentTimeStamp());
                if (checkInDate == currentDate)
                {
                    listUserCheckIn.Add(listMembers[i]);
                }
            }
            // With at most one check-in today, the strip shows only the player's own record.
            if (listUserCheckIn == null || listUserCheckIn.Count == 0 || listUserCheckIn.Count == 1)
            {
                listUserCheckIn = new List<UserGuildMember>();
                listUserCheckIn.Add(UserGuildMember);
            }
            if (ModernLoopScrollGuildMembers.gameObject.activeSelf)
            {
                ModernLoopScrollGuildMembers.Init(listUserCheckIn);
            }
            // The new-member badge lights when some other member joined after both the stored
            // LAST_TIME_SEE_NEW_MEMBER time and the player's own join time. A guild of one has
            // nobody to flag.
            if (listMembers.Count > 1)
            {
                long lastTimeSeeNewMember = SF.Get<UserPreferenceService>().GetLong(GameDefine.LAST_TIME_SEE_NEW_MEMBER, 0);
                for (int i = 0; i < listMembers.Count; i++)
                {
                    if (listMembers[i].JoinedAt > lastTimeSeeNewMember && listMembers[i].UserId != userInfo.Id && listMembers[i].JoinedAt > UserGuildMember.JoinedAt)
                    {
                        IsNewButtonMember = true;
                        break;
                    }
                }
            }
        }

        // The cached request badge is checked first. Only when it is false are scout entries
        // fetched, and a non-empty result turns the badge on later from the callback.
        IsHaveNewUserRequest = SF.Get<GuildService>().BadgeRequestCache;

        if (!IsHaveNewUserRequest)
        {
            SF.Get<GuildService>().GetUserScout((list) =>
            {
                if (list.Count > 0)
                {
                    Debug.Log(listMembers.Count);
                    IsHaveNewUserRequest = true;
                }
            });
        }

        // Marks the first load done, so a later LoadData (as after check-in) no longer auto-opens
        // help.
        IsFirstLoadDataComplete = true;

        // Season info is fetched once and cached, then both ranking lists start loading. A missing
        // current season, null data or a failed request marks the screen ready with no rankings.
        if (CheckShowRanking())
        {
            if (UserHeroesChallengeSeasonInfo == null)
            {
                UserHeroesChallenge currentUserSeason = SF.Get<HeroesChallengeService>().GetCurrentUserSeason();
                if (currentUserSeason != null)
                {
                    SF.Get<HeroesChallengeService>().GetMySeasonInfo(currentUserSeason.Id, (data) =>
                    {
                        if (data != null)
                        {
                            UserHeroesChallengeSeasonInfo = data;
                            GetListGuildRanking(true);
                            GetListPersonalRanking(true);
                        }
                        else
                        {
                            _isReadyShow = true;
                        }
                    }, (err, msg) =>
                    {
                        _isReadyShow = true;
                    });
                }
                else
                {
                    _isReadyShow = true;
                }
            }
            else
            {
                GetListGuildRanking(true);
                GetListPersonalRanking(true);
            }
        }
        else
        {
            // No rankings to load, so readiness is set and the overlay hidden here.
            _isReadyShow = true;
            SceneManager.Instance.HideLoading();
        }
    }

    /// <summary>
    /// Same (status, message) shape as OnCheckInErr; hides the overlay and marks the screen ready.
    /// </summary>
    private void OnGetMembersErr(int status, string meassge)
    {
        SceneManager.Instance.HideLoading();
        _isReadyShow = true;
    }

    /// <summary>
    /// Stops both name-started loops. Tweens they already launched are separate from the coroutines
    /// and are not cancelled here.
    /// </summary>
    public override void BeforeHide()
    {
        base.BeforeHide();
        StopCoroutine("LocalXExpire");
        StopCoroutine("RunTextAction");
        IsShowLeft = false;
    }

    public void OnClickCheckIn()
    {
        // The first press dismisses tip 1 for good by storing CLICKED_TIP1_GUILD.
        if (IsShowTip1)
        {
            SF.Get<UserPreferenceService>().SetBool(GameDefine.CLICKED_TIP1_GUILD, true);
            IsShowTip1 = false;
        }
        // Already checked in today: no request is sent, only the chat tip check and a message.
        if (IsCheckIn)
        {
            CheckGuildTip();
            SceneManager.Instance.ShowMessageDialog(" ", GameDefine.GUILD_CHECKED_IN_MESSAGE);
        }
        else
        {
            // The check-in request goes out only when a UserInfo record exists. Results arrive in
            // OnCheckComplete or OnCheckInErr, both of which hide the overlay.
            UserInfo userInfo = SF.Get<UserInfoService>().FindOne();
            if (userInfo != null)
            {
                SceneManager.Instance.ShowLoading(true, true);
                SF.Get<GuildService>()
                    .CheckinGuild(userInfo.Id, OnCheckComplete, OnCheckInErr);
            }
        }
    }

    /// <summary>
    /// Shows the chat tip until the chat has been opened once; this method only ever turns the tip
    /// on.
    /// </summary>
    public void CheckGuildTip()
    {
        if (!SF.Get<UserPreferenceService>().GetBool(GameDefine.CLICKED_TIP_CHAT_GUILD, false))
        {
            IsShowTipChat = true;
        }
    }

    private void OnCheckInErr(int status, string meassge)
    {
        SceneManager.Instance.HideLoading();
        // Only two codes produce a dialog; any other status just hides the overlay.
        switch (status)
        {
            case 1020: //GuildMemberNotExists
                SceneManager.Instance.ShowMessageDialog(" ", GameDefine.GUILD_MEMBER_NOT_EXISTS_MESSAGE,
                    OnClickMoveToNoneGuild, null);
                break;
            // Code 1026 gets the same already-checked-in message as pressing the button after
            // checking in.
            case 1026:
                SceneManager.Instance.ShowMessageDialog(" ",
                    GameDefine.GUILD_CHECKED_IN_MESSAGE);
                break;
        }
    }

    public void OnClickMoveToNoneGuild(params object[] args)
    {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_NONE_GUILD);
    }

    /// <summary>
    /// Both dialogs reload through OnClickCompleCheckIn, which refreshes the check-in state; the
    /// status argument is not read.
    /// </summary>
    private void OnCheckComplete(long status, bool isHaveGift)
    {
        bool _isHaveGift = true;
        SceneManager.Instance.HideLoading();
        // When isHaveGift is false, the plain finish dialog shows; when it is true, the gift
        // dialog shows.
        if (!isHaveGift)
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.GUILD_CHECKED_IN_FINISH_TITLE,
                GameDefine.GUILD_CHECKED_IN_FINISH, OnClickCompleCheckIn, null);
        }
        else if (isHaveGift == _isHaveGift)
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.GUILD_CHECKED_IN_HAVE_GIFT_TITLE,
                GameDefine.GUILD_CHECKED_IN_HAVE_GIFT, OnClickCompleCheckIn, null);
        }
    }

    /// <summary>
    /// Reload after check-in. IsFirstLoadDataComplete is already true, so ActionPageHelp will not
    /// auto-open help again.
    /// </summary>
    public void OnClickCompleCheckIn(params object[] args)
    {
        LoadData();
        CheckGuildTip();
    }

    public void OnClickCheckInReward()
    {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GUILD_CHECK_IN_REWARD);
    }

    public void OnClickGuildMembers()
    {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUILD_MEMBERS, true);
    }

    /// <summary>
    /// Opening chat once stores CLICKED_TIP_CHAT_GUILD, which stops CheckGuildTip from showing the
    /// chat tip again. Nothing happens without MyPageRealScene.
    /// </summary>
    public void OnClickGuildChat()
    {
        if (SceneManager.Instance.MyPageRealScene != null)
        {
            if (IsShowTipChat || !SF.Get<UserPreferenceService>().GetBool(GameDefine.CLICKED_TIP_CHAT_GUILD, false))
            {
                SF.Get<UserPreferenceService>().SetBool(GameDefine.CLICKED_TIP_CHAT_GUILD, true);
                IsShowTipChat = false;
            }

            SceneManager.Instance.MyPageRealScene.FlyController.OnFlyClicK();
        }
    }

    public void OnClickGuildMission()
    {
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MISSION, PageType.GUILD);
    }

    public void OnClickGuildHistory()
    {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUILD_HISTORY);
    }

    public void OnClickGuildSearch()
    {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_NONE_GUILD, true);
    }

    public void OnClickGuildMenu()
    {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUILD_MENU);
    }

    /// <summary>
    /// Returns true when auto help should be skipped. It returns true after the first load in this
    /// show; before that, it returns the stored flag for the help box, defaulting to false.
    /// </summary>
    private bool OnCheckAutoShowHelp(string helpBox)
    {
        if (!IsFirstLoadDataComplete)
        {
            return preferenceService.GetBool(helpBox, false);
        }
        return true;
    }

    /// <summary>
    /// Chooses the auto-shown help page: newbie guilds first, then the player's role. A missing
    /// member record or a role other than the three listed gets no auto help.
    /// </summary>
    private void ActionPageHelp()
    {
        if (userGuild != null)
        {
            if (userGuild.IsNewbieGuild)
            {
                if (!OnCheckAutoShowHelp(GameDefine.HELP_BOX_GUILD_NEWBIE))
                {
                    CallHelp(HelpTypeEnum.GUILD_NEWBIE);
                }
            }
            else if (UserGuildMember != null)
            {
                if (UserGuildMember.Role == GuildMemberRoleEnum.MEMBER)
                {
                    if (!OnCheckAutoShowHelp(GameDefine.HELP_BOX_GUILD_ROLE_MEMBER))
                    {
                        CallHelp(HelpTypeEnum.GUILD_ROLE_MEMBER);
                    }
                }
                else if (UserGuildMember.Role == GuildMemberRoleEnum.SUBMASTER)
                {
                    if (!OnCheckAutoShowHelp(GameDefine.HELP_BOX_GUILD_ROLE_SUBMASTER))
                    {
                        CallHelp(HelpTypeEnum.GUILD_ROLE_SUBMASTER);
                    }
                }
                else if (UserGuildMember.Role == GuildMemberRoleEnum.MASTER)
                {
                    if (!OnCheckAutoShowHelp(GameDefine.HELP_BOX_GUILD_ROLE_MASTER))
                    {
                        CallHelp(HelpTypeEnum.GUILD_ROLE_MASTER);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Manual help from the button uses the same selection without the preference check. It falls
    /// back to the member page when the guild or the member record is missing; an unmatched role
    /// opens nothing.
    /// </summary>
    private void OnClickHelpGuild()
    {
        if (userGuild != null)
        {
            if (userGuild.IsNewbieGuild)
            {
                CallHelp(HelpTypeEnum.GUILD_NEWBIE);
            }
            else if (UserGuildMember != null)
            {
                if (UserGuildMember.Role == GuildMemberRoleEnum.MEMBER)
                {
                    CallHelp(HelpTypeEnum.GUILD_ROLE_MEMBER);
                }
                else if (UserGuildMember.Role == GuildMemberRoleEnum.SUBMASTER)
                {
                    CallHelp(HelpTypeEnum.GUILD_ROLE_SUBMASTER);
                }
                else if (UserGuildMember.Role == GuildMemberRoleEnum.MASTER)
                {
                    CallHelp(HelpTypeEnum.GUILD_ROLE_MASTER);
                }
            }
            else
            {
                CallHelp(HelpTypeEnum.GUILD_ROLE_MEMBER);
            }
        }
        else
        {
            CallHelp(HelpTypeEnum.GUILD_ROLE_MEMBER);
        }
    }

    /// <summary>
    /// Builds each page URL as SERVER_URL + "/web/page?id=" + page id + "&amp;" + WebParam() and
    /// opens it in the web view dialog with the matching static type. The four cases differ only in
    /// the id and type.
    /// </summary>
    private void CallHelp(HelpTypeEnum type)
    {
        switch (type)
        {
            case HelpTypeEnum.GUILD_NEWBIE:
                string urlNewbie = SettingHelper.SERVER_URL + "/web/page?id=" + GameDefine.HELP_GUILD_NEWBIE +
                                   "&" + SettingHelper.WebParam();
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_WEB_VIEW, null,
                    HelpViewModel.WebStaticType.HelpGuildNewbie, urlNewbie);
                break;
            case HelpTypeEnum.GUILD_ROLE_MEMBER:
                string urlNewbieOld = SettingHelper.SERVER_URL + "/web/page?id=" + GameDefine.HELP_GUILD_ROLE_MEMBER +
                                      "&" + SettingHelper.WebParam();
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_WEB_VIEW, null,
                    HelpViewModel.WebStaticType.HelpGuildRoleMember, urlNewbieOld);
                break;
            case HelpTypeEnum.GUILD_ROLE_SUBMASTER:
                string urlNewbieOld3 = SettingHelper.SERVER_URL + "/web/page?id=" + GameDefine.HELP_GUILD_ROLE_SUBMASTER +
                                      "&" + SettingHelper.WebParam();
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_WEB_VIEW, null,
                    HelpViewModel.WebStaticType.HelpGuildRoleSubMaster, urlNewbieOld3);
                break;
            case HelpTypeEnum.GUILD_ROLE_MASTER:
                string urlNewbieOld4 = SettingHelper.SERVER_URL + "/web/page?id=" + GameDefine.HELP_GUILD_ROLE_MASTER +
                                      "&" + SettingHelper.WebParam();
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_WEB_VIEW, null,
                    HelpViewModel.WebStaticType.HelpGuildRoleMaster, urlNewbieOld4);
                break;
        }
    }

    /// <summary>
    /// Bound offset that LocalXExpire drives back and forth between 0 and 20.
    /// </summary>
    public float LocalXValue
    {
        get { return _localXValue; }
        set
        {
            _localXValue = value;
            NotifyProperty("LocalXValue", value);
        }
    }

    /// <summary>
    /// Loops once per second: a 0.5 s tween from 0 to 20, then a 0.5 s tween back. Each step
    /// reaches LocalXValue through UpdateValue, and the loop restarts itself by name so BeforeHide
    /// can stop it.
    /// </summary>
    IEnumerator LocalXExpire()
    {
        LeanTween.value(gameObject, 0, 20, 0.5f).setOnUpdate(UpdateValue);
        yield return new WaitForSeconds(0.5f);
        LeanTween.value(gameObject, 20, 0, 0.5f).setOnUpdate(UpdateValue);
        yield return new WaitForSeconds(0.5f);
        StartCoroutine("LocalXExpire");
    }

    void UpdateValue(float val)
    {
        LocalXValue = val;
    }
    public bool IsHaveEvent {
        get { return _isHaveEvent; }
        set {
            _isHaveEvent = value;
            NotifyProperty("IsHaveEvent", _isHaveEvent);
        }
    }
    /// <summary>
    /// Outside a season (NEXT_SEASON or NONE), the banner opens the guild ranking. During a season
    /// it opens the score battle, unless the monster box or the skill box is full; the monster box
    /// is checked first, and a full box shows its dialog instead.
    /// </summary>
    public void OnClickBanner()
    {
        ArenaSeasonTime state = SF.Get<HeroesChallengeService>().GetHeroesChallengeSeasonTime();
        if (state == ArenaSeasonTime.NEXT_SEASON || state == ArenaSeasonTime.NONE)
        {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_HEROES_CHALLENGE_RANKING, string.Empty,
            ShowRankingTypeEnum.TOP, RankingTabEnum.GUILD);
        }
        else
        {
            if (SF.Get<UserInfoService>().isMonsterBoxFull())
            {
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_FULL_MONSTER_BOX);
            }
            else if (SF.Get<UserInfoService>().isSkillBoxFull())
            {
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_FULL_SKILL_BOX);
            }
            else
            {
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUILD_SCORE_BATTLE);
            }
        }
    }


    /// <summary>
    /// The three ranking taps do nothing during STATISTIC_TIME. Otherwise they open the ranking
    /// scene on the guild tab or the personal-in-guild tab, or the guild ranking detail dialog.
    /// </summary>
    public void OnClickGuildRanking()
    {
        ArenaSeasonTime state = SF.Get<HeroesChallengeService>().GetHeroesChallengeSeasonTime();
        if (state != ArenaSeasonTime.STATISTIC_TIME)
        {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_HEROES_CHALLENGE_RANKING, string.Empty,
            ShowRankingTypeEnum.TOP, RankingTabEnum.GUILD);
        }
        

    }
    public void OnClickPersonalRanking()
    {
        ArenaSeasonTime state = SF.Get<HeroesChallengeService>().GetHeroesChallengeSeasonTime();
        if (state != ArenaSeasonTime.STATISTIC_TIME)
        {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_HEROES_CHALLENGE_RANKING, string.Empty,
            ShowRankingTypeEnum.TOP, RankingTabEnum.PERSONAL_IN_GUILD);
        }
            
    }
    public void OnClickGuilRankingDetail()
    {
        ArenaSeasonTime state = SF.Get<HeroesChallengeService>().GetHeroesChallengeSeasonTime();
        if (state != ArenaSeasonTime.STATISTIC_TIME)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_HEROES_CHALLENGE_GUILD_RANKING_DETAIL, null, null);
        }
    }

    /// <summary>
    /// Rankings show in every state except NEXT_SEASON and NONE, so in BATTLE_TIME, STATISTIC_TIME
    /// and REWARD_TIME; the result is also kept in isShowRanking.
    /// </summary>
    public bool CheckShowRanking()
    {
        isShowRanking = false;
        ArenaSeasonTime state = SF.Get<HeroesChallengeService>().GetHeroesChallengeSeasonTime();
        if (state != ArenaSeasonTime.NEXT_SEASON && state != ArenaSeasonTime.NONE)
        {
            isShowRanking = true;
        }
        return isShowRanking;
    }
    #region banner
    /// <summary>
    /// Maps the season state to a banner id from the config. With no config, or a state outside the
    /// five cases, the id stays empty and is still passed to the loader.
    /// </summary>
    public void CheckBanner()
    {
        string idbanner = string.Empty;
        HeroesChallengeConfig heroesChallengeConfig = SF.Get<MasterAppSettingService>().GetConfig<HeroesChallengeConfig>();
        ArenaSeasonTime state = SF.Get<HeroesChallengeService>().GetHeroesChallengeSeasonTime();

        if (heroesChallengeConfig != null)
        {
            switch (state)
            {
                case ArenaSeasonTime.NONE:
                    idbanner = heroesChallengeConfig.BannerNoneNextSeasonId;
                    break;
                case ArenaSeasonTime.BATTLE_TIME:
                    idbanner = heroesChallengeConfig.BannerBattleTimeId;
                    break;
                case ArenaSeasonTime.STATISTIC_TIME:
                    idbanner = heroesChallengeConfig.BannerStatisticTimeId;
                    break;
                case ArenaSeasonTime.REWARD_TIME:
                    idbanner = heroesChallengeConfig.BannerRewardTimeId;
                    break;
                case ArenaSeasonTime.NEXT_SEASON:
                    idbanner = heroesChallengeConfig.BannerNextSeasonId;
                    break;
            }
        }
        // Updated whether or not a config exists.
        IsStatisticTime = state == ArenaSeasonTime.STATISTIC_TIME;
        LoadBannerHerosChallenge(idbanner);
    }


    /// <summary>
    /// The image goes fully transparent before the load so the old sprite is hidden. LoadImage
    /// restores alpha only when a sprite arrives, so a failed load leaves the banner invisible.
    /// </summary>
    public void LoadBannerHerosChallenge(string imageId)
    {
        ImageId = imageId;
        Image.color = new UnityEngine.Color(Image.color.r, Image.color.g, Image.color.b, 0);
        TextureTipManager.Instance.LoadResourceToSprite(ImageId, LoadImage, false);
    }
    public void LoadImage(Sprite sprite)
    {
        if (sprite != null)
        {
            Image.sprite = sprite;
            Image.color = new UnityEngine.Color(Image.color.r, Image.color.g, Image.color.b, 1);
        }
    }
    public void ClearCacheBanner()
    {
        TextureTipManager.Instance.ClearCacheById(ImageId);
    }
    #endregion

    #region guild ranking
    /// <summary>
    /// Called when the guild scroll reaches an end; ignored while a request is in flight, before
    /// the first page, or at maxRecordRank rows. Motion stops and the view is pinned to the edge
    /// row before fetching. At the top with topGuildRank 1 there is nothing above, so the block
    /// lifts at once; at the bottom, a page is requested each time.
    /// </summary>
    public void ScrollGuildRankingValueChange(bool isAddTop)
    {
        if (isBlockCallGuildRankingAPI || !isFirstInitGuildRankingDone || list.Count >= maxRecordRank)
        {
            return;
        }
        ScrollRectGuildRanking.StopMovement();
        isBlockCallGuildRankingAPI = true;
        if (isAddTop)
        {
            ScrollGuildRanking.JumpToIndex(0, false);
            if (topGuildRank > 1)
            {
                GetListGuildRanking(true);
                return;
            }
        }
        else
        {
            ScrollGuildRanking.JumpToIndex(list.Count - 1, false);
            GetListGuildRanking(false);
            return;
        }
        isBlockCallGuildRankingAPI = false;
        SceneManager.Instance.HideLoading();
    }
    /// <summary>
    /// Replaces the list with a new one and hides the point-gap tip until a page containing the
    /// player's guild arrives.
    /// </summary>
    public void ResetDataGuildRanking()
    {
        topGuildRank = 0;
        bottomGuildRank = 0;
        isFirstInitGuildRankingDone = false;
        isBlockCallGuildRankingAPI = false;
        indexGuildRanking = 0;
        TipGuildRanking.SetActive(false);
        list = new List<GuildRankingData>();
    }
    /// <summary>
    /// The first call centres a window of numberGetRank ranks on the player's guild rank. With 10
    /// per page and rank 37, it requests 32 to 41 (top 32, bottom 42). If the rank minus 5 is not
    /// positive, as for rank 4 or an unranked 0, it requests 1 to 10.
    /// </summary>
    public void GetListGuildRanking(bool isTopAdd)
    {
        // Blocks further scroll-triggered requests at once; DelayUnblockCallAPI or the rank-1
        // early return clears the block.
        isBlockCallGuildRankingAPI = true;
        UserHeroesChallenge myUserSeason = SF.Get<HeroesChallengeService>().GetCurrentUserSeason();
        if (myUserSeason != null && UserHeroesChallengeSeasonInfo != null)
        {
            if (!isFirstInitGuildRankingDone)
            {
                guildRank = UserHeroesChallengeSeasonInfo.CurrentGuildRank;
                if (guildRank > 0 && guildRank - (numberGetRank / 2) > 0)
                {
                    topGuildRank = guildRank - (numberGetRank / 2);
                    bottomGuildRank = guildRank + (numberGetRank / 2);
                }
                else
                {
                    topGuildRank = 1;
                    bottomGuildRank = 1 + numberGetRank;
                }
                SF.Get<HeroesChallengeService>().GetListGuildRanking(myUserSeason.Id, GameDefine.AREA_ID_GLOBAL, topGuildRank, bottomGuildRank - 1, (List<GuildRanking> res) =>
                {
                    InitGuildRanking(res, true);
                });
            }
            else
            {
                // Upward page: stops at rank 1. From top 7 (below 10) it requests 1 to 6; from top
                // 32 it requests 22 to 31.
                if (isTopAdd)
                {
                    if (topGuildRank <= 1)
                    {
                        SceneManager.Instance.HideLoading();
                        isBlockCallGuildRankingAPI = false;
                        return;
                    }
                    else
                    {
                        if (topGuildRank < numberGetRank)
                        {
                            SF.Get<HeroesChallengeService>().GetListGuildRanking(myUserSeason.Id, GameDefine.AREA_ID_GLOBAL, 1, topGuildRank - 1, (List<GuildRanking> res) =>
                            {
                                InitGuildRanking(res, isTopAdd);
                            });
                            // The window moves before the response arrives; StartInit later
                            // rebuilds both bounds from the rows actually held.
                            topGuildRank = 1;
                        }
                        else
                        {
                            SF.Get<HeroesChallengeService>().GetListGuildRanking(myUserSeason.Id, GameDefine.AREA_ID_GLOBAL, topGuildRank - numberGetRank, topGuildRank - 1, (List<GuildRanking> res) =>
                            {
                                InitGuildRanking(res, isTopAdd);
                            });
                            topGuildRank = topGuildRank - numberGetRank;
                        }
                    }
                }
                else
                {
                    // Downward page: from bottom 42 it requests 42 to 51 and moves bottom to 52.
                    SF.Get<HeroesChallengeService>().GetListGuildRanking(myUserSeason.Id, GameDefine.AREA_ID_GLOBAL, bottomGuildRank, bottomGuildRank + numberGetRank - 1, (List<GuildRanking> res) =>
                    {
                        InitGuildRanking(res, isTopAdd);
                    });
                    bottomGuildRank = bottomGuildRank + numberGetRank;
                }
            }
        }
        else
        {
            // Without a current season or season info, nothing can be requested, so the screen is
            // marked ready.
            _isReadyShow = true;
        }
    }
    /// <summary>
    /// Scans the page for the player's guild. When that guild is not the page's first row, the tip
    /// shows the score gap to the row above, e.g. 1250 against 1180 gives 70. The tip is hidden in
    /// REWARD_TIME and STATISTIC_TIME, or when the gap is 0 or less. StartInit then adds the rows.
    /// </summary>
    public void InitGuildRanking(List<GuildRanking> lstResult, bool isAddTop)
    {
        if (list.Count < maxRecordRank)
        {
            for (int i = 0; i < lstResult.Count; i++)
            {
                if (lstResult[i].IsMyGuild)
                {
                    indexGuildRanking = i;
                    if (i > 0)
                    {
                        int point = lstResult[i - 1].CurrentScore - lstResult[i].CurrentScore;
                        // The TextMeshPro size tag shrinks the Pt suffix next to the number.
                        PointToUpRranking.text = point.ToString() + "<size=15>Pt";
                        ArenaSeasonTime state = SF.Get<HeroesChallengeService>().GetHeroesChallengeSeasonTime();
                        if (state == ArenaSeasonTime.REWARD_TIME || state == ArenaSeasonTime.STATISTIC_TIME)
                        {
                            TipGuildRanking.SetActive(false);
                        }
                        else
                        {
                            TipGuildRanking.SetActive(point > 0);
                        }
                    }
                }
            }
            StartCoroutine(StartInit(lstResult, isAddTop));
        }
        else
        {
            // At the cap, no rows are added and the screen is marked ready.
            _isReadyShow = true;
        }
    }
    /// <summary>
    /// Adds one row per frame. Upward pages are walked from last to first and inserted at index 0,
    /// so the list stays in ascending rank order; downward pages are appended in order. Either way,
    /// insertion stops at maxRecordRank rows.
    /// </summary>
    IEnumerator StartInit(List<GuildRanking> lstResult, bool isTopAdd)
    {
        if (isTopAdd)
        {
            if (lstResult.Count > 0)
            {
                SceneManager.Instance.ShowLoading(true, true);
            }
            for (int i = lstResult.Count - 1; i >= 0; i--)
            {
                if (list.Count < maxRecordRank)
                {
                    GuildRankingData temp = new GuildRankingData();
                    temp.Ranking = lstResult[i].CurrentRank.ToString();
                    temp.Name = lstResult[i].GuildInfo.GuildName.ToString();
                    temp.Point = lstResult[i].CurrentScore.ToString();
                    temp.RankingStaus = GetStatus(lstResult[i].OldRank, lstResult[i].CurrentRank);
                    temp.Icon = lstResult[i].GuildInfo.MarkIconId;
                    list.Insert(0, temp);
                    yield return null;
                }
            }
        }
        else
        {
            if (lstResult.Count > 0)
            {
                SceneManager.Instance.ShowLoading(true, true);
            }
            else
            {
                // An empty downward page rolls back the advance made in GetListGuildRanking; the
                // bounds are recomputed from the list below whenever it has rows.
                bottomGuildRank = bottomGuildRank - numberGetRank;
            }
            for (int i = 0; i < lstResult.Count; i++)
            {
                if (list.Count < maxRecordRank)
                {
                    GuildRankingData temp = new GuildRankingData();
                    temp.Ranking = lstResult[i].CurrentRank.ToString();
                    temp.Name = lstResult[i].GuildInfo.GuildName.ToString();
                    temp.Point = lstResult[i].CurrentScore.ToString();
                    temp.RankingStaus = GetStatus(lstResult[i].OldRank, lstResult[i].CurrentRank);
                    temp.Icon = lstResult[i].GuildInfo.MarkIconId;
                    list.Add(temp);
                    yield return null;
                }
            }
        }

        // First page: binds the whole list, waits a frame, then jumps so the player's guild sits
        // one row below the top. For example, index 5 jumps to row 4, and index 0 passes -1.
        if (!isFirstInitGuildRankingDone)
        {
            ScrollGuildRanking.Init(list);
            isFirstInitGuildRankingDone = true;
            yield return null;
            ScrollGuildRanking.JumpToIndex(this.indexGuildRanking - 1, true);
        }
        else
        {
            // Later pages tell the scroll view how many rows were inserted at the top, or that
            // rows were added at the bottom; empty pages change nothing.
            if (lstResult != null && lstResult.Count > 0)
            {
                if (isTopAdd)
                {
                    ScrollGuildRanking.InsertItem(lstResult.Count);
                }
                else
                {
                    ScrollGuildRanking.AddItem();
                }
            }
        }
        // Rebuilds the window from the rows held: top is the first row's rank, and bottom is one
        // past the last row's rank, with the literal suffix removed before parsing. Rows 22 to 41
        // give top 22 and bottom 42.
        if (list != null && list.Count > 0)
        {
            bottomGuildRank = Int32.Parse(list[list.Count - 1].Ranking.Replace("<size=20>位", string.Empty)) + 1;
            topGuildRank = Int32.Parse(list[0].Ranking.Replace("<size=20>位", string.Empty));
        }
        StartCoroutine(DelayUnblockCallAPI());
    }

    /// <summary>
    /// Waits 0.25 s before allowing the next scroll-triggered request, so a scroll still resting at
    /// an edge does not fire another page at once. It also ends the screen's loading state.
    /// </summary>
    IEnumerator DelayUnblockCallAPI()
    {
        yield return new WaitForSeconds(0.25f);
        isBlockCallGuildRankingAPI = false;
        SceneManager.Instance.HideLoading();
        _isReadyShow = true;
    }
    #endregion

    #region personal ranking
    /// <summary>
    /// Same edge handling as ScrollGuildRankingValueChange, applied to the personal list and its
    /// own block flag.
    /// </summary>
    public void ScrollPersonalRankingValueChange(bool isAddTop)
    {
        if (isBlockCallPersonalRankingAPI || !isFirstInitPersonalRankingDone || listPersonalData.Count >= maxRecordRank)
        {
            return;
        }
        ScrollRectPersonalRanking.StopMovement();
        isBlockCallPersonalRankingAPI = true;
        if (isAddTop)
        {
            ScrollPersonalRanking.JumpToIndex(0, false);
            if (topPersonalRank > 1)
            {
                GetListPersonalRanking(true);
                return;
            }
        }
        else
        {
            ScrollPersonalRanking.JumpToIndex(listPersonalData.Count - 1, false);
            GetListPersonalRanking(false);
            return;
        }
        isBlockCallPersonalRankingAPI = false;
        SceneManager.Instance.HideLoading();
    }
    /// <summary>
    /// Same reset for the personal ranking; there is no tip to hide.
    /// </summary>
    public void ResetDataPersonalRanking()
    {
        topPersonalRank = 0;
        bottomPersonalRank = 0;
        isFirstInitPersonalRankingDone = false;
        isBlockCallPersonalRankingAPI = false;
        indexPersonalRanking = 0;
        listPersonalData = new List<PersonalRankingData>();
    }
    /// <summary>
    /// Same window arithmetic as GetListGuildRanking, centred on CurrentPersonalGuildRank. Each
    /// request passes false as the first argument of GetListPersonalRanking.
    /// </summary>
    public void GetListPersonalRanking(bool isTopAdd)
    {
        isBlockCallPersonalRankingAPI = true;
        UserHeroesChallenge myUserSeason = SF.Get<HeroesChallengeService>().GetCurrentUserSeason();
        if (myUserSeason != null && UserHeroesChallengeSeasonInfo != null)
        {
            if (!isFirstInitPersonalRankingDone)
            {
                personalRank = UserHeroesChallengeSeasonInfo.CurrentPersonalGuildRank;
                if (personalRank > 0 && personalRank - (numberGetRank / 2) > 0)
                {
                    topPersonalRank = personalRank - (numberGetRank / 2);
                    bottomPersonalRank = personalRank + (numberGetRank / 2);
                }
                else
                {
                    topPersonalRank = 1;
                    bottomPersonalRank = 1 + numberGetRank;
                }
                SF.Get<HeroesChallengeService>().GetListPersonalRanking(false, myUserSeason.Id, GameDefine.AREA_ID_GLOBAL, topPersonalRank, bottomPersonalRank - 1, (List<PersonalRanking> res) =>
                {
                    InitPersonalRanking(res, true);
                });
            }
            else
            {
                if (isTopAdd)
                {
                    if (topPersonalRank <= 1)
                    {
                        SceneManager.Instance.HideLoading();
                        isBlockCallPersonalRankingAPI = false;
                        return;
                    }
                    else
                    {
                        if (topPersonalRank < numberGetRank)
                        {
                            SF.Get<HeroesChallengeService>().GetListPersonalRanking(false, myUserSeason.Id, GameDefine.AREA_ID_GLOBAL, 1, topPersonalRank - 1, (List<PersonalRanking> res) =>
                            {
                                InitPersonalRanking(res, isTopAdd);
                            });
                            topPersonalRank = 1;
                        }
                        else
                        {
                            SF.Get<HeroesChallengeService>().GetListPersonalRanking(false, myUserSeason.Id, GameDefine.AREA_ID_GLOBAL, topPersonalRank - numberGetRank, topPersonalRank - 1, (List<PersonalRanking> res) =>
                            {
                                InitPersonalRanking(res, isTopAdd);
                            });
                            topPersonalRank = topPersonalRank - numberGetRank;
                        }
                    }
                }
                else
                {
                    SF.Get<HeroesChallengeService>().GetListPersonalRanking(false, myUserSeason.Id, GameDefine.AREA_ID_GLOBAL, bottomPersonalRank, bottomPersonalRank + numberGetRank - 1, (List<PersonalRanking> res) =>
                    {
                        InitPersonalRanking(res, isTopAdd);
                    });
                    bottomPersonalRank = bottomPersonalRank + numberGetRank;
                }
            }
        }
        else
        {
            _isReadyShow = true;
        }
    }
    /// <summary>
    /// Finds the player's row by comparing each CurrentRank with personalRank as Int32, not by a
    /// flag. There is no point-gap tip in the personal list.
    /// </summary>
    public void InitPersonalRanking(List<PersonalRanking> lstResult, bool isAddTop)
    {
        if (listPersonalData.Count < maxRecordRank)
        {
            for (int i = 0; i < lstResult.Count; i++)
            {
                if (System.Convert.ToInt32(lstResult[i].CurrentRank) == System.Convert.ToInt32(personalRank))
                {
                    indexPersonalRanking = i;
                }
            }
            StartCoroutine(StartInitPersonal(lstResult, isAddTop));
        }
    }
    /// <summary>
    /// Mirrors StartInit. A row whose UserInfo is null gets no icon or name, and a null Leader
    /// gives an empty icon id. GlobalRanking is stored alongside the in-guild rank.
    /// </summary>
    IEnumerator StartInitPersonal(List<PersonalRanking> lstResult, bool isTopAdd)
    {
        if (isTopAdd)
        {
            if (lstResult.Count > 0)
            {
                SceneManager.Instance.ShowLoading(true, true);
            }
            for (int i = lstResult.Count - 1; i >= 0; i--)
            {
                if (listPersonalData.Count < maxRecordRank)
                {
                    PersonalRankingData temp = new PersonalRankingData();
                    temp.Ranking = lstResult[i].CurrentRank.ToString();
                    if (lstResult[i].UserInfo != null)
                    {
                        if (lstResult[i].UserInfo.Leader != null)
                        {
                            temp.Icon = lstResult[i].UserInfo.Leader.ThumbnailImageId.ToString();
                        }
                        else
                        {
                            temp.Icon = string.Empty;
                        }

                        temp.Name = lstResult[i].UserInfo.Nickname;
                    }
                    temp.GlobalRanking = lstResult[i].GlobalRanking.ToString();
                    temp.RankingStaus = GetStatus(lstResult[i].OldRank, lstResult[i].CurrentRank);
                    temp.Point = lstResult[i].CurrentScore.ToString();
                    listPersonalData.Insert(0, temp);
                    yield return null;
                }
            }
        }
        else
        {
            if (lstResult.Count > 0)
            {
                SceneManager.Instance.ShowLoading(true, true);
            }
            else
            {
                bottomPersonalRank = bottomPersonalRank - numberGetRank;
            }
            for (int i = 0; i < lstResult.Count; i++)
            {
                if (listPersonalData.Count < maxRecordRank)
                {
                    PersonalRankingData temp = new PersonalRankingData();
                    temp.Ranking = lstResult[i].CurrentRank.ToString();
                    if (lstResult[i].UserInfo != null)
                    {
                        if (lstResult[i].UserInfo.Leader != null)
                        {
                            temp.Icon = lstResult[i].UserInfo.Leader.ThumbnailImageId.ToString();
                        }
                        else
                        {
                            temp.Icon = string.Empty;
                        }

                        temp.Name = lstResult[i].UserInfo.Nickname;
                    }
                    temp.GlobalRanking = lstResult[i].GlobalRanking.ToString();
                    temp.RankingStaus = GetStatus(lstResult[i].OldRank, lstResult[i].CurrentRank);
                    temp.Point = lstResult[i].CurrentScore.ToString();
                    listPersonalData.Add(temp);
                    yield return null;
                }
            }
        }

        if (!isFirstInitPersonalRankingDone)
        {
            ScrollPersonalRanking.Init(listPersonalData);
            isFirstInitPersonalRankingDone = true;
            yield return null;
            // Jumps so the player's row sits one below the top, as in the guild list.
            ScrollPersonalRanking.JumpToIndex(this.indexPersonalRanking - 1, true);
        }
        else
        {
            if (lstResult != null && lstResult.Count > 0)
            {
                if (isTopAdd)
                {
                    ScrollPersonalRanking.InsertItem(lstResult.Count);
                }
                else
                {
                    ScrollPersonalRanking.AddItem();
                }
            }
        }
        if (listPersonalData != null && listPersonalData.Count > 0)
        {
            bottomPersonalRank = Int32.Parse(listPersonalData[listPersonalData.Count - 1].Ranking.Replace("<size=20>位", string.Empty)) + 1;
            topPersonalRank = Int32.Parse(listPersonalData[0].Ranking.Replace("<size=20>位", string.Empty));
        }
        StartCoroutine(DelayUnblockCallPersonalAPI());
    }
    /// <summary>
    /// Unlike DelayUnblockCallAPI, this leaves _isReadyShow alone, so readiness comes from the
    /// guild ranking path.
    /// </summary>
    IEnumerator DelayUnblockCallPersonalAPI()
    {
        yield return new WaitForSeconds(0.25f);
        isBlockCallPersonalRankingAPI = false;
        SceneManager.Instance.HideLoading();
    }
    #endregion
    /// <summary>
    /// Reports HOME as the active footer button for this screen.
    /// </summary>
    protected override FooterButtonType ActiveFooterButton
    {
        get { return FooterButtonType.HOME; }
    }

    /// <summary>
    /// Clears the static loading flag in case the object is destroyed between BeforeShow and
    /// AfterShow.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        isLoadTopGuild = false;
    }

    /// <summary>
    /// An old rank of 0 counts as newly ranked: UP when the new rank is positive. Otherwise a
    /// smaller number is better: 5 to 3 is UP, 3 to 5 is DOWN, and equal ranks are NONE.
    /// </summary>
    public RankingStatus GetStatus(int oldRank, int newRank)
    {
        RankingStatus status = RankingStatus.NONE;
        if (oldRank == 0)
        {
            if (newRank > 0)
            {
                status = RankingStatus.UP;
            }
        }
        else
        {
            if (oldRank > newRank)
            {
                status = RankingStatus.UP;
            }
            else if (oldRank < newRank)
            {
                status = RankingStatus.DOWN;
            }
        }
        return status;
    }


    /// <summary>
    /// Parks TextNews2 at x 640. News of 20 characters or fewer puts TextNews1 at x 0 with no
    /// scrolling. Longer news starts the ticker with temp = 2.5 + (length - 21) × 0.05, so 21
    /// characters give 2.5 and 41 give 3.5.
    /// </summary>
    public void CheckRunText(string text)
    {
        // Stops any running ticker first, so repeated loads (as after check-in) do not stack
        // loops.
        StopCoroutine("RunTextAction");
        UpdatePositonText2(640f);
        if (text.Length > 20)
        {
            temp = 2.5f + (text.Length - 21) * 0.05f;
            UpdatePositonText1(640f);
            StartCoroutine("RunTextAction");
        }
        else
        {
            UpdatePositonText1(0f);
        }
    }

    /// <summary>
    /// Waits one frame, then tweens TextNews1 from its x to minus its width over timeMove and parks
    /// it at 640 when done. TextNews2 starts after timeMove - timeMove/temp seconds: with timeMove
    /// 8, temp 2.5 gives 4.8 s and temp 3.5 about 5.71 s. The loop repeats by name after the same
    /// wait, so longer news spaces the labels further apart.
    /// </summary>
    private IEnumerator RunTextAction()
    {
        yield return null;
        LeanTween.value(gameObject, TextNews1.anchoredPosition.x, -TextNews1.sizeDelta.x, timeMove).setOnUpdate((float val) =>
        {
            UpdatePositonText1(val);
        }).setOnComplete(() =>
        {
            UpdatePositonText1(640f);
        });
        yield return new WaitForSeconds(timeMove - timeMove / temp);
        LeanTween.value(gameObject, TextNews2.anchoredPosition.x, -TextNews2.sizeDelta.x, timeMove).setOnUpdate((float val) =>
        {
            UpdatePositonText2(val);
        }).setOnComplete(() =>
        {
            UpdatePositonText2(640f);
        });
        yield return new WaitForSeconds(timeMove - timeMove / temp);
        StartCoroutine("RunTextAction");
    }
    private void UpdatePositonText1(float x)
    {
        TextNews1.anchoredPosition = new Vector2(x, 0);
    }
    private void UpdatePositonText2(float x)
    {
        TextNews2.anchoredPosition = new Vector2(x, 0);
    }

    /// <summary>
    /// Set by CheckBanner on each show from the same season state used for the banner.
    /// </summary>
    public bool IsStatisticTime
    {
        get { return _isStatisticTime; }
        set
        {
            _isStatisticTime = value;
            NotifyProperty("IsStatisticTime", _isStatisticTime);
        }
    }
}
