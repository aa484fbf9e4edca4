/*
 * Enumerates four buff kinds, numbered from zero in order.
 */
namespace Battle
{
    public enum BuffType
    {
        ATK,
        DEF,
        SPD,
        CRIT,
    }
}
