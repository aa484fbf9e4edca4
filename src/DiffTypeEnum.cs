/// <summary>
/// Four comparison outcomes; DELETED is 0, so an unset field reads as DELETED.
/// </summary>
public enum DiffTypeEnum
{
    DELETED,
    NEW,
	NEWER,
	OLDER
}
