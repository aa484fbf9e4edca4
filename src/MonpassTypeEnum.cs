/// <summary>
/// Two kinds; TYPE_ONE is 0, so each ordinal is one below the number in its name.
/// </summary>
public enum MonpassTypeEnum
{
	TYPE_ONE, TYPE_TWO
}
