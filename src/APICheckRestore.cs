/*
 * Posts {"user_id": id} to the URL from SettingHelper.CheckRestoreApi with retry and after-login
 * headers. The response body is not inspected, and an empty string is returned.
 */
using System.Collections.Generic;

public class APICheckRestore : APIBase<string> {

	public APICheckRestore(string user_id){
		Body = new Dictionary<string, object> {
			{"user_id", user_id}
		};
	}

	public override bool IsRetry() {
		return true;
	}

	public override bool IsGUI() {
		return true;
	}

	public override string GetUrl() {
		return SettingHelper.CheckRestoreApi();
	}

	public override Dictionary<string, string> GetHeader(){
		return HeaderHelper.AfterLogin ();
	}

	public override string PreProcess(Dictionary<string, object> dict) {

		return string.Empty;
	}
}
