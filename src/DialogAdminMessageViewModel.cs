/*
 * View model for a dialog that shows one admin message. PassParams takes the MasterAdminMessage as
 * its first argument and publishes the text through Message. AfterShow then records the message's
 * id as shown, so CheckShowMessage leaves it out later.
 */
using AppData;
using Better.Attributes;
using BriteLix;
using UnityEngine;

public class DialogAdminMessageViewModel : DialogContext
{
    private string _message;
    private MasterAdminMessage MasterAdminMessage;
    
    public string Message
    {
        get
        {
            return _message;
        }
        set
        {
            _message = value;
            NotifyProperty("Message", _message);
        }
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        if (args != null && args.Length > 0)
        {
            MasterAdminMessage = args[0] as MasterAdminMessage;
            Message = MasterAdminMessage.Message;
        }
    }
    public override void AfterShow()
    {
        base.AfterShow();
        {
            // Relies on PassParams having set the message first; otherwise this dereferences null.
            SF.Get<AdminMessageService>().SaveShowAdminMessage(MasterAdminMessage.GetId());
        }
    }

    public void OnClickOK()
    {
        DialogCallBack(0);
    }
}
