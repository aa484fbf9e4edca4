/*
 * Sends a backup-data request to the URL from SettingHelper.BackupDataApi. It uses its own timeout
 * setting instead of the general API timeout and reports errors to OnErrorGUI.
 */
using System.Collections.Generic;

public class APIBackupData : APIBase<Dictionary<string, object>>
{
	public APIBackupData ()
	{
	}

	public override float GetTimeOut()
	{
		return AppData.GameSetting.ApiBackupTimeout();
	}

	public override bool IsRetry ()
	{
		return false;
	}

	public override bool IsGUI ()
	{
		return true;
	}

	public override string GetUrl ()
	{
		return SettingHelper.BackupDataApi ();
	}

	public override Dictionary<string, string> GetHeader()
	{
		return HeaderHelper.AfterLogin();
	}

	public override Dictionary<string, object> PreProcess (Dictionary<string, object> dict)
	{
		// Unlike the arena calls, this passes the whole reply to OnComplete, including "status",
		// not just "body".
		return dict;
	}
}
