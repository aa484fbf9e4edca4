/*
 * Runs one character's turn in a networked battle, from showing the turn to handing the result
 * back to the battle controller. Active resolves the character and shows the turn UI, then calls
 * SkillNormal. SkillNormal starts the roulette through AI, bot, auto or manual play, or opens an
 * enemy special skill. A roulette stop goes through OnRouletteStop and CallDoSkill into Skill.
 * Skill runs BattleLogic.SkillUtils, which calls back DoSkill or DoSpecialSkill; these show
 * effects and end in FinishSkill. Peers stay in step through the RPCs registered in Awake, which
 * are locked and unlocked per phase. IsHandleLogic picks the one client that drives each step, and
 * a warning, comeback and force-interrupt exchange handles idle players.
 */
#define LOGGER
using BattleProto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Battle
{
    /// <summary>
    /// Unity serializes the public fields below; character is hidden from the inspector because
    /// Active resolves it again for every turn.
    /// </summary>
    [BasicView]
    public class SkillControl : BetterBehaviour
    {

        /// <summary>
        /// Every RPC of this component is bound to this view in Awake and then gated by Lock and
        /// UnLock calls that name the same handler methods.
        /// </summary>
        public NetworkView networkView;
        /// <summary>
        /// Started in SkillNormal only when IsTimeOut is set and SkipTimeOut has not suppressed it;
        /// on expiry it calls TimeOut, and FixedAction stops it.
        /// </summary>
        public RouletteTimeout timeOut;

        /// <summary>
        /// Each special skill view gets its OnStopAction set to OnSpecialSkill inside a
        /// battle.instance load callback, and FinishSkill clears it so a late stop cannot reach a
        /// finished turn.
        /// </summary>
        public PlayerSpecialSkill playerSpecialSkill;
        public EnemySpecialSkill enemySpecialSkill;


        public BattleControl battle;
        /// <summary>
        /// The control for turn.character, looked up by code in Active; most other members act on
        /// its roulette and Player.
        /// </summary>
        [HideInInspector] public CharacterControl character;

        /// <summary>
        /// Assigned in Active and filled in by CallDoSkill or OnSpecialSkill;
        /// DoSpecialSkill(byte[]) replaces it with the turn decoded from the network.
        /// </summary>
        public Turn turn;
        /// <summary>
        /// Set in Setup; true only when the battle mode matches and at least one other member is
        /// still connecting.
        /// </summary>
        public bool IsTimeOut { get; set; }

        /// <summary>
        /// The timer uses 20 seconds normally and 10 seconds once the player already carries any
        /// warning (see SkillNormal).
        /// </summary>
        public const float TimeOutNormal = 20;
        public const float TimeOutWarning = 10;

        private bool skipTimeOut;

        /// <summary>
        /// -1 means no forced slot. Any other value makes OnRouletteStop accept only a stop on the
        /// skill whose startPoint equals that slot's, and respin otherwise.
        /// </summary>
        private int forceSkillPoint = -1;
        /// <summary>
        /// The pending delayed special-skill activation scheduled by ActiveAuto; cancelled when
        /// auto is switched off and in FixedAction.
        /// </summary>
        private Run autoRun;

        /// <summary>
        /// Set by Setup and cleared after a player's third warning, so no further warnings are
        /// raised this battle.
        /// </summary>
        [SerializeField]
        private bool iWarning;

        public TurnUI turnUi;

        /// <summary>
        /// Target picked when the roulette result is synced; CallDoSkill copies it into
        /// turn.targetEnemy only for players that are not NPCs.
        /// </summary>
        public Character lockTarget;

        /// <summary>
        /// beforeDoSkill fires on every normal skill and stays set. triggerBeforeDoSkill fires once
        /// and is nulled after use. onDoSkill runs at the start of DoSkill.
        /// </summary>
        public Action<Turn> beforeDoSkill;
        public Action<Turn> triggerBeforeDoSkill;
        public Action onDoSkill;

        /// <summary>
        /// Holds at most one entry: the roulette speed saved when auto play took over, restored and
        /// cleared when auto is switched off.
        /// </summary>
        public List<float> preSpeeds;


        /// <summary>
        /// Binds each incoming RPC name to its handler. The Lock and UnLock calls elsewhere refer
        /// to these same delegates, so changing a binding here changes what those calls gate.
        /// </summary>
        public void Awake()
        {
            networkView.AddRpc(DoSpecialSkill, "DoSpecialSkill", true, true, true);
            networkView.AddRpc(ActivceSpecialSkill, "ActivceSpecialSkill", true, true, true).CheckPoint(true, false);
            networkView.AddRpc(SyncRou, "SyncRou ", true, true, true).CheckPoint(true, true);
            networkView.AddRpc(SyncPostion, "SyncPostion", true, true, true).CheckPoint(false, false);
            networkView.AddRpc(PlayerComeback, "PlayerComeBack", false, true, false);
            networkView.AddRpc(ForceInterrupt, "ForceInterrupt", false, true, false);
            networkView.AddRpc(PlayerWarning, "Pl ayerWarning", false, true, true);
        }

        /// <summary>
        /// Delays by whatever CheckHPBossWarning returns, then sets up the turn. The turn UI
        /// callback either runs Skill straight away with no roulette (skill disabled this cycle) or
        /// calls SkillNormal. For enabled turns it also requests a control change to the
        /// character's player. IsHandleLogic makes every client that cannot drive the character
        /// request it, and the master also requests it for NPC-driven characters.
        /// </summary>
        public void Active(Battle _model, Turn _turn)
        {
            Run.After(battle.CheckHPBossWarning(0f), () =>
            {
                // In the tutorial, the turn character's DisableCycle is zeroed and its
                // PreparationReaction dropped before the disable checks below read them.
                if (TutorialService.IsTutorial())
                {
                    var model = _turn.character;
                    model.DisableCycle = 0;
                    model.PreparationReaction = null;
                }
                turn = _turn;
                // Clears the previous turn's target so a stale pick is never copied into this
                // turn.
                lockTarget = null;
                character = battle.teams.CharacterByCode(turn.character.code);
                character.TurnOn(true);

                // The full-MP display on the roulette follows whether the character can use its
                // special skill right now.
                character.roulette.ActiveFullMp(character.character.IsCanSpecSkill());
                if (!character.isEnemy)
                {
                    StageTutorial.Instance.ActiveSkillMonster();
                    Tutorial2.Instance.ActiveSkillMonster(character);
                    EventNotifier<TutorialEvent>.Inst.Notify("ACTIVE_SKILL_MONSTER");
                }
                battle.battleUI.ShowTurn(turn, ui =>
                {
                    turnUi = ui;
                    // A disabled turn never spins. Skill runs with the turn as it stands, one
                    // second after the turn UI finishes.
                    if (turn.character.IsSkillDisableCycle() || turn.character.IsDisableCycle())
                    {
                        Run.After(ui.TimeUp() + 1, () =>
                                {
                                    this.Skill(battle.model, turn);
                                }).AddTo();
                    }
                    else
                    {
                        SkillNormal();
                    }
                });
                // Worked cases for the block below. With an NPC character on the master,
                // IsHandleLogic returns true without running unHandle, and the Master branch then
                // runs it. On another client, canHandle is false, so IsHandleLogic itself runs it.
                // For a human player's own client, neither call happens.
                if (!turn.character.IsSkillDisableCycle() && !turn.character.IsDisableCycle())
                {
                    Action unHandle = () =>
                    {
                        networkView.ChangePlayer(character.Player, OnChangeCtr, "Skill Change player");
                    };
                    IsHandleLogic(character, unHandle);
                    if (character.IsNpc() || character.Player.IsNpc)
                    {
                        if (battle.Mine.Master)
                        {
                            unHandle.Exec();
                        }
                    }
                }
            }).AddTo();
        }

        /// <summary>
        /// Binds the roulette's result and sync callbacks to this component, then splits by who
        /// drives the character. An NPC enemy either opens its special skill (when allowed) or
        /// spins through EnemyAttack. Any other character gets the player stop button bound to
        /// roulette.Stop and a think bubble on clients that do not own it. After the turn UI delay,
        /// non-NPC characters start their roulette. In every branch the position and result sync
        /// RPCs are then unlocked.
        /// </summary>
        public void SkillNormal()
        {
            var logS = new StringBuilder();
            logS.AppendFormat("SkillNormal ");

            this.character.roulette.OnResult = this.OnRouletteStop;
            this.character.roulette.OnSyncData = this.OnSyncRou;
            this.character.roulette.OnSyncPostion = OnSyncPostion;

            if (character.isEnemy && character.IsNpc())
            {
                logS.AppendFormat("Enemy IsCanSpecSkill {0}", character.character.IsCanSpecSkill());
                if (character.character.IsCanSpecSkill())
                {
                    // The skill type is marked Special before the enemy special skill view loads,
                    // so the turn already reads as a special skill while the view plays.
                    turn.info.skillType = SkillTypeEnum.Special;
                    battle.instance.LoadEnemySpecialSkill(() =>
                    {
                        enemySpecialSkill.OnStopAction = OnSpecialSkill;

                        StageTutorial.Instance.CheckEnemySpecialSkill(() =>
                        {
                            enemySpecialSkill.Active(character, battle.teams.Characters(character.character.team.EnemyTeam()));
                        });
                    });
                    logS.AppendFormat(" SpecSkill ");
                    SceneManager.Instance.HideDialog();
                }
                else
                {
                    logS.AppendFormat(" Normal ");
                    this.EnemyAttack();
                }
            }
            else
            {
                logS.AppendFormat(" Monster Normal Skill");
                battle.battleUI.playerRoulette.OnStopAction = character.roulette.Stop;
                character.ShowThink(!character.Player.IsMine);
            }

            // The spin setup waits for the turn UI to finish its intro. In the tutorial it waits
            // 1.5 seconds longer when the last listed turn belongs to the other team.
            var delay = turnUi.TimeUp(true);
            if (TutorialService.IsTutorial() && turn.info.team != battle.battleUI.lstTurn.info.team)
            {
                // Add more time because next player is enemy
                delay += 1.5f;
            }
            Run.After(delay, () =>
            {
                // NPC characters were already handled above, so only player-owned characters,
                // including bot-controlled ones, reach this branch.
                if (!character.IsNpc())
                {
                    if (character.Player.IsNpc)
                    {
                        // AUTO
                        var idx = BattleAI.AutoAttack(battle.model, character.character);
                        // A negative index from AutoAttack means the AI chose the special skill.
                        // Every client enables the special skill listener and the roulette, but
                        // only the master presses the special button, two seconds later.
                        if (idx < 0)
                        {
                            // Run Special Skill
                            SpecialSkillLister();
                            character.roulette.Active();
                            if (battle.Mine.Master)
                            {
                                Run.After(2, battle.battleUI.playerRoulette.ActiveSpecialSkill).AddTo();
                            }
                        }
                        else
                        {
                            // The spin count comes from RandomRange(4, 6, seed) with a seed taken
                            // from the battle model. Only the master runs the bot spin; other
                            // clients just activate the roulette and receive the result by sync.
                            var c = RandomService.RandomRange(4, 6, BattleLogic.GetRandomSeed(battle.model));

                            if (battle.Mine.Master)
                            {
                                character.roulette.RunAutoBot(idx, c);
                            }
                            else
                            {
                                character.roulette.Active();
                            }
                        }
                    }
                    else
                    {
                        // MANUAL
                        character.roulette.Active();
                        // Manual spins set the tutorial download thread's PauseDownloadThread
                        // flag; CallDoSkill clears it once a result arrives in the tutorial.
                        TutorialManager.Instance.PauseDownloadThread = true;
                    }
                    character.roulette.ActiveSkill(battle.model, turn);

                    // The timer needs its view loaded first. The duration is read when loading
                    // completes: 0 warnings gives 20 seconds, 1 or more gives 10.
                    if (!skipTimeOut && IsTimeOut)
                    {
                        battle.instance.LoadTimeOut(() =>
                        {
                            timeOut.timer = character.Player.nWarning > 0 ? TimeOutWarning : TimeOutNormal;
                            timeOut.OnTimeOutAction = TimeOut;
                            timeOut.Active(character.Player);
                        });
                    }
                    if (character.character.IsCanSpecSkill())
                    {
                        SpecialSkillLister();
                    }
                    // Auto play is wired only for the local owner. preSpeeds is emptied so
                    // ActiveAuto saves the current speed, and passing false lets ActiveAuto
                    // stretch the first auto spin over the turn UI transition. Later toggles
                    // arrive through onActiveAuto.
                    if (character.Player.IsMine)
                    {
                        this.preSpeeds.Clear();
                        ActiveAuto(battle.battleUI.isAutoOn, false);
                        battle.battleUI.onActiveAuto = b =>
                        {
                            ActiveAuto(b);
                        };
                    }
                    // A player who already carries a warning when a new turn starts gets the next
                    // warning straight away.
                    if (iWarning && character.Player.IsMine && character.Player.nWarning > 0)
                    {
                        PlayerWarningMine();
                    }
                }

                // Reached for every character type, so remote position and result messages are
                // accepted from here until OnRouletteStop or a sync locks them again.
                networkView.UnLock(SyncPostion);
                networkView.UnLock(SyncRou, true);
            }).AddTo();
        }

        /// <summary>
        /// Picks the enemy's stop index with CustomTatic and a spin count from RandomRange(3, 5,
        /// seed). Only the master spins; other clients activate the roulette and wait for sync. A
        /// tutorial can override the index through CHEAT_STOP_INDEX. The lambda writes the captured
        /// idx, so the delayed spin reads the override if it comes before the delay ends, while the
        /// immediate spin sees it only if it fires during the ENEMY_ATTACK notification.
        /// </summary>
        private void EnemyAttack()
        {
            var idx = BattleAI.CustomTatic(battle.model, battle.model.curTurn.character);
            var c = RandomService.RandomRange(3, 5, BattleLogic.GetRandomSeed(battle.model));

            EventNotifier<TutorialEvent>.Inst.SingleListen("CHEAT_STOP_INDEX", (int index) =>
            {
                idx = index;
            });
            EventNotifier<TutorialEvent>.Inst.Notify("ENEMY_ATTACK");

            if (battle.Mine.Master)
            {
                var isTutorial = TutorialService.IsTutorial();
                // In the tutorial, when the last listed turn belongs to the local team, the enemy
                // spin waits TutorialService.DelayTurnTime() seconds.
                if (isTutorial && (battle.battleUI.lstTurn.character.team == battle.Mine.team)) //als player turn
                {
                    Run.After(TutorialService.DelayTurnTime(), () =>
                    {
                        character.roulette.RunAuto(idx, c);
                        TutorialManager.Instance.PauseDownloadThread = true;
                    }).AddTo();
                }
                else
                {
                    character.roulette.RunAuto(idx, c);

                    if (isTutorial)
                    {
                        TutorialManager.Instance.PauseDownloadThread = true;
                    }
                }
            }
            else
            {
                character.roulette.Active();
            }
            character.roulette.ActiveSkill(battle.model, turn);
        }

        /// <summary>
        /// Switches auto play for the local player's roulette. It does nothing for enemies, for a
        /// null character, or when the roulette has no runs. Turning it on disables the stop
        /// button, saves the speed, sets the speed to 0.2, and either schedules the special skill
        /// or spins to the AI's index. Turning it off restores the speed and a single plain run,
        /// and rebinds the stop button.
        /// </summary>
        public void ActiveAuto(bool active, bool forcus = true)
        {
            if (character == null || character.isEnemy)
            {
                return;
            }

            if (character.roulette.runs.Count == 0)
            {
                return;
            }
            battle.battleUI.playerRoulette.EnableStop(!active);
            battle.battleUI.playerRoulette.IsAutoSpecialSkill = active;

            if (active)
            {
                preSpeeds.Clear();
                preSpeeds.Add(character.roulette.speed);
                character.roulette.speed = 0.2f;
                battle.battleUI.playerRoulette.OnStopAction = null;
                autoRun.AbortSafe();
                var idx = BattleAI.AutoAttack(battle.model, character.character);
                var circle = BattleAI.GetAutoCycle(character.character);
                // With speed 0.2, the special skill fires after 0.2 to 0.4 seconds. At turn start
                // with a transition, the wait also grows by TimeUp(false) - TimeUp(true) - 0.5:
                // for example 3 and 1 add 1.5 seconds, and three more circles are spun.
                var t = character.roulette.speed * UnityEngine.Random.Range(1f, 2f);
                if (!forcus && turnUi.IsHasTransition)
                {
                    circle += 3;
                    t += turnUi.TimeUp(false) - turnUi.TimeUp(true) - 0.5f;
                }

                // A poisoned character's auto spin is cut to one circle, whatever GetAutoCycle or
                // the transition added.
                if (character.character.StatusList.Any(s => s.masterStateEffect.StatusType == StatusTypeEnum.POISONED))
                {
                    circle = 1;
                }

                // The special skill is used only when the button is enabled and the AI returned
                // -1. Any other case falls back to a spin, even with index -1.
                if (battle.battleUI.playerRoulette.IsEnableSpecialSkill() && idx == -1)
                {
                    //Run Special Skill
                    autoRun = Run.After(t, battle.battleUI.playerRoulette.ActiveSpecialSkill).AddTo();
                }
                else
                {
                    character.roulette.RunAutoNoneBadState(idx, circle);
                }
            }
            else
            {
                // preSpeeds is empty when auto was never switched on this turn; the current speed
                // is then kept.
                if (preSpeeds.Count > 0)
                {
                    character.roulette.speed = preSpeeds[0];
                    preSpeeds.Clear();
                }
                // The auto runs are replaced with one plain RouletteRun.Run() so the manual stop
                // button controls the spin again.
                character.roulette.runs.Clear();
                character.roulette.runs.Add(RouletteRun.Run());
                battle.battleUI.playerRoulette.OnStopAction = character.roulette.Stop;
                autoRun.AbortSafe();
            }
        }

        /// <summary>
        /// Closes the turn. FixedAction and the cleared callbacks stop any further activation,
        /// control-change requests are dropped, and the default RPC locks are restored. After
        /// delayTime, post-skill logic runs, the roulette is detached and reset, and
        /// battle.OnFinish receives _turn. If a tutorial listens for PAUSE_END_DO_SKILL, that
        /// continuation is handed to the listener instead of run directly, and the turn waits until
        /// the listener calls it.
        /// </summary>
        public void FinishSkill(float delayTime, Turn _turn)
        {
            FixedAction();
            if (enemySpecialSkill != null)
            {
                enemySpecialSkill.OnStopAction = null;
            }

            if (playerSpecialSkill != null)
            {
                playerSpecialSkill.OnStopAction = null;
            }
            networkView.ClearChangePlayer();
            networkView.LockDefaults();

            Run.After(delayTime, () =>
            {
                Action a = () =>
                {
                    Tutorial2.Instance.EndDoSkill(() =>
                    {
                        BattleLogic.PostDoSkill(battle.model);
                        character.roulette.OnSyncData = null;
                        character.roulette.OnSyncPostion = null;
                        character.TurnOn(false);
                        character.roulette.ResetRoulette();
                        battle.OnFinish(_turn);
                    });
                };
                if (EventNotifier<TutorialEvent>.Inst.HasEvent("PAUSE_END_DO_SKILL"))
                {
                    EventNotifier<TutorialEvent>.Inst.Notify("PAUSE_END_DO_SKILL", a);
                }
                else
                {
                    a();
                }
            }).AddTo();

        }

        /// <summary>
        /// Shuts every path that could still start an action for this turn: the auto toggle, a
        /// pending auto special skill, the timer, the special skill button, and the
        /// ActivceSpecialSkill RPC. It runs when a result is synced in either direction, and again
        /// in FinishSkill.
        /// </summary>
        public void FixedAction()
        {
            battle.battleUI.onActiveAuto = null;
            autoRun.AbortSafe();
            if (timeOut != null)
            {
                timeOut.Stop();
            }
            battle.battleUI.playerRoulette.OnActiveSpecialSkill = null;
            networkView.Lock(ActivceSpecialSkill);
        }



        /// <summary>
        /// On the owner's client, the timeout forces a skip, and the owner also gets a warning when
        /// warnings and timeouts are both on. Other clients first ask to take control;
        /// OnChangeCtrSkip then performs the skip on whichever client becomes owner.
        /// </summary>
        public void TimeOut()
        {
            if (character.Player.IsMine)
            {
                ForceSkip();
                if (iWarning && IsTimeOut)
                {
                    PlayerWarningMine();
                }
            }
            else
            {
                networkView.ChangePlayer(character.Player, OnChangeCtrSkip, "Skill Change => Skill");
            }
        }

        /// <summary>
        /// Marks the turn as skipped and sends the roulette data with the skip flag. In MULTI and
        /// PVP battles the player's stop trigger also stays disabled until the next turn.
        /// </summary>
        private void ForceSkip()
        {
            this.turn.iSkip = true;
            character.roulette.SendData(true);

            if (battle.model.BattleInfo == BattleType.MULTI || battle.model.BattleInfo == BattleType.PVP)
            {
                battle.battleUI.playerRoulette.DisableTriggerUntilNextTurn = true;
            }
        }

        /// <summary>
        /// Runs the resolved turn through BattleLogic.SkillUtils. The callbacks are the skill step,
        /// the before-skill hooks, DoSkill and DoMonsterItemEffect. When the roulette item for this
        /// turn is BIG_FIGHT, the item effect, a countdown and a big-fight special skill play
        /// first, and the normal skill flow starts only after the big-fight result has been shown.
        /// </summary>
        public void Skill(Battle model, Turn turn)
        {
            character.ShowThink(false);
            battle.battleUI.ShowMissBangBefore(character, turn);

            Action actionSkill = () =>
            {
                BattleLogic.SkillUtils(model, turn, BattleLogic.Skill, BattleLogic.DoSkill, () =>
                {
                    this.beforeDoSkill.Exec(turn);
                    this.triggerBeforeDoSkill.Exec(turn);
                    this.triggerBeforeDoSkill = null;
                    EventNotifier<TutorialEvent>.Inst.Notify("BEFORE_DO_SKILL_EFFECT");
                }, null, this.DoSkill, this.DoMonsterItemEffect);
            };

            var itemResult = BattleService.GetRouletteItem(model, turn, -1);
            if (itemResult != null && itemResult.Item == ItemTypeEnum.BIG_FIGHT)
            {
                battle.battleUI.CheckItemEffect(turn, () =>
                {
                    battle.battleUI.EffectCountDown(() =>
                    {
                        //Skill
                        battle.instance.LoadEnemySpecialSkill(() =>
                        {
                            enemySpecialSkill.ActiveBigFight();
                            enemySpecialSkill.OnStopAction = rs =>
                            {
                                // The big-fight result is applied to the model before display. No
                                // winner shows DRAW, a win for battle.MyTeam() shows WIN, and any
                                // other team shows LOSE.
                                BattleLogic.BigFight(model, rs.bigFight);
                                var status = rs.bigFight == TeamEnum.None
                                    ? AniSpecialSkillResult.StatusResult.DRAW
                                    : rs.bigFight == battle.MyTeam()
                                        ? AniSpecialSkillResult.StatusResult.WIN
                                        : AniSpecialSkillResult.StatusResult.LOSE;

                                battle.battleUI.EffectBigFightResult(status, actionSkill);
                            };
                        });
                    });
                });
            }
            else
            {
                actionSkill.Exec();
            }
        }

        /// <summary>
        /// Handles the roulette result on the local client. Sync RPCs are locked so no further
        /// position or result messages are taken for this spin, and the roulette sound is stopped,
        /// with the miss sound for a miss. Enemies and unforced spins go straight to CallDoSkill.
        /// With a forced slot, for example slot 2, a stop is accepted only when its startPoint
        /// equals SkillOfPoint(2).skill.startPoint; otherwise RetrySkill spins again.
        /// </summary>
        public void OnRouletteStop(Roulette.Result result)
        {
            battle.battleUI.playerRoulette.ResetTrigger();
            networkView.Lock(SyncRou);
            networkView.Lock(SyncPostion);

            if (SoundManager._Instance != null)
            {
                SoundManager._Instance.StopSFX(SoundTypeEnum.ROULETTE_START);
                if (result.skill.masterSkill.IsMiss)
                {
                    battle.battleUI.soundMiss.Play();
                }
            }
            if (this.character.isEnemy)
            {
                CallDoSkill(result);
            }
            else if (this.forceSkillPoint < 0)
            {
                CallDoSkill(result);
            }
            else
            {
                var skilReal = character.roulette.SkillOfPoint(forceSkillPoint).skill;
                if (skilReal.startPoint == result.skill.startPoint)
                {
                    this.forceSkillPoint = -1;
                    CallDoSkill(result);
                }
                else
                {
                    RetrySkill();
                }
            }
        }

        /// <summary>
        /// Re-binds the result and stop callbacks, restarts the roulette with the forced slot
        /// highlighted, and sets ForceStopTrigger for the retry.
        /// </summary>
        private void RetrySkill()
        {
            character.roulette.OnResult = OnRouletteStop;
            battle.battleUI.playerRoulette.OnStopAction = character.roulette.Stop;
            character.roulette.Active();
            character.roulette.SkillOfPoint(forceSkillPoint).Active(true, false);
            character.roulette.ForceStopTrigger = true;
        }






        /// <summary>
        /// Copies the roulette result into the turn: skip flag, skill, target, character and Normal
        /// skill type. It also updates gold and sends the tutorial notifications, then hands over
        /// to Skill. Tutorial waves 1 and 2 replace the target with a fixed enemy per monster code,
        /// matched by code prefix.
        /// </summary>
        private void CallDoSkill(Roulette.Result result)
        {
            if (TutorialService.IsTutorial())
            {
                TutorialManager.Instance.PauseDownloadThread = false;
            }

            if (result.isSkip)
            {
                this.turn.iSkip = true;
            }
            this.turn.useSkill = result.skill;
            // Bot-controlled players keep the target already on the turn; only human players take
            // the target picked at sync time.
            if (!character.Player.IsNpc)
            {
                this.turn.targetEnemy = lockTarget;
            }

            if (turn.character.team == battle.MyTeam() && turn.useSkill.masterSkill.IsAddGold)
            {
                battle.battleUI.UpdateGold();
            }

            EventNotifier<TutorialEvent>.Inst.Notify("CHANGE_USE_SKILL", turn);

            if (character.Player.IsMine && turn.IsMiss)
            {
                EventNotifier<TutorialEvent>.Inst.Notify("ON_MISS");
            }

            if (!character.isEnemy && TutorialService.IsTutorial())
            {
                TutorialFinishStep step = TutorialService.GetFinishStep();
                if (step == TutorialFinishStep.WAVE_1 || step == TutorialFinishStep.WAVE_2)
                {
                    if (character.character != null)
                    {
                        switch (character.character.code)
                        {
                            case "M1":
                                turn.targetEnemy = CharacterStartWithCode("E2");
                                break;
                            case "M2":
                                turn.targetEnemy = CharacterStartWithCode("E1");
                                break;
                            case "M3":
                                turn.targetEnemy = CharacterStartWithCode("E3");
                                break;
                            case "M4":
                                turn.targetEnemy = CharacterStartWithCode("E2");
                                break;
                        }
                    }
                }

            }

            this.turn.character = this.character.character;
            this.turn.rouletteResult = result;
            this.turn.info.skillType = SkillTypeEnum.Normal;
            if (result.listPoisonEffect != null)
            {
                // Poison effects gathered during the spin join the turn's effects. For a heal
                // (negative value), the first character in model order on a team other than the
                // target's has TotalDamage raised by the heal amount: a value of -30 adds 30.
                turn.effects.AddRange(result.listPoisonEffect);

                foreach (var item in result.listPoisonEffect)
                {
                    if (item != null && item.target != null && item.value < 0) //heal continue
                    {
                        var targetChar = battle.model.characters.FirstOrDefault(s => s.team != item.target.team);
                        if (targetChar != null)
                        {
                            targetChar.TotalDamage -= item.value;
                        }
                    }
                }
            }

            if (TutorialService.IsTutorial())
            {
                // In the tutorial the turn's disable cycle is removed before the skill runs.
                turn.RemoveDisableCycle();
            }
            this.Skill(this.battle.model, this.turn);
        }


        /// <summary>
        /// Shows monster item effects from three sources: the acting character's passive effects,
        /// the passive effects of every effect target, and turn.passiveEffects. The last source
        /// shows an item only when it is one of the target's two equipped items. It is also skipped
        /// when the item's first condition is a SELF-scoped USE_SKILL_ATTRIBUTE and the effect's
        /// CharCode differs from its TargetCode. Any exception is caught and discarded, so
        /// SkillUtils continues without the remaining effects.
        /// </summary>
        public void DoMonsterItemEffect()
        {
            try
            {
                foreach (var passiveEffectResult in turn.character.PassiveEffectList)
                {
                    if (passiveEffectResult != null && passiveEffectResult.MonsterItem != null)
                    {
                        battle.battleUI.ActiveItemEffect(passiveEffectResult.character, passiveEffectResult.MonsterItem);
                    }
                }
                foreach (var effectResult in turn.effects)
                {
                    foreach (var passiveEffectResult in effectResult.target.PassiveEffectList)
                    {
                        if (passiveEffectResult != null && passiveEffectResult.MonsterItem != null)
                        {
                            battle.battleUI.ActiveItemEffect(passiveEffectResult.character, passiveEffectResult.MonsterItem);
                        }
                    }
                }
                foreach (var passiveEffectResult in turn.passiveEffects)
                {
                    if (passiveEffectResult != null && passiveEffectResult.MonsterItem != null && passiveEffectResult.target != null && battle != null && battle.battleUI != null)
                    {
                        if ((passiveEffectResult.target.monsterItem != null && passiveEffectResult.MonsterItem.Id == passiveEffectResult.target.monsterItem.Id) ||
                            (passiveEffectResult.target.monsterItem2 != null && passiveEffectResult.MonsterItem.Id == passiveEffectResult.target.monsterItem2.Id)
                            )
                        {
                            var b = true;
                            if (passiveEffectResult.MonsterItem.ListMasterPassiveEffect != null && passiveEffectResult.MonsterItem.ListMasterPassiveEffect.Count > 0 && passiveEffectResult.MonsterItem.ListMasterPassiveEffect[0] != null && passiveEffectResult.MonsterItem.ListMasterPassiveEffect[0].ListSkillCondition!= null && passiveEffectResult.MonsterItem.ListMasterPassiveEffect[0].ListSkillCondition.Count>0 && passiveEffectResult.MonsterItem.ListMasterPassiveEffect[0].ListSkillCondition[0] != null)
                            {
                                var condition = passiveEffectResult.MonsterItem.ListMasterPassiveEffect[0].ListSkillCondition[0];
                                if (condition !=null && condition.ParameterType == ParamaterTypeEnum.USE_SKILL_ATTRIBUTE && condition.ScopeType == ScopeTypeEnum.SELF && passiveEffectResult.CharCode != passiveEffectResult.TargetCode)
                                {
                                    b = false;
                                } 
                            }
                            if (b)
                            {
                                battle.battleUI.ActiveItemEffect(passiveEffectResult.target, passiveEffectResult.MonsterItem);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }



        /// <summary>
        /// Plays the normal skill. The onDoSkill hook and the attacker's item effects go first,
        /// then the miss marker. A BIG_FIGHT turn finishes after the big-fight effect time.
        /// Otherwise the wait before FinishSkill is the longer of the base time and the skill
        /// effect length: base 1 gives a 0.5-second effect a 1-second wait, and base 0 under full
        /// coop gives a 2.4-second effect a 2.4-second wait.
        /// </summary>
        public void DoSkill(Battle model, Turn turn)
        {
            onDoSkill.Exec();

            foreach (var passiveEffectResult in turn.character.PassiveEffectList)
            {
                if (passiveEffectResult != null && passiveEffectResult.MonsterItem != null)
                {
                    battle.battleUI.ActiveItemEffect(passiveEffectResult.character, passiveEffectResult.MonsterItem);
                }
            }

            battle.battleUI.ShowMissBang(character, turn);

            if (turn.ItemType == ItemTypeEnum.BIG_FIGHT)
            {
                FinishSkill(battle.battleUI.EffectItemBigFight(), turn);
            }
            else
            {
                battle.battleUI.CheckItemEffect(turn, () =>
                {
                    var time = 1.0f;
                    try
                    {
                        if (turn.iFullCoop)
                        {
                            time = 0;
                        }

                        var timeShow = 0f;
                        timeShow = battle.battleUI.ShowSkillEffect(character, turn);
                        time = Mathf.Max(time, timeShow);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e, battle.battleUI.gameObject);
                    }

                    FinishSkill(time, turn);
                });
            }
        }

        /// <summary>
        /// Binds the special skill button to OnActiveSpecialSkill and unlocks the RPC that carries
        /// the activation.
        /// </summary>
        private void SpecialSkillLister()
        {
            battle.battleUI.playerRoulette.OnActiveSpecialSkill = OnActiveSpecialSkill;
            networkView.UnLock(ActivceSpecialSkill, true);
        }

        /// <summary>
        /// Only the client that drives the character sends the activation. The payload holds the
        /// selected target's code (empty when none) and the roulette's RoundCount, and
        /// ActivceSpecialSkill consumes it.
        /// </summary>
        public void OnActiveSpecialSkill()
        {
            IsHandleLogic(character, null, () =>
            {
                var target = ReferSingleton<GameController>.Instance.GetTargetCharacter(false);
                var code = target != null ? target.code : string.Empty;
                var roundCount = this.character.roulette.RoundCount;
                this.networkView.RpcOtherMeNow(ActivceSpecialSkill, ProtoUtils.GetBytes(new SyncRou { Target = code, RoundCount = roundCount }));
            });
        }

        /// <summary>
        /// Called when a special skill view stops. It fills the turn from the result as a Special
        /// skill and runs SkillUtils with the special skill steps. Only the one-shot trigger fires
        /// here, not beforeDoSkill.
        /// </summary>
        public void OnSpecialSkill(SpecialSkillResult result)
        {
            Logger.LogMe("Special skill stop:");
            turn.useSkill = result.skill;
            turn.character = result.charControl.character;
            turn.info.skillType = SkillTypeEnum.Special;
            turn.targetEnemy = result.target;
            BattleLogic.SkillUtils(battle.model, turn, BattleLogic.SpecialSkill, BattleLogic.DoSpecialSkill, () =>
            {
                triggerBeforeDoSkill.Exec(turn);
                triggerBeforeDoSkill = null;
            }, null, DoSpecialSkill);
        }

        /// <summary>
        /// ShowSpecialSkill reports the effect length, which becomes the FinishSkill delay.
        /// </summary>
        public void DoSpecialSkill(Battle model, Turn turn)
        {
            battle.battleUI.ShowSpecialSkill(character, turn, t =>
            {
                FinishSkill(t, turn);
            });
        }



        /// <summary>
        /// Called when the local roulette produces sync data; only the driving client sends it. For
        /// player characters the target goes into the payload: bot players take the turn's current
        /// target, humans the target selected in the UI. FixedAction runs first, so no special
        /// skill or auto action can start once a result is being sent.
        /// </summary>
        public void OnSyncRou(SyncRou data)
        {
            IsHandleLogic(character, null, () =>
            {
                FixedAction();
                if (!character.isEnemy)
                {
                    lockTarget = character.Player.IsNpc ? turn.targetEnemy : ReferSingleton<GameController>.Instance.GetTargetCharacter(false);
                    data.Target = lockTarget != null ? lockTarget.code : string.Empty;
                }
                networkView.UnLock(SyncRou, true);
                networkView.RpcOtherMeNow(SyncRou, ProtoUtils.GetBytes(data));
            });
        }

        /// <summary>
        /// The payload is ignored; the message only tells the roulette to collect poison for a
        /// position change. OnSyncPostion is the matching sender, with a null payload.
        /// </summary>
        private void SyncPostion(byte[] msg)
        {
            character.roulette.GetPoison();
        }

        private void OnSyncPostion()
        {
            networkView.RpcOther(SyncPostion, null);
        }

        /// <summary>
        /// Receives another client's roulette result. It closes the turn's remaining actions, locks
        /// further sync messages, resolves lockTarget from the sent code, and feeds the data to the
        /// roulette.
        /// </summary>
        private void SyncRou(byte[] msg)
        {
            FixedAction();
            networkView.Lock(SyncRou);
            networkView.Lock(SyncPostion);
            var data = ProtoUtils.ToRouData(msg);
            lockTarget = battle.model.CharacterByCode(data.Target);
            character.roulette.SyncData(data);
        }



        /// <summary>
        /// Applies a special skill activation. The sent RoundCount is replayed as completed
        /// roulette cycles on the character, and each cycle's poison effect is added to the turn:
        /// RoundCount 2 means two CompleteRouletteCycle calls and up to two effects. The roulette
        /// is cleared and hidden. In PvP, Gachi and arena-rule battles use the arena enemy view
        /// with the target; other PvP uses the enemy view with the enemy team and target control.
        /// Outside PvP the player special skill view is used.
        /// </summary>
        private void ActivceSpecialSkill(byte[] msg)
        {
            var data = ProtoUtils.ToRouData(msg);
            FixedAction();
            turn.info.skillType = SkillTypeEnum.Special;
            SceneManager.Instance.HideDialog();

            networkView.Lock(SyncRou);
            networkView.Lock(SyncPostion);
            networkView.ClearChangePlayer();

            for (int i = 0; i < data.RoundCount; i++)
            {
                var poison = BattleLogic.CompleteRouletteCycle(this.character.character);
                if (poison != null)
                {
                    turn.effects.Add(poison);
                }
            }

            this.character.roulette.runs.Clear();

            if (!character.isEnemy)
            {
                this.character.ShowThink(false);
                battle.battleUI.playerRoulette.ShowRouletteBar(false);
            }
            else
            {
                battle.battleUI.enemyRoulette.Show(false);
            }

            Character target = battle.model.CharacterByCode(data.Target);

            if (battle.model.IsPvP)
            {
                if (battle.model.IsGachi || battle.model.isPvpArenaRule)
                {
                    battle.instance.LoadEnemySpecialSkill(() =>
                    {
                        enemySpecialSkill.OnStopAction = OnSpecialSkill;
                        enemySpecialSkill.ActiveArena(character, target);
                    });
                }
                else
                {
                    var targetCtr = battle.teams.CharacterByCode(target != null ? target.code : string.Empty);
                    battle.instance.LoadEnemySpecialSkill(() =>
                    {
                        enemySpecialSkill.OnStopAction = OnSpecialSkill;
                        enemySpecialSkill.Active(character, battle.teams.Characters(character.character.team.EnemyTeam()), targetCtr);
                    });
                }
                SceneManager.Instance.HideDialog();
            }
            else
            {
                battle.instance.LoadPlayerSpecialSkill(() =>
                {
                    playerSpecialSkill.OnStopAction = OnSpecialSkill;
                    playerSpecialSkill.Active(character, target);
                });
            }
        }

        /// <summary>
        /// RPC handler bound in Awake. The decoded turn replaces both turn and the model's current
        /// turn before the special skill steps run, without the before-skill callback.
        /// </summary>
        public void DoSpecialSkill(byte[] bytes)
        {
            this.battle.model.curTurn = this.turn = ProtoUtils.ToTurn(bytes, this.battle.model);
            BattleLogic.SkillUtils(battle.model, turn, BattleLogic.SpecialSkill, BattleLogic.DoSpecialSkill, null, null, DoSpecialSkill);
        }

        /// <summary>
        /// Runs after a control change. When this client becomes owner of its own character's
        /// player, the player roulette gets a generated control value. If the previous controller
        /// was an NPC, its queued runs are dropped and the roulette restarts for manual play.
        /// </summary>
        public void OnChangeCtr(Player quitter, Player owner)
        {
            if (owner.IsMine && character.Player != null && character.Player.IsMine)
            {
                battle.battleUI.playerRoulette.RunCtr(TurnUI.GenChangeCtr(), owner);
                if (quitter.IsNpc)
                {
                    character.roulette.runs.Clear();
                    character.roulette.Active();
                }
            }
        }

        public void OnChangeCtrSkip(Player quitter, Player owner)
        {
            if (owner.IsMine)
            {
                ForceSkip();
            }
        }

        /// <summary>
        /// The driver of a character is its player's own client, or the master when the character
        /// or its player is an NPC. Because &amp;&amp; binds tighter than ||, the test is ((NPC)
        /// &amp;&amp; Master) || IsMine. Exactly one of the two actions runs, and a null charCtr
        /// counts as not handled.
        /// </summary>
        public bool IsHandleLogic(CharacterControl charCtr, Action unHandle = null, Action handle = null)
        {
            var canHandle = charCtr != null && ((charCtr.IsNpc() || charCtr.Player.IsNpc) && battle.Mine.Master || charCtr.Player.IsMine);
            if (!canHandle)
            {
                unHandle.Exec();
            }
            if (canHandle)
            {
                handle.Exec();
            }
            return canHandle;
        }

        /// <summary>
        /// Returns the first character across all teams whose code starts with the given prefix, or
        /// null when none matches.
        /// </summary>
        private Character CharacterStartWithCode(string code)
        {
            Character target = null;
            foreach (Character item in battle.model.Characters(TeamEnum.None, true))
            {
                var codeTemp = item.code;
                if (codeTemp.StartsWith(code))
                {
                    target = item;
                    break;
                }

            }
            return target;
        }

        /// <summary>
        /// A team that the model does not have is ignored.
        /// </summary>
        public void EnableCoop(TeamEnum teamEnum, bool enable)
        {
            var team = battle.model.TeamOf(teamEnum);
            if (team != null)
            {
                team.isCoop = enable;
            }
        }

        public void SkipTimeOut(bool skip)
        {
            this.skipTimeOut = skip;
        }

        /// <summary>
        /// Also highlights the forced slot on the roulette right away; OnRouletteStop enforces it
        /// until a matching stop clears it.
        /// </summary>
        public void SetForceSkillPoint(int point)
        {
            forceSkillPoint = point;
            character.roulette.SkillOfPoint(point).Active(true, false);
        }


        /// <summary>
        /// Applies to the local player (battle.Mine), not to the turn's character. Each call adds
        /// one warning and plays the alarm and vibration. The first warning shows the first-warning
        /// text and the second the repeat text; the third broadcasts ForceInterrupt with the
        /// player's id and stops warnings. Below three, the count and the current total turn count
        /// are broadcast, and confirming the dialog sends a comeback through OnClickWarningOk.
        /// </summary>
        public void PlayerWarningMine()
        {
            var p = battle.Mine;
            p.nWarning++;
            SceneManager.Instance.HideDialog(ContextEnum.DIALOG_MULTI_WARNING, true);
            battle.battleUI.alarmWarning.Play();
            Handheld.Vibrate();
            if (p.nWarning >= 3)
            {
                iWarning = false;
                networkView.Rpc(ForceInterrupt, ProtoUtils.GetBytes(p.Id), RpcMode.All);
            }
            else
            {
                var s = battle.model.BattleResult.TotalTurn;
                networkView.RpcOtherMeNow(PlayerWarning, WarningPlayer.SerializeToBytes(new WarningPlayer() { PlayerId = p.Id, Segment = s, NWarning = p.nWarning }));
                _usrComeBack = OnClickWarningOk;
                var content = p.nWarning == 1 ? ConstStr.WarningFirst : ConstStr.Warning;

                SceneManager.Instance.ShowMultiWarningDialog(string.Empty, content, (o) =>
                {
                    battle.battleUI.alarmWarning.Stop();
                    _usrComeBack.Exec(p.Id, s, p.nWarning);
                });
            }
        }

        /// <summary>
        /// Holds OnClickWarningOk while the warning dialog is open; OnClickWarningOk clears it when
        /// it runs.
        /// </summary>
        private System.Action<string, int, int> _usrComeBack;
        /// <summary>
        /// Records a remote player's warning count and segment. It then processes queued comebacks,
        /// because a comeback that arrived before this warning can only match now. Warning displays
        /// are refreshed.
        /// </summary>
        public void PlayerWarning(byte[] bytes)
        {
            var data = WarningPlayer.Deserialize(bytes);
            var p = battle.Player(data.PlayerId);
            p.nWarning = data.NWarning;
            p.segmentWarning = data.Segment;
            ProcessPlayerComeback();
            battle.teams.Characters(TeamEnum.None, true).ForEach(c => c.UpdateWarning());
        }

        /// <summary>
        /// Echoes the player id, segment and count of the confirmed warning, so receivers clear
        /// only that exact warning.
        /// </summary>
        public void OnClickWarningOk(string playerId, int segment, int nWarning)
        {
            _usrComeBack = null;
            var data = new WarningPlayer() { PlayerId = playerId, Segment = segment, NWarning = nWarning };
            this.networkView.RpcOtherMeNow(PlayerComeback, WarningPlayer.SerializeToBytes(data));
        }

        /// <summary>
        /// Comeback messages wait here until a player's current warning count and segment match
        /// them; unmatched ones stay queued.
        /// </summary>
        public List<WarningPlayer> msgPlayerComeBacks = new List<WarningPlayer>();
        public void PlayerComeback(byte[] bytes)
        {
            var data = WarningPlayer.Deserialize(bytes);
            msgPlayerComeBacks.Add(data);
            ProcessPlayerComeback();
            battle.teams.Characters(TeamEnum.None, true).ForEach(c => c.UpdateWarning());
        }

        /// <summary>
        /// Matches queued comebacks by player id, warning count and segment, removes the matches,
        /// and resets those players to no warning. For example, a player at count 2, segment 15 is
        /// cleared by a (2, 15) message, while a (1, 12) message stays queued. Returns the messages
        /// that matched.
        /// </summary>
        public List<WarningPlayer> ProcessPlayerComeback()
        {
            var results = new List<WarningPlayer>();

            foreach (var p in battle.model.Players)
            {
                foreach (var m in msgPlayerComeBacks)
                {
                    if (p.Id.Equals(m.PlayerId) && p.nWarning == m.NWarning && p.segmentWarning == m.Segment)
                    {
                        results.Add(m);
                    }
                }
            }

            foreach (var r in results)
            {
                msgPlayerComeBacks.Remove(r);
                var p = battle.Player(r.PlayerId);
                p.nWarning = 0;
                p.segmentWarning = 0;
            }
            return results;
        }

        /// <summary>
        /// Every client marks the player as interrupted, but only that player's own client, while
        /// still connecting, calls battle.multi.ForceInterrupt.
        /// </summary>
        public void ForceInterrupt(byte[] bytes)
        {
            var id = ProtoUtils.ToString(bytes);
            var player = battle.Player(id);
            player.IsForceInterrupt = true;
            if (!player.IsMine || !player.IsConnecting)
            {
                return;
            }
            battle.multi.ForceInterrupt();
        }



        /// <summary>
        /// Both flags need at least one member that is not local and still connecting. IsTimeOut
        /// needs the IsMode(false, true, true) check. iWarning needs IsMode(false, true, false) and
        /// an inactive bot handler.
        /// </summary>
        public void Setup()
        {
            IsTimeOut = (battle.IsMode(false, true, true)) && !battle.members.All(m => m.Value.IsMine || !m.Value.IsConnecting);
            iWarning = battle.IsMode(false, true, false) && !battle.multi.botHandler.active && !battle.members.All(m => m.Value.IsMine || !m.Value.IsConnecting);
        }
    }
}
