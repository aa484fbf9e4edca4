using System;
using System.Collections.Generic;
using System.Linq;
using AppData;
using BriteLix;

/// <summary>
/// The player's teams (UserTeam "1", "2", ...), each an ordered list of TEAM_SIZE user monster ids
/// where an empty id is an empty slot and slot 0 is the leader. The current team id is kept on
/// UserInfo.CurrentTeamId. Positions given to EditTeam are 1-based.
/// </summary>
public class TeamService : DomainService<UserTeam>, IService
{
    public const int TEAM_SIZE = 3;

    private static string _lastCurrentTeamId;

    public TeamService()
    {
        crud = CRUDFactory.GetCRUDByModel<UserTeam>();
    }

    public void Init()
    {
    }

    /// <summary>
    /// Forgets what is kept between service instances (on a game reset).
    /// </summary>
    public static void Reset()
    {
        _lastCurrentTeamId = null;
    }

    private UserInfo GetUserInfo()
    {
        return CRUDFactory.GetCRUDByModel<UserInfo>().FindOne();
    }

    private static int TeamOrder(UserTeam team)
    {
        int n;
        return int.TryParse(team.Id, out n) ? n : int.MaxValue;
    }

    /// <summary>
    /// Every team of the player, by team number. A new list each call.
    /// </summary>
    public List<UserTeam> GetAllTeam()
    {
        var all = crud.GetListAll();
        if (all == null)
        {
            return new List<UserTeam>();
        }
        return all.Where(t => t != null).OrderBy(TeamOrder).ToList();
    }

    public UserTeam GetCurrentTeam()
    {
        UserInfo userInfo = GetUserInfo();
        string teamId = userInfo != null && !string.IsNullOrEmpty(userInfo.CurrentTeamId) ? userInfo.CurrentTeamId : _lastCurrentTeamId;
        UserTeam team = string.IsNullOrEmpty(teamId) ? null : crud.FindById(teamId);
        if (team == null)
        {
            team = crud.FindById("1") ?? GetAllTeam().FirstOrDefault();
        }
        return team;
    }

    public void SetCurrentTeam(string teamId)
    {
        if (string.IsNullOrEmpty(teamId) || crud.FindById(teamId) == null)
        {
            return;
        }
        _lastCurrentTeamId = teamId;
        var userInfoCrud = CRUDFactory.GetCRUDByModel<UserInfo>();
        UserInfo userInfo = userInfoCrud.FindOne();
        if (userInfo != null && userInfo.CurrentTeamId != teamId)
        {
            userInfo.SetCurrentTeamId(teamId);
            userInfoCrud.Update(userInfo);
        }
    }

    /// <summary>
    /// The leader (slot 0) of the current team, or null when that slot is empty. A copy read from the table, not the
    /// box's record: PlayStage gives it a fresh id before publishing it as helper history.
    /// </summary>
    public UserMonster GetCurrentLeader()
    {
        UserTeam team = GetCurrentTeam();
        if (team == null)
        {
            return null;
        }
        UserMonster leader = team.UserMonsterList.FirstOrDefault();
        return leader == null ? null : SF.Get<MonsterService>().GetUserMonsterById(leader.Id, true);
    }

    private static void Normalize(UserTeam team)
    {
        if (team.UserMonsterIdList == null)
        {
            team.UserMonsterIdList = new List<string>();
        }
        for (int i = 0; i < team.UserMonsterIdList.Count; i++)
        {
            if (team.UserMonsterIdList[i] == null)
            {
                team.UserMonsterIdList[i] = string.Empty;
            }
        }
        while (team.UserMonsterIdList.Count < TEAM_SIZE)
        {
            team.UserMonsterIdList.Add(string.Empty);
        }
    }

    /// <summary>
    /// Puts the monster at the 1-based position of the team; if it was in another slot of that team,
    /// that slot becomes empty. A team not there yet is made.
    /// </summary>
    public void EditTeam(string teamId, string userMonsterId, int position)
    {
        if (string.IsNullOrEmpty(teamId) || position < 1)
        {
            return;
        }
        UserTeam team = crud.FindById(teamId);
        bool isNew = team == null;
        if (isNew)
        {
            team = new UserTeam { Id = teamId };
        }
        Normalize(team);
        while (team.UserMonsterIdList.Count < position)
        {
            team.UserMonsterIdList.Add(string.Empty);
        }
        string id = userMonsterId ?? string.Empty;
        if (id != string.Empty)
        {
            // A monster already elsewhere in the team trades places with the one at the target slot (a move when
            // that slot is empty), as the team edit screen expects.
            for (int i = 0; i < team.UserMonsterIdList.Count; i++)
            {
                if (i != position - 1 && team.UserMonsterIdList[i] == id)
                {
                    team.UserMonsterIdList[i] = team.UserMonsterIdList[position - 1] ?? string.Empty;
                }
            }
        }
        team.UserMonsterIdList[position - 1] = id;
        team.Refresh();
        if (isNew)
        {
            crud.Insert(team);
        }
        else
        {
            crud.Update(team);
        }
    }

    /// <summary>
    /// Empties every slot of the team.
    /// </summary>
    public void ResetTeam(string teamId)
    {
        UserTeam team = crud.FindById(teamId);
        if (team == null)
        {
            return;
        }
        team.UserMonsterIdList = new List<string>();
        Normalize(team);
        team.Refresh();
        crud.Update(team);
    }

