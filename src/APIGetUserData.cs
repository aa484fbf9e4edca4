/*
 * Fetches user data from the URL given by SettingHelper.GetUserData, retrying on failure and
 * sending after-login headers. The reply's "body" dictionary is returned.
 */
using System.Collections.Generic;

public class APIGetUserData : APIBase<Dictionary<string, object>> {
	public APIGetUserData () {
	}

	public override bool IsRetry() {
		return true;
	}

	public override bool IsGUI() {
		return true;
	}

	public override string GetUrl() {
		return SettingHelper.GetUserData ();
	}

	public override Dictionary<string, string> GetHeader(){
		return HeaderHelper.AfterLogin ();
	}

	public override Dictionary<string, object> PreProcess(Dictionary<string, object> dict) {
		return JsonParser.GetDict (dict, "body", null);
	}
}
