/// <summary>
/// Class kinds: NONE at zero, then eight classes from DRAGON to ROBOT.
/// </summary>
public enum ClassTypeEnum
{
	NONE,
	DRAGON,
	KNIGHT,
	WITCH,
	UNDEAD,
	GOD,
	DEMON,
	DEVIL,
	ROBOT
}
