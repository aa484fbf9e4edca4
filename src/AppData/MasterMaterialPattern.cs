/*
 * Holds one material pattern master record: a title, a price and a list of Material entries, each
 * a material Id with a num value. Both Deserialize overloads parse it by passing a JSON object to
 * ParseObject. Serialize returns the stored form for Id from the CRUD store rather than JSON built
 * from these fields.
 */
using System.Collections.Generic;
using MiniJSON;

namespace AppData
{
    // マスタデータのモデル
    public class MasterMaterialPattern : JsonSerializer
    {
        public MasterMaterialPattern() { }

        // [フィールド]
        public string Id { get; private set; }						// ID（主キー）
        public string Title { get; private set; }					// マテリアル名
        public List<Material> MaterialList { get; private set; }
        public int Price { get; private set; }


        // [ID]
        public string GetId()
        {
            // Throws if called before a parse, while Id is still null.
            return this.Id.ToString();
        }

        public string Serialize()
        {
			return CRUDFactory.GetCRUDByModel<MasterMaterialPattern>().GetSerializeFromDB( Id );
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

		/// <summary>
		/// Missing keys give empty strings and 0, and a missing material_list gives an empty
		/// MaterialList rather than null.
		/// </summary>
		private void ParseObject(Dictionary<string, object> data) 
		{
			if (data != null)
			{
				Id = JsonParser.GetString(data, "id", string.Empty);
				Title = JsonParser.GetString(data, "title", string.Empty);
				MaterialList = Material.ParseList(JsonParser.GetListDict(data, "material_list", null));
				Price = JsonParser.GetInt(data, "price", 0);
			}
		}

        // 参照解除
        public void ResetRef()
        {
        }

		public class Material
        {
            /// <summary>
            /// A null dictionary leaves Id null and Num at 0.
            /// </summary>
            public Material(Dictionary<string, object> data)
            {
                if (data != null)
                {
                    Id = JsonParser.GetString(data, "id", string.Empty);
                    Num = JsonParser.GetInt(data, "num", 0);
                }
            }
            public string Id { get; private set; }
            public int Num { get; private set; }                // 必要数

            /// <summary>
            /// Null input returns an empty list. Each element is cast to a dictionary, so any other
            /// element type throws InvalidCastException.
            /// </summary>
            public static List<Material> ParseList(List<object> list)
            {
                List<Material> ret = new List<Material>();
                if (list == null)
                {
                    return ret;
                }
                foreach( object item in list )
                {
                    Dictionary<string,object> data = (Dictionary<string,object>)item;
                    var model = new Material(data);
                    ret.Add(model);
                }
                
                return ret;
            }

            /// <summary>
            /// Writes the keys the constructor reads, so ToList output can go back through
            /// ParseList.
            /// </summary>
            public Dictionary<string, object> ToDict()
            {
                var dict = new Dictionary<string, object>();
                dict.Add("id", Id);
                dict.Add("num", Num);
                return dict;
            }

            public static List<object> ToList(List<Material> list)
            {
                var l = new List<object>();
                foreach(Material item in list) {
                    l.Add(item.ToDict());
                }
                return l;
            }
        }
    }

}
