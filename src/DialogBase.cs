/// <summary>
/// Holds the callback indexes shared by dialogs with yes, no and close buttons, in the order
/// callers give the callbacks: CreateCallBacks(onYes, onNo, onClose).
/// </summary>
public class DialogBase
{
    public enum ButtonHandle
    {
        Yes = 0,
        No = 1,
        Close = 2,
    }
}
