/*
 * Shows one team on a team-selection screen: its name, three monster slots, per-slot
 * stage-condition markers and combined stats. UpdateData starts a coroutine that sets the name and
 * block flags depending on whether TeamService knows the team id. The coroutine refreshes one slot
 * per frame and checks each slot's monster against the current stage. Finally it assigns UserTeam,
 * whose setter recomputes the totals including the helper monster. Stage and helper come from
 * selectTeamViewModel or selectTeamMultiViewModel; CheckUserCondition prefers the single-team one
 * when both are set.
 */
using Foundation.Databinding;
using System.Collections;
using UnityEngine;

[SerializeField]
public class TeamBattle : ModuleContext
{
    public MonsterOverLimitController monsterOverLimitController;
    public SceneSelectTeamViewModel selectTeamViewModel;
    /// <summary>
    /// When set, slot index 2 is not validated against the stage in UpdateDataInternal.
    /// </summary>
    public SceneSelectTeamMultiViewModel selectTeamMultiViewModel;

	[SerializeField]
    private string _teamName = string.Empty;
    public string TeamName
    {
        get
        {
            return _teamName;
        }
        set
        {
            _teamName = value;
            NotifyProperty("TeamName", value);
        }
    }

    [SerializeField]
    private string _teamNameSort = string.Empty;
    public string TeamNameSort
    {
        get
        {
            return _teamNameSort;
        }
        set
        {
            _teamNameSort = value;
            NotifyProperty("TeamNameSort", value);
        }
    }

    /// <summary>
    /// Three fixed slots, indexed in step with UserTeam.UserMonsterList; slots beyond the end of
    /// that list are bound to no monster.
    /// </summary>
    [SerializeField]
    public MonsterInfoBattle[] monsterDetail = new MonsterInfoBattle[3];

    [SerializeField]
    private bool _blockAuto = false;
    public bool BlockAuto
    {
        get
        {
            return _blockAuto;
        }
        set
        {
            _blockAuto = value;
            NotifyProperty("BlockAuto", value);
        }
    }

    [SerializeField]
    private bool _blockEdit = false;
    public bool BlockEdit
    {
        get
        {
            return _blockEdit;
        }
        set
        {
            _blockEdit = value;
            NotifyProperty("BlockEdit", value);
        }
    }

    [SerializeField]
    private long _hp;
    public long HP
    {
        get
        {
            return _hp;
        }
        set
        {
            _hp = value;
            NotifyProperty("HP", value);
        }
    }

    [SerializeField]
    private long _atk;
    public long ATK
    {
        get
        {
            return _atk;
        }
        set
        {
            _atk = value;
            NotifyProperty("ATK", value);
        }
    }

    [SerializeField]
    private long _def;
    public long DEF
    {
        get
        {
            return _def;
        }
        set
        {
            _def = value;
            NotifyProperty("DEF", value);
        }
    }

    [SerializeField]
    private long _speed;
    public long SPEED
    {
        get
        {
            return _speed;
        }
        set
        {
            _speed = value;
            NotifyProperty("SPEED", value);
        }
    }

    private AppData.UserTeam _userTeam;
    /// <summary>
    /// Resolved once through SF.Get when the component is constructed.
    /// </summary>
    private StageService stageService = SF.Get<StageService>();
    public AppData.UserTeam UserTeam
    {
        get
        {
            return _userTeam;
        }
        // Notifies and then recomputes the totals from the new team.
        set
        {
            _userTeam = value;
            NotifyProperty("UserTeam", value);
            SetTotalIndex();
        }
    }



    /// <summary>
    /// Adds the helper monster's stats to the team totals. For example, team TotalHP 5000 and
    /// helper HP 1200 give HP 6200. Reads UserTeam, so that property must already hold a team.
    /// Without a single-team view model or helper, nothing is recomputed, and HP, ATK, DEF and
    /// SPEED keep their previous values.
    /// </summary>
    public void SetTotalIndex()
    {
        if (selectTeamViewModel != null && selectTeamViewModel.HelperMonster!=null)
        {
            HP = UserTeam.TotalHP+selectTeamViewModel.HelperMonster.HP;
            ATK = UserTeam.TotalATK + selectTeamViewModel.HelperMonster.ATK;
            DEF = UserTeam.TotalDEF + selectTeamViewModel.HelperMonster.DEF;
            SPEED = UserTeam.TotalSpeed + selectTeamViewModel.HelperMonster.SPEED;
            if (monsterOverLimitController != null)
            {
                monsterOverLimitController.InitContentOverLimit(selectTeamViewModel.HelperMonster, true);
            }
        }
    }

