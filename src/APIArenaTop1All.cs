/*
 * Calls the arena get_top1_all_season endpoint as a logged-in JSON POST and hands OnComplete only
 * the reply's "body" object. A lost connection or timeout is not resent automatically.
 */
using System.Collections.Generic;

public class APIArenaTop1All : APIBase<Dictionary<string, object>>
{
  public const string API_URL = "{0}/api/arena/get_top1_all_season";
	
	public APIArenaTop1All ()
	{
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
		return string.Format(API_URL, SettingHelper.SERVER_URL);
	}
	
	public override Dictionary<string, string> GetHeader()
	{
		return HeaderHelper.AfterLogin ();
	}
	
	public override Dictionary<string, object> PreProcess (Dictionary<string, object> dict)
	{
		return JsonParser.GetDict (dict, "body");
	}
}
