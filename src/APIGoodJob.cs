/*
 * Calls the goodjob go endpoint with after-login headers and no retry. PreProcess passes back the
 * entire response dictionary, not just its "body" entry, for callers to inspect.
 */
using System.Collections.Generic;

public class APIGoodJob : APIBase<Dictionary<string, object>> {
	public const string API_REQUEST_GOOD_JOB = "{0}/api/goodjob/go";

	public APIGoodJob() {
	}

	public override bool IsRetry() {
		return false;
	}

	public override bool IsGUI() {
		return true;
	}

	public override string GetUrl() {
		return string.Format(API_REQUEST_GOOD_JOB, SettingHelper.SERVER_URL);
	}

	public override Dictionary<string, string> GetHeader(){
		return HeaderHelper.AfterLogin ();
	}

	public override Dictionary<string, object> PreProcess(Dictionary<string, object> dict) {
		return dict;
	}

}
