/// <summary>
/// Comment kinds GAUGE, RANDOM and MISS, numbered zero to two.
/// </summary>
public enum CommentType
{
	GAUGE,
	RANDOM,
	MISS
}
