/*
 * Holds one master record for a one-time shop offer, filled from a JSON object by Deserialize and
 * read through get-only properties afterwards. Both Deserialize overloads funnel into ParseObject,
 * which reads every field with a fallback value, parses the nested package lists through the two
 * inner classes and replaces a zero ActiveTime for two specific Ids. StageIds, GachaIds and
 * MasterOneTimeShopGroup compute or fetch their value on first read and cache it. ParseObject does
 * not clear those caches, so ResetRef must follow a new Deserialize, or the cached values keep
 * reflecting the old lists and GroupId.
 */
using System.Collections.Generic;
using System.Linq;

namespace AppData
{
    public class MasterOneTimeShop : JsonSerializer, CRUDInterface
    {
        /// <summary>
        /// Stays null until a Deserialize call reaches ParseObject, and GetId and Serialize both
        /// depend on it.
        /// </summary>
        public string Id { get; private set; }
        public string Title { get; private set; }
        public string Description { get; private set; }
        public DeviceTypeEnum DeviceType { get; private set; }
        public string GroupId { get; private set; }
        public List<CommonObj.Item> UserFilterList { get; private set; }
        public PackageType PackageType { get; private set; }
        public List<GachaPackage> GachaPackageList { get; private set; }
        public List<DiamondPackage> DiamondPackageList { get; private set; }
        public SceneTypeEnum SceneType { get; private set; }
        public List<AttributeTypeEnum> AttributeTypeList{get;private set;}
        public PvpModeType PvpType { get; private set; }
        public List<CommonObj.Item> StageList { get; private set; }
        public List<CommonObj.Item> GachaList { get; private set; }
        public bool IsCheckMonster { get; private set; }
        public ResultTypeEnum ResultType { get; private set; }
        public string PopupTitle { get; private set; }
        public string PopupContent { get; private set; }
        public string PopupImageId { get; private set; }
        public string ButtonContent { get; private set; }
        public int Priority { get; private set; }
        /// <summary>
        /// Unsigned 16-bit, so 0 to 65535; ParseObject may turn a 0 into 60 for two Ids.
        /// </summary>
        public ushort ActiveTime { get; private set; }

        #region CRUDInterface implementation
        public string GetId()
        {
            // Throws NullReferenceException if called before any Deserialize has set Id; ToString
            // on a string returns that same string.
            return this.Id.ToString();
        }

        public string Serialize()
        {
            // Does not build JSON from the properties; it returns whatever the CRUD store for this
            // model holds under this Id.
            return CRUDFactory.GetCRUDByModel<MasterOneTimeShop>().GetSerializeFromDB(this.Id);
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            // If the text does not decode to a JSON object, for example an array, the as-cast
            // yields null and every field keeps its current value.
            var data = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
            if (data != null) ParseObject(data);
        }

        // Json から各変数に格納する
        private void ParseObject(Dictionary<string, object> data) 
        {
            // A null dictionary leaves every field as it was rather than resetting it.
            if (data == null) return;
            // Each read passes its own fallback as the last argument to JsonParser: empty strings
            // for text, 0 or false for numbers and flags, and null for nested lists.
            this.Id = JsonParser.GetString(data, "id", string.Empty);
            this.Title = JsonParser.GetString(data, "title", string.Empty);
            this.Description = JsonParser.GetString(data, "description", string.Empty);
            this.DeviceType = JsonParser.ParseEnumDefault<DeviceTypeEnum>(JsonParser.GetString(data, "device_type", string.Empty));
            this.GroupId = JsonParser.GetString(data, "group_id", string.Empty);
            // The null fallback goes to the element parser; for the two package lists below, the
            // inner ParseList turns a null list into an empty one.
            this.UserFilterList = CommonObj.Item.ParseList(JsonParser.GetListDict(data, "user_filter_list", null));
            this.PackageType = JsonParser.ParseEnumDefault<PackageType>(JsonParser.GetString(data, "package_type", string.Empty));
            this.GachaPackageList = GachaPackage.ParseList(JsonParser.GetListDict(data, "gacha_package_list", null));
            this.DiamondPackageList = DiamondPackage.ParseList(JsonParser.GetListDict(data, "diamond_package_list", null));
            // Unlike the other enum fields, SceneType names HOME explicitly as its fallback.
            this.SceneType = JsonParser.ParseEnum<SceneTypeEnum>(JsonParser.GetString(data, "scene_type", string.Empty), SceneTypeEnum.HOME);
            this.AttributeTypeList = JsonParser.GetListEnum<AttributeTypeEnum>(data, "attribute_type_list", null);
            this.PvpType = JsonParser.ParseEnumDefault<PvpModeType>(JsonParser.GetString(data, "pvp_type", string.Empty));
            this.StageList = CommonObj.Item.ParseList(JsonParser.GetListDict(data, "stage_list", null));
            this.GachaList = CommonObj.Item.ParseList(JsonParser.GetListDict(data, "gacha_list", null));
            this.IsCheckMonster = JsonParser.GetBool(data, "is_check_monster", false);
            this.ResultType = JsonParser.ParseEnumDefault<ResultTypeEnum>(JsonParser.GetString(data, "result_type", string.Empty));
            this.PopupTitle = JsonParser.GetString(data, "popup_title", string.Empty);
            this.PopupContent = JsonParser.GetString(data, "popup_content", string.Empty);
            this.PopupImageId = JsonParser.GetString(data, "popup_image_id", string.Empty);
            this.ButtonContent = JsonParser.GetString(data, "button_content", string.Empty);
            this.Priority = JsonParser.GetInt(data, "priority", 0);
            this.ActiveTime = JsonParser.GetUshort(data, "active_time", 0);
            // When ActiveTime comes out as 0, only records with Id "12" or "13" get 60 and every
            // other record keeps 0. Example: Id "12" with active_time read as 0 ends at 60, while
            // Id "12" with active_time 5 stays at 5.
            if(this.ActiveTime == 0)
            {
                if (this.Id == "12" || this.Id == "13")
                {
                    this.ActiveTime = 60;
                }
            }
        }

