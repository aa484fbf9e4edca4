/*
 * Shows the three arena MVP entries for one season. PassParams, or ReloadDataMVP after a season is
 * picked in a dialog, resets state and decides which season to load and whether it is the current
 * one. CheckAndSetData then sets button visibility, the header title and dates, and requests the
 * MVP list unless the current season is in its statistics period. GetListMVPComplete receives the
 * list, reveals the three rankings one by one through a coroutine and computes the next-update
 * text. IsReadyShow stays false from ResetScene until one of these paths finishes and sets it.
 */
using System.Collections.Generic;
using AppData;
using Foundation.Databinding.View;
using System.Collections;
using UnityEngine;

public class SceneArenaMVPViewModel : SceneContext
{
	/// <summary>
	/// The MVP list is used only when it holds exactly this many entries, in the order top win, top
	/// battle, top damage.
	/// </summary>
	private const int TOTAL_MVP = 3;
	private bool _isNotHaveMVP;
	private bool _isCurrentSeason;
	private ArenaService arenaService = SF.Get<ArenaService> ();
	private ArenaRanking _userTopWin;
	private ArenaRanking _userTopBattle;
	private ArenaRanking _userTopDamage;
	private string _latestUpdate = string.Empty;
	private string _nextUpdate = string.Empty;
	private string _seasonGetData = string.Empty;
	private bool _isShowSelectSeasonBtn;
    private bool _isShowMVPBtn;
    private bool _isReadyShow;

	public SceneArenaMVPViewModel()
	{

	}

	public bool IsNotHaveMVP
	{
		get {
			return _isNotHaveMVP;
		}
		set {
			_isNotHaveMVP = value;
			NotifyProperty("IsNotHaveMVP", value);
		}
	}

	public bool IsCurrentSeason
	{
		get {
			return _isCurrentSeason;
		}
		set {
			_isCurrentSeason = value;
			NotifyProperty("IsCurrentSeason", value);
		}
	}

	public ArenaRanking UserTopWin
	{
		get {
			return _userTopWin;
		}
		set {
			_userTopWin = value;
			NotifyProperty("UserTopWin", value);
		}
	}

	public ArenaRanking UserTopBattle
	{
		get {
			return _userTopBattle;
		}
		set {
			_userTopBattle = value;
			NotifyProperty("UserTopBattle", value);
		}
	}

	public ArenaRanking UserTopDamage
	{
		get {
			return _userTopDamage;
		}
		set {
			_userTopDamage = value;
			NotifyProperty("UserTopDamage", value);
		}
	}

	public string LatestUpdate{
		get{ return _latestUpdate; }
		set {
			_latestUpdate = value;
			NotifyProperty ("LatestUpdate",value);
		}
	}

	public string NextUpdate{
		get{ return _nextUpdate; }
		set {
			_nextUpdate = value;
			NotifyProperty ("NextUpdate",value);
		}
	}

	public string SeasonGetData{
		get{ return _seasonGetData; }
		set {
			_seasonGetData = value;
			NotifyProperty ("SeasonGetData",value);
		}
	}

	public bool IsShowSelectSeasonBtn
	{
		get {
			return _isShowSelectSeasonBtn;
		}
		set {
			_isShowSelectSeasonBtn = value;
			NotifyProperty("IsShowSelectSeasonBtn", value);
		}
	}

    public bool IsShowMVPBtn
    {
        get
        {
            return _isShowMVPBtn;
        }
        set
        {
            _isShowMVPBtn = value;
            NotifyProperty("IsShowMVPBtn", value);
        }
    }

    public override bool IsReadyShow
    {
        get
        {
            return _isReadyShow;
        }
    }

	protected override void Awake()
	{
		base.Awake ();
		OnBtnBackClick += OnClickBack;
		// Loading is shown from the start. InitData hides it after the reveal, and CheckAndSetData
		// or GetListMVPComplete hide it when there is nothing to show.
		SceneManager.Instance.ShowLoading(true,true);
	}

