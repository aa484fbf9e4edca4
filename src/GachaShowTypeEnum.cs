/// <summary>
/// Three show locations; HOME_GACHA is 0 and so the default.
/// </summary>
public enum GachaShowTypeEnum
{
    HOME_GACHA, HOME, GACHA
}
