using System.Collections.Generic;
using AppData;
using static CommonObj;

namespace Battle
{
    /// <summary>
    /// Logs the start of a battle: the host and clients, every monster with its position, the stage
    /// and area, the enemy waves and the stamina paid.
    /// </summary>
    public class BattleResultAction : ActionBase
    {
        public string HostId { get; set; }
        public List<string> ClientList { get; set; }
        public List<MonsterObj> MonsterList { get; set; }
        public string RoomId { get; set; }
        public string StageId { get; set; }
        public string AreaId { get; set; }
        public AreaTypeEnum AreaType { get; set; }
        public bool IsDaily { get; set; }
        public bool IsMulti { get; set; }
        public List<string> TeamEnemyList { get; set; }
        public int StaminaCost { get; set; }

        // The running result of the battle, kept on the model while it is fought.
        public int TotalTurn { get; set; }
        public TeamEnum TeamWin { get; set; }
        public bool IsGiveUp { get; set; }
        // Milliseconds played, and of them played on auto.
        public long Duration { get; set; }
        public long AutoDuration { get; set; }
        public int TotalCoop { get; set; }
        public int TotalFever { get; set; }
        // Critical rolls by critical rate: how many were rolled, and how many hit.
        public Dictionary<float, int> dicNumRadomCrit { get; set; }
        public Dictionary<float, int> dicNumRadomCritSusscess { get; set; }
        // Per attacking turn: targets hit and critical hits among them.
        public List<KeyValuePair<int, int>> listTurnCritCheck { get; set; }

        public BattleResultAction()
        {
            TeamWin = TeamEnum.None;
            dicNumRadomCrit = new Dictionary<float, int>();
            dicNumRadomCritSusscess = new Dictionary<float, int>();
            listTurnCritCheck = new List<KeyValuePair<int, int>>();
        }

        /// <summary>
        /// Reads the stamina the stage costs from its master row.
        /// </summary>
        public void GetInfoStaminaCost()
        {
            if (string.IsNullOrEmpty(StageId))
            {
                return;
            }
            AppData.MasterStage stage = CRUDFactory.GetCRUDByModel<AppData.MasterStage>().FindById(StageId);
            if (stage != null)
            {
                StaminaCost = stage.StaminaCost;
            }
        }

        public override Dictionary<string, object> Serialize()
        {
            Dictionary<string, object> dictRet = new Dictionary<string, object>();
            dictRet.Add("host_id", HostId);
            dictRet.Add("client_list", ClientList ?? new List<string>());
            dictRet.Add("monster_list", MonsterList != null ? MonsterObj.ToList(MonsterList) : new List<object>());
            dictRet.Add("room_id", RoomId);
            dictRet.Add("stage_id", StageId);
            dictRet.Add("area_id", AreaId);
            dictRet.Add("area_type", AreaType.ToString());
            dictRet.Add("is_daily", IsDaily);
            dictRet.Add("is_multi", IsMulti);
            dictRet.Add("team_enemy_list", TeamEnemyList ?? new List<string>());
            dictRet.Add("stamina", StaminaCost);
            return dictRet;
        }
    }
}
