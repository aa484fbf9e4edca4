/*
 * Backs the main page scene as a SceneContext: it holds services resolved through SF.Get, backing
 * fields for UI state, and properties whose setters call NotifyProperty with the property name so
 * bound views refresh. Awake requests shared info for the current user, registers rental, lease
 * and gift listeners, and disables the canvas raycaster during the tutorial. PassParams resets
 * per-visit state and parses the entry arguments, either a scene-switch request tagged
 * openAppFromBrowser or a quest selection. BeforeLoad then reads the arena time list, builds the
 * room setting and registers the special-shop listener, and AfterLoad may start a resource sync.
 * On resume from a pause, OnApplicationPause reruns several page checks.
 */
using AppData;
using LWF;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

[BasicView]
public partial class MypageViewModel : SceneContext
{
    #region Neo MyPage

    /// <summary>
    /// Every service field like this one is resolved through SF.Get in a field initializer, so the
    /// lookup runs once when the component instance is created, before Awake; a maintainer adding a
    /// service should follow the same pattern rather than fetching it per call.
    /// </summary>
    private UserOptionService _userOptionService = SF.Get<UserOptionService>();

    public UnityEngine.GameObject ChartInfo;

    private UserInfoCommonService userInfoCommonService = SF.Get<UserInfoCommonService>();

    private UserFriendService userFriendService = SF.Get<UserFriendService>();

    public ImageMeshControl ImageMeshControl;

    private LoginBonusService loginService = SF.Get<LoginBonusService>();

    private LoginBonusStampService loginStampService = SF.Get<LoginBonusStampService>();

    private AreaService areaService = SF.Get<AreaService>();

    private RentalService rentalService = SF.Get<RentalService>();

    //@@CALSARIX-pass
    private PassBonusService passBonusService = SF.Get<PassBonusService>();
    //@@CALSARIX-passend

    public bool IsShowReward = false;

    private List<UserLeaseReward> _listUserLeaseReward = new List<UserLeaseReward>();

    private GrowthPackService growthPackService = SF.Get<GrowthPackService>();

    /// <summary>
    /// OnShowPanel uses this view to show the monster again at its current monsterIndex each time
    /// the panel is activated.
    /// </summary>
    public UITeamView UiTeamView;
    public UITeamView TeamViewController;

    private UserInfoService userInfoService = SF.Get<UserInfoService>();

    private MonsterService monsterService = SF.Get<MonsterService>();

    public DialogEnterBattleViewModel EnterBattleControl;

    private AppData.UserMonster _userMonster;

    private List<AppData.UserMonster> monsterLearnSkill = new List<AppData.UserMonster>();

    public string MissionId = string.Empty;

    MasterSkillService skillService = SF.Get<MasterSkillService>();

    MasterSkill skillToLearn = new MasterSkill();

    public bool AnimSkill = true;

    float durationCheck = 5f;

    string _durationRental = string.Empty;

    UserShougouService userShougoService = SF.Get<UserShougouService>();

    UserPreferenceService userPreferenceService = SF.Get<UserPreferenceService>();

    PopupShopService popupShopService = SF.Get<PopupShopService>();

    ArenaService arenaService = SF.Get<ArenaService>();

    //@@CALSARIX-mini-arena
    ArenaOfflineService arenaOfflineService = SF.Get<ArenaOfflineService>();
    TrainingArenaService trainingArenaService = SF.Get<TrainingArenaService>();
    //@@CALSARIX-mini-arena-end

    // patch NT-817
    float TimeToCheckEvent = 15;

    /// <summary>
    /// Danh sách chuỗi Time của Arena 1
    /// tính theo giờ, phút ở múi giờ JST xếp theo thứ tự tăng dần
    /// </summary>
    private List<MasterAppSetting.PvpTime> ArenaTime = new List<MasterAppSetting.PvpTime>();

    /// <summary>
    /// show text cho LeftTime ở arena1
    /// </summary>
    private string nextTimeText = string.Empty;

    //patch NT-109
    public TopPanelModule TopPanelModule;

    public TMPro.TextMeshProUGUI TimeSchedule_Start;

    private List<MasterOneTimeShop> listPackageShop = new List<MasterOneTimeShop>();

    //@@CALSARIX-passcontinue
    private PassBonusBuyStatus _statusPassBonus = PassBonusBuyStatus.NOT_ANY_BUY;
    //@@CALSARIX-passcontinue-end

    #endregion

    #region var

    private AppData.MasterMission _pushMissionCache;

    /// <summary>
    /// Gates the news badge check in OnShowPanel, and the event badge check on resume when
    /// IsApplyPushMissionV2 is false.
    /// </summary>
    private bool _isDoneMission4;

    private AppData.MasterMission _preUserMission;

    private AppData.MasterMission _pushMasterMission;

    public AppData.MasterMission MissionGuerrilla;

