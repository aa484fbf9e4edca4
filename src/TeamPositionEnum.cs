/// <summary>
/// Slot of a monster in a team's UserMonsterList, used as the list index: the leader first, then
/// the friend slot.
/// </summary>
public enum TeamPositionEnum
{
	LEADER = 0,
	FRIEND = 1
}
