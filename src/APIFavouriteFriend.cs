/*
 * Calls the friend favorite endpoint with after-login headers and retry off. Unlike requests that
 * unwrap "body", PreProcess hands back the entire response dictionary, leaving callers to read
 * whatever fields they need.
 */
using System.Collections.Generic;

public class APIFavouriteFriend : APIBase<Dictionary<string, object>> {
	public const string API_REQUEST_FAVOURITE_FRIEND = "{0}/api/friend/favorite";

	public APIFavouriteFriend() {
	}

	public override bool IsRetry() {
		return false;
	}

	public override bool IsGUI() {
		return true;
	}

	public override string GetUrl() {
		return string.Format(API_REQUEST_FAVOURITE_FRIEND, SettingHelper.SERVER_URL);
	}

	public override Dictionary<string, string> GetHeader(){
		return HeaderHelper.AfterLogin ();
	}

	public override Dictionary<string, object> PreProcess(Dictionary<string, object> dict) {
		return dict;
	}

}
