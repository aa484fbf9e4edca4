/*
 * View model for a confirm dialog whose texts and optional extras come positionally through
 * PassParams and are exposed as notifying properties for binding. PassParams resets every field,
 * fills what the arguments supply and moves a lone title into the body; AfterShow then reveals the
 * arrow if the newbie text is on. Each button handler reports its own dialog button index through
 * DialogCallBack.
 */
using Foundation.Databinding;
using UnityEngine;
using AppData;
using static CommonObj;

public class DialogGuildConfirmViewModel : DialogContext
{
    #region Params

    /// <summary>
    /// Serialized backing fields; each public property below calls NotifyProperty on every set,
    /// even when the value is unchanged.
    /// </summary>
    [SerializeField] private bool _isShowBtnOther;
    [SerializeField] private bool _isShowTextForNewbie;
    [SerializeField] private bool _isShowArrow;
    [SerializeField] private string _title = string.Empty;
    [SerializeField] private string _content = string.Empty;
    [SerializeField] private string _btnRightText = string.Empty;
    [SerializeField] private string _btnLeftText = string.Empty;
    [SerializeField] private string _btnOtherText = string.Empty;
    [SerializeField] private string _textForNewbie = string.Empty;

    public DialogGuildConfirmViewModel()
    {
    }

    public string Title
    {
        get { return _title; }
        set
        {
            _title = value;
            NotifyProperty("Title", value);
        }
    }

    public string Content
    {
        get { return _content; }
        set
        {
            _content = value;
            NotifyProperty("Content", value);
        }
    }

    public string BtnRightText
    {
        get { return _btnRightText; }
        set
        {
            _btnRightText = value;
            NotifyProperty("BtnRightText", value);
        }
    }

    public string BtnLeftText
    {
        get { return _btnLeftText; }
        set
        {
            _btnLeftText = value;
            NotifyProperty("BtnLeftText", value);
        }
    }

    public string BtnOtherText
    {
        get { return _btnOtherText; }
        set
        {
            _btnOtherText = value;
            NotifyProperty("BtnOtherText", value);
        }
    }

    public string TextForNewbie
    {
        get { return _textForNewbie; }
        set
        {
            _textForNewbie = value;
            NotifyProperty("TextForNewbie", value);
        }
    }

    public bool IsShowBtnOther
    {
        get { return _isShowBtnOther; }
        set
        {
            _isShowBtnOther = value;
            NotifyProperty("IsShowBtnOther", value);
        }
    }

    public bool IsShowTextForNewbie
    {
        get { return _isShowTextForNewbie; }
        set
        {
            _isShowTextForNewbie = value;
            NotifyProperty("IsShowTextForNewbie", value);
        }
    }

    public bool IsShowArrow
    {
        get { return _isShowArrow; }
        set
        {
            _isShowArrow = value;
            NotifyProperty("IsShowArrow", value);
        }
    }

    #endregion Params

  

    /// <summary>
    /// Arguments in order: title, content, right button text, left button text, then a fifth value
    /// that is either a string naming a third button or a bool that shows the newbie text taken
    /// from the sixth argument. Missing trailing arguments leave their fields empty.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        // Flags and texts are cleared on every opening, since the instance can be shown again with
        // fewer arguments.
        IsShowBtnOther = false;
        IsShowTextForNewbie = false;
        IsShowArrow = false;
        Title = string.Empty;
        Content = string.Empty;
        BtnRightText = string.Empty;
        BtnLeftText = string.Empty;
        BtnOtherText = string.Empty;
        TextForNewbie = string.Empty;
        if (args != null && args.Length >= 1)
        {
            Title = args[0].ToString();
            if (args.Length >= 2)
            {
                Content = args[1].ToString();
                if (args.Length >= 3)
                {
                    BtnRightText = args[2].ToString();
                    if (args.Length >= 4)
                    {
                        BtnLeftText = args[3].ToString();
                        // The runtime type of args[4] picks the extra: a string shows the other
                        // button, while a bool sets the newbie text flag and requires args[5] to
                        // exist. Any other type shows neither.
                        if (args.Length >= 5 && args[4].GetType() == typeof(string))
                        {
                            BtnOtherText = args[4].ToString();
                            IsShowBtnOther = true;
                        }
                        else if (args.Length >= 5 && args[4].GetType() == typeof(bool))
                        {
                            TextForNewbie = args[5].ToString();
                            IsShowTextForNewbie = (bool)(args[4]);
                        }
                    }
                }
            }
        }
        // A title without content is shown as the body instead: a single argument "Leave?" ends
        // with Content "Leave?" and an empty Title.
        if (!string.IsNullOrEmpty(Title) && string.IsNullOrEmpty(Content))
        {
            Content = Title;
            Title = string.Empty;
        }
    }

    public override void AfterShow()
    {
        base.AfterShow();
        // The arrow appears only after the dialog is shown, and only when the newbie text is
        // shown.
        IsShowArrow = IsShowTextForNewbie;
    }

    /// <summary>
    /// Each handler closes the dialog through DialogCallBack with its own index: YES here, NO and
    /// OTHER in the two handlers below.
    /// </summary>
    public void OnYesBtnClick()
    {
        DialogCallBack((int)XScript.Asset.eDialogButtonIndex.YES);
    }

    public void OnNoBtnClick()
    {
        DialogCallBack((int)XScript.Asset.eDialogButtonIndex.NO);
    }

    public void OnOtherBtnClick()
    {
        DialogCallBack((int)XScript.Asset.eDialogButtonIndex.OTHER);
    }

    
}
