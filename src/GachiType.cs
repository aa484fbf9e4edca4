/// <summary>
/// Two modes; CHALLENGE is 0 and so the default of unset fields.
/// </summary>
public enum GachiType
{
	CHALLENGE,
	MASTER
}
