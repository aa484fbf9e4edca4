/*
 * Wraps a GoogleAnalyticsV4 component as a singleton. Awake calls Init, which keeps the GameObject
 * alive across scenes, fetches the tracker from the same object and sets its version, bundle
 * identifier and per-platform tracking codes before initializing it. The Log methods each build a
 * hit from their arguments, copy any custom dimensions and metrics onto it by index and send it.
 * They send nothing while the tracker reference is null. AddCustomDimension sets a value on the
 * tracker itself instead of a single hit.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Google analytic helper.
/// https://developers.google.com/analytics/mobile/android/v4/
/// </summary>
public class GoogleAnalyticHelper : BriteLix.Singleton<GoogleAnalyticHelper>
{
	/// <summary>
	/// Exception description prefix
	/// </summary>
	const string MONDRA = "MONDRA_";

	/// <summary>
	/// Assigned to the tracker in Init, one code per platform, so the tracker can pick the code for
	/// the platform it runs on.
	/// </summary>
	const string adrTrackingCode = "UA-00000000-7";
	const string iosTrackingCode = "UA-00000000-6";
	const string otherTrackingCode = "UA-00000000-3";

	/// <summary>
	/// Null until Init runs; every Log method checks it first and sends nothing when it is unset.
	/// </summary>
	GoogleAnalyticsV4 m_RefInstance = null;

	/// <summary>
	/// Casts the base class's shared mInstance; the setter replaces that shared instance for every
	/// caller.
	/// </summary>
	public static GoogleAnalyticHelper Instance {
		get { return (GoogleAnalyticHelper)mInstance; }
		set { mInstance = value; }
	}

	/// <summary>
	/// Unity calls Awake when the component loads, so Init runs before other code can use this
	/// object.
	/// </summary>
	void Awake()
	{
		Init();
	}

	public static GoogleAnalyticHelper getInstance()
	{
		return Instance; 
	}

	/// <summary>
	/// Init this instance.
	/// Khởi tạo GA
	/// </summary>
	public void Init()
	{
        // Keeps this object and its tracker component across scene loads so logging continues
        // after scene changes.
        DontDestroyOnLoad(gameObject);
        // Requires a GoogleAnalyticsV4 component on the same GameObject; the assignments below use
        // it without a null check.
        m_RefInstance = GetComponent<GoogleAnalyticsV4>();

        // Get bundle version.
        m_RefInstance.bundleVersion = NativeHelper.GetBuildVersion();
        m_RefInstance.bundleIdentifier = "jp.valbero.monsterdrive.adr";

        m_RefInstance.IOSTrackingCode = iosTrackingCode;
        m_RefInstance.androidTrackingCode = adrTrackingCode;
        m_RefInstance.otherTrackingCode = otherTrackingCode;

        // Runs after the version, identifier and tracking codes are assigned.
        m_RefInstance.Init();
    }

    /// <summary>
    /// Log screen
    /// </summary>
    /// <param name="screenEnum">Context enum.</param>
    public void LogScreen(ContextEnum screenEnum)
    {
        if (m_RefInstance != null)
        {
            // Uses reflection to read the DescriptionAttribute on the enum member and sends its
            // text as the screen name. Every ContextEnum value passed in must be a named member
            // carrying that attribute; otherwise indexing memberInfos or attributes throws.
            var type = typeof(ContextEnum);
            var memberInfos = type.GetMember(screenEnum.ToString());
            var attributes = memberInfos[0].GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
            var description = ((System.ComponentModel.DescriptionAttribute)attributes[0]).Description;

            m_RefInstance.LogScreen(
                new AppViewHitBuilder()
					.SetScreenName(description)
            );
        }
    }

    /// <summary>
    /// Sends the given text as the screen name as is, with no lookup.
    /// </summary>
    public void LogScreen(string screen)
    {
        if (m_RefInstance != null)
        {
            m_RefInstance.LogScreen(
                new AppViewHitBuilder()
					.SetScreenName(screen)
            );
        }
    }

	/// <summary>
	/// Marshals LogException through ThreadUtil for callers running off the main thread.
	/// </summary>
	public void LogExceptionMainThread(string desc){
		ThreadUtil.ForceRunMainThread (() => {
			LogException(desc);
		});
	}
    /// <summary>
    /// Log exception
    /// </summary>
    /// <param name="desc">Exception description.</param>
    public void LogException(string desc)
    {
        // Writes to the local log even when no tracker exists, so exceptions stay visible without
        // analytics.
        Logger.Log("GA->" + desc);

        if (m_RefInstance != null)
        {
			// Prefixes the description with MONDRA and passes false as the fatal flag, so every
			// exception is reported as non-fatal.
			m_RefInstance.LogException(MONDRA + desc,false);
        }
    }

    /// <summary>
    /// Log event
    /// </summary>
    /// <param name="eventCategory">Event category.</param>
    /// <param name="eventAction">Event action.</param>
    /// <param name="eventLabel">Event label.</param>
    /// <param name="eventValue">Event value.</param>
    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long eventValue, IDictionary<int, string> customDimensions = null, IDictionary<int, float> customMetrics = null)
    {
        if (m_RefInstance != null)
        {
            var builder = new EventHitBuilder()
                .SetEventCategory(eventCategory)
                .SetEventAction(eventAction)
                .SetEventLabel(eventLabel)
                .SetEventValue(eventValue);
            // Each entry's key is the custom dimension index and its value is set on this hit
            // only. A null dictionary is skipped.
            if (customDimensions != null)
            {
                foreach (var cd in customDimensions)
                {
                    builder.SetCustomDimension(cd.Key, cd.Value);
                }
            }

            if (customMetrics != null)
            {
                foreach (var cm in customMetrics)
                {
                    builder.SetCustomMetric(cm.Key, cm.Value);
                }
            }

            m_RefInstance.LogEvent(builder);
        }
    }

    public void LogTiming(string timingCategory, long timingInterval, string timingName, string timingLabel, IDictionary<int, string> customDimensions = null, IDictionary<int, float> customMetrics = null)
    {
        if (m_RefInstance != null)
        {
			// Same builder pattern as LogEvent, with the interval passed as given.
			var builder = new TimingHitBuilder()
					.SetTimingCategory(timingCategory)
					.SetTimingInterval(timingInterval)
					.SetTimingName(timingName)
					.SetTimingLabel(timingLabel);
                
            if (customDimensions != null)
            {
                foreach (var cd in customDimensions)
                {
                    builder.SetCustomDimension(cd.Key, cd.Value);
                }
            }

            if (customMetrics != null)
            {
                foreach (var cm in customMetrics)
                {
                    builder.SetCustomMetric(cm.Key, cm.Value);
                }
            }

            m_RefInstance.LogTiming(builder);
        }
    }

    public void LogTransaction(string transactionId, string affiliation,double revenue,
                                double tax, double shipping, string currencyCode, IDictionary<int, string> customDimensions = null,
                                IDictionary<int, float> customMetrics = null)
    {
        if (m_RefInstance != null)
        {
            // Tax, shipping and currency are taken from the caller; the purchase path passes 0, 0
            // and "JPY".
            var builder = new TransactionHitBuilder()
                .SetTransactionID(transactionId)
                .SetAffiliation(affiliation)
                .SetRevenue(revenue)
                .SetTax(tax)
                .SetShipping(shipping)
                .SetCurrencyCode(currencyCode);
            if (customDimensions != null)
            {
                foreach (var cd in customDimensions)
                {
                    builder.SetCustomDimension(cd.Key, cd.Value);
                }
            }

            if (customMetrics != null)
            {
                foreach (var cm in customMetrics)
                {
                    builder.SetCustomMetric(cm.Key, cm.Value);
                }
            }

            m_RefInstance.LogTransaction(builder);
        }
    }

    public void LogItem(string transactionId, string name,  string sku,  string category,  double price,  long quantity,
                        string currencyCode,IDictionary<int, string> customDimensions = null,IDictionary<int, float> customMetrics = null)
    {
        if (m_RefInstance != null)
        {
            // Should be sent with the same transactionId as its LogTransaction so both hits
            // describe one purchase.
            var builder = new ItemHitBuilder()
                .SetTransactionID(transactionId)
                .SetName(name)
                .SetSKU(sku)
                .SetCategory(category)
                .SetPrice(price)
                .SetQuantity(quantity)
                .SetCurrencyCode(currencyCode);


            if (customDimensions != null)
            {
                foreach (var cd in customDimensions)
                {
                    builder.SetCustomDimension(cd.Key, cd.Value);
                }
            }

            if (customMetrics != null)
            {
                foreach (var cm in customMetrics)
                {
                    builder.SetCustomMetric(cm.Key, cm.Value);
                }
            }

            m_RefInstance.LogItem(builder);
        }
    }

    /// <summary>
    /// Addv custom dimension.
    /// </summary>
    /// <param name="key">Key.</param>
    /// <param name="value">Value.</param>
    public void AddCustomDimension(int key, string value)
    {

        Logger.Log("addcustom dimension: " + key + " value: " + value);

		// Custom dimension indexes start at 1, so zero and negative keys are logged but never set.
		if (key < 1)
			return;

		// The field name is the CUSTOM_DIMENSION field's string followed by the key. The value set
		// on the tracker applies to hits sent after this call.
		string name = Fields.CUSTOM_DIMENSION.ToString () + key;
        Field f = new Field(name);
        m_RefInstance.SetOnTracker(f, value);
    }
}
