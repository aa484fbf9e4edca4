/*
 * Posts a dictionary supplied by the caller as-is to SERVER_URL plus the goodjob cheat path, using
 * after-login headers and retry. PreProcess discards whatever the server returns and yields
 * string.Empty.
 */
using System.Collections.Generic;

public class APICheatGoodJob : APIBase<string> {

	public const string API_URL = "{0}/api/goodjob/cheat";

	public APICheatGoodJob (Dictionary<string, object> msg) {
		Body = msg;
	}

	public override bool IsRetry() {
		return true;
	}

	public override bool IsGUI() {
		return true;
	}

	public override string GetUrl() {
		return string.Format (API_URL, SettingHelper.SERVER_URL);	
	}

	public override Dictionary<string, string> GetHeader(){
		return HeaderHelper.AfterLogin ();
	}

	public override string PreProcess(Dictionary<string, object> dict) {
		return string.Empty;
	}
}
