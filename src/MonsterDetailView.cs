/*
 * Drives the monster detail screen as a data-bound scene context. PassParams reads an argument
 * array whose length and DetailType pick a viewing mode, resolves the monster into userMonsterTemp
 * and sets the bound visibility flags. BeforeShow and its BeforeShowDetail coroutine then apply
 * push-mission button locks, user options and rarity data, start the skill roulette setup and load
 * the Spine skeleton; AfterShow and AfterShowDetail run the rune-shop mask tween, fade the monster
 * in and call UnlockNewMonster. Mission records from MissionService decide, in several places,
 * which action buttons are disabled and which Mission2 overlays cover them. BeforeHide and
 * AfterHide write back the favourite flag, detach escape handling and release the skeleton and
 * intro image.
 */
using System.Collections;
using System.Collections.Generic;
using AppData;
using Battle;
using Foundation.Databinding.Model;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene context for a single monster; each bound property below calls NotifyProperty with its own
/// name so the view refreshes, and most per-show flags are reset at the start of PassParams.
/// </summary>
public class MonsterDetailView : SceneContext {
    #region resource
    public CanvasGroup LeftDetailInfo;
    private SizeDelta[] _itemMask;

    /// <summary>
    /// Lazily fills the cache with every active SizeDelta in the scene via FindObjectsOfType. The
    /// search reruns on each access while the cache is null or holds fewer than four entries, so a
    /// scene with only two masks repeats the search every time UpdateSizeItemMask runs.
    /// </summary>
    public SizeDelta[] ItemMask {
        get {
            if (_itemMask == null || _itemMask.Length < 4) {
                _itemMask = FindObjectsOfType<SizeDelta>();
            }

            return _itemMask;
        }
    }

    /// <summary>
    /// Full mask size passed to UpdateSizeItemMaskItem1/2; BeforeShow applies it or 0 directly, and
    /// AfterShowDetail tweens from 0 up to it after a rune-shop return.
    /// </summary>
    public float MaxSize;
    public MonsterOverLimitController monsterLimitController;
    #endregion
    #region push mission
    /// <summary>
    /// Overlay objects drawn over blocked action buttons. Code indexes entries 0 through 5, so the
    /// list needs at least six: 1 pairs with btnStrengthen, 2 with btnEvo, 3 with btnFusion, 4 with
    /// btnFindMonsterFusion, 5 with btnRebirth, and 0 is shown only for a monster that is not
    /// IsLocked.
    /// </summary>
    public List<GameObject> Mission2;
    public Button btnStrengthen;
    public Button btnEvo;
    public Button btnFusion;
    public Button btnFindMonsterFusion;
    public Button btnRebirth;
    #endregion

    public MonsterDetailRoulette roulette;

    public GameObject ChartInfo;
    public ImageMeshControl imageMeshControl;
    public ScrollviewController scrollView;
    public AttachPrefab aniControl;
    public GameObject characterAnimaiton;
    public Slider slider;
    public OnClickButtonBack backbutton;
    public Transform smallImage;
    public Transform largImage;

    public GameObject blockBtnRecommend;
    public Animator animBtnRecommend;
    public GameObject lockSkill;
    public GameObject MonsterIdle;
    /// <summary>
    /// Bound list refilled by RarityUI with the passive effects that give an unconditional state
    /// tolerance.
    /// </summary>
    public ObservableCollection<MasterPassiveEffect> listEffectSkillTolerance = new ObservableCollection<MasterPassiveEffect>();
    protected override FooterButtonType ActiveFooterButton {
        get { return FooterButtonType.MONSTER; }
    }

    /// <summary>
    /// _isReadyShow is set only at the end of LoadAnimationAndRoullte, after the roulette skills
    /// are set up, and is reset to false in PassParams.
    /// </summary>
    public override bool IsReadyShow {
        get { return _isReadyShow; }
    }

