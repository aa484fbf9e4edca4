/*
 * Holds one reward record from master data: its names, image id, currency amounts and lists of
 * granted objects with counts. It is filled from a MiniJSON dictionary or string through
 * ParseObject and written back through ToDict. MasterMonsterList resolves the monster entries into
 * MasterMonster records on first read and keeps them cached. ResetRef clears that cache so it can
 * be rebuilt.
 */
using UnityEngine;
using System.Collections.Generic;

namespace AppData
{
    public class MasterAdminReward : JsonSerializer
    {
        //マスタデータ
        public string Id { get; set; }
        public string Title { get; set; } //名称
        public string Description { get; set; } //説明文
        public string ImageId { get; set; } //画像id
        public int Gold { get; set; }  //ゴールド
        public int Diamond { get; set; }  //ダイヤ
        public int FriendPoint { get; set; }  //フレンドポイント
        public int RareMedal { get; set; }  //レアメダル
        public int BattlePoint { get; set; }  //バトルポイント
        public List<CommonObj.ObjNum> MonsterList { get; set; }  //獲得モンスター
        public List<CommonObj.ObjNum> JewelList { get; set; }  //宝石
        public List<CommonObj.ObjNum> MaterialList { get; set; }  //獲得素材
        public List<CommonObj.ObjNum> QuestTicketList { get; set; }  //クエスト券

        /// <summary>
        /// Cache for MasterMonsterList; it stays null until the getter first runs and again after
        /// ResetRef.
        /// </summary>
        private List<MasterMonster> _masterMonsterList;
        public List<MasterMonster> MasterMonsterList
        {
            get{
                // Built once per cache lifetime: each MonsterList entry is looked up by its Id, in
                // list order. Two entries with the same Id add the same lookup twice. Whatever the
                // finder returns is added unchanged.
                if (_masterMonsterList == null)
                {
                    _masterMonsterList = new List<MasterMonster>();
                    Finder<MasterMonster> finder = FinderFactory.GetCRUDByModel<MasterMonster>();
                    foreach (CommonObj.ObjNum o in MonsterList)
                    {
                        _masterMonsterList.Add(finder.FindById(o.Id));
                    }
                }
                return _masterMonsterList;
            }
        }

        public string GetId()
        {
            // Id is already a string, so this returns the same text.
            return Id.ToString();
        }

        public string Serialize()
        {
            return MiniJSON.Json.Serialize(ToDict());
        }

        public Dictionary<string, object> ToDict()
        {
            // Keys use snake_case to match what ParseObject reads, but "id" is not written. A list
            // is added only when it is non-null, so its key is then absent from the output.
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("title", Title);
            data.Add("description", Description);
            data.Add("image_id", ImageId);
            data.Add("gold", Gold);
            data.Add("diamond", Diamond);
            data.Add("friend_point", FriendPoint);
            data.Add("rare_medal", RareMedal);
            data.Add("battle_point", BattlePoint);
            if (MonsterList != null)
            {
                data.Add("monster_list", CommonObj.ObjNum.ToList(MonsterList));
            }
            if (JewelList != null)
            {
                data.Add("jewel_list", CommonObj.ObjNum.ToList(JewelList));
            }
            if (MaterialList != null)
            {
                data.Add("material_list", CommonObj.ObjNum.ToList(MaterialList));
            }
            if (QuestTicketList != null)
            {
                data.Add("quest_ticket_list", CommonObj.ObjNum.ToList(QuestTicketList));
            }

            return data;
        }
        
        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            // If the JSON does not parse to an object, the `as` cast gives null and every property
            // keeps its current value.
            Dictionary<string, object> data = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
            if (data != null)
            {
                ParseObject(data);
            }
        }

        /// <summary>
        /// Each property is overwritten, with missing strings set to empty and missing numbers set
        /// to 0. The monster cache is not touched here, so a list built before a re-parse stays
        /// stale until ResetRef is called.
        /// </summary>
        private void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                Id = JsonParser.GetString(data, "id", string.Empty);
                Title = JsonParser.GetString(data, "title", string.Empty);
                Description = JsonParser.GetString(data, "description", string.Empty);
                ImageId = JsonParser.GetString(data, "image_id", string.Empty);
                Gold = JsonParser.GetInt(data, "gold", 0);
                Diamond = JsonParser.GetInt(data, "diamond", 0);
                FriendPoint = JsonParser.GetInt(data, "friend_point", 0);
                RareMedal = JsonParser.GetInt(data, "rare_medal", 0);
                BattlePoint = JsonParser.GetInt(data, "battle_point", 0);
                MonsterList = CommonObj.ObjNum.ParseList(JsonParser.GetListDict(data, "monster_list", null));
                JewelList = CommonObj.ObjNum.ParseList(JsonParser.GetListDict(data, "jewel_list", null));
                MaterialList = CommonObj.ObjNum.ParseList(JsonParser.GetListDict(data, "material_list", null));
                QuestTicketList = CommonObj.ObjNum.ParseList(JsonParser.GetListDict(data, "quest_ticket_list", null));
            }
        }

        public void ResetRef()
        {
            // The next read of MasterMonsterList rebuilds the list from the current MonsterList.
            _masterMonsterList = null;
        }

    }
}
