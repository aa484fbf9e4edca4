/*
 * Fetches the offline arena ranking list through the base's logged-in JSON POST flow and passes
 * OnComplete only the reply's "body" object. IsRetry false means a lost connection or timeout is
 * not sent again automatically.
 */
using System.Collections.Generic;

public class APIArenaRankingOffline : APIBase<Dictionary<string, object>>
{
  public const string API_URL = "{0}/api/arena/get_ranking_list_offline";
	
	public APIArenaRankingOffline ()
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
