/// <summary>
/// Callback indexes of confirm dialogs: YES is the first callback and NO the second, as in
/// CreateCallBacks(onSell, onCancel); SHOW is the third, used by the condition dialog to show the
/// condition details; CLOSE follows them.
/// </summary>
public enum ButtonType
{
    YES = 0,
    NO = 1,
    SHOW = 2,
    CLOSE = 3,
}
