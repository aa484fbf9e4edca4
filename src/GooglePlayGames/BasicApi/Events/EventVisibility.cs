namespace GooglePlayGames.BasicApi.Events
{
    /// <summary>
    /// Our understanding of the visibility setting of events. This is defined
    /// separately from the native understanding.
    /// </summary>
    public enum EventVisibility
    {
        /// <summary>
        /// Values start at 1, so default 0 is neither Hidden nor Revealed.
        /// </summary>
        Hidden = 1,
        Revealed = 2,
    }

}
