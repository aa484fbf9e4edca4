/*
 * Shows a restore confirmation dialog: PassParams fills the title, message, token and customer id
 * from its arguments, and both buttons hand the token and customer id back through callback 0
 * (back) or callback 1 (accept).
 */
using UnityEngine;

[SerializeField]
public class DialogRestoreConfirmViewModel : DialogContext
{
    /// <summary>
    /// token and customerId stay null unless PassParams receives at least three or four arguments,
    /// and they are passed to the callbacks as they are.
    /// </summary>
    private string token;
    private string customerId;
    private string _title;
    private string _message;

    public DialogRestoreConfirmViewModel()
    {

    }
    public string Title
    {
        get
        {
            return _title;
        }
        set
        {
            _title = value;
            NotifyProperty("Title", value);
        }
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

    public void OnClickBack()
    {
        CustomCallbacks[0](token, customerId);
    }

    public void OnClickAccept()
    {
        CustomCallbacks[1](token, customerId);
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        // Title and message are set together only when two or more arguments arrive, so a single
        // argument sets nothing. Four arguments fill all four fields in order.
        if (args != null && args.Length > 1)
        {
            Title = (string)args[0];
            Message = (string)args[1];
        }
        if (args != null && args.Length > 2)
        {
            token = (string)args[2];
        }
        if (args != null && args.Length > 3)
        {
            customerId = (string)args[3];
        }
    }
}
