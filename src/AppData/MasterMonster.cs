/*
 * Holds one monster's master data, filled by Deserialize from a MiniJSON object whose snake_case
 * keys map onto the properties, using the defaults passed to JsonParser for each key. Nested
 * classes parse the embedded skill, evolution, fusion, transform and new-monster objects in the
 * same key-by-key way. Related master records are looked up lazily through CRUDFactory by the
 * parsed ids and cached in private fields, so parsing has to happen before those getters are read;
 * ResetRef clears part of that cache. Awake data flows from AwakeList into ListAwakeMonsterBonus
 * and on to AwakeService, which adds stat bonuses or swaps skills for a given awake count.
 */
using static CommonObj;
using System.Collections.Generic;
using MiniJSON;

namespace AppData
{
	public class MasterMonster : JsonSerializer
	{
		public string Id { get; set; }

		public string Title { get; private set; }

		/// <summary>
		/// Key used by MasterMonsterFamily to find the family record.
		/// </summary>
		public string FamiyId { get; private set; }

		public int CollectionNo { get; private set; }

		public MonsterType MonsterType { get; private set; }

		public RarityTypeEnum RarityType { get; private set; }

		public ushort MaxLevel { get; private set; }

		public AttributeTypeEnum AttributeType { get; private set; }

		public ClassTypeEnum ClassType { get; private set; }

		/// <summary>
		/// Key used by MonsterClass; StarRarityClassName reads that record's Title.
		/// </summary>
		public string ClassId { get; private set; }  

		public string Description { get; private set; }

		public string Serif { get; private set; }

		public string Recommend { get; private set; }  // おすすめ点

		public int AtkMin { get; private set; }

		public int AtkMax { get; private set; }

		public int HpMin { get; private set; }

		public int HpMax { get; private set; }

		public int DefMin { get; private set; }

		public int DefMax { get; private set; }

		public int SpeedMin { get; private set; }

		public int SpeedMax { get; private set; }

		public int OverLimitHp { get; private set; }

		public int OverLimitAtk { get; private set; }

		public int OverLimitDef { get; private set; }

		public int OverLimitSpd { get; private set; }

		public int Exp { get; private set; }

		public int Price { get; private set; }

		public int RareMedal { get; private set; }

		/// <summary>
		/// Key for both the cached MasterPassiveSkill property and the fallback lookup in
		/// GetPassiveSkill.
		/// </summary>
		public string PassiveSkillId { get; private set; }

		/// <summary>
		/// Never null after ParseObject, because a missing list is replaced by an empty one;
		/// ListMasterSkill resolves each entry's SkillId.
		/// </summary>
		public List<ActiveSkill> ActiveSkillList { get; private set; }

		public string SpecialSkillId { get; private set; }

		public string SpecialSkillSpeech { get; private set; }

		/// <summary>
		/// These four embedded objects are always fresh instances after ParseObject, even when
		/// their key is absent, in which case their string fields stay null.
		/// </summary>
		public Evolution EvolutionObj { get; set; }

		public Fusion FusionObj { get; set; }

		public TransformEvolution TransformEvolutionObj { get; set; }

		public TransformFusion TransformFusionObj { get; set; }

		public string RebirthId { get; private set; }

		public string StageName { get; private set; }

		public List<ItemPriority> AreaList { get; private set; }

		public string StageBannerId { get; private set; }

		public string LargeImageId { get; private set; }

		public string ThumbnailImageId { get; private set; }

		public string MediumImageId { get; private set; }

		public string CutinImageId { get; private set; }

		public string ShadowImageId { get; private set; }

		public string AnimationId { get; private set; }

		public string TeamMenuIcon { get; private set; }

        public NewMonster NewMonsterObj { get; private set; }

		/// <summary>
		/// Whole-number scale read from the top-level "scale" key; NewMonster has its own double
		/// Scale.
		/// </summary>
		public int Scale { get; set; }

        public bool NotShowInCollection { get; set; }

		public bool IsShowFusionTip { get; private set; }

		public bool IsEventMonster { get; private set; }

		public bool IsFromGachaFriend { get; private set; }

		/// <summary>
		/// Each entry's Id keys a MasterMonsterAwake record and its Num becomes
		/// AwakeMonsterBonus.Awake in ListAwakeMonsterBonus.
		/// </summary>
		public List<ItemNum> AwakeList { get; set; }

		/// <summary>
		/// Resolved once when the object is constructed; the property below retries the lookup
		/// whenever this field is null.
		/// </summary>
		AwakeService awakeService = SF.Get<AwakeService>();