    private List<AppData.MasterMission> listgift = new List<AppData.MasterMission>();

    /// <summary>
    /// Reset to false on every PassParams and set to true only when the arguments carry the
    /// openAppFromBrowser marker, together with sceneName and sceneParam below.
    /// </summary>
    private bool isSwitchSceneDelay;

    private bool isReadyHide;

    private string sceneName = string.Empty;

    private string sceneParam = string.Empty;

    private List<string> gottenRewardId = new List<string>();

    private string oldArenaRewardIcon = "oldArenaRewardIcon";

    /// <summary>
    /// The setter takes a whole number of minutes as text and replaces it with formatted display
    /// text, so the getter returns that text, not the minute count; the stored value therefore
    /// cannot be fed back into this setter as minutes.
    /// </summary>
    public string DurationRental
    {
        get
        {
            return _durationRental;
        }
        set
        {
            _durationRental = value;
            // Int32.Parse throws on null or on text that is not an integer, so callers must pass
            // digits only, such as "90".
            var minute = Int32.Parse(_durationRental);
            if (minute >= 60)
            {
                // Integer division truncates: "90" gives 90 / 60 = 1 and formats RENTAL_TIME_1
                // with 1, while "45" is below 60 and formats RENTAL_TIME_2 with 45.
                _durationRental = string.Format(GameDefine.RENTAL_TIME_1, minute / 60);
            }
            else
            {
                _durationRental = string.Format(GameDefine.RENTAL_TIME_2, minute);
            }

            NotifyProperty("DurationRental", _durationRental);
        }
    }

    private bool _isShowModuleEnterBattle;
    /// <summary>
    /// OnApplicationPause skips the event badge check on resume while this flag is true.
    /// </summary>
    public bool IsShowModuleEnterBattle
    {
        get
        {
            return _isShowModuleEnterBattle;
        }
        set
        {
            _isShowModuleEnterBattle = value;
            NotifyProperty("IsShowModuleEnterBattle", value);
        }
    }

    /// <summary>
    /// A null assignment clears IsShowMonsterRental and returns before any UserMonster notification
    /// is raised, so in that case only the rental flag change reaches the view.
    /// </summary>
    public AppData.UserMonster UserMonster
    {
        get
        {
            return _userMonster;
        }
        set
        {
            _userMonster = value;
            Logger.Log("UserMonster");
            if (_userMonster == null)
            {
                IsShowMonsterRental = false;
                return;
            }

            NotifyProperty("UserMonster", _userMonster);
        }
    }

    // DC hien tai
    public MypageViewModel.QuestEnum CurQuestEnum;
    /// <summary>
    /// Reset to None in PassParams whenever a quest enum is passed, then overwritten only if a
    /// second argument is supplied.
    /// </summary>
    public DialogEnterBattleViewModel.QuestType CurQuestType;
    public bool IsShowEffectUnlockGachi;

    public Sprite NoneArena;
    public Sprite InArenaTime;
    public Image ImageBattle;
    public Image ImageBattleFake;
    public bool IsUnlockArena;

    /// <summary>
    /// @@CALSARIX-arena-time.
    /// Thời gian của Season trên server
    /// Cần mỗi phút cập nhật một lần
    /// </summary>
    public ArenaSeasonTime seasonTime;

    /// <summary>
    /// Tổng thời gian tìm kiếm của một season
    /// </summary>
    private double totalTime;
    /// <summary>
    /// trước khi vào trạng thái đợi
    /// </summary>
    private float tempTotalTime;
    /// <summary>
    /// @@CALSARIX-arena-time.
    /// khi tất cả household arena đều chết.
    /// </summary>
    private int indexNextTime = 0;
    /// <summary>
    /// @@CALSARIX-arena-time.
    /// để xác định xem tính vào ngày hôm dau hay ngày hôm sau.
    /// </summary>
    private bool isAddDay = false;

    bool preArenaTime;

    bool IsLastRound;
    bool preShowPointArena;
    /// <summary>
    /// Cleared at the start of every PassParams, so it never carries over from a previous visit.
    /// </summary>
    bool isForceShowEvraRio;

    #endregion

    #region Property

    /// <summary>
    /// This setter, like the other flag and text setters in this class, notifies on every
    /// assignment, even of an unchanged value; IsVisible is the only property here that ignores an
    /// equal value.
    /// </summary>
    public bool IsShowArrowGuild
    {
        get
        {
            return _isShowArrowGuild;
        }
        set
        {
            _isShowArrowGuild = value;
            NotifyProperty("IsShowArrowGuild", value);
        }
    }

    public bool IsShowLobi
    {
        get
        {
            return _isShowLobi;
        }
        set
        {
            _isShowLobi = value;
            NotifyProperty("IsShowLobi", value);
        }
    }

