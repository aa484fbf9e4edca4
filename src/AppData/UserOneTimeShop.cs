/*
 * Tracks one one-time shop offer for the player: whether it is active, when it was activated and
 * completed, and which stages and gachas activated it. The record is keyed by the master offer's
 * Id. The master offer and its group are fetched lazily and cached until ResetRef, while the
 * player's group record is looked up fresh on each read.
 */
using MiniJSON;
using System.Collections.Generic;
using UnityEngine;

namespace AppData
{
    public class UserOneTimeShop : BaseModel, JsonSerializer, UserModel
    {
        private MasterOneTimeShop _masterOneTimeShop;
        private MasterOneTimeShopGroup _masterOneTimeShopGroup;

        public UserOneTimeShop()
        {
            ActivedStageList = new List<string>();
            ActivedGachaList = new List<string>();
        }

        /// <summary>
        /// Unlike the parameterless constructor, this one leaves both lists null until ParseObject
        /// assigns them.
        /// </summary>
        public UserOneTimeShop(string _id)
        {
            this.Id = _id;
        }

        public bool IsActive { get; internal set; }

        public long ActivedDate { get; internal set; }

        public long CompletedDate { get; internal set; }

        public List<string> ActivedStageList { get; internal set; }

        public List<string> ActivedGachaList { get; internal set; }

        public string GetId()
        {
            return Id;
        }

        public string Serialize()
        {
            return Json.Serialize(ToDict());
        }
        public void setID(string Id)
        {
            this.Id = Id;
        }

        public Dictionary<string, object> ToDict()
        {
            Dictionary<string, object> dict = GetDefaultDict();
            dict.Add("id", Id);
            dict.Add("is_active", IsActive);
            dict.Add("actived_date", ActivedDate);
            dict.Add("completed_date", CompletedDate);
            // The lists are added by reference, so changes made to them before serialization show
            // up in the dictionary.
            dict.Add("actived_stage_list", ActivedStageList);
            dict.Add("actived_gacha_list", ActivedGachaList);
            return dict;
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            Dictionary<string, object> dict = Json.Deserialize(json) as Dictionary<string, object>;
            if (dict != null)
            {
                ParseObject(dict);
            }
        }

        private void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                ParseDefaultData(data);
                Id = JsonParser.GetString(data, "id", string.Empty);
                IsActive = JsonParser.GetBool(data, "is_active");
                ActivedDate = JsonParser.GetLong(data, "actived_date");
                CompletedDate = JsonParser.GetLong(data, "completed_date");
                // GetListString replaces both lists with whatever the data holds.
                ActivedStageList = JsonParser.GetListString(data, "actived_stage_list");
                ActivedGachaList = JsonParser.GetListString(data, "actived_gacha_list");
            }
        }

        public MasterOneTimeShop MasterOneTimeShop
        {
            get
            {
                if (_masterOneTimeShop == null)
                {
                    // Id is used directly as the master offer id. A null result is not cached and
                    // is retried on the next read.
                    _masterOneTimeShop = CRUDFactory.GetCRUDByModel<MasterOneTimeShop>().FindById(Id);
                }
                return _masterOneTimeShop;
            }
        }

        public MasterOneTimeShopGroup MasterOneTimeShopGroup
        {
            get
            {
                // Reads the group through the cached master offer, and stays null while the master
                // offer is missing.
                if (_masterOneTimeShopGroup == null && MasterOneTimeShop != null)
                {
                    _masterOneTimeShopGroup = MasterOneTimeShop.MasterOneTimeShopGroup;
                }
                return _masterOneTimeShopGroup;
            }
        }

        public UserOneTimeShopGroup UserOneTimeShopGroup
        {
            get
            {
                // This is not cached: every read performs a new lookup by the master group's Id.
                // The player's group record therefore shares its Id with the master group.
                if (MasterOneTimeShopGroup != null)
                {
                    return CRUDFactory.GetCRUDByModel<UserOneTimeShopGroup>().FindById(MasterOneTimeShopGroup.Id);
                }
                return null;
            }
        }

        public void ResetRef()
        {
            // Clears both caches so the next reads fetch the master offer and group again.
            this._masterOneTimeShop = null;
            this._masterOneTimeShopGroup = null;
        }
    }
}
