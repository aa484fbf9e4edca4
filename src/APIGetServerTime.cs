/*
 * Calls the URL from SettingHelper.GetServerTimeApi with retry and after-login headers, with the
 * AddApiID hook off. The whole reply is re-serialised to a JSON string by MiniJSON.
 */
using System.Collections.Generic;

public class APIGetServerTime : APIBase<string> {

	public APIGetServerTime () {
	}

	public override bool IsRetry() {
		return true;
	}

	public override bool IsGUI() {
		return true;
	}

	public override string GetUrl() {
		return SettingHelper.GetServerTimeApi ();
	}

	public override Dictionary<string, string> GetHeader(){
		return HeaderHelper.AfterLogin ();
	}

	public override string PreProcess(Dictionary<string, object> dict) {
		return MiniJSON.Json.Serialize (dict);
	}

	public override bool AddApiID(){
		return false;
	}
}
