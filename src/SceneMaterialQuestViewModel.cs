/*
 * Drives a scene that lists material-quest areas and, when one is tapped, expands that area in
 * place to show its stages. Tapping a stage runs a chain of checks that ends in the
 * helper-selection scene (single play) or the multi-host team scene. PassParams rebuilds the area
 * icons through ResetScene and reads the opening area and mode from its arguments. BeforeShow and
 * WaitForInit then wait a few frames before marking loading done and placing guide arrows for a
 * highlighted guerrilla area. Opening and closing the stage list is gated by IsDoneAnim, which the
 * list's tween callback OnExpandComplete sets again. While the scene is visible, a repeating
 * coroutine makes the area and stage icons blink.
 */
using UnityEngine;
using Foundation.Databinding.Model;
using Foundation.Databinding.Components;
using System.Collections.Generic;
using System.Collections;
using AppData;
using UnityEngine.UI;

/// <summary>
/// Bound properties raise NotifyProperty so UI bindings refresh. IsShowStage, IsShowNotify and
/// ShowbtnDetails instead switch GameObjects directly through setActiveGO.
/// </summary>
public class SceneMaterialQuestViewModel : SceneContext
{
    public bool IsSelectArea
    {
        get
        {
            return _isSelectArea;
        }

        set
        {
            this._isSelectArea = value;
            this.NotifyProperty("IsSelectArea", value);
        }
    }

    public bool IsShowRecommendChar
    {
        get
        {
            return _isShowRecommendChar;
        }

        set
        {
            this._isShowRecommendChar = value;
            this.NotifyProperty("IsShowRecommendChar", value);
        }
    }

    /// <summary>
    /// Sends no notification. It toggles the blocking object and hides the stage scroll rect by
    /// squashing its X scale to zero rather than deactivating it, so the rect stays in place for
    /// later tweens.
    /// </summary>
    public bool IsShowStage
    {
        get
        {
            return _isShowStage;
        }
        set
        {
            this._isShowStage = value;
            setActiveGO(BlockGO, value);
            if (value == true)
            {
                ScrollRectStage.transform.localScale = Vector3.one;
            }
            else
            {
                ScrollRectStage.transform.localScale = new Vector3(0, 1, 1);
            }
        }
    }

    /// <summary>
    /// Set by area clicks, detail and recommend taps, and PassParams. Many handlers read MasterArea
    /// and Id from it without a null check, so it must be set before they run.
    /// </summary>
    public UserArea CurSelectArea
    {
        get
        {
            return this._curSelectArea;
        }

        set
        {
            this._curSelectArea = value;
            this.NotifyProperty("CurSelectArea", value);
        }
    }

    public bool IsShowScrollBar
    {
        get
        {
            return _isShowScrollBar;
        }
        set
        {
            this._isShowScrollBar = value;
            this.NotifyProperty("IsShowScrollBar", value);
        }
    }

    public UserStage CurUserStage
    {
        get
        {
            return this._curUserStage;
        }

        set
        {
            this._curUserStage = value;
            this.NotifyProperty("CurUserStage", value);
        }
    }

    /// <summary>
    /// Chooses between the single-play and multi-play paths for argument parsing, area
    /// restrictions, condition dialogs and the scene opened after a stage is chosen.
    /// </summary>
    public bool IsSingle = true;
    /// <summary>
    /// One controller per material area, built in ResetScene. AutoSnap, OnShowStage and OnAddArrow
    /// search it by area Id, and its position also serves as the snap index.
    /// </summary>
    public ObservableCollection<EventQuestIconController> CurrentQuests = new ObservableCollection<EventQuestIconController>();
    /// <summary>
    /// Filled one item per frame by DelaysAddStage. Until its count matches ListStageForIndex,
    /// OnShowStage and moveArrow treat the stage list as still loading.
    /// </summary>
    public ObservableCollection<UserStageController> CurrentStageList = new ObservableCollection<UserStageController>();
    public ObservableCollection<UserMonster> FusionMonsters = new ObservableCollection<UserMonster>();
    public ObservableCollection<int> MonsterStars = new ObservableCollection<int>();
    /// <summary>
    /// Stays false until WaitForInit has counted enough frames, or until ResetScene finds no areas.
    /// </summary>
    public override bool IsReadyShow
    {
        get { return isLoadDone; }
    }
    public bool IsShowArea
    {
        get
        {
            return _isShowArea;
        }

        set
        {
            this._isShowArea = value;
            this.NotifyProperty("IsShowArea", value);
        }
    }

    public bool IsShowNotify
    {
        get
        {
            return _isShowNotify;
        }

        set
        {
            this._isShowNotify = value;
            setActiveGO(EmptyAlert, value);
        }
    }
    public bool ShowbtnDetails
    {
        get
        {
            return _showbtnDetails;
        }
        set
        {
            this._showbtnDetails = value;
            setActiveGO(ButtonDetailGO, value);
        }
    }

    public RectTransform ScrollView;
    public ScrollRectThreshold ScrollRectArea;
    public ListPoolSnapBinderThres listPoolSnap;
    public GameObject ScrollRectStage;
    public GameObject ScrollViewStage;
    public GameObject ButtonDetailGO;
    public GameObject BlockGO;
    public GameObject EmptyAlert;
    /// <summary>
    /// The prefab at index 0 is cloned twice by OnAddArrow, so the list must hold at least one
    /// entry when a push mission is active.
    /// </summary>
    public List<GameObject> Mission;
    public bool IsInPushMission = false;
    public bool IsClickFromBtnEvent = false;