    /// <summary>
    /// Only an unlock request is re-checked: under push mission V2, a false value is turned back to
    /// true while the VER2_18 mission exists with any status other than NONE. Setting true is never
    /// overridden, and the stored result, not the requested value, is what gets notified.
    /// </summary>
    public bool IsLockChangeRune {
        get { return isLockChangeRune; }
        set {
            this.isLockChangeRune = value;
            if (!value) {
                if (VersionControl.IsApplyPushMissionV2) {
                    UserMission mission = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_VER2_18);
                    if (mission != null && mission.StatusType != MissionStatusTypeEnum.NONE) {
                        this.isLockChangeRune = true;
                    }
                }
            }
            NotifyProperty("IsLockChangeRune", this.isLockChangeRune);
        }
    }

    public bool RentalNone {
        get { return _rentalNone; }
        set {
            _rentalNone = value;
            NotifyProperty("RentalNone", value);
        }
    }
    /// <summary>
    /// Writers are BeforeShowDetail, OnUserMonsterChanged and UnlockNewMonster; each write notifies
    /// the binding.
    /// </summary>
    public UserMonster UserMonster {
        get { return userMonster; }
        set {
            userMonster = value;
            NotifyProperty("UserMonster", value);
        }
    }
    public bool IsLock {
        get { return _isLock; }
        set {
            _isLock = value;
            this.NotifyProperty("IsLock", value);
        }
    }

    public bool IsShowMonsterDrop {
        get { return _isShowMonsterDrop; }
        set {
            _isShowMonsterDrop = value;
            this.NotifyProperty("IsShowMonsterDrop", value);
        }
    }

    public bool ShowExp {
        get { return _showExp; }
        set {
            _showExp = value;
            this.NotifyProperty("ShowExp", value);
        }
    }

    public bool IsHaveItem {
        get { return _isHaveItem; }
        set {
            _isHaveItem = value;
            this.NotifyProperty("IsHaveItem", value);
        }
    }

    public bool IsShowSkillBtn {
        get { return _isShowSkillBtn; }
        set {
            _isShowSkillBtn = value;
            this.NotifyProperty("IsShowSkillBtn", value);
        }
    }

    public bool IsShowStrengthenBtn {
        get { return _isShowStrengthenBtn; }
        set {
            _isShowStrengthenBtn = value;
            this.NotifyProperty("IsShowStrengthenBtn", _isShowStrengthenBtn);
        }
    }

    /// <summary>
    /// The block overlay covers the recommend button and its Animator stops only when the area is
    /// shown while IsInForcePushMission is true; in every other case the overlay is hidden and the
    /// animator runs. The bound value is notified after these side effects.
    /// </summary>
    public bool IsShowRecommendArea {
        get { return _isShowRecommendArea; }
        set {
            _isShowRecommendArea = value;
            if (_isShowRecommendArea) {
                if (IsInForcePushMission()) {
                    blockBtnRecommend.SetActive(true);
                    animBtnRecommend.enabled = false;
                }
                else {
                    blockBtnRecommend.SetActive(false);
                    animBtnRecommend.enabled = true;
                }
            }
            else {
                blockBtnRecommend.SetActive(false);
                animBtnRecommend.enabled = true;
            }
            this.NotifyProperty("IsShowRecommendArea", value);
        }
    }

    public bool IsShowEvoBtn {
        get { return _isShowEvoBtn; }
        set {
            _isShowEvoBtn = value;
            this.NotifyProperty("IsShowEvoBtn", _isShowEvoBtn);
        }
    }

    /// <summary>
    /// When the fusion button becomes visible while the VER2_13 mission is active and COMPLETED or
    /// VIEWED, the Mission2[3] overlay is shown and btnFusion is disabled. The btnFusion.enabled
    /// check keeps this from repeating once the button is already off.
    /// </summary>
    public bool IsShowFusionBtn {
        get { return _isShowFusionBtn; }
        set {
            _isShowFusionBtn = value;
            if (_isShowFusionBtn) {
                UserMission mission = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_VER2_13);
                if (mission != null && mission.IsActived) {
                    if (mission.StatusType == MissionStatusTypeEnum.COMPLETED || mission.StatusType == MissionStatusTypeEnum.VIEWED) {
                        if (IsShowFusionBtn && btnFusion.enabled) {
                            Mission2[3].SetActive(true);
                            btnFusion.enabled = false;
                        }
                    }
                }
            }
            this.NotifyProperty("IsShowFusionBtn", _isShowFusionBtn);
        }
    }

    /// <summary>
    /// Mirrors IsShowFusionBtn for rebirth: the same VER2_13 condition shows Mission2[5] and
    /// disables btnRebirth, but only while that button is still enabled.
    /// </summary>
    public bool IsShowRebirthBtn {
        get { return _isShowRebirthBtn; }
        set {
            _isShowRebirthBtn = value;
            if (_isShowRebirthBtn) {
                UserMission mission = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_VER2_13);
                if (mission != null && mission.IsActived) {
                    if (mission.StatusType == MissionStatusTypeEnum.COMPLETED || mission.StatusType == MissionStatusTypeEnum.VIEWED) {
                        if (btnRebirth.enabled) {
                            Mission2[5].SetActive(true);
                            btnRebirth.enabled = false;
                        }
                    }
                }
            }
            this.NotifyProperty("IsShowRebirthBtn", _isShowRebirthBtn);
        }
    }

    public bool IsShowFindMonsterFusion {
        get { return _isShowFindMonsterFusion; }
        set {
            _isShowFindMonsterFusion = value;
            this.NotifyProperty("IsShowFindMonsterFusion", _isShowFindMonsterFusion);
        }
    }

    public bool IsZoom {
        get { return _isZoom; }
        set {
            _isZoom = value;
            NotifyProperty("IsZoom", value);
        }
    }

    public bool ShowZoomBtn {
        get { return _showZoomBtn; }
        set {
            _showZoomBtn = value;
            NotifyProperty("ShowZoomBtn", value);
        }
    }

    public string PersonalType {
        get { return _personalType; }
        set {
            _personalType = value;
            NotifyProperty("PersonalType", value);
        }
    }

    public bool IsWatch {
        get { return _isWatch; }
        set {
            _isWatch = value;
            NotifyProperty("IsWatch", value);
        }
    }

    public bool IsBlockBtnFav {
        get { return _isBlockBtnFav; }
        set {
            _isBlockBtnFav = value;
            NotifyProperty("IsBlockBtnFav", value);
        }
    }


    private UserMonster userMonster;
    private MissionService missionService = SF.Get<MissionService>();
    private MonsterService monsterService = SF.Get<MonsterService>();
    private CustomTutorialService cutomTutorialService = SF.Get<CustomTutorialService>();
    private UserOptionService _userOptionService = SF.Get<UserOptionService>();
    /// <summary>
    /// _masterMission holds the MISSION_15 definition whose start dialog is open and is read by
    /// PostReview; masterMission further down holds the MY_PAGE push mission found by
    /// CheckDeActiveAllInPushMission.
    /// </summary>
    private MasterMission _masterMission;
    private UserRental userRental;
    /// <summary>
    /// Resolved monster record built by UpdateUserMonster during PassParams; BeforeShowDetail
    /// publishes it into UserMonster a frame later, and several handlers read it directly.
    /// </summary>
    private UserMonster userMonsterTemp;
    private MasterGacha masterGacha;
    private bool isActionZoom;
    private bool isShowDialogSkill;
    private bool isLockChangeRune;
    /// <summary>
    /// PopupStartTitle of the VER2_12 mission, filled by CheckDeActiveAllInPushMission or
    /// CheckPushMisson and shown by OnBlockEvoClick; cleared in PassParams, and an empty value
    /// suppresses that dialog.
    /// </summary>
    private string name_mission_12 = string.Empty;
    private bool isCurrentMonster;
    private bool isGachaRare;
    /// <summary>
    /// Set when OnClickBack leaves the screen; zoom and alpha tweens check it so they stop moving
    /// or fading the monster during exit.
    /// </summary>
    private bool isBack;
    /// <summary>
    /// isInMission2 and isPushMission are computed by CheckMissionStatus and
    /// CheckDeActiveAllInPushMission; either one true makes CheckPushMisson lock every action
    /// button.
    /// </summary>
    private bool isInMission2;
    private bool isTutorial;
    private bool isPushMission;
    private MasterMission masterMission;
    /// <summary>
    /// Set by CheckBtnFusion when the special area has started; OnBlockFusionClick explains the
    /// block only while it is true.
    /// </summary>
    private bool isBlockFusion;
    private bool _isReadyShow;
    private AreaService areaService = SF.Get<AreaService>();
    private bool _rentalNone;
    private bool _isLock;
    private bool _isShowMonsterDrop;
    private bool _showExp;
    private bool _isHaveItem;
    private bool _isShowSkillBtn;
    private bool _isShowStrengthenBtn;
    private bool _isShowRecommendArea;
    private bool _isShowEvoBtn;
    private bool _isShowFusionBtn;
    private bool _isShowRebirthBtn;
    private bool _isShowFindMonsterFusion;
    private bool _isZoom;
    private bool _showZoomBtn;
    private string _personalType;
    private bool _isWatch;
    private bool _isBlockBtnFav;
    /// <summary>
    /// Set by PassParams for the modes that should run mission checks; when false,
    /// CheckMissionStatus is skipped and isInMission2 and isPushMission are not recomputed for this
    /// show.
    /// </summary>
    private bool IsCheckPushMission;
    private UserArea RecommendArea;
    /// <summary>
    /// Becomes true in the skeleton-load callback; ButtonZoom ignores taps until then.
    /// </summary>
    private bool _isLoadAnimationDone;
    private bool _isEventMonster;
    private bool _isLockHowToGetMonster;
    private bool _isLockMaxParam;
    /// <summary>
    /// Quest area chosen by OnClickShowHowToGetMonster, kept so OnClickMoveToStage and the
    /// single/multi callbacks can act on it after the confirm dialog closes.
    /// </summary>
    private UserArea UserArea;
    private bool _isMyselft;
    private bool _isShowButtonIntro;

    public Image imageIntro;
    public string ImageIntro;

    public GameObject AwakeInfoGO;
    public TMPro.TextMeshProUGUI awakeLevel;
    public GameObject effectAwake;
    public Transform effectRoot;
    public GameObject BlockAwakeResult;

    /// <summary>
    /// Registers OnUserMonsterChanged for UserMonster notifications; UI raycasts are turned off
    /// during the tutorial so nothing on this screen can be tapped.
    /// </summary>
    public override void BeforeLoad() {
        base.BeforeLoad();
        FixSortingOrder(2);
        this.RegisterListener<UserMonster>(OnUserMonsterChanged);

        GraphicRaycaster raycaster = GetComponent<GraphicRaycaster>();
        if (raycaster != null) {
            raycaster.enabled = !TutorialService.IsTutorial();
        }
    }

    /// <summary>
    /// Only a notification for the same Id replaces the displayed monster; updates for other
    /// monsters are ignored, and nothing happens before a monster is set.
    /// </summary>
    private void OnUserMonsterChanged(UserMonster um) {
        if (UserMonster != null && UserMonster.Id == um.Id) {
            UserMonster = um;
        }
    }

    /// <summary>
    /// Resets the per-show flags first so nothing from a previous show carries over, then picks a
    /// mode from args.Length: 1 for an owned monster, 2 for a monster plus a DetailType or
    /// back-target context, 3 for a view without action controls, 4 for gacha results carrying a
    /// MasterGacha and a flag.
    /// </summary>
    public override void PassParams(params object[] args) {
        base.PassParams(args);

        this.isBlockFusion = false;
        this.name_mission_12 = string.Empty;
        ResetStatus();
        this.IsCheckPushMission = false;
        _isReadyShow = false;
        isBack = false;
        isCurrentMonster = false;
        RentalNone = true;
        IsShowMonsterDrop = false;
        IsShowSkillBtn = true;
        IsShowStrengthenBtn = true;
        IsShowFusionBtn = false;
        IsShowRebirthBtn = false;
        IsShowEvoBtn = false;
        isGachaRare = false;
        IsShowFindMonsterFusion = false;
        ShowZoomBtn = true;
        IsEventMonster = false;
        IsMyselft = false;
        IsShowButtonIntro = true;

        RecommendArea = null;
        IsShowRecommendArea = false;
        if (args != null) {
            // One argument: the monster is re-read from MonsterService, the view is interactive,
            // and the back button uses ContextEnum.NONE.
            if (args.Length == 1) {
                UpdateUserMonster((UserMonster)args[0]);
                IsWatch = false;
                backbutton.SceneContextEnum = ContextEnum.NONE;
                IsCheckPushMission = true;
            }

            // Two arguments: MATERIAL gives a watch-only view with drop info, OTHER gives the
            // lent-to-others layout, and any other value of args[1] is read as the back button's
            // target context. UpdateUserMonster runs after the branch without re-reading storage,
            // so the recommend-area result it computes replaces the value set here.
            if (args.Length == 2) {
                if ((DetailType)args[1] == DetailType.MATERIAL) {
                    IsWatch = true;
                    IsShowMonsterDrop = true;
                    IsShowSkillBtn = false;
                    IsShowStrengthenBtn = false;
                    IsShowRecommendArea = false;
                }
                else if ((DetailType)args[1] == DetailType.OTHER) {
                    MonsterBeRentalDetail();
                    if (args.Length >= 3) {
                        ShowZoomBtn = false;
                    }
                }
                else {
                    this.IsCheckPushMission = true;
                    backbutton.SceneContextEnum = (ContextEnum)args[1];
                }
                UpdateUserMonster((UserMonster)args[0], false);
            }
            // Three arguments: no skill, strengthen or recommend controls; when args[1] is
            // DetailType.OTHER the view also becomes watch-only and hides zoom.
            if (args.Length == 3) {
                UpdateUserMonster((UserMonster)args[0]);
                this.IsShowSkillBtn = false;
                this.IsShowStrengthenBtn = false;
                this.IsShowRecommendArea = false;
                IsWatch = false;
                backbutton.SceneContextEnum = ContextEnum.NONE;
                if (args.Length >= 3 && (DetailType)args[1] == DetailType.OTHER) {
                    ShowZoomBtn = false;
                    IsWatch = true;
                }
            }

            // Four arguments: args[0] monster, args[1] MasterGacha, args[2] DetailType, args[3]
            // bool. RARE keeps masterGacha so OnClickBack can reopen that gacha, and shows the
            // first-five-star custom tutorial when args[3] is true after the main tutorial;
            // GACHARESULT only hides the action controls.
            if (args.Length == 4) {
                if ((DetailType)args[2] == DetailType.RARE) {
                    isGachaRare = true;
                    masterGacha = (MasterGacha)args[1];
                    IsWatch = false;
                    IsCheckPushMission = true;
                    UpdateUserMonster((UserMonster)args[0]);
                    if ((bool)args[3] && TutorialManager.IsFinishTutorial) {
                        MasterCustomTutorial customTutorialData = cutomTutorialService.GetCustomTutorial(CustomTutorialType.FIRST_GACHA_FIVE_STAR);
                        if (customTutorialData != null) {
                            bool isShowMenu = true;
                            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CUSTOM_TUTORIAL, null, customTutorialData, isShowMenu);
                        }
                    }
                }
                else if ((DetailType)args[2] == DetailType.GACHARESULT) {
                    isGachaRare = true;
                    UpdateUserMonster((UserMonster)args[0]);
                    IsCheckPushMission = true;
                    this.IsShowSkillBtn = false;
                    this.IsShowStrengthenBtn = false;
                    this.IsShowRecommendArea = false;
                    IsWatch = false;
                    backbutton.SceneContextEnum = ContextEnum.NONE;
                }
            }
        }
        // A monster at both max level and max limit has nothing to strengthen, so the button is
        // hidden whatever mode was chosen above.
        if (userMonsterTemp.IsMaxLevel && userMonsterTemp.IsMaxLimit) {
            this.IsShowStrengthenBtn = false;
        }

        // Mission checks run only outside the tutorial and only for the modes that set
        // IsCheckPushMission.
        if (!TutorialService.IsTutorial()) {
            if (IsCheckPushMission) {
                CheckMissionStatus();
            }
        }
    }

    /// <summary>
    /// Requests a rune-change unlock, which the IsLockChangeRune setter may still refuse under V2,
    /// and hides the skill lock overlay.
    /// </summary>
    public void ResetStatus() {
        IsLockChangeRune = false;
        GameUtil.ActiveObject(this.lockSkill, false);
    }

    /// <summary>
    /// Reads the stored record by Id rather than the bound copy, and opens the effort panel only
    /// for a monster that is not part of a rental and only once the tutorial is finished.
    /// </summary>
    public void ShowEffortDialog() {
        UserMonster um = SF.Get<MonsterService>().FindById(userMonster.Id);
        if (um != null && um.RentalStatusType == RentalStatusTypeEnum.NONE) {
            if (TutorialManager.IsFinishTutorial)
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_PANEL_EFFORT, null, userMonster.Id);
        }
    }

    /// <summary>
    /// Resolves which record to display into userMonsterTemp, then derives the lock icon, EXP bar,
    /// over-limit content, recommend area and awake info from it. With isCheckMonster true the
    /// stored record with the same Id wins and the passed object is only a fallback. The over-limit
    /// controller is given the passed um, not the resolved record.
    /// </summary>
    void UpdateUserMonster(UserMonster um, bool isCheckMonster = true) {
        if (um != null) {
            if (isCheckMonster) {
                UserMonster tempMonster = SF.Get<MonsterService>().FindById(um.Id);
                userMonsterTemp = tempMonster == null ? um : tempMonster;
            }
            else {
                userMonsterTemp = um;
            }

            // A permanently locked monster shows as locked; otherwise the icon follows the
            // favourite flag. Example: IsLocked false and IsFavourite true give IsLock true.
            if (userMonsterTemp.IsLocked) {
                IsLock = true;
            }
            else {
                IsLock = userMonsterTemp.IsFavourite;
            }
            // Fraction of the way to the next level, e.g. Exp 30 and ExpNextLevel 120 give 0.25;
            // RarityUI later forces 1 for max-level monsters.
            slider.value = ((float)userMonsterTemp.Exp / (float)userMonsterTemp.ExpNextLevel);

            if (monsterLimitController != null) {
                this.monsterLimitController.InitContentOverLimit(um);
            }

            RecommendArea = userMonsterTemp.AreaRecommend;
            if (RecommendArea != null) {
                // Under push mission V2 a locked monster hides the recommend button while the
                // initial special area exists and has started, or exists and either has a future
                // EndDate or is active. Because && binds tighter than ||, an area with EndDate 0
                // but IsActived true still hides it.
                if (VersionControl.IsApplyPushMissionV2 && userMonsterTemp.IsLocked) {
                    string specialAreaString = areaService.GetInitSpecialArea();
                    UserArea inintNewArea = areaService.FindById(specialAreaString);
                    if (inintNewArea != null && areaService.CheckStartInitSpecialArea()) {
                        IsShowRecommendArea = false;
                    }
                    else {
                        long dateNow = TimeHelper.CurrentTimeStamp();
                        if (inintNewArea != null && (inintNewArea.EndDate > 0 && dateNow < inintNewArea.EndDate || inintNewArea.IsActived)) {
                            IsShowRecommendArea = false;
                        }
                        else {
                            IsShowRecommendArea = true;
                        }
                    }
                }
                else {
                    IsShowRecommendArea = true;
                }
            }
            else {
                IsShowRecommendArea = false;
            }
            CheckAwakeInfo();
        }
    }
    /// <summary>
    /// BlockAwakeResult covers the screen while an awake result is pending. The escape handler is
    /// attached only in the MY_PAGE scene, matching the removal in BeforeHide. Returning from the
    /// rune shop collapses one item mask to 0 (ItemChange 1 collapses item 1, 2 collapses item 2)
    /// so AfterShowDetail can grow it back; any other case shows both at MaxSize.
    /// </summary>
    public override void BeforeShow() {
        BlockAwakeResult.SetActive(CommonLogicManager.Instance.CheckHaveActionAwakeResult());
        base.BeforeShow();
        if (Application.loadedLevelName == RealSceneDefine.MY_PAGE) {
            BaseRealScene.Instance.OnEscape += BackClick;
        }

        isTutorial = TutorialService.IsTutorial();
        StartCoroutine(BeforeShowDetail());
        // The favourite toggle is blocked for permanently locked monsters.
        IsBlockBtnFav = userMonsterTemp.IsLocked;
        if (backbutton.SceneContextEnum == ContextEnum.SCENE_RUNE_SHOP) {
            if (CommonLogicManager.Instance.ItemChange == 1) {
                UpdateSizeItemMaskItem1(0);
                UpdateSizeItemMaskItem2(MaxSize);
            }
            else if (CommonLogicManager.Instance.ItemChange == 2) {
                UpdateSizeItemMaskItem1(MaxSize);
                UpdateSizeItemMaskItem2(0);
            }
            else {
                UpdateSizeItemMaskItem1(MaxSize);
                UpdateSizeItemMaskItem2(MaxSize);
            }
        }
        else {
            UpdateSizeItemMaskItem1(MaxSize);
            UpdateSizeItemMaskItem2(MaxSize);
        }
    }

    /// <summary>
    /// Spreads setup over several frames with yield return null. The idle monster is scaled to zero
    /// until its skeleton finishes loading; outside the tutorial the push-mission locks come from
    /// CheckPushMisson, while in the tutorial under V2 every action button is disabled and every
    /// overlay shown.
    /// </summary>
    private IEnumerator BeforeShowDetail() {
        MonsterIdle.transform.localScale = Vector3.zero;
        this._isLoadAnimationDone = false;
        if (!isTutorial) {
            CheckPushMisson();
        }
        else {
            if (VersionControl.IsApplyPushMissionV2) {
                btnStrengthen.enabled = false;
                btnEvo.enabled = false;
                btnFusion.enabled = false;
                btnRebirth.enabled = false;
                btnFindMonsterFusion.enabled = false;
                foreach (var objMission in Mission2) {
                    objMission.SetActive(true);
                }
                lockSkill.SetActive(true);
            }
        }
        yield return null;
        // Load user option
        UserOption userOption = _userOptionService.GetUserOption();
        // The effort chart and the mesh's effort display both follow the user's IsShowChart
        // option, and Reload applies it.
        ChartInfo.SetActive(userOption.IsShowChart);
        imageMeshControl.IsShowEffort = userOption.IsShowChart;
        imageMeshControl.Reload();
        yield return null;
        // Puts the character view back at the small-image spot in case a previous show ended
        // zoomed in.
        if (characterAnimaiton.transform.position != smallImage.position) {
            characterAnimaiton.transform.position = smallImage.position;
            characterAnimaiton.transform.localScale = smallImage.localScale;
        }
        // Publishing userMonsterTemp here fires the UserMonster binding; evolution, fusion and
        // rebirth buttons and the fusion tip are only considered when the screen is not
        // watch-only.
        if (userMonsterTemp != null) {
            this.UserMonster = userMonsterTemp;

            if (!IsWatch) {
                CheckEvoFusionRebirthMonster();
                if (UserMonster.MasterMonster.IsShowFusionTip) {
                    IsShowFindMonsterFusion = true;
                }
            }
        }


        // Material-fusion monsters can't open skills or change runes; this reads UserMonster, so
        // it depends on userMonsterTemp having been published above.
        if (UserMonster.MasterMonster.MonsterType == MonsterType.MATERIAL_FUSION) {
            this.lockSkill.SetActive(true);
            this.IsLockChangeRune = true;
        }
        if (userMonsterTemp != null) {
            // Only five- and six-star monsters with a family in a non-watch view get
            // IsEventMonster recomputed; PassParams already reset it to false for the rest.
            // Setting it also recomputes the how-to-get and max-param locks.
            if (userMonsterTemp.MasterMonster.RarityType == RarityTypeEnum.FIVE || userMonsterTemp.MasterMonster.RarityType == RarityTypeEnum.SIX) {
                if (userMonsterTemp.MasterMonster.MasterMonsterFamily != null && !IsWatch) {
                    this.IsEventMonster = userMonsterTemp.MasterMonster.MasterMonsterFamily.SourceType == MonsterSourceTypeEnum.EVENT_QUEST
                     || userMonsterTemp.MasterMonster.MasterMonsterFamily.SourceType == MonsterSourceTypeEnum.FRIEND_GACHA
                     || userMonsterTemp.MasterMonster.MasterMonsterFamily.SourceType == MonsterSourceTypeEnum.NORMAL_QUEST
                     || userMonsterTemp.MasterMonster.MasterMonsterFamily.SourceType == MonsterSourceTypeEnum.MONPASS;
                }


            }
        }

        RarityUI();

        yield return null;
        // IsHaveItem is true exactly when the monster carries a non-empty ItemIcon.
        if (string.IsNullOrEmpty(UserMonster.ItemIcon)) {
            IsHaveItem = false;
        }
        else {
            IsHaveItem = true;
        }

        // The roulette setup runs as its own coroutine, started by name, alongside the
        // asynchronous skeleton load. In the load callback the customshadow slot loses its
        // attachment, and the flash shader is used only when no MypageViewModel exists in the
        // scene. After CalcPos the idle monster is scaled back to one and zoom becomes possible.
        StartCoroutine("LoadAnimationAndRoullte");
        AssetBundleManager.Instance.LoadSkeleton(userMonster.MasterMonster.AnimationId,
            (skeletonAsset) => {
                if (skeletonAsset != null) {
                    SkeletonAnimation anim = MonsterIdle.GetComponent<SkeletonAnimation>();
                    if (anim != null) {
                        anim.skeletonDataAsset = skeletonAsset;
                        anim.Reset();
                        Spine.Slot customShadow = anim.Skeleton.FindSlot("customshadow");
                        if (customShadow != null) {
                            customShadow.Attachment = null;
                        }
                        MypageViewModel vm = GameObject.FindObjectOfType<MypageViewModel>();
                        if (vm == null) {
                            anim.customShaderName = "Spine/Skeleton Flash";
                        }
                        else {
                            anim.customShaderName = "Spine/Skeleton";
                        }
                    }
                    anim.enabled = true;
                    CalcPos();
                    MonsterIdle.transform.localScale = Vector3.one;
                    _isLoadAnimationDone = true;
                }
            }, true);
        yield return null;
    }

    /// <summary>
    /// Outside V2, isInMission2 is true while MISSION_2 has any status other than NONE or
    /// COMPLETED, and also when no MISSION_2 record exists. MISSION_15 in state NEW and active
    /// opens its start dialog with PostReview as callback and requests the mission detail. The V2
    /// push-mission flags are recomputed last.
    /// </summary>
    private void CheckMissionStatus() {
        isInMission2 = false;
        if (!VersionControl.IsApplyPushMissionV2) {
            UserMission tempMission = missionService.GetUserMission(GameDefine.MISSION_2);
            if (tempMission != null) {
                if (tempMission.StatusType == MissionStatusTypeEnum.NONE || tempMission.StatusType == MissionStatusTypeEnum.COMPLETED) {
                    isInMission2 = false;
                }
                else {
                    isInMission2 = true;
                }
            }
            else {
                isInMission2 = true;
            }
        }

        UserMission mission = missionService.GetUserMission(GameDefine.MISSION_15);
        if (mission != null && mission.StatusType == MissionStatusTypeEnum.NEW && mission.IsActived) {
            _masterMission = mission.MasterMission;
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_START_MISSION, DialogContext.CreateCallBacks(new BaseContext.Callback(this.PostReview)), mission.MasterMission);
            missionService.GetDetailMission(mission.Id);
        }

        CheckDeActiveAllInPushMission();
    }

    /// <summary>
    /// Recomputes the V2 locks. The rune lock is requested as true for a COMPLETED or VIEWED
    /// VER2_18 mission and false otherwise, but the IsLockChangeRune setter turns false back to
    /// true for any non-NONE status, so a NEW mission still locks; only NONE or a missing record
    /// leaves runes unlocked. isPushMission is set when the MY_PAGE push mission is one of the six
    /// listed missions.
    /// </summary>
    private void CheckDeActiveAllInPushMission() {
        isPushMission = false;
        if (VersionControl.IsApplyPushMissionV2) {
            UserMission mission = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_VER2_18);
            if (mission != null && (mission.StatusType == MissionStatusTypeEnum.COMPLETED || mission.StatusType == MissionStatusTypeEnum.VIEWED)) {
                this.IsLockChangeRune = true;
            }
            else {
                this.IsLockChangeRune = false;
            }
            masterMission = SF.Get<MissionService>().CheckPushMission(SceneTypeEnum.MY_PAGE);

            if (masterMission != null) {
                if (masterMission.Id == GameDefine.MISSION_VER2_1 ||
                    masterMission.Id == GameDefine.MISSION_VER2_2 ||
                    masterMission.Id == GameDefine.MISSION_VER2_5 ||
                    masterMission.Id == GameDefine.MISSION_VER2_10 ||
                    masterMission.Id == GameDefine.MISSION_VER2_12 ||
                    masterMission.Id == GameDefine.MISSION_VER2_13) {
                    isPushMission = true;
                }
            }

            // While blocked, the VER2_12 title is stored so OnBlockEvoClick can name the mission.
            if (isPushMission) {
                UserMission mission_12 = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_VER2_12);
                if (mission_12 != null && mission_12.StatusType != MissionStatusTypeEnum.NONE) {
                    name_mission_12 = mission_12.MasterMission.PopupStartTitle;
                }
            }
        }
    }

    /// <summary>
    /// Callback of the MISSION_15 start dialog. Each redirect entry whose DeviceType is ALL or
    /// matches the running platform (Android, iPhone or Windows player) and has a non-empty Url
    /// opens that Url, completes the mission and switches back; every matching entry repeats these
    /// three calls. With no stored mission it does nothing.
    /// </summary>
    public void PostReview(params object[] args) {
        if (_masterMission == null) {
            return;
        }
        if (_masterMission.RedirectUrlList != null) {
            for (int i = 0; i < _masterMission.RedirectUrlList.Count; i++) {
                if (_masterMission.RedirectUrlList[i].DeviceType == DeviceTypeEnum.ALL) {
                    if (!string.IsNullOrEmpty(_masterMission.RedirectUrlList[i].Url)) {
                        Application.OpenURL(_masterMission.RedirectUrlList[i].Url);
                        missionService.CompleteMission(_masterMission.Id, 0);
                        SceneManager.Instance.SwitchBackState();
                    }

                }
                else if (_masterMission.RedirectUrlList[i].DeviceType == DeviceTypeEnum.ANDROID) {
                    if (Application.platform == RuntimePlatform.Android) {
                        if (!string.IsNullOrEmpty(_masterMission.RedirectUrlList[i].Url)) {
                            Application.OpenURL(_masterMission.RedirectUrlList[i].Url);
                            missionService.CompleteMission(_masterMission.Id, 0);
                            SceneManager.Instance.SwitchBackState();
                        }
                    }
                }
                else if (_masterMission.RedirectUrlList[i].DeviceType == DeviceTypeEnum.IOS) {
                    if (Application.platform == RuntimePlatform.IPhonePlayer) {
                        if (!string.IsNullOrEmpty(_masterMission.RedirectUrlList[i].Url)) {
                            Application.OpenURL(_masterMission.RedirectUrlList[i].Url);
                            missionService.CompleteMission(_masterMission.Id, 0);
                            SceneManager.Instance.SwitchBackState();
                        }
                    }
                }
                else if (_masterMission.RedirectUrlList[i].DeviceType == DeviceTypeEnum.PC) {
                    if (Application.platform == RuntimePlatform.WindowsPlayer) {
                        if (!string.IsNullOrEmpty(_masterMission.RedirectUrlList[i].Url)) {
                            Application.OpenURL(_masterMission.RedirectUrlList[i].Url);
                            missionService.CompleteMission(_masterMission.Id, 0);
                            SceneManager.Instance.SwitchBackState();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Applies the locks computed by CheckMissionStatus. A pending mission 2 or push mission
    /// disables every action button and shows every overlay, with Mission2[0] only for unlocked
    /// monsters. Otherwise, under V2 with a push mission, buttons start enabled and the VER2_2,
    /// VER2_12 and VER2_13 missions each re-block strengthen, evolution and rebirth when their
    /// status is not NONE. Without V2 or a push mission every button is enabled.
    /// </summary>
    private void CheckPushMisson() {
        if (isInMission2 || isPushMission) {
            btnStrengthen.enabled = false;
            btnEvo.enabled = false;
            btnFusion.enabled = false;
            btnRebirth.enabled = false;
            btnFindMonsterFusion.enabled = false;
            foreach (GameObject item in Mission2) {
                item.SetActive(true);
            }
            Mission2[0].SetActive(!userMonsterTemp.IsLocked);
            lockSkill.SetActive(true);

        }
        else {
            if (VersionControl.IsApplyPushMissionV2 && masterMission != null) {
                btnStrengthen.enabled = true;
                btnEvo.enabled = true;
                btnFusion.enabled = true;
                btnFindMonsterFusion.enabled = true;
                btnRebirth.enabled = true;
                foreach (var objMission in Mission2) {
                    objMission.SetActive(false);
                }
                lockSkill.SetActive(false);

                UserMission mission_2 = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_VER2_2);

                if (mission_2 != null && mission_2.StatusType != MissionStatusTypeEnum.NONE) {
                    Mission2[1].SetActive(true);
                    btnStrengthen.enabled = false;
                }
                else {
                    Mission2[1].SetActive(false);
                    btnStrengthen.enabled = true;
                }

                UserMission mission_12 = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_VER2_12);

                if (mission_12 != null && mission_12.StatusType != MissionStatusTypeEnum.NONE) {
                    Mission2[2].SetActive(true);
                    btnEvo.enabled = false;
                    name_mission_12 = mission_12.MasterMission.PopupStartTitle;
                }
                else {
                    Mission2[2].SetActive(false);
                    btnEvo.enabled = true;
                }

                UserMission mission_13 = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_VER2_13);

                if (mission_13 != null && mission_13.StatusType != MissionStatusTypeEnum.NONE) {
                    Mission2[5].SetActive(true);
                    btnRebirth.enabled = false;
                }

            }
            else {
                btnStrengthen.enabled = true;
                btnEvo.enabled = true;
                btnFusion.enabled = true;
                btnRebirth.enabled = true;
                btnFindMonsterFusion.enabled = true;
                foreach (var objMission in Mission2) {
                    objMission.SetActive(false);
                }
                lockSkill.SetActive(false);

            }
        }

        // Under V2 the special-area fusion lock is applied last, so it replaces the fusion states
        // set above.
        if (VersionControl.IsApplyPushMissionV2) {
            CheckBtnFusion();
        }
    }

    /// <summary>
    /// Once the initial special area has started, fusion and find-fusion are disabled with overlays
    /// 3 and 4 and isBlockFusion is set for OnBlockFusionClick; otherwise both are re-enabled. A
    /// non-NONE VER2_13 mission then blocks rebirth; this method never re-enables rebirth.
    /// </summary>
    public void CheckBtnFusion() {
        if (SF.Get<AreaService>().CheckStartInitSpecialArea()) {
            btnFusion.enabled = false;
            btnFindMonsterFusion.enabled = false;
            Mission2[3].SetActive(true);
            Mission2[4].SetActive(true);
            this.isBlockFusion = true;
        }
        else {
            btnFusion.enabled = true;
            btnFindMonsterFusion.enabled = true;
            Mission2[3].SetActive(false);
            Mission2[4].SetActive(false);
            this.isBlockFusion = false;
        }
        UserMission mission_13 = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_VER2_13);

        if (mission_13 != null && mission_13.StatusType != MissionStatusTypeEnum.NONE) {
            Mission2[5].SetActive(true);
            btnRebirth.enabled = false;
        }
    }

    /// <summary>
    /// Builds a Character holding one Skill per active skill, yielding a frame per skill. Points
    /// are 24 divided by the skill count in integer arithmetic, e.g. 3 skills get 8 each and 5
    /// skills get 4 each (20 in total). The roulette is set up from it, and _isReadyShow turns true
    /// one frame later.
    /// </summary>
    private IEnumerator LoadAnimationAndRoullte() {
        Character character = new Character();
        character.activeSkills = new List<Skill>();
        for (int i = 0; i < UserMonster.MasterActiveSkills.Count; i++) {
            Skill skill = new Skill();
            skill.masterSkill = UserMonster.MasterActiveSkills[i];
            skill.attribute = UserMonster.MasterActiveSkills[i].AttributeType;
            skill.numPoint = 24 / UserMonster.MasterActiveSkills.Count;
            character.activeSkills.Add(skill);
            yield return null;
        }

        roulette.charater = character;
        roulette.SetupSkills();
        yield return null;
        _isReadyShow = true;
    }

    /// <summary>
    /// During the tutorial every action button is disabled and every overlay shown again, with
    /// Mission2[0] only for unlocked monsters. A pending awake result then opens its dialog for the
    /// shown monster.
    /// </summary>
    public override void AfterShow() {
        base.AfterShow();
        if (TutorialService.IsTutorial()) {
            btnStrengthen.enabled = false;
            btnEvo.enabled = false;
            btnFusion.enabled = false;
            btnRebirth.enabled = false;
            btnFindMonsterFusion.enabled = false;
            foreach (var objMission in Mission2) {
                objMission.SetActive(true);
            }
            Mission2[0].SetActive(!userMonsterTemp.IsLocked);
            lockSkill.SetActive(true);
        }
        this.isShowDialogSkill = false;
        StartCoroutine(AfterShowDetail());
        LeftDetailInfo.alpha = 1f;

        if (CommonLogicManager.Instance.CheckHaveActionAwakeResult()) {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_AWAKE_RESULT, null, UserMonster);
        }
    }

    /// <summary>
    /// Sets size slot 1 of every item mask; also used as a LeanTween update callback.
    /// </summary>
    public void UpdateSizeItemMaskItem1(float val) {
        UpdateSizeItemMask(val);
    }

    /// <summary>
    /// Sets size slot 2 of every item mask; also used as a LeanTween update callback.
    /// </summary>
    public void UpdateSizeItemMaskItem2(float val) {
        UpdateSizeItemMask(val, 2);
    }

    /// <summary>
    /// Forwards the size and slot to UpdateSize on each SizeDelta from ItemMask; with no masks in
    /// the scene it does nothing.
    /// </summary>
    public void UpdateSizeItemMask(float val, int index = 1) {
        if (ItemMask != null && ItemMask.Length > 0) {
            for (int i = 0; i < ItemMask.Length; i++) {
                ItemMask[i].UpdateSize(val, index);
            }
        }
    }

    /// <summary>
    /// Returning from the rune shop with ItemChange 1 or 2 places aniControl at a start position,
    /// slides it over 2 seconds and grows the matching mask from 0 to MaxSize over 1.8 seconds.
    /// ItemChange and the back target are reset afterwards so the slide plays once per return. The
    /// monster then fades in inside a try/catch that logs failures, UnlockNewMonster runs, and the
    /// awake effect is shown last.
    /// </summary>
    IEnumerator AfterShowDetail() {
        roulette.gameObject.SetActive(true);
        yield return null;
        if (backbutton.SceneContextEnum == ContextEnum.SCENE_RUNE_SHOP) {
            if (CommonLogicManager.Instance.ItemChange == 1) {
                aniControl.gameObject.GetComponent<RectTransform>().localPosition = new Vector2(-270, -80f);
                aniControl.Enabled();
                LeanTween.moveLocalX(aniControl.gameObject, 2, 2);
                LeanTween.value(this.gameObject, 0f, MaxSize, 1.8f).setOnUpdate(UpdateSizeItemMaskItem1);
            }
            else if (CommonLogicManager.Instance.ItemChange == 2) {
                aniControl.gameObject.GetComponent<RectTransform>().localPosition = new Vector2(-30f, -80f);
                aniControl.Enabled();
                LeanTween.moveLocalX(aniControl.gameObject, 260, 2);
                LeanTween.value(this.gameObject, 0f, MaxSize, 1.8f).setOnUpdate(UpdateSizeItemMaskItem2);
            }
            CommonLogicManager.Instance.ItemChange = 0;
            backbutton.SceneContextEnum = ContextEnum.NONE;
        }
        else {
            UpdateSizeItemMaskItem1(MaxSize);
            UpdateSizeItemMaskItem2(MaxSize);
        }

        yield return null;
        Tutorial2.Instance.OnShowMonsterDetail();
        try {
            if (MonsterIdle != null) {
                MonsterIdle.GetComponent<MeshRenderer>().enabled = true;
                AlphaMonsterAt(MonsterIdle, 0, 1f, GameDefine.TRANSITION_TIME);
            }
        }
        catch (System.Exception ex) {
            Logger.Log(ex.ToString());
        }
        yield return null;
        UnlockNewMonster();
        yield return null;
        // sau khi load xong thì mới load element
        if (effectAwake != null) {
            effectAwake.SetActive(true);
        }
    }

    /// <summary>
    /// For an owned, non-rental monster from an event quest, normal quest or friend gacha, the
    /// intro image is loaded. When CheckShowBannerIntroLimit finds no owned family with the same
    /// source type, the intro is collapsed and the family marked viewed; otherwise it stays
    /// expanded. Separately, a new monster not shown from a gacha or in watch mode is passed to
    /// MonsterService.UnlockNewMonster, and a returned record replaces the bound one.
    /// </summary>
    private void UnlockNewMonster() {
        if (!IsWatch) {
            if (UserMonster.RentalStatusType == RentalStatusTypeEnum.NONE) {
                if (UserMonster.MasterMonster.MasterMonsterFamily.SourceType == MonsterSourceTypeEnum.EVENT_QUEST ||
                    UserMonster.MasterMonster.MasterMonsterFamily.SourceType == MonsterSourceTypeEnum.NORMAL_QUEST ||
                    UserMonster.MasterMonster.MasterMonsterFamily.SourceType == MonsterSourceTypeEnum.FRIEND_GACHA) {
                    IsMyselft = true;
                    OnLoadImageIntro();
                    if (CheckShowBannerIntroLimit(UserMonster.MasterMonster.MasterMonsterFamily.Id)) {
                        IsShowButtonIntro = false;
                        UpdateShowBannerIntroLimit(UserMonster.MasterMonster.MasterMonsterFamily.Id);
                    }
                    else {
                        IsShowButtonIntro = true;
                    }
                }
            }
        }
        if (UserMonster != null && UserMonster.IsNew && !isGachaRare && !IsWatch) {
            UserMonster tempMonster = SF.Get<MonsterService>().UnlockNewMonster(UserMonster.Id);
            if (tempMonster != null) {
                UserMonster = tempMonster;
            }
        }
    }

    /// <summary>
    /// Fades only when the renderer is enabled and skeleton data is loaded; starting from 0 zeroes
    /// the skeleton alpha first so the monster does not appear at full opacity before the tween's
    /// first update.
    /// </summary>
    private void AlphaMonsterAt(GameObject go, float from, float to, float time) {
        if (go != null) {
            MeshRenderer meshRenderer = go.GetComponent<MeshRenderer>();
            SkeletonAnimation monAnim = go.GetComponent<SkeletonAnimation>();
            if (meshRenderer.enabled && monAnim.skeletonDataAsset != null) {
                if (from == 0) {
                    monAnim.skeleton.A = 0;
                }
                LeanTween.value(go, from, to, time).setOnUpdate(UpdateAlphaMD);
            }
        }
    }

    /// <summary>
    /// Tween callback: once isBack is set it stops writing alpha, and it checks MonsterIdle because
    /// the object may be gone by then.
    /// </summary>
    void UpdateAlphaMD(float val) {
        if (!isBack && MonsterIdle && MonsterIdle.GetComponent<SkeletonAnimation>() != null) {
            MonsterIdle.GetComponent<SkeletonAnimation>().skeleton.A = val;
        }
    }

    /// <summary>
    /// Hides the left panel, resets zoom and scroll, detaches escape only in MY_PAGE, and writes
    /// the favourite flag to MonsterService when IsLock differs from the stored IsFavourite. The
    /// awake effect is switched off so AfterShowDetail can switch it on next time.
    /// </summary>
    public override void BeforeHide() {
        LeftDetailInfo.alpha = 0;
        base.BeforeHide();
        if (Application.loadedLevelName == RealSceneDefine.MY_PAGE) {
            BaseRealScene.Instance.OnEscape -= BackClick;

        }
        IsZoom = false;
        scrollView.SetDefault();
        roulette.gameObject.SetActive(false);
        SceneManager.Instance.MyPageRealScene.ActiveScreenClicker(false);
        if (UserMonster.IsFavourite != IsLock) {
            monsterService.LockMonster(UserMonster.Id, IsLock);
        }
        if (effectAwake != null) {
            effectAwake.SetActive(false);
        }
    }
    /// <summary>
    /// The skeleton asset is released unless a team still uses the same AnimationId. The character
    /// transform returns to the small layout, the skeleton alpha is zeroed and its animation
    /// disabled, so the next BeforeShowDetail starts hidden until a load completes.
    /// </summary>
    public override void AfterHide() {
        base.AfterHide();
        MonsterIdle.GetComponent<MeshRenderer>().enabled = false;
        if (userMonster != null && !SF.Get<TeamService>().isMonsterInTeam(userMonster.MasterMonster.AnimationId)) {
            AssetBundleManager.Instance.clearSkeletonMonster(userMonster.MasterMonster.AnimationId);
        }
        UILoading.Show(false);
        if (characterAnimaiton.transform.position != smallImage.position) {
            characterAnimaiton.transform.position = smallImage.position;
            characterAnimaiton.transform.localScale = smallImage.localScale;
        }
        isCurrentMonster = false;
        {
            SkeletonAnimation monAnim = MonsterIdle.GetComponent<SkeletonAnimation>();
            if (monAnim.skeletonDataAsset != null) {
                monAnim.skeleton.A = 0;

            }
            monAnim.enabled = false;
        }
        this.ClearCacheImageIntro();
    }

    private void BackClick() {
        OnClickBack();
    }

    /// <summary>
    /// Guards run in order: the tutorial and a pending awake result block back, and a
    /// return-to-awakening flag wins next. Then, only while shown, a ticket gacha reached from the
    /// present box or missions returns there, a one-time diamond purchase goes to the gacha scene
    /// and clears its flag, a rare gacha result reopens its gacha, and anything else defers to the
    /// back button.
    /// </summary>
    public void OnClickBack() {
        if (isTutorial) {
            return;
        }

        if (CommonLogicManager.Instance.CheckHaveActionAwakeResult()) {
            return;
        }

        if (CommonLogicManager.Instance.IsBackToAwakeInResult) {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_AWAKE);
            return;
        }
        if (Status == ContextStatus.SHOW) {
            if (CommonLogicManager.Instance.BackFromGachaResult != ContextEnum.NONE) {
                if (masterGacha != null && masterGacha.IsForTicket) {
                    if (CommonLogicManager.Instance.BackFromGachaResult == ContextEnum.SCENE_PRESENT) {
                        SceneManager.Instance.SwitchState(CommonLogicManager.Instance.BackFromGachaResult);
                        masterGacha = null;
                        return;
                    }
                    else if (CommonLogicManager.Instance.BackFromGachaResult == ContextEnum.SCENE_MISSION) {
                        PageType pageType = PageType.PAGE_1;
                        // Maps the saved mission page status to a page type; an unmatched status
                        // keeps PAGE_1.
                        switch (CommonLogicManager.Instance.CurPageStatus) {
                        case MissionViewModel.MissionPageStatus.PageMain:
                            pageType = PageType.PAGE_1;
                            break;
                        case MissionViewModel.MissionPageStatus.PageSub:
                            pageType = PageType.PAGE_2;
                            break;
                        case MissionViewModel.MissionPageStatus.PageGuild:
                            pageType = PageType.GUILD;
                            break;
                        }
                        SceneManager.Instance.SwitchState(CommonLogicManager.Instance.BackFromGachaResult, pageType);
                        masterGacha = null;
                        return;
                    }
                }
            }

            if (!CommonLogicManager.Instance.isOneTimeBuyDiamond) {
                // isBack is set before switching so running zoom and fade tweens stop touching the
                // monster.
                isBack = true;
                if (isGachaRare && masterGacha != null) {
                    SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_GACHA, masterGacha, masterGacha.Price, 1);
                    masterGacha = null;
                }
                else {
                    backbutton.OnClickBack();

                }
            }
            else {
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_GACHA);
                CommonLogicManager.Instance.isOneTimeBuyDiamond = false;
            }
        }
    }

    /// <summary>
    /// Ignored while the skill lock overlay is active in the hierarchy or during the tutorial.
    /// isCurrentMonster is passed to the dialog as false on the first open after a show and true on
    /// later ones, until PassParams or AfterHide clear it.
    /// </summary>
    public void ShowSkill() {
        if (lockSkill.activeInHierarchy) {
            return;
        }
        if (isTutorial) {
            return;
        }
        if (!isShowDialogSkill) {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MONSTER_ACTIVE_SKILL, DialogContext.CreateCallBacks(new BaseContext.Callback(OnClickCloseShowSkill)), UserMonster, IsShowSkillBtn, isCurrentMonster);
        }
        isCurrentMonster = true;
    }

    public void OnClickCloseShowSkill(params object[] args) {
        this.isShowDialogSkill = false;
    }

    /// <summary>
    /// Slides the idle monster to its resting offset in 0.2 seconds; ActionZoom reuses it when
    /// zooming out.
    /// </summary>
    private void CalcPos() {
        if (MonsterIdle != null) {
            LeanTween.moveLocal(MonsterIdle, new Vector3(-1.8f, 0, 0), 0.2f);
        }
    }

    /// <summary>
    /// Zoom is accepted only after the skeleton loaded, the roulette is ready and no zoom is
    /// already running.
    /// </summary>
    public void ButtonZoom() {
        if (_isLoadAnimationDone) {
            if (!isActionZoom && _isReadyShow) {
                if (MonsterIdle != null) {
                    StartCoroutine("ActionZoom");
                }
            }
        }
    }

    /// <summary>
    /// isActionZoom stays true for the whole animation so taps in between are dropped. Zooming in
    /// sets IsZoom at the start, moves and scales the character to largImage, then centres the
    /// monster; zooming out reverses to smallImage and clears IsZoom only at the end. The final
    /// repositioning step is skipped once isBack is set.
    /// </summary>
    private IEnumerator ActionZoom() {
        isActionZoom = true;

        if (IsZoom == false) {
            if (MonsterIdle != null && characterAnimaiton != null) {
                IsZoom = true;
                LeanTween.moveLocal(MonsterIdle, new Vector3(0.05f, -0.1f, 0), 0.5f);
                LeanTween.scale(characterAnimaiton, largImage.localScale, 0.5f);
                LeanTween.moveLocal(characterAnimaiton, largImage.localPosition, 0.5f);

                yield return new WaitForSeconds(0.5f);
                if (!isBack) {
                    LeanTween.moveLocal(MonsterIdle, Vector3.zero, 0.2f);
                    yield return new WaitForSeconds(0.2f);
                }
            }
        }
        else {
            if (MonsterIdle != null && characterAnimaiton != null) {
                LeanTween.scale(characterAnimaiton, smallImage.localScale, 0.5f);
                LeanTween.moveLocal(characterAnimaiton, smallImage.localPosition, 0.5f);
                LeanTween.moveLocal(MonsterIdle, new Vector3(-1.85f, 0.1f, 0), 0.5f);

                yield return new WaitForSeconds(0.5f);
                if (!isBack) {
                    CalcPos();
                    yield return new WaitForSeconds(0.2f);
                }
                IsZoom = false;
            }
        }

        isActionZoom = false;
    }

    /// <summary>
    /// Fills derived display data: a full bar for max-level monsters, the personality text
    /// constant, the state-tolerance list and the rental layout. A PersonalityType outside the
    /// listed cases leaves PersonalType unchanged.
    /// </summary>
    public void RarityUI() {
        if (UserMonster == null) {
            return;
        }
        if (UserMonster.IsMaxLevel) {
            slider.value = 1;
        }

        switch (UserMonster.PersonalityType) {
        case PersonalityTypeEnum.AWATENVOU:
            PersonalType = GameDefine.AWATENVOU;
            break;
        case PersonalityTypeEnum.BRAVERY:
            PersonalType = GameDefine.BRAVERY;
            break;
        case PersonalityTypeEnum.CALM:
            PersonalType = GameDefine.CALM;
            break;
        case PersonalityTypeEnum.CAREFREE:
            PersonalType = GameDefine.CAREFREE;
            break;
        case PersonalityTypeEnum.GENTLE:
            PersonalType = GameDefine.GENTLE;
            break;
        case PersonalityTypeEnum.IMPATIENT:
            PersonalType = GameDefine.IMPATIENT;
            break;
        case PersonalityTypeEnum.NONE:
            PersonalType = GameDefine.NONNE;
            break;
        case PersonalityTypeEnum.OBEDIENT:
            PersonalType = GameDefine.OBEDIENT;
            break;
        case PersonalityTypeEnum.RECKLESSNESS:
            PersonalType = GameDefine.RECKLESSNESS;
            break;
        case PersonalityTypeEnum.SLY:
            PersonalType = GameDefine.SLY;
            break;
        case PersonalityTypeEnum.STUBBORNNESS:
            PersonalType = GameDefine.STUBBORNNESS;
            break;
        case PersonalityTypeEnum.TIMIDITY:
            PersonalType = GameDefine.TIMIDITY;
            break;
        }

        listEffectSkillTolerance.Clear();
        if (UserMonster.PassiveSkill != null && UserMonster.PassiveSkill.ListMasterPassiveEffect != null && userMonster.PassiveSkill.ListMasterPassiveEffect.Count > 0) {
            foreach (MasterPassiveEffect item in userMonster.PassiveSkill.ListMasterPassiveEffect) {
                // Only STATE_TOLERANCE effects with a status and an empty ConditionList are
                // listed, so conditional tolerances are left out.
                if (item.EffectType == PassiveEffectTypeEnum.STATE_TOLERANCE && item.StatusType != StatusTypeEnum.NONE && item.ConditionList.Count == 0) {
                    listEffectSkillTolerance.Add(item);
                }
            }
        }

        // The rental layout replaces the flags chosen in PassParams, since this runs later from
        // BeforeShowDetail.
        if (UserMonster.RentalStatusType == RentalStatusTypeEnum.BE_RENTAL) {
            MonsterBeRentalDetail();
        }
        else if (UserMonster.RentalStatusType == RentalStatusTypeEnum.RENTAL) {
            MonsterRentDetail();
        }
    }

    /// <summary>
    /// Layout for a monster lent to others: watch-only, every action hidden, RentalNone true.
    /// </summary>
    public void MonsterBeRentalDetail() {
        IsWatch = true;
        IsShowSkillBtn = false;
        backbutton.SceneContextEnum = ContextEnum.NONE;
        RentalNone = true;
        IsShowStrengthenBtn = false;
        IsShowFusionBtn = false;
        IsShowRebirthBtn = false;
        IsShowEvoBtn = false;
        IsShowRecommendArea = false;
    }

    /// <summary>
    /// Layout for a borrowed monster: actions hidden but not watch-only, and RentalNone false;
    /// OnClickLockMonster then routes to the return dialog.
    /// </summary>
    public void MonsterRentDetail() {
        IsShowSkillBtn = false;
        IsShowStrengthenBtn = false;
        IsShowFusionBtn = false;
        IsShowEvoBtn = false;
        IsShowRebirthBtn = false;
        backbutton.SceneContextEnum = ContextEnum.NONE;
        RentalNone = false;
        IsShowRecommendArea = false;
    }

    /// <summary>
    /// True under V2 when either VER2_12 or VER2_13 fails CheckUnlockState with the second argument
    /// true; the first failure returns at once. Without V2 it is false.
    /// </summary>
    public bool IsInForcePushMission() {
        if (VersionControl.IsApplyPushMissionV2) {
            List<string> missionIds = new List<string>() {
                GameDefine.MISSION_VER2_12,
                GameDefine.MISSION_VER2_13
            };
            for (int i = 0; i < missionIds.Count; i++) {
                if (!missionService.CheckUnlockState(missionIds[i], true)) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Toggles the local favourite flag only for an owned, non-rental monster outside watch mode;
    /// the change reaches MonsterService later, in BeforeHide or OnStrengthenClick. A borrowed
    /// monster opens the return dialog instead, and a permanently locked one is forced back to
    /// locked with a message.
    /// </summary>
    public void OnClickLockMonster() {
        if (!IsWatch) {
            if (UserMonster.RentalStatusType == RentalStatusTypeEnum.NONE) {
                IsLock = !IsLock;
            }
        }
        if (UserMonster.RentalStatusType == RentalStatusTypeEnum.RENTAL) {
            OnClickForReturn();
        }
        if (UserMonster.IsLocked) {
            IsLock = true;
            SceneManager.Instance.ShowMessageDialog(GameDefine.MONSTER_LOCK_FOREVER_MESSAGE);
        }
    }

    /// <summary>
    /// Keeps the current rental in userRental for ReturnMonster. The returnable time is RentalDate
    /// plus RentalExpireTime times 1000; under 60 remaining minutes the text uses minutes,
    /// otherwise whole hours by integer division, e.g. 130 minutes shows 2.
    /// </summary>
    public void OnClickForReturn() {
        userRental = SF.Get<RentalService>().GetUserRetalIsRental();
        if (userRental != null && UserMonster != null) {
            int rentalExpireTime = CRUDFactory.GetCRUDByModel<MasterAppSetting>().FindOne().RentalExpireTime;
            long timeCanReturn = (long)userRental.RentalDate + rentalExpireTime * 1000;
            int timeMinutesRemain = TimeHelper.RemainFullMinutesRental(timeCanReturn);

            string timeRemain;
            if (timeMinutesRemain < 60) {
                timeRemain = string.Format(GameDefine.MINUTE2, timeMinutesRemain);
            }
            else {
                timeRemain = string.Format(GameDefine.HOUR2, timeMinutesRemain / 60);
            }
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MONSTER_RENTAL_MONSTER_RETURN,
                DialogContext.CreateCallBacks(new BaseContext.Callback(OnClickYes), new BaseContext.Callback(OnClickNo)), UserMonster, timeRemain);
        }
    }

    public void OnClickYes(params object[] args) {
        ReturnMonster();
    }

    /// <summary>
    /// Sends the release request for the stored rental; SelectCallBackFunct handles the reply.
    /// </summary>
    private void ReturnMonster() {
        if (userRental != null) {
            SF.Get<RentalService>().Release(userRental.Id, userRental.Serialize(), SelectCallBackFunct);
        }
    }

    public void OnClickNo(params object[] args) {

    }

    /// <summary>
    /// Hides the loading indicator for any reply; only a SUCCESS result leaves the screen and sets
    /// the RETURN_BY_HAND auto-return value.
    /// </summary>
    private void SelectCallBackFunct(RentalService.RentalServiceResult result) {
        RentalService.RentalServiceResult rentalResult = result;
        SceneManager.Instance.HideLoading();
        if (result != null && rentalResult.result == BusinessResult.SUCCESS) {
            this.backbutton.OnClickBack();
            SF.Get<RentalService>().SetAutoReturnRental(GameDefine.RETURN_BY_HAND);
        }
    }

    public void OnShowMonsterArea() {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MATERIAL_DETAIL, null, true, userMonster.MasterMonster);
    }

    /// <summary>
    /// Pending favourite changes are saved and the bound copy updated first, because this handler
    /// leaves the screen. A max-level monster needs confirmation, with OnSubmit continuing to the
    /// same strengthen scene.
    /// </summary>
    public void OnStrengthenClick() {
        if (UserMonster.IsFavourite != IsLock) {
            monsterService.LockMonster(UserMonster.Id, IsLock);
            UserMonster.IsFavourite = IsLock;
        }
        if (!userMonster.IsMaxLevel) {
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_STRENGTHEN_INFO, StrengthenInfoViewModel.StrengthenInfoState.MonsterDetails, this.userMonster);
        }
        else {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_STRENGTHEN_CONFIRM,
                DialogContext.CreateCallBacks(new BaseContext.Callback(this.OnSubmit), new BaseContext.Callback(this.OnCancel)), this.userMonster);
        }
    }

    public void OnSubmit(params object[] args) {
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_STRENGTHEN_INFO, StrengthenInfoViewModel.StrengthenInfoState.MonsterDetails, this.userMonster);
    }

    public void OnCancel(params object[] args) {

    }

    /// <summary>
    /// Header and footer modules are hidden while this screen is shown.
    /// </summary>
    public override List<ContextEnum> HideModules() {
        return new List<ContextEnum>() {
            ContextEnum.MODULE_HEADER,
            ContextEnum.MODULE_FOOTER
        };
    }

    /// <summary>
    /// Opens the fusion detail dialog for the resolved record's master monster Id.
    /// </summary>
    public void OnFindMonsterFusionClick() {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_FUSION_DETAIL, null, userMonsterTemp.MasterMonster.Id);
    }

    /// <summary>
    /// Only turns buttons on: PassParams already hid them, so a monster without evolution or fusion
    /// targets keeps them hidden. Rarity SIX and above shows rebirth, compared by enum order.
    /// </summary>
    public void CheckEvoFusionRebirthMonster() {
        if (UserMonster != null) {
            if (UserMonster.MonsterEvoReceive != null || UserMonster.MonsterTransformEvoReceive != null) {
                IsShowEvoBtn = true;
            }
            if (UserMonster.MonsterFusionReceive != null || UserMonster.MonsterTransformFusionReceive != null) {
                IsShowFusionBtn = true;
            }
            if (UserMonster.MasterMonster.RarityType >= RarityTypeEnum.SIX) {
                IsShowRebirthBtn = true;
            }
        }
    }

    /// <summary>
    /// Opens the evolution scene limited to evolution, repeating the test that made the button
    /// visible.
    /// </summary>
    public void OnEvolutionClick() {
        if (UserMonster != null) {
            if (UserMonster.MonsterEvoReceive != null || UserMonster.MonsterTransformEvoReceive != null) {
                SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_EVOLUTION_ACTION, UserMonster, EvolutionViewModel.EvoBoxType.EvoOnly);
            }
        }
    }
    /// <summary>
    /// Opens the same scene limited to fusion, under the fusion visibility test.
    /// </summary>
    public void OnFusionClick() {
        if (UserMonster != null) {
            if (UserMonster.MonsterFusionReceive != null || UserMonster.MonsterTransformFusionReceive != null) {
                SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_EVOLUTION_ACTION, UserMonster, EvolutionViewModel.EvoBoxType.FusionOnly);
            }
        }
    }

    public void OnRebirthClick() {
        if (UserMonster != null) {
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_REBIRTH_INFO, UserMonster);
        }
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        btnEvo = null;
        btnFusion = null;
        btnRebirth = null;
        btnStrengthen = null;
    }

    /// <summary>
    /// Explains the evolution block by naming the VER2_12 mission; nothing happens while
    /// name_mission_12 is empty.
    /// </summary>
    public void OnBlockEvoClick() {
        if (!string.IsNullOrEmpty(name_mission_12)) {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MESSAGE_PUSH_MISSION, null,
                GameDefine.BLOCK_EVOLUTION_DETAIL_TITLE,
                string.Format(GameDefine.BLOCK_EDIT_TEAM_MSG, name_mission_12),
                SF.Get<MissionService>().FindById(GameDefine.MISSION_VER2_12));
        }
    }

    /// <summary>
    /// Same for rebirth, but the VER2_13 title is read fresh instead of from a field.
    /// </summary>
    public void OnBlockRebirthClick() {
        string rebirthString = null;

        UserMission mission_13 = missionService.GetUserMission(GameDefine.MISSION_VER2_13);
        if (mission_13 != null && mission_13.StatusType != MissionStatusTypeEnum.NONE) {
            rebirthString = mission_13.MasterMission.PopupStartTitle;
        }

        if (!string.IsNullOrEmpty(rebirthString)) {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MESSAGE_PUSH_MISSION, null,
                GameDefine.BLOCK_REBIRTH_TITLE, string.Format(GameDefine.BLOCK_EDIT_TEAM_MSG, rebirthString), SF.Get<MissionService>().FindById(GameDefine.MISSION_VER2_13));
        }
    }

    /// <summary>
    /// Shows the fusion block message only under V2 while CheckBtnFusion has flagged the special
    /// area as started.
    /// </summary>
    public void OnBlockFusionClick() {
        if (VersionControl.IsApplyPushMissionV2 && isBlockFusion) {
            SceneManager.Instance.ShowMessageDialog(GameDefine.BLOCK_FUSION_TITLE_NEW_PUSH_MISSION,
                string.Format(GameDefine.BLOCK_FUSION_MSG_NEW_PUSH_MISSION, CommonLogicManager.Instance.Event_Init_Name));
        }
    }

    /// <summary>
    /// Under V2 a COMPLETED or VIEWED VER2_13 mission disables this dialog; otherwise it opens for
    /// the stored RecommendArea in killer-monster mode.
    /// </summary>
    public void OnAreaRecommendClick() {
        if (VersionControl.IsApplyPushMissionV2) {
            UserMission mission = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_VER2_13);
            if (mission != null) {
                if (mission.StatusType == MissionStatusTypeEnum.COMPLETED || mission.StatusType == MissionStatusTypeEnum.VIEWED) {
                    return;
                }
            }
        }
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MATERIAL_DETAIL, null, RecommendArea, true, AreaDetailTypeEnum.KILLER_MONSTER, this.UserMonster);
    }

    /// <summary>
    /// The how-to-get and max-param locks depend on the VER2_13 mission, not on the value set.
    /// Under V2 they unlock only when that mission exists with status NONE, and a missing record
    /// locks both. Without V2 both stay unlocked.
    /// </summary>
    public bool IsEventMonster {
        get { return _isEventMonster; }
        set {
            _isEventMonster = value;
            if (VersionControl.IsApplyPushMissionV2) {
                UserMission mission = missionService.GetUserMission(GameDefine.MISSION_VER2_13);
                if (mission != null && mission.StatusType == MissionStatusTypeEnum.NONE) {
                    this.IsLockHowToGetMonster = false;
                    this.IsLockMaxParam = false;
                }
                else {
                    this.IsLockHowToGetMonster = true;
                    this.IsLockMaxParam = true;
                }
            }
            else {
                this.IsLockHowToGetMonster = false;
                this.IsLockMaxParam = false;
            }
            NotifyProperty("IsEventMonster", _isEventMonster);
        }
    }

    public bool IsLockHowToGetMonster {
        get { return _isLockHowToGetMonster; }
        set {
            _isLockHowToGetMonster = value;
            NotifyProperty("IsLockHowToGetMonster", _isLockHowToGetMonster);
        }
    }

    public bool IsLockMaxParam {
        get { return _isLockMaxParam; }
        set {
            _isLockMaxParam = value;
            NotifyProperty("IsLockMaxParam", _isLockMaxParam);
        }
    }

    /// <summary>
    /// Blocked during the tutorial or while locked; the dialog receives GetOriginalMonster rather
    /// than the current form.
    /// </summary>
    public void OnClickShowMaxParam() {
        if (isTutorial || IsLockMaxParam) {
            return;
        }
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_FULL_LIMIT_INFO, null, GetOriginalMonster());
    }

    /// <summary>
    /// Each source type leads somewhere different: event quests to the material dialog, MONPASS and
    /// FRIEND_GACHA to confirm dialogs whose callbacks are ShowMonspass and OnClick, normal quests
    /// to a quest area.
    /// </summary>
    public void OnClickShowHowToGetMonster() {
        if (isTutorial || IsLockHowToGetMonster) {
            return;
        }
        if (userMonsterTemp.MasterMonster.MasterMonsterFamily.SourceType == MonsterSourceTypeEnum.EVENT_QUEST) {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MATERIAL_DETAIL, null, true, userMonsterTemp.MasterMonster);
        }

        else if (userMonsterTemp.MasterMonster.MasterMonsterFamily.SourceType == MonsterSourceTypeEnum.MONPASS) {
            SceneManager.Instance.ShowConfirmDialog(GameDefine.MON_PASS_TITLE, GameDefine.MON_PASS_CONTENT, new BaseContext.Callback(this.ShowMonspass), null);
        }

        else if (userMonsterTemp.MasterMonster.MasterMonsterFamily.SourceType == MonsterSourceTypeEnum.FRIEND_GACHA) {
            SceneManager.Instance.ShowConfirmDialog(GameDefine.FREE_GACHA_TITLE, GameDefine.FREE_GACHA_CONTENT, new BaseContext.Callback(this.OnClick), null);
        }

        else if (userMonsterTemp.MasterMonster.MasterMonsterFamily.SourceType == MonsterSourceTypeEnum.NORMAL_QUEST) {
            // For normal quests AreaService picks an area from AreaList; when it returns none, the
            // first listed area is looked up only to show the DIS_NORMAN_QUEST message with its
            // title, and no stage move is offered.
            if (userMonsterTemp.MasterMonster.AreaList != null) {
                if (userMonsterTemp.MasterMonster.AreaList.Count > 0) {
                    UserArea = SF.Get<AreaService>().GetAreaNormanQuest(userMonsterTemp.MasterMonster.AreaList);
                    if (UserArea != null) {
                        SceneManager.Instance.ShowConfirmDialog(string.Format(GameDefine.NORMAN_QUEST_TITLE, UserArea.MasterArea.Title), GameDefine.NORMAN_QUEST_CONTENT, new BaseContext.Callback(OnClickMoveToStage), null);
                    }
                    else {
                        UserArea = CRUDFactory.GetUserCRUDByModel<UserArea>().FindById(userMonsterTemp.MasterMonster.AreaList[0].Id);
                        if (UserArea != null) {
                            SceneManager.Instance.ShowMessageDialog(string.Format(GameDefine.DIS_NORMAN_QUEST_TITLE, UserArea.MasterArea.Title), GameDefine.DIS_NORMAN_QUEST_CONTENT);

                        }
                    }

                }
            }
        }
    }

    /// <summary>
    /// Gates run in order and each stops the move: full monster box, full skill box, locked area
    /// (the lock-feature message takes precedence over the V2 one), rank limit, and a non-NORMAL
    /// area while VER2_13 is pending. A valid area then opens a dialog chosen from LimitType,
    /// IsSingle and LimitGuest; a failed validation shows the expired message.
    /// </summary>
    public void OnClickMoveToStage(params object[] args) {
        if (UserArea != null) {
            if (SF.Get<UserInfoService>().isMonsterBoxFull()) {
                SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_FULL_MONSTER_BOX);
                return;
            }

            if (SF.Get<UserInfoService>().isSkillBoxFull()) {
                SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_FULL_SKILL_BOX);
                return;
            }

            if (UserArea.IsLocked) {
                if (VersionControl.IsApplyLockFeature || VersionControl.IsApplyPushMissionV2) {
                    if (VersionControl.IsApplyLockFeature) {
                        SceneManager.Instance.ShowForceMessageDialog(GameDefine.LOCK_AREA_LIST, GameDefine.BLOCK_PVP_MAX_LEVEL_MSG);
                    }
                    else if (VersionControl.IsApplyPushMissionV2) {
                        SceneManager.Instance.ShowForceMessageDialog(GameDefine.BLOCK_EVENT_VERYHARD,
                            string.Format(GameDefine.BLOCK_EVENT_VERYHARD_MSG, CommonLogicManager.Instance.Event_Init_Name));
                    }
                    return;
                }
            }
            if (UserArea.IsLimitRank) {
                SceneManager.Instance.ShowForceMessageDialog(GameDefine.LIMIT_RANK_TITLE,
                    string.Format(GameDefine.LIMIT_RANK_MSG, UserArea.LimitRankInStage));
                return;
            }
            if (UserArea.MasterArea.AreaType != AreaTypeEnum.NORMAL && VersionControl.IsApplyPushMissionV2) {
                UserMission mission = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_VER2_13);
                if (mission != null && mission.StatusType != MissionStatusTypeEnum.NONE) {
                    SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_MESSAGE_PUSH_MISSION, null,
                        GameDefine.BLOCK_EVENT_MISSION_13,
                        GameDefine.BLOCK_EVENT_MISSION_13_MSG, mission.MasterMission);
                    return;
                }
            }
            BusinessResult validateResult = areaService.ValidateArea(UserArea.Id);
            if (validateResult.result == BusinessResult.SUCCESS) {
                // Example: LimitType MULTI with LimitGuest 1 takes the two-player message;
                // LimitGuest 3 falls to the multi-only message. Any other LimitType without
                // IsSingle reaches the free-choice dialog.
                if (UserArea.MasterArea.LimitType == LimitType.SINGLE || UserArea.MasterArea.IsSingle) {
                    SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_QUEST_CONFIRM, DialogContext.CreateCallBacks(new BaseContext.Callback(this.OnSelectSingle), new BaseContext.Callback(this.OnCloseSelectType)), GameDefine.SINGLE_QUEST_ONLY_MESSAGE);
                }
                else if (UserArea.MasterArea.LimitType == LimitType.MULTI && UserArea.MasterArea.LimitGuest == 1) {
                    SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_QUEST_CONFIRM, DialogContext.CreateCallBacks(new BaseContext.Callback(this.OnSelectMulti), new BaseContext.Callback(this.OnCloseSelectType)), GameDefine.QUEST_TWO_PLAYER_MESSAGE);
                }
                else if (UserArea.MasterArea.LimitType == LimitType.MULTI) {
                    SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_QUEST_CONFIRM, DialogContext.CreateCallBacks(new BaseContext.Callback(this.OnSelectMulti), new BaseContext.Callback(this.OnCloseSelectType)), GameDefine.MULTI_QUEST_ONLY_MESSAGE);
                }
                else {
                    // Callback order for the choice dialog is close, single, multi.
                    SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_SELECT_TYPE_QUEST, DialogContext.CreateCallBacks(new BaseContext.Callback(this.OnCloseSelectType), new BaseContext.Callback(this.OnSelectSingle), new BaseContext.Callback(this.OnSelectMulti)));
                }
            }
            else {
                SceneManager.Instance.ShowForceMessageDialog(GameDefine.EXPIRED_AREA);
            }
        }
    }

    public void OnCloseSelectType(params object[] args) {
    }

    public void OnSelectSingle(params object[] args) {
        CheckNormalArea();
    }

    /// <summary>
    /// Routes the single-player choice by area type; types other than NORMAL, TICKET and EVENT,
    /// including SPECIAL, go to the material quest pool.
    /// </summary>
    public void CheckNormalArea() {
        if (UserArea.MasterArea.AreaType == AreaTypeEnum.NORMAL) {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_NORMAL_QUEST_AREA_NEW, UserArea);
        }
        else if (UserArea.MasterArea.AreaType == AreaTypeEnum.TICKET) {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_TICKET_NEW, UserArea);
        }
        else if (UserArea.MasterArea.AreaType == AreaTypeEnum.EVENT) {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_EVENT_QUEST, UserArea);
        }
        else {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_MATERIAL_QUEST_POOL, UserArea);
        }
    }
    /// <summary>
    /// Unlike CheckNormalArea, SPECIAL areas join EVENT in the multi event scene here.
    /// </summary>
    public void CheckMultiArea() {
        if (UserArea.MasterArea.AreaType == AreaTypeEnum.NORMAL) {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_NORMAL, MultiType.EVERYONE, UserArea);
        }
        else if (UserArea.MasterArea.AreaType == AreaTypeEnum.TICKET) {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_TICKET, MultiType.EVERYONE, UserArea);
        }
        else if (UserArea.MasterArea.AreaType == AreaTypeEnum.EVENT || UserArea.MasterArea.AreaType == AreaTypeEnum.SPECIAL) {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_EVENT, MultiType.EVERYONE, UserArea);
        }
        else {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_MATERIAL_POOL, MultiType.EVERYONE, UserArea);
        }
    }
    public void OnSelectMulti(params object[] args) {
        CheckMultiArea();
    }
    /// <summary>
    /// Delegates to the My Page banner click when that view model exists in the scene; otherwise
    /// nothing happens.
    /// </summary>
    private void ShowMonspass(params object[] args) {
        MypageViewModel vm = GameObject.FindObjectOfType<MypageViewModel>();
        if (vm != null) {
            vm.OnCurrentBannerClick();
        }
    }

    /// <summary>
    /// Opens the first available gacha of type FRIEND_GACHA; with none available nothing happens.
    /// </summary>
    public void OnClick(params object[] args) {
        List<MasterGacha> listGacha = SF.Get<GachaService>().GetAllGachaAvailable();
        if (listGacha != null && listGacha.Count > 0) {
            for (int i = 0; i < listGacha.Count; i++) {
                if (listGacha[i].GachaType == GachaTypeEnum.FRIEND_GACHA) {
                    SceneManager.Instance.SwitchState(ContextEnum.SCENE_GACHA, listGacha[i].Id);
                    break;
                }
            }
        }
    }
    /// <summary>
    /// When the record has no further evolution target, returns the first master monster in
    /// GetListAll order whose evolution or fusion produces the current form; otherwise, or with no
    /// match, the current master monster. Example: a final form B produced by A's EvolutionObj
    /// returns A.
    /// </summary>
    private MasterMonster GetOriginalMonster() {
        MasterMonster masterMonsterOld = userMonsterTemp.MasterMonster;
        if (userMonsterTemp.MonsterEvoReceive == null) {
            List<MasterMonster> listAll = CRUDFactory.GetCRUDByModel<MasterMonster>().GetListAll();
            if (listAll != null && listAll.Count > 0) {
                for (int i = 0; i < listAll.Count; i++) {
                    if (listAll[i].EvolutionObj.MonsterId == masterMonsterOld.Id
                        || listAll[i].FusionObj.MonsterId == masterMonsterOld.Id) {
                        masterMonsterOld = listAll[i];
                        break;
                    }
                }
            }
        }
        return masterMonsterOld;
    }

    public bool IsMyselft {
        get { return _isMyselft; }
        set {
            _isMyselft = value;
            NotifyProperty("IsMyselft", _isMyselft);
        }
    }

    public bool IsShowButtonIntro {
        get { return _isShowButtonIntro; }
        set {
            _isShowButtonIntro = value;
            NotifyProperty("IsShowButtonIntro", _isShowButtonIntro);
        }
    }

    /// <summary>
    /// Toggles the intro banner outside the tutorial.
    /// </summary>
    public void OnClickButton() {
        if (isTutorial) {
            return;
        }
        IsShowButtonIntro = !IsShowButtonIntro;
    }

    /// <summary>
    /// Hides the intro image, then either loads its sprite through TextureTipManager or, if a
    /// sprite is already set, shows it at once. An empty configured name leaves it hidden.
    /// </summary>
    public void OnLoadImageIntro() {
        ImageIntro = SF.Get<MasterAppSettingService>().GetConfig<CommonResource>().IntroduceLimitMonsterDetail;

        imageIntro.color = new Color(imageIntro.color.r, imageIntro.color.g, imageIntro.color.b, 0f);
        if (!string.IsNullOrEmpty(ImageIntro)) {
            if (imageIntro.sprite == null) {
                TextureTipManager.Instance.LoadResourceToSprite(ImageIntro, LoadImageIntro);
            }
            else {
                imageIntro.color = new Color(imageIntro.color.r, imageIntro.color.g, imageIntro.color.b, 1f);
            }

        }
    }

    /// <summary>
    /// Load callback: a null sprite leaves the image hidden; otherwise it is revealed by
    /// WaiteAlphaImage after DELAY_SHOW_ANIM seconds.
    /// </summary>
    public void LoadImageIntro(Sprite sprite) {
        if (sprite != null) {
            imageIntro.sprite = sprite;
            StartCoroutine("WaiteAlphaImage");
        }
    }

    IEnumerator WaiteAlphaImage() {
        yield return new WaitForSeconds(DELAY_SHOW_ANIM);
        imageIntro.color = new Color(imageIntro.color.r, imageIntro.color.g, imageIntro.color.b, 1f);
    }

    /// <summary>
    /// Called from AfterHide: frees the cached texture by name and hides the image. The sprite
    /// reference is kept, so the next OnLoadImageIntro shows it without reloading.
    /// </summary>
    public void ClearCacheImageIntro() {
        if (!string.IsNullOrEmpty(ImageIntro)) {
            TextureTipManager.Instance.ClearCacheById(ImageIntro);
        }
        imageIntro.color = new Color(imageIntro.color.r, imageIntro.color.g, imageIntro.color.b, 0f);
    }

    /// <summary>
    /// Returns true only when none of the user's families shares a source type with FamilyId's
    /// family; any match gives false, and the loop checks every entry anyway. An empty or missing
    /// list, or an unknown FamilyId, also gives true.
    /// </summary>
    public bool CheckShowBannerIntroLimit(string FamilyId) {
        bool ShowBanner = true;

        // get list userfamily
        List<UserFamily> ListUserFamily = SF.Get<FamilyService>().GetListUserFamily();

        MasterMonsterFamily tempFamily = CRUDFactory.GetCRUDByModel<MasterMonsterFamily>().FindById(FamilyId);

        if (ListUserFamily != null && ListUserFamily.Count > 0 && tempFamily != null) {
            for (int i = 0; i < ListUserFamily.Count; i++) {
                MasterMonsterFamily userFamily = CRUDFactory.GetCRUDByModel<MasterMonsterFamily>().FindById(ListUserFamily[i].Id);
                // check if have family is same source then dn't show
                if (userFamily != null && userFamily.SourceType == tempFamily.SourceType)
                    ShowBanner = false;
            }
        }

        return ShowBanner;
    }

    /// <summary>
    /// Records the family as viewed through FamilyService.
    /// </summary>
    public void UpdateShowBannerIntroLimit(string FamilyId) {
        SF.Get<FamilyService>().SetViewedFamily(FamilyId);
    }

    /// <summary>
    /// Mode markers read by PassParams at args[1] for two or three arguments and at args[2] for
    /// four.
    /// </summary>
    public enum DetailType {
        NONE,
        MATERIAL,
        OTHER,
        RARE,
        //này là sau khi gacha ra, rồi bấm detail
        GACHARESULT
    }

    /// <summary>
    /// Shows the awake badge when Awake &gt; 0. The existing effect is kept only when it was built
    /// for the same AttributeType, stored as its name, and an effect is configured; otherwise it is
    /// destroyed and, if an effect name exists, the prefab is loaded asynchronously. The prefab is
    /// deactivated before Instantiate so the copy starts hidden until AfterShowDetail enables it,
    /// and every particle system, inactive ones included, gets a ParticalScaling component.
    /// </summary>
    public void CheckAwakeInfo() {
        AwakeInfoGO.SetActive(userMonsterTemp.Awake > 0);
        awakeLevel.text = userMonsterTemp.Awake.ToString();

        string effect = SF.Get<AwakeService>().GetEffectAwake(userMonsterTemp);
        if (effectAwake == null || effectAwake.name != userMonsterTemp.AttributeType.ToString() || string.IsNullOrEmpty(effect)) {
            if (effectAwake != null) {
                GameObject.Destroy(effectAwake);
            }
            if (!string.IsNullOrEmpty(effect)) {
                AssetBundleManager.Instance.LoadPrefab(effect, (go) => {
                    if (go != null) {
                        go.SetActive(false);
                        effectAwake = Instantiate(go);
                        effectAwake.name = userMonsterTemp.AttributeType.ToString();

                        effectAwake.transform.SetParent(effectRoot, false);
                        effectAwake.transform.localPosition = new Vector3(0f, 0.35f, 0f);
                        effectAwake.transform.localRotation = Quaternion.Euler(new Vector3(345f, 0f, 0f));
                        effectAwake.transform.localScale = new Vector3(1.2f, 1f, 1f);

                        var particlesGet = effectAwake.GetComponentsInChildren<ParticleSystem>(true);
                        foreach (var item in particlesGet) {
                            item.gameObject.AddComponent<ParticalScaling>();
                        }
                    }
                });
            }
        }
    }
}
