/*
 * Drives the screen that previews and confirms strengthening one monster by sacrificing others,
 * keeping bound properties in step with a shared StrengthenBoxController. PassParams runs first
 * and reads its argument array by position: [0] a StrengthenInfoState, [1] the base monster, [2]
 * the predicted result, [3] the list of sacrifices. BeforeShow then copies values from the
 * controller, drops favourites from the sacrifices, and runs a validation to decide whether the
 * confirm path is open. Confirming may first show a max-over-limit dialog and a rare-monster
 * dialog before StrengthenSuccess submits and hands the result to the animation scene. While the
 * tutorial mission tracked by CheckInMission2 is running, most navigation handlers return early
 * and guide arrows are shown instead.
 */
using System.Collections.Generic;
using System.Linq;
using AppData;
using Foundation.Databinding.Model;
using UnityEngine;
using UnityEngine.UI;

public class StrengthenInfoViewModel : SceneContext
{
    public enum StrengthenInfoState
    {
        Normal,
        BackToStrengthen,
        ResultBack,
        MonsterDetails
    }

    /// <summary>
    /// Guide arrows for the mission flow: BeforeShow uses index 0 when no sacrifice is chosen and
    /// index 1 once one is, so the list needs at least two entries whenever isInMission2 is true.
    /// </summary>
    public List<GameObject> ArrowGroup;
    /// <summary>
    /// Shared strengthen-box controller, looked up again on every PassParams; most handlers read or
    /// write its status, base monster and sacrifice list.
    /// </summary>
    public StrengthenBoxController mainController;

    public MonsterOverLimitController CurrentLimitController;
    public MonsterOverLimitController NextLimitController;

    public Slider expController;
    public Slider NextExpController;

    [SerializeField] private UserMonster _userMonster;

    [SerializeField] private UserMonster _nextMonster;

    [SerializeField] private string _priceText = "0";

    [SerializeField] private long _expEarnText;

    [SerializeField] private bool _showNextMonster;

    [SerializeField] private bool _showMaxLimit;
    [SerializeField] private bool _isHideOkBtn;

    [SerializeField] private bool _isShowOverLimit;
    [SerializeField] private int _hpOverLimit;
    [SerializeField] private int _atkOverLimit;
    [SerializeField] private int _defOverLimit;
    [SerializeField] private int _speedOverLimit;
    [SerializeField] private long _remainExp;
    [SerializeField] private string _nextOverLimit = string.Empty;
    [SerializeField] private string _currentLevel = string.Empty;
    [SerializeField] private string _nextLevel = string.Empty;
    [SerializeField] private bool _isLockChangeBase;
    [SerializeField] private bool _isHaveNewbieBonus;
    [SerializeField] private int _settingBonus;

    /// <summary>
    /// Set once a submit has gone through OnStrengthenSuccess and cleared in BeforeShow, so the
    /// rare-monster dialog's success callback submits at most once per showing.
    /// </summary>
    private bool isStrengthen;

    private bool isStrengthenResultBack;
    private bool isInMission2;
    /// <summary>
    /// Base monster passed in by the ResultBack and MonsterDetails states; BeforeShow writes it
    /// back into the controller after a result.
    /// </summary>
    private UserMonster oldMonster = new UserMonster();

    private MissionService missionService = SF.Get<MissionService>();
    private MonsterService monsterService = SF.Get<MonsterService>();

    /// <summary>
    /// Observable so bound views update on Add and Clear; it is this screen's copy of the
    /// sacrifices, separate from the controller's own list.
    /// </summary>
    public ObservableCollection<UserMonster> listSacrificedMonster = new ObservableCollection<UserMonster>();

    /// <summary>
    /// Filled by CheckRareMonster just before confirming and passed to the rare-monster dialog.
    /// </summary>
    public List<UserMonster> RareMonster = new List<UserMonster>();

    public List<MasterSkill> ListNewSkill = new List<MasterSkill>();

    public UserMonster userMonster
    {
        get { return _userMonster; }
        set
        {
            _userMonster = value;
            NotifyProperty("userMonster", value);
        }
    }

    public UserMonster nextMonster
    {
        get { return _nextMonster; }
        set
        {
            _nextMonster = value;
            NotifyProperty("nextMonster", value);
        }
    }

