/*
 * Static helpers that pass user identity, tutorial, mission, CRM and coin-purchase events to
 * AppsFlyer through AndroidInterface, logging most calls. Event payloads are built as dictionaries
 * and serialized to JSON with MiniJSON. The media source and campaign values are read through
 * AndroidInterface and kept in public static caches.
 */
using System.Collections.Generic;
using UnityEngine;


public class AppsFlyerTracking
{
	/// <summary>
	/// Cache for Campaign; stays null or empty until a main-thread read returns a value.
	/// </summary>
	public static string _cacheCampaign;
	
	public static void AppsFlyerSetCustomerUserId(string customerUserId)
	{
		Logger.Log("AppsFlyerTracking AppsFlyerSetCustomerUserId " + customerUserId);
		AndroidInterface.Instance.SetCustomerIdToAppsFlyer(customerUserId);
	}
	public static void AppsFlyerTrackEvent(string eventName, string uId)
	{
		Logger.Log("AppsFlyerTracking AppsFlyerTrackEvent " + eventName + " " + uId);
		AndroidInterface.Instance.TrackRegisEventToAppsFlyer(uId);
	}

	public static void FinishTutorial()
	{
		var userCode = SF.Get<UserAccountService>().GetUserCode();
		Logger.Log("AppsFlyerTracking FinishTutorial " + userCode);
		AndroidInterface.Instance.TrackFinishTutorialAppsFlyer(userCode);
	}

	public static void JoinCRMEvent(string cpn)
	{
		var userCode = SF.Get<UserAccountService>().GetUserCode();
		var dic = new Dictionary<string, string> {
			{ "cpn", cpn },
			{ "pid", userCode }
		};
		string eventName = "crmevent";
		// The payload is a JSON object holding the campaign and the user code, e.g.
		// {"cpn":"c1","pid":"u9"}.
		string eventValues = MiniJSON.Json.Serialize(dic);
		AndroidInterface.Instance.TrackEventToAppsFlyer(eventName, eventValues);
	}

	public static void FinishMission13()
    {
		var userCode = SF.Get<UserAccountService>().GetUserCode();
		Logger.Log("AppsFlyerTracking FinishMission13 " + userCode);
		AndroidInterface.Instance.TrackFinishMission13AppsFlyer(userCode);
	}

	public static void DidBuyCoin(string packageId, int price)
    {
		Logger.Log("AppsFlyerTracking DidBuyCoin " + packageId + " " + price);
		// Package "p1" at 120 serializes to
		// {"af_content_id":"p1","af_revenue":120,"af_currency":"JPY"}, so the price is always
		// reported in JPY.
		var values = new Dictionary<string, object>
		{
			{"af_content_id", packageId},
			{"af_revenue", price},
			{"af_currency", "JPY"}
		};

		var msg = MiniJSON.Json.Serialize(values);

		Logger.Log("DidBuyCoin " + msg);
		AndroidInterface.Instance.TrackBuycoinAppsFlyer(msg);
	}

	public static string _cacheMediasource = null;
	/// <summary>
	/// Returns the cached media source, reading it from AndroidInterface only while the cache is
	/// empty.
	/// </summary>
	public static string MediaSource()
	{
		// The platform call is made only on the main thread; other threads get whatever is cached,
		// which may still be null, and an empty result is fetched again on the next main-thread
		// call.
		if (string.IsNullOrEmpty(_cacheMediasource) && ThreadUtil.IsMainThread)
		{
			_cacheMediasource = AndroidInterface.Instance.GetMediaSourceAFL();
		}
		return _cacheMediasource;
	}

	public static string Campaign()
	{
		if (string.IsNullOrEmpty(_cacheCampaign) && ThreadUtil.IsMainThread)
		{
			_cacheCampaign = AndroidInterface.Instance.GetCampaignAFL();
		}
		return _cacheCampaign;
	}
}
