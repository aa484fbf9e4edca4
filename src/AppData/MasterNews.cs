/*
 * Represents one news master record: title, category and message type, content, target device
 * types, a display window and three resource ids. Deserialize feeds ParseObject, which fills every
 * field. The static HTML, asset bundle and banner resources are then resolved lazily from their
 * ids through the CRUD layer and cached until ResetRef clears them. Category turns the parsed
 * category enum into a display string and falls back to the other category. IsNew,
 * IsShowUpdateDate and PageId have public setters, so callers may change them after parsing.
 */
using System.Collections.Generic;
using MiniJSON;

namespace AppData
{
    /// <summary>
    /// お知らせマスター
    /// </summary>
    public class MasterNews : JsonSerializer
    {
        //=============
        // properties
        //=============
        public string Id { get; private set; }
        public string Title { get; private set; }
        public CategoryTypeEnum CategoryType { get; private set; }
        public MessageTypeEnum MessageType { get; private set; }
        public string Content { get; private set; }
        public List<string> DeviceTypeList { get; private set; }
        public string StaticHtmlResourceId { get; private set; }
        public string AssetBundleResourceId { get; private set; }
        public int Priority { get; private set; }
        public long StartDate { get; private set; }
        public long EndDate { get; private set; }
        public long UpdateDate { get; private set; }
        public string BannerResourceId { get; private set; }
        /// <summary>
        /// ParseObject does not read this, so it stays false until a caller sets it.
        /// </summary>
        public bool IsNew { get; set; }
        public bool IsShowUpdateDate { get; set; }

        /// <summary>
        /// Caches for the three resource getters below; null means the resource has not been loaded
        /// yet.
        /// </summary>
        private MasterResource _masterStaticHtmlResource;
        private MasterResource _masterAssetBundleResource;
        private MasterResource _masterBannerResource;
        public int PageId { get; set; }

        /// <summary>
        /// Class constructor.
        /// </summary>
        public MasterNews()
        {
            
        }
        public string GetId()
        {
            return Id.ToString();
        }

        public string Serialize()
        {
            return CRUDFactory.GetCRUDByModel<MasterNews>().GetSerializeFromDB(Id);
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            var dict = Json.Deserialize(json) as Dictionary<string, object>;
            // JSON that is not an object is ignored, and every field keeps its value.
            if (dict != null)
                ParseObject(dict);
        }
        private void ParseObject(Dictionary<string, object> data)
        {
            if (data != null) {
                Id = JsonParser.GetString(data, "id", string.Empty);
                Title = JsonParser.GetString(data, "title", string.Empty);
                CategoryType = JsonParser.ParseEnumDefault<CategoryTypeEnum>(JsonParser.GetString(data, "category_type", string.Empty));
                MessageType = JsonParser.ParseEnumDefault<MessageTypeEnum>(JsonParser.GetString(data, "message_type", string.Empty));
                Content = JsonParser.GetString(data, "content", string.Empty);
                // Null is given as the fallback for a missing device_type_list, unlike the
                // empty-string fallbacks used for the other fields.
                DeviceTypeList = JsonParser.GetListString(data, "device_type_list",null);
                StaticHtmlResourceId = JsonParser.GetString(data, "static_html_resource_id", string.Empty);
                AssetBundleResourceId = JsonParser.GetString(data, "asset_bundle_resource_id", string.Empty);
                Priority = JsonParser.GetInt(data, "priority", 0);
                // The three dates are read as long values, with 0 as the fallback.
                StartDate = JsonParser.GetLong(data, "start_date", 0);
                EndDate = JsonParser.GetLong(data, "end_date", 0);
                UpdateDate = JsonParser.GetLong(data, "update_date", 0);
                BannerResourceId = JsonParser.GetString(data, "banner_resource_id", string.Empty); 
                // PageId is overwritten on every parse, which replaces any value a caller set
                // earlier.
                PageId = JsonParser.GetInt(data, "page_id", 0);                
                // Unlike the other flags, this one falls back to true, so IsShowUpdateDate is true
                // when the key is absent.
                IsShowUpdateDate = JsonParser.GetBool(data, "show_update_date", true); 
            }
        }

        /// <summary>
        /// 外部ファイルのリソースを取得
        /// </summary>
        /// <value>The master static html resource.</value>
        public MasterResource MasterStaticHtmlResource {
            get
            {
                // Only a non-null lookup result is cached. If FindById finds nothing, each read
                // queries again, and this includes the case where StaticHtmlResourceId is empty.
                if (_masterStaticHtmlResource == null) {
                    _masterStaticHtmlResource = CRUDFactory.GetCRUDByModel<MasterResource>().FindById(StaticHtmlResourceId);
                }
                return _masterStaticHtmlResource;
            }
        }

        /// <summary>
        /// アセットファイルのリソース
        /// </summary>
        /// <value>The master asset bundle resource.</value>
        public MasterResource MasterAssetBundleResource
        {
            get
            {
                if (_masterAssetBundleResource == null) {
                    // Follows the same pattern as the static HTML resource: the result is cached
                    // after the first successful lookup by AssetBundleResourceId.
                    _masterAssetBundleResource = CRUDFactory.GetCRUDByModel<MasterResource>().FindById(AssetBundleResourceId);
                }
                return _masterAssetBundleResource;
            }
        }

        /// <summary>
        /// バナーリソースを取得
        /// </summary>
        public MasterResource MasterBannerResource
        {
            get
            {
                if (_masterBannerResource == null) {
                    // There is no empty-id check here, unlike the item category lookup, so an
                    // empty BannerResourceId is still passed to FindById.
                    _masterBannerResource = CRUDFactory.GetCRUDByModel<MasterResource>().FindById(BannerResourceId);
                }
                return _masterBannerResource;
            }
        }

        /// <summary>
        /// カテゴリ名を取得する
        /// </summary>
        /// <value>The category text.</value>
        public string Category
        {
            get
            {
                // Starts as the other category, so any CategoryType without a case below keeps it.
                // For example, CategoryTypeEnum.EVENT maps to CATEGORY_EVENT, while an unlisted
                // value returns CATEGORY_OTHER.
                string category = GameDefine.CATEGORY_OTHER;
                switch (CategoryType) 
                {
                    case CategoryTypeEnum.BUG:
                        {
                            category = GameDefine.CATEGORY_BUG;
                        }
                        break;
                    case CategoryTypeEnum.EVENT:
                        {
                            category = GameDefine.CATEGORY_EVENT;
                        }
                        break;
                    case CategoryTypeEnum.MAINTENANCE:
                        {
                            category = GameDefine.CATEGORY_MAINTENANCE;
                        }
                        break;
                    case CategoryTypeEnum.IMPORTANT:
                        {
                            category = GameDefine.CATEGORY_IMPORTANT;
                        }
                        break;
                    case CategoryTypeEnum.UPDATE:
                        {
                            category = GameDefine.CATEGORY_UPDATE;
                        }
                        break;
                    case CategoryTypeEnum.CAMPAIGN:
                        {
                            category = GameDefine.CATEGORY_CAMPAIGN;
                        }
                        break;
                    case CategoryTypeEnum.ADVENT:
                        {
                            category = GameDefine.CATEGORY_ADVENT;
                        }
                        break;
                    case CategoryTypeEnum.GACHA:
                        {
                            category = GameDefine.CATEGORY_GACHA;
                        }
                        break;
                }
                return category;
            }
        }

        public void ResetRef()
        {
            // Clearing the caches makes the next read of each resource property look it up again.
            _masterBannerResource = null;
            _masterAssetBundleResource = null;
            _masterStaticHtmlResource = null;
        }
    }
}
