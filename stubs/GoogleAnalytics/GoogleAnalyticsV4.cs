// Stand-in for Google Analytics for Unity (GoogleAnalyticsV4, global namespace): the tracker component. It keeps its
// settings (tracking codes, bundle id/version, user id, values set on the tracker) and records every Log* hit in Hits;
// nothing is sent anywhere.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    /// <summary>One recorded hit: its type ("screenview", "event", "exception", "timing", "transaction", "item") and
    /// fields.</summary>
    public sealed class Hit
    {
        public string HitType;
        public Dictionary<string, object> Values;
        public Dictionary<int, string> CustomDimensions;
        public Dictionary<int, float> CustomMetrics;

        public override string ToString()
        {
            List<string> parts = new List<string>();
            foreach (KeyValuePair<string, object> v in Values)
            {
                parts.Add(v.Key + "=" + v.Value);
            }
            return HitType + " " + string.Join(", ", parts);
        }
    }

    private static GoogleAnalyticsV4 s_instance;

    public string androidTrackingCode;
    public string IOSTrackingCode;
    public string otherTrackingCode;
    public string productName;
    public string bundleIdentifier;
    public string bundleVersion;

    public readonly List<Hit> Hits = new List<Hit>();
    public readonly Dictionary<string, object> TrackerValues = new Dictionary<string, object>();

    public bool Initialized { get; private set; }
    public string UserIdOverride { get; private set; }

    public static GoogleAnalyticsV4 getInstance()
    {
        return s_instance;
    }

    private void Awake()
    {
        s_instance = this;
    }

    public void Init()
    {
        s_instance = this;
        Initialized = true;
    }

    public void SetUserIDOverride(string userID)
    {
        UserIdOverride = userID;
    }

    /// <summary>Sets a tracker field (e.g. a custom dimension) for the following hits.</summary>
    public void SetOnTracker(object fieldName, object value)
    {
        if (fieldName != null)
        {
            TrackerValues[fieldName.ToString()] = value;
        }
    }

    public void LogScreen(AppViewHitBuilder builder)
    {
        Record("screenview", builder.Values(), builder.GetCustomDimensions(), builder.GetCustomMetrics());
    }

    public void LogEvent(EventHitBuilder builder)
    {
        Record("event", builder.Values(), builder.GetCustomDimensions(), builder.GetCustomMetrics());
    }

    public void LogException(string exceptionDescription, bool isFatal)
    {
        ExceptionHitBuilder builder = new ExceptionHitBuilder().SetExceptionDescription(exceptionDescription).SetFatal(isFatal);
        Record("exception", builder.Values(), builder.GetCustomDimensions(), builder.GetCustomMetrics());
    }

    public void LogTiming(TimingHitBuilder builder)
    {
        Record("timing", builder.Values(), builder.GetCustomDimensions(), builder.GetCustomMetrics());
    }

    public void LogTransaction(TransactionHitBuilder builder)
    {
        Record("transaction", builder.Values(), builder.GetCustomDimensions(), builder.GetCustomMetrics());
    }

    public void LogItem(ItemHitBuilder builder)
    {
        Record("item", builder.Values(), builder.GetCustomDimensions(), builder.GetCustomMetrics());
    }

    /// <summary>
    /// Each hit is only kept in Hits in this stub; the Google Analytics plugin sends it to Google
    /// Analytics instead.
    /// </summary>
    private void Record(string hitType, IDictionary<string, object> values, Dictionary<int, string> dimensions, Dictionary<int, float> metrics)
    {
        Dictionary<string, object> all = new Dictionary<string, object>(TrackerValues);
        foreach (KeyValuePair<string, object> v in values)
        {
            all[v.Key] = v.Value;
        }
        if (!string.IsNullOrEmpty(UserIdOverride))
        {
            all["userId"] = UserIdOverride;
        }
        Hits.Add(new Hit { HitType = hitType, Values = all, CustomDimensions = dimensions, CustomMetrics = metrics });
    }
}
