/*
 * Builds the SINK log event. Each SinkEntity is turned into a dictionary by Export and added to
 * one "entities" list stored in the builder's dict, so a single event can carry many spent things.
 * Callers build an entity, set its name and add to its Params, then pass it to AppendEntity or
 * AppendEntities. Both methods return the builder so calls can be chained.
 */
using System.Collections.Generic;

namespace GarveTec
{
    /// <summary>
    /// Event of things the player spent (gold, diamonds, monsters, materials...): one entity per
    /// thing, listed under "entities", plus any fields appended.
    /// </summary>
    public class SinkBuilder : LANBETOLogBuilder
    {
        const string SINK_EVENT_NAME = "SINK";

        /// <summary>
        /// One thing spent: its id, entity type, amount and the action that spent it.
        /// </summary>
        public class SinkEntity
        {
            public SinkEntity(string entityId, string entityType, long num, string sinkName)
            {
                EntityId = entityId;
                EntityType = entityType;
                Num = num;
                SinkName = sinkName;
                // Params starts empty and its setter is private, so it is never null and Export
                // can loop over it without a check. Callers add extra fields by putting entries in
                // this dictionary.
                Params = new Dictionary<string, object>();
            }

            public string EntityId { get; set; }
            public string EntityType { get; set; }
            public string EntityName { get; set; }
            public long Num { get; set; }
            public string SinkName { get; set; }
            public Dictionary<string, object> Params { get; private set; }

            public SinkEntity SetEntityName(string entityName)
            {
                EntityName = entityName;
                return this;
            }

            public Dictionary<string, object> Export()
            {
                // The four fixed keys go in through the initializer, so they are always present,
                // even when their values are null. Only entity_name and the Params entries go
                // through the not-null call.
                var dict = new Dictionary<string, object>
                {
                    { "entity_id", EntityId },
                    { "entity_type", EntityType },
                    { "num", Num },
                    { "sink_name", SinkName }
                };
                dict.AddOrReplaceNotNull("entity_name", EntityName);
                foreach (var kv in Params)
                {
                    dict.AddOrReplaceNotNull(kv.Key, kv.Value);
                }
                return dict;
            }
        }

        public SinkBuilder(Dictionary<string, object> data) : base(data)
        {
            // This runs after the base constructor, so the event is named SINK whatever the base
            // constructor did with the passed data.
            Name = SINK_EVENT_NAME;
        }

        public SinkBuilder()
        {
            Name = SINK_EVENT_NAME;
        }

        public SinkBuilder AppendEntity(SinkEntity entity)
        {
            if (entity == null)
            {
                return this;
            }
            List<object> list;
            // An existing List<object> under "entities" is reused, for example one that came in
            // with the constructor's data. Any other value there is replaced by a new list, and
            // what it held is dropped.
            if (dict.ContainsKey("entities") && dict["entities"] is List<object>)
            {
                list = (List<object>)dict["entities"];
            }
            else
            {
                list = new List<object>();
                dict["entities"] = list;
            }
            // The entity is exported at this moment, so changes made to it after this call never
            // reach the event.
            list.Add(entity.Export());
            return this;
        }

        public SinkBuilder AppendEntities(IList<SinkEntity> entities)
        {
            if (entities != null)
            {
                // A null list is ignored. Null elements are skipped one at a time by AppendEntity,
                // so one null does not stop the loop.
                foreach (SinkEntity entity in entities)
                {
                    AppendEntity(entity);
                }
            }
            return this;
        }
    }
}
