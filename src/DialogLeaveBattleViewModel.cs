/// <summary>
/// Dialog whose finish button closes it with result 0.
/// </summary>
public class DialogLeaveBattleViewModel : DialogContext
{
    #region Binding Property

    #endregion

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
    }

    public void OnFinishClick()
    {
        DialogCallBack(0);
    }
}
