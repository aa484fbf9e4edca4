/*
 * View model for the arena screen. It builds the point-reward strip, tracks the season phase and
 * the daily battle slots, and decides whether and how a match search may start. BeforeLoad starts
 * a coroutine that loads the user's season record and the reward thresholds into
 * CurrentRewardList, and IsReadyShow stays false until that coroutine ends. BeforeShow then
 * refreshes the league title, team stats, penalty state and the first-time or promotion dialogs.
 * While the screen is shown, Update counts down to the end or start of a slot and re-reads the
 * phase. CheckTittleArena sets seasonTime, _isInBattleTime and BlockFindMatch, and
 * OnSelectAutoJoin, the AlertStatus setter and the bonus-text loop all read them; the carousel's
 * team index is written back to teamService before edit, search or hide.
 */
#define LOGGER
using System;
using System.Collections;
using System.Collections.Generic;
using Foundation.Databinding.Model;
using UI;
using UnityEngine;
using UnityEngine.UI;
using static CommonObj;
using TMPro;

/// <summary>
/// ガチ画面ViewModel
/// NOTE: NotifyProperty("プロパティ名"); でUIと紐付けたプロパティを更新できます。
///
/// </summary>
public class SceneGachiViewModel : SceneContext {
    #region データベース取得用サービス

    /// <summary>
    /// Services are resolved through SF.Get when the instance is constructed and kept for its
    /// lifetime; arenaService supplies the season, slot, penalty, promotion and reward data used
    /// throughout.
    /// </summary>
    protected TeamService teamService = SF.Get<TeamService>();
    private UserInfoService userInfoService = SF.Get<UserInfoService>();
    protected ArenaService arenaService = SF.Get<ArenaService>();
    private CustomTutorialService cutomTutorialService = SF.Get<CustomTutorialService>();
    protected Gamerewardservice gamerewardservice = SF.Get<Gamerewardservice>();
    protected GiftboxService GiftboxService = SF.Get<GiftboxService>();

    public List<Sprite> OnOffBtn;
    #endregion
    #region フィールド変数

    //チーム切り替え用ボタンの状態を保持
    protected bool isSwitchState = false;

    /// <summary>
    /// Team carousel. Awake initialises it with the stored current team id and the team count, and
    /// its CurrentTeam index is what gets saved as the current team on hide, edit and auto-join.
    /// </summary>
    public LoopScrollViewGachi scrControl;

    /// <summary>
    /// Bound list of reward entries. AddRewardItem appends them in creation order, with point
    /// rewards and play-off markers interleaved.
    /// </summary>
    public ObservableCollection<RewardArenaPointController> CurrentRewardList = new ObservableCollection<RewardArenaPointController>();
    /// <summary>
    /// Pairs of reward id (Id) and point threshold (Num) for the season, filled in
    /// CreateListArenaPointReward; the list is empty when no season is found.
    /// </summary>
    protected List<ItemNum> lstReward = new List<ItemNum>();
    [SerializeField] private string _titleTeam = string.Empty;
    [SerializeField] private string _btnRank = string.Empty;
    /// <summary>
    /// チーム選択状態に変更を検知させるフラグ。
    /// ユーザー情報更新時にチーム変更が行われているかチェックするのに使用する事を想定
    /// </summary>
    protected bool isChangeCurrentTeam = false;

    /// <summary>
    /// Becomes true at the first reward whose threshold is above the user's points. After that,
    /// later rewards are not marked as the next one, and CreateListArenaPointReward no longer
    /// overrides CurReceiveReward with the last index.
    /// </summary>
    protected bool isShowNextReward = false;

    /// <summary>
    /// Content rect of the reward strip. Its local y is the scroll position, moved in steps of
    /// RewardWidth offset by TempSize.
    /// </summary>
    public RectTransform ListRewardArena;

    /// <summary>
    /// Index of the reward the strip scrolls to: the first unreached reward, or the last index when
    /// every threshold is reached.
    /// </summary>
    protected int CurReceiveReward = 0;
    
    /// <summary>
    /// HP(選択した5人の戦闘力合計)
    /// </summary>
    [SerializeField] private long _hp;
    /// <summary>
    /// ATK(選択した5人の戦闘力合計)
    /// </summary>
    [SerializeField] private long _atk;
    /// <summary>
    /// DEF(選択した5人の戦闘力合計)
    /// </summary>
    [SerializeField] private long _def;
    /// <summary>
    /// SPEED(選択した5人の戦闘力合計)
    /// </summary>
    [SerializeField] private long _speed;
    /// <summary>
    /// 現在のチーム（スクロールで変更されても反応を返さない）
    /// </summary>
    [SerializeField] private AppData.UserTeam _curTeam;
    /// <summary>
    /// 現在表示しているチーム
    /// </summary>
    int _team;

    [SerializeField]
    bool _blockStart;
    /// <summary>
    /// User's arena points as shown on screen. CreateRewarArenaPointItem also compares each
    /// threshold against this value.
    /// </summary>
    [SerializeField]
    int _totalPt;
    /// <summary>
    /// True whenever seasonTime is not the battle phase or no slot is open; see the BlockFindMatch
    /// setter for its side effects.
    /// </summary>
    [SerializeField]
    bool _blockFindMatch;
    bool _blockTeam;
    bool _isPlayOff;
    bool _isShowMainPointRemain;
    bool _isJustUpMaster;

    /// <summary>
    /// Copied from the selected team's isLimitDameArena in SetTotalIndex.
    /// </summary>
    bool _isLimitDame;

    private string _btnHistoryText = string.Empty;
    private string _btnSeachText = string.Empty;
    private string _mainPointRemain = string.Empty;
    private string _playOffPointRemain = string.Empty;
    /// <summary>
    /// Image id for the master-league overlay. justUpMaster sets it, and changeTitleText clears it
    /// again.
    /// </summary>
    private string _bgArenaMaster = string.Empty;
    /// <summary>
    /// Overlay whose x scale is 5 in the reset state and 1 after the master overlay is applied.
    /// </summary>
    public GameObject bgBlackMaster;
    public string BgArenaMaster {
        set {
            _bgArenaMaster = value;
            NotifyProperty("BgArenaMaster", _bgArenaMaster);
        }
        get {
            return _bgArenaMaster;
        }
    }
    Color _backgroundColorMaster = Color.black;
    /// <summary>
    /// White here marks that the master overlay is applied. changeTitleText tests for exactly this
    /// colour to decide whether to reset the overlay.
    /// </summary>
    public Color BackgroundColorMaster {
        set {
            _backgroundColorMaster = value;
            NotifyProperty("BackgroundColorMaster", _backgroundColorMaster);
        }
        get {
            return _backgroundColorMaster;
        }
    }

    /// <summary>
    /// Current master season, re-read by IsHaveEvent on each show. When it is null, the finish
    /// dialog sends the user back to my page.
    /// </summary>
    public AppData.MasterArenaSeason currentGachiEvent;
    /// <summary>
    /// The user's record for the current season. checkShowPopupFirstJoin, checkLastDay,
    /// endShowPlayOffProcess and checkShowPopupPlayOffResult dereference it directly, so it must be
    /// loaded before BeforeShow reaches them.
    /// </summary>
    protected AppData.UserArenaSeason currentUser;
    /// <summary>
    /// Season phase (battle, statistic, reward or NULL). It picks Update's branch, the
    /// blocked-search message in OnSelectAutoJoin and whether the remaining-point badge may show.
    /// </summary>
    public ArenaSeasonTime seasonTime;
    /// <summary>
    /// Seconds to the end of the open slot, or to the start of the next slot when none is open, as
    /// computed in CheckTittleArena.
    /// </summary>
    double totalTime;
    /// <summary>
    /// Float copy of totalTime that Update decrements by deltaTime. SetTextTitleTime formats it
    /// into the header.
    /// </summary>
    float tempTotalTime = 0;
    int indexNextTime;
    /// <summary>
    /// Daily PvP slots from the arena config, loaded once in Awake. The indexes returned by
    /// CheckCurrentGachiTime and CheckNextGachiTime point into this list.
    /// </summary>
    List<AppData.MasterAppSetting.PvpTime> ArenaTime = new List<AppData.MasterAppSetting.PvpTime>();
    /// <summary>
    /// True when no later slot exists today. The countdown then targets the first slot's start plus
    /// SECOND_IN_DAY.
    /// </summary>
    bool isAddDay = false;
    /// <summary>
    /// StartTime string of the next slot, passed to TimeHelper for the header and for the
    /// blocked-search dialog.
    /// </summary>
    string nextTimeText = string.Empty;
    /// <summary>
    /// Remaining bonus limit from RemainLimitBonus; a value above zero adds the bonus-time line.
    /// </summary>
    public float tempTimeBonus = 0;

    /// <summary>
    /// Polling period in seconds outside the battle countdown. preTimeCheckRefresh accumulates
    /// deltaTime toward it.
    /// </summary>
    float timeCheckRefresh = 5f;
    float preTimeCheckRefresh;
    /// <summary>
    /// True while a daily slot is open within the battle phase; CheckTittleArena sets it.
    /// </summary>
    public bool _isInBattleTime = true;

    /// <summary>
    /// Bonus lines cycled by Blink on the text component. currentText is the index shown on the
    /// next swap.
    /// </summary>
    public List<string> texts = new List<string>();
    public TextMeshProUGUI text;
    public int currentText;

