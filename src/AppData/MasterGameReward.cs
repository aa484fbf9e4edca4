/// <summary>
/// MasterGameReward
/// </summary>
using System;
using System.Linq;
using System.Collections.Generic;

namespace AppData
{
	/// <summary>
	/// Holds one reward definition: currency and point amounts as ints, item grants as lists of id
	/// and count entries, two single objects (ShougoObj and StampObj), and master records that are
	/// resolved lazily from those lists.
	/// </summary>
	public class MasterGameReward : JsonSerializer {

		public MasterGameReward() { }

		/// <summary>
		/// Parses at construction, so the object is filled as soon as it exists; the parameterless
		/// constructor leaves every property at its default until Deserialize is called.
		/// </summary>
		public MasterGameReward(Dictionary<string, object> dict)
		{
			Deserialize(dict);
		}
		
		/// <summary>
		/// Get Object Id
		/// </summary>
		public string Id { get; set; }

		/// <summary>
		/// Get Title
		/// </summary>
		public string Title { get; set; }

		/// <summary>
		/// Get Description
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// Get GiftMessage
		/// </summary>
		public string GiftMessage { get; set; }

		/// <summary>
		/// Get ImageId
		/// </summary>
		public string ImageId { get; set; }

		/// <summary>
		/// Get JewelList
		/// </summary>
		public List<CommonObj.ItemNum> JewelList { get; set; }
		
		/// <summary>
		/// Get MonsterList
		/// </summary>
		public List<CommonObj.ItemNum> MonsterList { get; set; }
		
		/// <summary>
		/// Get ArenaMedal
		/// </summary>
		public int ArenaMedal { get; set; }
		
		/// <summary>
		/// Get ShougoObj
		/// </summary>
		public CommonObj.ItemObj ShougoObj { get; set; }

		/// <summary>
		/// Get Diamond
		/// </summary>
		public int Diamond { get; set; }

		/// <summary>
		/// Get MaterialList
		/// </summary>
		public List<CommonObj.ItemNum> MaterialList { get; set; }
		
		/// <summary>
		/// Get ArenaBoostItem
		/// </summary>
		public int ArenaBoostItem { get; set; }
		
		/// <summary>
		/// Get RareMedal
		/// </summary>
		public int RareMedal { get; set; }

		/// <summary>
		/// Get HeroesChallengeMedal
		/// </summary>
		public int HeroesChallengeMedal { get; set; }
		
		/// <summary>
		/// Get HeroesChallengeResetMedicine
		/// </summary>
		public int HeroesChallengeResetMedicine { get; set; }
		
		/// <summary>
		/// Get StampObj
		/// </summary>
		public CommonObj.ItemObj StampObj { get; set; }

		/// <summary>
		/// Get QuestTicketList
		/// </summary>
		public List<CommonObj.ItemNum> QuestTicketList { get; set; }


		/// <summary>
		/// Get GachaTicketList
		/// </summary>
        public List<MasterTicketGachaParse> GachaTicketList { get; private set; }

		/// <summary>
		/// Get Gold
		/// </summary>
		public int Gold { get; set; }
		
		/// <summary>
		/// Get BattlePoint
		/// </summary>
		public int BattlePoint { get; set; }
		
		/// <summary>
		/// Get EvraRioPoint
		/// </summary>
		public int EvraRioPoint { get; set; }
		
		/// <summary>
		/// Get FriendPoint
		/// </summary>
		public int FriendPoint { get; set; }
		
		/// <summary>
		/// Get StaminaAdd
		/// </summary>
		public int StaminaAdd { get; set; }

		/// <summary>
		/// Get ItemList
		/// </summary>
		public List<CommonObj.ItemNum> ItemList { get; set; }
		/// <summary>
		/// Get SelectTicketList
		/// </summary>
        public List<CommonObj.ItemObj> SelectTicketList { get; set; }


		/// <summary>
		/// Get Object Id
		/// </summary>
		public string GetId()
		{
			// Id is already a string, so this returns the same text as Id.
			return Id.ToString();
		}
		
