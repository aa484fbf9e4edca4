// Stand-in for Google Analytics for Unity (TimingHitBuilder, global namespace): a user-timing hit (category,
// interval in ms, name, label).
using System.Collections.Generic;

/// <summary>
/// Setters store their values and return this builder, and Values reports all four fields, with
/// unset ones as empty or 0.
/// </summary>
public class TimingHitBuilder : HitBuilder<TimingHitBuilder>
{
    private string _timingCategory = "";
    private long _timingInterval;
    private string _timingName = "";
    private string _timingLabel = "";

    public TimingHitBuilder SetTimingCategory(string timingCategory)
    {
        _timingCategory = timingCategory;
        return this;
    }

    public TimingHitBuilder SetTimingInterval(long timingInterval)
    {
        _timingInterval = timingInterval;
        return this;
    }

    public TimingHitBuilder SetTimingName(string timingName)
    {
        _timingName = timingName;
        return this;
    }

    public TimingHitBuilder SetTimingLabel(string timingLabel)
    {
        _timingLabel = timingLabel;
        return this;
    }

    internal override IDictionary<string, object> Values()
    {
        return new Dictionary<string, object>
        {
            { "timingCategory", _timingCategory },
            { "timingInterval", _timingInterval },
            { "timingName", _timingName },
            { "timingLabel", _timingLabel },
        };
    }
}