    public string PriceText
    {
        get { return _priceText; }
        set
        {
            _priceText = value;
            NotifyProperty("PriceText", value);
        }
    }

    public long ExpEarnText
    {
        get { return _expEarnText; }
        set
        {
            _expEarnText = value;
            NotifyProperty("ExpEarnText", value);
        }
    }

    public bool ShowNextMonster
    {
        get { return _showNextMonster; }
        set
        {
            _showNextMonster = value;
            NotifyProperty("ShowNextMonster", value);
        }
    }

    public bool ShowMaxLimit
    {
        get { return _showMaxLimit; }
        set
        {
            _showMaxLimit = value;
            NotifyProperty("ShowMaxLimit", value);
        }
    }

    [Show] public long Exp
    {
        // Exp and NextExp live in the base class's value store rather than in fields; each setter
        // also raises notifications for PercentExp and NeedExp, which are computed from both.
        get { return GetValueAsLong("Exp"); }
        set
        {
            SetValueAndNotify("Exp", value);
            NotifyProperty("PercentExp", PercentExp);
            NotifyProperty("NeedExp", NeedExp);
        }
    }

    [Show] public long NextExp
    {
        get { return GetValueAsLong("NextExp"); }
        set
        {
            SetValueAndNotify("NextExp", value);
            NotifyProperty("PercentExp", PercentExp);
            NotifyProperty("NeedExp", NeedExp);
        }
    }

    [DeriveProperty] public float PercentExp
    {
        // Float division so the bar gets a fraction, e.g. Exp 30 and NextExp 120 give 0.25.
        get { return Exp*1.0f/NextExp; }
        // Left empty: this value is always derived from Exp and NextExp, so anything assigned here
        // is dropped.
        set { }
    }

    [DeriveProperty] public long NeedExp
    {
        // Points still needed for the level, e.g. NextExp 120 minus Exp 30 gives 90.
        get { return NextExp - Exp; }
        set { }
    }

    public bool IsHideOkBtn
    {
        get { return _isHideOkBtn; }
        set
        {
            _isHideOkBtn = value;
            NotifyProperty("IsHideOkBtn", value);
        }
    }

    public bool IsShowOverLimit
    {
        get { return _isShowOverLimit; }
        set
        {
            _isShowOverLimit = value;
            NotifyProperty("IsShowOverLimit", value);
        }
    }

    public string NextOverLimit
    {
        get { return _nextOverLimit; }
        set
        {
            _nextOverLimit = value;
            NotifyProperty("NextOverLimit", value);
        }
    }

    public int HpOverLimit
    {
        get { return _hpOverLimit; }
        set
        {
            _hpOverLimit = value;
            NotifyProperty("HpOverLimit", value);
        }
    }

    public int AtkOverLimit
    {
        get { return _atkOverLimit; }
        set
        {
            _atkOverLimit = value;
            NotifyProperty("AtkOverLimit", value);
        }
    }

    public int DefOverLimit
    {
        get { return _defOverLimit; }
        set
        {
            _defOverLimit = value;
            NotifyProperty("DefOverLimit", value);
        }
    }

    public int SpeedOverLimit
    {
        get { return _speedOverLimit; }
        set
        {
            _speedOverLimit = value;
            NotifyProperty("SpeedOverLimit", value);
        }
    }

    public long RemainExp
    {
        get { return _remainExp; }
        set
        {
            _remainExp = value;
            NotifyProperty("RemainExp", value);
        }
    }

    public string CurrentLevel
    {
        get { return _currentLevel; }
        set
        {
            _currentLevel = value;
            NotifyProperty("CurrentLevel", value);
        }
    }

    public string NextLevel
    {
        get { return _nextLevel; }
        set
        {
            _nextLevel = value;
            NotifyProperty("NextLevel", value);
        }
    }

    public bool IsLockChangeBase
    {
        get { return _isLockChangeBase; }
        set
        {
            _isLockChangeBase = value;
            NotifyProperty("IsLockChangeBase", value);
        }
    }

