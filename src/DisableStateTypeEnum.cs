/// <summary>
/// Declares only NONE at 0; other values arise only through integer casts.
/// </summary>
public enum DisableStateTypeEnum
{
	NONE,
}