    /// <summary>
    /// Vertical spacing between area rows, used to place the area arrow beside the row of the
    /// target area.
    /// </summary>
    private const float HEIGHT_PER_AREA = 155;
    [SerializeField]
    private bool _isSelectArea;
    [SerializeField]
    private bool _isShowRecommendChar;
    [SerializeField]
    private bool _isShowStage;
    [SerializeField]
    private bool _isShowScrollBar;
    private bool isLoadDone = false;
    [SerializeField]
    private bool _isShowArea;
    [SerializeField]
    private bool _isShowNotify;
    [SerializeField]
    private bool _showbtnDetails;

    private UserInfo CurUserInfo = null;
    private AreaService areaService = SF.Get<AreaService>();
    private StageService stageService = SF.Get<StageService>();
    private UserInfoService userInfoService = SF.Get<UserInfoService>();
    private UserPreferenceService userPreferenceService = SF.Get<UserPreferenceService>();
    private MultiType multiType;
    /// <summary>
    /// Works as an animation lock. OnShowStage returns early while this is false and clears it
    /// before tweening, and OnExpandComplete sets it again.
    /// </summary>
    private bool IsDoneAnim = false;
    /// <summary>
    /// Set when the scene should open a given area's stages on its own. OnExpandComplete consumes
    /// it, opens the stages and turns input back on.
    /// </summary>
    private bool isAutoSnap = false;
    /// <summary>
    /// Set once the user confirms a stage's entry conditions, so that the next SwitchNextScene call
    /// skips the condition dialog. BeforeShow and ResetScene clear it.
    /// </summary>
    private bool _isCheckCondition = false;
    /// <summary>
    /// Holds the blink coroutine that is running now. OnIntervalStatus swaps in a new enumerator on
    /// each cycle, so stopping this field always stops the live loop.
    /// </summary>
    private IEnumerator intervalUpdateStatus = null;

    public List<UserStage> ListStageForIndex = new List<UserStage>();
    public List<GameObject> CurAreaList = new List<GameObject>();

    public float TIME_SLIDE = 0.3f;
    public List<GameObject> ListArrow = new List<GameObject>();

    private EventQuestIconController curIconController = null;

    /// <summary>
    /// Id of the guerrilla area picked by GetAreaPushMission. The arrows are placed for it, and the
    /// stage arrow is shown only when the open area matches it.
    /// </summary>
    private string AreaId = string.Empty;
    /// <summary>
    /// Incremented once per frame by WaitForInit and compared with numOfBuffer, which ResetScene
    /// caps at ten.
    /// </summary>
    private int countAddedItem = 0;
    private int numOfBuffer = 0;
    /// <summary>
    /// Setting this to true ends the cycling loop in moveArrow. MoveArrow sets it, and the new
    /// moveArrow run clears it again at its start.
    /// </summary>
    private bool stopAnim = false;

    [SerializeField]
    private UserArea _curSelectArea = new UserArea();
    [SerializeField]
    private UserStage _curUserStage = new UserStage();

    /// <summary>
    /// Stops the blink loop so it does not keep running while the scene is hidden.
    /// </summary>
    public override void BeforeHide()
    {
        base.BeforeHide();
        if (intervalUpdateStatus != null)
        {
            StopCoroutine(intervalUpdateStatus);
        }
    }

    /// <summary>
    /// Adds the back and help handlers and defaults the multi mode to EVERYONE before PassParams
    /// may replace it. It also subscribes to the snap list's tween-finished callback, which drives
    /// OnExpandComplete.
    /// </summary>
    public override void BeforeLoad()
    {
        base.BeforeLoad();
        OnBtnBackClick += OnClickBack;
        OnBtnHelpClick += OnClickHelpButton;
        multiType = MultiType.EVERYONE;
        if (listPoolSnap != null)
        {
            listPoolSnap.callbackOnTween += OnExpandComplete;
        }
    }

    /// <summary>
    /// Yields one frame per pass and restarts itself until countAddedItem equals numOfBuffer. For
    /// example, with 14 areas numOfBuffer is 10, so the flag is set after ten frames. Only then
    /// does it run CheckPushMission.
    /// </summary>
    IEnumerator WaitForInit()
    {
        yield return null;
        countAddedItem++;
        if (countAddedItem == numOfBuffer)
        {
            isLoadDone = true;
            CheckPushMission();
        }
        else
        {
            StartCoroutine(WaitForInit());
        }
    }

    /// <summary>
    /// The condition-confirm flag is cleared again here, so a confirmation never carries over to a
    /// later visit.
    /// </summary>
    public override void BeforeShow()
    {
        base.BeforeShow();
        _isCheckCondition = false;
        StartCoroutine(WaitForInit());
    }

    /// <summary>
    /// If loading has already finished during a push mission, the stage arrow restarts. A pending
    /// auto-snap runs with the tween time already set. Any earlier blink loop is stopped before a
    /// fresh one starts, so only one loop runs at a time.
    /// </summary>
    public override void AfterShow()
    {
        base.AfterShow();
        if (isLoadDone && IsInPushMission)
        {
            StopCoroutine("moveArrow");
            MoveArrow("ArrowStage");
        }
        if (listPoolSnap != null)
        {
            listPoolSnap.timeTween = TIME_SLIDE;
            if (isAutoSnap && CurSelectArea != null)
            {
                AutoSnap(CurSelectArea);
            }
        }

        if (intervalUpdateStatus != null)
        {
            StopCoroutine(intervalUpdateStatus);
        }

        intervalUpdateStatus = OnIntervalStatus();
        StartCoroutine(intervalUpdateStatus);
    }

