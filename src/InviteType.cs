/// <summary>
/// Five invite channels; FACEBOOK is 0 and therefore the default.
/// </summary>
public enum InviteType
{
	FACEBOOK,
	TWITTER,
	LINE,
	TEXT_MESSAGE,
	EMAIL
}
