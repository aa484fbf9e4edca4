/*
 * A confirmation dialog that takes a title and an optional arrow flag through PassParams. It
 * reports OK as 0 and cancel as 1 to DialogCallBack.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogQuestConfirmViewModel : DialogContext {
    [SerializeField]
    private bool _isShowArrow = false;

    [SerializeField]
    private string _title = string.Empty;

    public DialogQuestConfirmViewModel(){}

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

	public override void PassParams (params object[] args)
	{
        base.PassParams(args);
        // The arrow flag is reset first, so a reused dialog that is passed only a title does not
        // keep the arrow from an earlier call.
        IsShowArrow = false;

        if (args != null && args.Length > 0)
        {
            Title = args[0].ToString();
            if (args.Length > 1)
            {
                // Parses the text of the second argument: true and "True" both give true, and text
                // other than true or false throws FormatException.
                IsShowArrow = bool.Parse(args[1].ToString());
            }
        }
	}

	public void OnOkClick(){
        DialogCallBack(0);
	}
    public void OnCancelClick()
	{
        DialogCallBack(1);
    }
}
