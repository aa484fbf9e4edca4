/*
 * Records one skill-learning event as a log action. The constructor copies ids out of the monster
 * and the optional jewel into private fields, so the action keeps no reference to either object.
 * Serialize later flattens those fields into a string-keyed dictionary.
 */
using System.Collections.Generic;
using AppData;

/// <summary>
/// Logs a skill learnt by a monster: how (level up, skill jewel, rebirth), the slot, the skill it
/// replaced and the new one, and the jewel used if any.
/// </summary>
public class LearnSkillAction : ActionBase
{
    public enum LearnSkillEnum
    {
        LEVEL_UP,
        SKILL_JEWEL,
        REBIRTH
    }

    private LearnSkillEnum LearnSkillType;
    private string UserMonsterId;
    private string MonsterId;
    private string OldSkillId;
    private int SkillSlot;
    private string NewSkillId;
    private string UserSkillJewelId;
    private string SkillJewelId;

    /// <summary>
    /// A null oldMonster or userSkillJewel is allowed and leaves the matching id fields null; the
    /// skill ids and the slot are stored exactly as given.
    /// </summary>
    public LearnSkillAction(LearnSkillEnum learnSkillType, UserMonster oldMonster, string oldSkillId, int skillSlot, string newSkillId, UserSkillJewel userSkillJewel)
    {
        actionType = ActionLogType.LEARN_SKILL;
        LearnSkillType = learnSkillType;
        if (oldMonster != null)
        {
            UserMonsterId = oldMonster.Id;
            MonsterId = oldMonster.MonsterId;
        }
        OldSkillId = oldSkillId;
        SkillSlot = skillSlot;
        NewSkillId = newSkillId;
        if (userSkillJewel != null)
        {
            UserSkillJewelId = userSkillJewel.Id;
            SkillJewelId = userSkillJewel.SkillJewelId;
        }
    }

    public override Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> dictRet = new Dictionary<string, object>();
        dictRet.Add("learn_skill_type", LearnSkillType.ToString());
        dictRet.Add("user_monster_id", UserMonsterId);
        dictRet.Add("monster_id", MonsterId);
        dictRet.Add("old_skill_id", OldSkillId);
        dictRet.Add("skill_slot", SkillSlot);
        dictRet.Add("new_skill_id", NewSkillId);
        // The jewel keys are added together, and only when a jewel id is set, so an entry without
        // a jewel has neither key. The monster and skill keys are always present, possibly with
        // null values.
        if (!string.IsNullOrEmpty(UserSkillJewelId))
        {
            dictRet.Add("user_skill_jewel_id", UserSkillJewelId);
            dictRet.Add("skill_jewel_id", SkillJewelId);
        }
        return dictRet;
    }
}
