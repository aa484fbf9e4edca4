/// <summary>
/// Colour (level) of a roulette item: level 1 shows the normal sprite, level 2 and above the
/// light one.
/// </summary>
public enum RouletteColorType
{
	NONE,
	YELLOW_1,
	YELLOW_2,
}
