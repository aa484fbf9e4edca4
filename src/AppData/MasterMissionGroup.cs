/*
 * Holds one mission-group master record: its id, title, priority and a list of user-filter
 * references. Deserialize fills these fields from a JSON string or an already parsed dictionary,
 * while Serialize returns the JSON the CRUD store holds for the current Id rather than encoding
 * the fields. MasterUserFilters matches the records returned by the filter master against the
 * referenced ids and caches the result. That cache is only rebuilt after ResetRef clears it, so
 * reparsing alone leaves it unchanged.
 */
using System.Collections.Generic;
using System.Linq;

namespace AppData
{
    public class MasterMissionGroup : JsonSerializer
    {
        /// <summary>
        /// A single group reference that round-trips through a dictionary holding only "id"; with
        /// null data, Id stays null.
        /// </summary>
        public class UserGroup // グループに属するユーザー
        {
            public UserGroup(Dictionary<string, object> data)
            {
                if (data != null)
                {
                    Id = JsonParser.GetString(data, "id", string.Empty);
                }
            }
            public string Id { get; internal set; }

            /// <summary>
            /// Each element must be a Dictionary&lt;string, object&gt; or the cast throws; a null
            /// list throws on enumeration.
            /// </summary>
            public static List<UserGroup> ParseList(List<object> list)
            {
                List<UserGroup> l = new List<UserGroup>();
                foreach (object obj in list)
                {
                    Dictionary<string, object> data = (Dictionary<string, object>)obj;
                    UserGroup item = new UserGroup(data);
                    l.Add(item);
                }
                return l;
            }

            public Dictionary<string, object> ToDict()
            {
                return new Dictionary<string, object>()
                {
                    { "id", this.Id },
                };
            }

            public static List<object> ToList(List<UserGroup> list)
            {
                List<object> l = new List<object>();
                foreach (var one in list)
                {
                    l.Add(one.ToDict());
                }

                return l;
            }
        }

        public string Id { get; private set; }
        public string Title { get; private set; }
        public List<CommonObj.Item> UserFilterList { get; private set; } // 所属グループ
        public int Priority { get; private set; } // このミッイングループの大小をつける

        /// <summary>
        /// Defaults apply only before parsing; ParseObject falls back to an empty Id and Priority 0
        /// for missing keys instead.
        /// </summary>
        public MasterMissionGroup()
        {
            this.Id = "0";
            this.UserFilterList = new List<CommonObj.Item>();
            this.Priority = -1;
        }

        public string GetId()
        {
            return this.Id.ToString();
        }
        /// <summary>
        /// The result reflects what is stored under Id, not the current in-memory Title, Priority
        /// or filter list.
        /// </summary>
        public string Serialize()
        {
            CRUDMaster<MasterMissionGroup> crud = CRUDFactory.GetCRUDByModel<MasterMissionGroup>();
            return crud.GetSerializeFromDB(this.Id);
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            // Input that does not parse to a JSON object leaves every field as it was.
            Dictionary<string, object> dict = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
            if (dict != null)
            {
                ParseObject(dict);
            }
        }

        private void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                this.Id = JsonParser.GetString(data, "id", string.Empty);
                this.Title = JsonParser.GetString(data, "title", string.Empty);
                this.UserFilterList = CommonObj.Item.ParseList(JsonParser.GetListDict(data, "user_filter_list", null));
                this.Priority = JsonParser.GetInt(data, "priority", 0);
            }
        }

        private List<MasterUserFilter> _masterUserFilters = null;
        public List<MasterUserFilter> MasterUserFilters
        {
            get
            {
                if (_masterUserFilters == null)
                {
                    _masterUserFilters = new List<MasterUserFilter>();

                    // マスタからフィルタ済みのデータを取得
                    var allUsers = CRUDFactory.GetCRUDByModel<MasterUserFilter>().GetListAll();
                    var targetUsers = allUsers.Where(o => {

                        // A filter is kept when any entry in UserFilterList has the same Id, so
                        // with list ids {"3","5"} and master ids {"1","3","5"} the result is 3
                        // then 5, in master order, each once.
                        var check = this.UserFilterList.Where(x => x.Id == o.Id).FirstOrDefault();
                        return (check != null && check.Id == o.Id);
                     });

                    if (targetUsers != null)
                    {
                        _masterUserFilters = targetUsers.ToList();
                    }
                }

                return _masterUserFilters;
            }
        }

        /// <summary>
        /// The next read of MasterUserFilters queries the master again and rebuilds the list.
        /// </summary>
        public void ResetRef()
        {
            this._masterUserFilters = null;
        }
    }
}
