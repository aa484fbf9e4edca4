/// <summary>
/// Batch kinds NONE, BATCH_1 and BATCH_10; their numeric values are zero to two, not batch counts.
/// </summary>
public enum BatchTypeEnum
{
	NONE,
	BATCH_1,
	BATCH_10
}
