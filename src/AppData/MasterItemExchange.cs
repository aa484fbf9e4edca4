/*
 * Holds one item-exchange master record, which both Deserialize overloads fill by passing a JSON
 * object to ParseObject. The record stores an id for each possible reward kind, and the lazy
 * properties turn those ids into other master records through CRUDFactory on first read and keep
 * the result. PresentIcon chooses which resolved record supplies the icon, based on
 * ExchangeItemType. ResetRef drops cached lookups so that later reads query again, and Serialize
 * fetches the stored form for Id instead of encoding these fields.
 */
using System.Collections.Generic;
using MiniJSON;

namespace AppData
{
	public class MasterItemExchange : JsonSerializer
	{
		public MasterItemExchange() {}

		public string Id { get; private set; }
		public string Title { get; private set; }
		public string Description { get; private set; }
		public ExchangeTypeEnum ExchangeItemType { get; private set; }
		public PriceTypeEnum PriceType { get; private set; }
		public ColorType BorderColorType { get; private set; }
		public int Price { get; private set; }
		public string TicketId { get; private set; }
		public string RuneId { get; private set; }
		public string JewelId { get; private set; }
		public string MonsterId { get; private set; }
		public string MaterialId { get; private set; }
		public byte Quantity { get; private set; }
		public int Ordering { get; private set; }
		public string IconId { get; private set; }
		public long StartDate { get; private set; }
		public long EndDate { get; private set; }

		/// <summary>
		/// Id is null until a parse has run, so calling this earlier throws a
		/// NullReferenceException.
		/// </summary>
		public string GetId()
		{
			return Id.ToString();
		}


		/// <summary>
		/// Reads the stored serialized form keyed by Id rather than building JSON from these
		/// properties.
		/// </summary>
		public string Serialize()
		{
			return CRUDFactory.GetCRUDByModel<MasterItemExchange>().GetSerializeFromDB(Id);
		}

		public void Deserialize(Dictionary<string, object> dict)
		{
			ParseObject(dict);
		}

		/// <summary>
		/// If the top level of the string is not a JSON object, the cast yields null and every
		/// property keeps its current value.
		/// </summary>
		public void Deserialize(string json)
		{

			var dict = Json.Deserialize(json) as Dictionary<string, object>;
			if (dict != null)
			{
				ParseObject(dict);
			}
		}

		/// <summary>
		/// Every key is optional: a missing string becomes empty, numbers become 0,
		/// ExchangeItemType falls back to TICKET and BorderColorType falls back to BLUE. A null
		/// dictionary changes nothing.
		/// </summary>
		private void ParseObject(Dictionary<string, object> data)
		{
			if (data != null)
			{
				Id = JsonParser.GetString(data, "id", string.Empty);
				Title = JsonParser.GetString(data, "title", string.Empty);
				Description = JsonParser.GetString(data, "description", string.Empty);
				ExchangeItemType = JsonParser.ParseEnum<ExchangeTypeEnum>(JsonParser.GetString(data, "exchange_item_type", string.Empty), ExchangeTypeEnum.TICKET);
				PriceType = JsonParser.ParseEnumDefault<PriceTypeEnum>(JsonParser.GetString(data, "price_type", string.Empty));
				BorderColorType = JsonParser.ParseEnum<ColorType>(JsonParser.GetString(data, "border_color_type", string.Empty), ColorType.BLUE);
				Price = JsonParser.GetInt(data, "price", 0);
				TicketId = JsonParser.GetString(data, "ticket_id", string.Empty);
				RuneId = JsonParser.GetString(data, "rune_id", string.Empty);
				JewelId = JsonParser.GetString(data, "jewel_id", string.Empty);
				MonsterId = JsonParser.GetString(data, "monster_id", string.Empty);
				MaterialId = JsonParser.GetString(data, "material_id", string.Empty);
				Quantity = JsonParser.GetByte(data, "quantity", 0);
				Ordering = JsonParser.GetInt(data, "ordering", 0);
				IconId = JsonParser.GetString(data, "icon_id", string.Empty);
				StartDate = JsonParser.GetLong(data, "start_date", 0);
				EndDate = JsonParser.GetLong(data, "end_date", 0);
			}
		}



		/// <summary>
		/// These fields cache the results of id lookups, and each property below fills its field on
		/// first read. A lookup that returns null is not stored, so it repeats on every later read.
		/// </summary>
		private MasterQuestTicket _masterTicket;
		public MasterQuestTicket MasterTicket
		{
			get
			{
                if ( _masterTicket == null )
                {
                    _masterTicket = CRUDFactory.GetCRUDByModel<MasterQuestTicket>().FindById(TicketId);
                }
                return _masterTicket;
			}
		}
		
		/// <summary>
		/// This is resolved from RuneId; there is no separate monster-item id.
		/// </summary>
		private MasterMonsterItem _masterMonsterItem;
		public MasterMonsterItem MasterMonsterItem
		{
			get
			{
                if ( _masterMonsterItem == null )
                {
                    _masterMonsterItem = CRUDFactory.GetCRUDByModel<MasterMonsterItem>().FindById(RuneId);
                }
                return _masterMonsterItem;
			}
		}

		private MasterSkillJewel _masterSkillJewel;
		public MasterSkillJewel MasterSkillJewel
		{
			get
			{
                if ( _masterSkillJewel == null )
                {
                    _masterSkillJewel = CRUDFactory.GetCRUDByModel<MasterSkillJewel>().FindById(JewelId);
                }
                return _masterSkillJewel;
			}
		}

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
		/// Example: a RUNE record whose RuneId resolves returns that item's IconId, while a TICKET
		/// record returns its own IconId, but only once TicketId resolves. An unresolved lookup or
		/// any other type gives an empty string.
		/// </summary>
		public string PresentIcon
		{
			get
			{
				if (ExchangeItemType == ExchangeTypeEnum.RUNE) {
					if (MasterMonsterItem != null) {
						return MasterMonsterItem.IconId;
					}
				} else if (ExchangeItemType == ExchangeTypeEnum.JEWEL) {
					if (MasterSkillJewel != null) {
						return MasterSkillJewel.Image;
					}
				} else if (ExchangeItemType == ExchangeTypeEnum.TICKET) {
					if (MasterTicket != null) {
						return IconId;
					}
				} else if (ExchangeItemType == ExchangeTypeEnum.MONSTER) {
					if (MasterMonster != null) {
						return MasterMonster.ThumbnailImageId;
					}
				} else if (ExchangeItemType == ExchangeTypeEnum.MATERIAL) {
					if (MasterMaterial != null) {
						return MasterMaterial.IconId;
					}
				}

				return string.Empty;
			}
		}

		public bool IsRuneType
		{
			get { return ExchangeItemType == ExchangeTypeEnum.RUNE;}
		}
		
		public bool IsSkillJewelType
		{
			get { return ExchangeItemType == ExchangeTypeEnum.JEWEL;}
		}

		
		/// <summary>
		/// True for TICKET, MATERIAL and MONSTER records, while RUNE and JEWEL records give false.
		/// </summary>
		public bool IsNoBgIcon
		{
			get { return ExchangeItemType == ExchangeTypeEnum.TICKET || ExchangeItemType == ExchangeTypeEnum.MATERIAL || ExchangeItemType == ExchangeTypeEnum.MONSTER; }
		}

        /// <summary>
        /// Clears the ticket, rune item, monster and skill jewel caches so the next read of each
        /// queries the CRUD store again.
        /// </summary>
        public void ResetRef()
        {
            _masterTicket = null;
            _masterMonsterItem = null;
            _masterMonster = null;
            _masterSkillJewel = null;
        }

	}

}
