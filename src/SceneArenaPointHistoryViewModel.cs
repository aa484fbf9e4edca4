/*
 * Shows the player's arena point history for one season, either as a master-league list or as a
 * fixed set of play-off slots. PassParams resets the scene, reads the history limit from config
 * and takes the league status from the first of the recent seasons. It then requests that season's
 * history through ArenaService, and the callback starts the InitData coroutine. InitData filters
 * the entries with filterHistory and adds them to the bound collections one per frame. When it
 * finishes, or at once if there is no season, IsReadyShow turns true. IsMasterLeague chooses the
 * header title, the help page and which collection is filled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AppData;
using Foundation.Databinding.Model;
using UnityEngine;
using UnityEngine.UI;
using ActionDefine = AppDefine.ActionDefine;

public class SceneArenaPointHistoryViewModel : SceneContext
{
    #region Binding Member

    /// <summary>
    /// Stays false until InitData finishes, or becomes true at once when no season is found;
    /// ResetScene sets it back to false on every PassParams.
    /// </summary>
    private bool _isReadyShow = false;

    public override bool IsReadyShow { get { return _isReadyShow; } }

    /// <summary>
    /// Any value other than MAIN lets filterHistory collect play-off entries.
    /// </summary>
    private ArenaLeagueTypeEnum statusArena = ArenaLeagueTypeEnum.MAIN;

    /// <summary>
    /// Filled only in master mode, in the reverse of the order filterHistory returns.
    /// </summary>
    public ObservableCollection<ArenaPointHistory.ItemPointHistory> lstUserPointHistory =
        new ObservableCollection<ArenaPointHistory.ItemPointHistory>();

    /// <summary>
    /// Filled only outside master mode, always padded to totalPlayOffSetting items.
    /// </summary>
    public ObservableCollection<ArenaPointHistory.ItemPointHistory> lstHistoryPlayOff =
        new ObservableCollection<ArenaPointHistory.ItemPointHistory>();

    /// <summary>
    /// bgRect takes this height in master mode, and bgRect is then compared with the scroll view's
    /// height.
    /// </summary>
    public RectTransform contentRect;
    public RectTransform bgRect;
    public ScrollRect scrollRect;


    public int TotalPoint100Match
    {
        get { return _totalPoint100Match; }
        set
        {
            _totalPoint100Match = value;
            NotifyProperty("TotalPoint100Match", _totalPoint100Match);
        }
    }

    private int _bestPoint = 0;

    public int BestPoint
    {
        get { return _bestPoint; }
        set
        {
            _bestPoint = value;
            NotifyProperty("BestPoint", _bestPoint);
        }
    }

    private int _totalPoint100Match = 0;

    public string TotalPointText
    {
        get { return _totalPointText; }
        set
        {
            _totalPointText = value;
            NotifyProperty("TotalPointText", _totalPointText);
        }
    }

    private string _totalPointText;

    public bool IsMasterLeague
    {
        get { return _isMasterLeague; }
        set
        {
            _isMasterLeague = value;
            NotifyProperty("IsMasterLeague", _isMasterLeague);
        }
    }

    private bool _isMasterLeague;

    public string PlayOffBattleInfo
    {
        get { return _playOffBattleInfo; }
        set
        {
            _playOffBattleInfo = value;
            NotifyProperty("PlayOffBattleInfo", _playOffBattleInfo);
        }
    }

    private string _playOffBattleInfo;
    #endregion
    #region Member
    private UserPreferenceService preferenceService = SF.Get<UserPreferenceService>();
    private AppData.ArenaConfig arenaConfig = SF.Get<MasterAppSettingService>().GetConfig<AppData.ArenaConfig>();
    private ArenaService arenaService = SF.Get<ArenaService>();
    /// <summary>
    /// Falls back to 100 unless the config gives a positive value; it is also shown in the total
    /// point text.
    /// </summary>
    private int limitPointHistory = 100;
    /// <summary>
    /// Default slot count, replaced by the season's TotalPlayOffMatch when that is positive.
    /// </summary>
    private int totalPlayOffSetting = 5;

    #endregion

    #region BaseMethod

    public override void BeforeLoad()
    {
        base.BeforeLoad();
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        // After a disconnect the cached history is dropped so the request below is not answered
        // from stale data; the flag is cleared so this happens once.
        if (arenaService.IsDisconnectArena)
        {
            arenaService.ClearCachePointHistory();
            arenaService.IsDisconnectArena = false;
        }

        // The scene can be reused, so collections, flags and bound texts go back to defaults
        // before the new season is read.
        ResetScene();
        if (arenaConfig != null && arenaConfig.NumberGetPointHistory > 0)
        {
            limitPointHistory = arenaConfig.NumberGetPointHistory;
        }
        else
        {
            limitPointHistory = 100;
        }

        // Three seasons are asked for, but only seasons[0] is used for the status and the history
        // request.
        var seasons = arenaService.GetRecentSeasons(3);
        if (seasons != null && seasons.Count > 0)
        {
            var seasonResult = arenaService.FindById(seasons[0].Id);
            if (seasonResult != null)
            {
                statusArena = seasonResult.StatusLeague;
                IsMasterLeague = seasonResult.StatusLeague == ArenaLeagueTypeEnum.MASTER;
                if (seasonResult.StatusLeague == ArenaLeagueTypeEnum.PLAYOFF)
                {
                    var battleCount = seasonResult.PlayOffDraw + seasonResult.PlayOffLose + seasonResult.PlayOffWin;
                    if (seasonResult.TotalPlayOffMatch > 0)
                    {
                        totalPlayOffSetting = seasonResult.TotalPlayOffMatch;
                    }

                    // Draws count toward battles played but are not shown. Example: 5 slots, 3
                    // wins, 1 loss, 2 draws gives 6 battles, which is clamped to 0 remaining
                    // rather than -1.
                    var remain = totalPlayOffSetting - battleCount < 0 ? 0 : (totalPlayOffSetting - battleCount);
                    PlayOffBattleInfo = string.Format(GameDefine.INFO_PLAY_OFF_BATTLE_HISTORY,
                        seasonResult.PlayOffWin, seasonResult.PlayOffLose, remain);
                }
            }
            //lay theo season moi nhat
            arenaService.GetPointHistory(seasons[0].Id, limitPointHistory, false, (res) => { StartInitData(res); });
        }
        else
        {
            // No season means no request, so the scene is ready at once with empty lists.
            _isReadyShow = true;
        }

        // Runs after IsMasterLeague is set above, so the title matches the mode; InitData rewrites
        // the total text once the points are summed.
        CheckAndGetData();
        // Removing before adding keeps the handler subscribed once across repeated PassParams
        // calls.
        OnBtnHelpClick -= OnClickHelpBtn;
        OnBtnHelpClick += OnClickHelpBtn;
        // The help page opens on its own until the mode's preference key is set; master and main
        // modes use separate keys.
        if (IsMasterLeague)
        {
            if (!preferenceService.GetBool(GameDefine.HELP_BOX_ARENA_POINT_HISTORY))
            {
                OnClickHelpBtn();
            }
        }
        else
        {
            if (!preferenceService.GetBool(GameDefine.HELP_BOX_ARENA_POINT_HISTORY_MAIN))
            {
                OnBtnHelpClick();
            }
        }
    }

    private void StartInitData(ArenaPointHistory result)
    {
        // Runs as a coroutine so the list fills over several frames.
        StartCoroutine(InitData(result));
    }

    #endregion

    #region Method

    /// <summary>
    /// In master mode, keeps the master-league entries in their order. Otherwise, while status is
    /// not MAIN and it is not the season's last day, play-off entries go to the front, which
    /// reverses them, until the first main-league entry stops the scan. Example: 5 slots and 2
    /// play-off entries gives 3 empty placeholders with ArenaIndex 3, 4 and 5.
    /// </summary>
    public List<ArenaPointHistory.ItemPointHistory> filterHistory(
        List<ArenaPointHistory.ItemPointHistory> ListPointHistory)
    {
        var result = new List<ArenaPointHistory.ItemPointHistory>();
        for (var i = 0; i < ListPointHistory.Count; i++)
        {
            Debug.LogError(ListPointHistory[i].BattleLeagueStatus);
            if (IsMasterLeague)
            {
                if (ListPointHistory[i].IsMasterLeague)
                {
                    result.Add(ListPointHistory[i]);
                }

                continue;
            }

            // With status MAIN, or on the last day, nothing is collected and the result is only
            // placeholders.
            if (statusArena != ArenaLeagueTypeEnum.MAIN && !arenaService.CheckLastDaySeason())
            {
                if (ListPointHistory[i].IsPlayOffLeague)
                {
                    result.Insert(0, ListPointHistory[i]);
                }
                else if (ListPointHistory[i].IsMainLeague)
                    break;
            }
        }

        if (!IsMasterLeague && result.Count < totalPlayOffSetting)
        {
            for (int i = result.Count; i < totalPlayOffSetting; i++)
            {
                // Placeholders have no room, time, points or result, so the view can draw empty
                // play-off slots.
                var defaultHistory = new ArenaPointHistory.ItemPointHistory();
                defaultHistory.RoomId = string.Empty;
                defaultHistory.BattleTime = 0;
                defaultHistory.PointReceived = 0;
                defaultHistory.GetBattleResult = ResultTypeEnum.NONE;
                defaultHistory.ArenaIndex = i + 1;
                defaultHistory.BattleLeagueStatus = ArenaLeagueTypeEnum.PLAYOFF;
                result.Add(defaultHistory);
            }
        }

        return result;
    }

    IEnumerator InitData(ArenaPointHistory result)
    {
        if (result != null && result.ListPointHistory != null)
        {
            BestPoint = result.BestPoint;
            var newList = filterHistory(result.ListPointHistory);
            // Master entries are added from last to first while their points are summed.
            if (IsMasterLeague)
            {
                //show theo chieu nguoc lai sap xep theo ngay
                for (int i = newList.Count - 1; i >= 0; i--)
                {
                    lstUserPointHistory.Add(newList[i]);
                    TotalPoint100Match += newList[i].PointReceived;
                    // Each item waits one frame before the next is added.
                    yield return null;
                }

                TotalPointText = string.Format(GameDefine.TOTAL_POINT_ARENA_HISTORY, limitPointHistory,
                    TotalPoint100Match);
                if (lstUserPointHistory.Count > 0)
                {
                    // The background is stretched to the content height, and vertical scrolling is
                    // allowed only when that exceeds the scroll view's own height.
                    bgRect.sizeDelta = new Vector2(bgRect.sizeDelta.x, contentRect.sizeDelta.y);
                    bgRect.gameObject.SetActive(true);
                }
                else
                {
                    bgRect.gameObject.SetActive(false);
                }

                var rectTrans = scrollRect.GetComponent<RectTransform>();
                if (bgRect.sizeDelta.y > rectTrans.sizeDelta.y)
                {
                    scrollRect.vertical = true;
                }
                else
                {
                    scrollRect.vertical = false;
                }
            }
            else
            {
                for (int i = 0; i < newList.Count; i++)
                {
                    // Renumbers every slot 1..n in final order, overwriting the placeholder
                    // indices and any index that came from the service.
                    newList[i].ArenaIndex = i + 1;
                    lstHistoryPlayOff.Add(newList[i]);
                    yield return null;
                }
            }
        }

        // Also reached when the result or its list is null, so the scene still becomes showable.
        _isReadyShow = true;
    }


    /// <summary>
    /// Picks the header title by mode and writes the master total text with the current sum.
    /// </summary>
    void CheckAndGetData()
    {
        if (IsMasterLeague)
        {
            title = GameDefine.MASTER_STATUS_TITLE_POINT_HISTORY;
            TotalPointText = string.Format(GameDefine.TOTAL_POINT_ARENA_HISTORY, limitPointHistory, TotalPoint100Match);
        }
        else
        {
            title = GameDefine.MAIN_PLAYOFF_STATUS_TITLE_POINT_HISTORY;
        }

        ChangeHeaderName(title);
    }

    /// <summary>
    /// totalPlayOffSetting goes back to 5 so the previous season's slot count does not carry over;
    /// bgRect stays hidden until InitData shows it.
    /// </summary>
    void ResetScene()
    {
        lstUserPointHistory.Clear();
        lstHistoryPlayOff.Clear();
        statusArena = ArenaLeagueTypeEnum.MAIN;
        totalPlayOffSetting = 5;
        _isReadyShow = false;
        TotalPoint100Match = 0;
        BestPoint = 0;
        TotalPointText = string.Empty;
        bgRect.gameObject.SetActive(false);
        IsMasterLeague = false;
        PlayOffBattleInfo = GameDefine.DEFAULT_PLAY_OFF_BATTLE_HISTORY;
    }

    /// <summary>
    /// Builds the help page URL from the server address, the page id for the current mode and the
    /// common web parameters, then opens it in the web view dialog.
    /// </summary>
    public void OnClickHelpBtn()
    {
        if (IsMasterLeague)
        {
            var helpUrl =
                $"{SettingHelper.SERVER_URL}/web/page?id={GameDefine.HELP_ARENA_POINT_HISTORY}&{SettingHelper.WebParam()}";
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_WEB_VIEW, null,
                HelpViewModel.WebStaticType.HelpArenaPointHistory, helpUrl);
        }
        else
        {
            var helpUrl =
                $"{SettingHelper.SERVER_URL}/web/page?id={GameDefine.HELP_ARENA_POINT_HISTORY_MAIN}&{SettingHelper.WebParam()}";
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_WEB_VIEW, null,
                HelpViewModel.WebStaticType.HelpArenaPointHistoryMain, helpUrl);
        }
    }

    #endregion

    #region Base Common

    protected override FooterButtonType ActiveFooterButton
    {
        get { return FooterButtonType.HOME; }
    }

    public override void BeforeShow()
    {
        // The arena background is assigned before the base class shows the scene.
        BackGround = arenaService.GetArenaBg();
        base.BeforeShow();
    }

    #endregion
}