    public bool IsBookingEventOntime
    {
        get
        {
            return _isBookingEventOntime;
        }
        set
        {
            _isBookingEventOntime = value;
            NotifyProperty("IsBookingEventOntime", value);
        }
    }

    public bool IsShowBadgeNews
    {
        get
        {
            return _isShowBadgeNews;
        }
        set
        {
            _isShowBadgeNews = value;
            NotifyProperty("IsShowBadgeNews", value);
        }
    }

    /// <summary>
    /// Plain field without notification; PassParams sets it back to false on every visit.
    /// </summary>
    public bool ShowBadgeMultiRoom;

    /// <summary>
    /// Plain field reset to false at the end of every PassParams.
    /// </summary>
    public bool IsBackScene;

    private long timeOneTimeShop;

    AppData.UserOneTimeShop packageShop;

    //@@Block_Gacha
    public bool IsAfterLockFeature;
    /// <summary>
    /// Copied from VersionControl in every PassParams; on resume it decides whether _isDoneMission4
    /// or _isDoneMission13Ver2 gates the event badge check.
    /// </summary>
    public bool IsApplyPushMissionV2;

    #endregion


    #region Job Mypage Action

    bool _isShowArrowGuild;

    bool _isShowLobi;

    /// <summary>
    /// Serialized so the initial visibility can be set in the inspector; without that it starts as
    /// true.
    /// </summary>
    [UnityEngine.SerializeField]
    bool _isVisible = true;

    bool _isBookingEventOntime;

    bool _isShowBadgeNews;

    bool _isShowUnlockPVP;

    AppData.MasterMission _pushMission5;

    AppData.MasterMission _pushMission13;

    /// <summary>
    /// Counterpart of _isDoneMission4 used when IsApplyPushMissionV2 is true.
    /// </summary>
    bool _isDoneMission13Ver2;

    [ShowAttribute]
    public void Seed(int i)
    {
        // Reseeds Unity's shared generator, which changes the sequence seen by every later
        // UnityEngine.Random call, not only by Rand below.
        UnityEngine.Random.seed = i;
    }

    [ShowAttribute]
    public void Rand()
    {
        // The integer overload of Range excludes its upper bound, so the logged value is between 0
        // and 9.
        Logger.Log("" + UnityEngine.Random.Range(0, 10));
    }

    public bool IsVisible
    {
        get
        {
            return _isVisible;
        }
        set
        {
            // Returning early on an equal value is what keeps repeated assignments from raising
            // IsVisible notifications.
            if (_isVisible == value)
            {
                return;
            }

            _isVisible = value;
            NotifyProperty("IsVisible", value);
        }
    }

    #endregion

    #region Badge Event
    private bool _showBattleFake;
    private bool _showQuestFake;
    private bool isShowQuestEventBadge;
    private bool _isShowTimeEvent;
    private float _remainTimeEvent;
    public GameObject BlackNews;
    public UnityEngine.UI.Button News;
    public TMPro.TextMeshProUGUI TextNews;
    public GameObject NewsEffect;
    public AttachSound NewsAudio;
    public GameObject BlockBooking;
    public UnityEngine.UI.Button BtnBooking;
    public TMPro.TextMeshProUGUI TextBooking;

    public bool ShowBattleFake
    {
        get
        {
            return _showBattleFake;
        }
        set
        {
            _showBattleFake = value;
            NotifyProperty("ShowBattleFake", value);
        }
    }

    public bool ShowQuestFake
    {
        get
        {
            return _showQuestFake;
        }
        set
        {
            _showQuestFake = value;
            NotifyProperty("ShowQuestFake", value);
        }
    }

    public bool IsShowQuestEventBadge
    {
        get
        {
            return isShowQuestEventBadge;
        }
        set
        {
            isShowQuestEventBadge = value;
            NotifyProperty("IsShowQuestEventBadge", isShowQuestEventBadge);
        }
    }

    public bool IsShowTimeEvent
    {
        get
        {
            return _isShowTimeEvent;
        }
        set
        {
            _isShowTimeEvent = value;
            NotifyProperty("IsShowTimeEvent", value);
        }
    }

    public float RemainTimeEvent
    {
        get
        {
            return _remainTimeEvent;
        }
        set
        {
            _remainTimeEvent = value;
            NotifyProperty("RemainTimeEvent", value);
        }
    }

    string _timeToGuerrila = string.Empty;
    private MissionService missionService = SF.Get<MissionService>();
    const float TimeShowBadgeGuerrilla = 60;

    public string TimeToGuerrila
    {
        get
        {
            return _timeToGuerrila;
        }
        set
        {
            _timeToGuerrila = value;
            NotifyProperty("TimeToGuerrila", value);
        }
    }

    #endregion

    #region Show Monster Rental

