/*
 * Sets up the sync scene: Awake starts logging, adjusts scaling, logs analytics, and clears the
 * scene-switch flag. OnDestroy resets the retry flag and tutorial image.
 */
using GarveTec;

public class SyncRealScene : BaseRealScene
{
	public override void PassParams(params object[] args)
	{
		base.PassParams(args);
	}

	protected override void Awake()
	{
		base.Awake();
		LANBETOLog.InitLogInstance();
		if (GameUtil.bIsIphoneX_Resolution)
		{
			// A value of 0 makes the canvas scale by width only.
			base.Scaler.matchWidthOrHeight = 0f;
		}
		GoogleAnalyticHelper.getInstance().LogScreen(RealSceneDefine.SYNC.ToUpper());
		SceneManager.Instance.IsInSwitchSceneProcess = false;
	}

	public override void OnDestroy()
	{
		GUIAsyncController.IsPendingRetryInSync = false;
		base.OnDestroy();
		StreamingTextureManager.Instance.ClearTutorialImage();
	}
}
