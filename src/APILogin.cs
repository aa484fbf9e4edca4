/*
 * Logs in against the URL from SettingHelper.LoginApi, using before-login headers and retry. The
 * "body" dictionary of the server reply is returned to the caller.
 */
using System.Collections.Generic;

public class APILogin : APIBase<Dictionary<string, object>> {
	public APILogin(){

	}

	public override bool IsRetry() {
		return true;
	}

	public override bool IsGUI() {
		return true;
	}

	public override string GetUrl() {
		return SettingHelper.LoginApi ();
	}

	public override Dictionary<string, string> GetHeader(){
		return HeaderHelper.BeforeLogin ();
	}

	public override Dictionary<string, object> PreProcess(Dictionary<string, object> dict) {
		return JsonParser.GetDict (dict, "body", null);
	}
}
