/// <summary>
/// NONE at 0, four stat targets HP, ATK, DEF and SPD, then RESET last at 5.
/// </summary>
public enum EffortChange
{
	NONE, 
	HP, 
	ATK, 
	DEF, 
	SPD, 
	RESET,
}
