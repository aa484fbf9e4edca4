/// <summary>
/// Seven amount kinds that pair HP and MP for damage, recovery and drain; NONE is 0.
/// </summary>
public enum DamageTypeEnum
{
    NONE,
    HP_DAMAGE,
    MP_DAMAGE,
    HP_RECOVER,
    MP_RECOVER,
    HP_DRAIN,
    MP_DRAIN
}
