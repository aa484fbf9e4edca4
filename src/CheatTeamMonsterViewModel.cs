/*
 * A test screen for battle simulations. It has seven monster slots, each filled by its own button
 * and dialog callback, plus text fields that set the run options. BattleTeam runs slots 1–3
 * against slots 4–6. BattleSingleTeam runs either a path entered as text or slots 1, 2, 3 and 04
 * against a stage. Any non-empty result is shown in a result dialog.
 */
using Foundation.Databinding.View;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Battle;
using AppData;

public class CheatTeamMonsterViewModel : SceneContext
{
    public static string filePath = string.Empty;
    public MonsterDetailInfor MonsterDetailInfor1;
    public MonsterDetailInfor MonsterDetailInfor2;
    public MonsterDetailInfor MonsterDetailInfor3;
    /// <summary>
    /// Slot 04 is the fourth member of the single team. Slots 4, 5 and 6 form the opposing team in
    /// BattleTeam.
    /// </summary>
    public MonsterDetailInfor MonsterDetailInfor04;
    public MonsterDetailInfor MonsterDetailInfor4;
    public MonsterDetailInfor MonsterDetailInfor5;
    public MonsterDetailInfor MonsterDetailInfor6;
    public InputField RepeatTime;
    public InputField StageID;
    public InputField LimitContinue;
    public InputField AdvanceAuto;
    public InputField Path;

