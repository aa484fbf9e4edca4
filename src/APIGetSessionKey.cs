/*
 * Calls the URL from SettingHelper.GetSessionKeyApi with retry and after-login headers. It returns
 * the "sessionKey" string inside the reply's body, or an empty string when that key is missing.
 */
using System.Collections.Generic;

public class APIGetSessionKey : APIBase<string> {

	public APIGetSessionKey () {
	}

	public override bool IsRetry() {
		return true;
	}

	public override bool IsGUI() {
		return true;
	}

	public override string GetUrl() {
		return SettingHelper.GetSessionKeyApi ();
	}

	public override Dictionary<string, string> GetHeader(){
		return HeaderHelper.AfterLogin ();
	}

	public override string PreProcess(Dictionary<string, object> dict) {
		Dictionary<string, object> body = JsonParser.GetDict (dict, "body", null);
		return JsonParser.GetString(body, "sessionKey", string.Empty);
	}
}
