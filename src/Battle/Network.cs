using System;
using System.Collections.Generic;
using System.Linq;
using BattleProto;
using Gameprotobuf;
using UnityEngine;

namespace Battle
{
    /// <summary>
    /// Carries the battle RPCs of every NetworkView between the players of a room. An RPC travels
    /// as a GameTalkMsg whose data is the serialized RpcMsg; RpcMode.All also delivers it here at
    /// once. Messages are stamped with the current segment (turn); a message of an older segment is
    /// dropped unless its RPC was marked as a forced segment. The handled messages of the current
    /// turn are kept in AllActions, so a battle resumed from a check point can replay them
    /// (PushMessage).
    /// </summary>
    public class Network : BetterBehaviour
    {
        public Dictionary<string, NetworkView> networkViews = new Dictionary<string, NetworkView>();
        public Listener listener = new Listener();

        /// <summary>
        /// The serialized battle the master sent at the start (DoMapping).
        /// </summary>
        public byte[] battleModel;

        /// <summary>
        /// The current segment: the battle's turn count.
        /// </summary>
        public int segment;

        /// <summary>
        /// Every message sent or received with iSave, in order.
        /// </summary>
        public List<RpcMsg> saveMsgs = new List<RpcMsg>();

        /// <summary>
        /// The RPC indexes handled in each segment, in order (written to the trace log when the
        /// players' battles differ).
        /// </summary>
        public Dictionary<int, int[]> safeReceiveMsg = new Dictionary<int, int[]>();

        /// <summary>
        /// The serialized messages handled since the last check point of this turn.
        /// </summary>
        public List<byte[]> AllActions = new List<byte[]>();

        private readonly List<string> forceSegments = new List<string>();
        private MultiManager multiManager;
        private bool mineQuit;
        private int sequenceId;

        /// <summary>
        /// Registers every NetworkView in the scene.
        /// </summary>
        public void AddNetworkView()
        {
            foreach (NetworkView nv in FindObjectsOfType<NetworkView>())
            {
                Register(nv);
            }
        }

        /// <summary>
        /// Registers the NetworkViews of a loaded object and its children.
        /// </summary>
        public void AddNetworkView(GameObject go)
        {
            if (go == null)
            {
                return;
            }
            foreach (NetworkView nv in go.GetComponentsInChildren<NetworkView>(true))
            {
                Register(nv);
            }
        }

        private void Register(NetworkView nv)
        {
            if (nv == null)
            {
                return;
            }
            nv.network = this;
            string key = string.IsNullOrEmpty(nv.codeName) ? nv.gameObject.name : nv.codeName;
            if (string.IsNullOrEmpty(nv.codeName))
            {
                nv.codeName = key;
            }
            networkViews[key] = nv;
        }

        /// <summary>
        /// Starts listening to the room: other players' RPCs arrive as game talk (the sender is
        /// named by its customer id, as MultiManager.SendGameTalk stamps it).
        /// </summary>
        public void Setup(MultiManager manager, MultiControl control)
        {
            multiManager = manager;
            mineQuit = false;
            if (multiManager != null)
            {
                listener.Listen(multiManager.dispatcher);
            }
            listener.OnGameTalk = OnGameTalk;
        }

        /// <summary>
        /// A new battle starts from its own turn count with empty records.
        /// </summary>
        public void SetupBattle(Battle model)
        {
            if (model != null && model.BattleResult != null)
            {
                segment = model.BattleResult.TotalTurn;
            }
            saveMsgs.Clear();
            safeReceiveMsg.Clear();
            AllActions.Clear();
        }

        public void Segment(int newSegment)
        {
            segment = newSegment;
        }

        /// <summary>
        /// The given RPC of the given view is accepted whatever segment it was sent in.
        /// </summary>
        public void AddForceSegment(string codeName, int rpcIdx)
        {
            string key = ForceKey(codeName, rpcIdx);
            if (!forceSegments.Contains(key))
            {
                forceSegments.Add(key);
            }
        }

        public void ClearActionCp()
        {
            AllActions.Clear();
        }

