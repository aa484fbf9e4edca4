/// <summary>
/// Two feature kinds; NORMAL is 0, so unset fields read as NORMAL.
/// </summary>
public enum FeatureTypeEnum
{
	NORMAL,
	STEP_UP,
}
