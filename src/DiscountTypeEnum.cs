/// <summary>
/// Three discount kinds; NONE is 0 and so the default.
/// </summary>
public enum DiscountTypeEnum
{
	NONE, FIRST_TIME_ONLY, DAILY
}
