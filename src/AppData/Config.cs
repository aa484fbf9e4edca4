/*
 * Loads game settings records. Each record arrives as a JSON object with an id, a type and a
 * nested config object, which MasterConfig keeps as a raw dictionary. Each typed subclass then
 * reads that dictionary into named int, long, string and list properties through its own private
 * ParseObject. Order matters: fill the base fields first, with Deserialize(json),
 * Deserialize(dict) or SetConfig, and only then call the subclass's parameterless Deserialize;
 * until then the typed properties hold 0 or null. Turning a record back into JSON goes through a
 * CRUD store keyed by Id, not through these properties.
 */
using UnityEngine;
using MiniJSON;
using System.Collections.Generic;

namespace AppData
{
	// --------------------------------
	// MASTER INFO
	// --------------------------------
	/// <summary>マスターIDを持っているクラス</summary>
	public class MasterConfig : JsonSerializer
	{
		/// <summary>ID</summary>
		public string Id { get; protected set; }
		/// <summary>設定値の種類</summary>
		public ConfigTypeEnum ConfigType { get; protected set; }
		/// <summary>各種設定値</summary>
		public Dictionary<string, object> Config { get; protected set; }
		/// <summary>Configをセットする</summary>
		public void SetConfig(MasterConfig config)
		{
			// Copies the three base fields from another record. Config is a Dictionary, so this
			// shares the reference: later edits to either dictionary show in both.
			Id = config.Id;
			// Typed subclass properties are not copied here. Call the subclass's parameterless
			// Deserialize afterwards to fill them from the shared Config.
			ConfigType = config.ConfigType;
			Config = config.Config;
		}

		/// <summary>ID取得</summary>
		public string GetId()
		{
			// Id must already be set by ParseObject or SetConfig, because ToString is called on it
			// and a null Id throws a NullReferenceException. Since Id is already a string, the
			// result is the same text.
			return Id.ToString();
		}

		/// <summary>Json文字列化</summary>
		public string Serialize()
		{
			// The JSON is not built from this instance's properties. It comes from the CRUD object
			// registered for MasterConfig and is looked up by Id, so changes made in memory are
			// not reflected and Id must be set.
			return CRUDFactory.GetCRUDByModel<MasterConfig>().GetSerializeFromDB(Id);
		}

		/// <summary>Json文字列からデータを構築</summary>
		public void Deserialize(Dictionary<string, object> dict)
		{
			// Fills only Id, ConfigType and Config. On a subclass instance this runs
			// MasterConfig's private ParseObject, not the subclass one, so the typed properties
			// stay unset until the parameterless Deserialize is called.
			ParseObject(dict);
		}

		/// <summary>Json文字列からデータを構築</summary>
		public void Deserialize(string json)
		{
			// The as-cast gives null when the text does not yield a JSON object, for example a
			// top-level array or number.
			Dictionary<string, object> data = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
			// In that case nothing is assigned, and values from an earlier parse remain in place.
			if (data != null)
			{
				ParseObject(data);
			}
		}

		/// <summary>参照の再セット</summary>
		public void ResetRef()
		{

		}

		/// <summary>各種データ解決</summary>
		void ParseObject(Dictionary<string, object> data)
		{
			// A null dictionary leaves Id, ConfigType and Config as they were.
			if (data != null)
			{
				this.Id = JsonParser.GetString(data, "id");
				// The "type" string goes through JsonParser.ParseEnum, with ConfigTypeEnum.NONE
				// passed as the fallback value.
				this.ConfigType = JsonParser.ParseEnum(JsonParser.GetString(data, "type"), ConfigTypeEnum.NONE);
				// The nested "config" object is kept untyped. Subclasses later pick their own keys
				// from it, and keys no subclass reads are kept but ignored.
				this.Config = JsonParser.GetDict(data, "config");
			}
		}

	}

