/*
 * Read-only saved-game metadata: open state, filename, description, cover image URL, total play
 * time and last modification time.
 */
using System;

namespace GooglePlayGames.BasicApi.SavedGame
{
    public interface ISavedGameMetadata
    {
        bool IsOpen { get; }
        string Filename { get; }
        string Description { get; }
        string CoverImageURL { get; }
        TimeSpan TotalTimePlayed { get; }
        DateTime LastModifiedTimestamp { get; }
    }
}
