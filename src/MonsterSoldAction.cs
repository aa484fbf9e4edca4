/*
 * Records the sale of one user monster. It stores the user monster id, the monster id, and the
 * gold and rare medals received, and Serialize writes all four under fixed keys.
 */
using System.Collections.Generic;

public class MonsterSoldAction : ActionBase
{
    private string UserMonsterId;
    private string MonsterId;
    private int Gold;
    private int RareMedal;

    /// <summary>
    /// rareMedal comes before gold in the parameter list, so callers must pass the medal amount
    /// third and the gold fourth.
    /// </summary>
    public MonsterSoldAction(string userMonsterId, string monsterId, int rareMedal, int gold)
    {
        actionType = ActionLogType.SELL_MONSTER;

        UserMonsterId = userMonsterId;
        MonsterId = monsterId;
        RareMedal = rareMedal;
        Gold = gold;
    }

    public override Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> dictRet = new Dictionary<string, object>() {
            { "user_monster_id", UserMonsterId },
            { "monster_id", MonsterId },
            { "gold", Gold },
            { "rare_medal", RareMedal },
        };
        return dictRet;
    }
}
