/// <summary>
/// The monster a bonus pass gives or lets the player choose, looked up by its master id. Closing
/// answers 0, which runs the caller's callback.
/// </summary>
public class DialogInfoPassBonus : DialogContext
{
    private string _monsterId = string.Empty;
    private AppData.MasterMonster _curMonster;
    private bool _isShowIcon;
    private MonsterService monsterService = SF.Get<MonsterService>();

    public string MonsterId
    {
        get { return _monsterId; }
        set
        {
            _monsterId = value;
            NotifyProperty("MonsterId", value);
        }
    }

    public AppData.MasterMonster CurMonster
    {
        get { return _curMonster; }
        set
        {
            _curMonster = value;
            NotifyProperty("CurMonster", value);
            NotifyProperty("MonsterName", MonsterName);
        }
    }

    public string MonsterName
    {
        get { return _curMonster != null ? _curMonster.Title : string.Empty; }
    }

    public bool IsShowIcon
    {
        get { return _isShowIcon; }
        set
        {
            _isShowIcon = value;
            NotifyProperty("IsShowIcon", value);
        }
    }

    /// <summary>
    /// args[0] is the monster's master id, args[1] whether its picture is shown.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        MonsterId = args[0].ToString();
        IsShowIcon = (bool)args[1];
        CurMonster = monsterService.FindMasterMonsterById(MonsterId);
    }

    public void OnCloseDialog()
    {
        DialogCallBack(0);
    }
}
