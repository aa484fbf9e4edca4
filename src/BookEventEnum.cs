/// <summary>
/// Book filter: ALL is zero and the default, then BOOK and NO_BOOK.
/// </summary>
public enum BookEventEnum
{
	ALL,
	BOOK,
	NO_BOOK
}
