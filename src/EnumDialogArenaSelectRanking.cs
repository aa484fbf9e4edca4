/// <summary>
/// Callback index of the ranking selector's close: the first callback, which its callers leave
/// null.
/// </summary>
public enum EnumDialogArenaSelectRanking
{
    CLOSE = 0,
}
