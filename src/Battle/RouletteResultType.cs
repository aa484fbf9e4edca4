/*
 * Enumerates roulette outcomes; AtkNormal is zero and so the default.
 */
namespace Battle
{
    public enum RouletteResultType
    {
        AtkNormal,
        Miss,
        BadStatus,
        ActiveCoop,
    }
}
