/*
 * Declares saved-game operations: opening a file with automatic or manual conflict resolution,
 * reading and committing binary data, a selection UI, listing and deleting. Every operation except
 * Delete reports its outcome through a callback that carries a status.
 */
using System;
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi.SavedGame
{
    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source,
            ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);

        /// <summary>
        /// Manual resolution takes a ConflictCallback for conflicts and a separate
        /// completedCallback for the final outcome.
        /// </summary>
        void OpenWithManualConflictResolution(string filename, DataSource source,
            bool prefetchDataOnConflict, ConflictCallback conflictCallback,
            Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback);

        void ReadBinaryData(ISavedGameMetadata metadata,
            Action<SavedGameRequestStatus, byte[]> completedCallback);

        /// <summary>
        /// The unsigned maxDisplayedSavedGames means a negative count cannot be passed.
        /// </summary>
        void ShowSelectSavedGameUI(string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI,
            bool showDeleteSaveUI, Action<SelectUIStatus, ISavedGameMetadata> callback);

        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata,
            byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);

        void FetchAllSavedGames(DataSource source,
            Action<SavedGameRequestStatus, List<ISavedGameMetadata>> callback);

        void Delete(ISavedGameMetadata metadata);
    }
}
