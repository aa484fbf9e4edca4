// Stand-in for Google Analytics for Unity (HitBuilder<T>, global namespace): the common part of the hit builders:
// custom dimensions and metrics by index, kept in the builder and read when GoogleAnalyticsV4 records the hit.
using System.Collections.Generic;

public abstract class HitBuilder<T> where T : HitBuilder<T>
{
    private readonly Dictionary<int, string> _customDimensions = new Dictionary<int, string>();
    private readonly Dictionary<int, float> _customMetrics = new Dictionary<int, float>();

    public T SetCustomDimension(int dimensionNumber, string value)
    {
        _customDimensions[dimensionNumber] = value;
        return (T)this;
    }

    public T SetCustomMetric(int metricNumber, float value)
    {
        _customMetrics[metricNumber] = value;
        return (T)this;
    }

    public Dictionary<int, string> GetCustomDimensions()
    {
        return new Dictionary<int, string>(_customDimensions);
    }

    public Dictionary<int, float> GetCustomMetrics()
    {
        return new Dictionary<int, float>(_customMetrics);
    }

    /// <summary>The hit's own fields, by name, for the recorded hit.</summary>
    internal abstract IDictionary<string, object> Values();
}
