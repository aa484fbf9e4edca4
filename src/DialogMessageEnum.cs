/// <summary>
/// Callback indexes of message dialogs: DIALOG0 is the first callback, DIALOG1 the second.
/// </summary>
public enum DialogMessageEnum
{
    DIALOG0 = 0,
    DIALOG1 = 1,
}
