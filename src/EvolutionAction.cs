using System.Collections.Generic;

/// <summary>
/// Logs an evolution (or transform evolution, or rebirth, as the caller's log type says): the
/// monster, the materials used, the monster it became and the gold spent.
/// </summary>
public class EvolutionAction : ActionBase
{
    private string UserMonsterId;
    private string MonsterId;
    private List<CommonObj.ItemNum> MaterialList;
    private string NewMonsterId;
    private int Gold;

    public EvolutionAction(string userMonsterId, string monsterId, List<CommonObj.ItemNum> materialList, string newMonsterId, int gold, ActionLogType type = ActionLogType.EVOLUTION)
    {
        actionType = type;
        UserMonsterId = userMonsterId;
        MonsterId = monsterId;
        MaterialList = materialList;
        NewMonsterId = newMonsterId;
        Gold = gold;
    }

    public override Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> dictRet = new Dictionary<string, object>();
        dictRet.Add("user_monster_id", UserMonsterId);
        dictRet.Add("monster_id", MonsterId);
        List<object> materials = new List<object>();
        if (MaterialList != null)
        {
            foreach (CommonObj.ItemNum item in MaterialList)
            {
                materials.Add(item.ToDict());
            }
        }
        dictRet.Add("material_list", materials);
        dictRet.Add("new_monster_id", NewMonsterId);
        dictRet.Add("gold", Gold);
        return dictRet;
    }
}
