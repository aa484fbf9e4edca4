/*
 * Gathers, for one monster at a given awake level, the stat bonuses, any passive or special skill
 * change, whether an item unlocks and the active skills, all queried from AwakeService at
 * construction. The Is/IsHave methods then read these fields to report which kinds of change
 * exist. The parameterless constructor produces an instance that reports no change at all.
 * AwakeResultAction pairs an awake level with the skills it unlocks and a show flag that starts
 * false.
 */
using System.Collections.Generic;
using AppData;
using UnityEngine;

public class AwakeInfoChange
{
    public long ATK;
    public long DEF;
    public long HP;
    public long SPD;
    public bool UnlocksItem;
    public MasterPassiveSkill PassiveSkill;
    public MasterSkill SpcialSkill;
	public List<MasterSkill> ListActiveSkill;
    /// <summary>
    /// Each value is read from the monster's ListAwakeMonsterBonus (or MasterMonster) for
    /// currentAwake; the stat bonuses are stored as returned, so zero means that stat does not
    /// change.
    /// </summary>
    public AwakeInfoChange(UserMonster Monster, int currentAwake)
    {
        HP = SF.Get<AwakeService>().GetHPBonusAtAwake(Monster.MasterMonster.ListAwakeMonsterBonus, currentAwake);
        ATK = SF.Get<AwakeService>().GetAttackBonusAtAwake(Monster.MasterMonster.ListAwakeMonsterBonus, currentAwake);
        DEF = SF.Get<AwakeService>().GetDefendBonusAtAwake(Monster.MasterMonster.ListAwakeMonsterBonus, currentAwake);
        SPD = SF.Get<AwakeService>().GetSpeedBonusAtAwake(Monster.MasterMonster.ListAwakeMonsterBonus, currentAwake);

        // The skill is fetched only when the check passes; otherwise it stays null, and
        // IsChangePassiveSkill relies on that null to mean no change.
        if (SF.Get<AwakeService>().CheckChangePassiveSkill(Monster.MasterMonster, currentAwake))
            PassiveSkill = SF.Get<AwakeService>().GetPassiveSkillAwake(Monster.MasterMonster.ListAwakeMonsterBonus, currentAwake);
        else
            PassiveSkill = null;

        if (SF.Get<AwakeService>().CheckChangeSpecialSkill(Monster.MasterMonster, currentAwake))
            SpcialSkill = SF.Get<AwakeService>().GetSpcialSkillAwake(Monster.MasterMonster.ListAwakeMonsterBonus, currentAwake);
        else
            SpcialSkill = null;

        UnlocksItem = SF.Get<AwakeService>().CheckChangeItem(Monster.MasterMonster, currentAwake);
        ListActiveSkill = SF.Get<AwakeService>().ActiveSkill(Monster, currentAwake);
    }
	/// <summary>
	/// All bonuses are zero and all references are null, so every predicate below returns false.
	/// </summary>
	public AwakeInfoChange ()
	{
		HP = 0;
		ATK = 0;
		DEF = 0;
		SPD = 0;
		PassiveSkill = null;
		SpcialSkill = null;
		UnlocksItem = false;
		ListActiveSkill = null;
	}
    /// <summary>
    /// True when any of the four bonuses is nonzero, negative values included; for example HP 0,
    /// ATK 5, DEF 0, SPD 0 returns true.
    /// </summary>
    public bool IsChangeParamaterUp()
    {
        if (HP != 0 || (ATK != 0 || (DEF != 0 || SPD != 0)))
            return true;
        return false;
    }
    public bool IsChangeUnlockItem()
    {
        return UnlocksItem;
    }
    public bool IsChangePassiveSkill()
    {
       return  PassiveSkill != null;
    }
    public bool IsChangeSpecialSkill()
    {
       return  SpcialSkill != null;
    }

    /// <summary>
    /// A null list and an empty list both count as no unlocked skill.
    /// </summary>
    public bool IsHaveUnlockSkill()
    {
        return ListActiveSkill != null && ListActiveSkill.Count > 0;
    }

    /// <summary>
    /// Only stats, passive skill and special skill count here; an item unlock or new active skills
    /// alone leave this false, so callers check IsChangeUnlockItem and IsHaveUnlockSkill
    /// separately.
    /// </summary>
    public bool IsHaveChangeAfterAwake()
    {
        return IsChangeParamaterUp() || IsChangePassiveSkill() || IsChangeSpecialSkill();
    }
}
public class AwakeResultAction
{
    public int CurrentAwake;
    public bool IsShowAction;
    public List<MasterSkill> ListUnlockSkill;
    public AwakeResultAction(int currentAwake, List<MasterSkill> listUnlockSkill)
    {
        CurrentAwake = currentAwake;
        IsShowAction = false;
        ListUnlockSkill = listUnlockSkill;
    }
}
