/*
 * Routes RPC messages for one named view: handlers are registered under indices given in
 * registration order, outgoing calls are wrapped in RpcMsg and handed to the Network, and incoming
 * messages are dispatched to the handler with the matching index. A handler can be locked, and its
 * incoming messages are then queued per index until UnLock releases one or all of them. Messages
 * for an index not yet registered wait in _waitingRpcs until AddRpc creates that index. A master
 * action is sent at once when the local player is master, or else held until this player becomes
 * master or the matching RPC arrives.
 */
#pragma warning disable 0414

using System;
using System.Collections.Generic;
using System.Linq;
using BattleProto;
using UnityEngine;

namespace Battle
{
    [BasicView]
    public class NetworkView : BetterBehaviour
    {
        /// <summary>
        /// Written into each outgoing RpcMsg as NetworkView and passed to the network for forced
        /// segments.
        /// </summary>
        [SerializeField]
        public string codeName;
        public Network network;
        public ChangePlayerAction onChangePlayer;
        /// <summary>
        /// At most one pending master action; a new call to Master replaces it.
        /// </summary>
        public UserAction masterAction;

        /// <summary>
        /// One registered handler together with the flags handed to the network on sending and
        /// handling; iSegment lets ClearSegment trim its queue.
        /// </summary>
        [Serializable]
        public class RpcFunc
        {
            public string desc;
            public OnRpcBytes rpc;

            public bool iSave;
            public bool iCheckPoint;
            public bool iForceSave;
            public bool iClear;
            public bool iSegment = true;

            /// <summary>
            /// Only sets the three checkpoint flags; it does not send or clear anything itself.
            /// </summary>
            public void CheckPoint(bool forceSave = true, bool clear = false)
            {
                iCheckPoint = true;
                iForceSave = forceSave;
                iClear = clear;
            }

            /// <summary>
            /// Single-line summary of the entry's flags for logging.
            /// </summary>
            public string String
            {
                get
                {
                    return string.Format("Desc {0} - iSave {1} - iSegment {2} - iCheckPoint {3} - iForceSave {4} - iClear {5}", desc, iSave, iSegment, iCheckPoint, iForceSave, iClear);
                }
            }
        }

        /// <summary>
        /// Pairs the RPC to send with the function that builds its payload when the action is
        /// finally run.
        /// </summary>
        [Serializable]
        public class UserAction
        {
            public OnRpcBytes rpc;
            public Func<byte[]> actionFunc;
        }
        
        /// <summary>
        /// Keys are 0, 1, 2... in AddRpc order, and RpcMsg.RpcIdx is looked up against these keys
        /// in OnRpc.
        /// </summary>
        public Dictionary<int, RpcFunc> rpcs = new Dictionary<int, RpcFunc>();
        /// <summary>
        /// Queued messages per locked index; Push and Pop replace the array instead of changing it
        /// in place.
        /// </summary>
        public Dictionary<int, RpcMsg[]> msgQueues = new Dictionary<int, RpcMsg[]>();
        [SerializeField]
        readonly List<RpcMsg> _waitingRpcs = new List<RpcMsg>();
        /// <summary>
        /// Indices whose incoming messages OnRpc queues instead of handling.
        /// </summary>
        public List<int> locks = new List<int>();
        /// <summary>
        /// Entries registered with isLock, locked again by LockDefaults.
        /// </summary>
        public List<RpcFunc> lockDefaults = new List<RpcFunc>();

        /// <summary>
        /// Finds the index of the delegate and adds it to locks once; an unregistered delegate or
        /// an index already locked changes nothing.
        /// </summary>
        public void Lock(OnRpcBytes _rpc)
        {
            var log = new System.Text.StringBuilder().AppendFormat("{0} Lock Rpc", codeName);
            KeyOf(_rpc, (k, f) =>
            {
                log.AppendFormat(" {0} -- {1}", k, f.desc);
                if (!locks.Contains(k))
                {
                    log.AppendFormat("OK");
                    locks.Add(k);
                }
                else
                {
                    log.AppendFormat("Locked WARNING");
                }
            });
        }

