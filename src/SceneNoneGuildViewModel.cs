/*
 * Runs the guild screen for a user outside a guild. It has four tabs, each backed by a module or
 * the create view. A selection frame and the header title follow CurrentTab. An optional season
 * banner shrinks the main content, and guild creation unlocks once when the user's GoodJob count
 * reaches a configured threshold. PassParams reads the entry arguments and picks the starting tab,
 * BeforeShow syncs the lock state and preferences and loads the recommend tab, and AfterShow
 * positions the frame and may show the unlock dialog. ReloadScene resets to the non-member state
 * after a user who came from the guild top is found to have no guild.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AppData;
using UnityEngine.UI;

public class SceneNoneGuildViewModel : SceneContext
{
    /// <summary>
    /// OnClickTab takes 1 to 4 while these values start at 0, so tab number n selects enum value
    /// n-1.
    /// </summary>
    public enum GuildTab
    {
        Recommend = 0,
        Search = 1,
        Apply = 2,
        Create = 3
    };

    /// <summary>
    /// Read by SetFrameSelectPos and ChangeTitle, so both must run after it changes to keep the
    /// frame and header in step.
    /// </summary>
    private GuildTab _currentTab;

    public RecommendGuildModule recommendGuildModule;
    public ListApplyGuildModule applyGuildModule;
    public SearchGuildModule searchGuildModule;

    public GuildTab CurrentTab
    {
        get { return _currentTab; }
        set
        {
            _currentTab = value;
            NotifyProperty("CurrentTab", _currentTab);
        }
    }

    private bool _isFromGuildTop;

    public bool IsFromGuildTop
    {
        get { return _isFromGuildTop; }
        set
        {
            _isFromGuildTop = value;
            NotifyProperty("IsFromGuildTop", value);
        }
    }
    /// <summary>
    /// Preference key for the stored unlock flag; IsLock is loaded from it, so IsLock is true once
    /// creation has been unlocked.
    /// </summary>
    private string IsUnLock = "UnlockCreateCuild";
    private bool _isLock;
    /// <summary>
    /// Looked up on every access rather than kept in a field.
    /// </summary>
    private UserPreferenceService preferenceService { get { return SF.Get<UserPreferenceService>(); } }

    public bool IsLock
    {
        get
        {
            return _isLock;
        }
        set
        {
            _isLock = value;
            NotifyProperty("IsLock", _isLock);
        }
    }
    private GuildService guildService
    {
        get
        {
            return SF.Get<GuildService>();
        }
    }

    private bool _isHaveBanner = false;
    public bool IsHaveBanner 
    {
        get {
            return _isHaveBanner;
        }
        set {
            _isHaveBanner = value;
            NotifyProperty("IsHaveBanner", _isHaveBanner);
        }
    }
    public UnityEngine.GameObject FrameSelect;
    public UnityEngine.GameObject RecommendBtn;
    public UnityEngine.GameObject SearchBtn;
    public UnityEngine.GameObject ApplyBtn;
    public UnityEngine.GameObject CreateBtn;
    public UnityEngine.UI.LayoutElement mainContentElement;
    public UnityEngine.UI.Image ImageBanner;
    public AttachPrefab AttachPrefab;
    /// <summary>
    /// Subtracted from MAIN_CONTENT_HEIGHT here and from the search scroll height in
    /// SearchGuildModule whenever IsHaveBanner is true.
    /// </summary>
    [UnityEngine.HideInInspector]
    public float BANNER_HEIGHT = 150; 
    [UnityEngine.HideInInspector]
    public float MAIN_CONTENT_HEIGHT = 640;

    protected override FooterButtonType ActiveFooterButton
    {
        get { return FooterButtonType.HOME; }
    }

    public override void BeforeLoad()
    {
        base.BeforeLoad();
        // The back button is hooked here so OnClickBack can choose the destination from guild
        // membership and entry point.
        OnBtnBackClick += OnClickBack;
        if(VersionControl.IsBetweenVersion(VersionControl.VERSION_3_0_0))
            if (preferenceService.GetInt(GameDefine.SHOW_ARROW_UNLOCK_GUILD) != 0)
                SF.Get<UserPreferenceService>().SetInt(GameDefine.SHOW_ARROW_UNLOCK_GUILD, 0);
    }

    /// <summary>
    /// The defaults are set first, so missing arguments start on Recommend with no banner.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        CurrentTab = GuildTab.Recommend;
        IsHaveBanner = false;
        // args[0] must be a bool for "came from the guild top" and the optional args[1] a
        // GuildTab; any other type throws on the cast.
        if (args != null && args.Length > 0)
        {
            IsFromGuildTop = (bool) args[0];
            if (args.Length > 1)
            {
                CurrentTab = (GuildTab) args[1];
            }
        }
        else
        {
            IsFromGuildTop = false;
        }

        guildService.ShowDialogNewbieLeftMypage();
        // A user who came from the guild top but is no longer in a guild gets a message dialog,
        // and closing it runs ReloadScene to switch to the non-member state.
        if (IsFromGuildTop)
        {
            IsShowHelpBtn = false;
            if (!guildService.IsInGuild())
            {
                SceneManager.Instance.ShowMessageDialog(" ", GameDefine.KICK_GUILD_MESSAGE,
                    arg =>
                    {
                        ReloadScene();
                    });
            }
        }
        else
        {
            IsShowHelpBtn = true;
            OnBtnHelpClick -= OnClickHelpNoneGuild;
            OnBtnHelpClick += OnClickHelpNoneGuild;
            // The help page opens automatically whenever this preference reads false.
            if (!preferenceService.GetBool(GameDefine.HELP_BOX_GUILD_NON_MEMBER))
            {
                OnClickHelpNoneGuild();
            }
        }

        // CheckBanner runs before the tab modules so that IsHaveBanner is already set when
        // SearchGuildModule sizes its scroll area.
        CheckBanner();
        
        // Only Apply and Search are loaded here; Recommend is loaded in BeforeShow.
        if (CurrentTab == GuildTab.Apply)
        {
            applyGuildModule.OnApplyGuildTab();
        }
        else if (CurrentTab == GuildTab.Search)
        {
            searchGuildModule.OnSearchGuildTab();
        }
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
        // IsLock mirrors the stored unlock flag and defaults to false when no value is stored.
        IsLock = preferenceService.GetBool(IsUnLock, false);
        if(VersionControl.IsBetweenVersion(VersionControl.VERSION_3_0_0)){
            if(preferenceService.GetBool(GameDefine.IS_NEVER_ENTER_SCENE_GUILD_BEFORE, true))
                preferenceService.SetBool(GameDefine.IS_NEVER_ENTER_SCENE_GUILD_BEFORE, false);
        }
        if(VersionControl.IsBetweenVersion(VersionControl.VERSION_2_2_0))
        {
            // A null FindKey result means the key was never stored, so these challenge-mission
            // flags get their first values only once.
            var config = SF.Get<UserPreferenceService>().FindKey(GameDefine.IS_SHOW_CHALLENGE_MISSION);
            if (config == null)
            {
                preferenceService.SetBool(GameDefine.IS_SHOW_CHALLENGE_MISSION, false);
                preferenceService.SetBool(GameDefine.IS_SHOW_CHALLENGE_MISSION_DETAIL, true);
                preferenceService.SetBool(GameDefine.EXPLAIN_CHALLENGE_MISSION, true);
            }
        }
        if (CurrentTab == GuildTab.Recommend)
        {
            recommendGuildModule.OnRecommendTab();
        }

        ChangeTitle();
    }

    public override void AfterShow()
    {
        base.AfterShow();
        SetFrameSelectPos();
        bool isUnLock = preferenceService.GetBool(IsUnLock, false);
        // The unlock flag is stored before the dialog opens, so the dialog appears once even if it
        // is dismissed without pressing its button.
        if (!isUnLock && CheckGoodJobToCreatGuild())
        {
            preferenceService.SetBool(IsUnLock, true);
            IsLock = true;
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_UNLOCK_GACHA,
                DialogContext.CreateCallBacks(OnClickUnlockCreateGuild), GetImageCreateGuild());
        }
    }

    /// <summary>
    /// Picks the banner image id from the current heroes-challenge season phase; a missing config
    /// or an unmatched phase leaves the id empty.
    /// </summary>
    public void CheckBanner()
    {
       string imageId = string.Empty;
        var config = SF.Get<MasterAppSettingService>().GetConfig<HeroesChallengeConfig>();
        if (config != null)
        {
            switch (SF.Get<HeroesChallengeService>().GetHeroesChallengeSeasonTime())
            {
                case ArenaSeasonTime.NONE:
                    imageId = config.BannerNoneNextSeasonId;
                    break;
                case ArenaSeasonTime.NEXT_SEASON:
                    imageId = config.BannerNextSeasonId;
                    break;
                case ArenaSeasonTime.BATTLE_TIME:
                    imageId = config.BannerBattleTimeId;
                    break;
                case ArenaSeasonTime.STATISTIC_TIME:
                    imageId = config.BannerStatisticTimeId;
                    break;
                case ArenaSeasonTime.REWARD_TIME:
                    imageId = config.BannerRewardTimeId;
                    break;
            }
        }

        // An empty or "0" id, or entry from the guild top, hides the banner and gives the content
        // its full height; otherwise the content shrinks, e.g. 640 - 150 = 490.
        if(string.IsNullOrEmpty(imageId) || imageId == "0" || IsFromGuildTop){
            IsHaveBanner = false;
            mainContentElement.preferredHeight = MAIN_CONTENT_HEIGHT;
        }
        else
        {
            IsHaveBanner = true;
            mainContentElement.preferredHeight = MAIN_CONTENT_HEIGHT - BANNER_HEIGHT;
            LoadBannerHerosChallenge(imageId);
        }
    }

    private void LoadBannerHerosChallenge(string imageId)
    {
        // The banner is made transparent while its sprite loads, and LoadImage restores full alpha
        // only when a sprite arrives, so a failed load leaves it invisible.
        ImageBanner.color = new UnityEngine.Color(ImageBanner.color.r, ImageBanner.color.g, ImageBanner.color.b, 0);
        TextureTipManager.Instance.LoadResourceToSprite(imageId, LoadImage, false);
        
    }

    private void LoadImage(UnityEngine.Sprite sprite)
    {
        if (sprite != null)
        {
            ImageBanner.sprite = sprite;
            ImageBanner.color = new UnityEngine.Color(ImageBanner.color.r, ImageBanner.color.g, ImageBanner.color.b, 1f);
        }
    }

    /// <summary>
    /// Confirming the unlock dialog only enables AttachPrefab.
    /// </summary>
    public void OnClickUnlockCreateGuild(params object[] args)
    {
        this.AttachPrefab.enabled = true;
    }

    public void ReloadScene()
    {
        CurrentTab = GuildTab.Recommend;
        IsFromGuildTop = false;
        if (IsFromGuildTop)
        {
            IsShowHelpBtn = false;
        }
        else
        {
            IsShowHelpBtn = true;
            // The help handler is removed before being added, so repeated reloads keep a single
            // one.
            OnBtnHelpClick -= OnClickHelpNoneGuild;
            OnBtnHelpClick += OnClickHelpNoneGuild;
            if (!preferenceService.GetBool(GameDefine.HELP_BOX_GUILD_NON_MEMBER))
            {
                OnClickHelpNoneGuild();
            }
        }
        // A coroutine delays the rest of the reload by 0.3 seconds before it repeats the unlock
        // check and selects a tab.
        StartCoroutine(DelayLoadData());
    }

    IEnumerator DelayLoadData()
    {
        yield return new UnityEngine.WaitForSeconds(0.3f);

        bool isUnLock = SF.Get<UserPreferenceService>().GetBool(IsUnLock, false);
        if (!isUnLock && CheckGoodJobToCreatGuild())
        {
            SF.Get<UserPreferenceService>().SetBool(IsUnLock, true);
            IsLock = true;
            // Uses the priority dialog here, unlike AfterShow, which calls the plain custom
            // dialog.
            SceneManager.Instance.ShowPriorityCustomDialog(ContextEnum.DIALOG_UNLOCK_GACHA,
                DialogContext.CreateCallBacks(OnClickUnlockCreateGuild), GetImageCreateGuild());
        }
        // Tab 1 is Recommend, so this loads the recommend module, sets the title and moves the
        // frame.
        OnClickTab(1);
    }

    public void OnClickTab(int tab)
    {
        switch (tab)
        {
            case 1:
                CurrentTab = GuildTab.Recommend;
                recommendGuildModule.OnRecommendTab();
                break;
            case 2:
                CurrentTab = GuildTab.Search;
                searchGuildModule.OnSearchGuildTab();
                break;
            case 3:
                CurrentTab = GuildTab.Apply;
                applyGuildModule.OnApplyGuildTab();
                break;
            case 4:
                // Create opens only once the unlock flag is stored; otherwise the locked-image
                // dialog shows with no callback, and the early return keeps the current tab, title
                // and frame.
                if (SF.Get<UserPreferenceService>().GetBool(IsUnLock, false))
                {
                    CurrentTab = GuildTab.Create;
                }
                else
                {
                    SceneManager.Instance.ShowPriorityCustomDialog(ContextEnum.DIALOG_UNLOCK_GACHA,
                        null, GetImageGuild());
                    return;
                }
                break;
        }

        ChangeTitle();
        SetFrameSelectPos();
    }
    /// <summary>
    /// Moves the highlight frame onto the button for CurrentTab by copying that button's local
    /// position.
    /// </summary>
    private void SetFrameSelectPos()
    {
        switch (CurrentTab)
        {
            case GuildTab.Recommend:
                FrameSelect.transform.localPosition = RecommendBtn.transform.localPosition;
                break;
            case GuildTab.Search:
                FrameSelect.transform.localPosition = SearchBtn.transform.localPosition;
                break;
            case GuildTab.Apply:
                FrameSelect.transform.localPosition = ApplyBtn.transform.localPosition;
                break;
            case GuildTab.Create:
                FrameSelect.transform.localPosition = CreateBtn.transform.localPosition;
                break;
        }
    }
    /// <summary>
    /// Sets the title field and passes it to ChangeHeaderName, so the header always shows the title
    /// of the current tab.
    /// </summary>
    private void ChangeTitle()
    {
        switch (CurrentTab)
        {
            case GuildTab.Recommend:
                this.title = GameDefine.RECOMMEND_GUILD_TITLE;
                break;
            case GuildTab.Search:
                this.title = GameDefine.SEARCH_GUILD_TITLE;
                break;
            case GuildTab.Apply:
                this.title = GameDefine.LIST_APPLY_GUILD_TITLE;
                break;
            case GuildTab.Create:
                this.title = GameDefine.CREATE_GUILD_TITLE;
                break;
        }

        ChangeHeaderName(title);
    }

    /// <summary>
    /// The threshold defaults to 1000 when there is no GuildConfig, and the result is false when
    /// there is no user info. For example, a GoodJob of 1200 against 1000 unlocks, and 999 does
    /// not.
    /// </summary>
    private bool CheckGoodJobToCreatGuild()
    {
        bool isUnLock = false;
        int resourceNeed = 1000;
        var guildConfig = SF.Get<MasterAppSettingService>().GetConfig<GuildConfig>();
        if (guildConfig != null)
        {
            resourceNeed = guildConfig.GoodJobCondition;
        }

        var userInfo = SF.Get<UserInfoService>().FindOne();
        if (userInfo != null)
        {
            isUnLock = userInfo.GoodJob >= resourceNeed;
        }

        return isUnLock;
    }

    private void OnClickHelpNoneGuild()
    {
        // Builds the help page address from the server base, the non-member help page id and the
        // common web parameters, then opens it in the web-view dialog.
        string args = String.Format("{0}/web/page?id={1}&{2}", SettingHelper.SERVER_URL, GameDefine.HELP_GUILD_NON_MEMBER,
            SettingHelper.WebParam());
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_WEB_VIEW, null, HelpViewModel.WebStaticType.HelpGuildNone, args);
    }

    /// <summary>
    /// Only a guild member who came from the guild top returns to the guild menu; every other case
    /// goes to my page.
    /// </summary>
    private void OnClickBack()
    {
        
        if (guildService.IsInGuild())
        {
            if (IsFromGuildTop)
            {
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUILD_MENU);
            }
            else
            {
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
            }
        }
        else
        {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
        }

        // The cancel sound plays only when a SoundManager instance exists.
        if (SoundManager._Instance != null)
            SoundManager._Instance.PlayCancel();
    }
    public void OnClickBanner()
    {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_HEROES_CHALLENGE_RANKING, string.Empty, ShowRankingTypeEnum.TOP, RankingTabEnum.PERSONAL_GLOBAL);
    }

    /// <summary>
    /// Image for the dialog shown while creation is still locked; it is empty when GuildConfig is
    /// missing.
    /// </summary>
    private string GetImageGuild()
    {
        var guildConfig = SF.Get<MasterAppSettingService>().GetConfig<GuildConfig>();
        var imageId = string.Empty;
        if (guildConfig != null)
        {
            imageId = guildConfig.CreateGuildImageId;
        }

        return imageId;
    }

    /// <summary>
    /// Image for the dialog that announces the unlock; it is empty when GuildConfig is missing.
    /// </summary>
    private string GetImageCreateGuild()
    {
        var guildConfig = SF.Get<MasterAppSettingService>().GetConfig<GuildConfig>();
        var imageId = string.Empty;
        if (guildConfig != null)
        {
            imageId = guildConfig.CreateGuildAvailableImageId;
        }

        return imageId;
    }
    public void OnClickButtonGuildSettingNonMember()
    {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUILD_MENU_NON_MEMBER);
    }
}
