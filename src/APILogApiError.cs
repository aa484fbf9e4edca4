/*
 * Reports a failed API call to the error-log endpoint as an unencrypted GET, using before-login
 * headers and retry. Its query string is built once in the constructor from the user code and
 * error details, and the reply is ignored by returning 0.
 */
using System.Collections.Generic;

public class APILogApiError: APIBase<long> {

	private string query;
	
	public APILogApiError(string api, int errorCode, string scene, string error) {
		apiType = API_TYPE.API_TYPE_GET;

		// The user code and error fields are captured here, so the query reflects the values
		// current when the report object is created, not when it is sent.
		string userId = SF.Get<UserAccountService>().GetUserCode();
		query = ParameterHelper.LogApiErrorParams(userId, api, errorCode, scene, error);
	}

	public override bool IsRetry() {
		return true;
	}

	public override bool IsEncrypt() {
		return false;
	}

	public override bool IsGUI() {
		return true;
	}

	public override string GetUrl() {
		return SettingHelper.LogRequestErrorApi() + "?" + query;
	}

	public override Dictionary<string, string> GetHeader(){
		return HeaderHelper.BeforeLogin ();
	}

	public override long PreProcess(Dictionary<string, object> dict) {
		return 0;
	}
}
