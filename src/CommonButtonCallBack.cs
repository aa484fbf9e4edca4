/// <summary>
/// Callback indexes of dialogs with a close button and a second button: CLOSE is the first
/// callback, CANCEL the second.
/// </summary>
public enum CommonButtonCallBack
{
    CLOSE = 0,
    CANCEL = 1,
}
