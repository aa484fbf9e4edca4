/// <summary>
/// Eight area kinds, from NONE at zero up to HEROES_CHALLENGE at seven.
/// </summary>
public enum AreaTypeEnum
{
	NONE,
	NORMAL,
	EVENT,
	TICKET,
	GUERRILLA,
	SPECIAL,
	MATERIAL,
	HEROES_CHALLENGE
}
