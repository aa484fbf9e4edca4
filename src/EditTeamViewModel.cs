/*
 * Keeps the team edit carousel in sync with team data. It sets up the carousel from the current
 * team and the team count, rebuilds it when a monster changes, and on team changes refreshes the
 * total binding and the IsTeam1 flag. SetCurrentTeam and ResetUserTeamMonster write the carousel's
 * team back to the team service.
 */
using System;
using System.Linq;
using Foundation.Databinding.View;
using Foundation.Databinding;
using Foundation.Databinding.Model;
using AppData;

public class EditTeamViewModel : ModuleContext
{
	TeamService teamService = SF.Get<TeamService>();
	public BindingContext totalMonster;
	

	public LoopScrollViewTeamMonster loopScrollView;
	public MonsterBoxEditTeamSelectController monsterBoxEditTeamSelectController;

	bool _isTeam1 = false;
	public bool IsTeam1
	{
		get
		{
			return _isTeam1;
		}
		set
		{
			_isTeam1 = value;
			NotifyProperty("IsTeam1", value);
		}
	}

	public override void BeforeLoad()
	{
		base.BeforeLoad();

		if (loopScrollView != null)
		{
			// Team ids are numeric strings, parsed here into the carousel's team number.
			loopScrollView.Init(int.Parse(teamService.GetCurrentTeam().GetId()), teamService.GetAllTeam().Count);
		}
		RegisterListener<AppData.UserTeam>(OnChangeUserTeam);
		RegisterListener<AppData.UserMonster>(OnChangeUserMonster);
	}

	public void OnChangeUserMonster(AppData.UserMonster userMonster)
	{
		loopScrollView.Init(int.Parse(teamService.GetCurrentTeam().GetId()), teamService.GetAllTeam().Count);
	}

    public void OnChangeUserTeam(AppData.UserTeam changeTeam)
    {
        UpdateTotalTeam();
        OnChangeView();
    }

    public void UpdateTotalTeam()
	{
		if (totalMonster != null)
		{
			totalMonster.DataInstance = teamService.FindById(loopScrollView.CurrentTeam.ToString());
		}
	}

	public void SetCurrentTeam()
	{
		// Writes only when the carousel shows a different team from the current one.
		if (loopScrollView.CurrentTeam.ToString() != teamService.GetCurrentTeam().Id)
		{
			teamService.SetCurrentTeam(loopScrollView.CurrentTeam.ToString());
		}
	}

	AppData.UserTeam currentUserTeam;
	public void OnChangeView()
	{
		currentUserTeam = teamService.FindById(loopScrollView.CurrentTeam.ToString());
		// IsTeam1 is true for team 1 or for an empty team, and ResetUserTeamMonster skips both.
		// For example, team 3 whose ids are all null or empty counts as empty.
		if (loopScrollView.CurrentTeam == 1)
		{
			IsTeam1 = true;
		}
		else
		{
			IsTeam1 = CheckNullTeam();
		}

        if (monsterBoxEditTeamSelectController != null && monsterBoxEditTeamSelectController.isShow)
        {
            monsterBoxEditTeamSelectController.DeSelect();
            monsterBoxEditTeamSelectController.DeSelectIcon();
            monsterBoxEditTeamSelectController.currentTeam = loopScrollView.CurrentTeam;
            monsterBoxEditTeamSelectController.UpdateMonsterBox(loopScrollView.CurrentTeam);
        }
    }

	public bool CheckNullTeam()
	{
		// Reads currentUserTeam, so OnChangeView must set it first. A team with no ids at all
		// counts as empty.
		for (int i = 0; i < currentUserTeam.UserMonsterIdList.Count; i++)
		{
			if (!string.IsNullOrEmpty(currentUserTeam.UserMonsterIdList[i]))
			{
				return false;
			}
		}
		return true;
	}

	public void ResetUserTeamMonster()
	{
		if (!IsTeam1)
		{
			string teamId = loopScrollView.CurrentTeam.ToString();
			teamService.ResetTeam(teamId);
		}
	}
}