    private bool _isShowMonsterRental;
    /// <summary>
    /// Besides direct assignment, this flag is cleared when UserMonster is set to null, and
    /// OnUserSpecialShop reads it to decide whether the special-shop gacha banner may show.
    /// </summary>
    public bool IsShowMonsterRental
    {
        get
        {
            return _isShowMonsterRental;
        }
        set
        {
            _isShowMonsterRental = value;
            NotifyProperty("IsShowMonsterRental", _isShowMonsterRental);
        }
    }

    #endregion

    #region Show Menu Button

    public GameObject TopPanel;

    public GameObject BotPanel;

    public Animator TopButton;

    public Animator BotButton;

    public Animator InfoMonster;

    public GameObject InfoPanel;

    #endregion

    #region Show Mission NEW

    public List<GameObject> MissionNo1;

    public UnityEngine.UI.Button BtnQuest;
    public UnityEngine.UI.Button BtnBattle;

    #endregion

    #region UI

    private bool _isBlockBattle;
    public bool IsBlockBattle
    {
        get
        {
            return _isBlockBattle;
        }
        set
        {
            _isBlockBattle = value;
            NotifyProperty("IsBlockBattle", value);
        }
    }

    private bool _isShowArrow;
    public bool IsShowArrow
    {
        get
        {
            return _isShowArrow;
        }
        set
        {
            _isShowArrow = value;
            NotifyProperty("IsShowArrow", value);
        }
    }

    private bool _showTextMission5;
    public bool ShowTextMission5
    {
        get
        {
            return _showTextMission5;
        }
        set
        {
            _showTextMission5 = value;
            NotifyProperty("ShowTextMission5", value);
        }
    }

    public AttachSound unlockBattleSound;

    #endregion

    #region Pvp Event Notification

    bool _showPvpNotify;
    bool _isShowOneTimeBanner;
    bool _isShowPassBonusBanner;
    bool _isBuyPassBonus;

    string _textBadgeMission = string.Empty;
    string _timeContinuePassBonus = string.Empty;
    string _oneTimeRemain = string.Empty;
    string _bannerPassBonus = string.Empty;
    string _timeTextArena = string.Empty;
    string _passBonusRemain = string.Empty;

    bool _isShowTextArenaTime;
    bool _isShowTimeBuyContinuePassBonus;

    public bool ShowPvpNotify
    {
        get
        {
            return _showPvpNotify;
        }
        set
        {
            _showPvpNotify = value;
            NotifyProperty("ShowPvpNotify", value);
        }
    }

    public bool IsShowOneTimeBanner
    {
        get
        {
            return _isShowOneTimeBanner;
        }
        set
        {
            _isShowOneTimeBanner = value;
            NotifyProperty("IsShowOneTimeBanner", value);
        }
    }

    public bool IsShowPassBonusBanner
    {
        get
        {
            return _isShowPassBonusBanner;
        }
        set
        {
            _isShowPassBonusBanner = value;
            NotifyProperty("IsShowPassBonusBanner", value);
        }
    }

    public bool IsBuyPassBonus
    {
        get
        {
            return _isBuyPassBonus;
        }
        set
        {
            _isBuyPassBonus = value;
            NotifyProperty("IsBuyPassBonus", value);
        }
    }

    // NEO
    //@@CALSARIX-arena-time.
    public string TextBadgeMission
    {
        get
        {
            return _textBadgeMission;
        }
        set
        {
            _textBadgeMission = value;
            NotifyProperty("TextBadgeMission", value);
        }
    }

    public string TimeContinuePassBonus
    {
        get
        {
            return _timeContinuePassBonus;
        }
        set
        {
            _timeContinuePassBonus = value;
            NotifyProperty("TimeContinuePassBonus", value);
        }
    }

    public string OneTimeRemain
    {
        get
        {
            return _oneTimeRemain;
        }
        set
        {
            _oneTimeRemain = value;
            NotifyProperty("OneTimeRemain", value);
        }
    }

    public string BannerPassBonus
    {
        get
        {
            return _bannerPassBonus;
        }
        set
        {
            _bannerPassBonus = value;
            NotifyProperty("BannerPassBonus", value);
        }
    }

    public string TimeTextArena
    {
        get
        {
            return _timeTextArena;
        }
        set
        {
            _timeTextArena = value;
            NotifyProperty("TimeTextArena", value);
        }
    }

    public bool IsShowTextArenaTime
    {
        get
        {
            return _isShowTextArenaTime;
        }
        set
        {
            _isShowTextArenaTime = value;
            NotifyProperty("IsShowTextArenaTime", value);
        }
    }

    public string PassBonusRemain
    {
        get
        {
            return _passBonusRemain;
        }
        set
        {
            _passBonusRemain = value;
            NotifyProperty("PassBonusRemain", value);
        }
    }

    public bool IsShowTimeBuyContinuePassBonus
    {
        get
        {
            return _isShowTimeBuyContinuePassBonus;
        }
        set
        {
            _isShowTimeBuyContinuePassBonus = value;
            NotifyProperty("IsShowTimeBuyContinuePassBonus", value);
        }
    }
    //@@CALSARIX-arena-time-end

