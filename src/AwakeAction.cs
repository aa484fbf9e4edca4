/*
 * Records one monster awakening as an action log entry of type AWAKE_MONSTER and turns it into a
 * dictionary keyed by snake_case names. The constructor fills each field, and Serialize reads them
 * back, passing both monsters through their own Serialize.
 */
using System.Collections.Generic;
using AppData;

public class AwakeAction : ActionBase
{
    public AwakeAction(string monsterAwakeId, string monsterMaterialAwakeId, UserMonster userMonsterAwake, UserMonster userMonsterMaterialAwake, AwakeType awakeType, int oldAwake, int newAwake, int gold) : base()
    {
        actionType = ActionLogType.AWAKE_MONSTER;
        UserMonsterAwakeId = monsterAwakeId;
        UserMonsterMaterialAwakeId = monsterMaterialAwakeId;
        UserMonsterAwake = userMonsterAwake;
        UserMonsterMaterialAwake = userMonsterMaterialAwake;
        AwakeType = awakeType;
        OldAwake = oldAwake;
        NewAwake = newAwake;
        Gold = gold;
    }

    public string UserMonsterAwakeId { get; set; }
    public string UserMonsterMaterialAwakeId { get; set; }
    public UserMonster UserMonsterAwake;
    public UserMonster UserMonsterMaterialAwake;
    public AwakeType AwakeType { get; set; }
    public int OldAwake { get; set; }
    public int NewAwake { get; set; }
    public int Gold { get; set; }

    public override Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> res = new Dictionary<string, object>();
        res.Add("user_monster_awake_id", UserMonsterAwakeId);
        res.Add("user_monster_material_awake_id", UserMonsterMaterialAwakeId);
        // UserMonsterAwake must be set, because it is serialized without a null check.
        res.Add("user_monster_awake", UserMonsterAwake.Serialize());
        if(UserMonsterMaterialAwake != null)
        {
            res.Add("user_monster_material_awake", UserMonsterMaterialAwake.Serialize());
        }
        else
        {
            // A missing material monster is written as a single-space string, so this key is
            // always present.
            res.Add("user_monster_material_awake", " ");
        }
        // The enum is written by its name, not by its numeric value.
        res.Add("awake_type", AwakeType.ToString());
        res.Add("old_awake", OldAwake);
        res.Add("new_awake", NewAwake);
        res.Add("gold", Gold);
        return res;
    }
}
