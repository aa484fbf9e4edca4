namespace AppDefine
{
    /// <summary>
    /// The definitions of the player's actions. The game only names it in a using alias
    /// (SceneArenaPointHistoryViewModel: ActionDefine) and uses no member of it.
    /// </summary>
    public static class ActionDefine
    {
    }
}