        /// <summary>
        /// Removes the lock and replays queued messages through OnRpc: isOne releases only the
        /// oldest, otherwise all. With three queued and isOne true, one is handled and two stay
        /// queued.
        /// </summary>
        public void UnLock(OnRpcBytes rpc, bool isOne = true)
        {
            var log = new System.Text.StringBuilder().AppendFormat("{0} UnLock IsOne {1} Rpc", codeName, isOne);

            KeyOf(rpc, (k, f) =>
            {
                log.AppendFormat(" {0} -- {1}", k, f.desc);
                if (locks.Contains(k))
                {
                    locks.Remove(k);
                    InitQueue(k);
                    log.AppendFormat(" OK -- NumMsg {0}", msgQueues[k].Length);
                    
                    // Messages are popped first and dispatched afterwards; if a handler locks this
                    // RPC again, the rest of the batch goes back into the queue through OnRpc.
                    List<RpcMsg> waits = new List<RpcMsg>();
                    while (msgQueues[k].Length > 0)
                    {
                        waits.Add(Pop(k));
                        if (isOne) break;
                    }

                    waits.ForEach(OnRpc);
                }
                else
                {
                    log.AppendFormat(" Chua Lock nen khong the Unlock");
                }
            });
        }

        /// <summary>
        /// For segmented entries, drops queued messages from segments older than network.segment;
        /// with segment 5, queued segments 3, 5, 6 become 5, 6.
        /// </summary>
        public void ClearSegment(OnRpcBytes rpc)
        {
            KeyOf(rpc, (k, f) =>
            {
                if (f.iSegment && msgQueues.ContainsKey(k) && (msgQueues[k].Length > 0))
                {
                    var lst = msgQueues[k].ToList();
                    msgQueues[k] = lst.Where(m => m.Segment >= network.segment).ToArray();
                }
            });
        }

        public void AddForceSegment(OnRpcBytes rpc)
        {
            KeyOf(rpc, (k, f) => { network.AddForceSegment(codeName, k); });
        }

        /// <summary>
        /// Appends at the end, so Push and Pop form a first-in, first-out queue.
        /// </summary>
        public void Push(int rpc, RpcMsg msg)
        {
            InitQueue(rpc);
            var lst = msgQueues[rpc].ToList();
            lst.Add(msg);
            msgQueues[rpc] = lst.ToArray();
        }

        /// <summary>
        /// Takes the oldest message from the front, or returns null when the queue is empty.
        /// </summary>
        public RpcMsg Pop(int rpc)
        {
            InitQueue(rpc);
            if (msgQueues[rpc].Length <= 0)
                return null;
            var lst = msgQueues[rpc].ToList();
            var first = lst[0];
            lst.RemoveAt(0);
            msgQueues[rpc] = lst.ToArray();
            return first;
        }

        public void InitQueue(int rpc)
        {
            if (!msgQueues.ContainsKey(rpc))
                msgQueues.Add(rpc, new RpcMsg[0]);
        }

        /// <summary>
        /// When the local player is master, the action runs now and its result goes only to others;
        /// otherwise it is stored for OnChangeMaster and the RPC is unlocked so a queued message
        /// can be handled.
        /// </summary>
        public UserAction Master(Func<byte[]> action, OnRpcBytes rpc)
        {
            var act = new UserAction()
            {
                rpc = rpc,
                actionFunc = action
            };
            if (Ref.Battle().Mine.Master)
            {
                RpcOther(rpc, ActionUtils.Exec(action));
            }
            else
            {
                masterAction = act;

                // offline need to unlock
                if (rpc != null) UnLock(rpc);
            }

            return act;
        }

        /// <summary>
        /// Runs after a handler in OnRpc; if the pending action belongs to that RPC, the RPC is
        /// locked again and the action dropped, so it is not sent later on a master change.
        /// </summary>
        public void ClearMasterAction(OnRpcBytes rpc)
        {
            if (masterAction == null) return;
            if (masterAction.rpc != rpc) return;

            Lock(masterAction.rpc);
            masterAction = null;
        }

        /// <summary>
        /// Sends the pending action to others only when the new master is the local player, then
        /// clears it.
        /// </summary>
        public void OnChangeMaster(Player master)
        {
            if (!master.IsMine) return;
            if (masterAction == null) return;
            RpcOther(masterAction.rpc, ActionUtils.Exec(masterAction.actionFunc));
            masterAction = null;
        }

        /// <summary>
        /// Only one registration is held; each call replaces the previous one.
        /// </summary>
        public ChangePlayerAction ChangePlayer(Player player, Action<Player, Player> onChangeFunc, string desc)
        {
            onChangePlayer = new ChangePlayerAction()
            {
                desc = desc,
                onChangeFunc = onChangeFunc,
                player = player
            };
            return onChangePlayer;
        }

        public void ClearChangePlayer()
        {
            onChangePlayer = null;
        }

        /// <summary>
        /// Fires the callback when the registered player is the one who quit, or for any quitter
        /// when no player was registered.
        /// </summary>
        public void OnChangePlayer(Player quitter, Player owner)
        {
            if (onChangePlayer != null)
            {
                if (onChangePlayer.player == quitter ||
                    onChangePlayer.player == null)
                {
                    if (onChangePlayer.onChangeFunc != null)
                        onChangePlayer.onChangeFunc(quitter, owner);
                }
            }
        }

