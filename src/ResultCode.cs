/// <summary>
/// Status codes of the game's API answers that the client tests by name.
/// </summary>
public enum ResultCode
{
	/// <summary>
	/// The player is not a member of any guild (the same code GuildService raises locally for
	/// "Member not in Guild").
	/// </summary>
	NOT_FOUND_MY_GUILD_DATA = 1020
}