	public override void PassParams(params object[] args)
	{
        base.PassParams(args);
		ResetScene ();
        MasterArenaSeason seasonCurrent = arenaService.GetCurrentSeason(false);
		// With an argument, the season id comes from it and is compared to the current season.
		// Without one, the current season is used. If no current season exists, IsCurrentSeason
		// stays false from ResetScene.
		if (args != null && args.Length > 0) {
			SeasonGetData = args [0] as string;
            if (seasonCurrent != null)
            {
                if (seasonCurrent.Id != SeasonGetData)
                {
                    IsCurrentSeason = false;
                }
                else
                {
                    IsCurrentSeason = true;
                }
            }
		} else {
            if(seasonCurrent != null)
            {
                SeasonGetData = seasonCurrent.Id;
                IsCurrentSeason = true;
            }
		}
		CheckAndSetData ();
	}

	public void GetListMVPComplete(List<ArenaRanking> result){
		// Any other count, including null or an empty list, is treated as no MVP for the season.
		if (result != null && result.Count == TOTAL_MVP) {
			StartCoroutine (InitData (result));

		} else {
			IsNotHaveMVP = true;
            IsShowMVPBtn = false;
            SceneManager.Instance.HideLoading();
		}
		// The next-update text is set only for the current season.
		if (IsCurrentSeason) {
			long tick = TimeHelper.CurrentTimeStamp ();
			MasterArenaSeason currentArenaSeason = arenaService.GetCurrentSeason (false);
			// Once the season has ended, the next update shows the season end. Otherwise it shows
			// the cached ranking time, or a placeholder when that time is zero or negative.
			if (currentArenaSeason != null && tick > currentArenaSeason.EndDate)
			{
				NextUpdate = TimeHelper.ConvertTickToDayTime(currentArenaSeason.EndDate).ToString("MM/dd HH:mm");
			}
			else
			{
				if(arenaService.PreviousTimeCacheRanking <= 0){
					NextUpdate = "--/-- --:--";
				}else{
					NextUpdate = TimeHelper.ConvertTickToDayTime(arenaService.PreviousTimeCacheRanking).ToString("MM/dd HH:mm");
				}
			}
		}
        // Marked ready at once, while InitData may still be revealing entries.
        _isReadyShow = true;
	}

	/// <summary>
	/// Each ranking is bound 0.3 seconds after the previous one, so the loading overlay closes
	/// about 0.9 seconds after the first entry appears.
	/// </summary>
	private IEnumerator InitData(List<ArenaRanking> result) {
		UserTopWin = result[0];
		yield return new WaitForSeconds(0.3f);
		UserTopBattle = result[1];
		yield return new WaitForSeconds(0.3f);
		UserTopDamage = result[2];
		yield return new WaitForSeconds(0.3f);
		SceneManager.Instance.HideLoading();
	}

	public void OnError()
	{
		IsNotHaveMVP = true;
        _isReadyShow = true;
    }

