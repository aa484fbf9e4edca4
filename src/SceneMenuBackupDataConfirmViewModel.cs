/*
 * Shows a backup confirmation dialog. The first parameter is shown as the message, and the whole
 * argument array is kept and returned unchanged to callback 0 on back or callback 1 on accept.
 */
using UInput = UnityEngine.Input;
using UnityEngine;

[SerializeField]
public class SceneMenuBackupDataConfirmViewModel : DialogContext
{
    private object[] _params;
    private string _message;

    public SceneMenuBackupDataConfirmViewModel()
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

    public void OnClickBack()
    {
        CustomCallbacks[0](_params);
    }

    public void OnClickAccept()
    {
        CustomCallbacks[1](_params);
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        // Stored even when null, so both callbacks receive exactly what PassParams was given.
        _params = args;
        if (args != null && args.Length > 0)
        {
            Message = (string)args[0];
        }
    }
}
