/*
 * Two roulette states; Hide is zero and so the default.
 */
namespace Battle
{
    public enum RouletteState
    {
        Hide, Show
    }
}