		/// <summary>
		/// Save data
		/// </summary>
		public string Serialize()
		{
			// Returns the serialized form that the CRUD store holds for this Id, not one built
			// from the current property values; ToDict is the method that reflects in-memory
			// values.
			return CRUDFactory.GetCRUDByModel<MasterGameReward>().GetSerializeFromDB(this.Id);
		}
		
		/// <summary>
		/// Deserialize data
		/// </summary>
		public void Deserialize( Dictionary<string, object> dict )
		{
			ParseObject( dict );
		}
		
		/// <summary>
		/// Deserialize data
		/// </summary>
		public void Deserialize( string json )
		{
			// When the parsed result is not a dictionary, for example a JSON array, the cast gives
			// null and no property is changed.
			var structure = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
			if (structure != null)
			{
				ParseObject(structure);
			}
		}
		
		/// <summary>
		/// Parse Server Data to Model
		/// </summary>
		void ParseObject(Dictionary<string, object> data)
		{
			
			// A null dictionary leaves every property as it was. Otherwise every property below is
			// overwritten, but the cached master lists are not, so ResetRef must be called after a
			// re-parse or the Master getters keep returning records for the old ids.
			if (data == null)
				return ;
				
			Id = JsonParser.GetString(data, "id");
			Title = JsonParser.GetString(data, "title");
			Description = JsonParser.GetString(data, "description");
			GiftMessage = JsonParser.GetString(data, "gift_message");
			ImageId = JsonParser.GetString(data, "image_id");
			// Both objects are created with new from whatever GetDict returns, so after a parse
			// ShougoObj and StampObj are non-null; an unset one is recognized through its ObjectId
			// in ShougoId and StampId.
			ShougoObj = new CommonObj.ItemObj (JsonParser.GetDict(data, "shougo_obj"));
			StampObj =  new CommonObj.ItemObj (JsonParser.GetDict(data, "stamp_obj"));
			Gold = JsonParser.GetInt(data, "gold");
			Diamond = JsonParser.GetInt(data, "diamond");
			FriendPoint = JsonParser.GetInt(data, "friend_point");
			RareMedal = JsonParser.GetInt(data, "rare_medal");
			BattlePoint = JsonParser.GetInt(data, "battle_point");
			EvraRioPoint = JsonParser.GetInt(data, "evrario_point");
			ArenaMedal = JsonParser.GetInt(data, "arena_medal");
			ArenaBoostItem = JsonParser.GetInt(data, "arena_boost_item");
			StaminaAdd = JsonParser.GetInt(data, "stamina_add");
			HeroesChallengeMedal = JsonParser.GetInt(data, "heroes_challenge_medal");
			HeroesChallengeResetMedicine = JsonParser.GetInt(data, "heroes_challenge_reset_medicine");
			MonsterList = CommonObj.ItemNum.ParseList(JsonParser.GetListDict (data, "monster_list"));
			JewelList = CommonObj.ItemNum.ParseList(JsonParser.GetListDict (data, "jewel_list"));
			ItemList = CommonObj.ItemNum.ParseList(JsonParser.GetListDict (data, "item_list"));
			MaterialList = CommonObj.ItemNum.ParseList(JsonParser.GetListDict (data, "material_list"));
			QuestTicketList = CommonObj.ItemNum.ParseList(JsonParser.GetListDict (data, "quest_ticket_list"));
			// Gacha tickets use their own parser, which keeps only an integer object_id per entry,
			// while the neighbouring lists keep ItemNum entries that carry an Id and a Num.
			GachaTicketList = MasterTicketGachaParse.ParseList(JsonParser.GetListDict (data, "gacha_ticket_list"));
			SelectTicketList = CommonObj.ItemObj.ParseList(JsonParser.GetListDict(data, "select_ticket_list"));
		}

