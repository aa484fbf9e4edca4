/// <summary>
/// Callback indexes of confirm dialogs: NO is the first callback and YES the second, as in
/// CreateCallBacks(onNo, onYes); OK is the only callback of a one-button dialog.
/// </summary>
public enum DialogEnum
{
    NO = 0,
    YES = 1,
    OK = 0,
}
