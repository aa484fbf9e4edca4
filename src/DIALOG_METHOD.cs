/// <summary>
/// Callback index of a dialog's single button.
/// </summary>
public enum DIALOG_METHOD
{
    BUTTON = 0,
}
