/*
 * Shows the user's recent offline-arena point history for the latest season. PassParams clears the
 * cache after a disconnect, resets the view, takes the number of entries to request from the arena
 * config and asks the service for the history. The callback starts InitData, which adds entries
 * one per frame, sums their points, then sizes the background and decides whether the list
 * scrolls. The header text and help button are set up at once, and the help page opens
 * automatically while its preference flag is false.
 */
using UnityEngine;
using Foundation.Databinding.View;
using Foundation.Databinding.Model;
using AppData;
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.UI;

public class SceneArenaPointHistoryOfflineViewModel : SceneContext
{
	private UserPreferenceService preferenceService = SF.Get<UserPreferenceService> ();
	private ArenaOfflineService arenaService = SF.Get<ArenaOfflineService> ();

	private ArenaConfig arenaConfig;

	/// <summary>
	/// Number of entries requested: the config value when it is positive, otherwise 100.
	/// </summary>
	private int limitPointHistory = 100;

	public ObservableCollection<ArenaPointHistory.ItemPointHistory> lstUserPointHistory = new ObservableCollection<ArenaPointHistory.ItemPointHistory>();

    private bool _isReadyShow;
    public override bool IsReadyShow
    {
        get
        {
            return _isReadyShow;
        }
    }

    /// <summary>
    /// The background is stretched to the content height. These three references must be assigned,
    /// because ResetScene and InitData use them directly.
    /// </summary>
    public RectTransform contentRect;
    public RectTransform bgRect;

	public ScrollRect scrollRect;
    
	private int _bestPoint;
	public int BestPoint
	{
		get{ return _bestPoint;}
		set {
			_bestPoint = value;
			NotifyProperty ("BestPoint", value);
		}
	}

	private int _totalPoint100Match;
	public int TotalPoint100Match
	{
		get{ return _totalPoint100Match;}
		set {
			_totalPoint100Match = value;
			NotifyProperty ("TotalPoint100Match", value);
		}
	}

	private string _totalPointText;
	public string TotalPointText
	{
		get
		{
			return _totalPointText;
		}
		set
		{
			_totalPointText = value;
			NotifyProperty ("TotalPointText", value);
		}
	}

	private string _playOffBattleInfo;
	public string PlayOffBattleInfo
	{
		get
		{
			return _playOffBattleInfo;
		}
		set
		{
			_playOffBattleInfo = value;
			NotifyProperty ("PlayOffBattleInfo", value);
		}
	}

	public override void PassParams(params object[] args)
	{
		base.PassParams (args);
		// After a disconnect the cached history is dropped so the request fetches fresh data. The
		// flag is then cleared so this runs once per disconnect.
		if (arenaService.IsDisconnectArena) {
			arenaService.ClearCachePointHistory ();
			arenaService.IsDisconnectArena = false;
		}
		ResetScene ();
		arenaConfig = arenaService.ArenaConfig;
		if (arenaConfig != null && arenaConfig.NumberGetPointHistory > 0) {
			limitPointHistory = arenaConfig.NumberGetPointHistory;
		} else {
			limitPointHistory = 100;
		}
		// Only the most recent season is queried. With no season, the screen is marked ready with
		// an empty list.
		List<MasterArenaSeasonOffline> listSeason = arenaService.GetRecentSeasons (1);
		if (listSeason != null && listSeason.Count > 0) {
			arenaService.GetPointHistory (listSeason [0].Id, limitPointHistory, false, delegate(ArenaPointHistory res) 
				{
					StartInitData(res);
				}, null
			);
		} else {
            _isReadyShow = true;
		}
		CheckAndGetData ();
		// Removed before being added on every PassParams, so repeated calls keep a single handler.
		OnBtnHelpClick -= OnClickHelpBtn;
		OnBtnHelpClick += OnClickHelpBtn;
		if (!preferenceService.GetBool (GameDefine.HELP_BOX_ARENA_POINT_HISTORY, false)) {
			OnClickHelpBtn ();
		}
	}

	private void StartInitData(ArenaPointHistory result){
		StartCoroutine (InitData (result));
	}

    /// <summary>
    /// Returns a new list holding every entry in the same order.
    /// </summary>
    public List<ArenaPointHistory.ItemPointHistory> filterHistory (List<ArenaPointHistory.ItemPointHistory> ListPointHistory){
        List<ArenaPointHistory.ItemPointHistory> listAfterFilter = new List<ArenaPointHistory.ItemPointHistory>();
        for (var i = 0; i < (ListPointHistory.Count); i++)
        {
            UnityEngine.Debug.LogError(ListPointHistory[i].BattleLeagueStatus);
            listAfterFilter.Add(ListPointHistory[i]);
        }
        return listAfterFilter;
    }
	private IEnumerator InitData(ArenaPointHistory result) {

		if (result != null && result.ListPointHistory != null) {
			BestPoint = result.BestPoint;
            List<ArenaPointHistory.ItemPointHistory> data = filterHistory(result.ListPointHistory);
            // Entries are added from last to first and their PointReceived values summed; for
            // received points 10, -5 and 20 the total is 25.
            for (int i = data.Count - 1; i >= 0; i--) {
                lstUserPointHistory.Add (data[i]);
                TotalPoint100Match += data[i].PointReceived;
				yield return null;
			}
			// The summary is rebuilt once the full total is known. CheckAndGetData formats it with
			// whatever total exists when it runs.
			TotalPointText = string.Format (GameDefine.TOTAL_POINT_ARENA_HISTORY,limitPointHistory,TotalPoint100Match);
            if (lstUserPointHistory.Count > 0)
            {
				bgRect.sizeDelta = new Vector2(bgRect.sizeDelta.x, contentRect.sizeDelta.y);
                bgRect.gameObject.SetActive(true);
            }
            else
                bgRect.gameObject.SetActive(false);
			RectTransform rectTrans = scrollRect.GetComponent<RectTransform>();
			// Scrolling is turned on only when the background is taller than the scroll view's own
			// rect.
			if (bgRect.sizeDelta.y > rectTrans.sizeDelta.y)
			{
				scrollRect.vertical = true;
			}
			else{
				scrollRect.vertical = false;
			}
		}
        // Ready is also set when the result or its list is null, so the screen can show empty.
        _isReadyShow = true;
	}

	private void CheckAndGetData()
	{
        title = GameDefine.MASTER_STATUS_TITLE_POINT_HISTORY;
		TotalPointText = string.Format (GameDefine.TOTAL_POINT_ARENA_HISTORY,limitPointHistory,TotalPoint100Match);
		ChangeHeaderName (title);
	}

	/// <summary>
	/// Must run before each new load, because the list, the total and the best point would
	/// otherwise accumulate.
	/// </summary>
	private void ResetScene()
	{
		lstUserPointHistory.Clear ();
        _isReadyShow = false;
		TotalPoint100Match = 0;
        BestPoint = 0;
		TotalPointText = string.Empty;
		bgRect.gameObject.SetActive (false);
		PlayOffBattleInfo = GameDefine.DEFAULT_PLAY_OFF_BATTLE_HISTORY;
	}

	public void OnClickHelpBtn()
	{
		string queryParam = string.Format("{0}/web/page?id={1}&{2}", SettingHelper.SERVER_URL, GameDefine.HELP_ARENA_POINT_HISTORY,SettingHelper.WebParam());
		SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_WEB_VIEW,null,HelpViewModel.WebStaticType.HelpArenaPointHistory,queryParam);
	}

	protected override FooterButtonType ActiveFooterButton
	{
		get
		{
			return FooterButtonType.HOME;
		}
	}
}
