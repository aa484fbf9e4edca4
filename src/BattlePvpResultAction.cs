using System.Collections.Generic;
using System.Linq;
using static CommonObj;

/// <summary>
/// Logs the start or end of a versus match (Evrario, ranked arena or training arena): the room,
/// both teams' members, every monster, the battle totals, the winner, the gold won and the match
/// type. Bots are the members whose id carries "NPC" (generated opponents), so UserNum and BotNum
/// are counted from the two team lists; for a bot match the bot team's id and nickname are added.
/// </summary>
public class BattlePvpResultAction : ActionBase
{
    public string RoomId { get; set; }
    public List<string> ClientList { get; set; }
    public List<string> TeamAList { get; set; }
    public List<string> TeamBList { get; set; }
    public List<MonsterObj> MonsterList { get; set; }
    public int TotalFever { get; set; }
    public int TotalCoop { get; set; }
    public int TotalTurn { get; set; }
    public long Duration { get; set; }
    public Battle.TeamEnum TeamWin { get; set; }
    public int Gold { get; set; }
    public string PvpType { get; set; }
    public bool IsGiveUp { get; set; }
    public bool IsGachi { get; set; }
    public int TrainingArenaWinTime { get; set; }
    public string BotsId { get; set; }
    public string BotsNickName { get; set; }
    public string SeasonId { get; set; }

    private IEnumerable<string> Members
    {
        get
        {
            return (TeamAList ?? new List<string>()).Concat(TeamBList ?? new List<string>())
                .Where(s => !string.IsNullOrEmpty(s));
        }
    }

    public int BotNum
    {
        get { return Members.Count(s => s.Contains("NPC")); }
    }

    public int UserNum
    {
        get { return Members.Count(s => !s.Contains("NPC")); }
    }

    public override Dictionary<string, object> Serialize()
    {
        var dict = new Dictionary<string, object>() {
            { "room_id", RoomId },
            { "client_list", ClientList ?? new List<string>() },
            { "team_a_list", TeamAList ?? new List<string>() },
            { "team_b_list", TeamBList ?? new List<string>() },
            { "monster_list", MonsterList != null ? MonsterObj.ToList(MonsterList) : new List<object>() },
            { "total_fever", TotalFever },
            { "total_coop", TotalCoop },
            { "total_turn", TotalTurn },
            { "duration", Duration },
            { "team_win", TeamWin.ToString() },
            { "gold", Gold },
            { "pvp_type", PvpType },
            { "is_give_up", IsGiveUp },
            { "is_gachi", IsGachi },
            { "user_num", UserNum },
            { "bot_num", BotNum },
            { "training_arena_win_time", TrainingArenaWinTime },
        };
        if (!string.IsNullOrEmpty(BotsId))
        {
            dict.Add("bots_id", BotsId);
            dict.Add("bots_nick_name", BotsNickName);
        }
        if (!string.IsNullOrEmpty(SeasonId))
        {
            dict.Add("season_id", SeasonId);
        }
        return dict;
    }
}
