/*
 * Records the stamina restored with diamonds as an action log entry, turning the stamina, cost and
 * diamond split into a dictionary for the log.
 */
using System.Collections.Generic;

/// <summary>
/// Logs stamina restored with diamonds: the stamina after, the cost and the diamonds spent.
/// </summary>
public class RestoreStaminaAction : ActionBase
{
    private int Stamina;
    private int Cost;
    private long DiamondBought;
    private long DiamondFree;

    public RestoreStaminaAction(int stamina, int cost, DiamondSendInfo diamondSend)
    {
        actionType = ActionLogType.RESTORE_STAMINA;
        Stamina = stamina;
        Cost = cost;
        // Without diamond info both diamond counts stay 0, so the entry shows no spend rather than
        // leaving the keys out.
        if (diamondSend != null)
        {
            DiamondBought = diamondSend.DiamondBought;
            DiamondFree = diamondSend.DiamondFree;
        }
    }

    public override Dictionary<string, object> Serialize()
    {
        // The cost is logged under the key "diamond".
        Dictionary<string, object> dictRet = new Dictionary<string, object>() {
            { "stamina", Stamina },
            { "diamond", Cost },
            { "diamond_bought", DiamondBought },
            { "diamond_free", DiamondFree },
        };
        return dictRet;
    }
}
