/// <summary>
/// Low-stamina intro dialog that shows a configured image, closes with result 0, or switches to the
/// team select scene for everyone. When hidden, it stores false under the NOT_SHOW_INTRO_STAMINA
/// preference.
/// </summary>
public class DialogIntroLowStaminaViewModel : DialogContext
{
    string _imageId = string.Empty;
    #region Binding Property

    public string ImageId
    {
        get { return _imageId; }
        set
        {
            _imageId = value;
            NotifyProperty("ImageId", value);
        }
    }
    
    #endregion

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);

        // The image id comes from app settings on every PassParams, not from the arguments.
        ImageId = SF.Get<MasterAppSettingService>().GetConfig<AppData.CommonResource>().ImageLowStamina;
    }

    public void OnCloseDialog()
    {
        DialogCallBack(0);
    }

    public void SwitchToMultiGuest()
    {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_SELECT_TEAM_MULTI, MultiType.EVERYONE);
    }

    public override void AfterHide()
    {
        base.AfterHide();

        // Runs on every hide, however the dialog was closed.
        SF.Get<UserPreferenceService>().SetBool(GameDefine.NOT_SHOW_INTRO_STAMINA, false);
    }
}
