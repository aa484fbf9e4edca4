/// <summary>
/// Badge kinds NONE, KINGBOSS, DANGER and EASY, numbered zero to three.
/// </summary>
public enum BadgeTypeEnum
{
	NONE,
	KINGBOSS,
	DANGER,
	EASY
}
