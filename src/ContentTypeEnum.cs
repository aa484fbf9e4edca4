/// <summary>
/// Content kinds, from NONE at zero up to BACKGROUND_SETTINGS at ten.
/// </summary>
public enum ContentTypeEnum
{
	NONE,
	CONVERSATION_CLEAR,
	DELAY_TIME,
	NARRATION,
	USER_TOUCH,
	CHARACTER_CLEAR,
	CHARACTER_ACTION,
	CHARACTER_MOVE,
	CHARACTER_CONVERSATION,
	CHARACTER_PLACEMENT,
	BACKGROUND_SETTINGS
}
