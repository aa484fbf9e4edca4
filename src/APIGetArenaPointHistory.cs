/*
 * Requests the arena get_arena_point_history endpoint at SERVER_URL with after-login headers, no
 * retry, and returns the "body" dictionary of the reply, null being the fallback passed to
 * JsonParser.
 */
using System.Collections.Generic;

public class APIGetArenaPointHistory : APIBase<Dictionary<string, object>> {
	public const string API_URL = "{0}/api/arena/get_arena_point_history";

	public APIGetArenaPointHistory() {
	}

	public override bool IsRetry() {
		return false;
	}

	public override bool IsGUI() {
		return true;
	}

	public override string GetUrl() {
		return string.Format(API_URL, SettingHelper.SERVER_URL);
	}

	public override Dictionary<string, string> GetHeader(){
		return HeaderHelper.AfterLogin ();
	}

	public override Dictionary<string, object> PreProcess(Dictionary<string, object> dict) {
		return JsonParser.GetDict (dict, "body", null);
	}

}
