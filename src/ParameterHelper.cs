/*
 * Builds the request payloads used by the API classes. Most methods return a fresh string-keyed
 * dictionary of fields, and LogApiErrorParams flattens its fields into a URL query string through
 * QueryGetString. Three vendor ids are read into static fields before first use and copied into
 * the register, login, restore and error-log payloads; calling Init again rereads them. Device
 * identifiers from UserDataManager, and three checks plus gMA from AndroidInterface, are read
 * fresh on every call.
 */
#define LOGGER
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

public class ParameterHelper {
	/// <summary>
	/// A static cache shared by every payload method that holds the values read by the most recent
	/// Init.
	/// </summary>
	private static string vendorId;
	private static string lastVendorId;
	private static string currentVendorId;

	/// <summary>
	/// Runs Init before any static member is first used, so the vendor id fields are filled before
	/// any payload is built.
	/// </summary>
	static ParameterHelper() {
		Init ();
	}

	public static void Init() {
		// Appends the current stack trace, so the log shows which caller triggered each
		// initialisation.
		Logger.Log ("Init ParameterHelper" + System.Environment.StackTrace);
		//CRArenaの対戦中に、アプリバックグラウンド⇒フォアグラウンドに戻ったときに、
		//SwrveSDKのダウンロードが実行されて、vender.systemのnullが出て、アプリが落ちる不具合の応急。
		vendorId = VendorIdHelper.GetVendorIdFromKeychain ();
		// Together with the keychain value above, the database value and the current value are
		// kept apart and sent as vendor_id, last_vendor_id and current_vendor_id.
		lastVendorId = VendorIdHelper.GetVendorIdFromDb ();
		currentVendorId = VendorIdHelper.GetVendorId ();
	}

	/// <summary>
	/// The registration payload holds the vendor ids, device ids, nickname, stored user key, three
	/// AndroidInterface checks, the gMA value and the MAC address. Each key is added once, so
	/// Dictionary.Add will not hit a duplicate key.
	/// </summary>
	public static Dictionary<string, object> RegisterParams(string nickName){
		Dictionary<string, object> obj = new Dictionary<string, object> ();
		obj.Add ("vendor_id", vendorId);
		obj.Add ("last_vendor_id", lastVendorId);
		obj.Add ("current_vendor_id", currentVendorId);
		obj.Add ("android_id", UserDataManager.Instance.GetAndroidId());
		obj.Add ("imei", UserDataManager.Instance.GetImei());
		obj.Add ("serial_number", UserDataManager.Instance.GetSerialNo());
		obj.Add ("nickname", nickName);
		obj.Add ("user_key", StorageManager.getUserKey ());
		bool isContainRT = AndroidInterface.Instance.IsContainRT ();
		bool isExistRF = AndroidInterface.Instance.IsExistRF ();
		bool canExecRC = AndroidInterface.Instance.CanExecRC ();
		// bool.ToString sends each check as the string "True" or "False", not as a typed boolean.
		obj.Add ("contain_root_tag", isContainRT.ToString ());
		obj.Add ("exist_root_folder", isExistRF.ToString ());
		obj.Add ("exec_root_command", canExecRC.ToString ());
		obj.Add ("apk_md5", AndroidInterface.Instance.gMA ());
		obj.Add ("mac_address", UserDataManager.Instance.GetMacAddress());
		return obj;
	}

	/// <summary>
	/// The login payload carries the same device and vendor fields as registration, minus the
	/// nickname and MAC address, and adds user_id and a sig value computed from userId with the key
	/// from UserDataManager.GetHMACSHA.
	/// </summary>
	public static Dictionary<string, object> LoginParams(string userId){
		Dictionary<string, object> obj = new Dictionary<string, object> ();
		obj.Add ("user_id", userId);
		obj.Add ("user_key", StorageManager.getUserKey ());
		obj.Add ("vendor_id", vendorId);
		obj.Add ("last_vendor_id", lastVendorId);
		obj.Add ("current_vendor_id", currentVendorId);
		//Hmac認証文字列の生成
		obj.Add ("sig" , HmacUtil.Generate (userId, UserDataManager.Instance.GetHMACSHA()));
		obj.Add ("android_id", UserDataManager.Instance.GetAndroidId());
		obj.Add ("imei", UserDataManager.Instance.GetImei());
		obj.Add ("serial_number", UserDataManager.Instance.GetSerialNo());
		bool isContainRT = AndroidInterface.Instance.IsContainRT ();
		bool isExistRF = AndroidInterface.Instance.IsExistRF ();
		bool canExecRC = AndroidInterface.Instance.CanExecRC ();
		obj.Add ("contain_root_tag", isContainRT.ToString ());
		obj.Add ("exist_root_folder", isExistRF.ToString ());
		obj.Add ("exec_root_command", canExecRC.ToString ());
		obj.Add ("apk_md5", AndroidInterface.Instance.gMA ());
		return obj;
	}

	public static Dictionary<string, object> AddTokenParams(string token){
		return new Dictionary<string, object>{
			{ "token", token }

		};
	}

