/*
 * Requests the gachimode get_reward endpoint with after-login headers and without retry.
 * PreProcess extracts and returns only the "body" dictionary of the server reply, using null as
 * the fallback value.
 */
using System.Collections.Generic;

public class APIGachiReward : APIBase<Dictionary<string, object>> {
	public const string API_GACHI_REWARD = "{0}/api/gachimode/get_reward";

	public APIGachiReward() {
	}

	public override bool IsRetry() {
		return false;
	}

	public override bool IsGUI() {
		return true;
	}

	public override string GetUrl() {
		return string.Format(API_GACHI_REWARD, SettingHelper.SERVER_URL);
	}

	public override Dictionary<string, string> GetHeader(){
		return HeaderHelper.AfterLogin ();
	}

	public override Dictionary<string, object> PreProcess(Dictionary<string, object> dict) {
		return JsonParser.GetDict (dict, "body", null);
	}

}
