/// <summary>
/// Attributes: NONE at zero, FIRE through DARK, then SLEEP, WAKEUP and ALMIGHTY at eight.
/// </summary>
public enum AttributeTypeEnum
{
	NONE,
	FIRE,
	WATER,
	TREE,
	LIGHT,
	DARK,
	SLEEP,
	WAKEUP,
	ALMIGHTY
}
