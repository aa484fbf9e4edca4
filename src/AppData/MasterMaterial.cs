/*
 * Holds one material master record, which both Deserialize overloads parse by passing a JSON
 * object to ParseObject. The record includes stage names, banner ids, an area list and a nested
 * Exchange. Exchange pairs another material's Id with a count, and its IconId and Title look that
 * material up in the CRUD store on each read. Serialize returns the stored form for Id from the
 * CRUD store.
 */
using System.Collections.Generic;
using MiniJSON;

namespace AppData
{
    // マスタデータのモデル
    public class MasterMaterial : JsonSerializer
    {
        public MasterMaterial() { }

        // [フィールド]
        public string Id { get; private set; }						// ID（主キー）
        public string Title { get; private set; }					// マテリアル名
        public AttributeTypeEnum AttributeType { get; private set; }				// 属性
        public string IconId { get; private set; }					// アイコン画像ID
		public Exchange ExchangeObj { get; private set; }
        public string StageName { get; private set; }
        public string StageBannerId { get; private set; }
        public string TicketStageName { get; private set; }
        public string TicketStageBannerId { get; private set; }
		public List<CommonObj.ItemPriority> AreaList { get; private set; }


        // [ID]
        public string GetId()
        {
            return this.Id.ToString();
        }

        public string Serialize()
        {
			return CRUDFactory.GetCRUDByModel<MasterMaterial>().GetSerializeFromDB( Id );
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            this.ParseObject(dict);
        }
		public void Deserialize(string json)
		{
			Dictionary<string, object> dict = Json.Deserialize(json) as Dictionary<string, object>;
			if (dict != null)
			{
				this.ParseObject(dict);
			}
		}

		private void ParseObject(Dictionary<string, object> data) 
		{
			if (data != null)
			{
				Id = JsonParser.GetString(data, "id", string.Empty);
				Title = JsonParser.GetString(data, "title", string.Empty);
				// An empty or unknown attribute_type gives whatever ParseEnumDefault returns for
				// AttributeTypeEnum.
				AttributeType = JsonParser.ParseEnumDefault<AttributeTypeEnum>(JsonParser.GetString(data, "attribute_type", string.Empty));
				IconId = JsonParser.GetString(data, "icon_id", string.Empty);
				// An Exchange is built from exchange_obj even when that key is missing, in which
				// case the null dictionary leaves its Id null and Number 0. The dictionary and
				// that instance are both passed to ModelFactory, and its result is stored.
				var exchangeData = JsonParser.GetDict(data, "exchange_obj", null);
                this.ExchangeObj = ModelFactory.GetModelByDict<Exchange>(exchangeData, new Exchange(exchangeData) );
                StageName = JsonParser.GetString(data, "stage_name", string.Empty);
                StageBannerId = JsonParser.GetString(data, "stage_banner_id", string.Empty);
                TicketStageName = JsonParser.GetString(data, "ticket_stage_name", string.Empty);
                TicketStageBannerId = JsonParser.GetString(data, "ticket_stage_banner_id", string.Empty);
                AreaList = CommonObj.ItemPriority.ParseList( JsonParser.GetListDict(data, "area_list", null));
			}
		}

        // 参照解除
        public void ResetRef()
        {
        }

		/// <summary>
		/// Pairs a material Id with a quantity read from the num key.
		/// </summary>
		public class Exchange
        {
            public Exchange(Dictionary<string, object> data)
            {
                if (data != null)
                {
                    Id = JsonParser.GetString(data, "id", string.Empty);
                    Number = JsonParser.GetInt(data, "num", 0);
                }
            }
            public string Id { get; private set; }
            public int Number { get; private set; }

            /// <summary>
            /// The list must not be null, because a foreach over null throws. Each element must be
            /// a dictionary, or the cast throws InvalidCastException.
            /// </summary>
            public static List<Exchange> ParseList(List<object> list)
            {
                List<Exchange> ret = new List<Exchange>();
                foreach( object item in list )
                {
                    Dictionary<string,object> data = (Dictionary<string,object>)item;
                    var model = new Exchange(data);
                    ret.Add(model);
                }
                
                return ret;
            }

            /// <summary>
            /// Writes id and num, the same keys the constructor reads.
            /// </summary>
            public Dictionary<string, object> ToDict()
            {
                var dict = new Dictionary<string, object>();
                dict.Add("id", Id);
                dict.Add("num", Number);
                return dict;
            }

            public static List<object> ToList(List<Exchange> list)
            {
                var l = new List<object>();
                foreach(Exchange item in list) {
                    l.Add(item.ToDict());
                }
                return l;
            }
			/// <summary>
			/// Looks the material up again on every read with no caching. If FindById returns null,
			/// this access throws a NullReferenceException.
			/// </summary>
			public string IconId 
			{
				get 
				{
					return CRUDFactory.GetCRUDByModel<MasterMaterial>().FindById(Id.ToString()).IconId;
				}
			}

			/// <summary>
			/// Uses the same uncached lookup as IconId but returns the referenced material's Title.
			/// </summary>
			public string Title
			{
				get 
				{
					return CRUDFactory.GetCRUDByModel<MasterMaterial>().FindById(Id.ToString()).Title;
				}
			}
        }
    }

}
