/*
 * Asks the player to confirm using a ticket in a UserArea. The area is the first argument and an
 * optional arrow flag the second. The message shows the remaining count and the count after one
 * use. The yes and no buttons report OK and Cancel through DialogCallBack.
 */
using UnityEngine;
using AppData;

public class DialogUseTicketConfirmViewModel : DialogContext
{
    #region Variables
    [SerializeField]
    private bool _isShowArrow = false;
    [SerializeField]
    private UserArea _currentArea = new UserArea();
    [SerializeField]
    private string _confirmMessage = string.Empty;
    [SerializeField]
    private string _ticketName = string.Empty;
    #endregion

    #region Properties
    public UserArea CurrentArea
    {
        get { return this._currentArea; }
        set
        {
            this._currentArea = value;
            NotifyProperty("CurrentArea", value);
        }
    }

    public string ConfirmMessage
    {
        get { return _confirmMessage; }
        set
        {
            _confirmMessage = value;
            NotifyProperty("ConfirmMessage", value);
        }
    }

    public string TicketName
    {
        get { return _ticketName; }
        set
        {
            _ticketName = value;
            NotifyProperty("TicketName", value);
        }
    }
    public bool IsShowArrow
    {
        get
        {
            return _isShowArrow;
        }
        set
        {
            _isShowArrow = value;
            NotifyProperty("IsShowArrow", value);

        }
    }
    #endregion

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        // Reset on every call, so leaving out the second argument means no arrow.
        IsShowArrow = false;

        CurrentArea = args[0] as UserArea;
        TicketName = CurrentArea.TicketName;
        if (args.Length > 1)
        {
            // bool.Parse reads the argument's text, so true and "True" both work, and any other
            // text throws FormatException.
            IsShowArrow = bool.Parse(args[1].ToString());
        }
        // With RemainTicket 3, the format gets 3 and 2.
        ConfirmMessage = string.Format(GameDefine.CONFIRM_USE_TICKET, CurrentArea.RemainTicket, (CurrentArea.RemainTicket - 1));

    }

    #region Events
    public void OnYesBtnClick()
    {
        DialogCallBack((int)DialogButtonTypeEnum.OK);
    }

    public void OnNoBtnClick()
    {
        DialogCallBack((int)DialogButtonTypeEnum.Cancel);
    }

    #endregion
}
