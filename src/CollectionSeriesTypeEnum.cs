/// <summary>
/// Series kinds NORMAL and LIMIT; NORMAL is zero and the default.
/// </summary>
public enum CollectionSeriesTypeEnum
{
	NORMAL,
	LIMIT
}