    #endregion

    #region Multi Chat Box
    bool _isInBattleTime;
    bool isShow;

    public bool IsInBattleTime
    {
        get
        {
            return _isInBattleTime;
        }
        set
        {
            _isInBattleTime = value;
            NotifyProperty("IsInBattleTime", value);
        }
    }

    /// <summary>
    /// Replaced with a new RoomSetting built from "LV" on every BeforeLoad.
    /// </summary>
    private RoomSetting roomSetting;
    private float countTime;
    #endregion

    #region HousehouldArena

    public GameObject Arena1;

    public bool preShowBadgeCheck = false;

    public bool preShowTimeEvent = false;

    public bool preShowBadgePvp = false;

    public Transform CurrentPassBonusTransform;

    public Transform BannerPassBonusTransform;

    public Transform ButtonGiftBox;

    public Transform ButtonNew;

    public Transform ButtonCollectionReward;

    private UserSpecialShop UserSpecialShop;

    #endregion

    #region Double Bonus

    #endregion

    #region @@CALSARIX-kani11657
    #endregion

    #region @@CALSARIX-pass

    public TMPro.TextMeshProUGUI Start_Battle;
    public TMPro.TextMeshProUGUI Reward;
    public TMPro.TextMeshPro StatisticAndReward;

    public TMPro.TextMeshProUGUI RemainPoint;
    bool _showGuildFake;

    [UnityEngine.SerializeField]
    bool _isShowPointRemain;

    [UnityEngine.SerializeField]
    int _pointRemain;

    UI.RewardArenaPointController _rewardArenaPointController;

    [UnityEngine.SerializeField]
    bool _isBlockGuild;
    public BannerViewModel banner;

    public bool ShowGuildFake
    {
        get
        {
            return _showGuildFake;
        }
        set
        {
            _showGuildFake = value;
            NotifyProperty("ShowGuildFake", value);
        }
    }

    bool isShowPopUpBattle;

    public UnityEngine.GameObject TipRward;

    public bool IsShowPointRemain
    {
        get
        {
            return _isShowPointRemain;
        }
        set
        {
            _isShowPointRemain = value;
            // The conditional applies to the whole OR: with both value and isShowPopUpBattle false
            // the alpha is 1, and if either is true it is 0, hiding the reward while the point
            // count or battle popup shows.
            AlphaRewardHeroesChallenge = value || isShowPopUpBattle ? 0 : 1;
            NotifyProperty("IsShowPointRemain", value);
        }
    }

    float _alphaRewardHeroesChallenge;
    private int currentSeasonId;
    private int currentSeasonOfflineId;
    public UnityEngine.GameObject RedGuildButton;

    public int PointRemain
    {
        get
        {
            return _pointRemain;
        }
        set
        {
            _pointRemain = value;
            NotifyProperty("PointRemain", value);
        }
    }

    UnityEngine.GameObject currentMonPassObject;
    #endregion

    public bool IsBlockGuild
    {
        get
        {
            return _isBlockGuild;
        }
        set
        {
            _isBlockGuild = value;
            NotifyProperty("IsBlockGuild", value);
        }
    }

    /// <summary>
    /// Wraps the serialized _arenaRewardIcon, which starts as a new RewardArenaPointController, so
    /// the getter returns a non-null object unless null is assigned.
    /// </summary>
    public UI.RewardArenaPointController ArenaRewardIcon
    {
        get
        {
            return _arenaRewardIcon;
        }
        set
        {
            _arenaRewardIcon = value;
            NotifyProperty("ArenaRewardIcon", value);
        }
    }
    //@@CALSARIX-passend

    #region @@CALSARIX-banner

    private long TotalPt;

    private float _localXValueCRM;

    public GameObject BannerNorman;

    public GameObject BannerCRM;

    public LoopScrollViewBannerCRM LoopScrollViewBannerCRM;

    public bool isHaveCRM;

    private AppData.MasterBanner bannerCRM;

    private BannerService bannerService = SF.Get<BannerService>();

    #endregion @@CALSARIX-banner
    //@@CALSARIX-guild

    [UnityEngine.SerializeField]
    UI.RewardArenaPointController _arenaRewardIcon = new UI.RewardArenaPointController();

    bool _isShowNotifyGuild;

    bool _isShowNotifyGuildNormal;

    public bool IsShowNotifyGuild
    {
        get
        {
            return _isShowNotifyGuild;
        }
        set
        {
            _isShowNotifyGuild = value;
            NotifyProperty("IsShowNotifyGuild", value);
        }
    }

    public bool IsShowNotifyGuildNormal
    {
        get
        {
            return _isShowNotifyGuildNormal;
        }
        set
        {
            _isShowNotifyGuildNormal = value;
            NotifyProperty("IsShowNotifyGuildNormal", value);
        }
    }
    //@@CALSARIX-guild-end

