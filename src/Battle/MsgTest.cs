/*
 * Measures RPC traffic: OnStartMsg sends a chosen number of zero-padded CheckMsg packets to other
 * peers at a paced rate, and CountMsg, registered with the network view in Awake, shows the last
 * received index and payload length.
 */
namespace Battle
{
    using BattleProto;
    using UnityEngine;
    using UnityEngine.UI;

    public class MsgTest : BetterBehaviour
    {
        public NetworkView networkView;
        public InputField ipTime;

        public InputField ipCountMsg;

        public InputField ipSize;

        public UnityEngine.UI.Text txtSent;

        public UnityEngine.UI.Text txtReceive;

        public UnityEngine.UI.Text txtReceiveSize;

        public Run rSent;

        public void Awake()
        {
            this.networkView.AddRpc(this.CountMsg, "Count Msg", false, true, true);
        }

        void Start()
        {

        }
        
        void Update()
        {
            // Clears skillControl.IsTimeOut on every frame in which a battle with a skill control
            // exists, so the flag does not stay set while this object runs.
            if (Ref.Battle() != null && Ref.Battle().skillControl != null && Ref.Battle().skillControl.IsTimeOut)
            {
                Ref.Battle().skillControl.IsTimeOut = false;
            }

        }

        public void OnStartMsg()
        {
            // float.Parse and int.Parse throw on empty or non-numeric fields, so no run starts in
            // that case.
            float time = float.Parse(this.ipTime.text);
            int countMsg = int.Parse(this.ipCountMsg.text);
            int size = int.Parse(this.ipSize.text);
            int idx = 0;

            // Any earlier run is aborted before a new one replaces rSent.
            RunUtils.AbortSafe(this.rSent);
            // The second argument is time divided by countMsg: 5 and 50 give 0.1.
            this.rSent = Run.Every(0.1f, time / countMsg, () =>
            {
                idx++;
                this.txtSent.text = idx.ToString();
                // The call that reaches countMsg aborts the run yet still sends its own message
                // below.
                if (idx >= countMsg)
                {
                    RunUtils.AbortSafe(this.rSent);
                }

                CheckMsg msg = new CheckMsg() { MsgIdx = idx, MsgBytes = new byte[size] };
                this.networkView.RpcOther(this.CountMsg, CheckMsg.SerializeToBytes(msg));
            });
        }

        void CountMsg(byte[] msg)
        {
            CheckMsg checkMsg = CheckMsg.Deserialize(msg);
            this.txtReceive.text = checkMsg.MsgIdx.ToString();
            this.txtReceiveSize.text = checkMsg.MsgBytes.Length.ToString();
        } 
    }

}
