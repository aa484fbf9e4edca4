/// <summary>
/// Callback indexes of two-button dialogs, passed to DialogCallBack as they are: BUTTON_1 calls
/// the first callback, BUTTON_2 the second.
/// </summary>
public static class CONTEXT_BUTTON
{
    public const int BUTTON_1 = 0;
    public const int BUTTON_2 = 1;
}