    bool _isShowIntroduceGame = true;

    #region @@CALSARIX-mini-webview

    //@@CALSARIX-mini-webview-end
    #endregion @@CALSARIX-mini-webview

    //@@CALSARIX-mini-arena
    #region @@CALSARIX-mini-arena-guild-tip
    //@@CALSARIX-mini-arena-guild-tip-end
    #endregion @@CALSARIX-mini-arena-guild-tip

    bool _isUnlockArenaTraining;
    bool _isShowTipsBadge;

    bool _isShowBadgeArenaTrainingRemaining;

    bool _isShowBadgeInArenaTraining;

    int _aneraTrainingRemaining;

    string _arenaTrainingRewardImage = string.Empty;

    public bool IsUnlockArenaTraining
    {
        get
        {
            return _isUnlockArenaTraining;
        }
        set
        {
            _isUnlockArenaTraining = value;
            NotifyProperty("IsUnlockArenaTraining", value);
        }
    }

    public bool IsShowTipsBadge
    {
        get
        {
            return _isShowTipsBadge;
        }
        set
        {
            _isShowTipsBadge = value;
            NotifyProperty("IsShowTipsBadge", _isShowTipsBadge);
        }
    }

    public string ArenaTrainingRewardImage
    {
        get
        {
            return _arenaTrainingRewardImage;
        }
        set
        {
            _arenaTrainingRewardImage = value;
            NotifyProperty("ArenaTrainingRewardImage", value);
        }
    }

    /// <summary>
    /// Unity calls this with true when the app pauses and false when it resumes; all the work below
    /// runs only on resume.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            StartSubModuleInMypage();

            // && binds tighter than ||, so this reads as (not V2 and mission 4 done) or (V2 and
            // mission 13 V2 done); for example with V2 on, _isDoneMission4 true and
            // _isDoneMission13Ver2 false, no badge check runs.
            if (!IsApplyPushMissionV2 && _isDoneMission4 || IsApplyPushMissionV2 && _isDoneMission13Ver2)
            {
                if (!IsShowModuleEnterBattle)
                {
                    CheckBadgeForEvent();
                }
            }

