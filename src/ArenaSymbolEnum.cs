/// <summary>
/// Arena result symbols: NONE at zero, then WIN, LOSE and DRAW.
/// </summary>
public enum ArenaSymbolEnum
{
	NONE,
	WIN,
	LOSE,
	DRAW
}
