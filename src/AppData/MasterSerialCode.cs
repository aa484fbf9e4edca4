/*
 * Holds one gift-code master record parsed from a JSON object. Both Deserialize overloads hand the
 * dictionary to ParseObject, which overwrites every property from its key and falls back to a
 * per-field default when a key is absent. Serialize does not rebuild text from these properties;
 * it asks the CRUD store for this model type for the text stored under Id.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
namespace AppData
{
	public class MasterSerialCode : JsonSerializer
	{
	
		public MasterSerialCode()
		{
		}
		//ゲーム内で利用するID
		public string Id { get; private set; }
		//タイトル
		public string Title { get; private set; }
		//「ギフトコードの説明文
		public string Description { get; private set; }
		//報酬ID（master_gift_box.csvのIDを指定）
		public string RewardId { get; private set; }
		//有効開始日時（UNIX）
		public long StartDate { get; private set; }
		//有効終了日時（UNIX）
		public long EndDate { get; private set; }
		//最大何ユーザー受け取り可能か
		public int MaxReceive { get; private set; }
		//制限フラグ true:プレイヤー一人につき指定回までしか受け取り不可 false:一人のプレイヤーが無限に受け取り可能
		public bool LimitFlag { get; private set; }
		//何回受け取り可能か
		public int Limit { get; private set; }
		//ギフトコードの種類
		public SerialCodeTypeEnum Type { get; private set; }
		//対象のデバイス種別 OS
		public List<string> DeviceTypeList { get; private set; }

	#region Serialize

		/// <summary>
		/// Id stays null until a Deserialize call has parsed a dictionary, and ToString on null
		/// throws, so call this only after deserializing.
		/// </summary>
		public string GetId()
		{
			return Id.ToString();
		}

		public string Serialize()
		{
			return CRUDFactory.GetCRUDByModel<MasterSerialCode>().GetSerializeFromDB( Id );
		}

		public void Deserialize( Dictionary<string, object> dict )
		{
			ParseObject( dict );
		}
		
				/// <summary>
				/// The as-cast yields null for text that is not a JSON object, such as an array, so
				/// that input leaves every property as it was.
				/// </summary>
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
				Description = JsonParser.GetString( data, "description", string.Empty );
				RewardId = JsonParser.GetString( data, "reward_id", string.Empty );
				StartDate = JsonParser.GetLong( data, "start_date", 0 );
				EndDate = JsonParser.GetLong( data, "end_date", 0 );
				MaxReceive = JsonParser.GetInt( data, "max_receive", 0 );
				LimitFlag = JsonParser.GetBool( data, "limit_flag", false );
				// Limit falls back to 1 when the key is absent, while MaxReceive falls back to 0.
				Limit = JsonParser.GetInt( data, "limit", 1 );
				Type = JsonParser.ParseEnumDefault<SerialCodeTypeEnum>( JsonParser.GetString( data, "type", string.Empty ) );
				// With a null default, DeviceTypeList can be null, so readers must check it before
				// iterating.
				DeviceTypeList = JsonParser.GetListString( data, "device_type_list", null );
			}
		}

		#endregion Serialize

		public void ResetRef()
		{
		}
	}
}
