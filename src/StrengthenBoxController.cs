/*
 * Drives the monster-box screen used for strengthening, where the player first picks a base
 * monster and then picks sacrifices for it, with a live preview of gold cost, experience and
 * resulting level. It borrows the shared MonsterBoxViewModel (mainController), rewires its click,
 * sort and disable-filter hooks for each StrengthenBoxStatus, and keeps the working selection in
 * preListMonster, copied into listSacrificedMonster when handed to the strengthen-info scene. The
 * scene lifecycle runs BeforeLoad, PassParams (status and previous selection), BeforeShow
 * (ResetData), AfterShow (tutorial arrows) and BeforeHide (undo the shared box's flags). Previews
 * come from StrengthenBL.ProcessLogic, which runs on every selection change. When CheckInMission2
 * finds an active tutorial mission, clicks are limited to the icon the red arrow points at, and
 * several controls are locked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Foundation.Databinding.Model;
using UnityEngine;
using AppData;
using System;

public class StrengthenBoxController : SceneContext
{
    /// <summary>
    /// State of strengthen box
    /// </summary>
    public enum StrengthenBoxStatus
    {
        /// <summary>
        /// Picking the base monster; confirming it in the dialog leads to the strengthen-info
        /// scene.
        /// </summary>
        SelectMainMonster,
        /// <summary>
        /// Picking sacrifices for an already chosen base (userMonster), with the info panel and
        /// numbered selection badges shown.
        /// </summary>
        SelectSacrificedMonster,
        /// <summary>
        /// Entered with a prior sacrifice list so a new base can be chosen while the earlier
        /// sacrifices stay marked.
        /// </summary>
        ChangeBase
    };

    /// <summary>
    /// State of back button
    /// </summary>
    public enum BackLocal
    {
        MonsterMenu,
        StrengthenInfo
    }

    #region Reference section
    //The red arrow for tutorial
    public GameObject RedArrow;
    //The red arrow for tutorial of strengthen monster
    public GameObject RedArrow2;
    //The reference for main box controller
    public MonsterBoxViewModel mainController;
    // show strengthen information
    public GameObject StrengthenInfo;
    // show black button panel
    public GameObject BlackButtonPanel;

    // user monster data
    public UserMonster userMonster;
    /// <summary>
    /// Preview of userMonster after strengthening, taken from StrengthenBL's result; equals
    /// userMonster when nothing is selected.
    /// </summary>
    public UserMonster nextMonster;
    /// <summary>
    /// Icon of the chosen base monster; rebound by Id after the list is rebuilt, because icon
    /// objects can be replaced.
    /// </summary>
    public MonsterIconController curMonsterController;
    /// <summary>
    /// Icon the tutorial arrow points at; while in a mission, it is the only icon whose click is
    /// accepted.
    /// </summary>
    public MonsterIconController curMonsterForMission;

    //Check Mission state
    public bool isInMission2;
    #endregion Reference section
    //-------------------------------------------------
    #region Variable section
    [SerializeField]
    private string _priceText = "0";
    [SerializeField]
    private int _goldPrice = 0;
    [SerializeField]
    private long _expEarnText = 0;
    [SerializeField]
    private int _curLevel = 1;
    [SerializeField]
    private int _nextLevel = 1;
    [SerializeField]
    private string _textLevel = string.Empty;
    [SerializeField]
    private bool _isBlackBtn = false;
    [SerializeField]
    private bool _isCurMaxLevel = false;
    [SerializeField]
    private bool _isNextMaxLevel = false;
    [SerializeField]
    private bool _isShowNextObject = false;
    [SerializeField]
    private bool _isShowInfo = false;
    [SerializeField]
    private bool _isShowBtnBack = false;
    [SerializeField]
    private bool _isHaveNewbieBonus = false;

    // service
    private MissionService missionService = SF.Get<MissionService>();
    private MonsterService monsterService = SF.Get<MonsterService>();
    private UserInfoService userInfoService = SF.Get<UserInfoService>();
    /// <summary>
    /// Cached on first BeforeLoad and not refreshed afterwards.
    /// </summary>
    private AppData.UserInfo userInfo;
    /// <summary>
    /// Tutorial mission resolved by CheckInMission2; null when none applies, which turns off every
    /// mission-specific branch.
    /// </summary>
    private UserMission mission;
    // strengthen state
    public StrengthenBoxStatus curStatus;
    public BackLocal curBackStatus;
    // all monster selected
    public List<UserMonster> listSacrificedMonster = new List<UserMonster>();
    /// <summary>
    /// Working selection edited by clicks; listSacrificedMonster is rebuilt from it when it is
    /// passed on or redisplayed.
    /// </summary>
    public List<UserMonster> preListMonster = new List<UserMonster>();
    public List<MasterSkill> monsterSkill = new List<MasterSkill>();
    /// <summary>
    /// Only cleared in OnSortAction.
    /// </summary>
    public List<MonsterIconController> listSelected = new List<MonsterIconController>();
    public int curSelectedMonster;

    /// <summary>
    /// Each setter pushes the new value to bound views through NotifyProperty; the non-bool setters
    /// notify even when the value has not changed.
    /// </summary>
    public string PriceText
    {
        get { return _priceText; }
        set
        {
            _priceText = value;
            this.NotifyProperty("PriceText", value);
        }
    }

    public int GoldPrice
    {
        get { return _goldPrice; }
        set
        {
            _goldPrice = value;
            this.NotifyProperty("GoldPrice", value);
        }
    }

    public long ExpEarnText
    {
        get { return _expEarnText; }
        set
        {
            _expEarnText = value;
            this.NotifyProperty("ExpEarnText", value);
        }
    }

    public int CurLevel
    {
        get { return _curLevel; }
        set
        {
            _curLevel = value;
            this.NotifyProperty("CurLevel", value);
        }
    }

    public int NextLevel
    {
        get { return _nextLevel; }
        set
        {
            _nextLevel = value;
            this.NotifyProperty("NextLevel", value);
        }
    }


    public string TextLevel
    {
        get { return _textLevel; }
        set
        {
            _textLevel = value;
            this.NotifyProperty("TextLevel", value);
        }
    }

    /// <summary>
    /// The bool setters return early on equal values, so repeated assignments raise no
    /// notification.
    /// </summary>
    public bool IsBlackBtn
    {
        get { return _isBlackBtn; }
        set
        {
            if (_isBlackBtn == value)
            {
                return;
            }
            _isBlackBtn = value;
            this.NotifyProperty("IsBlackBtn", value);
        }
    }

    public bool IsCurMaxLevel
    {
        get { return _isCurMaxLevel; }
        set
        {
            if(_isCurMaxLevel == value)
            {
                return;
            }
            _isCurMaxLevel = value;
            this.NotifyProperty("IsCurMaxLevel", value);
        }
    }

    public bool IsNextMaxLevel
    {
        get { return _isNextMaxLevel; }
        set
        {
            if(_isNextMaxLevel == value)
            {
                return;
            }
            _isNextMaxLevel = value;
            this.NotifyProperty("IsNextMaxLevel", value);
        }
    }

    public bool IsShowNextObject
    {
        get { return _isShowNextObject; }
        set
        {
            if (_isShowNextObject == value)
            {
                return;
            }
            _isShowNextObject = value;
            this.NotifyProperty("IsShowNextObject", value);
        }
    }

    public bool IsShowInfo
    {
        get { return _isShowInfo; }
        set
        {
            if (_isShowInfo == value)
            {
                return;
            }
            _isShowInfo = value;
            this.NotifyProperty("IsShowInfo", value);
        }
    }

    public bool IsShowBtnBack
    {
        get { return _isShowBtnBack; }
        set
        {
            if (_isShowBtnBack == value)
            {
                return;
            }
            _isShowBtnBack = value;
            this.NotifyProperty("IsShowBtnBack", value);
        }
    }

    public bool IsHaveNewbieBonus
    {
        get
        {
            return _isHaveNewbieBonus;
        }

        set
        {
            _isHaveNewbieBonus = value;
            this.NotifyProperty("IsHaveNewbieBonus", value);
        }
    }
    #endregion Variable section
    //-------------------------------------------------
    #region Override context section
    protected override FooterButtonType ActiveFooterButton { get { return FooterButtonType.MONSTER; } }
    /// <summary>
    /// The scene is shown only after the shared monster box has been fetched in PassParams and has
    /// finished its own initialisation.
    /// </summary>
    public override bool IsReadyShow { get { return mainController != null && mainController.isInit; } }
    #endregion Override context section
    //-------------------------------------------------
    #region Variable
    Vector2 mainBoxPos;
    Vector2 mainBoxSize;
    /// <summary>
    /// Click gate for base selection; DelaysClick turns it off for half a second after each
    /// accepted click.
    /// </summary>
    bool canClick = false;
    #endregion Variable

    //-------------------------------------------------
    //-------------------------------------------------
    #region Event Implementation
    //-------------------------------------------------
    protected override void Awake()
    {
        base.Awake();
        // sorting order to 5
        this.FixSortingOrder(5);
    }

    //-------------------------------------------------
    public override void BeforeLoad()
    {
        base.BeforeLoad();
        curStatus = StrengthenBoxStatus.SelectMainMonster;
        curBackStatus = BackLocal.MonsterMenu;
        // Loaded once and reused on later loads.
        if (userInfo == null)
        {
            userInfo = userInfoService.FindOne();
        }
        // add back event
        this.OnBtnBackClick = null;
        // The handler list is set to null on the line above, so exactly one OnBackClick handler is
        // attached however many times the scene loads.
        this.OnBtnBackClick += this.OnBackClick;
    }

    //-------------------------------------------------
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        // Must come before CheckInMission2, which sets lock flags on this controller.
        mainController = (MonsterBoxViewModel)SceneManager.Instance.GetRef(ContextEnum.SCENE_MONSTER_BOX, this);

        CheckInMission2();

        // args[0] is expected to be a boxed StrengthenBoxStatus and args[1] the earlier sacrifice
        // collection; any other first value, or no args, falls through to SelectMainMonster.
        if(args != null && args.Length > 0 && (StrengthenBoxStatus)args[0] == StrengthenBoxStatus.SelectSacrificedMonster)
        {
            preListMonster.Clear();
            listSacrificedMonster.Clear();
            // update current state
            this.curStatus = StrengthenBoxStatus.SelectSacrificedMonster;
            curBackStatus = BackLocal.StrengthenInfo;
            // The "as" cast leaves curList null for anything that is not an
            // ObservableCollection<UserMonster>, so preListMonster then stays empty.
            var curList = args[1] as ObservableCollection<UserMonster>;
            //  update addded monster
            if(curList != null)
            {
                foreach(var mon in curList)
                {
                    preListMonster.Add(mon);
                }
            }
        }
        else if(args != null && args.Length > 0 && (StrengthenBoxStatus)args[0] == StrengthenBoxStatus.ChangeBase)
        {
            // update current state
            this.curStatus = StrengthenBoxStatus.ChangeBase;
            curBackStatus = BackLocal.MonsterMenu;
            preListMonster.Clear();
            listSacrificedMonster.Clear();
            var curList = args[1] as ObservableCollection<UserMonster>;
            // update addded monster
            if (curList != null)
            {
                foreach (var mon in curList)
                {
                    preListMonster.Add(mon);
                }
            }
        }
        else
        {
            // No prior selection is copied here; ResetData clears preListMonster for this state
            // anyway.
            this.curStatus = StrengthenBoxStatus.SelectMainMonster;
            curBackStatus = BackLocal.MonsterMenu;
        }

        // update title
        if(this.curStatus == StrengthenBoxStatus.SelectSacrificedMonster)
        {
            // Only the sacrifice step gets its own title; ChangeBase uses the same title as base
            // selection.
            this.title = GameDefine.STRENG_BOX_SELECT_SACRIFIED_MONSTER;
        }
        else
        {
            this.title = GameDefine.STRENGTHEN_BOX_NAME;
        }
        // Scrolls the shared list back to its start on every entry, since the box keeps its scroll
        // state between scenes.
        mainController.CurPosListMonster = new Vector2(0, 0);
        mainController.scrollBar.value = 1;
    }

    //-------------------------------------------------
    public override void BeforeShow()
    {
        base.BeforeShow();
        // isResetAll defaults to true, so the shared box is shown again with fresh data on every
        // entry.
        ResetData();
    }

    /// <summary>
    /// Reset information
    /// </summary>
    public void ResetData(bool isResetAll = true)
    {
        // Re-enables clicks in case a DelaysClick coroutine was stopped before it could restore
        // the flag.
        canClick = true;
        // select main monster
        if (this.curStatus == StrengthenBoxStatus.SelectMainMonster)
        {
            // set icon main monster to false
            if (curMonsterController != null)
            {
                curMonsterController.IsStrengthen = false;
                curMonsterController.IsSelected = false;
                curMonsterController.IsDisable = false;
                // Taking the old base out of both shared lists keeps it from showing as selected
                // or disabled when the box is reused.
                mainController.selectedMonster.Remove(curMonsterController);
                mainController.disableMonster.Remove(curMonsterController);
                this.curMonsterController = null;
            }
            // Always null at this point, so the box has no strengthen base while the player picks
            // one.
            this.mainController.CurStrengthenController = curMonsterController;
            // Init list
            this.InitListMonster();
            // show main controller
            if(isResetAll)
            {
                mainController.Show();
            }
            // set limit for selecting monsters
            this.mainController.limitSelect = 11;
            // disable info panel
            this.ResetInfo();
            // Starting a fresh base selection drops any earlier sacrifices.
            this.listSacrificedMonster.Clear();
            this.preListMonster.Clear();
            // update click event for each monster
            this.mainController.OnClickAction = null;
            // Both hooks are cleared before subscribing so only this controller's handlers fire,
            // whatever scene used the box before.
            this.mainController.OnClickSortAction = null;
            this.mainController.OnClickAction += this.OnSelectedMonster;
			this.mainController.OnClickSortAction += this.OnSortAction;
            // Hides monsters that are rented out, and monsters that are both at max level and at
            // max limit, because they cannot be strengthened further.
            this.mainController.AddDisableFilter(monsterIcon => monsterIcon.UserMonster.RentalStatusType != RentalStatusTypeEnum.NONE || (monsterIcon.UserMonster.IsMaxLevel && monsterIcon.UserMonster.IsMaxLimit));
            // Full-size list, with no info panel below it.
            this.mainController.isSmallBox = false;
            this.mainController.SetMainBoxSize();
            this.IsShowInfo = false;
        }
        // confirm selection
        else if(this.curStatus == StrengthenBoxStatus.SelectSacrificedMonster)
        {
            // block everything in main controller
            this.mainController.StrengthenSelecting = true;
            // init list
            this.InitListMonster();
            // show content
            if(isResetAll)
            {
                mainController.Show();
            }
            // update current select
            this.mainController.CurStrengthenController = curMonsterController;
            // One fewer than in the other states; the base icon is also marked selected.
            this.mainController.limitSelect = 10;
            // update new action
            this.mainController.OnClickAction = null;
            this.mainController.OnClickSortAction = null;
            // clear all disable monsters
            this.mainController.ClearDisableMonster();
            // add list disable 
            mainController.AddDisableFilter(monsterIcon => monsterIcon.UserMonster.IsLocked || monsterIcon.UserMonster.IsInTeam ||
                                                     monsterIcon.UserMonster.IsFavourite || monsterIcon.UserMonster.RentalStatusType != RentalStatusTypeEnum.NONE);
            // Shows the numbered badges that give the order of the sacrifices.
            this.mainController.IsShowIndex = true;
            this.mainController.OnClickAction += this.OnSelectSacrificedMonster;
            this.mainController.OnClickSortAction += this.OnSortAction;
            this.curStatus = StrengthenBoxStatus.SelectSacrificedMonster;
            // update info panel size
            this.mainController.isSmallBox = true;
            // The ticket count shown in the reduced box; GetTotalTicketBerry returns 0 until the
            // required mission is unlocked.
            this.mainController.TotalTicketBerry = GetTotalTicketBerry();
            this.mainController.SetMainBoxSize();
            this.IsShowInfo = true;
            // Walks backwards so RemoveAt(i) does not shift the entries still to be visited. Every
            // favourite is dropped. Non-favourite entries are replaced with the icon's current
            // UserMonster so that later lookups see fresh data.
            for (int i = preListMonster.Count - 1; i >= 0; i--)
            {
                foreach (MonsterIconController curIconController in mainController.monsterListMain)
                {
                    if (preListMonster[i].Id == curIconController.UserMonster.Id)
                    {
                        if (curIconController.IsFavorite)
                        {
                            preListMonster.RemoveAt(i);
                        }
                        else
                        {
                            preListMonster[i] = curIconController.UserMonster;
                        }
                        break;
                    }
                }
            }

            // preListMonster is now free of favourites and refreshed, so the visible list matches
            // it.
            listSacrificedMonster.Clear();
            foreach (UserMonster monster in preListMonster)
            {
                listSacrificedMonster.Add(monster);
            }
            // Clears the selection state before re-marking, so icons from an earlier selection do
            // not stay highlighted.
            mainController.ClearSelectedMonster();
            // Badges follow list order: with sacrifices [A, B, C], A shows 1, B shows 2 and C
            // shows 3.
            for (int i = listSacrificedMonster.Count - 1; i >= 0; i--)
            {
                foreach (MonsterIconController curIconController in mainController.monsterListMain)
                {
                    if (listSacrificedMonster[i].Id == curIconController.UserMonster.Id)
                    {
                        curIconController.IsSelected = true;
                        curIconController.IsShowIndex = true;
                        curIconController._index = i + 1;
                        break;
                    }
                }
            }
            // Lets the box enforce limitSelect against the selection that already exists.
            this.mainController.CurSelecting = listSacrificedMonster.Count;
            // Looks the base up again by Id in the rebuilt icon list, then marks it as the
            // strengthen base and disables it so it cannot also be chosen as a sacrifice.
            if (curMonsterController != null)
            {
                for (int i = mainController.monsterListMain.Count - 1; i >= 0; i--)
                {
                    if (mainController.monsterListMain[i].UserMonster.Id == curMonsterController.UserMonster.Id)
                    {
                        curMonsterController = mainController.monsterListMain[i];
                        curMonsterController.IsStrengthen = true;
                        curMonsterController.IsSelected = true;
                        curMonsterController.IsDisable = true;
                        mainController.disableMonster.Add(curMonsterController);
                        break;
                    }
                }
            }
            // Recomputes cost, experience and next level for the restored selection; it reads
            // userMonster, so a base must already be set.
            this.SetStrengthenCondition();
        }
        // other cases
        else
        {
            // ChangeBase: the base is cleared so a new one can be picked, while the earlier
            // sacrifices stay marked with their badges.
            if(isResetAll)
            {
                mainController.Show();
            }
            // init list
            InitListMonster();
            // set limit for selecting monsters
            this.mainController.limitSelect = 11;
            // update click event for each monster
            this.mainController.OnClickAction = null;
            this.mainController.OnClickSortAction = null;
            this.mainController.OnClickAction += this.OnSelectedMonster;
			this.mainController.OnClickSortAction += this.OnSortAction;
            this.mainController.ClearDisableMonster();
            // Same filter as base selection, so rented and fully maxed monsters cannot become the
            // new base.
            this.mainController.AddDisableFilter(monsterIcon => monsterIcon.UserMonster.RentalStatusType != RentalStatusTypeEnum.NONE || (monsterIcon.UserMonster.IsMaxLevel && monsterIcon.UserMonster.IsMaxLimit));
            this.mainController.IsShowIndex = false;
            // set icon main monster to false
            if (curMonsterController != null)
            {
                // Unlike the main-selection branch, the disable list is cleared before this, so
                // only the old base's own flags need resetting.
                curMonsterController.IsStrengthen = false;
                curMonsterController.IsSelected = false;
                curMonsterController.IsDisable = false;
                mainController.selectedMonster.Remove(curMonsterController);
                mainController.disableMonster.Remove(curMonsterController);
                this.curMonsterController = null;
            }
            this.mainController.CurStrengthenController = curMonsterController;
            // Same favourite-dropping, data-refreshing backwards pass as in the sacrifice branch.
            for (int i = preListMonster.Count - 1; i >= 0; i--)
            {
                foreach (MonsterIconController curIconController in mainController.monsterListMain)
                {
                    if (preListMonster[i].Id == curIconController.UserMonster.Id)
                    {
                        if (curIconController.IsFavorite)
                        {
                            preListMonster.RemoveAt(i);
                        }
                        else
                        {
                            preListMonster[i] = curIconController.UserMonster;
                        }
                        break;
                    }
                }
            }

            listSacrificedMonster.Clear();
            foreach (UserMonster monster in preListMonster)
            {
                listSacrificedMonster.Add(monster);
            }
            mainController.ClearSelectedMonster();
            for (int i = listSacrificedMonster.Count - 1; i >= 0; i--)
            {
                foreach (MonsterIconController curIconController in mainController.monsterListMain)
                {
                    if (listSacrificedMonster[i].Id == curIconController.UserMonster.Id)
                    {
                        curIconController.IsSelected = true;
                        curIconController.IsShowIndex = true;
                        curIconController._index = i + 1;

                        break;
                    }
                }
            }
            this.mainController.CurSelecting = listSacrificedMonster.Count;
            // hide info 
            this.IsShowInfo = false;
            this.mainController.isSmallBox = false;
            this.mainController.SetMainBoxSize();
            // curMonsterController is null here, but SetStrengthenCondition uses userMonster,
            // which still holds the previous base.
            this.SetStrengthenCondition();
        }
        // show back button
        this.IsShowBtnBack = true;
        // add back event
        this.OnBtnBackClick = null;
        // Re-attached after every reset, since the shared back handler may have been replaced
        // while the box was in use.
        this.OnBtnBackClick += this.OnBackClick;
        // Block back button and show tutorial if in mission 2 state
        if (!isInMission2)
        {
            // The back button stays locked throughout the tutorial mission; OnBackClick ignores
            // clicks then as well.
            LockBtnBack(false);
        }
        else
        {
            LockBtnBack(true);
        }
        // The action button is greyed out while no sacrifice is selected.
        if(listSacrificedMonster.Count > 0)
        {
            this.IsBlackBtn = false;
        }
        else
        {
            this.IsBlackBtn = true;
        }
        // Runs last, after every branch has rebuilt the icon list.
        SortMonsterListMission();
    }

    /// <summary>
    /// Get monster list
    /// </summary>
    public void InitListMonster()
    {
        // Switches the shared box to a custom list made of every monster in the service's current
        // sort order except those with RENTAL status.
        mainController.isCustomFilter = true;
        mainController.CustomFilterList.Clear();
        var mons = monsterService.GetList(mainController.preSortType);
        foreach(var mon in mons)
        {
            if(mon.RentalStatusType != RentalStatusTypeEnum.RENTAL)
            {
                mainController.CustomFilterList.Add(mon);
            }
        }
    }

    /// <summary>
    /// Sort monster list for mission2
    /// </summary>
    public void SortMonsterListMission()
    {
        // sort main list monsters
        if (isInMission2)
        {
            // Falls back to the first icon if no locked monster is found; the list must not be
            // empty.
            MonsterIconController curLockIcon = mainController.monsterListMain[0];
            List<MonsterIconController> anotherMons = new List<MonsterIconController>();
            foreach (MonsterIconController monsterIcon in mainController.monsterListMain)
            {
                // sort to select monster
                if (monsterIcon.UserMonster.IsLocked)
                {
                    // No break, so when several monsters are locked, the last one found is moved
                    // to the front.
                    curLockIcon = monsterIcon;
                }
                // sort to sacrifice monster
                if (mission != null)
                {
                    if (mission.Id == GameDefine.MISSION_2 || mission.Id == GameDefine.MISSION_VER2_2)
                    {
                        if (monsterIcon.UserMonster.MasterMonster.Id == GameDefine.BERRY_MISSION_2)
                        {
                            anotherMons.Add(monsterIcon);
                            // Leaves the whole scan, so only the first berry is collected, and
                            // locked monsters after it are not checked.
                            break;
                        }
                    }
                    else
                    {
                        if (monsterIcon.UserMonster.MasterMonster.Id == GameDefine.BERRY_ANOTHER_MISSION && !monsterIcon.UserMonster.IsFavourite && !monsterIcon.UserMonster.IsInTeam && monsterIcon.UserMonster.RentalStatusType == RentalStatusTypeEnum.NONE)
                        {
                            anotherMons.Add(monsterIcon);
                            // Collection stops at the number of sacrifices the mission asks for: 5
                            // for MISSION_VER2_10 and 10 for MISSION_VER2_13.
                            if ((mission.Id == GameDefine.MISSION_VER2_10 && anotherMons.Count == 5) || (mission.Id == GameDefine.MISSION_VER2_13 && anotherMons.Count == 10))
                            {
                                break;
                            }
                            
                        }
                    }
                }
            }
            // Remove then insert moves the locked icon to index 0 without duplicating it.
            mainController.monsterListMain.Remove(curLockIcon);
            mainController.monsterListMain.Insert(0, curLockIcon);
            foreach (MonsterIconController monster in anotherMons)
            {
                mainController.monsterListMain.Remove(monster);
                // Each insert at index 1 pushes earlier ones down, so collected berries [b1, b2,
                // b3] end up at positions 1 to 3 as b3, b2, b1.
                mainController.monsterListMain.Insert(1, monster);
            }
        }
    }

    /// <summary>
    /// Check the monster with same family
    /// </summary>
    /// <param name="curIconController"></param>
    /// <param name="curStrengthenBase"></param>
    public bool CheckSameFamily(MonsterIconController curIconController, MonsterIconController curStrengthenBase)
    {
        // Two icons match when their master monsters share a FamiyId.
        if (curIconController.UserMonster.MasterMonster.FamiyId == curStrengthenBase.UserMonster.MasterMonster.FamiyId)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Execute on after show controller
    /// </summary>
    public override void AfterShow()
    {
        // Arrow placement and scroll locking for the tutorial run after the icons exist, so their
        // screen positions can be read.
        base.AfterShow();
        // Needs the icon list that ResetData built during BeforeShow.
        CheckPushMission();

        if(curStatus == StrengthenBoxStatus.SelectSacrificedMonster)
        {
            // After PassParams, the base is known only as userMonster, so its icon is found by Id.
            if(curMonsterController == null)
            {
                foreach (MonsterIconController monsterIcon in mainController.monsterListMain)
                {
                    if (monsterIcon.UserMonster.Id == userMonster.Id)
                    {
                        this.curMonsterController = monsterIcon;
                        break;
                    }
                }
            }
            if(this.curMonsterController != null)
            {
                // Disabling the base keeps it from being picked as its own sacrifice.
                mainController.disableMonster.Add(curMonsterController);
                this.curMonsterController.IsStrengthen = true;
                this.curMonsterController.IsSelected = true;
                this.curMonsterController.IsDisable = true;
                mainController.CurStrengthenController = curMonsterController;

                // The base is in the list and matches its own family, so this adds at most one per
                // call; BeforeHide sets the count back to 0.
                foreach (MonsterIconController monsterIcon in mainController.monsterListMain)
                {
                    if (monsterIcon.UserMonster.MasterMonster.FamiyId == curMonsterController.UserMonster.MasterMonster.FamiyId)
                    {
                        mainController.SameFamilyCount++;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Execute before hide controller
    /// </summary>
    public override void BeforeHide()
    {
        // The monster box is shared with other scenes, so every flag this controller set on it is
        // undone before hiding.
        base.BeforeHide();
        if (this.curStatus != StrengthenBoxStatus.SelectMainMonster)
        {
            foreach (MonsterIconController curIcon in mainController.monsterListMain)
            {
                // The badge is the marker for sacrifices set by this controller; icons without one
                // keep their state.
                if (curIcon.IsShowIndex)
                {
                    curIcon.IsShowIndex = false;
                    curIcon.IsSelected = false;
                    curIcon._index = 0;
                }
            }
        }
        // Releases the locks that CheckInMission2 sets during the tutorial.
        mainController.IsLockSortBtn = false;
        mainController.IsLockDetails = false;
        mainController.SameFamilyCount = 0;
        mainController.StrengthenSelecting = false;
        mainController.Hide();
    }

    #endregion Event Implementation
    //-------------------------------------------------
    #region Action Event section

    /// <summary>
    /// Update display when selecting main monsters
    /// </summary>
    /// <param name="userMonsterIcon"></param>
    public void OnSelectedMonster(MonsterIconController userMonsterIcon)
    {
        // While canClick is false, the click is undone at once, so a quick second tap cannot start
        // another confirmation dialog.
        if (userMonsterIcon != null)
        {
            if (canClick)
            {
                // Starts the half-second lockout before the dialog opens.
                StartCoroutine(DelaysClick());
                if (!isInMission2)
                {
                    SelectMonster(userMonsterIcon);
                }
                else
                {
                    // In the tutorial, only the icon under the red arrow can be chosen; any other
                    // icon is deselected.
                    if (curMonsterForMission != null && userMonsterIcon.UserMonster.Id == curMonsterForMission.UserMonster.Id)
                    {
                        SelectMonster(userMonsterIcon);
                    }
                    else
                    {
                        userMonsterIcon.IsSelected = false;
                        mainController.selectedMonster.Remove(userMonsterIcon);
                    }
                }
            }
            else
            {
                userMonsterIcon.IsSelected = false;
                mainController.selectedMonster.Remove(userMonsterIcon);
            }
        }
    }

    /// <summary>
    /// Coroutine used as a half-second cooldown between accepted base clicks.
    /// </summary>
    IEnumerator DelaysClick()
    {
        canClick = false;
        yield return new WaitForSeconds(0.5f);
        canClick = true;
    }

    /// <summary>
    //Reset information;
    /// </summary>
    private void ResetInfo()
    {
        // Greys out the action button and re-initialises the shared box, resetting its list state.
        IsBlackBtn = true;
        this.mainController.Init();
    }

    /// <summary>
    /// Update display when select a monster
    /// </summary>
    /// <param name="curMonster"></param>
    public void SelectMonster(MonsterIconController curMonster)
    {
        // Level preview starts equal to the current level, since nothing has been sacrificed yet.
        userMonster = curMonster.UserMonster;
        CurLevel = userMonster.Level;
        NextLevel = userMonster.Level;
        // A monster already at MaxLevel gets the max marker straight away.
        if(NextLevel == userMonster.MaxLevel)
        {
            IsNextMaxLevel = true;
        }
        else
        {
            IsNextMaxLevel = false;
        }
        curMonsterController = curMonster;
        // Hides the tutorial arrow while the dialog is open; OnCancel shows it again during the
        // mission.
        RedArrow.SetActive(false);
        // OnSubmit or OnCancel runs when the dialog closes; the mission flag goes to the dialog
        // too.
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_STRENGTHEN_CONFIRM,
            DialogContext.CreateCallBacks(OnSubmit, OnCancel), userMonster,isInMission2);
    }

    /// <summary>
    /// Execute after submit button clicked
    /// </summary>
    /// <param name="args"></param>
    public void OnSubmit(params object[] args)
    {
        // Moves the chosen icon from selected to disabled, making it the base rather than a
        // selectable entry.
        mainController.selectedMonster.Remove(curMonsterController);
        mainController.disableMonster.Add(curMonsterController);
        curMonsterController.IsStrengthen = true;
        curMonsterController.IsShowIndex = false;
        listSacrificedMonster.Clear();
        // Walks backwards, removing the new base from the earlier sacrifices, so the copy comes
        // out reversed: with pre [A, B, C] and base B, pre becomes [A, C] and the sacrifices [C,
        // A].
        for(int i = preListMonster.Count - 1; i >= 0; i--)
        {
            if (preListMonster[i].Id != curMonsterController.UserMonster.Id)
            {
                listSacrificedMonster.Add(preListMonster[i]);
            }
            else
            {
                preListMonster.RemoveAt(i);
            }
        }
        // On plain base selection, no preview is run; the info scene gets the list as it stands.
        if (this.curStatus == StrengthenBoxStatus.SelectMainMonster)
        {
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_STRENGTHEN_INFO, StrengthenInfoViewModel.StrengthenInfoState.Normal, userMonster, nextMonster, listSacrificedMonster);
        }
        else
        {
            // For ChangeBase, the preview is recomputed for the new base before switching; on any
            // non-success result, no scene switch happens.
            StrengthenBL strengthenBL = new StrengthenBL(userMonster, listSacrificedMonster);
            var result = strengthenBL.ProcessLogic();
            if (result.result == BusinessResult.SUCCESS)
            {
                nextMonster = result.UserBusinessResult;
                // The "0,0" custom format groups thousands (1234567 gives "1,234,567") but pads to
                // two digits, so 0 would come out as "00"; that is why zero is set directly.
                if (result.GoldCost != 0)
                {
                    PriceText = string.Format("{0:0,0}", result.GoldCost);
                }
                else
                {
                    PriceText = "0";
                }
                GoldPrice = result.GoldCost;
                ExpEarnText = result.TotalExpCollect;
                IsHaveNewbieBonus = result.IsNewbieBonus;
                SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_STRENGTHEN_INFO, StrengthenInfoViewModel.StrengthenInfoState.Normal, userMonster, nextMonster, listSacrificedMonster);
                
            }
        }
    }

    /// <summary>
    /// Unselected the selected main monster
    /// </summary>
    /// <param name="args"></param>
    public void OnCancel(params object[] args)
    {
        // An icon with a visible badge is a chosen sacrifice, so it stays selected after the
        // dialog closes.
        if (curMonsterController.IsShowIndex)
        {
            curMonsterController.IsSelected = true;
        }
        else
        {
            curMonsterController.IsSelected = false;
        }
        mainController.selectedMonster.Remove(curMonsterController);
        this.curMonsterController = null;
        // Shows the tutorial arrow again, since SelectMonster hid it.
        if (curMonsterForMission != null && isInMission2)
        {
            RedArrow.SetActive(true);
        }
    }

    /// <summary>
    /// Returns the box to base selection by subscribing OnSelectedMonster again, without clearing
    /// existing handlers.
    /// </summary>
    public void StrengthenFinish()
    {
        ResetInfo();
        mainController.OnClickAction += this.OnSelectedMonster;
    }

    /// <summary>
    /// Update selected sacrificed monsters
    /// </summary>
    /// <param name="userMonsterIcon"></param>
    public void OnSelectSacrificedMonster(MonsterIconController userMonsterIcon)
    {
        // In the tutorial, any icon other than the arrow's target is undone; curMonsterForMission
        // must be set when isInMission2 is true.
        if (isInMission2 && userMonsterIcon.UserMonster.Id != curMonsterForMission.UserMonster.Id)
        {
            userMonsterIcon.IsSelected = false;
            userMonsterIcon.IsShowIndex = false;
            mainController.selectedMonster.Remove(userMonsterIcon);
        }
        else
        {
            // The box has already toggled IsSelected, so this syncs preListMonster with the new
            // state, adding by Id only once.
            if (userMonsterIcon.IsSelected)
            {
                bool isExist = false;
                foreach (UserMonster monStr in preListMonster)
                {
                    if (monStr.Id == userMonsterIcon.UserMonster.Id)
                    {
                        isExist = true;
                        break;
                    }
                }
                if (!isExist)
                {
                    preListMonster.Add(userMonsterIcon.UserMonster);
                }
            }
            else if (!userMonsterIcon.IsSelected && preListMonster.Contains(userMonsterIcon.UserMonster))
            {
                // Deselection removes the entry by list equality rather than by Id.
                preListMonster.Remove(userMonsterIcon.UserMonster);
            }
            // update index to display on display if selected
            mainController.CurSelecting = preListMonster.Count;
            // Only shown while selected; a deselected icon keeps the number, but it is hidden.
            userMonsterIcon.Index = mainController.CurSelecting;
            userMonsterIcon.IsShowIndex = userMonsterIcon.IsSelected;
            SetStrengthenCondition();
            // The arrow is hidden after a correct pick and comes back on deselection.
            if (isInMission2)
            {
                RedArrow.SetActive(!userMonsterIcon.IsSelected);
                if (mission != null)
                {
                    if (mission.Id == GameDefine.MISSION_VER2_10 || mission.Id == GameDefine.MISSION_VER2_13)
                    {
                        // Moves the arrow to the next unselected berry, then keeps it visible
                        // until the required number (5 or 10) is reached.
                        SelectMonsterStrengthen();
                        if ((preListMonster.Count != 5 && mission.Id == GameDefine.MISSION_VER2_10) || (preListMonster.Count != 10 && mission.Id == GameDefine.MISSION_VER2_13))
                        {
                            RedArrow.SetActive(true);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Hands the current selection to the strengthen-info scene; in the count-based missions, it
    /// does nothing until exactly the required number is selected.
    /// </summary>
    public void ConfirmSelectMonster()
    {
        if (isInMission2 && mission != null)
        {
            // Exact match: in MISSION_VER2_10, 4 or 6 selections return here, and only 5 go on.
            if ((preListMonster.Count != 5 && mission.Id == GameDefine.MISSION_VER2_10) || (preListMonster.Count != 10 && mission.Id == GameDefine.MISSION_VER2_13))
            {
                return;
            }
        }
        listSacrificedMonster.Clear();
        foreach (UserMonster mon in preListMonster)
        {
            listSacrificedMonster.Add(mon);
        }
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_STRENGTHEN_INFO, StrengthenInfoViewModel.StrengthenInfoState.Normal, userMonster, nextMonster, listSacrificedMonster);
    }
    

    /// <summary>
    /// Recomputes the preview from preListMonster: runs StrengthenBL on a copy and publishes cost,
    /// experience, next level and max-level flags, or resets them all when the selection is empty.
    /// </summary>
    public void SetStrengthenCondition()
    {
        // update experience and strengthen cost
        if (preListMonster.Count > 0)
        {
            // check the mission
            if (isInMission2)
            {
                // In the tutorial, the button is enabled and the second arrow shown only once the
                // mission's condition is met: any selection for the two berry missions, or exactly
                // 5 or 10 for the later ones.
                if (mission != null &&
                    (mission.Id == GameDefine.MISSION_2 || mission.Id == GameDefine.MISSION_VER2_2 ||
                    (preListMonster.Count == 5 && mission.Id == GameDefine.MISSION_VER2_10) ||
                    (preListMonster.Count == 10 && mission.Id == GameDefine.MISSION_VER2_13)))
                {
                    RedArrow2.SetActive(true);
                    IsBlackBtn = false;
                }
                else
                {
                    RedArrow2.SetActive(false);
                }
            }
            else
            // just execute with condition at least one monster selected
            {
                IsBlackBtn = false;
            }
            // The business logic works on a separate list, so preListMonster is not changed by it.
            List<UserMonster> strMonsters = new List<UserMonster>();
            foreach (UserMonster mon in preListMonster)
            {
                strMonsters.Add(mon);
            }
            // The mission flag reaches StrengthenBL only when the push-mission v2 setting applies.
            bool isMissionStrengthen = false;
            if (VersionControl.IsApplyPushMissionV2)
            {
                isMissionStrengthen = isInMission2;
            }
            StrengthenBL strengthenBL = new StrengthenBL(userMonster, strMonsters, isMissionStrengthen);
            var result = strengthenBL.ProcessLogic();
            // A result with not enough gold still yields a full preview (below); any other error
            // is only logged and leaves the previous values showing.
            if (result.result == BusinessResult.SUCCESS)
            {
                if (result.GoldCost != 0)
                {
                    // Zero is set directly because "0,0" would render it as "00".
                    PriceText = string.Format("{0:0,0}", result.GoldCost);
                }
                else
                {
                    PriceText = "0";
                }
                GoldPrice = result.GoldCost;
                ExpEarnText = result.TotalExpCollect;
                nextMonster = result.UserBusinessResult;
                NextLevel = result.UserBusinessResult.Level;
                // Rich-text markup adds a sprite between the two levels and colours the next
                // level, e.g. "12<sprite=11><#63FF80>15</color>" for 12 to 15.
                TextLevel = CurLevel.ToString() + "<sprite=11><#63FF80>" + NextLevel + "</color>";
                IsHaveNewbieBonus = result.IsNewbieBonus;
                if (NextLevel == userMonster.MaxLevel)
                {
                    IsNextMaxLevel = true;
                }
                else
                {
                    IsNextMaxLevel = false;
                }
                if (CurLevel != NextLevel)
                {
                    this.IsShowNextObject = true;
                }
                else
                {
                    this.IsShowNextObject = false;
                }
            }
            // show next level
            else if(result.errorMessage == BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_GOLD)
            {
                // Same fields as the success branch, so the player sees what the selection would
                // give even without enough gold.
                if (result.GoldCost != 0)
                {
                    PriceText = string.Format("{0:0,0}", result.GoldCost);
                }
                else
                {
                    PriceText = "0";
                }
                GoldPrice = result.GoldCost;
                ExpEarnText = result.TotalExpCollect;
                nextMonster = result.UserBusinessResult;
                NextLevel = result.UserBusinessResult.Level;
                IsHaveNewbieBonus = result.IsNewbieBonus;
                if (NextLevel == userMonster.MaxLevel)
                {
                    IsNextMaxLevel = true;
                }
                else
                {
                    IsNextMaxLevel = false;
                }
                if (CurLevel != NextLevel)
                {
                    this.IsShowNextObject = true;
                }
                else
                {
                    this.IsShowNextObject = false;
                }
                TextLevel = CurLevel.ToString() + "<sprite=11><#63FF80>" + NextLevel + "</color>";
            }
            else
            {
               // Preview fields keep their previous values here.
               Logger.Log(result.errorMessage, string.Empty, string.Empty);
            }
        }
        // reset display
        else
        {
            // Empty selection: the preview falls back to the base itself, and nextMonster points
            // to userMonster.
            PriceText = "0";
            GoldPrice = 0;
            ExpEarnText = 0;
            IsHaveNewbieBonus = false;
            CurLevel = userMonster.Level;
            nextMonster = userMonster;
            IsNextMaxLevel = false;
            IsShowNextObject = false;
            TextLevel = CurLevel.ToString();
            IsBlackBtn = true;
            RedArrow2.SetActive(false);
        }
        // Runs for every path, including the error path, and compares against the level shown, not
        // the preview level.
        if (CurLevel == userMonster.MaxLevel)
        {
            IsCurMaxLevel = true;
        }
        else
        {
            IsCurMaxLevel = false;
        }
    }

    /// <summary>
    /// Clears every sacrifice at once: badges, the shared selection, both lists and the preview; in
    /// the tutorial, it also points back to the first step.
    /// </summary>
    public void OnResetSelectedMonster()
    {
        // reset tutorial
        if (isInMission2)
        {
            RedArrow.SetActive(true);
            RedArrow2.SetActive(false);
        }
        // Only icons with a badge, meaning sacrifices, are reset; the base icon shows no badge and
        // keeps its marks.
        foreach (MonsterIconController curIcon in mainController.monsterListMain)
        {
            if (curIcon.IsShowIndex)
            {
                curIcon.IsShowIndex = false;
                curIcon.IsSelected = false;
                curIcon._index = 0;
            }
        }
        preListMonster.Clear();
        mainController.ClearSelectedMonster();
        listSacrificedMonster.Clear();
        mainController.CurSelecting = 0;
        PriceText = "0";
        GoldPrice = 0;
        ExpEarnText = 0;
        IsHaveNewbieBonus = false;
        // Same as the empty branch of SetStrengthenCondition, but nextMonster is left unchanged.
        CurLevel = userMonster.Level;
        if (CurLevel == userMonster.MaxLevel)
        {
            IsCurMaxLevel = true;
        }
        else
        {
            IsCurMaxLevel = false;
        }
        IsShowNextObject = false;
        TextLevel = CurLevel.ToString();
        IsBlackBtn = true;
    }

    /// <summary>
    /// Drops the sacrifices and returns to base selection without a scene change; preListMonster
    /// itself is not cleared here.
    /// </summary>
    public void OnSelectAnotherBase()
    {
        ResetInfo();
        listSacrificedMonster.Clear();
        mainController.ClearSelectedMonster();
        // Subscribes again without clearing existing handlers.
        mainController.OnClickAction += this.OnSelectedMonster;
        // reset display
        PriceText = "0";
        GoldPrice = 0;
        ExpEarnText = 0;
        IsHaveNewbieBonus = false;
        CurLevel = userMonster.Level;
        if (CurLevel == userMonster.MaxLevel)
        {
            IsCurMaxLevel = true;
        }
        else
        {
            IsCurMaxLevel = false;
        }
        IsShowNextObject = false;
        TextLevel = CurLevel.ToString();
        // Only the status changes; the click handlers set earlier for the sacrifice state are not
        // removed here.
        curStatus = StrengthenBoxStatus.SelectMainMonster;
    }

    /// <summary>
    /// Back to the previous activity
    /// </summary>
    public void OnBackClick()
    {
        // not in tutorial
        if(!isInMission2)
        {
            // Ignored during the tutorial. From the sacrifice step, back confirms the current
            // selection and returns to the info scene instead of the menu.
            if(curBackStatus == BackLocal.MonsterMenu)
            {
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_MONSTER_MENU);
            }
            else
            {
                ConfirmSelectMonster();
            }
        }
    }

    /// <summary>
    /// Perform an event action when sort button clicked
    /// </summary>
    public void OnSortAction()
    {
        // Sorting rebuilds the icons, so every selection is dropped first; ResetData(false) then
        // rebuilds without calling Show again.
        mainController.ClearSelectedMonster();
        listSacrificedMonster.Clear();
        listSelected.Clear();
        ResetData(false);
    }

    /// <summary>
    /// Push mission on monster box controller
    /// </summary>
    public void CheckPushMission()
    {
        // push monster arrow
        if (isInMission2)
        {
            // The main arrow shows only while the second arrow, which points at the action button,
            // is hidden.
            if (!RedArrow2.activeSelf)
            {
                RedArrow.SetActive(true);
            }
            StartCoroutine(DelaysOffScrollRect());
        }
        else
        {
            // Outside the tutorial, scrolling is switched back on in case an earlier mission visit
            // turned it off.
            mainController.scrollRect.enabled = true;
            RedArrow.SetActive(false);
        }
    }

    /// <summary>
    /// Places the tutorial arrow 0.8 units below the target icon and records that icon, then waits
    /// until the list is scrolled above the bottom tenth, snaps it to the top and freezes
    /// scrolling.
    /// </summary>
    private IEnumerator DelaysOffScrollRect()
    {
        if (this.curStatus == StrengthenBoxStatus.SelectMainMonster || this.curStatus == StrengthenBoxStatus.ChangeBase)
        {
            if (!VersionControl.IsApplyPushMissionV2)
            {
                // Older mission flow: the target base is a 5-star monster that appears in the
                // gacha looked up by this fixed id, taken in list order.
                List<string> list5StarIds = new List<string>();
                var gachaService = SF.Get<GachaService>();
                // A null gacha or an empty box list leaves the id set empty, so the fallback below
                // is used.
                MasterGacha masterGacha = gachaService.FindById("99999");
                if (masterGacha != null && masterGacha.GachaBoxList.Count > 0)
                {
                    foreach (MasterGacha.GachaBox curBox in masterGacha.GachaBoxList)
                    {
                        var gachaBox = gachaService.GetGachaBox(curBox.Id);
                        MasterGachaBox curBoxDetails = gachaBox;
                        foreach (AppData.MasterGachaBox.Monster monId in curBoxDetails.MonsterList)
                        {
                            list5StarIds.Add(monId.Id);
                        }
                    }
                }

                foreach (MonsterIconController monIcon in mainController.monsterListMain)
                {
                    // The first icon that is both 5-star and in the gacha set wins.
                    if (monIcon.UserMonster.Rarity == 5 && list5StarIds.Contains(monIcon.UserMonster.MasterMonster.Id))
                    {
                        RedArrow.transform.position = new Vector3(monIcon.item.transform.position.x, monIcon.item.transform.position.y - 0.8f);
                        curMonsterForMission = monIcon;
                        break;
                    }
                }
                // fallback if no gacha monster was found
                if (curMonsterForMission == null)
                {
                    // find 5 star monster
                    long maxReceiverDate = Int64.MaxValue;
                    // update next monster
                    foreach (MonsterIconController monIcon in mainController.monsterListMain)
                    {
                        // take the earliest received 5 star monster
                        if (monIcon.UserMonster.Rarity == 5 && monIcon.UserMonster.ReceivedDate < maxReceiverDate)
                        {
                            // Picks the earliest received 5-star: with dates 300, 100, 200, the
                            // one at 100 is chosen.
                            curMonsterForMission = monIcon;
                            maxReceiverDate = monIcon.UserMonster.ReceivedDate;
                        }
                    }
                    if (curMonsterForMission != null)
                    {
                        RedArrow.transform.position = new Vector3(curMonsterForMission.item.transform.position.x, curMonsterForMission.item.transform.position.y - 0.8f);
                    }
                }
            }
            else
            {
                // v2 flow: the target is the user's initial monster, matched by user-monster Id.
                string monId = userInfoService.FindOne().InitMonsterId;
                foreach (MonsterIconController monIcon in mainController.monsterListMain)
                {
                    if (monIcon.UserMonster.Id == monId)
                    {
                        RedArrow.transform.position = new Vector3(monIcon.item.transform.position.x, monIcon.item.transform.position.y - 0.8f);
                        curMonsterForMission = monIcon;
                        break;
                    }
                }
            }
        }
        else
        {
            if (mission != null && (mission.Id == GameDefine.MISSION_2 || mission.Id == GameDefine.MISSION_VER2_2))
            {
                // Sacrifice step of the berry missions: points at the first icon whose master id
                // is BERRY_MISSION_2, or at the first icon when there is none.
                MonsterIconController curIconBerry = mainController.monsterListMain[0];
                foreach(MonsterIconController monIcon in mainController.monsterListMain)
                {
                    if(monIcon.UserMonster.MasterMonster.Id == GameDefine.BERRY_MISSION_2)
                    {
                        curIconBerry = monIcon;
                        break;
                    }
                }
                curMonsterForMission = curIconBerry;
                RedArrow.transform.position = new Vector3(curMonsterForMission.item.transform.position.x, curMonsterForMission.item.transform.position.y - 0.8f);
            }
            else
            {
                // The later missions point at the next unselected berry.
                SelectMonsterStrengthen();
            }
        }
        

        // Yields a frame at a time while the scroll position is at or below 0.1, so the snap
        // happens only after the list has left the bottom.
        while (mainController.scrollRect.verticalNormalizedPosition <= 0.1f)
        {
            yield return null;
        }
        // In Unity a vertical normalized position of 1 is the top, which is where the tutorial's
        // target icons are placed by SortMonsterListMission.
        mainController.scrollRect.verticalNormalizedPosition = 1;
        mainController.scrollRect.enabled = false;
    }

    public void SelectMonsterStrengthen()
    {
        if (mainController != null)
        {
            // Defaults to the first icon when no unselected berry remains, so the arrow always has
            // a target; the list must not be empty.
            MonsterIconController curIconBerry = mainController.monsterListMain[0];
            foreach (MonsterIconController monIcon in mainController.monsterListMain)
            {
                if (monIcon.UserMonster.MasterMonster.Id == GameDefine.BERRY_ANOTHER_MISSION && !monIcon.IsSelected)
                {
                    curIconBerry = monIcon;
                    break;
                }
            }
            curMonsterForMission = curIconBerry;
            RedArrow.transform.position = new Vector3(curMonsterForMission.item.transform.position.x, curMonsterForMission.item.transform.position.y - 0.8f);
        }
    }

    public void CheckInMission2()
    {
        // Reset first, so a finished or missing mission leaves tutorial mode off.
        isInMission2 = false;
        if (!VersionControl.IsApplyPushMissionV2)
        {
            // Older flow: only one tutorial mission is checked.
            mission = missionService.GetUserMission(GameDefine.MISSION_2);
        }
        else
        {
            // v2 flow: goes through the chain 2 then 10 then 13, moving on only when the current
            // mission is DONE, and stopping at the first one that is not done or is missing.
            mission = missionService.GetUserMission(GameDefine.MISSION_VER2_2);
            if (mission != null)
            {
                if (mission.StatusType == MissionStatusTypeEnum.DONE)
                {
                    mission = missionService.GetUserMission(GameDefine.MISSION_VER2_10);
                    if (mission != null)
                    {
                        if (mission.StatusType == MissionStatusTypeEnum.DONE)
                        {
                            mission = missionService.GetUserMission(GameDefine.MISSION_VER2_13);
                        }
                    }
                }
            }
        }
        
        // Tutorial mode needs an active mission that is NEW or VIEWED; DONE or any other status
        // leaves it off.
        if (mission != null && mission.IsActived)
        {
            if (mission.StatusType == MissionStatusTypeEnum.NEW || mission.StatusType == MissionStatusTypeEnum.VIEWED)
            {
                isInMission2 = true;
                // disable buttons in mission
                SceneManager.Instance.MainMenuViewModel.FooterButtons[(int)FooterButtonType.MONSTER].LockButton(true);
                // The MONSTER, GACHA and FRIEND footer buttons are locked and the gacha arrow
                // hidden; nothing in this controller unlocks them again.
                SceneManager.Instance.MainMenuViewModel.FooterButtons[(int)FooterButtonType.GACHA].LockButton(true);
                SceneManager.Instance.MainMenuViewModel.FooterButtons[(int)FooterButtonType.FRIEND].LockButton(true);
                SceneManager.Instance.MainMenuViewModel.FooterButtons[(int)FooterButtonType.GACHA].ShowArrow(false);
                mainController.IsLockSortBtn = true;
                mainController.IsLockDetails = true;
            }
        }
        // Clearing the target means later clicks are not compared against a stale tutorial icon.
        if (!isInMission2)
        {
            curMonsterForMission = null;
        }
    }

    public int GetTotalTicketBerry()
    {
        // Returns 0 until the relevant mission is unlocked (MISSION_VER2_13 in v2, MISSION_4
        // otherwise); after that, it returns the summed quantity of the berry tickets.
        if (VersionControl.IsApplyPushMissionV2)
        {
            // check condition
            if (!missionService.CheckUnlockState(GameDefine.MISSION_VER2_13, false))
            {
                return 0;
            }
        }
        else
        {
            // check condition
            if (!missionService.CheckUnlockState(GameDefine.MISSION_4, false))
            {
                return 0;
            }
        }

        // Total of the quantities, not a count of entries: two matching tickets with quantities 3
        // and 2 give 5.
        int boxQuantityPurple = 0;
        List<UserQuestTicket> listUserTicket = SF.Get<TicketService>().GetAllListNoCondition();
        for (int i = 0; i < listUserTicket.Count; i++)
        {
            // Only ticket ids listed in GameDefine.ListTicketBerry are counted.
            if (GameDefine.ListTicketBerry.Contains(listUserTicket[i].Id))
            {
                boxQuantityPurple += listUserTicket[i].Quantity;
            }
        }
        return boxQuantityPurple;
    }
    #endregion Action Event section
}