        [Serializable]
        public class ChangePlayerAction
        {
            public string desc;
            public Player player;
            public Action<Player, Player> onChangeFunc;
        }

        /// <summary>
        /// The new index is the current count, so with two entries registered the next gets index
        /// 2. If isLock is set, replayed waiting messages go into the queue instead of the handler.
        /// </summary>
        public RpcFunc AddRpc(OnRpcBytes onRpc, string desc, bool isLock = false, bool iSave = true, bool iSegment = true)
        {
            var idx = rpcs.Count;
            var func = new RpcFunc()
            {
                desc = desc,
                rpc = onRpc,
                iSave = iSave,
                iSegment = iSegment
            };
            rpcs.Add(idx, func);
            if (isLock)
            {
                Lock(onRpc);
                lockDefaults.Add(func);
            }

            // Process waiting Rpc
            var waits = _waitingRpcs.Where(m => m.RpcIdx.Equals(idx)).ToList();
            foreach (var msg in waits)
            {
                _waitingRpcs.Remove(msg);
            }
            foreach (var msg in waits)
            {
                OnRpc(msg);
            }

            return func;
        }

        /// <summary>
        /// Looks the delegate up by delegate equality over all entries and passes the first match
        /// found to key; error runs when none matches.
        /// </summary>
        public void KeyOf(OnRpcBytes rpc, Action<int, RpcFunc> key, Action error = null)
        {
            var matches = rpcs.Where(r => r.Value.rpc == rpc).ToList();
            if (matches.Count > 0)
            {
                if (key != null) key(matches[0].Key, matches[0].Value);
            }
            else
            {
                if (error != null) error();
            }
        }

        public void RpcOther(OnRpcBytes rpc, byte[] msg)
        {
            Rpc(rpc, msg, RpcMode.Others);
        }

        /// <summary>
        /// Returns null and sends nothing when the delegate is not registered.
        /// </summary>
        public RpcMsg Rpc(OnRpcBytes rpc, byte[] msg, RpcMode mode = RpcMode.All)
        {
            var log = new System.Text.StringBuilder();
            log.AppendFormat("Rpc ");
            RpcMsg rs = null;
            KeyOf(rpc, (key, f) =>
            {
                log.AppendFormat("{0}", f.desc);
                rs = Rpc(key, msg, mode, f);
            });
            return rs;
        }

        /// <summary>
        /// Builds the message and hands it to the network; rpcFunc is null when called by index
        /// directly.
        /// </summary>
        public RpcMsg Rpc(int rpcIdx, byte[] msg, RpcMode mode = RpcMode.All, RpcFunc rpcFunc = null)
        {
            var rpcMsg = new RpcMsg()
            {
                NetworkView = codeName,
                RpcIdx = rpcIdx,
                Mode = mode,
                MsgBytes = msg,
            };
            network.SendRpc(rpcMsg, rpcFunc);
            return rpcMsg;
        }

        /// <summary>
        /// Sends to others and handles the same message locally through OnRpc, so locks still apply
        /// to the local copy.
        /// </summary>
        public void RpcOtherMeNow(OnRpcBytes _rpc, byte[] msg)
        {
            var rpcMsg = Rpc(_rpc, msg, RpcMode.Others);
            OnRpc(rpcMsg);
        }

        /// <summary>
        /// Three outcomes: unknown index goes to _waitingRpcs, locked index is queued, otherwise
        /// the handler runs and the network is told.
        /// </summary>
        public void OnRpc(RpcMsg msg)
        {
            System.Text.StringBuilder log = new System.Text.StringBuilder();
            if (rpcs.ContainsKey(msg.RpcIdx))
            {
                log.AppendFormat("On Rpc {0}", rpcs[msg.RpcIdx].desc);
                if (locks.Contains(msg.RpcIdx))
                {
                    log.AppendFormat(" => Locked");
                    Push(msg.RpcIdx, msg);
                }
                else
                {
                    log.AppendFormat(" => Hander");
                    var repFunc = rpcs[msg.RpcIdx];
                    repFunc.rpc(msg.MsgBytes);
                    network.OnRpcHandler(msg, repFunc);

                    // Call method while Changed master
                    ClearMasterAction(repFunc.rpc);
                }
            }
            else
            {
                _waitingRpcs.Add(msg);
                log.AppendFormat(" => Add WaitingRpcs");
            }
        }

        /// <summary>
        /// Locks every entry registered with isLock again.
        /// </summary>
        public void LockDefaults()
        {
            lockDefaults.ForEach(f => Lock(f.rpc));
        }
    }
}