    /// <summary>
    /// Fade-out, fade-in and hold durations in seconds. One Blink cycle lasts 0.25 + 0.25 + 1.25 =
    /// 1.75 s.
    /// </summary>
    float fadeOut = 0.25f;
    float fadeIn = 0.25f;
    float delay = 1.25f;
    /// <summary>
    /// False only when ShowMessageChangeStatus calls OnSelectAutoJoin after a slot closes, which
    /// selects the detailed next-slot dialog. A user press while blocked finds it true and gets the
    /// short notice.
    /// </summary>
    bool isClickFindMatch = false;

    /// <summary>
    /// Disabled while OnClickSwitchReward animates the strip, so drag input doesn't fight the
    /// tween.
    /// </summary>
    public ScrollRect ScrollReward;
    /// <summary>
    /// Set by DelaySetPos at the end of the reward coroutine; IsReadyShow returns it.
    /// </summary>
    protected bool isCreateRewardDone;

    #endregion

    #region プロパティ

    /// <summary> HP(選択した5人の戦闘力合計) </summary>
    public long HP {
        get { 
            return _hp; 
        }
        set {
            _hp = value;
            NotifyProperty("HP", value);            
        }
    }

    /// <summary> ATK(選択した5人の戦闘力合計) </summary>
    public long ATK {
        get { 
            return _atk; 
        }
        set {
            _atk = value;
            NotifyProperty("ATK", value);
        }
    }

    /// <summary> DEF(選択した5人の戦闘力合計) </summary>
    public long DEF {
        get { 
            return _def; 
        }
        set {
            _def = value;
            NotifyProperty("DEF", value);
        }
    }

    /// <summary> SPEED(選択した5人の戦闘力合計) </summary>
    public long SPEED {
        get { 
            return _speed; 
        }
        set {
            _speed = value;
            NotifyProperty("SPEED", value);
        }
    }

    /// <summary> 現在のチーム（スクロールで変更されても反応を返さない） </summary>
    public AppData.UserTeam CurTeam {
        get {
            return _curTeam;
        }
        set {
            _curTeam = value;
            NotifyProperty("CurTeam", value);
        }
    }

    /// <summary> 現在表示しているチーム </summary>
    public int Team {
        get {
            return _team;
        }
        set {
            _team = value;
            NotifyProperty("Team", value);
        }
    }

    public bool BlockStart {
        get {
            return _blockStart;
        }
        set {
            _blockStart = value;
            NotifyProperty("BlockStart", value);
        }
    }

    /// <summary>
    /// Header text: either the countdown to the slot end or next start, or the label for the reward
    /// or statistic phase.
    /// </summary>
    public string TitleTeam {
        get {
            return _titleTeam;
        }
        set {
            _titleTeam = value;
            NotifyProperty("TitleTeam", value);
        }
    }

    public int TotalPt {
        get {
            return _totalPt;
        }
        set {
            _totalPt = value;
            NotifyProperty("TotalPt", value);
        }
    }

    public string BtnRank {
        get {
            return _btnRank;
        }
        set {
            _btnRank = value;
            NotifyProperty("BtnRank", value);
        }
    }

    /// <summary>
    /// The field is assigned before the branch, so the AlertStatus setter, which reads
    /// BlockFindMatch, already sees the new value.
    /// </summary>
    public bool BlockFindMatch {
        get {
            return _blockFindMatch;
        }
        set {
            _blockFindMatch = value;
            // Blocking stops the penalty polling coroutine and forces AlertStatus to NONE.
            // Unblocking re-runs CheckRealTimePenalty, which may start the polling again.
            if (_blockFindMatch)
            {
                StopCoroutine("CheckRealTimePenaltyAction");
                AlertStatus = AlertStatus.NONE;
            }
            else
            {
                CheckRealTimePenalty();
            }
            NotifyProperty("BlockFindMatch", value);
        }
    }

    public bool BlockTeam {
        get {
            return _blockTeam;
        }
        set {
            _blockTeam = value;
            NotifyProperty("BlockTeam", value);
        }
    }

    public string BtnHistoryText {
        get {
            return _btnHistoryText;
        }
        set {
            _btnHistoryText = value;
            NotifyProperty("BtnHistoryText", value);
        }
    }

    public bool IsPlayOff {
        get {
            return _isPlayOff;
        }
        set {
            _isPlayOff = value;
            NotifyProperty("IsPlayOff", value);
        }
    }

    public string BtnSeachText {
        get {
            return _btnSeachText;
        }
        set {
            _btnSeachText = value;
            NotifyProperty("BtnSeachText", value);
        }
    }

    public bool IsShowMainPointRemain {
        get {
            return _isShowMainPointRemain;
        }
        set {
            _isShowMainPointRemain = value;
            NotifyProperty("IsShowMainPointRemain", value);
        }
    }

    public string MainPointRemain {
        get {
            return _mainPointRemain;
        }
        set {
            _mainPointRemain = value;
            NotifyProperty("MainPointRemain", value);
        }
    }

    public string PlayOffPointRemain {
        get {
            return _playOffPointRemain;
        }
        set {
            _playOffPointRemain = value;
            NotifyProperty("PlayOffPointRemain", value);
        }
    }

    public bool IsJustUpMaster {
        get {
            return _isJustUpMaster;
        }
        set {
            _isJustUpMaster = value;
            NotifyProperty("IsJustUpMaster", value);
        }
    }

    public bool IsLimitDame {
        get {
            return _isLimitDame;
        }
        set {
            _isLimitDame = value;
            NotifyProperty("IsLimitDame", value);
        }
    }

    [SerializeField] private bool _blockBonus;
    public bool BlockBonus {
        get {
            return _blockBonus;
        }
        set {
            _blockBonus = value;
            NotifyProperty("BlockBonus", value);
        }
    }

    [SerializeField] private bool _haveReward = true;
    public bool HaveReward {
        get {
            return _haveReward;
        }
        set {
            _haveReward = value;
            NotifyProperty("HaveReward", value);
        }
    }

    /// <summary>
    /// The setter can override a true request.
    /// </summary>
    [SerializeField] private bool _isShowPointRemain = true;
    public bool IsShowPointRemain {
        get {
            return _isShowPointRemain;
        }
        set {
            _isShowPointRemain = value;
            // A true request becomes false during play-off or the statistic and reward phases, so
            // callers may pass PointRemain > 0 without checking the phase. The value actually
            // stored is what gets notified.
            if(value)
            {
                if(IsPlayOff || seasonTime == ArenaSeasonTime.STATISTIC_TIME || seasonTime == ArenaSeasonTime.REWARD_TIME)
                {
                    _isShowPointRemain = false;
                }
            }
            NotifyProperty("IsShowPointRemain", _isShowPointRemain);
        }
    }

    /// <summary>
    /// Points still needed for the next unreached reward: for example, a 500 threshold with 320
    /// points gives 180.
    /// </summary>
    [SerializeField] private int _pointRemain;
    public int PointRemain {
        get {
            return _pointRemain;
        }
        set {
            _pointRemain = value;
            NotifyProperty("PointRemain", value);
        }
    }

    #endregion

    /// <summary>
    /// Ready only after DelaySetPos has run at the end of CreateListArenaPointReward.
    /// </summary>
    public override bool IsReadyShow {
        get {
            return isCreateRewardDone;
        }
    }

