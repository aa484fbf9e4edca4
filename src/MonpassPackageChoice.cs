/// <summary>
/// Two package choices; SINGLE is 0 and so the default.
/// </summary>
public enum MonpassPackageChoice
{
	SINGLE, DOUBLE
}
