using System.Collections.Generic;

/// <summary>
/// Logs one visit to the ranked-arena matching screen: the player's league and standing when the
/// search began, how it ended (success, cancel or timeout, with the number of timeouts), whether
/// the opponent was a bot or in the playoff, the room and the opponent. The search start is the
/// action's own time; EntryFinishTime is set when the screen hides.
/// </summary>
public class ArenaMatchingAction : ActionBase
{
    public string UserId { get; set; }
    public string SeasonId { get; set; }
    public ArenaLeagueTypeEnum UserLeague { get; set; }
    public int ArenaPoint { get; set; }
    public int ArenaRank { get; set; }
    public int WinContinues { get; set; }
    public long EntryFinishTime { get; set; }
    public ArenaMatchingResult EntryResult { get; set; }
    public int NumTimeout { get; set; }
    public bool isBot { get; set; }
    public bool isPlayOff { get; set; }
    public string RoomId { get; set; }
    public string UserMacthId { get; set; }

    public ArenaMatchingAction()
    {
        actionType = ActionLogType.ARENA_MATCHING;
        // The logged-in player; the opponent is told apart from this id once the room fills.
        var userInfo = SF.Get<UserInfoService>().FindOne();
        UserId = userInfo != null ? userInfo.Id : string.Empty;
        SeasonId = string.Empty;
        RoomId = string.Empty;
        UserMacthId = string.Empty;
        EntryResult = ArenaMatchingResult.NONE;
    }

    public override Dictionary<string, object> Serialize()
    {
        return new Dictionary<string, object>() {
            { "user_id", UserId },
            { "season_id", SeasonId },
            { "user_league", UserLeague.ToString() },
            { "arena_point", ArenaPoint },
            { "arena_rank", ArenaRank },
            { "win_continues", WinContinues },
            { "entry_start_time", time },
            { "entry_finish_time", EntryFinishTime },
            { "entry_result", EntryResult.ToString() },
            { "num_timeout", NumTimeout },
            { "is_bot", isBot },
            { "is_play_off", isPlayOff },
            { "room_id", RoomId },
            { "user_match_id", UserMacthId },
        };
    }
}