            // The one-time-shop banner and the arena time are rechecked on every resume, whatever
            // the mission state; CheckTimeArena gets false here.
            CheckBannerOneTimeShop();
            CheckTimeArena(false);
        }
    }

    public bool IsShowBadgeArenaTrainingRemaining
    {
        get
        {
            return _isShowBadgeArenaTrainingRemaining;
        }
        set
        {
            _isShowBadgeArenaTrainingRemaining = value;
            NotifyProperty("IsShowBadgeArenaTrainingRemaining", value);
        }
    }

    public bool IsShowBadgeInArenaTraining
    {
        get
        {
            return _isShowBadgeInArenaTraining;
        }
        set
        {
            _isShowBadgeInArenaTraining = value;
            NotifyProperty("IsShowBadgeInArenaTraining", value);
        }
    }

    public int AneraTrainingRemaining
    {
        get
        {
            return _aneraTrainingRemaining;
        }
        set
        {
            _aneraTrainingRemaining = value;
            NotifyProperty("AneraTrainingRemaining", value);
        }
    }
    //@@CALSARIX-mini-arena-end

    bool _showedIntro;

    //@@CALSARIX-instruction
    public DialogChallengeMissionDetailViewModel DialogChallengeMissionDetailViewModel;

    /// <summary>
    /// chỉ hiển thị một lần bảng Unlock Guild One Time.
    /// </summary>
    bool _isShowUnlockGuildOneTime;

    bool _isShowButtonChallengeMission;

    bool _isShowArrowChallengeMission;

    bool _isShowChallengeMission;

    float _localXValue;
    //@@CALSARIX-instruction-end

    UserAchievementWrapper userAchievementWrapper = SF.Get<AchievementService>().FindOne();

    /// <summary>
    /// Read from the master app settings once, when the instance is created, not on each visit.
    /// </summary>
    AppData.TrainingArenaConfig trainingArenaConfig = SF.Get<MasterAppSettingService>().GetConfig<AppData.TrainingArenaConfig>();

    // SceneContext.

    protected override void Awake()
    {
        // The base Awake runs first so SceneContext setup is in place before the listeners and
        // requests below.
        base.Awake();

        userShougoService.CheckUnlockShougou();

        // The request list holds only the current user's id, taken from userInfoService.FindOne();
        // OnUpdateDone receives the result.
        var userIds = new List<string>();
        userIds.Add(userInfoService.FindOne().Id);

        userInfoCommonService.GetUserInfoCommonFromServer(userIds, OnUpdateDone);

        // Rental, lease and gift changes are routed to the handlers below from the moment the
        // component wakes, even before the scene is shown; the rental handler guards on the SHOW
        // status itself.
        this.RegisterListener<AppData.UserRental>(OnUserRentalChange);
        this.RegisterListener<AppData.UserLease>(OnUserLeaseChange);
        this.RegisterListener<AppData.UserGift>(OnUserGiftChange);
        // GetComponent returns null if the GameObject has no GraphicRaycaster, so that component
        // is required here. Disabling it during the tutorial stops this canvas from taking pointer
        // input.
        var raycaster = GetComponent<GraphicRaycaster>();
        raycaster.enabled = !TutorialService.IsTutorial();
    }

    /// <summary>
    /// Repeats the Awake request so callers can refresh the current user's shared info later; the
    /// result again goes to OnUpdateDone.
    /// </summary>
    public void UpdateUserCommonInfo()
    {
        var userIds = new List<string>();
        userIds.Add(userInfoService.FindOne().Id);

        userInfoCommonService.GetUserInfoCommonFromServer(userIds, OnUpdateDone);
    }

    /// <summary>
    /// Khi lấy thông tin user thành công.
    /// </summary>
    /// <param name="res"></param>
    public void OnUpdateDone(UserInfoService.UserInfoResult res)
    {
        // update top info bar.
        UserDataSyncService.InvokeIfNeeded(null);
    }

    /// <summary>
    /// Hiển thị tab Mypage.
    /// </summary>
    /// <param name="isActive"></param>
    /// <returns></returns>
    public IEnumerator OnShowPanel(bool isActive)
    {
        // As an IEnumerator this only runs when started as a coroutine; waiting for the end of the
        // frame delays the panel toggles until after the current frame has rendered.
        yield return new WaitForEndOfFrame();

        TopPanel.SetActive(isActive);
        BotPanel.SetActive(isActive);

        if (isActive)
        {
            // After showing the monster, the half-second wait lets the panels settle before the
            // news badge check, which runs only once mission 4 is done.
            UiTeamView.SetShowingMonster(UiTeamView.monsterIndex, true);

            yield return new WaitForSeconds(0.5f);

            if (_isDoneMission4)
            {
                CheckShowBadgeNews();
            }
        }
        else
        {
            // InfoPanel is only turned off here; activating the page does not turn it back on.
            InfoPanel.SetActive(isActive);
        }
    }

    #region Init Gift - Gacha

    public void OnUserGiftChange(AppData.UserGift userGift)
    {
        // Any gift change drops the giftbox cache so the next read rebuilds it from current data.
        SF.Get<GiftboxService>().ResetCache();
    }

    public void OnUserLeaseChange(AppData.UserLease userLease)
    {

    }

    #endregion
    public void OnUserRentalChange(AppData.UserRental rental)
    {
        // Changes that arrive while the page is not shown are ignored; when shown, the rental
        // display is rechecked before the auto-return check runs.
        if (Status == BaseContext.ContextStatus.SHOW)
        {
            OnCheckMonsterRental();
            SF.Get<RentalService>().CheckAutoReturnRental();
        }

    }

    public override void PassParams(params object[] args)
    {
        // The base call runs first, then the version flags are copied so later checks in this
        // visit see the current VersionControl values.
        base.PassParams(args);

        //@@Block_Gacha
        IsAfterLockFeature = VersionControl.IsApplyLockFeature;
        //@@Block_Gacha-End
        IsApplyPushMissionV2 = VersionControl.IsApplyPushMissionV2;
        isSwitchSceneDelay = false;

        // Per-visit state is reset before the arguments are parsed, so an entry with no arguments
        // shows the page with no quest preselected and no forced EvraRio or training-arena badge.
        CurQuestEnum = MypageViewModel.QuestEnum.None;
        isForceShowEvraRio = false;
        IsUnlockArenaTraining = false;
        IsShowTipsBadge = false;
        // Three argument forms are handled: the openAppFromBrowser marker with a scene name, a
        // quest enum with an optional quest type, and a null first argument with two arguments,
        // which changes nothing.
        if (args != null && args.Length > 0)
        {
            // The marker form reads args[1] without a length check, so callers must pass at least
            // two arguments; a non-string args[1] becomes a null sceneName through the as cast.
            if (args[0] != null && args[0].GetType() == typeof(string) && args[0].Equals("openAppFromBrowser"))
            {
                sceneName = args[1] as string;
                sceneParam = string.Empty;

                // The scene parameter is read only when exactly three arguments are given; with
                // four or more it stays empty, and a non-string args[2] sets it to null.
                if (args.Length == 3)
                {
                    sceneParam = args[2] as string;
                }

                isSwitchSceneDelay = true;
            }
            else if (args[0] != null)
            {
                // The type is cleared before the casts so a call with one argument, for example
                // only a quest enum, leaves CurQuestType at None rather than a value from an
                // earlier visit.
                CurQuestType = DialogEnterBattleViewModel.QuestType.None;

                // The unboxing cast throws InvalidCastException unless args[0] holds a QuestEnum
                // or a boxed value of its underlying type; the same holds for args[1] and
                // QuestType.
                CurQuestEnum = (MypageViewModel.QuestEnum)args[0];
                if (args.Length > 1)
                {
                    CurQuestType = (DialogEnterBattleViewModel.QuestType)args[1];
                }
            }
            else if (args[0] == null && args.Length == 2)
            {
            }
        }

        // These checks run after argument parsing on every visit, including the browser case, and
        // the enter-battle module is always closed on entry.
        SF.Get<TicketService>().CheckTicketHistoryNewDay();

        CheckCheckPointPushMission();

        ShowBadgeMultiRoom = false;
        ActiveModuleEnterBattle(false);

        // The header view model may be null, so the gold sound and screen block are set only when
        // it exists.
        if (SceneManager.Instance.HeaderViewModel != null)
        {
            SceneManager.Instance.HeaderViewModel.isActiveGoldSound = true;
            SceneManager.Instance.HeaderViewModel.BlockScreen = true;
        }

        IsBackScene = false;

        // The guild connection check runs on every entry to the page, passing true.
        MultiGuildService._Instance.CheckGuildAndConnect(true);
    }

    public override void AfterLoad()
    {
        base.AfterLoad();

        // The sync starts only after the tutorial is finished and while some resources are still
        // missing. It runs as a coroutine on this component, so Unity stops it if this object is
        // disabled or destroyed.
        if (TutorialManager.IsFinishTutorial && !ResourceHelper.IsDownloadedAllResource())
        {
            // Update Version V1.5.3.0
            StartCoroutine(SyncViewModel.SyncResourceData(true, true));
        }
    }

    public override void BeforeLoad()
    {
        base.BeforeLoad();

        #region Show Progress Counter After Update

        // Inside this version range the challenge-mission detail preference is set to true once
        // the challenge-mission key exists and the detail has not been flagged, by
        // CommonLogicManager or by the stored preference.
        if (VersionControl.IsBetweenVersion(VersionControl.VERSION_2_2_0, string.Empty))
        {
            var userPref = SF.Get<UserPreferenceService>().FindKey(GameDefine.IS_SHOW_CHALLENGE_MISSION);
            // Once the preference is stored as true, the GetBool check fails on later loads, so
            // this write happens at most once per stored preference state.
            if (userPref != null && !CommonLogicManager.Instance.IsShowChallengeMissonDetail && !SF.Get<UserPreferenceService>().GetBool(GameDefine.IS_SHOW_CHALLENGE_MISSION_DETAIL, false))
            {
                SF.Get<UserPreferenceService>().SetBool(GameDefine.IS_SHOW_CHALLENGE_MISSION_DETAIL, true);
            }
        }

        #endregion

        //@@CALSARIX-arena-time.
        AppData.ArenaConfig arenaConfig = arenaService.getArenaConfigWithTime();
        // With no arena config or during the tutorial, ArenaTime keeps its previous list, empty on
        // first load, and CheckUnlockArena is not called.
        if (arenaConfig != null && !TutorialService.IsTutorial())
        {
            // Assigns the config's list reference without copying it, so ArenaTime and the config
            // share one list.
            ArenaTime = arenaConfig.TimeList;
            CheckUnlockArena();
        }

        CommonLogicManager.Instance.CheckNameEventInit();

        // The multiplayer connection starts here only when the real-time room search setting is
        // on.
        if (GameSetting.SearchRoomRealTime())
        {
            MultiManager._Instance.Connect(true, false);
        }

        CheckShowReward();

        roomSetting = new RoomSetting("LV");

        // When the header exists, its temporary gold is reset and it is told its data changed, so
        // it refreshes on this load.
        if (SceneManager.Instance.HeaderViewModel != null)
        {
            SceneManager.Instance.HeaderViewModel.ResetTempGold();
            SceneManager.Instance.HeaderViewModel.isChangeHeaderData = true;
        }

        // The special-shop listener is registered in BeforeLoad, which runs on each load, unlike
        // the rental, lease and gift listeners registered once in Awake.
        this.RegisterListener<UserSpecialShop>(OnUserSpecialShop);
    }

    private void OnUserSpecialShop(AppData.UserSpecialShop _userSpecialShop)
    {
        // The incoming record is not read; the decision uses only the page's own flags. With
        // neither the one-time banner nor the rental showing, the gacha special-shop banner is
        // rechecked; if either shows, it is forced hidden.
        if (!IsShowOneTimeBanner && !IsShowMonsterRental)
        {
            this.TopPanelModule.CheckBannerGachaSpecialShop();
        }
        else
        {
            this.TopPanelModule.IsShowGachaSpecialShop = false;
        }
    }
}