    /// <summary>
    /// A null team is ignored and no coroutine starts.
    /// </summary>
    public void UpdateData(AppData.UserTeam userTeam)
    {
        if (userTeam != null)
        {
            StartCoroutine(UpdateDataInternal(userTeam));
        }
    }

    private IEnumerator UpdateDataInternal(AppData.UserTeam userTeam)
    {
        // A team id unknown to TeamService is shown as the auto team: auto is blocked and both
        // names come from constants. BlockEdit is left as it was in this branch.
        if (SF.Get<TeamService>().FindById(userTeam.Id) == null)
        {
            BlockAuto = true;
            TeamName = GameDefine.AUTO_TEAM;
            TeamNameSort = GameDefine.AUTO;
        }
        else
        {
            BlockAuto = false;
            BlockEdit = false;
            // The CURRENT_TEAM format string receives the team id.
            TeamName = string.Format(GameDefine.CURRENT_TEAM, userTeam.GetId());
            TeamNameSort = string.Format(GameDefine.CURRENT_TEAM, userTeam.GetId());
        }

        // One slot per frame because of the yield, so a refresh takes three frames. UserTeam and
        // the totals change only after the last slot.
        for (var i = 0; i < monsterDetail.Length; ++i)
        {
            // Slots past the end of the list get null. For example, a team of two monsters leaves
            // slot 2 empty.
            AppData.UserMonster slotMonster = i < userTeam.UserMonsterList.Count ? userTeam.UserMonsterList[i] : null;
            // Rebinds only on change. A null on either side counts as changed, so empty slots are
            // reassigned every time.
            if (IsMonsterChanged(monsterDetail[i].UserMonster, slotMonster))
            {
                monsterDetail[i].UserMonster = slotMonster;
                
            }

            // Slots 0 and 1, or every slot in single mode, are validated. In multi mode slot 2 is
            // only marked when ShowCondition is true, and otherwise keeps its previous marker.
            if (selectTeamMultiViewModel == null || i == 0 || i == 1)
            {
                CheckUserCondition(monsterDetail[i]);
            }
            else
            {
                if (selectTeamMultiViewModel.ShowCondition)
                {
                    monsterDetail[i].CheckConditionStage = true;
                }
            }
			yield return null;
        }
        UserTeam = userTeam;
    }

    /// <summary>
    /// CheckConditionStage true flags a slot: the slot is empty or its monster fails
    /// ValidateConditionMonster for the stage. It is false when the monster passes or conditions
    /// are hidden. With neither view model set, the slot is left untouched.
    /// </summary>
    public void CheckUserCondition(MonsterInfoBattle userMonster)
    {
        if (selectTeamViewModel != null)
        {
            if (selectTeamViewModel.ShowCondition)
            {
                if (userMonster.UserMonster != null)
                {
                    var resultCondition = stageService.ValidateConditionMonster(userMonster.UserMonster.MasterMonster.Id, selectTeamViewModel.userStage.MasterStage.Id);
                    if (resultCondition.result == BusinessResult.SUCCESS)
                    {
                        userMonster.CheckConditionStage = false;
                    }
                    else
                    {
                        userMonster.CheckConditionStage = true;
                    }
                }
                else
                {
                    userMonster.CheckConditionStage = true;
                }
            }
            else
            {
                userMonster.CheckConditionStage = false;
            }
        }
        else if (selectTeamMultiViewModel != null)
        {
            // The multi screen also needs a master stage. Without one, conditions count as hidden
            // and the flag is cleared.
            if (selectTeamMultiViewModel.ShowCondition && selectTeamMultiViewModel.masterStage != null)
            {
                if (userMonster.UserMonster != null)
                {
                    var resultCondition = stageService.ValidateConditionMonster(userMonster.UserMonster.MasterMonster.Id, selectTeamMultiViewModel.masterStage.Id);
                    if (resultCondition.result == BusinessResult.SUCCESS)
                    {
                        userMonster.CheckConditionStage = false;
                    }
                    else
                    {
                        userMonster.CheckConditionStage = true;
                    }
                }
                else
                {
                    userMonster.CheckConditionStage = true;
                }
            }
            else
            {
                userMonster.CheckConditionStage = false;
            }
        }
    }

    /// <summary>
    /// Equality is the id plus the four stats; other fields are ignored. Either argument being null
    /// always counts as a change.
    /// </summary>
    private bool IsMonsterChanged(AppData.UserMonster monster1, AppData.UserMonster monster2)
    {
        if (monster1 == null || monster2 == null)
        {
            return true;
        }

        if (monster1.Id != monster2.Id || monster1.HP != monster2.HP || monster1.ATK != monster2.ATK || monster1.DEF != monster2.DEF || monster1.SPEED != monster2.SPEED)
        {
            return true;
        }

        return false;
    }
}
