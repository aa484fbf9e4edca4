/*
 * Captures a skill box extension for the action log: the constructor stores the new size, step and
 * cost, plus the bought and free diamond split when given, and Serialize maps these to logged
 * fields.
 */
using System.Collections.Generic;

/// <summary>
/// Logs the skill box extended with diamonds: the new size, the step, the cost and the diamonds
/// spent.
/// </summary>
public class ExtraSkillBoxAction : ActionBase
{
    private int SkillBox;
    private int Cost;
    private int Step;
    private long DiamondBought;
    private long DiamondFree;

    public ExtraSkillBoxAction(int skillBox, int cost, int step, DiamondSendInfo diamondSend)
    {
        actionType = ActionLogType.EXTRA_SKILL_BOX;
        SkillBox = skillBox;
        Cost = cost;
        Step = step;
        // With no diamond info, both diamond fields keep their default of zero.
        if (diamondSend != null)
        {
            DiamondBought = diamondSend.DiamondBought;
            DiamondFree = diamondSend.DiamondFree;
        }
    }

    public override Dictionary<string, object> Serialize()
    {
        // Cost is logged under the "diamond" key.
        Dictionary<string, object> dictRet = new Dictionary<string, object>() {
            { "skill_box", SkillBox },
            { "diamond", Cost },
            { "step", Step },
            { "diamond_bought", DiamondBought },
            { "diamond_free", DiamondFree },
        };
        return dictRet;
    }
}
