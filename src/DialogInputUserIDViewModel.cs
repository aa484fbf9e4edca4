/*
 * Dialog that collects a user ID. OnInputTextChange greys the Done button while the field is
 * empty, and OnClickDone passes the typed text, together with the id given to PassParams, to the
 * first custom callback.
 */
using Foundation.Databinding.Model;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class DialogInputUserIDViewModel : DialogContext
{
    public InputField inputField;
    private string googlePlusId;

    #region ButtonStatus Block
    [SerializeField] bool _isBlackBtn;
    #endregion

    #region オーバーライドメソッド

    /// <summary>
    /// 完了ボタンクリック
    /// </summary>
    public void OnClickDone()
    {
        // Empty input is ignored, so the callback never receives an empty string.
        if(inputField.text.Length > 0)
        {
            CustomCallbacks[0](inputField.text, googlePlusId);
        }
    }

    /// <summary>
    /// Sets the button's starting state from the field's current text.
    /// </summary>
    public override void AfterShow()
    {
        this.OnInputTextChange();
    }

    public override void PassParams(params object[] args)
    {
        googlePlusId = args[0] as string;
    }

    #endregion

    #region ButtonStatus
    public bool IsBlackBtn
    {
        get { return _isBlackBtn; }

        set
        {
            _isBlackBtn = value;
            NotifyProperty("IsBlackBtn", value);
        }
    }

    public void OnInputTextChange()
    {
        if (inputField.text.Length > 0)
        {
            IsBlackBtn = false;
        }
        else
        {
            IsBlackBtn = true;
        }
    }
    #endregion
}
