/*
 * Parses a master record for a gift code aimed at another app, including a list of per-device
 * action links. Deserialize passes a JSON object to ParseObject, which overwrites each property.
 * Nested "action_link" entries become CommonActionLink objects through ParseList, and ToList and
 * ToDict turn them back into dictionaries with the same three keys. Serialize returns the text the
 * CRUD store keeps under Id rather than rebuilding it from the properties.
 */
using System.Collections.Generic;
using MiniJSON;
namespace AppData
{
	public class MasterSerialCodeForOtherApp : JsonSerializer
	{
	
		public MasterSerialCodeForOtherApp()
		{
		}
		//ゲーム内で利用するID
		public string Id { get; private set; }
		//タイトル
		public string Title { get; private set; }
		//「ギフトコードの説明文
		public string Content { get; private set; }
		//有効開始日時（UNIX）
		public long StartDate { get; private set; }
		//有効終了日時（UNIX）
		public long EndDate { get; private set; }
		//対象のデバイス種別 OS
		public List<string> DeviceTypeList { get; private set; }
		//ボタンのタイトル
		public string ButtonTitle { get; private set; }
		public List<CommonActionLink> ActionLink { get; private set; }
	
		/// <summary>
		/// Each instance is built from one dictionary. With a null dictionary the constructor
		/// leaves DeviceType at the enum's default value and both strings null.
		/// </summary>
		public class CommonActionLink
		{
			public CommonActionLink(Dictionary<string, object> data)
			{
				if (null != data)
				{
					DeviceType = JsonParser.ParseEnumDefault<DeviceTypeEnum>(JsonParser.GetString(data, "device_type", string.Empty));
					Schema = JsonParser.GetString(data, "schema", string.Empty);
					InstallUrl = JsonParser.GetString(data, "install_url", string.Empty);
				}
			}
			public DeviceTypeEnum DeviceType { get; private set; }
			public string Schema { get; private set; }
			public string InstallUrl { get; private set; }
			/// <summary>
			/// Expects a non-null list in which every element is a Dictionary&lt;string,
			/// object&gt;; the direct cast throws InvalidCastException for any other element type.
			/// </summary>
			public static List<CommonActionLink> ParseList(List<object> list)
			{
				List<CommonActionLink> returnList = new List<CommonActionLink>();
				foreach (object obj in list)
				{
					Dictionary<string, object> data = (Dictionary<string, object>)obj;
					CommonActionLink common = new CommonActionLink(data);
					returnList.Add(common);
				}
				return returnList;
			}
			/// <summary>
			/// DeviceType is stored as the enum value itself, not its name, while the constructor
			/// reads it back from a string.
			/// </summary>
			public Dictionary<string, object> ToDict()
			{
				Dictionary<string, object> dict = new Dictionary<string, object>() { 
					{ "device_type", DeviceType },
					{ "schema", Schema },
					{ "install_url", InstallUrl },
				};
				return dict;
			}
			/// <summary>
			/// Keeps the order of the input list and produces one dictionary per link.
			/// </summary>
			public static List<object> ToList(List<CommonActionLink> list)
			{
				List<object> returnList = new List<object>();
				foreach (CommonActionLink obj in list)
				{
					returnList.Add(obj.ToDict());
				}
				return returnList;
			}
		}
	#region Serialize

		public string GetId()
		{
			return Id.ToString();
		}

		public string Serialize()
		{
			return CRUDFactory.GetCRUDByModel<MasterSerialCodeForOtherApp>().GetSerializeFromDB( Id );
		}

		public void Deserialize( Dictionary<string, object> dict )
		{
			ParseObject( dict );
		}
		
				public void Deserialize( string json )
		{
			var dict = Json.Deserialize( json ) as Dictionary<string, object>;
			if ( null != dict )
				ParseObject( dict );
		}

		private void ParseObject( Dictionary<string, object> data )
		{
			if ( null != data )
			{
				Id = JsonParser.GetString( data, "id", string.Empty );
				Title = JsonParser.GetString( data, "title", string.Empty );
				Content = JsonParser.GetString( data, "content", string.Empty );
				StartDate = JsonParser.GetLong( data, "start_date", 0 );
				EndDate = JsonParser.GetLong( data, "end_date", 0 );
				// The key here is "devices", unlike the "device_type_list" key read by
				// MasterSerialCode.
				DeviceTypeList = JsonParser.GetListString( data, "devices", null );
				ButtonTitle = JsonParser.GetString( data, "button_title", string.Empty );
				// ParseList iterates its argument, so a record without "action_link" gets an
				// empty list instead of passing GetListDict's null default to foreach.
				var actionLinkList = JsonParser.GetListDict( data, "action_link", null );
				ActionLink = null != actionLinkList ? CommonActionLink.ParseList( actionLinkList ) : new List<CommonActionLink>();
			}
		}

		#endregion Serialize

		public void ResetRef()
		{
		}
	}
}
