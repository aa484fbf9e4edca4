/// <summary>
/// Yes/no warning dialog: Yes returns 0, No returns 1.
/// </summary>
public class DialogKingBossTeamWarning : DialogContext {
    public void OnClickYes() {
        DialogCallBack(0);
    }

    public void OnClickNo() {
        DialogCallBack(1);
    }
}
