/*
 * Parses one MasterShougou record from a JSON object into read-only properties. ParseObject sets
 * every property on each call, using a default for any absent key. Serialize returns the text the
 * CRUD store holds for Id.
 */
using System.Collections.Generic;
using MiniJSON;
namespace AppData
{
	public class MasterShougou : JsonSerializer
	{
	
		public MasterShougou()
		{
		}
		//称号ID
		public string Id { get; private set; }
		//名称
		public string Name { get; private set; }
		//説明
		public string Description { get; private set; }
		//称号種別
		public ShougouEnum ShougouType { get; private set; }
		//数値
		public int Number { get; private set; }
		//獲得時メッセージ
		public string BeforeMessage { get; private set; }
		//獲得
		public string AfterMessage { get; private set; }
		//優先順位
		public int Priority { get; private set; }
		//称号唯一1つのみ持ち
		public bool UniqueFlag { get; private set; }
	
	#region Serialize

		public string GetId()
		{
			return Id.ToString();
		}

		public string Serialize()
		{
			return CRUDFactory.GetCRUDByModel<MasterShougou>().GetSerializeFromDB( Id );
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
				Name = JsonParser.GetString( data, "name", string.Empty );
				Description = JsonParser.GetString( data, "description", string.Empty );
				// Unlike the other enum fields in these classes, this one goes through GetEnum
				// with an explicit fallback, so an absent key yields RANK.
				ShougouType = JsonParser.GetEnum<ShougouEnum>( data, "shougou_type", ShougouEnum.RANK );
				// Number falls back to 1 and Priority to 0 when their keys are absent.
				Number = JsonParser.GetInt( data, "number", 1 );
				Priority = JsonParser.GetInt( data, "priority", 0 );
				BeforeMessage = JsonParser.GetString( data, "before_message", string.Empty );
				AfterMessage = JsonParser.GetString( data, "after_message", string.Empty );
				UniqueFlag = JsonParser.GetBool( data, "unique_flag", false );
			}
		}

		#endregion Serialize

		public void ResetRef()
		{
		}
		/// <summary>
		/// Values read from "shougou_type". RANK is the first member, so it is also the enum's
		/// default value.
		/// </summary>
		public enum ShougouEnum
		{
			RANK,
			PLAY_NO,
			QUEST_CLEAR_NO,
			PLAY_NO_CONTINUE,
			ROULETTE_NO,
			TOTAL_DAMAGE,
			PVP_NO,
			GOODJOB_NO,
			PVP_RANK,
		}
	}
}
