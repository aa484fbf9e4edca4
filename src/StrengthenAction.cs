/*
 * Builds the action log entry for a monster strengthen from a StrengthenBL result. The constructor
 * picks the before and after monsters and copies the cost and experience figures. Serialize turns
 * them into a dictionary, expanding each monster through ToDict.
 */
using System.Collections.Generic;
using AppData;

/// <summary>
/// Logs a strengthen: the monster before and after, the materials used, the experience gained and
/// the gold spent.
/// </summary>
public class StrengthenAction : ActionBase
{
    private UserMonster OldMonster;
    private UserMonster NewMonster;
    private List<UserMonster> MaterialList;
    private long TotalExp;
    private int Gold;
    private string StrengthenType;

    public StrengthenAction(UserMonster strengthenMonster, StrengthenBL.StrengthenBLResult result)
    {
        actionType = ActionLogType.STRENGTHEN;
        // When the result carries no old snapshot, the monster passed in stands for the before
        // state.
        OldMonster = result.OldDataMainMonster != null ? result.OldDataMainMonster : strengthenMonster;
        NewMonster = result.UserBusinessResult;
        MaterialList = result.UserMonsterMaterial;
        TotalExp = result.TotalExpCollect;
        Gold = result.GoldCost;
        StrengthenType = result.StrengthenType.ToString();
    }

    public override Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> dictRet = new Dictionary<string, object>();
        if (OldMonster != null)
        {
            // The logged user_monster_id comes from the before monster; with no before monster,
            // both keys are left out.
            dictRet.Add("user_monster_id", OldMonster.Id);
            dictRet.Add("user_monster_before", OldMonster.ToDict());
        }
        if (NewMonster != null)
        {
            dictRet.Add("user_monster_after", NewMonster.ToDict());
        }
        List<object> materials = new List<object>();
        if (MaterialList != null)
        {
            foreach (UserMonster item in MaterialList)
            {
                materials.Add(item.ToDict());
            }
        }
        // material_list is always written, as an empty list when there are no materials.
        dictRet.Add("material_list", materials);
        dictRet.Add("total_exp", TotalExp);
        dictRet.Add("gold", Gold);
        dictRet.Add("strengthen_type", StrengthenType);
        return dictRet;
    }
}
