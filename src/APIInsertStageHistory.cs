/*
 * Sends to the quest insertstagehistory endpoint under SERVER_URL with after-login headers and
 * retry off. The reply is narrowed to its "body" dictionary, with null as the fallback given to
 * JsonParser.
 */
using System.Collections.Generic;

public class APIInsertStageHistory : APIBase<Dictionary<string, object>> {
	public const string API_INSERT_STAGE_HISTORY = "{0}/api/quest/insertstagehistory";

	public APIInsertStageHistory() {
	}

	public override bool IsRetry() {
		return false;
	}

	public override bool IsGUI() {
		return true;
	}

	public override string GetUrl() {
		return string.Format(API_INSERT_STAGE_HISTORY, SettingHelper.SERVER_URL);
	}

	public override Dictionary<string, string> GetHeader(){
		return HeaderHelper.AfterLogin ();
	}

	public override Dictionary<string, object> PreProcess(Dictionary<string, object> dict) {
		return JsonParser.GetDict (dict, "body", null);
	}

}
