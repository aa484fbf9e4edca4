/*
 * A general arena confirm dialog. The caller gives up to four positional strings for the title,
 * the body and both button labels, and the right and left buttons report Ok and Cancel.
 */
using UnityEngine;

public class DialogConfirmArenaViewModel : DialogContext
{
    [SerializeField]
    private string _title = string.Empty;
    [SerializeField]
    private string _content = string.Empty;
    [SerializeField]
    private string _btnRightText = string.Empty;
    [SerializeField]
    private string _btnLeftText = string.Empty;

    public string Title
    {
        get { return _title; }
        set { _title = value; NotifyProperty("Title",value); }
    }

    public string Content
    {
        get { return _content; }
        set { _content = value; NotifyProperty("Content",value); }
    }

    public string BtnRightText {
        get { return _btnRightText; }
        set { _btnRightText = value; NotifyProperty("BtnRightText",value);}
    }

    public string BtnLeftText {
        get { return _btnLeftText; }
        set { _btnLeftText = value; NotifyProperty("BtnLeftText",value);}
    }

    public override void PassParams(params  object[] args)
    {
        base.PassParams(args);
        // Each string is read only when all the earlier ones were given. Two arguments set the
        // title and content and leave both labels at their empty defaults; a null or empty args
        // leaves every field empty.
        if (args != null && args.Length >=1){
            // Any argument type works because ToString is used, so a number becomes its digits.
            this.Title = args[0].ToString();

            if (args.Length >= 2)
            {
                this.Content = args[1].ToString();
                if (args.Length>=3){
                    this.BtnRightText = args[2].ToString();
                    if (args.Length>=4){
                        this.BtnLeftText = args[3].ToString();
                    }
                }
            }
        }
    }

    public void OnRightBtnClick()
    {
        DialogCallBack((int)GameDefine.ButtonCallback.Ok);
    }

    public void OnLeftBtnClick()
    {
        DialogCallBack((int)GameDefine.ButtonCallback.Cancel);
    }
}
