using AppData;

/// <summary>
/// Where a monster or a material is got: its name and the area it comes from. Tapping the area
/// closes the dialog and opens that area's quest screen with the area selected. Closing answers 0,
/// which runs the caller's callback.
/// </summary>
public class DialogMaterialDetails : DialogContext
{
    private bool _isMonster;
    private MasterMonster _monster;
    private MasterMaterial _material;
    private string _name = string.Empty;
    private UserArea _area;
    private AreaDetailTypeEnum _detailType = AreaDetailTypeEnum.NONE;

    /// <summary>
    /// The player's monster the area is recommended for (KILLER_MONSTER); it goes on to the event
    /// quest screen, which marks the stages where it is a killer.
    /// </summary>
    private UserMonster killerMonster;

    private AreaService areaService = SF.Get<AreaService>();

    public bool IsMonster
    {
        get { return _isMonster; }
        set
        {
            _isMonster = value;
            NotifyProperty("IsMonster", value);
        }
    }

    public MasterMonster Monster
    {
        get { return _monster; }
        set
        {
            _monster = value;
            NotifyProperty("Monster", value);
        }
    }

    public MasterMaterial Material
    {
        get { return _material; }
        set
        {
            _material = value;
            NotifyProperty("Material", value);
        }
    }

    /// <summary>
    /// The monster's or the material's name.
    /// </summary>
    public string Name
    {
        get { return _name; }
        set
        {
            _name = value;
            NotifyProperty("Name", value);
        }
    }

    /// <summary>
    /// The area it comes from; null when no listed area can be played.
    /// </summary>
    public UserArea Area
    {
        get { return _area; }
        set
        {
            _area = value;
            NotifyProperty("Area", value);
            NotifyProperty("HasArea", HasArea);
            NotifyProperty("AreaTitle", AreaTitle);
        }
    }

    public bool HasArea
    {
        get { return _area != null && _area.MasterArea != null; }
    }

    public string AreaTitle
    {
        get { return HasArea ? _area.MasterArea.Title : string.Empty; }
    }

    public AreaDetailTypeEnum DetailType
    {
        get { return _detailType; }
        set
        {
            _detailType = value;
            NotifyProperty("DetailType", value);
        }
    }

    /// <summary>
    /// (true, MasterMonster[, bool isMaterial]): a monster and the first area of its area list
    /// that AreaService.GetAreaForMaterial gives (isMaterial: only an area that can be played now).
    /// (false, MasterMaterial): a material and the first playable area of its area list.
    /// (UserArea, true): an area and the monster it drops.
    /// (UserArea, true, AreaDetailTypeEnum.KILLER_MONSTER, UserMonster): an area recommended for
    /// the player's monster.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        Monster = null;
        Material = null;
        killerMonster = null;
        DetailType = AreaDetailTypeEnum.NONE;

        if (args[0] is UserArea)
        {
            UserArea area = (UserArea)args[0];
            IsMonster = (bool)args[1];
            if (args.Length > 3)
            {
                DetailType = (AreaDetailTypeEnum)args[2];
                killerMonster = args[3] as UserMonster;
            }
            Monster = killerMonster != null ? killerMonster.MasterMonster : area.DropMonster;
            Area = area;
        }
        else
        {
            IsMonster = (bool)args[0];
            if (IsMonster)
            {
                Monster = args[1] as MasterMonster;
                bool isMaterial = args.Length > 2 && (bool)args[2];
                Area = areaService.GetAreaForMaterial(Monster.AreaList, isMaterial);
            }
            else
            {
                Material = args[1] as MasterMaterial;
                Area = areaService.GetAreaForMaterial(Material.AreaList, true);
            }
        }
        Name = Monster != null ? Monster.Title : Material != null ? Material.Title : string.Empty;
    }

    /// <summary>
    /// Opens the area's quest screen by its type, as a banner's area link does.
    /// </summary>
    public void OnAreaClick()
    {
        // ClickEnable: one tap per show, as DialogCallBack takes it.
        if (!HasArea || !ClickEnable)
        {
            return;
        }
        UserArea area = Area;
        UserMonster killer = killerMonster;
        DialogCallBack(0);
        switch (area.MasterArea.AreaType)
        {
            case AreaTypeEnum.NORMAL:
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_NORMAL_QUEST_AREA_NEW, area);
                break;
            case AreaTypeEnum.TICKET:
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_TICKET_NEW, area);
                break;
            case AreaTypeEnum.MATERIAL:
            case AreaTypeEnum.GUERRILLA:
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_MATERIAL_QUEST_POOL, area);
                break;
            default:
                if (killer != null)
                {
                    SceneManager.Instance.SwitchState(ContextEnum.SCENE_EVENT_QUEST, area, false, killer);
                }
                else
                {
                    SceneManager.Instance.SwitchState(ContextEnum.SCENE_EVENT_QUEST, area);
                }
                break;
        }
    }

    public void OnCloseDialog()
    {
        DialogCallBack(0);
    }
}
