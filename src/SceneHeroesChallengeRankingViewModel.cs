/*
 * Holds the state for the heroes-challenge ranking screen and binds it to the view. PassParams
 * feeds LoadData, which resets the state and reads the season, display type, tab and area from the
 * arguments, then rebuilds the area buttons, tab buttons and header and requests the ranking list.
 * Tab clicks, area clicks and the season or type dialogs all loop back into OnGetListRanking or
 * LoadData. SelectAreaButtonController is one area button. Each button reports its own click back
 * to this view model, which then sets which button is highlighted.
 */
using System;
using System.Collections.Generic;
using Foundation.Databinding.Model;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class SceneHeroesChallengeRankingViewModel : SceneContext
{
    private AppData.MasterHeroesChallenge _currentSeason;
    private string _seasonGetData;
    private bool _isCurrentSeason;
    private bool _isShowSelectSeasonBtn;
    private bool _isShowTabGuild;
    private bool _isNoGuild;
    private bool _isShowBtnReward;

    /// <summary>
    /// Services are fetched once, when the object is built, and reused for every lookup.
    /// </summary>
    private HeroesChallengeService challengeService = SF.Get<HeroesChallengeService>();
    private GuildService guildService = SF.Get<GuildService>();
    private bool _isReadyShow;
    /// <summary>
    /// The selected area id starts as the global area and goes back to it on each ResetScene.
    /// </summary>
    public string AreaTypeSelect = GameDefine.AREA_ID_GLOBAL;

    public ShowRankingTypeEnum RankingShowType;
    public RankingTabEnum CurrentTab;

    public PersonalRankingTabModule personalRankingTab;
    public GuildRankingTabModule guildRankingTab;

    /// <summary>
    /// Tab indicator objects, indexed by the RankingTabEnum value that SetActiveButtonTab computes.
    /// </summary>
    public List<GameObject> lstActiveBtn;

    /// <summary>
    /// Area button slots. Slot 0 is always the global area, and slot i+1 holds the season's i-th
    /// area.
    /// </summary>
    public List<SelectAreaButtonController> lstAreaObject;
    public AppData.MasterHeroesChallenge CurrentSeason
    {
        get
        {
            return _currentSeason;
        }
        set
        {
            _currentSeason = value;
            NotifyProperty("CurrentSeason", _currentSeason);
        }
    }

    public string SeasonGetData
    {
        get
        {
            return _seasonGetData;
        }
        set
        {
            _seasonGetData = value;
            NotifyProperty("SeasonGetData", _seasonGetData);
        }
    }

    public bool IsCurrentSeason
    {
        get
        {
            return _isCurrentSeason;
        }
        set
        {
            _isCurrentSeason = value;
            NotifyProperty("IsCurrentSeason", _isCurrentSeason);
        }
    }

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

    public bool IsShowTabGuild
    {
        get
        {
            return _isShowTabGuild;
        }
        set
        {
            _isShowTabGuild = value;
            NotifyProperty("IsShowTabGuild", value);
        }
    }

    public bool IsNoGuild
    {
        get
        {
            return _isNoGuild;
        }
        set
        {
            _isNoGuild = value;
            NotifyProperty("IsNoGuild", value);
        }
    }

    public bool IsShowBtnReward
    {
        get
        {
            return _isShowBtnReward;
        }
        set
        {
            _isShowBtnReward = value;
            NotifyProperty("IsShowBtnReward", value);
        }
    }

    /// <summary>
    /// Stays false until BeforeShow sets it.
    /// </summary>
    public override bool IsReadyShow
    {
        get
        {
            return _isReadyShow;
        }
    }

    public override void BeforeLoad()
    {
        base.BeforeLoad();
        // OnClickBack is wired to both the header back button and the escape key. AfterHide
        // removes only the escape handler.
        base.OnBtnBackClick += OnClickBack;
        BaseRealScene.Instance.OnEscape += OnClickBack;
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);

        LoadData(args);
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
        _isReadyShow = true;
        SoundManager._Instance.PlayBgmHeroesChallenge();
    }

    public override void AfterShow()
    {
        base.AfterShow();

    }

    public override void AfterHide()
    {
        base.AfterHide();
        BaseRealScene.Instance.OnEscape -= OnClickBack;
    }

    /// <summary>
    /// Arguments, when present, are positional: season id, ranking show type, tab and area id. A
    /// shorter array keeps the defaults that ResetScene set for the rest. The method is also the
    /// result callback of both selection dialogs.
    /// </summary>
    private void LoadData(params object[] args)
    {
        // Resetting first hides every area slot and clears the season, so stale state from a
        // previous load cannot leak in.
        ResetScene();

        AppData.MasterHeroesChallenge currentSeason = challengeService.GetCurrentSeason();
        if (args != null && args.Length > 0)
        {
            SeasonGetData = args[0] as string;

            // The season counts as current only if its id matches the live season. With no live
            // season, IsCurrentSeason keeps ResetScene's false.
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
                RankingShowType = (ShowRankingTypeEnum)args[1];
            }

            if (args.Length > 2)
            {
                CurrentTab = (RankingTabEnum)args[2];
            }

            if (args.Length > 3)
            {
                AreaTypeSelect = args[3].ToString();
            }
        }

        // With no season id supplied, the live season is used. Failing that, the single most
        // recent season is used, marked not current. If neither exists, the id stays empty.
        if (string.IsNullOrEmpty(SeasonGetData))
        {
            if (currentSeason != null)
            {
                SeasonGetData = currentSeason.Id;
                IsCurrentSeason = true;
            }
            else
            {
                var masterSeasonRecent = challengeService.GetListRecentSeasons(1).FirstOrDefault();
                if (masterSeasonRecent != null)
                {
                    SeasonGetData = masterSeasonRecent.Id;
                    IsCurrentSeason = false;
                }
            }
        }

        // Area buttons must be activated before SetSelectStateAreaObject, which only touches
        // active slots.
        InitBtnAreaSelect();
        SetActiveButtonTab(CurrentTab);
        SetSelectStateAreaObject(AreaTypeSelect); ;
        BindingData();
        OnGetListRanking();
    }

    private bool IsCheckNoGuild()
    {
        AppData.UserGuild myGuild = guildService.GetMyGuildInData();
        if (myGuild == null || string.IsNullOrEmpty(myGuild.GuildId))
        {
            return true;
        }
        return false;
    }

    private void BindingData()
    {        
        // The season picker shows only when at least two of the up-to-three recent seasons exist.
        var recentSeasons = challengeService.GetListRecentSeasons(3);
        IsShowSelectSeasonBtn = false;
        if (recentSeasons != null)
        {
            IsShowSelectSeasonBtn = recentSeasons.Count >= 2;
        }

        AppData.MasterHeroesChallenge seasonClient = challengeService.FindMasterChallengeSeason(SeasonGetData);
        if (seasonClient != null)
        {
            // The header is the season title followed by the ranking header text. An unknown
            // season id gives the header text alone.
            title = seasonClient.Title + GameDefine.HEADER_ARENA_RANKING;
        }
        else
        {
            title = GameDefine.HEADER_ARENA_RANKING;
        }
        ChangeHeaderName(title);
    }

    private void ResetScene()
    {
        CurrentTab = RankingTabEnum.PERSONAL_GLOBAL;
        RankingShowType = ShowRankingTypeEnum.TOP;
        AreaTypeSelect = GameDefine.AREA_ID_GLOBAL;
        InactiveBtnAreaSelect();
        IsCurrentSeason = false;
        IsShowTabGuild = false;
        SeasonGetData = string.Empty;
        IsNoGuild = false;

    }

    private void SetActiveButtonTab(RankingTabEnum tab)
    {
        // Entering the guild tab stops the personal tab's initializing coroutine, and any other
        // tab stops the guild tab's.
        if (tab == RankingTabEnum.GUILD)
        {
            personalRankingTab.StopCoroutineInit();
            IsShowTabGuild = true; 
        }
        else
        {
            guildRankingTab.StopCoroutineInit();
            IsShowTabGuild = false;
        }

        for (int i = 0; i < lstActiveBtn.Count; i++)
        {
            // Only the indicator whose index equals the tab's hash code is shown. All the others
            // are hidden.
            if (i != tab.GetHashCode())
            {
                lstActiveBtn[i].SetActive(false);
            }
            else
            {
                lstActiveBtn[i].SetActive(true);
            }
        }
    }

    private void InactiveBtnAreaSelect()
    {
        for (int i = 0; i < lstAreaObject.Count; i++)
        {
            lstAreaObject[i].gameObject.SetActive(false);
        }
    }

    private void InitBtnAreaSelect()
    {
        // Slot 0 is filled with the global area even when the season is unknown.
        var seasonDatas = challengeService.FindMasterChallengeSeason(SeasonGetData);
        lstAreaObject[0].gameObject.SetActive(true);
        lstAreaObject[0].AreaId = GameDefine.AREA_ID_GLOBAL;
        lstAreaObject[0].InitData();

        if (seasonDatas != null)
        {
            for (int i = 0; i < seasonDatas.LstMasterArea.Count; i++)
            {
                var masterArea = seasonDatas.LstMasterArea[i];
                string areaReturnId = masterArea.Id;
                // An area with an empty id, or one that is the global id, leaves its slot hidden.
                // It still consumes a slot index.
                if (!string.IsNullOrEmpty(areaReturnId) && !areaReturnId.Equals(GameDefine.AREA_ID_GLOBAL))
                {
                    lstAreaObject[i + 1].gameObject.SetActive(true);
                    lstAreaObject[i + 1].AreaId = areaReturnId;
                    lstAreaObject[i + 1].InitData();
                }
                // Stops once the last slot is reached, filled or left hidden, e.g. with 4 slots,
                // after slot 3 (i = 2) the loop ends, so extra areas are dropped.
                if (lstAreaObject.Count <= i + 2)
                {
                    break;
                }
            }
        }
    }

    private void SetSelectStateAreaObject(string areaId)
    {
        for (int i = 0; i < lstAreaObject.Count; i++)
        {
            if (lstAreaObject[i].gameObject.activeSelf)
            {
                // Each visible slot is highlighted only if its AreaId matches, so exactly the
                // matching buttons are selected.
                if (lstAreaObject[i].AreaId.Equals(areaId))
                {
                    lstAreaObject[i].IsSelect = true;
                }
                else
                {
                    lstAreaObject[i].IsSelect = false;
                }
            }
        }
    }

    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.HOME;
        }
    }

    public void OnClickTab(int tab)
    {
        RankingTabEnum oldTab = CurrentTab;
        // 0 maps to guild, 1 to personal global and 2 to personal in guild. Any other value keeps
        // the current tab but still refreshes.
        switch (tab)
        {
            case 0:
                CurrentTab = RankingTabEnum.GUILD;
                break;
            case 1:
                CurrentTab = RankingTabEnum.PERSONAL_GLOBAL;
                break;
            case 2:
                CurrentTab = RankingTabEnum.PERSONAL_IN_GUILD;
                break;
        }

        // The show type returns to TOP only on an actual tab change. Re-clicking the same tab
        // keeps it.
        if (oldTab != CurrentTab)
        {
            RankingShowType = ShowRankingTypeEnum.TOP;
        }
        SetActiveButtonTab(CurrentTab);

        OnGetListRanking();
    }

    public void OnClickSelectArea(string areaId)
    {
        AreaTypeSelect = areaId;
        SetSelectStateAreaObject(AreaTypeSelect);
        OnGetListRanking();
    }

    public void OnGetListRanking()
    {
        // The loading overlay goes up before the tab module is asked for its data.
        SceneManager.Instance.ShowLoading(true, true);
        IsNoGuild = IsCheckNoGuild();
        // The reward button appears for the guild and personal-global tabs, and only in the
        // current season.
        IsShowBtnReward = ((CurrentTab != RankingTabEnum.PERSONAL_IN_GUILD) && IsCurrentSeason);

        // In the guild tab, the personal tab's coroutine is stopped again after the guild module
        // starts. Both personal tabs use the same personal module.
        if (CurrentTab == RankingTabEnum.GUILD)
        {
            guildRankingTab.OnGuildRankingTabModule();
            personalRankingTab.StopCoroutineInit();
        }
        else if (CurrentTab == RankingTabEnum.PERSONAL_GLOBAL)
        {
            personalRankingTab.OnPersonalRankingTab();
        }
        else if (CurrentTab == RankingTabEnum.PERSONAL_IN_GUILD)
        {
            personalRankingTab.OnPersonalRankingTab();
        }
    }

    public void OnClickSelectSeasonBtn()
    {
        object[] @params = new object[] { FromSceneTypeEnum.SCENE_HEROES_CHALLENGE_RANKING, RankingShowType, CurrentTab };
        // The dialog's result is routed back into LoadData, which rebuilds the whole screen with
        // whatever it returns.
        var callbacks = DialogContext.CreateCallBacks(null, LoadData);
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_ARENA_SELECT_SEASON_RANKING, callbacks, @params);
    }

    public void OnClickSelectGetTypeBtn()
    {
        // Sends the current season, tab and area, so the dialog can start from the present
        // selection.
        object[] @params = new object[] { SeasonGetData, FromSceneTypeEnum.SCENE_HEROES_CHALLENGE_RANKING, CurrentTab, AreaTypeSelect};
        var callbacks = DialogContext.CreateCallBacks(null, LoadData);
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_ARENA_SELECT_RANKING, callbacks, @params);
    }

    public void OnClickRewardBtn()
    {
        // The personal-in-guild tab has no reward dialog, matching IsShowBtnReward hiding the
        // button there.
        if (CurrentTab == RankingTabEnum.GUILD)
        {
            object[] @params = new object[] { ViewModeRewardHeroesChallenge.GUILD };
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_REWARD_HEROES_CHALLENGE, null, @params);

        }
        else if (CurrentTab == RankingTabEnum.PERSONAL_GLOBAL)
        {
            object[] @params = new object[] { ViewModeRewardHeroesChallenge.PERSONAL };
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_REWARD_HEROES_CHALLENGE, null, @params);
        }
    }

    public void OnClickBack()
    {
        AppData.MasterHeroesChallenge currentSeason = challengeService.GetCurrentSeason();
        AppData.UserGuild myGuild = guildService.GetMyGuildInData();
        // Going back uses the saved back state only when both a live season and a guild exist.
        // With no guild the screen jumps to the no-guild scene. With a guild but no season it goes
        // to the guild top scene.
        if (currentSeason != null && myGuild != null)
        {
            object[] backParams = GetBackParams();
            if (backParams != null)
            {
                SceneManager.Instance.SwitchBackState(GetBackParams());
            }
            else
            {
                SceneManager.Instance.SwitchBackState();
            }
        }
        else if (myGuild == null)
        {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_NONE_GUILD);
        }
        else if (currentSeason == null)
        {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUILD_TOP);
        }

        // The cancel sound plays whichever branch was taken.
        if (SoundManager._Instance != null)
        {
            SoundManager._Instance.PlayCancel();
        }
    }
}