		public AwakeService AwakeService 
		{
			get
			{
				if (awakeService != null)
					return awakeService;
				return SF.Get<AwakeService>();
			}
		}

		/// <summary>
		/// Returns Id as it stands; the ToString call on a string hands back the same text.
		/// </summary>
		public string GetId()
		{
			return Id.ToString();
		}

		/// <summary>
		/// The text comes from the CRUD layer's stored record for this Id, not from the current
		/// property values, so unsaved changes to this object are not reflected.
		/// </summary>
		public string Serialize()
		{
			return CRUDFactory.GetCRUDByModel<MasterMonster>().GetSerializeFromDB(Id);
		}

		/// <summary>
		/// Same parsing as the string overload, for callers that already hold a decoded dictionary.
		/// </summary>
		public void Deserialize(Dictionary<string, object> dict)
		{
			ParseObject(dict);
		}

		public void Deserialize(string json)
		{
			// The cast with "as" yields null when the JSON top level is not an object, and the
			// object is then left unchanged.
			var jsonDict = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
			if(jsonDict != null)
				ParseObject (jsonDict);
		}

		/// <summary>
		/// Reassigns every parsed property, so a second call overwrites earlier values; the lazily
		/// cached lookups below are not cleared here, which is what ResetRef is for.
		/// </summary>
		void ParseObject(Dictionary<string, object> data)
		{
			if (data == null)
				return;

			Id = JsonParser.GetString (data, "id", string.Empty);
			Title = JsonParser.GetString (data, "title", string.Empty);
			FamiyId = JsonParser.GetString (data, "family_id", string.Empty);
			CollectionNo = JsonParser.GetInt (data, "collection_no", 0);
			// Enum fields arrive as strings and are converted through ParseEnumDefault.
			MonsterType = JsonParser.ParseEnumDefault<MonsterType> (JsonParser.GetString (data, "monster_type", string.Empty));
			RarityType = JsonParser.ParseEnumDefault<RarityTypeEnum> (JsonParser.GetString (data, "rarity_type", string.Empty));
			// Read as ushort, so MaxLevel cannot be negative.
			MaxLevel = JsonParser.GetUshort (data, "max_level", 0);
			AttributeType = JsonParser.ParseEnumDefault<AttributeTypeEnum> (JsonParser.GetString (data, "attribute_type", string.Empty));
			ClassType = JsonParser.ParseEnumDefault<ClassTypeEnum> (JsonParser.GetString (data, "class_type", string.Empty));
			ClassId = JsonParser.GetString (data, "class_id", string.Empty);
			Description = JsonParser.GetString (data, "description", string.Empty);
			Serif = JsonParser.GetString (data, "serif", string.Empty);
			Recommend = JsonParser.GetString (data, "recommend", string.Empty);
			AtkMin = JsonParser.GetInt (data, "atk_min", 0);
			AtkMax = JsonParser.GetInt (data, "atk_max", 0);
			HpMin = JsonParser.GetInt (data, "hp_min", 0);
			HpMax = JsonParser.GetInt (data, "hp_max", 0);
			DefMin = JsonParser.GetInt (data, "def_min", 0);
			DefMax = JsonParser.GetInt (data, "def_max", 0);
			SpeedMin = JsonParser.GetInt (data, "speed_min", 0);
			SpeedMax = JsonParser.GetInt (data, "speed_max", 0);
			OverLimitHp = JsonParser.GetInt (data, "overlimit_hp", 0);
			OverLimitAtk = JsonParser.GetInt (data, "overlimit_atk", 0);
			OverLimitDef = JsonParser.GetInt (data, "overlimit_def", 0);
			OverLimitSpd = JsonParser.GetInt (data, "overlimit_speed", 0);
			Exp = JsonParser.GetInt (data, "exp", 0);
			Price = JsonParser.GetInt (data, "price", 0);
			RareMedal = JsonParser.GetInt (data, "rare_medal", 0);
			PassiveSkillId = JsonParser.GetString (data, "passive_skill_id", string.Empty);
			// The null-coalescing fallback gives ActiveSkill.ParseList an empty list when
			// "active_skill_list" is absent, so ActiveSkillList ends up empty rather than null.
			ActiveSkillList = ActiveSkill.ParseList (JsonParser.GetListDict (data, "active_skill_list", null) ?? new List<object> ());
			SpecialSkillId = JsonParser.GetString (data, "special_skill_id", string.Empty);
			SpecialSkillSpeech = JsonParser.GetString (data, "special_skill_speech", string.Empty);
			// The key's dictionary may be null; each embedded constructor accepts null and then
			// leaves its fields at their defaults.
			EvolutionObj = new Evolution(JsonParser.GetDict(data, "evolution_obj", null));
			FusionObj = new Fusion (JsonParser.GetDict (data, "fusion_obj", null));
			TransformEvolutionObj = new TransformEvolution(JsonParser.GetDict(data, "transform_evolution_obj", null));
			TransformFusionObj = new TransformFusion (JsonParser.GetDict (data, "transform_fusion_obj", null));
			RebirthId = JsonParser.GetString (data, "rebirth_id", string.Empty);
			StageName = JsonParser.GetString (data, "stage_name", string.Empty);
			// Unlike the active skill list, a missing "area_list" is passed to ParseList as null.
			AreaList = ItemPriority.ParseList (JsonParser.GetListDict (data, "area_list", null));
			StageBannerId = JsonParser.GetString (data, "stage_banner_id", string.Empty);
			LargeImageId = JsonParser.GetString (data, "large_image_id", string.Empty);
			ThumbnailImageId = JsonParser.GetString (data, "thumbnail_image_id", string.Empty);
			MediumImageId = JsonParser.GetString (data, "medium_image_id", string.Empty);
			CutinImageId = JsonParser.GetString (data, "cutin_image_id", string.Empty);
			ShadowImageId = JsonParser.GetString (data, "shadow_image_id", string.Empty);
			TeamMenuIcon = JsonParser.GetString (data, "team_menu_icon", string.Empty);
			Scale = JsonParser.GetInt (data, "scale", 0);
			NotShowInCollection = JsonParser.GetBool (data, "not_show_in_collection", false);
			AnimationId = JsonParser.GetString (data, "animation_id", string.Empty);
			// When "new_monster_obj" is missing, the constructor receives null and
			// NewMonster.Scale stays 0 rather than the 1 used for a missing "scale" key.
			NewMonsterObj = new NewMonster(JsonParser.GetDict(data, "new_monster_obj", null));
			IsShowFusionTip = JsonParser.GetBool (data, "is_show_fusion_tip", false);
			IsEventMonster = JsonParser.GetBool (data, "is_event_monster", false);
			IsFromGachaFriend = JsonParser.GetBool (data, "is_from_gacha_friend", false);
			// Like AreaList, a missing "awake_list" reaches ParseList as null;
			// ListAwakeMonsterBonus later reads AwakeList.Count.
			AwakeList = ItemNum.ParseList (JsonParser.GetListDict (data, "awake_list", null));
		}

