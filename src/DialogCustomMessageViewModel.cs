using System.Collections.Generic;
using UnityEngine;

[BasicView]
public class DialogCustomMessageViewModel : DialogContext
{
    public RectTransform MainPanel;
    public GameObject contentGO;

    [Show]
    public string Title
    {
        get { return GetValueAsString("Title"); }
        set { SetValueAndNotify("Title", value); }
    }

    [Show]
    public string Content
    {
        get { return GetValueAsString("Content"); }
        set { SetValueAndNotify("Content", value); }
    }

    public void OnClickOK()
    {
        CustomCallbacks[0].Invoke(this);
    }

    public void OnHideDialog()
    {
        DialogCallBack(0, null);
    }

    /// <summary>
    /// Args are title, content, an optional callback and an optional object[] of callback params;
    /// wrong types throw InvalidCastException, which the UnityException catch does not handle.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);

        Status = ContextStatus.HIDE;
        try
        {
            object[] callbackParams = null;
            if (args.Length > 3)
                callbackParams = (object[])args[3];
            InitMessage((string)args[0], (string)args[1], 
                args.Length > 2 ? (Callback)args[2] : null, 
                callbackParams);
        }
        catch (UnityException e)
        {
            Logger.Log(e);
        }
    }
    //title có thể ko có
    public void InitMessage(string title, string content, Callback callback = null, object[] callbackParams = null)
    {
        Title = title;                  // title là titlePanel (có thể là title Panel hoặc là nội dung message đơn giản)
        Content = content;              // content là nội dung message

        // With one text only, it goes into the title slot so that a single message uses the one
        // position.
        if (Title == null || Title == string.Empty)     // nếu ko có title
        {
            if (Content != null)
            {
                Title = Content;        // đặt content vào title
                Content = string.Empty; // vì chỉ có 1 position nên xóa 2 tham số kia
            }
        }

        if (MainPanel != null)
        {
            // The panel is shorter when there is no body text: 300 high against 350.
            if (string.IsNullOrEmpty(Content))
            {
                MainPanel.sizeDelta = new Vector2(500f, 300f);
            }
            else
            {
                MainPanel.sizeDelta = new Vector2(500f, 350f);
            }
        }
        if (contentGO != null)
        {
            // Toggling the content object off and on makes the layout rebuild for the new text.
            contentGO.SetActive(false);
            contentGO.SetActive(true);
        }
    }

    public override List<ContextEnum> HideModules()
    {
        return base.HideModules();
    }

    // control dialog show/hide animation
    public static readonly string ANIM_SHOW = "Show";
    public static readonly string ANIM_HIDE = "Hide";
}
