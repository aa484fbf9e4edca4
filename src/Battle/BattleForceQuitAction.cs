using System.Collections.Generic;

namespace Battle
{
    /// <summary>
    /// Logs a multiplayer battle left by force: the room, its host and the reason.
    /// </summary>
    public class BattleForceQuitAction : ActionBase
    {
        public string RoomId { get; set; }
        public string UserHostId { get; set; }
        public string Reason { get; set; }

        public BattleForceQuitAction()
        {
            actionType = ActionLogType.BATTLE_FORCE_QUIT;
        }

        public override Dictionary<string, object> Serialize()
        {
            Dictionary<string, object> dictRet = new Dictionary<string, object>() {
                { "room_id", RoomId },
                { "user_host_id", UserHostId },
                { "reason", Reason },
            };
            return dictRet;
        }
    }
}
