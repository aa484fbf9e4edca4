using UnityEngine;

/// <summary>
/// Frame rate setting (SCENE_OPTION_FPS): the choice is kept under the "DefaultFPS" preference that
/// BorderIpad reads at start (0: 24, 1: 30, 2: 48, 3: 60 frames a second) and applied at once.
/// </summary>
public class SceneOptionFPSViewModel : SceneContext
{
    private const string KEY_DEFAULT_FPS = "DefaultFPS";
    private static readonly int[] FRAME_RATES = { 24, 30, 48, 60 };
    private int _fpsIndex;

    public SceneOptionFPSViewModel()
    {
    }

    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.MENU;
        }
    }

    public int FPSIndex
    {
        get
        {
            return _fpsIndex;
        }
        set
        {
            _fpsIndex = value;
            NotifyProperty("FPSIndex", value);
        }
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
        FPSIndex = PlayerPrefs.GetInt(KEY_DEFAULT_FPS, 3);
    }

    public void OnSelectFPS(int index)
    {
        if (index < 0 || index >= FRAME_RATES.Length)
        {
            return;
        }
        FPSIndex = index;
        PlayerPrefs.SetInt(KEY_DEFAULT_FPS, index);
        PlayerPrefs.Save();
        Application.targetFrameRate = FRAME_RATES[index];
    }
}