    /// <summary>
    /// Turning the bonus on reads the bonus amount from the first app-setting record; if no record
    /// is found, SettingBonus keeps whatever value it already had. Turning it off resets the amount
    /// to 0.
    /// </summary>
    public bool IsHaveNewbieBonus
    {
        get { return _isHaveNewbieBonus; }
        set
        {
            _isHaveNewbieBonus = value;
            if (value)
            {
                MasterAppSetting SettingItem = CRUDFactory.GetCRUDByModel<MasterAppSetting>().FindOne();
                if (SettingItem != null)
                {
                    SettingBonus = SettingItem.UserRankBonusCondition;
                }
            }
            else
            {
                SettingBonus = 0;
            }
            NotifyProperty("IsHaveNewbieBonus", value);
        }
    }

    public int SettingBonus
    {
        get { return _settingBonus; }
        set { _settingBonus = value; NotifyProperty("SettingBonus", value); }
    }

    protected override void Awake()
    {
        base.Awake();
        FixSortingOrder(5);
    }

    public override void PassParams(params object[] args)
    {
        // Fetched on each entry because almost every branch below and later handlers read or write
        // this controller's state.
        mainController =
            (StrengthenBoxController) SceneManager.Instance.GetRef(ContextEnum.SCENE_STRENGTHEN);
        // Must run before the branches and before BeforeShow, because both read isInMission2.
        CheckInMission2();
        isStrengthenResultBack = false;
        IsShowOverLimit = false;
        if (args != null && args.Length > 0)
        {
            // Every state begins with an empty sacrifice list; ResultBack and MonsterDetails leave
            // it empty, Normal and BackToStrengthen refill it from args[3].
            listSacrificedMonster.Clear();
            // Returning from a result: args[1] is the monster as it was before strengthening, and
            // the predicted next monster is taken from the controller.
            if ((StrengthenInfoState) args[0] == StrengthenInfoState.ResultBack)
            {
                isStrengthenResultBack = true;
                IsShowOverLimit = false;
                oldMonster = args[1] as UserMonster;
                userMonster = oldMonster;
                nextMonster = mainController.nextMonster;
                if (nextMonster != null)
                {
                    NextOverLimit = nextMonster.OverLimitTime;
                    ShowMaxLimit = nextMonster.IsMaxLimit;
                }
                userMonster.RefreshActiveSkills();
                if (isInMission2)
                {
                    // During the mission the first footer button is unlocked and marked with an
                    // arrow.
                    SceneManager.Instance.MainMenuViewModel.FooterButtons[0].LockButton(false, false, false);
                    SceneManager.Instance.MainMenuViewModel.FooterButtons[0].ShowArrow(true);
                }

                listSacrificedMonster.Clear();
            }
            else if ((int) args[0] == (int) StrengthenInfoState.Normal)
            {
                // Normal entry supplies everything: base in args[1], predicted result in args[2],
                // sacrifices in args[3]; a missing list just leaves the sacrifices empty.
                userMonster = args[1] as UserMonster;
                nextMonster = args[2] as UserMonster;
                if (nextMonster != null)
                {
                    NextOverLimit = nextMonster.OverLimitTime;
                    ShowMaxLimit = nextMonster.IsMaxLimit;
                }
                List<UserMonster> sacrificeMonster = args[3] as List<UserMonster>;

                listSacrificedMonster.Clear();

                if (sacrificeMonster != null)
                {
                    foreach (var t in sacrificeMonster)
                    {
                        listSacrificedMonster.Add(t);
                    }
                }
            }
            else if ((StrengthenInfoState) args[0] == StrengthenInfoState.BackToStrengthen)
            {
                listSacrificedMonster.Clear();
                // BackToStrengthen keeps the current base monster and only replaces the prediction
                // and the sacrifices.
                nextMonster = args[2] as UserMonster;
                List<UserMonster> sacrificeMonster = args[3] as List<UserMonster>;

                if (sacrificeMonster != null)
                {
                    foreach (var t in sacrificeMonster)
                    {
                        listSacrificedMonster.Add(t);
                    }
                }
            }
            else if ((StrengthenInfoState) args[0] == StrengthenInfoState.MonsterDetails)
            {
                isStrengthenResultBack = false;
                IsShowOverLimit = false;
                // From monster details the controller is reset to pick sacrifices for this
                // monster: earlier selections are cleared and the icon controller whose monster Id
                // matches is stored; if none matches it stays null.
                oldMonster = args[1] as UserMonster;
                userMonster = oldMonster;
                mainController.userMonster = userMonster;
                mainController.curStatus = StrengthenBoxController.StrengthenBoxStatus.SelectSacrificedMonster;
                mainController.curMonsterController = null;
                MonsterBoxViewModel monsterController =
                    (MonsterBoxViewModel) SceneManager.Instance.GetRef(ContextEnum.SCENE_MONSTER_BOX);
                monsterController.ClearSelectedMonster();
                mainController.listSacrificedMonster.Clear();
                foreach (MonsterIconController t in monsterController.monsterListMain)
                {
                    if (t.UserMonster.Id == userMonster.Id)
                    {
                        mainController.curMonsterController = t;
                        break;
                    }
                }

                userMonster.RefreshActiveSkills();
            }
        }
        else
        {
            // With no arguments, the controller's sacrifice list is cut back to the length of this
            // screen's list by removing the entries past that count, and the box is told how many
            // selections remain.
            mainController.listSacrificedMonster.RemoveRange(listSacrificedMonster.Count,
                mainController.listSacrificedMonster.Count - listSacrificedMonster.Count);
            mainController.mainController.ClearNewSelectMonster(listSacrificedMonster.Count);
        }
        // Clearing before adding leaves SwitchNow as the only back handler, however many times
        // PassParams runs.
        OnBtnBackClick = null;
        OnBtnBackClick += SwitchNow;
    }

