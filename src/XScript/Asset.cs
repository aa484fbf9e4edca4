namespace XScript
{
    /// <summary>
    /// Shared values of the dialog prefabs. eDialogButtonIndex: the index of the callback a dialog button
    /// calls (DialogContext.DialogCallBack(index)), in the order the callbacks are given to the dialog:
    /// the confirm button (or the only button) first.
    /// </summary>
    public class Asset
    {
        public enum eDialogButtonIndex
        {
            DEFAULT = 0,
            YES = 0,
            NO = 1,
            OTHER = 2
        }
    }
}
