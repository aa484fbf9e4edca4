/// <summary>
/// Callback indexes of the multiplayer room dialogs, passed to DialogCallBack as they are:
/// Btn_Ok calls the first callback, Btn_Cancel the second.
/// </summary>
public static class DiaLogButton
{
    public const int Btn_Ok = 0;
    public const int Btn_Cancel = 1;
}
