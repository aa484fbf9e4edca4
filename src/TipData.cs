using System.Collections.Generic;
// Data of tip
[System.Serializable]
public class TipData
{
    public List<string> ListText;
    // serialize Type
    public MONSTER_TYPE MonsterType;
}
