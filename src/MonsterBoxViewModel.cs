/*
 * Drives a data-bound monster box list. It asks the monster service for a sorted, filtered list of
 * user monsters, wraps each one in a MonsterIconController cached in listTemp by monster Id, and
 * exposes them through monsterListMain. BeforeLoad starts a coroutine that fills the list a few
 * icons per frame and then sets isInit, which gates BeforeShow's rebuild paths and any queued
 * disable filters. Listeners for monster, rental and lease models patch or evict cached icons, and
 * sort or filter changes rebuild the list through RefreshListMonster or InitListCustom. Clicks
 * toggle selections with 1-based indexes and pass them to caller-supplied callbacks, while tween
 * loops blink shader values during display and a 30-second repeat releases expired rentals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AppData;
using Foundation.Databinding.Components;
using Foundation.Databinding.Model;
using UnityEngine;
using UnityEngine.UI;

public class MonsterBoxViewModel : SceneContext
{
    public bool IsLockDetails;

    public ListPoolBinder ListPool;
    /// <summary>
    /// The box whose RectTransform SetMainBoxSize resizes and moves; BeforeLoad captures its
    /// starting size in preSize.
    /// </summary>
    public GameObject MonsterBox;
    /// <summary>
    /// TempBox, EditeamTempBox, FusionBox and TicketTempBox are layout templates: SetMainBoxSize
    /// copies one template's sizeDelta and localPosition onto MonsterBox.
    /// </summary>
    public GameObject TempBox;
    public GameObject EditeamTempBox;
    public GameObject FusionBox;
    public GameObject TicketTempBox;

    /// <summary>
    /// Icons currently shown, in service order after filtering; RefreshListMonster and
    /// InitListCustom rebuild it, and RefreshMonster and the rental handlers patch it in place.
    /// </summary>
    public ObservableCollection<MonsterIconController> monsterListMain = new ObservableCollection<MonsterIconController>();

    /// <summary>
    /// Cache of icon controllers keyed by UserMonster Id that lasts across rebuilds, so an icon
    /// keeps its state while filters and sorts change; the change handlers evict an entry so the
    /// next rebuild makes a fresh controller from current data.
    /// </summary>
    public Dictionary<string, MonsterIconController> listTemp = new Dictionary<string, MonsterIconController>();
    /// <summary>
    /// Monsters seen in rental or lease events, keyed by Id; an entry is added on a new rental or
    /// lease and dropped when a cached icon is released.
    /// </summary>
    public Dictionary<string, UserMonster> listRental = new Dictionary<string, UserMonster>();

    public ScrollRectThreshold scrollRect;

    /// <summary>
    /// Selected icons in selection order; after RefreshSelectedIndex an icon's position here plus
    /// one is its displayed index.
    /// </summary>
    public List<MonsterIconController> selectedMonster = new List<MonsterIconController>();

    /// <summary>
    /// Icons that ignore selection clicks; ClearDisableMonster restores their flags and empties the
    /// collection.
    /// </summary>
    public ObservableCollection<MonsterIconController> disableMonster = new ObservableCollection<MonsterIconController>();

    /// <summary>
    /// Icons that RemoveMonsterFilter took out of monsterListMain; every rebuild clears it.
    /// </summary>
    public ObservableCollection<MonsterIconController> removeList = new ObservableCollection<MonsterIconController>();

    public List<UserMonster> monsterList = new List<UserMonster>();

    public bool isSmallBox = false;

    public bool isExchangeRuneBox = false;

    /// <summary>
    /// Saved list position; SetPosMonsterBox reads a y of zero as nothing saved and scrolls to the
    /// top instead.
    /// </summary>
    public Vector2 CurPosListMonster = Vector2.zero;

    public Scrollbar scrollBar;

    /// <summary>
    /// False marks a pending sort. DoSort applies it on a reload that has no confirm flag and then
    /// sets this back to true.
    /// </summary>
    public bool IsSortDone = true;

    /// <summary>
    /// Monster Ids that override each model's IsInTeam flag. When empty, the flag from UserMonster
    /// is used; in edit-team mode the index of an Id picks its sub slot label.
    /// </summary>
    public List<string> InTeamCustom = new List<string>();

    /// <summary>
    /// Shader material whose _Alpha the sort blink loop tweens.
    /// </summary>
    public Material customMaterial;

    /// <summary>
    /// Materials whose _Jump value OnBlinkNewIcon tweens one after another.
    /// </summary>
    public Material[] listNewMaterial;

    /// <summary>
    /// stepCountBuffer, stepCountPrefab, itemBuffer and numItemPrefab pace OnMonsterStreamLoad: it
    /// yields one frame after every itemBuffer + 1 monsters until numItemPrefab yields have passed,
    /// then adds the rest without waiting.
    /// </summary>
    private int stepCountPrefab = 0;

    private int stepCountBuffer = 0;

    public float loadTimeBuffer = 0.02f;

    public int itemBuffer = 1;

    public int numItemPrefab = 50;

    /// <summary>
    /// Default MonsterBox size captured in BeforeLoad; the last branch of SetMainBoxSize restores
    /// it.
    /// </summary>
    private Vector2 preSize;

    /// <summary>
    /// Attribute filter passed to the service; any entry counts as a non-default filter for
    /// IsBlinkSort.
    /// </summary>
    public List<AttributeTypeEnum> attFilterList = new List<AttributeTypeEnum>();

    public List<string> _classFilterList = new List<string>();

    public List<StatusTypeEnum> _statusFilterList = new List<StatusTypeEnum>();

    /// <summary>
    /// True from AfterShow until BeforeHide; the blink tweens and loops check it and stop
    /// rescheduling once it is false.
    /// </summary>
    private bool isShow = false;

    public bool isFavoriteSort = false;

    /// <summary>
    /// When true, rebuilds go through InitListCustom and keep only monsters whose Id is in
    /// CustomFilterList; BeforeHide clears it.
    /// </summary>
    public bool isCustomFilter = false;

    /// <summary>
    /// Set when the streamed load finishes; IsReadyShow returns it and DelayToDisable waits on it.
    /// </summary>
    public bool isInit = false;

    /// <summary>
    /// Makes InitListCustom drop only favourite monsters from the selection instead of clearing the
    /// whole selection.
    /// </summary>
    public bool IsClearSelectMonster = false;

    public bool isSellingDialogActive = false;
    /// <summary>
    /// Cap on selections that OnClickMonster checks; at zero no unselected icon can be picked,
    /// though selected icons can still be deselected.
    /// </summary>
    public int limitSelect = 0;

    /// <summary>
    /// Set by OnUserMonsterChange when a favourite flag differs or the rental status is NONE; in
    /// evolution mode BeforeShow resets it and runs a full refresh.
    /// </summary>
    [HideInInspector]
    public bool _monsterHasChanged; // them bien de khi da cap nhat list monster trong Monster Box thi khong can phai goi Init lai nua

    /// <summary>
    /// Set by OnUserMonsterChange on every monster event; BeforeLoad, BeforeShow and
    /// FilterEvolutionMonster reset it.
    /// </summary>
    [HideInInspector]
    public bool _monsterChangeData; // Onchange data monsterbox noi dung thay doi goi ham change vaf set lai sort,ban close reopen lai ko can set sort

    /// <summary>
    /// Caller-supplied click handler. OnClickMonster does nothing without it, and Init resets it to
    /// null, so handlers must be attached after Init.
    /// </summary>
    public Action<MonsterIconController> OnClickAction;

    /// <summary>
    /// Called instead of the selection toggle when a disabled icon is clicked in normal selection
    /// mode.
    /// </summary>
    public Action<MonsterIconController> OnClickDisableMonster;

    /// <summary>
    /// Called after a confirmed sort in DoSort.
    /// </summary>
    public Action OnClickSortAction;


    /// <summary>
    /// Current sort order; ATTRIBUTE is the default that, with no filters set, leaves IsBlinkSort
    /// off.
    /// </summary>
    public MonsterService.UserMonsterSortEnum preSortType = MonsterService.UserMonsterSortEnum.ATTRIBUTE;


    public MonsterIconController CurStrengthenController = null;

    private MonsterService monsterService = SF.Get<MonsterService>();

    private UserInfoService userInfoService = SF.Get<UserInfoService>();

    private RentalService rentalService = SF.Get<RentalService>();

    private UserLeaseService userLeaseService = SF.Get<UserLeaseService>();

    /// <summary>
    /// Read once when the object is created; CheckTimeRental multiplies it by 1000 before adding it
    /// to a lease's RentalDate.
    /// </summary>
    private long expireTime = CRUDFactory.GetCRUDByModel<MasterAppSetting>().FindOne().RentalExpireTime;

    /// <summary>
    /// Labels for edit-team slots, indexed by a monster's position in InTeamCustom.
    /// </summary>
    private string[] MonsterTeamPosition = new string[] { GameDefine.SUB1, GameDefine.SUB2, GameDefine.SUB3 };

    private bool isFilterAllClass = false;

    private bool _isFilterAllStatus = false;

    private bool _isEvo = false;

    private bool _isEmptyBox = false;

    private bool _isLockSortBtn = false;

    private bool _isBlinkSort = false;

    public bool isEditeam;

    public bool isAwake;

    /// <summary>
    /// Switches OnClickMonster to strengthen mode, which numbers icons through CurSelecting and
    /// IsShowIndex instead of selectedMonster; RefreshListMonster turns it off.
    /// </summary>
    public bool StrengthenSelecting;

    /// <summary>
    /// While StrengthenSelecting is on, a positive count makes the blink loop fade icons in and
    /// out.
    /// </summary>
    public int SameFamilyCount = 0;

    /// <summary>
    /// Selection count that strengthen mode compares with limitSelect.
    /// </summary>
    public int CurSelecting = 0;

    public bool isInNewMission12 = false;

    /// <summary>
    /// Handles for the running blink coroutines and tweens, kept so AfterShow and BeforeHide can
    /// stop or reset them and no loop runs twice.
    /// </summary>
    private IEnumerator coroutineNewIcon;

    private IEnumerator coroutineSkillName;

    private LTDescr leanTweenSkillName;

    private LTDescr leanTweenNewIcon;

    /// <summary>
    /// Cached result of HasMonsterRentalInBox; when true, the blink loop fades icons and
    /// ResetStateLease skips idle animations.
    /// </summary>
    private bool isHasMonsterRental = false;

    public List<string> classFilterList
    {
        get
        {
            return _classFilterList;
        }
        set
        {
            _classFilterList = value;
        }
    }

    public List<StatusTypeEnum> StatusFilterList
    {
        get
        {
            return _statusFilterList;
        }
        set
        {
            _statusFilterList = value;
        }
    }

    public bool IsFilterAllClass
    {
        get
        {
            return isFilterAllClass;
        }
        set
        {
            isFilterAllClass = value;
            // Choosing all classes drops any specific class filter, so the service receives an
            // empty list.
            if (isFilterAllClass)
            {
                classFilterList = new List<string>();
            }
        }
    }

    public bool IsFilterAllStatus
    {
        get
        {
            return _isFilterAllStatus;
        }
        set
        {
            _isFilterAllStatus = value;

            // Choosing all statuses drops any specific status filter in the same way.
            if (IsFilterAllStatus)
            {
                StatusFilterList = new List<StatusTypeEnum>();
            }
        }
    }

    public bool IsEvo
    {
        get { return _isEvo; }
        set
        {
            _isEvo = value;
            NotifyProperty("IsEvo", value);
        }
    }

    public bool IsEmptyBox
    {
        get { return _isEmptyBox; }
        set
        {
            _isEmptyBox = value;
            NotifyProperty("IsEmptyBox", value);
        }
    }

    public bool IsLockSortBtn
    {
        get { return _isLockSortBtn; }
        set
        {
            _isLockSortBtn = value;
            NotifyProperty("IsLockSortBtn", value);
        }
    }

    public bool IsBlinkSort
    {
        get { return _isBlinkSort; }
        set
        {
            _isBlinkSort = value;
            NotifyProperty("IsBlinkSort", value);
        }
    }

    private string _evoHeaderName = string.Empty;

    public string EvoHeaderName
    {
        get { return _evoHeaderName; }
        set
        {
            _evoHeaderName = value;
            NotifyProperty("EvoHeaderName", value);
        }
    }

    private string _titleNoneBox = string.Empty;

    public string TitleNoneBox
    {
        get { return _titleNoneBox; }
        set
        {
            _titleNoneBox = value;
            NotifyProperty("TitleNoneBox", value);
        }
    }

    /// <summary>
    /// Restarts blink-bound visuals together. Toggling IsBlinkSort to false and then true sends two
    /// change notifications, so bindings see a fresh transition to true. The same off-on toggle is
    /// applied to the edit-team scene's selected frame and in-team selection, and the evolution
    /// scene's blink is reset. Nothing happens unless IsBlinkSort is already on.
    /// </summary>
    public void OnResetBlinkSort()
    {
        if (_isBlinkSort)
        {
            IsBlinkSort = false;
            IsBlinkSort = true;

            if (SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_EDIT_TEAM_SELECT_MONSTER)
            {
                MonsterBoxEditTeamSelectController monsterBoxEditTeamSelectController = SceneManager.Instance.GetRef(ContextEnum.SCENE_EDIT_TEAM_SELECT_MONSTER) as MonsterBoxEditTeamSelectController;

                if (monsterBoxEditTeamSelectController != null)
                {
                    if (monsterBoxEditTeamSelectController.currentIconSelect != null && monsterBoxEditTeamSelectController.currentIconSelect.IsShowFrameSelect)
                    {
                        monsterBoxEditTeamSelectController.currentIconSelect.IsShowFrameSelect = false;
                        monsterBoxEditTeamSelectController.currentIconSelect.IsShowFrameSelect = true;
                    }

                    if (monsterBoxEditTeamSelectController.currentMonsterInTeam != null
                        && monsterBoxEditTeamSelectController.currentMonsterInTeam.IsSelect)
                    {
                        monsterBoxEditTeamSelectController.currentMonsterInTeam.IsSelect = false;
                        monsterBoxEditTeamSelectController.currentMonsterInTeam.IsSelect = true;
                    }
                }
            }

            if (SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_EVOLUTION)
            {
                EvolutionViewModel evolutionViewModel = (EvolutionViewModel)SceneManager.Instance.GetRef(ContextEnum.SCENE_EVOLUTION);
                evolutionViewModel.ResetBlink();
            }
        }
    }

    /// <summary>
    /// Monsters allowed in custom mode; InitListCustom matches them by Id and copies each one's
    /// SortKey onto its icon.
    /// </summary>
    public List<UserMonster> CustomFilterList { get; set; } = new List<UserMonster>();

    public override bool IsReadyShow
    {
        get
        {
            return isInit;
        }
    }

    protected override FooterButtonType ActiveFooterButton { get { return FooterButtonType.MONSTER; } }

    /// <summary>
    /// With three arguments, args[1] is a disable predicate and args[2] an extra click handler, and
    /// args[0] is not read here. A single argument is a setup callback that runs at once on this
    /// view model. Other counts reach only the base class.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);

        if (args != null && args.Length == 3)
        {
            // Applied only once loading ends, because DelayToDisable waits on IsReadyShow.
            AddDisableFilter((Func<MonsterIconController, bool>)args[1]);
            // Appended with +=, so it stacks with handlers already attached; Init clears them all.
            OnClickAction += (Action<MonsterIconController>)args[2];
        }

        if (args != null && args.Length == 1)
        {
            Setup((Action<MonsterBoxViewModel>)args[0]);
        }
    }
    /// <summary>
    /// Stops the blink loops. Setting isShow to false ends their rescheduling, and the running
    /// coroutines and tweens are stopped or reset at once. The custom filter and team override are
    /// dropped so the next show starts from the plain list.
    /// </summary>
    public override void BeforeHide()
    {
        base.BeforeHide();

        isShow = false;
        isCustomFilter = false;
        InTeamCustom.Clear();

        if (coroutineNewIcon != null)
        {
            StopCoroutine(coroutineNewIcon);
        }

        if (coroutineSkillName != null)
        {
            StopCoroutine(coroutineSkillName);
        }

        if (leanTweenSkillName != null)
        {
            leanTweenSkillName.reset();
        }

        if (leanTweenNewIcon != null)
        {
            leanTweenNewIcon.reset();
        }
    }

    public void Setup(Action<MonsterBoxViewModel> setupAction)
    {
        setupAction.Invoke(this);
    }
    public override List<ContextEnum> HideModules()
    {
        List<ContextEnum> retList = base.HideModules();

        return retList;
    }

    /// <summary>
    /// Logs every argument as an error and does nothing else.
    /// </summary>
    public void MessageOK(params object[] args)
    {
        foreach (var arg in args)
        {
            Debug.LogError(arg);
        }
    }

    /// <summary>
    /// Subscribes the three change handlers for the monster, rental and lease models.
    /// </summary>
    protected override void Awake()
    {
        this.RegisterListener<UserMonster>(OnUserMonsterChange);
        this.RegisterListener<UserRental>(OnUserRentalChange);
        this.RegisterListener<UserLease>(OnUserLeaseChange);
        base.Awake();
    }

    /// <summary>
    /// A lease in RENTAL state for a monster not yet recorded is added to listRental. Otherwise, if
    /// the monster has a cached icon, it is dropped from listRental and listTemp so the next
    /// rebuild creates a new icon. In both cases the monster then goes through OnUserMonsterChange.
    /// Events without a monster Id are ignored.
    /// </summary>
    public void OnUserLeaseChange(UserLease lease)
    {
        if (lease == null || lease.UserMonster == null || string.IsNullOrEmpty(lease.UserMonster.Id) )
        {
            return;
        }

        if (!listRental.ContainsKey(lease.UserMonster.Id) && lease.StatusType == UserRentalStatusEnum.RENTAL)
        {
            listRental.Add(lease.UserMonster.Id, lease.UserMonster);
        }
        else if (listTemp.TryGetValue(lease.UserMonster.Id, out MonsterIconController monsterIconController))
        {
            isHasMonsterRental = HasMonsterRentalInBox();
            listRental.Remove(lease.UserMonster.Id);
            listTemp.Remove(lease.UserMonster.Id);
        }

        OnUserMonsterChange(lease.UserMonster);
    }


    /// <summary>
    /// Mirrors the lease handler for rentals. Any non-RELEASE status for a monster not yet recorded
    /// adds it. A RELEASE for a cached icon removes that icon from the shown list, recomputes the
    /// rental flag and evicts it from both dictionaries. Unlike the lease handler, this one doesn't
    /// forward to OnUserMonsterChange.
    /// </summary>
    public void OnUserRentalChange(UserRental rental)
    {
        if (rental == null || rental.UserMonster == null 
            || string.IsNullOrEmpty(rental.UserMonster.Id))
        {
            return;
        }

        if (!listRental.ContainsKey(rental.UserMonster.Id) && rental.StatusType != UserRentalStatusEnum.RELEASE)
        {
            listRental.Add(rental.UserMonster.Id, rental.UserMonster);
        }
        else if (rental.StatusType == UserRentalStatusEnum.RELEASE
            && listTemp.TryGetValue(rental.UserMonster.Id, out MonsterIconController monsterIconController))
        {
            // The rental flag is recomputed only when the icon was actually shown.
            if (monsterListMain.Contains(monsterIconController))
            {
                monsterListMain.Remove(monsterIconController);
                isHasMonsterRental = HasMonsterRentalInBox();
            }

            listRental.Remove(rental.UserMonster.Id);
            listTemp.Remove(rental.UserMonster.Id);
        }
    }
    /// <summary>
    /// Finds the shown icon with the same Id, marks a structural change when its favourite flag
    /// differs or its rental status is NONE, and swaps in the new model. The listTemp entry is then
    /// evicted even when no icon was shown, so any later rebuild creates a fresh controller. A null
    /// monster throws at monster.Id.
    /// </summary>
    public void OnUserMonsterChange(UserMonster monster)
    {
        _monsterChangeData = true;
        foreach (MonsterIconController monsterIcon in monsterListMain)
        {
            if (monsterIcon.UserMonster.Id == monster.Id)
            {
                if (monsterIcon.IsFavorite != monster.IsFavourite)
                {
                    _monsterHasChanged = true;
                }

                if (monster.RentalStatusType == RentalStatusTypeEnum.NONE)
                {
                    // Clearing IsRental here stops the blink and idle checks from still treating
                    // the icon as rented.
                    monsterIcon.IsRental = false;
                    _monsterHasChanged = true;
                }

                monsterIcon.UserMonster = monster;

                break;
            }
        }

        if (listTemp.ContainsKey(monster.Id))
        {
            listTemp.Remove(monster.Id);
        }
    }

    bool isCount = true;

    /// <summary>
    /// Resets state for a fresh load and starts the streamed fill; OnMonsterStreamLoad hides the
    /// loading overlay shown here when it ends. preSize is captured before anything resizes
    /// MonsterBox, and preSortType and the class flag are set before the coroutine, which reads
    /// them immediately.
    /// </summary>
    public override void BeforeLoad()
    {
        base.BeforeLoad();

        IsEmptyBox = false;
        stepCountBuffer = 0;
        stepCountPrefab = 0;
        MaxSelectedMonster = GameDefine.MAX_NUM_SELLING_BOX;
        preSize = MonsterBox.GetComponent<RectTransform>().sizeDelta;

        preSortType = MonsterService.UserMonsterSortEnum.ATTRIBUTE;
        SortText = GameDefine.ATTRIBUTE_SORT_TYPE;

        ListPool.HasSegment = false;
        IsFilterAllClass = true;
        IsFilterAllStatus = true;
        StatusFilterList = new List<StatusTypeEnum>();
        classFilterList = new List<string>();
        isInit = false;
        SceneManager.Instance.ShowLoading(true, true);
        _monsterChangeData = false;
        StartCoroutine(OnMonsterStreamLoad());
        TitleNoneBox = GameDefine.NONE_MONSTER_BOX;

        // Runs OnCheckReleaseMonsterRental now and then every 30 seconds. The method is looked up
        // by name, so renaming it stops the calls without a compile error.
        InvokeRepeating("OnCheckReleaseMonsterRental", 0.0f, 30.0f);
    }

    /// <summary>
    /// Fetches the full list with no attribute, class or status filter and adds an icon for each
    /// monster not already cached. Cached and new monsters both count toward the pacing. With
    /// itemBuffer 1 and numItemPrefab 50 it yields after every second monster for the first 50
    /// yields, so about 100 entries spread over 50 frames and the rest arrive in one frame.
    /// </summary>
    private IEnumerator OnMonsterStreamLoad()
    {
        monsterList = monsterService.GetList(preSortType, null, isFavoriteSort, null, null);
        for (int i = 0; i < monsterList.Count; i++)
        {
            if (!listTemp.ContainsKey(monsterList[i].Id))
            {
                MonsterIconController m = new MonsterIconController(monsterList[i]);
                listTemp.Add(m.UserMonster.Id, m);
                m.OnChangeViewMode(preSortType, IsFilterAllClass);
                monsterListMain.Add(m);
            }
            stepCountBuffer++;
            if (stepCountBuffer > itemBuffer)
            {
                stepCountBuffer = 0;
                stepCountPrefab++;
                if (stepCountPrefab > numItemPrefab)
                {
                    continue;
                }
                else
                {
                    yield return new WaitForEndOfFrame();
                }
            }
        }

        // Team flags, then isInit, so anything waiting on IsReadyShow sees the finished list.
        OnCheckInTeam();
        isInit = true;
        SceneManager.Instance.HideLoading();

        // The user's current rental, if shown, is not counted: 30 icons with one rented gives 29.
        CurNumMonster = CheckMonsterRental() ? monsterListMain.Count - 1 : monsterListMain.Count;
        // True only when no icons exist at all; a box holding just the rented monster has
        // CurNumMonster 0 but is not empty.
        IsEmptyBox = CurNumMonster <= 0 && !(monsterListMain.Count > 0);
    }

    /// <summary>
    /// Refreshes counters and picks how to rebuild. Before loading ends, only the indicator shows.
    /// Custom mode reruns InitListCustom, and outside evolution the list is fully rebuilt. In
    /// evolution, a pending structural change triggers a full rebuild and clears the selection;
    /// otherwise InitListContent only appends uncached monsters, so the current order and scroll
    /// position stay.
    /// </summary>
    public override void BeforeShow()
    {
        base.BeforeShow();
        IsHaveTicketBerry = false;
        TotalTicketBerry = 0;
        IsBlinkSort = false;
        removeList.Clear();

        // Box capacity from the user info record, cast to int.
        MaxNumMonster = (int)userInfoService.FindOne().MonterBox;
        CurSelectedMonster = selectedMonster.Count;
        IsActiveMenu = true;
        IsShowIndex = false;
        _monsterChangeData = false;
        if (!isInit)
        {
            UIIndicator.Show();
        }
        else
        {
            #region editeam
            UIIndicator.Hide();
            OnCheckInTeam();
            #endregion
            // Sua lai flow edit team neu k co cai nay no se bi init lai monster do do thay doi lon tren xuong lmao
            if (isCustomFilter)
            {
                InitListCustom();
                // The same default-state test is used throughout the class: any sort other than
                // ATTRIBUTE, a class or status filter, favourite sort or an attribute filter turns
                // the sort blink on.
                if (preSortType != MonsterService.UserMonsterSortEnum.ATTRIBUTE || !IsFilterAllStatus || !IsFilterAllClass || isFavoriteSort || attFilterList.Count > 0)
                {
                    IsBlinkSort = true;

                }
                else
                {
                    IsBlinkSort = false;
                }
            }
            else
            {
                if (!IsEvo)
                {
                    RefreshListMonster();

                }
                else
                {
                    if (_monsterHasChanged)
                    {
                        _monsterHasChanged = false;
                        RefreshListMonster();
                        ClearSelectedMonster();
                        return;
                    }
                    InitListContent();

                    if (preSortType != MonsterService.UserMonsterSortEnum.ATTRIBUTE || !IsFilterAllStatus || !IsFilterAllClass || isFavoriteSort || attFilterList.Count > 0)
                    {
                        IsBlinkSort = true;
                    }
                    else
                    {
                        IsBlinkSort = false;
                    }

                    SetPosMonsterBox();
                }
            }

        }
    }

    /// <summary>
    /// Same as the initialized custom path of BeforeShow, but callable outside a show cycle; it
    /// neither resets the ticket values nor calls the base.
    /// </summary>
    public void FilterEvolutionMonster()
    {
        IsBlinkSort = false;
        removeList.Clear();

        MaxNumMonster = (int)userInfoService.FindOne().MonterBox;
        CurSelectedMonster = selectedMonster.Count;
        IsActiveMenu = true;
        IsShowIndex = false;
        _monsterChangeData = false;
        if (!isInit)
        {
            UIIndicator.Show();
        }
        else
        {
            #region editeam
            UIIndicator.Hide();
            OnCheckInTeam();
            #endregion
            // Sua lai flow edit team neu k co cai nay no se bi init lai monster do do thay doi lon tren xuong lmao
            InitListCustom();
            if (preSortType != MonsterService.UserMonsterSortEnum.ATTRIBUTE || !IsFilterAllStatus || !IsFilterAllClass || isFavoriteSort || attFilterList.Count > 0)
            {
                IsBlinkSort = true;

            }
            else
            {
                IsBlinkSort = false;
            }
        }
    }

    /// <summary>
    /// Restores a saved list position when there is one; otherwise it sets the normalized vertical
    /// position to 1, which is the top in Unity's ScrollRect.
    /// </summary>
    public void SetPosMonsterBox()
    {
        if (CurPosListMonster.y != 0)
        {
            ListPool.transform.localPosition = CurPosListMonster;
        }
        else
        {
            scrollRect.verticalNormalizedPosition = 1; //set pos ban dau cho viec vuot icon monster
        }
    }
    /// <summary>
    /// Old loops are stopped before new ones start so two copies never drive the same materials;
    /// the sort blink begins with a 0.25-second fade out.
    /// </summary>
    public override void AfterShow()
    {
        base.AfterShow();

        if (coroutineNewIcon != null)
        {
            StopCoroutine(coroutineNewIcon);
        }

        if (coroutineSkillName != null)
        {
            StopCoroutine(coroutineSkillName);
        }

        coroutineNewIcon = OnBlinkNewIcon();
        isShow = true;
        OnBlinkSkillName(true, 0.25f);
        StartCoroutine(coroutineNewIcon);

        ResetStateLease();
    }

    /// <summary>
    /// Icons play their idle animation only when no class filter is active and no rental is in the
    /// box; in the other cases OnCheckSortType fades them during the blink loop.
    /// </summary>
    private void ResetStateLease()
    {
        isHasMonsterRental = HasMonsterRentalInBox();

        if (IsFilterAllClass && !isHasMonsterRental)
        {
            foreach (var monsterIcon in monsterListMain)
            {
                monsterIcon.OnSetAnimIdle();
            }
        }
    }

    /// <summary>
    /// True as soon as any shown icon is flagged as rental; false for an empty list.
    /// </summary>
    bool HasMonsterRentalInBox()
    {
        foreach (MonsterIconController monsterIcon in monsterListMain)
        {
            if (monsterIcon.IsRental)
            {
                return true;
            }
        }
        return false;
    }

    public void OnEditTeamChange()
    {
    }

    /// <summary>
    /// Rebuilds the list from the filtered service result, keeping only monsters whose Id is in
    /// CustomFilterList and copying that entry's SortKey. The order follows the service list, not
    /// CustomFilterList, and cached icons are reused. When isResetAll is false, as DoSort calls it,
    /// disabled icons and the selection survive. Otherwise both are cleared, unless
    /// IsClearSelectMonster is set, in which case only favourites are pruned.
    /// </summary>
    private void InitListCustom(bool isResetAll = true)
    {
        removeList.Clear();
        monsterListMain.Clear();
        monsterList.Clear();
        if (isResetAll)
        {
            ClearDisableMonster();
        }

        monsterList = monsterService.GetList(preSortType, attFilterList,
            isFavoriteSort, classFilterList, StatusFilterList);

        // Segmented lists get the evolution ordering applied on top of the service sort.
        if (ListPool.HasSegment)
        {
            monsterList = monsterService.SortEvoMonster(monsterList);
        }

        for (int i = 0; i < monsterList.Count; i++)
        {
            // The nested scan costs the list size times the filter size; break stops at the first
            // Id match.
            for (int j = 0; j < CustomFilterList.Count; j++)
            {
                if (CustomFilterList[j].Id == monsterList[i].Id)
                {
                    if (!listTemp.TryGetValue(monsterList[i].Id, out MonsterIconController m))
                    {
                        m = new MonsterIconController(monsterList[i]);
                        listTemp.Add(m.UserMonster.Id, m);
                    }

                    m.SortKey = CustomFilterList[j].SortKey;
                    m.OnChangeViewMode(preSortType, IsFilterAllClass);
                    monsterListMain.Add(m);
                    if (InTeamCustom.Count == 0)
                    {
                        m.IsInTeam = m.UserMonster.IsInTeam;
                    }
                    else
                    {
                        m.IsInTeam = InTeamCustom.Contains(m.UserMonster.Id);
                    }

                    break;
                }
            }
        }

        if (IsClearSelectMonster)
        {
            // Walks backward so RemoveAt doesn't shift entries that are not yet checked.
            for (int i = selectedMonster.Count - 1; i >= 0; i--)
            {
                if (selectedMonster[i].UserMonster.IsFavourite)
                {
                    selectedMonster[i].IsShowIndex = false;
                    selectedMonster.RemoveAt(i);
                }
            }
            // Renumbers the remaining selections from 1 and points them at the icons now in the
            // list.
            RefreshSelectedIndex();
        }
        else if (isResetAll)
        {
            ClearSelectedMonster();
        }

        if (preSortType != MonsterService.UserMonsterSortEnum.ATTRIBUTE || !IsFilterAllStatus || !IsFilterAllClass || isFavoriteSort || attFilterList.Count > 0)
        {
            IsBlinkSort = true;

        }
        else
        {
            IsBlinkSort = false;
        }

        CurNumMonster = CheckMonsterRental() ? monsterListMain.Count - 1 : monsterListMain.Count;
        IsEmptyBox = CurNumMonster <= 0 && !(monsterListMain.Count > 0);
        SetPosMonsterBox();
        ResetStateLease();
    }

    /// <summary>
    /// Adds icons only for monsters missing from listTemp, leaving existing icons in place and in
    /// their current order; it neither clears the list nor recomputes IsBlinkSort.
    /// </summary>
    private void InitListContent()
    {
        monsterList = monsterService.GetList(preSortType, attFilterList,
        isFavoriteSort, classFilterList, StatusFilterList);

        for (int i = 0; i < monsterList.Count; i++)
        {
            if (!listTemp.ContainsKey(monsterList[i].Id))
            {
                MonsterIconController m = new MonsterIconController(monsterList[i]);
                listTemp.Add(m.UserMonster.Id, m);
                m.OnChangeViewMode(preSortType, IsFilterAllClass);
                monsterListMain.Add(m);
                if (InTeamCustom.Count == 0)
                {
                    m.IsInTeam = m.UserMonster.IsInTeam;
                }
                else
                {
                    m.IsInTeam = InTeamCustom.Contains(m.UserMonster.Id);
                }
            }
        }

        CurNumMonster = CheckMonsterRental() ? monsterListMain.Count - 1 : monsterListMain.Count;
        IsEmptyBox = CurNumMonster <= 0 && !(monsterListMain.Count > 0);
        SetPosMonsterBox();
    }

    /// <summary>
    /// Sets team flags on each shown icon. With no override, the model's IsInTeam is used. In
    /// edit-team mode IsInTeam is cleared and a matching Id at index j gets the slot label
    /// MonsterTeamPosition[j], so a match may only sit in the first three positions. Otherwise
    /// IsInTeam reflects membership in the override.
    /// </summary>
    public void OnCheckInTeam()
    {
        foreach (MonsterIconController m in monsterListMain)
        {
            if (InTeamCustom.Count == 0)
            {
                m.IsInTeamEdit = false;
                m.IsInTeam = m.UserMonster.IsInTeam;
            }
            else
            {
                if (isEditeam)
                {
                    m.IsInTeamEdit = false;
                    m.IsInTeam = false;
                    for (int j = 0; j < InTeamCustom.Count; j++)
                    {
                        if (m.UserMonster.Id == InTeamCustom[j])
                        {
                            m.InTeamEditStatus = MonsterTeamPosition[j];
                            m.IsInTeamEdit = true;
                        }
                    }
                }
                else
                {
                    m.IsInTeam = InTeamCustom.Contains(m.UserMonster.Id);
                }
            }
        }
    }

    /// <summary>
    /// Replaces the icon for this monster with a new controller at the same index, or appends one
    /// if the monster was not shown. In segmented view the model first gets sort data for
    /// preSortType. listTemp is overwritten only when the Id is already cached, and an explicit
    /// notification follows the list change.
    /// </summary>
    public void RefreshMonster(UserMonster userMonster)
    {
        int indexRemove = -1;

        for (int i = 0; i < monsterListMain.Count; i++)
        {
            if (monsterListMain[i].UserMonster.Id == userMonster.Id)
            {
                indexRemove = i;
                monsterListMain.Remove(monsterListMain[i]);
                break;
            }
        }

        if (ListPool.HasSegment)
        {
            userMonster = monsterService.SetMonsterSorting(userMonster, preSortType);
        }

        MonsterIconController m = new MonsterIconController(userMonster);

        if (indexRemove != -1)
        {
            monsterListMain.Insert(indexRemove, m);
        }
        else
        {
            monsterListMain.Add(m);
        }
		//hack ko notify duoc nen bi k add lai vao list monsterListMain;
        if (listTemp.ContainsKey(m.UserMonster.Id))
        {
            listTemp[m.UserMonster.Id] = m;
        }

        NotifyProperty("monsterListMain", monsterListMain);
    }

    /// <summary>
    /// Marks each icon whose Id appears in listMonster as selected, with its 1-based position in
    /// that list; an Id that isn't shown leaves a gap in the numbering. selectedMonster is cleared
    /// but not refilled.
    /// </summary>
    public void SetIndexMonster(List<UserMonster> listMonster)
    {
        selectedMonster.Clear();
        for (int j = 0; j < listMonster.Count; j++)
        {
            foreach (MonsterIconController m in monsterListMain)
            {
                if (listMonster[j].Id == m.UserMonster.Id)
                {
                    m.IsSelected = true;
                    m.IsShowIndex = true;
                    m._index = j + 1;
                    break;
                }
            }
        }
    }


    /// <summary>
    /// Prepares the box for a new caller: it checks rental transactions, sizes MonsterBox for the
    /// current mode, clears disabled and optionally selected state, and drops all three callbacks,
    /// so handlers must be attached after this call.
    /// </summary>
    public void Init(bool isClearSelectMonster = true)
    {
        SF.Get<UserRentalTransactionService>().CheckUserRentalTransactionIsExisted();
        SetMainBoxSize();
        IsShowSort = true;
        IsShowIndex = false;
        TempBox.SetActive(true);
        EditeamTempBox.SetActive(true);
        FusionBox.SetActive(true);
        TicketTempBox.SetActive(true);
        if (isClearSelectMonster)
        {
            ClearSelectedMonster();
        }

        ClearDisableMonster();
        OnClickAction = null;
        OnClickSortAction = null;
        OnClickDisableMonster = null;
        MonsterBox.SetActive(true);
    }

    /// <summary>
    /// Deferred because monsterListMain is complete only after loading; see DelayToDisable.
    /// </summary>
    public void AddDisableFilter(Func<MonsterIconController, bool> func)
    {
        StartCoroutine(DelayToDisable(func));
    }

    /// <summary>
    /// Polls at each end of frame until the load sets isInit, then disables every shown icon that
    /// matches func. The loop also re-flags icons that were disabled earlier.
    /// </summary>
    private IEnumerator DelayToDisable(Func<MonsterIconController, bool> func)
    {
        while (!IsReadyShow)
        {
            yield return new WaitForEndOfFrame();
        }
        disableMonster.Add(monsterListMain.Where(func).ToList());
        foreach (MonsterIconController m in disableMonster)
        {
            if (m != null)
            {
                m.IsDisable = true;
            }
        }
    }

    /// <summary>
    /// Moves matching icons into removeList and out of the shown list; the count here includes a
    /// rented icon, unlike the rebuild paths.
    /// </summary>
    public void RemoveMonsterFilter(Func<MonsterIconController, bool> func)
    {
        removeList.Add(monsterListMain.Where(func).ToList());
        foreach (MonsterIconController m in removeList)
        {
            monsterListMain.Remove(m);
        }

        CurNumMonster = monsterListMain.Count;
        IsEmptyBox = CurNumMonster <= 0;
    }

    /// <summary>
    /// Disables one icon directly, without waiting for the load.
    /// </summary>
    public void AddDisableCurrentMonster(MonsterIconController userMonster)
    {
        disableMonster.Add(userMonster);
        userMonster.IsDisable = true;
    }

    /// <summary>
    /// Does nothing without OnClickAction. In normal mode a non-disabled icon toggles when the
    /// selection is under limitSelect or the icon is already selected. Selecting appends the icon;
    /// deselecting removes it and shifts higher indexes down, so with indexes 1, 2 and 3,
    /// deselecting 2 renumbers 3 to 2. A refused click on a disabled icon goes to
    /// OnClickDisableMonster.
    /// </summary>
    public void OnClickMonster(MonsterIconController userMonsterIcon)
    {
        if (OnClickAction != null)
        {
            if (!StrengthenSelecting)
            {
                if (!disableMonster.Contains(userMonsterIcon) && (selectedMonster.Count < limitSelect || userMonsterIcon.IsSelected))
                {
                    if (!selectedMonster.Contains(userMonsterIcon))
                    {
                        if (IsShowIndex)
                        {
                            userMonsterIcon.Select(selectedMonster.Count);
                        }
                        userMonsterIcon.IsSelected = true;
                        selectedMonster.Add(userMonsterIcon);
                    }
                    else
                    {
                        if (IsShowIndex)
                        {
                            int i = userMonsterIcon.Index;
                            userMonsterIcon.DeSelect();
                            foreach (MonsterIconController m in selectedMonster)
                            {
                                if (m.Index > i)
                                {
                                    m.Index--;
                                }
                            }
                        }
                        userMonsterIcon.IsSelected = false;
                        selectedMonster.Remove(userMonsterIcon);
                    }

                    OnClickAction(userMonsterIcon);
                    // Updated after the callback, so OnClickAction still sees the old count.
                    CurSelectedMonster = selectedMonster.Count;
                }
                else
                {
                    if (OnClickDisableMonster != null && disableMonster.Contains(userMonsterIcon))
                    {
                        OnClickDisableMonster(userMonsterIcon);
                    }
                }
            }
            else 
            {
                // Strengthen mode tracks the selection through IsShowIndex and CurSelecting and
                // renumbers across every shown icon; OnClickAction fires for any non-disabled
                // click, even one that changes nothing at the limit.
                StrengthenBoxController strengthenBoxContext = (StrengthenBoxController)SceneManager.Instance.GetRef(ContextEnum.SCENE_STRENGTHEN);
                //ko cho bo icon mon dang selected trong mission 2
                if (strengthenBoxContext != null && strengthenBoxContext.isInMission2 && userMonsterIcon.IsSelected)
                {
                    return;
                }

                if (!disableMonster.Contains(userMonsterIcon))
                {
                    if (!userMonsterIcon.IsShowIndex && CurSelecting < limitSelect)
                    {
                        userMonsterIcon.IsShowIndex = true;
                        userMonsterIcon.Select(CurSelecting);
                    }
                    else if (userMonsterIcon.IsShowIndex)
                    {
                        int i = userMonsterIcon.Index;
                        userMonsterIcon.DeSelect();
                        foreach (MonsterIconController m in monsterListMain)
                        {
                            if (m.IsShowIndex && m.Index > i)
                            {
                                m.Index--;
                            }
                        }
                    }

                    OnClickAction(userMonsterIcon);
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds selectedMonster in the same order but with the icon instances now in
    /// monsterListMain, matched by Id; selections that are no longer shown are dropped. Each
    /// remaining icon is then renumbered from 1, so a gap left by a removal closes.
    /// </summary>
    public void RefreshSelectedIndex()
    {
        List<MonsterIconController> listMonster = new List<MonsterIconController>();
        for (int i = 0; i < selectedMonster.Count; i++)
        {
            for (int j = 0; j < monsterListMain.Count; j++)
            {
                if (monsterListMain[j].UserMonster.Id == selectedMonster[i].UserMonster.Id)
                {
                    listMonster.Add(monsterListMain[j]);
                }
            }
        }

        selectedMonster.Clear();
        selectedMonster.AddRange(listMonster);

        for (int i = 0; i < selectedMonster.Count; i++)
        {
            selectedMonster[i].IsSelected = true;
            selectedMonster[i].IsShowIndex = true;
            selectedMonster[i]._index = i + 1;
        }
    }

    /// <summary>
    /// Models of the selected icons, in selection order.
    /// </summary>
    public List<UserMonster> GetSelectedMonster()
    {
        List<UserMonster> userMonsters = new List<UserMonster>();
        foreach (MonsterIconController userMonsterIcon in selectedMonster)
        {
            userMonsters.Add(userMonsterIcon.UserMonster);
        }

        return userMonsters;
    }

    /// <summary>
    /// Resets an icon's flags unless it is in a team, is a favourite and has a rental status other
    /// than NONE; the list and counter are emptied either way.
    /// </summary>
    public void ClearSelectedMonster()
    {
        foreach (MonsterIconController m in selectedMonster)
        {
            if (!m.UserMonster.IsInTeam || !m.UserMonster.IsFavourite || m.UserMonster.RentalStatusType == RentalStatusTypeEnum.NONE)
            {
                m.IsSelected = false;
                m.IsShowIndex = false;
                m.IsStrengthen = false;
            }
        }
        CurSelectedMonster = 0;
        selectedMonster.Clear();
    }

    /// <summary>
    /// Deselects and removes entries from beginIndex onward and keeps the earlier ones; the removal
    /// walks backward so indexes stay valid.
    /// </summary>
    public void ClearNewSelectMonster(int beginIndex)
    {
        for (int i = beginIndex; i < selectedMonster.Count; i++)
        {
            selectedMonster[i].IsSelected = false;
            selectedMonster[i].IsShowIndex = false;
        }
        CurSelectedMonster = beginIndex + 1;

        for (int i = selectedMonster.Count - 1; i >= beginIndex; i--)
        {
            selectedMonster.Remove(selectedMonster[i]);
        }
    }

    /// <summary>
    /// Same keep rule as ClearSelectedMonster, plus null checks; the disabled flag is cleared as
    /// well and the collection is emptied.
    /// </summary>
    public void ClearDisableMonster()
    {
        foreach (MonsterIconController m in disableMonster)
        {
            if (m != null && m.UserMonster != null)
            {
                if (!m.UserMonster.IsInTeam || !m.UserMonster.IsFavourite || m.UserMonster.RentalStatusType == RentalStatusTypeEnum.NONE)
                {
                    m.IsDisable = false;
                    m.IsSelected = false;
                    m.IsShowIndex = false;
                    m.IsStrengthen = false;
                }
            }
        }
        disableMonster.Clear();
    }

    /// <summary>
    /// Copies size and local position from one template, checked in this order: small box, which
    /// uses the ticket template and sets IsHaveTicketBerry when TotalTicketBerry is positive; edit
    /// team; evolution and awake, which both use FusionBox; exchange rune, which uses TempBox; and
    /// otherwise preSize with TempBox's position.
    /// </summary>
    public void SetMainBoxSize()
    {
        if (isSmallBox)
        {
            if (TotalTicketBerry > 0)
            {
                IsHaveTicketBerry = true;
                MonsterBox.GetComponent<RectTransform>().sizeDelta = TicketTempBox.GetComponent<RectTransform>().sizeDelta;
                MonsterBox.GetComponent<RectTransform>().transform.localPosition = TicketTempBox.GetComponent<RectTransform>().transform.localPosition;
            }
            else
            {
                MonsterBox.GetComponent<RectTransform>().sizeDelta = TempBox.GetComponent<RectTransform>().sizeDelta;
                MonsterBox.GetComponent<RectTransform>().transform.localPosition = TempBox.GetComponent<RectTransform>().transform.localPosition;
            }
        }
        else if (isEditeam)
        {
            MonsterBox.GetComponent<RectTransform>().sizeDelta = EditeamTempBox.GetComponent<RectTransform>().sizeDelta;
            MonsterBox.GetComponent<RectTransform>().transform.localPosition = EditeamTempBox.GetComponent<RectTransform>().transform.localPosition;
        }
        else if (IsEvo)
        {
            MonsterBox.GetComponent<RectTransform>().sizeDelta = FusionBox.GetComponent<RectTransform>().sizeDelta;
            MonsterBox.GetComponent<RectTransform>().transform.localPosition = FusionBox.GetComponent<RectTransform>().transform.localPosition;
        }
        else if (isAwake)
        {
            MonsterBox.GetComponent<RectTransform>().sizeDelta = FusionBox.GetComponent<RectTransform>().sizeDelta;
            MonsterBox.GetComponent<RectTransform>().transform.localPosition = FusionBox.GetComponent<RectTransform>().transform.localPosition;
        }
        else if (isExchangeRuneBox)
        {
            MonsterBox.GetComponent<RectTransform>().sizeDelta = TempBox.GetComponent<RectTransform>().sizeDelta;
            MonsterBox.GetComponent<RectTransform>().transform.localPosition = TempBox.GetComponent<RectTransform>().transform.localPosition;
        }
        else
        {
            MonsterBox.GetComponent<RectTransform>().sizeDelta = preSize;
            MonsterBox.GetComponent<RectTransform>().transform.localPosition = TempBox.GetComponent<RectTransform>().transform.localPosition;
        }
    }

    /// <summary>
    /// Opens the sort dialog with OnConfirmSort as its callback.
    /// </summary>
    public void OnSortClick()
    {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_SORT_MONSTER, DialogContext.CreateCallBacks(OnConfirmSort));
    }

    public override void OnReloadHide(params object[] args)
    {

        // Applies the sort only when the scene is reloading into itself.
        if (SceneManager.Instance.CurrentState.ContextEnum == SceneManager.Instance.NextState)
        {
            DoSort(args);
        }
    }

    public override void OnReloadShow(params object[] args)
    {

    }
    public void OnConfirmSort(params object[] args)
    {
        Reload(args);
    }
    /// <summary>
    /// A first argument that prints as True, such as the bool true, forces a rebuild, clears index
    /// marks from icons that are no longer selected and calls OnClickSortAction. Without it, the
    /// rebuild happens only while IsSortDone is false, after which IsSortDone is set. Custom mode
    /// rebuilds with isResetAll false so the selection and disabled icons survive.
    /// </summary>
    public void DoSort(params object[] args)
    {
        if (args != null && args.Length > 0 && args[0].ToString() == true.ToString())
        {
            if (!isCustomFilter)
            {
                RefreshListMonster();
            }
            else
            {
                InitListCustom(false);
            }

            foreach (MonsterIconController m in monsterListMain)
            {
                if (!selectedMonster.Contains(m) && m.IsShowIndex)
                {
                    m.IsShowIndex = false;
                    m.IsSelected = false;
                }

                // This branch clears edit marks on every icon, whereas the pending branch below
                // clears them only on unselected icons.
                if (!isEditeam)
                {
                    m.IsInTeamEdit = false;
                }
            }

            if (OnClickSortAction != null)
            {
                OnClickSortAction();
            }
        }
        else
        {
            if (!IsSortDone)
            {
                if (!isCustomFilter)
                {
                    RefreshListMonster();
                }
                else
                {
                    InitListCustom(false);
                }

                foreach (MonsterIconController m in monsterListMain)
                {
                    if (!selectedMonster.Contains(m))
                    {
                        if (m.IsShowIndex)
                        {
                            m.IsShowIndex = false;
                            m.IsSelected = false;
                        }

                        if (!isEditeam)
                        {
                            m.IsInTeamEdit = false;
                        }
                    }
                }
                IsSortDone = true;
            }
        }
    }

    /// <summary>
    /// Full rebuild: clears the shown list, leaves strengthen mode, queries the service with every
    /// current filter, reuses cached icons and refreshes their view mode and team flag, then
    /// updates the counts, the blink flag, the scroll position and the idle animations.
    /// </summary>
    public void RefreshListMonster()
    {
        removeList.Clear();
        monsterListMain.Clear();
        monsterList.Clear();

        StrengthenSelecting = false;
        CurStrengthenController = null;

        monsterList = monsterService.GetList(preSortType, attFilterList,
            isFavoriteSort, classFilterList, StatusFilterList);

        for (int i = 0; i < monsterList.Count; i++)
        {
            if (!listTemp.TryGetValue(monsterList[i].Id, out MonsterIconController m))
            {
                m = new MonsterIconController(monsterList[i]);
                listTemp.Add(m.UserMonster.Id , m);
            }
            m.OnChangeViewMode(preSortType, IsFilterAllClass);
            monsterListMain.Add(m);
            if (InTeamCustom.Count == 0)
            {
                m.IsInTeam = m.UserMonster.IsInTeam;
            }
            else
            {
                m.IsInTeam = InTeamCustom.Contains(m.UserMonster.Id);
            }

        }

        CurNumMonster = CheckMonsterRental() ? monsterListMain.Count - 1 : monsterListMain.Count;

        if (preSortType != MonsterService.UserMonsterSortEnum.ATTRIBUTE || !IsFilterAllStatus || !IsFilterAllClass || isFavoriteSort || attFilterList.Count > 0)
        {
            IsBlinkSort = true;

        }
        else
        {
            IsBlinkSort = false;
        }

        IsEmptyBox = CurNumMonster <= 0 && !(monsterListMain.Count > 0);
        SetPosMonsterBox();

        ResetStateLease();
    }

    /// <summary>
    /// One half of the sort blink: invert true fades customMaterial _Alpha from 1 to 0 and false
    /// fades it from 0 to 1, over time seconds. On completion OnLoopTween schedules the opposite
    /// half with no wait after a fade out and 1.5 seconds after a fade in, so one cycle is 0.25 s
    /// out, 0.25 s in and a 1.5 s hold. Starting a fade out also restarts blink-bound views unless
    /// the selling dialog is active.
    /// </summary>
    private void OnBlinkSkillName(bool invert, float time = 0.25f)
    {
        if (isShow == false)
        {
            return;
        }

        // Captured by the completion closure below.
        bool localInvert = invert;

        float startValue = localInvert ? 1f : 0f;

        float endValue = localInvert ? 0f : 1f;

        if (IsBlinkSort && invert && !isSellingDialogActive)
        {
            OnResetBlinkSort();
        }

        // Fades the icons along with the material when OnCheckSortType's conditions hold.
        OnCheckSortType(localInvert);

        leanTweenSkillName = LeanTween.value(this.gameObject, startValue, endValue, time)
            .setOnUpdate((float newVal) =>
            {
                float alpha = Convert.ToSingle(newVal);
                customMaterial.SetFloat("_Alpha", alpha);
            });

        leanTweenSkillName.setOnComplete(() =>
        {
            coroutineSkillName = OnLoopTween(localInvert, localInvert ? 0f : 1.5f);
            StartCoroutine(coroutineSkillName);
        });
    }

    /// <summary>
    /// Each fade out also blinks every shown icon; the next half is scheduled only while the box is
    /// shown, which is what ends the loop after BeforeHide.
    /// </summary>
    private IEnumerator OnLoopTween(bool invert, float time)
    {
        if (invert)
        {
            foreach (MonsterIconController m in monsterListMain)
            {
                m.OnBlink();
            }
        }

        if (isShow)
        {
            yield return new WaitForSeconds(time);

            bool localInvert = invert;
            localInvert = !localInvert;

            OnBlinkSkillName(localInvert);
        }
    }

    /// <summary>
    /// Starts a _Jump tween per material 0.1 s apart, then restarts itself after 1.5 s while the
    /// box is shown; with three materials the tweens start at 0, 0.1 and 0.2 s.
    /// </summary>
    private IEnumerator OnBlinkNewIcon()
    {
        for (int i = 0; i < listNewMaterial.Length; i++)
        {
            OnLeanTween(i);
            yield return new WaitForSeconds(0.1f);
        }

        if (isShow)
        {
            yield return new WaitForSeconds(1.5f);
            coroutineNewIcon = OnBlinkNewIcon();
            StartCoroutine(coroutineNewIcon);
        }
    }

    /// <summary>
    /// Tweens _Jump from 0 to 1 in 0.2 s as a ping-pong repeated twice; only the latest tween is
    /// kept in leanTweenNewIcon, so that is the one BeforeHide resets.
    /// </summary>
    private void OnLeanTween(int index)
    {
        if (isShow == false)
        {
            return;
        }

        leanTweenNewIcon = LeanTween.value(this.gameObject, 0f, 1f, 0.2f)
            .setOnUpdate((float newVal) =>
            {
                float alpha = Convert.ToSingle(newVal);
                listNewMaterial[index].SetFloat("_Jump", alpha);
            });
        leanTweenNewIcon.setLoopPingPong();
        leanTweenNewIcon.setRepeat(2);
    }

    /// <summary>
    /// Fades icons when strengthen selecting with a positive SameFamilyCount, when a class filter
    /// is active, or when a rental is in the box; &amp;&amp; binds tighter than ||, so the
    /// strengthen pair forms one condition.
    /// </summary>
    private void OnCheckSortType(bool isFadeOut)
    {
        if (StrengthenSelecting && SameFamilyCount > 0 || (!IsFilterAllClass || isHasMonsterRental))
        {
            foreach (MonsterIconController m in monsterListMain)
            {
                if (isFadeOut)
                {
                    m.OnSetFadeOut();
                }
                else
                {
                    m.OnSetFadeIn();
                }
            }
        }
    }

    public bool IsCount
    {
        get
        {
            return isCount;
        }
        set
        {
            isCount = value;
        }
    }

    /// <summary>
    /// Checks the monster box and then the skill box, each showing its full dialog and stopping,
    /// before switching to the multi-ticket scene.
    /// </summary>
    public void OnTicketBerryClick()
    {
        if (SF.Get<UserInfoService>().isMonsterBoxFull())
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_FULL_MONSTER_BOX);
            return;
        }
        else if (SF.Get<UserInfoService>().isSkillBoxFull())
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_FULL_SKILL_BOX);
            return;
        }

        SceneManager.Instance.SwitchState(ContextEnum.SCENE_MULTI_TICKET, MultiType.EVERYONE);
    }

    public override void PassLinkScene(ContextEnum sceneName, object obj)
    {

    }

    private bool _isActiveMenu = true;

    public bool IsActiveMenu
    {
        get
        {
            return _isActiveMenu;
        }
        set
        {
            _isActiveMenu = value;
            NotifyProperty("IsActiveMenu", value);
        }
    }

    [SerializeField]
    private int _curNumMonster;

    public int CurNumMonster
    {
        get
        {
            return _curNumMonster;
        }
        set
        {
            _curNumMonster = value;
            NotifyProperty("CurNumMonster", _curNumMonster);
        }
    }

    [SerializeField]
    private int _maxNumMonster;

    public int MaxNumMonster
    {
        get
        {
            return _maxNumMonster;
        }
        set
        {
            _maxNumMonster = value;
            NotifyProperty("MaxNumMonster", value);
        }
    }

    [SerializeField]
    private int _curSelectedMonster;

    public int CurSelectedMonster
    {
        get
        {
            return _curSelectedMonster;
        }
        set
        {
            _curSelectedMonster = value;
            NotifyProperty("CurSelectedMonster", value);
        }
    }

    [SerializeField]
    private int _maxSelectedMonster;

    public int MaxSelectedMonster
    {
        get
        {
            return _maxSelectedMonster;
        }
        set
        {
            _maxSelectedMonster = value;
            NotifyProperty("MaxSelecedMonster", value);
        }
    }

    [SerializeField]
    private bool _isShowIndex = true;

    public bool IsShowIndex
    {
        get
        {
            return _isShowIndex;
        }
        set
        {
            _isShowIndex = value;
            NotifyProperty("IsShowIndex", value);
        }
    }

    [SerializeField]
    private bool _isShowSort = true;

    public bool IsShowSort
    {
        get
        {
            return _isShowSort;
        }
        set
        {
            _isShowSort = value;
            NotifyProperty("IsShowSort", value);
        }
    }

    [SerializeField]
    private string _sortText = string.Empty;

    public string SortText
    {
        get
        {
            return _sortText;
        }
        set
        {
            _sortText = value;
            NotifyProperty("SortText", value);
        }
    }

    [SerializeField]
    private bool _isShowRuneBanner = false;

    public bool IsShowRuneBanner
    {
        get
        {
            return _isShowRuneBanner;
        }
        set
        {
            _isShowRuneBanner = value;
            NotifyProperty("IsShowRuneBanner", value);
        }
    }

    [SerializeField]
    private bool _isHaveTicketBerry = false;

    public bool IsHaveTicketBerry
    {
        get
        {
            return _isHaveTicketBerry;
        }
        set
        {
            _isHaveTicketBerry = value;
            NotifyProperty("IsHaveTicketBerry", value);
        }
    }

    [SerializeField]
    private int _totalTicketBerry = 0;

    public int TotalTicketBerry
    {
        get
        {
            return _totalTicketBerry;
        }
        set
        {
            _totalTicketBerry = value;
            NotifyProperty("TotalTicketBerry", value);
        }
    }

    [HideInInspector]
    public bool IsPointerUp = false;

    protected override void OnDestroy()
    {
        base.OnDestroy();
        scrollBar = null;
    }

    public void OnScrollRectPointUp()
    {
        IsPointerUp = true;
    }

    /// <summary>
    /// Iterates listTemp, so cached icons that are filtered out are updated too; the awake case
    /// uses IsNewAwake, otherwise the model's IsNew.
    /// </summary>
    public void ShowNewInAwakeMonster(bool isInAwakeMonster)
    {
        foreach (KeyValuePair<string, MonsterIconController> pair in listTemp)
        {
            if (isInAwakeMonster)
            {
                pair.Value.IsNew = pair.Value.UserMonster.IsNewAwake();
            }
            else
            {
                pair.Value.IsNew = pair.Value.UserMonster.IsNew;
            }
        }
    }

    /// <summary>
    /// Runs every 30 seconds through InvokeRepeating. The user's rented monster is returned when
    /// its icon is cached, its status is still RENTAL and its duration is zero, and expired host
    /// leases are released in every case.
    /// </summary>
    public void OnCheckReleaseMonsterRental()
    {
        MonsterIconController monsterIconController = GetMonsterRental();
        if (monsterIconController != null && monsterIconController.UserMonster.RentalStatusType == RentalStatusTypeEnum.RENTAL && monsterIconController.duration == 0)
        {
            ReturnMonster();
        }

        HostClaimMonster();
    }

    private void ReturnMonster()
    {
        SF.Get<RentalService>().ReturnRental();

    }

    /// <summary>
    /// Asks the rental service to release each lease whose time has run out; the callback ignores
    /// the result, and a null lease list ends the check.
    /// </summary>
    public void HostClaimMonster()
    {
        List<UserLease> userLeases = userLeaseService.GetUserLease();
        if (userLeases == null)
        {
            return;
        }

        for (int i = 0; i < userLeases.Count; i++)
        {
            if (CheckTimeRental(userLeases[i]))
            {
                rentalService.ReleaseHost(userLeases[i].Id, userLeases[i].Id, CallBackHostRelease);
            }
        }
    }

    /// <summary>
    /// Expiry is RentalDate plus expireTime times 1000, computed as a long: RentalDate 1,000,000
    /// with expireTime 3600 gives 4,600,000. Returns true when RemainFullMinutesRental reports zero
    /// or fewer minutes.
    /// </summary>
    public bool CheckTimeRental(UserLease userLease)
    {
        long expireAt = userLease.RentalDate + expireTime * 1000L;
        int remainMinutes = TimeHelper.RemainFullMinutesRental(expireAt);
        if (remainMinutes <= 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True only when the user's current rental has a cached icon that is also shown; this decides
    /// the minus one in CurNumMonster.
    /// </summary>
    private bool CheckMonsterRental()
    {
        UserRental userRental = rentalService.GetUserRetalIsRental();
        if (userRental != null && listTemp.TryGetValue(userRental.UserMonsterId, out MonsterIconController monsterIconController))
        {
            if (monsterListMain.Contains(monsterIconController))
            {
                return true;
            }
        }
        return false;
    }

    public void CallBackHostRelease(RentalService.RentalServiceResult result)
    {
    }

    /// <summary>
    /// Cached icon for the current rental, or null when there is no rental or no cached icon.
    /// </summary>
    private MonsterIconController GetMonsterRental()
    {
        MonsterIconController monsterIconController = null;
        UserRental userRental = rentalService.GetUserRetalIsRental();
        if (userRental != null && listTemp.TryGetValue(userRental.UserMonsterId, out monsterIconController))
        {
            return monsterIconController;
        }
        return monsterIconController;
    }
}
