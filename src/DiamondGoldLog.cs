/*
 * Turns one gold or diamond change into at most one event-log entity: the constructor fixes the
 * entity id, type name and amount, GetSink gives an entity only for a SINK log and GetSource only
 * for a SOURCE log, and both add the same extra params. Since typeLog holds a single value, at
 * most one of the two ever returns an entity.
 */
using System.Collections.Generic;
using GarveTec;

/// <summary>
/// Builds the sink or source entity of gold or diamonds for the event log. With a DiamondSendInfo
/// the entity counts only the part of the spend of the given diamond type (free or bought), and no
/// entity is made when that part is zero.
/// </summary>
public class DiamondGoldLog
{
    private readonly TypeLogEnum typeLog;
    private readonly string entityId;
    private readonly string entityType;
    private readonly long num;
    private readonly string actionName;
    private readonly bool isGacha;
    private readonly Dictionary<string, object> customParams;

    public DiamondGoldLog(TypeLogEnum typeLog, EntityTypeEnum entityType, long num, string actionName, DiamondSendInfo diamondSendInfo = null, DiamondTypeEnum diamondType = DiamondTypeEnum.FREE, bool isGacha = false, Dictionary<string, object> customParams = null)
    {
        this.typeLog = typeLog;
        this.actionName = actionName;
        this.isGacha = isGacha;
        this.customParams = customParams;
        // Gold ignores diamondSendInfo and diamondType and logs num as given.
        if (entityType == EntityTypeEnum.GOLD)
        {
            entityId = "gold";
            this.entityType = entityType.ToString();
            this.num = num;
        }
        else if (diamondSendInfo != null)
        {
            entityId = "diamond";
            // With diamondSendInfo the num argument is ignored and the amount comes from the info
            // for the chosen type: for 30 bought and 70 free, BOUGHT yields DIAMOND_BOUGHT with 30
            // and FREE yields DIAMOND_FREE with 70.
            this.entityType = diamondType == DiamondTypeEnum.BOUGHT ? EntityTypeEnum.DIAMOND_BOUGHT.ToString() : EntityTypeEnum.DIAMOND_FREE.ToString();
            this.num = diamondType == DiamondTypeEnum.BOUGHT ? diamondSendInfo.DiamondBought : diamondSendInfo.DiamondFree;
        }
        else
        {
            entityId = "diamond";
            this.entityType = entityType.ToString();
            this.num = num;
        }
    }

    public SinkBuilder.SinkEntity GetSink()
    {
        // A zero or negative amount gives null, so a spend paid entirely with the other diamond
        // type makes no entity for this one.
        if (typeLog != TypeLogEnum.SINK || num <= 0)
        {
            return null;
        }
        SinkBuilder.SinkEntity entity = new SinkBuilder.SinkEntity(entityId, entityType, num, actionName);
        entity.SetEntityName(entityType);
        AddParams(entity.Params);
        return entity;
    }

    public SourceBuilder.SourceEntity GetSource()
    {
        if (typeLog != TypeLogEnum.SOURCE || num <= 0)
        {
            return null;
        }
        SourceBuilder.SourceEntity entity = new SourceBuilder.SourceEntity(entityId, entityType, num, actionName);
        entity.SetEntityName(entityType);
        AddParams(entity.Params);
        return entity;
    }

    private void AddParams(Dictionary<string, object> entityParams)
    {
        if (isGacha)
        {
            entityParams["is_gacha"] = true;
        }
        if (customParams != null)
        {
            // Custom params are copied after is_gacha, so a custom is_gacha key replaces it.
            foreach (var kv in customParams)
            {
                entityParams[kv.Key] = kv.Value;
            }
        }
    }
}
