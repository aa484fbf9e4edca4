/*
 * Records a monster rental within a session. The constructor stores the session id, the lease and
 * rental user values, the user monster id, the monster id and name, and the session time.
 * Serialize writes all seven under fixed keys.
 */
using System.Collections.Generic;

public class RentalAction : ActionBase
{
    /// <summary>
    /// The parameters share their names with the properties, so each assignment needs the this.
    /// prefix. Without it, the parameter would be assigned to itself and the property would keep
    /// its default.
    /// </summary>
    public RentalAction(string SessionId, string UserLease, string UserRental, string UserMonsterId, string MonsterId, string MonsterName, long SessionTime)
    {
        this.actionType = ActionLogType.RENTAL;

        this.SessionId = SessionId;
        this.UserLease = UserLease;
        this.UserRental = UserRental;
        this.UserMonsterId = UserMonsterId;
        this.MonsterId = MonsterId;
        this.MonsterName = MonsterName;
        this.SessionTime = SessionTime;
    }

    public string SessionId { get; private set; }
    public string UserLease { get; private set; }
    public string UserRental { get; private set; }
    public string UserMonsterId { get; private set; }
    public string MonsterId { get; private set; }
    public string MonsterName { get; private set; }
    public long SessionTime { get; private set; }

    public override Dictionary<string, object> Serialize()
    {
        return new Dictionary<string, object>() {
            { "session_id", SessionId },
            { "user_lease", UserLease },
            { "user_rental", UserRental },
            { "user_monster_id", UserMonsterId },
            { "monster_id", MonsterId },
            { "monster_name", MonsterName },
            { "session_time", SessionTime }
        };
    }
}