    /// <summary>
    /// ボタンを押下した時に使用する
    /// </summary>
    public void OnSelectEditTeam() {

        // 遷移のフラグを更新
        this.isSwitchState = true;

        // The carousel's team is saved as current before switching, so the edit scene works on the
        // team shown here. isSwitchState, set above, keeps BeforeHide from writing it again.
        teamService.SetCurrentTeam(scrControl.CurrentTeam.ToString());
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_EDIT_TEAM_MONSTER);

    }

    protected override FooterButtonType ActiveFooterButton {
        get { return FooterButtonType.HOME; }
    }

    /// <summary>
    /// Read from the master app settings on every call. It is virtual so a derived screen can
    /// supply another config.
    /// </summary>
    public virtual AppData.ArenaConfig getArenaConfig() {
        return SF.Get<MasterAppSettingService>().GetConfig<AppData.ArenaConfig>();
    }
    protected override void Awake() {
        base.Awake();
        if (scrControl != null) {
            // Team ids are parsed as integers and used directly as carousel indexes, so they must
            // be numeric strings.
            int CurrentTeam = int.Parse(teamService.GetCurrentTeam().Id);
            int totalTeam = teamService.GetAllTeam().Count;
            scrControl.Init(CurrentTeam, totalTeam);
        }

        // This only flags a change; BeforeShow moves the carousel on the next show.
        this.RegisterListener<AppData.UserInfo>(this.OnChangeUserInfo);
        // Slots are read once here and not re-read later in this class.
        ArenaTime = getArenaConfig().TimeList;
        OnBtnHelpClick += OnHelpBtnClick;
    }

    /// <summary>
    /// Master-league users get the arena-mode help page; everyone else, including a null
    /// currentUser, gets the main-league page. Both open in the web-view dialog with the server's
    /// web parameters appended.
    /// </summary>
    public virtual void OnHelpBtnClick() {
        if (currentUser != null && currentUser.IsMasterLeague)
        {
            string url = string.Format("{0}/web/page?id={1}&{2}", SettingHelper.SERVER_URL, GameDefine.HELP_ARENA_MODE, SettingHelper.WebParam());
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_WEB_VIEW, null, HelpViewModel.WebStaticType.HelpArenaMode, url);
        }
        else
        {
            string url = string.Format("{0}/web/page?id={1}&{2}", SettingHelper.SERVER_URL, GameDefine.HELP_ARENA_MODE_MAIN, SettingHelper.WebParam());
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_WEB_VIEW, null, HelpViewModel.WebStaticType.HelpArenaModeMain, url);
        }
    }

    /// <summary>
    /// ユーザー情報が変更された時に更新する
    /// </summary>
    /// <param name="change">Change.</param>
    public virtual void OnChangeUserInfo(AppData.UserInfo change) {
        // Consumed in BeforeShow, which moves the carousel to the stored current team and then
        // resets this flag.
        isChangeCurrentTeam = true;
    }

    public override void BeforeLoad() {
        base.BeforeLoad();
        // The reward strip is built over several frames, and IsReadyShow stays false until the
        // coroutine finishes.
        StartCoroutine(CreateListArenaPointReward());
    }

    protected void SetPosArenaReward() {
        // Index 0 puts the strip at y = 0. Any other index gives y = RewardWidth × (index − 1) +
        // TempSize; for example, index 3 gives 140 × 2 + 100 = 380.
        if (CurReceiveReward == 0) {
            ListRewardArena.localPosition = new Vector3(ListRewardArena.localPosition.x, 0);
        } else {
            ListRewardArena.localPosition = new Vector3(ListRewardArena.localPosition.x, RewardWidth * (CurReceiveReward - 1) + TempSize);
        }
    }

    public virtual void checkAndClickHelp()
    {
        // Help opens on its own in two cases. The first is a master user whose master help flag is
        // unset and who has no play-off-to-master promotion pending; justUpMaster calls this again
        // once its animation is over. The second is a non-master user whose main help flag is
        // unset.
        if((!SF.Get<UserPreferenceService>().GetBool(GameDefine.HELP_ARENA_FIRST_SHOW, false) && currentUser != null && currentUser.IsMasterLeague && !checkUpShowMater())
        || (!SF.Get<UserPreferenceService>().GetBool(GameDefine.HELP_ARENA_MAIN_FIRST_SHOW, false) && currentUser != null && !currentUser.IsMasterLeague))
        {
            OnHelpBtnClick();
        }
    }

    public virtual void setUserArenaSeason()
    {
        // The flag passed to GetCurrentUserSeason is false here and in the other season reads on
        // this path.
        currentUser = arenaService.GetCurrentUserSeason(false);
    }

    public virtual AppData.MasterArenaSeason getMasterArenaSeason()
    {
        return arenaService.GetCurrentSeason(false);
    }

    public override void BeforeShow() {
        // Title, background type and league texts are computed before the base call runs.
        changeTitleText();
        base.BeforeShow();
        // Effect
        if (SceneManager.Instance.isBattleBack) {
            if (SceneManager.Instance.ScreenFaderImg != null) {
                SceneManager.Instance.ScreenFaderImg.color = new Color(0, 0, 0, 0);
                SceneManager.Instance.ScreenFaderImg.GetComponent<Canvas>().enabled = false;
            }
            SceneManager.Instance.isBattleBack = false;
        }

        // Clearing isSwitchState lets carousel scrolling update the stats again. isClickFindMatch
        // true makes a press on a blocked search show the short notice.
        isSwitchState = false;
        isClickFindMatch = true;

        checkAndClickHelp();
        // On the first show, currentUser comes from CreateListArenaPointReward; later shows
        // re-read it here.
        if(isInit)
        {
            setUserArenaSeason();
        }
        // Pending point-reward dialogs are raised before the rank and title texts are set.
        CheckPointReward();
        isInit = true;
        // SettingText dereferences currentUser, hence the guard.
        if(currentUser != null)
        {
            SettingText();
        }
        // With no running season, the finish dialog returns to my page and the rest of the setup
        // is skipped.
        if(!IsHaveEvent())
        {
            return;
        }
        if(IsBackToBattleAndNoEvent())
        {
            return;
        }
        
		// The stored current team drives both the displayed index and the stat totals.
		CurTeam = teamService.GetCurrentTeam();
		Team = int.Parse(CurTeam.Id);
		SetTotalIndex(CurTeam);

        // The carousel is moved only when user info changed since the last show.
        if (isChangeCurrentTeam) {
            int index = int.Parse(teamService.GetCurrentTeam().Id);
            scrControl.MoveTo(index);
        }

        isChangeCurrentTeam = false;
        
        // After a continued match, the leftover room is quit and the continue flag cleared.
        if( MultiManager._Instance.IsContinue) {
            MultiManager._Instance.IsContinue = false;
            if (MultiManager._Instance.CurRoomMsg != null && MultiManager._Instance.Service != null) {
                MultiManager._Instance.QuitRoom();
            }
        }

        playBGM();
        
        BlockStart = false;
        // Any socket still open or connecting from a previous match is closed on entering this
        // screen.
        if (MultiManager._Instance.Service != null && MultiManager._Instance.Service.IsOpenOrConnecting) {
            MultiManager._Instance.Service.CloseConnection();
        }
        CheckPenalty();
        // The strip is positioned again here, using the CurReceiveReward from the last reward
        // build.
        SetPosArenaReward();
        // Outside the battle phase, the remaining-point badge is hidden whatever the reward build
        // decided.
        if(seasonTime != ArenaSeasonTime.BATTLE_TIME)
        {
            IsShowPointRemain = false;
        }
        // Both popup checks below dereference currentUser.
        checkShowPopupFirstJoin();
        checkShowPopupPlayOffResult();
    }

    public override void BeforeHide() {
        base.BeforeHide();
        
        // 戦闘開始時にはチーム情報を保存する
        if (!isSwitchState) {
            teamService.SetCurrentTeam(scrControl.CurrentTeam.ToString());
        }
        // Penalty polling is stopped while the screen is hidden.
        StopCoroutine("CheckRealTimePenaltyAction");
    }

    public void OnCloseDialogFinishMessage(params object[] args) {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
    }
    protected virtual bool IsHaveEvent()
    {
        // This also refreshes currentGachiEvent, which later code reads as the season.
        currentGachiEvent = getMasterArenaSeason();
        if (currentGachiEvent == null)
        {
            SceneManager.Instance.ShowMessageDialog(string.Empty, GameDefine.ARENA_IS_FINISH_MSG, OnCloseDialogFinishMessage);
            return false;
        }
        return true;
    }

    protected virtual bool IsBackToBattleAndNoEvent()
    {
        BriteLix.SceneState lastState = SceneManager.Instance.GetLastState();
        if (lastState != null && lastState.ContextEnum == ContextEnum.SCENE_BATTLE && currentGachiEvent == null)
        {
            SceneManager.Instance.ShowMessageDialog(string.Empty, GameDefine.ARENA_IS_FINISH_MSG, OnCloseDialogFinishMessage);
            return true;
        }
        return false;
    }
    
    public override void AfterShow() {
        base.AfterShow();

        // 後始末
        SceneManager.Instance.SkipShowSystemDialog = false;

        AppData.UserInfo user = userInfoService.FindOne();

        // At 10 or more EvraRio points, and once the tutorial flow is finished, the rune-exchange
        // custom tutorial dialog is offered with its tutorial flag set to false.
        if (user.EvraRioPoint >= 10)
        {
            AppData.MasterCustomTutorial cusTut = cutomTutorialService.GetCustomTutorial(CustomTutorialType.EVRARIO_POINT_EXCHANGE_RUNE);
            if (cusTut != null && TutorialManager.IsFinishTutorial)
            {
                bool isTutorial = false;
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CUSTOM_TUTORIAL, null, cusTut, isTutorial);
            }

        }
        checkLastDay();
    }

    public void Connect()
    {
        // If no socket is open or connecting, the method shows loading, arms a timeout check,
        // subscribes OnConnected and connects. Otherwise it treats the connection as already done.
        if (MultiManager._Instance.Service == null || !MultiManager._Instance.Service.IsOpenOrConnecting)
        {
            SceneManager.Instance.ShowLoading(true,true);
            // CheckConnectionTimeout runs after 10 seconds whether or not the socket opened.
            Invoke("CheckConnectionTimeout",10);
            MultiManager._Instance.OnWebsoketOpen += OnConnected;
            MultiManager._Instance.Connect();
        }
        else
        {
            OnConnected();
        }
    }

    public void CheckConnectionTimeout()
    {
        // Nothing happens if the screen is no longer shown.
        if (Status != ContextStatus.SHOW)
        {
            return;
        }
        // Every OnWebsoketOpen subscriber is dropped, not only OnConnected, before the open state
        // is checked.
        MultiManager._Instance.OnWebsoketOpen = null;
        SceneManager.Instance.HideLoading();
        // The timeout dialog appears only if the socket still isn't open.
        if (MultiManager._Instance.Service == null || !MultiManager._Instance.Service.IsOpen)
        {
            OnConnectTimeout();
        }
    }

    public void OnConnectTimeout()
    {
        if (Status == ContextStatus.SHOW)
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.PVP_ROOM_CONNECTION_TIMEOUT, GameDefine.PVP_ROOM_CONNECTION_TIMEOUT_MSG);
        }
    }
    public void Quit(params object[] args)
    {
        SceneManager.Instance.SwitchBackState();
    }
    public void OnConnected()
    {
        SceneManager.Instance.HideLoading();
    }

    /// <summary>
    /// チームの戦闘力値設定
    /// </summary>
    public void SetTotalIndex(AppData.UserTeam curTeam) {
        // curTeam must be non-null; OnPageChange passes the FindById result straight in.
        HP = curTeam.TotalHP;
        ATK = curTeam.TotalATK;
        DEF = curTeam.TotalDEF;
        SPEED = curTeam.TotalSpeed;
        IsLimitDame = curTeam.isLimitDameArena;
    }

    public virtual void OnPageChange(int a) {
        // The page argument is ignored and scrControl.CurrentTeam is read instead. Nothing changes
        // while a scene switch is under way, so a scroll during a transition leaves CurTeam alone.
        if (!isSwitchState) {
            int index = scrControl.CurrentTeam;
            Team = index;
            CurTeam = teamService.FindById(index.ToString());
            SetTotalIndex(CurTeam);
        }
    }

    public virtual bool isValidTeam(AppData.UserTeam userTeam)
    {
        return arenaService.isValidTeam(userTeam);
    }

    public virtual bool isArenaOfflineSeason()
    {
        // The base screen reports an online season; the value is passed on to the penalty dialog.
        return false;
    }
    public virtual void OnSelectAutoJoin(bool isInSearch = false) {
        // When search is blocked, a dialog explains why. Outside a slot in the battle phase, the
        // wording depends on isClickFindMatch; the reward and statistic phases have their own
        // dialogs, and any other blocked phase shows nothing. isClickFindMatch is then set to
        // true.
        if (BlockFindMatch)
        {
            if (seasonTime == ArenaSeasonTime.BATTLE_TIME && !_isInBattleTime) {
                if(!isClickFindMatch)
                {
                    string nextTimeStr = TimeHelper.CheckNextTimeArenaInDialog(nextTimeText, isAddDay);
                    SceneManager.Instance.ShowMessageDialog(GameDefine.BLOCK_ARENA_NEXT_TIME_TITLE, string.Format(GameDefine.BLOCK_ARENA_NEXT_TIME_MSG, nextTimeStr), OnCloseDialogMessage);
                }
                else
                {
                    SceneManager.Instance.ShowMessageDialog(" ", GameDefine.BLOCK_ARENA_NEXT_TIME_MSG_BY_CLICK, OnCloseDialogMessage);
                }
            }
            else if (seasonTime == ArenaSeasonTime.REWARD_TIME)
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.BLOCK_ARENA_SENDING_REWARD_TITLE, GameDefine.BLOCK_ARENA_SENDING_REWARD_MSG, OnCloseDialogMessage);
            }
            else if(seasonTime == ArenaSeasonTime.STATISTIC_TIME)
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.BLOCK_ARENA_STATISTIC_TITLE, GameDefine.BLOCK_ARENA_STATISTIC_MSG, OnCloseDialogMessage);
            }
            isClickFindMatch = true;
            return;
        }
        // isInSearch only counts after the block check: an unblocked call made during a search
        // does nothing more.
        if (isInSearch) return;

        // Search is unblocked here, so the setter stores the service's status as it is rather than
        // forcing NONE.
        AlertStatus = getPenatyStatus();
        if (AlertStatus == AlertStatus.BANNED)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_ARENA_PENALTY, null, AlertStatus, isArenaOfflineSeason());
            return;
        }
        // game start input - select team execute
		CommonLogicManager.Instance.IsShowBannedPenlty = false;

        // The selected team is saved as current before validation, so it persists even if the
        // checks below fail.
        teamService.SetCurrentTeam(scrControl.CurrentTeam.ToString());
        // The team service's general check comes first. The arena-specific check can still reject
        // the team, showing the season's condition text.
        if (teamService.IsValidTeam(scrControl.CurrentTeam.ToString(), true).result == BusinessResult.SUCCESS) {
            AppData.UserTeam userTeam = teamService.FindById(scrControl.CurrentTeam.ToString());
            if(userTeam == null || !isValidTeam(userTeam))
            {
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_ARENA_INVALID_TEAM, null, currentGachiEvent.ConditionDescription);
                return;
            }
            // Pending point rewards stop the join here without a dialog of its own.
            var saveData = SF.Get<ArenaService>().CheckPointReward();
            if (saveData != null && saveData.Count > 0 && currentUser != null)
            {
                return;
            }
            // isSwitchState keeps BeforeHide from overwriting the saved team during the switch.
            isSwitchState = true;
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_ARENA_AUTO_JOIN);
        } else {
            // The dialog wording depends on the current team's slots. The rental wording is used
            // only when at least one slot holds a rental monster and no slot is empty. A full team
            // without rentals, or any team with a gap, gets the general invalid-team message, and
            // both dialogs offer OnEditTeam.
            bool isRental = false;
            bool isEmpty = false;
            AppData.UserTeam userTeam = teamService.GetCurrentTeam();
            if (userTeam != null) {
                foreach (var um in userTeam.UserMonsterList) {
                    if (um != null && um.RentalStatusType != RentalStatusTypeEnum.NONE) {
                        isRental = true;
                    } else if (um == null) {
                        isEmpty = true;
                    }
                }
            }
            if (!isRental || isEmpty) {
                SceneManager.Instance.ShowCustomDialog(
                    ContextEnum.DIALOG_CONFIRM_ARENA,
                    DialogContext.CreateCallBacks(OnEditTeam),
                    GameDefine.INVALID_TEAM_TITLE,
                    GameDefine.INVALID_TEAM_MSG,
                    GameDefine.BTN_OK_TEAM_INVALID,
                    GameDefine.BTN_CANCEL_TEAM_INVALID
                );
            } else {
                SceneManager.Instance.ShowCustomDialog(
                    ContextEnum.DIALOG_CONFIRM_ARENA,
                    DialogContext.CreateCallBacks(OnEditTeam),
                    GameDefine.INVALID_TEAM_GOT_RENTAL_TITLE,
                    GameDefine.INVALID_TEAM_GOT_RENTAL_MSG,
                    GameDefine.BTN_OK_TEAM_INVALID,
                    GameDefine.BTN_CANCEL_TEAM_INVALID
                );
            }
        }
    }

    public void OnCloseDialogMessage(params object[] args) {
        // This switches back to this scene only when another state became current while the dialog
        // was open; a null CurrentState does nothing.
        if (SceneManager.Instance.CurrentState != null && SceneManager.Instance.CurrentState.ContextEnum != CurrentContextEnum)
        {
            SceneManager.Instance.SwitchState(CurrentContextEnum);
        }
    }

    /// <summary>
    /// 編成失敗したときのチーム編成編集誘導
    /// </summary>
    /// <param name="args">Arguments.</param>
    public void OnEditTeam(params object[] args) {
        OnSelectEditTeam();
    }

    public void ShowListRanking() {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_RANKING, null, DialogRankingTab.RANKING);
    }

    public void OnArenaMedalClick() {
        SoundManager._Instance.PlayBgmHome();
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_ARENA_MEDAL_EXCHANGE);
    }
    public virtual void OnArenaDameLimitClick() {
		// Both the team and the season are needed to fill the damage-limit text with the season
		// title and TotalDamageLimit.
		if(CurTeam == null || currentGachiEvent == null)
		{
			return;
		}
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_ARENA_TOTAL_DAME_LIMIT, null, CurTeam, string.Format(GameDefine.TEXT_TOTAL_ARENA_DAME_LIMIT_DETAIL, currentGachiEvent.Title, currentGachiEvent.TotalDamageLimit));
    }

    public virtual void OnPointHistoryClick() {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_ARENA_POINT_HISTORY);
    }

    public virtual void SettingText(){

        // The placeholder rank is set first; a non-zero ArenaRank replaces it, so rank 0 reads as
        // unranked.
        BtnRank = string.Format(GameDefine.TEXT_RANK_GACHI_MODE, GameDefine.NONE_FIELD) + GameDefine.RANK_FIELD;
        TotalPt = currentUser.ArenaPoint;
		if(currentUser.ArenaRank != 0)
		{
	        BtnRank = string.Format(GameDefine.TEXT_RANK_GACHI_MODE, currentUser.ArenaRank) + GameDefine.RANK_FIELD;
		}
        // In the statistic phase, CheckTittleArena overwrites BtnRank again with the statistic
        // label.
        CheckTittleArena(false);
    }

    void Update () {
        // Runs only while the scene is shown.
        if (Status == ContextStatus.SHOW)
        {
            // In the battle phase the header is refreshed and the countdown decremented every
            // frame. Once it reaches zero, CheckChangeStatus recomputes it.
            if(seasonTime == ArenaSeasonTime.BATTLE_TIME)
            {
                if(tempTotalTime > 0)
                {
                    SetTextTitleTime();
                    tempTotalTime -= Time.deltaTime;
                }
                else
                {
                    CheckChangeStatus();
                }
            }
            else if(seasonTime == ArenaSeasonTime.STATISTIC_TIME || seasonTime == ArenaSeasonTime.REWARD_TIME)
            {
                preTimeCheckRefresh += Time.deltaTime;
                if (preTimeCheckRefresh >= timeCheckRefresh)
                {
                    CheckChangeStatusEndSeason();
                    preTimeCheckRefresh = 0;
                }
            }
            else{
                // Any other phase, including NULL, polls CheckChangeStatus at the same rate.
                preTimeCheckRefresh += Time.deltaTime;
                if (preTimeCheckRefresh >= timeCheckRefresh)
                {
                    CheckChangeStatus();
                    preTimeCheckRefresh = 0;
                }
            }
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // The countdown only advances through Update's deltaTime, so on resume the phase and
        // countdown are recomputed through CheckChangeStatus.
        if (!pauseStatus && Status == ContextStatus.SHOW)
        {
            // unpause, resume app, device is on
            CheckChangeStatus();
        }
    }

    public virtual void SetTextTitleTime()
    {
        if(seasonTime == ArenaSeasonTime.BATTLE_TIME)
        {
            // Inside a slot, above SECOND_IN_HOUR the header shows whole hours, truncated. Below
            // it, it shows minutes rounded up: 150 s gives (int)(2.5) + 1 = 3, and 30 s gives 1.
            if (_isInBattleTime)
            {
                if (tempTotalTime > TimeHelper.SECOND_IN_HOUR)
                {
                    TitleTeam = string.Format(GameDefine.TITLE_ARENA_MODE_BATTLE_TIME, (int)(tempTotalTime / TimeHelper.SECOND_IN_HOUR)) + string.Format(GameDefine.HOUR2, string.Empty);
                }
                else
                {
                    TitleTeam = string.Format(GameDefine.TITLE_ARENA_MODE_BATTLE_TIME, (int)(tempTotalTime / 60) + 1) + string.Format(GameDefine.MINUTE2, string.Empty);
                }
            }
            else
            {
                // Outside a slot, above SECOND_IN_HOUR the next start time text is shown. Below
                // it, the header shows minutes to the next slot rounded up, with anything up to 60
                // s shown as 1 minute.
                if (tempTotalTime > TimeHelper.SECOND_IN_HOUR)
                {
                    TitleTeam = TimeHelper.CheckNextTimeArena(nextTimeText, isAddDay);
                }
                else
                {
                    if(tempTotalTime > 60)
                    {
                        string tempTime = string.Format(GameDefine.MINUTE2, (int)(tempTotalTime / 60) + 1);
                        TitleTeam = string.Format(GameDefine.TITLE_ARENA_MODE_BATTLE_NEXT_CLOSED_TIME, tempTime);
                    }
                    else
                    {
                        string tempTime = string.Format(GameDefine.MINUTE2, 1);
                        TitleTeam = string.Format(GameDefine.TITLE_ARENA_MODE_BATTLE_NEXT_CLOSED_TIME, tempTime);
                    }
                }
            }
        }
        
    }

    public virtual void loadTextBonus()
    {
        // Any running Blink loop is stopped and the index reset before the lines are rebuilt, so
        // two loops never cycle the same text.
        BlockBonus = false;
        StopCoroutine("Blink");
        this.texts.Clear();
        currentText = 0;
        text.color = new Color(255,255,255, 255);
        // Bonus lines are only offered while a slot is open in the battle phase.
        if(seasonTime == ArenaSeasonTime.BATTLE_TIME && _isInBattleTime)
        {
            // A positive IsWinContinuous result adds the streak line with WinContinues. Without a
            // season user the count is treated as 0.
            int winCon = currentUser != null ? arenaService.IsWinContinuous(currentUser) : 0;
            if(winCon > 0)
            {
                texts.Add(string.Format(GameDefine.TITLE_BONUS_ARENA_STREAKS_WIN, currentUser.WinContinues, winCon));
            }
            long limit = arenaService.RemainLimitBonus();
            tempTimeBonus = limit;
            if(tempTimeBonus > 0)
            {
                texts.Add(string.Format(GameDefine.TITLE_BONUS_ARENA_IN_BONUS_TIME, getArenaConfig().BonusTime));
            }
        }

        // With no lines, a placeholder is shown and BlockBonus set.
        if(texts.Count == 0)
        {
            texts.Add(GameDefine.NONE_FIELD);
            BlockBonus = true;
        }

        text.text = texts[0];
        // Blink starts only when there are two or more lines to alternate.
        if(texts.Count > 1)
        {
            StartCoroutine("Blink");
        }
    }

    public void CheckTittleArena(bool isOnUpdate = true)
    {
        // isAddDay and TitleTeam are reset, so a branch that sets nothing leaves the header empty.
        isAddDay = false;
        TitleTeam = string.Empty;
        // The phase is re-read here with true as its flag, whereas CheckChangeStatus reads it with
        // false.
        seasonTime = SF.Get<ArenaService>().GetArenaSeasonTime(true);
        if (seasonTime == ArenaSeasonTime.BATTLE_TIME)
        {
            // A non-negative index is the slot open right now, and the countdown runs to its
            // EndTime.
            int indexArenaTime = arenaService.CheckCurrentGachiTime(true);
            if (indexArenaTime >= 0)
            {
                _isInBattleTime = true;
                // An index past the config's slot list leaves the countdown as it was and the
                // title empty.
                if(ArenaTime.Count > indexArenaTime)
                {
                    string endTime = ArenaTime[indexArenaTime].EndTime;
                    totalTime = TimeHelper.CheckTimeArena(endTime);
                    tempTotalTime = (float)totalTime;

                    SetTextTitleTime();
                }
            }
            else
            {
                _isInBattleTime = false;
                indexNextTime = arenaService.CheckNextGachiTime(true);
                // A negative index means no later slot today. The first slot is used, and
                // SECOND_IN_DAY is added to its time below.
                if(indexNextTime < 0)
                {
                    isAddDay = true;
                    indexNextTime = 0;
                }
                if (ArenaTime.Count > indexNextTime)
                {
                    string startTime = ArenaTime[indexNextTime].StartTime;
                    totalTime = TimeHelper.CheckTimeArena(startTime);
                    if(isAddDay)
                    {
                        totalTime += TimeHelper.SECOND_IN_DAY;
                    }
                    tempTotalTime = (float)totalTime;
                    nextTimeText = ArenaTime[indexNextTime].StartTime;

                    SetTextTitleTime();
                }
            }
        }
        else if(seasonTime == ArenaSeasonTime.REWARD_TIME)
        {
            TitleTeam = GameDefine.TITLE_ARENA_MODE_SENDING_REWARD;
        }
        else if(seasonTime == ArenaSeasonTime.STATISTIC_TIME)
        {
            TitleTeam = GameDefine.TITLE_ARENA_MODE_STATISTIC;
            // The statistic phase also replaces the rank text with the statistic label.
            BtnRank = string.Format(GameDefine.TEXT_RANK_GACHI_MODE, GameDefine.TITLE_ARENA_MODE_STATISTIC);
        }
        
        // Each assignment runs the setter. Setting false first runs CheckRealTimePenalty; when the
        // screen is then blocked, the second assignment stops the polling again and resets
        // AlertStatus to NONE.
        BlockFindMatch = false;

        if(seasonTime != ArenaSeasonTime.BATTLE_TIME || !_isInBattleTime)
        {
            BlockFindMatch = true;
        }
        // Bonus lines are rebuilt from the phase and slot state just computed.
        loadTextBonus();
    }

    private IEnumerator Blink()
    {
        // Each cycle fades the text out and swaps in texts[currentText]. It then advances the
        // index, wrapping to 0, fades back in, holds, and starts itself again by name, so
        // StopCoroutine("Blink") ends the loop.
        LeanTween.value(this.gameObject, 1f, 0f, this.fadeOut).setOnUpdate((float value) =>
        {
            UpdateAlphaText(value);
        });
        // The waits match the tween durations, so the swap happens while the text is fully faded.
        yield return new WaitForSeconds(fadeOut);
        text.text = texts[currentText];
        currentText++;
        if(currentText > texts.Count - 1)
        {
            currentText = 0;
        }
        LeanTween.value(this.gameObject, 0f, 1f, this.fadeIn).setOnUpdate((float value) =>
        {
            UpdateAlphaText(value);
        });
        yield return new WaitForSeconds(fadeIn + delay);
        StartCoroutine("Blink");
    }

    private void UpdateAlphaText(float alpha)
    {
        // Only the alpha channel changes; the RGB values set in loadTextBonus are kept.
        Color newColor = text.color;
        newColor.a = alpha;
        text.color = newColor;
    }

    public virtual void OnSwitchRanking() {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_ARENA_RANKING);
    }

    public virtual void OnSwitchReward() {
        // Master users open the reward scene as is; everyone else opens the same scene with
        // argument 1 through OnSwitchPointReward.
        if ( currentUser != null && currentUser.IsMasterLeague)
        {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_REWARD_ARENA);
        }
        else
        {
            OnSwitchPointReward();
        }
    }
    public void OnSwitchPointReward() {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_REWARD_ARENA, 1);
    }

    public void ShowMessageChangeStatus()
    {
        // This runs when the in-slot flag has just flipped within the battle phase. Blocked means
        // a slot just closed, so OnSelectAutoJoin is reused with isClickFindMatch false, which
        // gives the detailed next-slot dialog.
        if (BlockFindMatch)
        {
            isClickFindMatch = false;
            OnSelectAutoJoin();
        }
        else if(seasonTime == ArenaSeasonTime.BATTLE_TIME && _isInBattleTime)
        {
            // A slot just opened, so the first time string from the service is shown as the
            // message body; the body stays empty if the list is empty.
            string firstTime = string.Empty;
            List<string> lstTimes = arenaService.GetListGachiTime(true);
            if (lstTimes.Count > 0)
            {
                firstTime = lstTimes[0];
            }
            SceneManager.Instance.ShowMessageDialog(GameDefine.BLOCK_ARENA_IN_TIME_TITLE, firstTime);
        }
        // The penalty may have changed with the slot, so it is checked again and its dialog shown
        // if due.
        CheckPenalty();
    }

    public virtual void CheckChangeStatus()
    {
        // The slot flag and phase are saved before the refresh, so changes can be detected
        // afterwards.
        bool isBefore = _isInBattleTime;
        ArenaSeasonTime beforeSeason = seasonTime;
        seasonTime = arenaService.GetArenaSeasonTime(false);
        // In the battle phase the title and countdown are recomputed on every call, which also
        // reloads the bonus text; other phases recompute only when the phase changed.
        if(seasonTime != beforeSeason || seasonTime == ArenaSeasonTime.BATTLE_TIME)
        {
            CheckTittleArena(true);
        }
        // A message appears only when the phase is battle and the in-slot flag flipped.
        if(seasonTime == ArenaSeasonTime.BATTLE_TIME && isBefore != _isInBattleTime)
        {
            ShowMessageChangeStatus();
        }
    }

    public virtual void CheckChangeStatusEndSeason()
    {
        bool isBefore = _isInBattleTime;
        ArenaSeasonTime beforeSeason = seasonTime;
        seasonTime = arenaService.GetArenaSeasonTime(false);
        if (seasonTime != beforeSeason || seasonTime == ArenaSeasonTime.BATTLE_TIME)
        {
            CheckTittleArena(true);
        }
        if (seasonTime == ArenaSeasonTime.BATTLE_TIME && isBefore != _isInBattleTime)
        {
            ShowMessageChangeStatus();
        }
        if(seasonTime != beforeSeason)
        {
            // When the phase turns NULL and no season is found, IsHaveEvent shows the finish
            // dialog. The counter is then set so that Update's next poll, now in its else branch,
            // comes after 10000 + 5 = 10005 s of shown time.
            if(seasonTime == ArenaSeasonTime.NULL && !IsHaveEvent())
            {
                preTimeCheckRefresh = -10000;
            }
        }
        
    }

    public virtual void reciveReward(params object[] args)
    {
        // The dialog's callback must pass an int as its first argument.
        arenaService.ReceivePointReward((int)args[0]);
    }

    public virtual void CheckPointReward()
    {
        var dictPoint = arenaService.CheckPointReward();
        if (dictPoint != null && currentUser != null) {
            // One dialog per pending entry, each given the entry's value and the user's current
            // points. Each dialog claims its reward through reciveReward, and nothing is shown
            // without a season user.
            foreach (var key in dictPoint)
            {
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_POINT_REWARD_ARENA, DialogContext.CreateCallBacks(reciveReward), key.Value, currentUser.ArenaPoint);
            }
        }
    }

    AlertStatus _alertStatus;
    public AlertStatus AlertStatus
    {
        get
        {
            return _alertStatus;
        }
        set
        {
            // While search is blocked the stored status is NONE, so penalty indicators stay hidden
            // outside open slots.
            _alertStatus = BlockFindMatch ? AlertStatus.NONE : value;
            NotifyProperty("AlertStatus", _alertStatus);
        }
    }

    /// <summary>
    /// Delay in seconds before the next penalty re-check, set by CheckRealTimePenalty.
    /// </summary>
    public long repeatTime = 0;
    private IEnumerator CheckRealTimePenaltyAction()
    {
        // After waiting, it re-evaluates, and CheckRealTimePenalty may start it again; this forms
        // a loop that lasts while the ban does.
        yield return new WaitForSeconds(repeatTime);

        CheckRealTimePenalty();
    }
    public virtual AlertStatus getPenatyStatus()
    {
        return SF.Get<ArenaService>().CheckAlert();
    }

    protected virtual void CheckRealTimePenalty() 
    {
        // While search is blocked the setter turns this into NONE, so the loop below never starts
        // on a blocked screen.
        AlertStatus = SF.Get<ArenaService>().CheckAlert();
        if (AlertStatus == AlertStatus.BANNED)
        {
            // The next check comes when the remaining penalty time has passed, or after 1 s when
            // the remaining time is 0 or less. Stopping before starting keeps a single pending
            // wait.
            long repeatTimeBan = SF.Get<ArenaService>().RemainPenaltyTime();
            if(repeatTimeBan > 0)
            {
                repeatTime = repeatTimeBan;
                StopCoroutine("CheckRealTimePenaltyAction");
                StartCoroutine("CheckRealTimePenaltyAction");
            }
            else
            {
                repeatTime = 1;
                StopCoroutine("CheckRealTimePenaltyAction");
                StartCoroutine("CheckRealTimePenaltyAction");
            }
        }
        else
        {
            StopCoroutine("CheckRealTimePenaltyAction");
        }
    }

    public virtual void CheckPenalty() 
    {
        AlertStatus = SF.Get<ArenaService>().CheckAlert();
        // A ban shows the dialog unless IsShowBannedPenlty is set, and an alert shows it unless
        // IsShowWarningPenlty is set. OnSelectAutoJoin clears the banned flag once a search gets
        // past the ban check.
        if( (AlertStatus == AlertStatus.BANNED && !CommonLogicManager.Instance.IsShowBannedPenlty) 
        || (AlertStatus == AlertStatus.ALERT && !CommonLogicManager.Instance.IsShowWarningPenlty))
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_ARENA_PENALTY, null, AlertStatus, isArenaOfflineSeason());
        }
    }

    protected virtual IEnumerator CreateListArenaPointReward() {
        // Loading stays up until DelaySetPos hides it.
        SceneManager.Instance.ShowLoading(true, false);
        AppData.MasterArenaSeason masterSeason = getMasterArenaSeason();
        lstReward = masterSeason != null ? arenaService.GetListRewardArenaPoint(masterSeason.PointRewardId) : new List<ItemNum>();
        // currentUser is loaded before any entry is built, because CreateRewarArenaPointItem and
        // the play-off markers read it.
        setUserArenaSeason();
        IsShowPointRemain = false;
        // Play-off markers are consumed in order across all rewards, so their cursor starts at the
        // first one.
        currentIndexPlayOff = 0;
        if (lstReward.Count > 0){
            HaveReward = true;
            for (int i = 0; i < lstReward.Count; i++){
                // One frame is yielded before each entry, so n rewards take n frames instead of
                // one long frame.
                yield return null;
                CreateRewarArenaPointItem(lstReward[i], i);
            }
        } else {
            HaveReward = false;
        }
        // If every threshold was reached, the strip targets the last reward; an empty list leaves
        // -1.
        if (!isShowNextReward) {
            CurReceiveReward = lstReward.Count - 1;
        }

        StartCoroutine(DelaySetPos());
    }
    private int currentIndexPlayOff = 0;
    protected virtual void CreateRewarArenaPointItem(ItemNum item, int index) {
        AppData.MasterGameReward tempGame = gamerewardservice.FindById(item.Id);
        // Rewards unknown to gamerewardservice are skipped entirely: no entry and no play-off
        // markers.
        if (tempGame != null)
        {
            List<AppData.UserGift> listReward = GiftboxService.GameRewardToGift(tempGame, SourceTypeEnum.NONE);
            int tempState = 0;
            if (currentUser != null)
            {
                TotalPt = currentUser.ArenaPoint;
            }

            // State 1 means reached (TotalPt ≥ Num), 2 the first unreached reward, and 0 later
            // ones. For example, 320 points against thresholds 100, 500 and 900 gives states 1, 2
            // and 0, with PointRemain 180 and CurReceiveReward 1.
            if (TotalPt >= item.Num)
            {
                tempState = 1;
            }
            else if (!isShowNextReward)
            {
                CurReceiveReward = index;

                tempState = 2;
                isShowNextReward = true;
                PointRemain = item.Num - TotalPt;
                if (PointRemain > 0)
                {
                    IsShowPointRemain = true;
                }
            }

            // Markers below this threshold go in before the reward. TotalPt is passed as the
            // parameter named stateReward, which the marker method compares against each play-off
            // point.
            CreateRewarArenaPointItemPlayOff(item, index, listReward, TotalPt);
            AddRewardItem(item.Num, GiftboxService.SelectPriorityReward(listReward), tempState);

            // After the last reward, showFull adds every remaining marker, even above the last
            // threshold.
            if (lstReward != null && index == lstReward.Count - 1)
            {
                CreateRewarArenaPointItemPlayOff(item, index, listReward, TotalPt, true);
            }
        }
    }

    public virtual void AddRewardItem(int pointArena, AppData.UserGift reward, int stateReward, string icon = "", bool isNoShowQuantity = false) {
        RewardArenaPointController tempReward = new RewardArenaPointController();
        tempReward.RewardName = pointArena.ToString();
        tempReward.IsSkillJewel = false;
        // The default icon is the prefix plus "GIFT_" plus the enum name, for example GIFT_DIAMOND
        // for a diamond. A given icon replaces it, and several cases below substitute their own
        // image.
        tempReward.IconReward = string.IsNullOrEmpty(icon) ? TextureManager.PREFIX + "GIFT_" + reward.PresentType : icon;
        switch(reward.PresentType)
        {
            case RewardTypeEnum.ARENA_BOOST_ITEM:
                tempReward.RewardQuantity = reward.ArenaBoostItem.ToString();
            break;
            case RewardTypeEnum.ARENA_MEDAL:
                tempReward.RewardQuantity = reward.ArenaMedal.ToString();
            break;
            case RewardTypeEnum.DIAMOND:
                tempReward.RewardQuantity = reward.Diamond.ToString();
            break;
            case RewardTypeEnum.FRIEND_POINT:
                tempReward.RewardQuantity = reward.FriendPoint.ToString();
            break;
            case RewardTypeEnum.GOLD:
                tempReward.RewardQuantity = reward.Gold.ToString();
            break;
            case RewardTypeEnum.JEWEL:
                // For jewels, the entry carries the skill master data and is flagged so the view
                // can show it as a skill jewel; without master data the quantity stays empty.
                AppData.MasterSkillJewel masterJewel = reward.MasterSkillJewel;
                if(masterJewel != null)
                {
                    tempReward.IsSkillJewel = true;
                    tempReward.MasterData = masterJewel.MasterSkill;
                    tempReward.RewardQuantity = reward.JewelObj.Num.ToString();
                }
            break;
            case RewardTypeEnum.MATERIAL:
                AppData.MasterMaterial material = reward.MasterMaterial;
                if(material != null)
                {
                    tempReward.IconReward = material.IconId;
                    tempReward.RewardQuantity = reward.MaterialObj.Num.ToString();
                }
            break;
            case RewardTypeEnum.MONSTER:
                AppData.MasterMonster monster = reward.MasterMonster;
                if(monster != null)
                {
                    tempReward.IconReward = monster.ThumbnailImageId;
                    tempReward.RewardQuantity = reward.MonsterObj.Num.ToString();
                }
            break;
            case RewardTypeEnum.RARE_MEDAL:
                tempReward.RewardQuantity = reward.RareMedal.ToString();
            break;
            case RewardTypeEnum.TICKET:
                AppData.MasterQuestTicket ticket = reward.MasterQuestTicket;
                if(ticket != null)
                {
                    if(!string.IsNullOrEmpty(ticket.ImageId))
                    {
                        tempReward.IconReward = ticket.ImageId;
                    }
                    tempReward.RewardQuantity = reward.QuestTicketObj.Num.ToString();
                }
            break;
            case RewardTypeEnum.WAI_WAI_POINT:
            case RewardTypeEnum.BATTLE_POINT:
                // Both WAI_WAI_POINT and BATTLE_POINT show the battle point icon and the
                // EvraRioPoint amount.
                tempReward.IconReward = TextureManager.PREFIX + "GIFT_" + RewardTypeEnum.BATTLE_POINT;
                tempReward.RewardQuantity = reward.EvraRioPoint.ToString();
            break;
            // Gacha and monster tickets set only an icon. Their quantity stays empty, as it does
            // for any type not listed, and is hidden below.
            case RewardTypeEnum.GACHA_TICKET:
                AppData.MasterTicketGacha ticketGacha = reward.MasterTicketGacha;
                if(ticketGacha != null)
                {
                    tempReward.IconReward = ticketGacha.ImageId;
                }
            break;
            case RewardTypeEnum.MONSTER_TICKET:
            AppData.MasterSelectTicket ticketMonster = reward.MasterSelectTicket;
                if(ticketMonster != null)
                {
                    tempReward.IconReward = ticketMonster.ImageId;
                }
            break;
        }
        // Quantities of exactly 1, empty quantities and marker entries show no number.
        if(string.IsNullOrEmpty(tempReward.RewardQuantity) || tempReward.RewardQuantity == "1" || isNoShowQuantity)
        {
            tempReward.RewardQuantity = string.Empty;
        }

        // For markers, the given icon is applied again, because the material, monster and ticket
        // cases above may have replaced it.
        if(isNoShowQuantity && !string.IsNullOrEmpty(icon))
        {
            tempReward.IconReward = icon;
        }

        // 2 marks the current target and 1 a received reward; any other value leaves both flags
        // unset.
        if (stateReward == 2) {
            //default current receive reward
            tempReward.IsCurrentReward = true;
        }
        else if (stateReward == 1)
        {
            tempReward.IsReceiveReward = true;
        }

        CurrentRewardList.Add(tempReward);
    }

    protected IEnumerator DelaySetPos() {
        // Positioning waits until the end of the frame, after the entries added in the last step
        // are in place. Only then is the screen marked ready and loading hidden.
        yield return new WaitForEndOfFrame();
        SetPosArenaReward();
        isCreateRewardDone = true;
        SceneManager.Instance.HideLoading();
    }

    /// <summary>
    /// アリーナ報酬をスクロールさせるためのメソッド
    /// </summary>
    public void OnClickSwitchReward(bool isLeft) {
        ScrollReward.enabled = false;
        // The current index is |y / RewardWidth| truncated. For example, y = 380 gives 2 (2.71); a
        // right press goes to 3 with target y = 3 × 140 + 100 = 520.
        float currentPos = ListRewardArena.localPosition.y;
        int sCurPos = Math.Abs((int)(currentPos / RewardWidth));
        if (!isLeft) {
            sCurPos = sCurPos + 1;
        } else {
            sCurPos = sCurPos - 1;
        }
        float newPos = sCurPos * RewardWidth + TempSize;
        // Indexes below 0 or above Count − 4 are refused, so with 10 entries the last reachable
        // index is 6. The scroll rect is re-enabled at once in that case.
        if (sCurPos < 0 || sCurPos > CurrentRewardList.Count - 4) {
            ScrollReward.enabled = true;
            return;
        }
        // Screen input is blocked during the 0.1 s tween, and both locks are released when it
        // completes.
        SceneManager.Instance.HeaderViewModel.BlockScreen = true;
        LeanTween.value(base.gameObject, currentPos, newPos, 0.1f).setOnUpdate((float value) => {
            UpdatePos(value);
        }).setOnComplete((object s) => {
            ScrollReward.enabled = true;
            SceneManager.Instance.HeaderViewModel.BlockScreen = false;
        });
    }

    /// <summary>
    /// Step per reward entry and fixed offset, in the strip's local units.
    /// </summary>
    private float RewardWidth = 140f;
    private float TempSize = 100f;
    void UpdatePos(float value)
    {
        ListRewardArena.localPosition = new Vector3(ListRewardArena.localPosition.x, value);
    }

    public virtual void playBGM()
    {
        // The music follows the league that getLeague displays, not necessarily the stored one.
        if(getLeague() == ArenaLeagueTypeEnum.MASTER)
        {
            SoundManager._Instance.PlayBgmMasterArenaLeague();
        }
        else
        {
            SoundManager._Instance.PlayBgmGachi();
        }
    }

    public void justUpPlayOff(params object[] args)
    {
        // Clearing the promotion status first lets getLeague report the new league when the title
        // is rebuilt.
        arenaService.RemoveUpLeagueStatus();
        changeTitleText();
    }

    public void justUpMain(params object[] args)
    {
        changeTitleText();
        if(seasonTime != ArenaSeasonTime.BATTLE_TIME)
        {
            IsShowPointRemain = false;
        }
        else
        {
            IsShowPointRemain = PointRemain > 0;
        }
    }

    public void justUpMaster(params object[] args)
    {
        // Passing true keeps IsJustUpMaster unchanged. The scene background and header title are
        // then reapplied from the values changeTitleText just set.
        changeTitleText(true);
        SceneManager.Instance.ChangeBackground(BackGround, BackgroundColor, BackgroundMaterial);
        SceneManager.Instance.TopHeaderController.uiTitle.text = title;
        if(seasonTime != ArenaSeasonTime.BATTLE_TIME)
        {
            IsShowPointRemain = false;
        }
        else
        {
            IsShowPointRemain = PointRemain > 0;
        }

        // The callback given 1 applies the master overlay image, white colour and full scale, and
        // plays music only if this scene is still current. The one given 2.5 clears IsJustUpMaster
        // and repeats the help check under the same condition.
        Run.After(1f, () => {
                BgArenaMaster = "16426";
                BackgroundColorMaster = Color.white;
                if(bgBlackMaster != null)
                {
                    bgBlackMaster.transform.localScale = new Vector3(1, 1, 1);
                }
                if (SceneManager.Instance.CurrentState != null && this.CurrentContextEnum == SceneManager.Instance.CurrentState.ContextEnum) {
                    playBGM();
                    Logger.Log("BeforeShow ChangeBackground");
                }
        });
        
        Run.After(2.5f, () => {
                IsJustUpMaster = false;
                if (SceneManager.Instance.CurrentState != null && this.CurrentContextEnum == SceneManager.Instance.CurrentState.ContextEnum) {
                    checkAndClickHelp();
                }
        });
    }

    public void endShowPlayOffProcess(params object[] args)
    {
        var srPre = SF.Get<UserPreferenceService>();
        // The play-off-end flag is cleared before branching, so the result flow runs once even for
        // users in neither league.
        srPre.SetBool(GameDefine.ARENA_LEAGUE_PLAY_OFF_END_BATTLE, false);
        if( currentUser.IsMasterLeague)
        {
            arenaService.RemoveUpLeagueStatus();
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_UP_MASTER_LEAGUE_RESULT, DialogContext.CreateCallBacks(justUpMaster), true);
        }
        else if(currentUser.IsMainLeague)
        {
            arenaService.RemoveUpLeagueStatus();
            // Main-league users see the points still needed for the play-off: for example,
            // NextPlayOffPoint 1000 − ArenaPoint 850 = 150.
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_UP_MASTER_LEAGUE_RESULT, DialogContext.CreateCallBacks(justUpMain), false, currentUser.NextPlayOffPoint - currentUser.ArenaPoint);
        }
    }

    public virtual void checkLastDay(params object[] args)
    {
        // Master users never get the last-day message. Clearing showPopupLastDay keeps it from
        // showing again while that flag stays false.
        if(arenaService.showPopupLastDay && arenaService.CheckLastDaySeason() && !currentUser.IsMasterLeague)
        {
            arenaService.showPopupLastDay = false;
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MESSAGE, null, GameDefine.ARENA_LEAGUE_LAST_DAY_MESSAGE, string.Empty);
        }
    }

    public virtual void checkShowPopupPlayOffResult()
    {
        var srPre = SF.Get<UserPreferenceService>();
        var tempLastDay = arenaService.CheckLastDaySeason();
        // On the last day, a pending main-to-play-off status and the play-off-end flag are cleared
        // without showing anything.
        if(tempLastDay)
        {
            if(arenaService.GetUpLeagueStatus() == ArenaJustUpEnum.MAIN_TO_PLAYOFF)
            {
                arenaService.RemoveUpLeagueStatus();
            }

            if(srPre.GetBool(GameDefine.ARENA_LEAGUE_PLAY_OFF_END_BATTLE, false))
            {
                srPre.SetBool(GameDefine.ARENA_LEAGUE_PLAY_OFF_END_BATTLE, false);
            }
        }
        else if(arenaService.GetUpLeagueStatus() == ArenaJustUpEnum.MAIN_TO_PLAYOFF)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_UPGRADE_LEAGUE_RESULT_PROCESS, DialogContext.CreateCallBacks(justUpPlayOff), true, currentUser.TotalPlayOffWin, currentUser.TotalPlayOffMatch);
        }
        else if(srPre.GetBool(GameDefine.ARENA_LEAGUE_PLAY_OFF_END_BATTLE, false))
        {
            AppData.MasterArenaSeason currSeason = getMasterArenaSeason();
            // The play-off history is shown when one is returned; otherwise endShowPlayOffProcess
            // finishes the flow directly.
            arenaService.GetListPlayOffBattle(currSeason.Id, (AppData.ArenaPointHistory arenaPointHistory) => {
                if (arenaPointHistory != null)
                {
                    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_UPGRADE_LEAGUE_RESULT_PROCESS, DialogContext.CreateCallBacks(endShowPlayOffProcess), false, arenaPointHistory);
                }
                else
                {
                    endShowPlayOffProcess();
                }
            });
        }
    }

    public void resetOldData()
    {
        var srPre = SF.Get<UserPreferenceService>();
        // Any pending promotion status and the play-off-end flag are dropped, so older results
        // don't pop up after a season start.
        if(arenaService.GetUpLeagueStatus() != ArenaJustUpEnum.NONE)
        {
            arenaService.RemoveUpLeagueStatus();
        }
        if(srPre.GetBool(GameDefine.ARENA_LEAGUE_PLAY_OFF_END_BATTLE, false))
        {
            srPre.SetBool(GameDefine.ARENA_LEAGUE_PLAY_OFF_END_BATTLE, false);
        }
    }

    /// <summary>
    /// False until the first BeforeShow has run; it decides whether BeforeShow re-reads
    /// currentUser.
    /// </summary>
    protected bool isInit = false;
    public virtual void checkShowPopupFirstJoin()
    {
        var srPre = SF.Get<UserPreferenceService>();
        if (currentUser.IsMainLeague)
        {
            // A non-zero season id means the start dialog is due. The id is stored under both the
            // main and master keys for main-league users, and only under the master key for master
            // users.
            var seasonId = arenaService.IsShowStartMainAnim();
            if (seasonId != 0)
            {
                resetOldData();
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_FIRST_TIME_ENTER_ARENA_SEASON, null, true, currentUser.NextPlayOffPoint);
                srPre.SetInt(GameDefine.SHOW_DIALOG_FIRST_TIME_ENTER_ARENA_MAIN_SEASON, seasonId);
                srPre.SetInt(GameDefine.SHOW_DIALOG_FIRST_TIME_ENTER_ARENA_MASTER_SEASON, seasonId);
            }
        }
        else if(currentUser.IsMasterLeague)
        {
            var seasonId = arenaService.IsShowStartMasterAnim();
            if (seasonId != 0)
            {
                resetOldData();
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_FIRST_TIME_ENTER_ARENA_SEASON, null, false, currentUser.NextPlayOffPoint);
                srPre.SetInt(GameDefine.SHOW_DIALOG_FIRST_TIME_ENTER_ARENA_MASTER_SEASON, seasonId);
            }
        }
    }

    private ArenaLeagueTypeEnum getLeague()
    {
        // MAIN is the fallback. Otherwise the league comes from currentUser, or, without one, from
        // the first season returned by GetRecentSeasons(3).
        ArenaLeagueTypeEnum curLeague = ArenaLeagueTypeEnum.MAIN;
        if (currentUser != null)
        {
            curLeague = currentUser.StatusLeague;
        }
        else
        {
            var seasons = arenaService.GetRecentSeasons(3);
            if(seasons != null && seasons.Count > 0)
            {
                AppData.UserArenaSeason item = arenaService.FindById(seasons[0].Id);
                if(item != null)
                {
                    curLeague = item.StatusLeague;
                }
            }
        }

        // Outside the last day, a pending promotion shows the league before it: main-to-play-off
        // shows MAIN, and play-off-to-main and play-off-to-master show PLAYOFF. On the last day
        // PLAYOFF is shown as MAIN.
        if(!arenaService.CheckLastDaySeason())
        {
            switch(arenaService.GetUpLeagueStatus())
            {
                case ArenaJustUpEnum.NONE:
                    break;
                case ArenaJustUpEnum.MAIN_TO_PLAYOFF:
                    curLeague = ArenaLeagueTypeEnum.MAIN;
                break;
                case ArenaJustUpEnum.PLAYOFF_TO_MAIN:
                    curLeague = ArenaLeagueTypeEnum.PLAYOFF;
                    break;
                case ArenaJustUpEnum.PLAYOFF_TO_MASTER:
                    curLeague = ArenaLeagueTypeEnum.PLAYOFF;
                    break;
                default:
                    break;
            }
        }
        else
        {
            if(curLeague == ArenaLeagueTypeEnum.PLAYOFF)
            {
                curLeague = ArenaLeagueTypeEnum.MAIN;
            }
        }
        return curLeague;
    }
    public bool checkUpShowMater()
    {
        // True only with a season user, outside the last day, and with a play-off-to-master
        // promotion still pending.
        if (currentUser != null && !arenaService.CheckLastDaySeason() && arenaService.GetUpLeagueStatus() == ArenaJustUpEnum.PLAYOFF_TO_MASTER)
        {
            return true;
        }
        return false;
    }
    public virtual void changeTitleText(bool showAfterBg = false)
    {
        // IsJustUpMaster is reset except when justUpMaster calls with true.
        if(!showAfterBg)
        {
            IsJustUpMaster = false;
        }
        // A white colour marks an applied master overlay. The overlay is reset to no image, black
        // and x scale 5 before the league is evaluated.
        if(BackgroundColorMaster == Color.white)
        {
            BgArenaMaster = string.Empty;
            BackgroundColorMaster = Color.black;
            if(bgBlackMaster != null)
            {
                bgBlackMaster.transform.localScale = new Vector3(5, 1, 1);
            }
        }
        var league = getLeague();
        if(checkUpShowMater())
        {
            IsJustUpMaster = true;
        }
        // IsPlayOff is cleared before the switch, so MASTER and MAIN pick the master-play button
        // text.
        IsShowMainPointRemain = false;
        IsPlayOff = false;
        switch(league)
        {
            case ArenaLeagueTypeEnum.MASTER:
                title = GameDefine.ARENA_LEAGUE_MASTER_TITLE;
                BtnHistoryText = GameDefine.ARENA_LEAGUE_MASTER_HISTORY;
                BtnSeachText = IsPlayOff ? GameDefine.ARENA_LEAGUE_PLAY_OFF_PLAY : GameDefine.ARENA_LEAGUE_MASTER_PLAY;
                BackGround = ContextBackgroundType.IMG_BG_MASTER_ARENA_LEAGUE;
            break;
            case ArenaLeagueTypeEnum.MAIN:
            title = GameDefine.ARENA_LEAGUE_MAIN_TITLE;
            BtnHistoryText = GameDefine.ARENA_LEAGUE_MAIN_HISTORY;
            BtnSeachText = IsPlayOff ? GameDefine.ARENA_LEAGUE_PLAY_OFF_PLAY : GameDefine.ARENA_LEAGUE_MASTER_PLAY;
            // The main badge counts points to the play-off. It shows only for main-league users
            // outside the last day when NextPlayOffPoint − ArenaPoint ≤ PointShowBadge, for
            // example 1000 − 900 = 100 ≤ 150.
            var pointRemain = currentUser != null ? currentUser.NextPlayOffPoint - currentUser.ArenaPoint : 0;
            MainPointRemain = string.Format("{0}", pointRemain);
            IsShowMainPointRemain = currentUser != null && currentUser.IsMainLeague && pointRemain <= currentUser.PointShowBadge && !arenaService.CheckLastDaySeason(); 
            BackGround = ContextBackgroundType.IMG_ARENA;
            break;
            case ArenaLeagueTypeEnum.PLAYOFF:
            title = GameDefine.ARENA_LEAGUE_MAIN_TITLE;
            BtnHistoryText = GameDefine.ARENA_LEAGUE_MAIN_HISTORY;
            // IsPlayOff is set before the button text is chosen, so this case picks the play-off
            // text, and the remaining-point badge is hidden.
            IsPlayOff = true;
            IsShowPointRemain = false;
            BtnSeachText = IsPlayOff ? GameDefine.ARENA_LEAGUE_PLAY_OFF_PLAY : GameDefine.ARENA_LEAGUE_MASTER_PLAY;
            // TotalPlayOffWin − PlayOffWin play-off wins still needed, or 0 without a season user.
            PlayOffPointRemain = string.Format("{0}", (currentUser != null ? currentUser.TotalPlayOffWin - currentUser.PlayOffWin : 0 ));
            BackGround = ContextBackgroundType.IMG_ARENA;
            break;
        }
    }

    protected virtual void CreateRewarArenaPointItemPlayOff(ItemNum item, int index, List<AppData.UserGift> listReward, int stateReward, bool showFull = false)
    {
        // Markers are added only for users in neither the master league nor the play-off, and not
        // on the last day.
        if (currentUser != null && !currentUser.IsMasterLeague && !currentUser.IsPlayOff && !arenaService.CheckLastDaySeason())
        {
            List<int> tempPoint = arenaService.getListPlayOffPoint(lstReward);
            // Each play-off point from the cursor on that lies below the reward's threshold, or
            // every point when showFull is set, is added as a marker. The cursor advances once per
            // added marker.
            for(int j = currentIndexPlayOff; j < tempPoint.Count; j++)
            {
                int pointArena = tempPoint[j];
                if(item.Num > pointArena || showFull)
                {
                    // A marker counts as reached when the passed points are at least its value. It
                    // reuses the reward's priority gift with a fixed icon id and no quantity.
                    AddRewardItem(pointArena, GiftboxService.SelectPriorityReward(listReward), stateReward >= pointArena ? 1 : 0, "16425", true);
                    currentIndexPlayOff++;
                }
            }
        }
    }
}
