/*
 * Enumerates three cheat modes; NONE is zero, so it is the default.
 */
namespace Battle
{
    public enum CheatMode
    {
        NONE,
        FEVER,
        COOP,
    }
}
