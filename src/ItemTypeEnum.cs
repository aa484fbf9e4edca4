/// <summary>
/// Twenty-three values: NONE at 0, sixteen base items at 1 to 16, then _2 variants of the first six
/// items at 17 to 22, so HEART_2 is 17, which is 16 above HEART.
/// </summary>
public enum ItemTypeEnum
{
    NONE,
    HEART,
    CLOCK,
    CAPSULE,
    SWORD,
    SHIELD,
    FEATHER,
    SUDDEN_DEATH,
    LITHOGRAPH,
    MAX_POWER,
    SURPRISED_STATUS,
    INVINCIBLE_STAR,
    RESET_GAUGE,
    REBIRTH,
    RESET_PARAMETER,
    RAINBOW,
    BIG_FIGHT,
    HEART_2,
    CLOCK_2,
    CAPSULE_2,
    SWORD_2,
    SHIELD_2,
    FEATHER_2
}
