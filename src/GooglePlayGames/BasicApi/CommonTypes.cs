/*
 * Declares the data source choice, an invitation callback, and the enums for leaderboard
 * collection, start position and time span.
 */
namespace GooglePlayGames.BasicApi
{
    public enum DataSource
    {
        ReadCacheOrNetwork = 0,
        ReadNetworkOnly = 1,
    }

    public delegate void InvitationReceivedDelegate(GooglePlayGames.BasicApi.Multiplayer.Invitation invitation, bool shouldAutoAccept);

    /// <summary>
    /// Numbering starts at 1, so zero names no member; the next two enums do the same.
    /// </summary>
    public enum LeaderboardCollection
    {
        Public = 1,
        Social = 2,
    }

    public enum LeaderboardStart
    {
        TopScores = 1,
        PlayerCentered = 2,
    }

    public enum LeaderboardTimeSpan
    {
        Daily = 1,
        Weekly = 2,
        AllTime = 3,
    }
}
