using System.Collections.Generic;
using GarveTec;

/// <summary>
/// Helpers over the sink/source entities of the event log: sums of one entity type, the balance
/// before the event, one entry per entity, and the per-rarity monster counts added as custom fields.
/// Null entities (a DiamondGoldLog or MonsterLog that made none) are skipped everywhere.
/// </summary>
public static class EntityUtil
{
    /// <summary>
    /// Id of the material whose count is logged on its own (mat12_num / mat12_before_balance).
    /// </summary>
    private const string MATERIAL_12_ID = "12";

    private static readonly EntityTypeEnum[] MonsterEntityTypes =
    {
        EntityTypeEnum.MONSTER_U4STAR,
        EntityTypeEnum.MONSTER_5STAR,
        EntityTypeEnum.MONSTER_6STAR
    };

    /// <summary>
    /// The balance before the event, from the balance after it: a sink had taken the change away,
    /// a source had added it.
    /// </summary>
    public static long NumberBeforeEvent(long currentNumber, long changeNumber, TypeLogEnum typeLog)
    {
        if (typeLog == TypeLogEnum.SINK)
        {
            return currentNumber + changeNumber;
        }
        if (typeLog == TypeLogEnum.SOURCE)
        {
            return currentNumber - changeNumber;
        }
        return currentNumber;
    }

    public static int NumberChange(EntityTypeEnum entityType, IList<SinkBuilder.SinkEntity> entities)
    {
        long num = 0;
        if (entities != null)
        {
            string type = entityType.ToString();
            foreach (SinkBuilder.SinkEntity entity in entities)
            {
                if (entity != null && entity.EntityType == type)
                {
                    num += entity.Num;
                }
            }
        }
        return (int)num;
    }

    public static int NumberChange(EntityTypeEnum entityType, IList<SourceBuilder.SourceEntity> entities)
    {
        long num = 0;
        if (entities != null)
        {
            string type = entityType.ToString();
            foreach (SourceBuilder.SourceEntity entity in entities)
            {
                if (entity != null && entity.EntityType == type)
                {
                    num += entity.Num;
                }
            }
        }
        return (int)num;
    }

    public static int NumberChangeMaterial12(IList<SinkBuilder.SinkEntity> entities)
    {
        long num = 0;
        if (entities != null)
        {
            string type = EntityTypeEnum.MATERIAL.ToString();
            foreach (SinkBuilder.SinkEntity entity in entities)
            {
                if (entity != null && entity.EntityType == type && entity.EntityId == MATERIAL_12_ID)
                {
                    num += entity.Num;
                }
            }
        }
        return (int)num;
    }

    public static int NumberChangeMaterial12(IList<SourceBuilder.SourceEntity> entities)
    {
        long num = 0;
        if (entities != null)
        {
            string type = EntityTypeEnum.MATERIAL.ToString();
            foreach (SourceBuilder.SourceEntity entity in entities)
            {
                if (entity != null && entity.EntityType == type && entity.EntityId == MATERIAL_12_ID)
                {
                    num += entity.Num;
                }
            }
        }
        return (int)num;
    }

    /// <summary>
    /// One entity for each id, type and name, with the amounts summed; nulls dropped; first-seen order kept.
    /// </summary>
    public static List<SinkBuilder.SinkEntity> MinimizeList(IList<SinkBuilder.SinkEntity> entities)
    {
        var result = new List<SinkBuilder.SinkEntity>();
        if (entities == null)
        {
            return result;
        }
        var byKey = new Dictionary<string, SinkBuilder.SinkEntity>();
        foreach (SinkBuilder.SinkEntity entity in entities)
        {
            if (entity == null)
            {
                continue;
            }
            string key = entity.EntityId + "|" + entity.EntityType + "|" + entity.EntityName + "|" + entity.SinkName;
            SinkBuilder.SinkEntity merged;
            if (byKey.TryGetValue(key, out merged))
            {
                merged.Num += entity.Num;
                continue;
            }
            merged = new SinkBuilder.SinkEntity(entity.EntityId, entity.EntityType, entity.Num, entity.SinkName).SetEntityName(entity.EntityName);
            foreach (var kv in entity.Params)
            {
                merged.Params[kv.Key] = kv.Value;
            }
            byKey.Add(key, merged);
            result.Add(merged);
        }
        return result;
    }

    public static List<SourceBuilder.SourceEntity> MinimizeList(IList<SourceBuilder.SourceEntity> entities)
    {
        var result = new List<SourceBuilder.SourceEntity>();
        if (entities == null)
        {
            return result;
        }
        var byKey = new Dictionary<string, SourceBuilder.SourceEntity>();
        foreach (SourceBuilder.SourceEntity entity in entities)
        {
            if (entity == null)
            {
                continue;
            }
            string key = entity.EntityId + "|" + entity.EntityType + "|" + entity.EntityName + "|" + entity.SourceName;
            SourceBuilder.SourceEntity merged;
            if (byKey.TryGetValue(key, out merged))
            {
                merged.Num += entity.Num;
                continue;
            }
            merged = new SourceBuilder.SourceEntity(entity.EntityId, entity.EntityType, entity.Num, entity.SourceName).SetEntityName(entity.EntityName);
            foreach (var kv in entity.Params)
            {
                merged.Params[kv.Key] = kv.Value;
            }
            byKey.Add(key, merged);
            result.Add(merged);
        }
        return result;
    }

    /// <summary>
    /// For each monster rarity spent, "monster_5star_num" etc. with the count, negative as the
    /// other *_num fields of a sink.
    /// </summary>
    public static Dictionary<string, object> ListDictMonsterSinkCustomParams(IList<SinkBuilder.SinkEntity> entities)
    {
        var dict = new Dictionary<string, object>();
        foreach (EntityTypeEnum monsterType in MonsterEntityTypes)
        {
            int num = NumberChange(monsterType, entities);
            if (num > 0)
            {
                dict[MonsterNumKey(monsterType)] = -num;
            }
        }
        return dict;
    }

    /// <summary>
    /// For each monster rarity obtained, "monster_5star_num" etc. with the count.
    /// </summary>
    public static Dictionary<string, object> ListDictMonsterSourceCustomParams(IList<SourceBuilder.SourceEntity> entities)
    {
        var dict = new Dictionary<string, object>();
        foreach (EntityTypeEnum monsterType in MonsterEntityTypes)
        {
            int num = NumberChange(monsterType, entities);
            if (num > 0)
            {
                dict[MonsterNumKey(monsterType)] = num;
            }
        }
        return dict;
    }

    private static string MonsterNumKey(EntityTypeEnum monsterType)
    {
        return monsterType.ToString().ToLowerInvariant() + "_num";
    }
}
