/*
 * Holds the player's purchase counts for the packages of one one-time shop group, keyed by the
 * master group's Id. A record can be seeded from the master group with every count at zero. The
 * package list round-trips through ItemNum's ToList and ParseList.
 */
using MiniJSON;
using System.Collections.Generic;
using UnityEngine;

namespace AppData
{
    public class UserOneTimeShopGroup : BaseModel, JsonSerializer, UserModel
    {

        public UserOneTimeShopGroup()
        {
            PackageList = new List<CommonObj.ItemNum>();
        }

        /// <summary>
        /// Copies the master group's Id and adds one entry per master package with Num set to 0. A
        /// master group with an empty PackageList gives an empty list.
        /// </summary>
        public UserOneTimeShopGroup(MasterOneTimeShopGroup masterOneTimeShopGroup)
        {
            this.Id = masterOneTimeShopGroup.Id;
            this.PackageList = new List<CommonObj.ItemNum>();
            foreach (var item in masterOneTimeShopGroup.PackageList)
            {
                PackageList.Add(new CommonObj.ItemNum()
                {
                    Id = item.Id,
                    Num = 0
                });
            }
        }

        /// <summary>
        /// This constructor leaves PackageList null until ParseObject runs.
        /// </summary>
        public UserOneTimeShopGroup(string _id)
        {
            this.Id = _id;
        }

        public List<CommonObj.ItemNum> PackageList { get; internal set; }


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
            // Entries are converted with ItemNum.ToList here and read back from the same key with
            // ItemNum.ParseList.
            dict.Add("package_list", CommonObj.ItemNum.ToList(PackageList));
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
                PackageList = CommonObj.ItemNum.ParseList(JsonParser.GetListDict(data, "package_list"));
            }
        }
        public void ResetRef()
        {
        }
    }
}
