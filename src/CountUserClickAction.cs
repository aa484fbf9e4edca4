using System.Collections.Generic;

/// <summary>
/// Counts a tap on a banner, news item, web link or gacha background: what was tapped and its
/// value (an id or a link).
/// </summary>
public class CountUserClickAction : ActionBase
{
    public enum ClickTargetTypeEnum
    {
        NEWS,
        NEWS_DETAIL,
        WEBVIEW,
        BANNER_QUEST,
        BANNER_FRIEND,
        BANNER_MONPASS,
        BACKGROUND_GACHA
    }

    public string ClickTargetType { get; private set; }
    public string TargetValue { get; private set; }
    public string RawValue { get; private set; }

    public CountUserClickAction(ClickTargetTypeEnum clickTargetType, string targetValue = "", string rawValue = null)
    {
        actionType = ActionLogType.COUNT_USER_CLICK;
        ClickTargetType = clickTargetType.ToString();
        TargetValue = targetValue ?? string.Empty;
        // Without a separate raw value the target value is recorded as it was given.
        RawValue = rawValue ?? TargetValue;
    }

    public override Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> dictRet = new Dictionary<string, object>() {
            { "click_target_type", ClickTargetType },
            { "target_value", TargetValue },
            { "raw_value", RawValue },
        };
        return dictRet;
    }
}
