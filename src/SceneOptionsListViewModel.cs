using UnityEngine;

/// <summary>
/// The settings list (SCENE_OPTION_MENU_LIST) opened from the menu: each entry opens one option
/// screen, and the chart toggle is kept in the stored UserOption.
/// </summary>
public class SceneOptionsListViewModel : SceneContext
{
    private AppData.UserOption uOption;
    private bool _isShowChart;

    public SceneOptionsListViewModel()
    {
    }

    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.MENU;
        }
    }

    public bool IsShowChart
    {
        get
        {
            return _isShowChart;
        }
        set
        {
            _isShowChart = value;
            NotifyProperty("IsShowChart", value);
        }
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
        uOption = SF.Get<UserOptionService>().GetUserOption();
        IsShowChart = uOption.IsShowChart;
    }

    public void OnClickSound()
    {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_OPTION_SOUND);
    }

    public void OnClickNotify()
    {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_OPTION_NOTIFY);
    }

    public void OnClickFPS()
    {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_OPTION_FPS);
    }

    public override void AfterHide()
    {
        base.AfterHide();
        // Saved only when the toggle really changed, as the guild setting screen does.
        if (uOption != null && IsShowChart != uOption.IsShowChart)
        {
            uOption.IsShowChart = IsShowChart;
            SF.Get<UserOptionService>().SaveUserOption(uOption);
        }
    }
}
