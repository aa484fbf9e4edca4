/*
 * Shows the title screen, logging it and hiding the status bar.
 */
using UnityEngine;
using UnityEngine.UI;

public class TitleRealScene : BaseRealScene
{
    public override void PassParams(params object[] args)
	{
	}

    protected override void Awake()
	{
		base.Awake();
        GoogleAnalyticHelper.getInstance().LogScreen(RealSceneDefine.TITLE.ToUpper());
		StatusBarBinding.HideStatusBar(false);

		SceneManager.Instance.IsInSwitchSceneProcess = false;

		// For example, a 1080x2160 screen gives 0.5, below 0.53, so the scaler matches width and
		// the wide-screen flag is set.
		if (((float)Screen.width / (float)Screen.height) < 0.53f)
		{
			Scaler.matchWidthOrHeight = 0.0f;
			GameUtil.bIsIphoneX_Resolution = true;
		}
	}
}
