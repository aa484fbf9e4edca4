/*
 * Tracks tutorial progress through a singleton. A stored preference flag tells whether the
 * tutorial is finished, and each log point is written once and then remembered in preferences. The
 * two timing methods share static timestamps. LogTimeDownloadTutorial sets StartTutorialTime,
 * which LogTimeFinishTutorial needs, so it must run first for the completion time to be logged.
 */
using System;
using GarveTec;
using BriteLix;
using Battle;

public class TutorialManager : Singleton<TutorialManager> {
	public static TutorialManager Instance
	{
		get
		{
			return (TutorialManager)mInstance;
		}
	}

	public static bool IsFinishTutorial
	{
		get
		{
			// When GameDefine.ACTIVE_TUTORIAL is false, the getter reports finished without
			// reading the stored flag; the setter still writes it.
			if (GameDefine.ACTIVE_TUTORIAL)
			{
				return SF.Get<UserPreferenceService>().GetBool(TUTORIAL_KEY, false);
			}
			return true;
		}
		set
		{
			SF.Get<UserPreferenceService>().SetBool(TUTORIAL_KEY, value);
		}
	}

	public const string TUTORIAL_KEY = "TUTOR";
	public static long StartDownloadTutorialTime = 0;
	public static long StartTutorialTime = 0;
	public static long EndTutorialTime = 0;

	private bool pauseDownloadThread = false;

	public bool PauseDownloadThread
	{
		get
		{
			return pauseDownloadThread;
		}

		set
		{
			pauseDownloadThread = value;
		}
	}

	public void ActionLogPoint(TutorialAction.TutorialLogPoint point, bool isAsync = false)
	{
		// The preference key is the enum member's name. A point whose flag is already set is
		// skipped entirely, including the AppsFlyer call below, and renaming a member starts a
		// fresh flag.
		bool logged = SF.Get<UserPreferenceService>().GetBool(point.ToString());
		if (!logged)
		{
			var action = new TutorialAction(point);
			action.Write();

			LANBETOLogBuilder info = new LANBETOLogBuilder();
			info.SetName("TUTORIAL");
			info.Append("tutorial_point", point.ToString());
			LANBETOLog.LogEvent(info);

			// With isAsync the flag write is handed to ThreadUtil.ForceRun instead of being done
			// inline.
			if (isAsync)
			{
				ThreadUtil.ForceRun(
					delegate
					{
						SF.Get<UserPreferenceService>().SetBool(point.ToString(), true);
					});
			}
			else
			{
				SF.Get<UserPreferenceService>().SetBool(point.ToString(), true);
			}

			if (point == TutorialAction.TutorialLogPoint.TUTORIAL_MY_PAGE)
			{
				AppsFlyerTracking.FinishTutorial();
			}
		}

	}

	public void LogTimeDownloadTutorial()
	{
		try
		{
			TutorialManager.StartTutorialTime = TimeHelper.CurrentTimeStamp();
			// Logs only when a download start was recorded and is earlier than now; for example,
			// 1000 and 1600 give 600. The subtraction runs inside the delegate, so it reads the
			// static fields at the moment the delegate runs.
			if (TutorialManager.StartDownloadTutorialTime > 0 && TutorialManager.StartDownloadTutorialTime < TutorialManager.StartTutorialTime)
			{
				ThreadUtil.ForceRunMainThread(
					delegate
					{
						long calcTimeDownloadTutorial = TutorialManager.StartTutorialTime - TutorialManager.StartDownloadTutorialTime;
						GoogleAnalyticHelper.getInstance().LogTiming(GADefine.TimingCategory.TIME_TO_DOWNLOAD_TUTORIAL_RESOURCE,
							calcTimeDownloadTutorial,
							GADefine.Format.DEFAULT_STRING_VALUE,
							GADefine.Format.DEFAULT_STRING_VALUE);
					});
			}
		}
		catch (Exception ex)
		{
			UnityEngine.Debug.LogError(ex.Message);
		}
	}

	public void LogTimeFinishTutorial()
	{
		try
		{
			TutorialManager.EndTutorialTime = TimeHelper.CurrentTimeStamp();
			if (TutorialManager.StartTutorialTime > 0 && TutorialManager.StartTutorialTime < TutorialManager.EndTutorialTime)
			{
				// Unlike the download timing, the duration is captured before the delegate is
				// queued.
				long tutorialDuration = TutorialManager.EndTutorialTime - TutorialManager.StartTutorialTime;
				ThreadUtil.ForceRunMainThread(
					delegate
					{

						GoogleAnalyticHelper.getInstance().LogTiming(GADefine.TimingCategory.TIME_TO_COMPLETE_TUTORIAL, 
							tutorialDuration, 
							GADefine.Format.DEFAULT_STRING_VALUE, 
							GADefine.Format.DEFAULT_STRING_VALUE);
					});
			}
		}
		catch (Exception ex)
		{
			UnityEngine.Debug.LogError(ex.Message);
		}
	}
}
