/*
 * Holds one medal exchange master record, which both Deserialize overloads parse by passing a JSON
 * object to ParseObject. It stores a medal cost, an exchange type and ids for a monster, a skill
 * jewel and a material. The lazy properties resolve those ids through CRUDFactory on first read
 * and keep each result until ResetRef clears it. Serialize returns the stored form for Id from the
 * CRUD store.
 */
using System.Collections.Generic;
using MiniJSON;

namespace AppData
{
	public class MasterMedalExchange : JsonSerializer
	{
		public MasterMedalExchange() {}

		public string Id { get; private set; }
		public string Title { get; private set; }
		public string Description { get; private set; }
		public int MedalValue { get; private set; }
		public ExchangeTypeEnum ExchangeType { get; private set; }
		public string MonsterId { get; private set; }
		public string SkillJewelId { get; private set; }
		public string MaterialId { get; private set; }
		public byte Quantity { get; private set; }
		public int Ordering { get; private set; }
		public string IconId { get; private set; }

		public string GetId()
		{
			return Id.ToString();
		}


		public string Serialize()
		{
			return CRUDFactory.GetCRUDByModel<MasterMedalExchange>().GetSerializeFromDB(Id);
		}

		public void Deserialize(Dictionary<string, object> dict)
		{
			ParseObject(dict);
		}

		public void Deserialize(string json)
		{

			var dict = Json.Deserialize(json) as Dictionary<string, object>;
			if (dict != null)
			{
				ParseObject(dict);
			}
		}

		/// <summary>
		/// Unlike the item exchange record, exchange_type goes through ParseEnumDefault with no
		/// explicit fallback. Other missing keys give empty strings and 0, and a null dictionary
		/// changes nothing.
		/// </summary>
		private void ParseObject(Dictionary<string, object> data)
		{
			if (data != null)
			{
				Id = JsonParser.GetString(data, "id", string.Empty);
				Title = JsonParser.GetString(data, "title", string.Empty);
				Description = JsonParser.GetString(data, "description", string.Empty);
				MedalValue = JsonParser.GetInt(data, "medal_value", 0);
				ExchangeType = JsonParser.ParseEnumDefault<ExchangeTypeEnum>(JsonParser.GetString(data, "exchange_type", string.Empty));
				MonsterId = JsonParser.GetString(data, "monster_id", string.Empty);
				SkillJewelId = JsonParser.GetString(data, "skill_jewel_id", string.Empty);
				MaterialId = JsonParser.GetString(data, "material_id", string.Empty);
				// Quantity is stored in a byte, so it holds values from 0 to 255.
				Quantity = JsonParser.GetByte(data, "quantity", 0);
				Ordering = JsonParser.GetInt(data, "ordering", 0);
				IconId = JsonParser.GetString(data, "icon_id", string.Empty);
			}
		}



		/// <summary>
		/// A null lookup result is not cached, so an id that does not resolve is looked up again on
		/// every read.
		/// </summary>
		private MasterMonster _masterMonster;
		public MasterMonster MasterMonster
		{
			get
			{
                if ( _masterMonster == null )
                {
                    _masterMonster = CRUDFactory.GetCRUDByModel<MasterMonster>().FindById(MonsterId);
                }
                return _masterMonster;
			}
		}
		
		private MasterSkillJewel _masterSkillJewel;
		public MasterSkillJewel MasterSkillJewel
		{
			get
			{
                if ( _masterSkillJewel == null )
                {
                    _masterSkillJewel = CRUDFactory.GetCRUDByModel<MasterSkillJewel>().FindById(SkillJewelId);
                }
                return _masterSkillJewel;
			}
		}

		private MasterMaterial _masterMaterial;
		public MasterMaterial MasterMaterial
		{
			get
			{
                if ( _masterMaterial == null )
                {
                    _masterMaterial = CRUDFactory.GetCRUDByModel<MasterMaterial>().FindById(MaterialId);
                }
                return _masterMaterial;
			}
		}

		/// <summary>
		/// Clears all three cached lookups so the next read of each property queries the CRUD store
		/// again.
		/// </summary>
		public void ResetRef()
		{
			_masterMaterial = null;
			_masterSkillJewel = null;
			_masterMonster = null;

		}

	}

}