		private MasterSkill _masterSkillSpecial;
		/// <summary>
		/// The setter lets a caller supply the record directly; the getter looks it up by
		/// SpecialSkillId only while the cache is null, so a failed lookup is retried on every
		/// read.
		/// </summary>
		public MasterSkill MasterSkillSpecial
		{
			get
			{
				if (_masterSkillSpecial == null) {
					_masterSkillSpecial = CRUDFactory.GetCRUDByModel<MasterSkill>().FindById(SpecialSkillId);
				}
				return _masterSkillSpecial;
			}
			set
			{
				_masterSkillSpecial = value;
			}
		}

		private MasterPassiveSkill _masterPassiveSkill;
		/// <summary>
		/// Lazily found by PassiveSkillId and cached; there is no setter, and ResetRef does not
		/// clear it.
		/// </summary>
		public MasterPassiveSkill MasterPassiveSkill
		{
			get
			{
				if (_masterPassiveSkill == null) {
					_masterPassiveSkill = CRUDFactory.GetCRUDByModel<MasterPassiveSkill>().FindById(PassiveSkillId);
				}
				return _masterPassiveSkill;
			}
		}

		/// <summary>
		/// Appends one sprite tag per unit of the rarity enum's integer value, e.g. a value of 3
		/// gives three tags and a value of 0 gives an empty string.
		/// </summary>
		public string StarRarity
		{
			get
			{
				string stars = string.Empty;
				for (int i = 0; i < (int)RarityType; i++)
				{
					stars += "<sprite=12>";
				}

				return stars;
			}
		}

		/// <summary>
		/// Builds the same star tags as StarRarity, then a space and the class title, so
		/// MonsterClass has to resolve to a record for ClassId or the Title read throws.
		/// </summary>
		public string StarRarityClassName
		{
			get
			{

				string label = string.Empty;
				for (int i = 0; i < (int)RarityType; i++)
				{
					label += "<sprite=12>";
				}

				label = label + " " + MonsterClass.Title;
				return label;
			}
		}

