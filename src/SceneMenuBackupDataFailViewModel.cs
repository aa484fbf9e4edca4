/*
 * Shows a menu screen saying the backup failed. It displays the message from the first parameter,
 * removes the Google sign-in screen from scene history once shown, and goes back when done is
 * pressed.
 */
using UInput = UnityEngine.Input;
using UnityEngine;

[SerializeField]
public class SceneMenuBackupDataFailViewModel : SceneContext
{
    private string _message;

    public SceneMenuBackupDataFailViewModel()
    {
        
    }

    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.MENU;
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

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        if (args != null && args.Length > 0)
        {
            Message = (string)args[0];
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
