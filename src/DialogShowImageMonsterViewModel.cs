/*
 * Dialog that shows the monster whose id is in args[0], exposing both the id and its master record
 * as bound properties.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogShowImageMonsterViewModel : DialogContext {
    private string _monsterId = string.Empty;
    public Image IconMonster;
    private AppData.MasterMonster _curMonster;
    private MonsterService monsterService = SF.Get<MonsterService>();
    
    public string MonsterId {
        get { return _monsterId;}
        set {
            _monsterId = value;
            NotifyProperty("MonsterId", value);
        }
    }

    public AppData.MasterMonster CurMonster {
        get { return _curMonster; }
        set {
            _curMonster = value;
            NotifyProperty("CurMonster", value);
        }
    }
    
    
    public override void PassParams(params object[] args) {
        base.PassParams(args);

        MonsterId = args[0].ToString();
        CurMonster = monsterService.FindMasterMonsterById(MonsterId);
    }

    public void OnCloseDialog() {
        DialogCallBack((int) ButtonType.CLOSE);
    }

    /// <summary>
    /// Clearing the sprite after hiding keeps the last monster's image from carrying into the next
    /// showing.
    /// </summary>
    public override void AfterHide() {
        base.AfterHide();
        IconMonster.sprite = null;
    }
}
