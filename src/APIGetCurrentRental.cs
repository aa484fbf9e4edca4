	/*
	 * Calls the rental get_current_rental endpoint under SERVER_URL with after-login headers and
	 * no retry. The full response dictionary is returned unmodified rather than just its "body"
	 * entry.
	 */
	using System.Collections.Generic;

	public class APIGetCurrentRental : APIBase<Dictionary<string, object>> {
		public const string API_GET_CURRENT_RENTAL = "{0}/api/rental/get_current_rental";

		public APIGetCurrentRental() {
		}

		public override bool IsRetry() {
			return false;
		}

		public override bool IsGUI() {
			return true;
		}

		public override string GetUrl() {
			return string.Format(API_GET_CURRENT_RENTAL, SettingHelper.SERVER_URL);
		}

		public override Dictionary<string, string> GetHeader(){
			return HeaderHelper.AfterLogin ();
		}

		public override Dictionary<string, object> PreProcess(Dictionary<string, object> dict) {
			return dict;
		}
	}
