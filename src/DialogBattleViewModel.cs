/*
 * Arena menu dialog whose state comes from the mypage scene controller. BeforeLoad fetches that
 * controller and fills rank, league and date text. PassParams sets readiness and may wait for the
 * user's season to load. Update mirrors the controller's timer text every frame and refreshes rank
 * and dates whenever the season phase changes. PassParams reads mainController without a null
 * check, so it relies on BeforeLoad having set it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using System;
using System.Runtime.CompilerServices;
using Foundation.Databinding.Model;
using Foundation.Databinding;

/// <summary>
/// Battle menu dialog. It shows the arena rank, league title and season dates, and leads to the
/// casual (evrario) or ranked (gachi) mode.
/// </summary>
public class DialogBattleViewModel : DialogContext
{
    public GameObject EffectUnlockGachi;
    public Image CurRankStatus;
    public Image ImageBattle;
    public Image BgTextNone;
    private MypageViewModel mainController;
    private bool _isShowBadgeEvrario;
    private bool _isShowTextRank;
    /// <summary>
    /// False until the first shown frame; until then Update records the season phase instead of
    /// comparing it.
    /// </summary>
    private bool isFirstTime;
    private bool isHidden;
    /// <summary>
    /// Set from the second argument of PassParams; when true, AfterShow jumps straight to evrario
    /// mode.
    /// </summary>
    private bool isForceShowEvraRio;
    /// <summary>
    /// Last season phase seen by Update; a change triggers a refresh of rank and dates.
    /// </summary>
    private ArenaSeasonTime preSeasonTime;
    private string _curRanking = string.Empty;
    private string _timeTextArena = string.Empty;
    private string _dayTimeArena = string.Empty;
    private string _textArenaEnd = string.Empty;
    private bool _isMasterLeague;
    private bool _isReadyShow = false;

    private AreaService areaService = SF.Get<AreaService>();
    private ArenaService arenaService = SF.Get<ArenaService>();
    private ArenaOfflineService arenaOfflineService = SF.Get<ArenaOfflineService>();

    /// <summary>
    /// Indexes 3 and 4 are read, so the list needs at least five sprites.
    /// </summary>
    public List<Sprite> ArenaSprite = new List<Sprite>();
    /// <summary>
    /// Replaced by CheckUserArena with the service result, which may be null.
    /// </summary>
    private AppData.UserArenaSeason _curUserArenaSeason = new AppData.UserArenaSeason();
    private string _leagueTitle = string.Empty;

    public DialogBattleViewModel()
    {
    }

	/// <summary>
	/// Each bound property stores its value and raises NotifyProperty under its own name; the
	/// setter notifies even when the value is unchanged.
	/// </summary>
	public bool IsShowBadgeEvrario{
		get {
			return _isShowBadgeEvrario;
		}
		set {
			_isShowBadgeEvrario = value;
			NotifyProperty ("IsShowBadgeEvrario", value);
		}
	}

    public string CurRanking
    {
        get {
            return _curRanking;
        }
        set {
            _curRanking = value;
            NotifyProperty("CurRanking", value);
        }
    }

    public string TimeTextArena
    {
        get {
            return _timeTextArena;
        }
        set {
            _timeTextArena = value;
            NotifyProperty("TimeTextArena", value);
        }
    }
    public string DayTimeArena
    {
        get {
            return _dayTimeArena;
        }
        set {
            _dayTimeArena = value;
            NotifyProperty("DayTimeArena", value);
        }
    }
    public string TextArenaEnd
    {
        get {
            return _textArenaEnd;
        }
        set {
            _textArenaEnd = value;
            NotifyProperty("TextArenaEnd", value);
        }
    }

    public bool IsShowTextRank {
        get {
            return _isShowTextRank;
        }
        set {
            _isShowTextRank = value;
            NotifyProperty("IsShowTextRank", value);
        }
    }
    public bool IsMasterLeague {
        get {
            return _isMasterLeague;
        }
        set {
            _isMasterLeague = value;
            NotifyProperty("IsMasterLeague", value);
        }
    }
    public string LeagueTitle {
        get {
            return _leagueTitle;
        }
        set {
            _leagueTitle = value;
            NotifyProperty("LeagueTitle", value);
        }
    }
    /// <summary>
    /// Order matters: CheckTimeArena refreshes the controller's season phase before CheckUserArena
    /// reads it, and SetTextDayTimeArena uses the _curUserArenaSeason that CheckUserArena just
    /// stored.
    /// </summary>
    public override void BeforeLoad ()
	{
		base.BeforeLoad ();
		mainController = (MypageViewModel)SceneManager.Instance.GetRef (ContextEnum.SCENE_MYPAGE);
        mainController.CheckTimeArena(true);
        CheckUserArena();
        SetTextDayTimeArena();
    }

    public override void AfterShow ()
    {
        base.AfterShow();
        if (isForceShowEvraRio)
        {
            OnSelectEvrarioMode();
        }
    }

    public override bool IsReadyShow
    {
        get
        {
            return _isReadyShow;
        }
    }

    /// <summary>
    /// Readiness drops to false only when a current season exists but the user's season data is
    /// missing. Both the success and failure callbacks set it back to true, so the dialog can still
    /// open after a failed request. Each argument's ToString must parse as a bool. For example,
    /// args {true, true} plays the unlock effect, and AfterShow then opens evrario mode.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        _isReadyShow = true;
        if (arenaService.GetCurrentSeason() != null && arenaService.isNoDataCurrentUserSeason())
        {
            _isReadyShow = false;
            arenaService.GetCurrentUserSeason(delegate (AppData.UserArenaSeason userSeason)
            {
                _isReadyShow = true;
                CheckUserArena();
            }, delegate (APIBase<Dictionary<string, object>> api)
            {
                _isReadyShow = true;
            });            
        }
        ImageBattle.sprite = mainController.ImageBattle.sprite;
        CheckBadgeEvraRio();
        // Cleared on every call, so the flag only holds when the second argument asks for it.
        isForceShowEvraRio = false;
        if (args != null && args.Length >= 1)
        {
            if (bool.Parse(args[0].ToString()))
            {
                if (EffectUnlockGachi != null)
                {
                    EffectUnlockGachi.SetActive(true);
                    if (mainController != null)
                    {
                        mainController.unlockBattleSound.Play(false);
                        mainController.IsShowEffectUnlockGachi = false;
                    }
                }
            }
            // The force flag is only read when exactly two arguments are passed.
            if (args.Length == 2 && bool.Parse(args[1].ToString()))
            {
                isForceShowEvraRio = true;
            }
        }
    }

    /// <summary>
    /// During battle time the timer text goes to TimeTextArena, and in any other phase to
    /// TextArenaEnd; the other field is cleared so only one shows. The change check runs before the
    /// first-frame setup, so the first frame only records the phase.
    /// </summary>
    void Update() {
        if (Status == ContextStatus.SHOW)
        {
            if (mainController != null)
            {
                if (mainController.seasonTime == ArenaSeasonTime.BATTLE_TIME)
                {
                    TimeTextArena = mainController.TimeTextArena;
                    TextArenaEnd = string.Empty;
                }
                else
                {
                    TextArenaEnd = mainController.TimeTextArena;
                    TimeTextArena = string.Empty;
                }
                if (isFirstTime && preSeasonTime != mainController.seasonTime)
                {
                    preSeasonTime = mainController.seasonTime;
                    CheckUserArena();
                    SetTextDayTimeArena();
                }
                if (!isFirstTime)
                {
                    isFirstTime = true;
                    preSeasonTime = mainController.seasonTime;
                }
            }
        }
    }

	/// <summary>
	/// The game object is destroyed on hide, so each opening needs a new instance.
	/// </summary>
	public override void AfterHide(){
		base.AfterHide ();
		SceneManager.Instance.SetFeatureAtlas2 ();
		GameObject.DestroyObject(this.gameObject);
	}
		
	public void OnOutPanelClick(){
        StartCoroutine(HidePopup(true));
	}

    /// <summary>
    /// Waits one frame before reporting index 0; isOut is true for a click outside the panel and
    /// false for the quest button.
    /// </summary>
    IEnumerator HidePopup(bool isOut)
    {
        yield return null;
        DialogCallBack(0, isOut);
    }

	public void OnBtnQuestClick(){
        StartCoroutine(HidePopup(false));
    }

	public void OnCloseBattlePopup(params object[] args)
	{
	}

	public void OnSelectEvrarioMode(){
        SceneManager.Instance.SwitchState(
            ContextEnum.SCENE_EVRARIO_MODE,
            false, true);
    }

	/// <summary>
	/// The scene switch in CheckShowGachi happens before the callback with index 10 and an empty
	/// argument array.
	/// </summary>
	public void OnSelectGachiMode(){
		CheckShowGachi ();
        DialogCallBack(10, new object[] { });

    }

	/// <summary>
	/// With no running online or offline season and a non-alpha user, this opens the latest
	/// finished season's ranking. The offline one wins if it ended later: for example, online
	/// ending day 10 and offline day 12 opens the offline ranking with the offline id. With no
	/// recent online season, the ranking opens without an id. Otherwise a running online season
	/// takes priority over an offline one. With no running season and an alpha user, nothing
	/// switches.
	/// </summary>
	private void CheckShowGachi(){
		if (arenaService.GetCurrentSeason() == null && arenaOfflineService.GetCurrentSeason() == null && !SF.Get<UserAccountService>().IsUserAlpha()) {
			List<AppData.MasterArenaSeason> seasonList = arenaService.GetRecentSeasons(1);
			List<AppData.MasterArenaSeasonOffline> seasonOfflineList = arenaOfflineService.GetRecentSeasons(1);
			if (seasonList != null && seasonList.Count > 0) {
				if (seasonOfflineList != null && seasonOfflineList.Count > 0 && seasonOfflineList [0].EndSeasonDate > seasonList [0].EndSeasonDate) {
					SceneManager.Instance.SwitchState (ContextEnum.SCENE_ARENA_RANKING_OFFLINE, seasonOfflineList [0].Id);
				} else {
					SceneManager.Instance.SwitchState (ContextEnum.SCENE_ARENA_RANKING, seasonList [0].Id);
				}
			} else {
				SceneManager.Instance.SwitchState (ContextEnum.SCENE_ARENA_RANKING);
			}
		} else if (arenaService.GetCurrentSeason() != null) {
			SceneManager.Instance.SwitchState (ContextEnum.SCENE_GACHI_MODE);
		} else if (arenaOfflineService.GetCurrentSeason() != null) {
			SceneManager.Instance.SwitchState (ContextEnum.SCENE_GACHI_MODE_OFFLINE);
		}
	}

    /// <summary>
    /// For an online user season, the title follows StatusLeague. MAIN and PLAYOFF hide the rank
    /// text and use sprite 3, while MASTER leaves IsShowTextRank as it was. On the last day of the
    /// season, PLAYOFF shows the main title. For a null or offline season, the title is only set
    /// when an offline season is running.
    /// </summary>
    private void setTitleLeague()
    {
        if (_curUserArenaSeason != null && !_curUserArenaSeason.isOfflineSeason())
        {
            IsMasterLeague = _curUserArenaSeason.IsMasterLeague;
            LeagueTitle = string.Empty;
            switch (_curUserArenaSeason.StatusLeague)
            {
                case ArenaLeagueTypeEnum.MASTER:
                    LeagueTitle = GameDefine.ARENA_LEAGUE_MASTER_TITLE;
                    break;
                case ArenaLeagueTypeEnum.MAIN:
                    LeagueTitle = GameDefine.ARENA_LEAGUE_MAIN_TITLE;
                    IsShowTextRank = false;
                    BgTextNone.sprite = ArenaSprite[3];
                    break;
                case ArenaLeagueTypeEnum.PLAYOFF:
                    LeagueTitle = arenaService.CheckLastDaySeason() ? GameDefine.ARENA_LEAGUE_MAIN_TITLE : GameDefine.ARENA_LEAGUE_PLAY_OFF_TITLE;
                    IsShowTextRank = false;
                    BgTextNone.sprite = ArenaSprite[3];
                    break;
            }
        }
        else
        {
            AppData.MasterArenaSeasonOffline tempOffline = arenaOfflineService.GetCurrentSeason();
            if (tempOffline != null)
            {
                LeagueTitle = GameDefine.ARENA_OFFLINE_SEASION_TITLE;
                IsMasterLeague = true;
                IsShowTextRank = true;
            }
        }
        
    }

    /// <summary>
    /// Rank text starts as NONE_FIELD with sprite 4. A number replaces it only when both point and
    /// rank are nonzero: point 120 with rank 0 keeps NONE_FIELD. Statistic time blanks the rank
    /// entirely. Outside any season phase, and without a controller, the rank text is hidden.
    /// </summary>
    private void CheckUserArena()
    {
        if (mainController != null)
        {
            _curUserArenaSeason = arenaService.GetCurrentUserSeason(true);
            CurRanking = string.Format(GameDefine.POPUP_BATTLE_FORMAT_RANK, GameDefine.NONE_FIELD);
            BgTextNone.sprite = ArenaSprite[4];
            if (mainController.seasonTime != ArenaSeasonTime.NONE_TIME)
            {
                CurRankStatus.sprite = ArenaSprite[3];
                if (_curUserArenaSeason != null)
                {
                    IsShowTextRank = true;
                    bool isGetRanking = false;
                    if (_curUserArenaSeason.ArenaPoint != 0 && _curUserArenaSeason.ArenaRank != 0)
                    {
                        CurRanking = string.Format(GameDefine.POPUP_BATTLE_FORMAT_RANK, _curUserArenaSeason.ArenaRank);
                        isGetRanking = true;
                    }
                }

                if (mainController.seasonTime == ArenaSeasonTime.STATISTIC_TIME)
                {
                    BgTextNone.sprite = ArenaSprite[3];
                    CurRankStatus.sprite = ArenaSprite[3];
                    CurRanking = "";
                }
                else if (mainController.seasonTime == ArenaSeasonTime.REWARD_TIME)
                {
                    CurRankStatus.sprite = ArenaSprite[3];
                }
                setTitleLeague();
            }
            else
            {
                IsShowTextRank = false;
                BgTextNone.sprite = ArenaSprite[3];
            }
        }
        else
        {
            IsShowTextRank = false;
            IsMasterLeague = true;
            LeagueTitle = "";
        }
    }

    /// <summary>
    /// Dates are formatted as two-digit month and day, so 7 March gives "03/07". During a season,
    /// the online user season's dates are used, and failing that the running offline season's. With
    /// no season, the next season's start goes in with unpadded month and day, or NONE_FIELD if
    /// there is no next season.
    /// </summary>
    private void SetTextDayTimeArena()
    {
        if (mainController != null)
        {
            if (mainController.seasonTime != ArenaSeasonTime.NONE_TIME)
            {           
                if (_curUserArenaSeason != null && !_curUserArenaSeason.isOfflineSeason() && _curUserArenaSeason.MasterArenaSeason != null)
                {
                    DateTime tempStartTime = TimeHelper.ConvertTickToDayTime(_curUserArenaSeason.MasterArenaSeason.StartDate);
                    string dayStart = string.Format("{0:00}", tempStartTime.Month) + "/" + string.Format("{0:00}", tempStartTime.Day);
                    DateTime tempEndTime = TimeHelper.ConvertTickToDayTime(_curUserArenaSeason.MasterArenaSeason.EndDate);
                    string dayEnd = string.Format("{0:00}", tempEndTime.Month) + "/" + string.Format("{0:00}", tempEndTime.Day);
                    DayTimeArena = string.Format(GameDefine.ARENA_TIME_POPUP_BATTLE, dayStart, dayEnd);
                }
                else
                {
                    AppData.MasterArenaSeasonOffline tempOffline = arenaOfflineService.GetCurrentSeason();
                    if (tempOffline != null)
                    {
                        DateTime tempStartTime = TimeHelper.ConvertTickToDayTime(tempOffline.StartDate);
                        string dayStart = string.Format("{0:00}", tempStartTime.Month) + "/" + string.Format("{0:00}", tempStartTime.Day);
                        DateTime tempEndTime = TimeHelper.ConvertTickToDayTime(tempOffline.EndDate);
                        string dayEnd = string.Format("{0:00}", tempEndTime.Month) + "/" + string.Format("{0:00}", tempEndTime.Day);
                        DayTimeArena = string.Format(GameDefine.ARENA_TIME_POPUP_BATTLE, dayStart, dayEnd);
                    }                    
                }                
            }
            else
            {
                AppData.MasterArenaSeason tempList = arenaService.GetNextSeason();
                if (tempList == null)
                {
                    DayTimeArena = GameDefine.NONE_FIELD;
                }
                else
                {
                    DateTime tempStartTime = TimeHelper.ConvertTickToDayTime(tempList.StartDate);
                    DayTimeArena = string.Format(GameDefine.ARENA_TIME_POPUP_BATTLE_2, tempStartTime.Month, tempStartTime.Day);

                    // A coming off-season also switches the title to the offline one, overriding
                    // what CheckUserArena set.
                    if (tempList.IsOffSeasson())
                    {
                        LeagueTitle = GameDefine.ARENA_OFFLINE_SEASION_TITLE;
                        IsMasterLeague = true;
                    }
                }                
            }
        }
    }
    #region badges

    /// <summary>
    /// The badge is hidden only when CheckPvp is negative and the user is alpha. It is also hidden
    /// whenever a season phase is active.
    /// </summary>
    private void CheckBadgeEvraRio()
	{
		if (areaService.CheckPvp () < 0 && SF.Get<UserAccountService>().IsUserAlpha()) {
			IsShowBadgeEvrario = false;
		} else {
			IsShowBadgeEvrario = true;
		}
		if (mainController != null) {
			if (mainController.seasonTime != ArenaSeasonTime.NONE_TIME) {
				IsShowBadgeEvrario = false;
			}
		}
	}
    #endregion
}