		/// <summary>
		/// To JSON data.
		/// </summary>
		public Dictionary<string, object> ToDict()
		{
			// Uses exactly the 25 keys that ParseObject reads, so the returned dictionary can be
			// passed back to Deserialize. ShougoObj and StampObj are dereferenced here, so both
			// must be set, as a parse does, before ToDict is called.
			return new Dictionary<string, object>()
			{
				{"id",	Id},
				{"title",	Title},
				{"description",	Description},
				{"gift_message",	GiftMessage},
				{"image_id",	ImageId},
				{"shougo_obj",	ShougoObj.ToDict()},
				{"stamp_obj",	StampObj.ToDict()},
				{"gold",	Gold},
				{"diamond",	Diamond},
				{"friend_point",	FriendPoint},
				{"rare_medal",	RareMedal},
				{"battle_point",	BattlePoint},
				{"evrario_point",	EvraRioPoint},
				{"arena_medal",	ArenaMedal},
				{"arena_boost_item",	ArenaBoostItem},
				{"stamina_add",	StaminaAdd},
				{"heroes_challenge_medal",	HeroesChallengeMedal},
				{"heroes_challenge_reset_medicine",	HeroesChallengeResetMedicine},
				{"monster_list",CommonObj.ItemNum.ToList(MonsterList)},
				{"jewel_list",CommonObj.ItemNum.ToList(JewelList)},
				{"item_list",CommonObj.ItemNum.ToList(ItemList)},
				{"material_list",CommonObj.ItemNum.ToList(MaterialList)},
				{"quest_ticket_list",CommonObj.ItemNum.ToList(QuestTicketList)},
				{"gacha_ticket_list",MasterTicketGachaParse.ToList(GachaTicketList)},
				{"select_ticket_list",CommonObj.ItemObj.ToList(SelectTicketList)}
			};
		}

		#region MasterData
		/// <summary>
		/// Caches for the Master getters below; null means not yet built. Each one is filled on
		/// first access and kept until ResetRef.
		/// </summary>
		private List<MasterMonster> _masterMonsterList;
		private List<MasterSkillJewel> _masterJewelList;
		private List<MasterMonsterItem> _masterItemList;
		private List<MasterMaterial> _masterMaterialList;
		private List<MasterQuestTicket> _masterQuestTicket;
		private List<MasterTicketGacha> _masterTicketGacha;
		private List<MasterSelectTicket> _masterSelectTicket;

