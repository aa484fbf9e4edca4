/*
 * Pause dialog that stops the game's time scale while shown and restores it after hiding, logging
 * Time.timeScale each time; OK reports 0.
 */
using System.Collections.Generic;
using UnityEngine;

[BasicView]
public class DialogTSPauseGameViewModel : DialogTimeScaleContext
{
	public override bool IsCache
	{
		get
		{
			return base.IsCache;
		}
	}

	public override bool IsReadyHide
	{
		get
		{
			// Logs an empty message every time readiness to hide is queried.
			Logger.LogMe(string.Empty);
			return base.IsReadyHide;
		}
	}

	public override bool IsReadyShow
	{
		get
		{
			return base.IsReadyShow;
		}
	}

	public void OnClickOK()
	{
		DialogCallBack(0);
	}

	public override void PassParams(params object[] args)
	{
		base.PassParams(args);
		Status = ContextStatus.HIDE;
	}

	public override void BeforeShow()
	{
		base.BeforeShow();
		// Paired with AfterHide; if the dialog never reaches AfterHide, the game stays paused.
		SceneManager.Instance.TimeScale(false);
		Logger.Log("Time scale", Time.timeScale.ToString());
	}

	public override void AfterShow()
	{
		base.AfterShow();
	}

	public override void BeforeHide()
	{
		base.BeforeHide();
	}

	public override void AfterHide()
	{
		base.AfterHide();
		SceneManager.Instance.TimeScale(true);
		Logger.Log("Time scale", Time.timeScale.ToString());
	}

	public override void BeforeUnLoad()
	{
		base.BeforeUnLoad();
	}

	public override void AfterUnload()
	{
		base.AfterUnload();
	}

	public override List<ContextEnum> HideModules()
	{
		return base.HideModules();
	}
}
