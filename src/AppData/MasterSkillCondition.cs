/*
 * Parses one skill-activation condition record from a JSON object. ParseObject overwrites every
 * property, and the nested class, monster and skill lists go through CommonObj.Item.ParseList.
 * ClassIdList and MonsterIdList project two of those lists to their ids. Serialize returns the
 * text the CRUD store holds for Id.
 */
using System.Collections.Generic;
using System.Linq;
using MiniJSON;
namespace AppData
{
	public class MasterSkillCondition : JsonSerializer
	{
	
		public MasterSkillCondition()
		{
		}
		//スキル発動条件Id
		public string Id { get; private set; }
		//スキル発動条件名
		public string Title { get; private set; }
		//パラメータタイプ
		public ParamaterTypeEnum ParameterType { get; private set; }
		public List<AttributeTypeEnum> AttributeTypeList { get; private set; }
		public List<CommonObj.Item> ClassList { get; private set; }
		public List<CommonObj.Item> MonsterList { get; private set; }
		public StatusTypeEnum StatusType { get; private set; }
		public List<CommonObj.Item> SkillList { get; private set; }
		public ScopeTypeEnum ScopeType { get; private set; }
		public byte Value { get; private set; }
	
	#region Serialize

		public string GetId()
		{
			return Id.ToString();
		}

		public string Serialize()
		{
			return CRUDFactory.GetCRUDByModel<MasterSkillCondition>().GetSerializeFromDB( Id );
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
				ParameterType = JsonParser.ParseEnumDefault<ParamaterTypeEnum>( JsonParser.GetString( data, "parameter_type", string.Empty ) );
				// With a null default, AttributeTypeList can be null when the key is absent.
				AttributeTypeList = JsonParser.GetListEnum<AttributeTypeEnum>( data, "attribute_type_list", null );
				ClassList = CommonObj.Item.ParseList( JsonParser.GetListDict( data, "class_list", null ) );
				MonsterList = CommonObj.Item.ParseList( JsonParser.GetListDict( data, "monster_list", null ) );
				StatusType = JsonParser.ParseEnumDefault<StatusTypeEnum>( JsonParser.GetString( data, "status_type", string.Empty ) );
				SkillList = CommonObj.Item.ParseList( JsonParser.GetListDict( data, "skill_list", null ) );
				ScopeType = JsonParser.ParseEnumDefault<ScopeTypeEnum>( JsonParser.GetString( data, "scope_type", string.Empty ) );
				// Value is read as a byte, so it holds 0 to 255 and falls back to 0 when the key
				// is absent.
				Value = JsonParser.GetByte( data, "value", 0 );
			}
		}

		#endregion Serialize
		/// <summary>
		/// Builds a new list on every read, so edits to it do not reach ClassList. It reads
		/// ClassList directly, so ParseObject must have run first.
		/// </summary>
		public List<string> ClassIdList
		{
		  get
		    {
				return ClassList.Select(c => c.Id).ToList();
			}
		}
		/// <summary>
		/// Applies the same projection as ClassIdList, over MonsterList, also building a fresh list
		/// on every read.
		/// </summary>
		public List<string> MonsterIdList
		{
		  get
		    {
				return MonsterList.Select(c => c.Id).ToList();
			}
		}

		public void ResetRef()
		{
		}
	}
}
