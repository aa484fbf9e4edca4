/*
 * Milestone and quest states are both numbered from 1, so a default value of zero names no member.
 */
namespace GooglePlayGames.BasicApi.Quests
{
    public enum MilestoneState
    {
        NotStarted = 1,
        NotCompleted = 2,
        CompletedNotClaimed = 3,
        Claimed = 4,
    }

    public enum QuestState
    {
        Upcoming = 1,
        Open = 2,
        Accepted = 3,
        Completed = 4,
        Expired = 5,
        Failed = 6,
    }
}
