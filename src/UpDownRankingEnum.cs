/// <summary>
/// ランキングの上下に関するenum
/// </summary>
public enum UpDownRankingEnum
{
    /// <summary>
    /// NONE is 0, so an unset value reads as no change.
    /// </summary>
    NONE,//変更なし、もしくは該当しない
    EQUAL,//順位を維持している
    UP,//順位が上がった
    DOWN//順位が下がった
}
