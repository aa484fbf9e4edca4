/*
 * Explicitly numbered enums for arena results, player teams, room statuses and room types.
 */
namespace Gameprotobuf
{
    public enum ArenaResultType
    {
        NORMAL = 0,
        DRAW = 1,
        GIVE_UP = 2,
        DISCONNECT = 3,
        NA = 4,
        STUCK = 5,
    }

    public enum PlayerTeam
    {
        None = 0,
        TeamA = 1,
        TeamB = 2,
    }

    /// <summary>
    /// Numbering starts at 1, so a default RoomStatus value of zero names no member.
    /// </summary>
    public enum RoomStatus
    {
        Available = 1,
        Full = 2,
        Playing = 3,
    }

    public enum RoomType
    {
        MULTI = 0,
        PVP_NORMAL = 1,
        PVP_GACHI = 2,
        PVP_GACHI_OFFLINE = 3,
    }
}