		/// <summary>
		/// Yields 0 up to the rarity value minus one, e.g. a value of 4 gives [0, 1, 2, 3]; a
		/// non-positive value gives an empty list.
		/// </summary>
		public List<int> ListStarRarity
		{
			get
			{
				List<int> listStarRarity = new List<int>();
				for (int i = 0; i < (int)RarityType; i++)
				{
					listStarRarity.Add(i);
				}
				return listStarRarity;
			}
		}

		/// <summary>
		/// Maps each rarity to a fixed constant, e.g. THREE gives 2000.
		/// </summary>
		public int RarityConstant
		{
			get
			{
				switch (RarityType)
				{
					case RarityTypeEnum.ONE:
						return 500;
					case RarityTypeEnum.TWO:
						return 1000;
					case RarityTypeEnum.THREE:
						return 2000;
					case RarityTypeEnum.FOUR:
						return 3000;
					case RarityTypeEnum.FIVE:
						return 5000;
					case RarityTypeEnum.SIX:
						return 10000;
				}
				// Any rarity not listed above, including an unparsed default, gets the same 10000
				// as SIX.
				return 10000;
			}
		}
			
		/// <summary>
		/// Cached family record for FamiyId; cleared by ResetRef.
		/// </summary>
		private MasterMonsterFamily _masterMonsterFamily;
		public MasterMonsterFamily MasterMonsterFamily
		{
			get
			{
				if (_masterMonsterFamily == null) {
					_masterMonsterFamily = CRUDFactory.GetCRUDByModel<MasterMonsterFamily>().FindById(FamiyId);
				}
					
				return _masterMonsterFamily;
			}
		}

		private MasterRebirth _masterRebirth;
		/// <summary>
		/// Cached record for RebirthId; cleared by ResetRef.
		/// </summary>
		public MasterRebirth MasterRebirth
		{
			get
			{
				if (_masterRebirth == null) {
					_masterRebirth = CRUDFactory.GetCRUDByModel<MasterRebirth>().FindById(RebirthId);
				}
					
				return _masterRebirth;
			}
		}

		private MasterMaterialPattern _masterMaterialPattern;
		/// <summary>
		/// Chooses which pattern id to look up once and caches the result; EvolutionObj and
		/// TransformEvolutionObj must be non-null, which holds after ParseObject.
		/// </summary>
		public MasterMaterialPattern MasterMaterialPattern
		{
			get{
				if (_masterMaterialPattern == null) {
					// The regular evolution pattern is used only when its monster id is neither
					// empty nor "0" and it has a pattern id; otherwise the transform evolution's
					// pattern id is used, with null turned into an empty string.
					if (!string.IsNullOrEmpty (EvolutionObj.MonsterId) && EvolutionObj.MonsterId != "0" && !string.IsNullOrEmpty (EvolutionObj.MaterialPatternId))
						_masterMaterialPattern = CRUDFactory.GetCRUDByModel<MasterMaterialPattern>().FindById(EvolutionObj.MaterialPatternId.ToString ());
					else
						_masterMaterialPattern = CRUDFactory.GetCRUDByModel<MasterMaterialPattern>().FindById(TransformEvolutionObj.MaterialPatternId ?? string.Empty);
				}
				return _masterMaterialPattern;
			}
		}

		private MasterMonsterPattern _masterMonsterPattern;
		/// <summary>
		/// Same choice as MasterMaterialPattern, but between FusionObj and TransformFusionObj and
		/// their monster pattern ids.
		/// </summary>
		public MasterMonsterPattern MasterMonsterPattern
		{
			get{
				if (_masterMonsterPattern == null) {
					if (!string.IsNullOrEmpty (FusionObj.MonsterId) && FusionObj.MonsterId != "0" && !string.IsNullOrEmpty (FusionObj.MonsterPatternId))
						_masterMonsterPattern = CRUDFactory.GetCRUDByModel<MasterMonsterPattern>().FindById(FusionObj.MonsterPatternId.ToString ());
					else
						_masterMonsterPattern = CRUDFactory.GetCRUDByModel<MasterMonsterPattern>().FindById(TransformFusionObj.MonsterPatternId ?? string.Empty);
				}
				return _masterMonsterPattern;
			}
		}

