/*
 * Checks status using BeforeCheckStatus headers instead of the after-login set used by most
 * requests here, and turns off both the AddApiID and IsEncrypt hooks. It retries and returns the
 * reply's "body" dictionary.
 */
using System.Collections.Generic;

public class APICheckStatus : APIBase<Dictionary<string, object>> {
	public APICheckStatus(){
	}

	public override bool IsRetry() {
		return true;
	}

	public override bool IsGUI() {
		return true;
	}

	public override bool AddApiID(){
		return false;
	}

	public override bool IsEncrypt() {
		return false;
	}

	public override string GetUrl() {
		return SettingHelper.CheckStatus();
	}

	public override Dictionary<string, string> GetHeader(){
		return HeaderHelper.BeforeCheckStatus ();
	}

	public override Dictionary<string, object> PreProcess(Dictionary<string, object> dict) {
		return JsonParser.GetDict (dict, "body", null);
	}
}
