using AppData;
using GarveTec;

/// <summary>
/// Builds the sink or source entity of monsters for the event log: the master monster, its name
/// and how many.
/// </summary>
public class MonsterLog
{
    private readonly TypeLogEnum typeLog;
    private readonly MasterMonster masterMonster;
    private readonly long num;
    private readonly string actionName;

    public MonsterLog(TypeLogEnum typeLog, MasterMonster masterMonster, long num, string actionName)
    {
        this.typeLog = typeLog;
        this.masterMonster = masterMonster;
        this.num = num;
        this.actionName = actionName;
    }

    /// <summary>
    /// Monsters are counted by rarity: up to four stars, five stars, six stars.
    /// </summary>
    private string EntityType()
    {
        if (masterMonster.RarityType >= RarityTypeEnum.SIX)
        {
            return EntityTypeEnum.MONSTER_6STAR.ToString();
        }
        if (masterMonster.RarityType == RarityTypeEnum.FIVE)
        {
            return EntityTypeEnum.MONSTER_5STAR.ToString();
        }
        return EntityTypeEnum.MONSTER_U4STAR.ToString();
    }

    public SinkBuilder.SinkEntity GetSink()
    {
        if (typeLog != TypeLogEnum.SINK || masterMonster == null)
        {
            return null;
        }
        return new SinkBuilder.SinkEntity(masterMonster.Id, EntityType(), num, actionName).SetEntityName(masterMonster.Title);
    }

    public SourceBuilder.SourceEntity GetSource()
    {
        if (typeLog != TypeLogEnum.SOURCE || masterMonster == null)
        {
            return null;
        }
        return new SourceBuilder.SourceEntity(masterMonster.Id, EntityType(), num, actionName).SetEntityName(masterMonster.Title);
    }
}