    /// <summary>
    /// Finds the area's position in CurrentQuests and falls back to index 0 if it is not there.
    /// Page input is turned off during the snap, and OnExpandComplete turns it back on because
    /// isAutoSnap is set here.
    /// </summary>
    public void AutoSnap(UserArea uArea)
    {
        isAutoSnap = true;
        int snapIndex = 0;
        for (int i = 0; i < CurrentQuests.Count; i++)
        {
            if (uArea.Id == CurrentQuests[i].UserArea.Id)
            {
                snapIndex = i;
                break;
            }
        }
        SceneManager.Instance.MyPageRealScene.EventControl.enabled = false;
        listPoolSnap.OnSnapToItemWithIdx(snapIndex);
    }

    /// <summary>
    /// One blink cycle: hide the icons, wait 0.25 s, refresh their status and show them, then wait
    /// 1.25 s. That makes a 1.5 s period. Stage icons take part only while the stage list is open.
    /// The method then schedules a new instance of itself and stores it in the field.
    /// </summary>
    private IEnumerator OnIntervalStatus()
    {
        foreach (EventQuestIconController it in CurrentQuests)
        {
            it.OnBlinkHide();

        }
        if (IsShowStage)
        {
            foreach (UserStageController it in CurrentStageList)
            {
                it.OnBlinkHide();
            }
        }
        yield return new WaitForSeconds(0.25f);
        foreach (EventQuestIconController it in CurrentQuests)
        {
            it.OnUpdateBlinkStatus();
            it.OnBlinkShow();
        }
        if (IsShowStage)
        {
            foreach (UserStageController it in CurrentStageList)
            {
                it.OnUpdateBlinkStatus();
                it.OnBlinkShow();
            }
        }
        yield return new WaitForSeconds(1.25f);
        intervalUpdateStatus = OnIntervalStatus();
        StartCoroutine(intervalUpdateStatus);
    }

    /// <summary>
    /// ResetScene runs first, so every field that the arguments may set starts clean. The list is
    /// also forced closed.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        ResetScene();
        if (listPoolSnap != null)
        {
            listPoolSnap.OnForceCollapse();
        }

        // Single-play arguments are either (area), which marks it for auto-open, or a longer form
        // whose second item is the button-origin flag and whose area is then ignored. Multi-play
        // is the same with the MultiType added in front, for example (EVERYONE, area) or (QRCODE,
        // x, true).
        if (IsSingle)
        {
            if (args != null && args.Length > 0)
            {
                if (args.Length > 1)
                {
                    IsClickFromBtnEvent = (bool)args[1];
                }
                else
                {
                    CurSelectArea = args[0] as UserArea;
                    isAutoSnap = true;
                }
            }
        }
        else
        {
            if (args != null && args.Length > 0)
            {
                multiType = (MultiType)args[0];
                if (args.Length > 2)
                {
                    IsClickFromBtnEvent = (bool)args[2];
                }
                else if (args.Length > 1)
                {
                    CurSelectArea = args[1] as UserArea;
                    isAutoSnap = true;
                }
            }
        }