    public void ShowUserAchievement(string index)
    {
        // An index other than "0", "1" or "2" leaves this new empty ranking as the dialog
        // argument.
        ArenaRanking _userShow = new ArenaRanking();
        switch (index)
        {
            case "0":
                _userShow = UserTopWin;
                break;
            case "1":
                _userShow = UserTopBattle;
                break;
            case "2":
                _userShow = UserTopDamage;
                break;
        }
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_ARENA_ACHIEVEMENT, null, _userShow);
    }

	public void CheckAndSetData()
	{
		// Fetches up to three recent seasons. Two or more seasons show both the season selector
		// and the MVP button; one season shows only the MVP button; none shows neither.
		List<MasterArenaSeason> listSeason = arenaService.GetRecentSeasons (3);
		IsShowSelectSeasonBtn = false;
        IsShowMVPBtn = false;
		if (listSeason != null) {
			IsShowSelectSeasonBtn = listSeason.Count >= 2;
            IsShowMVPBtn = listSeason.Count >= 1;
		}
            bool isVoteTime = false;
            // During the current season's statistics period no list is requested, the MVP button
            // is hidden and the screen is marked as having no MVP.
            if (IsCurrentSeason)
            {
                if(arenaService.GetArenaSeasonTime(false) == ArenaSeasonTime.STATISTIC_TIME)
                {
                    isVoteTime = true;
                    IsShowMVPBtn = false;
                }
            }
            if (!isVoteTime)
            {
                // An empty season id skips the request and leaves the screen in the no-MVP state.
                if (!string.IsNullOrEmpty(SeasonGetData))
                {
                    SceneManager.Instance.ShowLoading(true, true);
                    arenaService.GetListMvp(SeasonGetData, GetListMVPComplete, null);
                }
                else
                {
                    SceneManager.Instance.HideLoading();
                    IsNotHaveMVP = true;
                    _isReadyShow = true;
                }
            }
            else
            {
                SceneManager.Instance.HideLoading();
                IsNotHaveMVP = true;
                _isReadyShow = true;
            }
		// The title and dates are looked up by the selected season id, whether or not the list
		// request was made.
		MasterArenaSeason currentSeason = arenaService.FindMasterArenaSeason (SeasonGetData);
		if (currentSeason != null) {
			title = currentSeason.Title + "MVP";
			if (IsCurrentSeason)
			{
                // In the statistics period GetListMVPComplete never runs, so the next-update text
                // is set to the season end here instead.
                if (isVoteTime)
                {
                    NextUpdate = TimeHelper.ConvertTickToDayTime(currentSeason.EndDate).ToString("MM/dd HH:mm");
                }
				LatestUpdate = string.Format(GameDefine.GACHI_NOTICE_START_TIME_DETAIL,
					TimeHelper.ConvertTickToDayTime(currentSeason.StartDate).ToString("MM/dd"),
					TimeHelper.ConvertTickToDayTime(currentSeason.EndDate).ToString("MM/dd"));
			}
		} else {
			title = "MVP";
		}
		ChangeHeaderName (title);
	}
    
	public void OnShowDialogSeasonChoice()
	{
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_ARENA_SELECT_SEASON_RANKING,DialogContext.CreateCallBacks(null,ReloadDataMVP),FromSceneTypeEnum.SCENE_ARENA_MVP);
    }

	public void OnShowDialogMVPRanking()
	{
		SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_ARENA_SELECT_RANKING,DialogContext.CreateCallBacks(null,ReloadDataMVP),SeasonGetData,FromSceneTypeEnum.SCENE_ARENA_MVP);
	}

	/// <summary>
	/// Callback from both selection dialogs, where args[0] is the chosen season id. It repeats the
	/// PassParams flow without calling the base method.
	/// </summary>
	public void ReloadDataMVP(params object[] args)
	{
		ResetScene ();
        MasterArenaSeason seasonCurrent = arenaService.GetCurrentSeason(false);
        if (args != null && args.Length > 0)
        {
            SeasonGetData = args[0] as string;
            if (seasonCurrent != null)
            {
                if (seasonCurrent.Id != SeasonGetData)
                {
                    IsCurrentSeason = false;
                }
                else
                {
                    IsCurrentSeason = true;
                }
            }
        }
		else {
			if(seasonCurrent != null)
			{
				SeasonGetData = seasonCurrent.Id;
				IsCurrentSeason = true;
			}
		}
		CheckAndSetData ();
	}

	/// <summary>
	/// Clears the ranking slots and flags before each load; the season id and the date texts keep
	/// their values.
	/// </summary>
	private void ResetScene()
	{
		IsNotHaveMVP = false;
		IsCurrentSeason = false;
        _isReadyShow = false;
		IsShowSelectSeasonBtn = false;
		UserTopWin = null;
		UserTopBattle = null;
		UserTopDamage = null;
	}

	public void OnClickBack()
	{
		// Returns to the ranking scene with the season being viewed, so that scene opens on the
		// same season.
		SceneManager.Instance.SwitchState(ContextEnum.SCENE_ARENA_RANKING,SeasonGetData,ShowRankingTypeEnum.TOP);
        if (SoundManager._Instance != null)
            SoundManager._Instance.PlayCancel();
    }

	protected override FooterButtonType ActiveFooterButton
	{
		get
		{
			return FooterButtonType.HOME;
		}
	}
}
