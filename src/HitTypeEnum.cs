/// <summary>
/// NONE at 0, then ALL, NORMAL and SKILL at 1 to 3.
/// </summary>
public enum HitTypeEnum
{
    NONE,
    ALL,
    NORMAL,
    SKILL
}
