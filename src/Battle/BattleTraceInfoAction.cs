using System;
using System.Collections.Generic;

namespace Battle
{
    /// <summary>
    /// Logs the state of a multiplayer battle that went out of step or got stuck: the room, the
    /// number of saved messages, the serialized battle and actions, and the action check text.
    /// </summary>
    public class BattleTraceInfoAction : ActionBase
    {
        public enum LogTypeEnum
        {
            ASYNCHRONOUS,
            STUCK
        }

        private LogTypeEnum LogType;
        private string RoomId;
        private int SaveMsgCount;
        private byte[] BattleBytes;
        private byte[] ActionBytes;
        private string ActionCheck;

        public BattleTraceInfoAction(LogTypeEnum logType, Battle model, string roomId, int saveMsgCount, byte[] battleBytes, byte[] actionBytes, string actionCheck)
        {
            actionType = ActionLogType.BATTLE_TRACE_INFO;
            LogType = logType;
            RoomId = roomId;
            SaveMsgCount = saveMsgCount;
            BattleBytes = battleBytes;
            ActionBytes = actionBytes;
            ActionCheck = actionCheck;
        }

        public override Dictionary<string, object> Serialize()
        {
            Dictionary<string, object> dictRet = new Dictionary<string, object>() {
                { "log_type", LogType.ToString() },
                { "room_id", RoomId },
                { "save_msg_count", SaveMsgCount },
                { "battle", BattleBytes != null ? Convert.ToBase64String(BattleBytes) : string.Empty },
                { "action", ActionBytes != null ? Convert.ToBase64String(ActionBytes) : string.Empty },
                { "action_check", ActionCheck },
            };
            return dictRet;
        }
    }
}
