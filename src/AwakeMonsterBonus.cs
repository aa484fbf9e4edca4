/// <summary>
/// Pairs an awake number with a MasterMonsterAwake record; MasterMonster builds these from
/// AwakeList and passes them to AwakeService.
/// </summary>
public class AwakeMonsterBonus
{
    public int Awake;
    public MasterMonsterAwake MasterMonsterAwake;

    public AwakeMonsterBonus()
    {
        Awake = 0;
        MasterMonsterAwake = null;
    }

    public AwakeMonsterBonus(int awake, MasterMonsterAwake masterMonsterAwake)
    {
        Awake = awake;
        MasterMonsterAwake = masterMonsterAwake;
    }
}