        /// <summary>
        /// Cache behind StageIds; only ResetRef clears it.
        /// </summary>
        private List<string> _stageIds = null;
        public List<string> StageIds
        {
            get
            {
                if(_stageIds == null) {
                    // Built once from StageList, in list order with duplicates kept; a later
                    // Deserialize that replaces StageList is not seen here until ResetRef runs.
                    _stageIds = StageList.Select(s => s.Id).ToList();
                }
                return _stageIds;
            }
        }
        private List<string> _gachaIds = null;
        public List<string> GachaIds
        {
            get
            {
                if(_gachaIds == null) {
                    // Same one-time projection as StageIds, taken over GachaList.
                    _gachaIds = GachaList.Select(s => s.Id).ToList();
                }
                return _gachaIds;
            }
        }

        private MasterOneTimeShopGroup _masterOneTimeShopGroup = null;
        public MasterOneTimeShopGroup MasterOneTimeShopGroup
        {
            get
            {
                // If FindById returns null, nothing is cached, so the lookup repeats on every
                // read.
                if(_masterOneTimeShopGroup == null)
                {
                    // Uses GroupId as it stands on the first successful read; a later Deserialize
                    // that changes GroupId still returns the old group until ResetRef.
                    _masterOneTimeShopGroup = CRUDFactory.GetCRUDByModel<MasterOneTimeShopGroup>().FindById(GroupId);
                }
                return _masterOneTimeShopGroup;
            }
        }

        /// <summary>
        /// Clears all three lazily built values, so the next read of each recomputes it from the
        /// current fields.
        /// </summary>
        public void ResetRef()
        {
            this._stageIds = null;
            this._gachaIds = null;
            this._masterOneTimeShopGroup = null;

            _masterOneTimeShopGroup = null;
        }
        #endregion

        #region UserModel custom
        /// <summary>
        /// Gacha package entry; the constructor reads the same three keys that ToDict writes, so a
        /// dictionary from ToDict parses back into the same values.
        /// </summary>
        public class GachaPackage
        {
            public GachaPackage(Dictionary<string, object> data1)
            {
                // A null dictionary leaves all three properties null rather than empty.
                if (data1 != null)
                {
                    this.GachaId = JsonParser.GetString(data1, "gacha_id", string.Empty);
                    this.PackageId = JsonParser.GetString(data1, "package_id", string.Empty);
                    this.ButtonContent = JsonParser.GetString(data1, "button_content", string.Empty);
                }
            }
            public string GachaId { get; private set; }
            public string PackageId { get; private set; }
            public string ButtonContent { get; private set; }

            /// <summary>
            /// A null list yields an empty list; every element must be a Dictionary&lt;string,
            /// object&gt;, or the cast throws InvalidCastException.
            /// </summary>
            public static List<GachaPackage> ParseList(List<object> list)
            {
                var dataList = new List<GachaPackage>();
                if (list == null) return dataList;
                foreach (var obj in list)
                {
                    var dictData = (Dictionary<string, object>)obj;
                    GachaPackage itemData = new GachaPackage(dictData);
                    dataList.Add(itemData);
                }
                return dataList;
            }

            public Dictionary<string, object> ToDict()
            {
                // Stores the properties as they are, so a null property becomes a null value under
                // its key.
                return new Dictionary<string, object>
                {
                    { "gacha_id", GachaId },
                    { "package_id", PackageId },
                    { "button_content", ButtonContent }
                };

            }
            public static List<object> ToList(List<GachaPackage> list)
            {
                var jsonList = new List<object>();
                // Output keeps the input order; a null list throws NullReferenceException in the
                // foreach.
                foreach (var item in list)
                {
                    jsonList.Add(item.ToDict());
                }
                return jsonList;
            }
        }


        /// <summary>
        /// Same pattern as GachaPackage, without the gacha_id key.
        /// </summary>
        public class DiamondPackage
        {
            public DiamondPackage(Dictionary<string, object> data1)
            {
                if (data1 != null)
                {
                    // As in GachaPackage, a null dictionary leaves both properties null.
                    this.PackageId = JsonParser.GetString(data1, "package_id", string.Empty);
                    this.ButtonContent = JsonParser.GetString(data1, "button_content", string.Empty);
                }
            }
            public string PackageId { get; private set; }
            public string ButtonContent { get; private set; }

            /// <summary>
            /// The same rules apply as in GachaPackage.ParseList: a null list yields an empty list
            /// and a non-dictionary element throws.
            /// </summary>
            public static List<DiamondPackage> ParseList(List<object> list)
            {
                var dataList = new List<DiamondPackage>();
                if (list == null) return dataList;
                foreach (var obj in list)
                {
                    var dictData = (Dictionary<string, object>)obj;
                    DiamondPackage itemData = new DiamondPackage(dictData);
                    dataList.Add(itemData);
                }
                return dataList;
            }

            public Dictionary<string, object> ToDict()
            {
                return new Dictionary<string, object>
                {
                    { "package_id", PackageId },
                    { "button_content", ButtonContent }
                };

            }
            /// <summary>
            /// Same as GachaPackage.ToList: order is kept and a null list throws.
            /// </summary>
            public static List<object> ToList(List<DiamondPackage> list)
            {
                var jsonList = new List<object>();
                foreach (var item in list)
                {
                    jsonList.Add(item.ToDict());
                }
                return jsonList;
            }
        }
        #endregion
    }
}
