/*
 * Backs the home menu screen. BeforeShow fills bindable visibility flags from feature settings,
 * stamp state and the banner config, and PassParams refreshes the lock-stamp flag from mission
 * state. Each setter stores its value and raises a change notification under the property's own
 * name for the view. The click handlers open external links, switch scenes or dialogs, and clear
 * the new-stamp preference. CheckPushMission also stores the mission title that
 * OnBlockEditStampClick formats into its dialog, so that dialog depends on CheckPushMission having
 * run first.
 */
using UnityEngine;
using System;

public class HomeMenuViewModel : SceneContext
{

    private bool _isShowCampaign;
    private bool _isShowGgPlayBtn;
    private bool _isShowBackup;
    private bool _isShowWiki;
    private bool _isShowTwitter;
    private bool _isShowNewEditStamp;
    private bool _isShowLockStamp;
    public HomeMenuViewModel()
    {

    }

    private bool _isShowBannerHowToPlay;
    /// <summary>
    /// Starts empty and keeps its last value when the banner is hidden, because BeforeShow assigns
    /// it only when the banner is shown.
    /// </summary>
    private string _bannerHowToPlayResourceId = string.Empty;
    /// <summary>
    /// Optional; when it is assigned, its height follows IsShowBannerHowToPlay.
    /// </summary>
    [SerializeField]
    private RectTransform scrollBar;
    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.MENU;
        }
    }

    public bool IsShowCampaign
    {
        get
        {
            return _isShowCampaign;
        }
        set
        {
            _isShowCampaign = value;
            NotifyProperty("IsShowCampaign", value);
        }
    }

    public bool IsShowGgPlayBtn
    {
        get
        {
            return _isShowGgPlayBtn;
        }
        set
        {
            _isShowGgPlayBtn = value;
            NotifyProperty("IsShowGgPlayBtn", value);
        }
    }

    public bool IsShowBackup
    {
        get
        {
            return _isShowBackup;
        }
        set
        {
            _isShowBackup = value;
            NotifyProperty("IsShowBackup", value);
        }
    }

    public bool IsShowWiki
    {
        get
        {
            return _isShowWiki;
        }
        set
        {
            _isShowWiki = value;
            NotifyProperty("IsShowWiki", value);
        }
    }

    public bool IsShowTwitter
    {
        get
        {
            return _isShowTwitter;
        }
        set
        {
            _isShowTwitter = value;
            NotifyProperty("IsShowTwitter", value);
        }
    }

    public bool IsShowNewEditStamp
    {
        get
        {
            return _isShowNewEditStamp;
        }
        set
        {
            _isShowNewEditStamp = value;
            NotifyProperty("IsShowNewEditStamp", value);
        }
    }

    public bool IsShowLockStamp
    {
        get
        {
            return _isShowLockStamp;
        }
        set
        {
            _isShowLockStamp = value;
            NotifyProperty("IsShowLockStamp", value);
        }
    }

    public string BannerHowToPlayResourceId
    {
        get
        {
            return _bannerHowToPlayResourceId;
        }
        set
        {
            _bannerHowToPlayResourceId = value;
            NotifyProperty("BannerHowToPlayResourceId", value);
        }
    }

    public bool IsShowBannerHowToPlay
    {
        get
        {
            return _isShowBannerHowToPlay;
        }
        set
        {
            _isShowBannerHowToPlay = value;
            if (scrollBar != null)
            {
                // Only the height changes and the width is kept. A shown banner gives 573 and a
                // hidden one gives 753, so the scroll area is 180 units shorter when the banner is
                // shown.
                scrollBar.sizeDelta = new Vector2(scrollBar.sizeDelta.x, _isShowBannerHowToPlay ? 573 : 753);
            }
            NotifyProperty("IsShowBannerHowToPlay", value);
        }
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
        IsShowCampaign = AppData.GameSetting.IsFeatureEnable(AppData.FEATURE.MENU_CAMPAIGN_BUTTON, true);
        // Set false at the start of BeforeShow and true at its end, so the last notification the
        // view receives for it is true.
        IsShowGgPlayBtn = false;
        IsShowWiki = AppData.GameSetting.IsFeatureEnable(AppData.FEATURE.SHOW_WIKI, true);
        IsShowBackup = AppData.GameSetting.IsShowBackupData();
        IsShowNewEditStamp = SF.Get<StampService>().IsHaveNewOrExpiredStamp();
        IsShowTwitter = AppData.GameSetting.IsFeatureEnable(AppData.FEATURE.LINK_TWITTER_BUTTON, true);
        //Show Banner Menu
        AppData.CommonResource setting = SF.Get<MasterAppSettingService>().GetConfig<AppData.CommonResource>();
        if (setting != null)
        {
            // A null, empty or "0" config value hides the banner, and any other value shows it and
            // becomes the resource id. Example: "0" hides the banner, while "12" shows it with
            // resource "12".
            if (string.IsNullOrEmpty(setting.BannerHowToPlay) || string.Equals("0", setting.BannerHowToPlay))
            {
                IsShowBannerHowToPlay = false;
            }
            else
            {
                IsShowBannerHowToPlay = true;
                BannerHowToPlayResourceId = setting.BannerHowToPlay;
            }
        }
        else
        {
            IsShowBannerHowToPlay = false;
        }
        IsShowGgPlayBtn = true;
    }

    public void OnBackToGameTitle()
    {
        // A positive GameTimeout sends the player through the reset-game scene rather than
        // straight to the title scene.
        if (AppData.GameSetting.GameTimeout() > 0)
        {
            SceneManager.Instance.SwitchRealScene(RealSceneDefine.RESET_GAME, ContextEnum.NONE);
        }
        else
        {
            SceneManager.Instance.SwitchRealScene(RealSceneDefine.TITLE, ContextEnum.NONE);
        }
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        // Runs after the base handling each time parameters arrive, so the lock-stamp state is
        // recomputed on every PassParams call.
        CheckPushMission();
    }

    public void OnHelpClick()
    {
        UserInfoService userService = SF.Get<UserInfoService>();
        // Assumes FindOne returns a user. Its CustomerId builds the help URL, which goes to the
        // help scene together with the Help page type.
        AppData.UserInfo userInfoData = userService.FindOne();
        string helpUrl = SettingHelper.GetHelpWebUrl(userInfoData.CustomerId);
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_HELP, new object[] { HelpViewModel.WebStaticType.Help, helpUrl });
    }

    public void OnCampaignClick()
    {
        Application.OpenURL(SettingHelper.GetCampaignWebURL());
    }

    public void OnClickWiki()
    {
        Application.OpenURL(SettingHelper.GetUrlWiki());
    }

    public void OnClickOfficialTwitter()
    {
        string coinUrlScheme = GameDefine.TwitterUrlScheme();

        // Passes both the app URL scheme and the web URL to the Android interface.
        AndroidInterface.Instance.openAppTwitter(coinUrlScheme, GameDefine.TwitterUrlWeb());
    }

    public void OnGgPlayBtnClick()
    {
        bool isShowSuccess = false;
        isShowSuccess = GooglePlayGamesManager.Instance.ShowAchievementsUI();
        // A false result means the achievements UI was not shown, and a forced message dialog with
        // an empty title reports this.
        if (!isShowSuccess)
        {
            SceneManager.Instance.ShowForceMessageDialog(string.Empty, GameDefine.GOOGLE_PLAY_FEATURE_ACHIEVEMENT_FAILED);
        }
    }

    public void OnClickEditStamp()
    {
        UserPreferenceService preferenceService = SF.Get<UserPreferenceService>();
        bool IsHaveNewStamp = preferenceService.GetBool(GameDefine.IS_HAVE_NEW_STAMP);
        // The new-stamp preference is cleared before expired stamps are checked and the stamp
        // editor opens.
        if (IsHaveNewStamp)
        {
            preferenceService.SetBool(GameDefine.IS_HAVE_NEW_STAMP, false);
        }
        SF.Get<StampService>().CheckExpiredStamp();
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_EDIT_STAMP);
    }

    public void CheckPushMission()
    {
        // The lock stamp is shown only when push mission v2 applies and mission 10 exists with a
        // status other than NONE. In that case its popup title is kept for the block dialog.
        if (VersionControl.IsApplyPushMissionV2)
        {
            AppData.UserMission userMission10 = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_VER2_10);
            if (userMission10 != null && userMission10.StatusType != MissionStatusTypeEnum.NONE)
            {
                mission_10_name = userMission10.MasterMission.PopupStartTitle;
                IsShowLockStamp = true;
            }
            else
            {
                IsShowLockStamp = false;
            }
        }
        else
        {
            IsShowLockStamp = false;
        }
    }

    public void OnBlockEditStampClick()
    {
        // mission_10_name is still empty here if CheckPushMission never found an active mission
        // 10.
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MESSAGE_PUSH_MISSION, null, GameDefine.BLOCK_STAMP_EDIT_TITLE_NEW_PUSH_MISSION, string.Format(GameDefine.BLOCK_EDIT_TEAM_MSG, mission_10_name), SF.Get<MissionService>().FindById(GameDefine.MISSION_VER2_10));
    }

    private string mission_10_name = string.Empty;

    public void OnHowToPlayClick()
    {
        string howToPlayUrl = AppData.GameSetting.HowToPlayUrl();
        // Falls back to the built-in link when the setting is null or empty.
        if (string.IsNullOrEmpty(howToPlayUrl))
        {
            howToPlayUrl = GameDefine.HOW_TO_PLAY_LINK;
        }
        Application.OpenURL(howToPlayUrl);
    }
}
