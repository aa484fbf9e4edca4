/// <summary>
/// Code kinds with lowercase names, so their ToString text is lowercase as well.
/// </summary>
public enum CodeType
{
	serialcode,
	invitation
}
