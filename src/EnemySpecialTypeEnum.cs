/// <summary>
/// NONE at 0, then TYPE_1 and TYPE_2 with ordinals matching their numbers.
/// </summary>
public enum EnemySpecialTypeEnum
{
    NONE,
    TYPE_1,
    TYPE_2
}
