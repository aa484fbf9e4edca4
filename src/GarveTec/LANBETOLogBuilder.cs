/*
 * Collects log fields under string keys in a sorted store and returns that store from Export. The
 * counting and view-stack flags are kept on the builder for callers to read back; they are not
 * written into the store. Game events are each turned into a small dictionary and gathered into a
 * list kept under "game_events". Every mutator returns the builder, so calls can be chained.
 */
using System.Collections.Generic;
namespace GarveTec
{

    public class LANBETOLogBuilder : ILogBuilder
    {
        /// <summary>
        /// Both constructors create this store, so it is never null after construction.
        /// </summary>
        protected IDictionary<string, object> dict;

        /// <summary>
        /// Copies each entry of data into the store in turn; a null data leaves the store empty.
        /// </summary>
        public LANBETOLogBuilder(Dictionary<string, object> data)
        {
            dict = new ConcurrentSortedDictionary<string, object>();
            //need sequence to help debug
            if (data != null)
            {
                foreach (var kvp in data)
                {
                    dict.Add(kvp.Key, kvp.Value);
                }
            }
        }

        public LANBETOLogBuilder()
        {
            dict = new ConcurrentSortedDictionary<string, object>();
        }


        /// <summary>
        /// The store is changed in place, and the same builder is returned so calls can be chained.
        /// </summary>
        public ILogBuilder Append(string key, object value)
        {
            dict.AddOrReplaceNotNull(key, value);
            return this;
        }

        /// <summary>
        /// Returns the store itself rather than a copy, so later Append calls still show up in what
        /// was exported.
        /// </summary>
        public IDictionary<string, object> Export()
        {
            Validate();
            return dict;
        }

        public virtual ILogBuilder SetName(string name)
        {
            Name = name;
            return this;
        }

        /// <summary>
        /// Stays false until SetNeedCount sets it; only GetNeedCount reads it.
        /// </summary>
        bool needCount = false;//是否需要计数
        public ILogBuilder SetNeedCount(bool need)
        {
            needCount = need;
            return this;
        }


        bool needViewStack = false;//是否需要上传viewStack

        /// <summary>
        /// Once set to true, the flag cannot be cleared, because nothing in the builder resets it.
        /// </summary>
        public void DoAppendViewStack()
        {
            needViewStack = true;
        }

        public bool GetNeedCount()
        {
            return needCount;
        }

        public bool GetNeedAppendViewStack()
        {
            return needViewStack;
        }


        public string Name { get; set; }
        public object Value { get; set; }

        /// <summary>
        /// A null or empty Name fails and any other name passes. The method is virtual, so
        /// subclasses can add checks.
        /// </summary>
        public virtual bool Validate()
        {
            if (string.IsNullOrEmpty(Name))
            {
                return false;
            }
            return true;
        }

        //验证key
        public bool ValidateField(string key)
        {
            // Checks only that the key is present; the stored value may still be of any kind.
            return dict.ContainsKey(key);
        }

        /// <summary>
        /// Goes through Append, so the list is stored under "view_stack".
        /// </summary>
        internal void AppendViewStack(IList<string> list)
        {
            this.Append("view_stack", list);
        }

        public class GameEvent
        {
            public GameEvent(string id, string name, string type, IDictionary<string, object> _params)
            {
                Id = id;
                Name = name;
                Type = type;
                Params = _params;
            }

            public string Id { get; set; }
            public string Name { get; set; }
            public string Type { get; set; }
            public IDictionary<string, object> Params { get; set; }

            public IDictionary<string, object> Export()
            {
                // The three ge_ keys are always present, even when their values are null; only the
                // params go through AddOrReplaceNotNull.
                var dict = new Dictionary<string, object>
			{
				{ "ge_id", Id},
				{ "ge_name", Name},
				{ "ge_type", Type}
			};

                dict.AddOrReplaceNotNull("ge_params", Params);
                return dict;

            }
        }

        /// <summary>
        /// The first call creates the list and stores it; later calls add to that same list. For
        /// example, three calls leave three exported events under "game_events".
        /// </summary>
        public LANBETOLogBuilder AppendGameEvent(GameEvent gameEvent)
        {

            if (dict.ContainsKey("game_events"))
            {
                var list = dict["game_events"] as List<object>;
                list.Add(gameEvent.Export());
            }
            else
            {
                var list = new List<object>();
                list.Add(gameEvent.Export());
                dict.Add("game_events", list);
            }

            return this;

        }
    }
}
