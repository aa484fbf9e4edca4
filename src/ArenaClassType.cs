/// <summary>
/// Arena classes run from SSS at zero down to C, with NONE last at twelve, so a default value is
/// SSS rather than NONE.
/// </summary>
public enum ArenaClassType
{
	SSS,
	SS,
	S,
	AAA,
	AA,
	A,
	BBB,
	BB,
	B,
	CCC,
	CC,
	C,
	NONE
}