	/// <summary>Config: ワイワイバトル</summary>
	public class EvrarioConfig : MasterConfig, ConfigSerialzer
	{
		/// <summary>最終倍率</summary>
		public int FinalDamageFactor { get; private set; } 
		/// <summary>必殺技倍率</summary>
		public int SpecialSkillDamageFactor { get; private set; } 
		/// <summary>回復倍率</summary>
		public int RecoveryFactor { get; private set; } 
		/// <summary>モンスター同属性倍率</summary>
		public int MonsterSameSkillAttribute { get; private set; } 
		/// <summary>モンスター異属性倍率</summary>
		public int MonsterDiffSkillAttribute { get; private set; } 
		/// <summary>モンスター属性耐性強倍率</summary>
		public int ResistAttributeStrengthen { get; private set; } 
		/// <summary>モンスター属性耐性弱倍率</summary>
		public int ResistAttributeWeaken { get; private set; } 
		/// <summary>モンスター属性耐性相殺倍率</summary>
		public int ResistAttributeNeutral { get; private set; } 
		/// <summary>被ステータスダウン倍率N_1</summary>
		public int ParameterRankFactorN1 { get; private set; } 
		/// <summary>被ステータスダウン倍率N_2</summary>
		public int ParameterRankFactorN2 { get; private set; } 
		/// <summary>被ステータスダウン倍率N_3</summary>
		public int ParameterRankFactorN3 { get; private set; } 
		/// <summary>被ステータスダウン倍率N_4</summary>
		public int ParameterRankFactorN4 { get; private set; } 
		/// <summary>被ステータスダウン倍率N_5</summary>
		public int ParameterRankFactorN5 { get; private set; } 
		/// <summary>被ステータスダウン倍率N_6</summary>
		public int ParameterRankFactorN6 { get; private set; } 
		/// <summary>被ステータスダウン倍率0</summary>
		public int ParameterRankFactor0 { get; private set; } 
		/// <summary>被ステータスダウン倍率1</summary>
		public int ParameterRankFactor1 { get; private set; } 
		/// <summary>被ステータスダウン倍率2</summary>
		public int ParameterRankFactor2 { get; private set; } 
		/// <summary>被ステータスダウン倍率3</summary>
		public int ParameterRankFactor3 { get; private set; } 
		/// <summary>被ステータスダウン倍率4</summary>
		public int ParameterRankFactor4 { get; private set; } 
		/// <summary>被ステータスダウン倍率5</summary>
		public int ParameterRankFactor5 { get; private set; } 
		/// <summary>被ステータスダウン倍率6</summary>
		public int ParameterRankFactor6 { get; private set; } 
		/// <summary>全体攻撃倍率N_1</summary>
		public int CriticalRankFactorN1 { get; private set; } 
		/// <summary>全体攻撃倍率N_2</summary>
		public int CriticalRankFactorN2 { get; private set; } 
		/// <summary>全体攻撃倍率N_3</summary>
		public int CriticalRankFactorN3 { get; private set; } 
		/// <summary>全体攻撃倍率0</summary>
		public int CriticalRankFactor0 { get; private set; } 
		/// <summary>全体攻撃倍率1</summary>
		public int CriticalRankFactor1 { get; private set; } 
		/// <summary>全体攻撃倍率2</summary>
		public int CriticalRankFactor2 { get; private set; } 
		/// <summary>全体攻撃倍率3</summary>
		public int CriticalRankFactor3 { get; private set; } 
		/// <summary>各攻撃倍率N_1</summary>
		public int CriticalRankAoeFactorN1 { get; private set; } 
		/// <summary>各攻撃倍率N_2</summary>
		public int CriticalRankAoeFactorN2 { get; private set; } 
		/// <summary>各攻撃倍率N_3</summary>
		public int CriticalRankAoeFactorN3 { get; private set; } 
		/// <summary>各攻撃倍率0</summary>
		public int CriticalRankAoeFactor0 { get; private set; } 
		/// <summary>各攻撃倍率1</summary>
		public int CriticalRankAoeFactor1 { get; private set; } 
		/// <summary>各攻撃倍率2</summary>
		public int CriticalRankAoeFactor2 { get; private set; } 
		/// <summary>各攻撃倍率3</summary>
		public int CriticalRankAoeFactor3 { get; private set; } 
		/// <summary>悪い状態異常倍率リスト</summary>
		public List<CommonObj.StatusTypeNum> BadStatusFactorList  { get; private set; } 

		/// <summary>
		/// Reads the inherited Config dictionary into the typed properties below. Calling it again
		/// re-reads every key and overwrites all of them.
		/// </summary>
		public void Deserialize()
		{
			// ResetRef in this class hides the base method with new, so a call through a
			// MasterConfig reference runs MasterConfig.ResetRef; both bodies are empty.
			ParseObject(Config);
		}

