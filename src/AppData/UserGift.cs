/*
 * Holds one gift record for the user. Each record carries a present type, a receive time, text,
 * optional integer reward counts, and optional monster, jewel, item, material, ticket, title or
 * stamp references. ToDict writes only the counts and references that carry a value, and
 * ParseObject reads every key back with a default, so Serialize and Deserialize round-trip through
 * MiniJSON. The Master* properties turn the stored ids into master records on first access. Each
 * one answers only when PresentType matches it and caches the record until ResetRef clears it.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;
using System;

namespace AppData
{
	/// <summary>
	/// BaseModel supplies GetDefaultDict and ParseDefaultData. ToDict and ParseObject handle those
	/// shared keys first, before this class's own keys.
	/// </summary>
	public class UserGift : BaseModel, JsonSerializer, UserModel
	{
		
		/// <summary>
		/// A new gift is stamped with TimeHelper.CurrentTimeStamp() and SourceTypeEnum.NONE.
		/// ParseObject later overwrites both, and a missing receive_date becomes 0.
		/// </summary>
		public UserGift()
		{
			ReceiveDate = TimeHelper.CurrentTimeStamp();
			SourceType = SourceTypeEnum.NONE;
		}
		
		//giftの紐付けならここにIDいれる
		public string EventId {
			get;
			set;
		}
		

		public SourceTypeEnum SourceType {
			get;
			set;
		}
		
		public long ReceiveDate {
			get;
			set;
		}
		
		public string Title {
			get;
			set;
		}
		
		public string Description {
			get;
			set;
		}
		
		public RewardTypeEnum PresentType {
			get;
			set;
		}
		
		/// <summary>
		/// ObscuredInt from the anti-cheat library keeps the count obscured in memory, and the
		/// Diamond property converts to and from a plain int. Every count field below uses the same
		/// pattern.
		/// </summary>
		CodeStage.AntiCheat.ObscuredTypes.ObscuredInt _diamond;
		
		public int Diamond {
			get {
				return (int)_diamond;
			}
			set {
				_diamond = value;
			}
		}
		
		CodeStage.AntiCheat.ObscuredTypes.ObscuredInt _gold;
		
		public int Gold {
			get {
				return (int)_gold;
			}
			set {
				_gold = value;
			}
		}
		
		CodeStage.AntiCheat.ObscuredTypes.ObscuredInt _friendPoint;
		
		public int FriendPoint {
			get {
				return (int)_friendPoint;
			}
			set {
				_friendPoint = value;
			}
		}
		
		CodeStage.AntiCheat.ObscuredTypes.ObscuredInt _rareMedal;
		
		public int RareMedal {
			get {
				return (int)_rareMedal;
			}
			set {
				_rareMedal = value;
			}
		}
		
		CodeStage.AntiCheat.ObscuredTypes.ObscuredInt _battlePoint;
		public int BattlePoint {
			get {
				return (int)_battlePoint;
			}
			set {
				_battlePoint = value;
			}
		}
		
		CodeStage.AntiCheat.ObscuredTypes.ObscuredInt _evraRioPoint;
		
		public int EvraRioPoint {
			get {
				return (int)_evraRioPoint;
			}
			set {
				_evraRioPoint = value;
			}
		}
		
		CodeStage.AntiCheat.ObscuredTypes.ObscuredInt _arenaMedal;
		
		public int ArenaMedal {
			get {
				return (int)_arenaMedal;
			}
			set {
				_arenaMedal = value;
			}
		}

		CodeStage.AntiCheat.ObscuredTypes.ObscuredInt _arenaBoostItem;

		public int ArenaBoostItem {
			get {
				return (int)_arenaBoostItem;
			}
			set {
				_arenaBoostItem = value;
			}
		}

		CodeStage.AntiCheat.ObscuredTypes.ObscuredInt _staminaAdd;

		public int StaminaAdd {
			get {
				return (int)_staminaAdd;
			}
			set {
				_staminaAdd = value;
			}
		}
		
		CodeStage.AntiCheat.ObscuredTypes.ObscuredInt _heroesChallengeMedal;

		public int HeroesChallengeMedal {
			get {
				return (int)_heroesChallengeMedal;
			}
			set {
				_heroesChallengeMedal = value;
			}
		}
		
		CodeStage.AntiCheat.ObscuredTypes.ObscuredInt _heroesChallengeResetMedicine;

		public int HeroesChallengeResetMedicine {
			get {
				return (int)_heroesChallengeResetMedicine;
			}
			set {
				_heroesChallengeResetMedicine = value;
			}
		}

		/// <summary>
		/// Each ObjNum pairs an Id with a Num. ToDict writes one only when it is non-null and its
		/// Num is above 0.
		/// </summary>
		public CommonObj.ObjNum MonsterObj {
			get;
			set;
		}
		
		public CommonObj.ObjNum JewelObj {
			get;
			set;
		}
		
		public CommonObj.ObjNum ItemObj {
			get;
			set;
		}
		
		public CommonObj.ObjNum MaterialObj {
			get;
			set;
		}
		
		public CommonObj.ObjNum QuestTicketObj {
			get;
			set;
		}
		
		/// <summary>
		/// ToDict treats null, empty and "0" alike for ShougoId and StampId and leaves the key out.
		/// </summary>
		public string ShougoId {
			set;
			get;
		}
		
		public string StampId {
			set;
			get;
		}
		
		public string GachaTicketId {
			set;
			get;
		}
		
		public string SelectTicketId {
			set;
			get;
		}

		#region trace info
		
		/// <summary>
		/// TraceInfo is written under trace_info only when it has at least one key, and it is
		/// parsed back as null when that key is absent.
		/// </summary>
		public Dictionary<string, object> TraceInfo {
			get;
			set;
		}

		#endregion
		
		#region UserModel implementation
		
		public string GetId ()
		{
			return this.Id;
		}
		
		public string Serialize ()
		{
			return MiniJSON.Json.Serialize (ToDict ());
		}
		
		/// <summary>
		/// Overrides the base hook with a constant true, so the answer never depends on the gift's
		/// contents.
		/// </summary>
		public override bool NeedLogTime ()
		{
			return true;
		}
		
		/// <summary>
		/// Starts from GetDefaultDict and adds keys in order. The id, type, date and text fields
		/// are always written, nulls included, while counts, ids and objects are written only when
		/// they carry a value.
		/// </summary>
		public Dictionary<string, object> ToDict ()
		{
			var dict = GetDefaultDict ();
			dict.Add ("id", Id);
			dict.Add ("event_id", EventId);
			dict.Add ("source_type", SourceType.ToString ());
			dict.Add ("receive_date", ReceiveDate);
			dict.Add ("title", Title);
			dict.Add ("description", Description);
			dict.Add ("present_type", PresentType.ToString ());
			// Counts at or below zero are omitted, and ParseObject reads a missing count as 0. So
			// Gold = 0 writes no "gold" key and comes back as 0, while Gold = 120 is written as
			// "gold": 120 and read back as 120.
			if (Diamond > 0) {
				dict.Add ("diamond", Diamond);
			}
			if (Gold > 0) {
				dict.Add ("gold", Gold);
			}
			if (FriendPoint > 0) {
				dict.Add ("friend_point", FriendPoint);
			}
			if (RareMedal > 0) {
				dict.Add ("rare_medal", RareMedal);
			}
			if (BattlePoint > 0) {
				dict.Add ("battle_point", BattlePoint);
			}
			if (EvraRioPoint > 0) {
				dict.Add ("evrario_point", EvraRioPoint);
			}
			if (ArenaMedal > 0) {
				dict.Add ("arena_medal", ArenaMedal);
			}
			if (ArenaBoostItem > 0) {
				dict.Add ("arena_boost_item", ArenaBoostItem);
			}
			if(StaminaAdd > 0)
			{
				dict.Add ("stamina_add", StaminaAdd);
			}
			if(HeroesChallengeMedal > 0)
			{
				dict.Add ("heroes_challenge_medal", HeroesChallengeMedal);
			}
			if(HeroesChallengeResetMedicine > 0)
			{
				dict.Add ("heroes_challenge_reset_medicine", HeroesChallengeResetMedicine);
			}
			// A ShougoId of "0" is dropped just like null or empty, and after parsing it comes
			// back as string.Empty.
			if (!string.IsNullOrEmpty (ShougoId) && !ShougoId.Equals ("0")) {
				dict.Add ("shougo_id", ShougoId);
			}
			if (!string.IsNullOrEmpty (StampId) && !StampId.Equals ("0")) {
				dict.Add ("stamp_id", StampId);
			}
			if (MonsterObj != null && MonsterObj.Num > 0) {
				dict.Add ("monster_obj", MonsterObj.ToDict ());
			}
			if (JewelObj != null && JewelObj.Num > 0) {
				dict.Add ("jewel_obj", JewelObj.ToDict ());
			}
			if (ItemObj != null && ItemObj.Num > 0) {
				dict.Add ("item_obj", ItemObj.ToDict ());
			}
			if (MaterialObj != null && MaterialObj.Num > 0) {
				dict.Add ("material_obj", MaterialObj.ToDict ());
			}
			if (QuestTicketObj != null && QuestTicketObj.Num > 0) {
				dict.Add ("quest_ticket_obj", QuestTicketObj.ToDict ());
			}
			if (TraceInfo != null && TraceInfo.Keys.Count > 0) {
				dict.Add ("trace_info", TraceInfo);
			}

			// These two keys are written unconditionally, so a null GachaTicketId or
			// SelectTicketId appears in the output with a null value.
			dict.Add ("gacha_ticket_id", GachaTicketId);
			dict.Add ("select_ticket_id", SelectTicketId);
			return dict;
		}
		
		/// <summary>
		/// A null dictionary leaves every property unchanged, because ParseObject checks for null
		/// before reading.
		/// </summary>
		public void Deserialize (Dictionary<string, object> dict)
		{
			ParseObject (dict);
		}
		
		/// <summary>
		/// If the text does not yield a JSON object, the as cast gives null and nothing is changed.
		/// </summary>
		public void Deserialize (string json)
		{
			var dict = Json.Deserialize (json) as Dictionary<string, object>;
			if (dict != null) {
				ParseObject (dict);
			}
		}
		
		/// <summary>
		/// Reads the base fields first, then every key with a default. A missing key therefore
		/// resets its property (strings to empty, counts to 0, TraceInfo to null) instead of
		/// keeping the old value.
		/// </summary>
		void ParseObject (Dictionary<string, object> data)
		{
			if (data != null) {
				ParseDefaultData (data);
				Id = JsonParser.GetString (data, "id", string.Empty);
				EventId = JsonParser.GetString (data, "event_id", string.Empty);
				// Enums are read back from their name strings, which mirrors the ToString() that
				// ToDict writes; an empty or unknown name is handed to ParseEnumDefault.
				SourceType = JsonParser.ParseEnumDefault<SourceTypeEnum> (JsonParser.GetString (data, "source_type", string.Empty));
				ReceiveDate = JsonParser.GetLong (data, "receive_date", 0);
				Title = JsonParser.GetString (data, "title", string.Empty);
				Description = JsonParser.GetString (data, "description", string.Empty);
				PresentType = JsonParser.ParseEnumDefault<RewardTypeEnum> (JsonParser.GetString (data, "present_type", string.Empty));
				Diamond = JsonParser.GetInt (data, "diamond", 0);
				Gold = JsonParser.GetInt (data, "gold", 0);
				FriendPoint = JsonParser.GetInt (data, "friend_point", 0);
				RareMedal = JsonParser.GetInt (data, "rare_medal", 0);
				BattlePoint = JsonParser.GetInt (data, "battle_point", 0);
				EvraRioPoint = JsonParser.GetInt (data, "evrario_point", 0);
				ArenaMedal = JsonParser.GetInt (data, "arena_medal", 0);
				ArenaBoostItem = JsonParser.GetInt (data, "arena_boost_item", 0);
				StaminaAdd = JsonParser.GetInt (data, "stamina_add", 0);
				HeroesChallengeMedal = JsonParser.GetInt (data, "heroes_challenge_medal", 0);
				HeroesChallengeResetMedicine = JsonParser.GetInt (data, "heroes_challenge_reset_medicine", 0);
				// A new ObjNum is built for each slot even when its key is absent, in which case
				// null is passed in. After parsing these properties are therefore never null, so
				// the Master lookups below can read their Id.
				MonsterObj = new CommonObj.ObjNum (JsonParser.GetDict (data, "monster_obj", null));
				JewelObj = new CommonObj.ObjNum (JsonParser.GetDict (data, "jewel_obj", null));
				ItemObj = new CommonObj.ObjNum (JsonParser.GetDict (data, "item_obj", null));
				MaterialObj = new CommonObj.ObjNum (JsonParser.GetDict (data, "material_obj", null));
				QuestTicketObj = new CommonObj.ObjNum (JsonParser.GetDict (data, "quest_ticket_obj", null));
				ShougoId = JsonParser.GetString (data, "shougo_id", string.Empty);
				StampId = JsonParser.GetString (data, "stamp_id", string.Empty);
				TraceInfo = JsonParser.GetDict (data, "trace_info", null);
				GachaTicketId = JsonParser.GetString (data, "gacha_ticket_id", string.Empty);
				SelectTicketId = JsonParser.GetString (data, "select_ticket_id", string.Empty);
			}
		}
		

		#endregion
		
		/// <summary>
		/// Backing cache for MasterMonster, filled on the first matching access and cleared by
		/// ResetRef.
		/// </summary>
		MasterMonster _masterMonster;
		
		/// <summary>
		/// Returns null unless PresentType is MONSTER. Otherwise it looks up MonsterObj.Id once
		/// through the MasterMonster CRUD and reuses the result. A null result is not cached, so
		/// the lookup runs again on the next access. MonsterObj must be non-null here, which
		/// ParseObject ensures.
		/// </summary>
		public MasterMonster MasterMonster {
			get {
				if (PresentType != RewardTypeEnum.MONSTER) {
					return null;
				}
				if (_masterMonster == null) {
					_masterMonster = CRUDFactory.GetCRUDByModel<MasterMonster>().FindById(MonsterObj.Id);
				}
				return _masterMonster;
			}
		}
		
		MasterSkillJewel _masterSkillJewel;
		
		/// <summary>
		/// Same pattern as MasterMonster, gated on JEWEL and keyed on JewelObj.Id.
		/// </summary>
		public MasterSkillJewel MasterSkillJewel {
			get {
				if (PresentType != RewardTypeEnum.JEWEL) {
					return null;
				}
				if (_masterSkillJewel == null) {
					_masterSkillJewel = CRUDFactory.GetCRUDByModel<MasterSkillJewel>().FindById(JewelObj.Id);
				}
				return _masterSkillJewel;
			}
		}
		
		MasterMaterial _masterMaterial;
		
		/// <summary>
		/// Same pattern, gated on MATERIAL and keyed on MaterialObj.Id.
		/// </summary>
		public MasterMaterial MasterMaterial {
			get {
				if (PresentType != RewardTypeEnum.MATERIAL) {
					return null;
				}
				if (_masterMaterial == null) {
					_masterMaterial = CRUDFactory.GetCRUDByModel<MasterMaterial>().FindById(MaterialObj.Id);
				}
				return _masterMaterial;
			}
		}
		
		MasterTicketGacha _masterTicketGacha;
		
		/// <summary>
		/// Unlike the object-based lookups, GACHA_TICKET uses the plain GachaTicketId string, which
		/// ParseObject sets to empty when the key is absent.
		/// </summary>
		public MasterTicketGacha MasterTicketGacha {
			get {
				if (PresentType != RewardTypeEnum.GACHA_TICKET) {
					return null;
				}
				if (_masterTicketGacha == null) {
					_masterTicketGacha = CRUDFactory.GetCRUDByModel<MasterTicketGacha>().FindById(GachaTicketId);
				}
				return _masterTicketGacha;
			}
		}
		
		MasterQuestTicket _masterQuestTicket;
		
		/// <summary>
		/// TICKET maps to MasterQuestTicket through QuestTicketObj.Id.
		/// </summary>
		public MasterQuestTicket MasterQuestTicket {
			get {
				if (PresentType != RewardTypeEnum.TICKET) {
					return null;
				}
				if (_masterQuestTicket == null) {
					_masterQuestTicket = CRUDFactory.GetCRUDByModel<MasterQuestTicket>().FindById(QuestTicketObj.Id);
				}
				return _masterQuestTicket;
			}
		}
		
		MasterShougou _masterShougou;
		
		/// <summary>
		/// SHOUGO maps to MasterShougou through the ShougoId string.
		/// </summary>
		public MasterShougou MasterShougou{
			get {
				if (PresentType != RewardTypeEnum.SHOUGO) {
					return null;
				}
				if(_masterShougou == null)
				{
					_masterShougou = CRUDFactory.GetCRUDByModel<MasterShougou>().FindById(ShougoId);
				}
				return _masterShougou;
			}
		}
		
		MasterStamp _masterStamp;
		
		/// <summary>
		/// STAMP maps to MasterStamp through the StampId string.
		/// </summary>
		public MasterStamp MasterStamp {
			get {
				if (PresentType != RewardTypeEnum.STAMP) {
					return null;
				}
				if(_masterStamp == null)
				{
					_masterStamp = CRUDFactory.GetCRUDByModel<MasterStamp>().FindById(StampId);
				}
				return _masterStamp;
			}
		}
		
		MasterSelectTicket _masterSelectTicket;
		
		/// <summary>
		/// The gate is MONSTER_TICKET, and the lookup is keyed on SelectTicketId.
		/// </summary>
		public MasterSelectTicket MasterSelectTicket {
			get {
				if (PresentType != RewardTypeEnum.MONSTER_TICKET) {
					return null;
				}
				if (_masterSelectTicket == null) {
					_masterSelectTicket = CRUDFactory.GetCRUDByModel<MasterSelectTicket>().FindById(SelectTicketId);
				}
				return _masterSelectTicket;
			}
		}
		
		/// <summary>
		/// Clears the cached quest ticket, material, jewel, monster and select ticket records, so
		/// their next access queries the CRUD again, for example after the gift's ids change.
		/// </summary>
		public void ResetRef ()
		{
			this._masterQuestTicket = null;
			this._masterMaterial = null;
			this._masterSkillJewel = null;
			this._masterMonster = null;
			this._masterSelectTicket = null;
		}
	}
}
