/*
 * Runs the post-battle experience display for one party slot. BeforeShow takes the pre-battle
 * monster from QuestControl and the post-battle monster from mainController, then sets up the bar
 * and texts. After a one-second delay it tweens the slider toward the new experience. Each time
 * the bar fills, TweenValorSlider raises TempRank and the level on MonsterClone, and
 * DelayToShowLevelUp plays effects and then restarts CheckBoxStatus for the next level block.
 * EndAnimation and StartChange set everything to the final NewMonster values, and SetValueEffort
 * later builds signed effort-point texts. Bound views refresh through NotifyProperty, and
 * isAnimating gates the tween callback once StartChange has run.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

/// <summary>
///     戦闘後 獲得経験値
/// </summary>
public class MonsterExpController : ModuleContext
{

    /// <summary>
    ///     メインコントローラー
    /// </summary>
    public QuestRewardMonsterController mainController;
    /// <summary>
    /// Supplies listOldMonster and ListIdMonsterAlive, both read at position Index in BeforeShow.
    /// </summary>
    public SceneQuestRewardViewModel QuestControl;

    /// <summary>
    /// Optional; BeforeShow checks it for null before refreshing or resetting its text.
    /// </summary>
    public MonsterOverLimitController monsterLimitController;

    [SerializeField]
    private AppData.UserMonster _oldMonster = new AppData.UserMonster();

    /// <summary>
    /// Pre-battle snapshot of the monster; SetValueEffort later overwrites it with NewMonster,
    /// either at once or after one second.
    /// </summary>
    public AppData.UserMonster OldMonster
    {
        get { return this._oldMonster; }
        set
        {
            _oldMonster = value;
            NotifyProperty("OldMonster", value);
        }
    }

    [SerializeField]
    private AppData.UserMonster _newMonster = new AppData.UserMonster();

    /// <summary>
    /// Post-battle monster from mainController.currentMonsters[Index]; it is the final target of
    /// the bar tween and of StartChange.
    /// </summary>
    public AppData.UserMonster NewMonster
    {
        get { return this._newMonster; }
        set
        {
            _newMonster = value;
            NotifyProperty("NewMonster", value);
        }
    }

    [SerializeField]
    private AppData.UserMonster _monsterClone;

    /// <summary>
    /// Copy of OldMonster carrying the effort differences; its Level is changed in place during the
    /// animation, so NotifyProperty is re-sent by hand after each change.
    /// </summary>
    public AppData.UserMonster MonsterClone
    {
        get { return this._monsterClone; }
        set
        {
            this._monsterClone = value;
            NotifyProperty("MonsterClone", value);
        }
    }

    [SerializeField]
    private int _tempRank;

    /// <summary>
    /// Level currently on screen: it starts at OldMonster.Level, gains one per filled bar, and is
    /// forced to NewMonster.Level in StartChange.
    /// </summary>
    public int TempRank
    {
        get { return _tempRank; }
        set
        {
            _tempRank = value;
            NotifyProperty("TempRank", value);
        }
    }

    [SerializeField]
    private string _monsterIcon = String.Empty;

    public string MonsterIcon
    {
        get { return _monsterIcon; }
        set
        {
            this._monsterIcon = value;
            NotifyProperty("MonsterIcon", value);
        }
    }

    [SerializeField]
    private string _remainExp = String.Empty;

    /// <summary>
    /// GameDefine.REMAIN_EXP_TEXT followed by the number left; it is emptied while a level-up
    /// effect plays.
    /// </summary>
    public string RemainExp
    {
        get { return _remainExp; }
        set
        {
            _remainExp = value;
            NotifyProperty("RemainExp", value);
        }
    }

    [SerializeField]
    private string _levelText = String.Empty;

    public string LevelText
    {
        get { return _levelText; }
        set
        {
            _levelText = value;
            NotifyProperty("LevelText", value);
        }
    }

    [SerializeField]
    private long _expGain;

    /// <summary>
    /// Stays 0 for rental or max-level monsters, which makes BeforeShow skip the animation.
    /// </summary>
    public long ExpGain
    {
        get { return _expGain; }
        set
        {
            _expGain = value;
            NotifyProperty("ExpGain", value);
        }
    }

    [SerializeField]
    private bool _isLevelUp;

    /// <summary>
    /// Set false on each level-up; ShowEffectValue treats false as a level-up effect just played
    /// and delays the effort display by one second.
    /// </summary>
    public bool IsLevelUp
    {
        get { return _isLevelUp; }
        set
        {
            _isLevelUp = value;
            NotifyProperty("IsLevelUp", value);
        }
    }

    [SerializeField]
    private bool _curLevelMax;

    public bool CurLevelMax
    {
        get { return _curLevelMax; }
        set
        {
            _curLevelMax = value;
            NotifyProperty("CurLevelMax", value);
        }
    }

    [SerializeField]
    private bool _nextLevelMax;

    /// <summary>
    /// Set true when TempRank reaches OldMonster.MaxLevel during the tween; cleared in BeforeShow
    /// and SetValueEffort.
    /// </summary>
    public bool NextLevelMax
    {
        get { return _nextLevelMax; }
        set
        {
            _nextLevelMax = value;
            NotifyProperty("NextLevelMax", value);
        }
    }

    [SerializeField]
    private bool _isShowEffortValue;

    public bool IsShowEffortValue
    {
        get { return _isShowEffortValue; }
        set
        {
            _isShowEffortValue = value;
            NotifyProperty("IsShowEffortValue", value);
        }
    }

    [SerializeField]
    private bool _isMaxEffortValue;

    public bool IsMaxEffortValue
    {
        get { return _isMaxEffortValue; }
        set
        {
            _isMaxEffortValue = value;
            NotifyProperty("IsMaxEffortValue", value);
        }
    }

    [SerializeField]
    private bool _isLockEffortValue;

    public bool IsLockEffortValue
    {
        get { return _isLockEffortValue; }
        set
        {
            _isLockEffortValue = value;
            NotifyProperty("IsLockEffortValue", value);
        }
    }

    [SerializeField]
    private string _hpEffort = string.Empty;

    public string HpEffort
    {
        get { return _hpEffort; }
        set
        {
            _hpEffort = value;
            NotifyProperty("HpEffort", value);
        }
    }

    [SerializeField]
    private string _atkEffort = string.Empty;

    public string AtkEffort
    {
        get { return _atkEffort; }
        set
        {
            _atkEffort = value;
            NotifyProperty("AtkEffort", value);
        }
    }

    [SerializeField]
    private string _defEffort = string.Empty;

    public string DefEffort
    {
        get { return _defEffort; }
        set
        {
            _defEffort = value;
            NotifyProperty("DefEffort", value);
        }
    }

    [SerializeField]
    private string _spdEffort = string.Empty;

    public string SpdEffort
    {
        get { return _spdEffort; }
        set
        {
            _spdEffort = value;
            NotifyProperty("SpdEffort", value);
        }
    }

    [SerializeField]
    private bool _showHpEffort;

    public bool ShowHpEffort
    {
        get { return _showHpEffort; }
        set
        {
            _showHpEffort = value;
            NotifyProperty("ShowHpEffort", value);
        }
    }

    [SerializeField]
    private bool _showAtkEffort;

    public bool ShowAtkEffort
    {
        get { return _showAtkEffort; }
        set
        {
            _showAtkEffort = value;
            NotifyProperty("ShowAtkEffort", value);
        }
    }

    [SerializeField]
    private bool _showDefEffort;

    public bool ShowDefEffort
    {
        get { return _showDefEffort; }
        set
        {
            _showDefEffort = value;
            NotifyProperty("ShowDefEffort", value);
        }
    }

    [SerializeField]
    private bool _showSpdEffort;

    public bool ShowSpdEffort
    {
        get { return _showSpdEffort; }
        set
        {
            _showSpdEffort = value;
            NotifyProperty("ShowSpdEffort", value);
        }
    }
    [SerializeField]
    private bool _isDead;
    /// <summary>
    /// BeforeShow only sets this to true, when the monster's Id is missing from ListIdMonsterAlive.
    /// </summary>
    public bool IsDead
    {
        get
        {
            return _isDead;
        }
        set
        {
            _isDead = value;
            NotifyProperty("IsDead", value);
        }
    }

    /// <summary>
    ///     UIアニメーションコントローラー
    /// </summary>
    public Slider ExpController;

    /// <summary>
    /// Slot position used to index both the quest's old list and the main controller's current
    /// list; out-of-range values leave the previous monsters in place.
    /// </summary>
    public int Index;

    private EffortChange _effortValueChange;

    [SerializeField]
    public EffortChange EffortValueChange
    {
        get { return _effortValueChange; }
        set
        {
            _effortValueChange = value;
            if (value != EffortChange.NONE)
            {
                CanShowEffortAnim = true;
                ShowEffortReset = value == EffortChange.RESET;
            }
            else
            {
                CanShowEffortAnim = false;
            }
            NotifyProperty("EffortValueChange", value);
        }
    }

    [SerializeField]
    private string _valueEffortChange;

    public string ValueEffortChange
    {
        get { return _valueEffortChange; }
        set
        {
            _valueEffortChange = value;
            NotifyProperty("ValueEffortChange", value);
        }
    }

    [SerializeField]
    private bool _showEffortReset;

    public bool ShowEffortReset
    {
        get { return _showEffortReset; }
        set
        {
            _showEffortReset = value;
            NotifyProperty("ShowEffortReset", value);
        }
    }

    private bool _canShowEffortAnim;

    /// <summary>
    /// A request for true becomes false when OldMonster has locked effort; if reading OldMonster
    /// throws, the requested value is stored unchanged.
    /// </summary>
    public bool CanShowEffortAnim
    {
        get { return this._canShowEffortAnim; }
        private set
        {
            try
            {
                if (value && OldMonster != null && OldMonster.IsLockedEffort)
                {
                    _canShowEffortAnim = false;
                    return;
                }
            }
            catch (Exception) { }
            _canShowEffortAnim = value;
        }
    }

    private float _effortAnimAlpha;

    public float EffortAnimAlpha
    {
        get { return this._effortAnimAlpha; }
        set
        {
            this._effortAnimAlpha = value;
            NotifyProperty("EffortAnimAlpha", value);
        }
    }

    public bool isOffSound;

    public Animator AnimationEffort;

    private AppData.UserMonster _originMonster;

    /// <summary>
    /// Second clone of the pre-battle monster, taken in BeforeShow; unlike OldMonster it is not
    /// replaced by NewMonster, so SetValueEffort measures deltas from the battle start. It falls
    /// back to _oldMonster when no clone was made.
    /// </summary>
    private AppData.UserMonster OriginMonster
    {
        get
        {
            if (this._originMonster != null)
                return this._originMonster;
            else
                return this._oldMonster;
        }
    }

    /// <summary>
    /// Effect prefabs for level-up and new skill; an enabled instance is destroyed and re-enabled
    /// so the effect replays on every level-up.
    /// </summary>
    public AttachPrefab control, newSkill;

    private MonsterService monsterService = SF.Get<MonsterService>();

    /// <summary>
    /// Runs the animated setup only when mainController.IsResetAnim is set; otherwise it jumps
    /// straight to the final state through EndAnimation.
    /// </summary>
    public override void BeforeShow()
    {
        base.BeforeShow();
        if (mainController.IsResetAnim)
        {
            isOffSound = false;
            isAnimating = true;
            ExpGain = 0;
            if (Index < QuestControl.listOldMonster.Count)
            {
                // Two separate clones are made so OldMonster can later be swapped for NewMonster
                // while _originMonster keeps the start values; both pass zeros for the four
                // trailing arguments.
                OldMonster = monsterService.CloneNewMonster(QuestControl.listOldMonster[Index], 0, 0, 0, 0);
                this._originMonster = monsterService.CloneNewMonster(QuestControl.listOldMonster[Index], 0, 0, 0, 0);
                if (!QuestControl.ListIdMonsterAlive.Contains(QuestControl.listOldMonster[Index].Id))
                {
                    IsDead = true;
                }
            }

            // Bar fraction is Exp / ExpNextLevel, for example 30 of 120 gives 0.25; a zero
            // requirement is shown as a full bar instead of dividing by zero.
            if (OldMonster.ExpNextLevel != 0)
            {
                ExpController.value = (float)OldMonster.Exp / OldMonster.ExpNextLevel;
            }
            else
            {
                ExpController.value = 1f;
            }
            RemainExp = GameDefine.REMAIN_EXP_TEXT + (OldMonster.ExpNextLevel - OldMonster.Exp);
            TempRank = OldMonster.Level;
            this.MonsterIcon = OldMonster.ThumbnailImageId;
            if (Index < mainController.currentMonsters.Count)
            {
                NewMonster = mainController.currentMonsters[Index];
            }

            // Must run before the next line, because it fills the hpEffort, atkEffort, defEffort
            // and spdEffort fields passed to the clone.
            this.SetTextEffort();
            MonsterClone = monsterService.CloneNewMonster(OldMonster, hpEffort, atkEffort, defEffort, spdEffort);
            IsLevelUp = true;
            NextLevelMax = false;
            if (monsterLimitController != null)
            {
                if (OldMonster != null)
                    monsterLimitController.InitContentOverLimit(OldMonster, true);
                else
                    monsterLimitController.ResetText();
            }
            if (OldMonster.Level == OldMonster.MaxLevel)
            {
                CurLevelMax = true;
            }
            else
            {
                CurLevelMax = false;
            }
            // Rental monsters and monsters already at max level gain nothing, so ExpGain stays 0
            // and the animation is skipped below.
            if (OldMonster.RentalStatusType == RentalStatusTypeEnum.NONE && OldMonster.Level != OldMonster.MaxLevel)
            {
                ExpGain = mainController.mainController.result.TotalWaveExp;
                RemainExp = GameDefine.REMAIN_EXP_TEXT + (OldMonster.ExpNextLevel - OldMonster.Exp);
                if (OldMonster.Level == OldMonster.MaxLevel)
                {
                    RemainExp = GameDefine.REMAIN_EXP_TEXT + "0";
                }
                // Seeds the remaining-exp counter and the size of the current level block used by
                // TweenValorSlider.
                TempExp = OldMonster.ExpLeftForNextLevel;
                TempBlockExp = OldMonster.ExpNextLevel;
            }

            this.CalculateShowAnimEffort();

            // Animation starts only with a gain below max level, after the one-second delay in
            // DelaysShowAnim.
            if (ExpGain > 0 && OldMonster.Level != OldMonster.MaxLevel)
            {
                StartCoroutine(this.DelaysShowAnim());
            }
            else
            {
                EndAnimation();
            }


        }
        else
        {
            EndAnimation();
        }
    }

    private IEnumerator DelaysShowAnim()
    {
        yield return new WaitForSeconds(1);
        CheckBoxStatus();
    }

    /// <summary>
    /// Picks the effort change to animate. If all four main-controller deltas are negative it is
    /// RESET. Otherwise the first non-zero stat in the order HP, ATK, DEF, SPD decides, and only if
    /// that stat really differs between NewMonster and OldMonster; later stats are not checked. For
    /// example, HP going from 10 to 12 gives HP and "+2pt".
    /// </summary>
    private void CalculateShowAnimEffort()
    {
        var changeType = EffortChange.NONE;
        int change = 0;
        if (mainController.HpEffort < 0 && mainController.AtkEffort < 0 && mainController.DefEffort < 0 && mainController.SpeedEffort < 0)
        {
            changeType = EffortChange.RESET;
        }
        else if (mainController.HpEffort != 0)
        {
            if (NewMonster.EffortHp != OldMonster.EffortHp)
            {
                changeType = EffortChange.HP;
                change = NewMonster.EffortHp - OldMonster.EffortHp;
            }
        }
        else if (mainController.AtkEffort != 0)
        {
            if (NewMonster.EffortAtk != OldMonster.EffortAtk)
            {
                changeType = EffortChange.ATK;
                change = NewMonster.EffortAtk - OldMonster.EffortAtk;
            }
        }
        else if (mainController.DefEffort != 0)
        {
            if (NewMonster.EffortDef != OldMonster.EffortDef)
            {
                changeType = EffortChange.DEF;
                change = NewMonster.EffortDef - OldMonster.EffortDef;
            }
        }
        else if (mainController.SpeedEffort != 0)
        {
            if (NewMonster.EffortSpeed != OldMonster.EffortSpeed)
            {
                changeType = EffortChange.SPD;
                change = NewMonster.EffortSpeed - OldMonster.EffortSpeed;
            }
        }
        EffortValueChange = changeType;
        if (changeType != EffortChange.RESET && change != 0)
        {
            if (change < 0)
            {
                // An int converts to text with its minus sign, so -3 becomes "-3pt" with no prefix
                // added.
                ValueEffortChange = change + "pt";
            }
            else
            {
                ValueEffortChange = "+" + change + "pt";
            }

        }
    }

    /// <summary>
    ///     進捗状況を調べる
    /// </summary>
    public void CheckBoxStatus()
    {
        if (TempRank == NewMonster.Level)
        {
            LeanTween.value(this.gameObject, ExpController.value, (float)NewMonster.Exp / NewMonster.ExpNextLevel, SLIDETIME)
                .setOnUpdate(TweenValorSlider);
        }
        else
        {
            LeanTween.value(this.gameObject, ExpController.value, 1.0f, SLIDETIME)
                .setOnUpdate(TweenValorSlider);
        }
       
    }

    /// <summary>
    /// Exp still needed in the shown level, recomputed on every tween step.
    /// </summary>
    private long TempExp;
    /// <summary>
    /// Total exp of the shown level's block; it is reloaded from MonsterClone after each level-up.
    /// </summary>
    private long TempBlockExp;
    public bool isAnimating;
    private const float SLIDETIME = 0.5f;
    /// <summary>
    ///     スライダーの値をセットしていく
    /// </summary>
    /// <param name="val"></param>
    public void TweenValorSlider(float val)
    {
        if (isAnimating)
        {
            if (TempRank != OldMonster.MaxLevel)
            {
                ExpController.value = val;
                //残りの経験値を減らす
                TempExp = TempBlockExp - (int)(ExpController.value * TempBlockExp);
                RemainExp = GameDefine.REMAIN_EXP_TEXT + TempExp;
                //モンスターのレベルを上げる
                if (ExpController.value == 1)
                {
                    ExpController.value = 0;
                    TempRank++;
                    if (TempRank == OldMonster.MaxLevel)
                    {
                        NextLevelMax = true;
                    }

                    IsLevelUp = false;

                    //レベル変更は仕組み上、モンスターのクローンに対して行われる
                    MonsterClone.Level = (ushort)TempRank;
                    NotifyProperty("MonsterClone", MonsterClone);

                    // Must follow the Level change above so the clone reports the requirement of
                    // the new level.
                    TempBlockExp = MonsterClone.ExpNextLevel;
                    StartCoroutine(DelayToShowLevelUp());

                    if (SoundManager._Instance != null)
                    {
                        SoundManager._Instance.PlaySFX(SoundTypeEnum.MONSTER_LEVEL_UP);
                    }
                }

                // Ends once the target level is reached and the bar matches the target fraction.
                // Both sides are rounded to two decimals, so a tween value such as 0.2499 still
                // matches 0.25.
                if (TempRank >= NewMonster.Level && Math.Round(ExpController.value, 2) >= Math.Round((float)NewMonster.Exp / NewMonster.ExpNextLevel, 2))
                {
                    EndAnimation();
                }
            }
            else
            {
                EndAnimation();
            }
        }
    }


    /// <summary>
    /// Hides the remaining-exp text, plays the level-up effect, and waits one second. If the active
    /// skill list has an entry at the new TempRank, it plays the new-skill effect and waits another
    /// second. It then resumes filling, or ends if StartChange has already stopped the animation.
    /// </summary>
    private IEnumerator DelayToShowLevelUp()
    {
        if (this != null && this.gameObject != null)
        {
            //レベルアップ時には、次の必要経験値"next"を非表示にしておく
            RemainExp = string.Empty;

            //エフェクトの再生
            if (!control.enabled)
            {
                control.Enabled();
            }
            else
            {
                this.control.DestroyIns();
                control.Enabled();
            }
            yield return new WaitForSeconds(1.0f);

            // 新技レベル？
            if (this.gameObject != null && !String.IsNullOrEmpty(NewMonster.MonsterId))
            {
                bool haveNewSkill = false;
                foreach (var item in NewMonster.MasterMonster.ActiveSkillList)
                {
                    if (item.Level == TempRank)
                    {
                        haveNewSkill = true;
                        break;
                    }
                }
                if (haveNewSkill)
                {
                    if (!newSkill.enabled)
                    {
                        newSkill.Enabled();
                    }
                    else
                    {
                        this.newSkill.DestroyIns();
                        newSkill.Enabled();
                    }
                    yield return new WaitForSeconds(1.0f);
                }

                if (isAnimating)
                {
                    RemainExp = string.Empty;
                    CheckBoxStatus();
                }
                else
                {
                    EndAnimation();
                }
            }
        }
    }

    /// <summary>
    /// Reachable from several paths, including the tween, the level-up coroutine and BeforeShow, so
    /// StartChange sets absolute values rather than incrementing anything.
    /// </summary>
    public void EndAnimation()
    {
        isOffSound = true;
        mainController.CheckOffSound();
        StartChange();
    }

    /// <summary>
    /// Stops the tween callback and sets the bar, level and text from NewMonster; a max-level
    /// monster shows a full bar.
    /// </summary>
    private void StartChange()
    {
        if (this.gameObject != null)
        {
            isAnimating = false;
            IsLevelUp = true;
            TempRank = NewMonster.Level;
            MonsterClone.Level = (ushort)TempRank;
            NotifyProperty("MonsterClone", MonsterClone);

            if (NewMonster.Level != NewMonster.MaxLevel)
            {
                ExpController.value = (float)NewMonster.Exp / NewMonster.ExpNextLevel;
            }
            else
            {
                ExpController.value = 1f;
            }
            if (NewMonster.IsMaxLevel == false)
            {
                RemainExp = GameDefine.REMAIN_EXP_TEXT + (NewMonster.ExpNextLevel - NewMonster.Exp);
            }
            else
            {
                RemainExp = GameDefine.REMAIN_EXP_TEXT + "0";
            }

            // Locked or maxed effort is shown immediately, because SetValueEffort then only sets
            // flags and no delta texts.
            if (MonsterClone.IsLockedEffort || MonsterClone.IsMaxEffort)
            {
                this.SetValueEffort();
                IsShowEffortValue = true;
            }
        }
    }

    /// <summary>
    /// Without effort data it only marks the step done. After a level-up (IsLevelUp false) it waits
    /// one second so the effort text does not overlap the effect.
    /// </summary>
    public void ShowEffectValue()
    {
        if (mainController.HaveEffectValue)
        {
            this.IsShowEffortValue = true;
            if (IsLevelUp == false)
            {
                StartCoroutine(DelayShowEffort());
            }
            else
            {
                this.SetValueEffort();
            }
        }
        else
        {
            _isShowEffortDone = true;
        }
    }

    private IEnumerator DelayShowEffort()
    {
        yield return new WaitForSeconds(1.0f);
        this.IsLevelUp = true;
        this.SetValueEffort();
    }

    /// <summary>
    /// Per-stat differences, NewMonster minus OldMonster, for example 14 - 10 = 4, handed to
    /// CloneNewMonster for MonsterClone.
    /// </summary>
    private void SetTextEffort()
    {
        this.hpEffort = NewMonster.EffortHp - OldMonster.EffortHp;
        this.atkEffort = NewMonster.EffortAtk - OldMonster.EffortAtk;
        this.defEffort = NewMonster.EffortDef - OldMonster.EffortDef;
        this.spdEffort = NewMonster.EffortSpeed - OldMonster.EffortSpeed;
    }

    public bool _isShowEffortDone = false;
    private int hpEffort;
    private int atkEffort;
    private int defEffort;
    private int spdEffort;
    /// <summary>
    /// Chooses the flags in priority order: locked effort first, then any negative main-controller
    /// delta (which clears both), then max effort; if none match, the flags keep their earlier
    /// values. Each stat with a non-zero main-controller delta is then shown with a signed text
    /// against OriginMonster.
    /// </summary>
    public void SetValueEffort()
    {
        if (OldMonster.IsLockedEffort)
        {
            IsMaxEffortValue = false;
            IsLockEffortValue = true;
        }
        else if (mainController.HpEffort < 0 || mainController.DefEffort < 0 || mainController.AtkEffort < 0 || mainController.SpeedEffort < 0)
        {
            IsMaxEffortValue = false;
            IsLockEffortValue = false;
        }
        else if (OldMonster.IsMaxEffort)
        {
            IsMaxEffortValue = true;
            IsLockEffortValue = false;
        }

        if (mainController.HpEffort != 0)
        {
            this.ShowHpEffort = true;
            if (!(IsMaxEffortValue) && !(IsLockEffortValue))
            {
                // For example, 15 against 12 gives "+3Pt" and 10 against 12 gives "-2Pt"; an equal
                // pair gives "0Pt", which is then emptied.
                HpEffort = NewMonster.EffortHp - OriginMonster.EffortHp + "Pt";
                if (NewMonster.EffortHp - OriginMonster.EffortHp > 0)
                {
                    HpEffort = "+" + HpEffort;
                }
                if (HpEffort == "0Pt")
                {
                    HpEffort = String.Empty;
                }
            }
        }

        if (mainController.DefEffort != 0)
        {
            this.ShowDefEffort = true;
            if (!(IsMaxEffortValue) && !(IsLockEffortValue))
            {
                DefEffort = NewMonster.EffortDef - OriginMonster.EffortDef + "Pt";
                if (NewMonster.EffortDef - OriginMonster.EffortDef > 0)
                {
                    DefEffort = "+" + DefEffort;
                }
                if (DefEffort == "0Pt")
                {
                    DefEffort = String.Empty;
                }
            }
        }

        if (mainController.AtkEffort != 0)
        {
            this.ShowAtkEffort = true;
            if (!(IsMaxEffortValue) && !(IsLockEffortValue))
            {
                AtkEffort = NewMonster.EffortAtk - OriginMonster.EffortAtk + "Pt";
                if (NewMonster.EffortAtk - OriginMonster.EffortAtk > 0)
                {
                    AtkEffort = "+" + AtkEffort;
                }
                if (AtkEffort == "0Pt")
                {
                    AtkEffort = String.Empty;
                }
            }
        }

        if (mainController.SpeedEffort != 0)
        {
            this.ShowSpdEffort = true;
            if (!(IsMaxEffortValue) && !(IsLockEffortValue))
            {
                SpdEffort = NewMonster.EffortSpeed - OriginMonster.EffortSpeed + "Pt";
                if (NewMonster.EffortSpeed - OriginMonster.EffortSpeed > 0)
                {
                    SpdEffort = "+" + SpdEffort;
                }
                if (SpdEffort == "0Pt")
                {
                    SpdEffort = String.Empty;
                }
            }
        }

        // OldMonster becomes NewMonster, after one second in the animated flow; the coroutine is
        // started by name so OnDestroy can stop it by that name.
        this._isShowEffortDone = true;
        NextLevelMax = false;
        if (mainController.IsResetAnim)
        {
            StartCoroutine("DelayShowPointAddEffort");
        }
        else
        {
            OldMonster = NewMonster;
        }

    }

    private IEnumerator DelayShowPointAddEffort()
    {
        yield return new WaitForSeconds(1.0f);
        // Leaves OldMonster as it is when NewMonster has no MonsterId.
        if (!String.IsNullOrEmpty(NewMonster.MonsterId))
        {
            OldMonster = NewMonster;
        }
    }

    /// <summary>
    /// Stops the delayed swap so it cannot run against a destroyed object; stopping by string works
    /// only because the coroutine was started by string.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        this.StopCoroutine("DelayShowPointAddEffort");
    }
}
