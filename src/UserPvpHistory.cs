using System.Collections.Generic;
using AppData;

/// <summary>
/// One monster of a team sent to the PvP history: the monster itself, the session id shared by
/// the three monsters of one team, and that team's summed power. The server answers the history
/// with the same "user_monster" record, which UserMonster.Deserialize reads back.
/// </summary>
public class UserPvpHistory
{
    public UserMonster UserMonster { get; private set; }
    public string CardSessionId { get; private set; }
    public int SumPower { get; private set; }

    public UserPvpHistory(UserMonster userMonster, string cardSessionId, int sumPower)
    {
        UserMonster = userMonster;
        CardSessionId = cardSessionId;
        SumPower = sumPower;
    }

    public Dictionary<string, object> Serialize()
    {
        return new Dictionary<string, object>() {
            { "card_session_id", CardSessionId },
            { "sum_power", SumPower },
            { "monster_id", UserMonster != null ? UserMonster.MonsterId : string.Empty },
            { "monster_power", UserMonster != null ? UserMonster.MonsterPower : 0 },
            { "user_monster", UserMonster != null ? UserMonster.ToDict() : null },
        };
    }
}
