/*
 * Issues a GET to the tools test_command_result endpoint and builds its query string from the
 * public query field. It is not retried, and only the "body" dictionary of the reply is returned.
 */
using System.Collections.Generic;

public class APICheatTestUnhandleError : APIBase<Dictionary<string, object>> {
	public const string API_URL = "{0}/api/tools/test_command_result";
	/// <summary>
	/// Read when GetUrl builds the URL and appended after "?" as written, with no escaping; left
	/// empty, the URL ends in a bare "?".
	/// </summary>
	public string query = string.Empty;

	public APICheatTestUnhandleError() {
		apiType = API_TYPE.API_TYPE_GET;
	}

	public override bool IsRetry() {
		return false;
	}

	public override bool IsGUI() {
		return true;
	}

	public override string GetUrl() {
		return string.Format(API_URL, SettingHelper.SERVER_URL) + "?" + query;
	}

	public override Dictionary<string, string> GetHeader(){
		return HeaderHelper.AfterLogin ();
	}

	public override Dictionary<string, object> PreProcess(Dictionary<string, object> dict) {
		return JsonParser.GetDict (dict, "body", null);
	}

}
