/*
 * Records a sold skill jewel for the action log, with the rare medals and gold the sale brought
 * in.
 */
using System.Collections.Generic;

/// <summary>
/// Logs a skill jewel sold, with the medals and gold it brought in.
/// </summary>
public class SkillJewelSoldAction : ActionBase
{
    private string UserSkillJewelId;
    private string SkillJewelId;
    private int RareMedal;
    private int Gold;

    /// <summary>
    /// The values are stored as given; nothing here checks them or works out the gold or medal
    /// amounts.
    /// </summary>
    public SkillJewelSoldAction(string userSkillJewelId, string skillJewelId, int rareMedal, int gold)
    {
        actionType = ActionLogType.SELL_SKILL_JEWEL;
        UserSkillJewelId = userSkillJewelId;
        SkillJewelId = skillJewelId;
        RareMedal = rareMedal;
        Gold = gold;
    }

    public override Dictionary<string, object> Serialize()
    {
        // Every key is always present, including ids passed as null.
        Dictionary<string, object> dictRet = new Dictionary<string, object>() {
            { "user_skill_jewel_id", UserSkillJewelId },
            { "skill_jewel_id", SkillJewelId },
            { "gold", Gold },
            { "rare_medal", RareMedal },
        };
        return dictRet;
    }
}
