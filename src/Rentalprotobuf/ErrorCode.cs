namespace Rentalprotobuf
{
	/// <summary>
	/// Codes of ErrorMsg.Code on the rental socket; the same numbers as MultiRentalError.ErrorMessage.
	/// </summary>
	public enum ErrorCode
	{
		NONE = 0,
		WRONG_CODE = 1,
		PLAYING_ROOM = 2,
		FULL_ROOM = 3,
		LOBBY_INVALID_JOINED_POINT = 4,
		ROOM_INVALID_JOINED_POINT = 5,
		ROOM_INVALID_CREATED_POINT = 6,
		ROOM_NOT_EXIST = 7,
		NOT_A_MASTER = 8,
		NOT_SUPPORT_ACTION = 9,
		LIMIT_ROOM = 10,
		LOBBY_NOT_EXIST = 11,
		MAX_PLAYER_WRONG = 12,
		ROOM_TYPE_WRONG = 13,
		BLOCK_JOIN = 14
	}
}