		/// <summary>各種データ解決</summary>
		void ParseObject(Dictionary<string, object> data)
		{
			// With a null Config, every property keeps its current value, which is 0 or null if
			// nothing was parsed before.
			if (data != null)
			{
				// Each int comes from JsonParser.GetInt, whose third argument is the fallback. For
				// example, a config without "monster_same_skill_attribute" gives
				// MonsterSameSkillAttribute 150, and one without "resist_attribute_weaken" gives
				// 50.
				this.FinalDamageFactor = JsonParser.GetInt(data, "final_damage_factor", 100);
				this.SpecialSkillDamageFactor = JsonParser.GetInt(data, "special_skill_damage_factor", 100);
				this.RecoveryFactor = JsonParser.GetInt(Config, "recovery_factor", 100);
				this.MonsterSameSkillAttribute = JsonParser.GetInt(data, "monster_same_skill_attribute", 150);
				this.MonsterDiffSkillAttribute = JsonParser.GetInt(data, "monster_diff_skill_attribute", 100);
				this.ResistAttributeStrengthen = JsonParser.GetInt(data, "resist_attribute_strengthen", 200);
				this.ResistAttributeWeaken = JsonParser.GetInt(data, "resist_attribute_weaken", 50);
				this.ResistAttributeNeutral = JsonParser.GetInt(data, "resist_attribute_neutral", 100);
				// The N_1 to N_6 fallbacks run 667, 500, 400, 333, 285, 250. The 0 to 6 fallbacks
				// run 1000 to 4000 in steps of 500. Fallbacks apply per missing key, so a partial
				// config mixes its own numbers with these.
				this.ParameterRankFactorN1 = JsonParser.GetInt(data, "parameter_rank_factor_n_1", 667);
				this.ParameterRankFactorN2 = JsonParser.GetInt(data, "parameter_rank_factor_n_2", 500);
				this.ParameterRankFactorN3 = JsonParser.GetInt(data, "parameter_rank_factor_n_3", 400);
				this.ParameterRankFactorN4 = JsonParser.GetInt(data, "parameter_rank_factor_n_4", 333);
				this.ParameterRankFactorN5 = JsonParser.GetInt(data, "parameter_rank_factor_n_5", 285);
				this.ParameterRankFactorN6 = JsonParser.GetInt(data, "parameter_rank_factor_n_6", 250);
				this.ParameterRankFactor0 = JsonParser.GetInt(data, "parameter_rank_factor_0", 1000);
				this.ParameterRankFactor1 = JsonParser.GetInt(data, "parameter_rank_factor_1", 1500);
				this.ParameterRankFactor2 = JsonParser.GetInt(data, "parameter_rank_factor_2", 2000);
				this.ParameterRankFactor3 = JsonParser.GetInt(data, "parameter_rank_factor_3", 2500);
				this.ParameterRankFactor4 = JsonParser.GetInt(data, "parameter_rank_factor_4", 3000);
				this.ParameterRankFactor5 = JsonParser.GetInt(data, "parameter_rank_factor_5", 3500);
				this.ParameterRankFactor6 = JsonParser.GetInt(data, "parameter_rank_factor_6", 4000);
				// The normal and AOE critical tables share fallbacks (625 for N_1, N_2, N_3 and 0,
				// then 1650, 5000, 10000) but use separate keys, so the config can set them apart.
				// BattleConfig reads the same keys with the same fallbacks.
				this.CriticalRankFactorN1 = JsonParser.GetInt(data, "critical_rank_factor_n_1", 625);
				this.CriticalRankFactorN2 = JsonParser.GetInt(data, "critical_rank_factor_n_2", 625);
				this.CriticalRankFactorN3 = JsonParser.GetInt(data, "critical_rank_factor_n_3", 625);
				this.CriticalRankFactor0 = JsonParser.GetInt(data, "critical_rank_factor_0", 625);
				this.CriticalRankFactor1 = JsonParser.GetInt(data, "critical_rank_factor_1", 1650);
				this.CriticalRankFactor2 = JsonParser.GetInt(data, "critical_rank_factor_2", 5000);
				this.CriticalRankFactor3 = JsonParser.GetInt(data, "critical_rank_factor_3", 10000);
				this.CriticalRankAoeFactorN1 = JsonParser.GetInt(data, "critical_rank_aoe_factor_n_1", 625);
				this.CriticalRankAoeFactorN2 = JsonParser.GetInt(data, "critical_rank_aoe_factor_n_2", 625);
				this.CriticalRankAoeFactorN3 = JsonParser.GetInt(data, "critical_rank_aoe_factor_n_3", 625);
				this.CriticalRankAoeFactor0 = JsonParser.GetInt(data, "critical_rank_aoe_factor_0", 625);
				this.CriticalRankAoeFactor1 = JsonParser.GetInt(data, "critical_rank_aoe_factor_1", 1650);
				this.CriticalRankAoeFactor2 = JsonParser.GetInt(data, "critical_rank_aoe_factor_2", 5000);
				this.CriticalRankAoeFactor3 = JsonParser.GetInt(data, "critical_rank_aoe_factor_3", 10000);
				// The list of dictionaries under "bad_status_factor_list" is handed to
				// CommonObj.StatusTypeNum.ParseList. That method decides the result when the key
				// is missing.
				this.BadStatusFactorList = CommonObj.StatusTypeNum.ParseList(JsonParser.GetListDict(data, "bad_status_factor_list"));
			}
		}

		/// <summary>参照の再セット</summary>
		public new void ResetRef()
		{
		}

	}

	/// <summary>Config: バトルパラメータ</summary>
	public class BattleConfig : MasterConfig, ConfigSerialzer
	{
		/// <summary>全体攻撃倍率N_1</summary>
		public int CriticalRankFactorN1 { get; private set; } 
		/// <summary>全体攻撃倍率N_2</summary>
		public int CriticalRankFactorN2 { get; private set; } 
		/// <summary>全体攻撃倍率N_3</summary>
		public int CriticalRankFactorN3 { get; private set; } 
		/// <summary>全体攻撃倍率0</summary>
		public int CriticalRankFactor0 { get; private set; } 
		/// <summary>全体攻撃倍率1</summary>
		public int CriticalRankFactor1 { get; private set; } 
		/// <summary>全体攻撃倍率2</summary>
		public int CriticalRankFactor2 { get; private set; } 
		/// <summary>全体攻撃倍率3</summary>
		public int CriticalRankFactor3 { get; private set; } 
		/// <summary>各攻撃倍率N_1</summary>
		public int CriticalRankAoeFactorN1 { get; private set; } 
		/// <summary>各攻撃倍率N_2</summary>
		public int CriticalRankAoeFactorN2 { get; private set; } 
		/// <summary>各攻撃倍率N_3</summary>
		public int CriticalRankAoeFactorN3 { get; private set; } 
		/// <summary>各攻撃倍率0</summary>
		public int CriticalRankAoeFactor0 { get; private set; } 
		/// <summary>各攻撃倍率1</summary>
		public int CriticalRankAoeFactor1 { get; private set; } 
		/// <summary>各攻撃倍率2</summary>
		public int CriticalRankAoeFactor2 { get; private set; } 
		/// <summary>各攻撃倍率3</summary>
		public int CriticalRankAoeFactor3 { get; private set; } 