		/// <summary>
		/// ShougoId
		/// </summary>
		public string ShougoId
		{
			get
			{
				// A null object, an ObjectId of "0" and an empty ObjectId all give string.Empty.
				// For example, ObjectId "0" gives "", and ObjectId "15" gives "15".
				if (ShougoObj != null && ShougoObj.ObjectId != "0" && !string.IsNullOrEmpty(ShougoObj.ObjectId))
				{
					return ShougoObj.ObjectId;
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// StampId
		/// </summary>
		public string StampId
		{
			get
			{
				// Same rule as ShougoId: a null StampObj, an ObjectId of "0" or an empty ObjectId
				// all give string.Empty.
				if (StampObj != null && StampObj.ObjectId != "0" && !string.IsNullOrEmpty(StampObj.ObjectId))
				{
					return StampObj.ObjectId;
				}
				return string.Empty;
			}
		}
		
		/// <summary>
		/// MasterMonster
		/// </summary>
		public List<MasterMonster> MasterMonsterList
		{
			get
			{
				if (this._masterMonsterList == null)
				{
					// Built once, with one lookup per MonsterList entry in the same order, so
					// index i here matches MonsterList[i] and its count; a lookup that returns
					// null still takes its slot.
					this._masterMonsterList = new List<MasterMonster>();
					var crud = FinderFactory.GetCRUDByModel<MasterMonster>();
				
					foreach (var itemNum in MonsterList)
					{
						this._masterMonsterList.Add(crud.FindById (itemNum.Id));
					}
				}
				
				return this._masterMonsterList;
			}
		}
		
		/// <summary>
		/// MasterJewel
		/// </summary>
		public List<MasterSkillJewel> MasterJewelList
		{
			get
			{
				if (this._masterJewelList == null)
				{
					this._masterJewelList = new List<MasterSkillJewel>();
					// Same one-to-one, order-preserving build as MasterMonsterList, keyed by the
					// JewelList ids.
					var crud = FinderFactory.GetCRUDByModel<MasterSkillJewel>();

					foreach (var itemNum in JewelList)
					{
						this._masterJewelList.Add(crud.FindById (itemNum.Id));
					}
				}
				
				return this._masterJewelList;
			}
		}
		
		/// <summary>
		/// MasterMonsterItem
		/// </summary>
		public List<MasterMonsterItem> MasterItemList
		{
			get
			{
				if (this._masterItemList == null)
				{
					this._masterItemList = new List<MasterMonsterItem>();
					// Same one-to-one build, keyed by the ItemList ids.
					var crud = FinderFactory.GetCRUDByModel<MasterMonsterItem>();
				
					foreach (var itemNum in ItemList)
					{
						this._masterItemList.Add(crud.FindById (itemNum.Id));
					}
				}
				
				return this._masterItemList;
			}
		}
		
		/// <summary>
		/// MasterMaterial
		/// </summary>
		public List<MasterMaterial> MasterMaterialList
		{
			get
			{
				if (this._masterMaterialList == null)
				{
					this._masterMaterialList = new List<MasterMaterial>();
					// Same one-to-one build, keyed by the MaterialList ids.
					var crud = FinderFactory.GetCRUDByModel<MasterMaterial>();

					foreach (var itemNum in MaterialList)
					{
						this._masterMaterialList.Add(crud.FindById (itemNum.Id));
					}
				}
				
				return this._masterMaterialList;
			}
		}

		/// <summary>
		/// MasterQuestTicket
		/// </summary>
		public List<MasterQuestTicket> MasterQuestTicket
		{
			get
			{
				if (this._masterQuestTicket == null)
				{
					this._masterQuestTicket = new List<MasterQuestTicket>();
					// Same one-to-one build, keyed by the QuestTicketList ids.
					var crud = FinderFactory.GetCRUDByModel<MasterQuestTicket>();

					foreach (var itemNum in QuestTicketList)
					{
						this._masterQuestTicket.Add(crud.FindById (itemNum.Id));
					}
				}
				
				return this._masterQuestTicket;
			}
		}


		/// <summary>
		/// MasterTicketGacha
		/// </summary>
		public List<MasterTicketGacha> MasterTicketGacha
		{
			get
			{
				if (this._masterTicketGacha == null)
				{
					this._masterTicketGacha = new List<MasterTicketGacha>();
					// GachaTicketList holds integer ids, so each is turned into a string for
					// FindById; ids 7 and 12 are looked up as "7" and "12".
					var crud = FinderFactory.GetCRUDByModel<MasterTicketGacha>();
					
					foreach (var item in GachaTicketList)
					{
						this._masterTicketGacha.Add(crud.FindById(item.Id.ToString()));
					}
				}
				
				return this._masterTicketGacha;
			}
		}
		
		/// <summary>
		/// MasterSelectTicket
		/// </summary>
		public List<MasterSelectTicket> MasterSelectTicket
		{
			get
			{
				if (this._masterSelectTicket == null)
				{
					this._masterSelectTicket = new List<MasterSelectTicket>();
					var crud = FinderFactory.GetCRUDByModel<MasterSelectTicket>();
					
					foreach (var item in SelectTicketList)
					{
						// Select tickets are looked up by ItemObj.ObjectId rather than an Id,
						// because SelectTicketList is parsed into ItemObj entries.
						this._masterSelectTicket.Add(crud.FindById(item.ObjectId.ToString()));
					}
				}
				
				return this._masterSelectTicket;
			}
		}

		/// <summary>
		/// reset reference
		/// </summary>
		public void ResetRef()
		{
			// Clears all seven caches, so each Master getter rebuilds from the current id lists on
			// its next access. ShougoId and StampId need no reset because they are computed on
			// every read.
			this._masterQuestTicket = null;
			this._masterMaterialList = null;
			this._masterItemList = null;
			this._masterJewelList = null;
			this._masterMonsterList = null;
			this._masterSelectTicket = null;
			this._masterTicketGacha = null;
		}
		#endregion
	}

}
