/*
 * Pairs a master monster, found by id through MonsterService, with the count that EvolutionService
 * reports for the same id. Both values are looked up once, when the object is built.
 */
using UnityEngine;

namespace AppData
{
    public class AssistOverLimitMonster
    {
        public AssistOverLimitMonster(string masterMonsterId)
        {
            this.MasterMonster = SF.Get<MonsterService>().FindMasterMonsterById(masterMonsterId);
            AmmoMonster = SF.Get<EvolutionService>().CountMonster(masterMonsterId);
        }

        public MasterMonster MasterMonster { get; set; }

        public int AmmoMonster { get; set; }
    }
}