		/// <summary>
		/// This class repeats only the critical-rank tables of EvrarioConfig, with the same keys and
		/// the same fallbacks.
		/// </summary>
		public void Deserialize()
		{
			// As in the other subclasses, Config must be filled before this call, or nothing is
			// read.
			ParseObject(Config);
		}

		/// <summary>
		/// Fills every property from an empty dictionary, so each takes the fallback passed to
		/// GetInt: CriticalRankFactor1 becomes 1650 and CriticalRankAoeFactor3 becomes 10000. It
		/// works even when Config is null.
		/// </summary>
		public void initDeafauseObject()
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			// An empty dictionary is passed rather than null because ParseObject skips null input
			// entirely and would leave every property at 0.
			ParseObject(dict);
		}
	
		/// <summary>各種データ解決</summary>
		void ParseObject(Dictionary<string, object> data)
		{
			// Null input changes nothing, which is why initDeafauseObject passes an empty
			// dictionary instead.
			if (data != null)
			{
				// If a config sets only critical_rank_factor_3, say to 8000, that one property
				// becomes 8000 and the other thirteen take their fallbacks.
				this.CriticalRankFactorN1 = JsonParser.GetInt(data, "critical_rank_factor_n_1", 625);
				this.CriticalRankFactorN2 = JsonParser.GetInt(data, "critical_rank_factor_n_2", 625);
				this.CriticalRankFactorN3 = JsonParser.GetInt(data, "critical_rank_factor_n_3", 625);
				this.CriticalRankFactor0 = JsonParser.GetInt(data, "critical_rank_factor_0", 625);
				this.CriticalRankFactor1 = JsonParser.GetInt(data, "critical_rank_factor_1", 1650);
				this.CriticalRankFactor2 = JsonParser.GetInt(data, "critical_rank_factor_2", 5000);
				this.CriticalRankFactor3 = JsonParser.GetInt(data, "critical_rank_factor_3", 10000);
				this.CriticalRankAoeFactorN1 = JsonParser.GetInt(data, "critical_rank_aoe_factor_n_1", 625);
				this.CriticalRankAoeFactorN2 = JsonParser.GetInt(data, "critical_rank_aoe_factor_n_2", 625);
				this.CriticalRankAoeFactorN3 = JsonParser.GetInt(data, "critical_rank_aoe_factor_n_3", 625);
				this.CriticalRankAoeFactor0 = JsonParser.GetInt(data, "critical_rank_aoe_factor_0", 625);
				this.CriticalRankAoeFactor1 = JsonParser.GetInt(data, "critical_rank_aoe_factor_1", 1650);
				this.CriticalRankAoeFactor2 = JsonParser.GetInt(data, "critical_rank_aoe_factor_2", 5000);
				this.CriticalRankAoeFactor3 = JsonParser.GetInt(data, "critical_rank_aoe_factor_3", 10000);
			}
		}

