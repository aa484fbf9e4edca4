namespace GooglePlayGames.BasicApi.Quests
{
    /// <summary>
    /// Success is implicitly 0, so a default status reads as success, and QuestNotStarted is 6.
    /// </summary>
    public enum QuestAcceptStatus
    {
        /// <summary>
        /// Indicates success.
        /// </summary>
        Success,

        /// <summary>
        /// Indicates a problem with one of the arguments to the API.
        /// </summary>
        BadInput,

        /// <summary>
        /// Indicates an internal error prevented the operation from succeeding.
        /// </summary>
        InternalError,

        /// <summary>
        /// Indicates that the player is not authorized, which can happen when the
        /// player is not signed in.
        /// </summary>
        NotAuthorized,

        /// <summary>
        /// Indicates that a timeout occurred.
        /// </summary>
        Timeout,

        /// <summary>
        /// Indicates that the quest is no longer available (for example, became
        /// expired).
        /// </summary>
        QuestNoLongerAvailable,

        /// <summary>
        /// Indicates that the quest is available, but hasn't started yet.
        /// </summary>
        QuestNotStarted
    }

    /// <summary>
    /// Success to Timeout share numbers 0 to 4 with QuestAcceptStatus. From 5 on the two enums
    /// differ, so casting between them maps MilestoneAlreadyClaimed to QuestNoLongerAvailable.
    /// </summary>
    public enum QuestClaimMilestoneStatus
    {
        /// <summary>
        /// Indicates success.
        /// </summary>
        Success = 0,

        /// <summary>
        /// Indicates a problem with one of the arguments to the API.
        /// </summary>
        BadInput,

        /// <summary>
        /// Indicates an internal error prevented the operation from succeeding.
        /// </summary>
        InternalError,

        /// <summary>
        /// Indicates that the player is not authorized, which can happen when the
        /// player is not signed in.
        /// </summary>
        NotAuthorized,

        /// <summary>
        /// Indicates that a timeout occurred.
        /// </summary>
        Timeout,

        /// <summary>
        /// Indicates that the quest milestone has already been claimed.
        /// </summary>
        MilestoneAlreadyClaimed,

        /// <summary>
        /// Indicates that the milestone claim failed, possibly because we weren't
        /// able to communicate with the server. Trying again later may succeed.
        /// </summary>
        MilestoneClaimFailed
    }
}
