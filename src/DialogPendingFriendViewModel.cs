/// <summary>
/// Three-button dialog context that reports Yes, No or Close to its caller through DialogCallBack
/// and keeps no state of its own.
/// </summary>
public class DialogPendingFriendViewModel : DialogContext
{
    public DialogPendingFriendViewModel() : base()
    {
    }

    public void OnClickYesBtn()
    {
        DialogCallBack((int)DialogBase.ButtonHandle.Yes);
    }

    public void OnClickNoBtn()
    {
        DialogCallBack((int)DialogBase.ButtonHandle.No);
    }
    public void OnClickCancelBtn()
    {
        DialogCallBack((int)DialogBase.ButtonHandle.Close);
    }
}