	public static Dictionary<string, object> SendPushToServerParams(string notificationId){
		return new Dictionary<string, object>{
			{ "notification_id", notificationId }
		};
	}

	public static Dictionary<string, object> ChangeNicknameParams(string nickname){
		return new Dictionary<string, object>{
			{ "nickname", nickname }
		};
	}

	/// <summary>
	/// Unlike the stringified flags elsewhere, the bools and longs here are boxed with their own
	/// types and not converted to strings.
	/// </summary>
	public static Dictionary<string, object> MultiSearchRoomParams (
		bool isAlpha,
		long minPoint,
		long maxPoint,
		long userPoint,
		string passCode,
		bool checkFriend,
		string lobby)
	{
		return new Dictionary<string, object> {
			{"is_alpha", isAlpha},
			{"min_point", minPoint},
			{"max_point", maxPoint},
			{"user_point", userPoint},
			{"pass_code", passCode},
			{"check_friend", checkFriend},
			{ "lobby", lobby }
		};
	}

	/// <summary>
	/// The userId argument is sent under the key customer_id, alongside the token as social_token.
	/// </summary>
	public static Dictionary<string, object> DownloadUserDBParams(string userId, string googlePlusToken){
		return new Dictionary<string, object>{
			{"customer_id", userId},
			{ "social_token", googlePlusToken}

		};
	}

	public static Dictionary<string, object> UploadUserDBParams(string googlePlusToken){
		return new Dictionary<string, object>{
			{ "social_token", googlePlusToken}

		};
	}

	/// <summary>
	/// The restore-verification payload has the vendor and device ids plus the token and customer
	/// id, but no user key and no sig.
	/// </summary>
	public static Dictionary<string, object> VerifyRestoredParams (string googleToken, string customerId){
		return new Dictionary<string, object>{
			{ "vendor_id", vendorId },
			{ "last_vendor_id", lastVendorId },
			{ "current_vendor_id", currentVendorId },
			{ "android_id", UserDataManager.Instance.GetAndroidId()},
			{ "imei", UserDataManager.Instance.GetImei()},
			{ "serial_number", UserDataManager.Instance.GetSerialNo()},
			{ "social_token", googleToken },
			{ "customer_id", customerId }
		};
	}

	/// <summary>
	/// current_diamond stays a boxed long rather than a string.
	/// </summary>
	public static Dictionary<string, object> VerifyReceiptParams(string jsonOrigin,string signature,long current_diamond){
		return new Dictionary<string, object> {
			{ "data" , jsonOrigin },
			{ "signature" , signature },
			{ "current_diamond" , current_diamond },
		};
	}
	
	/// <summary>
	/// Builds the error-log fields much like login does, adds url, error_code, scene and an
	/// optional message, then returns them flattened by QueryGetString. For example, an errorCode
	/// of 500 becomes the pair error_code=500.
	/// </summary>
	public static string LogApiErrorParams(string userId, string api, int errorCode, string scene, string error){
		Dictionary<string, object> obj = new Dictionary<string, object> ();
		//KEYチェック用
		obj.Add ("user_key", StorageManager.getUserKey ());

		obj.Add ("vendor_id", vendorId);
		obj.Add ("last_vendor_id", lastVendorId);
		obj.Add ("current_vendor_id", currentVendorId);
		// When userId is null or empty, neither sig nor user_id is added to the query.
		if (!string.IsNullOrEmpty(userId)) {
			//Hmac認証文字列の生成
			obj.Add ("sig", HmacUtil.Generate(userId ,UserDataManager.Instance.GetHMACSHA()));
			obj.Add ("user_id", userId);
		}
		obj.Add ("serial_number", UserDataManager.Instance.GetSerialNo());
		obj.Add ("android_id", UserDataManager.Instance.GetAndroidId());
		obj.Add ("imei", UserDataManager.Instance.GetImei());
		bool isContainRT = AndroidInterface.Instance.IsContainRT ();
		bool isExistRF = AndroidInterface.Instance.IsExistRF ();
		bool canExecRC = AndroidInterface.Instance.CanExecRC ();
		obj.Add ("contain_root_tag", isContainRT.ToString ());
		obj.Add ("exist_root_folder", isExistRF.ToString ());
		obj.Add ("exec_root_command", canExecRC.ToString ());
		obj.Add ("url", api);
		obj.Add ("error_code", errorCode);
		obj.Add ("scene", scene);

		// A null error is never added. QueryGetString would skip a null value anyway, so the query
		// is the same either way.
		if (error != null) {
			obj.Add ("message", error);
		}

		return QueryGetString (obj);
	}

	public static string QueryGetString(IDictionary<string, object> dict)
	{
		List<string> pairs = new List<string>();
		
		foreach (KeyValuePair<string, object> item in dict) 
		{
			if (item.Value != null) 
			{
				string keyValue = item.Key + "=" + WWW.EscapeURL(item.Value.ToString());
				pairs.Add(keyValue);
			}
		}
		
		return string.Join("&", pairs.ToArray());
	}

}