    /// <summary>
    /// Takes the monster out of every team (its slots become empty).
    /// </summary>
    public void ReleaseMonsterInTeam(string userMonsterId)
    {
        if (string.IsNullOrEmpty(userMonsterId))
        {
            return;
        }
        foreach (UserTeam team in GetAllTeam())
        {
            if (team.UserMonsterIdList == null || !team.UserMonsterIdList.Contains(userMonsterId))
            {
                continue;
            }
            for (int i = 0; i < team.UserMonsterIdList.Count; i++)
            {
                if (team.UserMonsterIdList[i] == userMonsterId)
                {
                    team.UserMonsterIdList[i] = string.Empty;
                }
            }
            team.Refresh();
            crud.Update(team);
        }
    }

    public bool isUserMonsterInTeam(string userMonsterId)
    {
        if (string.IsNullOrEmpty(userMonsterId))
        {
            return false;
        }
        return GetAllTeam().Any(t => t.UserMonsterIdList != null && t.UserMonsterIdList.Contains(userMonsterId));
    }

    /// <summary>
    /// Whether a monster of any team uses this animation (so its art must stay loaded).
    /// </summary>
    public bool isMonsterInTeam(string animationId)
    {
        if (string.IsNullOrEmpty(animationId))
        {
            return false;
        }
        foreach (UserTeam team in GetAllTeam())
        {
            foreach (UserMonster monster in team.UserMonsterList)
            {
                if (monster != null && monster.MasterMonster != null && monster.MasterMonster.AnimationId == animationId)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Brings the teams in line after a rank change: team 1 exists and every team has its
    /// TEAM_SIZE slots.
    /// </summary>
    public void SetTeamByLevel()
    {
        if (crud.FindById("1") == null)
        {
            var first = new UserTeam { Id = "1" };
            Normalize(first);
            crud.Insert(first);
        }
        foreach (UserTeam team in GetAllTeam())
        {
            int before = team.UserMonsterIdList == null ? -1 : team.UserMonsterIdList.Count;
            Normalize(team);
            if (before != team.UserMonsterIdList.Count)
            {
                crud.Update(team);
            }
        }
    }

    public BusinessResultData IsValidTeam(string teamId)
    {
        return IsValidTeam(teamId, false);
    }

    public BusinessResultData IsValidTeam(string teamId, bool requireFull)
    {
        var result = new BusinessResultData();
        string message;
        result.result = Check(string.IsNullOrEmpty(teamId) ? null : crud.FindById(teamId), requireFull, out message);
        result.message = message;
        return result;
    }

    public ServiceResult IsValidTeam(UserTeam team, bool requireFull)
    {
        var result = new ServiceResult();
        string message;
        result.result = Check(team, requireFull, out message);
        result.message = message;
        return result;
    }

    /// <summary>
    /// A team can fight when it has a leader and none of its monsters is in a rental; with
    /// requireFull every slot must be filled too.
    /// </summary>
    private static int Check(UserTeam team, bool requireFull, out string message)
    {
        message = null;
        if (team == null)
        {
            message = "team not found";
            return BusinessResult.FAIL;
        }
        List<UserMonster> monsters = team.UserMonsterList;
        if (monsters.Count == 0 || monsters[0] == null)
        {
            message = "team has no leader";
            return BusinessResult.FAIL;
        }
        if (requireFull && (monsters.Count < TEAM_SIZE || monsters.Any(m => m == null)))
        {
            message = "team has an empty slot";
            return BusinessResult.FAIL;
        }
        if (monsters.Any(m => m != null && m.RentalStatusType != RentalStatusTypeEnum.NONE))
        {
            message = "team has a monster in rental";
            return BusinessResult.FAIL;
        }
        return BusinessResult.SUCCESS;
    }

    private static UserTeam BuildAutoTeam(IEnumerable<UserMonster> ordered)
    {
        var team = new UserTeam { Id = string.Empty, UserMonsterIdList = new List<string>() };
        foreach (UserMonster monster in ordered.Take(TEAM_SIZE))
        {
            team.UserMonsterIdList.Add(monster.Id);
        }
        Normalize(team);
        return team;
    }

    private static List<UserMonster> FreeMonsters()
    {
        var all = CRUDFactory.GetCRUDByModel<UserMonster>().GetListAll() ?? new List<UserMonster>();
        return all.Where(m => m != null && m.RentalStatusType == RentalStatusTypeEnum.NONE).ToList();
    }

    /// <summary>
    /// A team made for the stage, not saved: the strongest free monsters, those of the stage's
    /// recommended attribute first. The caller gives it an id.
    /// </summary>
    public UserTeam GetOneAutoTeam(MasterArea masterArea, MasterStage masterStage, Battle.BattleType battleType)
    {
        AttributeTypeEnum recommend = masterStage != null ? masterStage.AttributeMonsterRecommend : AttributeTypeEnum.NONE;
        var ordered = FreeMonsters()
            .OrderByDescending(m => recommend != AttributeTypeEnum.NONE && m.AttributeType == recommend)
            .ThenByDescending(m => m.MonsterPower);
        return BuildAutoTeam(ordered);
    }

    /// <summary>
    /// The training arena's ready-made team, not saved: the strongest free monsters.
    /// </summary>
    public UserTeam GetAutoTeamTrainingArena()
    {
        return BuildAutoTeam(FreeMonsters().OrderByDescending(m => m.MonsterPower));
    }
}
