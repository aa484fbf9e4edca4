/*
 * Shows a restore-failed message dialog: PassParams takes the text from the first argument, and
 * the done button passes the dialog's context value to the first custom callback.
 */
using UnityEngine;

[SerializeField]
public class DialogRestoreFailViewModel : DialogContext
{
    private string _message;

    public DialogRestoreFailViewModel()
    {
    }

    public string Message
    {
        get
        {
            return _message;
        }
        set
        {
            _message = value;
            NotifyProperty("Message", value);
        }
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        if (args != null && args.Length > 0)
        {
            Message = (string)args[0];
        }
    }

    public void OnDoneClick()
    {
        // Assumes CustomCallbacks has at least one entry, since slot 0 is called directly.
        CustomCallbacks[0](CurrentContextEnum);
    }
}
