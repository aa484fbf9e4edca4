/*
 * Drives a screen that lists event areas and expands the stages of the chosen one. PassParams
 * calls ResetScene, which builds one EventQuestIconController per area from the area service and
 * binds a recommended area separately to its own item. An area click runs lock, pass and rank
 * checks, then OnShowStage opens or closes the stage panel with LeanTween animations, offset from
 * layout baselines that BeforeLoad caches. A stage click checks the area, stamina and stage
 * conditions before moving to team selection. The flags IsDoneAnim, IsShowStage and isAutoSnap are
 * shared across these calls to block re-entry while tweens run, and OnIntervalStatus repeats a
 * blink cycle on every visible item.
 */
#define LOGGER

using Foundation.Databinding.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SceneAreaEventViewModel : SceneContext
{
    /// <summary>
    /// These four services are resolved once, when the instance is constructed, and every method
    /// below shares the same instances.
    /// </summary>
    private AreaService areaService = SF.Get<AreaService>();
    private StageService stageService = SF.Get<StageService>();
    private UserInfoService userInfoService = SF.Get<UserInfoService>();
    private UserPreferenceService userPreferenceService = SF.Get<UserPreferenceService>();

    /// <summary>
    /// Holds one controller for each event area except the recommended one, in the order the area
    /// service returns them. A position in this collection is the index passed to listPoolSnap for
    /// snapping and expanding, so it must stay in step with the order of the bound list.
    /// </summary>
    public ObservableCollection<EventQuestIconController> CurrentQuests = new ObservableCollection<EventQuestIconController>();
    /// <summary>
    /// DelaysAddStage fills this one entry per frame. OnShowStage compares its Count with
    /// ListStageForIndex to tell whether that filling has finished.
    /// </summary>
    public ObservableCollection<UserStageController> CurrentStageList = new ObservableCollection<UserStageController>();
    public ObservableCollection<AppData.UserMonster> FusionMonsters = new ObservableCollection<AppData.UserMonster>();
    public ObservableCollection<int> MonsterStars = new ObservableCollection<int>();
    /// <summary>
    /// Stages of CurSelectArea, fetched by OnShowStage only while the stage panel is closed, so it
    /// keeps the list of the area that was last opened.
    /// </summary>
    public List<AppData.UserStage> ListStageForIndex = new List<AppData.UserStage>();
    /// <summary>
    /// Objects in this list are destroyed and the list is cleared on every ResetScene.
    /// </summary>
    public List<GameObject> CurAreaList = new List<GameObject>();
    /// <summary>
    /// Base tween length in seconds. A collapse uses half of it and DelaysAnimOpenRecommendArea
    /// waits twice as long, so with 0.3 a collapse takes 0.15 s and that wait takes 0.6 s.
    /// </summary>
    public float TIME_SLIDE = 0.3f;
    public List<GameObject> ListArrow = new List<GameObject>();

    public RectTransform ScrollView;
    public ScrollRectThreshold ScrollRectArea;
    public Foundation.Databinding.Components.ListPoolSnapBinderThres listPoolSnap;
    public GameObject ScrollRectStage;
    public GameObject ScrollViewStage;
    public GameObject ButtonDetailGO;
    public GameObject BlockGO;
    public GameObject EmptyAlert;
    public GameObject RecommendGO;

    /// <summary>
    /// Shows the recommended area outside the snap list. ResetScene binds RecommendAreaController
    /// to it whenever a recommended area exists, so that area expands and collapses apart from
    /// CurrentQuests.
    /// </summary>
    public EventQuestBindingItem RecommendAreaItem;
    private EventQuestIconController RecommendAreaController;
    public List<GameObject> Mission;
    [SerializeField] private int _numAreaFirstClearReward = 1;

    [SerializeField] private bool _hasRecommendArea;
    [SerializeField] private bool _isShowAreaFirstClearReward;
    [SerializeField] private bool _isSelectArea;
    [SerializeField] private bool _isShowBuyTicket;
    [SerializeField] private bool _isShowRecommendChar;
    [SerializeField] private bool _isShowStage;
    [SerializeField] private bool _isShowScrollBar;
    private bool isLoadDone;

    public bool IsClickFromBtnEvent = false;
    public bool IsSingle = true;

    private AppData.UserInfo CurUserInfo;

    /// <summary>
    /// ResetScene sets this to null, so code that may run before an area is chosen checks it for
    /// null first.
    /// </summary>
    [SerializeField] private AppData.UserArea _curSelectArea = new AppData.UserArea();
    [SerializeField] private AppData.UserArea _recommendArea = new AppData.UserArea();

    public bool HasRecommendArea
    {
        get
        {
            return _hasRecommendArea;
        }
        set
        {
            _hasRecommendArea = value;
            NotifyProperty("HasRecommendArea", value);
        }
    }

    public bool IsShowAreaFirstClearReward
    {
        get
        {
            return _isShowAreaFirstClearReward;
        }
        set
        {
            _isShowAreaFirstClearReward = value;
            NotifyProperty("IsShowAreaFirstClearReward", value);
        }
    }

    public int NumAreaFirstClearReward
    {
        get
        {
            return _numAreaFirstClearReward;
        }
        set
        {
            _numAreaFirstClearReward = value;
            NotifyProperty("NumAreaFirstClearReward", value);
        }
    }

    public bool IsSelectArea
    {
        get
        {
            return _isSelectArea;
        }
        set
        {
            _isSelectArea = value;
            NotifyProperty("IsSelectArea", value);
        }
    }

    public bool IsShowBuyTicket
    {
        get
        {
            return _isShowBuyTicket;
        }
        set
        {
            _isShowBuyTicket = value;
            NotifyProperty("IsShowBuyTicket", value);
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
            _isShowRecommendChar = value;
            NotifyProperty("IsShowRecommendChar", value);
        }
    }

    /// <summary>
    /// Unlike most properties here, the setter sends no notification. It toggles BlockGO and hides
    /// the stage scroll by setting its x scale to 0 rather than deactivating it, so its layout and
    /// children stay in place.
    /// </summary>
    public bool IsShowStage
    {
        get
        {
            return _isShowStage;
        }
        set
        {
            _isShowStage = value;
            setActiveGO(BlockGO, value);
            if (value)
            {
                ScrollRectStage.transform.localScale = Vector3.one;                
            }
            else
            {
                ScrollRectStage.transform.localScale = new Vector3(0, 1, 1);                
            }            
        }
    }

    public AppData.UserArea CurSelectArea
    {
        get
        {
            return _curSelectArea;
        }
        set
        {
            _curSelectArea = value;
            NotifyProperty("CurSelectArea", value);
        }
    }

    public AppData.UserArea RecommendArea
    {
        get
        {
            return _recommendArea;
        }
        set
        {
            _recommendArea = value;
            NotifyProperty("RecommendArea", value);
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
            _isShowScrollBar = value;
            NotifyProperty("IsShowScrollBar", value);
        }
    }

    [SerializeField] private AppData.UserStage _curUserStage = new AppData.UserStage();

    public AppData.UserStage CurUserStage
    {
        get
        {
            return _curUserStage;
        }
        set
        {
            _curUserStage = value;
            NotifyProperty("CurUserStage", value);
        }
    }

    /// <summary>
    /// Becomes true only when the frame counter in WaitForInit reaches numOfBuffer.
    /// </summary>
    public override bool IsReadyShow
    {
        get
        {
            return isLoadDone;
        }
    }

    [SerializeField]
    private bool _isShowArea;
    [SerializeField]
    private bool _isShowNotify;
    [SerializeField]
    private bool _showbtnDetails;
    [SerializeField]
    private bool _isShowRecommendArea;
    [SerializeField]
    private bool _isShowPanelRecommend;
    [SerializeField]
    private AppData.UserMonster _killerMonster;
    [SerializeField]
    private bool _isShowArrowRecommendArea;
    [SerializeField]
    private bool _isShowArrowRecommendStage;

    private bool _isShowLimitImage;

    public bool IsShowArea
    {
        get
        {
            return _isShowArea;
        }
        set
        {
            _isShowArea = value;
            NotifyProperty("IsShowArea", value);
        }
    }

    /// <summary>
    /// Drives EmptyAlert directly instead of notifying bindings. ResetScene turns it on when no
    /// non-recommended area exists.
    /// </summary>
    public bool IsShowNotify
    {
        get
        {
            return _isShowNotify;
        }
        set
        {
            _isShowNotify = value;
            setActiveGO(EmptyAlert, value);
        }
    }

    /// <summary>
    /// Drives ButtonDetailGO directly. OnExpandComplete turns it on only for an open area that has
    /// a drop monster.
    /// </summary>
    public bool ShowbtnDetails
    {
        get
        {
            return _showbtnDetails;
        }
        set
        {
            _showbtnDetails = value;
            setActiveGO(ButtonDetailGO, value);
        }
    }

    public bool IsShowRecommendArea
    {
        get
        {
            return _isShowRecommendArea;
        }
        set
        {
            _isShowRecommendArea = value;
            NotifyProperty("IsShowRecommendArea", value);
        }
    }

    public bool IsShowPanelRecommend
    {
        get
        {
            return _isShowPanelRecommend;
        }
        set
        {
            _isShowPanelRecommend = value;
            NotifyProperty("IsShowPanelRecommend", value);
        }
    }

    public AppData.UserMonster KillerMonster
    {
        get
        {
            return _killerMonster;
        }
        set
        {
            _killerMonster = value;
            NotifyProperty("KillerMonster", value);
        }
    }

    public bool IsShowArrowRecommendArea
    {
        get
        {
            return _isShowArrowRecommendArea;
        }
        set
        {
            _isShowArrowRecommendArea = value;
            NotifyProperty("IsShowArrowRecommendArea", value);
        }
    }

    public bool IsShowArrowRecommendStage
    {
        get
        {
            return _isShowArrowRecommendStage;
        }
        set
        {
            _isShowArrowRecommendStage = value;
            NotifyProperty("IsShowArrowRecommendStage", value);
        }
    }

    public bool IsShowLimitImage
    {
        get
        {
            return _isShowLimitImage;
        }
        set
        {
            _isShowLimitImage = value;
            NotifyProperty("IsShowLimitImage", value);
        }
    }

    /// <summary>
    /// Stops the self-restarting blink coroutine, which would otherwise keep scheduling new cycles
    /// while the screen is hidden.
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
    /// Subscribes the back handler and the list tween callback, then caches the starting positions
    /// and sizes of the area scroll, stage scroll, buttons and mask. SetPosForRecommendArea and
    /// SetPosBtn always offset from these cached baselines, so calling them repeatedly sets the
    /// same values instead of adding offsets. ResetScene reads these RectTransforms, so this method
    /// must run first.
    /// </summary>
    public override void BeforeLoad()
    {
        base.BeforeLoad();

        OnBtnBackClick += OnClickBack;

        multiType = MultiType.EVERYONE;

        if (listPoolSnap != null)
        {
            listPoolSnap.callbackOnTween += OnExpandComplete;
        }


        areaScroll = ScrollRectArea.gameObject.GetComponent<RectTransform>();
        prePosAreaScroll = areaScroll.localPosition.y;
        preSizeArea = areaScroll.sizeDelta.y;

        stageScroll = ScrollRectStage.gameObject.GetComponent<RectTransform>();
        prePosStageScroll = stageScroll.localPosition.y;
        preSizeStage = stageScroll.sizeDelta.y;

        btnDetail = ButtonDetailGO.gameObject.GetComponent<RectTransform>();
        btnRecommend = RecommendGO.gameObject.GetComponent<RectTransform>();
        prePosButton = btnDetail.localPosition.y;

        maskRect = MaskItem.GetComponent<RectTransform>();
        // The mask's slide distance is its height plus 15. For a mask height of 180, preSizeMask
        // is 195, and OnShowStage moves the mask to prePosMaskItem - 195.
        preSizeMask = maskRect.sizeDelta.y + 15;
        prePosMaskItem = maskRect.localPosition.y;
    }

    /// <summary>
    /// Set to EVERYONE in BeforeLoad. In multi mode, PassParams overwrites it from args[0], and
    /// OnClickBack and the multi scene switches read it.
    /// </summary>
    MultiType multiType;
    /// <summary>
    /// False from the moment OnShowStage starts a toggle until a completion path sets it back.
    /// While it is false, OnThisAreaClick and OnShowStage return at once.
    /// </summary>
    bool IsDoneAnim;
    /// <summary>
    /// Set when an area is passed in through PassParams or AutoSnap. AfterShow and OnExpandComplete
    /// use it to open that area's stages after the list has snapped.
    /// </summary>
    bool isAutoSnap = false;
    /// <summary>
    /// Set after the user confirms the stage condition dialog, so the following SwitchNextScene
    /// call skips that dialog. BeforeShow and ResetScene clear it.
    /// </summary>
    bool _isCheckCondition = false;

    RectTransform areaScroll;
    RectTransform stageScroll;
    RectTransform btnDetail;
    RectTransform btnRecommend;
    RectTransform maskRect;

    private float prePosAreaScroll;
    private float preSizeArea;

    private float prePosMaskItem;

    private float prePosStageScroll;
    private float preSizeStage;

    private float prePosButton;
    private float preSizeMask;

    public Mask MaskItem;
    /// <summary>
    /// Set while a normal area collapses before the recommended area opens. WaitForAnim polls it,
    /// and DelaysAnimOpenRecommendArea clears it.
    /// </summary>
    private bool IsWaitingAnim;
    /// <summary>
    /// Alternates 0, 1, 0, 1 across blink cycles and is passed to each icon's OnUpdateBlinkStatus.
    /// </summary>
    private int StartAnimIndex = 0;

    public RectTransform footerItems;
    /// <summary>
    /// Holds the current blink cycle so BeforeHide and AfterShow can stop it. Each cycle replaces
    /// it with the next one.
    /// </summary>
    IEnumerator intervalUpdateStatus = null;
    /// <summary>
    /// The last non-recommended controller that OnShowStage matched to CurSelectArea.
    /// ActiveScrollRect collapses its item.
    /// </summary>
    EventQuestIconController curIconController = null;
    /// <summary>
    /// ScrollView's y position, saved just before the recommended area expands and restored by
    /// DelayShowArea, except on the first collapse after a reset.
    /// </summary>
    float tempPosScrollView;

    /// <summary>
    /// Each run waits one frame, adds one to the counter and starts a new instance of itself until
    /// the target is met. With 4 quests, numOfBuffer is 4 and isLoadDone turns true on the fourth
    /// frame; with 14 quests the target is 10.
    /// </summary>
    IEnumerator WaitForInit()
    {

        yield return null;
        countAddedItem++;
        // Load counts as done only after one frame per buffered item, capped at 10 by ResetScene.
        // With zero quests numOfBuffer is 0, so the first frame already reaches it and the load is
        // marked done.
        if (countAddedItem >= numOfBuffer)
        {
            isLoadDone = true;
        }
        else
        {
            StartCoroutine(WaitForInit());
        }
           

    }

    /// <summary>
    /// Clears the condition confirmation and starts the load counter from the numOfBuffer and
    /// countAddedItem values that ResetScene last set.
    /// </summary>
    public override void BeforeShow()
    {
        base.BeforeShow();
        _isCheckCondition = false;
        StartCoroutine(WaitForInit());
    }

    /// <summary>
    /// When an area was passed in, the recommended area is opened directly because it is not in the
    /// snap list, and any other area is snapped to, so that OnExpandComplete opens it afterwards.
    /// The blink loop is then restarted from index 0, and any earlier loop is stopped first so that
    /// only one runs.
    /// </summary>
    public override void AfterShow()
    {
        base.AfterShow();        
        if (listPoolSnap != null && isAutoSnap && CurSelectArea != null)
        {
            listPoolSnap.timeTween = TIME_SLIDE;

            if (RecommendArea != null && RecommendArea.Id == CurSelectArea.Id)
            {
                OnThisAreaClick(CurSelectArea);
            }
            else
            {
                AutoSnap(CurSelectArea);
            }
        }

        if (intervalUpdateStatus != null)
        {
            StopCoroutine(intervalUpdateStatus);
        }

        StartAnimIndex = 0;
        intervalUpdateStatus = OnIntervalStatus();
        StartCoroutine(intervalUpdateStatus);
    }

    /// <summary>
    /// Finds the area's position in CurrentQuests by Id. If no entry matches, tempCounter stays 0
    /// and the first item is snapped to. EventControl stays disabled until OnExpandComplete enables
    /// it again for the auto-snap path.
    /// </summary>
    public void AutoSnap(AppData.UserArea uArea)
    {
        isAutoSnap = true;
        int tempCounter = 0;
        for (int i = 0; i < CurrentQuests.Count; i++)
        {

            if (uArea.Id == CurrentQuests[i].UserArea.Id)
            {
                tempCounter = i;
                break;
            }
        }

        SceneManager.Instance.MyPageRealScene.EventControl.enabled = false;

        listPoolSnap.OnSnapToItemWithIdx(tempCounter, true);
    }

    /// <summary>
    /// One blink cycle: hide every icon, wait 0.25 s, update each icon with the current index and
    /// show it, then wait 1.25 s, giving a cycle of 1.5 s. Stage icons take part only while the
    /// stage panel is open. RecommendAreaController is used whenever RecommendArea is not null,
    /// because ResetScene creates the controller in exactly that case.
    /// </summary>
    IEnumerator OnIntervalStatus()
    {
        foreach (var quest in CurrentQuests)
        {
            quest.OnBlinkHide();
        }

        if (RecommendArea != null)
        {
            RecommendAreaController.OnBlinkHide();
        }

        if (IsShowStage)
        {
            foreach (var stage in CurrentStageList)
            {
                stage.OnBlinkHide();
            }
        }

        yield return new WaitForSeconds(0.25f);

        foreach (var quest in CurrentQuests)
        {
            quest.OnUpdateBlinkStatus(StartAnimIndex);
            quest.OnBlinkShow();
        }

        if (RecommendArea != null)
        {
            RecommendAreaController.OnUpdateBlinkStatus(StartAnimIndex);
            RecommendAreaController.OnBlinkShow();
        }

        if (IsShowStage)
        {
            foreach (var stage in CurrentStageList)
            {
                stage.OnUpdateBlinkStatus();
                stage.OnBlinkShow();
            }
        }

        yield return new WaitForSeconds(1.25f);

        // Flips the index: 0 becomes 1, and 1 becomes 2, which is then reset to 0.
        StartAnimIndex++;
        if (StartAnimIndex > 1)
        {
            StartAnimIndex = 0;
        }

        // A fresh enumerator is created and stored for every cycle, so stopping
        // intervalUpdateStatus always targets the cycle that is running.
        intervalUpdateStatus = OnIntervalStatus();
        StartCoroutine(intervalUpdateStatus);
    }

    /// <summary>
    /// Resets the screen and collapses the list before reading arguments, so the values read below
    /// are not overwritten. In single mode the layout is area, flag, killer monster; in multi mode
    /// a MultiType comes first and every index shifts by one. The 'as' casts give null for an
    /// argument of the wrong type, while the bool cast throws.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        ResetScene();
        if (listPoolSnap != null)
        {
            listPoolSnap.OnForceCollapse();
        }

        if (IsSingle)
        {
            //Current Area | bool is clicked from Btn Event | killer Monster
            if (args != null && args.Length > 0)
            {
                // Three or more arguments: area and killer monster are read and the flag at index
                // 1 is ignored. Exactly two: only the flag is read, so no area is chosen. One:
                // only the area is read. For example, { area, true, monster } sets the area and
                // the killer and turns on auto-snap.
                if (args.Length > 2)
                {
                    CurSelectArea = args[0] as AppData.UserArea;
                    KillerMonster = args[2] as AppData.UserMonster;
                    isAutoSnap = true;
                }
                else if (args.Length > 1)
                {
                    IsClickFromBtnEvent = (bool) args[1];

                }
                else
                {
                    CurSelectArea = args[0] as AppData.UserArea;
                    isAutoSnap = true;
                }
            }
        }
        else
        {
            //MultiType | Current Area | bool is clicked from Btn Event | killer Monster
            if (args != null && args.Length > 0)
            {
                // In multi mode a single argument sets only the mode, and no area or flag is read.
                multiType = (MultiType)args[0];

                if (args.Length > 3)
                {
                    CurSelectArea = args[1] as AppData.UserArea;
                    KillerMonster = args[3] as AppData.UserMonster;
                    isAutoSnap = true;
                }
                else if (args.Length > 2)
                {
                    IsClickFromBtnEvent = (bool)args[2];
                }
                else if (args.Length > 1)
                {
                    CurSelectArea = args[1] as AppData.UserArea;
                    isAutoSnap = true;
                }
            }
        }

        // The help page opens only when the screen was reached from the event button and the
        // first-show preference is true, with false as its default. OnClickHelpButton then sets
        // that preference to false, so it appears at most once.
        if (IsClickFromBtnEvent)
        {
            if (userPreferenceService.GetBool(GameDefine.HELP_EVENT_QUEST_FIRST_SHOW, false))
            {
                OnClickHelpButton();
            }
        }

        CheckDialogPushMission();        
    }

    /// <summary>
    /// Clears both guide arrows, then turns on the area arrow when the my-page push mission is
    /// MISSION_VER2_18. Otherwise, when the area-list push mission has the ultimate-event condition
    /// type and the user's copy of it is still NEW, it requests that mission's detail. OnShowStage
    /// later swaps the area arrow for the stage arrow.
    /// </summary>
    public void CheckDialogPushMission()
    {
        IsShowArrowRecommendArea = false;
        IsShowArrowRecommendStage = false;

        AppData.MasterMission missionPush = SF.Get<MissionService>().CheckPushMission(SceneTypeEnum.MY_PAGE);
        if (missionPush != null && missionPush.Id == GameDefine.MISSION_VER2_18)
        {
            IsShowArrowRecommendArea = true;
        }
        else
        {
            missionPush = SF.Get<MissionService>().CheckPushMission(SceneTypeEnum.AREA_EVENT_LIST);
            if (missionPush != null && missionPush.ConditionType == MissionConditionTypeEnum.CLEAR_STAGE_ULTIMATE_EVENT_INIT)
            {
                AppData.UserMission userMission = SF.Get<MissionService>().GetUserMission(missionPush.Id);
                if (userMission != null && userMission.StatusType == MissionStatusTypeEnum.NEW)
                {
                    SF.Get<MissionService>().GetDetailMission(userMission.Id);
                }
            }
        }
    }

    public void OnClickHelpButton()
    {
        // The URL joins the server base, the help page id and the shared web parameters, and the
        // web view dialog receives it together with the help type.
        string url = string.Format("{0}/web/page?id={1}&{2}", SettingHelper.SERVER_URL, GameDefine.HELP_EVENT_QUEST, SettingHelper.WebParam());

        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_WEB_VIEW, null, new object[] { HelpViewModel.WebStaticType.HelpEventQuest, url });

        if (userPreferenceService.GetBool(GameDefine.HELP_EVENT_QUEST_FIRST_SHOW, false))
        {
            userPreferenceService.SetBool(GameDefine.HELP_EVENT_QUEST_FIRST_SHOW, false);
        }
    }

    protected override FooterButtonType ActiveFooterButton
    {
        get { return FooterButtonType.HOME; }
    }

    /// <summary>
    /// Rebuilds all screen state from the area service. The mask is put back first because that
    /// check reads IsShowStage and CurSelectArea, which are cleared just below.
    /// </summary>
    public void ResetScene()
    {
        isInit = true;
        // Back to prepos for area scroll after out game
        if (IsShowStage && CurSelectArea != null && RecommendArea != null && CurSelectArea.Id == RecommendArea.Id)
        {
            maskRect.localPosition = new Vector3(maskRect.localPosition.x, prePosMaskItem);
        }
        areaService.StartInitSpecialArea();
        IsClickFromBtnEvent = false;
        isAutoSnap = false;
        IsDoneAnim = true;
        isLoadDone = false;
        IsShowArea = false;
        IsSelectArea = true;
        CurSelectArea = null;
        // Setting this to false also hides BlockGO and sets the stage scroll's x scale to 0.
        IsShowStage = false;
        IsShowScrollBar = true;
        ShowbtnDetails = false;
        _isCheckCondition = false;
        IsShowBuyTicket = true;
        IsShowRecommendChar = false;
        KillerMonster = null;

        CurrentQuests.Clear();

        // The stage view's y scale is set to 0 so that the scaleY tween to 1 in OnShowStage grows
        // it from nothing.
        ScrollViewStage.GetComponent<RectTransform>().localScale = new Vector3(1, 0, 1);
       

        // Goes from the last item to the first while destroying at once, then empties the list.
        for (int i = CurAreaList.Count - 1; i >= 0; i--)
        {
            DestroyImmediate(CurAreaList[i]);
        }
        CurAreaList.Clear();

        CurUserInfo = userInfoService.FindOne();

        ScrollRectArea.enabled = true;

        IsShowArea = true;

        List<AppData.UserArea> listArea = areaService.GetListArea(AreaTypeEnum.EVENT, true);

        // RecommendArea may be null. The recommended panel, the mask and the layout offsets all
        // follow from whether it exists.
        RecommendArea = areaService.GetRecommendArea(listArea);
        IsShowRecommendArea = RecommendArea != null;
        IsShowPanelRecommend = IsShowRecommendArea;

        MaskItem.enabled = IsShowRecommendArea;
        // Must come after IsShowRecommendArea is set, because SetPosForRecommendArea chooses its
        // offsets from that property.
        SetPosForRecommendArea();
         
        if (IsShowRecommendArea)
        {           
            RecommendAreaController = new EventQuestIconController(RecommendArea);
            RecommendAreaItem.DataInstance = RecommendAreaController;            
        }
       
        // The recommended area is left out by Id. With areas 5, 7 and 9 and area 7 recommended,
        // CurrentQuests holds 5 and 9, at snap indices 0 and 1.
        foreach (var area in listArea)
        {
            if (RecommendArea == null || RecommendArea.Id != area.Id)
            {
                EventQuestIconController temp = new EventQuestIconController(area);
                CurrentQuests.Add(temp);
            }
        }

        if (CurrentQuests.Count > 0)
        {
            IsShowNotify = false;
        }
        else
        {
            IsShowNotify = true;
        }
        // Caps the number of frames WaitForInit waits at 10. For example, 14 quests give 10 and 3
        // quests give 3, and the counter restarts from zero.
        numOfBuffer = (CurrentQuests.Count > 10) ? 10 : CurrentQuests.Count;
        countAddedItem = 0;
    }

    /// <summary>
    /// Polls once per frame until the collapsing normal area clears IsWaitingAnim, then opens the
    /// recommended area through OnThisAreaClick. The header screen block set before this starts is
    /// cleared when the recommended stage tween completes.
    /// </summary>
    IEnumerator WaitForAnim()
    {
        while (IsWaitingAnim)
        {
            yield return new WaitForEndOfFrame();
        }

        OnThisAreaClick(RecommendArea);
    }

    //-- Click = Bind
    public void OnThisAreaClick(AppData.UserArea uArea)
    {
        //Show Area
        CommonLogicManager.Instance.RecommendArea = null;
        // Anything a previous click stored in the shared recommended area is cleared first, so
        // every early return below leaves it null.
        if (!IsDoneAnim)
        {
            return;
        }

        // A locked area is refused only when one of the two version flags is on; with both off,
        // the click continues to the checks below.
        if (uArea.IsLocked)
        {
            if (VersionControl.IsApplyLockFeature || VersionControl.IsApplyPushMissionV2)
            {
                if (VersionControl.IsApplyLockFeature)
                {
                    SceneManager.Instance.ShowMessageDialog(GameDefine.LOCK_AREA_LIST, GameDefine.BLOCK_PVP_MAX_LEVEL_MSG);
                }
                else if (VersionControl.IsApplyPushMissionV2)
                {
                    SceneManager.Instance.ShowMessageDialog(GameDefine.BLOCK_EVENT_VERYHARD, string.Format(GameDefine.BLOCK_EVENT_VERYHARD_MSG, CommonLogicManager.Instance.Event_Init_Name));
                }

                return;
            }
        }

        if (uArea.MasterArea != null && uArea.MasterArea.IsLockMonpass)
        {
            SceneManager.Instance.ShowCustomDialog(
                ContextEnum.DIALOG_GUILD_CONFIRM,
                DialogContext.CreateCallBacks(new Callback(OnLinkShop)),
                GameDefine.BLOCK_AREA_FOR_MONPASS_USER,
                string.Empty,
                GameDefine.BLOCK_AREA_FOR_MONPASS_RIGHT_BUTTON,
                GameDefine.BLOCK_AREA_FOR_MONPASS_LEFT_BUTTON
            );

            return;
        }

        if (uArea.IsLimitRank)
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.LIMIT_RANK_TITLE, string.Format(GameDefine.LIMIT_RANK_MSG, uArea.LimitRankInStage));

            return;
        }

        // Moving from an open normal area to the recommended one: OnShowStage with the current
        // area collapses it, and WaitForAnim opens the recommended area once that collapse
        // finishes. The screen stays blocked the whole time.
        if (IsShowStage && CurSelectArea != null && RecommendArea != null
            && uArea.Id == RecommendArea.Id && CurSelectArea.Id != RecommendArea.Id)
        {
            CommonLogicManager.Instance.RecommendArea = RecommendArea;
            SceneManager.Instance.HeaderViewModel.BlockScreen = true;
            IsWaitingAnim = true;
            OnShowStage(CurSelectArea);
            StartCoroutine(WaitForAnim());
            return;
        }
        else
        {
            if (RecommendArea != null && uArea.Id == RecommendArea.Id)
            {
                CommonLogicManager.Instance.RecommendArea = RecommendArea;
            }
        }

        CurSelectArea = uArea;

        // Multi mode with a single-player-only area: the confirm dialog's callback switches scene
        // through OnOpenStage and does not expand the area here.
        if (IsSingle == false && CurSelectArea.MasterArea.LimitType == LimitType.SINGLE)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_QUEST_CONFIRM,
                DialogContext.CreateCallBacks(new Callback(OnOpenStage)),
                GameDefine.SINGLE_QUEST_ONLY_MESSAGE);
        }
        else if (CurSelectArea.MasterArea.LimitType == LimitType.MULTI && CurSelectArea.MasterArea.LimitGuest == 1)
        {
            if (IsSingle == true)
            {
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_QUEST_CONFIRM,
                DialogContext.CreateCallBacks(new Callback(OnOpenStage)),
                GameDefine.QUEST_TWO_PLAYER_MESSAGE);
            }
            else
            {
                if (!IsShowStage)
                {
                    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_QUEST_CONFIRM,
                    DialogContext.CreateCallBacks(new Callback(OnOpenStageForTwoPpl)),
                    GameDefine.QUEST_TWO_PLAYER_MESSAGE);
                }
                else
                {
                    OnShowStage(CurSelectArea);
                }
            }
        }
        else if (IsSingle == true && CurSelectArea.MasterArea.LimitType == LimitType.MULTI)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_QUEST_CONFIRM,
                DialogContext.CreateCallBacks(new Callback(OnOpenStage)),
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
    /// Opens the stage panel for the area when it is closed and closes it when it is open. The
    /// stage list is fetched only on open, and the call is ignored while a tween runs or while
    /// DelaysAddStage is still adding. For example, with 6 stages and 3 already added, a second
    /// click is dropped.
    /// </summary>
    public void OnShowStage(AppData.UserArea _userArea)
    {
        if (IsShowStage == false)
        {
            ListStageForIndex = stageService.GetListStage(CurSelectArea.Id, false);
        }

        if (!IsDoneAnim || (IsShowStage == true && ListStageForIndex.Count != CurrentStageList.Count))
        {
            return;
        }

        if (IsShowStage == false)
        {
            IsShowLimitImage = _userArea.IsInitArea;
        }

        int tempPos = 0;
        IsDoneAnim = false;
        // Target y of the stage scroll: 195 for an excellent or king-boss recommended area, 200
        // for any other recommended area, and 200 - tempHeightRecommend, which is 20 by default,
        // for a normal area while the recommended panel is shown.
        float posY = 200f;

        if (RecommendArea != null && _userArea.Id == RecommendArea.Id)
        {
            //- Active arrow
            if (IsShowArrowRecommendArea)
            {
                IsShowArrowRecommendArea = false;
                IsShowArrowRecommendStage = true;
            }
            else if (IsShowArrowRecommendStage)
            {
                IsShowArrowRecommendArea = true;
                IsShowArrowRecommendStage = false;
            }

            if (IsShowStage == false)
            {
                //Auto Set postion when recommend type is excellent
                if (RecommendArea.MasterArea.DifficultType == DifficultTypeEnum.EXCELLENT || RecommendArea.MasterArea.DifficultType == DifficultTypeEnum.KINGBOSS)
                {
                    posY = 195f;
                }

                // ScrollView's position is saved so DelayShowArea can put it back after the
                // recommended area collapses.
                tempPosScrollView = ScrollView.localPosition.y;
                IsShowPanelRecommend = false;
                SetPosBtn(true);

                IsShowBuyTicket = false;

                if (RecommendAreaController != null && RecommendAreaController.item != null)
                {
                    RecommendAreaController.item.OnExpandItem(TIME_SLIDE);
                }

                IsShowStage = true;

                // By default, the numeric first-clear reward is shown while the area is not
                // completed. If a reward object with a type other than NONE exists, it replaces
                // that rule: only a diamond reward with Num above 0 is shown. For example, a
                // reward of 50 with no object shows 50, a diamond object with Num 30 shows 30, and
                // an object of any other type hides the reward.
                IsShowAreaFirstClearReward = _userArea.StatusType != QuestStatusTypeEnum.COMPLETED && _userArea.MasterArea.FirstClearRewad > 0;
                NumAreaFirstClearReward = _userArea.MasterArea.FirstClearRewad;

                if (_userArea.MasterArea.FirstClearRewadObj != null && _userArea.MasterArea.FirstClearRewadObj.RewardType != RewardTypeEnum.NONE)
                {
                    IsShowAreaFirstClearReward = _userArea.StatusType != QuestStatusTypeEnum.COMPLETED && _userArea.MasterArea.FirstClearRewadObj.RewardType == RewardTypeEnum.DIAMOND && _userArea.MasterArea.FirstClearRewadObj.Num > 0;
                    NumAreaFirstClearReward = _userArea.MasterArea.FirstClearRewadObj.Num;
                }

                // Special areas show the first-clear reward only when at least one of their stages
                // is ultimate difficulty.
                if (CurSelectArea.MasterArea.AreaType == AreaTypeEnum.SPECIAL)
                {
                    bool isUltimate = false;
                    foreach (var userStage in ListStageForIndex)
                    {
                        if (userStage.MasterStage.DifficultType == DifficultTypeEnum.ULTIMATE)
                        {
                            isUltimate = true;
                        }
                    }

                    if (isUltimate == false)
                    {
                        IsShowAreaFirstClearReward = false;
                    }
                }

                // Growing the panel and adding stages one per frame start together, so the list
                // fills while it expands.
                LeanTween.scaleY(ScrollViewStage, 1, TIME_SLIDE);              
                StartCoroutine(DelaysAddStage());

                CurUserInfo = userInfoService.FindOne();

                // Completion runs OnExpandComplete and lifts the header screen block set by
                // OnThisAreaClick when switching to the recommended area.
                LeanTween.moveLocalY(ScrollRectStage.gameObject, posY, TIME_SLIDE).setOnComplete((s) => {
                    OnExpandComplete();
                    SceneManager.Instance.HeaderViewModel.BlockScreen = false;
                });
               
                // Slides the recommended item's mask down by preSizeMask.
                // ActiveScrollRectRecommend later moves it back to prePosMaskItem.
                LeanTween.moveLocalY(MaskItem.gameObject, prePosMaskItem - preSizeMask, TIME_SLIDE);
            }
            else
            {
                // Closing shrinks the panel in half the slide time, and ActiveScrollRectRecommend
                // finishes the collapse.
                LeanTween.scaleY(ScrollViewStage, 0, TIME_SLIDE / 2).setOnComplete(ActiveScrollRectRecommend);
            }
        }
        else
        {

            IsShowArrowRecommendStage = false;
            // A normal area's stage scroll sits lower by the recommended panel's height when that
            // panel is shown: 200 - 180 = 20.
            posY = IsShowRecommendArea ? posY - tempHeightRecommend : posY;

            // If no entry matches, tempPos stays 0 and curIconController keeps its previous value.
            for (int i = 0; i < CurrentQuests.Count; i++)
            {
                if (CurSelectArea.Id == CurrentQuests[i].UserArea.Id)
                {
                    tempPos = i;
                    curIconController = CurrentQuests[i];
                    break;
                }
            }

            if (IsShowStage == false)
            {
                SetPosBtn(!IsShowRecommendArea);
                // Expands the snap list at the matched index. OnExpandComplete was registered in
                // BeforeLoad as this list's tween callback.
                listPoolSnap.OnExpandList(tempPos);
                IsShowBuyTicket = false;
                if (curIconController != null && curIconController.item != null)
                {
                    curIconController.item.OnExpandItem(TIME_SLIDE);
                }
                IsShowStage = true;

                IsShowAreaFirstClearReward = _userArea.StatusType != QuestStatusTypeEnum.COMPLETED && _userArea.MasterArea.FirstClearRewad > 0;
                NumAreaFirstClearReward = _userArea.MasterArea.FirstClearRewad;

                if (_userArea.MasterArea.FirstClearRewadObj != null && _userArea.MasterArea.FirstClearRewadObj.RewardType != RewardTypeEnum.NONE)
                {
                    IsShowAreaFirstClearReward = _userArea.StatusType != QuestStatusTypeEnum.COMPLETED && _userArea.MasterArea.FirstClearRewadObj.RewardType == RewardTypeEnum.DIAMOND && _userArea.MasterArea.FirstClearRewadObj.Num > 0;
                    NumAreaFirstClearReward = _userArea.MasterArea.FirstClearRewadObj.Num;
                }

                if (CurSelectArea.MasterArea.AreaType == AreaTypeEnum.SPECIAL)
                {
                    bool isUltimate = false;
                    foreach (var userStage in ListStageForIndex)
                    {
                        if (userStage.MasterStage.DifficultType == DifficultTypeEnum.ULTIMATE)
                        {
                            isUltimate = true;
                        }
                    }

                    if (isUltimate == false)
                    {
                        IsShowAreaFirstClearReward = false;
                    }
                }

                LeanTween.scaleY(ScrollViewStage, 1, TIME_SLIDE);

                StartCoroutine(DelaysAddStage());

                CurUserInfo = userInfoService.FindOne();

                LeanTween.moveLocalY(ScrollRectStage.gameObject, posY, TIME_SLIDE);
            }
            else
            {
                // Closing shrinks the panel in half the slide time, then ActiveScrollRect restores
                // the list.
                LeanTween.scaleY(ScrollViewStage, 0, TIME_SLIDE * 0.5f).setOnComplete(ActiveScrollRect);
            }
        }
    }

    /// <summary>
    /// Clears the list and adds one stage controller per frame. While this runs, CurrentStageList
    /// is shorter than ListStageForIndex, and OnShowStage ignores clicks.
    /// </summary>
    IEnumerator DelaysAddStage()
    {
        CurrentStageList.Clear();
        foreach (var stage in ListStageForIndex)
        {
            yield return null;
            CurrentStageList.Add(new UserStageController(stage));
        }
    }

    /// <summary>
    /// Checks, in this order, the mission lock, the pass block, the rank limit and the area's
    /// validity. A failed validity check shows the expired message, whose callback runs
    /// OnThisAreaClick again on the current area.
    /// </summary>
    public void OnThisStageClick(AppData.UserStage uStage)
    {
        CurUserStage = uStage;

        if (SF.Get<MissionService>().IsLockStage(CurUserStage))
        {
            if (!VersionControl.IsApplyPushMissionV2)
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.LOCK_STAGE_LIST, GameDefine.BLOCK_PVP_MAX_LEVEL_MSG);
            }
            else
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.BLOCK_EVENT_VERYHARD, string.Format(GameDefine.BLOCK_EVENT_VERYHARD_MSG, CommonLogicManager.Instance.Event_Init_Name));
            }

            return;
        }

        if (SF.Get<StageService>().IsBlockStageMonpass(uStage))
        {
            SceneManager.Instance.ShowCustomDialog(
               ContextEnum.DIALOG_GUILD_CONFIRM,
               DialogContext.CreateCallBacks(new Callback(OnLinkShop)),
               GameDefine.BLOCK_AREA_FOR_MONPASS_USER,
               string.Empty,
               GameDefine.BLOCK_AREA_FOR_MONPASS_RIGHT_BUTTON,
               GameDefine.BLOCK_AREA_FOR_MONPASS_LEFT_BUTTON
           );

            return;
        }

        if (uStage.IsLimitRank)
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.LIMIT_RANK_TITLE, string.Format(GameDefine.LIMIT_RANK_MSG, uStage.MasterStage.LimitUserRank));

            return;
        }

        BusinessResult res = areaService.ValidateArea(CurSelectArea.Id);
        if (res.result == BusinessResult.SUCCESS)
        {
            // Check stamina
            SwitchNextScene();
        }
        else
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.EXPIRED_AREA, string.Empty, new Callback(ResetSceneFail));
        }
    }

    /// <summary>
    /// When the stage panel is open, the OnThisAreaClick call reaches OnShowStage, which collapses
    /// the expired area.
    /// </summary>
    public void ResetSceneFail(params object[] args)
    {
        OnThisAreaClick(CurSelectArea);
    }

    /// <summary>
    /// Submits the stamina restore. On success it syncs the data and reloads CurUserInfo so that
    /// SwitchNextScene checks the new stamina. A failure for lack of diamonds offers the diamond
    /// shop, a full stamina bar gets its own message, and any other failure code shows nothing.
    /// </summary>
    public void OnRegenStamina(params object[] args)
    {
        UpdateStaminaBL bl = new UpdateStaminaBL();
        UpdateStaminaBL.UpdateStaminaResult result = bl.Submit() as UpdateStaminaBL.UpdateStaminaResult;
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
                SceneManager.Instance.ShowMessageDialog(string.Empty, GameDefine.NOT_ENOUGH_DIAMOND_MESSAGE,
                                new Callback(OnGoToDiamondShop));
            }
            else if (result.errorCode == BusinessResult.ERROR_CODE_STAMINA_IS_FULL)
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.STAMINA_IS_FULL_NOT_RECOVERY_TITLE, GameDefine.STAMINA_IS_FULL_NOT_RECOVERY);
            }
            else
            {
                // DO NOTHING
            }
        }
    }

    /// <summary>
    /// Continues past the first check whenever the stage cost can be paid now or once stamina
    /// refills. With a maximum of 50, current stamina of 20 and a cost of 60, it stops here. With a
    /// cost of 30, SelectStage runs and may report a stamina shortage, which leads to the recovery
    /// dialogs.
    /// </summary>
    public void SwitchNextScene()
    {
        if (CurUserInfo.StaminaMax < CurUserStage.StaminaCost && CurUserInfo.Stamina < CurUserStage.StaminaCost)
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.TITLE_NOT_ENOUGHT_MAX_STAMINA, GameDefine.NOT_ENOUGH_MAX_STAMINA);
            return;
        }

        // The condition dialog appears once; confirming sets _isCheckCondition and calls this
        // method again, which passes this check.
        if (CurUserStage.IsHaveCondition && !_isCheckCondition)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_SHOW_CONDITION,
                DialogContext.CreateCallBacks(new Callback(OnShowConditionClose),
                                              new Callback(OnShowConditionConfirm),
                                              new Callback(OnShowConditionAgain)),
                                              GameDefine.QUEST_CONDITION_CONFIRM,
                                              true,
                                              CurUserStage.MasterStage,
                                              IsSingle);

            return ;
        }

        BusinessResult res = stageService.SelectStage(CurSelectArea.Id, CurUserStage.StageId);

        if (res.result == BusinessResult.SUCCESS)
        {
            // Single mode goes to helper selection and multi mode to the multi host's team screen.
            // The killer monster and a false flag are added only when the killer applies to this
            // stage.
            if (IsSingle)
            {
                if (IsSetAutoTeamForKiller())
                {
                    SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_HELPER_SELECTION
                        , CurSelectArea, CurUserStage, false, KillerMonster);
                }
                else
                {
                    SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_HELPER_SELECTION
                        , CurSelectArea, CurUserStage);
                }
            }
            else
            {
                if (IsSetAutoTeamForKiller())
                {
                    SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_SELECT_TEAM_MULTI_HOST, multiType
                        , CurSelectArea, CurUserStage, false, KillerMonster);
                }
                else
                {
                    SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_SELECT_TEAM_MULTI_HOST, multiType
                        , CurSelectArea, CurUserStage);
                }
            }
        }
        else if (res.errorMessage == BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_STAMINA)
        {
            // Recovery is offered only when stamina is below its maximum. The mission check
            // chooses between the confirm dialog and the low-stamina dialog; both retry through
            // OnRegenStamina.
            if (CurUserInfo.Stamina < CurUserInfo.StaminaMax)
            {
                // 미션 : 회복의 묘약
                var misson = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_VER2_13);
                if (misson != null && misson.StatusType != MissionStatusTypeEnum.DONE)
                {
                    SceneManager.Instance.ShowConfirmNewDialog(GameDefine.HEADER_NOT_ENOUGHT_STAMINA, GameDefine.TITLE_NOT_ENOUGH_STAMINA, GameDefine.CONTENT_NOT_ENOUGH_STAMINA, new Callback(OnRegenStamina), null);
                }
                else
                {
                    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_LOW_STAMINA,
                        DialogContext.CreateCallBacks(new Callback(OnRegenStamina)));
                }
            }

        }
        else
        {
            Logger.Log(res.errorMessage);
        }
    }

    /// <summary>
    /// True only when a killer monster was passed in, a stage is selected, and the monster's
    /// ListStageKiller contains that stage's id.
    /// </summary>
    public bool IsSetAutoTeamForKiller()
    {
        if (KillerMonster != null
            && CurUserStage != null
            && KillerMonster.ListStageKiller.Contains(CurUserStage.StageId))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Does nothing, so _isCheckCondition stays false and the next attempt shows the condition
    /// dialog again.
    /// </summary>
    public void OnShowConditionClose(params object[] args)
    {

    }

    /// <summary>
    /// Marks the conditions as accepted before running SwitchNextScene again, so that call skips
    /// the dialog.
    /// </summary>
    public void OnShowConditionConfirm(params object[] args)
    {
        _isCheckCondition = true;
        SwitchNextScene();
    }

    /// <summary>
    /// Opens the same dialog again with the same three callbacks, so the user can loop until they
    /// close or confirm.
    /// </summary>
    public void OnShowConditionAgain(params object[] args)
    {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_SHOW_CONDITION,
                DialogContext.CreateCallBacks(new Callback(OnShowConditionClose),
                                              new Callback(OnShowConditionConfirm),
                                              new Callback(OnShowConditionAgain)),
                                              GameDefine.QUEST_CONDITION_CONFIRM,
                                              true,
                                              CurUserStage.MasterStage,
                                              IsSingle);
    }

    public void OnGoToDiamondShop(params object[] args)
    {
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_BUY_DIAMOND);
    }

    public void OnOpenStage(params object[] args)
    {
        if (IsSingle)
        {
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MULTI_EVENT, multiType, CurSelectArea);
        }
        else
        {
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_EVENT_QUEST, CurSelectArea);
        }
    }

    public void OpenCalendar()
    {
        if (IsSingle)
        {
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MULTI_EVENT, multiType);
        }
        else
        {
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_EVENT_QUEST);
        }
    }

    /// <summary>
    /// Completion of a normal area's collapse: restores the ticket button, collapses the snap list
    /// and hides the detail and recommend buttons. It collapses the icon and, when that icon has an
    /// item, starts the timer that releases WaitForAnim. IsShowStage is set to false last, which
    /// hides BlockGO.
    /// </summary>
    public void ActiveScrollRect()
    {
        IsShowBuyTicket = true;
        listPoolSnap.OnCollapseList();
        ShowbtnDetails = false;
        IsShowRecommendChar = false;
        if (curIconController != null && curIconController.item != null)
        {
            curIconController.item.OnCollapseItem(TIME_SLIDE);
            StartCoroutine(DelaysAnimOpenRecommendArea());
        }
        IsShowStage = false;
    }
    /// <summary>
    /// Waits twice the slide time, 0.6 s by default, so the icon's collapse (one slide time) has
    /// finished before WaitForAnim continues.
    /// </summary>
    IEnumerator DelaysAnimOpenRecommendArea()
    {
        yield return new WaitForSeconds(TIME_SLIDE * 2);
        IsWaitingAnim = false;
    }

    /// <summary>
    /// Completion of the recommended area's collapse: the mask slides back to prePosMaskItem and
    /// DelayShowArea finishes the work. Without a bound item, the same reset runs at once, except
    /// that ScrollView is not moved.
    /// </summary>
    private void ActiveScrollRectRecommend()
    {
        IsShowBuyTicket = true;
        listPoolSnap.OnCollapseList();
        ShowbtnDetails = false;
        IsShowRecommendChar = false;
        
        if (RecommendAreaController != null && RecommendAreaController.item != null)
        {
            RecommendAreaController.item.OnCollapseItem(TIME_SLIDE);
            LeanTween.moveLocalY(MaskItem.gameObject, prePosMaskItem, TIME_SLIDE).setOnComplete(DelayShowArea);
           
        }
        else
        {            
            IsDoneAnim = true;
            IsShowStage = false;
            IsShowPanelRecommend = true;            
            areaScroll.localPosition = new Vector3(0, areaScroll.localPosition.y);
        }
    }

    /// <summary>
    /// True after ResetScene. The first DelayShowArea then puts ScrollView at zero instead of the
    /// saved position, and sets this to false.
    /// </summary>
    bool isInit = true;
    /// <summary>
    /// Ends the recommended collapse: allows clicks again, hides the stage panel, shows the
    /// recommended panel, sets the area scroll's x to 0 and restores ScrollView's y.
    /// </summary>
    private void DelayShowArea()
    {       
        IsDoneAnim = true;
        IsShowStage = false;
        IsShowPanelRecommend = true;
        
        areaScroll.localPosition = new Vector3(0, areaScroll.localPosition.y);

        if (!isInit)
        {
            ScrollView.localPosition = new Vector3(0, tempPosScrollView);
        }
        else
        {
            ScrollView.localPosition = Vector3.zero;
        }

        isInit = false;
    }

    /// <summary>
    /// The fusion dialog opens only when the area's drop monster id is non-empty and not "0".
    /// </summary>
    public void OnShowAreaDetails(AppData.UserArea uArea)
    {
        if (!string.IsNullOrEmpty(uArea.MasterArea.DropMonsterId) && uArea.MasterArea.DropMonsterId != "0")
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_FUSION_RECEIPT, null, uArea.MasterArea.DropMonsterId);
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
            DialogContext.CreateCallBacks(new Callback(OnSwitchEditTeam), new Callback(OnSwitchGacha)),
            CurSelectArea);
    }

    /// <summary>
    /// On the auto-snap path, isAutoSnap is cleared before OnShowStage is called, so the stage
    /// opens once, and the EventControl that AutoSnap disabled is turned back on. After that,
    /// clicks are allowed again, and the detail and recommend buttons appear only for an open area
    /// that supports them.
    /// </summary>
    private void OnExpandComplete()
    {

        if (isAutoSnap && CurSelectArea != null)
        {
            isAutoSnap = false;
            OnShowStage(CurSelectArea);
            SceneManager.Instance.MyPageRealScene.EventControl.enabled = true;
        }
        IsDoneAnim = true;

        if (CurSelectArea != null && CurSelectArea.isHaveDropMonster && IsShowStage)
        {
            ShowbtnDetails = true;
        }

        if (CurSelectArea != null && CurSelectArea.IsShowRecommendChar && IsShowStage)
        {
            IsShowRecommendChar = true;
        }
    }

    public void OnAddArea(GameObject obj)
    {
       
    }    

    /// <summary>
    /// With the stage panel closed, leaves for my page, in single or multi selection. Multi mode
    /// maps EVERYONE and QRCODE to their quest types, and LINE or any other value to MultiLine.
    /// With the panel open, OnShowStage closes it. Either way, the cancel sound plays when a
    /// SoundManager instance exists.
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
                DialogEnterBattleViewModel.QuestType qType;

                switch (multiType)
                {
                    case MultiType.EVERYONE:
                        qType = DialogEnterBattleViewModel.QuestType.MultiNormal;
                        break;
                    case MultiType.QRCODE:
                        qType = DialogEnterBattleViewModel.QuestType.MultiQRCode;
                        break;
                    case MultiType.LINE:
                    default:
                        qType = DialogEnterBattleViewModel.QuestType.MultiLine;
                        break;
                }

                SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE, MypageViewModel.QuestEnum.MultiSelection, qType);
            }

        }
        else
        {
            OnShowStage(CurSelectArea);
        }

        if (SoundManager._Instance != null)
        {
            SoundManager._Instance.PlayCancel();
        }
    }

    /// <summary>
    /// Ignores a null object and calls SetActive only when the state actually changes.
    /// </summary>
    private void setActiveGO(GameObject go, bool isActive)
    {
        if (go != null && go.activeSelf != isActive)
        {
            go.SetActive(isActive);
        }
    }

    public void OnClickStageLimitDetail(AppData.UserStage uStage)
    {
        AppData.MasterStage tempStage = uStage.MasterStage;

        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_QUEST_CONDITION, null, tempStage, IsSingle);
    }

    public void OnSwitchToBuyTicket()
    {
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_EXCHANGE_TICKET);
    }

    public void OnRecommendCharClick(AppData.UserArea uArea)
    {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_RECOMMEND_MONSTER,
            DialogContext.CreateCallBacks(new Callback(OnSwitchEditTeam), new Callback(OnSwitchGacha)),
            uArea);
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
    /// Waits 0.5 s and then runs AutoSnap, which sets isAutoSnap so that OnExpandComplete opens the
    /// area's stages after the snap.
    /// </summary>
    public void DelayOpenStage(AppData.UserArea _curArea)
    {
        StartCoroutine(DelayShowStage(_curArea));
    }

    IEnumerator DelayShowStage(AppData.UserArea _curArea)
    {
        yield return new WaitForSeconds(0.5f);
        AutoSnap(_curArea);
    }

    // Recommend show/hide
    public float tempHeightRecommend = 180f;

    /// <summary>
    /// With the recommended panel shown, the area scroll moves down and shrinks by
    /// tempHeightRecommend, and the stage scroll moves down by the same amount. Otherwise all three
    /// take their BeforeLoad baselines. For example, a baseline y of -100 and a height of 900
    /// become -280 and 720. Every call also sets x to 0.
    /// </summary>
    private void SetPosForRecommendArea()
    {
        if (!IsShowRecommendArea)
        {
            areaScroll.localPosition = new Vector3(0, prePosAreaScroll);
            areaScroll.sizeDelta = new Vector2(areaScroll.sizeDelta.x, preSizeArea);
            stageScroll.localPosition = new Vector3(0, prePosStageScroll);

        }
        else
        {
            areaScroll.localPosition = new Vector3(0, prePosAreaScroll - tempHeightRecommend);
            areaScroll.sizeDelta = new Vector2(areaScroll.sizeDelta.x, preSizeArea - tempHeightRecommend);

            stageScroll.localPosition = new Vector3(0, prePosStageScroll - tempHeightRecommend);
        }
    }

    /// <summary>
    /// isNormal keeps the detail and recommend buttons at their baseline, 5 higher when no
    /// recommended panel is shown, with a full-height stage scroll. Otherwise the buttons drop by
    /// tempHeightRecommend - 6 and the stage scroll loses tempHeightRecommend + 5. For example, a
    /// baseline y of 300 becomes 126, and a height of 800 becomes 615.
    /// </summary>
    private void SetPosBtn(bool isNormal)
    {
        if (isNormal)
        {
            float tempH = 0f;
            if (!IsShowRecommendArea)
            {
                tempH = 5f;
            }

            btnDetail.localPosition = new Vector3(btnDetail.localPosition.x, prePosButton + tempH);
            btnRecommend.localPosition = new Vector3(btnRecommend.localPosition.x, prePosButton + tempH);
            stageScroll.sizeDelta = new Vector2(stageScroll.sizeDelta.x, preSizeStage);
        }
        else
        {
            btnDetail.localPosition = new Vector3(btnDetail.localPosition.x, prePosButton - tempHeightRecommend + 6);
            btnRecommend.localPosition = new Vector3(btnRecommend.localPosition.x, prePosButton - tempHeightRecommend + 6);
            stageScroll.sizeDelta = new Vector2(stageScroll.sizeDelta.x, preSizeStage - tempHeightRecommend - 5);
        }
    }

    /// <summary>
    /// Clears the shared recommended area that OnThisAreaClick may have stored.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        CommonLogicManager.Instance.RecommendArea = null;
    }

    /// <summary>
    /// Frame counter and target read by WaitForInit; ResetScene sets both.
    /// </summary>
    int countAddedItem = 0;
    int numOfBuffer = 0;

    /// <summary>
    /// The rect argument is not read; the call only schedules the resize below.
    /// </summary>
    public void AddFooterItemSizeToList(RectTransform rect)
    {
        // Set the size of stage scrollview 
        StartCoroutine(ResizeScrollViewStageToFitWithFotterItem());
    }

    /// <summary>
    /// While a resize is pending, further calls are dropped rather than queued.
    /// </summary>
    bool isInCoroutineResizeScrollViewStage = false;
    /// <summary>
    /// After 0.1 s, adds footerItems' height to ScrollViewStage's height. The change adds up across
    /// runs: a footer of 120 on a height of 600 gives 720, and a second run gives 840.
    /// </summary>
    IEnumerator ResizeScrollViewStageToFitWithFotterItem()
    {
        if (isInCoroutineResizeScrollViewStage || footerItems == null)
        {
            yield break;
        }

        isInCoroutineResizeScrollViewStage = true;
        yield return new WaitForSeconds(0.1f);

        RectTransform rect = ScrollViewStage.GetComponent<RectTransform>();
        if (rect == null)
        {
            yield break;
        }

        rect.sizeDelta += new Vector2(0, footerItems.sizeDelta.y);
        isInCoroutineResizeScrollViewStage = false;
    }
}
