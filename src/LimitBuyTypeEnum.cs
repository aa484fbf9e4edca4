/// <summary>
/// Five limit kinds; INFINITY is 0, so unset fields read as INFINITY.
/// </summary>
public enum LimitBuyTypeEnum
{
	INFINITY, NO_RESET, DAILY, WEEKLY, MONTHLY
}
