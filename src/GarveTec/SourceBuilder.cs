/*
 * Builds the SOURCE log event. Each SourceEntity stands for one thing gained and is exported to a
 * dictionary, then added to a single "entities" list in the builder's dict. Finish an entity,
 * meaning its name and Params, before passing it to AppendEntity or AppendEntities. Both return
 * the builder, so a whole event can be written as one chain of calls.
 */
using System.Collections.Generic;

namespace GarveTec
{
    /// <summary>
    /// Event of things the player obtained (gold, diamonds, monsters, materials...): one entity per
    /// thing, listed under "entities", plus any fields appended.
    /// </summary>
    public class SourceBuilder : LANBETOLogBuilder
    {
        const string SOURCE_EVENT_NAME = "SOURCE";

        /// <summary>
        /// One thing obtained: its id, entity type, amount and the action that gave it.
        /// </summary>
        public class SourceEntity
        {
            public SourceEntity(string entityId, string entityType, long num, string sourceName)
            {
                EntityId = entityId;
                EntityType = entityType;
                Num = num;
                SourceName = sourceName;
                // Params is created here and cannot be replaced from outside, so it is always a
                // non-null dictionary that callers fill with extra fields.
                Params = new Dictionary<string, object>();
            }

            public string EntityId { get; set; }
            public string EntityType { get; set; }
            public string EntityName { get; set; }
            public long Num { get; set; }
            public string SourceName { get; set; }
            public Dictionary<string, object> Params { get; private set; }

            public SourceEntity SetEntityName(string entityName)
            {
                EntityName = entityName;
                return this;
            }

            public Dictionary<string, object> Export()
            {
                // The id, type, num and source_name keys are always written, null or not.
                // EntityName and each Params entry are added afterwards through the not-null call.
                var dict = new Dictionary<string, object>
                {
                    { "entity_id", EntityId },
                    { "entity_type", EntityType },
                    { "num", Num },
                    { "source_name", SourceName }
                };
                dict.AddOrReplaceNotNull("entity_name", EntityName);
                foreach (var kv in Params)
                {
                    dict.AddOrReplaceNotNull(kv.Key, kv.Value);
                }
                return dict;
            }
        }

        public SourceBuilder(Dictionary<string, object> data) : base(data)
        {
            // Name is set after the base constructor has taken the data, so SOURCE always ends up
            // as the event name.
            Name = SOURCE_EVENT_NAME;
        }

        public SourceBuilder()
        {
            Name = SOURCE_EVENT_NAME;
        }

        public SourceBuilder AppendEntity(SourceEntity entity)
        {
            if (entity == null)
            {
                return this;
            }
            List<object> list;
            // The list already under "entities" is extended only if it really is a List<object>. A
            // missing key, or a value of any other type, gets a new list that takes its place.
            if (dict.ContainsKey("entities") && dict["entities"] is List<object>)
            {
                list = (List<object>)dict["entities"];
            }
            else
            {
                list = new List<object>();
                dict["entities"] = list;
            }
            // Export runs now, so the logged copy is fixed at append time. Appending the same
            // entity twice logs two identical entries.
            list.Add(entity.Export());
            return this;
        }

        public SourceBuilder AppendEntities(IList<SourceEntity> entities)
        {
            if (entities != null)
            {
                // Passing null for the whole list does nothing. A null element is passed on and
                // ignored by AppendEntity.
                foreach (SourceEntity entity in entities)
                {
                    AppendEntity(entity);
                }
            }
            return this;
        }
    }
}