    protected override FooterButtonType ActiveFooterButton
    {
        get { return FooterButtonType.MONSTER; }
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
        isStrengthen = false;
        isShowTopHeader(true, true, GameDefine.STRENGTHEN_INFO_BOX);
        // In the mission flow the back button and the change-base control are locked; otherwise
        // both are unlocked.
        if (isInMission2)
        {
            LockBtnBack(true);
            IsLockChangeBase = true;
        }
        else
        {
            LockBtnBack(false);
            IsLockChangeBase = false;
        }
        // After a result, the controller returns to sacrifice selection with empty lists and the
        // pre-strengthen monster as its base, and this screen's list is emptied too, so the branch
        // below that clears the preview is taken.
        if (isStrengthenResultBack)
        {
            mainController.curStatus = StrengthenBoxController.StrengthenBoxStatus.SelectSacrificedMonster;
            mainController.listSacrificedMonster.Clear();
            if (mainController.mainController != null)
            {
                mainController.mainController.ClearSelectedMonster();
            }
            mainController.userMonster = oldMonster;
            mainController.listSelected.Clear();

            listSacrificedMonster.Clear();
        }

        // Bars start from the base monster's own experience before any sacrifice is counted.
        Exp = userMonster.Exp;
        NextExp = userMonster.ExpNextLevel;
        if (userMonster.ExpNextLevel > 0)
        {
            PercentExp = userMonster.Exp/userMonster.ExpNextLevel;
        }
        else
        {
            PercentExp = 1;
        }
        if (listSacrificedMonster.Count > 0)
        {
            bool isFavourite = false;
            // This walks the list backwards and removes every favourite.
            for (int i = listSacrificedMonster.Count - 1; i >= 0; i--)
            {
                // The favourite flag is read from the record that monsterService finds by Id, not
                // from the list entry itself.
                var sacrificeMonster = monsterService.FindById(listSacrificedMonster[i].Id);
                if (sacrificeMonster.IsFavourite)
                {
                    // A favourite is removed from the controller's sacrifice list, its
                    // preselection list and this list, so all three stay in step.
                    mainController.listSacrificedMonster.Remove(listSacrificedMonster[i]);
                    mainController.preListMonster.Remove(listSacrificedMonster[i]);
                    listSacrificedMonster.Remove(listSacrificedMonster[i]);
                    isFavourite = true;
                }
            }
            // When anything was removed, the controller recalculates the strengthen preview and
            // both monsters and their bars are reloaded from it.
            if (isFavourite)
            {
                mainController.SetStrengthenCondition();
                userMonster = mainController.userMonster;
                nextMonster = mainController.nextMonster;
                Exp = userMonster.Exp;
                NextExp = userMonster.ExpNextLevel;
                if (userMonster.ExpNextLevel > 0)
                {
                    PercentExp = userMonster.Exp / userMonster.ExpNextLevel;
                }
                else
                {
                    PercentExp = 1;
                }
                if (nextMonster != null)
                {
                    NextOverLimit = nextMonster.OverLimitTime;
                    ShowMaxLimit = nextMonster.IsMaxLimit;
                }
            }
            // The preview panel is shown only when the result gains a level or an over-limit
            // level, e.g. level 10 to 12 shows it, while staying at 10 with the same over-limit
            // level hides it.
            if (nextMonster != null && (userMonster.Level < nextMonster.Level ||
                                        userMonster.OverLimitLevel < nextMonster.OverLimitLevel))
            {
                ShowNextMonster = true;
            }
            else
            {
                ShowNextMonster = false;
            }
            // Stat gains are the differences in over-limit bonuses, e.g. next HP bonus 150 minus
            // current 100 shows 50.
            if (nextMonster != null && userMonster.OverLimitLevel < nextMonster.OverLimitLevel)
            {
                IsShowOverLimit = true;
                HpOverLimit = nextMonster.OverLimitHP - userMonster.OverLimitHP;
                AtkOverLimit = nextMonster.OverLimitATK - userMonster.OverLimitATK;
                DefOverLimit = nextMonster.OverLimitDEF - userMonster.OverLimitDEF;
                SpeedOverLimit = nextMonster.OverLimitSPEED - userMonster.OverLimitSPEED;
                
                
            }
            else
            {
                IsShowOverLimit = false;
            }
            RemainExp = userMonster.ExpLeftForNextLevel;
            PriceText = mainController.PriceText;
            ExpEarnText = mainController.ExpEarnText;
            IsHaveNewbieBonus = mainController.IsHaveNewbieBonus;
            // Earned experience is taken off what is left for the level and clamped at zero, e.g.
            // 500 left minus 200 earned gives 300, while 700 earned gives 0.
            if (listSacrificedMonster.Count > 0)
            {
                if (RemainExp - ExpEarnText >= 0)
                {
                    RemainExp = RemainExp - ExpEarnText;
                }
                else
                {
                    RemainExp = 0;
                }
            }
            else
            {
                RemainExp = userMonster.ExpLeftForNextLevel;
            }
            CheckNextExpSlider();
        }
        else
        {
            // With no sacrifices, price, earned experience and bonus are reset and the preview bar
            // is emptied.
            PriceText = "0";
            ExpEarnText = 0;
            IsHaveNewbieBonus = false;
            RemainExp = userMonster.ExpLeftForNextLevel;
            NextExpController.value = 0;
            ShowNextMonster = false;
        }

        // CheckValidate runs after the list has been pruned, so the confirm state matches the
        // sacrifices that remain.
        CheckExpSlider();
        CheckValidate();

        // Both over-limit panels are optional references and are only set up when present; the
        // current panel gets true as its last argument and the next one gets false.
        if (CurrentLimitController != null)
        {
            CurrentLimitController.InitContentOverLimit(userMonster, false, true);
        }
        if (NextLimitController != null)
        {
            NextLimitController.InitContentOverLimit(nextMonster, false, false);
        }
        // Mission arrows: both are hidden after a result, otherwise arrow 0 shows while no
        // sacrifice is chosen and arrow 1 once one is; outside the mission all arrows are hidden.
        if (isInMission2)
        {
            if (isStrengthenResultBack)
            {

                ArrowGroup[0].SetActive(false);
                ArrowGroup[1].SetActive(false);
            }
            else
            {

                if (listSacrificedMonster.Count == 0)
                {
                    ArrowGroup[0].SetActive(true);
                    ArrowGroup[1].SetActive(false);
                }
                else
                {
                    ArrowGroup[0].SetActive(false);
                    ArrowGroup[1].SetActive(true);
                }
            }
            
        }
        else
        {
            foreach (var i in ArrowGroup)
            {
                i.SetActive(false);    
            }
            
        }
        // Cleared here because StrengthenSuccess sets it while a submit is running.
        SceneManager.Instance.SkipShowSystemDialog = false;
    }

