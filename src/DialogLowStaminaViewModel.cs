/*
 * Low-stamina dialog: Yes returns 0, Cancel returns 1, and the multi option switches to the team
 * select scene.
 */
using Foundation.Databinding.View;

public class DialogLowStaminaViewModel : DialogContext
{
    #region Binding Property

    #endregion

    public void OnYesBtnClick()
    {
        DialogCallBack(0);
    }

    public void OnSwitchToMultiGuestClick()
    {
        // Changes the scene directly, without a dialog callback.
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_SELECT_TEAM_MULTI, MultiType.EVERYONE);
    }

    public void OnCancelClick()
    {
        DialogCallBack(1);
    }
}
