/*
 * Sends a new nickname, wrapped by ParameterHelper.ChangeNicknameParams as the single "nickname"
 * field, to the change-nickname endpoint with after-login headers and retry enabled.
 */
using System.Collections.Generic;

public class APIChangeNickName : APIBase<string> {

	public APIChangeNickName (string nickname) {
		Body = ParameterHelper.ChangeNicknameParams (nickname);
	}

	public override bool IsRetry() {
		return true;
	}

	public override bool IsGUI() {
		return true;
	}

	public override string GetUrl() {
		return SettingHelper.ChangeNicknameApi ();
	}

	public override Dictionary<string, string> GetHeader(){
		return HeaderHelper.AfterLogin ();
	}

	/// <summary>
	/// The reply's content is not read, so callers only learn that the request completed and always
	/// get an empty string.
	/// </summary>
	public override string PreProcess(Dictionary<string, object> dict) {
		return "";
	}
}
