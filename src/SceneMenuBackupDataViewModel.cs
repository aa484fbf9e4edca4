/*
 * Serves as the backup entry menu. The help button opens the note screen with a server help-page
 * URL, and the confirm button moves to the Google sign-in step with its message.
 */
using UInput = UnityEngine.Input;
using UnityEngine;

[SerializeField]
public class SceneMenuBackupDataViewModel : SceneContext
{
    private static readonly int HELP_PAGE_ID = 2;
    public SceneMenuBackupDataViewModel()
    {
    }

    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.MENU;
        }
    }

    public void OnClickButtonHelp()
    {
        // Example: with HELP_PAGE_ID 2, the URL is SERVER_URL, then "/web/page?id=2&", then the
        // WebParam string.
        string url = string.Format("{0}/web/page?id={1}&{2}", SettingHelper.SERVER_URL, HELP_PAGE_ID, SettingHelper.WebParam());
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_MENU_BACKUP_NOTE,url);        
    }

    public void OnClickButtonConfirm()
    {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_MENU_BACKUP_CONFIRM_LOGIN, GameDefine.BACKUP_DATA_CONFIRM_LOGIN);
       
    }
}
