/*
 * Holds one gacha campaign master record and resolves two of its references on demand.
 * ParseObject, reached from either Deserialize overload, fills the scalar fields, converts three
 * text fields to enums and builds the gacha list and the user filter list. ListGacha turns
 * GachaList into MasterGacha records sorted by ascending priority and caches them until ResetRef.
 * DiamondPackage caches the package found by the Android id, and ResetRef leaves that cache in
 * place. The constructor gives UserFilterList an empty list so it is non-null before parsing,
 * while GachaList stays null until then.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace AppData
{
    /// <summary>
    /// app【ガチャ キャンペーン】を格納するクラス
    /// </summary>
    public class MasterGachaCampaign : JsonSerializer
    {
        /// <summary>
        /// app【ガチャ キャンペーン】を初期化する
        /// </summary>
        public MasterGachaCampaign()
        {
            // ParseObject replaces this with a new list; until then callers see an empty list
            // instead of null.
            UserFilterList = new List<CommonObj.Item>();
        }

        /// <summary>
        /// ガチャ キャンペーンのID
        /// </summary>
        public string Id
        {
            get;
            private set;
        }

        /// <summary>
        /// タイトル
        /// </summary>
        public string Title
        {
            get;
            private set;
        }

        /// <summary>
        /// 優先度
        /// </summary>
        public int Priority
        {
            get;
            private set;
        }

        /// <summary>
        /// 説明文
        /// </summary>
        public string Description
        {
            get;
            private set;
        }

        /// <summary>
        /// ガチャ キャンペーンタイプ
        /// </summary>
        public GachaCampaignTypeEnum GachaCampaignType
        {
            get;
            private set;
        }

        /// <summary>
        /// デバイスタイプ
        /// </summary>
        public DeviceTypeEnum DeviceType
        {
            get;
            private set;
        }

        /// <summary>
        /// ガチャリスト
        /// </summary>
        public List<CommonObj.ItemPriority> GachaList
        {
            // Raw ids with priorities, in array order; ListGacha gives the sorted and resolved
            // view of them.
            get;
            private set;
        }

        /// <summary>
        /// 購入ダイアモンドパッケージAdrID
        /// </summary>
        public string DiamondPackageAdrId
        {
            get;
            private set;
        }

        /// <summary>
        /// 購入ダイアモンドパッケージIosID
        /// </summary>
        public string DiamondPackageIosId
        {
            get;
            private set;
        }

        /// <summary>
        /// 購入ダイアモンドパッケージPcID
        /// </summary>
        public string DiamondPackagePcId
        {
            get;
            private set;
        }

        /// <summary>
        /// ガチャ有効期限(日数)
        /// </summary>
        public int EffectDay
        {
            get;
            private set;
        }

        /// <summary>
        /// ガチャキャンペーン開始日時
        /// </summary>
        public long StartDate
        {
            // Read as a long with 0 as the default; this class does not compare it with the
            // current time.
            get;
            private set;
        }

        /// <summary>
        /// ガチャキャンペーン終了日時
        /// </summary>
        public long EndDate
        {
            get;
            private set;
        }

        /// <summary>
        /// ユーザーフィルター
        /// </summary>
        public List<CommonObj.Item> UserFilterList
        {
            get;
            private set;
        }

        /// <summary>
        /// ガチャ期間詳細
        /// </summary>
        public string TimeDetailText
        {
            get;
            private set;
        }

        /// <summary>
        /// ガチャ表示形式
        /// </summary>
        public GachaShowTypeEnum GachaShowType
        {
            get;
            private set;
        }

        /// <summary>
        /// Idを返却します
        /// </summary>
        /// <returns></returns>
        public string GetId()
        {
            // Requires a parsed Id; before parsing, Id is null and this throws.
            return Id.ToString();
        }

        /// <summary>
        /// 各々のmodelのシリアライズ実装
        /// </summary>
		/// <returns>The serialize.</returns>
        public string Serialize()
        {
            // Reads the stored serialization for Id; the property values on this instance play no
            // part in it.
            return CRUDFactory.GetCRUDByModel<MasterGachaCampaign>().GetSerializeFromDB(Id);
        }

        /// <summary>
        /// 各々のmodelのデシリアライズ実装Dictionary<string、object>からのデシリアライズ
        /// </summary>
		/// <param name="dict">Dict.</param>
        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        /// <summary>
        /// 各々のmodelのデシリアライズ実装json 文字列からのデシリアライズ
        /// </summary>
		/// <param name="json">Json.</param>
        public void Deserialize(string json)
        {            
            // A non-object JSON root makes this null, so nothing is parsed and earlier values
            // remain.
            Dictionary<string, object> objJson = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
            if (objJson != null)
            {
                ParseObject(objJson);
            }
        }

        private void ParseObject(Dictionary<string, object> data)
        {
            // Null data leaves all properties as they were, including the constructor's empty
            // UserFilterList.
            if (data != null)
            {
                Id = JsonParser.GetString(data, "id", "");
                Title = JsonParser.GetString(data, "title", "");
                Priority = JsonParser.GetInt(data, "priority", 0);
                Description = JsonParser.GetString(data, "description", "");
                // DeviceType, GachaCampaignType and GachaShowType are each read as strings and
                // converted with ParseEnumDefault.
                DeviceType = JsonParser.ParseEnumDefault<DeviceTypeEnum>(JsonParser.GetString(data, "device_type", ""));
                GachaCampaignType = JsonParser.ParseEnumDefault<GachaCampaignTypeEnum>(JsonParser.GetString(data, "gacha_campaign_type", ""));
                GachaList = CommonObj.ItemPriority.ParseList(JsonParser.GetListDict(data, "gacha_list"));
                DiamondPackageAdrId = JsonParser.GetString(data, "diamond_package_adr_id", "");
                DiamondPackageIosId = JsonParser.GetString(data, "diamond_package_ios_id", "");
                DiamondPackagePcId = JsonParser.GetString(data, "diamond_package_pc_id", "");
                EffectDay = JsonParser.GetInt(data, "effect_day", 0);
                StartDate = JsonParser.GetLong(data, "start_date", 0);
                EndDate = JsonParser.GetLong(data, "end_date", 0);
                UserFilterList = CommonObj.Item.ParseList(JsonParser.GetListDict(data, "user_filter_list"));
                TimeDetailText = JsonParser.GetString(data, "time_detail_text", "");
                GachaShowType = JsonParser.ParseEnumDefault<GachaShowTypeEnum>(JsonParser.GetString(data, "gacha_show_type", ""));
            }
        }

        /// <summary>
        /// Cache for ListGacha: null means not yet built, and an empty list means it was built but
        /// no gachas were found.
        /// </summary>
        private List<MasterGacha> _listGacha = null;

        /// <summary>
        /// ガチャリスト
        /// </summary>
        public List<MasterGacha> ListGacha
        {
            get
            {
                // Built only once: even a result with zero found gachas stays cached, so later
                // reads do not query again until ResetRef.
                if (this._listGacha == null)
                {
                    this._listGacha = new List<MasterGacha>();
                    if(this.GachaList != null && this.GachaList.Count > 0)
                    {
                        // Sorts by ascending Priority; OrderBy is stable, so equal priorities keep
                        // their array order. Example: entries (a,3), (b,1), (c,2) are visited in
                        // the order b, c, a.
                        var sortedList = GachaList.OrderBy(s => s.Priority).ToList();
                        for (int i = 0; i < sortedList.Count; i++)
                        {
                            MasterGacha data = SF.Get<GachaService>().FindById(sortedList[i].Id);
                            // Ids the GachaService cannot find are skipped, so the result may be
                            // shorter than GachaList; if c in the example above is missing, the
                            // result is b, a.
                            if (data != null)
                            {
                                this._listGacha.Add(data);
                            }
                        }
                    }
                }
                
                return this._listGacha;
            }
        }

        private MasterDiamondPackage _diamondPackage = null;

        /// <summary>
        /// 購入ダイアモンド
        /// </summary>
        public MasterDiamondPackage DiamondPackage
        {
            get
            {
                // Looks up by DiamondPackageAdrId alone, whatever DeviceType holds; a null result
                // is not cached, so the lookup repeats on every read.
                if (this._diamondPackage == null)
                {
                    _diamondPackage = CRUDFactory.GetCRUDByModel<MasterDiamondPackage>().FindById(DiamondPackageAdrId);
                }
                return _diamondPackage;
            }
        }

        /// <summary>
        ///  このクラスが保持している参照を解除します
        ///  このメソッドを呼び出した後に該当するフィールドにアクセスすると例外の発生
        ///  もしくは再生成を行います
        /// </summary>
        public void ResetRef()
        {
            // Drops only the gacha list; a DiamondPackage already found stays cached.
            this._listGacha = null;
        }
    }
}
