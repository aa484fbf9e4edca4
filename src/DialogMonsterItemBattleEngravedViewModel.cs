using Foundation.Databinding.View;

/// <summary>
/// Tells which rune was just gained and asks for the monster to engrave it on. OK answers 0 (yes),
/// which the caller takes on to monster selection; cancel answers 1.
/// </summary>
public class DialogMonsterItemBattleEngravedViewModel : DialogContext
{
    private AppData.MasterMonsterItem _monsterItem;

    public AppData.MasterMonsterItem MonsterItem
    {
        get { return _monsterItem; }
        set
        {
            _monsterItem = value;
            NotifyProperty("MonsterItem", value);
        }
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        MonsterItem = args != null && args.Length > 0 ? args[0] as AppData.MasterMonsterItem : null;
    }

    public void OnClickOK()
    {
        DialogCallBack(0);
    }

    public void OnClickCancel()
    {
        DialogCallBack(1);
    }
}
