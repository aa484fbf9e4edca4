/// <summary>
/// NONE at 0 followed by LEVEL_1 to LEVEL_5, whose ordinals equal their level numbers.
/// </summary>
public enum EnemySpecialLevelEnum
{
    NONE,
    LEVEL_1,
    LEVEL_2,
    LEVEL_3,
    LEVEL_4,
    LEVEL_5
}