		private List<MasterSkill> _listMasterSkill;
		/// <summary>
		/// Resolves every ActiveSkillList entry to a MasterSkill in list order, skipping ids with
		/// no record, so the result can be shorter than ActiveSkillList; once built, even an empty
		/// list stays cached until ResetRef.
		/// </summary>
		public List<MasterSkill> ListMasterSkill
		{
			get
			{
				if (_listMasterSkill == null)
				{
					_listMasterSkill = new List<MasterSkill>();
					foreach (var ms in ActiveSkillList)
					{
						var masterSkill = CRUDFactory.GetCRUDByModel<MasterSkill>().FindById(ms.SkillId);
						if (masterSkill != null)
						{
							_listMasterSkill.Add(masterSkill);
						}
					}
				}
				return _listMasterSkill;
			}
		}

		private MasterMonsterClass _masterMonsterClass;
		/// <summary>
		/// Cached class record for ClassId; StarRarityClassName depends on it and ResetRef clears
		/// it.
		/// </summary>
		public MasterMonsterClass MonsterClass
		{
			get
			{
				if (_masterMonsterClass == null)
				{
					_masterMonsterClass = CRUDFactory.GetCRUDByModel<MasterMonsterClass>().FindById(ClassId);
				}

				return _masterMonsterClass;
			}
		}

