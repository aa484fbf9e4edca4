/*
 * Runs scripted lessons during the early stages of a battle. CheckActiveTutorial and
 * ActiveSkillMonster check the stage and wave, lock parts of the battle UI, and store the visible
 * step of a lesson in one of the callback fields. The battle code later calls a public hook such
 * as ShowPlayerRoulette, OnTapSkillInfo, ItemPopup, OnPickTarget or BeforeSpecialAction; the hook
 * runs the stored step, which shows arrows, text and dialogs and unlocks the UI when the player
 * acts. Other steps are wired through named TutorialEvent notifications, which trim wave lists,
 * fix turn order and force skills or targets. When a lesson completes, it is marked finished
 * through TutorialService. PreActiveTutorial must register before the wave list is built, and
 * ClearAllAction drops any step still pending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AppData;
using UnityEngine;
using Battle;
using BriteLix;

/// <summary>
/// ステージチュートリアル.
/// </summary>
public class StageTutorial : Singleton<StageTutorial>
{
    private const int NORMAL_TIME_SCALE = 1;
    private const int PAUSE_TIME_SCALE = 0;

    /// <summary>
    /// One-shot pick handler: OnPickTarget calls it with the picked monster and then sets it back
    /// to null.
    /// </summary>
    private Action<Battle.GameMonster> triggerPickTarget;
    /// <summary>
    /// Lasting pick handler: OnPickTarget calls it on every pick and does not clear it.
    /// ActiveTargetEnemy sets it, and the handler clears itself once the wanted monster is picked.
    /// </summary>
    private Action<Battle.GameMonster> onPickTarget;
    /// <summary>
    /// Set inside the roulette step of ActiveSkillInfo. OnTapSkillInfo runs it once and then clears
    /// it.
    /// </summary>
    private Action triggerTapSkillInfo;
    /// <summary>
    /// Runs on every ShowPlayerRoulette call before the one-shot trigger. Only ClearAllAction
    /// resets it.
    /// </summary>
    private Action onShowPlayerRoulette;
    /// <summary>
    /// Holds the visible step of the most recently armed lesson. Arming a second lesson before the
    /// roulette shows overwrites the first, and ShowPlayerRoulette runs and clears it.
    /// </summary>
    private Action triggerShowRoulette;
    /// <summary>
    /// Receives the battle's continuation, which it must call itself. ActiveItemImmediate sets it,
    /// and ItemPopup runs it once and clears it.
    /// </summary>
    private Action<Action> triggerItemPopup;
    /// <summary>
    /// Run and then cleared by OnNextTurn.
    /// </summary>
    private Action triggerNextTurn;
    /// <summary>
    /// Set by EnemySpecial2. BeforeSpecialAction hands it the continuation of the enemy special
    /// action, and the handler calls that continuation after both message boxes close.
    /// </summary>
    private Action<Action> triggerBeforeSpecialAction;
    /// <summary>
    /// Arrow and text of the AUTO lesson are kept in fields so that a repeated roulette step, or
    /// the AUTO click, can destroy the ones created earlier.
    /// </summary>
    private GameObject autoArrow;
    private GameObject autoText;
    /// <summary>
    /// Arrow and text of the alarm lesson. They are fields for the same reason as the AUTO ones:
    /// ActiveAlarmBtn removes old copies before creating new ones.
    /// </summary>
    private GameObject alarmArrow;
    private GameObject alarmText;

    /// <summary>
    /// Exposes the instance held by the Singleton base class.
    /// </summary>
    public static StageTutorial Instance
    {
        get
        {
            return mInstance;
        }
    }

    /// <summary>
    /// Acts only in single-player battles. It edits the wave list in place when CHANGE_WAVE_LIST
    /// fires, so the battle builds its waves from the shortened list.
    /// </summary>
    public void PreActiveTutorial(BattleViewModel battleViewModel)
    {
        if (IsSingle(battleViewModel))
        {
            // The list arrives by reference; Clear and Add change the caller's list and do not
            // make a copy.
            EventNotifier<TutorialEvent>.Inst.ListenOnce("CHANGE_WAVE_LIST", (List<MasterStage.Wave> listWave) =>
            {
                if (TutorialService.IsStage(battleViewModel, 1, 3))
                {
                    if (TutorialService.CanTutorialSpecialSkill_1_3())
                    {
                        // Stage 1-3 keeps only the last wave while the special-skill lesson is
                        // still available. For example, waves [w1,w2,w3] become [w3]. The list
                        // needs at least one wave, because with none the index is -1 and the
                        // indexer throws.
                        var tempWave = listWave[listWave.Count - 1];
                        listWave.Clear();
                        listWave.Add(tempWave);
                    }
                }
                else if (TutorialService.IsStage(battleViewModel, 2, 2))
                {
                    if (!TutorialService.IsFinish(StageTutorialEnum.ITEM_CLOCK))
                    {
                        // Lists with two waves or fewer are left alone. For example, [a,b,c,d]
                        // becomes [a,d], so the first and last waves remain for the heart and
                        // clock item lessons.
                        if (listWave.Count > 2)
                        {
                            var firstWave = listWave[0];
                            var lastWave = listWave[listWave.Count - 1];
                            listWave.Clear();
                            listWave.Add(firstWave);
                            listWave.Add(lastWave);
                        }
                    }
                }
                else if (TutorialService.IsStage(battleViewModel, 2, 3))
                {
                    if (!TutorialService.IsFinish(StageTutorialEnum.FEVER))
                    {
                        // Stage 2-3 keeps only the last wave until the fever lesson is finished,
                        // in the same way as stage 1-3.
                        var lastWave = listWave[listWave.Count - 1];
                        listWave.Clear();
                        listWave.Add(lastWave);
                    }
                }
            });
        }
    }

    /// <summary>
    /// Only the first branch whose stage and battle type match can run, so at most one
    /// stage-specific lesson is armed per call. Stages 1-1 and 1-2 only register the win-screen
    /// reminder while the stage is uncleared; stage 2-4 requires a multiplayer battle.
    /// </summary>
    public void CheckActiveTutorial(Battle.Battle model)
    {
        if (TutorialService.IsStage(model, 1, 1) && IsSingle(model))
        {
            if (!BattleService.IsClearStage(1, 1))
            {
                CheckRemind(StageEnum.STAGE_1_1);
            }
        }
        else if (TutorialService.IsStage(model, 1, 2) && IsSingle(model))
        {
            if (!BattleService.IsClearStage(1, 2))
            {
                CheckRemind(StageEnum.STAGE_1_2);
            }
        }
        else if (TutorialService.IsStage(model, 1, 3) && IsSingle(model))
        {
            if (TutorialService.CanTutorialSpecialSkill_1_3())
            {
                Active_1_3();
            }
        }
        else if (TutorialService.IsStage(model, 2, 1) && IsSingle(model))
        {
            if (!TutorialService.IsFinish(StageTutorialEnum.TARGET_ENEMY))
            {
                Active_2_1();
            }
        }
        else if (TutorialService.IsStage(model, 2, 2) && IsSingle(model))
        {
            if (!TutorialService.IsFinish(StageTutorialEnum.ITEM_CLOCK))
            {
                Active_2_2();
            }
        }
        else if (TutorialService.IsStage(model, 2, 3) && IsSingle(model))
        {
            if (!TutorialService.IsFinish(StageTutorialEnum.FEVER))
            {
                Active_2_3();
            }
        }
        else if (TutorialService.IsStage(model, 2, 4) && IsMulti(model))
        {
            if (!TutorialService.IsFinish(StageTutorialEnum.STAGE_2_4))
            {
                Active_2_4();
            }
        }

        // Runs whichever branch matched above. While the IsNewUser flag is set and stage 2-4 is
        // not cleared, every character's monsterItem is set to null.
        if (this.IsNewUser() && !BattleService.IsClearStage(2, 4))
        {
            model.characters.ForEach(s =>
            {
                s.monsterItem = null;
            });
        }

        // disable special for tutorial
        if (TutorialService.IsStage(model, 1, 1) || TutorialService.IsStage(model, 1, 2))
        {
            // On stages 1-1 and 1-2, while the 1-3 special-skill lesson is still available,
            // DisableSpecialSkill is set on the battle controller at the first ON_START_TURN.
            if (TutorialService.CanTutorialSpecialSkill_1_3())
            {
                EventNotifier<TutorialEvent>.Inst.ListenOnce("ON_START_TURN", () =>
                {
                    Ref.Battle().DisableSpecialSkill = true;
                });
            }
        }

    }

    /// <summary>
    /// Returns the VersionControl flag as is.
    /// </summary>
    private bool IsNewUser()
    {
        return VersionControl.IsApplyPushMissionV2;
    }

    /// <summary>
    /// Nulls all eight callback fields so no armed step can fire later. Spawned GameObjects and
    /// registered event listeners are not touched.
    /// </summary>
    public void ClearAllAction()
    {
        this.triggerPickTarget = null;
        this.onPickTarget = null;
        this.triggerTapSkillInfo = null;
        this.onShowPlayerRoulette = null;
        this.triggerShowRoulette = null;
        this.triggerItemPopup = null;
        this.triggerNextTurn = null;
        this.triggerBeforeSpecialAction = null;
    }

    /// <summary>
    /// The view-model overload compares BattleInfo with SINGLE, just as the model overload below
    /// does.
    /// </summary>
    private bool IsSingle(BattleViewModel battleViewModel)
    {
        return battleViewModel.BattleInfo == BattleType.SINGLE;
    }

    private bool IsSingle(Battle.Battle model)
    {
        return model.BattleInfo == BattleType.SINGLE;
    }

    /// <summary>
    /// The view-model overload reads its isMulti flag, while the model overload compares BattleInfo
    /// with MULTI.
    /// </summary>
    private bool IsMulti(BattleViewModel battleViewModel)
    {
        return battleViewModel.isMulti;
    }

    private bool IsMulti(Battle.Battle model)
    {
        return model.BattleInfo == BattleType.MULTI;
    }

    /// <summary>
    /// Either starts the enemy special lesson, which calls onfinish when its first message box
    /// closes, or calls onfinish at once. In both cases the caller continues through onfinish.
    /// </summary>
    public void CheckEnemySpecialSkill(Action onfinish)
    {
        if (this.IsActive(StageTutorialEnum.ENEMY_SPECIAL_SKILL))
        {
            this.EnemySpecial1(onfinish);
        }
        else
        {
            onfinish.Exec();
        }
    }

    /// <summary>
    /// The stored handler becomes responsible for calling onfinish. The field is cleared only after
    /// the handler returns, so a handler that re-arms the field synchronously is wiped.
    /// </summary>
    public void BeforeSpecialAction(Action onfinish)
    {
        if (this.triggerBeforeSpecialAction != null)
        {
            this.triggerBeforeSpecialAction.Exec(onfinish);
            this.triggerBeforeSpecialAction = null;
        }
        else
        {
            onfinish.Exec();
        }
    }

    /// <summary>
    /// Runs the next-turn callback and then clears it.
    /// </summary>
    public void OnNextTurn()
    {
        this.triggerNextTurn.Exec();
        this.triggerNextTurn = null;
    }

    /// <summary>
    /// Passes finish straight through when the fever lesson is not active, so the fever flow is
    /// never held back.
    /// </summary>
    public void OnActiveFever(Action finish)
    {
        if (this.IsActive(StageTutorialEnum.FEVER))
        {
            this.ActiveFever(finish);
        }
        else
        {
            finish();
        }
    }

    /// <summary>
    /// Shows the fever dialog and, once it closes, calls finish so fever starts. It then adds a
    /// pointing arrow on the roulette button, a stop-button effect that follows side switches, and
    /// cleanup on fever end. FEVER is marked finished only at BEFORE_EXPORT_BATTLE.
    /// </summary>
    private void ActiveFever(Action finish)
    {
        var BattleControl = Ref.Battle();
        // Stops AUTO and disables the AUTO button so the player drives the fever step by hand; the
        // fever-finish handler re-enables it.
        BattleControl.battleUI.StopAutoIfActive(false);
        BattleControl.battleUI.EnableClickAuto(false);
        TutorialService.DialogTutorialA("16034", "モンスター覚醒!ドライブモード突入", "モンスターが覚醒してドライブモードに\n入ったらひたすら連続攻撃をしよう!", (args) =>
        {
            // finish runs before the arrow and handlers are attached, so these hooks are in place
            // once the fever flow resumes.
            finish();
            var playerRoulette = BattleControl.battleUI.playerRoulette;
            var tutoArrow = Utils.AddChild("Battle/Prefabs/TutoFeverArrow", playerRoulette.buttonCanvas);
            tutoArrow.transform.localPosition = new Vector3(0, 95, 0);
            // A negative x scale mirrors the arrow when the roulette sits on the left.
            if (!playerRoulette.IsRight())
            {
                tutoArrow.transform.localScale = new Vector3(-1, 1, 1);
            }

            // Shared by the two lambdas below. It stays null until the stop button is pressed, so
            // OnSwitch calls before that pass null, and SwitchEffect does nothing.
            GameObject buttonEffect = null;
            // Keeps the stop effect mirrored whenever the player moves the roulette to the other
            // side.
            playerRoulette.OnSwitch = (iright) =>
            {
                this.SwitchEffect(buttonEffect, iright);
            };

            playerRoulette.triggerButtonStop = () =>
            {
                tutoArrow.TryDestroy();
                buttonEffect = Utils.AddChild("Battle/Prefabs/FeverStopEffect", playerRoulette.buttonCanvas);
                // Applies the current side at once, so a newly created effect is not left
                // unmirrored on the left.
                playerRoulette.OnSwitch(playerRoulette.IsRight());
            };

            // Removes every fever hook when fever ends. buttonEffect may still be null if stop was
            // never pressed, and TryDestroy is called on it either way.
            BattleControl.feverControl.triggerOnFinish = () =>
            {
                playerRoulette.triggerButtonStop = null;
                tutoArrow.TryDestroy();
                playerRoulette.OnSwitch = null;
                buttonEffect.TryDestroy();
                BattleControl.battleUI.EnableClickAuto(true);
                // Waits for BEFORE_EXPORT_BATTLE to set the finish flag, so it is written just
                // before the battle result is exported.
                EventNotifier<TutorialEvent>.Inst.ListenOnce("BEFORE_EXPORT_BATTLE", () =>
                {
                    TutorialService.SetFinishStage(StageTutorialEnum.FEVER, true);
                });
            };
        });
    }

    /// <summary>
    /// Does nothing for a null effect. Otherwise it finds two child transforms by name, so the
    /// effect prefab must contain both.
    /// </summary>
    private void SwitchEffect(GameObject effect, bool iright)
    {
        if (effect != null)
        {
            var AniPushPush2 = effect.transform.Find("AniPushPush2");
            var AniPushPush3 = effect.transform.Find("AniPushPush3");
          
            // Left side: the root is mirrored, the left child gets scale 50 and the right child
            // 70. Right side: the sizes are swapped to 70 and 50, with different offsets.
            if (!iright)
            {
                effect.transform.localScale = new Vector3(-1, 1, 1);
                AniPushPush2.localScale = new Vector3(50, 50, 1);
                AniPushPush2.localPosition = new Vector3(-75.6f, -119.2f, 0);

                AniPushPush3.localScale = new Vector3(70, 70, 1);
                AniPushPush3.localPosition = new Vector3(112.8f, -120.4f, 0);
            }
            else
            {
                effect.transform.localScale = new Vector3(1, 1, 1);
                AniPushPush2.localPosition = new Vector3(-113.1f, -128, 0);
                AniPushPush2.localScale = new Vector3(70, 70, 1);

                AniPushPush3.localPosition = new Vector3(80.7f, -126.7f, 0);
                AniPushPush3.localScale = new Vector3(50, 50, 1);
            }
        }
    }

    /// <summary>
    /// Same pattern as BeforeSpecialAction: the stored handler receives finish and must call it;
    /// without a handler, finish runs directly.
    /// </summary>
    public void ItemPopup(Action finish)
    {
        if (this.triggerItemPopup != null)
        {
            this.triggerItemPopup(finish);
            this.triggerItemPopup = null;
        }
        else
        {
            finish();
        }
    }

    /// <summary>
    /// Applies only to the unfinished enemy special lesson wave (stage 3-3, wave order 4).
    /// </summary>
    public void OnSetupWave()
    {
        var BattleControl = Ref.Battle();
        if (!TutorialService.IsFinishStage(StageTutorialEnum.ENEMY_SPECIAL_SKILL))
        {
            if (this.IsWaveEnemySpecialSkill())
            {
                var bossControl = TutorialService.GetBoss();
                if (bossControl != null)
                {
                    // The boss turn counter is set to zero and shown on its control, and the turn
                    // order list is emptied, so the model rebuilds it with the changed counter.
                    bossControl.character.CurrentTurnNum = 0;
                    bossControl.UpdateTurnNum();
                    BattleControl.model.sortTurn.Clear();
                }
            }
        }
    }

    /// <summary>
    /// The lasting callback runs first, then the one-shot lesson step, which is cleared so the next
    /// roulette show does not repeat it.
    /// </summary>
    public void ShowPlayerRoulette()
    {
        this.onShowPlayerRoulette.Exec();
        this.triggerShowRoulette.Exec();
        this.triggerShowRoulette = null;
    }

    /// <summary>
    /// Checks lessons in a fixed priority and arms only the first active one. For example, on stage
    /// 1-1 at wave order 2 with SKILL_INFO unfinished, SKILL_INFO wins and the roulette left/right
    /// lesson waits.
    /// </summary>
    public void ActiveSkillMonster()
    {
        if (this.IsActive(StageTutorialEnum.SKILL_INFO))
        {
            this.ActiveSkillInfo();
        }
        else if (this.IsActive(StageTutorialEnum.ROULETTE_LEFT_RIGHT))
        {
            this.ActiveSwitchRoulette();
        }
        else if (this.IsActive(StageTutorialEnum.AUTO))
        {
            this.ActiveAutoBtn();
        }
        else if (this.IsActive(StageTutorialEnum.MONSTER_ATTRIBUTE))
        {
            this.ActiveMonsterAttribute();
        }
        else if (this.IsActive(StageTutorialEnum.ATTRIBUTE_FIRE))
        {
            this.ActiveAttribute(StageTutorialEnum.ATTRIBUTE_FIRE);
        }
        else if (this.IsActive(StageTutorialEnum.ATTRIBUTE_TREE))
        {
            this.ActiveAttribute(StageTutorialEnum.ATTRIBUTE_TREE);
        }
        else if (this.IsActive(StageTutorialEnum.ATTRIBUTE_LIGHT))
        {
            this.ActiveAttribute(StageTutorialEnum.ATTRIBUTE_LIGHT);
        }
        else if (this.IsActive(StageTutorialEnum.ATTRIBUTE_DARK))
        {
            this.ActiveAttribute(StageTutorialEnum.ATTRIBUTE_DARK);
        }
        else if (this.IsActive(StageTutorialEnum.MATERIAL))
        {
            this.ActiveAttribute(StageTutorialEnum.MATERIAL);
        }
    }

    /// <summary>
    /// Returns the item of the given type with the lowest index on the player roulette.
    /// </summary>
    private RouletteItemCtr GetFirstItem(ItemTypeEnum itemType)
    {
        return Ref.Battle().battleUI.playerRoulette.itemControl.GetMinIndexItem(itemType);
    }

    /// <summary>
    /// The one-shot handler runs and is cleared before the lasting handler sees the same pick.
    /// </summary>
    public void OnPickTarget(GameMonster enemy)
    {
        if (this.triggerPickTarget != null)
        {
            this.triggerPickTarget(enemy);
            this.triggerPickTarget = null;
        }

        if (this.onPickTarget != null)
        {
            this.onPickTarget(enemy);
        }
    }

    /// <summary>
    /// Locks AUTO, the roulette and the panel, then defers the visible part to the next roulette
    /// show. The picture pairs text with an arrow that tracks the target every frame, and unlocks
    /// with callback only once that exact monster is picked.
    /// </summary>
    public void ActiveTargetEnemy(Battle.CharacterControl target, Action callback)
    {
        var charControl = target;
        var BattleControl = Ref.Battle();
        BattleControl.battleUI.StopAutoIfActive(false);
        BattleControl.battleUI.EnableClickAuto(false);
        BattleControl.battleUI.ClickRoulette(false);
        BattleControl.battleUI.ClickPanel(false);

        // Everything below runs only when ShowPlayerRoulette fires.
        this.triggerShowRoulette = () =>
        {
            RectTransform canvasRect = BattleControl.battleUI.GetComponent<RectTransform>();
            var root = Utils.CreateObject(BattleControl.battleUI.canvas20);
            GameObject textTuto = TutorialService.ShowTutoText(root.transform, "敵モンスターを押すと", "ターゲット選択!", new Vector3(25, -150, 0), TMPro.TextAlignmentOptions.Left);

            var arrow = TutorialService.ShowTutoArrow(root.transform, new Vector3(0, 0, 0), new Vector3(0, 0, 180));

            // Declared before assignment so the per-frame lambda can pass its own runner to Abort.
            R runner = null;
            runner = RunUtil.RunEachFrame(this, () =>
            {
                // A destroyed Unity object compares equal to null, so the tracking loop ends once
                // root is destroyed on pick.
                if (root != null)
                {
                    // Converts the target's world position to a canvas position with the game
                    // camera each frame, so the marker follows the monster as it moves.
                    root.transform.localPosition = Utils.WorldToCanvas(charControl.transform.position, canvasRect, ReferSingleton<GameController>.Instance.camPath.gameCamera);
                }
                else
                {
                    RunUtil.Abort(runner);
                }
            });

            // Picks of any other monster are ignored, and the lock stays on until the target is
            // chosen.
            this.onPickTarget = (gameMonster) =>
            {
                if (charControl.gameMonster == gameMonster)
                {
                    this.onPickTarget = null;
                    root.TryDestroy();
                    BattleControl.battleUI.EnableClickAuto(true);
                    BattleControl.battleUI.ClickRoulette(true);
                    BattleControl.battleUI.ClickPanel(true);
                    callback();
                }
            };
        };
    }

    /// <summary>
    /// Searches the enemy team for codes starting with E2, then E1, then E3, and returns null if
    /// none matches.
    /// </summary>
    private Battle.CharacterControl GetFocusEnemy()
    {
        var BattleControl = Ref.Battle();
        var characters = BattleControl.teams.Characters(BattleControl.Mine.team.EnemyTeam(), true);
        var charaControl = this.CharacterStartCode(characters, "E2");
        if (charaControl == null)
        {
            charaControl = this.CharacterStartCode(characters, "E1");
        }
        if (charaControl == null)
        {
            charaControl = this.CharacterStartCode(characters, "E3");
        }

        return charaControl;
    }

    /// <summary>
    /// return first character with start code.
    /// </summary>
    private Battle.CharacterControl CharacterStartCode(List<Battle.CharacterControl> characters, string code)
    {
        // Entries with a null character are skipped. The match is by prefix in list order, so "E1"
        // also matches a code such as "E10".
        foreach (var character in characters)
        {
            if (character.character != null && character.character.code.StartsWith(code))
            {
                return character;
            }
        }
        return null;
    }

    /// <summary>
    /// Runs the skill-info tap step, then clears it so a second tap does nothing.
    /// </summary>
    public void OnTapSkillInfo()
    {
        this.triggerTapSkillInfo.Exec();
        this.triggerTapSkillInfo = null;
    }

    /// <summary>
    /// Returns false for any lesson already marked finished. Otherwise each case checks its stage,
    /// and sometimes the wave or roulette state; lessons without a case, such as ALARM, are never
    /// active here.
    /// </summary>
    public bool IsActive(StageTutorialEnum stage)
    {
        if (!TutorialService.IsFinishStage(stage))
        {
            switch (stage)
            {
                case StageTutorialEnum.SKILL_INFO:
                    if (IsStage(1, 1))
                    {
                        return true;
                    }
                    break;

                case StageTutorialEnum.SPECIAL_SKILL:
                    if (IsStage(1, 1))
                    {
                        // SPECIAL_SKILL also needs the current turn's character to have a special
                        // counter of 0 or less.
                        if (Ref.Battle().model.curTurn.character.CurrentTurnNum <= 0)
                        {
                            return true;
                        }
                    }
                    break;

                case StageTutorialEnum.AUTO:
                    if (IsStage(1, 2))
                    {
                        return true;
                    }
                    break;

                case StageTutorialEnum.MONSTER_ATTRIBUTE:
                    if (IsStage(2, 1))
                    {
                        BattleControl BattleControl = Ref.Battle();
                        // MONSTER_ATTRIBUTE keys on WaveOrder equal to 1, while TARGET_ENEMY below
                        // uses GetWaveIndex equal to 1; the two helpers are different
                        // TutorialService calls.
                        if (TutorialService.WaveOrder(BattleControl.model) == 1)
                        {
                            return true;
                        }
                    }
                    break;

                case StageTutorialEnum.TARGET_ENEMY:
                    if (IsStage(2, 1))
                    {
                        BattleControl BattleControl = Ref.Battle();
                        if (TutorialService.GetWaveIndex(BattleControl.model) == 1)
                        {
                            return true;
                        }
                    }
                    break;

                case StageTutorialEnum.ITEM_HEART:
                    // The item lessons need both the right stage-2-2 wave and an item of that type
                    // on the player roulette. With no heart on the wheel, ITEM_HEART reports false
                    // even on wave order 1.
                    if (this.IsWaveItemHeart())
                    {
                        var tempControl = Ref.Battle();
                        if (tempControl.battleUI.playerRoulette.itemControl.GetFirstItem(ItemTypeEnum.HEART) != null)
                        {
                            return true;
                        }
                    }
                    break;

                case StageTutorialEnum.ITEM_CLOCK:
                    if (this.IsWaveItemClock())
                    {
                        var tempControl = Ref.Battle();
                        if (tempControl.battleUI.playerRoulette.itemControl.GetFirstItem(ItemTypeEnum.CLOCK) != null)
                        {
                            return true;
                        }
                    }
                    break;

                case StageTutorialEnum.FEVER:
                    if (this.IsStageFever())
                    {
                        return true;
                    }
                    break;

                case StageTutorialEnum.ROULETTE_LEFT_RIGHT:
                    if (IsStage(1, 1))
                    {
                        var BattleControl = Ref.Battle();
                        if (TutorialService.WaveOrder(BattleControl.model) == 2)
                        {
                            return true;
                        }
                    }
                    break;

                case StageTutorialEnum.ENEMY_SPECIAL_SKILL:
                    if (this.IsWaveEnemySpecialSkill())
                    {
                        return true;
                    }
                    break;

                case StageTutorialEnum.ATTRIBUTE_FIRE:
                    if (IsStage(3, 1))
                    {
                        return true;
                    }
                    break;

                case StageTutorialEnum.ATTRIBUTE_TREE:
                    if (IsStage(4, 1))
                    {
                        return true;
                    }
                    break;

                case StageTutorialEnum.ATTRIBUTE_LIGHT:
                    if (IsStage(5, 1))
                    {
                        return true;
                    }
                    break;

                case StageTutorialEnum.ATTRIBUTE_DARK:
                    if (IsStage(6, 1))
                    {
                        return true;
                    }
                    break;
                case StageTutorialEnum.MATERIAL:
                    if (IsStage(2, 4))
                    {
                        return true;
                    }
                    break;
            }
        }
        return false;
    }

    /// <summary>
    /// Compares the current battle's area id and stage number; for example, IsStage(2,3) is true
    /// only for area 2, stage 3.
    /// </summary>
    public static bool IsStage(long area, long stage)
    {
        var Battle = Ref.Battle();

        if (TutorialService.AreaId(Battle) == area && TutorialService.StageNumber(Battle) == stage)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Locks the panel, the stop button and AUTO. On roulette show it asks the player to tap the
    /// icon; the tap swaps in a circle, a second arrow and an explanation. Closing that box unlocks
    /// everything and marks SKILL_INFO finished.
    /// </summary>
    public void ActiveSkillInfo()
    {
        var BattleControl = Ref.Battle();
        BattleControl.battleUI.ClickPanel(false);
        var roulette = BattleControl.battleUI.playerRoulette;
        roulette.DisableStopButton = true;
        BattleControl.battleUI.EnableClickAuto(false);

        this.triggerShowRoulette = () =>
        {
            var textObj = TutorialService.ShowTutoText(roulette.itemCanvas, "<size=44>アイコンを</size>", "<size=37>押してみよう!</size>", new Vector3(0, 220, 0));
            var arrow = TutorialService.ShowArrow2(roulette.itemCanvas, new Vector3(50, 60, 0), new Vector3(-1, 1, 1));

            this.triggerTapSkillInfo = () =>
            {
                // Copies are needed because arrow is reassigned a few lines below. The delayed
                // lambda must destroy the first arrow, and would otherwise destroy the new one.
                var tempArrow = arrow;
                var tempTextObj = textObj;
                // Cleanup waits one frame, and blinking starts one frame after that.
                Utils.AfterOneFrame(() =>
                {
                    tempArrow.TryDestroy();
                    tempTextObj.TryDestroy();
                    Utils.AfterOneFrame(() =>
                    {
                        roulette.BlinkSkill();
                    });
                });
                // The circle and second arrow are created right away, while the old hints are
                // still up for a frame.
                var circle = TutorialService.SkillInfoCircle(roulette.itemCanvas);
                arrow = TutorialService.ShowArrow2(roulette.itemCanvas, new Vector3(180, 65, 0), new Vector3(-1, 1, 1));
                TutorialService.TutorialMessageBox(new Vector3(40, 136, 0), "これでスキルの<color=yellow><size=30>強さ</size></color>と\n<color=yellow><size=30>全体攻撃</size></color>か<color=yellow><size=30>単体攻撃</size></color>かがわかるぞ!", true, () =>
                {
                    Utils.AfterOneFrame(() =>
                    {
                        circle.TryDestroy();
                        arrow.TryDestroy();
                        Utils.AfterOneFrame(() =>
                        {
                            roulette.StopBlink();
                        });
                    });
                    BattleControl.battleUI.ClickPanel(true);
                    roulette.DisableStopButton = false;
                    BattleControl.battleUI.EnableClickAuto(true);
                    TutorialService.AddFinish(StageTutorialEnum.SKILL_INFO);
                });
            };
        };
    }
    
    /// <summary>
    /// Chains three dialogs with two animated switches: dialog 0, switch left, dialog 1, switch
    /// right, dialog 2. Only then does it mark ROULETTE_LEFT_RIGHT finished and call callback.
    /// </summary>
    private void TutorialSwitchRoulette(Action callback)
    {
        var playerRoulette = Ref.Battle().battleUI.playerRoulette;
        TutorialService.ShowDialogSwitchRoulette(0, () =>
        {
            playerRoulette.SwitchEffect(false, () =>
            {
                TutorialService.ShowDialogSwitchRoulette(1, () =>
                {
                    playerRoulette.SwitchEffect(true, () =>
                    {
                        TutorialService.ShowDialogSwitchRoulette(2, () =>
                        {
                            TutorialService.AddFinish(StageTutorialEnum.ROULETTE_LEFT_RIGHT);
                            // Saves whichever side the roulette reports after the last switch.
                            playerRoulette.SaveLeftRight(playerRoulette.IsRight());
                            callback();
                        });
                    });
                });
            });
        });
    }

    /// <summary>
    /// Blocks dragging as well as AUTO, the panel and the stop button during the switch demo;
    /// callback undoes all four.
    /// </summary>
    private void ActiveSwitchRoulette()
    {
        var BattleControl = Ref.Battle();
        var roulette = BattleControl.battleUI.playerRoulette;
        BattleControl.battleUI.EnableClickAuto(false);
        BattleControl.battleUI.ClickPanel(false);
        roulette.DisableStopButton = true;
        // With the drag image off, the player cannot move the roulette while the demo switches it.
        roulette.dragImage.enabled = false;
        this.triggerShowRoulette = () =>
        {
            this.TutorialSwitchRoulette(() =>
            {
                roulette.dragImage.enabled = true;
                BattleControl.battleUI.EnableClickAuto(true);
                BattleControl.battleUI.ClickPanel(true);
                roulette.DisableStopButton = false;
            });
        };
    }

    /// <summary>
    /// Points at the special counter and, once the message box closes, shows slide instructions and
    /// a special-skill arrow. A GO! hint appears when the lever leaves the Left state; pressing GO
    /// removes the hints and moves on to ActiveSpecialSkillTap.
    /// </summary>
    private void ActiveSpecialSkillImmediate()
    {
        var BattleControl = Ref.Battle();
        var roulette = BattleControl.battleUI.playerRoulette;
        var arrow = TutorialService.ShowArrow2(roulette.itemCanvas, new Vector3(-80, 195, 0), new Vector3(-1, 1, 1));
        // On the left side, the arrow, the slide text and the GO! hint are mirrored with negative
        // x scale.
        var isLeft = !roulette.IsRight();
        if (isLeft)
        {
            arrow.transform.localScale = new Vector3(-1, 1, 1);
        }
        TutorialService.TutorialMessageBox(new Vector3(0, 250, 0), "<color=yellow><size=34>【OK】</size></color>で\n必殺技<color=yellow><size=34>レボリューションスパーク</size></color>\n発動のチャンス！", true, () =>
        {
            arrow.TryDestroy();
            var textObj = TutorialService.ShowTutoText(roulette.specialArrowRoot.transform, "<size=40>レバーを矢印の方向に</size>", "<size=42>スライドさせよう!</size>", new Vector3(50, 370, 0), isLeft ? new Vector3(-1, 1, 1) : Vector3.one);
            roulette.ActiveSpecialSkillArrow2();

            var root = Utils.CreateObject(roulette.buttonCanvas);
            if (isLeft)
            {
                root.transform.localScale = new Vector3(-1, 1, 1);
            }

            TutorialService.ShowTutoArrow(root.transform, new Vector3(0, 120, 0));
            TutorialService.ShowTutoText(root.transform, string.Empty, "<size=44>GO!を押す</size>", new Vector3(-10, 270, 0));
            // The GO! hint starts hidden. onUpdateTrigger shows it for any status other than Left
            // and hides it again on Left.
            Utils.ActiveObject(root, false);
            roulette.onUpdateTrigger = (status) =>
            {
                if (status == PlayerRouletteControl.TriggerStatus.Left)
                {
                    Utils.ActiveObject(root, false);
                }
                else
                {
                    Utils.ActiveObject(root, true);
                }
            };

            // The GO press clears the hints and the trigger watcher, switches back to the first
            // arrow style and re-enables the stop button; the panel stays locked until the special
            // skill stops.
            roulette.triggerGoClick = () =>
            {
                root.TryDestroy();
                textObj.TryDestroy();
                roulette.onUpdateTrigger = null;
                roulette.ActiveSpecialSkillArrow1();
                roulette.DisableStopButton = false;
                this.ActiveSpecialSkillTap();
            };
        });
    }

    /// <summary>
    /// Locks AUTO, the panel and the stop button now, and defers the guided steps to the next
    /// roulette show.
    /// </summary>
    public void ActiveSpecialSkill()
    {
        var BattleControl = Ref.Battle();
        BattleControl.battleUI.EnableClickAuto(false);
        BattleControl.battleUI.ClickPanel(false);
        var roulette = BattleControl.battleUI.playerRoulette;
        roulette.DisableStopButton = true;
        this.triggerShowRoulette = () =>
        {
            this.ActiveSpecialSkillImmediate();
        };
    }

    /// <summary>
    /// Waits for the player special skill to load before starting the coroutine on this component.
    /// </summary>
    private void ActiveSpecialSkillTap()
    {
        var BattleControl = Ref.Battle();
        BattleControl.instance.LoadPlayerSpecialSkill(() => { StartCoroutine(ActiveSpecialSkillTapInternal()); });
    }

    /// <summary>
    /// Waits one frame before creating the effect at the skill's action position, and another
    /// before hooking the stop, so the skill objects exist first.
    /// </summary>
    private IEnumerator ActiveSpecialSkillTapInternal()
    {
        yield return null;

        var BattleControl = Ref.Battle();
        var roulette = BattleControl.battleUI.playerRoulette;

        var effect = TutorialService.SpecialSkillTutorial(BattleControl.skillControl.playerSpecialSkill.actionPosition);
        yield return null;

        // When the special skill stops, the effect is removed and the panel, locked since
        // ActiveSpecialSkill, is unlocked.
        BattleControl.skillControl.playerSpecialSkill.triggerOnStop = () =>
        {
            effect.TryDestroy();
            BattleControl.battleUI.ClickPanel(true);
        };
    }

    /// <summary>
    /// Locks the panel, the roulette, roulette raycasts and the stop button, and stops AUTO. The
    /// AUTO toggle is left clickable, and on roulette show a hint is pinned to it.
    /// </summary>
    public void ActiveAutoBtn()
    {
        var BattleControl = Ref.Battle();
        var roulette = BattleControl.battleUI.playerRoulette;
        BattleControl.battleUI.ClickPanel(false);
        BattleControl.battleUI.ClickRoulette(false);
        BattleControl.battleUI.playerRoulette.TriggerRaycast(false);
        BattleControl.battleUI.StopAutoIfActive(false);
        roulette.DisableStopButton = true;
        
        this.triggerShowRoulette = () =>
        {
            // Removes any hint left over from an earlier run before creating new ones.
            this.autoArrow.TryDestroy();
            this.autoText.TryDestroy();
            BattleControl.battleUI.StopAutoIfActive(false);
            var autoTransform = BattleControl.battleUI.autoToggle.transform;
            this.autoText = TutorialService.ShowTutoText(autoTransform, "<size=38>AUTO機能を使ってみよう!</size>", "<size=38>自動で攻撃してくれるよ!</size>", new Vector3(300, -190, 0));
            this.autoArrow = TutorialService.ShowTutoArrow(autoTransform, new Vector3(57, -30, 0), new Vector3(0, 0, 180));

            // Clicking AUTO removes the hint, unlocks the four controls and marks AUTO finished.
            BattleControl.battleUI.triggerClickAuto = () =>
            {
                this.autoArrow.TryDestroy();
                this.autoText.TryDestroy();
                
                BattleControl.battleUI.ClickPanel(true);
                BattleControl.battleUI.ClickRoulette(true);
                BattleControl.battleUI.playerRoulette.TriggerRaycast(true);
                roulette.DisableStopButton = false;
                TutorialService.AddFinish(StageTutorialEnum.AUTO);
            };
        };
    }

    /// <summary>
    /// Locks the UI and stops the alarm, then on roulette show points at the alarm toggle and
    /// pauses the turn timer and the character roulette. The click unlocks the UI and runs
    /// callback; the pause stays until Active_2_4 lifts it.
    /// </summary>
    [ContextMenu("ActiveAlarmBtn")]
    public void ActiveAlarmBtn(Action callback)
    {
        var BattleControl = Ref.Battle();
        var roulette = BattleControl.battleUI.playerRoulette;
        BattleControl.battleUI.StopAlarmIfActive();
        // lockUi(true) disables the panel, the roulette and its raycasts and blocks the stop
        // button; lockUi(false) restores all four.
        Action<bool> lockUi = (isLock) =>
        {
            BattleControl.battleUI.ClickPanel(!isLock);
            BattleControl.battleUI.ClickRoulette(!isLock);
            BattleControl.battleUI.playerRoulette.TriggerRaycast(!isLock);
            roulette.DisableStopButton = isLock;
        };

        lockUi(true);

        this.triggerShowRoulette = () =>
        {
            this.alarmArrow.TryDestroy();
            this.alarmText.TryDestroy();
            BattleControl.battleUI.StopAlarmIfActive();
            var alramTransform = BattleControl.battleUI.alarmToggle.transform;
            this.alarmArrow = TutorialService.ShowTutoArrow(alramTransform, new Vector3(57, -30, 0), new Vector3(0, 0, 180));
            this.alarmText = TutorialService.ShowText3(alramTransform, "<cspace=-45> </cspace>「みんなで!クエスト」では", "自分のターンを", "ベル音で教えてくれるよ!", new Vector3(60, -220, 0));

            // Not undone here; the message box opened later in Active_2_4 resumes the timer and
            // re-enables the roulette.
            BattleControl.skillControl.timeOut.SetPause(true);
            BattleControl.skillControl.character.roulette.enabled = false;

            // Clicking the alarm removes its hint before unlocking, so callback starts with a
            // clear screen.
            BattleControl.battleUI.triggerClickAlarm = () =>
            {
                this.alarmArrow.TryDestroy();
                this.alarmText.TryDestroy();
                lockUi(false);
                callback.Exec();
            };
        };
    }

    /// <summary>
    /// Locks AUTO, the panel and the stop button. On roulette show it opens one fixed attribute
    /// dialog; closing it marks MONSTER_ATTRIBUTE finished and unlocks.
    /// </summary>
    public void ActiveMonsterAttribute()
    {
        var BattleControl = Ref.Battle();
        var roulette = BattleControl.battleUI.playerRoulette;
        BattleControl.battleUI.StopAutoIfActive(false);
        BattleControl.battleUI.EnableClickAuto(false);
        BattleControl.battleUI.ClickPanel(false);
        roulette.DisableStopButton = true;

        this.triggerShowRoulette = () =>
        {
            TutorialService.DialogTutorialA("16035", "火のモンスターは水が苦手!", "火属性のモンスターには\n水属性の攻撃が効果的だよ!", (args) =>
            {
                TutorialService.AddFinish(StageTutorialEnum.MONSTER_ATTRIBUTE);
                BattleControl.battleUI.EnableClickAuto(true);
                BattleControl.battleUI.ClickPanel(true);
                roulette.DisableStopButton = false;
            });
        };
    }

    /// <summary>
    /// Shares one flow across the attribute and MATERIAL lessons. Only the dialog id and texts
    /// differ, and the stage passed in is the one marked finished.
    /// </summary>
    public void ActiveAttribute(StageTutorialEnum stage)
    {
        var BattleControl = Ref.Battle();
        var roulette = BattleControl.battleUI.playerRoulette;
        BattleControl.battleUI.StopAutoIfActive(false);
        BattleControl.battleUI.EnableClickAuto(false);
        BattleControl.battleUI.ClickPanel(false);
        roulette.DisableStopButton = true;

        this.triggerShowRoulette = () =>
        {
            // These defaults serve ATTRIBUTE_FIRE and any other stage not listed below; each
            // listed case overrides all three values.
            var stampRenderId = "16037";
            var title = "木のモンスターは火が苦手!";
            var message = "木属性のモンスターには\n火属性の攻撃が効果的だよ!";
            switch (stage)
            {
                case StageTutorialEnum.ATTRIBUTE_TREE:
                    {
                        stampRenderId = "16039";
                        title = "水のモンスターは木が苦手!";
                        message = "水属性のモンスターには\n木属性の攻撃が効果的だよ!";
                    }
                    break;

                case StageTutorialEnum.ATTRIBUTE_LIGHT:
                    {
                        stampRenderId = "16038";
                        title = "闇のモンスターは光が苦手!";
                        message = "闇属性のモンスターには\n光属性の攻撃が効果的だよ!";
                    }
                    break;

                case StageTutorialEnum.ATTRIBUTE_DARK:
                    {
                        stampRenderId = "16036";
                        title = "光のモンスターは闇が苦手!";
                        message = "光属性のモンスターには\n闇属性の攻撃が効果的だよ!";
                    }
                    break;
                case StageTutorialEnum.MATERIAL:
                    {
                        stampRenderId = "material";
                        title = "ベリー収穫祭とは・・・?";
                        message = "ベリーを強化素材に使うとモンスターの\nレベルを大幅に上げることができるよ!";
                    }
                    break;
            }

            TutorialService.DialogTutorialA(stampRenderId, title, message, (args) =>
            {
                TutorialService.AddFinish(stage);
                BattleControl.battleUI.EnableClickAuto(true);
                BattleControl.battleUI.ClickPanel(true);
                roulette.DisableStopButton = false;
            });
        };
    }

    /// <summary>
    /// Locks AUTO and the panel now, and defers the item arrow to the next roulette show.
    /// </summary>
    private void ActiveItem(int index, Action callback)
    {
        var BattleControl = Ref.Battle();
        BattleControl.battleUI.StopAutoIfActive(false);
        BattleControl.battleUI.EnableClickAuto(false);
        BattleControl.battleUI.ClickPanel(false);
        this.triggerShowRoulette = () =>
        {
            ActiveItemImmediate(index, callback);
        };
    }

    /// <summary>
    /// Points at the roulette item at index, hides the hints when the stop button fires, and arms
    /// triggerItemPopup. That popup shows the capsule dialog and calls finish and then callback.
    /// </summary>
    private void ActiveItemImmediate(int index, Action callback)
    {
        var BattleControl = Ref.Battle();
        BattleControl.battleUI.StopAutoIfActive(false);
        BattleControl.battleUI.EnableClickAuto(false);
        var roulette = BattleControl.battleUI.playerRoulette;
        // Active_2_2 passes 0 or 20, and places a capsule at both slots beforehand, so an item
        // exists at either index.
        var item = Ref.Battle().battleUI.playerRoulette.itemControl.GetItemByIndex(index);
        var arrow = TutorialService.ShowArrow2(item.iconRoot.transform, new Vector3(23, 30, 0), new Vector3(-1, 1, 1));
        // The arrow gets its own Canvas with overrideSorting and order 10, so it draws by that
        // order instead of under the item icon's canvas.
        arrow.layer = LayerMask.NameToLayer("UI");
        var arrowCanvas = arrow.AddComponent<Canvas>();
        arrowCanvas.overrideSorting = true;
        arrowCanvas.sortingOrder = 10;
        if (!roulette.IsRight())
        {
            arrow.transform.localScale = new Vector3(-1, 1, 1);
        }
        var textObj = TutorialService.ShowTutoText(item.iconRoot.transform, "状態異常回復カプセルを", "狙おう!", new Vector3(0, 190, 0));

        // Only x is changed: the text keeps its height above the item but is centred on the battle
        // UI's x position.
        var textPos = textObj.transform.position;
        textPos.x = BattleControl.battleUI.transform.position.x;
        textObj.transform.position = textPos;

        BattleControl.battleUI.playerRoulette.triggerButtonStop = () =>
        {
            arrow.TryDestroy();
            textObj.TryDestroy();
        };

        // AUTO and the panel are unlocked right after the dialog opens, not when it closes.
        this.triggerItemPopup = (finish) =>
        {
            ItemPopup(item, () =>
            {
                finish();
                callback.Exec();
            });
            BattleControl.battleUI.EnableClickAuto(true);
            BattleControl.battleUI.ClickPanel(true);
        };
    }

    /// <summary>
    /// Opens the capsule dialog and calls finish when it closes.
    /// </summary>
    private void ItemPopup(RouletteItemCtr item, Action finish)
    {
        TutorialService.DialogTutorialA("16044", "状態異常回復カプセルとは…?", "状態異常回復カプセルを取ると\n全ての状態異常が回復するぞ!", (args) =>
        {
            finish();
        });
    }

    /// <summary>
    /// Marks the lesson mapped from statusType finished once the dialog closes.
    /// </summary>
    public void ShowBadStatus(StatusTypeEnum statusType)
    {
        this.ShowBadStatusDialog(statusType, () =>
        {
            TutorialService.AddFinish(TutorialService.StatusMapping(statusType));
        });
    }

    /// <summary>
    /// Only these nine statuses can show the dialog, and each only until its mapped lesson is
    /// finished; HASTE, for example, always returns false.
    /// </summary>
    public bool IsShowStatus(StatusTypeEnum statusType)
    {
        if (statusType == StatusTypeEnum.POISONED || statusType == StatusTypeEnum.PARALYSED || statusType == StatusTypeEnum.FREEZED || statusType == StatusTypeEnum.SLEEP || statusType == StatusTypeEnum.BURNED || statusType == StatusTypeEnum.DARKNESS || statusType == StatusTypeEnum.CHAOTIC || statusType == StatusTypeEnum.SLIP || statusType == StatusTypeEnum.MERO_MERO)
        {
            if (!TutorialService.IsFinishStage(TutorialService.StatusMapping(statusType)))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Anchors an arrow either to the bad-state canvas or to the first team-A character with the
    /// status, then shows the dialog. After it closes, the arrow is removed, callback runs and the
    /// chat panel is restored.
    /// </summary>
    private void ShowBadStatusDialog(StatusTypeEnum statusType, Action callback)
    {
        var BattleControl = Ref.Battle();
        BattleControl.battleUI.StopAutoIfActive(false);

        var isShowRoulette = this.IsShowRoulette(statusType);
        // Statuses for which IsShowRoulette is false need a team-A character that has the status,
        // because FirstCharacterHasStatus returns null when none does.
        var uiTran = isShowRoulette ? BattleControl.battleUI.canvasBadStateMonster : this.FirstCharacterHasStatus(statusType).transform;
        var offset = isShowRoulette ? new Vector3(0, 230, 0) : new Vector3(0, 110, 0);

        var arrow = TutorialService.ShowTutoArrowBadStatus(uiTran, offset);
        // The chat state is read before the dialog opens, so the state at that moment decides how
        // it is restored.
        bool isActiveChat = SceneManager.Instance.MyPageRealScene != null && SceneManager.Instance.MyPageRealScene.FlyController != null && SceneManager.Instance.MyPageRealScene.FlyController.IsActiveChat;
        SceneManager.Instance.NotifyCustomEvent(CustomEventType.HIDE_MAINTAINCE);
        // Sends HIDE_MAINTAINCE before the dialog appears.
        TutorialService.ShowBadStatusDialog(statusType, isShowRoulette, () => {
            arrow.TryDestroy();
            callback.Exec();
            // Open chat is reopened through OnFlyClicK. Otherwise, if the fly controller is active
            // in battle, the guild chat check runs with the player's guild membership.
            if (isActiveChat)
            {
                SceneManager.Instance.MyPageRealScene.FlyController.OnFlyClicK();
            }
            else if(SceneManager.Instance.MyPageRealScene != null && SceneManager.Instance.MyPageRealScene.FlyController != null && SceneManager.Instance.MyPageRealScene.FlyController.IsActiveInBattle)
                SceneManager.Instance.MyPageRealScene.FlyController.CheckShowChatGuild(SF.Get<GuildService>().IsInGuild(), true);
        });
    }

    /// <summary>
    /// The fever lesson covers the whole of stage 2-3.
    /// </summary>
    private bool IsStageFever()
    {
        return IsStage(2, 3);
    }

    /// <summary>
    /// True at wave order 4 of any stage.
    /// </summary>
    private bool IsWaveFever()
    {
        return TutorialService.WaveOrder(Ref.Battle().model) == 4;
    }

    /// <summary>
    /// Locks AUTO and the panel, then shows an arrow and a message box after 1.5 seconds. Closing
    /// the box unlocks both, starts loading the enemy special skill and calls onfinish.
    /// </summary>
    private void EnemySpecial1(Action onfinish)
    {
        var BattleControl = Ref.Battle();
        BattleControl.battleUI.StopAutoIfActive(false);
        BattleControl.battleUI.EnableClickAuto(false);
        BattleControl.battleUI.ClickPanel(false);

        // The delayed run is registered through RunUtils.AddTo.
        RunUtils.AddTo(Run.After(1.5f, () =>
        {
            var arrow = TutorialService.ShowArrow2(BattleControl.battleUI.transform, new Vector3(-150, -125, 0), new Vector3(1, 1, 1));

            TutorialService.TutorialMessageBox(new Vector3(0, 140, 0), "<color=yellow><size=30>敵モンスター</size></color>も\nこの<color=yellow><size=30>数字が0</size></color>になると\n<color=yellow><size=30>レボリューションスパーク</size></color>を\n使ってくるぞ!", true, () =>
            {
                arrow.TryDestroy();
                BattleControl.battleUI.EnableClickAuto(true);
                BattleControl.battleUI.ClickPanel(true);
                // enemySpecial2
                BattleControl.instance.LoadEnemySpecialSkill(() => { 
EnemySpecial2();
});
                // onfinish runs right after loading begins; EnemySpecial2 arms its handler only
                // when the load callback fires.
                onfinish.Exec();
            });
        }));
    }

    /// <summary>
    /// Arms the before-special handler. It shows two message boxes, the second matching the current
    /// enemy's special action, then marks ENEMY_SPECIAL_SKILL finished and resumes the special
    /// action.
    /// </summary>
    private void EnemySpecial2()
    {
        this.triggerBeforeSpecialAction = (onfinish) =>
        {
            var BattleControl = Ref.Battle();
            TutorialService.TutorialMessageBox(new Vector3(0, 140, 0), "敵モンスターが\nレボリューションスパークを撃ってきた!\nでも<color=yellow><size=30>競り合い</size></color>に勝てば\n<color=yellow><size=30>ダメージ</size></color>を<color=yellow><size=30>軽減</size></color>できるぞ!", true, () =>
            {
                var typeMessage = "この競り合いでは\n<color=yellow><size=30>【たくさん連打する】</size></color>と\n<color=yellow><size=30>ダメージ</size></color>が<color=yellow><size=30>軽減</size></color>できるぞ!\n<size=23>競り合いの方法は何種類もあるから注意しよう!</size>";
                // TAP_EXACTLY and SWIPE_EXACTLY get their own texts; any other action keeps the
                // default text set just above.
                switch (BattleControl.model.curTurn.character.specialSkill.SpecialAction)
                {
                    case SpecialActionEnum.TAP_EXACTLY:
                        typeMessage = "この競り合いでは\n<color=yellow><size=30>【たくさん赤い点を押す】</size></color>と\n<color=yellow><size=30>ダメージ</size></color>が<color=yellow><size=30>軽減</size></color>できるぞ!\n<size=23>競り合いの方法は何種類もあるから注意しよう!</size>";
                        break;
                    case SpecialActionEnum.SWIPE_EXACTLY:
                        typeMessage = "この競り合いでは\n<color=yellow><size=30>【たくさんスライドする】</size></color>と\n<color=yellow><size=30>ダメージ</size></color>が<color=yellow><size=30>軽減</size></color>できるぞ!\n<size=23>競り合いの方法は何種類もあるから注意しよう!</size>";
                        break;
                }

                var arrow = TutorialService.ShowArrowLong(BattleControl.skillControl.enemySpecialSkill.specialSkillAction.transform, new Vector3(0, 160, 0));
                TutorialService.TutorialMessageBox(new Vector3(0, 140, 0), typeMessage, true, () =>
                {
                    arrow.TryDestroy();
                    // The lesson is marked finished before the special action resumes.
                    TutorialService.AddFinish(StageTutorialEnum.ENEMY_SPECIAL_SKILL);
                    onfinish.Exec();
                });
            });
        };
    }

    /// <summary>
    /// Stage 3-3 at wave order 4.
    /// </summary>
    private bool IsWaveEnemySpecialSkill()
    {
        return IsStage(3, 3) && TutorialService.WaveOrder(Ref.Battle().model) == 4;
    }

    /// <summary>
    /// Stage 2-2 at wave order 1.
    /// </summary>
    private bool IsWaveItemHeart()
    {
        return IsStage(2, 2) && TutorialService.WaveOrder(Ref.Battle().model) == 1;
    }

    /// <summary>
    /// Stage 2-2 at wave order 2.
    /// </summary>
    private bool IsWaveItemClock()
    {
        return IsStage(2, 2) && TutorialService.WaveOrder(Ref.Battle().model) == 2;
    }

    /// <summary>
    /// Fixes the turn order to E1, E2, E3, then M1, and forces every enemy attack to skill "43". At
    /// PAUSE_ENEMY_ATTACK it shows the special counter, sets it to 1 and arms the special-skill
    /// lesson.
    /// </summary>
    private void Active_1_3()
    {
        EventNotifier<TutorialEvent>.Inst.ListenOnce("ON_SETUP_WAVE", () =>
        {
            // Codes are matched by prefix in the order given; the AUTO button is also stopped and
            // disabled at wave setup.
            TutorialService.CheatTurnOrder(Ref.Battle().model, new string[] { "E1", "E2", "E3", "M1" });
            Ref.Battle().battleUI.StopAutoIfActive(false);
            Ref.Battle().battleUI.EnableClickAuto(false);
        });

        // Registered with Listen, not ListenOnce, so every enemy attack in this battle goes
        // through ForceSkill.
        EventNotifier<TutorialEvent>.Inst.Listen("ENEMY_ATTACK", () =>
        {
            if (Ref.Battle().skillControl.character.isEnemy)
            {
                ForceSkill("43");
            }
        });

        // The event supplies callback; it is passed to MoveDown, so the paused enemy attack
        // resumes only after both message boxes close and the roulette moves down.
        EventNotifier<TutorialEvent>.Inst.ListenOnce("PAUSE_ENEMY_ATTACK", (Action callback) =>
        {
            Ref.Battle().battleUI.StopAutoIfActive(false);
            var playerRoulette = Ref.Battle().battleUI.playerRoulette;

            var firstMonster = TutorialService.CharacterStartWithCode("M1");
            var firstCharControl = Ref.Battle().teams.CharacterByCode(firstMonster.code);
            // The first monster's roulette is shown and its counter copied to the label, so the
            // number is visible before its turn.
            firstCharControl.roulette.gameObject.SetActive(true);
            playerRoulette.turnNumber.Text = firstMonster.CurrentTurnNum.ToString();
            playerRoulette.MoveUp(() =>
            {
                var arrow = TutorialService.ShowArrow2(playerRoulette.itemCanvas, new Vector3(-80, 195, 0), new Vector3(-1, 1, 1));
                if (!playerRoulette.IsRight())
                {
                    arrow.transform.localScale = new Vector3(-1, 1, 1);
                }

                TutorialService.TutorialMessageBox(new Vector3(0, 260, 0), "この数字は\n必殺技<color=yellow><size=34>レボリューションスパーク</size></color>が\n発動できるまでの\n残りターン数になっているよ！", true, () =>
                {
                    TutorialService.TutorialMessageBox(new Vector3(0, 240, 0), "今回はすぐ発動できるように\n特別に残り1ターンからバトル開始！", true, () =>
                    {
                        arrow.TryDestroy();
                        playerRoulette.MoveDown(callback);
                        ActiveSpecialSkill();

                        // disable auto stop special.
                        PlayerSpecialSkill.DisableAutoStop = true;
                        // Two static switches on PlayerSpecialSkill are set here, together with
                        // DisableAutoStop above.
                        PlayerSpecialSkill.ForceKillEnemies = true;

                        // STAGE_1_3 is marked finished only at BEFORE_EXPORT_BATTLE.
                        EventNotifier<TutorialEvent>.Inst.ListenOnce("BEFORE_EXPORT_BATTLE", () =>
                        {
                            TutorialService.SetFinishStage(StageTutorialEnum.STAGE_1_3, true);
                        });

                        CheckRemind(StageEnum.STAGE_1_3);
                    });

                    // Runs one second after the roulette has moved up, independently of the
                    // message boxes. It sets M1's counter to 1 in the model, on its control and on
                    // the roulette label.
                    RunUtil.RunAfter(this, 1f, () =>
                    {
                        firstMonster.CurrentTurnNum = 1;
                        firstCharControl.UpdateTurnNum();
                        playerRoulette.turnNumber.Text = firstMonster.CurrentTurnNum.ToString();
                    });
                });
            });
        });
    }

    /// <summary>
    /// Makes E1 act before M1 and forces E1's attack to skill "1255". M1's attack is aimed at the
    /// character starting with M4. When the status appears, a paralysis dialog and a message lead
    /// into the target lesson on E1.
    /// </summary>
    private void Active_2_1()
    {
        // BAD_PARALYSED is marked finished before the battle flow begins.
        TutorialService.SetFinishStage(StageTutorialEnum.BAD_PARALYSED, true);

        EventNotifier<TutorialEvent>.Inst.ListenOnce("ON_SETUP_WAVE", () =>
        {
            TutorialService.CheatTurnOrder(Ref.Battle().model, new string[] { "E1", "M1" });
        });

        EventNotifier<TutorialEvent>.Inst.ListenOnce("ENEMY_ATTACK", () =>
        {
            ForceSkill("1255");
        });

        // ForceTarget affects the next CHANGE_USE_SKILL.
        this.ForceTarget("M4");

        // The status reported by the event is ignored; the dialog is always the paralysis one,
        // with no callback.
        EventNotifier<TutorialEvent>.Inst.ListenOnce("SHOW_BAD_STATUS", (StatusTypeEnum state) =>
        {
            this.ShowBadStatusDialog(StatusTypeEnum.PARALYSED, null);
            // callback resumes the paused skill before the target lesson is armed; TARGET_ENEMY is
            // marked finished only on ON_WIN_BATTLE.
            EventNotifier<TutorialEvent>.Inst.ListenOnce("PAUSE_END_DO_SKILL", (Action callback) =>
            {
                var target = Ref.Battle().teams.CharacterByCode(TutorialService.CharacterStartWithCode("E1").code);
                TutorialService.TutorialMessageBox(new Vector3(0, -180, 0), "敵の中には<color=yellow><size=34>状態異常</size></color>攻撃をしてくる\n<color=yellow>危険な敵</color>がいるぞ！\nそんな敵には\n<color=yellow><size=34>ターゲット選択</size></color>で集中攻撃！", true, () =>
                {
                    callback();
                    this.ActiveTargetEnemy(target, () =>
                    {
                        EventNotifier<TutorialEvent>.Inst.ListenOnce("ON_WIN_BATTLE", () =>
                        {
                            TutorialService.SetFinishStage(StageTutorialEnum.TARGET_ENEMY, true);
                        });

                        CheckRemind(StageEnum.STAGE_2_1);
                    });
                });
            }); });
    }

    /// <summary>
    /// The next CHANGE_USE_SKILL turn gets its targetEnemy set to the character found by the code
    /// prefix.
    /// </summary>
    private void ForceTarget(string code)
    {
        EventNotifier<TutorialEvent>.Inst.ListenOnce("CHANGE_USE_SKILL", (Turn turn) =>
        {
            turn.targetEnemy = TutorialService.CharacterStartWithCode(code);
        });
    }

    /// <summary>
    /// If the current skill user owns the skill, a stop index is chosen for it with weight 1.0 and
    /// broadcast as CHEAT_STOP_INDEX. Otherwise the next turn's used skill gets the master skill
    /// with that id.
    /// </summary>
    private void ForceSkill(string skillId)
    {
        var skill = Ref.Battle().skillControl.character.character.activeSkills.Where(s => s.masterSkill.Id == skillId).FirstOrDefault();

        if (skill != null)
        {
            // pick index use skill id
            var stopIndex = Battle.BattleAI.RandomSkillIdx(Ref.Battle().model, skill, 1.0f);
            EventNotifier<TutorialEvent>.Inst.Notify<int>("CHEAT_STOP_INDEX", stopIndex);
        }
        else
        {
            // Fallback for a user without the skill: the master skill is replaced on the turn
            // itself rather than steered by a stop index.
            EventNotifier<TutorialEvent>.Inst.ListenOnce("CHANGE_USE_SKILL", (Turn turn) =>
            {
                turn.useSkill.masterSkill = CRUDFactory.GetCRUDByModel<MasterSkill>().FindById(skillId);
            });
        }
    }

    /// <summary>
    /// Forces E1 to attack first with skill "1256". After the burn dialog, capsules are placed and
    /// the item lesson is armed for ON_ACTIVE_ITEM; once that lesson ends, listeners for the next
    /// wave are set up.
    /// </summary>
    private void Active_2_2()
    {
        TutorialService.SetFinishStage(StageTutorialEnum.BAD_BURNED, true);
        EventNotifier<TutorialEvent>.Inst.ListenOnce("ON_SETUP_WAVE", () =>
        {
            TutorialService.CheatTurnOrder(Ref.Battle().model, new string[] { "E1", "M1" });
        });

        EventNotifier<TutorialEvent>.Inst.ListenOnce("ENEMY_ATTACK", () =>
        {
            ForceSkill("1256");
        });

        // The panel is locked from the first CHANGE_USE_SKILL until the burn dialog closes.
        EventNotifier<TutorialEvent>.Inst.ListenOnce("CHANGE_USE_SKILL", (Turn turn) =>
        {
            Ref.Battle().battleUI.ClickPanel(false);

            EventNotifier<TutorialEvent>.Inst.ListenOnce("SHOW_BAD_STATUS", (StatusTypeEnum state) =>
            {
                this.ShowBadStatusDialog(StatusTypeEnum.BURNED, () =>
                {
                    Ref.Battle().battleUI.ClickPanel(true);
                    // The arrow's slot depends on the side: index 0 when the roulette is on the
                    // right, 20 on the left. Both slots get a capsule so either choice has an
                    // item.
                    var itemIndex = Ref.Battle().battleUI.playerRoulette.IsRight() ? 0 : 20;
                    this.AddItemAt(ItemTypeEnum.CAPSULE, 0);
                    this.AddItemAt(ItemTypeEnum.CAPSULE, 20);
                    // AddItemMax counts existing capsules, so with only the two just added it adds
                    // one more, making three; with three or more already, it adds none.
                    this.AddItemMax(ItemTypeEnum.CAPSULE, 3);
                    EventNotifier<TutorialEvent>.Inst.ListenOnce("ON_ACTIVE_ITEM", () =>
                    {
                        this.ActiveItem(itemIndex, () =>
                        {
                            EventNotifier<TutorialEvent>.Inst.ListenOnce("ON_WIN_BATTLE", () =>
                            {
                                TutorialService.SetFinishStage(StageTutorialEnum.ITEM_CLOCK, true);
                            });
                            CheckRemind(StageEnum.STAGE_2_2);

                            // From the next wave, the first boss attack is forced once, and the
                            // first burn from an enemy tops capsules back up to three. Local flags
                            // keep each action to a single run.
                            EventNotifier<TutorialEvent>.Inst.ListenOnce("ON_SETUP_WAVE", () =>
                            {
                                var forceSkill = false;
                                EventNotifier<TutorialEvent>.Inst.Listen("ENEMY_ATTACK", () =>
                                {
                                    if (!forceSkill && Ref.Battle().skillControl.character.isEnemy && Ref.Battle().skillControl.character.character.IsBoss)
                                    {
                                        forceSkill = true;
                                        ForceSkill("1256");
                                    }
                                });
                                var added = false;
                                EventNotifier<TutorialEvent>.Inst.Listen("SHOW_BAD_STATUS", (StatusTypeEnum status) =>
                                {
                                    if (Ref.Battle().skillControl.character.isEnemy && !added)
                                    {
                                        if (status == StatusTypeEnum.BURNED)
                                        {
                                            added = true;
                                            this.AddItemMax(ItemTypeEnum.CAPSULE, 3);
                                        }
                                    }
                                });
                            });
                        });
                    });
                });
            });
        });
    }

    /// <summary>
    /// True if any team-A character in the model has a status of that type.
    /// </summary>
    private bool HasAnyBadStatus(StatusTypeEnum statusType)
    {
        foreach (var character in Ref.Battle().model.Characters(TeamEnum.TeamA, true))
        {
            foreach (var state in character.StatusList)
            {
                if (state.masterStateEffect.StatusType == statusType)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the control of the first team-A character with the status, found by code, or null if
    /// none has it.
    /// </summary>
    private Battle.CharacterControl FirstCharacterHasStatus(StatusTypeEnum statusType)
    {
        foreach (var character in Ref.Battle().model.Characters(TeamEnum.TeamA, true))
        {
            foreach (var state in character.StatusList)
            {
                if (state.masterStateEffect.StatusType == statusType)
                {
                    return Ref.Battle().teams.CharacterByCode(character.code);
                }
            }
        }
        return null;
    }

    /// <summary>
    /// False for burned, poisoned, sleep, slip and haste, whose arrows go to a character; true for
    /// all others.
    /// </summary>
    private bool IsShowRoulette(StatusTypeEnum state)
    {
        return !(state == StatusTypeEnum.BURNED || state == StatusTypeEnum.POISONED || state == StatusTypeEnum.SLEEP || state == StatusTypeEnum.SLIP || state == StatusTypeEnum.HASTE);
    }

    /// <summary>
    /// Appends a yellow result at the given index, without checking whether that slot already holds
    /// an item.
    /// </summary>
    private void AddItemAt(ItemTypeEnum itemType, int index)
    {
        Ref.Battle().model.teams[(int)TeamEnum.TeamA].RouletteItems.Add(new RouletteItemResult(index, itemType, (int)RouletteColorType.YELLOW_2));
    }

    /// <summary>
    /// Adds only the shortfall. With one capsule and max 3, two are added through BattleLogic,
    /// which picks their slots; at or above max, nothing changes.
    /// </summary>
    private void AddItemMax(ItemTypeEnum itemType, int max)
    {
        var model = Ref.Battle().model;
        var idx = 0;
        foreach (var item in model.teams[(int)TeamEnum.TeamA].RouletteItems)
        {
            if (item.Item == itemType)
            {
                idx++;
            }
        }

        // The guard keeps max minus the count from going negative.
        if (idx < max)
        {
            for (int i = 0; i < max - idx; i++)
            {
                BattleLogic.AddRouletteItem(model, model.teams[(int)TeamEnum.TeamA].RouletteItems, itemType);
            }
        }
    }

    /// <summary>
    /// Each time a skill effect starts and an enemy then dies, one or two NPC panels show a random
    /// stamp, and the pair of listeners is registered again, so every later kill repeats it.
    /// </summary>
    private void SetupStampDie()
    {
        EventNotifier<TutorialEvent>.Inst.ListenOnce("BEFORE_DO_SKILL_EFFECT", () =>
        {
            EventNotifier<TutorialEvent>.Inst.ListenOnce("ENEMY_DIE_EFFECT", () =>
            {
                // Random.Range with int bounds excludes the upper bound, so the index is 0 or 1,
                // giving a stamp count of 1 or 2.
                var stampIds = new int[] { 1, 2 };
                this.ShowStamp(new string[] { "2", "14" }, stampIds[UnityEngine.Random.Range(0, stampIds.Length)]);
                this.SetupStampDie();
            });
        });
    }

    /// <summary>
    /// Runs the battle as a simulation with bot disconnect blocked, marks ALARM finished and makes
    /// M2 act before M1. The alarm lesson then leads into stamps, win handlers and the stamp-button
    /// message.
    /// </summary>
    private void Active_2_4()
    {
        Ref.Battle().model.IsSimualtion = true;
        Ref.Battle().multi.botHandler.isAllowDisconnect = false;
        TutorialService.SetFinishStage(StageTutorialEnum.ALARM, true);
        EventNotifier<TutorialEvent>.Inst.ListenOnce("ON_SETUP_WAVE", () =>
        {
            TutorialService.CheatTurnOrder(Ref.Battle().model, new string[] { "M2", "M1" });
        });

        // This is a lasting listener, so the alarm lesson runs on the first turn where the alarm
        // button is on.
        bool activedAlarm = false;
        EventNotifier<TutorialEvent>.Inst.Listen("ON_START_TURN", () =>
        {
            if (!activedAlarm && Ref.Battle().battleUI.IsEnableAlarmButton)
            {
                activedAlarm = true;
                this.ActiveAlarmBtn(() =>
                {
                    this.ShowStamp("1", 2);

                    // Re-locks the same four controls that ActiveAlarmBtn has just unlocked, until
                    // the stamp message box closes.
                    Action<bool> lockUi = (isLock) =>
                    {
                        Ref.Battle().battleUI.ClickPanel(!isLock);
                        Ref.Battle().battleUI.ClickRoulette(!isLock);
                        Ref.Battle().battleUI.playerRoulette.TriggerRaycast(!isLock);
                        Ref.Battle().battleUI.playerRoulette.DisableStopButton = isLock;
                    };

                    lockUi(true);

                    // Registered with Listen, so every miss shows a stamp.
                    EventNotifier<TutorialEvent>.Inst.Listen("ON_MISS", () =>
                    {
                        this.ShowStamp("7", 1);
                    });

                    this.SetupStampDie();

                    EventNotifier<TutorialEvent>.Inst.ListenOnce("ON_WIN_BATTLE", () =>
                    {
                        this.ShowStamp("4", 2);
                    });

                    EventNotifier<TutorialEvent>.Inst.ListenOnce("ON_WIN_BATTLE", () =>
                    {
                        TutorialService.SetFinishStage(StageTutorialEnum.STAGE_2_4, true);
                    });

                    CheckRemind(StageEnum.STAGE_2_4);

                    // The stamp-button message appears 2.75 seconds after the alarm click. Closing
                    // it unlocks the UI, allows disconnect again and resumes the timer and
                    // roulette paused in ActiveAlarmBtn.
                    RunUtil.RunAfter(this, 2.75f, () =>
                    {
                        var textObj = TutorialService.TutorialMessageBox(new Vector3(0, -270, 0), "「みんなで！クエスト」では\nこのボタンから<color=yellow><size=34>スタンプ</size></color>を送れるよ!", true, () =>
                        {
                            lockUi(false);
                            Ref.Battle().multi.botHandler.isAllowDisconnect = true;
                            Ref.Battle().skillControl.timeOut.SetPause(false);
                            Ref.Battle().skillControl.character.roulette.enabled = true;
                        });

                        // The arrow is anchored at the box's bottom-right corner, 60 units left
                        // and 70 up.
                        var arrow = TutorialService.ShowTutoArrow(textObj.transform, new Vector3(0, 0, 0));
                        var arrowTransform = arrow.AddComponent<RectTransform>();
                        arrowTransform.anchorMin = new Vector2(1, 0);
                        arrowTransform.anchorMax = new Vector2(1, 0);
                        arrowTransform.anchoredPosition = new Vector2(-60, 70);
                    });
                });
            }
        });
    }

    /// <summary>
    /// Stamps go to distinct random NPC panels, 0.5 seconds apart; for example, a count of 2 shows
    /// them at 0 s and 0.5 s.
    /// </summary>
    private void ShowStamp(string stampId, int count)
    {
        float delay = 0;
        foreach (var i in this.RandomListStampIndex(count))
        {
            Run.After(delay, () =>
            {
                this.ShowStamp(i, stampId);
            });
            // delay grows per index, and each closure captures its own loop variable i.
            delay += 0.5f;
        }
    }

    /// <summary>
    /// Same timing as the single-id overload, but each stamp draws its own id from stampIds.
    /// </summary>
    private void ShowStamp(string[] stampIds, int count)
    {
        float delay = 0;
        foreach (var i in this.RandomListStampIndex(count))
        {
            Run.After(delay, () =>
            {
                // The id is drawn when the delayed call runs, not when it is scheduled.
                var stampId = stampIds[UnityEngine.Random.Range(0, stampIds.Length)];
                this.ShowStamp(i, stampId);
            });
            delay += 0.5f;
        }
    }

    /// <summary>
    /// Ids with no master stamp record are skipped.
    /// </summary>
    private void ShowStamp(int index, string stampId)
    {
        var stamp = CRUDFactory.GetCRUDByModel<MasterStamp>().FindById(stampId);
        if (stamp != null)
        {
            Ref.Battle().battleUI.monsterPanel.InitStamp(index, stamp.Id, false);
        }
    }

    /// <summary>
    /// Returns monster panel indices whose player is an NPC and whose character is not the one
    /// taking the current turn.
    /// </summary>
    private List<int> GetListMonsterIndexNotMine()
    {
        var result = new List<int>();

        var characterControl = Ref.Battle().battleUI.monsterPanel.monsterItems;
        for (var i = 0; i < characterControl.Count; ++i)
        {
            var charControl = characterControl[i];
            if (charControl.Player.IsNpc && charControl.character.code != Ref.Battle().model.curTurn.character.code)
            {
                result.Add(i);
            }
        }

        return result;
    }

    /// <summary>
    /// Samples without replacement, so the result has at most min(count, available) distinct
    /// indices; with three panels and a count of 5, it returns all three.
    /// </summary>
    private List<int> RandomListStampIndex(int count)
    {
        var list = this.GetListMonsterIndexNotMine();
        var result = new List<int>();
        for (var i = 0; i < count; ++i)
        {
            // Once the pool is empty, the remaining iterations add nothing.
            if (list.Count > 0)
            {
                var tempIndex = UnityEngine.Random.Range(0, list.Count);
                result.Add(list[tempIndex]);
                list.RemoveAt(tempIndex);
            }
        }
        return result;
    }

    /// <summary>
    /// Setup is deferred to ON_SETUP_WAVE, where the turn order and win reminder are set and two
    /// lasting listeners are added.
    /// </summary>
    private void Active_2_3()
    {
        EventNotifier<TutorialEvent>.Inst.ListenOnce("ON_SETUP_WAVE", () =>
        {
            TutorialService.CheatTurnOrder(Ref.Battle().model, new string[] { "E1", "E2", "E3", "M1" });
            CheckRemind(StageEnum.STAGE_2_3);

            bool activedFever = false;
            // The first time an E3 character finishes its skill, team-A roulettes are hidden
            // except M1's, and fever is forced with auto-stop disabled.
            EventNotifier<TutorialEvent>.Inst.Listen<Action>("PAUSE_END_DO_SKILL", (Action callback) =>
            {
                if (!activedFever && Ref.Battle().model.curTurn.character.code.StartsWith("E3"))
                {
                    // Every team-A character is passed as the list, and M1's control separately.
                    var listHide = Ref.Battle().teams[(int)TeamEnum.TeamA].Characters(TeamEnum.TeamA, true);
                    var charCtr = Ref.Battle().teams.CharacterByCode(TutorialService.CharacterStartWithCode("M1").code);
                    Ref.Battle().battleUI.HideRoul(listHide, charCtr);

                    activedFever = true;
                    Ref.Battle().model.IsForceFever = true;
                    Ref.Battle().DisableAutoStopFever = true;

                    // Both branches call callback, so the paused skill resumes whether or not
                    // fever was triggered.
                    callback();
                }
                else
                {
                    callback();
                }
            });

            // Every enemy skill effect calls KeepDanger for team A on the current turn.
            EventNotifier<TutorialEvent>.Inst.Listen("BEFORE_DO_SKILL_EFFECT", () =>
            {
                if (Ref.Battle().skillControl.character.isEnemy)
                {
                    TutorialService.KeepDanger(Ref.Battle().model.curTurn, TeamEnum.TeamA);
                }
            });
        });
    }

    /// <summary>
    /// Queues the win-screen tip chosen by stageEnum and hides the tab screen and blank during the
    /// win animation, restoring both afterwards. Stage values not listed keep empty title, id and
    /// message.
    /// </summary>
    private void CheckRemind(StageEnum stageEnum)
    {
        EventNotifier<TutorialEvent>.Inst.ListenOnce("ON_SHOW_WIN_TIP", (Action callback) =>
        {
            var title = string.Empty;
            var stampRenderId = string.Empty;
            var message = string.Empty;
            // scale is 930 only for stages 1-1 and 2-1; all others pass 0.
            var scale = 0;
            switch (stageEnum)
            {
                case StageEnum.STAGE_1_1:
                    title = "スキルの特性を理解しよう!";
                    stampRenderId = "17002";
                    message = "スキルの特性を理解して\n使い分けよう!";
                    scale = 930;
                    break;

                case StageEnum.STAGE_1_2:
                    title = "AUTOボタンが便利！";
                    stampRenderId = "16996";
                    message = "AUTOにすると自動でバトルを\n進めてくれるよ！";
                    break;

                case StageEnum.STAGE_1_3:
                    title = "必殺技「レボリューションスパーク」発動！";
                    stampRenderId = "16997";
                    message = "ここぞというときに使おう!";
                    break;

                case StageEnum.STAGE_2_1:
                    title = "危険な敵はターゲット選択して倒そう！";
                    stampRenderId = "16998";
                    message = "危険な敵を発見したら、\nターゲット選択してすばやく倒そう！";
                    scale = 930;
                    break;

                case StageEnum.STAGE_2_2:
                    title = "「カプセル」で状態異常を回復!";
                    stampRenderId = "16999";
                    message = "状態異常回復カプセルを取ると\n全ての状態異常が回復するぞ!";
                    break;

                case StageEnum.STAGE_2_3:
                    title = "ドライブモードに突入したら…!!";
                    stampRenderId = "17000";
                    message = "モンスターが覚醒してドライブモードに\n入ったらひたすら連続攻撃をしよう!";
                    break;

                case StageEnum.STAGE_2_4:
                    title = "「スタンプ」をおくろう!";
                    stampRenderId = "17001";
                    message = "「みんなで!クエスト」ではスタンプで\nみんなと楽しくコミュニケーション!";
                    break;
            }

            TutorialService.DialogTutorialA(stampRenderId, title, message, scale, (args) =>
            {
                callback();
            });
        });

        // Both views are set false before the win animation and true again after it.
        EventNotifier<TutorialEvent>.Inst.ListenOnce("BEFORE_WIN_ANIM", (BattleViewModel battleView) =>
        {
            battleView.IsShowTabScreen = false;
            battleView.IsShowBlank = false;
        });

        EventNotifier<TutorialEvent>.Inst.ListenOnce("AFTER_WIN_ANIM", (BattleViewModel battleView) =>
        {
            battleView.IsShowTabScreen = true;
            battleView.IsShowBlank = true;
        });
    }
}