    /// <summary>
    /// Each OnClickAddMonster method opens the same picker dialog. It differs only in the callback,
    /// which fills the matching slot.
    /// </summary>
    public void OnClickAddMonster1()
    {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_ADD_MONSTER_FOR_CHEAT_TEAM, DialogContext.CreateCallBacks(OnAddMonster1));
    }

    public void OnClickAddMonster2()
    {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_ADD_MONSTER_FOR_CHEAT_TEAM, DialogContext.CreateCallBacks(OnAddMonster2));
    }

    public void OnClickAddMonster3()
    {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_ADD_MONSTER_FOR_CHEAT_TEAM, DialogContext.CreateCallBacks(OnAddMonster3));
    }

    public void OnClickAddMonster04()
    {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_ADD_MONSTER_FOR_CHEAT_TEAM, DialogContext.CreateCallBacks(OnAddMonster04));
    }
    
    public void OnClickAddMonster4()
    {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_ADD_MONSTER_FOR_CHEAT_TEAM, DialogContext.CreateCallBacks(OnAddMonster4));
    }

    public void OnClickAddMonster5()
    {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_ADD_MONSTER_FOR_CHEAT_TEAM, DialogContext.CreateCallBacks(OnAddMonster5));
    }

    public void OnClickAddMonster6()
    {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_ADD_MONSTER_FOR_CHEAT_TEAM, DialogContext.CreateCallBacks(OnAddMonster6));
    }

    /// <summary>
    /// The picked monster arrives as the first argument. A null or empty args leaves the slot as it
    /// was; a value that is not a UserMonster makes the cast throw.
    /// </summary>
    public void OnAddMonster1(params object[] args)
    {
        if (args != null && args.Length > 0)
        {
            var userMonster = (UserMonster)args[0];
            this.MonsterDetailInfor1.UserMonster = userMonster;
        }
    }

    public void OnAddMonster2(params object[] args)
    {
        if (args != null && args.Length > 0)
        {
            var userMonster = (UserMonster)args[0];
            this.MonsterDetailInfor2.UserMonster = userMonster;
        }
    }

    public void OnAddMonster3(params object[] args)
    {
        if (args != null && args.Length > 0)
        {
            var userMonster = (UserMonster)args[0];
            this.MonsterDetailInfor3.UserMonster = userMonster;
        }
    }

    public void OnAddMonster04(params object[] args)
    {
        if (args != null && args.Length > 0)
        {
            var userMonster = (UserMonster)args[0];
            this.MonsterDetailInfor04.UserMonster = userMonster;
        }
    }

    public void OnAddMonster4(params object[] args)
    {
        if (args != null && args.Length > 0)
        {
            var userMonster = (UserMonster)args[0];
            this.MonsterDetailInfor4.UserMonster = userMonster;
        }
    }

    public void OnAddMonster5(params object[] args)
    {
        if (args != null && args.Length > 0)
        {
            var userMonster = (UserMonster)args[0];
            this.MonsterDetailInfor5.UserMonster = userMonster;
        }
    }

    public void OnAddMonster6(params object[] args)
    {
        if (args != null && args.Length > 0)
        {
            var userMonster = (UserMonster)args[0];
            this.MonsterDetailInfor6.UserMonster = userMonster;
        }
    }

    public void BattleTeam()
    {
        // Needs slots 1–6 filled; slot 04 is not checked or used here.
        if(CheckTeam())
        {
            Debug.LogError("Team can battle");
            var team1 = new List<UserMonster>();
            var team2 = new List<UserMonster>();

            team1.Add(MonsterDetailInfor1.UserMonster);
            team1.Add(MonsterDetailInfor2.UserMonster);
            team1.Add(MonsterDetailInfor3.UserMonster);

            team2.Add(MonsterDetailInfor4.UserMonster);
            team2.Add(MonsterDetailInfor5.UserMonster);
            team2.Add(MonsterDetailInfor6.UserMonster);

            int countLoop = 0;
            // Empty or non-numeric text falls back to 1. Text such as "0" parses and is passed on
            // unchanged.
            if(!int.TryParse(RepeatTime.text, out countLoop))
            {
                countLoop = 1;
            }
            var result = BattleAI.SimulationBattle(team1, team2, countLoop, true);

            // The result is passed to the dialog as an extra argument. Its callback is
            // OnAddMonster4, so a UserMonster returned as the first argument would be stored in
            // slot 4.
            if(result != null && result.Count > 0)
            {
                SceneManager.Instance.ShowCustomDialog
                (ContextEnum.DIALOG_SIMULATION_RESULT, DialogContext.CreateCallBacks(OnAddMonster4), result);
            }
        }
        else
        {
            
        }
    }

    public void BattleSingleTeam()
    {
        var Id = Path.text;
        // Turns forward slashes into backslashes, so "a/b" becomes "a\b".
        Id = Id.Replace('/','\\');
        var stageId = StageID.text;
        // An empty stage id becomes "1". Any other text is passed on without checking that it is a
        // number.
        if (string.IsNullOrEmpty(stageId))
        {
            stageId = "1";
        }
        int countLoop = 0;
        if(!int.TryParse(RepeatTime.text, out countLoop))
        {
            countLoop = 1;
        }
        int limitContinue = 0;
        // Like the repeat count, this falls back to 1 when the text does not parse.
        if(!int.TryParse(LimitContinue.text, out limitContinue))
        {
            limitContinue = 1;
        }
        bool advanceAuto;
        // Empty text means false. Otherwise int.Parse throws on non-numeric text, and only "1"
        // gives true; "2", for example, gives false.
        if(string.IsNullOrEmpty(AdvanceAuto.text))
        {
            advanceAuto = false;
        }
        else 
        {
            advanceAuto = int.Parse(AdvanceAuto.text) == 1 ? true : false;
        }
        
        // A non-empty path wins. The slots are ignored, and this call's result is not shown.
        if(!string.IsNullOrEmpty(Id))
        {
           BattleAI.SimulationSingle(Id, stageId, countLoop, limitContinue, advanceAuto);
        }
        else if(CheckTeamSingle())
        {
            Debug.LogError("Team can battle");
            var team1 = new List<UserMonster>();
            
            team1.Add(MonsterDetailInfor1.UserMonster);
            team1.Add(MonsterDetailInfor2.UserMonster);
            team1.Add(MonsterDetailInfor3.UserMonster);
            // The single team uses slot 04, not slot 4.
            team1.Add(MonsterDetailInfor04.UserMonster);

            var result   = BattleAI.SimulationSingle(team1, stageId, countLoop, limitContinue, advanceAuto);
            
            if(result != null && result.Count > 0)
            {
                SceneManager.Instance.ShowCustomDialog
                (ContextEnum.DIALOG_SIMULATION_RESULT, DialogContext.CreateCallBacks(OnAddMonster4), result);
            }
        }
    }
    
    public void OpenFile()
    {
    }
    
    public bool CheckTeam()
    {
        bool isTeamFull = false;
        // All six battle slots must be set. Slot 04 does not count here.
        if (MonsterDetailInfor1.UserMonster != null
            && MonsterDetailInfor2.UserMonster != null
            && MonsterDetailInfor3.UserMonster != null
            && MonsterDetailInfor4.UserMonster != null
            && MonsterDetailInfor5.UserMonster != null
            && MonsterDetailInfor6.UserMonster != null)
        {
            isTeamFull = true;
        }

        return isTeamFull;
    }
    
    public bool CheckTeamSingle()
    {
        bool isTeamFull = false;
        // Only the four single-team slots are checked.
        if (MonsterDetailInfor1.UserMonster != null
            && MonsterDetailInfor2.UserMonster != null
            && MonsterDetailInfor3.UserMonster != null
            && MonsterDetailInfor04.UserMonster != null)
        {
            isTeamFull = true;
        }

        return isTeamFull;
    }

    public void Exit()
    {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
    }

    public void OnHoldMonster(BindingContext bind)
    {
        // The bound data is cast to UserMonster. A null value opens nothing.
        var userMonster = (UserMonster)bind.DataInstance;
        if (userMonster != null)
        {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_MONSTER_DETAIL, userMonster,
                MonsterDetailView.DetailType.OTHER);
        }
    }

    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.MONSTER;
        }
    }

    public override List<ContextEnum> HideModules()
    {
        return new List<ContextEnum>() { ContextEnum.MODULE_HEADER, ContextEnum.MODULE_FOOTER };
    }
}
