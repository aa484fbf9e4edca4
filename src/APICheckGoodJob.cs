/*
 * Asks the goodjob has_voted endpoint, without retry and with after-login headers. It returns the
 * whole response dictionary rather than its "body" entry, so callers must look inside it
 * themselves.
 */
using System.Collections.Generic;

public class APICheckGoodJob : APIBase<Dictionary<string, object>> {
	public const string API_CHECK_GOOD_JOB = "{0}/api/goodjob/has_voted";

	public APICheckGoodJob() {
	}

	public override bool IsRetry() {
		return false;
	}

	public override bool IsGUI() {
		return true;
	}

	public override string GetUrl() {
		return string.Format(API_CHECK_GOOD_JOB, SettingHelper.SERVER_URL);
	}

	public override Dictionary<string, string> GetHeader(){
		return HeaderHelper.AfterLogin ();
	}

	public override Dictionary<string, object> PreProcess(Dictionary<string, object> dict) {
		return dict;
	}

}