		/// <summary>
		/// An empty or null Id returns false without asking the collection service.
		/// </summary>
		public bool isExistInCollection
		{
			get
			{
				if (!string.IsNullOrEmpty(Id))
				{
					var userMonsterCollectionService = SF.Get<UserMonsterCollectionService>();
					if (userMonsterCollectionService.IsUserMonsterExistCollection(Id))
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Same empty-Id guard as isExistInCollection, but checks the user's monster service
		/// instead.
		/// </summary>
		public bool isExistInMonsterBox
		{
			get
			{
				if (!string.IsNullOrEmpty(Id))
				{
					var userMonsterService = SF.Get<UserMonsterService>();
					if (userMonsterService.isExistInUserMonster(Id))
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// True only when a collection record exists for Id and its State equals 1; an empty Id or
		/// a missing record gives false.
		/// </summary>
		public bool IsHaveBefore
		{
			get
			{
				if (!string.IsNullOrEmpty (Id)) {
					var userMonsterCollectionService = SF.Get<UserMonsterCollectionService> ();
					var userMonsterCollection = userMonsterCollectionService.FindById (Id);
					if (userMonsterCollection != null) {
						if (userMonsterCollection.State == 1) {
							return true;
						}
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Maps HpMax onto a 0 to 1 scale in two pieces that meet at 2000: below it HpMax/25
		/// percent (1000 gives 0.4), from 2000 to 3000 it rises from 80 percent by 1 per 50 (2500
		/// gives 80 + 10 = 90, i.e. 0.9), and 3000 or more gives 1.0.
		/// </summary>
		public float HPTipBattle
		{
			get
			{
				float HPTemp = 0;
				if (HpMax >= 3000) {
					HPTemp = 100;
				} else if (HpMax >= 2000) {
					HPTemp = 80 + ((HpMax - 2000) / 50f);
				} else if (HpMax < 2000) {
					HPTemp = HpMax / 25f;
				}
				return HPTemp / 100f;
			}
		}

		/// <summary>
		/// Same two-part curve as HPTipBattle, applied to AtkMax.
		/// </summary>
		public float ATKTipBattle
		{
			get
			{
				float ATKTemp = 0;
				if (AtkMax >= 3000) {
					ATKTemp = 100;
				} else if (AtkMax >= 2000) {
					ATKTemp = 80 + ((AtkMax - 2000) / 50f);
				} else if (AtkMax < 2000) {
					ATKTemp = AtkMax / 25f;
				}
				return ATKTemp / 100f;
			}
		}

		/// <summary>
		/// Same two-part curve as HPTipBattle, applied to SpeedMax.
		/// </summary>
		public float SPTipBattle
		{
			get
			{
				float SPTemp = 0;
				if (SpeedMax >= 3000) {
					SPTemp = 100;
				} else if (SpeedMax >= 2000) {
					SPTemp = 80 + ((SpeedMax - 2000) / 50f);
				} else if (SpeedMax < 2000) {
					SPTemp = SpeedMax / 25f;
				}
				return SPTemp / 100f;
			}
		}

		/// <summary>
		/// Same two-part curve as HPTipBattle, applied to DefMax.
		/// </summary>
		public float DEFTipBattle
		{
			get
			{
				float DEFTemp = 0;
				if (DefMax >= 3000) {
					DEFTemp = 100;
				} else if (DefMax >= 2000) {
					DEFTemp = 80 + ((DefMax - 2000) / 50f);
				} else if (DefMax < 2000) {
					DEFTemp = DefMax / 25f;
				}
				return DEFTemp / 100f;
			}
		}

		private List<AwakeMonsterBonus> _listAwakeMonsterBonus;

		/// <summary>
		/// Built once from AwakeList, pairing each entry's Num with its MasterMonsterAwake record;
		/// entries whose id is not found are skipped, and ResetRef does not clear this cache.
		/// </summary>
		public List<AwakeMonsterBonus> ListAwakeMonsterBonus
		{
			get
			{
				if (_listAwakeMonsterBonus == null)
				{
					_listAwakeMonsterBonus = new List<AwakeMonsterBonus>();

					// This lookup goes through FinderFactory, whereas the other lookups in this
					// class go through CRUDFactory.
					var masterService = FinderFactory.GetCRUDByModel<MasterMonsterAwake>();

					for (int i = 0; i < AwakeList.Count; i++)
					{
						var masterAwake = masterService.FindById(AwakeList[i].Id);
						if (masterAwake != null)
						{
							_listAwakeMonsterBonus.Add(new AwakeMonsterBonus(AwakeList[i].Num, masterAwake));
						}
					}
				}
				return _listAwakeMonsterBonus;
			}
		}

		/// <summary>
		/// An awake count of 0 returns the base stat without touching AwakeService; any other count
		/// adds the bonus AwakeService computes from ListAwakeMonsterBonus.
		/// </summary>
		public int GetAtkMax(int currentAwake)
		{
			if (currentAwake == 0)
				return AtkMax;

			return AtkMax + AwakeService.GetAttackBonusAwake(ListAwakeMonsterBonus, currentAwake);
		}

		/// <summary>
		/// Same pattern as GetAtkMax for DefMax.
		/// </summary>
		public int GetDefMax(int currentAwake)
		{
			if (currentAwake == 0)
				return DefMax;

			return DefMax + AwakeService.GetDefendBonusAwake(ListAwakeMonsterBonus, currentAwake);
		}

		/// <summary>
		/// Same pattern as GetAtkMax for SpeedMax.
		/// </summary>
		public int GetSpeedMax(int currentAwake)
		{
			if (currentAwake == 0)
				return SpeedMax;

			return SpeedMax + AwakeService.GetSpeedBonusAwake(ListAwakeMonsterBonus, currentAwake);
		}

		/// <summary>
		/// Same pattern as GetAtkMax for HpMax.
		/// </summary>
		public int GetHPMax(int currentAwake)
		{
			if (currentAwake == 0)
				return HpMax;

			return HpMax + AwakeService.GetHPBonusAwake(ListAwakeMonsterBonus, currentAwake);
		}

		/// <summary>
		/// Prefers an awake-specific passive from AwakeService and falls back to a fresh lookup of
		/// PassiveSkillId; unlike the MasterPassiveSkill property, neither result is cached.
		/// </summary>
		public MasterPassiveSkill GetPassiveSkill(int awake = 0)
		{
			MasterPassiveSkill passiveSkill = AwakeService.GetPassiveSkillAwake(ListAwakeMonsterBonus, awake);

			if(passiveSkill == null)
				passiveSkill = CRUDFactory.GetCRUDByModel<MasterPassiveSkill>().FindById(PassiveSkillId);

			return passiveSkill;
		}

		/// <summary>
		/// Same fallback as GetPassiveSkill, using SpecialSkillId for the base special skill; the
		/// result is not cached.
		/// </summary>
		public MasterSkill GetSpecialSkill(int awake = 0)
		{
			MasterSkill skillSpecial = AwakeService.GetSpcialSkillAwake(ListAwakeMonsterBonus, awake);

			if(skillSpecial == null)
				skillSpecial = CRUDFactory.GetCRUDByModel<MasterSkill>().FindById(SpecialSkillId);
			
			return skillSpecial;
		}

		/// <summary>
		/// Forces the listed lazy lookups to run again on next access, e.g. after master data is
		/// reloaded; the special skill, passive skill and awake bonus caches keep their values.
		/// </summary>
		public void ResetRef()
		{
			_masterMonsterClass = null;
			_listMasterSkill = null;
			_masterMonsterPattern = null;
			_masterMaterialPattern = null;
			_masterRebirth = null;
			_masterMonsterFamily = null;
		}

		// ------------------------ CẤU TRÚC DATA NHÚNG -----------------------------------
		// ----------> SKILLS
		// ----------> EVOLUTION
		// ----------> FUSION
		#region SkillList
		public class ActiveSkill
		{
			/// <summary>
			/// Parameterless constructor leaves Level at 0 and SkillId null.
			/// </summary>
			public ActiveSkill()
			{

			}

			/// <summary>
			/// A null dictionary leaves the same defaults as the parameterless constructor.
			/// </summary>
			public ActiveSkill(Dictionary<string, object> data)
			{
				if (data != null)
				{
					Level = JsonParser.GetInt(data, "level", 0);
					SkillId = JsonParser.GetString(data, "skill_id", string.Empty);
				}
			}

			public int Level { get; private set; }

			public string SkillId { get; private set; }

			/// <summary>
			/// The typed foreach casts every element to a dictionary, so any other element type
			/// throws, while a null element yields an ActiveSkill with default fields.
			/// </summary>
			public static List<ActiveSkill> ParseList(List<object> list)
			{
				List<ActiveSkill> cList = new List<ActiveSkill>();
				foreach (Dictionary<string, object> data in list)
				{
					var obj = new ActiveSkill(data);
					cList.Add(obj);
				}
				return cList;
			}

			//Ham de serialize
			public Dictionary<string, object> ToDict()
			{
				// Writes the same keys the constructor reads, so the output can be parsed back
				// into an equal ActiveSkill.
				return new Dictionary<string, object>()
				{
					{"level", Level},
					{"skill_id", SkillId},
				};
			}

			/// <summary>
			/// Inverse of ParseList: each skill becomes one dictionary in the same order.
			/// </summary>
			public static List<object> ToList(List<ActiveSkill> list)
			{
				List<object> dictList = new List<object>();
				foreach (ActiveSkill obj in list)
				{
					dictList.Add(obj.ToDict());
				}
				return dictList;
			}
		}
		#endregion

		#region Evolution
		/// <summary>
		/// Evolution target id and material pattern id; MasterMaterialPattern uses them when
		/// MonsterId is set and not "0".
		/// </summary>
		public class Evolution
		{
			public Evolution()
			{

			}
				
			/// <summary>
			/// Reads "monster_id" and "material_pattern_id"; with null data both stay null.
			/// </summary>
			public Evolution(Dictionary<string, object> data)
			{
				if (data != null)
				{
					MonsterId = JsonParser.GetString(data, "monster_id", string.Empty);
					MaterialPatternId = JsonParser.GetString(data, "material_pattern_id", string.Empty);
				}
			}
				
			/// <summary>
			/// MonsterId is publicly settable, while MaterialPatternId is only set by parsing.
			/// </summary>
			public string MonsterId { get;set; }
			public string MaterialPatternId{ get; private set; }

			/// <summary>
			/// Same casting rules as ActiveSkill.ParseList.
			/// </summary>
			public static List<Evolution> ParseList(List<object> list)
			{
				List<Evolution> cList = new List<Evolution>();
				foreach (Dictionary<string, object> data in list)
				{
					var obj = new Evolution(data);
					cList.Add(obj);
				}
				return cList;
			}
				
			//Ham de serialize
			public Dictionary<string, object> ToDict()
			{
				return new Dictionary<string, object>()
				{
					{"monster_id", MonsterId},
					{"material_pattern_id", MaterialPatternId}
				};
			}

			public static List<object> ToList(List<Evolution> list)
			{
				List<object> dictList = new List<object>();
				foreach (Evolution obj in list)
				{
					dictList.Add(obj.ToDict());
				}
				return dictList;
			}

		}
		#endregion

		#region FusionObj
		/// <summary>
		/// Fusion target id and monster pattern id; MasterMonsterPattern uses them when MonsterId
		/// is set and not "0".
		/// </summary>
		public class Fusion
		{
			public Fusion()
			{

			}

			/// <summary>
			/// With null data both ids stay null, which MasterMonsterPattern's IsNullOrEmpty checks
			/// tolerate.
			/// </summary>
			public Fusion(Dictionary<string, object> data)
			{
				if (data != null)
				{
					MonsterId = JsonParser.GetString(data, "monster_id", string.Empty);
					MonsterPatternId = JsonParser.GetString(data, "monster_pattern_id", string.Empty);
				}
			}

			public string MonsterId { get;set; }
			public string MonsterPatternId{ get; private set; }

			public static List<Fusion> ParseList(List<object> list)
			{
				List<Fusion> cList = new List<Fusion>();
				foreach (Dictionary<string, object> data in list)
				{
					var obj = new Fusion(data);
					cList.Add(obj);
				}
				return cList;
			}

			//Ham de serialize
			public Dictionary<string, object> ToDict()
			{
				return new Dictionary<string, object>()
				{
					{"monster_id", MonsterId},
					{"monster_pattern_id", MonsterPatternId}
				};
			}

			public static List<object> ToList(List<Fusion> list)
			{
				List<object> dictList = new List<object>();
				foreach (Fusion obj in list)
				{
					dictList.Add(obj.ToDict());
				}
				return dictList;
			}
		}
		#endregion

		#region TransformEvolutionObj
		/// <summary>
		/// Transform evolution fallback for MasterMaterialPattern, with the same keys and rules as
		/// Evolution.
		/// </summary>
		public class TransformEvolution
		{
			public TransformEvolution()
			{

			}

			public TransformEvolution(Dictionary<string, object> data)
			{
				if (data != null)
				{
					MonsterId = JsonParser.GetString(data, "monster_id", string.Empty);
					MaterialPatternId = JsonParser.GetString(data, "material_pattern_id", string.Empty);
				}
			}

			public string MonsterId { get;set; }
			public string MaterialPatternId{ get; private set; }

			public static List<TransformEvolution> ParseList(List<object> list)
			{
				List<TransformEvolution> cList = new List<TransformEvolution>();
				foreach (Dictionary<string, object> data in list)
				{
					var obj = new TransformEvolution(data);
					cList.Add(obj);
				}
				return cList;
			}

			//Ham de serialize
			public Dictionary<string, object> ToDict()
			{
				return new Dictionary<string, object>()
				{
					{"monster_id", MonsterId},
					{"material_pattern_id", MaterialPatternId}
				};
			}

			public static List<object> ToList(List<TransformEvolution> list)
			{
				List<object> dictList = new List<object>();
				foreach (TransformEvolution obj in list)
				{
					dictList.Add(obj.ToDict());
				}
				return dictList;
			}
		}
		#endregion

		#region TransformFusionObj
		/// <summary>
		/// Transform fusion fallback for MasterMonsterPattern, with the same keys and rules as
		/// Fusion.
		/// </summary>
		public class TransformFusion
		{
			public TransformFusion()
			{

			}

			public TransformFusion(Dictionary<string, object> data)
			{
				if (data != null)
				{
					MonsterId = JsonParser.GetString(data, "monster_id", string.Empty);
					MonsterPatternId = JsonParser.GetString(data, "monster_pattern_id", string.Empty);
				}
			}

			public string MonsterId { get;set; }
			public string MonsterPatternId{ get; private set; }

			public static List<TransformFusion> ParseList(List<object> list)
			{
				List<TransformFusion> cList = new List<TransformFusion>();
				foreach (Dictionary<string, object> data in list)
				{
					var obj = new TransformFusion(data);
					cList.Add(obj);
				}
				return cList;
			}

			//Ham de serialize
			public Dictionary<string, object> ToDict()
			{
				return new Dictionary<string, object>()
				{
					{"monster_id", MonsterId},
					{"monster_pattern_id", MonsterPatternId}
				};
			}

			public static List<object> ToList(List<TransformFusion> list)
			{
				List<object> dictList = new List<object>();
				foreach (TransformFusion obj in list)
				{
					dictList.Add(obj.ToDict());
				}
				return dictList;
			}
		}
		#endregion

		#region NewMonster
		/// <summary>
		/// Id, integer position and scale read from "new_monster_obj"; unlike the classes above it
		/// has no ParseList or ToList.
		/// </summary>
		public class NewMonster
		{ 
			public NewMonster()
			{

			}

			public NewMonster(Dictionary<string,object> data)
			{
                if (data != null)
				{
					NewMonsterId = JsonParser.GetString(data, "new_monster_id", string.Empty);
					X = JsonParser.GetInt(data, "x", 0);
					Y = JsonParser.GetInt(data, "y", 0);
					// A present dictionary without "scale" gives 1, while null data leaves Scale
					// at 0.
					Scale = JsonParser.GetDouble(data, "scale", 1d);
				}
			}

			public string NewMonsterId{get; private set;}
			public int X { get; private set; }
			public int Y { get; private set; }
			public double Scale { get; private set; }


			//Ham de serialize
			public Dictionary<string, object> ToDict()
			{
				// Writes back the four keys the constructor reads.
				return new Dictionary<string, object>()
				{
					{"new_monster_id", NewMonsterId},
					{"x", X},
					{"y", Y},
					{"scale", Scale}

				};
			}

		}
		#endregion

	}
}
