/*
 * Drives the screen shown after a monster is strengthened. PassParams reads the monster before and
 * after, records the old stats, and hands control to CheckBoxState, which does one of three
 * things: animates the exp bar level by level, offers pending skills one at a time, or marks the
 * result done. The animation loops through CheckSliderAnimation, FakeAnimationSlider,
 * TweenValorSlider and DelayToShowLevelUp using LeanTween and coroutines, stepping TempLevel and
 * MonsterClone up per level and fading in new skill icons from MasterSkill. ChangeBoxState is the
 * shared end point and snaps every value to nextMonster. Pending skills in ListMasterSkill are
 * worked off from the head through a learn/forget dialog loop, and OnStrengthenDone picks the next
 * scene.
 */
#define LOGGER
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class StrengthenResultViewModel : SceneContext
{
    //Components
    public Slider expController;
    /// <summary>
    /// Shows nextMonster's exp ratio; it is set full (1) while levels remain to animate and reset
    /// to 0 by ChangeBoxState.
    /// </summary>
    public Slider NextExpController;
    /// <summary>
    /// Level-up effect; DelayToShowLevelUp destroys and re-enables it when it is already on, so the
    /// effect restarts for every level gained.
    /// </summary>
    public AttachPrefab control;
    public AudioSource SoundSE60;
    public AudioSource SoundSE167;
    /// <summary>
    /// Effect enabled on a big-success result; DelayShowAnim, OnLearnNewSkill, ChangeBoxState and
    /// InstanceTextAnim remove it.
    /// </summary>
    public AttachPrefab bigSuccess;
    /// <summary>
    /// Container for new-skill icons; the strengthen-result path of PassParams flattens it to scale
    /// Y 0, and it is opened again when the first new skill appears or in ChangeBoxState.
    /// </summary>
    public GameObject SkillHolder;
    public MonsterOverLimitController CurrentLimitController;
    public MonsterOverLimitController NextLimitController;
    //Services
    private MonsterService monsterService = SF.Get<MonsterService>();
    private MissionService missionService = SF.Get<MissionService>();
    private CustomTutorialService cutomTutorialService = SF.Get<CustomTutorialService>();

    /// <summary>
    /// Skill icon objects registered through OnNewSkill; SkillIndex walks through them as each
    /// fade-in completes.
    /// </summary>
    public List<GameObject> MasterSkill = new List<GameObject>();

    //Private field
    [SerializeField]
    private AppData.UserMonster _userMonster;
    [SerializeField]
    private AppData.UserMonster _nextMonster;
    [SerializeField]
    private AppData.UserMonster _monsterClone;
    [SerializeField]
    private bool _isAnimation;
    [SerializeField]
    private bool _isDone;
    [SerializeField]
    private bool _showArrow;
    [SerializeField]
    private bool _isHaveNewSkill;
    [SerializeField]
    private bool _isLearningSkill;
    [SerializeField]
    private int _numSkill;
    [SerializeField]
    private bool _isShowOverLimit;
    [SerializeField]
    private bool _isShowExpRemain;
    [SerializeField]
    private int _hpOverLimit;
    [SerializeField]
    private int _atkOverLimit;
    [SerializeField]
    private int _defOverLimit;
    [SerializeField]
    private int _speedOverLimit;
    [SerializeField]
    private long _tempExp;
    [SerializeField]
    private int _tempLevel;
    [SerializeField]
    private long _tempBlockExp;
    [SerializeField]
    private long _oldHp;
    [SerializeField]
    private long _oldAtk;
    [SerializeField]
    private long _oldDef;
    [SerializeField]
    private long _oldSpeed;
    [SerializeField]
    private int _oldLevel;
    [SerializeField]
    private bool _showMaxLevel;
    [SerializeField]
    private bool _showMaxLimit;
    [SerializeField]
    private bool _showNextMaxLevel;
    [SerializeField]
    private bool _showNextStats;
    [SerializeField]
    private bool _showOverLimitBonus;
    [SerializeField]
    private string _oldOverLimit = string.Empty;
    [SerializeField]
    private string _overLimitBonusText = string.Empty;
    [SerializeField]
    private string _monsterIconId = string.Empty;
    [SerializeField]
    private bool _isMaxLimit;
    /// <summary>
    /// True on the "learnSkill" path; CheckBoxState then skips the exp animation.
    /// </summary>
    private bool isLearnMoreSkill;
    /// <summary>
    /// First argument of PassParams when more than one argument is given; compared with
    /// "learnSkill" and with the my-page scene name.
    /// </summary>
    private string typeResult;
    /// <summary>
    /// Skills still waiting to be learned or forgotten. They are handled from index 0, and the head
    /// entry is removed by a confirmed forget or by the learnSkill path of PassParams.
    /// </summary>
    public List<AppData.MasterSkill> ListMasterSkill = new List<AppData.MasterSkill>();
    private int NumOfSkill = 0;
    /// <summary>
    /// Chooses the scene OnStrengthenDone opens; it is only rewritten when PassParams receives five
    /// or more arguments, so otherwise it keeps its previous value.
    /// </summary>
    private bool isBackToMypage = false;
    private AppData.UserTeam userTeam;
    /// <summary>
    /// Index of the next MasterSkill icon to fade in; OnAnimDone advances it, and ChangeBoxState
    /// jumps it to the end so pending fades stop.
    /// </summary>
    private int SkillIndex = 0;
    /// <summary>
    /// False while the result animation is pending; BeforeHide uses it to finish the animation
    /// silently.
    /// </summary>
    private bool isShowAnimDone = true;
    /// <summary>
    /// Set once the new-skill text effect has been created, so ChangeBoxState does not create it a
    /// second time.
    /// </summary>
    private bool isShowTextDone = false;
    /// <summary>
    /// True when the chosen mission is VIEWED or COMPLETED; it gates the guide arrow and is passed
    /// to the new-skill dialog.
    /// </summary>
    public bool IsInMission = false;
    /// <summary>
    /// Set for MISSION_2 or MISSION_VER2_2 and passed to the new-skill dialog.
    /// </summary>
    public bool IsLockCancelDialog = false;
    public GameObject AnimPos;
    public GameObject AnimText;
    /// <summary>
    /// The live instance of AnimText, kept so InstanceTextAnim can destroy it before creating
    /// another.
    /// </summary>
    private GameObject curAnimTextNewSkill;
    /// <summary>
    /// Set by ShowUIOverLimitBonus when an over-limit milestone was crossed; PassParams uses it to
    /// decide whether to show the bonus.
    /// </summary>
    private bool preShowBonusLimit;
    private AppData.UserMission mission;
    private TeamService teamService = SF.Get<TeamService>();
    //property
    public AppData.UserMonster userMonster
    {
        get { return _userMonster; }
        set
        {
            _userMonster = value;
            NotifyProperty("userMonster", value);
        }
    }

    public AppData.UserMonster nextMonster
    {
        get { return _nextMonster; }
        set
        {
            _nextMonster = value;
            NotifyProperty("nextMonster", value);
        }
    }

    public AppData.UserMonster MonsterClone
    {
        get { return _monsterClone; }
        set
        {
            _monsterClone = value;
            NotifyProperty("MonsterClone", value);
        }
    }
    /// <summary>
    /// Setting Exp or NextExp also raises notifications for the derived PercentExp and NeedExp,
    /// whose setters do nothing.
    /// </summary>
    [Show()]
    public long Exp
    {
        get { return this.GetValueAsLong("Exp"); }
        set
        {
            this.SetValueAndNotify("Exp", value);
            this.NotifyProperty("PercentExp", this.PercentExp);
            this.NotifyProperty("NeedExp", this.NeedExp);
        }
    }
    [Show()]
    public long NextExp
    {
        get { return this.GetValueAsLong("NextExp"); }
        set
        {
            this.SetValueAndNotify("NextExp", value);
            this.NotifyProperty("PercentExp", this.PercentExp);
            this.NotifyProperty("NeedExp", this.NeedExp);
        }
    }
    [DeriveProperty()]
    public float PercentExp
    {
        // Float division, e.g. Exp 30 and NextExp 120 give 0.25; when NextExp is 0 it yields
        // Infinity or NaN rather than throwing.
        get { return ((Exp * 1f) / NextExp); }
        set { }
    }

    [DeriveProperty()]
    public long NeedExp
    {
        // Exp still missing for the level, e.g. 120 - 30 = 90.
        get { return NextExp - Exp; }
        set { }
    }
    public bool IsAnimation
    {
        get { return _isAnimation; }
        set
        {
            _isAnimation = value;
            NotifyProperty("IsAnimation", value);
        }
    }

    public bool IsDone
    {
        get { return _isDone; }
        set
        {
            _isDone = value;
            NotifyProperty("IsDone", value);
        }
    }
    public bool ShowArrow
    {
        get { return _showArrow; }
        set
        {
            _showArrow = value;
            NotifyProperty("ShowArrow", value);
        }
    }
    public bool IsHaveNewSkill
    {
        get { return _isHaveNewSkill; }
        set
        {
            _isHaveNewSkill = value;
            NotifyProperty("IsHaveNewSkill", value);
        }
    }
    public bool IsLearningSkill
    {
        get { return _isLearningSkill; }
        set
        {
            _isLearningSkill = value;
            NotifyProperty("IsLearningSkill", value);
        }
    }
    public int NumSkill
    {
        get { return _numSkill; }
        set
        {
            _numSkill = value;
            NotifyProperty("NumSkill", value);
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
    public bool IsShowExpRemain
    {
        get { return _isShowExpRemain; }
        set
        {
            _isShowExpRemain = value;
            NotifyProperty("IsShowExpRemain", value);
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

    /// <summary>
    /// Exp left to show while animating; TweenValorSlider recomputes it from the slider position.
    /// </summary>
    public long TempExp
    {
        get { return _tempExp; }
        set
        {
            _tempExp = value;
            NotifyProperty("TempExp", value);
        }
    }
    /// <summary>
    /// Level currently shown by the animation; it starts at userMonster.Level and climbs to
    /// nextMonster.Level.
    /// </summary>
    public int TempLevel
    {
        get { return _tempLevel; }
        set
        {
            _tempLevel = value;
            NotifyProperty("TempLevel", value);
        }
    }
    /// <summary>
    /// Exp size of the level being animated, taken from MonsterClone.ExpNextLevel after each level
    /// step.
    /// </summary>
    public long TempBlockExp
    {
        get { return _tempBlockExp; }
        set
        {
            _tempBlockExp = value;
            NotifyProperty("TempBlockExp", value);
        }
    }
    /// <summary>
    /// Old stats are captured in PassParams before the view moves on, so the screen can show before
    /// and after values side by side.
    /// </summary>
    public long OldHp
    {
        get { return _oldHp; }
        set
        {
            _oldHp = value;
            NotifyProperty("OldHp", value);
        }
    }
    public long OldAtk
    {
        get { return _oldAtk; }
        set
        {
            _oldAtk = value;
            NotifyProperty("OldAtk", value);
        }
    }
    public long OldDef
    {
        get { return _oldDef; }
        set
        {
            _oldDef = value;
            NotifyProperty("OldDef", value);
        }
    }
    public long OldSpeed
    {
        get { return _oldSpeed; }
        set
        {
            _oldSpeed = value;
            NotifyProperty("OldSpeed", value);
        }
    }
    public string OldOverLimit
    {
        get { return _oldOverLimit; }
        set
        {
            _oldOverLimit = value;
            NotifyProperty("OldOverLimit", value);
        }
    }
    public int OldLevel
    {
        get { return _oldLevel; }
        set
        {
            _oldLevel = value;
            NotifyProperty("OldLevel", value);
        }
    }
    public bool ShowMaxLevel
    {
        get { return _showMaxLevel; }
        set
        {
            _showMaxLevel = value;
            NotifyProperty("ShowMaxLevel", value);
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
    public bool ShowNextMaxLevel
    {
        get { return _showNextMaxLevel; }
        set
        {
            _showNextMaxLevel = value;
            NotifyProperty("ShowNextMaxLevel", value);
        }
    }
    public bool ShowNextStats
    {
        get { return _showNextStats; }
        set
        {
            _showNextStats = value;
            NotifyProperty("ShowNextStats", value);
        }
    }
    /// <summary>
    /// Setting this true starts ShowAniUnlockSkillActon, which sets it back to false after a delay;
    /// that false write does not start it again.
    /// </summary>
    public bool ShowOverLimitBonus
    {
        get { return _showOverLimitBonus; }
        set
        {
            _showOverLimitBonus = value;
            NotifyProperty("ShowOverLimitBonus", value);
            if (value)
                ShowAniUnlockSkill();
        }
    }
    public string OverLimitBonusText
    {
        get { return _overLimitBonusText; }
        set
        {
            _overLimitBonusText = value;
            NotifyProperty("OverLimitBonusText", value);
        }
    }

    public string MonsterIconId
    {
        get { return _monsterIconId; }
        set
        {
            _monsterIconId = value;
            NotifyProperty("MonsterIconId", value);
        }
    }
    
    public bool IsMaxLimit
    {
        get { return _isMaxLimit; }
        set
        {
            _isMaxLimit = value;
            NotifyProperty("IsMaxLimit", value);
        }
    }

    /// <summary>
    /// Reports MONSTER as the footer button belonging to this screen.
    /// </summary>
    protected override FooterButtonType ActiveFooterButton
    {
        get { return FooterButtonType.MONSTER; }
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        // Reset to 1 so InstanceTextAnim(true) can create the text effect; it is only held at 0
        // while the over-limit bonus or big-success delay runs.
        AlphaUnlockActiveSkill = 1f;
        // Picks the mission that drives the guide arrow. Without the v2 push missions it is
        // MISSION_2. With them the code walks VER2_2, then VER2_10, then VER2_13, moving on only
        // while the current mission is DONE.
        if (!VersionControl.IsApplyPushMissionV2)
        {
            mission = missionService.GetUserMission(GameDefine.MISSION_2);
        }
        else
        {
            mission = missionService.GetUserMission(GameDefine.MISSION_VER2_2);
            if (mission != null && mission.StatusType == MissionStatusTypeEnum.DONE)
            {
                mission = missionService.GetUserMission(GameDefine.MISSION_VER2_10);
                if (mission != null && mission.StatusType == MissionStatusTypeEnum.DONE)
                {
                    mission = missionService.GetUserMission(GameDefine.MISSION_VER2_13);
                }
            }
        }
        // Only a VIEWED or COMPLETED mission counts as in progress; a missing mission or any other
        // status leaves IsInMission false.
        if (mission != null && (mission.StatusType == MissionStatusTypeEnum.VIEWED || mission.StatusType == MissionStatusTypeEnum.COMPLETED))
        {
            IsInMission = true;
            if (mission.Id == GameDefine.MISSION_2 || mission.Id == GameDefine.MISSION_VER2_2) IsLockCancelDialog = true;
        }
        else
            IsInMission = false;
        // Per-visit state is reset here because these fields keep their values between calls.
        preShowBonusLimit = false;
        ShowOverLimitBonus = false;
        ShowArrow = false;
        isLearnMoreSkill = false;
        typeResult = string.Empty;
        IsShowExpRemain = true;
        IsHaveNewSkill = false;
        MasterSkill.Clear();
        isShowTextDone = false;
        SkillIndex = 0;
        isShowAnimDone = true;
        // Re-enables the audio source that ChangeBoxState disables at the end of each result.
        GetComponent<AudioSource>().enabled = true;
        // With one argument the screen opens with just a monster. Old and next monster are then
        // the same object, so no exp animation runs. The monster's unlocked master skills become
        // the pending list, and footer buttons are locked.
        if (args != null && args.Length == 1)
        {
            userMonster = args[0] as AppData.UserMonster;
            nextMonster = userMonster;
            SceneManager.Instance.GetRef(ContextEnum.SCENE_MYPAGE);
            this.OldLevel = userMonster.Level;
            this.OldHp = userMonster.HP;
            this.OldAtk = userMonster.ATK;
            this.OldDef = userMonster.DEF;
            this.OldSpeed = userMonster.SPEED;
            this.OldOverLimit = userMonster.OverLimitTime;
            // An empty OverLimitTime turns ShowMaxLimit on; any other value turns it off.
            if (this.OldOverLimit != string.Empty)
                ShowMaxLimit = false;
            else
                ShowMaxLimit = true;
            this.ShowMaxLevel = userMonster.IsMaxLevel;
            this.ShowNextMaxLevel = userMonster.IsMaxLevel;
            
            // AddRange appends to whatever ListMasterSkill already holds.
            this.ListMasterSkill.AddRange(userMonster.MasterUnlockSkill);
            foreach (FooterButton footerButton in SceneManager.Instance.MainMenuViewModel.FooterButtons)
            {
                footerButton.LockButton(true);
            }
            InstanceTextAnim(true);
        }
        else if (args != null && args.Length > 0)
        {
            this.typeResult = args[0].ToString();
            if (this.typeResult != "learnSkill")
            {
                InstanceTextAnim(false);
                // The skill holder starts collapsed; TweenValorSlider or ChangeBoxState opens it.
                SkillHolder.GetComponent<RectTransform>().localScale = new Vector3(1f, 0f, 1f);
                isShowAnimDone = false;
                IsLearningSkill = false;
                bool isBigSuccess = false;
                // A great success shows a message dialog; a big success plays the bigSuccess
                // effect and delays the bonus.
                if(args[1].ToString() == GameDefine.GREAT_SUCCESS_STRENGTHEN){
                    SceneManager.Instance.ShowMessageDialog(null, GameDefine.GREAT_SUCCESS_STRENGTHEN);
                }else if(args[1].ToString() == GameDefine.BIG_SUCCESS_STRENGTHEN){
                    bigSuccess.Enabled(0);
                    isBigSuccess = true;
                }
                this.userMonster = args[3] as AppData.UserMonster;
                this.nextMonster = args[4] as AppData.UserMonster;
                // The flag arrives as text, so only the exact string "True" enables the over-limit
                // section; ShowUIOverLimitBonus then sets preShowBonusLimit.
                if(args[5].ToString() == "True") {
                    IsShowOverLimit = true;
                    ShowUIOverLimitBonus();
                }
                else IsShowOverLimit = false;

                // On a big success the bonus waits for DelayShowAnim, 1 s later, and alpha 0 holds
                // back the text effect meanwhile. Otherwise the bonus shows at once if a milestone
                // was crossed.
                if (isBigSuccess){
                    if (preShowBonusLimit)
                    {
                        AlphaUnlockActiveSkill = 0f;
                        StartCoroutine(DelayShowAnim());
                    }
                }else {
                    ShowOverLimitBonus = preShowBonusLimit;
                }
                this.OldLevel = userMonster.Level;
                this.OldHp = userMonster.HP;
                this.OldAtk = userMonster.ATK;
                this.OldDef = userMonster.DEF;
                this.OldSpeed = userMonster.SPEED;
                this.OldOverLimit = userMonster.OverLimitTime;
                if (this.OldOverLimit != string.Empty)
                    ShowMaxLimit = false;
                else
                    ShowMaxLimit = true;
                this.ShowMaxLevel = userMonster.IsMaxLevel;
                this.ShowNextMaxLevel = userMonster.IsMaxLevel;
                // The next-stats column shows only when the level or the over-limit time changed.
                if (this.OldLevel != nextMonster.Level || OldOverLimit != nextMonster.OverLimitTime)
                    ShowNextStats = true;
                else
                    ShowNextStats = false;
                    
            }
            else
            {
                // On the learnSkill path, args[1] is the monster; it serves as both old and next
                // monster, and its active skills are refreshed.
                isLearnMoreSkill = true;
                this.userMonster = args[1] as AppData.UserMonster;
                this.nextMonster = userMonster;
                userMonster.RefreshActiveSkills();
            }

            // The return target is decided only with five or more arguments: my-page when args[0]
            // names that scene.
            if (typeResult == ContextEnum.SCENE_MYPAGE.ToString() && args.Length >= 5)
                isBackToMypage = true;
            else if (typeResult != ContextEnum.SCENE_MYPAGE.ToString() && args.Length >= 5)
                isBackToMypage = false;
            //Determit list of master skill
            if (!isLearnMoreSkill)
            {
                if (args.Length > 2)
                {
                    ListMasterSkill = args[2] as List<AppData.MasterSkill>;
                }
            }
            else
            {
                // Returning from learning drops the head entry, which is the skill
                // ConfirmLearnNewSkill handed over, and notifies the view.
                if (ListMasterSkill.Count > 0)
                {
                    ListMasterSkill.RemoveAt(0);
                    NotifyProperty("ListMasterSkill", ListMasterSkill);
                }
            }
        }
        //clone monster
        MonsterClone = monsterService.CloneNewMonster(this.userMonster);
        MonsterClone.OverLimitLevel = nextMonster.OverLimitLevel;
        IsMaxLimit = MonsterClone.IsMaxOverLimit;
        NotifyProperty("MonsterClone", MonsterClone);
        MonsterIconId = this.userMonster.ThumbnailImageId;
        this.TempExp = userMonster.ExpLeftForNextLevel;
        this.TempLevel = userMonster.Level;
        this.TempBlockExp = userMonster.ExpNextLevel;
        this.Exp = userMonster.Exp;
        this.NextExp = userMonster.ExpNextLevel;
        // Slider ratio is Exp / ExpNextLevel, e.g. 30 / 120 = 0.25; a zero divisor shows a full
        // bar instead.
        if (userMonster.ExpNextLevel != 0)
            expController.value = userMonster.Exp / (float)userMonster.ExpNextLevel;
        else
            expController.value = 1f;
        if (nextMonster.ExpNextLevel != 0)
            NextExpController.value = nextMonster.Exp / (float)nextMonster.ExpNextLevel;
        else
            NextExpController.value = 1f;
        // Over-limit gains are next minus current, e.g. HP 50 to 80 gives 30.
        HpOverLimit = nextMonster.OverLimitHP - userMonster.OverLimitHP;
        AtkOverLimit = nextMonster.OverLimitATK - userMonster.OverLimitATK;
        DefOverLimit = nextMonster.OverLimitDEF - userMonster.OverLimitDEF;
        SpeedOverLimit = nextMonster.OverLimitSPEED - userMonster.OverLimitSPEED;
        IsAnimation = false;
        IsDone = false;
        // The current over-limit panel is not rebuilt on the learnSkill path.
        if (CurrentLimitController != null && typeResult != "learnSkill")
            CurrentLimitController.InitContentOverLimit(userMonster);

        if (NextLimitController != null)
            NextLimitController.InitContentOverLimit(nextMonster, false, false);
        // Moves the button area down as the pending list grows: more than 10 skills gives y -360,
        // 9 or 10 gives -330, 7 or 8 gives -300, and fewer or a null list gives -270.
        if (ListMasterSkill != null && ListMasterSkill.Count > 10)
            ButtonGround.anchoredPosition = new Vector2(20, -360);
        else if (ListMasterSkill != null && ListMasterSkill.Count > 8)
            ButtonGround.anchoredPosition = new Vector2(20, -330);
        else if (ListMasterSkill != null && ListMasterSkill.Count > 6)
            ButtonGround.anchoredPosition = new Vector2(20, -300);
        else
            ButtonGround.anchoredPosition = new Vector2(20, -270);
        // CheckBoxState must run after every field above is set, since it chooses between
        // animation, skill learning and done from them.
        CheckBoxState();
        CheckAppTrigger();
    }

    private void CheckAppTrigger()
    {
        // Sends the three over-limit trigger events to the CRM service, each with the flag false.
        CRMService cs = SF.Get<CRMService>();
        cs.TrackingAppTriggerEvent(AppTriggerType.MONSTER_EVENT_OVER_LIMIT_30, false);
        cs.TrackingAppTriggerEvent(AppTriggerType.MONSTER_EVENT_OVER_LIMIT_60, false);
        cs.TrackingAppTriggerEvent(AppTriggerType.MONSTER_EVENT_OVER_LIMIT_LIMIT, false);
    }

    /// <summary>
    /// Big-success path: after 1 s this removes the effect and shows the over-limit bonus, whose
    /// setter runs the unlock animation.
    /// </summary>
    IEnumerator DelayShowAnim()
    {
        
        yield return new WaitForSeconds(1);
        bigSuccess.DestroyIns();
        ShowOverLimitBonus = true;
    }

    /// <summary>
    /// The footer stays blocked while the result is unfinished; NumOfSkill restarts at 0 each time
    /// the screen is shown.
    /// </summary>
    public override void BeforeShow()
    {
        base.BeforeShow();
        NumOfSkill = 0;
        if (IsDone)
            SceneManager.Instance.MainMenuViewModel.IsBlockFooter = false;
        else
            SceneManager.Instance.MainMenuViewModel.IsBlockFooter = true;
    }
    /// <summary>
    /// Hiding mid-animation jumps to the final state without the skill sound (isNormal false).
    /// </summary>
    public override void BeforeHide()
    {
        base.BeforeHide();
        if (!isShowAnimDone)
            ChangeBoxState(false);
    }

    public override void AfterHide()
    {
        base.AfterHide();
        SceneManager.Instance.MainMenuViewModel.IsBlockFooter = false;
    }

    /// <summary>
    /// Picks one bonus message when the over-limit level changed and the old monster was not at
    /// max. Reaching max comes first, then the highest of 60, 30 and 10 crossed. For example, 25 to
    /// 65 shows the 60 text, while 12 to 20 shows nothing and clears preShowBonusLimit. If the
    /// outer test fails, preShowBonusLimit is left as it was.
    /// </summary>
    public void ShowUIOverLimitBonus(){
        if (!userMonster.IsMaxLimit && userMonster.OverLimitLevel != nextMonster.OverLimitLevel){
            if(nextMonster.IsMaxLimit) {
                OverLimitBonusText = GameDefine.UP_MAX_OVER_LIMIT;
                preShowBonusLimit = true;
            } else if(userMonster.OverLimitLevel < 60 && nextMonster.OverLimitLevel >= 60) {
                OverLimitBonusText = string.Format(GameDefine.UP_10_30_60_OVER_LIMIT, 60);
                preShowBonusLimit = true;
            } else if(userMonster.OverLimitLevel < 30 && nextMonster.OverLimitLevel >= 30) {
                OverLimitBonusText = string.Format(GameDefine.UP_10_30_60_OVER_LIMIT, 30);
                preShowBonusLimit = true;
            } else if(userMonster.OverLimitLevel < 10 && nextMonster.OverLimitLevel >= 10) {
                OverLimitBonusText = string.Format(GameDefine.UP_10_30_60_OVER_LIMIT, 10);
                preShowBonusLimit = true;
            } else {
                preShowBonusLimit = false;
            }
        }
    }
    /// <summary>
    /// Chooses the screen state. A changed level or exp, outside the learnSkill path, starts the
    /// slider animation and returns. Otherwise, pending skills switch to learning mode with every
    /// icon visible. With no pending skills the result is marked done, and nextMonster is adopted
    /// except on the learnSkill path.
    /// </summary>
    public void CheckBoxState()
    {
        if (userMonster.Level != nextMonster.Level || userMonster.Exp != nextMonster.Exp)
        {
            if (!isLearnMoreSkill)
            {
                IsAnimation = true;
                SoundSE60.enabled = true;
                PlaySFX60();
                CheckSliderAnimation();
                return;
            }
        }
        if (ListMasterSkill.Count > 0)
        {
            IsLearningSkill = true;
            IsHaveNewSkill = true;
            if (IsInMission)
                ShowArrow = true;
            else
                ShowArrow = false;
            foreach (GameObject item in MasterSkill)
            {
                if (item != null)
                    item.GetComponent<CanvasGroup>().alpha = 1f;
            }
            NumSkill = ListMasterSkill.Count;
            IsDone = false;

        }else {
            IsDone = true;
            if (IsInMission)
                ShowArrow = true;
            else
                ShowArrow = false;
            IsLearningSkill = false;
            IsHaveNewSkill = false;
            if (typeResult != "learnSkill")
                userMonster = nextMonster;
        }
    }

    /// <summary>
    /// Animates one segment. While TempLevel is below the target level, the bar fills to 1 so
    /// TweenValorSlider takes a level step; on the final level it fills to nextMonster's ratio.
    /// </summary>
    public void CheckSliderAnimation()
    {
        if (TempLevel < nextMonster.Level)
        {
            NextExpController.value = 1f;
            // Argument false tweens to 1; true tweens to the final ratio.
            FakeAnimationSlider(false);
        }
        else
        {
            if (nextMonster.ExpNextLevel != 0)
                NextExpController.value = nextMonster.Exp / (float)nextMonster.ExpNextLevel;
            else
                NextExpController.value = 1f;
            FakeAnimationSlider(true);
        }
    }

    public void OnSkipAnimation()
    {
        // The skip button jumps to the final state, with the skill sound.
        ChangeBoxState(true);
    }

    /// <summary>
    /// If the monster is in the current team, refreshes the team view first, then leaves. With
    /// isBackToMypage it goes to my-page. Otherwise it goes to the strengthen list when the monster
    /// is at both max level and MAX_OVERLIMIT, and back to strengthen info with ResultBack in every
    /// other case.
    /// </summary>
    public void OnStrengthenDone()
    {
        userTeam = teamService.GetCurrentTeam();
        if (userTeam.UserMonsterIdList.Contains(userMonster.Id))
        {
            MypageViewModel item = (MypageViewModel)SceneManager.Instance.GetRef(ContextEnum.SCENE_MYPAGE);
            if (item != null)
                item.TeamViewController.RefreshDataMonster(userMonster);
        }

        if (!isBackToMypage)
        {
            if (userMonster.Level == userMonster.MaxLevel && userMonster.OverLimitLevel == GameDefine.MAX_OVERLIMIT)
            {
                MonsterBoxViewModel item = (MonsterBoxViewModel)SceneManager.Instance.GetRef(ContextEnum.SCENE_MONSTER_BOX);
                if (item != null)
                    item.RefreshListMonster();
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_STRENGTHEN);
            }
            else
                SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_STRENGTHEN_INFO,
                 StrengthenInfoViewModel.StrengthenInfoState.ResultBack, userMonster);
        }
        else
        {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
        }
    }

    /// <summary>
    /// Starts the pending-skill dialog loop for ListMasterSkill[0]. The level-up tutorial is shown
    /// first when one exists and the tutorial is finished. With nothing pending it returns to the
    /// strengthen scene.
    /// </summary>
    public void OnLearnNewSkill()
    {
        bigSuccess.DestroyIns();
        ShowArrow = false;
        if (ListMasterSkill.Count > 0)
        {
            // Aligns nextMonster with userMonster before the dialogs open.
            nextMonster = userMonster;
            var tut = cutomTutorialService.GetCustomTutorial(CustomTutorialType.MONSTER_LEVEL_UP);
            if (tut != null && TutorialManager.IsFinishTutorial)
            {
                bool hasOneMessage = false;
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CUSTOM_TUTORIAL, DialogContext.CreateCallBacks(OnShowDialogSkillDetail), tut,hasOneMessage);
            }
            else
                OnShowDialogSkillDetail(null);
        }
        else
        {
            Logger.Log("Check Your Skill Again");
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_STRENGTHEN);
        }
    }

    /// <summary>
    /// Shows the learn dialog for the head skill: confirm goes to ConfirmLearnNewSkill, cancel to
    /// CancelLearnNewSkill.
    /// </summary>
    void OnShowDialogSkillDetail(params object[] args)
    {
        if (ListMasterSkill.Count > 0)
        {
            ShowArrow = false;
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_NEW_SKILL_DETAIL,
                DialogContext.CreateCallBacks(ConfirmLearnNewSkill, CancelLearnNewSkill), GameDefine.NEW_SKILL_MESS, ListMasterSkill[0], IsInMission, IsLockCancelDialog);
            return;
        }
    }

    /// <summary>
    /// Opens the learn-skill scene with this view model and the head skill; the head entry is
    /// removed on the learnSkill path of PassParams.
    /// </summary>
    public void ConfirmLearnNewSkill(params object[] args)
    {
        if (ListMasterSkill.Count > 0 && ListMasterSkill[0] != null)
        {
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_LEARN_SKILL, SceneLearnSkillViewModel.LearnSkillState.Strengthen, this, ListMasterSkill[0]);
        }
    }

    /// <summary>
    /// Cancelling asks the player to confirm forgetting the head skill. Cancelling that
    /// (CancelForgetSkill) returns to the learn dialog, so the loop ends only by learning or
    /// forgetting.
    /// </summary>
    public void CancelLearnNewSkill(params object[] args)
    {
        if (ListMasterSkill.Count > 0 && ListMasterSkill[0] != null)
        {
            ShowArrow = false;
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_NEW_SKILL_DETAIL,
                DialogContext.CreateCallBacks(ConfirmForgetSkill, CancelForgetSkill), GameDefine.FORGET_NEW_SKILL_MESS, ListMasterSkill[0]);
        }
    }

    /// <summary>
    /// Forgetting drops the monster's first unlocked skill and saves the monster, then removes the
    /// head pending entry. It re-runs CheckBoxState, which offers the next skill or marks the
    /// result done, and the footer block then follows IsDone.
    /// </summary>
    public void ConfirmForgetSkill(params object[] args)
    {
        if (ListMasterSkill.Count > 0)
        {
            if (userMonster.UnlockSkillList.Count > 0)
            {
                userMonster.UnlockSkillList.RemoveAt(0);
                monsterService.Update(userMonster, false);
            }
            ListMasterSkill.RemoveAt(0);
            NotifyProperty("ListMasterSkill", ListMasterSkill);
            NumOfSkill++;
            if (IsInMission)
                ShowArrow = true;
        }
        CheckBoxState();

        if (IsDone)
            SceneManager.Instance.MainMenuViewModel.IsBlockFooter = false;
        else
            SceneManager.Instance.MainMenuViewModel.IsBlockFooter = true;
    }

    public void CancelForgetSkill(params object[] args)
    {
        if (ListMasterSkill.Count > 0)
        {
            ShowArrow = false;
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_NEW_SKILL_DETAIL,
                DialogContext.CreateCallBacks(ConfirmLearnNewSkill, CancelLearnNewSkill), GameDefine.NEW_SKILL_MESS, ListMasterSkill[0], IsInMission, IsLockCancelDialog);
        }
    }

    /// <summary>
    /// Each tween runs 0.75 s and feeds TweenValorSlider. On the final level, if TempLevel already
    /// equals the max level, no tween runs and the result finishes after 1 s.
    /// </summary>
    public void FakeAnimationSlider(bool isLevelUp)
    {
        if (!isLevelUp)
        {
            LeanTween.value(gameObject, expController.value, 1f, .75f).setOnUpdate(TweenValorSlider);
        }
        else
        {
            if (TempLevel != nextMonster.MaxLevel)
                LeanTween.value(gameObject, expController.value, nextMonster.Exp / (float)nextMonster.ExpNextLevel, .75f).setOnUpdate(TweenValorSlider);
            else
                StartCoroutine(WaitToEndAnim());
        }
    }

    //Run functions
    public void TweenValorSlider(float val)
    {
        // Updates arriving after ChangeBoxState (IsAnimation false) are ignored. On the final
        // level the animation ends when the slider and the target ratio agree to two decimals,
        // e.g. 0.4567 and 0.46 match.
        if (IsAnimation)
        {
            this.expController.value = val;
            // Remaining exp of the level, e.g. with TempBlockExp 200 and the slider at 0.25 it is
            // 200 - 50 = 150.
            TempExp = TempBlockExp - (int)(expController.value * TempBlockExp);
            // An exactly full bar means a level was crossed: the bar resets and TempLevel,
            // MonsterClone and TempBlockExp step to the next level.
            if (expController.value == 1f)
            {
                expController.value = 0f;
                // Being at max level - 1 before the increment means this step lands on the max
                // level.
                if (TempLevel == nextMonster.MaxLevel - 1)
                {
                    ShowNextMaxLevel = true;
                }
                TempLevel++;
                // In a mission, the arrow appears once the animation is two levels above the
                // starting level.
                if (IsInMission && TempLevel == userMonster.Level + 2)
                    ShowArrow = true;
                MonsterClone.Level = (ushort)TempLevel;
                NotifyProperty("MonsterClone", MonsterClone);
                TempBlockExp = MonsterClone.ExpNextLevel;
                IsMaxLimit = MonsterClone.IsMaxOverLimit;
                // Each active skill whose level equals the new level fades in the next icon. The
                // first one also recreates the text effect and opens SkillHolder over 0.1 s, and
                // its fade starts 0.25 s later.
                if(ListMasterSkill.Count > 0)
                    foreach (AppData.MasterMonster.ActiveSkill item in userMonster.MasterMonster.ActiveSkillList)
                    {
                        if (TempLevel == item.Level)
                        {
                            IsHaveNewSkill = true;
                            if(SkillIndex == 0)
                            {
                                InstanceTextAnim(false);
                                LeanTween.scaleY(SkillHolder, 1f, .1f);
                                StartCoroutine(DelaysShowTextAnim());
                                StartCoroutine(ShowAnimNewSKill(0.25f));
                            }
                            else{
                                StartCoroutine(ShowAnimNewSKill(0f));
                            }  
                        }
                    }
                // When the new level's block size matches nextMonster's remaining exp, the
                // animation ends: after a 1 s wait if icons are still fading, otherwise at once.
                if (TempBlockExp == nextMonster.ExpLeftForNextLevel)
                {
                    if(SkillIndex != MasterSkill.Count){
                        StartCoroutine(WaitToEndAnim());
                    }else {
                        ChangeBoxState();
                    }
                }
                if (SoundManager._Instance != null)
                    SoundManager._Instance.PlaySFX(SoundTypeEnum.MONSTER_LEVEL_UP);
                StopSFX60();
                // Below the master max level, the next segment starts after the 1 s level-up
                // effect.
                if (TempLevel != userMonster.MasterMonster.MaxLevel)
                    StartCoroutine(DelayToShowLevelUp());
            }
            else if (TempLevel == nextMonster.Level && Math.Round(expController.value, 2) == Math.Round((nextMonster.Exp / (float)nextMonster.ExpNextLevel), 2))
                ChangeBoxState();
        }
    }
    /// <summary>
    /// Creates the text effect 0.2 s after the holder opens and records it as shown.
    /// </summary>
    IEnumerator DelaysShowTextAnim()
    {
        yield return new WaitForSeconds(0.2f);
        InstanceTextAnim(true);
        isShowTextDone = true;
    }
    /// <summary>
    /// Used when the end must wait 1 s, either for fades or at max level.
    /// </summary>
    IEnumerator WaitToEndAnim()
    {
        
        yield return new WaitForSeconds(1);
        ChangeBoxState();
    }
    /// <summary>
    /// After the delay, fades the icon at SkillIndex from 0 to 1 over 0.5 s with SE167, unless
    /// every icon is already shown.
    /// </summary>
    IEnumerator ShowAnimNewSKill(float time)
    {
        yield return new WaitForSeconds(time);
        if(SkillIndex < MasterSkill.Count){
            SoundSE167.Play();
            LeanTween.value(gameObject, 0, 1f, .5f)
                .setOnUpdate(OnchangeAlpha)
                .setEase(GameDefine.TWEEN_EASE_IN)
                .setOnComplete(OnAnimDone);
        }
    }
    /// <summary>
    /// Applies the tween value to the current icon, guarded against a missing list, index or
    /// CanvasGroup.
    /// </summary>
    void OnchangeAlpha(float alpha)
    {
        if (MasterSkill != null && SkillIndex < MasterSkill.Count && MasterSkill[SkillIndex] != null)
        {
            CanvasGroup canvasGr = MasterSkill[SkillIndex].GetComponent<CanvasGroup>();
            if (canvasGr != null)
                canvasGr.alpha = alpha;
        }
    }

    /// <summary>
    /// Moves SkillIndex to the next icon once a fade completes.
    /// </summary>
    public void OnAnimDone(object obj)
    {
        SkillIndex++;
        if(SkillIndex == MasterSkill.Count){
            
        }
    }

    /// <summary>
    /// Plays the level-up effect, restarting it if active, and hides the exp-remaining text for 1
    /// s. It then resumes the SE60 sound and the next slider segment.
    /// </summary>
    IEnumerator DelayToShowLevelUp()
    {
        IsShowExpRemain = false;
        if(!control.enabled)
            control.Enabled(0);
        else{
            control.DestroyIns();
            control.Enabled(0);
        }
        yield return new WaitForSeconds(1);
        IsShowExpRemain = true;
        PlaySFX60();
        CheckSliderAnimation();
    }

    /// <summary>
    /// The shared final state, reached from the end of the animation, the skip button or
    /// BeforeHide; isNormal false silences the skill sound.
    /// </summary>
    public void ChangeBoxState(bool isNormal = true)
    {
        bigSuccess.DestroyIns();
        IsAnimation = false;
        StopSFX60();
        AudioSource audioSource = this.GetComponent<AudioSource>();
        if (audioSource != null)
            audioSource.enabled = false;
        
        if(ListMasterSkill.Count > 0){
            IsHaveNewSkill = true;
            if(!isShowTextDone) {
                InstanceTextAnim(true);
                isShowTextDone = true;
            }
            SkillHolder.GetComponent<RectTransform>().localScale = Vector3.one;
            // Setting SkillIndex to the icon count and every alpha to 1 finishes all icons now,
            // and turns any pending ShowAnimNewSKill and OnchangeAlpha calls into no-ops.
            if(SkillIndex != MasterSkill.Count){
                if(isNormal)
                    SoundSE167.Play();
                SkillIndex = MasterSkill.Count;
                foreach (GameObject item in MasterSkill)
                {
                    if(item != null){
                        CanvasGroup canvasGr = item.GetComponent<CanvasGroup>();
                        if (canvasGr != null)
                            canvasGr.alpha = 1f;
                    }   
                }
            }
            // The arrow waits while a dialog is open.
            if(IsInMission && !SceneManager.Instance.HasDialog)
                ShowArrow = true;
            else ShowArrow = false;
            IsLearningSkill = true;
            NumSkill = ListMasterSkill.Count;
            IsDone = false;
        }else {
            IsDone = true;
            if (IsInMission && !SceneManager.Instance.HasDialog)
                ShowArrow = true;
            else
                ShowArrow = false;
            IsLearningSkill = false;
            IsHaveNewSkill = false;
            SceneManager.Instance.MainMenuViewModel.IsBlockFooter = false;
            if (typeResult != "learnSkill")
                userMonster = nextMonster;
        }
        // Snaps the slider, TempExp and TempLevel to nextMonster's final values.
        if (nextMonster.ExpNextLevel != 0)
            expController.value = nextMonster.Exp / (float)nextMonster.ExpNextLevel;
        else
            expController.value = 1f;
        TempExp = (int)nextMonster.ExpLeftForNextLevel;
        TempLevel = nextMonster.Level;
        if (TempLevel == userMonster.MaxLevel)
            ShowNextMaxLevel = true;
        // From here, userMonster and MonsterClone both refer to nextMonster.
        userMonster = nextMonster;
        this.MonsterClone = nextMonster;
        IsMaxLimit = MonsterClone.IsMaxOverLimit;
        NextExpController.value = 0;
        IsShowExpRemain = true;
        isShowAnimDone = true;
        if(!control.enabled)
            control.DestroyIns();
    }

    /// <summary>
    /// Guarded against an unassigned audio source.
    /// </summary>
    void PlaySFX60()
    {
        if (SoundSE60 != null)
            SoundSE60.Play();
    }

    void StopSFX60()
    {
        SoundSE60.Stop();
    }

    void PlaySFX167()
    {
        if (SoundSE167 != null)
            SoundSE167.Play();
    }
    
    /// <summary>
    /// Registers a new skill icon; its position in MasterSkill sets the order in which it fades in.
    /// </summary>
    public void OnNewSkill(GameObject obj)
    {
        MasterSkill.Add(obj);
    }

    /// <summary>
    /// With true, recreates the AnimText effect under AnimPos, replacing any previous instance and
    /// the bigSuccess effect, unless AlphaUnlockActiveSkill is 0. With false, or with true while it
    /// is 0, only removes the current instance.
    /// </summary>
    public void InstanceTextAnim(bool isCreate)
    {
        if (isCreate && AlphaUnlockActiveSkill != 0)
        {
            bigSuccess.DestroyIns();
            if (curAnimTextNewSkill != null)
            {
                   GameUtil.DestroyObj(curAnimTextNewSkill); ;
                   curAnimTextNewSkill = null;
            }
            var animText = (GameObject)Instantiate(AnimText);
            animText.transform.SetParent(AnimPos.transform);
            animText.transform.localPosition = Vector3.zero;
            animText.transform.localScale = new Vector3(100,100,100);
            curAnimTextNewSkill = animText;
        }
        else
        {
            if (curAnimTextNewSkill != null)
            {
                GameUtil.DestroyObj(curAnimTextNewSkill); ;
                curAnimTextNewSkill = null;
            }
        }
    }

    /// <summary>
    /// Held at 0 while the over-limit bonus or the big-success delay is showing, which blocks
    /// InstanceTextAnim from creating the text effect.
    /// </summary>
    private float _alphaUnlockActiveSkill;
    public float AlphaUnlockActiveSkill
    {
        get { return _alphaUnlockActiveSkill; }
        set
        {
            _alphaUnlockActiveSkill = value;
            NotifyProperty("AlphaUnlockActiveSkill", value);
        }
    }
    public void ShowAniUnlockSkill()
    {
        StartCoroutine(ShowAniUnlockSkillActon());

    }

    public RectTransform ButtonGround;
    /// <summary>
    /// Seconds the over-limit bonus stays before the text effect returns.
    /// </summary>
    public float timeWaiteForPlayAniUnlockSkill = 1f;
    /// <summary>
    /// Hides the text effect for timeWaiteForPlayAniUnlockSkill seconds while the bonus shows, then
    /// hides the bonus and restores alpha and the effect.
    /// </summary>
    private IEnumerator ShowAniUnlockSkillActon()
    {
        AlphaUnlockActiveSkill = 0f;
        InstanceTextAnim(false);
        yield return new WaitForSeconds(timeWaiteForPlayAniUnlockSkill);
        ShowOverLimitBonus = false;
        AlphaUnlockActiveSkill = 1f;
        InstanceTextAnim(true);
    }
    
}
