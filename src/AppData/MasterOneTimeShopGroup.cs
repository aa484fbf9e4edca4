/*
 * Holds a master group record for one-time shop offers, read from JSON into Id, Title, Description
 * and a list of package item counts. It also reaches the user group record that shares its Id
 * through the CRUD store. Deserialize feeds ParseObject in the same way as the other master
 * records, and Serialize returns the store's text for this Id.
 */
using System.Collections.Generic;

namespace AppData
{
    public class MasterOneTimeShopGroup : JsonSerializer, CRUDInterface
    {
        public string Id { get; private set; }
        public string Title { get; private set; }
        public string Description { get; private set; }
        public List<CommonObj.ItemNum> PackageList { get; private set; }

        #region CRUDInterface implementation
        public string GetId()
        {
            return this.Id.ToString();
        }

        public string Serialize()
        {
            return CRUDFactory.GetCRUDByModel<MasterOneTimeShopGroup>().GetSerializeFromDB(this.Id);
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            var data = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
            if (data != null) ParseObject(data);
        }

        // Json から各変数に格納する
        private void ParseObject(Dictionary<string, object> data) 
        {
            // A null dictionary, or a JSON string that is not an object, leaves the previous
            // values in place.
            if (data == null) return;
            this.Id = JsonParser.GetString(data, "id", string.Empty);
            this.Title = JsonParser.GetString(data, "title", string.Empty);
            this.Description = JsonParser.GetString(data, "description", string.Empty);
            this.PackageList = CommonObj.ItemNum.ParseList(JsonParser.GetListDict(data, "package_list", null));
        }
        #endregion

        public UserOneTimeShopGroup UserOneTimeShopGroup
        {
            get
            {
                // Not cached: each read queries the store by this Id, so it reflects updates made
                // through the setter.
                return CRUDFactory.GetCRUDByModel<UserOneTimeShopGroup>().FindById(Id);
            }
            set
            {
                CRUDFactory.GetCRUDByModel<UserOneTimeShopGroup>().Update(value, null, null);
            }
        }

        /// <summary>
        /// Empty because this class caches no lookups; the UserOneTimeShopGroup getter queries the
        /// store on each read.
        /// </summary>
        public void ResetRef()
        {
        }
    }
}