        /// <summary>
        /// Sends the message to the other players (when in a room and still playing) and, for
        /// RpcMode.All, handles it here at once.
        /// </summary>
        public void SendRpc(RpcMsg msg, NetworkView.RpcFunc rpcFunc)
        {
            if (msg == null || msg.Mode == RpcMode.None)
            {
                return;
            }
            msg.Segment = segment;
            bool save = rpcFunc == null || rpcFunc.iSave;
            if (save)
            {
                saveMsgs.Add(msg);
            }

            if (!mineQuit && multiManager != null && multiManager.IsConnected && multiManager.Me != null)
            {
                GameTalkMsg talk = new GameTalkMsg();
                talk.Data = RpcMsg.SerializeToBytes(msg);
                talk.SaveMsg = save;
                talk.SequenceId = sequenceId++;
                multiManager.SendGameTalk(talk);
            }

            if (msg.Mode == RpcMode.All)
            {
                Deliver(msg);
            }
        }

        /// <summary>
        /// Records a handled message: its index for the segment, and its bytes for a resume. A
        /// check point that clears starts the list again with this message.
        /// </summary>
        public void OnRpcHandler(RpcMsg msg, NetworkView.RpcFunc rpcFunc)
        {
            if (msg == null)
            {
                return;
            }
            int[] received;
            if (!safeReceiveMsg.TryGetValue(msg.Segment, out received))
            {
                received = new int[0];
            }
            List<int> list = received.ToList();
            list.Add(msg.RpcIdx);
            safeReceiveMsg[msg.Segment] = list.ToArray();

            if (rpcFunc != null && rpcFunc.iCheckPoint && rpcFunc.iClear)
            {
                AllActions.Clear();
            }
            if (rpcFunc == null || rpcFunc.iSave || rpcFunc.iCheckPoint)
            {
                AllActions.Add(RpcMsg.SerializeToBytes(msg));
            }
        }

        /// <summary>
        /// Replays the saved messages of a check point in the given segment, then calls onDone.
        /// </summary>
        public void PushMessage(List<byte[]> messages, int pushSegment, Action onDone)
        {
            segment = pushSegment;
            if (messages != null)
            {
                foreach (byte[] bytes in messages)
                {
                    if (bytes == null)
                    {
                        continue;
                    }
                    RpcMsg msg = RpcMsg.Deserialize(bytes);
                    msg.Segment = pushSegment;
                    Deliver(msg);
                }
            }
            if (onDone != null)
            {
                onDone();
            }
        }

        /// <summary>
        /// This player left: nothing more is sent or taken from the room.
        /// </summary>
        public void MineQuit()
        {
            mineQuit = true;
            listener.Reset("MineQuit", true, true, false);
            listener.Detach();
        }

        public void Clear()
        {
            listener.Reset("Clear", true, true, true);
            listener.Detach();
            battleModel = null;
            segment = 0;
            saveMsgs.Clear();
            safeReceiveMsg.Clear();
            AllActions.Clear();
            forceSegments.Clear();
            multiManager = null;
            mineQuit = false;
            sequenceId = 0;
        }

        private void OnGameTalk(GameTalkMsg talk)
        {
            if (mineQuit || talk == null || talk.Data == null)
            {
                return;
            }
            if (multiManager != null && multiManager.Me != null && talk.SenderId == multiManager.Me.CustomerId)
            {
                return;
            }
            RpcMsg msg;
            try
            {
                msg = RpcMsg.Deserialize(talk.Data);
            }
            catch (Exception e)
            {
                Debug.LogWarning("Network: bad rpc from " + talk.SenderId + ": " + e.Message);
                return;
            }
            if (msg.Segment < segment && !forceSegments.Contains(ForceKey(msg.NetworkView, msg.RpcIdx)))
            {
                return;
            }
            if (talk.SaveMsg)
            {
                saveMsgs.Add(msg);
            }
            Deliver(msg);
        }

        private void Deliver(RpcMsg msg)
        {
            NetworkView nv;
            if (msg.NetworkView != null && networkViews.TryGetValue(msg.NetworkView, out nv) && nv != null)
            {
                nv.OnRpc(msg);
            }
        }

        private static string ForceKey(string codeName, int rpcIdx)
        {
            return codeName + "#" + rpcIdx;
        }
    }
}
