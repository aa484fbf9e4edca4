/*
 * Asks the purchase getpayload endpoint for a payload for one product by sending its id as
 * product_id. It retries on failure and returns body.payload as a string.
 */
using System.Collections.Generic;

public class APIGetPayLoad : APIBase<string> {
	private const string API_URL = "{0}/api/purchase/getpayload";
	
	public APIGetPayLoad(string productId) {
		Body.Add ("product_id", productId);
	}

	public override bool IsRetry() {
		return true;
	}

	public override bool IsGUI() {
		return true;
	}

	public override string GetUrl() {
		return string.Format(API_URL, SettingHelper.SERVER_URL);
	}

	public override Dictionary<string, string> GetHeader(){
		return HeaderHelper.AfterLogin ();
	}

	public override string PreProcess(Dictionary<string, object> dict) {
		Dictionary<string, object> body = JsonParser.GetDict(dict, "body", null);
		// Falls back to an empty string when the body carries no payload, so callers can test for
		// "" rather than null.
		var payload = JsonParser.GetString(body, "payload", string.Empty);
		return payload;
	}

}
