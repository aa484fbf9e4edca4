/*
 * Fetches the gachimode list_ranking endpoint from SERVER_URL with after-login headers and no
 * retry. The reply is narrowed to its "body" dictionary, with null given to JsonParser.GetDict as
 * the fallback.
 */
using System.Collections.Generic;

public class APIGachiRanking : APIBase<Dictionary<string, object>> {
	public const string API_GACHI_RANKING = "{0}/api/gachimode/list_ranking";

	public APIGachiRanking() {
	}

	public override bool IsRetry() {
		return false;
	}

	public override bool IsGUI() {
		return true;
	}

	public override string GetUrl() {
		return string.Format(API_GACHI_RANKING, SettingHelper.SERVER_URL);
	}

	public override Dictionary<string, string> GetHeader(){
		return HeaderHelper.AfterLogin ();
	}

	public override Dictionary<string, object> PreProcess(Dictionary<string, object> dict) {
		return JsonParser.GetDict (dict, "body", null);
	}

}