        // The help page opens on its own until the stored preference reports that it has already
        // been shown.
        if (!userPreferenceService.GetBool(GameDefine.HELP_MATERIAL_QUEST_FIRST_SHOW, false))
        {
            OnClickHelpButton();
        }
    }

    protected override FooterButtonType ActiveFooterButton
    {
        get { return FooterButtonType.HOME; }
    }

    /// <summary>
    /// Returns every flag and bound property to the closed-list state, destroys the area objects
    /// left from before, reloads user info and rebuilds one icon controller per material area.
    /// </summary>
    public void ResetScene()
    {
        IsClickFromBtnEvent = false;
        IsInPushMission = false;
        isAutoSnap = false;
        IsDoneAnim = true;
        isLoadDone = false;

        IsShowArea = false;
        IsSelectArea = true;
        CurSelectArea = null;
        IsShowStage = false;
        IsShowScrollBar = true;
        ShowbtnDetails = false;
        _isCheckCondition = false;
        IsShowRecommendChar = false;

        CurrentQuests.Clear();

        // The stage view starts squashed to zero height. OnShowStage later tweens its Y scale up
        // to 1.
        ScrollViewStage.GetComponent<RectTransform>().localScale = new Vector3(1, 0, 1);

        // The loop runs backward, so destroying an element cannot skip the ones that come after
        // it. Clear then drops the destroyed references.
        for (int i = CurAreaList.Count - 1; i >= 0; i--)
        {
            GameObject.DestroyImmediate(CurAreaList[i]);
        }
        CurAreaList.Clear();

        CurUserInfo = userInfoService.FindOne();

        ScrollRectArea.enabled = true;

        IsShowArea = true;

        foreach (UserArea uArea in areaService.GetListArea(AreaTypeEnum.MATERIAL, true))
        {
            EventQuestIconController iconController = new EventQuestIconController(uArea);

            CurrentQuests.Add(iconController);
        }

        // With no areas, the empty alert is shown and loading is marked done right away, because
        // no icons need to settle.
        if (CurrentQuests.Count > 0)
        {
            IsShowNotify = false;
        }
        else
        {
            IsShowNotify = true;
            isLoadDone = true;
        }
        // Only the first ten icons count toward the frame wait. With 4 areas WaitForInit waits 4
        // frames, and with 25 it waits 10.
        numOfBuffer = CurrentQuests.Count > 10 ? 10 : CurrentQuests.Count;
        countAddedItem = 0;
    }

    /// <summary>
    /// The checks run in a fixed order, and each one that fails shows a dialog and stops: inactive
    /// area, locked area, monthly-pass lock, then rank limit. The area's limit type is then
    /// compared with the play mode. The result is either a confirm dialog that moves to another
    /// scene or a direct toggle of the stage list.
    /// </summary>
    public void OnThisAreaClick(UserArea uArea)
    {
        CurSelectArea = uArea;

        //イベントが有効であるかどうか.
        if (CurSelectArea.IsActived == false)
        {
            CheckPopupReset();
            return;
        }

        //迷宮制限該否.
        if (CurSelectArea.IsLocked)
        {
            // A locked area is blocked only when one of these two version features is on.
            // Otherwise the click continues to the next checks.
            if (VersionControl.IsApplyLockFeature || VersionControl.IsApplyPushMissionV2)
            {
                if (VersionControl.IsApplyLockFeature)
                {
                    SceneManager.Instance.ShowMessageDialog(GameDefine.LOCK_AREA_LIST,
                        GameDefine.BLOCK_PVP_MAX_LEVEL_MSG, null);
                }
                else if (VersionControl.IsApplyPushMissionV2)
                {
                    SceneManager.Instance.ShowMessageDialog(GameDefine.BLOCK_EVENT_VERYHARD,
                            string.Format(GameDefine.BLOCK_EVENT_VERYHARD_MSG, CommonLogicManager.Instance.Event_Init_Name));
                }
                return;
            }
        }

        if (uArea.MasterArea != null && uArea.MasterArea.IsLockMonpass)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GUILD_CONFIRM,
                                   DialogContext.CreateCallBacks(OnLinkShop),
                                   GameDefine.BLOCK_AREA_FOR_MONPASS_USER,
                                   string.Empty,
                                   GameDefine.BLOCK_AREA_FOR_MONPASS_RIGHT_BUTTON,
                                   GameDefine.BLOCK_AREA_FOR_MONPASS_LEFT_BUTTON);
            return;
        }

        // 入場限界チェック.
        if (uArea.IsLimitRank)
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.LIMIT_RANK_TITLE,
                    string.Format(GameDefine.LIMIT_RANK_MSG, uArea.LimitRankInStage));
            return;
        }

        // A single-only area in multi mode, and a multi area in single mode, both lead to a
        // confirm dialog whose OK opens another scene through OnOpenStage. A multi area limited to
        // one guest in multi mode asks first only when opening. When the list is already open, it
        // toggles without asking.
        if (!IsSingle && CurSelectArea.MasterArea.LimitType == LimitType.SINGLE)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_QUEST_CONFIRM,
                DialogContext.CreateCallBacks(OnOpenStage),
                GameDefine.SINGLE_QUEST_ONLY_MESSAGE);
        }
        else if (CurSelectArea.MasterArea.LimitType == LimitType.MULTI && CurSelectArea.MasterArea.LimitGuest == 1)
        {
            if (IsSingle)
            {
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_QUEST_CONFIRM,
                DialogContext.CreateCallBacks(OnOpenStage),
                GameDefine.QUEST_TWO_PLAYER_MESSAGE);
            }
            else
            {
                if (!IsShowStage)
                {
                    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_QUEST_CONFIRM,
                    DialogContext.CreateCallBacks(OnOpenStageForTwoPpl),
                    GameDefine.QUEST_TWO_PLAYER_MESSAGE);
                }
                else
                {
                    OnShowStage(CurSelectArea);
                }
            }
        }
        else if (IsSingle && CurSelectArea.MasterArea.LimitType == LimitType.MULTI)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_QUEST_CONFIRM,
                DialogContext.CreateCallBacks(OnOpenStage),
                GameDefine.MULTI_QUEST_ONLY_MESSAGE);
        }
        else
        {
            OnShowStage(CurSelectArea);
        }
    }

    public void OnOpenStageForTwoPpl(params object[] args)
    {
        OnShowStage(CurSelectArea);
    }

    public void OnLinkShop(params object[] args)
    {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_SPECIAL_SHOP);
    }

    /// <summary>
    /// Acts as a toggle. When the list is closed it loads the selected area's stages and expands
    /// them. When it is open it collapses them. The stages are read from CurSelectArea, not from
    /// the parameter. Calls are ignored during an animation and while an open list is still being
    /// filled.
    /// </summary>
    public void OnShowStage(UserArea _userArea)
    {
        if (!IsShowStage)
        {
            ListStageForIndex = stageService.GetListStage(CurSelectArea.Id);
        }

        // For example, if the area has 5 stages and only 3 controllers have been added so far, the
        // call returns, so a collapse cannot start while DelaysAddStage is still running.
        if (!IsDoneAnim || (IsShowStage && ListStageForIndex.Count != CurrentStageList.Count))
        {
            return;
        }

        //チュートリアルでAreaListのArrowを非表示化.
        if(IsInPushMission == true)
        {
            VisibleArrow("ArrowArea", false);
            if (CurSelectArea.Id != AreaId)
            {
                VisibleArrow("ArrowStage", false);
            }
            else
            {
                VisibleArrow("ArrowStage", true);
                StopCoroutine("moveArrow");
                MoveArrow("ArrowStage");
            }
        }

        int snapIndex = 0;

        for (int i = 0; i < CurrentQuests.Count; i++)
        {
            if (CurSelectArea.Id == CurrentQuests[i].UserArea.Id)
            {
                snapIndex = i;
                curIconController = CurrentQuests[i];
                break;
            }
        }
        IsDoneAnim = false;
        // Expanding slides the list open at the chosen row, grows the stage view's height, fills
        // stages over several frames and moves the stage rect down. Collapsing shrinks the view in
        // half the slide time, and ActiveScrollRect then completes the close.
        if (!IsShowStage)
        {
            listPoolSnap.OnExpandList(snapIndex);
            if (curIconController != null && curIconController.item != null)
            {
                curIconController.item.OnExpandItem(TIME_SLIDE, LeanTweenType.easeOutQuad);
            }
            IsShowStage = true;
            LeanTween.scaleY(ScrollViewStage, 1, TIME_SLIDE);

            StartCoroutine(DelaysAddStage());
            CurUserInfo = userInfoService.FindOne();
            LeanTween.moveLocalY(ScrollRectStage.gameObject, -122f, TIME_SLIDE);
        }
        else
        {
            LeanTween.scaleY(ScrollViewStage, 0, TIME_SLIDE * 0.5f).setOnComplete(ActiveScrollRect);
        }
    }

    /// <summary>
    /// Adds one stage controller per frame, so the list fills gradually. The count check in
    /// OnShowStage and moveArrow depends on this gap between the two counts.
    /// </summary>
    IEnumerator DelaysAddStage()
    {
        CurrentStageList.Clear();
        foreach (UserStage it in ListStageForIndex)
        {
            yield return null;
            var item = new UserStageController(it);
            CurrentStageList.Add(item);
        }
    }

    /// <summary>
    /// Blocks the stage if it is locked, needs an expired monthly pass, or is above the user's
    /// rank. It then checks with the server side that the area is still valid before
    /// SwitchNextScene. If the area has expired, closing the dialog runs the area click again.
    /// </summary>
    public void OnThisStageClick(UserStage uStage)
    {
        CurUserStage = uStage;

        //迷宮制限該否
        var checkLock = SF.Get<MissionService>().IsLockStage(CurUserStage);
        if (checkLock == true)
        {
            if (!VersionControl.IsApplyPushMissionV2)
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.LOCK_STAGE_LIST,
                    GameDefine.BLOCK_PVP_MAX_LEVEL_MSG, null);
            }
            else
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.BLOCK_EVENT_VERYHARD,
                        string.Format(GameDefine.BLOCK_EVENT_VERYHARD_MSG, CommonLogicManager.Instance.Event_Init_Name));
            }
            return;
        }

        // 全身もんぱすが切れた時の有効性チェック
        if (SF.Get<StageService>().IsBlockStageMonpass(uStage))
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GUILD_CONFIRM,
                        DialogContext.CreateCallBacks(OnLinkShop),
                        GameDefine.BLOCK_AREA_FOR_MONPASS_USER,
                        string.Empty,
                        GameDefine.BLOCK_AREA_FOR_MONPASS_RIGHT_BUTTON,
                        GameDefine.BLOCK_AREA_FOR_MONPASS_LEFT_BUTTON);
            return;
        }


        if (uStage.IsLimitRank)
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.LIMIT_RANK_TITLE,
                string.Format(GameDefine.LIMIT_RANK_MSG, uStage.MasterStage.LimitUserRank));
            return;
        }
        BusinessResult stateValidate = areaService.ValidateArea(CurSelectArea.Id);
        if (stateValidate.result == BusinessResult.SUCCESS)
        {
            SwitchNextScene();
        }
        else
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.EXPIRED_AREA, string.Empty, ResetSceneFail);
        }
    }

    /// <summary>
    /// Runs the whole area click path again for the same area. When that path reaches OnShowStage
    /// with the list open, it collapses the list.
    /// </summary>
    public void ResetSceneFail(params object[] args)
    {
        OnThisAreaClick(CurSelectArea);
    }

    /// <summary>
    /// Submits a stamina restore, which the error codes show can cost diamonds. On success it syncs
    /// data, reloads user info and tries the scene switch again. Lack of diamonds leads to the
    /// diamond shop. Other failures only show a message or do nothing.
    /// </summary>
    public void OnRegenStamina(params object[] args)
    {
        UpdateStaminaBL _UpdateStaminaBL = new UpdateStaminaBL();
        UpdateStaminaBL.UpdateStaminaResult result = _UpdateStaminaBL.Submit() as UpdateStaminaBL.UpdateStaminaResult;
        if (result.result == BusinessResult.SUCCESS)
        {
            UserDataSyncService.SyncForLogic(DataLogicType.RESTORE_STAMINA);
            CurUserInfo = userInfoService.FindOne();
            SwitchNextScene();
        }
        else if (result.result == BusinessResult.FAIL)
        {
            if (result.errorCode == BusinessResult.ERROR_CODE_NOT_ENOUGH_DIAMOND)
            {
                SceneManager.Instance.ShowMessageDialog(string.Empty, GameDefine.NOT_ENOUGH_DIAMOND_MESSAGE, OnGoToDiamondShop);
            }
            else if (result.errorCode == BusinessResult.ERROR_CODE_STAMINA_IS_FULL)
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.STAMINA_IS_FULL_NOT_RECOVERY_TITLE,
                    GameDefine.STAMINA_IS_FULL_NOT_RECOVERY);
            }
        }
    }

    public void SwitchNextScene()
    {
        // Blocks only when both the cap and the current stamina are below the cost. For example,
        // with cap 50, current 10 and cost 60 it is blocked. With cap 80, current 10 and cost 60
        // it continues, and SelectStage's stamina error leads to the restore offer.
        if (CurUserInfo.StaminaMax < CurUserStage.StaminaCost && CurUserInfo.Stamina < CurUserStage.StaminaCost)
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.TITLE_NOT_ENOUGHT_MAX_STAMINA,
                GameDefine.NOT_ENOUGH_MAX_STAMINA);
        }
        else
        {
            // Stages with entry conditions show the condition dialog first and stop. Its confirm
            // callback sets the flag and calls this method again, so the dialog is shown only
            // once.
            if (CurUserStage.IsHaveCondition && !_isCheckCondition)
            {
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_SHOW_CONDITION,
                    DialogContext.CreateCallBacks(OnShowConditionClose, OnShowConditionConfirm, OnShowConditionAgain),
                    GameDefine.QUEST_CONDITION_CONFIRM, true, CurUserStage.MasterStage, IsSingle);
                return;
            }

            BusinessResult selectStageResult = stageService.SelectStage(CurSelectArea.Id, CurUserStage.StageId);
            if (selectStageResult.result == BusinessResult.SUCCESS)
            {
                if (IsSingle)
                {
                    SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_HELPER_SELECTION, CurSelectArea, CurUserStage);
                }
                else
                {
                    SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_SELECT_TEAM_MULTI_HOST, multiType, CurSelectArea, CurUserStage);
                }
            }
            else if (selectStageResult.errorMessage == BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_STAMINA)
            {
                if (CurUserInfo.Stamina < CurUserInfo.StaminaMax)
                {
                    UserMission userMission = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_VER2_13);
                    if (userMission != null && userMission.StatusType != MissionStatusTypeEnum.DONE)
                    {
                        SceneManager.Instance.ShowConfirmNewDialog(
                        GameDefine.HEADER_NOT_ENOUGHT_STAMINA, GameDefine.TITLE_NOT_ENOUGH_STAMINA, GameDefine.CONTENT_NOT_ENOUGH_STAMINA,
                        OnRegenStamina, null, null, null);
                    }
                    else
                    {
                        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_LOW_STAMINA,
                        DialogContext.CreateCallBacks(OnRegenStamina));
                    }
                }
            }
            else
            {
                Logger.Log(selectStageResult.errorMessage);
            }
        }
    }

    public void OnShowConditionClose(params object[] args)
    {
    }

    public void OnShowConditionConfirm(params object[] args)
    {
        _isCheckCondition = true;
        SwitchNextScene();
    }

    public void OnShowConditionAgain(params object[] args)
    {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_SHOW_CONDITION,
                    DialogContext.CreateCallBacks(OnShowConditionClose, OnShowConditionConfirm, OnShowConditionAgain),
                    GameDefine.QUEST_CONDITION_CONFIRM, true, CurUserStage.MasterStage, IsSingle);
    }

    public void OnGoToDiamondShop(params object[] args)
    {
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_BUY_DIAMOND);
    }

    /// <summary>
    /// The destination depends on IsSingle. The single branch passes multiType and the area, and
    /// the other branch passes only the area.
    /// </summary>
    public void OnOpenStage(params object[] args)
    {
        if (IsSingle)
        {
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MULTI_MATERIAL_POOL, multiType, CurSelectArea);
        }
        else
        {
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MATERIAL_QUEST_POOL, CurSelectArea);
        }
    }

    public void OpenCalendar()
    {
        if (IsSingle)
        {
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MULTI_MATERIAL_POOL, multiType);
        }
        else
        {
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MATERIAL_QUEST_POOL);
        }
    }

    /// <summary>
    /// Finishes a collapse: it closes the snap list, hides the detail and recommend controls,
    /// shrinks the highlighted icon and marks the stage list closed. After a delay, the area arrow
    /// is shown again if a push mission is active.
    /// </summary>
    public void ActiveScrollRect()
    {
        listPoolSnap.OnCollapseList();
        ShowbtnDetails = false;
        IsShowRecommendChar = false;
        if (curIconController != null && curIconController.item != null)
        {
            curIconController.item.OnCollapseItem(TIME_SLIDE, LeanTweenType.easeOutQuad);
        }

        IsShowStage = false;

        StartCoroutine(DelaysShowArrow());
    }

    public void OnShowAreaDetails(UserArea uArea)
    {
        UserArea _area = uArea;
        CurSelectArea = _area;
        // The recipe dialog opens only when the area has a drop monster Id that is neither empty
        // nor "0".
        if (!string.IsNullOrEmpty(CurSelectArea.MasterArea.DropMonsterId) && CurSelectArea.MasterArea.DropMonsterId != "0")
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_FUSION_RECEIPT, null, CurSelectArea.MasterArea.DropMonsterId);
        }
    }

    public void OnShowStageDetails()
    {
        if (!string.IsNullOrEmpty(CurSelectArea.MasterArea.DropMonsterId) && CurSelectArea.MasterArea.DropMonsterId != "0")
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_FUSION_RECEIPT, null, CurSelectArea.MasterArea.DropMonsterId);
        }
    }

    public void OnShowRecommendChar()
    {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_RECOMMEND_MONSTER,
                    DialogContext.CreateCallBacks(OnSwitchEditTeam, OnSwitchGacha),
                    CurSelectArea);
    }

    /// <summary>
    /// Called when a list tween finishes. A pending auto-snap opens the area's stages here and
    /// turns input back on. The detail and recommend controls appear only while stages are shown.
    /// Setting IsDoneAnim last is what allows the next OnShowStage call through.
    /// </summary>
    void OnExpandComplete()
    {
        if (isAutoSnap && CurSelectArea != null)
        {
            isAutoSnap = false;
            OnShowStage(CurSelectArea);
            SceneManager.Instance.MyPageRealScene.EventControl.enabled = true;
        }
        if (CurSelectArea != null && CurSelectArea.isHaveDropMonster && IsShowStage)
        {
            ShowbtnDetails = true;
        }
        if (CurSelectArea != null && CurSelectArea.IsShowRecommendChar && IsShowStage == true)
        {
            IsShowRecommendChar = true;
        }
        IsDoneAnim = true;
    }

    public void OnAddArea(GameObject obj)
    {
    }

    /// <summary>
    /// With the list open, Back only collapses it. Otherwise it returns to the home page for the
    /// current mode, with the multi mode mapped to its quest type. QRCODE maps to MultiQRCode,
    /// EVERYONE maps to MultiNormal, and any other value maps to MultiLine. The cancel sound plays
    /// in both cases.
    /// </summary>
    public void OnClickBack()
    {
        if (!IsShowStage)
        {
            if (IsSingle)
            {
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE, MypageViewModel.QuestEnum.SingleSelection);
            }
            else
            {
                DialogEnterBattleViewModel.QuestType multiQuestType;
                if (multiType == MultiType.EVERYONE)
                {
                    multiQuestType = DialogEnterBattleViewModel.QuestType.MultiNormal;
                }
                else if (multiType == MultiType.QRCODE)
                {
                    multiQuestType = DialogEnterBattleViewModel.QuestType.MultiQRCode;
                }
                else
                {
                    multiQuestType = DialogEnterBattleViewModel.QuestType.MultiLine;
                }

                SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE, MypageViewModel.QuestEnum.MultiSelection, multiQuestType);
            }
        }
        else
        {
            OnShowStage(CurSelectArea);
        }

        if (SoundManager._Instance != null) SoundManager._Instance.PlayCancel();
    }

    /// <summary>
    /// Accepts a null object and skips SetActive when the state already matches.
    /// </summary>
    void setActiveGO(GameObject go, bool isActive)
    {
        if (go != null && go.activeSelf != isActive)
        {
            go.SetActive(isActive);
        }
    }

    public void OnClickStageLimitDetail(UserStage uStage)
    {
        MasterStage m = uStage.MasterStage;
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_QUEST_CONDITION, null, m, IsSingle);
    }

    public void OnSwitchToBuyTicket()
    {
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_EXCHANGE_TICKET);
    }

    public void OnRecommendCharClick(UserArea uArea)
    {
        UserArea _area = uArea;
        CurSelectArea = _area;
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_RECOMMEND_MONSTER,
                   DialogContext.CreateCallBacks(OnSwitchEditTeam, OnSwitchGacha),
                   CurSelectArea);
    }

    public void OnSwitchEditTeam(params object[] args)
    {
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_EDIT_TEAM_MONSTER);
    }

    public void OnSwitchGacha(params object[] args)
    {
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_GACHA);
    }

    /// <summary>
    /// <para>Add arrow to scrollview area for tuto.</para>
    /// </summary>
    public void OnAddArrow()
    {
        // The arrows are built only once, while ListArrow is empty. The area arrow is placed
        // beside the target row at y = -180 - 155 * index, so index 2 gives -490. The stage arrow
        // is placed inside the stage view at (-220, -205). Both start hidden and are found later
        // by their names.
        if (IsInPushMission == true && ListArrow.Count == 0)
        {
            const int offsetAddCurPosition = 180;
            for (int i = 0; i < CurrentQuests.Count; i++)
            {
                if (CurrentQuests[i].UserArea.Id == AreaId)
                {
                    GameObject newGameObject = null;
                    // mode1
                    newGameObject = Instantiate(Mission[0]);
                    if (newGameObject != null)
                    {
                        newGameObject.transform.SetParent(ScrollView.transform, false);
                        newGameObject.transform.localPosition = new Vector3(0, - offsetAddCurPosition - HEIGHT_PER_AREA * i);
                        newGameObject.SetActive(false);
                        newGameObject.name = "ArrowArea";
                        ListArrow.Add(newGameObject);
                    }
                    //mode2
                    newGameObject = Instantiate(Mission[0]);
                    if (newGameObject != null)
                    {
                        newGameObject.transform.SetParent(ScrollViewStage.gameObject.transform, false);
                        newGameObject.transform.localPosition = new Vector3(-220, -205, 0);
                        newGameObject.SetActive(false);
                        newGameObject.name = "ArrowStage";
                        ListArrow.Add(newGameObject);
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Changes only the first arrow whose name matches. If none match, nothing happens.
    /// </summary>
    public void VisibleArrow(string _name, bool _active)
    {
        if (ListArrow != null)
        {
            for (int i = 0; i < ListArrow.Count; i++)
            {
                if (ListArrow[i].name == _name)
                {
                    ListArrow[i].SetActive(_active);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Raising stopAnim ends the cycle of any moveArrow already running. The new coroutine is
    /// started by its string name so that StopCoroutine("moveArrow") elsewhere can stop it.
    /// </summary>
    public void MoveArrow(string _name)
    {
        stopAnim = true;
        if (ListArrow != null)
        {
            for (int i = 0; i < ListArrow.Count; i++)
            {
                if (ListArrow[i].name == _name)
                {
                    StartCoroutine("moveArrow", ListArrow[i]);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// <para>Move arrow to take element tag position.</para>
    /// </summary>
   IEnumerator moveArrow(GameObject arrow)
    {
        // Waits until loading is done and every stage controller has been added. It then steps the
        // arrow down one 150-unit row every 1.6 s and wraps around. With 3 stages the Y values are
        // -205, -355, -505, then -205 again. The loop stops when stopAnim is raised.
        int curIndex = 0;
        arrow.transform.localPosition = new Vector3(-220, -205, 0);
        stopAnim = false;
        while(!isLoadDone || ListStageForIndex.Count != CurrentStageList.Count)
        {
            yield return new WaitForEndOfFrame();
        }

        while(curIndex < CurrentStageList.Count && !stopAnim)
        {
            arrow.transform.localPosition = new Vector3(arrow.transform.localPosition.x, -205 - (curIndex * 150), 0);
            curIndex++;
            if (curIndex == CurrentStageList.Count)
            {
                curIndex = 0;
            }
            yield return new WaitForSeconds(1.6f);
        }
        yield return null;
    }

    /// <summary>
    /// Picks the first area that is a guerrilla area with its badge showing. This only ever sets
    /// IsInPushMission to true. Clearing it is left to ResetScene.
    /// </summary>
    public void GetAreaPushMission()
    {
        AreaId = string.Empty;

        foreach (EventQuestIconController it in CurrentQuests)
        {
            if (it.UserArea.MasterArea.AreaType == AreaTypeEnum.GUERRILLA && it.UserArea.IsShowBadgeGuerrilla)
            {
                AreaId = it.UserArea.MasterArea.Id;
                IsInPushMission = true;
            }
            if (!string.IsNullOrEmpty(AreaId))
            {
                break;
            }
        }

    }

    /// <summary>
    /// Runs after loading once a guerrilla push mission exists. It finds the target area, builds
    /// the arrows if needed, and shows them according to whether the stage list is open. The stage
    /// arrow's Z position is reset to zero afterward.
    /// </summary>
    public void CheckPushMission()
    {
        MasterMission mPushMission = SF.Get<MissionService>().PushMissionGuerrila;
        if (mPushMission != null)
        {
            GetAreaPushMission();
            OnAddArrow();
            if (IsInPushMission == true)
            {
                if (IsShowStage)
                {
                    VisibleArrow("ArrowArea", false);
                }
                else
                {
                    VisibleArrow("ArrowArea", true);
                    VisibleArrow("ArrowStage", true);
                    StopCoroutine("moveArrow");
                    MoveArrow("ArrowStage");
                }
                foreach (GameObject it in ListArrow)
                {
                    it.transform.localPosition = new Vector3(it.transform.localPosition.x, it.transform.localPosition.y, 0);
                }
            }
        }
    }

    /// <summary>
    /// The 0.3 s wait matches the default TIME_SLIDE, so the area arrow's visibility is set after
    /// the collapse animation has had time to finish.
    /// </summary>
    IEnumerator DelaysShowArrow()
    {
        yield return new WaitForSeconds(0.3f);
        if (IsInPushMission && ListArrow.Count > 0)
        {
            if (IsShowStage)
            {
                VisibleArrow("ArrowArea", false);
            }
            else
            {
                VisibleArrow("ArrowArea", true);
            }
        }
    }


    public void DelayOpenStage(UserArea _curArea)
    {
        StartCoroutine(DelayShowStage(_curArea));
    }

    /// <summary>
    /// Waits half a second before snapping, which lets the list settle before AutoSnap runs.
    /// </summary>
    IEnumerator DelayShowStage(UserArea _curArea)
    {
        yield return new WaitForSeconds(0.5f);
        AutoSnap(_curArea);
    }

    public void OnClickHelpButton()
    {
        // Builds the help page address from the server base, the help page id and the shared web
        // parameters, then opens it in the web-view dialog.
        string HELP_URL = string.Format("{0}/web/page?id={1}&{2}", SettingHelper.SERVER_URL, GameDefine.HELP_MATERIAL_QUEST, SettingHelper.WebParam());
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_WEB_VIEW, null, HelpViewModel.WebStaticType.HelpMaterialQuest, HELP_URL);
    }

    /// <summary>
    /// Explains why an inactive area cannot be entered. If a non-zero play limit has been used up,
    /// it shows the reset cadence. Otherwise it prefers the daily time text from the area service
    /// and falls back to the cadence message. When none of these apply, no dialog appears.
    /// </summary>
    private void CheckPopupReset()
    {
        if (CurSelectArea.CurrentPlayTime == CurSelectArea.MasterArea.LimitPlayTimes && CurSelectArea.MasterArea.LimitPlayTimes != 0)
        {
            if (CurSelectArea.MasterArea.ResetType == LimitBuyTypeEnum.DAILY)
            {
                SceneManager.Instance.ShowMessageDialog(" ", GameDefine.RESET_DAILY_AREA);
            }
            else if (CurSelectArea.MasterArea.ResetType == LimitBuyTypeEnum.WEEKLY)
            {
                SceneManager.Instance.ShowMessageDialog(" ", GameDefine.RESET_WEEKLY_AREA);
            }
            else if (CurSelectArea.MasterArea.ResetType == LimitBuyTypeEnum.MONTHLY)
            {
                SceneManager.Instance.ShowMessageDialog(" ", GameDefine.RESET_MONTHLY_AREA);
            }
        }
        else
        {
            string timeAreaText = areaService.GetTextAreaDaily(CurSelectArea);
            if (!string.IsNullOrEmpty(timeAreaText))
            {
                SceneManager.Instance.ShowMessageDialog(" ",
                    string.Format(GameDefine.RESET_PER_DAY_AREA, timeAreaText));
            }
            else if (CurSelectArea.MasterArea.ResetType == LimitBuyTypeEnum.DAILY)
            {
                SceneManager.Instance.ShowMessageDialog(" ", GameDefine.RESET_DAILY_AREA);
            }
            else if (CurSelectArea.MasterArea.ResetType == LimitBuyTypeEnum.WEEKLY)
            {
                SceneManager.Instance.ShowMessageDialog(" ", GameDefine.RESET_WEEKLY_AREA);
            }
            else if (CurSelectArea.MasterArea.ResetType == LimitBuyTypeEnum.MONTHLY)
            {
                SceneManager.Instance.ShowMessageDialog(" ", GameDefine.RESET_MONTHLY_AREA);
            }
        }
    }
}
