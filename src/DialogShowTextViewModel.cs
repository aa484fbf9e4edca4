/// <summary>
/// Dialog whose only action is closing, which reports ButtonType.CLOSE.
/// </summary>
public class DialogShowTextViewModel : DialogContext {
    public void OnCloseDialog() {
        DialogCallBack((int) ButtonType.CLOSE);
    }
}