    public void SelectSacrificedMonster()
    {
        // In the mission flow, sacrifice selection is locked after a result or once one sacrifice
        // is chosen.
        if (isInMission2 && (isStrengthenResultBack || listSacrificedMonster.Count >= 1))
        {
            return;
        }
        mainController.curStatus = StrengthenBoxController.StrengthenBoxStatus.SelectSacrificedMonster;
        mainController.userMonster = userMonster;
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_STRENGTHEN,
            new object[]
            {
                StrengthenBoxController.StrengthenBoxStatus.SelectSacrificedMonster, listSacrificedMonster
            });
    }

    /// <summary>
    /// Sets the controller to main-monster selection but passes ChangeBase as the status argument,
    /// along with the current sacrifices.
    /// </summary>
    public void OnSelectAnotherBased()
    {
        if (isInMission2)
        {
            return;
        }
        mainController.curStatus = StrengthenBoxController.StrengthenBoxStatus.SelectMainMonster;
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_STRENGTHEN,
            new object[]
            {
                StrengthenBoxController.StrengthenBoxStatus.ChangeBase, listSacrificedMonster
            });
    }

    public void OnConfirmStrengthen()
    {
        // Does nothing when the mission flow is back from a result. IsHideOkBtn is true only when
        // CheckValidate's trial run succeeded; in that case the dialogs below may run first,
        // otherwise StrengthenSuccess is called directly.
        if (!(isStrengthenResultBack && isInMission2))
        {
            if (IsHideOkBtn)
            {
                CheckRareMonster();
                if (isInMission2)
                {
                    ArrowGroup[1].SetActive(false);
                }
                // A monster already at max over-limit whose predicted over-limit level differs
                // asks for confirmation first; ContinueStrengthen then carries on with the
                // rare-monster check.
                if (userMonster.IsMaxOverLimit && userMonster.OverLimitLevel != nextMonster.OverLimitLevel)
                {
                    SceneManager.Instance.ShowConfirmNewDialog(GameDefine.STRENGTHEN_INFO_BOX,
                    GameDefine.MAX_LIMIT_WHEN_STRENGTHEN_TITLE,
                    GameDefine.MAX_LIMIT_WHEN_STRENGTHEN_MESSAGE, ContinueStrengthen);
                }
                else
                {
                    if (RareMonster.Count > 0)
                    {
                        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_STRENGTHEN_RARE_MONSTER,
                            DialogContext.CreateCallBacks(OnStrengthenSuccess, OnCancelStrengthen),
                            new object[] {RareMonster, isInMission2});
                    }
                    else
                    {
                        StrengthenSuccess();
                    }
                }

            }
            else
            {
                StrengthenSuccess();
            }
        }
    }

    /// <summary>
    /// Callback of the max-over-limit confirmation; it repeats the rare-monster step of
    /// OnConfirmStrengthen.
    /// </summary>
    public void ContinueStrengthen(params object[] args)
    {
        if (RareMonster.Count > 0)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_STRENGTHEN_RARE_MONSTER,
                DialogContext.CreateCallBacks(OnStrengthenSuccess, OnCancelStrengthen),
                new object[] { RareMonster, isInMission2 });
        }
        else
        {
            StrengthenSuccess();
        }
        
    }

    /// <summary>
    /// The rare-monster dialog's success callback is guarded by isStrengthen so that a second call
    /// in the same showing does not submit again.
    /// </summary>
    public void OnStrengthenSuccess(params object[] args)
    {
        if (!isStrengthen)
        {
            StrengthenSuccess();
            isStrengthen = true;
        }
        
    }

    public void OnCancelStrengthen(params object[] args)
    {

    }

    /// <summary>
    /// Rebuilds RareMonster from scratch each time, taking sacrifices with Rarity above 3, e.g. a
    /// rarity 4 monster is included and a rarity 3 one is not.
    /// </summary>
    public void CheckRareMonster()
    {
        RareMonster.Clear();
        foreach (var t in listSacrificedMonster)
        {
            if (t.Rarity > 3)
            {
                RareMonster.Add(t);
            }
        }
    }

    public void StrengthenSuccess()
    {
        if (listSacrificedMonster.Count > 0)
        {
            mainController.mainController.scrollRect.enabled = true;
            // The sacrifices are copied into a plain list, which is what the business logic gets
            // and what is later passed to the animation scene.
            List<UserMonster> listStengthenMonster = new List<UserMonster>();
            foreach (var t in listSacrificedMonster)
            {
                listStengthenMonster.Add(t);
            }
            bool PushMission = false;
            // The mission flag only reaches the business logic when the V2 push-mission switch is
            // on.
            if (VersionControl.IsApplyPushMissionV2)
            {
                PushMission = isInMission2;
            }
            StrengthenBL strengthenBL = new StrengthenBL(userMonster, listStengthenMonster, PushMission);
            // Loading is shown and system dialogs are suppressed before the synchronous Submit;
            // the FAIL branch restores both.
            SceneManager.Instance.SkipShowSystemDialog = true;
            SceneManager.Instance.ShowLoading(true);
            StrengthenBL.StrengthenBLResult result = strengthenBL.Submit();
            if (result.result == BusinessResult.SUCCESS)
            {

                // On success the strengthened box's selected monster is removed from the main list
                // and the list is refreshed.
                mainController.mainController.monsterListMain.Remove(mainController.mainController.selectedMonster);
                mainController.mainController.RefreshListMonster();

                string strengthenType = string.Empty;
                // Only great and big success map to a label; any other outcome passes an empty
                // string.
                if (result.StrengthenType == StrengthenTypeEnum.GREAT_SUCCESS)
                {
                    strengthenType = GameDefine.GREAT_SUCCESS_STRENGTHEN;
                }
                else if (result.StrengthenType == StrengthenTypeEnum.BIG_SUCCESS)
                {
                    strengthenType = GameDefine.BIG_SUCCESS_STRENGTHEN;
                }

                nextMonster = result.UserBusinessResult;
                ListNewSkill.Clear();
                // The list is replaced by the result's unlocked skills, so the Clear only affects
                // the previous list object.
                ListNewSkill = result.MasterSkillUnlock;

                // The animation scene gets, in order: the result scene name, the success label,
                // the unlocked skill, the old and new monsters, the over-limit flag and the
                // sacrificed monsters.
                SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_ANIMATION_STRENGTHEN,
                    new object[]
                    {ContextEnum.SCENE_STRENGTHEN_RESULT.ToString(), strengthenType, nextMonster.MasterUnlockSkill, userMonster, nextMonster, IsShowOverLimit, listStengthenMonster});
            }
            else if (result.result == BusinessResult.FAIL)
            {
                SceneManager.Instance.HideLoading();
                SceneManager.Instance.SkipShowSystemDialog = false;
                // Only the not-enough-gold error gets its own dialog; other failures just hide
                // loading.
                if (result.errorMessage == BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_GOLD)
                {
                    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_NOT_ENOUGH_GOLD, null,
                        new object[] {GameDefine.NOT_ENOUGH_GOLD_TITLE, GameDefine.NOT_ENOUGH_GOLD_MESSAGE});
                }
                
            }
        }
        else
        {
            // With nothing selected, a message is shown instead of submitting.
            SceneManager.Instance.HideLoading();
            SceneManager.Instance.ShowMessageDialog(string.Empty, GameDefine.NO_SELECTED_MONSTER_MESSAGE);
        }
    }

    /// <summary>
    /// Runs the strengthen logic as a trial without submitting and sets IsHideOkBtn to true only on
    /// success; it reads the controller's sacrifice list, while StrengthenSuccess submits this
    /// screen's list.
    /// </summary>
    public void CheckValidate()
    {
        if (listSacrificedMonster.Count > 0)
        {
            bool PushMission = false;
            if (VersionControl.IsApplyPushMissionV2)
            {
                PushMission = isInMission2;
            }
            StrengthenBL strengthenBL = new StrengthenBL(userMonster, mainController.listSacrificedMonster, PushMission);
            StrengthenBL.StrengthenBLResult result = strengthenBL.ProcessLogic();
            if (result.result == BusinessResult.SUCCESS)
            {
                IsHideOkBtn = true;
            }
            else
            {
                IsHideOkBtn = false;
            }
        }
        else
        {
            IsHideOkBtn = false;
        }
    }

    public void CheckExpSlider()
    {
        expController.value = PercentExp;
    }

    public void CheckNextExpSlider()
    {
        if (nextMonster != null)
        {
            // Fraction of the predicted monster's bar; if the prediction gains a level the bar is
            // drawn full instead, e.g. level 10 to 11 gives 1, while staying at 10 with 60 of 120
            // gives 0.5.
            float nextPercentExp = (float) nextMonster.Exp/ (float) nextMonster.ExpNextLevel;
            if (nextMonster.Level > userMonster.Level)
            {
                NextExpController.value = 1;
            }
            else
            {
                NextExpController.value = nextPercentExp;
            }
        }
    }

    /// <summary>
    /// Back handler set in PassParams: blocked in the mission flow, a plain return after a result,
    /// otherwise the sacrifices are copied back into the controller before going back in ChangeBase
    /// mode.
    /// </summary>
    public void SwitchNow()
    {
        if (isInMission2)
        {
            return;
        }
        if (isStrengthenResultBack)
        {
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_STRENGTHEN);
        }
        else
        {
            if (listSacrificedMonster.Count > 0)
            {
                mainController.listSacrificedMonster.Clear();
                for (int i = 0; i < listSacrificedMonster.Count; i++)
                {
                    mainController.listSacrificedMonster.Add(listSacrificedMonster[i]);
                }
            }
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_STRENGTHEN, new object[]
            {
                StrengthenBoxController.StrengthenBoxStatus.ChangeBase
                , listSacrificedMonster
            });
        } 
    }

    /// <summary>
    /// Once the mission flow has seen a result, leaving this screen unlocks footer buttons 1 and 4.
    /// </summary>
    public override void AfterHide()
    {
        base.AfterHide();
        if (isInMission2 && isStrengthenResultBack)
        {
            
            SceneManager.Instance.MainMenuViewModel.FooterButtons[1].LockButton(false, false, false);
            SceneManager.Instance.MainMenuViewModel.FooterButtons[4].LockButton(false, false, false);
        }
    }

    #region Mission 2

    /// <summary>
    /// With V2 push missions, the check moves to the next step of the chain only when the current
    /// one is DONE: step 2, then 10, then 13. The flag is set when the last mission looked up is
    /// active and not yet DONE.
    /// </summary>
    public void CheckInMission2()
    {
        isInMission2 = false;
        UserMission tempUserMission;
        if (!VersionControl.IsApplyPushMissionV2)
        {
            tempUserMission = missionService.GetUserMission(GameDefine.MISSION_2);
        }
        else
        {
            tempUserMission = missionService.GetUserMission(GameDefine.MISSION_VER2_2);
            if (tempUserMission != null && tempUserMission.StatusType == MissionStatusTypeEnum.DONE)
            {
                tempUserMission = missionService.GetUserMission(GameDefine.MISSION_VER2_10);
                if (tempUserMission != null && tempUserMission.StatusType == MissionStatusTypeEnum.DONE)
                {
                    tempUserMission = missionService.GetUserMission(GameDefine.MISSION_VER2_13);
                }
            }
        }

        if (tempUserMission != null && tempUserMission.IsActived && tempUserMission.StatusType != MissionStatusTypeEnum.DONE)
        {
            isInMission2 = true;
        }
    }

    /// <summary>
    /// Detail view is blocked while the mission flow is running.
    /// </summary>
    public void OnShowMonsterDetails()
    {
        if (!isInMission2)
        {
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_DETAIL,
                new object[] {userMonster});
        }
    }

    public void SelectMonster(GameObject DataHolder)
    {
        if (isInMission2)
        {
            return;
        }

        // The tapped object's binding context carries the monster, and its DataInstance is passed
        // to the detail scene as a UserMonster.
        var sv = DataHolder.GetComponent<global::Foundation.Databinding.View.BindingContext>();
        if (sv != null)
        {
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MONSTER_DETAIL,
                new object[] {sv.DataInstance as UserMonster});
        }
    }

    #endregion
}
