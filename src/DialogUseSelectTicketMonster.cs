/*
 * Extends the arena confirm dialog with a monster passed as the fifth argument. It shows the
 * monster's thumbnail and one button each for its evolution and fusion. A button is shown only
 * when its target id is neither empty nor "0". Each handler opens the max-parameter dialog for its
 * target monster.
 */
using AppData;

public class DialogUseSelectTicketMonster : DialogConfirmArenaViewModel
{

    #region variable    
    private string _monsterImageId = string.Empty;
    private MasterMonster monster;
    /// <summary>
    /// Both flags start true, and a call with fewer than five arguments leaves them unchanged.
    /// </summary>
    private bool _isShowFusionBtn = true;
    private bool _isShowEvolutionBtn = true;
    string MonsterIdEvolution = string.Empty;
    string MonsterIdFusion = string.Empty;
    #endregion
    #region property

    public string MonsterImageId
    {
        set
        {
            _monsterImageId = value;
            NotifyProperty("MonsterImageId", value);
        }
        get
        {
            return _monsterImageId;
        }
    }

	public bool IsShowFusionBtn
    {
        set
        {
            _isShowFusionBtn = value;
            NotifyProperty("IsShowFusionBtn", value);
        }
        get
        {
            return _isShowFusionBtn;
        }
    }

	public bool IsShowEvolutionBtn
    {
        set
        {
            _isShowEvolutionBtn = value;
            NotifyProperty("IsShowEvolutionBtn", value);
        }
        get
        {
            return _isShowEvolutionBtn;
        }
    }

    #endregion
    public override void PassParams(params object[] args)
    {
        // The ids are cleared before anything else, so a previous monster's target cannot carry
        // over.
        MonsterIdEvolution = string.Empty;
        MonsterIdFusion = string.Empty;
        base.PassParams(args);
    	if (args != null && args.Length >= 5)
    	{
	        monster =  (MasterMonster)args[4];
			if (monster != null) {
                MonsterImageId = monster.ThumbnailImageId;
                // EvolutionObj is preferred over TransformEvolutionObj. A monster with both uses
                // EvolutionObj's id, and an id of "0" counts as no target.
                if (monster.EvolutionObj != null)
                {
                    MonsterIdEvolution = monster.EvolutionObj.MonsterId;
                }
                else if (monster.TransformEvolutionObj != null)
                {
                    MonsterIdEvolution = monster.TransformEvolutionObj.MonsterId;
                }
                IsShowEvolutionBtn = !string.IsNullOrEmpty(MonsterIdEvolution) && MonsterIdEvolution != "0";
                if (monster.FusionObj != null)
                {
                    MonsterIdFusion = monster.FusionObj.MonsterId;
                }
                else if (monster.TransformFusionObj != null)
                {
                    MonsterIdFusion = monster.TransformFusionObj.MonsterId;
                }
                IsShowFusionBtn = !string.IsNullOrEmpty(MonsterIdFusion) && MonsterIdFusion != "0";
            }
            else
            {
                // A null monster hides both buttons.
                IsShowEvolutionBtn = false;
                IsShowFusionBtn = false;
            }	        
	    }
    }

    public void OnShowMonsterMaxParamEvo()
    {
        // Applies the same test that decided whether the evolution button is visible.
        if (monster != null &&!string.IsNullOrEmpty(MonsterIdEvolution) && MonsterIdEvolution != "0")
        {
            SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_MONSTER_MAX_PARAM, null, MonsterIdEvolution);
        }

    }

    public void OnShowMonsterMaxParamFusion()
    {
        // The fusion id is read again from the monster here, FusionObj first, rather than taken
        // from MonsterIdFusion.
        if (monster != null )
        {
            if (monster.FusionObj != null)
            {
                SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_MONSTER_MAX_PARAM, null, monster.FusionObj.MonsterId);
            }
            else if (monster.TransformFusionObj != null)
            {
                SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_MONSTER_MAX_PARAM, null, monster.TransformFusionObj.MonsterId);
            }
            
        }
    }

}
