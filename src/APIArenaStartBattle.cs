/*
 * Asks the server to start an arena battle as a logged-in JSON POST. Errors go to OnErrorGUI,
 * because IsGUI is true, and OnComplete receives only the "body" object of the reply.
 */
using System.Collections.Generic;

public class APIArenaStartBattle : APIBase<Dictionary<string, object>>
{
  public const string API_URL = "{0}/api/arena/start_battle";
	
	public APIArenaStartBattle ()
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
