/// <summary>
/// Two colour kinds: BLUE at zero as the default, and GOLD at one.
/// </summary>
public enum ColorType
{
	BLUE,
	GOLD
}
