using System;

namespace GooglePlayGames.BasicApi.SavedGame
{
    /// <summary>
    ///  Delegate signature used for the callback for manual conflict resolution. This
    ///  callback is invoked when the opening of a snapshot is in a conflict state. A 
    ///  conflict arises when the same snapshot is being modified from different places
    ///  at the same time. For example, if the player changes devices without saving 
    ///  his/her progress first.
    /// </summary>
    /// <param name="resolver">Resolver to  be used for resolving the conflict.</param>
    /// <param name="original">Original snapshot metadata.</param>
    /// <param name="originalData">Original snapshot data.</param>
    /// <param name="unmerged">Unmerged snapshot metadata.</param>
    /// <param name="unmergedData">Unmerged snapshot data.</param>
    public delegate void ConflictCallback(
        IConflictResolver resolver,
        ISavedGameMetadata original, byte[] originalData,
        ISavedGameMetadata unmerged, byte[] unmergedData);

    /// <summary>
    ///  Defines one of the built-in strategies for automatically resolving conflicts when
    ///  opening saved game snapshots.
    /// </summary>
    public enum ConflictResolutionStrategy
    {
        /// <summary>
        /// Use the data from the snapshot with the highest total playtime.
        /// Until this is resolved,
        /// the snapshot is still in conflict and the conflict callback will be invoked again.
        /// </summary>
        UseLongestPlaytime,
        
        /// <summary>
        /// Use the server version (the original version the conflicting snapshots were based on)
        /// as the result of the merge. Any local changes
        /// are discarded and the snapshot will no longer be in a conflict state. 
        /// </summary>
        UseOriginal,
        
        /// <summary>
        /// Use the local device version as the result of the merge.
        /// This is likely to be the version the user most recently
        /// has seen, but it means other devices might later see it as a 
        /// conflict with their version or the original version.
        /// </summary>
        UseUnmerged,
    }

    /// <summary>
    ///  Interface for passing to manual conflict resolution. The conflict resolver is
    ///  used by the calling application to pass back the snapshot metadata from the 
    ///  conflict callback.
    /// </summary>
    public interface IConflictResolver
    {
        /// <summary>
        /// Resolve a conflict with the given snapshot metadata. You can supply the metadata
        /// from one of the conflict snapshots. <p/> It is valid to pass new
        /// snapshot metadata which you then use for committing the 
        /// bytes e.g. as a merge result of the two. Do not pass new
        /// snapshot metadata for any other purpose.
        /// </summary>
        /// <param name="chosenMetadata">Snapshot metadata to use when resolving the given conflict.</param>
        void ChooseMetadata(ISavedGameMetadata chosenMetadata);
    }
}
