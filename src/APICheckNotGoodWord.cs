/*
 * Sends a request to the notgoodword check endpoint with after-login headers and no retry. It
 * returns the reply's "body" dictionary, passing null to JsonParser.GetDict as the fallback value.
 */
using System.Collections.Generic;

public class APICheckNotGoodWord : APIBase<Dictionary<string, object>> {
	public const string API_REQUEST_VENTURER = "{0}/api/check/notgoodword";

	public APICheckNotGoodWord() {
	}

	public override bool IsRetry() {
		return false;
	}

	public override bool IsGUI() {
		return true;
	}

	public override string GetUrl() {
		return string.Format(API_REQUEST_VENTURER, SettingHelper.SERVER_URL);
	}

	public override Dictionary<string, string> GetHeader(){
		return HeaderHelper.AfterLogin ();
	}

	public override Dictionary<string, object> PreProcess(Dictionary<string, object> dict) {
		return JsonParser.GetDict (dict, "body", null);
	}

}
