using System.Collections.Generic;
using UnityEngine;
using AppData;

/// <summary>
/// Training arena, before tutorial A step 5: the player picks the opponent by hand. The screen
/// shows the player's teams (the carousel, with the generated training team last) and up to three
/// bot teams of the current training group. Choosing a bot keeps it as the training opponent
/// (TrainingArenaService.masterBotTeam) and goes on to the training match with the team on show.
/// </summary>
public class SceneArenaTrainingChoseEnemyViewModel : SceneContext
{
    private const int NUM_ENEMY_TEAM = 3;

    public LoopScrollViewChoseEnemyArenaTraining scrControl;

    private TrainingArenaService trainingArenaService = SF.Get<TrainingArenaService>();
    private TeamService teamService = SF.Get<TeamService>();

    private UserTeam _selectedTeam;
    private int _team;
    private UserTeam _curTeam;
    private int _totalPower;
    private List<MasterBotTeam> _enemyTeams = new List<MasterBotTeam>();
    private bool isSwitchState;

    protected override FooterButtonType ActiveFooterButton
    {
        get { return FooterButtonType.HOME; }
    }

    public int Team
    {
        get { return _team; }
        set
        {
            _team = value;
            NotifyProperty("Team", value);
        }
    }

    public UserTeam CurTeam
    {
        get { return _curTeam; }
        set
        {
            _curTeam = value;
            NotifyProperty("CurTeam", value);
        }
    }

    public int TotalPower
    {
        get { return _totalPower; }
        set
        {
            _totalPower = value;
            NotifyProperty("TotalPower", value);
        }
    }

    /// <summary>
    /// The bot teams offered, in random order; empty when no training group applies.
    /// </summary>
    public List<MasterBotTeam> EnemyTeams
    {
        get { return _enemyTeams; }
        set
        {
            _enemyTeams = value ?? new List<MasterBotTeam>();
            NotifyProperty("EnemyTeams", _enemyTeams);
            NotifyProperty("EnemyTeamCount", _enemyTeams.Count);
        }
    }

    public int EnemyTeamCount
    {
        get { return _enemyTeams.Count; }
    }

    /// <summary>
    /// args[0] is the team chosen on the training screen; the carousel opens on it.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        isSwitchState = false;
        _selectedTeam = args != null && args.Length > 0 ? args[0] as UserTeam : null;
        if (_selectedTeam == null)
        {
            _selectedTeam = teamService.GetCurrentTeam();
        }

        if (scrControl != null && _selectedTeam != null)
        {
            scrControl.teamSelect = this;
            scrControl.Init(trainingArenaService.CurrentUserTeam, teamService.GetAllTeam().Count, _selectedTeam);
        }

        EnemyTeams = trainingArenaService.GetMatchingBotTeams(NUM_ENEMY_TEAM);
        OnBtnBackClick = OnBack;
    }

    /// <summary>
    /// Called by the carousel with the 1-based index of the team on show.
    /// </summary>
    public void OnPageChange(int team)
    {
        if (isSwitchState || scrControl == null)
        {
            return;
        }
        Team = team;
        if (team >= 1 && team <= scrControl.listUserTeam.Count)
        {
            CurTeam = scrControl.listUserTeam[team - 1];
            int power = 0;
            if (CurTeam != null && CurTeam.UserMonsterList != null)
            {
                foreach (var monster in CurTeam.UserMonsterList)
                {
                    if (monster != null)
                    {
                        power += monster.MonsterPower;
                    }
                }
            }
            TotalPower = power;
        }
    }

    /// <summary>
    /// Shows the bot team's monsters, level and power.
    /// </summary>
    public void OnShowEnemyInfo(int index)
    {
        var botTeam = GetEnemyTeam(index);
        if (botTeam != null)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MASTER_BOT_TEAM_INFO, null, botTeam);
        }
    }

    /// <summary>
    /// Fights the bot team at index with the team on show. A team that is not valid for battle
    /// (empty slot, rental monster...) opens the same notice as the training screen.
    /// </summary>
    public void OnSelectEnemy(int index)
    {
        var botTeam = GetEnemyTeam(index);
        if (botTeam == null || isSwitchState || CurTeam == null)
        {
            return;
        }

        var validTeamInfo = teamService.IsValidTeam(CurTeam, true);
        if (validTeamInfo.result != BusinessResult.SUCCESS)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CONFIRM_ARENA,
                DialogContext.CreateCallBacks(new BaseContext.Callback(OnEditTeam)),
                GameDefine.INVALID_TEAM_TITLE, GameDefine.INVALID_TEAM_MSG, GameDefine.BTN_OK_TEAM_INVALID,
                GameDefine.BTN_CANCEL_TEAM_INVALID);
            return;
        }

        isSwitchState = true;
        trainingArenaService.masterBotTeam = botTeam;
        trainingArenaService.CurrentUserTeam = Team;
        teamService.SetCurrentTeam(Team.ToString());
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_ARENA_TRAINING_AUTO_JOIN, CurTeam, botTeam);
    }

    public void OnEditTeam(params object[] args)
    {
        isSwitchState = true;
        teamService.SetCurrentTeam(Team.ToString());
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_EDIT_TEAM_MONSTER);
    }

    public void OnBack()
    {
        isSwitchState = true;
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_GACHI_TRAINING_MODE);
    }

    private MasterBotTeam GetEnemyTeam(int index)
    {
        if (_enemyTeams == null || index < 0 || index >= _enemyTeams.Count)
        {
            return null;
        }
        return _enemyTeams[index];
    }
}
