/// <summary>
/// Handlers receive one of the event kinds declared below; NONE, value 0, is the default.
/// </summary>
public delegate void CustomEvent(CustomEventType customEventType);

public enum CustomEventType
{
	NONE,
	HIDE_CHAT_BATTLE,
	SHOW_CHAT_BATTLE,
	HIDE_MAINTAINCE,
    CHECK_IN_BATTLE
}
