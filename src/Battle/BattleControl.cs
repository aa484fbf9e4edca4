/*
 * Runs one battle scene from start to finish for single, multiplayer, bot and PvP (arena) battles.
 * It preloads assets with timeouts and waits for the screen fader. It then drives a turn loop:
 * NextTurn waits for peers or advances, MasterNextTurn builds the synced payload, AsyncNextTurn
 * asks BattleLogic for the next turn, and OnNextTurn / PostNextTurnDelay dispatch to a handler
 * chosen by the turn type. Multiplayer steps travel as networkView RPCs, which Awake registers by
 * name; members, model and resume are shared state read by almost every step. Arena battles end
 * through RequestArenaEnd and ArenaEnd, and ArenaProcessDone runs only after every entry queued in
 * ArenaActions has removed itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using Gameprotobuf;
using GarveTec;
using Spine;
using UnityEngine;
using UnityEngine.EventSystems;
using Guildprotobuf;

namespace Battle
{
    [BasicView]
    public class BattleControl : BetterBehaviour
    {
        #region For Arena

        /// <summary>
        /// Pending arena end steps; ArenaProcessDone does nothing while this holds any entry.
        /// ArenaEnd always queues ProcessDone and queues ArenaPopupDone only when it shows a
        /// dialog; each of those methods removes its own entry, so the end screen waits for both
        /// the result and the dialog.
        /// </summary>
        public List<Action> ArenaActions = new List<Action>();

        [Serializable]
        public class Resume
        {
            public int segment;
            public bool inResume;
            public bool inProcess;
            public Turn turn;
        }

        /// <summary>
        /// Asks to end the arena with the local player's own team as the team that gave up;
        /// ArenaEnd then gives the win to the opposing team.
        /// </summary>
        public void ArenaGiveUp()
        {
            RequestArenaEnd(new BattleProto.ArenaEnd
            {
                TeamGiveUp = (int) Mine.team,
            });
        }

        [Show]
        public void DevGiveUp()
        {
            networkView.Rpc(DevRpcGiveUp, null, BattleProto.RpcMode.All);
        }

        public void DevRpcGiveUp(byte[] b)
        {
            ArenaGiveUp();
        }

        /// <summary>
        /// RPC handler registered as "ArenaRemainTime"; the gachi master broadcasts it from
        /// StartTurn. It labels the opponent's name, then asks MultiManager for the remaining time
        /// and starts the local countdown when the answer arrives.
        /// </summary>
        public void ArenaStart(byte[] b)
        {
            if (model != null && model.Players != null && model.Players.Count > 0)
            {
                var enemy = model.Players.FirstOrDefault(p => !p.IsMine);
                if (enemy != null)
                {
                    battleUI.arenaEnemyName.text = "vs " + enemy.Dto.Name;
                }
            }
            if (battleUI.canvasArenaEnemyName != null)
            {
                battleUI.canvasArenaEnemyName.gameObject.SetActive(true);
            }
            // One-shot callback: GetTick below triggers it, and s is taken as the remaining battle
            // time in seconds, measured from the moment it arrives.
            MultiManager._Instance.OnUpdateTime = s =>
            {
                // Unhooked first so later time updates cannot start a second countdown.
                MultiManager._Instance.OnUpdateTime = null;
                var start = DateTime.Now;
                var time = s;
                var trainingArenBattle = SF.Get<TrainingArenaService>();
                // The countdown only runs in a real arena match; training battles have no time
                // limit here.
                if (trainingArenBattle.CurrentStep == TrainingArenaTutorialStageEnum.COMPLETED)
                {
                    // Ticks every second and recomputes the remainder from wall-clock time rather
                    // than counting ticks. Example: s = 180 and 125 s have elapsed gives remain =
                    // 55, so the label appears showing 55.
                    arenaRuns.Add(RunUtils.AddTo(Run.Every(0f, 1f, () =>
                    {
                        var elapsed = DateTime.Now - start;
                        var remain = time - elapsed.TotalSeconds;
                        if (remain <= 60)
                        {
                            GameObjectUltis.SetActiveIfNot(battleUI.arenaTimeRemain.transform.parent.gameObject, true);
                            // Clamped at 0 so the last tick before the end never shows a negative
                            // number.
                            battleUI.arenaTimeRemain.text = string.Format(ConstStr.ArenaTime, Math.Max(0, (int) remain));
                        }
                        if (remain < 0)
                        {
                            // Stops this very timer, so the time-over request below is sent at
                            // most once.
                            RunUtils.AbortSafe(arenaRuns);
                            var teamA = model.Characters(TeamEnum.TeamA, true, false);
                            var teamB = model.Characters(TeamEnum.TeamB, true, false);
                            // With either side empty, no request is sent when time runs out.
                            if (teamA.Count > 0 && teamB.Count > 0)
                            {
                                // Time-over winner is the team with the larger summed TotalDamage.
                                // Example: 12000 against 9000 makes TeamA the winner; equal sums
                                // make it a draw.
                                long damageA = teamA.Sum(c => c.TotalDamage);
                                long damageB = teamB.Sum(c => c.TotalDamage);
                                if (damageA != damageB)
                                {
                                    var winner = damageA > damageB ? TeamEnum.TeamA : TeamEnum.TeamB;
                                    RequestArenaEnd(new BattleProto.ArenaEnd
                                    {
                                        TeamWin = (int) winner,
                                        IsTimeOver = true
                                    });
                                }
                                else
                                {
                                    RequestArenaEnd(new BattleProto.ArenaEnd
                                    {
                                        IsDraw = true,
                                        IsTimeOver = true
                                    });
                                }
                            }
                        }
                    })));
                }
            };
            MultiManager._Instance.GetTick();
        }

        /// <summary>
        /// Ends an arena match. In a real match it arms a 15 s timeout, broadcasts ArenaEnd to all
        /// peers, reports a give-up to the server and clears multi callbacks. In training it runs
        /// ArenaEnd locally with no RPC.
        /// </summary>
        public void RequestArenaEnd(BattleProto.ArenaEnd arena)
        {
            var trainingArenBattle = SF.Get<TrainingArenaService>();
            if (trainingArenBattle.CurrentStep == TrainingArenaTutorialStageEnum.COMPLETED)
            {
                // Aborting first keeps repeated end requests from stacking several timeouts.
                RunUtils.AbortSafe(_runGachiRequestTimeOut);
                // If no ArenaEnd arrives within 15 s to abort this run, ProcessApiFail shows the
                // network error.
                _runGachiRequestTimeOut = Run.After(15f, () =>
                {
                    ProcessApiFail();
                });
                var b = BattleProto.ArenaEnd.SerializeToBytes(arena);
                networkView.Rpc(ArenaEnd, b, BattleProto.RpcMode.All);

                if (arena.TeamGiveUp != 0)
                {
                    // A give-up result is built from the model and relabelled as GIVE_UP before it
                    // is sent.
                    var updateBattleResult = ArenaService.GetBattleResultProto(model);
                    updateBattleResult.WinType = ArenaResultType.GIVE_UP.ToString();
                    updateBattleResult.Result.ForEach(r =>
                    {
                        // Result codes: the entry whose MemId matches the local player (ordinal
                        // compare) gets 1 and every other entry gets 2.
                        r.Win = (string.CompareOrdinal(r.MemId, Mine.Id) == 0) ? 1 : 2;
                    });
                    MultiManager._Instance.SentArenaGiveUp(updateBattleResult);
                }

                multi.networkView.Rpc(multi.ClearCallBack, new byte[] { }, BattleProto.RpcMode.All);
            }
            else
            {
                // Training path: the end is processed locally and immediately, with no timeout and
                // no broadcast.
                ArenaEnd(arena);

                if (arena.TeamGiveUp != 0)
                {
                    var updateBattleResult = ArenaService.GetBattleResultProto(model);
                    updateBattleResult.WinType = ArenaResultType.GIVE_UP.ToString();
                    updateBattleResult.Result.ForEach(r =>
                    {
                        r.Win = (string.CompareOrdinal(r.MemId, Mine.Id) == 0) ? 1 : 2;
                    });
                    MultiManager._Instance.SentArenaGiveUp(updateBattleResult);
                }
                multi.networkView.Rpc(multi.ClearCallBack, new byte[] { }, BattleProto.RpcMode.All);
            }
        }

        /// <summary>
        /// RPC "RequestArenaEnd": only the master rebroadcasts the already serialized end message
        /// to everyone, so a non-master that receives it does nothing.
        /// </summary>
        public void RequestArenaEnd(byte[] b)
        {
            if (Mine.Master)
            {
                networkView.Rpc(ArenaEnd, b, BattleProto.RpcMode.All);
            }
        }

        /// <summary>
        /// RPC "ArenaEnd": deserializes and processes the message, then calls networkView.Lock on
        /// this handler after processing.
        /// </summary>
        public void ArenaEnd(byte[] b)
        {
            ArenaEnd(b == null ? null : BattleProto.ArenaEnd.Deserialize(b));
            networkView.Lock(ArenaEnd);
        }

        /// <summary>
        /// Central arena end handler. It stops timers, roulettes and dialogs, then turns the
        /// ArenaEnd flags into a winning team and an ArenaResultType, checked in this order: stuck,
        /// draw, give-up, disconnect, explicit winner. It marks the turn as EndGame, runs
        /// BattleLogic.EndArena, and starts fetching the result, which ends in ProcessDone.
        /// </summary>
        public void ArenaEnd(BattleProto.ArenaEnd arena)
        {
            // Cancels the 15 s request timeout armed in RequestArenaEnd now that the end has
            // arrived.
            RunUtils.AbortSafe(_runGachiRequestTimeOut);
            SceneManager.Instance.HideAllDialog();
            model.IsArenaTimeOver = arena.IsTimeOver;
            if (battleUI.canvasArenaEnemyName != null)
            {
                // Puts the opponent name canvas at sorting order 21 for the end screen.
                battleUI.canvasArenaEnemyName.sortingOrder = 21;
            }
            RunUtils.AbortSafe(arenaRuns);
            StopAllRoulette();
            multi.listener.Reset("Reset Arena End Game", true, true, true);
            List<DialogMessage> questionBd = new List<DialogMessage>();

            // The match can end before any turn exists; a fresh Turn gives the result fields below
            // somewhere to live.
            if (model.curTurn == null)
            {
                model.curTurn = new Turn();
            }

            if (arena.IsStuck)
            {
                model.curTurn.info.team = TeamEnum.None;
                model.ArenaResultType = ArenaResultType.STUCK;
            }
            else if (arena.IsDraw)
            {
                model.curTurn.info.team = TeamEnum.None;
                model.ArenaResultType = ArenaResultType.DRAW;
            }
            else if (arena.TeamGiveUp != 0)
            {
                // The winner is the enemy of the team that gave up. If the other side gave up,
                // this player gets a popup; if this player gave up, IsGiveUp is set, and
                // PostNextTurnDelay checks it to skip any further turn handling.
                var teamEnum = (TeamEnum) arena.TeamGiveUp;
                model.curTurn.info.team = TeamExt.EnemyTeam(teamEnum);
                model.ArenaResultType = ArenaResultType.GIVE_UP;
                if (teamEnum != MyTeam())
                {
                    //win
                    questionBd.Add(new DialogMessage { Title = ConstStr.ArenaEnemyQuit });
                }
                else
                {
                    model.BattleResult.IsGiveUp = true;
                }
            }
            else if (arena.TeamDisconnect != 0)
            {
                var teamEnum = (TeamEnum) arena.TeamDisconnect;

                // A local disconnect before any turn was played counts as stuck, not as a loss;
                // ArenaProcessDone later shows the stuck message for it.
                if (teamEnum == MyTeam() && arena.TotalTurn <= 0)
                {
                    model.curTurn.info.team = TeamEnum.None;
                    model.ArenaResultType = ArenaResultType.STUCK;
                }
                else
                {
                    // In every other disconnect, the enemy of the disconnected team wins, and the
                    // dialog differs depending on whose side dropped.
                    model.curTurn.info.team = TeamExt.EnemyTeam(teamEnum);
                    model.ArenaResultType = ArenaResultType.DISCONNECT;
                    questionBd.Add(
                        teamEnum == MyTeam()
                            ? new DialogMessage
                            {
                                Title = ConstStr.ArenaNetErrorTitle,
                                Content = ConstStr.ArenaNetErrorContent,
                                BtnOk = ConstStr.ArenaOKJP
                            }
                            : new DialogMessage { Title = ConstStr.ArenaEnemyQuit });
                }
            }
            else if (arena.TeamWin != 0)
            {
                model.curTurn.info.team = (TeamEnum) arena.TeamWin;
                model.ArenaResultType = ArenaResultType.NORMAL;
            }
            // Queuing ArenaPopupDone makes the end screen wait until this dialog is closed.
            if (questionBd.Count > 0)
            {
                ArenaActions.Add(ArenaPopupDone);
                multi.ShowMessageBox(questionBd, o => { ArenaPopupDone(); });
            }
            model.curTurn.info.type = TurnEnum.EndGame;
            // The last argument is true only when the message named an explicit winner.
            BattleLogic.EndArena(model, model.curTurn, arena.TeamWin != 0);

            // Queued before the branch below, so the training path's immediate ProcessDone can
            // remove it.
            ArenaActions.Add(ProcessDone);
            var trainingArenBattle = SF.Get<TrainingArenaService>();
            // Real match: a player who is still connected sends the result over the socket
            // (ProcessBeign); otherwise it is fetched through the API.
            if (trainingArenBattle.CurrentStep == TrainingArenaTutorialStageEnum.COMPLETED)
            {
                //gachi
                if (Mine.IsConnecting)
                {
                    ProcessBeign();
                }
                else
                {
                    ProcessApiBegin();
                }
            }
            else
            {
                // Training matches compute the result locally and move the tutorial on by one
                // step.
                model.ArenaResult = trainingArenBattle.GetArenaResult(model);
                trainingArenBattle.UpdateTrainingAchievement(model);
                // Step changes: A_STEP_3 goes to A_STEP_3_1, A_STEP_4 goes to SELECTION_MATCHING,
                // and B goes to B_STEP_2 only once isShowTutorialBStep1 is set; any other step
                // stays as it is.
                switch (trainingArenBattle.CurrentStep)
                {
                    case TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_A_STEP_3:
                        trainingArenBattle.CurrentStep =
                            TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_A_STEP_3_1;
                        break;
                    case TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_A_STEP_4:
                        trainingArenBattle.CurrentStep = TrainingArenaTutorialStageEnum.SELECTION_MATCHING;
                        break;
                    case TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_B:
                        if (trainingArenBattle.isShowTutorialBStep1)
                        {
                            trainingArenBattle.CurrentStep =
                                TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_B_STEP_2;
                        }
                        break;
                }

                ProcessDone();
            }
        }

        /// <summary>
        /// Called when the end dialog closes; removes every queued popup entry, then tries to
        /// finish.
        /// </summary>
        public void ArenaPopupDone()
        {
            ArenaActions.RemoveAll(a => a == ArenaPopupDone);
            ArenaProcessDone();
        }

        /// <summary>
        /// 10 s fallback used by ProcessBeign when no socket result arrives.
        /// </summary>
        private Run _runGachiResult;
        /// <summary>
        /// 15 s end-request timeout; armed in RequestArenaEnd and aborted in ArenaEnd.
        /// </summary>
        private Run _runGachiRequestTimeOut;
        /// <summary>
        /// Sends the battle result over MultiManager and waits for the reply through
        /// multi.OnGachiResult. The reply and the 10 s timeout each unhook the handler first, so
        /// only one of them takes effect. A successful reply is converted into model.ArenaResult
        /// and passed to the offline or the online arena service, which calls ProcessDone. A failed
        /// reply or a timeout falls back to the API.
        /// </summary>
        void ProcessBeign()
        {
            {
                var updateBattleResult = ArenaService.GetBattleResultProto(model);
                MultiManager._Instance.SentArenaResult(updateBattleResult);
            }
            _runGachiResult = Run.After(10, () =>
            {
                multi.OnGachiResult(null);
                //Send message timeout, call api battle result
                ProcessApiBegin();
            });
            multi.OnGachiResult(rs =>
            {
                multi.OnGachiResult(null);
                RunUtils.AbortSafe(_runGachiResult);
                if (rs.IsSuccess)
                {
                    model.ArenaResult = AppData.ArenaResult.Convert(rs.Result);
                    model.ArenaResult.IsOverTime = rs.IsOverTime;
                    model.ArenaResult.IsOffseason = rs.IsOfflineSeason;
                    if (rs.IsOfflineSeason)
                    {
                        var offlineService = SF.Get<ArenaOfflineService>();
                        offlineService.OnCompleteGetBattleResult(model.ArenaResult, a => { ProcessDone(); }, model);
                    }
                    else
                    {
                        var arenaServ = SF.Get<ArenaService>();
                        arenaServ.OnCompleteGetBattleResult(model.ArenaResult, a => { ProcessDone(); }, model);
                    }
                }
                else
                {
                    //Get battle result not success
                    ProcessApiBegin();
                }
            });
        }

        void ProcessDone()
        {
            ArenaActions.RemoveAll(e => e == ProcessDone);
            ArenaProcessDone();
        }

        /// <summary>
        /// Final arena step; it returns early while any ArenaActions entry is still pending. It
        /// then closes loading and dialogs, stops the battle and leaves the room. Next it either
        /// shows the stuck message and goes to GotoGachi, or plays the PvP end animation and calls
        /// OnEndPvp once it finishes.
        /// </summary>
        void ArenaProcessDone()
        {
            if (ArenaActions.Count > 0)
            {
                return;
            }

            // Covers an end that arrives while the loading screen is still up.
            if (!mapping.battleViewModel.isReadyShow)
            {
                mapping.battleViewModel.loading.SetActive(false);
                mapping.battleViewModel.isReadyShow = true;
            }
            SceneManager.Instance.HideBattleTip();
            SceneManager.Instance.HideAllDialog();
            multi.StopBattle();
            multi.QuitRoom();
            
            // Stuck is shown for a STUCK result, and also for a disconnect the local team did not
            // win when no turn had been played.
            var showMessageArenaStuck = model.ArenaResultType == ArenaResultType.STUCK ||
                                        (model.ArenaResultType == ArenaResultType.DISCONNECT &&
                                         model.BattleResult != null &&
                                         model.BattleResult.TeamWin != MyTeam() &&
                                         model.BattleResult.TotalTurn <= 0);
            
            if (showMessageArenaStuck)
            {
                var arenaService = SF.Get<ArenaService>();
                // The user's season timestamp is reset before the stuck message, as ProcessApiFail
                // does.
                arenaService.ResetLastTimeUserSeason();
                SceneManager.Instance.ShowMessageDialog(string.Empty, ConstStr.StuckBattle,
                    delegate(object[] parameters) { mapping.battleViewModel.GotoGachi(null); });
            }
            else
            {
                // The returned animation length sets when OnEndPvp runs.
                var timeShowEnd = battleUI.ShowAnimationEndGamePvP(model);

                RunUtils.AddTo(Run.After(timeShowEnd, () =>
                {
                    mapping.battleViewModel.OnEndPvp();
                }));
            }
        }

        /// <summary>
        /// Result fetch through the API. It runs only when an online or offline arena season
        /// exists; otherwise it logs and finishes at once.
        /// </summary>
        void ProcessApiBegin()
        {
            if (MultiManager._Instance.CurrentArenaSeason != null || SF.Get<ArenaOfflineService>().GetCurrentSeason()!=null)
            {
                // Two queued retries plus the call below allow up to three attempts in all, 2 s
                // apart, before ProcessApiFail.
                _apiRetryActions.Add(DoProcessApi);
                _apiRetryActions.Add(DoProcessApi);
                DoProcessApi();
            }
            else
            {
                Debug.LogError("sadasdasd");
                ProcessDone();
            }
        }

        /// <summary>
        /// Retry queue drained by the error callbacks in DoProcessApi: each failure takes the first
        /// entry and runs it 2 s later, and a failure with the queue empty ends in ProcessApiFail.
        /// </summary>
        private List<Action> _apiRetryActions = new List<Action>();
        /// <summary>
        /// The online season takes priority over the offline one; either service is given the room
        /// id and calls ProcessDone on success.
        /// </summary>
        void DoProcessApi()
        {
            if (MultiManager._Instance.CurrentArenaSeason != null)
            {
                var arenaServ = SF.Get<ArenaService>();
                arenaServ.GetBattleResult(multi.roomDto.Id, model, a => { ProcessDone(); }, e =>
                {
                    if (_apiRetryActions.Count > 0)
                    {
                        var action = _apiRetryActions[0];
                        _apiRetryActions.RemoveAt(0);
                        RunUtils.AddTo(Run.After(2f, action));
                    }
                    else
                    {
                        ProcessApiFail();
                    }
                });
            }
            else if (SF.Get<ArenaOfflineService>().GetCurrentSeason() != null)
            {
                var offlineService = SF.Get<ArenaOfflineService>();
                offlineService.GetBattleResult(multi.roomDto.Id, model, a => { ProcessDone(); }, e =>
                {
                    if (_apiRetryActions.Count > 0)
                    {
                        var action = _apiRetryActions[0];
                        _apiRetryActions.RemoveAt(0);
                        RunUtils.AddTo(Run.After(2f, action));
                    }
                    else
                    {
                        ProcessApiFail();
                    }
                });
            }
        }

        /// <summary>
        /// Gives up on the result: resets the season timestamp and, only if the battle scene is
        /// still current, shows a network error that sends the user to my page.
        /// </summary>
        void ProcessApiFail()
        {
            SF.Get<ArenaService>().ResetLastTimeUserSeason();

            if (SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_BATTLE)
            {
                SceneManager.Instance.ShowMessageDialog(string.Empty, ConstStr.NetworkError,
                    delegate(object[] parameters) { mapping.battleViewModel.GotoMypage(null); });
            }
        }
        #endregion

        #region For test

         /// <summary>
         /// Per-sender bookkeeping for the message-order test: the last Status seen and the number
         /// of messages received, keyed by UserId.
         /// </summary>
         public Dictionary<string, int> lastValues = new Dictionary<string, int>();
        public Dictionary <string, int> counts = new Dictionary<string, int>();

        /// <summary>
        /// Every test message received, used by CheckRs to count per sender.
        /// </summary>
        public List<BattleProto.ContinueResult> messages = new List<BattleProto.ContinueResult>();

        /// <summary>
        /// RPC "CheckMsg". A sender's first message starts from last = -1, so Status 0 is expected
        /// first. Any gap or any repeat or backward step is logged as an error. Example: after 41,
        /// a value of 43 or 41 logs an error and 42 does not.
        /// </summary>
        public void CheckMsg(byte[] b)
        {
            var msg = BattleProto.ContinueResult.Deserialize(b);
            messages.Add(msg);
            if (!lastValues.ContainsKey(msg.UserId))
            {
                lastValues.Add(msg.UserId, -1);
                counts.Add(msg.UserId, 0);
            }

            var value = msg.Status;
            var lastValue = lastValues[msg.UserId];

            if (value > lastValue + 1 || value <= lastValue)
            {
                Debug.LogErrorFormat(" MSG {2} - Last {0} - Cur {1}", lastValue, value, Player(msg.UserId).Name);
            }

            lastValues[msg.UserId] = value;
            counts[msg.UserId] = counts[msg.UserId] + 1;
        }

        /// <summary>
        /// Broadcasts to all peers so every peer starts sending test messages.
        /// </summary>
        [Show]
        public void BeginCheck()
        {
            networkView.Rpc(BeginCheck, null, BattleProto.RpcMode.All);
        }

        /// <summary>
        /// RPC "BeginCheck": schedules 50000 messages to the other peers, one every 5 ms (about 250
        /// s in total), with Status counting up from 0 so that CheckMsg on the receivers can spot
        /// loss or reordering.
        /// </summary>
        public void BeginCheck(byte[] b)
        {
            for (var i = 0; i < 50000; i++)
            {
                var msg = new BattleProto.ContinueResult
                {
                    UserId = Mine.Id,
                    Status = i
                };
                // Each closure captures its own msg, because the object is created inside the
                // loop.
                Run.After(i * .005f, () =>
                {
                    networkView.RpcOther(CheckMsg, BattleProto.ContinueResult.SerializeToBytes(msg));
                });
            }
        }

        /// <summary>
        /// Clears the per-sender counters but keeps the messages list that CheckRs reads.
        /// </summary>
        [Show]
        public void Reset()
        {
            lastValues.Clear();
            counts.Clear();
        }

        [Show]
        public void CheckRs()
        {
            // Logs how many test messages arrived from each sender.
            var groupBy = messages.GroupBy(m => m.UserId);
            foreach (var g in groupBy)
            {
                Debug.LogErrorFormat("User {0} - Messages{1}", Player(g.Key).Name, g.Count());
            }
        }

        #endregion

        #region guidid chat
        /// <summary>
        /// Sends a guild chat message to the other peers through RpcOtherMeNow.
        /// </summary>
        public void GuildChat(GuildChatRoomMessage msg)
        {
            networkView.RpcOtherMeNow(GuildChat, GuildChatRoomMessage.SerializeToBytes(msg));
        }

        /// <summary>
        /// RPC "GuildChat": hands the message to the my-page fly controller when that scene exists;
        /// otherwise it is dropped.
        /// </summary>
        public void GuildChat(byte[] b)
        {
            var chat = GuildChatRoomMessage.Deserialize(b);
            if (SceneManager.Instance.MyPageRealScene != null)
            {
                SceneManager.Instance.MyPageRealScene.FlyController.ReceiveMessageBattle(chat);
            }
        }
        #endregion

        #region Virtuals
        public bool InResume
        {
            get { return resume.inResume; }
            set { resume.inResume = value; }
        }

        public bool IsTutorial
        {
            // True only when the current stage id equals the fixed tutorial stage id string.
            get { return model.stage.Id == "99999"; }
        }

        /// <summary>
        /// Taken from multi, so multi has to be set before Awake registers RPCs through it.
        /// </summary>
        public NetworkView networkView { get { return multi.networkView; } }
        public long AreaId { get; private set; }
        public bool DisableSpecialSkill { get; set; }
        public bool DisableAutoStopFever { get; set; }

        /// <summary>
        /// Only on stage 1-1 does the left/right roulette unlock depend on tutorial progress; on
        /// every other stage it is unlocked.
        /// </summary>
        public bool IsUnlockLeftRight
        {
            get
            {
                if (TutorialService.IsStage(model, 1, 1))
                {
                    return TutorialService.IsFinishStage(StageTutorialEnum.ROULETTE_LEFT_RIGHT);
                }
                return true;
            }
        }
        #endregion

        #region Awake

        /// <summary>
        /// Registers this control with Ref, then registers every RPC handler under the name peers
        /// use to call it; handlers have to be in place before peers start sending. It also fills
        /// the block list for the auto pause menu, keeps the device from auto-locking, and resets
        /// stamp paging.
        /// </summary>
        private void Awake()
        {
            Ref.Set(this);
            networkView.AddRpc(NextTurn, "NextTurn", true, true, true);
            networkView.AddRpc(OnWin, "OnWin", true, true, true);
            revival.AddRpc();
            networkView.AddRpc(ReadyNextTurn, "ReadyNextTurn", true, true, true);
            networkView.AddRpc(ArenaStart, "ArenaRemainTime", false, true, true);
            networkView.AddRpc(ArenaEnd, "ArenaEnd", false, true, true);
            networkView.AddRpc(RequestArenaEnd, "RequestArenaEnd", false, true, true);
            networkView.AddRpc(DevRpcGiveUp, "DevRpcGiveUp", false, true, true);
            CheckContextBlockMenu();
            networkView.AddRpc(CheckMsg, "CheckMsg", false, true, false);
            networkView.AddRpc(BeginCheck, "BeginCheck", false, true, false);
            networkView.AddRpc(GuildChat, "GuildChat", false, true, false);
            NativeHelper.TurnOffAutoLockDevice();
            IsStampNormalTab = true;
            CurrentPageStamp = 1;
            IsFirstPageStampNormal = true;
        }

        public bool IsStampNormalTab = true;
        public int CurrentPageStamp = 1;
        public bool IsFirstPageStampNormal = true;

        /// <summary>
        /// General Run list aborted by StopAllRoulette.
        /// </summary>
        public List<Run> runs = new List<Run>();
        public string SaveName = string.Empty;
        /// <summary>
        /// Holds the arena countdown timer; aborted when time runs out and in ArenaEnd.
        /// </summary>
        public List<Run> arenaRuns = new List<Run>();
        #endregion

        #region Play Bgm

        /// <summary>
        /// Ignores null or empty ids and does not restart a track that is already playing.
        /// </summary>
        public void PlayBgm(string bgmId, bool fade = false)
        {
            if (string.IsNullOrEmpty(bgmId)) return;
            var curBgm = SoundManager._Instance.CurrentBgmId;
            if (curBgm != bgmId)
            {
                SoundManager._Instance.PlayBGM(bgmId, fade);
            }
        }

        #endregion

        /// <summary>
        /// Skips null characters, and returns false when the character list itself is null.
        /// </summary>
        public bool HasAnyBoss()
        {
            var cs = model.characters;
            if (cs != null)
            {
                foreach (var c in cs)
                {
                    if (c != null && c.IsBoss)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        #region Mapping

        /// <summary>
        /// Single-player setup: references, view mapping, UI, then Loading. Auto play is turned on
        /// after the tutorial is finished, but the check below forces it off on stage 1-1 until the
        /// AUTO tutorial step is done.
        /// </summary>
        public void SingleBattle(BattleViewModel battleViewModel)
        {
            instance.InstanceRef();
            mapping.SingleMapping(battleViewModel);
            battleUI.SetupMulti();
            Loading();
            if (TutorialManager.IsFinishTutorial)
            {
                battleUI.enableAuto = true;
            }
            if (TutorialService.IsStage(1, 1) && !TutorialService.IsFinishStage(StageTutorialEnum.AUTO))
            {
                battleUI.enableAuto = false;
            }
        }

        /// <summary>
        /// Multiplayer setup. When MultiManager is not connected, it only shows the cannot-join
        /// dialog and loads nothing.
        /// </summary>
        public void MultiBattle(BattleViewModel battleViewModel)
        {
            mapping.battleViewModel = battleViewModel;

            instance.InstanceRef();
            if (!MultiManager._Instance.IsConnected)
            {
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CANNOT_JOIN_ROOM,
                    DialogContext.CreateCallBacks(new BaseContext.Callback(battleViewModel.GotoMypageWithBugArena)),
                    GameDefine.DISCONNECT_MSG);
            }
            else
            {
                multi.Setup(MultiManager._Instance);
                battleUI.SetupMulti();
                multi.Loaded();
            }
        }

        /// <summary>
        /// A bot match reuses the single-player mapping and loading path, with multi's bot setup
        /// and skill time-outs switched on.
        /// </summary>
        public void MultiBot(BattleViewModel battleViewModel)
        {
            instance.InstanceRef();
            multi.SetupMultiBot();
            mapping.SingleMapping(battleViewModel);
            battleUI.SetupMulti();
            skillControl.IsTimeOut = true;
            Loading();
        }

        /// <summary>
        /// Only wires the view model and references; the checkpoint resume itself runs later, from
        /// StartTurn through CheckPointProcess.
        /// </summary>
        public void CheckPointMapping(BattleViewModel battleViewModel, string path)
        {
            mapping.battleViewModel = battleViewModel;
            instance.InstanceRef();
        }

        #endregion

        public Battle model;
        public List<TeamControl> teams;
        public BattleInstance instance;
        public BattleMapping mapping;
        public MultiControl multi;
        public SkillControl skillControl;
        public FeverControl feverControl;
        public GameObject feverYellow;
        public bool isHpWarning;
        public AttachPrefab hpWarning;
        public CoopControl coop;
        public BattleUIControl battleUI;
        public System.Action onSetupWave;
        public System.Action onPauseGame;
        public System.Action onChangeCtrlUi;

        /// <summary>
        /// Signature of the per-turn-type handlers that PostNextTurnDelay chooses between.
        /// </summary>
        public delegate void OnTurn(Battle battle, Turn turn);

        public Resume resume;
        public Continue revival;
        private AppData.MasterAppSetting appSetting;
        public float arenaRemain;
        /// <summary>
        /// Stuck-detection timers, restarted on every AsyncNextTurn: one for the stuck error and
        /// one for the warning dialog.
        /// </summary>
        private Run _timeOutErrorRun;
        private Run _timeOutWarningRun;
        /// <summary>
        /// Score currently shown; it is the starting value of the next score tween and is updated
        /// only when a tween completes.
        /// </summary>
        private long currentScore;

        [HideInInspector]
        private UserInfoService userInfoService = SF.Get<UserInfoService>();

        #region Pause

        /// <summary>
        /// Whether guild chat was open when PauseTimeScale paused, so unpausing reopens it only in
        /// that case.
        /// </summary>
        private bool lastShowChatGuild;

        #endregion

        /// <summary>
        /// Logs the start of the battle (not when resuming or simulating), starts the stage
        /// tutorial, then preloads the battle at end of frame. Two timeouts run beside the preload:
        /// at 15 s the setup delegate runs anyway, and at 30 s skill loading is marked done anyway.
        /// </summary>
        public void Loading()
        {
            if (!InResume && !model.IsSimualtion)
            {
                // Single battles write an action log and a BATTLE_RESULT_START event; multi and
                // PvP battles write a PvP log with the room.
                if (IsMode(true, true, false))
                {
                    
                    ActionWriter.InitWithAction(model.BattleResult).Write();

                    
                    var rs = model.BattleResult.Serialize();
                    var log = new LANBETOLogBuilder();
                    log.SetName("BATTLE_RESULT_START");
                    foreach (var kv in rs)
                    {
                        log.Append(kv.Key, kv.Value);
                    }

                    LANBETOLog.LogEvent(log);
                }
                else
                {
                    SF.Get<StageService>().WriteLogPvP(model, multi.roomDto);
                }
            }

            
            //Star Tutorial
            StageTutorial.Instance.CheckActiveTutorial(model);

            // Runs once preloading finishes or times out: sets the fever gauge bound, loads the
            // background, prepares the start animation, ends loading and restarts the battle.
            System.Action complete = delegate()
            {
                if (!TutorialManager.IsFinishTutorial)
                {
                    TutorialManager.Instance.PauseDownloadThread = false;
                }

                battleUI.feverGauge.SetBound(-0.65f);

                //Reset gauge and set background
                var st = StageTutorial.Instance;
                Action<GameObject> setBackground = (backgroundPrefab) =>
                {
                    // A failing background change is reported and does not stop the battle from
                    // starting.
                    try
                    {
                        if (backgroundPrefab!=null)
                            GameController.Instance.camPath.ChangeBackground(backgroundPrefab);
                    }
                    catch (Exception ex)
                    {
                        Run.ShowMsgError("Battle", ex);
                    }
                };
                AssetBundleManager.Instance.LoadPrefab(model.stage.BackgroundId, setBackground, this);

                battleUI.startAnimation.Load();

                var tArena = SF.Get<TrainingArenaService>();
                var status = tArena.CurrentStep;
                // Time left until a tip shown earlier has been on screen for 5 s. Example: a tip
                // shown 2 s ago gives a 3 s wait before the arena battle starts.
                var timeNeedToWaitPreviousTip = 5 - (Time.time - SceneManager.Instance.timeShowTip);
                if (model.IsGachi && !InResume && status == TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_B &&
                    timeNeedToWaitPreviousTip > 0)
                {
                    Run.After(timeNeedToWaitPreviousTip, () =>
                    {
                        if (!InResume)
                        {
                            mapping.battleViewModel.EndLoading();
                        }

                        SoundManager._Instance.GetEnumIfNot();
                        
                        SoundManager._Instance.StopFadeOut();
                        
                        RestartBattle();
                    });
                }
                else
                {
                    if (!InResume)
                    {
                        mapping.battleViewModel.EndLoading();
                    }

                    SoundManager._Instance.GetEnumIfNot();
                    SoundManager._Instance.StopFadeOut();
                    
                    RestartBattle();
                }
            };
            // StartTurn stays blocked while this is true; the skill preload callback or the 30 s
            // timeout clears it.
            isSkillLoading = true;
            Action loadSkillDone = delegate { isSkillLoading = false; };
            Run loadBackgroudTimeOut = RunUtils.AddTo(Run.After(15f, delegate()
            {
                Run.ShowMsgError("Battle",
                    string.Format("Preload Battle Fail Mode {0} -- Stage {1} ", model.BattleInfo, model.stage.Id));
                // The timeout path runs the setup itself, then nulls the variable so the late real
                // callback passes null instead of running it again.
                ActionUtils.Exec(complete);
                complete = null;
            }));
            Run loadSkillTimeOut = RunUtils.AddTo(Run.After(30f, delegate()
            {
                // Same one-shot pattern for skill loading: the timeout clears the flag, then drops
                // the delegate.
                ActionUtils.Exec(loadSkillDone);
                loadSkillDone = null;
            }));
            Run.EndOfFrame(delegate()
            {
                var st = Time.realtimeSinceStartup;
                BattleService.PreloadBattle(model, delegate
                {
                    // The real callback runs setup and cancels the 15 s timeout; the skill
                    // callback below cancels the 30 s one.
                    ActionUtils.Exec(complete);
                    RunUtils.AbortSafe(loadBackgroudTimeOut);
                }, delegate
                {
                    ActionUtils.Exec(loadSkillDone);
                    RunUtils.AbortSafe(loadSkillTimeOut);
                });
            });
        }

        /// <summary>
        /// Brings the battle to its first turn: hides all roulettes, hooks HP changes, binds the
        /// model to the UI, fades the music and prepares the roulette switch. After the screen
        /// fader allows it, it plays music and any arena intro, shows the allies one after another,
        /// and starts StartTurn on the next tick.
        /// </summary>
        public void RestartBattle()
        {
            TeamExt.Characters(teams, TeamEnum.None, true, true).ForEach(delegate(CharacterControl cc)
            {
                if (cc.roulette)
                {
                    cc.roulette.Show(false);
                }
            });
            TeamExt.Characters(teams, TeamEnum.None, true, false).ForEach(delegate(CharacterControl cc)
            {
                cc.onChangeHp = new Action<CharacterControl>(OnCharacterChangeHp);
            });
            battleUI.enabled = true;
            SetupModel();
            SoundManager._Instance.FadeOutBgm(0.75f);

            if (battleUI.playerRoulette)
            {
                // On stage 1-1, before the left/right tutorial is done, the KeyIsRight preference
                // is set to true when it is not set yet.
                if (!TutorialService.IsFinishStage(StageTutorialEnum.ROULETTE_LEFT_RIGHT) &&
                    StageTutorial.IsStage(1, 1) &&
                    !SF.Get<UserPreferenceService>().GetBool(ConstStr.KeyIsRight, false))
                {
                    SF.Get<UserPreferenceService>().SetBool(ConstStr.KeyIsRight, true, null);
                }

                instance.LoadTimeOut(battleUI.playerRoulette.InitSwitch);
            }

            mapping.PreloadData(model);
            AreaId = TutorialService.AreaId(model);
            StartCoroutine(WaitScreenFader(delegate()
            {
                PowerManager.Instance.EnableCheck();
                SoundManager._Instance.StopFadeOut();
                BgmStage();
                CheckAnimStartArena(delegate
                {
                    // Allies appear 0.1 s apart. Example: three allies appear at 1.0, 1.1 and 1.2
                    // s, or at 0, 0.1 and 0.2 s when resuming.
                    float show = InResume ? 0.0f : 1.0f;
                    float delayLoopTime = 0f;
                    foreach (var cs in teams[0].characters.Where(charCtrl => charCtrl.character != null))
                    {
                        cs.Appear(show + delayLoopTime, true, true);
                        delayLoopTime += 0.1f;
                    }

                    Tutorial2.Instance.Active(TutoActiveContext.BATTLE);

                    RunUtils.AddTo(Run.After(0f, delegate()
                    {
                        StartCoroutine(StartTurn());
                    }));
                });
            }));
        }

        /// <summary>
        /// Arena intro gate: gachi battles at or past TRAINING_TUTORIAL_B in the enum order play
        /// the intro and continue after its 4 s length; every other battle continues at once.
        /// </summary>
        private void CheckAnimStartArena(Action next)
        {
            if (model.IsGachi)
            {
                var tArena = SF.Get<TrainingArenaService>();
                var status = tArena.CurrentStep;
                if (status >= TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_B)
                {
                    float effectHideInfoArenaTime = AnimStartArena(0f, status);
                    RunUtil.RunAfter(this, effectHideInfoArenaTime, next);
                }
                else
                {
                    next();
                }
            }
            else
            {
                next();
            }
        }

        /// <summary>
        /// Waits frame by frame until the view model reports isReadyShow; a resume skips the wait.
        /// </summary>
        private IEnumerator WaitScreenFader(Action onfinish)
        {
            if (!InResume)
            {
                while (!mapping.battleViewModel.isReadyShow)
                {
                    yield return null;
                }
            }

            ActionUtils.Exec(onfinish);
            yield break;
        }

        private bool isSkillLoading;

        /// <summary>
        /// Waits until the instance has finished loading and skills are loaded, then resets the AI,
        /// network, turn UI and skill control and applies the battle speed. PvP battles start with
        /// a NextWave turn unless the battle has already ended. A resume loads the enemy skeletons
        /// and replays the checkpoint. Any other battle calls NextTurn.
        /// </summary>
        public IEnumerator StartTurn()
        {
            while (!instance.IsFinished() || isSkillLoading)
            {
                yield return null;
            }

            BattleAI.Reset();
            networkView.network.SetupBattle(model);
            battleUI.turnBattle.InitTurn();
            battleUI.monsterInfo.TurnViewModel.InitTurn();
            skillControl.Setup();
            SceneManager.Instance.TimeScale(true, AppData.GameSetting.BattleSpeed);
            if (model.BattleInfo == BattleType.PVP)
            {
                networkView.AddForceSegment(ArenaEnd);

                // A PvP battle that ended during resume keeps its EndGame turn instead of getting
                // a new wave.
                if (model.curTurn == null || model.curTurn.info.type != TurnEnum.EndGame)
                {
                    model.curTurn = new Turn
                    {
                        info = {type = TurnEnum.NextWave}
                    };
                    OnNextTurn(model.curTurn);
                }

                // Only the gachi master sends the time limit and broadcasts ArenaStart, so every
                // peer starts the countdown from the same message.
                if (model.IsGachi && model.Mine.Master)
                {
                    int limitTime = model.ArenaConfig.BattleLimitTime;
                    MultiManager._Instance.SendTime(limitTime);
                    networkView.Rpc(ArenaStart, null, BattleProto.RpcMode.All);
                }
            }
            else if (InResume)
            {
                LoadSkeletons(model.Characters(TeamEnum.TeamB, true, false), CheckPointProcess);
            }
            else
            {
                NextTurn();
            }

            if (!model.IsGachi && model.IsScoreBattle)
            {
                ShowBattleScore();
            }

            EventNotifier<TutorialEvent>.Inst.Notify("ON_START_TURN");
            yield return null;
        }

        /// <summary>
        /// Score battles outside the arena reuse the opponent name canvas for the score, hide the
        /// side fades, close the detail dialog and start the score at 0.
        /// </summary>
        private void ShowBattleScore()
        {
            if (battleUI.canvasArenaEnemyName != null)
            {
                battleUI.canvasArenaEnemyName.gameObject.SetActive(true);
            }

            if (battleUI.FadeLeft != null)
            {
                battleUI.FadeLeft.SetActive(false);
            }

            if (battleUI.FadeRight != null)
            {
                battleUI.FadeRight.SetActive(false);
            }

            instance.DialogBattleScoreDetail.HideThisDialog();
            UpdateBattleScore(0);
        }

        /// <summary>
        /// Shows or hides the detail for the current wave. The index is the last wave result, minus
        /// one while the current turn is NextWave. Example: 3 results during a NextWave turn gives
        /// index 1, and 2 otherwise; a negative index shows nothing.
        /// </summary>
        public void ShowBattleScoreDetail(bool isShow)
        {
            if (model.IsGachi || !model.IsScoreBattle)
            {
                return;
            }

            UpdateBattleScore(model.FinalResult.TotalWaveScore);
            var totalWave = model.FinalResult.WaveResults.Count;
            var currentWaveIndex = totalWave - 1;
            if (model.curTurn != null && model.curTurn.info.type == TurnEnum.NextWave)
            {
                currentWaveIndex--;
            }

            if (currentWaveIndex < 0)
            {
                return;
            }

            //Show score wave
            var waveResult = model.FinalResult.WaveResults[currentWaveIndex];
            if (waveResult != null)
            {
                var dataGsb = new DataGSB();
                dataGsb.stageName = model.Area.Title;
                dataGsb.HeroChallengeWaveResult = waveResult;
                dataGsb.HeroChallengeFinalResult = model.FinalResult;
                // The final wave is the one shown after no waves are left.
                dataGsb.isFinal = model.waves.Count == 0;
                dataGsb.isWin = false;
                dataGsb.wave = waveResult.WaveId.ToString();
                if (isShow)
                {
                    instance.DialogBattleScoreDetail.ShowDetail(dataGsb);
                }
                else
                {
                    instance.DialogBattleScoreDetail.HideThisDialog();
                }
            }
        }

        /// <summary>
        /// Tweens the score label from currentScore to newScore over 0.5 s. The sound plays only
        /// for a positive score that changed, and stops when the tween completes. Arena and
        /// non-score battles are ignored.
        /// </summary>
        public void UpdateBattleScore(long newScore)
        {
            if (model.IsGachi || !model.IsScoreBattle)
            {
                return;
            }

            // The name label is cleared because score battles reuse its canvas for the score.
            battleUI.arenaEnemyName.text = string.Empty;
            if (newScore > 0 && newScore != currentScore)
            {
                instance.DialogBattleScoreDetail.PlaySoundEffect();
            }

            LeanTween.value(gameObject, currentScore, newScore, 0.5f).setOnUpdate(UpdateValue).setOnComplete(() =>
            {
                currentScore = newScore;
                instance.DialogBattleScoreDetail.StopSoundEffect();
            });
        }

        private void UpdateValue(float val)
        {
            // Truncates the tweened float to a whole number for display.
            battleUI.scoreLabel.text = string.Format("<size=600>{0}</size><size=300>Pt</size>", (long) val);
        }

        /// <summary>
        /// Replays a checkpoint for a resume. The segment is TotalTurn - 1 (for example 8 gives 7),
        /// and time runs at 64x while stored actions are pushed back into the network. Dead enemies
        /// are finished off and ally HP is redrawn. When the push completes, FinishLoadCp restores
        /// normal speed.
        /// </summary>
        public void CheckPointProcess()
        {
            resume.inProcess = true;
            resume.segment = model.BattleResult.TotalTurn - 1;
            resume.turn = model.curTurn;
            SceneManager.Instance.TimeScale(true, 64f);

            // During a NextWave turn the enemy team is not set up here; the wave handler does it.
            if (resume.turn.info.type != TurnEnum.NextWave)
            {
                SetupTeamEnemy(model, model.curTurn);
                TeamEnemyAppear(0f, false);
            }

            battleUI.enableAuto = true;
            // Same rule as SingleBattle: auto stays off on stage 1-1 until the AUTO tutorial step
            // is finished.
            if (TutorialService.IsStage(1, 1) && !TutorialService.IsFinishStage(StageTutorialEnum.AUTO))
            {
                battleUI.enableAuto = false;
            }

            battleUI.UpdateIconAttribute();

            battleUI.EnableAutoBtn(battleUI.enableAuto);
            battleUI.ShowAlarmButton(battleUI.IsEnableAlarmButton);
            teams[1].characters.Where(charCtrl => charCtrl.character != null && (long) charCtrl.character.hp <= 0)
                .ToList().ForEach(delegate(CharacterControl charCtr) { charCtr.AfterDie(); });
            teams[0].characters.Where(charCtrl => charCtrl.character != null)
                .ToList().ForEach(delegate(CharacterControl charCtr) { charCtr.UpdateCharacterHP(0f, true); });

            GameController.Instance.camPath.StopStartAnima();

            teams.ForEach(delegate(TeamControl t) { t.UpdateCoopPowerUi(); });
            var action = BattleService.GetBattleAction();
            // Without a stored checkpoint action, an empty list is pushed so the completion
            // callback still runs.
            var messages = action != null ? action.Action : new List<byte[]>();
            networkView.network.PushMessage(messages, resume.segment, delegate
            {
                StartCoroutine(FinishLoadCp());
            });
            EventSystem.current.enabled = true;
            // The UI camera stays off while the replay runs; FinishLoadCp turns it back on.
            CameraUtlis.Off(BaseRealScene.Instance.CameraUI, gameObject.layer);
            // Set battle score
            UpdateBattleScore(model.FinalResult.TotalWaveScore);
            OnNextTurn(model.curTurn);
        }

        /// <summary>
        /// Ends the replay: restores battle speed, clears inProcess, waits one frame, shows the UI,
        /// ends loading, and switches to boss music when a boss is present.
        /// </summary>
        private IEnumerator FinishLoadCp()
        {
            SceneManager.Instance.TimeScale(true, AppData.GameSetting.BattleSpeed);
            resume.inProcess = false;
            yield return new WaitForEndOfFrame();
            EventSystem.current.enabled = true;
            CameraUtlis.On(BaseRealScene.Instance.CameraUI, gameObject.layer);
            mapping.battleViewModel.EndLoading();
            if (HasAnyBoss())
            {
                PlayBgm(model.stage.BossBgSoundId);
            }
        }

        /// <summary>
        /// Moves to the next turn. The network segment becomes TotalTurn and checkpoint actions are
        /// cleared. Single battles, and multi battles with an active bot, advance directly. A
        /// battle that has ended advances locally without waiting. Otherwise, while some connected
        /// human peer has not reported ready, this player reports ready and waits each frame, in
        /// multi showing sync icons after the configured delay.
        /// </summary>
        public void NextTurn()
        {
            // On low memory after the tutorial, cached character images are dropped before the
            // turn starts.
            if (!DeviceHelper.IsDeviceMemoryOK() && TutorialManager.IsFinishTutorial)
            {
                //Clear dynamic cache
                CharacterImageManager.Instance.ClearDynamicCache();
            }
            networkView.network.Segment(model.BattleResult.TotalTurn);
            networkView.network.ClearActionCp();
            if (IsMode(true, false, false) || (IsMode(false, true, false) && multi.botHandler.active))
            {
                MasterNextTurn();
                return;
            }

            if (BattleService.CheckEndBattle(model, model.curTurn) ||
                BattleService.CheckEndBattleAndWinMulty(model, model.curTurn))
            {
                AsyncNextTurn();
                return;
            }

            if (IsNeedWaitNextturn())
            {
                var rn = RunUtils.AddTo(Run.EachFrame(WaitNextTurn));
                waitNextturnRun = rn;
                if (model.IsMode(false, true, false))
                {
                    runsSyncIcon.Add(RunUtils.AddTo(Run.After(AppData.GameSetting.TimeForSyncBattle(), () =>
                    {
                        runsSyncIcon.Add(RunUtils.AddTo(Run.EachFrame(SyncIcons)));
                    })));
                }

                // Payload is the player id and TotalHpEffect joined by "__", for example
                // "p1__4500"; ReadyNextTurn splits it and peers compare the totals.
                networkView.Rpc(ReadyNextTurn,
                    ProtoUtils.GetBytes(Mine.Id + "__" + model.TotalHpEffect), BattleProto.RpcMode.All);
                networkView.UnLock(ReadyNextTurn, false);
            }
            else
            {
                MasterNextTurn();
            }
        }

        public Run waitNextturnRun;
        
        public List<Run> runsSyncIcon = new List<Run>();

        /// <summary>
        /// Runs once every peer is ready: clears the ready set, stops the wait loop and sync icons,
        /// and locks the ReadyNextTurn handler. It then hands networkView.Master a delegate that
        /// returns the payload (the model bytes in multi and PvP, empty otherwise) after running
        /// AsyncNextTurn locally.
        /// </summary>
        public void MasterNextTurn()
        {
            readyNextTurn.Clear();
            RunUtils.AbortSafe(waitNextturnRun);
            if (model.IsMode(false, true, false))
            {
                runsSyncIcon.ForEach(r =>
                {
                    RunUtils.AbortSafe(r);
                });

                runsSyncIcon.Clear();
                GameObjectUltis.SetActiveIfNot(battleUI.apDialogSync.gameObject,false);
                foreach (var cc in TeamExt.Characters(teams, MyTeam()))
                {
                    cc.ShowSyncIcon(false);
                }
            }
            networkView.Lock(ReadyNextTurn);

            networkView.Master(delegate
            {
                var b = new byte[0];
                if (IsMode(false, true, true))
                {
                    b = ProtoUtils.GetBytes(model, true);
                }

                // Compares each HP effect total reported by the other players with this model's
                // total; when IsLogBattleAsyn is on, the first mismatch writes an ASYNCHRONOUS
                // trace with received messages, the model and all actions.
                foreach (var l in totalDameOrtherPlayer)
                {
                    if (AppData.GameSetting.IsLogBattleAsyn())
                    {
                        if (l != model.TotalHpEffect)
                        {
                            var senMsg = string.Empty;
                            try
                            {
                        
                                foreach (var kv in Ref.Battle().networkView.network.safeReceiveMsg)
                                {
                                    senMsg += kv.Key;
                                    senMsg += ",";
                                    for (int i = 0; i < kv.Value.Length; i++)
                                    {
                                        senMsg += kv.Value[i];
                                        senMsg += ",";
                                    }
                                }

                                var bytesModel = ProtoUtils.GetBytes(model, false);
                                var bytesAction = BattleProto.ActionCheckPoint.SerializeToBytes(new BattleProto.ActionCheckPoint()
                                {
                                    Action = Ref.Battle().networkView.network.AllActions
                                });
                                ActionWriter.InitWithAction(new BattleTraceInfoAction(BattleTraceInfoAction.LogTypeEnum.ASYNCHRONOUS, model, model.BattleResult.RoomId, Ref.Battle().networkView.network.saveMsgs.Count, bytesModel, bytesAction, senMsg)).Write();
                            }
                            catch
                            {
                                
                            }
                            break;
                        }
                    }
                }

                // Cleared every turn, so only the current turn's reports are compared.
                totalDameOrtherPlayer.Clear();

                AsyncNextTurn();
                return b;
            }, NextTurn);
        }

        /// <summary>
        /// Players who reported ready for the current turn; cleared in MasterNextTurn.
        /// </summary>
        public List<Player> readyNextTurn = new List<Player>();

        /// <summary>
        /// True while any member is human, remote, connected and not yet ready. Example: the local
        /// player, an NPC and one connected remote peer that has not reported gives true; once that
        /// peer's ReadyNextTurn arrives it gives false. A peer that disconnects no longer blocks
        /// the turn.
        /// </summary>
        private bool IsNeedWaitNextturn()
        {
            return
                !members.All(
                    m => m.Value.IsMine || m.Value.IsNpc || !m.Value.IsConnecting || readyNextTurn.Contains(m.Value));
        }

        /// <summary>
        /// Called every frame and from each ReadyNextTurn; it goes on to MasterNextTurn only when
        /// nobody is left to wait for.
        /// </summary>
        public void WaitNextTurn()
        {
            if (IsNeedWaitNextturn())
            {
                return;
            }

            MasterNextTurn();
        }

        public List<long> totalDameOrtherPlayer = new List<long>();

        /// <summary>
        /// RPC "ReadyNextTurn". Example: "p2__4500" from another player adds p2 to the ready set
        /// and 4500 to the totals used for comparison; this player's own echo only marks itself as
        /// ready.
        /// </summary>
        public void ReadyNextTurn(byte[] msg)
        {
            var allMsg = ProtoUtils.ToString(msg);

            var split = allMsg.Split(new[] { "__" }, StringSplitOptions.None);

            readyNextTurn.Add(Player(split[0]));
            if (split.Length > 1 && Mine.Id != split[0])
            {
                var dame = Convert.ToInt64(split[1]);
                totalDameOrtherPlayer.Add(dame);
            }

            WaitNextTurn();
        }

        /// <summary>
        /// Each frame while waiting in multi: shows the sync icon over the characters of every
        /// connected remote player not yet ready, and shows the sync dialog if there is any such
        /// player.
        /// </summary>
        public void SyncIcons()
        {
            if (model.IsMode(false, true, false))
            {
                bool isShowSyncMember = false;
                for (int i = 0; i < members.Count; i++)
                {
                    var member = members.ElementAt(i);
                    bool isShow = member.Value.IsConnecting && !member.Value.IsMine &&
                                  !readyNextTurn.Contains(member.Value);
                    if (isShow)
                    {
                        isShowSyncMember = true;
                    }

                    foreach (var cc in TeamExt.Characters(this, member.Value))
                    {
                        cc.ShowSyncIcon(isShow);
                    }
                }
                battleUI.apDialogSync.CreateAsyncFinal(null, null, true, this);
                GameObjectUltis.SetActiveIfNot(battleUI.apDialogSync.gameObject, isShowSyncMember);
            }
        }

        /// <summary>
        /// RPC "NextTurn": writes the master's model bytes into the local model, then advances like
        /// the master did.
        /// </summary>
        public void NextTurn(byte[] msg)
        {
            ProtoUtils.ToBattle(msg, true, model);
            AsyncNextTurn();
        }

        /// <summary>
        /// Revives and shows the characters listed for the current turn, 0.1 s apart starting at
        /// delay, empties the list, and plays the revival sound after delay. It returns 2 s when
        /// anyone was revived and 0 otherwise; OnNextTurn waits for that long.
        /// </summary>
        public float Revival(float delay = 0f)
        {
            float timeWaitAnimation = 0f;
            if (model.curTurn.info.revivalChars.Count > 0)
            {
                battleUI.monsterPanel.coolDownPref.DestroyIns();
                SceneManager.Instance.HideAllDialog();

                timeWaitAnimation = 2;
                float delayAppear = delay;
                model.curTurn.info.revivalChars.ForEach(delegate(Character c)
                {
                    var cc = TeamExt.Character(teams, c);
                    cc.Revive(delay);
                    cc.Appear(delayAppear, true, true);
                    delayAppear += 0.1f;
                });

                model.curTurn.info.revivalChars.Clear();
                Run.After(delay, () =>
                {
                    if (battleUI != null && battleUI.soundRevival != null)
                    {
                        battleUI.soundRevival.Play();
                    }
                });
            }
            return timeWaitAnimation;
        }

        /// <summary>
        /// Outside single battles the other peers run their own Revival too; the local result gives
        /// the delay.
        /// </summary>
        public float RevivalAll()
        {
            if (model.BattleInfo != BattleType.SINGLE)
            {
                networkView.RpcOther(Revival, null);
            }

            return Revival();
        }

        /// <summary>
        /// RPC handler for remote revival; closes the open dialog first.
        /// </summary>
        public void Revival(byte[] bytes)
        {
            SceneManager.Instance.HideDialog();
            Revival();
        }

        public void SetupModel()
        {
            // Team 0 always shows the local player's team, whichever side that is in the model.
            teams[0].SetupModel(model, TeamExt.TeamOf(model, Mine.team), this);
            battleUI.SetupUi();
            battleUI.SetupUiMonster();
            onChangeCtrlUi = battleUI.SetupUi;
        }

        /// <summary>
        /// Ignored once the game has ended, unless iContinue allows it; otherwise it stores the
        /// finished turn and moves on.
        /// </summary>
        public void OnFinish(Turn turn, bool iContinue = false)
        {
            if (model.curTurn != null && model.curTurn.info.type == TurnEnum.EndGame && !iContinue)
                return;
            battleUI.lstTurn = turn;
            model.curTurn = turn;
            NextTurn();
        }

        /// <summary>
        /// Cancels the stuck timers and hides the warning, then asks BattleLogic for the next turn,
        /// updates the score, runs OnNextTurn and restarts stuck tracking. In PvP, nothing advances
        /// after an EndGame turn.
        /// </summary>
        public void AsyncNextTurn()
        {
            RunUtils.AbortSafe(_timeOutErrorRun);
            RunUtils.AbortSafe(_timeOutWarningRun);
            
            GameObjectUltis.SetActiveIfNot(battleUI.apDialogSync2.gameObject, false);
            if (model.curTurn != null)
            {           
                if(IsMode(false, false, true)&& model.curTurn.info.type == TurnEnum.EndGame)
                {
                    return;
                }
            }
            BattleLogic.NextTurn(model);
            UpdateBattleScore(model.FinalResult.TotalWaveScore);
            OnNextTurn(model.curTurn);

            BeginTrackStuck(AppData.GameSetting.TimeOutNextTurn);
        }

        /// <summary>
        /// Restarts the warning timer, and arms the stuck error only in multi or PvP without a bot
        /// and before the game ends; when it fires, TimeOutError runs.
        /// </summary>
        public void BeginTrackStuck(float timeOut)
        {
            RunUtils.AbortSafe(_timeOutErrorRun);
            BeginTrackStuckWarning();

            if (model.curTurn != null && !multi.botHandler.active)
            {
                if (model.curTurn.info.type != TurnEnum.EndGame && ((IsMode(false, true, true))))
                {
                    _timeOutErrorRun = RunUtils.AddTo(Run.After(timeOut, TimeOutError));
                }
            }
        }
        /// <summary>
        /// The stuck warning dialog is only for arena (gachi) PvP turns and appears after
        /// TimeShowWarningStuckArena.
        /// </summary>
        public void BeginTrackStuckWarning()
        {
            RunUtils.AbortSafe(_timeOutWarningRun);
            GameObjectUltis.SetActiveIfNot(battleUI.apDialogSync2.gameObject, false);
            if (model.curTurn != null && !multi.botHandler.active)
            {
                if (model.curTurn.info.type != TurnEnum.EndGame && ((IsMode(false, false, true))) && model.IsGachi)
                {
                    _timeOutWarningRun = RunUtils.AddTo(Run.After(AppData.GameSetting.TimeShowWarningStuckArena,
                        () =>
                        {
                            battleUI.apDialogSync2.CreateAsyncFinal(null, null, true, this);
                            GameObjectUltis.SetActiveIfNot(battleUI.apDialogSync2.gameObject, true);
                        }));
                }
            }
        }

        /// <summary>
        /// Per-turn UI step. It reports a finished wave at the start of a new wave, unlocks the
        /// menu and continue RPCs, and resets the listener at the end of a won or non-multi game.
        /// It decides whether the auto button is enabled and hides or shows battle chat. It then
        /// starts PostNextTurnDelay after any revival animation.
        /// </summary>
        public void OnNextTurn(Turn turn)
        {
            battleUI.UpdatePanelNumber();
            


            StageTutorial.Instance.OnNextTurn();
            if (turn.info.type == TurnEnum.NextWave && model.removed_waves.Count > 0)
            {
                // The wave just finished is the last one removed.
                BattleService.FinishWave(new FinishedWaveData(model.removed_waves[model.removed_waves.Count - 1],
                    model.waves));
            }
            
            battleUI.monsterPanel.LockMenu(false);
            battleUI.monsterPanel.FixLayerBtnStamp();
            battleUI.monsterPanel.coolDownPref.DestroyIns();
            networkView.UnLock(revival.MasterContinue, true);
            networkView.UnLock(revival.ResultContinue, true);
            // Set here for every turn; PostNextTurnDelay clears it again except on skill turns, so
            // returning to the app opens the menu only during a skill turn.
            onPauseGame = PauseGame;

            if (turn.info.type == TurnEnum.EndGame)
            {
                if (!IsMode(false, true, false) || turn.info.team == Mine.team)
                {
                    if (!model.IsGachi)
                    {
                        multi.listener.Reset("Clear => Chi con Stamp", true, true, false);
                    }
                }
            }

            if (IsMode(false, true, true) && SF.Get<UserOptionService>().ShowMultyAutoConfig && !model.IsScoreBattle)
            {
                // In training arenas, the auto settings below are left alone until the tutorial is
                // complete.
                if (!model.IsGachi || SF.Get<TrainingArenaService>().CurrentStep == TrainingArenaTutorialStageEnum.COMPLETED)
                {
                    if (battleUI.onActiveAuto != null)
                    {
                        battleUI.onActiveAuto(false);
                    }

                    battleUI.StopAutoIfActive(true);
                    if (turn != null && turn.character != null)
                    {
                        // Auto is offered only when the character acting this turn belongs to the
                        // local player.
                        var playerOfCurrentChar = model.Players.FirstOrDefault(p => p.Id == turn.character.playerId);
                        if (playerOfCurrentChar != null)
                        {
                            battleUI.EnableAutoBtn(playerOfCurrentChar.IsMine);
                        }
                        else
                        {
                            battleUI.EnableAutoBtn(false);
                        }
                    }
                    else
                    {
                        battleUI.EnableAutoBtn(false);
                    }
                }
            }

            if (SceneManager.Instance.MyPageRealScene != null && model.BattleInfo == BattleType.MULTI)
            {
                bool isHide = false;
                // Coop, fever and special skill turns hide the battle chat, and so does the local
                // player's own skill turn; other turns reopen it unless it is already active.
                if (turn.info.type == TurnEnum.Coop || turn.info.type == TurnEnum.Fever ||
                    (turn.info.type == TurnEnum.Skill && turn.info.skillType == SkillTypeEnum.Special))
                {
                    isHide = true;
                }

                if (isHide || (turn.info.type == TurnEnum.Skill && turn.character.playerId == Mine.Id))
                {
                    SceneManager.Instance.NotifyCustomEvent(CustomEventType.HIDE_CHAT_BATTLE);
                }
                else if (!SceneManager.Instance.MyPageRealScene.FlyController.IsActiveChat)
                {
                    SceneManager.Instance.NotifyCustomEvent(CustomEventType.SHOW_CHAT_BATTLE);
                }
            }
            StartCoroutine(PostNextTurnDelay(Revival(), model, turn));
        }

        /// <summary>
        /// Waits out the revival delay, then, unless the local player gave up, finishes dying
        /// characters, updates turn counters and picks the handler for the turn type. PvP coop uses
        /// the PvP chain; an arena end sends an empty end request. It ends by passing the turn to
        /// the battle UI.
        /// </summary>
        private IEnumerator PostNextTurnDelay(float delayTime, Battle _model, Turn _turn)
        {
            yield return new WaitForSeconds(delayTime);
            if (!_model.BattleResult.IsGiveUp)
            {
                foreach (var cc in TeamExt.Characters(teams, TeamEnum.None, false, true))
                {
                    cc.AfterDie();
                }

                foreach (var charCtrl in TeamExt.Characters(teams, TeamEnum.None, true, false))
                {
                    // Coop turns skip the counter update; other turns update one character per
                    // frame.
                    if (_turn != null && _turn.info.type != TurnEnum.Coop)
                    {
                        yield return null;
                        charCtrl.UpdateTurnNum();
                    }

                    charCtrl.UpdateInvisibleStatus();
                }

                BattleControl.OnTurn doCoop = DoNextCoop;
                BattleControl.OnTurn doEnd = OnEnd;

                if (_turn.info.type != TurnEnum.Skill)
                {
                    onPauseGame = null;
                }

                if (_model.IsPvP)
                {
                    doCoop = DoNextCoopPvP;
                    if (_model.IsGachi)
                    {
                        // With every field at its default, none of ArenaEnd's result branches
                        // match, so the winning team already stored on curTurn is kept.
                        doEnd = (m, t) => { RequestArenaEnd(new BattleProto.ArenaEnd()); };
                    }
                }

                Dictionary<TurnEnum, BattleControl.OnTurn> maps = new Dictionary<TurnEnum, BattleControl.OnTurn>
                {
                    {TurnEnum.NextWave, DoNextWave},
                    {TurnEnum.EndGame, doEnd},
                    {TurnEnum.Coop, doCoop},
                    {TurnEnum.Fever, DoNextFever},
                    {TurnEnum.Skill, skillControl.Active}
                };
                yield return null;
                // The yellow fever overlay is shown only during fever turns.
                feverYellow.SetActive(_turn.info.type == TurnEnum.Fever);
                maps[_turn.info.type](model, _turn);
                yield return null;
                bool needIntroGame = checkNeedShowIntroGame();
                battleUI.NextTurn(_turn, !needIntroGame);
            }
        }

        /// <summary>
        /// Sets up the enemy team as a coroutine so the steps are spread over frames.
        /// </summary>
        private void SetupTeamEnemy(Battle _model, Turn _turn, System.Action onAction = null)
        {
            StartCoroutine(SetupTeamEnemyInternal(_model, _turn, onAction));
        }

        /// <summary>
        /// Binds team 1 to the enemy side, runs onSetupWave and hides the enemy roulettes. After
        /// the first wave it applies positive NEXT_WAVE HP effects as healing and shows the
        /// recovery text once. Finally it runs onAction and notifies the tutorial.
        /// </summary>
        IEnumerator SetupTeamEnemyInternal(Battle _model, Turn _turn, System.Action onAction = null)
        {
            teams[1].SetupModel(model, TeamExt.TeamOf(model, Mine.team.EnemyTeam()), this);
            yield return null;
            ActionUtils.Exec(onSetupWave);
            teams[1].characters.ForEach(delegate(CharacterControl charCtr)
            {
                charCtr.roulette.Show(false);
            });
            if (!model.IsFirstWave)
            {
                bool showText = false;
                foreach (var effect in _turn.effects)
                {
                    if (effect.ResultType == ResultTypeEnum.NEXT_WAVE &&
                        effect.parameter == ParameterEnum.HP &&
                        effect.value > 0)
                    {
                        yield return null;
                        CharacterControl charControl =
                            TeamExt.CharacterByCode(teams, effect.target.code, TeamEnum.None, true, true);
                        charControl.ChangeHP(effect.value, 0f, false);
                        charControl.HpUpEffect(RecoveryTypeEnum.FIXED, effect.value, false, 0f);
                        showText = true;
                    }
                }

                if (showText)
                {
                    yield return null;
                    battleUI.EffectTextRecoveryHp();
                }
            }

            yield return null;
            ActionUtils.Exec(onAction);
            StageTutorial.Instance.OnSetupWave();
            EventNotifier<TutorialEvent>.Inst.Notify("ON_SETUP_WAVE");
        }

        /// <summary>
        /// Shows living enemies 0.1 s apart from time t and plays the appear sound at t + 0.1.
        /// </summary>
        private void TeamEnemyAppear(float t, bool isEffect = true)
        {
            float delayLoopTime = 0f;
            teams[1].characters.Where(charCtrl => charCtrl.character != null && (long) charCtrl.character.hp > 0)
                .ToList().ForEach(delegate(CharacterControl charCtr)
                {
                    charCtr.Appear(t + delayLoopTime, isEffect, false);
                    delayLoopTime += 0.1f;
                });

            RunUtils.AddTo(Run.After(t + 0.1f, delegate
            {
                SoundManager._Instance.PlaySFX(SoundTypeEnum.ENEMY_APPEAR);
            }));
        }

        #region Do Skill

        private void DoNextWave(Battle _model, Turn _turn)
        {
            StartCoroutine(DoNextWaveCo(_model, _turn));
        }

        /// <summary>
        /// Starts a wave: sets up the enemies and plays the wave intro. When the intro reports time
        /// t, it chains delays: relief and passive effects for both teams, then skill effects, and
        /// OnFinish after all of them. Example: t = 1 gives 2.75; relief adds 2 for 4.75; with no
        /// passives, if skill effects end at 6.25 the duration is 1.5 and OnFinish runs at 6.25.
        /// </summary>
        void nextFirstWave(Battle _model, Turn _turn, bool _isShowScoreDetal)
        {
            SetupTeamEnemy(_model, _turn, null);
            battleUI.NextWave(model, _turn, delegate(float t)
            {
                TeamEnemyAppear(t);
                RunUtils.AddTo(Run.After(t, delegate
                {
                    //Note: Show score detail
                    ShowBattleScoreDetail(false);
                }));
                float plusDelay = t + 1.75f;

                plusDelay += ReliefEffect(plusDelay);
                plusDelay += battleUI.CheckTeamPassiveEffects(_turn, Mine.team, plusDelay);
                plusDelay += battleUI.CheckTeamPassiveEffects(_turn, Mine.team.EnemyTeam(), plusDelay);
                var startSkill = plusDelay;
                plusDelay = battleUI.ShowSkillEffectDelayed(plusDelay, _turn);

                // ShowSkillEffectDelayed returns the time its effects end, so the difference is
                // their length; a negative difference is clamped to 0.
                var duration = plusDelay - startSkill; // this leangth of skill effect
                if (duration < 0)
                    duration = 0; // skill don not have any effect

                battleUI.ShowStartWaveSkillEffect(startSkill, duration, _turn);
                BattleLogic.PostDoSkill(_model);
                RunUtils.AddTo(Run.After(plusDelay, delegate
                {
                    OnFinish(_turn);
                }));
            }, _isShowScoreDetal);
        }
        
        /// <summary>
        /// True only right after the first wave is removed, during an unfinished tutorial with the
        /// intro enabled, when the battle step is not done and the finish step is neither WAVE_1
        /// nor WAVE_2.
        /// </summary>
        private bool checkNeedShowIntroGame()
        {
            return model.removed_waves.Count == 1 && !TutorialManager.IsFinishTutorial
                                                  && !TutorialService.IsFinishStep(TutorialFinishStep.BATTLE)
                                                  && AppData.GameSetting.IsShowIntroGame()
                                                  && TutorialService.GetFinishStep() !=
                                                  TutorialFinishStep.WAVE_1
                                                  && TutorialService.GetFinishStep() !=
                                                  TutorialFinishStep.WAVE_2;
        }

        /// <summary>
        /// Wave coroutine. It frees images on low memory. On the tutorial stage's second wave it
        /// blocks under a loading screen until downloads reach TUTORIAL_STEP_2. It hides the menu
        /// during early arena tutorial steps and loads the enemy skeletons, then starts the wave,
        /// after the intro dialog when one is due.
        /// </summary>
        private IEnumerator DoNextWaveCo(Battle _model, Turn _turn)
        {
            yield return null;
            if (!DeviceHelper.IsDeviceMemoryOK() && TutorialManager.IsFinishTutorial)
            {
                //Clear dynamic cache
                CharacterImageManager.Instance.ClearDynamicCache();
                yield return null;
            }

            var isWave2Tutorial = IsTutorial && model.removed_waves.Count == 2;
            if (isWave2Tutorial)
            {
                //Check download score
                if (SF.Get<UserPreferenceService>().DownloadStep < ResourceService.DownloadStepType.TUTORIAL_STEP_2)
                {
                    SceneManager.Instance.ShowLoading(true, true);
                    yield return null;
                    GUIAsyncController.IsShowDialogTime = true;
                    // Checks once per second, and also stops waiting when no download threads are
                    // left.
                    while (SF.Get<UserPreferenceService>().DownloadStep < ResourceService.DownloadStepType.TUTORIAL_STEP_2
                        && AppData.GameSetting.DownloadThread() > 0)
                    {
                        yield return new WaitForSeconds(1);
                    }

                    GUIAsyncController.IsShowDialogTime = false;
                }

                SceneManager.Instance.HideLoading();
            }

            var trainingArenaService = SF.Get<TrainingArenaService>();
            if (trainingArenaService != null && battleUI.monsterPanel.menuBtn != null)
            {
                var actionMenu = trainingArenaService.CurrentStep;
                var isShowBtnMenu = true;
                // In gachi the menu button is hidden for any tutorial step other than the listed
                // ones.
                if (model.IsGachi && actionMenu != TrainingArenaTutorialStageEnum.COMPLETED &&
                    actionMenu != TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_A_STEP_4 &&
                    actionMenu != TrainingArenaTutorialStageEnum.RANDOM_MATCHING &&
                    actionMenu != TrainingArenaTutorialStageEnum.SELECTION_MATCHING &&
                    actionMenu != TrainingArenaTutorialStageEnum.RANDOM_MATCHING_STEP2)
                {
                    isShowBtnMenu = false;
                }

                battleUI.monsterPanel.menuBtn.SetActive(isShowBtnMenu);
            }

            LoadSkeletons(model.Characters(TeamExt.EnemyTeam(Mine.team), true, false), delegate
            {
                bool isShowScoreBattle = false;
                // The score detail appears from the second wave on, 0.75 s after the skeletons
                // load.
                if (model.removed_waves.Count > 1 && !model.IsGachi && model.IsScoreBattle)
                {
                    isShowScoreBattle = true;
                    RunUtils.AddTo(Run.After(0.75f, () =>
                    {
                        //Note: Show score detail
                        ShowBattleScoreDetail(true);
                    }));
                }

                if (checkNeedShowIntroGame())
                {
                    Run.After(1f, () =>
                    {
                        GameController.Instance.camPath.StopStartAnima();
                        var introGameConfig = SF.Get<MasterAppSettingService>().GetConfig<AppData.IntroGameConfig>();
                        // Without an intro resource the dialog is skipped and the wave starts
                        // after a 1 s pause.
                        if (introGameConfig != null && !String.IsNullOrEmpty(introGameConfig.IntroResource2))
                        {
                            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_INTRO_GAME,
                                DialogContext.CreateCallBacks(new BaseContext.Callback(ps =>
                                {
                                    RunUtils.AddTo(Run.After(0.5f, () =>
                                    {
                                        battleUI.monsterPanel.ShowIfNot();
                                    }));
                                    nextFirstWave(_model, _turn, isShowScoreBattle);
                                })), SF.Get<MasterAppSettingService>()
                                    .GetConfig<AppData.IntroGameConfig>()
                                    .IntroResource2);
                        }
                        else
                        {
                            RunUtils.AddTo(Run.After(0.5f, () =>
                            {
                                battleUI.monsterPanel.ShowIfNot();
                            }));
                            nextFirstWave(_model, _turn, isShowScoreBattle);
                        }
                    });
                }
                else
                {
                    nextFirstWave(_model, _turn, isShowScoreBattle);
                }
            });
            yield return null;
        }

        /// <summary>
        /// Plays passive effect A on allied characters chosen by ActiveMonsterRelief that have not
        /// shown it yet, with the relief sound at delay. It returns an extra 2 s when any played
        /// and 0 otherwise.
        /// </summary>
        private float ReliefEffect(float delay)
        {
            float reliefDelay = 0f;
            List<Character> relCharacters = PassiveEffectGroup.ActiveMonsterRelief(model);
            List<CharacterControl> effectCharacters = new List<CharacterControl>();
            foreach (var character in relCharacters)
            {
                var charController = TeamExt.CharacterByCode(teams, character.code);
                if (!charController.isEnemy && !charController.IsShowedEffectA)
                {
                    effectCharacters.Add(charController);
                }
            }

            if (effectCharacters.Count > 0)
            {
                foreach (var character in effectCharacters)
                {
                    character.EffectPassiveSkillA(delay);
                }

                reliefDelay = 2f;
                RunUtil.RunAfter(this, delay, () => { battleUI.reliefStart.Play(); });
            }

            return reliefDelay;
        }

        /// <summary>
        /// The fever control is loaded on demand and activated once loaded.
        /// </summary>
        private void DoNextFever(Battle _model, Turn _turn)
        {
            instance.LoadFeverControl(delegate
            {
                feverControl.Active(_model, _turn);
            });
        }

        /// <summary>
        /// Starts a coop attack for the turn's team. After the coop assets load, the monster panel
        /// is sent behind other canvases, panel items switch to coop and the fever gauge is set up,
        /// each after 2 s; the coop runs against living enemies.
        /// </summary>
        private void DoNextCoop(Battle _model, Turn _turn)
        {
            TeamExt.TeamOf(teams, _turn.info.team).ActiveCoop(_turn);
            instance.LoadCoop(delegate
            {
                var canvasMonsterPanel = battleUI.canvas8.GetComponent<Canvas>();
                if (canvasMonsterPanel != null)
                {
                    Run.After(2f, () =>
                    {
                        canvasMonsterPanel.sortingOrder = -1;
                    });
                }

                foreach (var t in battleUI.monsterPanel.monsterItems)
                {
                    var charCtrl = t;
                    var monsterPanelItem = charCtrl.GetComponent<MonsterPanelItem>();
                    monsterPanelItem.effectTurnNum.SetActive(false);
                    monsterPanelItem.canvasMonsterItem.gameObject.SetActive(false);
                    RunUtils.AddTo(Run.After(2f, () =>
                    {
                        monsterPanelItem.CoopOnOff(true);
                    }));
                }

                var feverGauge = battleUI.feverGauge.GetComponent<FeverGaugeUI>();
                RunUtils.AddTo(Run.After(2f, () => { feverGauge.SetUpCoop(); }));
                coop.Active(_turn, TeamExt.Characters(teams, _turn.info.team),
                    TeamExt.Characters(teams, _turn.info.team.EnemyTeam(), true, false));
            });
        }
        

        /// <summary>
        /// PvP coop is resolved as a chain through BattleLogic against the current target, and
        /// DoCoopPvP finishes it.
        /// </summary>
        private void DoNextCoopPvP(Battle _model, Turn _turn)
        {
            _turn.targetEnemy = GameController.Instance.GetTargetCharacter(false);
            BattleLogic.SkillUtils(_model, _turn, BattleLogic.Chain, BattleLogic.DoChain, null, null, DoCoopPvP);
        }

        /// <summary>
        /// Shows the coop on the turn's team, then finishes the turn after any revival delay.
        /// </summary>
        private void DoCoopPvP(Battle _model, Turn _turn)
        {
            TeamExt.TeamOf(teams, _turn.info.team).ActiveCoop(_turn);
            float delayCoopRevival = Revival();
            RunUtils.AddTo(Run.After(delayCoopRevival, () =>
            {
                OnFinish(_turn);
            }));
        }

        /// <summary>
        /// Game-over handler for EndGame turns. PvP stops the music, plays the PvP end animation
        /// and then calls OnEndPvp. Other battles show the score detail for score battles and
        /// decide win or loss by the winning team.
        /// </summary>
        public void OnEnd(Battle _model, Turn _turn)
        {
            SoundManager._Instance.StopSFX(SoundTypeEnum.ROULETTE_START);
            if (model.BattleInfo == BattleType.PVP)
            {
                SoundManager._Instance.StopBGM();
                SceneManager.Instance.HideAllDialog();
                battleUI.monsterPanel.FixLayerBtnStamp(55);
                mapping.battleViewModel.IsShowBlank = true;
                battleUI.playerRoulette.ShowRouletteBar(false, 0f, true);
                multi.listener.Reset("Clear => Chi con Stamp", true, true, false);

                var timeShowEnd = battleUI.ShowAnimationEndGamePvP(model);

                RunUtils.AddTo(Run.After(timeShowEnd, () => { mapping.battleViewModel.OnEndPvp(); }));
                
            }
            else
            {
                if (model.IsScoreBattle)
                {
                    RunUtils.AddTo(Run.After(0.75f, () =>
                    {
                        ShowBattleScoreDetail(true);
                    }));
                }

                OnEnd(_turn.info.team);
            }
        }

        /// <summary>
        /// Win path: shows the punishment notice when warnings exist and the player was not
        /// force-interrupted, then calls OnWin. Loss path: loses at once in mission 4, on
        /// non-continue stages and in score battles. Otherwise it offers a continue (single, or a
        /// user with diamonds) or, in multi without diamonds, a leave dialog, and unlocks the
        /// continue RPCs 0.5 s later.
        /// </summary>
        public void OnEnd(TeamEnum win)
        {
            bool isWin = win == Mine.team;
            SceneManager.Instance.HideAllDialog();
            if (model.BattleInfo == BattleType.SINGLE)
            {
                PauseTimeScale(false);
            }

            battleUI.monsterPanel.LockMenu(true);
            if (multi.botHandler.active)
            {
                multi.botHandler.isAllowDisconnect = false;
            }

            if (!isWin)
            {
                battleUI.monsterPanel.FixLayerBtnStamp(55);
                if (battleUI.monsterPanel.isInMission4 || !model.stage.IsContinue || model.IsScoreBattle)
                {
                    OnLose(model.curTurn);
                }
                else
                {
                    revival.CurPoor = 0;
                    revival.CurQuit = 0;
                    AppData.UserInfo user = userInfoService.FindOne();
                    // Single battles always offer a continue; other modes need at least one
                    // diamond.
                    bool showcontinute = model.BattleInfo == BattleType.SINGLE || user.Diamond > 0;
                    if (!showcontinute)
                    {
                        if (model.BattleInfo == BattleType.MULTI)
                        {
                            // Example: 3 members with 2 disconnected gives 1, so the last
                            // connected player loses directly instead of getting the leave dialog.
                            int lenRemove = members.Count(m => m.Value.IsConnecting);
                            if (lenRemove == 1)
                            {
                                mapping.battleViewModel.OnLose();
                            }
                            else
                            {
                                battleUI.monsterPanel.ShowLeave(false);
                                battleUI.monsterPanel.coolDownPref.Enabled(0f);
                                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_LEAVE_BATTLE,
                                    DialogContext.CreateCallBacks(new BaseContext.Callback(this.OnLeaveBattle)), revival);

                                revival.CountPoorUser();
                            }
                        }
                    }
                    else
                    {
                        if (model.BattleInfo == BattleType.MULTI && !InResume)
                        {
                            battleUI.monsterPanel.coolDownPref.Enabled(0f);
                        }

                        revival.ShowContiueLose(null, delegate
                        {
                            if (model.BattleInfo == BattleType.MULTI)
                            {
                                // Declining the continue as master gives up for the whole party; a
                                // non-master just loses and leaves.
                                if (Mine.Master)
                                {
                                    battleUI.monsterPanel.AllGiveUp();
                                }
                                else
                                {
                                    mapping.battleViewModel.IsShowTip = false;
                                    OnLoseMulti();
                                }
                            }
                            else
                            {
                                OnLose(model.curTurn);
                            }
                        }, TimeHelper.CurrentTimeStamp());
                    }
                    RunUtils.AddTo(Run.After(0.5f, () =>
                    {
                        revival.LoseWaitingContinue();
                        networkView.UnLock(revival.CountPoorUser, false);
                        networkView.UnLock(revival.MasterContinue, true);
                        networkView.UnLock(revival.ResultContinue, true);
                    }));
                }
            }
            else
            {
                SceneManager.Instance.HideDialog(ContextEnum.DIALOG_MULTI_WARNING);
                if (Mine.nWarning > 0 && !Mine.IsForceInterrupt)
                {
                    SceneManager.Instance.ShowForceMessageDialog(string.Empty, ConstStr.WarningPunish);
                }

                OnWin(model.curTurn);
            }
        }

        /// <summary>
        /// RPC "OnWin": locks this handler, loads the sender's model bytes, then runs the local win
        /// flow.
        /// </summary>
        public void OnWin(byte[] bytes)
        {
            networkView.Lock(OnWin);
            ProtoUtils.ToBattle(bytes, true, model);
            OnWin(model.curTurn);
        }

        /// <summary>
        /// Marks the stage cleared and ends the game. After 0.25 s, plus 2.5 s in score battles, it
        /// plays the win animation. Once the animation finishes, a registered AFTER_WIN_ANIM
        /// tutorial handler takes over and default win processing is turned off.
        /// </summary>
        public void OnWin(Turn turn)
        {
            multi.listener.Reset("Clear => Chi con Stamp", true, true, false);
            TutorialService.EndGame(true);
            Tutorial2.Instance.OnWin();
            EventNotifier<TutorialEvent>.Inst.Notify("ON_WIN_BATTLE");
            battleUI.monsterPanel.FixLayerBtnStamp(55);
            BattleLogic.EndGame(model, turn);
            mapping.battleViewModel.StageClear(true);
            multi.botHandler.isEnd = true;
            mapping.battleViewModel.IsShowTipWin = false;
            RunUtils.AddTo(Run.After(0.25f + (model.IsScoreBattle ? 2.5f : 0f), delegate
            {
                if (!TutorialService.IsTutorial())
                {
                    mapping.battleViewModel.IsShowTabScreen = true;
                    mapping.battleViewModel.IsShowBlank = true;
                }

                var battleVM = mapping.battleViewModel;
                EventNotifier<TutorialEvent>.Inst.Notify<BattleViewModel>("BEFORE_WIN_ANIM", battleVM);

                var timeEnd = battleUI.ShowAnimationEndGame(true);
                RunUtils.AddTo(Run.After(timeEnd, delegate
                {
                    bool doDefaultProcessWin = true;

                    if (EventNotifier<TutorialEvent>.Inst.HasEvent("AFTER_WIN_ANIM"))
                    {
                        doDefaultProcessWin = false;
                        EventNotifier<TutorialEvent>.Inst.Notify<BattleViewModel>("AFTER_WIN_ANIM", battleVM);
                    }

                    battleVM.Winner(doDefaultProcessWin);
                    showBattleCritReport();
                }));
            }));
        }

        public void showBattleCritReport()
        {
        }


        /// <summary>
        /// Ends the game as a loss; single battles also unpause time first.
        /// </summary>
        public void OnLose(Turn turn)
        {
            multi.listener.Reset("Clear => Chi con Stamp", true, true, false);
            BattleLogic.EndGame(model, turn);
            SceneManager.Instance.HideAllDialog();
            if (model.BattleInfo == BattleType.SINGLE)
            {
                PauseTimeScale(false);
            }

            mapping.battleViewModel.OnLose();
        }

        /// <summary>
        /// Multi loss after declining the continue: leaves the room before ending the game.
        /// </summary>
        public void OnLoseMulti()
        {
            multi.QuitRoom();
            battleUI.monsterPanel.FixLayerBtnStamp();
            multi.listener.Reset("Clear => Chi con Stamp", true, true, false);
            BattleLogic.EndGame(model, model.curTurn);
            SceneManager.Instance.HideAllDialog();
            battleUI.monsterPanel.coolDownPref.DestroyIns();
            mapping.battleViewModel.OnLose();
        }

        #endregion

        /// <summary>
        /// Waits for the end animation to hide, leaves the multi room, then runs the callback.
        /// </summary>
        public void BattleEnded(Action callBack)
        {
            var wait = battleUI.HideAnimationEndGame();
            RunUtils.AddTo(Run.After(wait, () =>
            {
                if (model.IsMode(false, true, false))
                {
                    multi.QuitRoom();
                }

                ActionUtils.Exec(callBack);
            }));
        }

        /// <summary>
        /// Arena variant that waits a fixed 0.2 s instead of an animation.
        /// </summary>
        public void BattleEndedGachi(Action callBack)
        {
            RunUtils.AddTo(Run.After(0.2f, () =>
            {
                if (model.IsMode(false, true, false))
                {
                    multi.QuitRoom();
                }

                ActionUtils.Exec(callBack);
            }));
        }

        /// <summary>
        /// Stops the roulette sound, empties each roulette's run list and aborts the runs in the
        /// runs list.
        /// </summary>
        public void StopAllRoulette()
        {
            if (SoundManager._Instance != null)
            {
                SoundManager._Instance.StopSFX(SoundTypeEnum.ROULETTE_START);
            }

            TeamExt.Characters(teams, TeamEnum.None, true, true).ForEach(delegate(CharacterControl c)
            {
                if (c != null && c.roulette != null)
                {
                    c.roulette.runs.Clear();
                }
            });
            runs.ForEach(r => { RunUtils.AbortSafe(r); });
        }

        #region Cleanup

        /// <summary>
        /// Restores time scale 1 and device auto-lock, clears tutorial actions and the bot room
        /// message, and drops the battle reference, roulettes, image cache and tutorial message
        /// box.
        /// </summary>
        public void OnDestroy()
        {
            SceneManager.Instance.TimeScale(true, 1f);
            NativeHelper.TurnOnAutoLockDevice();

            if (StageTutorial.Instance != null)
            {
                StageTutorial.Instance.ClearAllAction();
            }

            if (multi.botHandler.active)
            {
                MultiManager._Instance.CurRoomMsg = null;
            }

            multi.ClearCallBack(null);

            Ref.ClearBattle();
            StopAllRoulette();
            if (CharacterImageManager.Instance != null)
            {
                CharacterImageManager.Instance.ClearCache();
            }

            if (TutorialMessageBox.Instance != null)
            {
                GameUtil.DestroyObj(TutorialMessageBox.Instance.gameObject, false);
                TutorialMessageBox.Instance = null;
            }
        }

        #endregion

        /// <summary>
        /// Returns null for an id that is not a member.
        /// </summary>
        public Player Player(string id)
        {
            if (members.ContainsKey(id))
            {
                return members[id];
            }

            return null;
        }

        /// <summary>
        /// Found by scanning members on every access; null when no member is flagged as local.
        /// </summary>
        public Player Mine
        {
            get { return members.Values.FirstOrDefault(p => p.IsMine); }
        }

        public Player Master
        {
            get { return members.Values.FirstOrDefault(p => p.Master); }
        }

        /// <summary>
        /// All battle participants keyed by player id.
        /// </summary>
        public Dictionary<string, Player> members = new Dictionary<string, Player>();

        #region Context menu

        [ContextMenu("Cheat turn")]
        public void CheatTurn()
        {
            foreach (var c in model.characters)
            {
                if (c != null)
                {
                    c.CurrentTurnNum = 0;
                }
            }
        }

        /// <summary>
        /// Boss low-HP warning, at most once per battle. It fires when a boss exists and its HP
        /// percent is below the stage threshold but not 0. Example: BossDownHpPercent 30 gives 0.3,
        /// so a boss at 0.25 triggers it and a boss at 0 does not. It returns 3.5 s for the caller
        /// to wait, or 0.
        /// </summary>
        public float CheckHPBossWarning(float delayTime = 0f)
        {
            if (!isHpWarning)
            {
                if (HasAnyBoss())
                {
                    var hpBossPercent = BattleService.GetBossHpPercent(model);
                    float percent = model.stage.BossDownHpPercent / 100f;
                    if (hpBossPercent < percent && hpBossPercent != 0)
                    {
                        isHpWarning = true;
                        RunUtils.AddTo(Run.After(delayTime, () =>
                        {
                            hpWarning.EnableImmediately(0.5f);
                            SoundManager._Instance.FadeOutBgm(0.5f);
                            // The low-HP music starts after the 0.5 s fade-out.
                            RunUtils.AddTo(Run.After(0.5f, () =>
                            {
                                SoundManager._Instance.StopFadeOut();
                                BgmBossLowHp();
                            }));
                        }));
                        return 3.5f;
                    }
                }
            }

            return 0f;
        }

        /// <summary>
        /// Pauses or resumes fever, roulettes and the skill time-out. When auto was pre-selected,
        /// auto mode follows the pause state. Muting happens only when pauseSound is set, but
        /// resuming always unmutes.
        /// </summary>
        public void Pause(bool isPause, bool pauseSound = true)
        {
            if (feverControl)
            {
                feverControl.SetPause(isPause);
            }

            TeamExt.Characters(teams, TeamEnum.None, true, false).ForEach(e =>
            {
                if (e != null && e.roulette != null)
                {
                    e.roulette.Pause(isPause);
                }
            });

            if (skillControl != null && skillControl.timeOut != null)
            {
                skillControl.timeOut.SetPause(isPause);
            }

            //AP-3609
            if (battleUI.preAutoSelect)
            {
                battleUI.isAutoOn = !isPause;
                if (battleUI.onActiveAuto!=null)
                    battleUI.onActiveAuto(!isPause);
            }

            if (isPause)
            {
                if (pauseSound)
                {
                    SoundManager._Instance.Mute(false, true);
                }
            }
            else
            {
                SoundManager._Instance.UnMute();
            }
        }

        /// <summary>
        /// Music priority: boss low HP, then boss, then stage music.
        /// </summary>
        public void BgmStageOrBoss()
        {
            if (isHpWarning)
            {
                BgmBossLowHp();
            }
            else if (HasAnyBoss())
            {
                PlayBgm(model.stage.BossBgSoundId);
            }
            else
            {
                BgmStage();
            }
        }

        /// <summary>
        /// Multi and bot battles use the multi track; single and PvP battles use the stage's
        /// background track.
        /// </summary>
        public void BgmStage()
        {
            switch (model.BattleInfo)
            {
                case BattleType.SINGLE:
                    PlayBgm(model.stage.BackgroundSoundId);
                    break;
                case BattleType.MULTI:
                case BattleType.MULTI_BOT:
                    PlayBgm(model.stage.MultiBackgroundSoundId);
                    break;
                case BattleType.PVP:
                    PlayBgm(model.stage.BackgroundSoundId);
                    break;
            }
        }

        public void BgmBossLowHp()
        {
            PlayBgm(model.stage.BossDownBgSoundId);
        }

        
        /// <summary>
        /// When the app is sent to the background, the battle monster info dialog is closed. On
        /// return, the pause menu opens through onPauseGame unless a dialog in BlockShowMenuDialog
        /// is showing.
        /// </summary>
        public void OnApplicationPause(bool b)
        {
            if (b)
            {
                var showListCheck = new List<ContextEnum>();
                showListCheck.Add(ContextEnum.DIALOG_MONSTER_INFO_BATTLE);
                if (SceneManager.Instance.IsShowingContext(showListCheck))
                {
                    SceneManager.Instance.HideDialog(ContextEnum.DIALOG_MONSTER_INFO_BATTLE);
                }
            }

            if (!b && onPauseGame != null && !SceneManager.Instance.IsShowingContext(BlockShowMenuDialog))
            {
                onPauseGame();
            }
        }

        [Show]
        private void PauseGame()
        {
            battleUI.monsterPanel.OnMenu();
        }

        [Show]
        private void ShowEffs()
        {
            RunUtils.AddTo(Run.After(3f, ShowEffs));
            TeamExt.Characters(teams, TeamEnum.TeamB, true, false).ForEach(c =>
            {
                var pal = BattleService.GetSkillPowEffectAnimationId();
                AssetBundleManager.Instance.LoadPrefab(pal, prefab =>
                {
                    c.gameMonster.SetAttackPow(prefab);
                    c.gameMonster.ShowAttackPow();
                }, null);
            });
        }

        /// <summary>
        /// Pausing records whether guild chat was open, hides the maintenance notice, stops time
        /// and mutes. Resuming restores time and sound, and unpauses chat only if it was open.
        /// </summary>
        public void PauseTimeScale(bool isPause)
        {
            if (isPause)
            {
                if (SceneManager.Instance.MyPageRealScene != null)
                {
                    if (SceneManager.Instance.MyPageRealScene.FlyController != null)
                    {
                        lastShowChatGuild = SceneManager.Instance.MyPageRealScene.FlyController.IsActiveChat;
                    }
                }

                SceneManager.Instance.NotifyCustomEvent(CustomEventType.HIDE_MAINTAINCE);
                SceneManager.Instance.TimeScale(false, -1f);
                SoundManager._Instance.Mute(false, false);
            }
            else
            {
                SceneManager.Instance.TimeScale(true, -1f);
                SoundManager._Instance.UnMute();
                if (SceneManager.Instance.MyPageRealScene != null)
                {
                    if (SceneManager.Instance.MyPageRealScene.FlyController != null)
                    {
                        if (lastShowChatGuild)
                        {
                            SceneManager.Instance.MyPageRealScene.FlyController.UnPause();
                        }
                    }
                }
            }
        }

        [ContextMenu("Boss down BGM")]
        private void TestBossDownBgm()
        {
            foreach (var cc in TeamExt.Characters(teams[1]))
            {
                var cha = cc.character;
                if (cha != null)
                {
                    cha.IsBoss = true;
                    cha.hp = (long) (0.2f * cha.maxHp);
                    cc.UpdateCharacterHP(0f, false);
                }
            }
        }

        /// <summary>
        /// Connected members with a non-empty id, mapped to their Dto.
        /// </summary>
        public Dictionary<string, PlayerDto> PassPlayer()
        {
            var connectedMembers = members.Where(m => !string.IsNullOrEmpty(m.Key) && m.Value.IsConnecting);

            return connectedMembers.ToDictionary(p => p.Key, p => p.Value.Dto);
        }

        [ContextMenu("Cheat coop fill")]
        private void CheatCoopFill()
        {
            var team = TeamExt.TeamOf(model, model.Mine.team);
            TeamExt.CoopFill(team, 0, 20, true);
            TeamExt.CoopFill(team, 20, 24, false);
            TeamExt.TeamOf(teams, TeamEnum.TeamA).UpdateCoopPowerUi();
        }

        [ContextMenu("Cheat roulette speed")]
        private void CheatRouletteSpeed()
        {
            foreach (var cc in TeamExt.Characters(teams, model.Mine.team))
            {
                cc.roulette.SlowSpeed = true;
            }
        }

        [ContextMenu("Skip time out")]
        private void CheatSkipTimeout()
        {
            skillControl.SkipTimeOut(true);
        }

        [ContextMenu("Kill enemies")]
        public void KillEnemies()
        {
            skillControl.triggerBeforeDoSkill = turn => { TutorialService.KillAllEnemies(this, turn); };
        }

        /// <summary>
        /// Same, but the enemy-side non-attack effects are first removed from the turn.
        /// </summary>
        public void KillEnemiesSpecialSkill()
        {
            skillControl.triggerBeforeDoSkill = turn =>
            {
                turn.effects.RemoveAll(s => s.target.team == TeamEnum.TeamB && !s.skillEffect.IsAtkEffect);
                TutorialService.KillAllEnemies(this, turn);
            };
        }

        #endregion

        #region Feature

        #region Block contexts when is showing

        /// <summary>
        /// Dialogs that keep OnApplicationPause from opening the menu; filled by
        /// CheckContextBlockMenu in Awake.
        /// </summary>
        public List<ContextEnum> BlockShowMenuDialog = new List<ContextEnum>();

        public void CheckContextBlockMenu()
        {
            BlockShowMenuDialog.Clear();
            BlockShowMenuDialog.Add(ContextEnum.DIALOG_CONTINUE_BATTLE);
            BlockShowMenuDialog.Add(ContextEnum.DIALOG_MENU_BATTLE);
            BlockShowMenuDialog.Add(ContextEnum.DIALOG_GIVE_UP);
            BlockShowMenuDialog.Add(ContextEnum.DIALOG_CONFIRM);
            BlockShowMenuDialog.Add(ContextEnum.SCENE_BUY_DIAMOND);
            BlockShowMenuDialog.Add(ContextEnum.DIALOG_MESSAGE);
            BlockShowMenuDialog.Add(ContextEnum.DIALOG_MONSTER_INFO_BATTLE);
            BlockShowMenuDialog.Add(ContextEnum.DIALOG_CUSTOM_TUTORIAL);
        }

        #endregion

        /// <summary>
        /// Leave dialog callback: the master gives up for the whole party, and any other player
        /// gives up alone.
        /// </summary>
        public void OnLeaveBattle(params object[] args)
        {
            if (Mine.Master)
            {
                battleUI.monsterPanel.AllGiveUp();
            }
            else
            {
                battleUI.monsterPanel.OnGiveUp();
            }
        }

        void OnCharacterChangeHp(CharacterControl charControl)
        {
            if (charControl.character != null && charControl.character.IsBoss)
            {
            }
        }

        public TeamEnum MyTeam()
        {
            return Mine.team;
        }

        public TeamEnum OpTeam()
        {
            return Mine.team.EnemyTeam();
        }

        /// <summary>
        /// Keeps both teams' targets alive before each skill until RemoveNotDie clears the hook.
        /// </summary>
        public void KeepNotDie()
        {
            skillControl.beforeDoSkill = t =>
            {
                TutorialService.KeepTargetAlive(t, MyTeam());
                TutorialService.KeepTargetAlive(t, OpTeam());
            };
        }

        public void RemoveNotDie()
        {
            skillControl.beforeDoSkill = null;
        }

        public void SpecialSkillOn(bool isOn)
        {
            battleUI.monsterPanel.SetVisible(!isOn);
            GameController.Instance.OnCamera(!isOn);
        }

        /// <summary>
        /// Argument order is single, multi, PvP; model.IsMode decides.
        /// </summary>
        public bool IsMode(bool iSingle, bool iMulti, bool iPvp)
        {
            return model.IsMode(iSingle, iMulti, iPvp);
        }

        /// <summary>
        /// Loads each distinct skeleton asset once and runs callBack after the last one reports
        /// back, failed loads included. If 30 s pass first, it logs the ids and runs callBack
        /// anyway, then nulls it so late completions do not run it again. An empty list runs
        /// callBack at once.
        /// </summary>
        public void LoadSkeletons(List<Character> characters, System.Action callBack = null)
        {
            var assetBundleIds = characters.Select(c => c.AssetBundleId).Distinct().ToList();
            string print = "SkeletonAbIDS ";
            assetBundleIds.ForEach(i => { print += string.Empty + i + ","; });
            Run timeOut = RunUtils.AddTo(Run.After(30, () =>
            {
                Run.ShowMsgError("Battle",
                    string.Format("LoadSkeletons Battle Fail Mode {0} -- Stage {1} -- {2}", model.BattleInfo,
                        model.stage.Id, print));
                Debug.LogErrorFormat("LoadSkeletons Battle Fail Mode {0} -- Stage {1} -- {2}", model.BattleInfo,
                    model.stage.Id, print);

                ActionUtils.Exec(callBack);
                callBack = null;
            }));
            if (assetBundleIds.Count == 0)
            {
                RunUtils.AbortSafe(timeOut);
                ActionUtils.Exec(callBack);
                return;
            }

            var checkLst = new List<string>(assetBundleIds);
            assetBundleIds.ForEach(r =>
            {
                AssetBundleManager.Instance.LoadSkeleton(r, (s) =>
                {
                    if (s == null)
                    {
                        Debug.LogErrorFormat("LoadSkeletons  Fail  {0} ",r);
                    }

                    // Each report removes its id from the pending list; the report that empties
                    // the list cancels the timeout.
                    checkLst.RemoveAll(i => i.Equals(r));
                    if (checkLst.Count != 0)
                    {
                        return;
                    }

                    RunUtils.AbortSafe(timeOut);
                    ActionUtils.Exec(callBack);
                }, true, this, true);
            });
        }

        public bool InResumeSegment
        {
            // True while resuming and the network is still at the checkpoint segment.
            get { return resume.inResume && networkView.network.segment == resume.segment; }
        }

        /// <summary>
        /// Stuck handler from BeginTrackStuck. It writes a STUCK trace, ignoring any failure, then
        /// ends an arena match as stuck or quits this player from the multi battle. An outer catch
        /// logs anything thrown, so the timer callback never throws.
        /// </summary>
        public void TimeOutError()
        {
            try
            {
                var senMsg = string.Empty;
                try
                {
                    foreach (var kv in Ref.Battle().networkView.network.safeReceiveMsg)
                    {
                        senMsg += kv.Key;
                        senMsg += ",";
                        for (var i = 0; i < kv.Value.Length; i++)
                        {
                            senMsg += kv.Value[i];
                            senMsg += ",";
                        }
                    }

                    var bytesAction = BattleProto.ActionCheckPoint.SerializeToBytes(new BattleProto.ActionCheckPoint()
                    {
                        Action = networkView.network.AllActions
                    });
                    ActionWriter.InitWithAction(
                            new BattleTraceInfoAction(BattleTraceInfoAction.LogTypeEnum.STUCK, model,
                                model.BattleResult.RoomId, networkView.network.saveMsgs.Count,
                                networkView.network.battleModel, bytesAction, senMsg))
                        .Write();
                }
                catch
                {
                    
                }

                if (model.IsGachi)
                {
                    RequestArenaEnd(new BattleProto.ArenaEnd()
                    {
                        IsStuck = true
                    });
                }
                else
                {
                    multi.PlayerQuitMine();
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        [ContextMenu("Add item")]
        private void TestItem()
        {
            // Debug: adds 24 BIG_FIGHT roulette items to the first team.
            for (var i = 0; i < 24; i++)
            {
                BattleLogic.AddRouletteItem(model, model.teams[0].RouletteItems, ItemTypeEnum.BIG_FIGHT);
            }
        }

        #endregion

        /// <summary>
        /// Clears the attachment on the skeleton's "customshadow" slot, if the slot exists.
        /// </summary>
        private void HideShadow(SkeletonAnimation skeleton)
        {
            var shadow = skeleton.GetComponent<SkeletonAnimation>().Skeleton.FindSlot("customshadow");
            if (shadow != null)
            {
                shadow.Attachment = null;
            }
        }

        /// <summary>
        /// Arena intro after delay: the opponent fills the top panel and the local player the
        /// bottom one. Training steps use fixed texts, the opponent's second character as leader
        /// and guild mark "9". Real matches show league, rank and record. The prefab is activated
        /// when the local leader's skeleton loads and destroyed 4 s later; the returned 4 s is the
        /// intro length.
        /// </summary>
        public float AnimStartArena(float delay, TrainingArenaTutorialStageEnum CurrentStep)
        {
            float effectTime = 4f;
            RunUtil.RunAfter(this, delay, () =>
            {
                ObjectLoader.CreateAsync(this,
                    "Battle/Prefabs/AniStartArenaBattle", transform,
                    (GameObject obj) =>
                    {
                        Player mePlayer = model.Players.FirstOrDefault(p => p.IsMine);
                        Player opPlayer = model.Players.FirstOrDefault(p => !p.IsMine);
                        AniStartArenaBattle anim = obj.GetComponent<AniStartArenaBattle>();

                        // A completed tutorial shows the opponent's first character; training
                        // shows the character at index 1.
                        int opIdx = CurrentStep == TrainingArenaTutorialStageEnum.COMPLETED ? 0 : 1;
                        var myLeader = model.Characters(mePlayer.team, true)[0];
                        var opLeader = model.Characters(opPlayer.team, true)[opIdx];

                        if (CurrentStep != TrainingArenaTutorialStageEnum.COMPLETED)
                        {
                            anim.topText.text = string.Format("<size=22>{0}</size>", "シャルルのお手伝い");
                            anim.bottomText.text = string.Format("<size=22>{0}</size>", mePlayer.Data.Shougou);

                            if (anim.enemyTitle != null)
                            {
                                anim.enemyTitle.text = "訓練相手";
                            }
                        }
                        else
                        {
                            string op_League = GameDefine.ARENA_LEAGUE_MAIN_TITLE;
                            string league = string.Empty;
                            try
                            {
                                var arService = SF.Get<ArenaService>();
                                var season = arService.GetCurrentSeason(false);
                                if (season == null)
                                {
                                    // No current season clears the opponent's league title; the
                                    // local title stays empty unless a status matches.
                                    op_League = string.Empty;
                                }

                                if (season != null && opPlayer.Dto != null && opPlayer.Dto.StatusLeague != null)
                                {
                                    if (opPlayer.Dto.StatusLeague == "MAIN")
                                    {
                                        op_League = GameDefine.ARENA_LEAGUE_MAIN_TITLE;
                                    }
                                    else if (opPlayer.Dto.StatusLeague == "MASTER")
                                    {
                                        op_League = GameDefine.ARENA_LEAGUE_MASTER_TITLE;
                                    }
                                    else if (opPlayer.Dto.StatusLeague == "PLAYOFF")
                                    {
                                        op_League = GameDefine.ARENA_LEAGUE_PLAY_OFF_TITLE;
                                    }
                                }

                                if (season != null && mePlayer.Dto != null && mePlayer.Dto.StatusLeague != null)
                                {
                                    if (mePlayer.Dto.StatusLeague == "MAIN")
                                    {
                                        league = GameDefine.ARENA_LEAGUE_MAIN_TITLE;
                                    }
                                    else if (mePlayer.Dto.StatusLeague == "MASTER")
                                    {
                                        league = GameDefine.ARENA_LEAGUE_MASTER_TITLE;
                                    }
                                    else if (mePlayer.Dto.StatusLeague == "PLAYOFF")
                                    {
                                        league = GameDefine.ARENA_LEAGUE_PLAY_OFF_TITLE;
                                    }
                                }
                                
                                
                                
                                if (anim.enemyShoogo != null)
                                {
                                    string enemyShougouName=string.Empty;
                                    // Only a bot opponent's title moves into this label and is
                                    // cleared from its data, so the top text shows no title for
                                    // bots; other opponents get an empty label.
                                    if (opPlayer.isBot)
                                    {
                                        enemyShougouName = opPlayer.Data.Shougou;
                                        opPlayer.Data.Shougou = string.Empty;
                                    }
                                    anim.enemyShoogo.text = enemyShougouName;
                                }

                                // TeamWin 0 means no result yet, so the start battle log is
                                // triggered here.
                                if (model!=null&&model.BattleResult!=null&&model.BattleResult.TeamWin==0)
                                {
                                    Debug.LogError(model.BattleResult.TeamWin);
                                    model.isShowStartbattle = true;
                                    arService.playArenaLogbattle();
                                }
                            }
                            catch (Exception)
                            {
                            }


                            anim.topText.text = string.Format(
                                "<size=22>{0}</size>\n\n<size=45>{1}</size><size=31>位\n</size>" +
                                "<size=21>{2}勝{3}敗{4}分{5}棄権</size>\n<line-height=180%> \n" +
                                "<line-height=100%><size=28>{6}</size>",
                                opPlayer.Data.Shougou,
                                opPlayer.Dto.ArenaRank > 0 ? opPlayer.Dto.ArenaRank.ToString() : GameDefine.NONE_FIELD,
                                opPlayer.Data.Win,
                                opPlayer.Data.Lose, opPlayer.Data.Draw, opPlayer.Data.GiveUp,
                                op_League);
                            anim.bottomText.text = string.Format(
                                "<size=22>{0}</size>\n\n<size=45>{1}</size><size=31>位\n</size>" +
                                "<size=21>{2}勝{3}敗{4}分{5}棄権</size>\n<line-height=180%> \n" +
                                "<line-height=100%><size=28>{6}</size>",
                                mePlayer.Data.Shougou,
                                mePlayer.Dto.ArenaRank > 0 ? mePlayer.Dto.ArenaRank.ToString() : GameDefine.NONE_FIELD,
                                mePlayer.Data.Win,
                                mePlayer.Data.Lose, mePlayer.Data.Draw, mePlayer.Data.GiveUp,
                                league);
                        }

                        anim.topNickname.text = opPlayer.Dto.Name;
                        anim.bottomNickname.text = mePlayer.Dto.Name;

                        // Win streaks are shown only from 2 wins in a row.
                        var isShowOpWin = opPlayer.Data.WinContinues > 1;
                        var isShowMeWin = mePlayer.Data.WinContinues > 1;

                        anim.topWinText.text =
                            isShowOpWin ? (string.Format("{0}<size=25>連勝中!", opPlayer.Data.WinContinues)) : string.Empty;
                        anim.botWinText.text =
                            isShowMeWin ? (string.Format("{0}<size=25>連勝中!", mePlayer.Data.WinContinues)) : string.Empty;
                        anim.topWin.SetActive(isShowOpWin);
                        anim.botWin.SetActive(isShowMeWin);

                        anim.topGuildName.text = CurrentStep != TrainingArenaTutorialStageEnum.COMPLETED
                            ? "ウマーマンの馬小屋"
                            : opPlayer.Data.GuildName;
                        anim.botGuildName.text = mePlayer.Data.GuildName;

                        var opGM = opPlayer.Data.GuildMark;

                        if (CurrentStep != TrainingArenaTutorialStageEnum.COMPLETED)
                        {
                            var guildService = SF.Get<GuildService>();
                            var guildmarkKonChan = guildService.GetListGuildMark().Find(s => s.Id == "9");
                            opGM = guildmarkKonChan.MarkId;
                        }

                        TextureManager.Instance.LoadResourceToSprite(opGM,
                            delegate(Sprite s)
                            {
                                if (s != null)
                                {
                                    anim.topGuildMark.sprite = s;
                                }
                            });

                        TextureManager.Instance.LoadResourceToSprite(mePlayer.Data.GuildMark,
                            delegate(Sprite s)
                            {
                                if (s != null)
                                {
                                    anim.botGuildMark.sprite = s;
                                }
                            });

                        AssetBundleManager.Instance.LoadSkeleton(opLeader.masterMonster.AnimationId,
                            (dataAsset) =>
                            {
                                Debug.Log(opLeader.masterMonster.AnimationId);
                                anim.topSkeleton.skeletonDataAsset = dataAsset;
                                anim.topSkeleton.Reset();
                                anim.topSkeleton.customShaderName = "Spine/Skeleton";
                                HideShadow(anim.topSkeleton);
                            }, true, null, false);
                        AssetBundleManager.Instance.LoadSkeleton(myLeader.masterMonster.AnimationId,
                            (dataAsset) =>
                            {
                                anim.bottomSkeleton.skeletonDataAsset = dataAsset;
                                anim.bottomSkeleton.Reset();
                                anim.bottomSkeleton.customShaderName = "Spine/Skeleton";
                                HideShadow(anim.bottomSkeleton);
                                // The intro becomes visible only once the local leader's skeleton
                                // is ready.
                                obj.SetActive(true);

                                RunUtil.RunAfter(this, effectTime, () => { Destroy(obj); });
                            }, true, null, false);
                        SoundManager._Instance.PlaySFX(SoundTypeEnum.ARENA_BATTLE_START_ANIM);
                    }
                );
            });

            return effectTime;
        }
    }
}