		/// <summary>参照の再セット</summary>
		public new void ResetRef()
		{
		}

	}
	/// <summary>Config: 救援フレンド設定</summary>
	public class SupportReward : MasterConfig, ConfigSerialzer
	{
		/// <summary>救援報酬助っ人ポイント</summary>
		public int HelperPointReceive { get; private set; } 
		/// <summary>救援報酬リスト</summary>
		public List<CommonObj.Reward> SupportRewardList  { get; private set; } 

		/// <summary>
		/// Fills HelperPointReceive and SupportRewardList from Config. Call it after the base
		/// fields are set.
		/// </summary>
		public void Deserialize()
		{
			ParseObject(Config);
		}

		/// <summary>各種データ解決</summary>
		void ParseObject(Dictionary<string, object> data)
		{
			if (data != null)
			{
				// A missing "helper_point_receive" gives 0.
				this.HelperPointReceive = JsonParser.GetInt(data, "helper_point_receive", 0);
				// Reward entries are built by CommonObj.Reward.ParseList from the list of
				// dictionaries under "support_reward_list".
				this.SupportRewardList = CommonObj.Reward.ParseList(JsonParser.GetListDict(data, "support_reward_list"));
			}
		}

		/// <summary>参照の再セット</summary>
		public new void ResetRef()
		{
		}

	}
	/// <summary>Config: マルチ設定</summary>
	public class MultiReward : MasterConfig, ConfigSerialzer
	{
		/// <summary>勧誘待機時間</summary>
		public int WaitingTime { get; private set; } 
		/// <summary>取得上限値</summary>
		public int LitmitReward { get; private set; } 
		/// <summary>初期報酬値</summary>
		public int DefaultReward { get; private set; } 
		/// <summary>初接続報酬リスト</summary>
		public List<CommonObj.ItemNum> FirstMeetRewardList  { get; private set; } 

		/// <summary>
		/// Reads the three ints and the item list from Config, which must already be filled.
		/// </summary>
		public void Deserialize()
		{
			ParseObject(Config);
		}

		/// <summary>各種データ解決</summary>
		void ParseObject(Dictionary<string, object> data)
		{
			if (data != null)
			{
				// All three ints fall back to 0, so a record with none of these keys gives zero
				// for WaitingTime, LitmitReward and DefaultReward.
				this.WaitingTime = JsonParser.GetInt(data, "waiting_time", 0);
				// The key is "limit_reward" while the property is spelled LitmitReward, so search
				// by the key when matching server data.
				this.LitmitReward = JsonParser.GetInt(data, "limit_reward", 0);
				this.DefaultReward = JsonParser.GetInt(data, "default_reward", 0);
				// Items are built by CommonObj.ItemNum.ParseList from the list under
				// "first_meet_reward_list".
				this.FirstMeetRewardList = CommonObj.ItemNum.ParseList(JsonParser.GetListDict(data, "first_meet_reward_list"));
			}
		}

		/// <summary>参照の再セット</summary>
		public new void ResetRef()
		{
		}
	}
	/// <summary>Config: デフォルト</summary>
	public class DefaultUserInfo : MasterConfig, ConfigSerialzer
	{
		/// <summary>ジェム</summary>
		public int Diamond { get; private set; }
		/// <summary>ゴールド</summary>
		public int Gold { get; private set; }
		/// <summary>フレンドP</summary>
		public int FriendPoint { get; private set; } 
		/// <summary>幻のメダル</summary>
		public int RareMedal { get; private set; } 

		/// <summary>
		/// Reads the four starting amounts from Config, which must already be filled.
		/// </summary>
		public void Deserialize()
		{
			ParseObject(Config);
		}

		/// <summary> 各種データ解決 </summary>
		void ParseObject(Dictionary<string, object> data)
		{
			if (data != null)
			{
				// Diamond, FriendPoint and RareMedal fall back to 0 when their keys are missing.
				this.Diamond = JsonParser.GetInt(data, "diamond", 0);
				this.FriendPoint = JsonParser.GetInt(data, "friend_point", 0);
				// Unlike the other three, Gold falls back to 1000000, so a record without "gold"
				// still gives that amount rather than zero.
				this.Gold = JsonParser.GetInt(data, "gold", 1000000);
				this.RareMedal = JsonParser.GetInt(data, "rare_medal", 0);
			}
		}

		/// <summary>参照の再セット</summary>
		public new void ResetRef()
		{
		}
	}
	/// <summary>Config: プッシュ通知 タイトル・画像</summary>
	public class PushMissionResource : MasterConfig, ConfigSerialzer
	{
		/// <summary>ガチャ引けちゃうよ通知</summary>
		public string GachaImageId { get; private set; } 
		/// <summary>初回接続報酬</summary>
		public string FirstMeetImageId { get; private set; } 
		/// <summary>戦う</summary>
		public string PvpImageId { get; private set; } 
		/// <summary>パーティ編成</summary>
		public string EditTeamImageId { get; private set; } 
		/// <summary>協力ability</summary>
		public string FirstMultiImageId { get; private set; } 
		/// <summary>ミッションクリア報酬</summary>
		public string ClearRewardImageId { get; private set; } 
		/// <summary>helper</summary>
		public string RewardMultiImageId { get; private set; } 
		/// <summary>AUTO</summary>
		public string AutoImageId { get; private set; } 
		/// <summary>ポップアップ - ぽかぽか太陽色</summary>
		public string PopupFireImageId { get; private set; } 
		/// <summary>ポップアップ - さらさら水色</summary>
		public string PopupWaterImageId { get; private set; } 
		/// <summary>ポップアップ - すくすくみどり</summary>
		public string PopupTreeImageId { get; private set; } 
		/// <summary>ポップアップ - キラキラ光色</summary>
		public string PopupLightImageId { get; private set; } 
		/// <summary>ポップアップ - かげかげ闇色</summary>
		public string PopupDarkImageId { get; private set; } 
		/// <summary>プレイログイン - Pvpバナー</summary>
		public string BannerLockPvpId { get; private set; } 
		///<summary>ガチャ - ガチャバナー</summary>
		public string BannerLockGachiId { get; private set; }

		/// <summary>
		/// Reads the image and banner ids from Config, which must already be filled.
		/// </summary>
		public void Deserialize()
		{
			ParseObject(Config);
		}
		/// <summary>各種データ解決</summary>
		void ParseObject(Dictionary<string, object> data)
		{
			if (data != null)
			{
				// Every field is a string read with the two-argument JsonParser.GetString, with no
				// fallback given here. What a missing key yields is decided by that helper. Each
				// property maps to the snake_case key of the same words.
				this.GachaImageId = JsonParser.GetString(data, "gacha_image_id");
				this.FirstMeetImageId = JsonParser.GetString(data, "first_meet_image_id");
				this.PvpImageId = JsonParser.GetString(data, "pvp_image_id");
				this.EditTeamImageId = JsonParser.GetString(data, "edit_team_image_id");
				this.FirstMultiImageId = JsonParser.GetString(data, "first_multi_image_id");
				this.ClearRewardImageId = JsonParser.GetString(data, "clear_reward_image_id");
				this.RewardMultiImageId = JsonParser.GetString(data, "reward_multi_image_id");
				this.AutoImageId = JsonParser.GetString(data, "auto_image_id");
				this.PopupFireImageId = JsonParser.GetString(data, "popup_fire_image_id");
				this.PopupWaterImageId = JsonParser.GetString(data, "popup_water_image_id");
				this.PopupTreeImageId = JsonParser.GetString(data, "popup_tree_image_id");
				this.PopupLightImageId = JsonParser.GetString(data, "popup_light_image_id");
				this.PopupDarkImageId = JsonParser.GetString(data, "popup_dark_image_id");
				// BannerLockGachiId reads "banner_lock_gachi_id" exactly as spelled, so server
				// data must use that spelling.
				this.BannerLockPvpId = JsonParser.GetString(data, "banner_lock_pvp_id");
				this.BannerLockGachiId = JsonParser.GetString(data, "banner_lock_gachi_id");
			}
		}

		/// <summary>参照の再セット</summary>
		public new void ResetRef()
		{
		}

	}
	/// <summary>
	/// Holds three Min/Max int pairs (tap, exact tap and swipe), each read from Config with its own
	/// fallback.
	/// </summary>
	public class BotConfig : MasterConfig, ConfigSerialzer
	{
		public int PvpTapMin { get; private set; }
		public int PvpTapMax { get; private set; }
		public int PvpTapExactlyMin { get; private set; }
		public int PvpTapExactlyMax { get; private set; }
		public int PvpSwipeMin { get; private set; }
		public int PvpSwipeMax { get; private set; }

		/// <summary>
		/// Config must be filled before this call. Otherwise all six values stay 0.
		/// </summary>
		public void Deserialize()
		{
			ParseObject(Config);
		}
		void ParseObject(Dictionary<string, object> data ) {
			if (data != null) {
				// The fallback pairs are 30/40, 12/17 and 4/8. Each value is read on its own, so
				// nothing here keeps a Min at or below its Max if the config sets them otherwise.
				this.PvpTapMin = JsonParser.GetInt(data, "pvp_tap_min", 30);
				this.PvpTapMax   = JsonParser.GetInt(data, "pvp_tap_max", 40);
				this.PvpTapExactlyMin = JsonParser.GetInt(data, "pvp_tap_exactly_min", 12);
				this.PvpTapExactlyMax   = JsonParser.GetInt(data, "pvp_tap_exactly_max", 17);
				this.PvpSwipeMin = JsonParser.GetInt(data, "pvp_swipe_min", 4);
				this.PvpSwipeMax   = JsonParser.GetInt(data, "pvp_swipe_max", 8);
			}
		}

		/// <summary>参照の再セット</summary>
		public new void ResetRef()
		{
		}
	}
	/// <summary>
	/// Holds a display entry with a title, banner, two image ids, a priority, and start and end
	/// times turned into long values by TimeHelper.StringToUnixTime.
	/// </summary>
	public class MultiSkillConfig : MasterConfig, ConfigSerialzer
	{
		/// <summary>UIタイトル</summary>
		public string Title { get; private set; }
		/// <summary>UIバナーID</summary>
		public string BannerId { get; private set; }
		/// <summary>開始日時</summary>
		public long StartDate { get; private set; }
		/// <summary>終了日時</summary>
		public long EndDate { get; private set; }
		/// <summary>優先度</summary>
		public int Priority { get; private set; }
		/// <summary>アイコン画像ID</summary>
		public string ImageId { get; private set; }
		/// <summary>オフの時アイコン画像ID</summary>
		public string ImageOffId { get; private set; }

		/// <summary>
		/// Reads Config into the properties below. Config must be filled first.
		/// </summary>
		public void Deserialize()
		{
			ParseObject(Config);
		}

		/// <summary>各種データ解決</summary>
		void ParseObject(Dictionary<string, object> data)
		{
			if (data != null)
			{
				// BannerId is read before Title; the order has no effect because each assignment
				// is independent.
				this.BannerId = JsonParser.GetString(data, "banner_id");
                this.Title = JsonParser.GetString(data, "title");
				// Dates arrive as strings in the pattern "yyyy/MM/dd H:mm:ss": a four-digit year,
				// two-digit month and day joined by slashes, a 24-hour hour that may be one digit,
				// then two-digit minutes and seconds. How a missing or mismatched string is
				// handled is up to TimeHelper.
				string startDateStr = JsonParser.GetString(data, "start_date");
				this.StartDate = TimeHelper.StringToUnixTime(startDateStr, "yyyy/MM/dd H:mm:ss");
				string endDateStr = JsonParser.GetString(data, "end_date");
				// EndDate uses the same pattern, so both ends must be written the same way in the
				// master data.
				this.EndDate = TimeHelper.StringToUnixTime(endDateStr, "yyyy/MM/dd H:mm:ss");
				// Priority uses the two-argument GetInt, so a missing key gives whatever that
				// overload returns rather than a value chosen here.
				this.Priority = JsonParser.GetInt(data, "priority");
				this.ImageId = JsonParser.GetString(data, "image_id");
				this.ImageOffId = JsonParser.GetString(data, "image_off_id");
			}
		}

		/// <summary>参照の再セット</summary>
		public new void ResetRef()
		{
		}
	}

    /// <summary>Config: 各種共通値</summary>
    public class CommonResource : MasterConfig, ConfigSerialzer
    {
        // ------------------------- ローカルスキン
        /// <summary>デフォルトフォントのID</summary>
        public string DefaultFontId { get; set; }

        // ------------------------- 特別報酬
        /// <summary>特別報酬の画像ID</summary>
        public string SpecialRewardId { get; private set; } 

        /// <summary>敵倒し報酬の画像ID</summary>
        public string KillerRewardId { get; private set; } 

        /// <summary>
        /// 今月のチケット画像ID
        /// </summary>
		public string CurrentMonPassId { get; private set; }
        
		/// <summary>
        /// 新月のチケット画像ID
        /// </summary>
		public string NewMonPassId { get; private set; }

        /// <summary>
        /// 前月のチケット画像ID
        /// </summary>
		public string OldMonPassId { get; private set; }

        /// <summary>
        /// Built by CommonObj.InitMonsterResource.ParseList from the list of dictionaries under
        /// "init_monster_resource_list".
        /// </summary>
        public List<CommonObj.InitMonsterResource> InitMonsterResourceList { get; private set; } 

        /// <summary>イベント超高難度開放時演出の画像ID</summary>
        public string UnlockEventVeryHardId { get; private set; }
        /// <summary>ガチャ開放時演出の画像ID</summary>
        public string UnlockGachiId { get; private set; }
        /// <summary>ガチャ開放時演出の画像ID</summary>
        public string SpecialShopGachaImageId { get; private set; }

        /// <summary>ガチャ開放時演出の画像ID</summary>
        public string SpecialShopGachaBannerId { get; private set; }

        /// <summary>キャンペーン時、モンスターアイコン未開放の画像ID</summary>
        public string CampaignMonsterImageOff { get; private set; }
        /// <summary>キャンペーン時、スキルアイコン未開放の画像ID</summary>
        public string CampaignSkillImageOff { get; private set; }

        /// <summary>
        /// キャンペーン確認ウィンドウ の画像ID
        /// </summary>
		public string CampaignImageConfirmStartId { get; private set; }

        /// <summary>
        /// 購入アイテムカウントタイム バナーのid
        /// </summary>
		public string MonpassBannerCountTime { get; private set; }

        /// <summary>
        /// 「全てのスキルタイプ６回以上続けた時画像
        /// </summary>
		public string Mask6RouletteImage { get; private set; }

        
        /// <summary>
        /// 「限界覚醒に回数超える場合のpopupをでる時画像
        /// </summary>
		public string StrengthenAnimLimitImage { get; private set; }
        /// <summary>
        /// 必殺技あり時　gachaROlLeimage
        /// </summary>
		public string Mask1RouletteSpecialSkill { get; private set; }

        /// <summary>
        /// VeryHard5キャラ画像をポップあっぷるのため
        /// </summary>
		public string ImageVeryHardMonsterInit { get; private set; }

        /// <summary>
        /// Ultimate5キャラ画像をポップアップするため
        /// </summary>
		public string ImageUltimateMonsterInit { get; private set; }

        /// <summary>
        /// バナーをクリックするとガチャ画面に遷移する
        /// </summary>
		public string ImagePopupMonsterMoveToGachaId { get; private set; }

        /// <summary>
        /// ミッションランキング報酬ダイアログ
        /// </summary>
		public string ImageTreasureBronze { get; private set; }
        /// <summary>
        /// ミッションランキング報酬ダイアログ
        /// </summary>
		public string ImageTreasureSilver { get; private set; }
        /// <summary>
        /// ミッションランキング報酬ダイアログ
        /// </summary>
		public string ImageTreasureGold { get; private set; }
        /// <summary>
        /// ミッションランキング報酬ダイアログ
        /// </summary>
		public string ImageTreasureRainbow { get; private set; }
        /// <summary>
        /// 背景画面のフレーム
        /// </summary>
		public string ImageBgMission { get; private set; }

        /// <summary>
        /// キャラクタリアイコンの背景
        /// </summary>
		public string ImageIconCharacter { get; private set; }
        /// <summary>
        /// アサルト発生のポップアップダイアログ
        /// </summary>
		public string ImageAttributePopupAlert { get; private set; }

        /// <summary>
        /// スタミナ目減り状態のポップアップダイアログ
        /// </summary>
		public string ImageLowStamina { get; private set; }
		/// <summary>
		/// These three read "learn_skill_image_id", "reward_effort_image_id" and
		/// "introduce_limit_monster_detail". The key for EffortRewardImageId puts "reward" first.
		/// </summary>
		public string LearnSkillImageId { get; private set; }
		public string EffortRewardImageId { get; private set; }
		public string IntroduceLimitMonsterDetail { get; private set; }
        /// <summary>
        /// ニュース表示限界スコア
        /// </summary>
        public int RankConditionBannerNewbie { get; private set; }

        /// <summary>
        /// ゲームの説明on\off
        /// </summary>
        public string BannerHowToPlay { get; private set; }

        /// <summary>
        /// 初心者バナー画像for news
        /// </summary>
        public string BannerNewbieForNews { get; private set; }

        /// <summary>
        /// 初心者バナーのURL
        /// </summary>
        public string BannerNewbieLinkURL { get; private set; }

        /// <summary>
        /// gacha guaranteePoint最低値
        /// </summary>
        /// <value>The gacha guarantee point condition.</value>
		public int GachaGuaranteePointCondition { get;private set; }

        /// <summary>
        /// Reads every property below from Config in one pass. Config must be filled first.
        /// </summary>
        public void Deserialize()
        {
            ParseObject(Config);
        }

        /// <summary>各種データ解決</summary>
        void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
				// DefaultFontId is the only property here with a public setter. Code outside can
				// change it after parsing, and a later Deserialize overwrites that change.
				this.DefaultFontId = JsonParser.GetString(data, "default_font_id");
                this.SpecialRewardId = JsonParser.GetString(data, "special_reward_id");
                this.KillerRewardId = JsonParser.GetString(data, "killer_reward_id");
                this.CurrentMonPassId = JsonParser.GetString(data, "current_monpass_id");
                this.NewMonPassId = JsonParser.GetString(data, "new_monpass_id");
                this.OldMonPassId = JsonParser.GetString(data, "old_monpass_id");
                // The list comes from CommonObj.InitMonsterResource.ParseList, like the other
                // list-typed properties in this file.
                this.InitMonsterResourceList = CommonObj.InitMonsterResource.ParseList(JsonParser.GetListDict(data, "init_monster_resource_list"));
                this.UnlockEventVeryHardId = JsonParser.GetString(data, "unlock_event_very_hard_id");
                this.UnlockGachiId = JsonParser.GetString(data, "unlock_gachi_id");
                this.SpecialShopGachaImageId = JsonParser.GetString(data, "special_shop_gacha_image_id");
                this.SpecialShopGachaBannerId = JsonParser.GetString(data, "special_shop_gacha_banner_id");
                this.CampaignMonsterImageOff = JsonParser.GetString(data, "campaign_monster_image_off");
                this.CampaignSkillImageOff = JsonParser.GetString(data, "campaign_skill_image_off");
                this.CampaignImageConfirmStartId = JsonParser.GetString(data, "campaign_image_confirm_start_id");
                // MonpassBannerCountTime reads "monpass_banner_count_time_id", a key ending in
                // "_id" that the property name lacks.
                this.MonpassBannerCountTime = JsonParser.GetString(data, "monpass_banner_count_time_id");
                this.Mask6RouletteImage = JsonParser.GetString(data, "mask_6_roulette_image");
                this.StrengthenAnimLimitImage = JsonParser.GetString(data, "strengthen_anim_limit_image");
                this.Mask1RouletteSpecialSkill = JsonParser.GetString(data, "mask_1_roulette_special_skill");
                this.ImageVeryHardMonsterInit = JsonParser.GetString(data, "image_veryhard_monster_init");
                this.ImageUltimateMonsterInit = JsonParser.GetString(data, "image_ultimate_monster_init");
                this.ImagePopupMonsterMoveToGachaId = JsonParser.GetString(data, "image_popup_monster_move_to_gacha_id");
                this.ImageTreasureBronze = JsonParser.GetString(data,"image_treasure_bronze");
                this.ImageTreasureSilver = JsonParser.GetString(data,"image_treasure_silver");
                this.ImageTreasureGold = JsonParser.GetString(data,"image_treasure_gold");
                this.ImageTreasureRainbow = JsonParser.GetString(data,"image_treasure_rainbow");
                this.ImageBgMission = JsonParser.GetString(data, "image_bg_mission");
                this.ImageIconCharacter = JsonParser.GetString(data,"image_icon_character");
                this.ImageAttributePopupAlert = JsonParser.GetString(data, "image_attribute_popup_alert");
                this.ImageLowStamina = JsonParser.GetString(data, "image_low_stamina");
                this.LearnSkillImageId = JsonParser.GetString(data, "learn_skill_image_id");
                this.EffortRewardImageId = JsonParser.GetString(data, "reward_effort_image_id");
                this.IntroduceLimitMonsterDetail = JsonParser.GetString(data, "introduce_limit_monster_detail");
                // RankConditionBannerNewbie uses the two-argument GetInt, unlike
                // GachaGuaranteePointCondition below, which passes 1 as its fallback.
                this.RankConditionBannerNewbie = JsonParser.GetInt(data, "rank_condition_banner_newbie");
                this.BannerHowToPlay = JsonParser.GetString(data, "banner_how_to_play");
                this.BannerNewbieForNews = JsonParser.GetString(data, "banner_newbie_for_news");
                this.BannerNewbieLinkURL = JsonParser.GetString(data, "banner_newbie_link_url");
                // A record without "gacha_guarantee_point_condition" gives 1, not 0.
                this.GachaGuaranteePointCondition = JsonParser.GetInt(data, "gacha_guarantee_point_condition", 1);
            }
        }

        /// <summary>参照の再セット</summary>
        public new void ResetRef()
        {
        }

    }

    /// <summary>
    /// モンスターConfig: 各種共通値
    /// </summary>
    public class MonsterConfig : MasterConfig, ConfigSerialzer
    {
        /// <summary>
        /// The only value this class reads from Config, under the key "max_overlimit".
        /// </summary>
        public int MaxOverlimit { get; private set; } 

        public void Deserialize()
        {
            // Config must be filled before this call, or MaxOverlimit stays 0 rather than taking
            // its fallback.
            ParseObject(Config);
        }

        /// <summary>各種データ解決</summary>
        void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                // A missing key gives 10500, but a null Config skips this line and leaves the
                // property at 0.
                this.MaxOverlimit = JsonParser.GetInt(data, "max_overlimit", 10500);
            }
        }

        /// <summary>参照の再セット</summary>
        public new void ResetRef()
        {
        }
    }
}
