/*
 * Coordinates paid "continue" requests in a battle, where a player spends diamonds to keep playing
 * after losing. A client asks through the continue dialog, and the master client decides on the
 * request and sends the decision to every client. The master accepts only the first request per
 * battle, guarded by `model.IsContinue`, and saves a checkpoint when it accepts. The master also
 * counts players who cannot pay or who choose to quit, and ends the game when enough of them do.
 * The byte-array methods are the network entry points: they decode the payload and forward it to
 * the typed overloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;


namespace Battle
{
    [Serializable]
    public class Continue
    {
        /// <summary>
        /// Counted only on the master: the number of other clients that reported they cannot afford
        /// a continue.
        /// </summary>
        public int CurPoor;
        /// <summary>
        /// Counted only on the master: the number of other clients that reported they are ready to
        /// quit.
        /// </summary>
        public int CurQuit;
        public bool LoseGame;
        /// <summary>
        /// Set when another player's continue has been accepted, so this client's give-up dialog
        /// callbacks do nothing. `ShowContiueLose` resets it.
        /// </summary>
        private bool EndGameContinue;
        private UserInfoService userInfoService = SF.Get<UserInfoService>();
        /// <summary>
        /// True once this client's lose flow is waiting. Accepted type-1 results arrive in
        /// `qResults` until then, and after that they are handled right away.
        /// </summary>
        public bool readyContinue;
        public BattleControl battleCtr;
        public List<Action> onLoseContinueActions = new List<Action>();
        public Action onContinueLose;
        public List<BattleProto.ContinueResult> qResults = new List<BattleProto.ContinueResult>();
        /// <summary>
        /// Aborted in `OnContinueLose`, so an accepted continue stops that pending run.
        /// </summary>
        public Run runCheckHost;
        /// <summary>
        /// Registers each byte-array RPC handler under its string name, so that remote calls to
        /// those names reach this instance.
        /// </summary>
        public void AddRpc()
        {
            networkView.AddRpc(MasterContinue, "MasterContinue");
            networkView.AddRpc(ResultContinue, "ResultContinue");
            networkView.AddRpc(HideContinue, "HideContinue");
            networkView.AddRpc(CountPoorUser, "CountPoorUser");
            networkView.AddRpc(OnReadyQuit, "OnReadyQuit");

        }

        public NetworkView networkView
        {
            get { return battleCtr.networkView; }
        }
        /// <summary>
        /// True only in `NORMAL` battles, and not while a resume is replaying an `EndGame` turn.
        /// </summary>
        public bool isNeedPause { get { return battleCtr.model.BattleInfo == BattleType.NORMAL && !(battleCtr.InResumeSegment && battleCtr.resume.turn.info.type == TurnEnum.EndGame); } }
        /// <summary>
        /// Shows the continue dialog with the current diamond count. `type` is 1 for the lose flow
        /// and 0 otherwise. In `NORMAL` battles, OK and Cancel both unpause time before running
        /// their callbacks.
        /// </summary>
        public void ShowPopup(Action yes = null, Action no = null, int type = 0)
        {
            var userInfoService = SF.Get<UserInfoService>();
            // An `EndGame` turn for `TeamA` means there is nothing to continue, so no dialog is
            // shown.
            if (battleCtr.model.curTurn.info.type == TurnEnum.EndGame && battleCtr.model.curTurn.info.team == TeamEnum.TeamA)
            {
                return;
            }
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CONTINUE_BATTLE,
                DialogContext.CreateCallBacks(new BaseContext.Callback(
                    ok =>
                    {
                        // The turn can change while the dialog is open, so the same check runs
                        // again when OK is pressed.
                        if (battleCtr.model.curTurn.info.type == TurnEnum.EndGame && battleCtr.model.curTurn.info.team == TeamEnum.TeamA)
                        {
                            if (battleCtr.model.BattleInfo == BattleType.NORMAL)
                                battleCtr.PauseTimeScale(false);
                            return;
                        }
                        if (BattleLogic.CheckSpendDiamondContinue())
                        {
                            if (this.battleCtr.model.BattleInfo == BattleType.NORMAL)
                                this.battleCtr.PauseTimeScale(false);

                            // Status starts at 0. The master sets it to 1 on acceptance. `Turn`
                            // lets the master drop requests made during an earlier turn.
                            var result = new BattleProto.ContinueResult
                            {
                                UserId = battleCtr.Mine.Id,
                                Status = 0,
                                Type = type,
                                Turn = battleCtr.model.BattleResult.TotalTurn
                            };
                            // The master decides locally. Any other client sends the serialized
                            // request to the others, and only the master's handler acts on it.
                            if (battleCtr.Mine.Master)
                            {
                                battleCtr.battleUI.monsterPanel.coolDownPref.DestroyIns();

                                MasterContinue(result);
                            }
                            else
                                battleCtr.networkView.RpcOther(MasterContinue, BattleProto.ContinueResult.SerializeToBytes(result));
                            // Runs once the request is sent, before the master's decision arrives.
                            ActionUtils.Exec(yes);
                        }
                        else
                        {
                            // When diamonds are short, the shop path runs. Both the maintenance
                            // callback and the buy-coin callback reopen this popup with the same
                            // arguments.
                            SceneManager.Instance.ShowMessageDialog(ConstStr.notEnoughDiamondsTitle,
                            ConstStr.notEnoughDiamondsContent,
                            new BaseContext.Callback(ps =>
                            {
                                var show = SceneManager.Instance.CheckMaintenScene(MaintenanceData.MaintenanMap[MaintenanContextEnum.SHOP][0], false, () =>
                                {
                                    ShowPopup(yes, no, type);
                                });
                                // `CheckMaintenScene` returns false when no maintenance screen was
                                // shown, and only then does the buy-coin dialog open.
                                if (!show)
                                    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_BUY_COIN,
                                        DialogContext.CreateCallBacks(new BaseContext.Callback(callback =>
                                        {
                                            ShowPopup(yes, no, type);
                                        })));

                            }
                            ));

                        }

                    }),
                    new BaseContext.Callback(
                        cancel =>
                        {
                            // Declining unpauses time in `NORMAL` battles, then runs `no`.
                            if (battleCtr.model.BattleInfo == BattleType.NORMAL)
                                battleCtr.PauseTimeScale(false);
                            ActionUtils.Exec(no);
                        })), userInfoService.FindOne().Diamond);
        }

        /// <summary>
        /// Entry point for the lose flow. It zeroes the turn of every character on this client's
        /// team, clears open dialogs and offers a type-1 continue. Declining opens the give-up
        /// dialog.
        /// </summary>
        public void ShowContiueLose(Action yes = null, Action no = null, long _timeStartShow = 0)
        {
            // Cleared so that a continue accepted for someone else in an earlier round does not
            // block this dialog's callbacks.
            EndGameContinue = false;
            timeStartShow = _timeStartShow;
            foreach (var c in battleCtr.teams.Characters(battleCtr.Mine.team, true, true))
                c.SetTurn(0);
            SceneManager.Instance.HideAllDialog();
            ShowPopup(() =>
            {
                if (battleCtr.model.BattleInfo == BattleType.NORMAL)
                    battleCtr.PauseTimeScale(false);
                ActionUtils.Exec(yes);
            }, () =>
            {
                // The give-up dialog shows gold and drops. Its OK button goes back to the continue
                // offer, and Cancel runs `no`.
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GIVE_UP,
                    DialogContext.CreateCallBacks(new BaseContext.Callback(ok =>
                    {
                        if (EndGameContinue) return;
                        try
                        {
                            // In `MULTI` battles, going back to the offer is refused once more
                            // than 10 000 ms have passed since the first show. The recursive call
                            // below passes no start time, so `timeStartShow` becomes 0 and later
                            // rounds skip this limit.
                            if (battleCtr.model.BattleInfo == BattleType.MULTI && timeStartShow > 0 &&
                            TimeHelper.CurrentTimeStamp() - timeStartShow > 10 * 1000)
                            {
                                return;
                            }
                        }
                        catch { }
                        ShowContiueLose(yes, no);
                    }), new BaseContext.Callback(cancel =>
                   {
                       if (EndGameContinue) return;
                       if (battleCtr.model.BattleInfo == BattleType.NORMAL)
                           battleCtr.PauseTimeScale(false);
                       ActionUtils.Exec(no);
                   })), battleCtr.battleUI.GetGoldNumber(), battleCtr.battleUI.DropOther, battleCtr.battleUI.DropMonster3, battleCtr.battleUI.DropMonster4);
            }, type: 1);
            // Re-enables the `HideContinue` handler for this round.
            networkView.UnLock(HideContinue, false);
        }
        public void MasterContinue(byte[] bytes)
        {
            MasterContinue(BattleProto.ContinueResult.Deserialize(bytes));
        }
        public void ResultContinue(byte[] bytes)
        {
            ResultContinue(BattleProto.ContinueResult.Deserialize(bytes));
        }
        public void HideContinue(byte[] bytes)
        {
            HideContinue(BattleProto.ContinueResult.Deserialize(bytes));
        }
        /// <summary>
        /// Only the master counts. Every other client ignores this RPC.
        /// </summary>
        public void CountPoorUser(byte[] bytes)
        {
            if (!battleCtr.Mine.Master)
                return;
            CountPoorUser(ProtoUtils.ToString(bytes));
        }
        public void OnReadyQuit(byte[] bytes)
        {
            if (!battleCtr.Mine.Master)
                return;
            OnReadyQuit(ProtoUtils.ToString(bytes));
        }
        /// <summary>
        /// Example: with 3 members connected, the game is lost when `CurPoor` reaches 2 and the
        /// master's own diamond count is 0.
        /// </summary>
        public void CountPoorUser(string poorUser)
        {
            if (poorUser == "1")
            {
                CurPoor += 1;
                // Counts only members that are still connected, so players who left do not block
                // the end.
                var connected = battleCtr.members.Count(m => m.Value.IsConnecting);
                var userInfo = userInfoService.FindOne();
                if (connected == CurPoor + 1 && userInfo.Diamond == 0)
                {
                    LoseGame = true;
                    battleCtr.battleUI.monsterPanel.AllGiveUp();
                }
            }
        }
        public void OnReadyQuit(string readyQuit)
        {
            if (readyQuit == "1")
            {
                CurQuit += 1;
                CheckMembersQuit();
            }
        }
        /// <summary>
        /// The master is the "+1". With 4 connected and `CurQuit` at 3, every other member has
        /// quit, so the game is lost.
        /// </summary>
        public void CheckMembersQuit()
        {
            var memberConnected = battleCtr.members.Count(m => m.Value.IsConnecting);

            if (memberConnected <= CurQuit + 1)
            {
                LoseGame = true;
                battleCtr.battleUI.monsterPanel.AllGiveUp();
            }
        }
        /// <summary>
        /// Non-master clients report that they are ready to quit. The master counts its own quit
        /// separately.
        /// </summary>
        public void OnReadyQuit()
        {
            if (!battleCtr.Mine.Master)
                networkView.RpcOther(OnReadyQuit, ProtoUtils.GetBytes("1"));
        }

        /// <summary>
        /// Non-master clients report that they cannot afford a continue.
        /// </summary>
        public void CountPoorUser()
        {
            if (!battleCtr.Mine.Master)
                networkView.RpcOther(CountPoorUser, ProtoUtils.GetBytes("1"));
        }
        /// <summary>
        /// Runs on the master only. It accepts the first request for the current turn and
        /// broadcasts the result, whether accepted or not, to all clients including itself.
        /// </summary>
        public void MasterContinue(BattleProto.ContinueResult result)
        {
            if (!battleCtr.Mine.Master)
                return;

            // A request made during an earlier turn is dropped without any reply.
            if (result.Turn != battleCtr.model.BattleResult.TotalTurn)
                return;
            // A request that comes after one was already accepted keeps Status 0, so
            // `ResultContinue` ignores it.
            if (!battleCtr.model.IsContinue)
            {
                battleCtr.model.IsContinue = true;
                result.Status = 1;
                BattleService.ExportBattle(battleCtr.model, BattleConstant.CHECK_POINT_FILE);
            }

            var bytes = BattleProto.ContinueResult.SerializeToBytes(result);

            battleCtr.networkView.RpcOther(ResultContinue, bytes);
            ResultContinue(result);
            // For an accepted or rejected lose-flow request, other clients close their dialogs.
            // This step is skipped if this client already saw another player's continue.
            if (result.Type == 1 && !EndGameContinue)
            {
                battleCtr.networkView.RpcOther(HideContinue, bytes);
                HideContinue(result);
            }
        }

        /// <summary>
        /// Handles the decision on every client. Status 1 charges diamonds and closes dialogs only
        /// for the requesting player. Status 2 ends the multiplayer battle as a loss.
        /// </summary>
        public void ResultContinue(BattleProto.ContinueResult result)
        {
            if (result.Status == 1)
            {
                if (battleCtr.Player(result.UserId).IsMine)
                {
                    BattleLogic.SpendDiamondContinue(battleCtr.model);
                    HideDialogContinue();
                }

                // A type-1 continue resumes the battle through `OnContinueLose`. If this client is
                // not yet ready, the result waits in `qResults`.
                if (result.Type == 1)
                {
                    HideContinue(result);
                    if (!readyContinue)
                        qResults.Add(result);
                    else
                        OnContinueLose(result.UserId);
                }
            }
            else if (result.Status == 2)
            {
                // Locks `MasterContinue` so that no further continue requests are handled after
                // the loss.
                networkView.Lock(MasterContinue);
                battleCtr.OnLoseMulti();
            }
        }
        public void HideContinue(BattleProto.ContinueResult result)
        {
            // The requester keeps its own dialogs. Everyone else closes theirs and marks
            // `EndGameContinue`.
            if (!battleCtr.Player(result.UserId).IsMine)
            {
                EndGameContinue = true;
                SceneManager.Instance.HideAllDialog();
            }
        }
        public void HideDialogContinue()
        {
            SceneManager.Instance.HideAllDialog();
            battleCtr.battleUI.monsterPanel.coolDownPref.DestroyIns();
        }
        public bool IsShowDialog()
        {
            List<ContextEnum> list = new List<ContextEnum>() { ContextEnum.DIALOG_CONTINUE_BATTLE };
            return SceneManager.Instance.IsShowingContext(list);
        }
        /// <summary>
        /// Called when this client's lose flow is ready. Only the first queued result is used,
        /// because `OnContinueLose` clears the queue.
        /// </summary>
        public void LoseWaitingContinue()
        {
            readyContinue = true;
            if (qResults.Count > 0)
                OnContinueLose(qResults[0].UserId);
        }
        /// <summary>
        /// Resumes the battle after an accepted continue by finishing the current turn, so play
        /// goes on.
        /// </summary>
        public void OnContinueLose(string userId)
        {
            // Locks `OnReadyQuit` so that quit reports no longer count toward a loss once a
            // continue has been accepted.
            networkView.Lock(OnReadyQuit);

            SceneManager.Instance.HideAllDialog();

            qResults.Clear();
            readyContinue = false;
            battleCtr.battleUI.monsterPanel.coolDownPref.DestroyIns();

            RunUtils.AbortSafe(runCheckHost);
            var action = new Action(() =>
            {
                battleCtr.OnFinish(battleCtr.model.curTurn, true);
            });
            // Searches only `teams[0]` for the character that belongs to the player who continued.
            var curChar = battleCtr.teams[0].characters.FirstOrDefault(c => c != null && c.Player.Id.Equals(userId));
            // In that mode, the continuing player's panel item is lifted onto `canvas60` above a
            // half-transparent black layer. `UserContinue` runs on it, and after `Run.After(1,
            // ...)` the item goes back to its parent and the turn finishes. Otherwise the turn
            // finishes at once.
            if (battleCtr.IsMode(false, true, false)
                && curChar != null
                && curChar.monsterPanelItem != null)
            {
                var parrent = curChar.monsterPanelItem.transform.parent;
                curChar.monsterPanelItem.black.SetActive(false);
                curChar.monsterPanelItem.transform.SetParent(battleCtr.battleUI.canvas60);
                curChar.monsterPanelItem.UserContinue();
                battleCtr.battleUI.imgBlackLayer.color = new Color(0, 0, 0, 0.5f);
                battleCtr.battleUI.imgBlackLayer.enabled = true;
                RunUtils.AddTo(Run.After(1, () =>
                {
                    curChar.monsterPanelItem.transform.SetParent(parrent);
                    battleCtr.battleUI.imgBlackLayer.enabled = false;
                    action.Exec();
                }));
            }
            else
                action.Exec();
        }
        /// <summary>
        /// Time of the first lose-flow show. It is used for the 10 000 ms limit in `MULTI` battles.
        /// </summary>
        private long timeStartShow;
        /// <summary>
        /// Master-side gate shared by the turn and lose request paths. The first call sets
        /// `IsContinue`, saves the checkpoint and runs `success`. Every later call runs `fail` and
        /// returns false.
        /// </summary>
        public bool ProcessContinue(Action success, Action fail)
        {
            if (battleCtr.model.IsContinue)
            {
                ActionUtils.Exec(fail);
                return false;
            }

            battleCtr.model.IsContinue = true;
            BattleService.ExportBattle(battleCtr.model, BattleConstant.CHECK_POINT_FILE);
            ActionUtils.Exec(success);
            return true;
        }
        //Turn
        public void TurnShowContine()
        {
            // After confirming, sends this player's id as a `TurnRequest`. Only the master's
            // handler acts on it.
            ShowPopup(() =>
            {
                networkView.RpcOtherMeNow(TurnRequest, ProtoUtils.GetBytes(battleCtr.Mine.Id));
            });
        }
        public void TurnRequest(byte[] bytes)
        {
            // The master replies with the same id bytes, and each client checks whether that id is
            // its own.
            if (battleCtr.Mine.Master)
                ProcessContinue(() =>
                 {
                     networkView.RpcOtherMeNow(TurnSuccess, bytes);

                 }, () =>
                  {
                      networkView.RpcOtherMeNow(TurnFail, bytes);
                  });
        }
        /// <summary>
        /// Only the player whose id was accepted pays the diamonds.
        /// </summary>
        public void TurnSuccess(byte[] bytes)
        {
            var userId = ProtoUtils.ToString(bytes);
            if (battleCtr.Player(userId).IsMine)
                BattleLogic.SpendDiamondContinue(battleCtr.model);
        }
        public void TurnFail(byte[] bytes)
        {
            var userId = ProtoUtils.ToString(bytes);
        }
        //End turn
        public void LoseShowContine()
        {
            var userInfo = userInfoService.FindOne();
        }
        public void LoseRequest(byte[] bytes)
        {
            if (battleCtr.Mine.Master)
                ProcessContinue(() =>
                {
                    networkView.RpcOtherMeNow(LoseSuccess, bytes);
                }, () =>
                 {
                     networkView.RpcOtherMeNow(LoseFail, bytes);
                 });
        }
        /// <summary>
        /// Besides charging the requester, every client closes its dialogs and finishes the current
        /// turn.
        /// </summary>
        public void LoseSuccess(byte[] bytes)
        {
            var userId = ProtoUtils.ToString(bytes);
            if (battleCtr.Player(userId).IsMine)
                BattleLogic.SpendDiamondContinue(battleCtr.model);
            HideDialogContinue();
            battleCtr.OnFinish(battleCtr.model.curTurn, true);

        }
        public void LoseFail(byte[] bytes)
        {
            var userId = ProtoUtils.ToString(bytes);
        }
        //End Lose

        public void ReadyGiveUp(byte[] bytes)
        {
            var userId = ProtoUtils.ToString(bytes);

        }
    }
}
