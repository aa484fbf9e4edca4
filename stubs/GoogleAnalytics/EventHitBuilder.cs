// Stand-in for Google Analytics for Unity (EventHitBuilder, global namespace): an event hit (category, action, label,
// value).
using System.Collections.Generic;

/// <summary>
/// Each setter stores its value and returns this builder, and Values reports all four fields, with
/// unset ones as empty or 0.
/// </summary>
public class EventHitBuilder : HitBuilder<EventHitBuilder>
{
    private string _eventCategory = "";
    private string _eventAction = "";
    private string _eventLabel = "";
    private long _eventValue;

    public EventHitBuilder SetEventCategory(string eventCategory)
    {
        _eventCategory = eventCategory;
        return this;
    }

    public EventHitBuilder SetEventAction(string eventAction)
    {
        _eventAction = eventAction;
        return this;
    }

    public EventHitBuilder SetEventLabel(string eventLabel)
    {
        _eventLabel = eventLabel;
        return this;
    }

    public EventHitBuilder SetEventValue(long eventValue)
    {
        _eventValue = eventValue;
        return this;
    }

    internal override IDictionary<string, object> Values()
    {
        return new Dictionary<string, object>
        {
            { "eventCategory", _eventCategory },
            { "eventAction", _eventAction },
            { "eventLabel", _eventLabel },
            { "eventValue", _eventValue },
        };
    }
}
