/// <summary>
/// Three levels numbered 0 to 2, so LEVEL_1 is the default value.
/// </summary>
public enum DarknessLevel
{
	LEVEL_1,
	LEVEL_2,
	LEVEL_3,
}
