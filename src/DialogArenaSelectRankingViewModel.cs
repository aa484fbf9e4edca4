/*
 * Lets the player choose an MVP, top-ranking or near-me ranking view for a season. PassParams
 * resets state, then reads optional positional args: season id, source scene, tab and area id. It
 * falls back to the current season and the global area. Each choice either sends a SWITCH callback
 * to the calling ranking screen or switches scene directly, and then closes this dialog.
 */
using UnityEngine;

public class DialogArenaSelectRankingViewModel : DialogContext
{
    #region Variable
    /// <summary>
    /// The service is fetched once, when the dialog object is created.
    /// </summary>
    private ArenaService arenaService = SF.Get<ArenaService>();
    #endregion

    #region Property
    string _seasonGetData = string.Empty;
    public string SeasonGetData
    {
        get
        {
            return this._seasonGetData;
        }
        set
        {
            this._seasonGetData = value;
            NotifyProperty("SeasonGetData", value);
        }
    }

    FromSceneTypeEnum _previousScene;
    public FromSceneTypeEnum PreviousScene
    {
        get
        {
            return this._previousScene;
        }
        set
        {
            this._previousScene = value;
            NotifyProperty("PreviousScene", value);
        }
    }

    bool _isShowBtnMVP;
    public bool IsShowBtnMVP
    {
        get
        {
            return this._isShowBtnMVP;
        }
        set
        {
            this._isShowBtnMVP = value;
            NotifyProperty("IsShowBtnMVP", value);
        }
    }
    #endregion

    #region BasicMethod


    RankingTabEnum CurrentTab;
    string AreaId;

    /// <summary>
    /// Truyền dữ liệu vào trước khi hiển thị
    /// Không gọi global context
    /// </summary>
    /// <param name="args">Arguments.</param>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        // Resetting first stops args that were left out from keeping values from the last opening.
        ResetScene();
        if (args != null && args.Length > 0)
        {
            // A value that is not a string gives null here, and the current season is used
            // instead.
            SeasonGetData = args[0] as string;
            if (args.Length > 1)
                PreviousScene = (FromSceneTypeEnum)args[1];
            if(args.Length > 2)
            {
                CurrentTab = (RankingTabEnum)args[2];
            }
            if(args.Length > 3)
            {
                AreaId = args[3].ToString();
            }
        }

        if (string.IsNullOrEmpty(SeasonGetData))
        {
            // This can still be empty if the service has no current season.
            AppData.MasterArenaSeason currentSeason = this.arenaService.GetCurrentSeason(false);
            if (currentSeason != null)
                SeasonGetData = currentSeason.Id;
        }

        if (string.IsNullOrEmpty(AreaId))
        {
            AreaId = GameDefine.AREA_ID_GLOBAL;
        }

        if (PreviousScene != FromSceneTypeEnum.SCENE_HEROES_CHALLENGE_RANKING)
        {
            // The MVP button is turned off on every path through PassParams, because both
            // ResetScene and CheckIgnoreMVP set it to false.
            CheckIgnoreMVP();
        }
    }

    private void ResetScene()
    {
        SeasonGetData = string.Empty;
        PreviousScene = FromSceneTypeEnum.OTHER;
        IsShowBtnMVP = false;
        CurrentTab = RankingTabEnum.GUILD;
        AreaId = GameDefine.AREA_ID_GLOBAL;
    }

    private void CheckIgnoreMVP()
    {
        IsShowBtnMVP = false;
    }

    public void OnShowMVP()
    {
        // From the arena ranking scene, the switch goes through the dialog callback, so the caller
        // changes its own view; otherwise the scene itself is switched.
        if (PreviousScene == FromSceneTypeEnum.SCENE_ARENA_RANKING)
        {
            DialogCallBack((int)EnumDialogArenaRanking.SWITCH_MVP, SeasonGetData);
        }
        else
        {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_ARENA_MVP, SeasonGetData);
        }


        // The close callback is sent after the switch. In the arena-ranking case, the caller
        // therefore gets two callbacks in a row.
        DialogCallBack((int)EnumDialogArenaSelectRanking.CLOSE);
    }
    public void OnShowRankingTop()
    {
        if (PreviousScene == FromSceneTypeEnum.SCENE_ARENA_RANKING)
        {
            DialogCallBack((int)EnumDialogArenaRanking.SWITCH_RANKING, SeasonGetData, ShowRankingTypeEnum.TOP);
        }
        else if (PreviousScene == FromSceneTypeEnum.SCENE_HEROES_CHALLENGE_RANKING)
        {
            // Heroes challenge ranking also gets the tab and area id, so it can reopen on the same
            // tab and area.
            DialogCallBack((int)EnumDialogArenaRanking.SWITCH_RANKING, SeasonGetData, ShowRankingTypeEnum.TOP, CurrentTab, AreaId);
        }
        else
        {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_ARENA_RANKING, SeasonGetData, ShowRankingTypeEnum.TOP);
        }


        DialogCallBack((int)EnumDialogArenaSelectRanking.CLOSE);
    }
    public void OnShowRankingNearMe()
    {
        if (PreviousScene == FromSceneTypeEnum.SCENE_ARENA_RANKING)
        {
            DialogCallBack((int)EnumDialogArenaRanking.SWITCH_RANKING, SeasonGetData, ShowRankingTypeEnum.NEAR_ME);
        }
        else if (PreviousScene == FromSceneTypeEnum.SCENE_HEROES_CHALLENGE_RANKING)
        {
            DialogCallBack((int)EnumDialogArenaRanking.SWITCH_RANKING, SeasonGetData, ShowRankingTypeEnum.NEAR_ME,CurrentTab,AreaId);
        }
        else
        {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_ARENA_RANKING, SeasonGetData, ShowRankingTypeEnum.NEAR_ME);
        }

        DialogCallBack((int)EnumDialogArenaSelectRanking.CLOSE);
    }
    /// <summary>
    /// Cancel only closes the dialog, with no switch.
    /// </summary>
    public void OnClickCancel()
    {
        DialogCallBack((int)EnumDialogArenaSelectRanking.CLOSE);
    }
    #endregion
}
