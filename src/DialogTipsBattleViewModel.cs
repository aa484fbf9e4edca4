/*
 * Battle tip dialog shown over the game-over screen. Tapping closes it with 0 once the battle end
 * animation is done, unless a retry is available. When a retry is available, the retry button
 * faded in by ShowButtonRetry or the finish action forwards to AniGameOver and closes with 1.
 */
using UnityEngine;

public class DialogTipsBattleViewModel : DialogContext
{
	private AppData.MasterTip _masterTip;

	public GameObject Retry;

	public CanvasGroup CanvasGroup;

	public AppData.MasterTip masterTip
	{
		get
		{
			return _masterTip;
		}
		set
		{
			_masterTip = value;
			NotifyProperty("masterTip", value);
		}
	}

	public override void PassParams(params object[] args)
	{
		base.PassParams(args);
		// A wrong-typed argument gives a null tip rather than throwing.
		masterTip = args[0] as AppData.MasterTip;
	}

	public void OnTapScreen()
	{
		if (Ref.Battle().mapping.battleViewModel.IsEndAnim)
		{
			AniGameOver aniGameOver = Object.FindObjectOfType<AniGameOver>();
			// Closes only when no AniGameOver is in the scene or no retry is available; otherwise
			// the tap is ignored.
			if (!(aniGameOver != null) || !CheckGameOverHaveRetry.CheckHaveRetry())
			{
				DialogCallBack(0);
			}
		}
	}

	public void UpdateAlpha(float val)
	{
		if (CanvasGroup != null)
		{
			CanvasGroup.alpha = val;
		}
	}

	public void ShowButtonRetry()
	{
		if (!(Retry != null) || !(CanvasGroup != null) || !CheckGameOverHaveRetry.CheckHaveRetry())
		{
			return;
		}
		// Fades the whole canvas group from 0 to 1 over 0.25s while the button turns on.
		LeanTween.value(base.gameObject, 0f, 1f, 0.25f).setOnUpdate(UpdateAlpha);
		Retry.SetActive(true);
	}

	public void OnClickRetry()
	{
		AniGameOver aniGameOver = Object.FindObjectOfType<AniGameOver>();
		if (aniGameOver != null && CheckGameOverHaveRetry.CheckHaveRetry())
		{
			aniGameOver.OnClickRetry();
		}
		// Reports 1 even when nothing was forwarded to AniGameOver.
		DialogCallBack(1);
	}

	public void OnFinishQuest()
	{
		AniGameOver aniGameOver = Object.FindObjectOfType<AniGameOver>();
		if (aniGameOver != null && CheckGameOverHaveRetry.CheckHaveRetry())
		{
			aniGameOver.OnFinishQuest();
		}
		DialogCallBack(1);
	}
}
