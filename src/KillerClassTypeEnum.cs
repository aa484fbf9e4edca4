/// <summary>
/// Declares only NONE at 0; other values need an integer cast.
/// </summary>
public enum KillerClassTypeEnum
{
	NONE
}
