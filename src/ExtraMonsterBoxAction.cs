/*
 * Records one monster box extension as an action log entry; Serialize maps the fields to
 * snake_case keys and puts the cost under "diamond", next to the bought and free amounts.
 */
using System.Collections.Generic;

/// <summary>
/// Logs the monster box extended with diamonds: the new size, the step, the cost and the diamonds
/// spent.
/// </summary>
public class ExtraMonsterBoxAction : ActionBase
{
    private int MonsterBox;
    private int Cost;
    private int Step;
    private long DiamondBought;
    private long DiamondFree;

    public ExtraMonsterBoxAction(int monsterBox, int cost, int step, DiamondSendInfo diamondSend)
    {
        actionType = ActionLogType.EXTRA_MONSTER_BOX;
        MonsterBox = monsterBox;
        Cost = cost;
        Step = step;
        // With no diamondSend both split amounts stay 0 and are still logged, so a log reader sees
        // 0 bought and 0 free, not missing keys.
        if (diamondSend != null)
        {
            DiamondBought = diamondSend.DiamondBought;
            DiamondFree = diamondSend.DiamondFree;
        }
    }

    public override Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> dictRet = new Dictionary<string, object>() {
            { "monster_box", MonsterBox },
            { "diamond", Cost },
            { "step", Step },
            { "diamond_bought", DiamondBought },
            { "diamond_free", DiamondFree },
        };
        return dictRet;
    }
}
