namespace Gameprotobuf
{
	/// <summary>
	/// Slot numbers of a room's members (PlayerDto.Slot). The host sits in slot 1.
	/// </summary>
	public enum PlayerSlot
	{
		None = 0,
		PlayerSlot1 = 1,
		PlayerSlot2 = 2,
		PlayerSlot3 = 3,
		PlayerSlot4 = 4,
	}
}
