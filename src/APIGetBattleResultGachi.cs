/*
 * Fetches the gachimode get_battle_result endpoint with after-login headers and retry off.
 * PreProcess returns the complete response dictionary instead of unwrapping "body", so callers
 * receive every top-level field.
 */
using System.Collections.Generic;

public class APIGetBattleResultGachi : APIBase<Dictionary<string, object>> {
	public const string API_GET_BATTLE_RESULT_GACHI = "{0}/api/gachimode/get_battle_result";

	public APIGetBattleResultGachi() {
	}

	public override bool IsRetry() {
		return false;
	}

	public override bool IsGUI() {
		return true;
	}

	public override string GetUrl() {
		return string.Format(API_GET_BATTLE_RESULT_GACHI, SettingHelper.SERVER_URL);
	}

	public override Dictionary<string, string> GetHeader(){
		return HeaderHelper.AfterLogin ();
	}

	public override Dictionary<string, object> PreProcess(Dictionary<string, object> dict) {
		return dict;
	}

}
