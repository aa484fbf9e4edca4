/// <summary>
/// Two monster kinds; MONSTER_TYPE_CENTER is 0 and so the default.
/// </summary>
public enum MONSTER_TYPE
{
    MONSTER_TYPE_CENTER,
    MONSTER_TYPE_SMALL
}
