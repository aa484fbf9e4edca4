/*
 * Records a skill jewel used to teach a monster a skill for the action log. It logs the jewel, the
 * new skill, the monster's ids and the skill that was replaced.
 */
using System.Collections.Generic;
using AppData;

/// <summary>
/// Logs a skill jewel used to teach a monster a skill: the jewel, the skill, the monster after and
/// the skill replaced.
/// </summary>
public class SkillJewelUsedAction : ActionBase
{
    private string UserSkillJewelId;
    private string SkillJewelId;
    private string SkillId;
    private string UserMonsterId;
    private string MonsterId;
    private string OldSkillId;

    /// <summary>
    /// Only Id and MonsterId are read from the monster, when the entry is built, so later changes
    /// to the monster do not alter it.
    /// </summary>
    public SkillJewelUsedAction(string userSkillJewelId, string skillJewelId, string skillId, UserMonster monster, string oldSkillId)
    {
        actionType = ActionLogType.USED_SKILL_JEWEL;
        UserSkillJewelId = userSkillJewelId;
        SkillJewelId = skillJewelId;
        SkillId = skillId;
        // With a null monster both monster ids stay null in the log.
        if (monster != null)
        {
            UserMonsterId = monster.Id;
            MonsterId = monster.MonsterId;
        }
        // oldSkillId is stored as given and may be null when no skill was replaced.
        OldSkillId = oldSkillId;
    }

    public override Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> dictRet = new Dictionary<string, object>() {
            { "user_skill_jewel_id", UserSkillJewelId },
            { "skill_jewel_id", SkillJewelId },
            { "skill_id", SkillId },
            { "user_monster_id", UserMonsterId },
            { "monster_id", MonsterId },
            { "old_skill_id", OldSkillId },
        };
        return dictRet;
    }
}
