/*
 * Records one fusion as an action log entry; the ActionLogType argument lets the same class log
 * other kinds, FUSION by default. Serialize flattens each material into a small dictionary holding
 * only an id and a num.
 */
using System.Collections.Generic;
using AppData;

/// <summary>
/// Logs a fusion (or transform fusion): the monster, the fusion materials, the monster it became
/// and the gold spent.
/// </summary>
public class FusionAction : ActionBase
{
    private string UserMonsterId;
    private string MonsterId;
    private List<DataMonsterMaterial> MaterialList;
    private string NewMonsterId;
    private int Gold;

    public FusionAction(string userMonsterId, string monsterId, List<DataMonsterMaterial> materialList, string newMonsterId, int gold, ActionLogType type = ActionLogType.FUSION)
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
        // material_list is always written, as an empty list when MaterialList is null, unlike the
        // optional lists of the gacha actions.
        List<object> materials = new List<object>();
        if (MaterialList != null)
        {
            foreach (DataMonsterMaterial item in MaterialList)
            {
                // Each entry keeps only MasterMonsterId and RequireQuantity, so two of one
                // material become that id with num 2.
                materials.Add(new Dictionary<string, object>() {
                    { "id", item.MasterMonsterId },
                    { "num", item.RequireQuantity },
                });
            }
        }
        dictRet.Add("material_list", materials);
        dictRet.Add("new_monster_id", NewMonsterId);
        dictRet.Add("gold", Gold);
        return dictRet;
    }
}
