/*
 * Holds a select-ticket master record with display text, an image id and a list of monster
 * entries, which ParseObject fills through either Deserialize overload. MasterMonsterList resolves
 * those entries into MasterMonster records through FinderFactory on first read, and ResetRef drops
 * that cache.
 */
using System.Collections.Generic;

namespace AppData
{
    public class MasterSelectTicket : JsonSerializer
    {
        public MasterSelectTicket()
        {
        }

        public string Id { get; private set; }
        public string Title { get; private set; }
        public string Description { get; private set; }
        public string ImageId { get; private set; }
        /// <summary>
        /// Publicly settable; replacing it after MasterMonsterList has been read does not refresh
        /// that list until ResetRef runs.
        /// </summary>
        public List<CommonObj.ItemNum> MonsterList { get; set; }

        #region EXTENSION VALUE FOR COMPLEX MAPPING

        private List<MasterMonster> _masterMonsterList;

        /// <summary>
        /// Runs one FindById per MonsterList entry in list order and appends every result, so the
        /// count matches MonsterList and duplicate entries yield duplicate records. Example:
        /// entries "m1", "m1", "m2" give three records.
        /// </summary>
        public List<MasterMonster> MasterMonsterList
        {
            get
            {
                if (_masterMonsterList == null)
                {
                    _masterMonsterList = new List<MasterMonster>();
                    var finder = FinderFactory.GetCRUDByModel<MasterMonster>();
                    foreach (var monster in MonsterList)
                    {
                        _masterMonsterList.Add(finder.FindById(monster.Id));
                    }
                }

                return _masterMonsterList;
            }
        }

        #endregion

        public string GetId()
        {
            return Id.ToString();
        }

        public string Serialize()
        {
            return CRUDFactory.GetCRUDByModel<MasterSelectTicket>().GetSerializeFromDB(Id);
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            Dictionary<string, object> data = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
            if (data != null)
            {
                this.ParseObject(data);
            }
        }

        private void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                Id = JsonParser.GetString((IDictionary<string, object>)data, "id");
                Title = JsonParser.GetString((IDictionary<string, object>)data, "title");
                Description = JsonParser.GetString((IDictionary<string, object>)data, "description");
                ImageId = JsonParser.GetString((IDictionary<string, object>)data, "image_id");
                MonsterList = CommonObj.ItemNum.ParseList(JsonParser.GetListDict(data, "monster_list"));
            }
        }

        /// <summary>
        /// Clears the monster cache so the next read resolves MonsterList again.
        /// </summary>
        public void ResetRef()
        {
            _masterMonsterList = null;
        }
    }
}
