/*
 * Shows a menu screen after a successful backup. It displays the customer ID and Google email
 * passed in, removes the sign-in screen from scene history once shown, and goes back when done is
 * pressed.
 */
using UInput = UnityEngine.Input;
using UnityEngine;

[SerializeField]
public class SceneMenuBackupDataCompleteViewModel : SceneContext
{
    private string _customerID;
    private string _googlePlusEmail;

    public SceneMenuBackupDataCompleteViewModel()
    {
       
    }

    public string CustomerID
    {
        get
        {
            return _customerID;
        }
        set
        {
            _customerID = value;
            NotifyProperty("CustomerID", value);
        }
    }

    public string GooglePlusEmail
    {
        get
        {
            return _googlePlusEmail;
        }
        set
        {
            _googlePlusEmail = value;
            NotifyProperty("GooglePlusEmail", value);
        }
    }

    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.MENU;
        }
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        // Both fields are set only when two or more arguments arrive. The first is the customer ID
        // and the second the email, the same order the confirm-login screen uses when it switches
        // here.
        if (args != null && args.Length > 1)
        {
            CustomerID = (string)args[0];
            GooglePlusEmail = (string)args[1];
        }
    }

    public override void AfterShow()
    {
        base.AfterShow();
        // With the confirm-login scene removed from history, going back from here does not land on
        // the sign-in screen.
        SceneManager.Instance.RemoveContextFromHistory(ContextEnum.SCENE_MENU_BACKUP_CONFIRM_LOGIN);
    }

    public void OnDoneClick()
    {
        SceneManager.Instance.SwitchBackState();
    }
}
