/*
 * Drives a 24-slot battle roulette: Update advances the head of a queue of RouletteRun moves each
 * frame, turns the wheel angle into a slot index in point, counts laps, and reports the landed
 * slot through OnSyncData when the last timed run ends. Stop, ForceStop, ForceSkip and SyncData
 * then resolve that slot into a Result through GenTurnResult and SkillOfPoint and pass it to the
 * one-shot OnForceStop and OnResult callbacks. UpdateBadState reads the character's statuses into
 * private flags, and these flags change spin speed, per-lap poison ticks, slip steps and skip
 * slots, and drive the matching visuals. SetupSkills, SetupSleepSkills and SetupAwake lay skills
 * out on consecutive slots, and temporary sleep slots replace the base ones while sleep holds.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using BattleProto;
using Battle;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Character = Battle.Character;
using Turn = Battle.Turn;
using State = Battle.State;
using Skill = Battle.Skill;
using EffectResult = Battle.EffectResult;

public class Roulette : MonoBehaviour
{
    #region DATA

    // GO
    public Character character;
    /// <summary>
    /// Set by SetupCharacter together with character; the poison, effect and info paths read
    /// isEnemy and call into it, so SetupCharacter must run before the wheel spins.
    /// </summary>
    private CharacterControl characterControl;
    /// <summary>
    /// Template cloned by CloneSkill and SetupSleepSkills; released in OnDestroy.
    /// </summary>
    public RouletteSkill skillPrefabs;
    /// <summary>
    /// Slots currently on the wheel: the base skill slots normally, or the sleep slots while sleep
    /// holds. After SetupSkills, its first entries line up by index with character.activeSkills.
    /// </summary>
    public List<RouletteSkill> skillsIns;
    /// <summary>
    /// Slots set up from character.activeSkills by SetupSkills; they are kept aside while sleep
    /// slots replace them, and SetupAwake or SetupSkills puts them back.
    /// </summary>
    public List<RouletteSkill> baseSkillsIns = new List<RouletteSkill>();
    /// <summary>
    /// Temporary slots built by SetupSleepSkills from the sleep point list; they are destroyed when
    /// the base slots come back.
    /// </summary>
    public List<RouletteSkill> sleepSkillsIns = new List<RouletteSkill>();
    public List<RouletteSkill> skillsInfo;

    // calc var
    public float angle;
    /// <summary>
    /// Countdown, in battle-scaled seconds, until Update shows the next icon in listBadStateIcon.
    /// </summary>
    private float timeShowIcon;
    /// <summary>
    /// Which icon in listBadStateIcon shows next; it wraps to 0 after the last one.
    /// </summary>
    private int indexShowIcon = 0;
    /// <summary>
    /// Slot under the pointer, 0 to 23. Each slot spans 15 degrees of angle, so 100 degrees is slot
    /// 6.
    /// </summary>
    [Range(0, 23)] public int point;
    /// <summary>
    /// Baseline speed captured in Start; it is restored when sleep ends or when a run starts with
    /// resetSpeed.
    /// </summary>
    public float preSpeed = 1f;
    /// <summary>
    /// Seconds per full lap: Update turns 360 degrees every speed seconds, so a smaller value spins
    /// faster. Sleep sets 0.2, which is five laps per second.
    /// </summary>
    public float speed = 1f;
    /// <summary>
    /// Phase fed to Mathf.Sin as radians while isChao holds; it grows by 360 per battle second and
    /// makes the per-lap angle wobble.
    /// </summary>
    private float timeChao;
    /// <summary>
    /// Amplitude of that wobble. UpdateBadState redraws it between 240 and 320, so anglePerMax
    /// swings between roughly 360 minus and 360 plus this value, for example 40 to 680.
    /// </summary>
    private float deltaChao = 180f;
    private bool isChao;
    /// <summary>
    /// Phase for the hue cycling of the line sprites while isChao holds; it is wrapped at 360.
    /// </summary>
    private float timeEffectChao;
    /// <summary>
    /// Per-lap divisor drawn by RandChaoSpeed; it replaces speed while isChao holds and is redrawn
    /// on every lap.
    /// </summary>
    private float speedChao;
    /// <summary>
    /// Lets the full status-visual reset in Active and ActiveSpecialSkill run only once;
    /// UpdateBadState sets it back to true.
    /// </summary>
    private bool clearBadState = true;

    // Resources
    public GameObject PoisonDamage;
    /// <summary>
    /// Slot indices that carry a MERO_MERO marker. Landing on one turns the result into a skip in
    /// ForceStopUpdate.
    /// </summary>
    public List<int> listMero = new List<int>();
    public AttachPrefab EffectCoop;
    public AttachPrefab meroMero;
    /// <summary>
    /// Laps completed under poison or haste since the last reset, capped at 5. It scales the haste
    /// speed and the poison lethality check, and it is sent in SyncRou.
    /// </summary>
    private int roundCount;
    /// <summary>
    /// Poison ticks collected during this spin. GenTurnResult hands this same list instance to the
    /// Result.
    /// </summary>
    private List<EffectResult> listPoisonEffect = new List<EffectResult>();
    /// <summary>
    /// Icons of the active statuses; Update shows them one at a time.
    /// </summary>
    private List<GameObject> listBadStateIcon = new List<GameObject>();

    //runs
    public List<RouletteRun> runs = new List<RouletteRun>();

    //UI
    public GameObject goLineInSite;
    /// <summary>
    /// Pointer marker that UpdateUI rotates to the current slot; it is hidden under darkness and
    /// during special skills.
    /// </summary>
    public GameObject goDot;

    public SpriteRenderer avatar;
    /// <summary>
    /// Full-MP overlay built from the avatar texture in SetAvatar and toggled by ActiveFullMp.
    /// </summary>
    public AttachPrefab goFullMp;

    /// <summary>
    /// Images that ShowBlack tints gray or white; null entries are skipped.
    /// </summary>
    public List<Image> goCoopBlack;
    public List<Image> goCoopBlackFocus;

    // BadState
    public GameObject newDarkness;
    /// <summary>
    /// Overlay holders for each darkness level: ActiveDarkness uses newDarkness50 for LEVEL_1,
    /// newDarkness for LEVEL_2 and newDarkness150 for any other level.
    /// </summary>
    public GameObject newDarkness50;
    public GameObject newDarkness150;

    /// <summary>
    /// One entry per status type, each with an icon and prefabs. The effect methods use prefab
    /// index 0 for the player's side and index 1 for an enemy.
    /// </summary>
    public List<BadStatePrefab> badStates;
    public AttachPrefab badStatePoison;
    public AttachPrefab badStateBurn;
    public AttachPrefab badStateDarkness;
    public AttachPrefab badStateSleep;
    public AttachPrefab badStateParalysis;
    public AttachPrefab removeBadState;

    //Sound
    public AttachSound soundParalysis;
    public AttachSound soundSlip;
    public AttachSound soundMeroMero;
    public AttachSound soundInfo;
    public AttachSound soundSealed;
    /// <summary>
    /// SetupSkills wires its OnDown to ShowInfo(PointerEventData).
    /// </summary>
    public RouletteInfoHandler infoHandler;
    public AttachSound soundSleepCont;
    public AttachSound soundAwake;

    // state list check
    private bool waitStop;
    /// <summary>
    /// UpdateBadState sets these flags from character.StatusList, and the reset paths clear them
    /// together; while sleep holds, UpdateBadState forces the others to false.
    /// </summary>
    public bool isBurn;
    public bool isSleep;
    private bool isDarkness;
    private bool isSealed;
    /// <summary>
    /// Makes Update take the speed divisor from the HASTE status by roundCount instead of from
    /// speed.
    /// </summary>
    private bool isHaste;
    /// <summary>
    /// Enables the per-lap poison tick and the lethality check in Update.
    /// </summary>
    private bool isPoison;
    /// <summary>
    /// Lets ForceStop run SlipEffect before it builds the result.
    /// </summary>
    private bool isSlip;
    /// <summary>
    /// Derived from skills whose skillStatus holds PARALYSED, not from the character's own status
    /// list.
    /// </summary>
    private bool isParalysis;
    private bool isFrozen;

    #endregion

    public int RoundCount
    {
        get { return roundCount; }
    }

    /// <summary>
    /// While true, Update sets speed to 10 every frame, even while paused, which is one lap per ten
    /// seconds. Nothing here restores speed when this turns false.
    /// </summary>
    public bool SlowSpeed { get; set; }

    #region RUN

    /// <summary>
    /// Queues a TO run toward the start angle of slot index, which is index * 15 degrees. Update
    /// works out the actual span from the angle the wheel has when the run begins.
    /// </summary>
    public void StopAtIndex(int index)
    {
        var v = index * (360f / 24f);
        runs.Add(RouletteRun.To(v, 1f, 0.001f));
    }

    /// <summary>
    /// Raised by SetPoison after each poison tick is applied in Update.
    /// </summary>
    public System.Action OnSyncPostion;
    /// <summary>
    /// One-shot listener: SendData clears it before invoking it. Update also applies poison damage
    /// locally only while a listener is set.
    /// </summary>
    public System.Action<SyncRou> OnSyncData;
    /// <summary>
    /// One-shot result callbacks. Each one is set to null before it is invoked, so a handler can
    /// safely assign a new one.
    /// </summary>
    public System.Action<Result> OnResult;
    public System.Action<Result> OnResultAfterAbr;
    public System.Action OnForceStop;

    /// <summary>
    /// Captures the inspector speed as the baseline that sleep and Active later restore.
    /// </summary>
    private void Start()
    {
        preSpeed = speed;
        UpdateUI();
    }

    public void OnDestroy()
    {
        skillPrefabs = null;
    }

    /// <summary>
    /// Lights each active skill's slot with its coop state. team.CoopCheckFull is checked over the
    /// skill's slot range, and coop slots also show their info. This happens only outside PVP; in
    /// PVP with no sleep nothing changes. While the character sleeps, every slot is set to
    /// non-coop.
    /// </summary>
    public void ActiveSkill(Battle.Battle battle, Turn turn)
    {
        var team = battle.TeamOf(character.team);
        for (var inx = 0; inx < character.activeSkills.Count; ++inx)
        {
            var skill = character.activeSkills[inx];
            if (!character.HasSleepStatus())
            {
                if (battle.BattleInfo != BattleType.PVP)
                {
                    var rouSkill = SkillOfPoint(skill.startPoint);
                    rouSkill.Active(team.CoopCheckFull(skill.startPoint, skill.startPoint + skill.numPoint), isChao,
                        isSealed);
                    if (rouSkill.isCoop)
                        rouSkill.ShowInfo(true);
                }
            }
            else
            {
                SkillOfPoint(skill.startPoint).Active(false, isChao, isSealed);
            }
        }
    }

    /// <summary>
    /// Returns every active skill slot to its non-coop look and hides the full-MP overlay, because
    /// ActiveFullMp defaults to false.
    /// </summary>
    public void ResetRoulette()
    {
        for (var inx = 0; inx < character.activeSkills.Count; ++inx)
        {
            var skill = character.activeSkills[inx];
            SkillOfPoint(skill.startPoint).Active(false);
        }

        ActiveFullMp();
    }

    /// <summary>
    /// Returns the world position of a slot's centre on a circle of radius 86 in local units, with
    /// slots running clockwise from the top. For slot 0 the angle is -(7.5 - 90) = 82.5 degrees,
    /// just right of straight up; slot 1 gives 67.5.
    /// </summary>
    public Vector3 PositionOf(int point)
    {
        var angle = -(15 * point + 7.5f - 90f) * Mathf.Deg2Rad;
        var r = 86f;
        var x = Mathf.Cos(angle) * r;
        var y = Mathf.Sin(angle) * r;
        return transform.TransformPoint(new Vector3(x, y));
    }

    /// <summary>
    /// Rotates the dot by -15 degrees per slot and focuses the active skill whose range covers
    /// point, remembering it in skillFocus. For example, with skills on slots 0-2 and 3-7 and point
    /// 5, only the second is focused. When no skill covers point, skillFocus keeps its previous
    /// value.
    /// </summary>
    public void UpdateUI()
    {
        if (goDot != null) goDot.transform.localEulerAngles = new Vector3(0, 0, -point * 15f);
        if (skillsIns != null)
            for (var i = 0; i < skillsIns.Count; i++)
            {
                var skill = skillsIns [i];
                var goSkill = skill.gameObject;
                if (goSkill != null && goSkill.activeSelf)
                {
                    var inde = skill.skill.startPoint;
                    var toIndex = inde + skill.skill.numPoint;
                    var forcus = point < toIndex && point >= inde;
                    skill.Forcus(forcus);
                    if (forcus)
                        skillFocus = skill;
                }
            }
    }

    /// <summary>
    /// Entry point for the wheel. It binds the character and builds its skill slots, and it must
    /// run before any spin.
    /// </summary>
    public void SetupCharacter(CharacterControl charCtr)
    {
        characterControl = charCtr;
        character = charCtr.character;
        SetupSkills();
    }

    /// <summary>
    /// Loads the sprite, waits one frame, then loads the texture. The this != null checks use
    /// Unity's destroyed-object equality, so SetAvatar is skipped if the wheel is destroyed while
    /// loading.
    /// </summary>
    public void UpdateAvatar(CharacterControl charCtr)
    {
        if (charCtr.character.masterMonster != null)
        {
            CharacterImageManager.Instance.LoadResourceToSprite(
                charCtr.character.masterMonster.TeamMenuIcon, MonsterImageEnum.TEAM_MENU, spr =>
                {
                    Utils.AfterOneFrame(() =>
                    {
                        if (this != null)
                            CharacterImageManager.Instance.LoadResourceToTexture(charCtr.character.masterMonster.TeamMenuIcon, MonsterImageEnum.TEAM_MENU, tex =>
                            {
                                if (this != null)
                                    SetAvatar(spr, tex);
                            });
                    });
                });
        }
    }

    /// <summary>
    /// Each frame, unless paused, advances the head of runs, converts angle to a slot, counts laps,
    /// applies poison ticks and finishes timed runs. It then animates the chaotic line colours and
    /// rotates the status icons.
    /// </summary>
    private void Update()
    {
        if (SlowSpeed)
            speed = 10f;
        if (pause)
            return;
        // All timing is divided by the battle speed setting, so a larger BattleSpeed value slows
        // the wheel.
        var deltaTime = Time.deltaTime / AppData.GameSetting.BattleSpeed;
        if (runs.Count > 0)
        {
            var run = runs[0];
            // On the first frame of a run, while its timer is still 0, capture the start angle.
            // For a TO run, also work out how far to turn from here to the target in its
            // direction.
            if (run.timer <= 0f)
            {
                if (run.type == RouletteRun.RunType.TO)
                {
                    run.angle = AngleUtils.AngleOfFromTo(angle, run.to, run.dir);
                }

                run.from = angle;
            }

            // anglePerMax / deltaSpeed is degrees per second. With 360 and a divisor of 1, that is
            // one lap per second.
            var anglePerMax = 360f;
            var deltaSpeed = speed;
            if (isHaste)
            {
                var state = GetState(StatusTypeEnum.HASTE);
                if (state != null)
                {
                    // Haste ramps with laps: roundCount 1 uses MinSpeed, 5 uses MaxSpeed, and any
                    // other count asks CurrentHasteSpeed. Values are percentages of a second per
                    // lap, so MinSpeed 80 gives 0.8.
                    if (roundCount == 1)
                    {
                        deltaSpeed = state.masterStateEffect.MinSpeed / 100f;
                    }
                    else if (roundCount == 5)
                    {
                        deltaSpeed = state.masterStateEffect.MaxSpeed / 100f;
                    }
                    else
                        deltaSpeed = state.masterStateEffect.CurrentHasteSpeed(roundCount) / 100f;
                }
            }

            if (isChao)
            {
                // The Sin phase grows by 360 radians per second, so anglePerMax swings quickly
                // around 360 by up to deltaChao.
                timeChao = timeChao + deltaTime * 360f;
                anglePerMax = 360f + Mathf.Sin(timeChao) * deltaChao;
                deltaSpeed = speedChao;
            }

            var deltaAngle = deltaTime * anglePerMax / deltaSpeed;
            if (run.type == RouletteRun.RunType.FROM || run.type == RouletteRun.RunType.TO)
            {
                // Timed runs keep their own duration in units of speed. When the divisor differs
                // from speed, the timer advances by speed / deltaSpeed. For example, speed 1 and a
                // divisor of 0.5 finish twice as fast.
                var delta = Math.Abs(deltaSpeed - speed) < 0.0001f ? deltaTime : deltaTime * speed / deltaSpeed;
                run.timer = Mathf.Min(run.duration, run.timer + delta);
                // Linear interpolation from the captured start across the run's span. The timer is
                // clamped to duration, so the last frame lands exactly on from + angle.
                angle = run.from + run.angle * (run.timer / run.duration);
            }
            else if (run.type == RouletteRun.RunType.RUN)
            {
                // A RUN spins with no end of its own. Only Stop, ForceSkip, ForceStop or a RunAuto
                // call removes it.
                angle += deltaAngle;
            }

            // UpdateIndex 
            angle = AngleUtils.AngleOf(angle);
            // Slot is the 15-degree sector the normalised angle falls in; for example, 352 degrees
            // gives 23.
            var lIdx = (int) (angle / 15);
            // A drop in slot index, such as 23 to 0, marks a completed lap.
            if (lIdx != point && point > lIdx)
            {
                character.TotalRouletteCycle++;
                if (character.StatusList.Count > 0)
                {
                    if (isChao)
                    {
                        speedChao = RandChaoSpeed();
                    }

                    // Laps count up to 5 while poison or haste holds and no slip is running. A
                    // poison lap also plays the effect and computes a tick through skillControl,
                    // as long as no more than five ticks are already stored.
                    if ((isPoison || isHaste) && !waitStop)
                    {
                        if (roundCount < 5)
                        {
                            roundCount = Mathf.Min(roundCount + 1, 5);
                            if (isPoison && listPoisonEffect.Count <= 5)
                            {
                                badStatePoison.EnableImmediately(0f);
                                EffectPoison();
                                Ref.Battle().skillControl.IsHandleLogic(characterControl, null, () =>
                                {
                                    var effectResult =
                                        BattleLogic.CompleteRouletteCycle(character);
                                    // Damage is applied and recorded only when an OnSyncData
                                    // listener is waiting for this spin.
                                    if (effectResult != null)
                                    {
                                        if (OnSyncData != null)
                                        {
                                            characterControl.ChangeHP(effectResult.value, 0f);
                                            characterControl.DamageEffect(-effectResult.value,
                                                effectResult.resistanceAttribute, true, false);
                                            listPoisonEffect.Add(effectResult);
                                            SetPoison();
                                        }

                                        // If HP cannot outlast roundCount ticks, the spin is
                                        // reported at once as a skip with poison death. For
                                        // example, hp 80 against a -30 tick at roundCount 3 gives
                                        // 80 <= 90.
                                        if (character.hp <= Math.Abs(effectResult.value) * roundCount)
                                            SendData(true, true);
                                    }
                                });
                            }
                        }
                    }
                }
            }

            point = lIdx;
            // Same lethality check as above. While poison would be lethal, the finished timed run
            // is not popped and SendData is not called from here.
            var effectResult = BattleLogic.CompleteRouletteCycle(character);
            if (!isPoison || effectResult == null || character.hp > Math.Abs(effectResult.value) * roundCount)
            {
                if (runs.Count > 0 && run.timer >= run.duration)
                {
                    if (run.type == RouletteRun.RunType.FROM || run.type == RouletteRun.RunType.TO)
                    {
                        // Pop the finished run. The next run takes its start angle, and its TO
                        // span, from where this one ended, so chained runs join without a jump.
                        runs.RemoveAt(0);
                        if (runs.Count > 0)
                        {
                            var nextRun = runs[0];
                            if (nextRun.type == RouletteRun.RunType.TO)
                            {
                                nextRun.angle = AngleUtils.AngleOfFromTo(angle, nextRun.to, nextRun.dir);
                            }

                            nextRun.from = angle;
                        }
                        else
                        {
                            // The queue is empty, so report the landed slot to OnSyncData.
                            SendData();
                        }
                    }
                }
            }

            UpdateUI();
        }

        // While chaotic, cycles the hue of every line sprite with |sin| of a slowly growing phase.
        if (isChao)
        {
            timeEffectChao += deltaTime / 2f;
            if (timeEffectChao >= 360f)
                timeEffectChao -= 360f;
            var s = Mathf.Abs(Mathf.Sin(timeEffectChao));
            var srs = goLineInSite.GetComponentsInChildren<SpriteRenderer>();
            for (var i = 0; i < srs.Length; i++)
                srs[i].color = Utils.HSVToRGB(s, 1, 1, 1f);
        }

        // Shows one status icon at a time and hides the rest, switching every 0.7 battle-seconds
        // in round-robin order.
        timeShowIcon -= deltaTime;
        if (timeShowIcon <= 0f && listBadStateIcon.Count > 0)
        {
            timeShowIcon = (0.7f);
            for (var i = 0; i < listBadStateIcon.Count; i++)
            {
                if (i != indexShowIcon)
                    listBadStateIcon[i].SetActive(false);
            }

            listBadStateIcon[indexShowIcon].SetActive(true);
            indexShowIcon++;
            if (indexShowIcon >= listBadStateIcon.Count)
                indexShowIcon = 0;
        }
    }

    public int StopIdx()
    {
        return point;
    }

    /// <summary>
    /// Notifies OnSyncPostion that a poison tick has just been applied.
    /// </summary>
    public void SetPoison()
    {
        OnSyncPostion?.Invoke();
    }

    /// <summary>
    /// Applies one poison tick to HP and shows the damage number, independent of the lap counter
    /// and listPoisonEffect.
    /// </summary>
    public void GetPoison()
    {
        var effectResult = BattleLogic.CompleteRouletteCycle(character);
        if (effectResult != null)
        {
            characterControl.ChangeHP(effectResult.value, 0f);
            characterControl.DamageEffect(-effectResult.value, effectResult.resistanceAttribute, true, false);
        }
    }

    /// <summary>
    /// Applies a SyncRou from elsewhere. It rebuilds the tick list with one CompleteRouletteCycle
    /// per reported round, moves to the reported slot, and then either skips or stops.
    /// </summary>
    public void SyncData(SyncRou data)
    {
        listPoisonEffect.Clear();
        for (var i = 0; i < data.RoundCount; i++)
        {
            var effect = BattleLogic.CompleteRouletteCycle(character);
            if (effect != null)
                listPoisonEffect.Add(effect);
        }

        point = data.PointAction;
        roundCount = data.RoundCount;
        UpdateUI();
        if (data.IsSkip)
        {
            // ForceSkip reports only if a run is still queued.
            ForceSkip();
        }
        else
        {
            runs.Clear();
            // Queued runs are dropped first so the wheel stays on the synced slot while the result
            // is resolved.
            ForceStop();
        }
    }

    /// <summary>
    /// Snapshots the slot, round count and flags into a SyncRou. The field is cleared before the
    /// invoke, so a spin reports at most once per listener, and the listener may register the next
    /// one.
    /// </summary>
    public void SendData(bool isSkip = false, bool isPoisonDie = false)
    {
        var syncRou = new SyncRou
        {
            PointAction = point,
            RoundCount = roundCount,
            IsPostionDie = isPoisonDie,
            IsSkip = isSkip
        };
        var onSyncData = OnSyncData;
        OnSyncData = null;
        onSyncData?.Invoke(syncRou);
    }

    /// <summary>
    /// idxStop and idxStopAt both take the current slot. The skill is whichever active slot covers
    /// point.
    /// </summary>
    public Result GenTurnResult()
    {
        var result = new Result
        {
            idxStop = point,
            idxStopAt = point,
            skill = SkillOfPoint(point).skill,
        };
        // The Result refers to this same list, not a copy, so an UpdateBadState that resets
        // roundCount later clears it in place.
        if (listPoisonEffect != null && listPoisonEffect.Count > 0)
            result.listPoisonEffect = listPoisonEffect;
        return result;
    }

    /// <summary>
    /// Returns the first active, set-up slot whose range [startPoint, startPoint + numPoint)
    /// contains idx. For example, start 4 with numPoint 3 covers 4, 5 and 6. Returns null when no
    /// slot covers idx or skillsIns is null.
    /// </summary>
    public RouletteSkill SkillOfPoint(int idx)
    {
        if (skillsIns != null)
        {
            for (var i = 0; i < skillsIns.Count; i++)
            {
                var skill = skillsIns [i];
                if (skill != null && skill.gameObject != null && skill.gameObject.activeSelf && skill.skill != null)
                {
                    var inde = skill.skill.startPoint;
                    var toIndex = inde + skill.skill.numPoint;
                    if (idx < toIndex && idx >= inde)
                    {
                        return skill;
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Resolves the landed slot. If a SLIP status is present and isSlip is set, SlipEffect first
    /// steps the pointer on and then calls ForceStopUpdate. Otherwise ForceStopUpdate runs at once.
    /// </summary>
    public void ForceStop()
    {
        var hasSpecialStateOnSync = false;
        if (character.StatusList.Count > 0)
        {
            for (var i = 0; i < character.StatusList.Count; i++)
            {
                var state = character.StatusList [i];
                switch (state.masterStateEffect.StatusType)
                {
                    case StatusTypeEnum.SLIP:
                        if (isSlip)
                        {
                            // wait slip effect
                            hasSpecialStateOnSync = true;
                            // SlipEffect sets waitStop, which pauses lap counting in Update; the
                            // callback clears it before the result is built.
                            StartCoroutine(SlipEffect(state.slipValue, () =>
                            {
                                waitStop = false;
                                ForceStopUpdate();
                            }));
                        }

                        break;
                }
            }
        }

        if (!hasSpecialStateOnSync)
        {
            ForceStopUpdate();
        }
    }

    /// <summary>
    /// Plays the MERO_MERO prefab for this side, then calls back after WaitForSeconds(1), which is
    /// not divided by BattleSpeed the way Update's timing is.
    /// </summary>
    private IEnumerator EffectMero(Action callback)
    {
        var rouBad = badStates.Where(b => b.stateEnum == StatusTypeEnum.MERO_MERO).FirstOrDefault();
        if (rouBad != null && rouBad.prefabs.Count > 0 && rouBad.prefabs[0] != null)
        {
            if (!characterControl.isEnemy)
                rouBad.prefabs[0].EnableImmediately(0);
            else
                rouBad.prefabs[1].EnableImmediately(0);
        }

        yield return new WaitForSeconds(1f);
        callback();
    }

    /// <summary>
    /// Enables the BURNED prefab for this side after delayTime.
    /// </summary>
    public void EffectBurn(float delayTime)
    {
        BadStatePrefab rouBad = badStates.Where(b => b.stateEnum == StatusTypeEnum.BURNED).FirstOrDefault();
        if (rouBad != null && rouBad.prefabs.Count > 0 && rouBad.prefabs[0] != null)
        {
            if (!characterControl.isEnemy)
                rouBad.prefabs[0].EnableImmediately(delayTime);
            else
                rouBad.prefabs[1].EnableImmediately(delayTime);
        }
    }

    /// <summary>
    /// Enables the POISONED prefab for this side with no delay; Update calls it on each poison lap.
    /// </summary>
    private void EffectPoison()
    {
        BadStatePrefab rouBad = badStates.Where(b => b.stateEnum == StatusTypeEnum.POISONED).FirstOrDefault();
        if (rouBad != null && rouBad.prefabs.Count > 0 && rouBad.prefabs[0] != null)
        {
            if (!characterControl.isEnemy)
                rouBad.prefabs[0].EnableImmediately(0);
            else
                rouBad.prefabs[1].EnableImmediately(0);
        }
    }

    /// <summary>
    /// Builds the Result when update is true, plays the sounds and status effects for the landed
    /// slot, and fires OnForceStop and then OnResult. With update false, no Result exists and the
    /// callbacks are skipped, so only the visuals and sounds play.
    /// </summary>
    private void ForceStopUpdate(bool update = true)
    {
        Result result = null;
        if (update)
            result = GenTurnResult();
        var rouSkill = SkillOfPoint(point);
        // For the player's wheel, stores the info-visible state in the battle model before
        // ShowInfo(false, -1) hides it. LockShow then blocks ShowInfo until Active or RunAutoBot
        // clears it.
        if (Ref.Battle().model != null && characterControl != null && !characterControl.isEnemy)
            Ref.Battle().model.IsShowInfo = IsShowInfo;
        if (characterControl != null && !characterControl.isEnemy)
            ShowInfo(false, -1);
        LockShow = true;
        // Sleep slots carry the SLEEP or WAKEUP attribute set by SetupSleepSkills; the matching
        // sound plays 0.3 s after the stop.
        if (rouSkill.skill.attribute == AttributeTypeEnum.SLEEP)
        {
            RunUtils.AddTo(Run.After(0.3f, () => { soundSleepCont.Play(); }));
        }
        else if (rouSkill.skill.attribute == AttributeTypeEnum.WAKEUP)
        {
            RunUtils.AddTo(Run.After(0.3f, () => { soundAwake.Play(); }));
        }

        // check bad state
        // paralysis
        if (isParalysis && rouSkill.skill.skillStatus.Count > 0)
        {
            // Plays the paralysis sound and effect once if the landed skill itself carries
            // PARALYSED.
            for (int i = 0; i < rouSkill.skill.skillStatus.Count; i++)
            {
                StatusTypeEnum state = rouSkill.skill.skillStatus[i];
                if (state == StatusTypeEnum.PARALYSED)
                {
                    isParalysis = true;
                    soundParalysis.Play();
                    badStateParalysis.EnableImmediately(0);
                    break;
                }
            }
        }

        // Darkness
        if (isDarkness && rouSkill.skill.skillStatus.Count > 0)
        {
            // For darkness, the player side uses badStateDarkness, and an enemy uses prefab index
            // 3 of the DARKNESS entry.
            for (int i = 0; i < rouSkill.skill.skillStatus.Count; i++)
            {
                StatusTypeEnum state = rouSkill.skill.skillStatus[i];
                if (state == StatusTypeEnum.DARKNESS)
                {
                    BadStatePrefab rouBad = badStates.Where(b => b.stateEnum == StatusTypeEnum.DARKNESS).FirstOrDefault();
                    if (rouBad != null && rouBad.prefabs.Count > 0 && rouBad.prefabs[0] != null)
                    {
                        if (!characterControl.isEnemy)
                            badStateDarkness.EnableImmediately(0);
                        else
                            rouBad.prefabs[3].EnableImmediately(0);
                    }
                    break;
                }
            }
        }

        // Sealed
        if (isSealed && rouSkill.skill.skillStatus.Count > 0)
        {
            // The sealed sound plays 0.3 s later, and the SEALED prefab for this side plays at
            // once.
            for (int i = 0; i < rouSkill.skill.skillStatus.Count; i++)
            {
                StatusTypeEnum state = rouSkill.skill.skillStatus [i];
                if (state == StatusTypeEnum.SEALED)
                {
                    BadStatePrefab rouBad = badStates.Where(b => b.stateEnum == StatusTypeEnum.SEALED).FirstOrDefault();
                    if (rouBad != null && rouBad.prefabs.Count > 0 && rouBad.prefabs[0] != null)
                    {
                        Run.After(0.3f, () => { soundSealed.Play(); });
                        if (!characterControl.isEnemy)
                            rouBad.prefabs[0].EnableImmediately(0);
                        else
                            rouBad.prefabs[1].EnableImmediately(0);
                    }
                    break;
                }
            }
        }

        // When update is false, result is null and only the mero effects play.
        // Mero points turn the landed skill into a skip.
        if (listMero.Contains(point) && (result == null || !result.isSkip))
        {
            // The landed skill is reported as a skip, and isMeroSkip sets it apart from the plain
            // isSkip that ForceSkip sets.
            if (update)
            {
                result.isMeroSkip = true;
                result.isSkip = true;
            }

            // The stop sound is skipped when the landed skill is a miss.
            if (SoundManager._Instance != null && !rouSkill.skill.masterSkill.IsMiss)
            {
                SoundManager._Instance.PlaySFX(SoundTypeEnum.ROULETTE_STOP);
            }

            // start sfx on mero
            RunUtils.AddTo(Run.After(1f, () => { soundMeroMero.Play(); }));
            // The callbacks wait for EffectMero's one-second pause, so on a marked slot OnResult
            // arrives about a second later than usual.
            StartCoroutine(EffectMero(() =>
            {
                if (OnForceStop != null && update)
                {
                    var tmp = OnForceStop;
                    OnForceStop = null;
                    tmp();
                }

                if (OnResult != null && update)
                {
                    var tmp = OnResult;
                    OnResult = null;
                    tmp(result);
                }
            }));
        }
        else
        {
            if (OnForceStop != null && update)
            {
                var tmp = OnForceStop;
                OnForceStop = null;
                tmp();
            }

            if (OnResult != null && update)
            {
                var tmp = OnResult;
                OnResult = null;
                if (SoundManager._Instance != null && !result.skill.masterSkill.IsMiss)
                {
                    // On this path the stop sound is deferred by one frame, while the result
                    // callback runs immediately.
                    Utils.AfterOneFrame(() =>
                    {
                        SoundManager._Instance.PlaySFX(SoundTypeEnum.ROULETTE_STOP);
                    });
                }

                tmp(result);
            }
        }
    }

    /// <summary>
    /// Steps the pointer slipPoint slots forward with a lengthening wait. The first wait is 1/24 s,
    /// or 0.3 s when there is only one step, and each later wait grows by (0.5 - 1/24) / slipPoint.
    /// For 3 steps the waits are about 0.042, 0.194 and 0.347 s. Slots wrap from 23 to 0, and angle
    /// snaps to the final slot's start.
    /// </summary>
    private IEnumerator SlipEffect(int slipPoint, System.Action callback)
    {
        soundSlip.Play();
        waitStop = true;
        var min = (1000f / 24) / 1000;
        var max = 0.5f;
        var alpha = ((max - min) / slipPoint);
        var beta = min;
        if (slipPoint == 1)
        {
            beta = 0.3f;
        }

        for (var i = 0; i < slipPoint; i++)
        {
            yield return new WaitForSeconds(beta);
            beta += alpha;
            point++;
            if (point > 23)
            {
                point = point - 24;
            }

            UpdateUI();
        }

        angle = point * ((360f / 24));
        callback();
    }

    /// <summary>
    /// Ends the current run at once and reports the present slot as a skip; it does nothing when
    /// runs is empty. Unlike ForceStopUpdate, it applies no slip, status effects or mero check.
    /// </summary>
    public void ForceSkip()
    {
        if (runs.Count > 0)
        {
            if (runs [0].type == RouletteRun.RunType.RUN ||
                runs [0].type == RouletteRun.RunType.FROM ||
                runs [0].type == RouletteRun.RunType.TO)
            {
                runs.Clear();
                var result = GenTurnResult();
                result.isSkip = true;
                if (OnForceStop != null)
                {
                    var tmp = OnForceStop;
                    OnForceStop = null;
                    tmp();
                }

                if (OnResult != null)
                {
                    var tmp = OnResult;
                    OnResult = null;
                    if (SoundManager._Instance != null &&
                        !result.skill.masterSkill.IsMiss)
                    {
                        SoundManager._Instance.PlaySFX(SoundTypeEnum.ROULETTE_STOP);
                    }

                    tmp(result);
                }
            }
        }
    }

    /// <summary>
    /// Queues a timed FROM run of a degrees. Without a positive d, the duration follows Duration;
    /// for example, 720 degrees at speed 1 takes 2 s. iBadState true refreshes the statuses and
    /// resets roundCount, while false clears them all.
    /// </summary>
    public void Active(float a, float d = -1f, bool iBadState = true)
    {
        if (d <= 0f)
            d = (a / 360) * speed;
        Active(RouletteRun.From(a, d), iBadState, true, false);
    }

    /// <summary>
    /// Seconds needed to turn a degrees at the current speed; for example, 180 degrees at speed 1
    /// takes 0.5.
    /// </summary>
    public float Duration(float a)
    {
        return (a / 360) * speed;
    }

    /// <summary>
    /// With true, hides the pointer and wipes every status visual and flag. The wipe runs once
    /// until UpdateBadState re-arms clearBadState. With false, shows the pointer and reapplies the
    /// statuses while keeping roundCount and the poison ticks.
    /// </summary>
    public void ActiveSpecialSkill(bool active)
    {
        if (active)
        {
            goDot.SetActive(false);
            if (clearBadState)
            {
                for (var i = 0; i < skillsIns.Count; i++)
                {
                    var skill = skillsIns [i];
                    if (skill.XDarkness.playFx != null)
                    {
                        skill.XDarkness.ActiveObjIns(false);
                    }

                    if (skill.XSeal.playFx != null)
                    {
                        skill.XSeal.ActiveObjIns(false);
                    }

                    for (var j = 0; j < skill.badStates.Count; j++)
                    {
                        BadStatePrefab bad = skill.badStates [j];
                        if (bad != null)
                        {
                            // Per-skill prefab lists are indexed by numPoint, so a 3-slot skill
                            // uses prefab 3. The Count check skips sizes that have no prefab.
                            if (bad.stateEnum == StatusTypeEnum.PARALYSED && bad.prefabs.Count > skill.skill.numPoint)
                                bad.prefabs [skill.skill.numPoint].ActiveObjIns(false);
                        }
                    }

                    if (skill.skill.skillStatus.Count > 0)
                    {
                        for (var j = 0; j < skill.badStates.Count; j++)
                        {
                            BadStatePrefab bad = skill.badStates [j];
                            if (bad.stateEnum == StatusTypeEnum.FREEZED && bad.prefabs.Count > skill.skill.numPoint)
                                bad.prefabs [skill.skill.numPoint].ActiveObjIns(false);
                        }
                    }
                }

                // Darkness overlays of every level are destroyed, whichever one was active.
                var darkness = newDarkness.GetComponent<AttachPrefab>();
                if (darkness != null)
                    darkness.DestroyObjIns();
                var darkness50 = newDarkness50.GetComponent<AttachPrefab>();
                if (darkness50 != null)
                    darkness50.DestroyObjIns();
                var darkness150 = newDarkness150.GetComponent<AttachPrefab>();
                if (darkness150 != null)
                    darkness150.DestroyObjIns();
                badStateSleep.DestroyObjIns();
                // Puts the base slots back if sleep slots had replaced them.
                SetupAwake();
                timeEffectChao = 0;
                isChao = false;
                badStateDarkness.DestroyObjIns();
                meroMero.DestroyObjIns();
                listMero.Clear();
                isHaste = false;
                isPoison = false;
                isBurn = false;
                isSlip = false;
                isFrozen = false;
                isParalysis = false;
                isSleep = false;
                isSealed = false;
                isDarkness = false;
                for (int j = 0; j < badStates.Count; j++)
                {
                    BadStatePrefab bad = badStates [j];
                    bad.icon.SetActive(false);
                }

                listBadStateIcon.Clear();
                clearBadState = false;
            }
        }
        else
        {
            goDot.SetActive(true);
            UpdateBadState(false);
        }
    }

    /// <summary>
    /// Either refreshes the statuses or performs the one-time full clear, then always appends the
    /// run behind any runs already queued.
    /// </summary>
    public void Active(RouletteRun _run, bool iBadState = false, bool resetSpeed = true, bool fever = false)
    {
        if (iBadState)
        {
            UpdateBadState();
        }
        else
        {
            // resetSpeed restores the baseline only on the clearing path; on the refresh path
            // UpdateBadState decides the speed.
            if (resetSpeed)
                speed = preSpeed;
            if (clearBadState)
            {
                for (var i = 0; i < skillsIns.Count; i++)
                {
                    var skill = skillsIns[i];
                    if (skill.XDarkness.playFx != null)
                    {
                        skill.XDarkness.ActiveObjIns(false);
                    }

                    if (skill.XSeal.playFx != null)
                    {
                        skill.XSeal.ActiveObjIns(false);
                    }

                    for (var j = 0; j < skill.badStates.Count; j++)
                    {
                        BadStatePrefab bad = skill.badStates [j];
                        if (bad != null)
                        {
                            if (bad.stateEnum == StatusTypeEnum.PARALYSED && bad.prefabs.Count > skill.skill.numPoint)
                                bad.prefabs [skill.skill.numPoint].ActiveObjIns(false);
                        }
                    }

                    if (skill.skill.skillStatus.Count > 0)
                    {
                        for (var j = 0; j < skill.badStates.Count; j++)
                        {
                            BadStatePrefab bad = skill.badStates [j];
                            if (bad.stateEnum == StatusTypeEnum.FREEZED && bad.prefabs.Count > skill.skill.numPoint)
                                bad.prefabs [skill.skill.numPoint].ActiveObjIns(false);
                        }
                    }
                }

                var darkness = newDarkness.GetComponent<AttachPrefab>();
                if (darkness != null)
                    darkness.DestroyObjIns();
                var darkness50 = newDarkness50.GetComponent<AttachPrefab>();
                if (darkness50 != null)
                    darkness50.DestroyObjIns();
                var darkness150 = newDarkness150.GetComponent<AttachPrefab>();
                if (darkness150 != null)
                    darkness150.DestroyObjIns();
                badStateSleep.DestroyObjIns();
                SetupAwake();
                timeEffectChao = 0;
                isChao = false;
                // Outside fever, each slot returns to its plain look with the now-cleared flags;
                // in fever, each slot gets its fever look.
                if (!fever)
                {
                    for (var i = 0; i < skillsIns.Count; i++)
                    {
                        SkillOfPoint(skillsIns [i].skill.startPoint).Active(false, isChao, isSealed);
                    }
                }
                else
                {
                    for (var i = 0; i < skillsIns.Count; i++)
                    {
                        var skill = skillsIns [i];
                        var p = skill.skill.startPoint;
                        SkillOfPoint(p).ActiveFever();
                    }
                }

                badStateDarkness.DestroyObjIns();
                meroMero.DestroyObjIns();
                listMero.Clear();
                isHaste = false;
                isPoison = false;
                isBurn = false;
                isSlip = false;
                isFrozen = false;
                isParalysis = false;
                isSleep = false;
                isSealed = false;
                isDarkness = false;
                for (int j = 0; j < badStates.Count; j++)
                {
                    BadStatePrefab bad = badStates [j];
                    bad.icon.SetActive(false);
                }

                listBadStateIcon.Clear();
                clearBadState = false;
            }
        }

        runs.Add(_run);
    }

    /// <summary>
    /// Shows the pointer and appends an endless RUN with fever visuals, clearing statuses if they
    /// have not already been cleared.
    /// </summary>
    public void FeverActive(bool resetSpeed)
    {
        goDot.SetActive(true);
        Active(RouletteRun.Run(), false, resetSpeed, true);
    }

    /// <summary>
    /// Context-menu start. Plays the start sound, unlocks info, refreshes statuses (resetting
    /// roundCount and the poison ticks), appends an endless RUN and raises onActive.
    /// </summary>
    [ContextMenu("Active")]
    public void Active()
    {
        SoundManager._Instance.PlaySFX(SoundTypeEnum.ROULETTE_START);
        LockShow = false;
        if (characterControl != null && Ref.Battle().model.IsShowInfo && !characterControl.isEnemy)
            ShowInfo(false, 1);
        UpdateBadState();
        runs.Add(RouletteRun.Run());
        onActive?.Invoke();
    }

    /// <summary>
    /// Replaces the queue with one timed run of a degrees. d is worked out from speed before
    /// UpdateBadState, so a speed change made by the refresh, such as sleep, does not alter this
    /// run's duration.
    /// </summary>
    public void RunAuto(float a, float d = -1f)
    {
        if (d <= 0f)
            d = (a / 360) * speed;
        UpdateBadState();
        runs.Clear();
        runs.Add(RouletteRun.From(a, d));
        onActive?.Invoke();
    }

    /// <summary>
    /// Turns forward circle full laps plus the distance from point to target. From slot 5 to slot 2
    /// with circle 2, that is 48 + 2 - 5 = 45 slots, or 675 degrees.
    /// </summary>
    public void RunAuto(int target, int circle)
    {
        var dis = circle * 24 + target - point;
        RunAuto(dis * 15);
        SoundManager._Instance.PlaySFX(SoundTypeEnum.ROULETTE_START);
    }
    
    /// <summary>
    /// Same as RunAuto(target, circle), but it also unlocks info and reopens it for the player if
    /// the battle model had it showing.
    /// </summary>
    public void RunAutoBot(int target, int circle)
    {
        LockShow = false;
        if (characterControl != null && Ref.Battle().model.IsShowInfo && !characterControl.isEnemy)
            ShowInfo(false, 1);
        var dis = circle * 24 + target - point;
        RunAuto(dis * 15);
        SoundManager._Instance.PlaySFX(SoundTypeEnum.ROULETTE_START);
    }

    /// <summary>
    /// Same distance rule, but statuses are left untouched and the pointer is shown. The duration
    /// uses the current speed.
    /// </summary>
    public void RunAutoNoneBadState(int target, int circle)
    {
        goDot.SetActive(true);
        var dis = circle * 24 + target - point;
        var angels = dis * 15;
        var time = (angels / 360f) * speed;
        runs.Clear();
        runs.Add(RouletteRun.From(angels, time));
        onActive?.Invoke();
    }

    #endregion

    /// <summary>
    /// Destroys every child under the three darkness holders right away.
    /// </summary>
    public void ClearDarkness()
    {
        // DestroyImmediate removes the child from the list at once, so children are taken from
        // the last index down.
        for (var i = newDarkness.transform.childCount - 1; i >= 0; --i)
        {
            var prefab = newDarkness.transform.GetChild(i).gameObject;
            DestroyImmediate(prefab);
        }

        for (var i = newDarkness50.transform.childCount - 1; i >= 0; --i)
        {
            var prefab = newDarkness50.transform.GetChild(i).gameObject;
            DestroyImmediate(prefab);
        }

        for (var i = newDarkness150.transform.childCount - 1; i >= 0; --i)
        {
            var prefab = newDarkness150.transform.GetChild(i).gameObject;
            DestroyImmediate(prefab);
        }
    }

    /// <summary>
    /// When a playFx instance already exists it is toggled. Otherwise a new one is created only
    /// when active is true, so deactivating before anything exists does nothing.
    /// </summary>
    public void ActiveDarkness(bool active, DarknessLevel darknessLV)
    {
        AttachPrefab darkness = null;
        if (darknessLV == DarknessLevel.LEVEL_1)
        {
            darkness = newDarkness50.GetComponent<AttachPrefab>();
        }
        else if (darknessLV == DarknessLevel.LEVEL_2)
        {
            darkness = newDarkness.GetComponent<AttachPrefab>();
        }
        else
        {
            darkness = newDarkness150.GetComponent<AttachPrefab>();
        }

        if (darkness.playFx != null)
            darkness.ActiveObjIns(active);
        else if (active)
            darkness.EnableImmediately(0);
    }

    /// <summary>
    /// Re-reads the character's statuses into the flags and visuals for a new spin. For each
    /// badStates entry with a matching status, it adds the icon and applies the status; for entries
    /// without one, it undoes that status. It then re-derives paralysis and freeze from the skills'
    /// own skillStatus, and while sleep holds it forces the other flags off.
    /// </summary>
    public void UpdateBadState(bool isResetRoundCount = true)
    {
        clearBadState = true;
        goDot.SetActive(true);
        // New wobble amplitude and phase on every refresh.
        deltaChao = UnityEngine.Random.Range(240f, 320f);
        timeChao = 0f;
        if (isResetRoundCount)
        {
            roundCount = 0;
            listPoisonEffect.Clear();
        }

        // Line sprites start white. Darkness turns them black and chaotic turns them blue, and
        // whichever of these statuses comes later in badStates decides the final colour.
        var srs = goLineInSite.GetComponentsInChildren<SpriteRenderer>();
        for (var i = 0; i < srs.Length; i++)
            srs[i].color = Color.white;

        waitStop = false;
        indexShowIcon = 0;
        timeShowIcon = 0f;
        listBadStateIcon.Clear();
        isSleep = false;
        for (int i = 0; i < badStates.Count; i++)
        {
            BadStatePrefab badStatue = badStates[i];
            var state = character.StatusList.FirstOrDefault(status =>
                status.masterStateEffect.StatusType == badStatue.stateEnum);
            if (state != null)
            {
                listBadStateIcon.Add(badStatue.icon);
                if (state.masterStateEffect.StatusType == StatusTypeEnum.DARKNESS)
                {
                    goDot.SetActive(false);
                    for (var j = 0; j < srs.Length; j++)
                        srs[j].color = Color.black;
                    ActiveDarkness(true, state.masterStateEffect.DarknessLevelType);
                    isDarkness = true;
                }

                if (state.masterStateEffect.StatusType == StatusTypeEnum.SEALED)
                {
                    isSealed = true;
                }

                // Sleep sets speed to 0.2 s per lap and replaces the skill slots with sleep slots.
                if (state.masterStateEffect.StatusType == StatusTypeEnum.SLEEP)
                {
                    speed = 0.2f;
                    badStateSleep.CreateSafe();
                    SetupSleepSkills(state.masterStateEffect);
                    isSleep = true;
                }

                // Reset for every present status, so the colour cycle restarts on each refresh.
                timeEffectChao = 0f;
                if (state.masterStateEffect.StatusType == StatusTypeEnum.CHAOTIC)
                {
                    isChao = true;
                    speedChao = RandChaoSpeed();
                    for (var j = 0; j < srs.Length; j++)
                        srs[j].color = Color.blue;
                }

                if (state.masterStateEffect.StatusType == StatusTypeEnum.HASTE)
                {
                    isHaste = true;
                }

                if (state.masterStateEffect.StatusType == StatusTypeEnum.POISONED)
                {
                    isPoison = true;
                }

                if (state.masterStateEffect.StatusType == StatusTypeEnum.BURNED)
                {
                    isBurn = true;
                }

                if (state.masterStateEffect.StatusType == StatusTypeEnum.SLIP)
                {
                    isSlip = true;
                }

                // Markers are rebuilt from scratch so repeated refreshes do not stack them. Each
                // effectedPoint gets one marker at PositionOf and one entry in listMero.
                if (state.masterStateEffect.StatusType == StatusTypeEnum.MERO_MERO)
                {
                    meroMero.DestroyObjIns();
                    listMero.Clear();
                    for (var j = 0; j < state.effectedPoint.Count; j++)
                    {
                        var mero = meroMero.Create();
                        mero.transform.position = PositionOf(state.effectedPoint[j]);
                        listMero.Add(state.effectedPoint[j]);
                    }
                }
            }
            else
            {
                badStatue.icon.SetActive(false);
                // Sleep is gone, so restore the baseline speed, remove the sleep visuals and put
                // the base slots back.
                if (badStatue.stateEnum == StatusTypeEnum.SLEEP)
                {
                    isSleep = false;
                    speed = preSpeed;
                    badStateSleep.DestroyObjIns();
                    SetupAwake();
                }

                if (badStatue.stateEnum == StatusTypeEnum.CHAOTIC)
                {
                    timeEffectChao = 0f;
                    isChao = false;
                }

                if (badStatue.stateEnum == StatusTypeEnum.DARKNESS)
                {
                    badStateDarkness.DestroyObjIns();
                    if (newDarkness.transform.childCount > 0)
                    {
                        ActiveDarkness(false, DarknessLevel.LEVEL_2);
                    }

                    if (newDarkness50.transform.childCount > 0)
                    {
                        ActiveDarkness(false, DarknessLevel.LEVEL_1);
                    }

                    if (newDarkness150.transform.childCount > 0)
                    {
                        ActiveDarkness(false, DarknessLevel.LEVEL_3);
                    }

                    isDarkness = false;
                }

                if (badStatue.stateEnum == StatusTypeEnum.SEALED)
                {
                    isSealed = false;
                }

                if (badStatue.stateEnum == StatusTypeEnum.MERO_MERO)
                {
                    meroMero.DestroyObjIns();
                    listMero.Clear();
                }

                if (badStatue.stateEnum == StatusTypeEnum.HASTE)
                {
                    isHaste = false;
                }

                if (badStatue.stateEnum == StatusTypeEnum.POISONED)
                {
                    isPoison = false;
                }

                if (badStatue.stateEnum == StatusTypeEnum.BURNED)
                {
                    isBurn = false;
                }

                if (badStatue.stateEnum == StatusTypeEnum.SLIP)
                {
                    isSlip = false;
                }
            }

            // Paralysis and freeze are recomputed from the skill statuses on every pass of the
            // outer loop. This block and the sleep reset below run once per badStates entry, so
            // the values from the last pass stand.
            isFrozen = false;
            isParalysis = false;
            for (var si = 0; si < skillsIns.Count; si++)
            {
                var skill = skillsIns[si];
                var active = false;
                for (var sti = 0; sti < skill.badStates.Count; sti++)
                {
                    var bad = skill.badStates[sti];
                    if (bad.stateEnum == StatusTypeEnum.PARALYSED)
                    {
                        // The prefab index numPoint matches the skill's size. Markers are removed
                        // first and re-enabled below if still needed.
                        bad.prefabs[skill.skill.numPoint].DestroyObjIns();
                    }
                }

                skill.XDarkness.ActiveObjIns(false);
                skill.XSeal.ActiveObjIns(false);
                if (skill.skill.skillStatus.Count > 0)
                {
                    for (int j = 0; j < skill.skill.skillStatus.Count; j++)
                    {
                        StatusTypeEnum character = skill.skill.skillStatus[j];
                        if (character == StatusTypeEnum.PARALYSED)
                        {
                            isParalysis = true;
                            for (var sti = 0; sti < skill.badStates.Count; sti++)
                            {
                                var bad = skill.badStates[sti];
                                if (bad.stateEnum == StatusTypeEnum.PARALYSED)
                                {
                                    bad.prefabs[skill.skill.numPoint].EnableImmediately(0);
                                }
                            }
                        }

                        if (character == StatusTypeEnum.FREEZED)
                        {
                            isFrozen = true;
                            active = true;
                            for (var sti = 0; sti < skill.badStates.Count; sti++)
                            {
                                var bad = skill.badStates[sti];
                                if (bad.stateEnum == StatusTypeEnum.FREEZED)
                                {
                                    if (bad.prefabs[skill.skill.numPoint].playFx != null)
                                    {
                                        bad.prefabs[skill.skill.numPoint].ActiveObjIns(true);
                                    }
                                    else
                                    {
                                        bad.prefabs[skill.skill.numPoint].EnableImmediately(0);
                                    }
                                }
                            }
                        }

                        if (character == StatusTypeEnum.DARKNESS)
                        {
                            if (skill.XDarkness.playFx == null)
                            {
                                skill.XDarkness.EnableImmediately(0);
                            }

                            if (skill.XDarkness.playFx != null)
                            {
                                skill.XDarkness.ActiveObjIns(true);
                            }
                        }

                        if (isSealed && character == StatusTypeEnum.SEALED)
                        {
                            if (skill.XSeal.playFx == null)
                            {
                                skill.XSeal.EnableImmediately(0);
                            }

                            if (skill.XSeal.playFx != null)
                            {
                                skill.XSeal.ActiveObjIns(true);
                            }
                        }
                    }
                }

                // Reapplies the slot's coop look with the current chaotic and sealed flags.
                SkillOfPoint(skill.skill.startPoint).Active(skill.isCoop, isChao, isSealed);

                // Freeze markers are destroyed for skills that do not carry FREEZED.
                if (!active)
                {
                    for (var sti = 0; sti < skill.badStates.Count; sti++)
                    {
                        var bad = skill.badStates[sti];
                        if (bad.stateEnum == StatusTypeEnum.FREEZED)
                        {
                            bad.prefabs[skill.skill.numPoint].DestroyObjIns();
                        }
                    }
                }
            }

            // This runs at the end of every pass, so once SLEEP has been met, flags set by entries
            // both before and after it are cleared again. Sleep therefore overrides the other
            // statuses whatever their order in badStates.
            if (isSleep)
            {
                isHaste = false;
                isPoison = false;
                isBurn = false;
                isSlip = false;
                isFrozen = false;
                isParalysis = false;
                isChao = false;
                isSealed = false;
                isDarkness = false;
                badStateDarkness.DestroyObjIns();
                meroMero.DestroyObjIns();
                listMero.Clear();
            }

            // PARALYSED and FREEZED icons follow the skill-derived flags rather than the
            // character's status, and they join the icon rotation only when set.
            if (badStatue.stateEnum == StatusTypeEnum.PARALYSED)
            {
                badStatue.icon.SetActive(isParalysis);
                if (isParalysis) listBadStateIcon.Add(badStatue.icon);
            }
            else if (badStatue.stateEnum == StatusTypeEnum.FREEZED)
            {
                badStatue.icon.SetActive(isFrozen);
                if (isFrozen) listBadStateIcon.Add(badStatue.icon);
            }
        }
    }

    /// <summary>
    /// First status of the given type on the character, or null.
    /// </summary>
    private State GetState(StatusTypeEnum state)
    {
        return character.StatusList.FirstOrDefault(status => status.masterStateEffect.StatusType == state);
    }

    /// <summary>
    /// Draws a seconds-per-lap value between MinSpeed/100 and MaxSpeed/100 of the CHAOTIC status;
    /// for example, 50 and 150 give 0.5 to 1.5. The status must be on the character, because
    /// GetState returns null otherwise.
    /// </summary>
    private float RandChaoSpeed()
    {
        AppData.MasterStateEffect masterStateEffect = GetState(StatusTypeEnum.CHAOTIC).masterStateEffect;
        var minChao = masterStateEffect.MinSpeed / 100f;
        var maxChao = masterStateEffect.MaxSpeed / 100f;
        return UnityEngine.Random.Range(minChao, maxChao);
    }

    /// <summary>
    /// Jumps to slot p and drops both the queue and OnResult. Unless isSkip is set,
    /// ForceStopUpdate(false) then plays the landing sounds and effects without producing a result.
    /// </summary>
    public void ForceStop(int p, bool isSkip = false)
    {
        runs.Clear();
        point = p;
        OnResult = null;
        UpdateUI();
        if (!isSkip)
            ForceStopUpdate(false);
    }

    /// <summary>
    /// When set, the next successful Stop also resolves the result locally through ForceStop, and
    /// the flag is cleared there.
    /// </summary>
    public bool ForceStopTrigger
    {
        get;
        set;
    }

    /// <summary>
    /// Only an endless RUN at the head of the queue can be stopped. The pointer stays on its
    /// current slot, and SendData reports that slot.
    /// </summary>
    [ContextMenu("Stop")]
    public void Stop()
    {
        if (runs.Count > 0 && runs[0].type == RouletteRun.RunType.RUN)
        {
            runs.Clear();
            UpdateUI();
            SendData();

            if (ForceStopTrigger)
            {
                ForceStopTrigger = false;
                ForceStop();
            }
        }
    }

    /// <summary>
    /// While true, Update skips all movement, lap counting and icon rotation.
    /// </summary>
    private bool pause;

    public void Pause(bool pause)
    {
        this.pause = pause;
    }

    /// <summary>
    /// Raised after a spin is queued by Active(), RunAuto and RunAutoNoneBadState.
    /// </summary>
    public System.Action onActive;
    #region TEST

    /// <summary>
    /// Last slot focused by UpdateUI or ShowCoop.
    /// </summary>
    public RouletteSkill skillFocus;

    #endregion

    #region SET UP

    /// <summary>
    /// SET AVATAR
    /// </summary>
    /// <param name="sprite"></param>
    public void SetAvatar(Sprite sprite, TextureData td = null)
    {
        // Any earlier full-MP instance is removed first, and a new one is created only when
        // texture data is given.
        goFullMp.DestroyObjIns();
        if (sprite != null && avatar != null)
            avatar.sprite = sprite;
        if (td != null)
        {
            goFullMp.SetTextureSafe(td);
            goFullMp.Create(true);
        }
    }

    /// <summary>
    /// The overlay is hidden unless true is passed.
    /// </summary>
    public void ActiveFullMp(bool isActive = false)
    {
        if (goFullMp != null && goFullMp.gameObject != null)
            goFullMp.gameObject.SetActive(isActive);
    }

    /// <summary>
    /// SETUP UNIT SKILL
    /// </summary>
    public void CloneSkills(int caption, bool iCoroutine = false)
    {
        // With iCoroutine, one clone is made per frame; otherwise all caption clones are made now.
        if (iCoroutine)
        {
            StartCoroutine(CloneSkillCoroutine(caption));
        }
        else
        {
            for (var i = 0; i < caption; i++)
                CloneSkill();
        }
    }

    private IEnumerator CloneSkillCoroutine(int caption)
    {
        for (var i = 0; i < caption; i++)
        {
            CloneSkill();
            yield return null;
        }
    }

    /// <summary>
    /// Adds a hidden clone at the wheel's centre. SetupSkills later activates it and sets it up.
    /// </summary>
    public void CloneSkill()
    {
        var skill = Instantiate(skillPrefabs, transform.position, Quaternion.identity);
        skill.transform.SetParent(transform, false);
        skill.transform.localPosition = Vector3.zero;
        skillsIns.Add(skill);
        skill.gameObject.SetActive(false);
    }

    /// <summary>
    /// Rebuilds the slots from character.activeSkills. It drops any sleep slots and restores the
    /// base ones, hides every slot, clones extras as needed and lays the skills on consecutive
    /// slots. It then sets up the first activeSkills.Count instances and records them as
    /// baseSkillsIns.
    /// </summary>
    [ContextMenu("SetupRouUnits")]
    public void SetupSkills()
    {
        if (sleepSkillsIns != null && sleepSkillsIns.Count > 0)
        {
            sleepSkillsIns.ForEach(s => GameUtil.DestroyObj(s.gameObject));
            sleepSkillsIns.Clear();
            skillsIns.Clear();
            if (baseSkillsIns != null)
            {
                for (int i = 0; i < baseSkillsIns.Count; i++)
                {
                    var skill = baseSkillsIns[i];
                    if (!skillsIns.Contains(skill))
                    {
                        skillsIns.Add(skill);
                    }

                    if (skill != null && skill.gameObject != null)
                    {
                        skill.gameObject.SetActive(true);
                    }
                }
            }
        }

        // Every slot is hidden first, so instances beyond activeSkills.Count stay hidden.
        for (int i = 0; i < skillsIns.Count; i++)
        {
            RouletteSkill skill = skillsIns [i];
            skill.gameObject.SetActive(false);
        }

        if (skillsIns.Count < character.activeSkills.Count)
        {
            var capt = character.activeSkills.Count - skillsIns.Count;
            CloneSkills(capt);
        }

        // SortSetting writes startPoint on the skill data; for example, numPoint values 3, 5 and 4
        // give starts 0, 3 and 8.
        SortSetting(character.activeSkills);
        baseSkillsIns.Clear();
        for (var i = 0; i < character.activeSkills.Count; i++)
        {
            skillsIns [i].gameObject.SetActive(true);
            var skill = character.activeSkills[i];
            skillsIns [i].SetUp(skill);
            skillsIns [i].ResetBadState();
            baseSkillsIns.Add(skillsIns[i]);
        }

        if (infoHandler != null)
        {
            infoHandler.OnDown = ShowInfo;
        }
    }

    #region INFO

    /// <summary>
    /// Tap handler. It is ignored during the tutorial and on the enemy wheel, and it toggles the
    /// info on the next frame.
    /// </summary>
    public void ShowInfo(PointerEventData data)
    {
        if (TutorialService.IsTutorial())
            return;
        if (characterControl != null && !characterControl.isEnemy)
        {
            StageTutorial.Instance.OnTapSkillInfo();
            Utils.AfterOneFrame(() =>
            {
                ShowInfo(true, 0);
            });
        }
    }

    public bool IsShowInfo;
    public bool LockShow;

    /// <summary>
    /// forceOn 1 shows, -1 hides, and any other value toggles. The call is blocked by LockShow, by
    /// sleep, and during Fever or Coop turns. Showing plays soundInfo once per eligible skill. A
    /// skill's info stays hidden if the skill is a miss, is coop, or carries DARKNESS, CHAOTIC or
    /// SEALED.
    /// </summary>
    public void ShowInfo(bool forceSound = false, int forceOn = 0)
    {
        if (LockShow || isSleep)
            return;
        if (Ref.Battle().model.curTurn.info.type == TurnEnum.Fever ||
            Ref.Battle().model.curTurn.info.type == TurnEnum.Coop)
            return;
        if (forceOn == 1)
        {
            IsShowInfo = true;
        }
        else if (forceOn == -1)
        {
            IsShowInfo = false;
        }
        else
        {
            IsShowInfo = !IsShowInfo;
        }

        if (IsShowInfo)
        {
            forceSound = true;
        }

        // skillsIns is indexed by activeSkills position, which holds after SetupSkills; the sleep
        // guard above keeps this loop off the sleep slots.
        for (var i = 0; i < character.activeSkills.Count; ++i)
        {
            var mask = true;
            for (var j = 0; j < skillsIns[i].skill.skillStatus.Count; j++)
            {
                var state = skillsIns[i].skill.skillStatus[j];
                if (state == StatusTypeEnum.DARKNESS || state == StatusTypeEnum.CHAOTIC || state == StatusTypeEnum.SEALED)
                {
                    mask = false;
                    break;
                }
            }

            if (!skillsIns[i].skill.masterSkill.IsMiss && !skillsIns[i].isCoop && mask)
            {
                if (forceSound)
                {
                    soundInfo.Play();
                }

                skillsIns[i].ShowInfo(IsShowInfo, true);
            }
            else
            {
                skillsIns[i].ShowInfo(false, true);
            }
        }
    }

    #endregion

    /// <summary>
    /// Destroys the sleep slots, puts the base slots back in skillsIns and reassigns consecutive
    /// start slots to activeSkills.
    /// </summary>
    public void SetupAwake()
    {
        if (sleepSkillsIns != null && sleepSkillsIns.Count > 0)
        {
            for (int i = 0; i < sleepSkillsIns.Count; i++)
            {
                sleepSkillsIns[i].gameObject.SetActive(false);
                GameUtil.DestroyObj(sleepSkillsIns[i].gameObject);
            }

            sleepSkillsIns.Clear();
            skillsIns.Clear();
        }

        if (baseSkillsIns != null)
        {
            for (int i = 0; i < baseSkillsIns.Count; i++)
            {
                var skill = baseSkillsIns[i];
                if (!skillsIns.Contains(skill))
                {
                    skillsIns.Add(skill);
                }

                if (skill != null && skill.gameObject != null)
                {
                    skill.gameObject.SetActive(true);
                }
            }
        }

        SortSetting(character.activeSkills);
    }

    /// <summary>
    /// Hides the base slots and builds one new slot per SleepPointList entry, laid out
    /// consecutively by PointNumber; for example, entries of 6, 6 and 12 points start at 0, 6 and
    /// 12. AWAKE entries get WAKEUP and SLEEP entries get SLEEP, while other types keep the default
    /// attribute.
    /// </summary>
    public void SetupSleepSkills(AppData.MasterStateEffect masterStateEffect)
    {
        if (sleepSkillsIns != null && sleepSkillsIns.Count > 0)
        {
            for (int i = 0; i < sleepSkillsIns.Count; i++)
            {
                sleepSkillsIns[i].gameObject.SetActive(false);
                GameUtil.DestroyObj(sleepSkillsIns[i].gameObject);
            }

            sleepSkillsIns.Clear();
        }

        for (var i = 0; i < baseSkillsIns.Count; i++)
        {
            RouletteSkill skill = baseSkillsIns[i];
            skill.gameObject.SetActive(false);
        }

        sleepSkillsIns.Clear();
        skillsIns.Clear();
        var number = masterStateEffect.SleepPointList.Count;
        for (int i = 0; i < number; i++)
        {
            var skill = Instantiate(skillPrefabs, transform.position, Quaternion.identity);
            skill.transform.SetParent(transform, false);
            skill.transform.localPosition = Vector3.zero;
            sleepSkillsIns.Add(skill);
            skillsIns.Add(skill);
            skill.gameObject.SetActive(false);
        }

        // The base skills keep consistent start slots even while they are hidden.
        SortSetting(character.activeSkills);
        var index = 0;
        for (int i = 0; i < number; i++)
        {
            var skill = new Skill();
            skill.startPoint = index;
            skill.name = masterStateEffect.SleepPointList[i].Content;
            skill.numPoint = masterStateEffect.SleepPointList[i].PointNumber;
            skill.masterSkill = new AppData.MasterSkill();
            skill.masterSkill.Title = masterStateEffect.SleepPointList[i].Content;
            index += skill.numPoint;
            if (masterStateEffect.SleepPointList[i].PointType == PointTypeEnum.AWAKE)
            {
                skill.masterSkill.AttributeType = AttributeTypeEnum.WAKEUP;
                skill.attribute = AttributeTypeEnum.WAKEUP;
            }
            else if (masterStateEffect.SleepPointList[i].PointType == PointTypeEnum.SLEEP)
            {
                skill.masterSkill.AttributeType = AttributeTypeEnum.SLEEP;
                skill.attribute = AttributeTypeEnum.SLEEP;
            }

            skillsIns[i].gameObject.SetActive(true);
            skillsIns[i].SetUp(skill);
            skillsIns[i].ResetBadState();
        }
    }

    public void ClearSleepSkills()
    {
    }

    /// <summary>
    /// Assigns consecutive start slots in list order, with each skill taking numPoint slots.
    /// </summary>
    public void SortSetting(List<Skill> skills)
    {
        var index = 0;
        for (var i = 0; i < skills.Count; i++)
        {
            var skill = skills[i];
            skill.startPoint = index;
            index += skill.numPoint;
        }
    }

    /// <summary>
    /// meshBlack is drawn two orders above the other meshes so it covers them.
    /// </summary>
    public void SetSortOrder(int sortingOrder)
    {
        for (var i = 0; i < skillsIns.Count; ++i)
        {
            var skill = skillsIns[i];
            skill.render.meshBlack.meshRender.sortingOrder = sortingOrder + 2;
            skill.render.meshGen.meshRender.sortingOrder = sortingOrder;
            skill.render.meshGenLit.meshRender.sortingOrder = sortingOrder;
            if (skill.render.text.m_TextMeshPro != null)
            {
                skill.render.text.m_TextMeshPro.sortingOrder = sortingOrder;
                if (skill.render.coop)
                {
                    skill.render.coop.m_TextMeshPro.sortingOrder = sortingOrder;
                }
            }
        }
    }

    /// <summary>
    /// Hiding the wheel also hides the full-MP overlay.
    /// </summary>
    public void Show(bool isShow = true)
    {
        gameObject.ActiveObject(isShow);
        if (!isShow)
            goFullMp.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hiding moves the wheel 4000 units down instead of deactivating it, so the object stays
    /// active. Showing activates it if needed.
    /// </summary>
    public void ShowFever(bool isShow = true)
    {
        if (isShow)
            gameObject.SetActiveIfNot(true);
        transform.localPosition = isShow ? Vector3.zero : Vector3.down * 4000;
    }

    /// <summary>
    /// Moves the wheel back to the centre and deactivates it.
    /// </summary>
    public void ResetFever()
    {
        transform.localPosition = Vector3.zero;
        gameObject.SetActiveIfNot(false);
    }

    /// <summary>
    /// black tints the coop images gray, and forceWhite keeps the focus images white. meshBlack
    /// covers a slot when it is focused and forceWhite is false, or when it is not focused and
    /// black is true. With black true and forceWhite false, every slot is covered.
    /// </summary>
    public void ShowBlack(bool black = true, bool forceWhite = false, bool avatarWhite = true)
    {
        var c = black ? Color.gray : Color.white;
        var colorForce = forceWhite ? Color.white : Color.gray;
        goCoopBlack.Where(img => img != null).ToList()
            .ForEach(img => img.color = c);
        goCoopBlackFocus.Where(img => img != null).ToList()
            .ForEach(img => img.color = colorForce);
        for (var inx = 0; inx < skillsIns.Count; ++inx)
        {
            var skill = skillsIns[inx];
            if (!skill.gameObject.activeSelf)
                continue;
            var inde = skill.skill.startPoint;
            var toIndex = inde + skill.skill.numPoint;
            var forcus = point < toIndex && point >= inde;
            skill.render.meshBlack.gameObject.SetActiveIfNot(true);
            skill.render.meshBlack.meshRender.enabled = forcus && !forceWhite || !forcus && black;
        }

        avatar.color = avatarWhite ? Color.white : Color.gray;
    }


    /// <summary>
    /// Picks a random angle, rotates the dot to its slot and hides it. The local point shadows the
    /// field, so the field stays unchanged. Every slot loses focus, and skillFocus ends on the last
    /// active slot.
    /// </summary>
    public void ShowCoop()
    {
        angle = UnityEngine.Random.Range(0, 360);
        int point = (int) (angle / 15f);
        if (goDot != null)
        {
            goDot.transform.localEulerAngles = new Vector3(0, 0, -point * 15f);
            goDot.SetActive(false);
        }

        if (skillsIns == null)
            return;
        for (var i = 0; i < skillsIns.Count; i++)
        {
            var skill = skillsIns [i];
            var goSkill = skill.gameObject;
            if (goSkill == null || !goSkill.activeSelf)
                continue;
            skill.Forcus(false);
            skillFocus = skill;
        }
    }

    #endregion

    /// <summary>
    /// Plain data holder for a slot, round count, skip flag and target string.
    /// </summary>
    public struct RouletteActionData
    {
        public int pointAction;
        public int roundCount;
        public bool isSkip;
        public string target;
    }

    /// <summary>
    /// Outcome passed to OnResult. The idx fields stay -1 unless GenTurnResult sets them.
    /// </summary>
    [Serializable]
    public class Result
    {
        public int idxStop = -1;
        public int idxStopAt = -1;
        public Skill skill;
        public bool isCoop = false;
        public string name;
        public List<EffectResult> listPoisonEffect = new List<EffectResult>();
        public bool isSkip = false;
        /// <summary>
        /// Set together with isSkip when the landed slot is in listMero.
        /// </summary>
        public bool isMeroSkip = false;
    }
}