/// <summary>
/// A single area filter button. Its AreaId is assigned by the ranking view model before InitData is
/// called.
/// </summary>
public class SelectAreaButtonController : BaseContext
{
    public Sprite imageInactive;
    public Sprite imageActive;
    public Image ImageBtn;
    public SceneHeroesChallengeRankingViewModel mainController;

    private bool _isSelect;
    private AttributeTypeEnum _attributeType;
    private bool _isGlobal;

    public string AreaId = string.Empty;

    public bool IsSelect
    {
        get
        {
            return _isSelect;
        }
        // The sprite swap happens in the setter, so any assignment, including one from
        // SetSelectStateAreaObject, updates the image.
        set
        {
            _isSelect = value;
            SetImageBtn(_isSelect);
            NotifyProperty("IsSelect", value);
        }
    }

    public AttributeTypeEnum AttributeType
    {
        get
        {
            return _attributeType;
        }
        set
        {
            _attributeType = value;
            NotifyProperty("AttributeType", value);
        }
    }


    public bool IsGlobal
    {
        get
        {
            return _isGlobal;
        }
        set
        {
            _isGlobal = value;
            NotifyProperty("IsGlobal", value);
        }
    }

    public void InitData()
    {
        // AreaId must not be null here. Only a non-global area is looked up, and an unknown area
        // leaves AttributeType at its previous value.
        IsGlobal = AreaId.Equals(GameDefine.AREA_ID_GLOBAL);
        if (!IsGlobal)
        {
            AppData.MasterArea area = SF.Get<AreaService>().GetMasterArea(AreaId);
            if (area != null)
            {
                AttributeType = area.AttributeType;
            }
        }
    }

    public void OnSelectArea()
    {
        // The button highlights itself first. With a non-empty id, the view model then
        // re-highlights all slots and refreshes the ranking.
        IsSelect = true;
        if (!string.IsNullOrEmpty(AreaId))
        {
            mainController.OnClickSelectArea(AreaId);
        }
    }

    private void SetImageBtn(bool active)
    {
        if (active)
        {
            ImageBtn.sprite = imageActive;
        }
        else
        {
            ImageBtn.sprite = imageInactive;
        }
    }
}
